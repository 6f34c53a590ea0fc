/*
 * Brings a stored user-settings object up to version 1.7 step by step. Each version threshold the
 * object is below applies its change in order, so a 1.0 object receives every step, and the
 * version is then set to 1.7.
 */
using System;
using System.Collections.Generic;

namespace DorreTia.Utility
{
    public class DDMUserSettingsVersionControl
    {
        public const double NewestVersion = 1.7;
        public static Boolean IsNeedUpgrade(double version)
        {
            if (version >= NewestVersion)
                return false;
            return true;
        }

        public static void VersionControl(ref DDMUserSettings userSettings)
        {
            if (userSettings.Version < 1.1)
            {
                userSettings.Hotkeys.Add(new Hotkey(14, new List<Int32>()));
            }
            if (userSettings.Version < 1.2)
            {
                userSettings.Profiles = new List<EAProfile>();
            }
            if (userSettings.Version < 1.3)
            {
                // The data access state follows the registry language check: NotChinaSKU when it
                // returns false, Unknow otherwise.
                if (NetworkAccessHandler.CheckRegistryisZH() == false)
                    userSettings.NetworkDataAccess = DDMUserSettings.NetworkDataAccessState.NotChinaSKU;
                else userSettings.NetworkDataAccess = DDMUserSettings.NetworkDataAccessState.Unknow;
            }
            // Example: a 1.5 object skips the first three steps, gains hotkeys 15–18 here and then
            // 20, 11 and 19 below.
            if (userSettings.Version < 1.6)
            {
                userSettings.Hotkeys.Add(new Hotkey(15, new List<Int32>()));
                userSettings.Hotkeys.Add(new Hotkey(16, new List<Int32>()));
                userSettings.Hotkeys.Add(new Hotkey(17, new List<Int32>()));
                userSettings.Hotkeys.Add(new Hotkey(18, new List<Int32>()));
            }
            if (userSettings.Version < NewestVersion)
            {
                userSettings.Hotkeys.Add(new Hotkey(20, new List<Int32>()));
                userSettings.Hotkeys.Add(new Hotkey(11, new List<Int32>()));
                userSettings.Hotkeys.Add(new Hotkey(19, new List<Int32>()));
            }
            userSettings.Version = NewestVersion;
        }
    }
}
