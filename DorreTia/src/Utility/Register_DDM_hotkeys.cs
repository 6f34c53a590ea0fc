/*
 * Registers and unregisters the program's global keyboard shortcuts on a form's window, and keeps
 * the shared hotkey settings and the saved user settings in step. Each shortcut is registered
 * under an id packed from its modifiers and key by GetWin32ID, so the same combination always maps
 * to the same id and can be unregistered or decoded back with ParseWin32ID. A static cache,
 * hkDDMsetting, points at the shared DDMHotKeySetting. The register paths read it and mark failed
 * entries with key -1, while the Change and Set methods replace its entries and save them through
 * DDMUserSettings. Native calls are marshalled with form.Invoke onto the thread that owns the
 * window.
 */
using DorreTia.UISetting;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DorreTia.Utility
{
    /// <summary>
    /// Used as one shared instance from GetInstance; every instance works on the same static
    /// settings cache.
    /// </summary>
    public class RegisterDDMHotkey
    {
        public static bool bIsHotkeyOnFocus { get; set; } = false;
        public static HotkeyFunTable CurrentFocusHKTextbox { get; set; } = HotkeyFunTable.None;

        public HotkeyFunTable HkType = HotkeyFunTable.None;
        private static RegisterDDMHotkey INSTANCE = null;
        /// <summary>
        /// Cached reference to the shared settings object; whenever ClassDDMHotKeySetting's
        /// settings are replaced this must be re-read, as the register entry points do, or later
        /// calls would work on the old object.
        /// </summary>
        static DDMHotKeySetting hkDDMsetting = ClassDDMHotKeySetting.GetInstance().DDMHotKeySettings;
        /// <summary>
        /// Re-reads the shared settings before registering only the two menu shortcuts, so changes
        /// made elsewhere are picked up.
        /// </summary>
        public void RegisterDDMOpenUIHotkeys(System.Windows.Forms.Form form)
        {
            hkDDMsetting = ClassDDMHotKeySetting.GetInstance().DDMHotKeySettings;
            RegisterOpenUIHotkeys(form);
        }
        public void RegisterDDMHotkeys(Form form)
        {
            try
            {
                // Replaces the shared settings with a fresh DDMHotKeySetting and repoints the
                // cache before registering every shortcut; exceptions are logged, not thrown.
                ClassDDMHotKeySetting.GetInstance().DDMHotKeySettings = new DDMHotKeySetting();
                hkDDMsetting = ClassDDMHotKeySetting.GetInstance().DDMHotKeySettings;
                RegisterAllDDMHotkeys(form);
            }
            catch (Exception err)
            {
                Logger.LogLine(LogLevel.Official, "[RegisterDDMHotkeys]" + err.ToString());
            }
        }
        public static RegisterDDMHotkey GetInstance()
        {
            // Created on first call and kept for the rest of the process.
            if (INSTANCE == null)
            {
                INSTANCE = new RegisterDDMHotkey();
            }
            return INSTANCE;
        }

        public void UnRegisterAllDDMHotkeys(Form form)
        {
            // Unregistering must use the id given at registration, the packed GetWin32ID value, so
            // each entry's id is rebuilt from its current key.
            form.Invoke(new MethodInvoker(delegate ()
            {
                try
                {
                    bool bRegistryResult = false;
                    HotkeyWinform hkcurrent = new HotkeyWinform();
                    foreach (HotkeyFunTable HkFun in Enum.GetValues(typeof(HotkeyFunTable)))
                    {
                        hkcurrent = hkDDMsetting.GetKey(HkFun);
                        // Entries with key -1 were never registered or failed to register, so
                        // there is nothing to release.
                        if (hkcurrent.key == -1)
                            continue;
                        int hotkeyWin32id = GetWin32ID(hkcurrent);
                        // The result is only logged; a failure does not stop the loop over the
                        // remaining functions.
                        bRegistryResult = NativeMethods.UnregisterHotKey(form.Handle, hotkeyWin32id);
                        Logger.LogLine(LogLevel.Debug, string.Format("UnRegisterDDMHotkeys: win32id:{0} {1}", hotkeyWin32id.ToString(), bRegistryResult.ToString()));
                    }
                }
                catch (Exception err)
                {
                    Logger.LogLine(LogLevel.Official, "[UnRegisterAllDDMHotkeys]" + err.ToString());
                }
            }));

        }


        public void RegisterOpenUIHotkeys(Form form)
        {

            try
            {
                // Order matters when two functions share a combination: the first registration
                // takes it, and the second fails and is marked -1. Here MenuLauncher is tried
                // first, while RegisterAllDDMHotkeys tries MainMenu first.
                if (!RegisterDDMHotkeys(form, HotkeyFunTable.MenuLauncher, hkDDMsetting.hkOpenDDM))
                    hkDDMsetting.hkOpenDDM.key = -1;
                if (!RegisterDDMHotkeys(form, HotkeyFunTable.MainMenu, hkDDMsetting.hkOpenDDMFull))
                    hkDDMsetting.hkOpenDDMFull.key = -1;
            }
            catch (Exception err)
            {
                Logger.LogLine(LogLevel.Official, "[RegisterOpenUIHotkeys]" + err.ToString());
            }
        }

        public void RegisterNetworkKvmHotkeys(Form form)
        {

            try
            {
                // Registers only the two KVM shortcuts, marking an entry -1 when its registration
                // fails.
                if (!RegisterDDMHotkeys(form, HotkeyFunTable.USBKVMToggleInputSource, hkDDMsetting.hkUSBKVMToggleInputSource))
                    hkDDMsetting.hkUSBKVMToggleInputSource.key = -1;               
                
                if (!RegisterDDMHotkeys(form, HotkeyFunTable.KVMRestoreMouseCursor, hkDDMsetting.hkKVMRestoreMouseCursor))
                    hkDDMsetting.hkKVMRestoreMouseCursor.key = -1;
            }
            catch (Exception err)
            {
                Logger.LogLine(LogLevel.Official, "[RegisterNetworkKvmHotkeys]" + err.ToString());
            }
        }
        public void RegisterAllDDMHotkeys(Form form)
        {
            // The whole batch runs on the window's thread, so the inner Invoke calls in
            // RegisterDDMHotkeys run directly because they are already on that thread.
            form.Invoke(new MethodInvoker(delegate ()
            {
                try
                {
                    // Each function is tried independently; a failure marks only that entry -1,
                    // and the rest are still attempted.
                    if (!RegisterDDMHotkeys(form, HotkeyFunTable.MainMenu, hkDDMsetting.hkOpenDDMFull))
                        hkDDMsetting.hkOpenDDMFull.key = -1;
                    if (!RegisterDDMHotkeys(form, HotkeyFunTable.MenuLauncher, hkDDMsetting.hkOpenDDM))
                        hkDDMsetting.hkOpenDDM.key = -1;
                    if (!RegisterDDMHotkeys(form, HotkeyFunTable.EAMRU, hkDDMsetting.hkEAMRU))
                        hkDDMsetting.hkEAMRU.key = -1;
                    if (!RegisterDDMHotkeys(form, HotkeyFunTable.Swapping2PIPPBP, hkDDMsetting.hkSwapping2PIPPBP))
                        hkDDMsetting.hkSwapping2PIPPBP.key = -1;

                    if (!RegisterDDMHotkeys(form, HotkeyFunTable.PIPPosition, hkDDMsetting.hkPIPPosition))
                        hkDDMsetting.hkPIPPosition.key = -1;
                    if (!RegisterDDMHotkeys(form, HotkeyFunTable.PBPZoom, hkDDMsetting.hkPBPZoom))
                        hkDDMsetting.hkPBPZoom.key = -1;
                    if (!RegisterDDMHotkeys(form, HotkeyFunTable.UnderScan, hkDDMsetting.hkUnderScan))
                        hkDDMsetting.hkUnderScan.key = -1;
                    if (!RegisterDDMHotkeys(form, HotkeyFunTable.VisionEngineToggle, hkDDMsetting.hkVisionEngineToggle))
                        hkDDMsetting.hkVisionEngineToggle.key = -1;
                    if (!RegisterDDMHotkeys(form, HotkeyFunTable.DarkStablizer, hkDDMsetting.hkDarkStablizer))
                        hkDDMsetting.hkDarkStablizer.key = -1;
                    if (!RegisterDDMHotkeys(form, HotkeyFunTable.USBKVMToggleInputSource, hkDDMsetting.hkUSBKVMToggleInputSource))
                        hkDDMsetting.hkUSBKVMToggleInputSource.key = -1;
                    if (!RegisterDDMHotkeys(form, HotkeyFunTable.USBSwitch, hkDDMsetting.hkUSBSwitch))
                        hkDDMsetting.hkUSBSwitch.key = -1;
                    if (!RegisterDDMHotkeys(form, HotkeyFunTable.NetworkKVMToggleInputSource, hkDDMsetting.hkNetworkKVMToggleInputSource))
                        hkDDMsetting.hkNetworkKVMToggleInputSource.key = -1;
                    if (!RegisterDDMHotkeys(form, HotkeyFunTable.Toggle2InputSource, hkDDMsetting.hkToggle2InputSource))
                        hkDDMsetting.hkToggle2InputSource.key = -1;
                    if (!RegisterDDMHotkeys(form, HotkeyFunTable.ToggleInputSource, hkDDMsetting.hkToggleInputSource))
                        hkDDMsetting.hkToggleInputSource.key = -1;
                    if (!RegisterDDMHotkeys(form, HotkeyFunTable.FavoriteHotkeyInput, hkDDMsetting.hkFavoriteHotkeyInput))
                        hkDDMsetting.hkFavoriteHotkeyInput.key = -1;

                    //add for hotkey enhance
                    if (!RegisterDDMHotkeys(form, HotkeyFunTable.BCBrightness1, hkDDMsetting.hkBrightness1))
                        hkDDMsetting.hkBrightness1.key = -1;
                    if (!RegisterDDMHotkeys(form, HotkeyFunTable.BCBrightness2, hkDDMsetting.hkBrightness2))
                        hkDDMsetting.hkBrightness2.key = -1;
                    if (!RegisterDDMHotkeys(form, HotkeyFunTable.BCContrast1, hkDDMsetting.hkContrast1))
                        hkDDMsetting.hkContrast1.key = -1;
                    if (!RegisterDDMHotkeys(form, HotkeyFunTable.BCContrast2, hkDDMsetting.hkContrast2))
                        hkDDMsetting.hkContrast2.key = -1;

                    if (!RegisterDDMHotkeys(form, HotkeyFunTable.KVMRestoreMouseCursor, hkDDMsetting.hkKVMRestoreMouseCursor))
                        hkDDMsetting.hkKVMRestoreMouseCursor.key = -1;
                }
                catch (Exception err)
                {
                    Logger.LogLine(LogLevel.Official, "[RegisterAllDDMHotkeys]" + err.ToString());
                }
            }));
        }
        public static int GetWin32ID(HotkeyWinform hk)
        {
            // Example: Ctrl+Shift with key 0x41 gives modifier bits 2|4 = 6, shifted to 0x600000
            // and ORed with the key to 0x600041. A key of -1 returns 0, which SetHotkeyFunc reads
            // as nothing registered.
            int hkWin32 = 0x00000;
            if (hk.key != -1)
            {
                if (hk.isControl)
                    hkWin32 |= 0x00002;
                if (hk.isAlt)
                    hkWin32 |= 0x00001;
                if (hk.isShift)
                    hkWin32 |= 0x00004;
                // The key occupies the low 20 bits and the modifiers sit above them, so key values
                // must stay below 0x100000 for ParseWin32ID to split them back.
                hkWin32 = (hkWin32 << 20) | hk.key;
            }
            return hkWin32;
        }
        public HotkeyFunTable ParseWin32ID(int Win32ID, ref HotkeyWinform hk)
        {
            hk = new HotkeyWinform();
            // Reverses GetWin32ID: 0x600041 gives key 0x41, then 6 after the shift, so Control and
            // Shift are true and Alt is false.
            hk.key = Win32ID & 0xFFFFF;
            Win32ID >>= 20;
            hk.isControl = (Win32ID & 0x00002) == 0 ? false : true;
            hk.isAlt = (Win32ID & 0x00001) == 0 ? false : true;
            hk.isShift = (Win32ID & 0x00004) == 0 ? false : true;

            // The decoded combination is looked up in the cached settings to find which function
            // owns it.
            HotkeyFunTable hkfun = hkDDMsetting.FindHKFunc(hk);
            return hkfun;
        }
        /// <summary>
        /// Unlike the other register methods, this one uses the enum value itself as the hotkey id
        /// rather than the packed id, so it must be unregistered with that same value.
        /// </summary>
        public bool RegisterDDMHotkeysbyTable(Form form, HotkeyFunTable type, HotkeyWinform hk)
        {
            bool bRegistryResult = false;
            if (hk.key != -1)
            {
                int modifier = 0;
                // The modifier bits follow the Win32 RegisterHotKey flags: Alt 1, Control 2, Shift
                // 4.
                if (hk.isControl)
                    modifier |= 0x00002;
                if (hk.isAlt)
                    modifier |= 0x00001;
                if (hk.isShift)
                    modifier |= 0x00004;

                // Invoke runs the delegate on the window's thread and waits for it, so
                // bRegistryResult is set before it is returned below.
                form.Invoke(new MethodInvoker(delegate ()
                {
                    bRegistryResult = NativeMethods.RegisterHotKey(form.Handle, (int)type, (uint)modifier, (uint)hk.key);
                    Logger.LogLine(LogLevel.Debug, string.Format("RegisterDDMHotkeys: {0}:[{1}] {2}", type.ToString(), hk.getDisplayString(), bRegistryResult.ToString()));
                }));
            }
            // Returns false without calling the API when key is -1.
            return bRegistryResult;
        }
        public bool RegisterDDMHotkeys(Form form, HotkeyFunTable type, HotkeyWinform hk)
        {
            bool bRegistryResult = false;
            try
            {
                if (hk.key != -1)
                {
                    int modifier = 0;
                    if (hk.isControl)
                        modifier |= 0x00002;
                    if (hk.isAlt)
                        modifier |= 0x00001;
                    if (hk.isShift)
                        modifier |= 0x00004;
                    // The packed id is the registration id, so a given combination always gets the
                    // same id here.
                    int hotkeyWin32id = GetWin32ID(hk);
                    form.Invoke(new MethodInvoker(delegate ()
                    {
                        bRegistryResult = NativeMethods.RegisterHotKey(form.Handle, hotkeyWin32id, (uint)modifier, (uint)hk.key);
                        // A failed user-defined shortcut is cleared and the cleared key list is
                        // saved, so the saved setting no longer holds the combination that could
                        // not be registered; a failed default is left as it is.
                        if ((bRegistryResult == false) && (hk.IsDefault() == false))//重置快速鍵
                        {
                            hk.Clear();
                            DDMUserSettings.setHotKey((int)type, hk.getKeyList());
                        }
                        Logger.LogLine(LogLevel.Debug, string.Format("RegisterDDMHotkeys: {0}:[{1}] {2}", type.ToString(), hk.getDisplayString(), bRegistryResult.ToString()));
                    }));
                }
            }
            catch (Exception err)
            {
                // Exceptions, including those raised through Invoke, are logged and the method
                // returns false.
                Logger.LogLine(LogLevel.Official, "[RegisterDDMHotkeys]" + err.ToString());
            }
            return bRegistryResult;
        }
        /// <summary>
        /// Works like the enum overload, but without resetting failed keys and without a try/catch.
        /// The int type is used only in the log text, and ChangeRegisterDDMUserHotkeys passes the
        /// packed id there.
        /// </summary>
        public bool RegisterDDMHotkeys(Form form, int type, HotkeyWinform hk)
        {
            bool bRegistryResult = false;
            if (hk.key != -1)
            {
                int modifier = 0;
                if (hk.isControl)
                    modifier |= 0x00002;
                if (hk.isAlt)
                    modifier |= 0x00001;
                if (hk.isShift)
                    modifier |= 0x00004;
                int hotkeyWin32id = GetWin32ID(hk);
                form.Invoke(new MethodInvoker(delegate ()
                {
                    bRegistryResult = NativeMethods.RegisterHotKey(form.Handle, hotkeyWin32id, (uint)modifier, (uint)hk.key);
                    Logger.LogLine(LogLevel.Debug, string.Format("RegisterDDMHotkeys: {0}:[{1}] {2}", ((HotkeyFunTable)type).ToString(), hk.getDisplayString(), bRegistryResult.ToString()));
                }));
            }
            return bRegistryResult;
        }
        /// <summary>
        /// KeyID must be the id used at registration, normally the packed GetWin32ID value.
        /// </summary>
        public bool UnRegisterHotkey(Form form, int KeyID)
        {
            bool bRegistryResult = false;
            form.Invoke(new MethodInvoker(delegate () {
                bRegistryResult = NativeMethods.UnregisterHotKey(form.Handle, KeyID);
                Logger.LogLine(LogLevel.Debug, string.Format("UnRegisterHotkey: {0}, {1}", ((HotkeyFunTable)KeyID).ToString(), bRegistryResult.ToString()));
            }));
            return bRegistryResult;
        }

        /// <summary>
        /// Registers a user-chosen shortcut, saves it and places it in the matching settings entry.
        /// A key above 0 is registered. A key of -1 means the shortcut was removed and counts as
        /// success. A key of 0 registers nothing and returns false, but is still saved.
        /// </summary>
        public bool ChangeRegisterDDMUserHotkeys(Form form, int functionType, ref HotkeyWinform hk)
        {
            int modifier = 0;
            if (hk.isControl)
                modifier |= 0x00002;
            if (hk.isAlt)
                modifier |= 0x00001;
            if (hk.isShift)
                modifier |= 0x00004;
            int hotkeyWin32id = GetWin32ID(hk);
            // Read before anything is saved, so it still holds the shortcut stored for this
            // function before this call.
            List<int> organizedHotKeyList = DDMUserSettings.getHotKey(functionType);
            bool bRegistryResult = false;
            if (hk.key > 0)
            {
                bRegistryResult = RegisterDDMHotkeys(form, hotkeyWin32id , hk);
                HotkeyWinform backupHk = new HotkeyWinform();
                backupHk.setHotkeyBykeyList(organizedHotKeyList);
                // A failed new combination that differs from the stored one is replaced by an
                // empty HotkeyWinform, which is then what gets saved and cached; if the failed
                // combination equals the stored one, it is kept.
                if((bRegistryResult == false) && (backupHk.CompareKey(hk) == false))//重置快速鍵
                {
                    hk = new HotkeyWinform();
                    RegisterDDMHotkeys(form, hotkeyWin32id, hk);
                    bRegistryResult = false;
                }
            }
            else if(hk.key == -1)
            {
                hk.Clear();
                hk.key = -1;
                bRegistryResult = true;
            }
            // Saved in every branch, including the failed and zero-key cases.
            DDMUserSettings.setHotKey(functionType, hk.getKeyList());
            // The enum value selects the entry of the cached settings; values not listed here
            // reach only the saved settings.
            switch ((Hotkey.HotkeyFun)functionType)
            {
                case Hotkey.HotkeyFun.PIPPosition:
                    hkDDMsetting.hkPIPPosition = hk;
                    break;
                case Hotkey.HotkeyFun.PBPZoom:
                    hkDDMsetting.hkPBPZoom = hk;
                    break;
                case Hotkey.HotkeyFun.UnderScan:
                    hkDDMsetting.hkUnderScan = hk;
                    break;
                case Hotkey.HotkeyFun.VisionEngineToggle:
                    hkDDMsetting.hkVisionEngineToggle = hk;
                    break;
                case Hotkey.HotkeyFun.DarkStablizer:
                    hkDDMsetting.hkDarkStablizer = hk;
                    break;
                case Hotkey.HotkeyFun.USBKVMToggleInputSource:
                    hkDDMsetting.hkUSBKVMToggleInputSource = hk;
                    break;
                case Hotkey.HotkeyFun.KVMRestoreMouseCursor:
                    hkDDMsetting.hkKVMRestoreMouseCursor = hk;
                    break;
                case Hotkey.HotkeyFun.USBSwitch:
                    hkDDMsetting.hkUSBSwitch = hk;
                    break;
                case Hotkey.HotkeyFun.Swapping2PIPPBP:
                    hkDDMsetting.hkSwapping2PIPPBP = hk;
                    break;
                case Hotkey.HotkeyFun.MenuLauncher:
                    hkDDMsetting.hkOpenDDM = hk;
                    break;
                case Hotkey.HotkeyFun.MainMenu:
                    hkDDMsetting.hkOpenDDMFull = hk;
                    break;
                case Hotkey.HotkeyFun.EAMRU:
                    hkDDMsetting.hkEAMRU = hk;
                    break;
                case Hotkey.HotkeyFun.NetworkKVMToggleInputSource:
                    hkDDMsetting.hkNetworkKVMToggleInputSource = hk;
                    break;
                case Hotkey.HotkeyFun.Toggle2InputSource:
                    hkDDMsetting.hkToggle2InputSource = hk;
                    break;
                case Hotkey.HotkeyFun.ToggleInputSource:
                    hkDDMsetting.hkToggleInputSource = hk;
                    break;
                case Hotkey.HotkeyFun.FavoriteHotkeyInput:
                    hkDDMsetting.hkFavoriteHotkeyInput = hk;
                    break;

                //add for hotkey enhance
                case Hotkey.HotkeyFun.BCBrightness1:
                    hkDDMsetting.hkBrightness1 = hk;
                    break;
                case Hotkey.HotkeyFun.BCBrightness2:
                    hkDDMsetting.hkBrightness2 = hk;
                    break;
                case Hotkey.HotkeyFun.BCContrast1:
                    hkDDMsetting.hkContrast1 = hk;
                    break;
                case Hotkey.HotkeyFun.BCContrast2:
                    hkDDMsetting.hkContrast2 = hk;
                    break;
            }
            return bRegistryResult;
        }



        /// <summary>
        /// Moves hk to newFunc and then clears oldFunc with a separate empty key, so the key just
        /// stored for newFunc is kept.
        /// </summary>
        public void ChangeHotkeyFunc(Form form, int oldFunc, int newFunc, HotkeyWinform hk)
        {
            Logger.LogLine(LogLevel.Debug, string.Format("Change HotkeyFunc: {0} to {1}", ((HotkeyFunTable)oldFunc).ToString(), ((HotkeyFunTable)newFunc).ToString()));
            Logger.LogLine(LogLevel.Debug, string.Format("SetHotkeyFunc: {0}, [{1}]", ((HotkeyFunTable)newFunc).ToString(), hk.key.ToString()));
            SetHotkeyFunc(form, newFunc, hk);
            hk = new HotkeyWinform();
            hk.key = -1;
            Logger.LogLine(LogLevel.Debug, string.Format("SetHotkeyFunc: {0}, [{1}]", ((HotkeyFunTable)oldFunc).ToString(), hk.key.ToString()));
            // With key -1, SetHotkeyFunc skips the unregister step for oldFunc and only saves the
            // empty key; neither call registers hk for newFunc.
            SetHotkeyFunc(form, oldFunc, hk);
        }
        /// <summary>
        /// Rebuilds the shortcut from the saved key list for newFunc and registers it again under
        /// its packed id.
        /// </summary>
        public void RestoreHotkeyFunc(Form form, int newFunc)
        {
            Logger.LogLine(LogLevel.Debug, string.Format("RestoreHotkeyFunc: {0}", ((HotkeyFunTable)newFunc).ToString()));
            DorreTia.UISetting.HotkeyWinform hk_back = new HotkeyWinform();
            List<int> organizedHotKeyList = DDMUserSettings.getHotKey(newFunc);
            hk_back.setHotkeyBykeyList(organizedHotKeyList);
            RegisterDDMHotkeys(form, newFunc, hk_back);
        }
        /// <summary>
        /// Updates the cached entry for Func, releases the combination saved for Func before this
        /// call, then saves hk; it does not register hk itself.
        /// </summary>
        public void SetHotkeyFunc(Form form, int Func, HotkeyWinform hk)
        {
            // FavoriteHotkeyInput is not listed here, unlike in ChangeRegisterDDMUserHotkeys, so
            // for it only the saved setting changes.
            switch ((Hotkey.HotkeyFun)Func)
            {
                case Hotkey.HotkeyFun.PIPPosition:
                    hkDDMsetting.hkPIPPosition = hk;
                    break;
                case Hotkey.HotkeyFun.PBPZoom:
                    hkDDMsetting.hkPBPZoom = hk;
                    break;
                case Hotkey.HotkeyFun.UnderScan:
                    hkDDMsetting.hkUnderScan = hk;
                    break;
                case Hotkey.HotkeyFun.VisionEngineToggle:
                    hkDDMsetting.hkVisionEngineToggle = hk;
                    break;
                case Hotkey.HotkeyFun.DarkStablizer:
                    hkDDMsetting.hkDarkStablizer = hk;
                    break;
                case Hotkey.HotkeyFun.USBKVMToggleInputSource:
                    hkDDMsetting.hkUSBKVMToggleInputSource = hk;
                    break;
                case Hotkey.HotkeyFun.KVMRestoreMouseCursor:
                    hkDDMsetting.hkKVMRestoreMouseCursor = hk;
                    break;
                case Hotkey.HotkeyFun.USBSwitch:
                    hkDDMsetting.hkUSBSwitch = hk;
                    break;
                case Hotkey.HotkeyFun.Swapping2PIPPBP:
                    hkDDMsetting.hkSwapping2PIPPBP = hk;
                    break;
                case Hotkey.HotkeyFun.MenuLauncher:
                    hkDDMsetting.hkOpenDDM = hk;
                    break;
                case Hotkey.HotkeyFun.MainMenu:
                    hkDDMsetting.hkOpenDDMFull = hk;
                    break;
                case Hotkey.HotkeyFun.EAMRU:
                    hkDDMsetting.hkEAMRU = hk;
                    break;
                case Hotkey.HotkeyFun.NetworkKVMToggleInputSource:
                    hkDDMsetting.hkNetworkKVMToggleInputSource = hk;
                    break;
                case Hotkey.HotkeyFun.Toggle2InputSource:
                    hkDDMsetting.hkToggle2InputSource = hk;
                    break;
                case Hotkey.HotkeyFun.ToggleInputSource:
                    hkDDMsetting.hkToggleInputSource = hk;
                    break;

                //add for hotkey enhance
                case Hotkey.HotkeyFun.BCBrightness1:
                    hkDDMsetting.hkBrightness1 = hk;
                    break;
                case Hotkey.HotkeyFun.BCBrightness2:
                    hkDDMsetting.hkBrightness2 = hk;
                    break;
                case Hotkey.HotkeyFun.BCContrast1:
                    hkDDMsetting.hkContrast1 = hk;
                    break;
                case Hotkey.HotkeyFun.BCContrast2:
                    hkDDMsetting.hkContrast2 = hk;
                    break;

            }
            // The saved list is read before setHotKey overwrites it below, which is why the old
            // combination can still be found; swapping these steps would unregister the new
            // combination instead.
            if (hk.key != -1)
            {
                HotkeyWinform resethk = new HotkeyWinform();
                List<int> organizedHotKeyList = DDMUserSettings.getHotKey(Func);
                resethk.setHotkeyBykeyList(organizedHotKeyList);

                int hotkeyWin32id = RegisterDDMHotkey.GetWin32ID(resethk);
                // 0 comes from GetWin32ID when the saved key is -1, meaning nothing was registered
                // for Func.
                if (hotkeyWin32id != 0)
                {
                    UnRegisterHotkey(form, hotkeyWin32id);
                }
            }
            DDMUserSettings.setHotKey(Func, hk.getKeyList());
        }
    }

    /// <summary>
    /// Pairs a shortcut with the outcome of its registration.
    /// </summary>
    public class RegistryResult
    {
        public HotkeyWinform hk { get; set; }
        public bool bRegistryResult { get; set; } = false;

        public RegistryResult(HotkeyWinform hk_, bool bRegistryResult_)
        {
            hk = hk_;
            bRegistryResult = bRegistryResult_;
        }
        public bool IsSingleKey()
        {
            // True only for a bare key: no Ctrl, Alt or Shift and a key above 0, so a key of 0 or
            // -1 gives false.
            if ((hk.isAlt == false && hk.isControl == false && hk.isShift == false) && hk.key > 0)
                return true;
            else
                return false;
        }

    }
}
