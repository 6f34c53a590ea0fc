using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using JalraRix.DPeM.Broker;
using Newtonsoft.Json;
using PelneVio.Common.Enums;
using SOLTARIX.SA.Common;
using SOLTARIX.SA.Common.Settings;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Interfaces;

namespace SOLTARIX.SA.Plugins.SettingsManager
{
    /// <summary>
    /// The settings manager: the application configuration, per-model monitor settings, the trusted
    /// metadata hashes and the temporary resource list, kept as JSON under GlobalDefinitions.ResourcePath;
    /// and the connected peripherals, as the peripheral broker reports them. When it starts it hands itself
    /// to the display manager, which keeps each monitor's settings (auto-rotation) through it.
    /// </summary>
    [Plugin("{5E2F8C1A-7D3B-4C6E-9A1F-2B8D4E6F0A13}", "SettingsManagerPlugin", PluginOrderGroupType.OrderGroup0, Version = "1.0.0")]
    [Descriptor(Description = "SOLTARIX settings manager.")]
    [PublishedUnelevatedInterface(new[] { typeof(IDeviceManagerSA), typeof(ISettingsManagerDev) })]
    public class SettingsManagerPlugin : BaseAgentPlugin, IDeviceManagerSA, ISettingsManagerDev
    {
        private readonly object _lock = new object();
        private readonly Dictionary<Guid, Device_Peripherals> _devices = new Dictionary<Guid, Device_Peripherals>();
        private IClient _client;

        public SettingsManagerPlugin(IAgent agent)
            : base(agent, "SettingsManager")
        {
        }

        public event EventHandler<DeviceChangedEventArgs> DeviceChanged;
        public event EventHandler<ITSettingEventArgs> ITSettingsActionEvent;

        protected override void OnPluginStarting()
        {
            TemporaryResource.Initialize();
            Agent.PluginManager.FindPluginByType<IDisplayService>()?.GetSettingsPlugin(this);
            // As the peripheral commodities do: the handler first, then a client that already runs.
            JalraRix.DPeM.Broker.Client.StatusEvent += Client_StatusEvent;
            IClient client = JalraRix.DPeM.Broker.Client.StartImpersonator();
            if (client != null)
            {
                Client_StatusEvent(ClientStatus.Connected, client);
            }
        }

        private void Client_StatusEvent(ClientStatus status, IClient client)
        {
            lock (_devices)
            {
                if (status == ClientStatus.Connected && client != null)
                {
                    if (_client == client)
                    {
                        return;
                    }
                    _client = client;
                    client.DeviceManager.DeviceAddedEvent += OnDeviceAdded;
                    client.DeviceManager.DeviceRemovedEvent += OnDeviceRemoved;
                    foreach (IPhysicalDevice device in client.DeviceManager.Devices)
                    {
                        Follow(device);
                    }
                }
                else
                {
                    _client = null;
                }
            }
        }

        private void OnDeviceAdded(IPhysicalDevice device)
        {
            Follow(device);
            DeviceChanged?.Invoke(this, new DeviceChangedEventArgs { type = DeviceChangedType.InstanceAdded, device_peripherals = Map(device) });
        }

        private void OnDeviceRemoved(Guid id)
        {
            Device_Peripherals device;
            lock (_devices)
            {
                if (!_devices.Remove(id, out device))
                {
                    device = new Device_Peripherals { ID = id.ToString() };
                }
            }
            DeviceChanged?.Invoke(this, new DeviceChangedEventArgs { type = DeviceChangedType.InstanceRemoved, device_peripherals = device });
        }

        /// <summary>
        /// Raises PropertyValues, with the property that changed, on the broker's change events of a
        /// physical device and of its logical devices.
        /// </summary>
        private void Follow(IPhysicalDevice device)
        {
            device.DeviceAddedEvent += logical =>
            {
                Follow(logical);
                Changed(device, "ConnectedDeviceInfo");
            };
            device.DeviceRemovedEvent += id => Changed(device, "ConnectedDeviceInfo");
            if (device is IPhysicalDeviceDongle dongle)
            {
                dongle.PairedDeviceCountChanged += (sender, count) => Changed(device, "PairedDeviceCount");
            }
            else if (device is IPhysicalAudioDeviceDongle audioDongle)
            {
                audioDongle.PairedDeviceCountChanged += (sender, count) => Changed(device, "PairedDeviceCount");
                audioDongle.ActiveDeviceIdChanged += (sender, id) => Changed(device, "ActiveDeviceId");
            }
            foreach (ILogicalDevice logical in device.Devices)
            {
                Follow(logical);
            }
        }

