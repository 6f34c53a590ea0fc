using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Plugins.CommonPlatformServices.Interfaces;

namespace Torritix.TechHub.Plugins.Platform.Tests;

/// <summary>Hosts plugins as the agent does: each is created with the agent and started; plugins find each other by type.</summary>
internal sealed class PluginHost : IAgent, IPluginManager
{
    private readonly List<object> _plugins = new();

    public event EventHandler<PluginsStartedEventArgs> PluginsStarted;
    public event EventHandler<PluginsStoppedEventArgs> PluginsStopped;

    public string ProductName => "test";
    public string ProductVersion => "1.0.0";
    public IPluginManager PluginManager => this;

    public T Start<T>(Func<IAgent, T> factory) where T : IFrameworkPlugin
    {
        var plugin = factory(this);
        _plugins.Add(plugin);
        plugin.OnStartPlugin();
        return plugin;
    }

    public void Add(object service) => _plugins.Add(service);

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

/// <summary>Platform services answering made-up BIOS attributes and BIOS IQ data.</summary>
internal sealed class FakePlatformServices : ICommonPlatformServices
{
    public List<IBiosAttribute> Attributes { get; } = new();
    public List<IPrebootBiosIqSource> Sources { get; } = new();
    public Dictionary<(byte, byte), byte[]> MmioEvents { get; } = new();

    public IEspBiosTelemetry EspBiosTelemetry => null;
    public List<T> EnumerateAttributes<T>() where T : IBiosAttribute => Attributes.OfType<T>().ToList();
    public List<IPrebootBiosIqSource> EnumeratePrebootBiosIqSources() => Sources;
    public byte[] GetMmioBiosIqEvents(byte typeId, byte dataId) => MmioEvents[(typeId, dataId)];
}
