using Torritix.Client.Framework.Common;

namespace Torritix.Client.Framework.Interfaces;

/// <summary>
/// Gives access to the plugin manager of the host.
/// </summary>
public interface IPluginManagerExposer
{
    IPluginManager PluginManager { get; }
}

/// <summary>
/// The agent that hosts the plugins; handed to each plugin's constructor.
/// </summary>
public interface IAgent : IPluginManagerExposer
{
    string ProductName { get; }

    string ProductVersion { get; }

    /// <summary>
    /// A value that the agent's host set at run time (for example "args": the command line).
    /// </summary>
    object DynamicValueGet(string name);

    void RegisterForEvent(string eventId, EventHandler<EventManagerArgs> handler);

    void UnregisterForEvent(string eventId, EventHandler<EventManagerArgs> handler);

    /// <summary>
    /// Raises an event to the handlers registered for the id; asynchronous hands it to the thread pool.
    /// </summary>
    void RaiseEvent(string eventId, object sender, EventManagerArgs args, bool asynchronous);
}

/// <summary>
/// A plugin that the agent loads.
/// </summary>
public interface IAgentPlugin
{
    AgentPluginInfo GetAgentPluginInfo();
}