        private void Follow(ILogicalDevice device)
        {
            if (device is ILogicalDevice3 io)
            {
                io.PairedHostNameChanged += (sender, index, name) => Changed(device, $"PairedHostName{index}");
            }
            if (device is ILogicalDeviceHeadset headset)
            {
                headset.Band1GainChanged += (sender, gain) => Changed(device, "Band1Gain");
                headset.Band2GainChanged += (sender, gain) => Changed(device, "Band2Gain");
                headset.Band3GainChanged += (sender, gain) => Changed(device, "Band3Gain");
                headset.Band4GainChanged += (sender, gain) => Changed(device, "Band4Gain");
                headset.Band5GainChanged += (sender, gain) => Changed(device, "Band5Gain");
                headset.FirmwareVersionCaseChanged += (sender, version) => Changed(device, "FirmwareVersionCase");
                headset.GestureControlAssignedActionChanged += (sender, actions) => Changed(device, "GestureControlAssignedAction");
                headset.MicNoiseCancellationChanged += (sender, on) => Changed(device, "MicNoiseCancellation");
                headset.MicNCIncomingChanged += (sender, on) => Changed(device, "MicNCIncoming");
                headset.SidetoneChanged += (sender, on) => Changed(device, "Sidetone");
                headset.SidetoneLevelChanged += (sender, level) => Changed(device, "SidetoneLevel");
                headset.IsWearDetectionEnabledChanged += (sender, on) => Changed(device, "WearDetection");
                headset.IsWearDetectionPauseMusicEnabledChanged += (sender, on) => Changed(device, "IsWearDetectionPauseMusicEnabled");
                headset.IsWearDetectionMuteMicEnabledChanged += (sender, on) => Changed(device, "IsWearDetectionMuteMicEnabled");
                headset.IsWearDetectionAnswerCallsEnabledChanged += (sender, on) => Changed(device, "IsWearDetectionAnswerCallsEnabled");
                headset.WearDetectionQuickPauseChanged += (sender, quickPause) => Changed(device, "WearDetectionQuickPause");
                headset.IsAutoPowerOffEnabledChanged += (sender, on) => Changed(device, "IsAutoPowerOffEnabled");
            }
        }

        private void Changed(IDevice device, string property)
        {
            DeviceChanged?.Invoke(this, new DeviceChangedEventArgs { type = DeviceChangedType.PropertyValues, device_peripherals = Map(device), changedProperty = property });
        }

        /// <summary>
        /// A device as the pages read it: its kind under the type's first name (PhysicalDongle,
        /// PhysicalAudioDongle, LogicalHeadset, LogicalAirAudio, LogicalMouse, ...), and its values
        /// under the names of the commodities' members (WearDetection: the device's IsWearDetectionEnabled;
        /// WearDetectionQuickPause: its name, Off or On). The earbuds' gesture lists are the UTF-8 JSON
        /// that the device gives (its supported actions: every action that each gesture can take, the
        /// first of a gesture its default).
        /// </summary>
        private Device_Peripherals Map(IDevice device)
        {
            var peripheral = new Device_Peripherals
            {
                ID = device.Id.ToString(),
                Name = device.Name,
                LogicalDeviceType = typeof(DeviceType).GetFields(BindingFlags.Public | BindingFlags.Static).First(f => Equals(f.GetValue(null), device.Type)).Name,
            };
            peripheral.Properties["ModelNumber"] = device.ModelNumber;
            peripheral.Properties["FirmwareVersion"] = device.FirmwareVersion.ToString();
            if (device is IPhysicalDevice physical)
            {
                peripheral.Properties["ConnectedDeviceInfo"] = JsonConvert.SerializeObject(physical.Devices.Select(d => new { Id = d.Id.ToString(), d.Name, IsConnected = true }));
                lock (_devices)
                {
                    _devices[device.Id] = peripheral;
                }
            }
            if (device is IPhysicalDeviceDongle dongle)
            {
                peripheral.Properties["PairedDeviceCount"] = dongle.PairedDeviceCount.ToString();
            }
            else if (device is IPhysicalAudioDeviceDongle audioDongle)
            {
                peripheral.Properties["PairedDeviceCount"] = audioDongle.PairedDeviceCount.ToString();
                peripheral.Properties["ActiveDeviceId"] = audioDongle.ActiveDeviceId.ToString();
            }
            if (device is ILogicalDevice2 logical)
            {
                peripheral.Properties["PhysicalDeviceFirmwareVersion"] = logical.ParentPhysicalDevice.FirmwareVersion.ToString();
                peripheral.Properties["PairedHostName1"] = logical.PairedHostName1;
                peripheral.Properties["PairedHostName2"] = logical.PairedHostName2;
                peripheral.Properties["PairedHostName3"] = logical.PairedHostName3;
            }
            if (device is ILogicalDeviceHeadset headset)
            {
                peripheral.Properties["IsPresetsSupported"] = headset.IsPresetsSupported.ToString();
                peripheral.Properties["Band1Gain"] = headset.Band1Gain.ToString();
                peripheral.Properties["Band2Gain"] = headset.Band2Gain.ToString();
                peripheral.Properties["Band3Gain"] = headset.Band3Gain.ToString();
                peripheral.Properties["Band4Gain"] = headset.Band4Gain.ToString();
                peripheral.Properties["Band5Gain"] = headset.Band5Gain.ToString();
                peripheral.Properties["MicNoiseCancellation"] = headset.MicNoiseCancellation.ToString();
                peripheral.Properties["MicNCIncoming"] = headset.MicNCIncoming.ToString();
                peripheral.Properties["Sidetone"] = headset.Sidetone.ToString();
                peripheral.Properties["SidetoneLevel"] = headset.SidetoneLevel.ToString();
            }
            if (device is ILogicalDeviceHeadset earbuds && device.Type == DeviceType.LogicalAirAudio)
            {
                peripheral.Properties["FirmwareVersionCase"] = earbuds.FirmwareVersionCase.ToString();
                peripheral.Properties["GestureControlAssignedAction"] = Encoding.UTF8.GetString(earbuds.GetGestureControlAssignedActions() ?? Array.Empty<byte>());
                peripheral.Properties["DefaultGestureControlAssignedAction"] = Encoding.UTF8.GetString(earbuds.GetGestureControlSupportedActions() ?? Array.Empty<byte>());
                peripheral.Properties["WearDetection"] = earbuds.IsWearDetectionEnabled.ToString();
                peripheral.Properties["IsWearDetectionPauseMusicEnabled"] = earbuds.IsWearDetectionPauseMusicEnabled.ToString();
                peripheral.Properties["IsWearDetectionMuteMicEnabled"] = earbuds.IsWearDetectionMuteMicEnabled.ToString();
                peripheral.Properties["IsWearDetectionAnswerCallsEnabled"] = earbuds.IsWearDetectionAnswerCallsEnabled.ToString();
                peripheral.Properties["WearDetectionQuickPause"] = earbuds.WearDetectionQuickPause.ToString();
                peripheral.Properties["IsAutoPowerOffEnabled"] = earbuds.IsAutoPowerOffEnabled.ToString();
            }
            return peripheral;
        }

