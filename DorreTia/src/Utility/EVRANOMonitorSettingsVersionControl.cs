/*
 * Brings saved monitor settings up to version 1.2 and reports whether a stored version is older.
 */
using DorreTia.Profiles;
using System;
using System.Collections.Generic;

namespace DorreTia.Utility
{
    public class EVRANOMonitorSettingsVersionControl
    {
        public const double NewestVersion = 1.2;


        public static bool IsNeedUpgrade(double version) => version < NewestVersion;

        public static void VersionControl(ref EVRANOMonitorSettings monitorSettings)
        {
            // Settings older than 1.1 lose the first desktop's profiles before the version is
            // stamped; e.g. 1.0 is cleared and then set to 1.2, while 1.1 is only restamped.
            if (monitorSettings.Version < 1.1)
            {
                if(monitorSettings != null && monitorSettings.EasyArrangement.Desktops != null && monitorSettings.EasyArrangement.Desktops.Count > 0)
                {
                    monitorSettings.EasyArrangement.Desktops[0].ProfileMRU.Clear();
                    monitorSettings.EasyArrangement.Desktops[0].Profiles.Clear();
                    monitorSettings.EasyArrangement.Desktops[0].ProfileSettings = new List<ProfileSetting>();
                }
            }


            monitorSettings.Version = NewestVersion;
        }

    }
}
