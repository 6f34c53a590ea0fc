namespace Torritix.Client.Framework.UX.WPF;

/// <summary>
/// The console application.
/// </summary>
public interface IFormApplication
{
    /// <summary>
    /// Raised once every plugin has been loaded and started.
    /// </summary>
    event EventHandler PluginsLoadedEvent;
}
