/*
 * Keeps one shared registry of NetworkKvmSetting objects keyed by each monitor's DeviceID.
 * GetNetworkKvmSetting returns the stored object or stores a new one built from the MonitorInfo,
 * so later calls for the same DeviceID get the same object; ResetSettings goes through that lookup
 * and calls Reset on the result.
 */
using DorreTia.Monitor;
using System.Collections.Generic;
using DorreTia.Utility;
using System.Text.Json.Serialization;

namespace DorreTia.UISetting
{
    public class ClassNetworkKvmSetting
    {
        private static ClassNetworkKvmSetting INSTANCE;

        public Dictionary<string, NetworkKvmSetting> NetworkKvmSettings { get; set; }

        // Private constructor for singleton pattern to prevent instantiating.
        private ClassNetworkKvmSetting()
        {
            NetworkKvmSettings = new Dictionary<string, NetworkKvmSetting>();
        }

        public static ClassNetworkKvmSetting GetInstance()
        {
            // The instance is created on the first call and reused after that.
            if (INSTANCE == null)
            {
                INSTANCE = new ClassNetworkKvmSetting();
            }
            return INSTANCE;
        }

        public NetworkKvmSetting GetNetworkKvmSetting(MonitorInfo info)
        {
            // The fallback NetworkKvmSetting is built on every call, before the lookup runs, and
            // is kept only when the DeviceID has no entry yet.
            NetworkKvmSetting r = NetworkKvmSettings.GetValueOrDefault(info.DeviceID, new NetworkKvmSetting(info));
            NetworkKvmSettings[info.DeviceID] = r;

            return r;
        }
        public void ResetSettings(MonitorInfo info)
        {
            NetworkKvmSetting setting = GetNetworkKvmSetting(info);
            setting.Reset();
        }
    }
}
