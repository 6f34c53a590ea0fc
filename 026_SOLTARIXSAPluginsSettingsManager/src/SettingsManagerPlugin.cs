using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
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
    /// and the connected peripherals, as the peripheral broker reports them.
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
                }
                else
                {
                    _client = null;
                }
            }
        }

        private void OnDeviceAdded(IPhysicalDevice device)
        {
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
        /// A physical device as the pages read it: its kind under the type's first name (PhysicalDongle,
        /// PhysicalAudioDongle, ...), and the values the broker gives of it.
        /// </summary>
        private Device_Peripherals Map(IPhysicalDevice device)
        {
            var peripheral = new Device_Peripherals
            {
                ID = device.Id.ToString(),
                Name = device.Name,
                LogicalDeviceType = typeof(DeviceType).GetFields(BindingFlags.Public | BindingFlags.Static).First(f => Equals(f.GetValue(null), device.Type)).Name,
            };
            peripheral.Properties["ModelNumber"] = device.ModelNumber;
            peripheral.Properties["FirmwareVersion"] = device.FirmwareVersion.ToString();
            peripheral.Properties["ConnectedDeviceInfo"] = JsonConvert.SerializeObject(device.Devices.Select(d => new { Id = d.Id.ToString(), d.Name, IsConnected = true }));
            if (device is IPhysicalDeviceDongle dongle)
            {
                peripheral.Properties["PairedDeviceCount"] = dongle.PairedDeviceCount.ToString();
            }
            else if (device is IPhysicalAudioDeviceDongle audioDongle)
            {
                peripheral.Properties["PairedDeviceCount"] = audioDongle.PairedDeviceCount.ToString();
                peripheral.Properties["ActiveDeviceId"] = audioDongle.ActiveDeviceId.ToString();
            }
            lock (_devices)
            {
                _devices[device.Id] = peripheral;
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
            var devices = client == null ? new List<Device_Peripherals>() : client.DeviceManager.Devices.Select(Map).ToList();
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
