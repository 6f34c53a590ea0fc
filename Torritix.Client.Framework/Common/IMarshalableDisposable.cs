namespace Torritix.Client.Framework.Common;

/// <summary>
/// A subscription or other handle that a plugin hands to a caller, possibly in another process; disposing it ends it.
/// </summary>
public interface IMarshalableDisposable : IDisposable
{
}
