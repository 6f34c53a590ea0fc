using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Interfaces;

namespace SOLTARIX.SA.Plugins.Tests;

/// <summary>
/// Hosts plugins as the agent does: creates each with the agent, starts them in order, then
/// raises PluginsStarted with the started ones.
/// </summary>
internal sealed class PluginHost : IAgent, IPluginManager
{
    private readonly List<object> _plugins = new();

    public event EventHandler<PluginsStartedEventArgs> PluginsStarted;
    public event EventHandler<PluginsStoppedEventArgs> PluginsStopped;

    public string ProductName => "test";
    public string ProductVersion => "1.0.0";
    public IPluginManager PluginManager => this;

    public void Start(params Func<IAgent, IFrameworkPlugin>[] factories)
    {
        var created = factories.Select(f => f(this)).ToList();
        _plugins.AddRange(created);
        created.ForEach(p => p.OnStartPlugin());
        PluginsStarted?.Invoke(this, new PluginsStartedEventArgs(created));
    }

    public object DynamicValueGet(string name) => null;
    public void RegisterForEvent(string eventId, EventHandler<EventManagerArgs> handler) { }
    public void UnregisterForEvent(string eventId, EventHandler<EventManagerArgs> handler) { }
    public void RaiseEvent(string eventId, object sender, EventManagerArgs args, bool asynchronous) { }
    public T FindPlugin<T>() where T : class => _plugins.OfType<T>().FirstOrDefault();
    public IEnumerable<T> FindPluginsByType<T>() where T : class => _plugins.OfType<T>().ToList();
    public T FindPluginByType<T>(PluginResolution resolution = PluginResolution.Default) where T : class => FindPlugin<T>();
    public Task<T> FindPluginByTypeAsync<T>(PluginResolution resolution = PluginResolution.Default) where T : class => Task.FromResult(FindPlugin<T>());
    public IFrameworkPlugin FindPluginByGuid(Guid pluginGuid) => null;
}
