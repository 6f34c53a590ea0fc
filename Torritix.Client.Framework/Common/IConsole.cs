using Torritix.Client.Framework.Interfaces;

namespace Torritix.Client.Framework.Common;

/// <summary>
/// The console host that the console plugins are handed.
/// </summary>
public interface IConsole : IPluginManagerExposer
{
    ILog CreateLog(string logId);

    /// <summary>
    /// Registry key of the product (below HKEY_LOCAL_MACHINE).
    /// </summary>
    string ProductRegKey { get; }

    string ConsoleDataDirectory { get; }

    void RaiseEvent(string eventId, object sender, EventManagerArgs args);

    void ShowHomePage();

    void ShowPluginById(string pluginId);
}