        private static string PathOf(string name) => Path.Combine(GlobalDefinitions.ResourcePath, name);

        private T Read<T>(string name) where T : class
        {
            string info = string.Empty;
            string path = PathOf(name);
            string json = File.Exists(path) ? SOLTARIXFileSecurity.GetSerializedJsonString(path, ref info) : string.Empty;
            return string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<T>(json);
        }

        private bool Write(string name, object value)
        {
            string info = string.Empty;
            Directory.CreateDirectory(GlobalDefinitions.ResourcePath);
            return SOLTARIXFileSecurity.SetJsonContentFromSerializedString(JsonConvert.SerializeObject(value), PathOf(name), ref info);
        }

        public Task<DeviceHelper> GetDevices()
        {
            IClient client = _client;
            var devices = client == null ? new List<Device_Peripherals>() : client.DeviceManager.Devices.SelectMany(d => d.Devices.Select(Map).Prepend(Map(d))).ToList();
            return Task.FromResult(new DeviceHelper { deviceInfo = devices });
        }

        /// <summary>
        /// Reads the configuration; when notify, tells listeners the IT lock settings it holds.
        /// </summary>
        public Task<SOLTARIXSettings> ReloadAppConfigData(bool notify = true)
        {
            SOLTARIXSettings settings;
            lock (_lock)
            {
                settings = Read<SOLTARIXSettings>("SOLTARIXSettings.json") ?? new SOLTARIXSettings();
            }
            if (notify)
            {
                var args = new ITSettingEventArgs();
                foreach (var property in typeof(LockSettings).GetProperties())
                {
                    args.ChangedSettings[property.Name] = property.GetValue(settings.LockSettings);
                }
                ITSettingsActionEvent?.Invoke(this, args);
            }
            return Task.FromResult(settings);
        }

        public Task<List<SOLTARIXMonitorSettings>> ReloadMonitorSettings(string modelName)
        {
            lock (_lock)
            {
                return Task.FromResult(Read<List<SOLTARIXMonitorSettings>>($"Monitor_{modelName}.json") ?? new List<SOLTARIXMonitorSettings>());
            }
        }

        public Task<bool> WriteMonitorSettings(string modelName, List<SOLTARIXMonitorSettings> monitorSettings)
        {
            lock (_lock)
            {
                return Task.FromResult(Write($"Monitor_{modelName}.json", monitorSettings));
            }
        }

        public Task<List<string>> GetInfos()
        {
            lock (_lock)
            {
                return Task.FromResult(Read<List<string>>("InfoHash.json") ?? new List<string>());
            }
        }

        public Task<bool> AddInfo(string info)
        {
            lock (_lock)
            {
                var infos = Read<List<string>>("InfoHash.json") ?? new List<string>();
                return Task.FromResult(infos.Contains(info) || Write("InfoHash.json", infos.Append(info).ToList()));
            }
        }
    }
}
