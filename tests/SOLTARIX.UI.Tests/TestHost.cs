global using Xunit;
using DeviceService.Stub;
using PelneVio.Common.Enums;
using SOLTARIX.SA.Common;
using Torritix.Client.Framework.Agent;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Logging;
using Torritix.Client.Framework.UX.WPF;
using Torritix.TechHub.Commodity;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.UnifiedAgent.Common;

namespace SOLTARIX.UI.Tests;

/// <summary>
/// The console that a page plugin is handed: its plugin manager holds the plugins of the UI's agent.
/// </summary>
public sealed class TestConsole : IConsole, IPluginManager, IShowPluginManager
{
    private readonly List<object> _plugins = new List<object>();

    public TestConsole(params object[] plugins)
    {
        _plugins.AddRange(plugins);
    }

    public int HomePageShown { get; private set; }

    public event EventHandler<PluginsStartedEventArgs> PluginsStarted;

    public event EventHandler<PluginsStoppedEventArgs> PluginsStopped;

    public IPluginManager PluginManager => this;

    public string ProductRegKey => "SOFTWARE\\Torritix\\SOLTARIX";

    public string ConsoleDataDirectory => Path.GetTempPath();

    public ILog CreateLog(string logId) => new FrameworkLog(logId);

    public void RaiseEvent(string eventId, object sender, EventManagerArgs args)
    {
    }

    public void ShowHomePage() => HomePageShown++;

    public void ShowPluginById(string pluginId)
    {
    }

    public void StartPlugins() => PluginsStarted?.Invoke(this, new PluginsStartedEventArgs(_plugins));

    public T FindPlugin<T>() where T : class => _plugins.OfType<T>().FirstOrDefault();

    public IEnumerable<T> FindPluginsByType<T>() where T : class => _plugins.OfType<T>();

    public T FindPluginByType<T>(PluginResolution resolution = PluginResolution.Default) where T : class => FindPlugin<T>();

    public Task<T> FindPluginByTypeAsync<T>(PluginResolution resolution = PluginResolution.Default) where T : class => Task.FromResult(FindPlugin<T>());

    public IFrameworkPlugin FindPluginByGuid(Guid pluginGuid) => null;
}

/// <summary>
/// The UI's agent as its start runs it: the settings manager (026), the commodity client SDK and its request
/// handler (083) and the commodity plugins, against the stand-in device service; the console holds its plugins.
/// </summary>
public sealed class DeviceServiceFixture
{
    public DeviceServiceFixture()
    {
        // The broker finds the stand-in by its ProgId among the loaded assemblies.
        _ = typeof(BrokerService).Assembly;
        var connected = new TaskCompletionSource();
        JalraRix.DPeM.Broker.Client.StatusEvent += (status, client) =>
        {
            if (status == ClientStatus.Connected && client != null)
            {
                connected.TrySetResult();
            }
        };
        JalraRix.DPeM.Broker.Client.StartImpersonator();
        connected.Task.WaitAsync(TimeSpan.FromSeconds(60)).GetAwaiter().GetResult();
        var agent = new Agent(new UnifiedAgentConfig(Guid.NewGuid(), Guid.NewGuid())
        {
            ProductName = "SOLTARIX test",
            PluginWildcards = new[] { "Torritix.SOLTARIX.SA.Plugins.SettingsManager.dll", "Torritix.TechHub.Commodity.dll", "Torritix.TechHub.Plugins.*Commodity.dll" },
            AllowUnelevatedExecution = true,
            MultiSessionAgent = true,
            PluginsToPublish = new List<Guid>(),
        });
        using var started = new ManualResetEventSlim();
        agent.PluginsStarted += (_, _) => started.Set();
        new Thread(agent.RunAndBlock) { IsBackground = true }.Start();
        Assert.True(started.Wait(TimeSpan.FromSeconds(120)), "the agent did not start its plugins");
        agent.FindPlugin<ICommodityClientSdk>().InitializeAsync(new ClientAppId("soltarix-ui-tests"), TimeSpan.FromSeconds(60), CancellationToken.None).GetAwaiter().GetResult();
        Console = new TestConsole(agent.FindPluginsByType<object>().ToArray());
    }

    public TestConsole Console { get; }

    public BrokerService Service => BrokerService.Current;

    /// <summary>
    /// Adds a physical device with logical devices of the kind, waits until the device manager lists
    /// them, and gives their ids as it reports them.
    /// </summary>
    public string[] Add(StandInObject physical, params StandInObject[] logical)
    {
        Service.AddPhysicalDevice(physical);
        foreach (StandInObject device in logical)
        {
            Service.AddLogicalDevice(physical, device);
        }
        string[] ids = logical.Prepend(physical).Select(d => Guid.Parse((string)d["id"]).ToString()).ToArray();
        IDeviceManagerSA devices = Console.FindPlugin<IDeviceManagerSA>();
        Assert.True(SpinWait.SpinUntil(() => ids.All(id => devices.GetDevices().Result.deviceInfo.Any(d => d.ID == id)), TimeSpan.FromSeconds(30)));
        return ids;
    }
}

[CollectionDefinition("device service")]
public class DeviceServiceCollection : ICollectionFixture<DeviceServiceFixture>
{
}
