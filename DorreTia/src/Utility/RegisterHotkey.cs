/*
 * Registers and releases global Windows hotkeys for a form and, when one fires, runs the monitor
 * action bound to it on the monitor under the mouse pointer. Registration work is pushed onto the
 * form's UI thread through Invoke, and the result of a user registration is posted to the WPF
 * side. WndProc checks the app-to-app gate and the controller's monitor list, picks a monitor,
 * then branches on the hotkey function type to read and write VCP codes through the shared monitor
 * controller, several of them on background threads with delays, retries and locks. Many writes go
 * through the private VcpSetCmd, which after a success posts the resulting value so the UI can
 * refresh. State shared with other code includes the static focus flag, the static zoom lock and
 * MISCLibrary's USB auto-switch flag and lock.
 */
using DorreTia.Communication;
using DorreTia.Monitor;
using DorreTia.UISetting;
using FortifyUtils;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using static DorreTia.Utility.NativeMethods;
using DorreTia.Utility.KVM;

namespace DorreTia.Utility
{
    public class RegisterHotkey
    {
        /// <summary>
        /// 按键动作标志
        /// </summary>
        byte flag = 2;
        /// <summary>
        /// Key-up value for the dwFlags argument of keybd_event. releaseKeyBoard passes the
        /// instance field flag, which also holds 2, so each event it synthesizes is a key release.
        /// </summary>
        const int KEYEVENTF_KEYUP = 2;

        #region "WIN32 API"

        /// <summary>
        /// Process-wide switch read by WndProc: when the app-to-app channel reports OpenStatus true
        /// and this is set, an incoming hotkey is dropped before any monitor is touched. Because it
        /// is static, one setting covers every instance.
        /// </summary>
        public static bool bIsHotkeyOnFocus
        {
            get;
            set;
        } = false;

        /// <summary>
        /// 注册系统热键函数
        /// </summary>
        [DllImport("user32.dll")]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        public static extern bool RegisterHotKey(
            IntPtr hWnd,           // 接收热键消息的窗口句柄
            int id,                // 热键标识
            int fsModifiers,       // 热键系列键码
            int vlc                // 热键的虚拟键码
        );

        /// <summary>
        /// 取消注册系统热键函数
        /// </summary>
        [DllImport("user32.dll")]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        public static extern bool UnregisterHotKey(
            IntPtr hWnd,           // 要取消热键的窗口句柄
            int id              // 要取消热键的标志
        );

