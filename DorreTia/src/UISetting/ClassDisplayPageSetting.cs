/*
 * Keeps one lazily created registry that maps a monitor's device ID to its display page setting,
 * building and caching an entry the first time a monitor is asked for. Each entry holds one flag,
 * whether the display stays in extend mode. The flag is read from DDMMonitorSettings by model and
 * service tag when the entry is built, and written back on save. Resetting goes through the cached
 * entry: the flag is cleared in memory, then saved.
 */
using DorreTia.Monitor;
using DorreTia.Utility;
using System;
using System.Collections.Generic;

namespace DorreTia.UISetting
{
    public class ClassDisplayPageSetting
    {
        /// <summary>
        /// Created by the first GetInstance call and returned by every later one.
        /// </summary>
        private static ClassDisplayPageSetting INSTANCE;
        /// <summary>
        /// Dictionary of display page settings by device ID
        /// </summary>
        public Dictionary<String, DisplayPageSetting> DisplayPageSettings { get; set; }

        public ClassDisplayPageSetting()
        {
            if (DisplayPageSettings == null)
            {
                DisplayPageSettings = new Dictionary<String, DisplayPageSetting>();
            }
        }

        public static ClassDisplayPageSetting GetInstance()
        {
            if (INSTANCE == null)
            {
                INSTANCE = new ClassDisplayPageSetting();
            }

            return INSTANCE;
        }


        /// <summary>
        /// Repeated calls with the same DeviceID return the same cached object, so changes made by
        /// one caller are seen by the rest.
        /// </summary>
        public DisplayPageSetting GetDisplayPageSetting(MonitorInfo info)
        {
            // This instance is built, and its preference read from storage, even on a cache hit,
            // because TryGetValue overwrites the variable.
            DisplayPageSetting dspSetting = new DisplayPageSetting(info);
            try
            {
                if (!DisplayPageSettings.TryGetValue(info.DeviceID, out dspSetting))
                {
                    dspSetting = new DisplayPageSetting(info);
                    DisplayPageSettings[info.DeviceID] = dspSetting;
                }
            }
            catch (Exception e) { }
            return dspSetting;
        }

        public void ResetSettings(MonitorInfo info)
        {
            DisplayPageSetting display = GetDisplayPageSetting(info);
            display.ResetSettings();
            display.SavePreference();
        }

    }


    public class DisplayPageSetting : ClassSetting
    {
        public bool displayAlwaysInExtendMode { get; set; } = false;

        /// <summary>
        /// setMonitorInfo is called before LoadPreference, which reads dsp.model and
        /// dsp.serviceTag.
        /// </summary>
        public DisplayPageSetting(MonitorInfo info)
        {
            setMonitorInfo(info);
            LoadPreference();
        }

        public bool SavePreference()
        {
            DDMMonitorSettings.setProjectInExtend(dsp.model, dsp.serviceTag, displayAlwaysInExtendMode);
            return true;
        }

        /// <summary>
        /// Loads whether the display is marked to stay in extend mode.
        /// </summary>
        /// <returns></returns>
        public bool LoadPreference()
        {
            displayAlwaysInExtendMode = DDMMonitorSettings.isProjectInExtend(dsp.model, dsp.serviceTag);
            return true;
        }

        /// <summary>
        ///  default display page setting 
        /// </summary>
        /// <returns></returns>
        public void ResetSettings()
        {
            // Only changes memory; SavePreference must follow for the stored flag to change, as
            // ClassDisplayPageSetting.ResetSettings does.
            displayAlwaysInExtendMode = false;
        }


    }
}
