/*
 * Serves as the base for per-monitor settings kept in the registry. setMonitorInfo or setMonitorID
 * fixes the monitor key, falling back to "unKnow" when the ID is missing. SetValue and
 * GetValueWithDefault store and read serialized values under MonitorSettings\<id>. The preference
 * version is read and written with an empty path.
 */
using DorreTia.Monitor;

namespace DorreTia.Utility
{
    public class ClassSetting
    {
        protected MonitorInfo info { get; set; }
        public DDMSettingParams dsp { get; set; }

        protected string monitorID { get; set; }

        // Preference version part
        public string getPreferenceVersion()
        {
            return (string)RegistryHandler.ReadRegistry("", "PREFERENCE_VERSION", "");
        }

        public void setPreferenceVersion(string version)
        {
            RegistryHandler.WriteRegistry("", "PREFERENCE_VERSION", version);
        }

        public void clearPreference()
        {
            RegistryHandler.DeleteDDMRootRegistry();
        }

        internal void setMonitorID(string id)
        {
            monitorID = id;
            if (monitorID == null || monitorID.Length == 0)
            {
                Logger.LogLine(LogLevel.Debug, "ClassSetting setMonitorID error, monitorID = " + monitorID);
                monitorID = "unKnow";
            }
        }

        public void setMonitorInfo(MonitorInfo info)
        {
            this.info = info;
            if (info == null || info.DeviceID == null || (info.DeviceID).Length == 0)
            {
                Logger.LogLine(LogLevel.Debug, string.Format("{0} setMonitorInfo error, info = {1}, monitorID = {2}", this.GetType().Name, info, info?.DeviceID));
                monitorID = "unKnow";
            }
            else
            {
                monitorID = info.DeviceID;
            }

            // dsp is refreshed even when the ID has fallen back to "unKnow".
            this.dsp = MonitorInfo.GetDDMSettingParams(info);
        }

        protected object GetValueWithDefault(string MonitorID, string key, object objDefault)
        {
            // The default is serialized first, so both paths return a serialized string that the
            // caller must deserialize. An empty or null key skips the registry and returns the
            // serialized default.
            string value = Serialization.Serialize(objDefault);

            if (key != "" && key != null)
            {
                string MonitorKey = @"MonitorSettings\" + MonitorID + @"\";
                value = (string)RegistryHandler.ReadRegistry(MonitorKey, key, value);
            }
            return value;
        }

        protected void SetValue(string MonitorID, string key, object value)
        {
            string jsonvalue = Serialization.Serialize(value);

            string path = "MonitorSettings\\" + MonitorID;

            RegistryHandler.WriteRegistry(path, key, jsonvalue);
        }
    }
}