        /// <summary>
        /// 该函数合成关键字击键
        /// </summary>
        [DllImport("user32", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        private static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);

        #endregion

        public RegisterHotkey()
        {

        }

        /// <summary>
        /// Looks up the hotkey settings for the monitor at the controller's current index. Any
        /// exception, such as an index outside MonitorInfos, is swallowed and yields null, so
        /// callers must handle a null result.
        /// </summary>
        HotkeySetting getSetting()
        {
            HotkeySetting setting = null;
            try
            {
                int currentMonitorIdx = ClassMonitorControllerBase.CreateInstance().CurrentMonitorIdx;
                MonitorInfo info = ClassMonitorControllerBase.GetInstance().MonitorInfos[currentMonitorIdx];
                setting = ClassHotkeySetting.GetInstance()?.GetHotkeySetting(info);
            }
            catch
            {

            }
            return setting;
        }
        /**
         * Register user hotkey
         */
        public void register(System.Windows.Forms.Form form, HotkeyFunTable type, int inputID, HotkeyWinform hk)
        {
            // Invoke blocks until the delegate finishes on the form's UI thread, so success and
            // any change the callee makes to hk through ref are in place before the result is
            // built and sent.
            bool success = false;
            form.Invoke(() => { success = RegisterDDMHotkey.GetInstance().ChangeRegisterDDMUserHotkeys(form, (int)type, ref hk); });
            RegistryResult rr = new RegistryResult(hk, success);
            // The WPF side gets the function type, the input ID and a RegistryResult holding the
            // hotkey as it stands after the call together with the success flag; a failed
            // registration is reported the same way, with success false.
            ClassMessage.sendMessage2WPF(TargetJob.UpdateHotKey, (int)type, inputID, rr);
        }

        /**
         * UnRegister the user hotkey registered with KeyID
         * If failed, return false
         */
        public bool UnRegisterHotkey(System.Windows.Forms.Form form, int KeyID, int param2)
        {
            // Only the hotkey registered with KeyID on this form is released. param2 is not used.
            int iTypeOld = KeyID;
            bool success = false;
            form.Invoke(() =>
            {
                // The native call runs inside Invoke so the form handle is read and the hotkey
                // released on the thread that owns the window.
                success = NativeMethods.UnregisterHotKey(form.Handle, iTypeOld);
            });
            return success;		//This method will return false if the function fails.
        }

        /**
         * Unregister one user hotkey
         */
        bool doUnRegister(System.Windows.Forms.Form form, HotkeyWinform hk)
        {
            int key = hk.key;
            bool isControl = hk.isControl;
            bool isAlt = hk.isAlt;
            bool isShift = hk.isShift;

            bool bReturn = false;
            // A zero win32ID means nothing is registered for this hotkey, so no native call is
            // made and false is returned.
            if (hk.win32ID != 0)
            {
                form.Invoke(() =>
                {
                    bReturn = UnregisterHotKey(form.Handle, hk.win32ID);
                    // The ID is cleared even if UnregisterHotKey fails, so a later call for the
                    // same hotkey returns false without trying again.
                    hk.win32ID = 0;
                });
            }
            return bReturn;
        }
        /**
         * Register one user hotkey
         */
        bool doRegister(System.Windows.Forms.Form form, int win32ID, HotkeyWinform hk)
        {
            bool bReturn = false;
            // A null hotkey registers nothing and returns false.
            if (hk != null)
            {
                int key = hk.key;
                // Builds the modifier mask by OR-ing one flag per held modifier; for example
                // Ctrl+Shift gives MOD_CONTROL | MOD_SHIFT, and a hotkey with no modifiers
                // registers the bare key with 0.
                int modifier = 0;
                if (hk.isControl)
                    modifier |= (int)HotkeyModifiers.MOD_CONTROL;
                if (hk.isAlt)
                    modifier |= (int)HotkeyModifiers.MOD_ALT;
                if (hk.isShift)
                    modifier |= (int)HotkeyModifiers.MOD_SHIFT;

                bReturn = false;
                try
                {
                    // The first attempt runs on the calling thread; only if it throws is the call
                    // repeated on the form's UI thread through Invoke. A plain false return from
                    // RegisterHotKey is not retried.
                    bReturn = RegisterHotKey(form.Handle, win32ID, modifier, key);
                }
                catch
                {
                    form?.Invoke(() => { bReturn = RegisterHotKey(form.Handle, win32ID, modifier, key); });
                }
            }
            return bReturn;
        }

        /// <summary>
        /// Runs the action bound to a fired hotkey. After the gate checks it picks a monitor, then
        /// branches on HkType; id is only compared in the last branch, and kVMType matters only for
        /// the USB KVM toggle. Exceptions raised on this thread inside the try are logged and
        /// swallowed, but work started on background threads runs outside this try.
        /// </summary>
        public void WndProc(int id, HotkeyFunTable HkType, HotkeyWinform hk, KVMType kVMType = KVMType.USB)
        {
            Logger.LogLine(LogLevel.Debug, $"RegisterHotkey WndProc IN, id = {id}");
            try
            {
                //if desktop dual app coexist situation
                bool doWork = ClassApp2AppCommunication.GetInstance()?.OpenStatus ?? false;
                // Only when the app-to-app channel is open does bIsHotkeyOnFocus suppress the
                // hotkey; with the channel closed, or no instance at all, the flag has no effect.
                if (doWork)
                {
                    if (RegisterHotkey.bIsHotkeyOnFocus)
                    {
                        return;
                    }
                }

                //check valid env
                MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance()?.MonitorInfos;
                if (infos == null)
                {
                    TryCacheLogger.LogLine($"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} error, infos=null");
                    return; 
                }

                // The mouse index may be negative, which selects the fallback below; only its
                // upper bound is checked here.
                int mouseMonitorIdx = CalMonitorLocation.FindMonitorIdxByMousePoint();
                if (!(mouseMonitorIdx < infos.Length))
                {
                    TryCacheLogger.LogLine($"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} error, mouseMonitorIdx{mouseMonitorIdx} illegal.");
                    return; 
                }
                int CurrentMonitorIdxOriginal = ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx;
                // The controller's current index must be in range even when the mouse index will
                // be used, so an out-of-range current index blocks the hotkey on every monitor.
                if (!(CurrentMonitorIdxOriginal >= 0 && CurrentMonitorIdxOriginal < infos.Length))
                {
                    TryCacheLogger.LogLine($"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} error, CurrentMonitorIdxOriginal{CurrentMonitorIdxOriginal} illegal.");
                    return; 
                }
                // Example: mouse index -1 with current index 1 selects monitor 1; mouse index 0
                // selects monitor 0 whatever the current index is.
                int CurrentMonitorIdx = mouseMonitorIdx < 0 ? CurrentMonitorIdxOriginal : mouseMonitorIdx;
                MonitorInfo info = ClassMonitorControllerBase.GetInstance().MonitorInfos[CurrentMonitorIdx];
                if (info == null)
                {
                    TryCacheLogger.LogLine($"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} error, info=null");
                    return;
                }
                string name = info.name;
                // The model name and this EDID service tag together key the per-monitor settings
                // read below, such as the toggle pair, the USB KVM PC list and the favorite input.
                string serviceTag = new EDIDParser().GetServiceTag(info.edid);

                Logger.LogLine(LogLevel.Debug, $"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name}, mouseMonitorIdx={mouseMonitorIdx}, CurrentMonitorIdxOriginal={CurrentMonitorIdxOriginal}, name={name}, serviceTag={serviceTag}");
                // data and max are shared by every VCP read and write below and captured by the
                // thread lambdas; each read overwrites data, so the needed bits are copied out
                // right after each read.
                int data = 0;
                int max = 0;
                // Toggle2InputSource is handled apart from the chain below: its work runs on a new
                // thread and the method returns at once.
                if (HkType == HotkeyFunTable.Toggle2InputSource)
                {
                    Thread thrd = new (new ThreadStart(() =>
                    {
                        #region "Toggle"
                        List<int> hkInfo = DDMMonitorSettings.getToogle2InputHotkeysInfo(name, serviceTag);
                        int targetInputID1, targetInputID2;
                        // When no stored pair exists, the default is the first two inputs of the
                        // monitor's supported list, sorted numerically and then by group; the pair
                        // is saved and read back so later presses reuse it.
                        if (hkInfo == null || hkInfo.Count < 2)
                        {
                            List<int> supportInputIDs = MISCLibrary.parseSupportInputList(info);
                            supportInputIDs.Sort();
                            supportInputIDs = InputSelectStructure.getSupportInputListSortedByGroup(supportInputIDs);
                            DDMMonitorSettings.setToogle2InputHotkeysInfo(info.name, serviceTag, supportInputIDs[0], supportInputIDs[1]);
                            hkInfo = DDMMonitorSettings.getToogle2InputHotkeysInfo(info.name, serviceTag);
                        }
                        targetInputID1 = hkInfo[0];
                        targetInputID2 = hkInfo[1];
                        // The low byte of the input-select value is the active main input;
                        // curInputID is taken here before the PxP reads below overwrite data.
                        if (CLI.GetVCP(info, VcpTypes.InputSelect, ref data, ref max))
                        {
                            int curInputID = data & 0xFF;
                            VCPSetAndVerifyService verifyVCPService = new VCPSetAndVerifyService();
                            bool bMonitorSupportPxP = MISCLibrary.isMonitorSupportPxP(info);
                            bool bMonitorPxPConnected = false;
                            if (bMonitorSupportPxP)
                            {
                                if (CLI.GetVCP(info, VcpTypes.PIPPBPMode, ref data, ref max))
                                {
                                    // A PIP/PBP mode value of 32 or more is treated as an active
                                    // PxP layout; below that only the plain main-input toggle
                                    // further down runs.
                                    bMonitorPxPConnected = data >= 32;
                                }
                            }

                            if (bMonitorSupportPxP && bMonitorPxPConnected)
                            {

                                if (CLI.GetVCP(info, VcpTypes.PIPPBPInputSource, ref data, ref max))
                                {
                                    // The sub-window inputs are packed five bits each, in bits
                                    // 0-4, 5-9 and 10-14. Example: data 1091 (0x443) gives
                                    // subInput1 3, subInput2 2 and subInput3 1.
                                    int subInput1 = data & 0x1F;
                                    int subInput2 = (data >> 5) & 0x1F;
                                    int subInput3 = (data >> 10) & 0x1F;

                                    // Case 1: main shows the first target and the first sub-window
                                    // shows the second, so swapping the windows is enough;
                                    // BlackWhiteList may adjust the swap value for this monitor
                                    // before it is sent.
                                    if (targetInputID1 == curInputID && targetInputID2 == subInput1)
                                    {
                                        int swapValue = (int)PIPPBPVideoSwapUpLoadModelValue.SwapPIP;
                                        BlackWhiteList.SetVCPValueForSpecialCase(VcpTypes.PIPPBPVideoSwap, ref swapValue, CurrentMonitorIdx);
                                        verifyVCPService.VCPSet(info, VcpTypes.PIPPBPVideoSwap, swapValue);
                                    }
                                    else if (targetInputID1 == curInputID)
                                    {
                                        // Case 2: main shows the first target; main moves to the
                                        // second target and any sub-window showing the second
                                        // target takes the first instead. Example with targets 15
                                        // and 17, main 15 and subs 3, 17, 1: main becomes 17 and
                                        // the subs become 3, 15, 1.
                                        if (subInput1 == targetInputID2) subInput1 = targetInputID1;
                                        if (subInput2 == targetInputID2) subInput2 = targetInputID1;
                                        if (subInput3 == targetInputID2) subInput3 = targetInputID1;
                                        // Repacks the three fields into the same five-bit layout
                                        // they were read from.
                                        int subinputID4Change = subInput1 | (subInput2 << 5) | (subInput3 << 10);
                                        verifyVCPService.VCPSet(info, VcpTypes.InputSelect, targetInputID2);
                                        verifyVCPService.VCPSet(info, VcpTypes.PIPPBPInputSource, subinputID4Change);
                                    }
                                    else
                                    {
                                        // Case 3: main shows something other than the first
                                        // target, including the second; main moves to the first
                                        // target and any sub-window that showed it takes over the
                                        // old main input. Example: targets 15 and 17, main 17,
                                        // subs 15, 3, 1 gives main 15 and subs 17, 3, 1.
                                        if (subInput1 == targetInputID1) subInput1 = curInputID;
                                        if (subInput2 == targetInputID1) subInput2 = curInputID;
                                        if (subInput3 == targetInputID1) subInput3 = curInputID;
                                        int subinputID4Change = subInput1 | (subInput2 << 5) | (subInput3 << 10);
                                        verifyVCPService.VCPSet(info, VcpTypes.InputSelect, targetInputID1);
                                        verifyVCPService.VCPSet(info, VcpTypes.PIPPBPInputSource, subinputID4Change);
                                    }

                                }
                                else
                                {
                                    Logger.LogLine(LogLevel.Official, $"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} Get sub input IDs failed.");
                                }
                            }
                            else
                            {
                                // Without an active PxP layout the main input flips within the
                                // pair: from the first target to the second, and from anything
                                // else to the first, so an unrelated current input also lands on
                                // the first target.
                                if (curInputID == targetInputID1)
                                {
                                    verifyVCPService.VCPSet(info, VcpTypes.InputSelect, targetInputID2);
                                }
                                else
                                {
                                    verifyVCPService.VCPSet(info, VcpTypes.InputSelect, targetInputID1);
                                }
                            }
                        }
                        else
                        {
                            Logger.LogLine(LogLevel.Official, $"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} Get main input ID failed.");
                        }
                        // The UI refresh is posted three seconds after the writes, on the worker
                        // thread, so the hotkey handler itself is not held up.
                        Thread.Sleep(3000);
                        ClassMessage.sendMessage2WPF(TargetJob.RefreshUI, 0, 0, null);
                        #endregion
                    }));
                    thrd.Start();
                    return;
                }

                if (HkType == HotkeyFunTable.Swapping2PIPPBP)
                {
                    // The swap needs both E5 and E9 in the capability map and a monitor not in MST
                    // mode; otherwise the press is only logged.
                    bool bE5 = info.CapsDataMap.ContainsKey("E5");
                    bool bE9 = info.CapsDataMap.ContainsKey("E9");
                    if (info.iMST || bE5 == false || !bE9)
                    {
                        Logger.LogLine(LogLevel.Debug, $"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} error, info.iMST={info.iMST}, bContainE5={bE5}, bContainE9={bE9}");
                        return;
                    }
                    // Only the low byte of the PIP/PBP mode is used, as the key into the
                    // PIPPBPMode table.
                    ClassMonitorControllerBase.GetInstance()?.VcpSetCmd(CurrentMonitorIdx, GetSetMode.Get, VcpTypes.PIPPBPMode, ref data, ref max, 0, 0, true);
                    int iMode = data & 0xFF;
                    // Modes missing from the table end the handler without a log line, and only
                    // layouts with exactly two windows are swapped.
                    if (!InputSelectStructure.PIPPBPMode.TryGetValue(iMode, out PIPPBPStructure PIPPBPNode))
                        return;
                    if (PIPPBPNode.windowCount == 2)
                    {
                        int swapValue = (int)PIPPBPVideoSwapUpLoadModelValue.SwapPIP;
                        BlackWhiteList.SetVCPValueForSpecialCase(VcpTypes.PIPPBPVideoSwap, ref swapValue, CurrentMonitorIdx);
                        // Written through the private VcpSetCmd so that, on success, the new value
                        // is also posted to the UI.
                        this.VcpSetCmd(CurrentMonitorIdx, GetSetMode.Set, VcpTypes.PIPPBPVideoSwap, ref data, ref max, swapValue);
                        Thread.Sleep(3000);
                        ClassMessage.sendMessage2WPF(TargetJob.RefreshUI, 0, 0, null);
                    }
                }
                else if (HkType == HotkeyFunTable.PIPPosition)
                {
                    bool bE9 = info.CapsDataMap.ContainsKey("E9");
                    if (info.iMST || !bE9)
                    {
                        Logger.LogLine(LogLevel.Debug, $"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} error, info.iMST={info.iMST}, bContainE9={bE9}");
                        return;
                    }
                    // E9 must list the value "02" among its capabilities; the key's presence was
                    // checked just above, so the indexer finds it.
                    bool bE9Contain02 = info.CapsDataMap["E9"].Contains("02");
                    if (!bE9Contain02)
                    {
                        Logger.LogLine(LogLevel.Debug, $"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} error, bE9Contain02={bE9Contain02}");
                        return;
                    }
                    ClassMonitorControllerBase.GetInstance()?.VcpSetCmd(CurrentMonitorIdx, GetSetMode.Get, VcpTypes.PIPPBPMode, ref data, ref max, 0, 0, true);
                    int iMode = data & 0xFF;
                    // Only when the mode's low byte is 0x21 or 0x22 is the mode changed, by
                    // passing 2 to SetPIPPBPMode; other modes leave the monitor as it is.
                    if (iMode == 0x21 || iMode == 0x22)
                    {
                        MISCLibrary.SetPIPPBPMode(info, 2);
                    }
                }
                else if (HkType == HotkeyFunTable.PBPZoom)
                {
                    Logger.LogLine(LogLevel.Debug, $"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} Zoom IN");
                    bool bE5 = info.CapsDataMap.ContainsKey("E5");
                    bool bE9 = info.CapsDataMap.ContainsKey("E9");
                    if (info.iMST || bE5 == false || !bE9)
                    {
                        Logger.LogLine(LogLevel.Debug, $"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} error, info.iMST={info.iMST}, bContainE5={bE5}, bContainE9={bE9}");
                        return;
                    }
                    ClassMonitorControllerBase.GetInstance()?.VcpSetCmd(CurrentMonitorIdx, GetSetMode.Get, VcpTypes.PIPPBPMode, ref data, ref max, 0, 0, true);
                    int iMode = data & 0xFF;

                    // Zoom support comes from the cached MiscBitSupport1 value held in info, not
                    // from a fresh monitor read; bit 0x20 decides. Example: 0x25 & 0x20 is 0x20,
                    // so the zoom thread starts; 0x05 gives 0, so nothing is sent.
                    data = info.GetVCPValue(VcpTypes.MiscBitSupport1).Now;
                    int iBitValue32 = data & 0x20;
                    bool bPx4 = (iBitValue32 == 0x00 ? 0 : 1) != 0;
                    //support PIP zoom
                    if (bPx4 == true)
                    {
                        Thread thrd = new Thread(new ThreadStart(() =>
                        {
                            // The static lockVCPZoom serializes zoom attempts, so a press arriving
                            // while another is still retrying waits instead of writing at the same
                            // time.
                            lock (lockVCPZoom)
                            {
                                int iRetry = 0;
                                // Up to 30 attempts 300 ms apart, roughly nine seconds, each
                                // writing 2 to the video-swap control; after a success the thread
                                // keeps the lock one more second before leaving. If every attempt
                                // fails, the thread ends with only the retry logs.
                                while (iRetry < 30)
                                {
                                    if (this.VcpSetCmd(CurrentMonitorIdx, GetSetMode.Set, VcpTypes.PIPPBPVideoSwap, ref data, ref max, 2) == false)
                                    {
                                        iRetry++;
                                        Logger.LogLine(LogLevel.Debug, $"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} iRetry={iRetry}");
                                        Thread.Sleep(300);
                                    }
                                    else
                                    {
                                        Logger.LogLine(LogLevel.Debug, $"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} Zoom success, iRetry={iRetry}");
                                        Thread.Sleep(1000);
                                        break;
                                    }
                                }
                            }
                        }));
                        thrd.Start();
                    }
                    // Zoom OUT is logged as soon as the thread is started, not when the zoom
                    // finishes.
                    Logger.LogLine(LogLevel.Debug, $"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} Zoom OUT");
                }
                else if (HkType == HotkeyFunTable.DarkStablizer)
                {
                    Logger.LogLine(LogLevel.Debug, $"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} HkType={HkType}, CurrentMonitorIdx={CurrentMonitorIdx}, info.name={info.name}");
                    // Dark Stabilizer is skipped when the PxP view is not full screen or Windows
                    // HDR is on.
                    bool bPxpFullScreenVisable = MonitorCapabilities.IsPxPFullScreen(info);
                    bool bWindowsHDROn = info.IsWindowsHDROn;
                    if (!bPxpFullScreenVisable || bWindowsHDROn)
                        return;

                    // The series string is trimmed and upper-cased before comparison, so " g "
                    // matches G.
                    string siries = MonitorCategoryTable.GetModelSeires(info.name).Trim().ToUpper();
                    //Darkstablizer only available for AW, G and S siries
                    //and only available for PxP full screen display
                    if (info.CapsDataMap.ContainsKey("E3") && (siries.Equals("AW") || siries.Equals("G") || siries.Equals("S")))
                    {
                        Logger.LogLine(LogLevel.Debug, $"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} hotkey trigger success, CurrentMonitorIdx={CurrentMonitorIdx}, info.name={info.name}, set VCPE3=0x10");
                        // Writes 0x10 to the black enhancement control, then after 500 ms asks the
                        // UI to refresh its Dark Stabilizer state; this runs on the calling
                        // thread, which is blocked for that time.
                        this.VcpSetCmd(CurrentMonitorIdx, GetSetMode.Set, VcpTypes.BlackEnhancementControl, ref data, ref max, 0x10);
                        Thread.Sleep(500);
                        MISCLibrary.SendTargetJobEvent(TargetJob.UpdateDarkStabilizerUI);
                    }
                    else
                    {
                        Logger.LogLine(LogLevel.Debug, $"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} hotkey trigger error, info.name={info.name}, DUT not support Dark Stabilizer");
                    }
                }
                else if (HkType == HotkeyFunTable.USBKVMToggleInputSource && kVMType == KVMType.USB)
                {
                    //PBP/PIP is Transparency Window Mode
                    ClassMonitorControllerBase.GetInstance()?.VcpSetCmd(CurrentMonitorIdx, GetSetMode.Get, VcpTypes.PIPPBPMode, ref data, ref max, 0, 0, true);
                    // Cycling is refused when the USB wizard has not been run for this monitor or
                    // when the PIP/PBP mode low byte is 0x21 or above.
                    int iMode = data & 0xFF;
                    if (!DDMMonitorSettings.isUSBWizardRuned(name, serviceTag) || iMode >= 0x21)
                    {
                        Logger.LogLine(LogLevel.Debug, $"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} hotkey trigger error, info.name={info.name}, isUSBWizardRuned = false");
                        return;
                    }
                    try
                    {
                        ClassMonitorControllerBase.GetInstance()?.VcpSetCmd(CurrentMonitorIdx, GetSetMode.Get, VcpTypes.InputSelect, ref data, ref max, 0, 0, true);
                        int currentInputID = data & 0xFF;
                        int targetInputID = 0;
                        // The cycle runs over the stored USB KVM PC input list for this monitor,
                        // in its stored order.
                        List<int> ls = DDMMonitorSettings.getUSBKVMPCs(name, serviceTag);
                        if (ls.Count == 0)
                        {
                            Logger.LogLine(LogLevel.Debug, $"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} hotkey trigger error, info.name={info.name}, ls.Count = 0");
                            return;
                        }
                        // Finds the current input in the list; if it is missing, i ends at
                        // ls.Count. Example: list [15, 17, 27] with current 17 gives target 27,
                        // current 27 wraps to 15, and a missing current gives (3 + 1) % 3 = 1,
                        // that is 17.
                        int i = 0;
                        for (i = 0; i < ls.Count; i++)
                        {
                            if (ls[i] == currentInputID)
                            {
                                break;
                            }
                        }
                        i = (i + 1) % ls.Count;//找到下一个输入源
                        targetInputID = ls[i];//得到输入源

                        // With a one-entry list that already holds the current input, the target
                        // equals the current one and nothing is written.
                        if (targetInputID != currentInputID)
                        {
                            Logger.LogLine(LogLevel.Debug, $"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} hotkey trigger success, CurrentMonitorIdx={CurrentMonitorIdx}, info.name={info.name}, inputID2Set={targetInputID}");
                            this.VcpSetCmd(CurrentMonitorIdx, GetSetMode.Set, VcpTypes.InputSelect, ref data, ref max, targetInputID);
                        }
                        else
                        {
                            Logger.LogLine(LogLevel.Debug, $"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} hotkey trigger error, info.name={info.name}, inputID2Set({targetInputID}) = currentInputID");
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogLine(LogLevel.Debug, $"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} exception, e = {ex.Message}");
                    }
                }
                else if (HkType == HotkeyFunTable.USBSwitch)
                {
                    Logger.LogLine(LogLevel.Debug, $"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name}, set VCPE7=0xFF00");
                    // USB switching needs both E7 and E9, no MST, and at least two values listed
                    // under E7.
                    bool bE7 = info.CapsDataMap.ContainsKey("E7");
                    bool bE9 = info.CapsDataMap.ContainsKey("E9");
                    if (!bE7 || !bE9 || info.iMST)
                    {
                        Logger.LogLine(LogLevel.Official, $"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} error, bContainE7={bE7}, bContainE9={bE9}, info.iMST={info.iMST}");
                        return;
                    }
                    int count = info.CapsDataMap["E7"].Count;
                    if (count < 2)
                    {
                        Logger.LogLine(LogLevel.Debug, $"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} error, count={count}");
                        return;
                    }

                    //fix issue: press hotkey will play USB switch sound. 
                    //screen4 card will notify DDM in this case, and screen4 will trigger wrong event to notify DDM USB switch
                    if (MISCLibrary.IgnoreAutoSwitchUSB)
                    {
                        // This early check avoids starting a thread while a switch is already in
                        // progress; it is repeated inside the lock below.
                        Logger.LogLine(LogLevel.Debug, $"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} before lock, MISCLibrary.IgnoreAutoSwitchUSB = true, return");
                        return;
                    }

                    Thread thrd = new Thread(new ThreadStart(() =>
                    {
                        // Check, lock, check again: two presses can both pass the first test, but
                        // only the one that enters the lock first sees the flag clear and sets it.
                        lock (MISCLibrary.LockAutoSwitchUSB)
                        {
                            try
                            {
                                if (MISCLibrary.IgnoreAutoSwitchUSB)
                                {
                                    Logger.LogLine(LogLevel.Debug, $"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} after lock, MISCLibrary.IgnoreAutoSwitchUSB = true, return");
                                    return;
                                }
                                // The finally block clears this flag however the block ends,
                                // including the early return above and any exception.
                                MISCLibrary.IgnoreAutoSwitchUSB = true;

                                ClassMonitorControllerBase.GetInstance()?.VcpSetCmd(CurrentMonitorIdx, GetSetMode.Get, VcpTypes.PIPPBPMode, ref data, ref max, 0, 0, true);
                                int iMode = data & 0xFF;
                                // Only a PIP/PBP mode low byte of 0x20 or above leads to the
                                // write; otherwise the thread just waits and clears the flag.
                                if (iMode >= 0x20)
                                {
                                    Logger.LogLine(LogLevel.Debug, $"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name}, set VCPE7=0xFF00");
                                    int iRetry = 3;
                                    // Up to three attempts to write 0xFF00 to the USB upstream
                                    // control; a failure logs and tries again, a success stops the
                                    // loop.
                                    for (int i = 0; i < iRetry; i++)
                                    {
                                        Logger.LogLine(LogLevel.Debug, $"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} set VCPE7=0xFF00 IN, info.name={info.name}");
                                        bool b = this.VcpSetCmd(CurrentMonitorIdx, GetSetMode.Set, VcpTypes.USBUpstreamAssociation, ref data, ref max, 0xFF00);
                                        Logger.LogLine(LogLevel.Debug, $"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} set VCPE7=0xFF00 OUT, info.name={info.name}");
                                        if (!b)
                                        {
                                            Logger.LogLine(LogLevel.Debug, $"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} hotkey trigger error, info.name={info.name}, retry={i}, set VCPE7=0xFF00");
                                            continue;
                                        }
                                        Logger.LogLine(LogLevel.Debug, $"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} hotkey trigger success, info.name={info.name}, retry={i}, set VCPE7=0xFF00");
                                        break;
                                    }
                                    // The hotkey's modifiers and main key are released after the
                                    // attempts, whether or not a write succeeded.
                                    releaseKeyBoard(hk);
                                }
                                // The flag stays set for two more seconds after the work, so a
                                // repeated press during that time returns at the early check.
                                Thread.Sleep(2000);
                            }
                            catch (Exception ex)
                            {
                                Logger.LogLine(LogLevel.Debug, $"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} exception, e = {ex.Message}");
                            }
                            finally
                            {
                                MISCLibrary.IgnoreAutoSwitchUSB = false;
                            }
                        }
                    }));
                    thrd.Start();
                }
                else if (HkType == HotkeyFunTable.UnderScan)
                {
                    // Sends the UnderScan value of PIPPBPVideoSwapUpLoadModelValue through the
                    // video-swap control.
                    this.VcpSetCmd(CurrentMonitorIdx, GetSetMode.Set, VcpTypes.PIPPBPVideoSwap, ref data, ref max, (int)PIPPBPVideoSwapUpLoadModelValue.UnderScan);
                }
                else if (HkType == HotkeyFunTable.FavoriteHotkeyInput)
                {
                    // The favorite input stored for this monitor's name and service tag is written
                    // as the main input without comparing it to the current one.
                    int targetInputID = DDMMonitorSettings.getFavoriteHotkeyInput(name, serviceTag);
                    this.VcpSetCmd(CurrentMonitorIdx, GetSetMode.Set, VcpTypes.InputSelect, ref data, ref max, targetInputID);
                }
                else if (HkType == HotkeyFunTable.VisionEngineToggle)
                {
                    Logger.LogLine(LogLevel.Debug, $"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} HkType={HkType}, CurrentMonitorIdx={CurrentMonitorIdx}, info.name={info.name}");
                    MISCLibrary.ToggleVisionEngine(info);
                }
                else if (HkType == HotkeyFunTable.NetworkKVMToggleInputSource)
                {
                }
                else if (HkType == HotkeyFunTable.ToggleInputSource)
                {
                    Logger.LogLine(LogLevel.Debug, $"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} HkType={HkType}, CurrentMonitorIdx={CurrentMonitorIdx}, info.name={info.name}");
                    // Only monitors with full software access can cycle inputs here.
                    if (info.bLimitedSW != LimitedSWType.FullAccess)
                    {
                        Logger.LogLine(LogLevel.Debug, $"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} hotkey trigger error, info.bLimitedSW={info.bLimitedSW}");
                        return;
                    }
                    ClassMonitorControllerBase.GetInstance()?.VcpSetCmd(CurrentMonitorIdx, GetSetMode.Get, VcpTypes.InputSelect, ref data, ref max, 0, 0, true);

                    int iCurrentInputSelect = data & 0xFF;
                    // The supported inputs come from the monitor's capabilities and are then
                    // ordered by group, which sets the cycle order.
                    List<int> ls = InputSelectStructure.parseSupportInputList(info);
                    ls = InputSelectStructure.getSupportInputListSortedByGroup(ls);
                    if (ls == null)
                    {
                        Logger.LogLine(LogLevel.Debug, $"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} hotkey trigger error, ls=null");
                        return;
                    }
                    // At least two inputs are needed for there to be another input to move to.
                    if (ls.Count <= 1)
                    {
                        Logger.LogLine(LogLevel.Debug, $"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} hotkey trigger error, ls.Count={ls.Count}");
                        return;
                    }
                    // Same next-in-list search as the USB KVM branch: a current input not in the
                    // list moves to ls[1]. Example: [15, 17, 27] with current 27 wraps to 15.
                    int i = 0;
                    for (i = 0; i < ls.Count; i++)
                    {
                        if (iCurrentInputSelect == ls[i])
                        {
                            break;
                        }
                    }
                    i = (i + 1) % ls.Count;//找到下一个输入源
                    int iInputNeed2Set = ls[i];//得到输入源

                    if (iInputNeed2Set != iCurrentInputSelect)
                    {
                        Logger.LogLine(LogLevel.Debug, $"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} hotkey trigger success, iCurrentInputSelect={iCurrentInputSelect}, iInputNeed2Set={iInputNeed2Set}");
                        this.VcpSetCmd(CurrentMonitorIdx, GetSetMode.Set, VcpTypes.InputSelect, ref data, ref max, iInputNeed2Set);
                    }
                    else
                    {
                        Logger.LogLine(LogLevel.Debug, $"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} hotkey trigger error, iCurrentInputSelect({iCurrentInputSelect})=iInputNeed2Set");
                    }
                }
                else if (id == TryCacheLogger.win32ID)
                {

                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Official, $"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} exception, e = {ex.Message}");
            }
        }

        void releaseKeyBoard(HotkeyWinform hk)
        {
            // Waits one second before releasing keys; the USB switch worker thread calls this, so
            // only that thread is delayed.
            Thread.Sleep(1000);
            if (hk.isAlt)//如果按了alt
                keybd_event(18, 0, flag, 0);           //松开alt键
            if (hk.isShift)//如果按了shift
                keybd_event(16, 0, flag, 0);        //松开shift键
            if (hk.isControl)//如果按了ctrl
                keybd_event(17, 0, flag, 0);        //松开ctrl键
            // A key of -1 marks a hotkey without a plain key; other values are cast to byte,
            // keeping only the low eight bits as the virtual-key code.
            if (hk.key != -1)    //如果除去组合键外是否还按其它普通键
                keybd_event((byte)hk.key, 0, flag, 0);         //松开其它键
        }

        /// <summary>
        /// Static, so it is shared by every instance; only the PBP zoom retry threads take it.
        /// </summary>
        static object lockVCPZoom = new object();
        /// <summary>
        /// Wraps the controller's VcpSetCmd with a retry count of 3 and, on success, starts a
        /// thread that reports the value to the WPF side. Returns false with a log line when the
        /// controller is missing or the call fails.
        /// </summary>
        bool VcpSetCmd(int hMonitor, GetSetMode control, VcpTypes vcpType, ref int data, ref int _max, int setval = 0, int retry = 0)
        {
            bool b = false;
            ClassMonitorControllerBase ins = ClassMonitorControllerBase.GetInstance();
            if (ins != null)
            {
                b = ins.VcpSetCmd(hMonitor, control, vcpType, ref data, ref _max, setval, 3, true);
            }
            if (b)
            {
                // newValue starts as the value written and is what the UI receives, unless the
                // read below replaces it.
                int newValue = setval;
                Thread thrd = new Thread(new ThreadStart(() =>
                {
                    Thread.Sleep(1000);//wait command real execution done, this is for First command is set command, Second is get command
                    // The thread only starts after a success, which needs ins to be non-null. When
                    // the write targeted a monitor other than the controller's current one, the
                    // same code is read back from the current monitor and that value is reported
                    // instead; for example, a write to monitor 1 while 0 is current posts monitor
                    // 0's value.
                    if (ins.CurrentMonitorIdx!= hMonitor)
                    {//notify GUI of the other Monitors 
                        int max = 0;
                        ins.VcpSetCmd(ins.CurrentMonitorIdx, GetSetMode.Get, vcpType, ref newValue, ref max, setval, 3, true);
                    }

                    // The VCP code is sent cast to a byte, together with the value.
                    ClassMessage.sendMessage2WPF(TargetJob.OnVcpStatusChange, (byte)vcpType, newValue, null);
                }));
                thrd.Start();
            }
            else
            {
                Logger.LogLine(LogLevel.Debug, $"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} set VCP({vcpType}) return false, hMonitor={hMonitor}, data={data}");
            }
            return b;
        }
    }



}
