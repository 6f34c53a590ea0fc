namespace SOLTARIX.UI.Common.Interfaces;

/// <summary>
/// The page view model that groups and switches a page's modules.
/// </summary>
public interface IModuleOwner
{
}
