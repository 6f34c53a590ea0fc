using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SOLTARIX.SA.Common;
using SOLTARIX.SA.Common.Settings;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Interfaces;

namespace SOLTARIX.SA.Plugins.SettingsManager
{
    /// <summary>
    /// The settings manager: the application configuration, per-model monitor settings, the trusted
    /// metadata hashes and the temporary resource list, kept as JSON under GlobalDefinitions.ResourcePath.
    /// </summary>
    [Plugin("{5E2F8C1A-7D3B-4C6E-9A1F-2B8D4E6F0A13}", "SettingsManagerPlugin", PluginOrderGroupType.OrderGroup0, Version = "1.0.0")]
    [Descriptor(Description = "SOLTARIX settings manager.")]
    [PublishedUnelevatedInterface(new[] { typeof(IDeviceManagerSA), typeof(ISettingsManagerDev) })]
    public class SettingsManagerPlugin : BaseAgentPlugin, IDeviceManagerSA, ISettingsManagerDev
    {
        private readonly object _lock = new object();

        public SettingsManagerPlugin(IAgent agent)
            : base(agent, "SettingsManager")
        {
        }

        public event EventHandler<DeviceChangedEventArgs> DeviceChanged;
        public event EventHandler<ITSettingEventArgs> ITSettingsActionEvent;

        protected override void OnPluginStarting()
        {
            TemporaryResource.Initialize();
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

        public Task<DeviceHelper> GetDevices() => Task.FromResult(new DeviceHelper());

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
