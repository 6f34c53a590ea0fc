/*
 * Decides whether stored network settings predate version 1.1 and upgrades them: an older object
 * gets an empty monitor list, and every object passed in leaves stamped as 1.1.
 */
using System;
using System.Collections.Generic;

namespace DorreTia.Utility
{
    public class DDMNetworkUserSettingsVersionControl
    {
        public const double NewestVersion = 1.1;
        public static Boolean IsNeedUpgrade(double version)
        {
            if (version >= NewestVersion)
                return false;
            return true;
        }

        public static void VersionControl(ref DDMNetworkUserSettings userSettings)
        {
            if (userSettings.Version < NewestVersion)
            {
                userSettings._NetworkKVMMonitorList = new List<string>();
            }
            userSettings.Version = NewestVersion;
        }
    }
}
