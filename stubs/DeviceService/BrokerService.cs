// Stand-in for the peripheral device service's broker object (a Windows COM server that can't be
// had here). The broker's ConnectionHelper creates it by its ProgId where COM is not available.
using System.Runtime.InteropServices;

namespace DeviceService.Stub;

/// <summary>
/// The service root: API version, status, and its managers. A test or a start adds devices
/// through AddPhysicalDevice and AddLogicalDevice; the device manager raises the add events.
/// </summary>
[ProgId("DPeM.Broker.Client")]
public class BrokerService : StandInObject
{
    /// <summary>
    /// The service object created last, as a COM server hands out its one instance.
    /// </summary>
    public static BrokerService Current { get; private set; }

    public AppSettings Settings { get; } = new();
    public StandInObject Devices { get; } = new();

    public BrokerService()
    {
        this["brokerApiVersion"] = 1;
        this["serviceStatus"] = 0xFF;
        this["appSettingsManager"] = Settings;
        this["profileManager"] = new StandInObject { ["appProfiles"] = new List<object>() };
        this["updateManager"] = new StandInObject { ["updateMetadata"] = Array.Empty<byte>() };
        this["deviceManager"] = Devices;
        Devices["physicalDevices"] = new List<object>();
        Devices.Method("getWiredHeadsetConnectedCount", args => 0u);
        Current = this;
    }

    /// <summary>
    /// Makes a device object with its identity; callers set its other properties.
    /// </summary>
    public static StandInObject NewDevice(int type, int interfaceType, string name, string pluginId = "")
    {
        var device = new StandInObject
        {
            ["id"] = Guid.NewGuid().ToString("B"),
            ["type"] = type,
            ["interfaceType"] = interfaceType,
            ["name"] = name,
            ["modelNumber"] = name,
            ["pluginId"] = pluginId,
            ["firmwareVersion"] = 1u,
            ["logicalDevices"] = new List<object>(),
        };
        return device;
    }

    public void AddPhysicalDevice(StandInObject physical)
    {
        var list = (List<object>)Devices["physicalDevices"];
        lock (list)
        {
            list.Add(physical);
        }
        Devices.Raise("physicalDeviceAdded", (string)physical["id"], physical);
    }

    public void RemovePhysicalDevice(StandInObject physical)
    {
        var list = (List<object>)Devices["physicalDevices"];
        lock (list)
        {
            list.Remove(physical);
        }
        Devices.Raise("physicalDeviceRemoved", (string)physical["id"]);
    }

    public void AddLogicalDevice(StandInObject physical, StandInObject logical)
    {
        var list = (List<object>)physical["logicalDevices"];
        lock (list)
        {
            list.Add(logical);
        }
        physical.Raise("logicalDeviceAdded", (string)logical["id"], logical);
    }

    public void RemoveLogicalDevice(StandInObject physical, StandInObject logical)
    {
        var list = (List<object>)physical["logicalDevices"];
        lock (list)
        {
            list.Remove(logical);
        }
        physical.Raise("logicalDeviceRemoved", (string)logical["id"]);
    }
}

/// <summary>
/// The service's application settings: volatile settings (global or per user) and per-plugin
/// device settings (not global), each store raising its change event on a write.
/// </summary>
public class AppSettings
{
    private readonly Dictionary<(bool, string), object> _volatile = new();
    private readonly Dictionary<(string, string), object> _pluginSettings = new();

    public event Action<bool, string, string> volatileSettingsChanged;
    public event Action<bool, string, string, string> devicePluginSettingsChanged;
    public event Action<string, bool, bool> impersonatorSettingsChanged;
    public event Action<string, byte[]> supportedResolutionsAdded;
    public event Action<string, string> telemetryEvent;

    public byte[] appInfoList { get; set; }

    public List<string> LaunchedUis { get; } = new();

    public object getVolatileSetting(bool isGlobal, string key)
    {
        lock (_volatile)
        {
            return _volatile.TryGetValue((isGlobal, key), out var value) ? value : null;
        }
    }

    public void setVolatileSetting(bool isGlobal, string key, object value)
    {
        lock (_volatile)
        {
            _volatile[(isGlobal, key)] = value;
        }
        volatileSettingsChanged?.Invoke(isGlobal, key, value is byte[] bytes ? Convert.ToBase64String(bytes) : Convert.ToString(value));
    }

    public object getDevicePluginSetting(string pluginId, string key)
    {
        lock (_pluginSettings)
        {
            return _pluginSettings.TryGetValue((pluginId, key), out var value) ? value : null;
        }
    }

    public void setDevicePluginSetting(string pluginId, string key, string value)
    {
        lock (_pluginSettings)
        {
            _pluginSettings[(pluginId, key)] = value;
        }
        devicePluginSettingsChanged?.Invoke(false, pluginId, key, value);
    }

    private readonly Dictionary<string, byte[]> _resolutions = new();

    public byte[] getSupportedResolutions(string deviceSymbolicLink)
    {
        lock (_resolutions)
        {
            return _resolutions.TryGetValue(deviceSymbolicLink, out var json) ? json : null;
        }
    }

    public void launchUi(string ui, string argument) => LaunchedUis.Add(ui + ":" + argument);

    public void AddSupportedResolutions(string deviceSymbolicLink, byte[] json)
    {
        lock (_resolutions)
        {
            _resolutions[deviceSymbolicLink] = json;
        }
        supportedResolutionsAdded?.Invoke(deviceSymbolicLink, json);
    }

    public void ChangeUser(string userSid) => impersonatorSettingsChanged?.Invoke(userSid, true, false);

    public void SendTelemetry(string tag, string value) => telemetryEvent?.Invoke(tag, value);
}
