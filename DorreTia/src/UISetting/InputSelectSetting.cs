/*
 * Holds each display's input friendly names, USB upstream ports and its HotkeySetting.
 * ClassInputSelect keeps one InputSelectSetting per monitor, keyed by name followed by DeviceID,
 * and creates it on first request. The constructor makes one entry for each default input source.
 * LoadPreference fills names from DDMMonitorSettings and ports from the per-monitor store, and
 * SavePreference writes both back. ResetSettings changes memory only, so
 * ClassInputSelect.ResetSettings follows it with SavePreference to store the defaults.
 */
using DorreTia.Monitor;
using DorreTia.Utility;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DorreTia.UISetting
{
    public class ClassInputSelect
    {
        private static ClassInputSelect INSTANCE;

        public Dictionary<string, InputSelectSetting> InputSelectSettings { get; set; }

        public ClassInputSelect()
        {
            if (InputSelectSettings == null)
            {
                InputSelectSettings = new Dictionary<string, InputSelectSetting>();
            }
        }

        public static ClassInputSelect GetInstance()
        {
            if (INSTANCE == null)
            {
                INSTANCE = new ClassInputSelect();
            }
            return INSTANCE;
        }

        public InputSelectSetting GetInputSelectSetting(MonitorInfo info)
        {
            InputSelectSetting r = null;
            try
            {
                // Key is info.name directly followed by info.DeviceID.
                string key = info.name + info.DeviceID;
                if (!InputSelectSettings.TryGetValue(key, out r))
                {
                    r = new InputSelectSetting(info);
                    InputSelectSettings[key] = r;
                }
            }
            catch (Exception) { }
            return r;
        }

        public void ResetSettings(MonitorInfo info)
        {
            InputSelectSetting setting = GetInputSelectSetting(info);
            setting.ResetSettings();
            setting.SavePreference();
        }
    }

    public class InputSelectSetting : ClassSetting
    {
        /// <summary>
        /// Hotkey setting
        /// </summary>
        public HotkeySetting hotkeySetting { get; set; }

        /// <summary>
        /// Input Name
        /// </summary>
        public Dictionary<int, string> InputName = new Dictionary<int, string>();
        
        /// <summary>
        /// USB upstream
        /// </summary>
        public Dictionary<int, USBUpstreamPort> USBIn = new Dictionary<int, USBUpstreamPort>();

        public InputSelectSetting(MonitorInfo info)
        {
            setMonitorInfo(info);

            // Only the keys of the default name table are used. Every input starts with an empty
            // friendly name and port NONE until LoadPreference runs.
            Dictionary<int, string> dic = InputSelectStructure.GetInputSourceNameDefault(info);
            foreach (KeyValuePair<int, string> kvp in dic)
            {
                int key = kvp.Key;
                String value = kvp.Value;
                InputName[key] = "";
                USBIn[key] = USBUpstreamPort.NONE;
            }
            
            // hotkeySetting must exist before LoadPreference, which calls its LoadPreference. The
            // HotkeySetting constructor already loaded once, so it loads twice here.
            hotkeySetting = new HotkeySetting(info);
            LoadPreference();
        }

        public bool LoadPreference()
        {
            // The keys are copied first, so the loop can assign entries without disturbing the
            // enumeration.
            List<int> keys = InputName.Keys.ToList();
            foreach (int key in keys)
            {
                String inputaNmae = DDMMonitorSettings.getInputFrendlyName(dsp.model, dsp.serviceTag, key);
                // A null or empty stored name is kept as "".
                if (inputaNmae == null || inputaNmae.Length == 0)
                {
                    InputName[key] = "";
                }
                else
                    InputName[key] = inputaNmae;
                // The stored integer, or 255 when missing, is cast directly to USBUpstreamPort.
                int iUSBIn = Convert.ToInt32(GetValueWithDefault(monitorID, "USBIn_" + key, 255));
                USBIn[key] = (USBUpstreamPort)iUSBIn;
            }
            hotkeySetting.LoadPreference();
            return true;
        }

        public bool SavePreference()
        {
            hotkeySetting.SavePreference();

            // Each name goes through SavePreferenceInputName, which also reassigns it in InputName
            // and writes it to DDMMonitorSettings.
            foreach (KeyValuePair<int, string> kvp in InputName)
            {
                int key = kvp.Key;
                String value = kvp.Value;
                SavePreferenceInputName(key, value);
            }

            foreach (KeyValuePair<int, USBUpstreamPort> kvp in USBIn)
            {
                int key = kvp.Key;
                USBUpstreamPort value = kvp.Value;
                SetValue(monitorID, "USBIn_" + key.ToString(), (int)value);
            }
            return true;
        }

        public bool SavePreferenceInputName(int inputId, String name)
        {
            InputName[inputId] = name;
            DDMMonitorSettings.setInputFrendlyName(dsp.model, dsp.serviceTag, inputId, name);
            return true;
        }

        /// <summary>
        /// Writes storage and updates the USBIn dictionary in memory.
        /// </summary>
        internal bool SaveUSBIn(int inputId, USBUpstreamPort usbPort)
        {
            USBIn[inputId] = usbPort;
            SetValue(monitorID, "USBIn_" + inputId.ToString(), (int)usbPort);
            return true;
        }


        /// <summary>
        /// Combines the default and friendly names. Example: default "HDMI 1" with friendly "Desk
        /// PC" gives "HDMI 1 - Desk PC". An empty friendly name, or one equal to the default, gives
        /// just "HDMI 1". An inputId missing from either table throws inside the try, is logged and
        /// yields "Error".
        /// </summary>
        public String getDisplayInputName(int inputId)
        {
            String dislayName = "Error";
            try
            {
                Dictionary<int, string> nameDict = InputSelectStructure.GetInputSourceNameDefault(info);
                String defaultInputName = nameDict[inputId];
                dislayName = defaultInputName;
                String frendlyName = InputName[inputId];
                if (frendlyName.Length > 0
                    && (!frendlyName.Equals(defaultInputName)))
                    dislayName = defaultInputName + " - " + frendlyName;
            }
            catch (Exception e) 
            {
                Logger.LogLine(LogLevel.Official, string.Format("{0} {1} exception, e = {2}", this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, e.Message));
            }
            return dislayName;
        }
        /// <summary>
        /// Every input's friendly name and USB port return to their defaults, so the following
        /// SavePreference writes those defaults.
        /// </summary>
        public void ResetSettings()
        {
            // The keys are copied so that values can be assigned while the loop runs.
            foreach (int key in InputName.Keys.ToList()) InputName[key] = "";
            foreach (int key in USBIn.Keys.ToList()) USBIn[key] = USBUpstreamPort.NONE;
            hotkeySetting.resetSettings("InputSelectSetting");
        }
    }
}
