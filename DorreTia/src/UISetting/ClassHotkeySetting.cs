/*
 * Keeps one registry of hotkey settings keyed by monitor device ID. Lookups and inserts run under
 * a single static lock, so two threads asking for the same device get one shared HotkeySetting.
 */
using DorreTia.Monitor;
using System.Collections.Generic;

namespace DorreTia.UISetting
{
    public class ClassHotkeySetting
    {

        public Dictionary<string, HotkeySetting> HotkeySettings { get; set; } = new Dictionary<string, HotkeySetting>();

        public ClassHotkeySetting()
        {
        }

        public static ClassHotkeySetting GetInstance()
        {
            if (INSTANCE == null)
            {
                INSTANCE = new ClassHotkeySetting();
            }
            return INSTANCE;
        }


        public HotkeySetting GetHotkeySetting(MonitorInfo info)
        {
            lock (Lock)
            {
                // Recreates the map if it was set to null through the public setter; a null info
                // also replaces it, dropping every cached entry.
                if (HotkeySettings == null || info == null)
                {
                    HotkeySettings = new Dictionary<string, HotkeySetting>();
                }

                HotkeySetting hk;
                if (!HotkeySettings.TryGetValue(info.DeviceID, out hk))
                {
                    hk = new HotkeySetting(info);
                    HotkeySettings[info.DeviceID] = hk;
                }
                return hk;
            }
        }

        private static readonly object Lock = new object();

        private static ClassHotkeySetting INSTANCE = null;
    }
}
