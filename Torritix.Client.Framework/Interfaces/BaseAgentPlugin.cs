using System.Reflection;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Common.Logging;
using Torritix.Client.Framework.Common.PluginConditions;

namespace Torritix.Client.Framework.Interfaces;

/// <summary>
/// Base of an agent plugin: log, plugin condition, start and stop hooks, plugin info from the attributes.
/// </summary>
public abstract class BaseAgentPlugin : IAgentPlugin, IFrameworkPlugin, IFrameworkPluginConditionNotification, IDisposable
{
    private PluginCondition _pluginCondition = new CreatedPluginCondition();

    protected BaseAgentPlugin(IAgent agent, string logId)
    {
        Agent = agent;
        Log = new FrameworkLog(logId);
    }

    protected IAgent Agent { get; }

    public ILog Log { get; }

    public event EventHandler PluginConditionChangeHandler;

    /// <summary>
    /// Setting a new condition notifies the followers of this plugin.
    /// </summary>
    public PluginCondition PluginCondition
    {
        get => _pluginCondition;
        protected set
        {
            _pluginCondition = value;
            PluginConditionChangeHandler?.Invoke(this, EventArgs.Empty);
        }
    }

    public Task<PluginCondition> CurrentConditionAsync() => Task.FromResult(PluginCondition);

    public virtual AgentPluginInfo GetAgentPluginInfo()
    {
        var type = GetType();
        var plugin = type.GetCustomAttribute<PluginAttribute>(true);
        return new AgentPluginInfo
        {
            PluginName = plugin?.Name ?? type.Name,
            PluginGuid = plugin != null ? new Guid(plugin.Id) : Guid.Empty,
            PluginVersion = plugin?.Version,
            PluginApiVersion = plugin?.Version,
            PluginDescription = plugin?.Description ?? type.GetCustomAttribute<DescriptorAttribute>(true)?.Description,
            PluginState = PluginCondition.Message,
            PluginEnabled = true,
        };
    }

    public void OnStartPlugin()
    {
        PluginCondition = new PluginStartedCondition();
        OnPluginStarting();
    }

    public void OnStopPlugin()
    {
        OnPluginStopping();
        PluginCondition = new PluginStoppedCondition();
    }

    protected virtual void OnPluginStarting()
    {
    }

    protected virtual void OnPluginStopping()
    {
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
    }
}
