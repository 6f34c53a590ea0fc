/*
 * Wraps a HotkeySetting for the same monitor; loading does nothing, while saving and resetting are
 * passed to that HotkeySetting.
 */
using DorreTia.Monitor;
using DorreTia.Utility;
using static DorreTia.Utility.Hotkey;

namespace DorreTia.UISetting
{
    public class GamingSetting : ClassSetting
    {
        public HotkeySetting hotkeySetting { get; set; }

        public GamingSetting(MonitorInfo info)
        {
            setMonitorInfo(info);

            // Created after setMonitorInfo, from the same info, so both refer to one monitor.
            hotkeySetting = new HotkeySetting(info);
            LoadPreference();
        }

        public bool LoadPreference()
        {
            return true;
        }


        public bool SavePreference()
        {
            hotkeySetting.SavePreference();
            return true;
        }

        public void ResetSettings()
        {
            // Does not save; ClassGamingSetting.ResetSettings calls SavePreference afterwards.
            hotkeySetting.SetDefaultSetting("GamingSetting");
        }



    }
}
