/*
 * Holds the application-wide hotkey assignments, one HotkeyWinform per function, read from
 * DDMUserSettings by the function's numeric code. The constructor gives every property an empty
 * instance, then LoadPreference replaces most of them with stored values through
 * GetKey(HotkeyFun). A second GetKey overload maps a HotkeyFunTable value to the HotkeyFun of the
 * same name and reads the stored keys the same way. FindHKFunc runs every table value through that
 * overload to learn which function, if any, a key combination is already bound to.
 */
using DorreTia.Monitor;
using DorreTia.Utility;
using static DorreTia.Utility.Hotkey;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DorreTia.UISetting
{
    public class DDMHotKeySetting : ClassSetting, IDDMHotKeySetting
    {
        /// <summary>
        /// Hotkeys
        /// </summary>
        public HotkeyWinform hkOpenDDM { get; set; }
        public HotkeyWinform hkOpenDDMFull { get; set; }
        public HotkeyWinform hkEAMRU { get; set; }

        public HotkeyWinform hkSwapping2PIPPBP { get; set; }

        public HotkeyWinform hkPIPPosition { get; set; }

        public HotkeyWinform hkPBPZoom { get; set; }

        public HotkeyWinform hkUnderScan { get; set; }

        public HotkeyWinform hkVisionEngineToggle { get; set; }

        public HotkeyWinform hkDarkStablizer { get; set; }

        public HotkeyWinform hkUSBKVMToggleInputSource { get; set; }

        public HotkeyWinform hkUSBSwitch { get; set; }


        public HotkeyWinform hkNetworkKVMToggleInputSource { get; set; }
        public HotkeyWinform hkInput1 { get; set; }
        public HotkeyWinform hkInput2 { get; set; }
        public HotkeyWinform hkInput3 { get; set; }
        public HotkeyWinform hkInput4 { get; set; }
        public HotkeyWinform hkToggle2InputSource { get; set; }
        public HotkeyWinform hkToggleInputSource { get; set; }

        public HotkeyWinform hkFavoriteHotkeyInput { get; set; }

        public HotkeyWinform hkBrightness1 { get; set; }
        public HotkeyWinform hkBrightness2 { get; set; }
        public HotkeyWinform hkContrast1 { get; set; }
        public HotkeyWinform hkContrast2 { get; set; }

        public HotkeyWinform hkKVMRestoreMouseCursor { get; set; }

        /// <summary>
        /// Every property starts non-null; hkInput1 to hkInput4 are not read by LoadPreference, so
        /// they keep these empty instances.
        /// </summary>
        public DDMHotKeySetting()
        {
            // Uses the inherited monitorID with the fixed value "DDM"; no monitor info is set on
            // this object.
            monitorID = "DDM";
            hkOpenDDM = new HotkeyWinform();
            hkOpenDDMFull = new HotkeyWinform();
            hkEAMRU = new HotkeyWinform();
            hkSwapping2PIPPBP = new HotkeyWinform();
            hkPIPPosition = new HotkeyWinform();
            hkPBPZoom = new HotkeyWinform();
            hkUnderScan = new HotkeyWinform();
            hkVisionEngineToggle = new HotkeyWinform();
            hkDarkStablizer = new HotkeyWinform();
            hkUSBKVMToggleInputSource = new HotkeyWinform();
            hkUSBSwitch = new HotkeyWinform();
            hkNetworkKVMToggleInputSource = new HotkeyWinform();
            hkInput1 = new HotkeyWinform();
            hkInput2 = new HotkeyWinform();
            hkInput3 = new HotkeyWinform();
            hkInput4 = new HotkeyWinform();
            hkToggle2InputSource = new HotkeyWinform();
            hkToggleInputSource = new HotkeyWinform();
            hkFavoriteHotkeyInput = new HotkeyWinform();
            hkBrightness1 = new HotkeyWinform();
            hkBrightness2 = new HotkeyWinform();
            hkContrast1 = new HotkeyWinform();
            hkContrast2 = new HotkeyWinform();
            hkKVMRestoreMouseCursor = new HotkeyWinform();
            LoadPreference();
        }

        /// <summary>
        /// Each call reads storage again and replaces the HotkeyWinform objects, so references
        /// taken before the call keep the old values.
        /// </summary>
        public bool LoadPreference()
        {
            hkOpenDDM = GetKey(HotkeyFun.MenuLauncher);
            hkOpenDDMFull = GetKey(HotkeyFun.MainMenu);
            hkEAMRU = GetKey(HotkeyFun.EAMRU);
            hkSwapping2PIPPBP = GetKey(HotkeyFun.Swapping2PIPPBP);
            hkPIPPosition = GetKey(HotkeyFun.PIPPosition);
            hkPBPZoom = GetKey(HotkeyFun.PBPZoom);
            hkUnderScan = GetKey(HotkeyFun.UnderScan);
            hkVisionEngineToggle = GetKey(HotkeyFun.VisionEngineToggle);
            hkDarkStablizer = GetKey(HotkeyFun.DarkStablizer);
            hkUSBKVMToggleInputSource = GetKey(HotkeyFun.USBKVMToggleInputSource);
            hkKVMRestoreMouseCursor = GetKey(HotkeyFun.KVMRestoreMouseCursor);
            hkUSBSwitch = GetKey(HotkeyFun.USBSwitch);
            hkNetworkKVMToggleInputSource = GetKey(HotkeyFun.NetworkKVMToggleInputSource);

            hkToggle2InputSource = GetKey(HotkeyFun.Toggle2InputSource);
            hkToggleInputSource = GetKey(HotkeyFun.ToggleInputSource);
            hkFavoriteHotkeyInput = GetKey(HotkeyFun.FavoriteHotkeyInput);
            hkBrightness1 = GetKey(HotkeyFun.BCBrightness1);
            hkBrightness2 = GetKey(HotkeyFun.BCBrightness2);
            hkContrast1 = GetKey(HotkeyFun.BCContrast1);
            hkContrast2 = GetKey(HotkeyFun.BCContrast2);
            return true;
        }

        /// <summary>
        /// Builds the combination from the stored int list: modifier codes set the flags and the
        /// remaining entry becomes key. For example, a list of Keys.Control, Keys.Shift and Keys.F5
        /// gives Ctrl+Shift with key 116.
        /// </summary>
        public HotkeyWinform GetKey(HotkeyFun function)
        {
            HotkeyWinform hk = new HotkeyWinform();
            // The enum's int value is the lookup code passed to storage.
            List<int> keys = DDMUserSettings.getHotKey((int)function);
            hk.setHotkeyBykeyList(keys);
            Keys kExcSp;
            // A key of -1 skips the special-key step. For keys that getKeyExclusiveSpecial
            // accepts, keyExclusiveSpecial is set to that key; rejected ones such as Tab or LWin
            // keep the value setHotkeyBykeyList gave them.
            if(hk.key != -1){
                if (hk.getKeyExclusiveSpecial((Keys)hk.key, out kExcSp)){
                    hk.setKeyExclusiveSpecial(kExcSp);
                }
            }

            return hk;
        }

        public HotkeyWinform GetKey(HotkeyFunTable function)
        {
            // Fallback for any table value without a case below, such as HotkeyFunTable.None,
            // which therefore reads the PIPPosition hotkey.
            HotkeyFun key = HotkeyFun.PIPPosition;
            switch (function)
            {
                case HotkeyFunTable.PIPPosition:
                    key = HotkeyFun.PIPPosition;
                    break;
                case HotkeyFunTable.PBPZoom:
                    key = HotkeyFun.PBPZoom;
                    break;
                case HotkeyFunTable.UnderScan:
                    key = HotkeyFun.UnderScan;
                    break;
                case HotkeyFunTable.VisionEngineToggle:
                    key = HotkeyFun.VisionEngineToggle;
                    break;
                case HotkeyFunTable.DarkStablizer:
                    key = HotkeyFun.DarkStablizer;
                    break;
                case HotkeyFunTable.USBKVMToggleInputSource:
                    key = HotkeyFun.USBKVMToggleInputSource;
                    break;
                case HotkeyFunTable.KVMRestoreMouseCursor:
                    key = HotkeyFun.KVMRestoreMouseCursor;
                    break;
                case HotkeyFunTable.USBSwitch:
                    key = HotkeyFun.USBSwitch;
                    break;
                case HotkeyFunTable.Swapping2PIPPBP:
                    key = HotkeyFun.Swapping2PIPPBP;
                    break;
                case HotkeyFunTable.MenuLauncher:
                    key = HotkeyFun.MenuLauncher;
                    break;
                case HotkeyFunTable.MainMenu:
                    key = HotkeyFun.MainMenu;
                    break;
                case HotkeyFunTable.EAMRU:
                    key = HotkeyFun.EAMRU;
                    break;
                case HotkeyFunTable.NetworkKVMToggleInputSource:
                    key = HotkeyFun.NetworkKVMToggleInputSource;
                    break;

                case HotkeyFunTable.Toggle2InputSource:
                    key = HotkeyFun.Toggle2InputSource;
                    break;
                case HotkeyFunTable.ToggleInputSource:
                    key = HotkeyFun.ToggleInputSource;
                    break;
                case HotkeyFunTable.FavoriteHotkeyInput:
                    key = HotkeyFun.FavoriteHotkeyInput;
                    break;
                case HotkeyFunTable.BCBrightness1:
                    key = HotkeyFun.BCBrightness1;
                    break;
                case HotkeyFunTable.BCBrightness2:
                    key = HotkeyFun.BCBrightness2;
                    break;
                case HotkeyFunTable.BCContrast1:
                    key = HotkeyFun.BCContrast1;
                    break;
                case HotkeyFunTable.BCContrast2:
                    key = HotkeyFun.BCContrast2;
                    break;
            }
            // Skips the special-key step of the other overload; CompareKey ignores
            // keyExclusiveSpecial, so FindHKFunc is unaffected.
            HotkeyWinform hk = new HotkeyWinform();
            List<int> keys = DDMUserSettings.getHotKey((int)key);
            hk.setHotkeyBykeyList(keys);
            return hk;
        }

        /// <summary>
        /// Walks the table values in Enum.GetValues order, ascending by underlying value, reading
        /// each one from storage, and returns the first whose key and modifiers match; it returns
        /// None when nothing matches. An empty combination matches the first value whose stored
        /// list is null or empty, since both end with key 0 and no modifiers.
        /// </summary>
        public HotkeyFunTable FindHKFunc(HotkeyWinform hk)
        {
            HotkeyFunTable ret = HotkeyFunTable.None;
            // Each pass costs one storage read per table value, because GetKey does not cache.
            foreach (HotkeyFunTable func in Enum.GetValues(typeof(HotkeyFunTable)))
            {
                HotkeyWinform comparedHK = GetKey(func);
                if (hk.CompareKey(comparedHK))
                {
                    ret = func;
                    break;
                }
            }
            return ret;
        }



    }
}
