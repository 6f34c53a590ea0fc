/*
 * Keeps one lazily created registry of gaming settings keyed by monitor device ID. An entry is
 * built on first request and the cached one is returned after that. Reset runs on the cached entry
 * and is saved straight away.
 */
using DorreTia.Monitor;
using System;
using System.Collections.Generic;

namespace DorreTia.UISetting
{
    public class ClassGamingSetting
    {
        private static ClassGamingSetting INSTANCE;
        public Dictionary<String, GamingSetting> GamingSettings { get; set; }

        public ClassGamingSetting()
        {
            if (GamingSettings == null)
            {
                GamingSettings = new Dictionary<String, GamingSetting>();
            }
        }

        public static ClassGamingSetting GetInstance()
        {
            if (INSTANCE == null)
            {
                INSTANCE = new ClassGamingSetting();
            }

            return INSTANCE;
        }


        /// <summary>
        /// Constructs a GamingSetting, and with it a HotkeySetting, only when the device ID is not
        /// yet cached.
        /// </summary>
        public GamingSetting GetGamingSetting(MonitorInfo info)
        {
            GamingSetting gaming;
            if (!GamingSettings.ContainsKey(info.DeviceID))
            {
                gaming = new GamingSetting(info);
                GamingSettings[info.DeviceID] = gaming;
            }
            else
            {
                gaming = GamingSettings[info.DeviceID];
            }
            return gaming;
        }

        /// <summary>
        /// Works on the cached object, so the cached GamingSetting holds the reset hotkeys
        /// in memory after the reset is saved.
        /// </summary>
        public void ResetSettings(MonitorInfo info)
        {
            GamingSetting gaming = GetGamingSetting(info);
            // Reset must come before SavePreference, or the old hotkeys would be written back.
            gaming.ResetSettings();
            gaming.SavePreference();
        }



    }
}
