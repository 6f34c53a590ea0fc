namespace Torritix.Client.Framework.Common;

/// <summary>
/// Finds the plugins that the agent (or console) has loaded.
/// </summary>
public interface IPluginManager
{
    /// <summary>
    /// Raised after plugins have started; ChangedPlugins holds those that started.
    /// </summary>
    event EventHandler<PluginsStartedEventArgs> PluginsStarted;

    /// <summary>
    /// Raised after plugins have stopped; ChangedPlugins holds those that stopped.
    /// </summary>
    event EventHandler<PluginsStoppedEventArgs> PluginsStopped;

    T FindPlugin<T>() where T : class;

    IEnumerable<T> FindPluginsByType<T>() where T : class;

    T FindPluginByType<T>(PluginResolution resolution = PluginResolution.Default) where T : class;

    Task<T> FindPluginByTypeAsync<T>(PluginResolution resolution = PluginResolution.Default) where T : class;

    IFrameworkPlugin FindPluginByGuid(Guid pluginGuid);
}

/// <summary>
/// How a plugin lookup resolves.
/// </summary>
[Flags]
public enum PluginResolution
{
    Default = 0,
    /// <summary>Only plugins of this process.</summary>
    Local = 1,
    /// <summary>Only plugins that another process publishes.</summary>
    Remote = 2,
    PreferDebug = 4,
    SingleInstance = 8,
    /// <summary>Only plugins that have started.</summary>
    Started = 16,
    IgnoreCase = 32,
}

public class PluginsStartedEventArgs : EventArgs
{
    public PluginsStartedEventArgs(IEnumerable<object> changedPlugins)
    {
        ChangedPlugins = changedPlugins?.ToList() ?? new List<object>();
    }

    public IReadOnlyList<object> ChangedPlugins { get; }
}

public class PluginsStoppedEventArgs : EventArgs
{
    public PluginsStoppedEventArgs(IEnumerable<object> changedPlugins)
    {
        ChangedPlugins = changedPlugins?.ToList() ?? new List<object>();
    }

    public IReadOnlyList<object> ChangedPlugins { get; }
}
