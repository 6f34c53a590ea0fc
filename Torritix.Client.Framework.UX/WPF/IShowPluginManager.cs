namespace Torritix.Client.Framework.UX.WPF;

/// <summary>
/// The part of the console that shows the page plugins.
/// </summary>
public interface IShowPluginManager
{
}
