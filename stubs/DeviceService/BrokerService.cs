// Stand-in for the peripheral device service's broker object (a Windows COM server that can't be
// had here). The broker's ConnectionHelper creates it by its ProgId where COM is not available.
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Text.Json.Nodes;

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
        Devices.Method("getWiredHeadsetConnectedCount", args => WiredHeadsetCount((string)args[0]));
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
        // The device does what the broker asks of it: the earbuds' gesture actions, unpairing from a dongle.
        device.Method("setGestureControlAssignedAction", args => SetGesture(device, JsonNode.Parse((byte[])args[0])));
        device.Method("resetGestureControlActions", args => ResetGestures(device, null));
        device.Method("resetGestureControlActionsLeft", args => ResetGestures(device, 0));
        device.Method("resetGestureControlActionsRight", args => ResetGestures(device, 1));
        device.Method("UnPair", args => UnPair(device, (string)args[0]));
        return device;
    }

    /// <summary>
    /// A gesture's action ({ Earbud, Gesture, Action }) takes the place of the one assigned to its
    /// earbud's gesture in the list that getGestureControlAssignedActions reads.
    /// </summary>
    private static object SetGesture(StandInObject device, JsonNode action)
    {
        return ChangeGestures(device, assigned =>
        {
            int index = assigned.ToList().FindIndex(a => (int?)a["Earbud"] == (int?)action["Earbud"] && (string)a["Gesture"] == (string)action["Gesture"]);
            if (index < 0)
            {
                assigned.Add(action);
            }
            else
            {
                assigned[index] = action;
            }
        });
    }

    /// <summary>
    /// The gestures of the earbud (0 left, 1 right; all where null) take their defaults again: each
    /// gesture's first action in the earbuds' supported actions.
    /// </summary>
    private static object ResetGestures(StandInObject device, int? earbud)
    {
        bool OfEarbud(JsonNode action) => earbud == null || (int?)action["Earbud"] == earbud;
        return ChangeGestures(device, assigned =>
        {
            foreach (JsonNode action in assigned.Where(OfEarbud).ToList())
            {
                assigned.Remove(action);
            }
            foreach (JsonNode standard in Actions(device, "gestureControlSupportedActions").Where(OfEarbud).DistinctBy(a => ((int?)a["Earbud"], (string)a["Gesture"])))
            {
                assigned.Add(standard.DeepClone());
            }
        });
    }

    private static JsonArray Actions(StandInObject device, string name) => (JsonArray)JsonNode.Parse((byte[])device[name] ?? "[]"u8.ToArray());

    private static object ChangeGestures(StandInObject device, Action<JsonArray> change)
    {
        byte[] list;
        lock (device)
        {
            JsonArray assigned = Actions(device, "gestureControlAssignedActions");
            change(assigned);
            list = JsonSerializer.SerializeToUtf8Bytes(assigned);
            device["gestureControlAssignedActions"] = list;
        }
        device.Raise("gestureControlAssignedActionChanged", list);
        return null;
    }

    /// <summary>
    /// Unpairs the logical device of the id from the dongle: it leaves the dongle's logical devices
    /// (logicalDeviceRemoved) and the paired count drops (pairedDeviceCountChanged). False where it is
    /// not paired to the dongle.
    /// </summary>
    private static bool UnPair(StandInObject dongle, string logicalDeviceId)
    {
        var list = (List<object>)dongle["logicalDevices"];
        StandInObject paired;
        lock (list)
        {
            paired = list.OfType<StandInObject>().FirstOrDefault(d => Guid.Parse((string)d["id"]) == Guid.Parse(logicalDeviceId));
            list.Remove(paired);
        }
        if (paired == null)
        {
            return false;
        }
        dongle.Raise("logicalDeviceRemoved", (string)paired["id"]);
        if (dongle["pairedDeviceCount"] is int count && count > 0)
        {
            dongle["pairedDeviceCount"] = count - 1;
        }
        return true;
    }

    // PelneVio's DeviceType of a wired physical device and of a headset.
    private const int PhysicalWired = 3, LogicalHeadset = 19;

    private static bool IsWiredHeadset(StandInObject physical, StandInObject logical) => physical["type"] is PhysicalWired && logical["type"] is LogicalHeadset;

    private static List<StandInObject> LogicalDevices(StandInObject physical)
    {
        var list = (List<object>)physical["logicalDevices"];
        lock (list)
        {
            return list.OfType<StandInObject>().ToList();
        }
    }

    /// <summary>
    /// The headsets of the model on the wired physical devices that the service holds.
    /// </summary>
    private uint WiredHeadsetCount(string modelNumber)
    {
        var list = (List<object>)Devices["physicalDevices"];
        lock (list)
        {
            return (uint)list.OfType<StandInObject>().Sum(p => LogicalDevices(p).Count(d => IsWiredHeadset(p, d) && (string)d["modelNumber"] == modelNumber));
        }
    }

    /// <summary>
    /// Reports the count of each model of the wired headsets added or removed (wiredHeadsetConnectedCountChanged).
    /// </summary>
    private void WiredHeadsetsChanged(StandInObject physical, IEnumerable<StandInObject> logical)
    {
        foreach (string model in logical.Where(d => IsWiredHeadset(physical, d)).Select(d => (string)d["modelNumber"]).Distinct())
        {
            Devices.Raise("wiredHeadsetConnectedCountChanged", model, WiredHeadsetCount(model));
        }
    }

    public void AddPhysicalDevice(StandInObject physical)
    {
        var list = (List<object>)Devices["physicalDevices"];
        lock (list)
        {
            list.Add(physical);
        }
        Devices.Raise("physicalDeviceAdded", (string)physical["id"], physical);
        WiredHeadsetsChanged(physical, LogicalDevices(physical));
    }

    public void RemovePhysicalDevice(StandInObject physical)
    {
        var list = (List<object>)Devices["physicalDevices"];
        lock (list)
        {
            list.Remove(physical);
        }
        Devices.Raise("physicalDeviceRemoved", (string)physical["id"]);
        WiredHeadsetsChanged(physical, LogicalDevices(physical));
    }

    public void AddLogicalDevice(StandInObject physical, StandInObject logical)
    {
        var list = (List<object>)physical["logicalDevices"];
        lock (list)
        {
            list.Add(logical);
        }
        physical.Raise("logicalDeviceAdded", (string)logical["id"], logical);
        WiredHeadsetsChanged(physical, new[] { logical });
    }

    public void RemoveLogicalDevice(StandInObject physical, StandInObject logical)
    {
        var list = (List<object>)physical["logicalDevices"];
        lock (list)
        {
            list.Remove(logical);
        }
        physical.Raise("logicalDeviceRemoved", (string)logical["id"]);
        WiredHeadsetsChanged(physical, new[] { logical });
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
