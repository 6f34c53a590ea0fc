global using Xunit;
using SOLTARIX.SA.Common;
using SOLTARIX.SA.Common.Settings;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Logging;
using Torritix.Client.Framework.Common.PluginConditions;
using Torritix.Client.Framework.UX.WPF;

namespace SOLTARIX.UI.Tests;

/// <summary>
/// The console that a page plugin is handed: its plugin manager holds the device manager.
/// </summary>
internal sealed class TestConsole : IConsole, IPluginManager, IShowPluginManager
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
/// The service side's device manager with the devices it reports and the changes it raises.
/// </summary>
internal sealed class TestDeviceManager : IDeviceManagerSA, IFrameworkPluginConditionNotification
{
    public List<Device_Peripherals> Devices { get; } = new List<Device_Peripherals>();

    public event EventHandler<DeviceChangedEventArgs> DeviceChanged;

    public event EventHandler<ITSettingEventArgs> ITSettingsActionEvent;

    public event EventHandler PluginConditionChangeHandler;

    public Task<PluginCondition> CurrentConditionAsync() => Task.FromResult<PluginCondition>(new PluginRunningCondition());

    public Task<DeviceHelper> GetDevices() => Task.FromResult(new DeviceHelper { deviceInfo = Devices.ToList() });

    public Task<SOLTARIXSettings> ReloadAppConfigData(bool notify = true) => Task.FromResult(new SOLTARIXSettings());

    public void Raise(DeviceChangedType type, Device_Peripherals device, string property = null)
        => DeviceChanged?.Invoke(this, new DeviceChangedEventArgs { type = type, device_peripherals = device, changedProperty = property });

    public void OnStartPlugin()
    {
    }

    public void OnStopPlugin()
    {
    }
}
