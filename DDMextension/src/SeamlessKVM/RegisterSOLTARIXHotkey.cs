/*
 * Manages user hotkeys for SeamlessKVM functions across three parties: a local registration in
 * ISKvmControl, the persisted key list in the user settings wrapper, and DDM reached through
 * IDdmAccess. Initialize must run before GetInstance; it stores those dependencies in a
 * process-wide singleton and subscribes OnHotkeyPressed to the control. Full registration checks
 * availability with DDM, persists, registers locally, sends SET_HOTKEY and then syncs, clearing
 * the persisted keys when a step fails. While a hotkey textbox has focus, local hotkeys are
 * disabled and a pressed hotkey is forwarded as a reassignment request.
 */
using System;
using System.Windows.Forms;
using SeamlessKVM.Keyboard;
using SeamlessKVM.Common.Proto;
using DorreTia;
using DorreTia.Utility;
using SeamlessKVM;
using DorreTia.Communication;
using DdmCommon;
using DDMextension.SeamlessKVM.Wrappers;
using SoltarixJsonCommon;
using static DorreTia.Utility.Hotkey;
using System.Collections.Concurrent;
using System.Linq;
using System.Collections.Generic;
using static SeamlessKVM.Common.Proto.HotkeyInfo.Types;

namespace DDMextension.SeamlessKVM
{
    public class RegisterSOLTARIXHotkey
    {
        /// <summary>
        /// Single shared instance, created by the first Initialize call; Initialize and GetInstance
        /// read and write it under _lock.
        /// </summary>
        private static RegisterSOLTARIXHotkey INSTANCE = null;
        private static readonly object _lock = new();

        private DorreTia.UISetting.IDDMHotKeySetting hkDDMsetting;

        private ISKvmControl? _skvmControl = null;
        private ISKvmSystemManager? _systemManager = null;

        private IDdmAccess? _ddmAccess = null;

        private IDDMUserSettingsWrapper? _ddmUserSettings = null;

        public static RegisterSOLTARIXHotkey GetInstance()
        {
            lock (_lock)
            {
                // Throws until Initialize has run once.
                if (INSTANCE == null)
                    throw new NullReferenceException();
                return INSTANCE;
            }
        }

        /// <summary>
        /// Calling again keeps the same instance but replaces all five dependencies and subscribes
        /// its handler to the HotkeyPressed event of the control passed in.
        /// </summary>
        public static void Initialize(ISKvmControl skvControl, ISKvmSystemManager systemManager, IDdmAccess ddmAccess, DorreTia.UISetting.IDDMHotKeySetting hkDDMsetting, IDDMUserSettingsWrapper ddmUserSettings)
        {
            lock (_lock)
            {
                if (INSTANCE == null)
                    INSTANCE = new RegisterSOLTARIXHotkey();

                INSTANCE._skvmControl = skvControl;
                INSTANCE._systemManager = systemManager;
                INSTANCE._ddmAccess = ddmAccess;
                INSTANCE.hkDDMsetting = hkDDMsetting;
                INSTANCE._ddmUserSettings = ddmUserSettings;

                INSTANCE._skvmControl.HotkeyPressed += INSTANCE.OnHotkeyPressed;
            }
        }

        /// <summary>
        /// True while a hotkey textbox has focus; set through ChangeHotkeyFocus, it switches
        /// OnHotkeyPressed from ignoring presses to forwarding reassignment requests.
        /// </summary>
        public bool bIsHotkeyOnFocus { get; set; } = false;


        /// <summary>
        /// While true, OnHotkeyPressed only stores presses in _eventQueue; SetQueueEvents(false)
        /// replays them.
        /// </summary>
        private bool _queueEvents = false;

        public HotkeyFunTable CurrentFocusHKTextbox { get; set; } = HotkeyFunTable.HOT_NONE;

        /// <summary>
        /// Set at the start of every press but reset only in the direct-handling path, so after a
        /// queued press it stays true until a press is handled directly, for example during
        /// ProcessQueuedEvents.
        /// </summary>
        public bool IsHotkeyPressed { get; private set; } = false;

        public HotkeyFunTable HkType { get; set; } = HotkeyFunTable.HOT_NONE;
        /// <summary>
        /// Presses held while _queueEvents is true, replayed in arrival order.
        /// </summary>
        private ConcurrentQueue<HotkeyFuncTable> _eventQueue = new ConcurrentQueue<HotkeyFuncTable>();

        public void RegisterDDMHotkeys(Form form)
        {
        }

        public void UnRegisterAllDDMHotkeys(Form form)
        {
        }

        /// <summary>
        /// Packs a hotkey into one int: modifier bits Alt=1, Control=2, Shift=4 are shifted left by
        /// 20 and ORed with the key code. Example: Control+Shift with key 0x41 gives
        /// (2|4)&lt;&lt;20 = 0x600000, so 0x600041. A key of -1 gives 0, which SetHotkeyFunc treats
        /// as no hotkey.
        /// </summary>
        public static int GetWin32ID(DorreTia.UISetting.HotkeyWinform hk)
        {
            int nID = 0;

            if (hk.key != -1)
            {
                if (hk.isControl)
                    nID |= 2;
                if (hk.isAlt)
                    nID |= 1;
                if (hk.isShift)
                    nID |= 4;
                nID = (nID << 20) | hk.key;
            }
            return nID;
        }

        /// <summary>
        /// Inverse of GetWin32ID: the low 20 bits become the key and the bits above become the
        /// modifiers, then the rebuilt combination is looked up in hkDDMsetting to find its
        /// function. Example: 0x600041 gives key 0x41 with Control and Shift. hk is replaced by a
        /// new object, so the caller's value is overwritten.
        /// </summary>
        public HotkeyFunTable ParseWin32ID(int Win32ID, ref DorreTia.UISetting.HotkeyWinform hk)
        {
            hk = new DorreTia.UISetting.HotkeyWinform();
            hk.key = Win32ID & 0xFFFFF;
            Win32ID >>= 20;
            hk.isControl = (Win32ID & 2) != 0;
            hk.isAlt = (Win32ID & 1) != 0;
            hk.isShift = (Win32ID & 4) != 0;

            HotkeyFunTable func = hkDDMsetting.FindHKFunc(hk);
            return func;
        }

        /// <summary>
        /// Registers hk for function type and returns whether it ended up registered; a key of -1,
        /// a failed conversion, an unavailable combination or any exception give false, the
        /// exception only being logged.
        /// </summary>
        public bool RegisterDDMHotkeys(Form form, int type, DorreTia.UISetting.HotkeyWinform hk, bool withSyncHotkey = true)
        {
            bool res = false;
            try
            {
                Logger.LogLine(LogLevel.DEBUG, $"[RegisterDDMHotkeys]2 {type} {hk}");


                if (hk.key != -1)
                {
                    DDMHotkey hotkey = new();
                    // A false conversion result, or a null system manager, stops here with nothing
                    // persisted.
                    if (_systemManager?.HotkeyWinformToDDMHotkey(hk, type, out hotkey) ?? false)
                    {
                        // before assign hotkey to usbkvm dll, we must verify this hotkey first
                        bool available = false;
                        available = IsHotkeyAvailable(hk);
                        Logger.LogLine(LogLevel.DEBUG, $"[RegisterDDMHotkeys]2 available={available}");
                        if (available)
                        {
                            // The key list is persisted before local registration; the failure
                            // branches below overwrite it with a cleared list.
                            _ddmUserSettings?.setHotKey(type, hk.getKeyList());
                            res = _skvmControl?.RegisterLocalDDMHotkey((HotkeyInfo.Types.HotkeyFuncTable)type, hotkey) ?? false;
                            Logger.LogLine(LogLevel.DEBUG, $"[RegisterDDMHotkeys]2 success={res}");
                            // A failed local registration of a non-default combination is undone
                            // by clearing hk, which the caller also sees, and persisting the
                            // cleared list; a default combination falls through to the else branch
                            // even when local registration failed.
                            if (!res && !hk.IsDefault())
                            {
                                hk.Clear();
                                _ddmUserSettings?.setHotKey(type, hk.getKeyList());
                            }
                            else
                            {
                                // The type integer is used as HotkeyFunTable here and as
                                // HotkeyInfo.Types.HotkeyFuncTable above, so both enums must
                                // number these functions alike.
                                bool setHotkeySuccess = SetHotkey((HotkeyFunTable)type, hk);
                                Logger.LogLine(LogLevel.DEBUG, $"[RegisterDDMHotkeys]2 setHotkeySuccess={setHotkeySuccess}");
                                // When DDM rejects a non-default combination, settings, local
                                // registration and result are all rolled back; otherwise the
                                // hotkeys are synced and true is returned.
                                if (!setHotkeySuccess && !hk.IsDefault())
                                {
                                    hk.Clear();
                                    _ddmUserSettings!.setHotKey(type, hk.getKeyList());
                                    _skvmControl?.UnregisterLocalDDMHHotkey((HotkeyInfo.Types.HotkeyFuncTable)type);
                                    res = false;
                                }
                                else
                                {
                                    _skvmControl?.SyncHotkey();
                                    res = true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Logger.LogLine(LogLevel.DEBUG, "[RegisterDDMHotkeys]2 error:" + exp.ToString());
            }
            return res;
        }

        /// <summary>
        /// Removes the hotkey of functionType only when KeyID matches the Win32 ID of the
        /// combination hkDDMsetting currently holds for it; no stored key (-1) counts as success
        /// and a mismatch returns false. On a match the local registration is dropped, DDM is sent
        /// an empty hotkey, and true is returned whatever DDM answers.
        /// </summary>
        public bool UnRegisterHotkey(Form form, int KeyID, int functionType)
        {
            bool res = false;
            try
            {
                DorreTia.UISetting.HotkeyWinform hk = hkDDMsetting.GetKey((DorreTia.Utility.HotkeyFunTable)functionType);
                if (hk.key == -1)
                    return true;
                int id = GetWin32ID(hk);
                if (id != KeyID)
                    return false;
                Logger.LogLine(LogLevel.INFO, $"UnRegisterHotkey: func={((DorreTia.Utility.HotkeyFunTable)functionType)} hk={hk}");
                _skvmControl?.UnregisterLocalDDMHHotkey((HotkeyInfo.Types.HotkeyFuncTable)functionType);
                bool setHotkeyResult = SetHotkey((HotkeyFunTable)functionType, new DorreTia.UISetting.HotkeyWinform());
                Logger.LogLine(LogLevel.INFO, $"UnRegisterHotkey: SetHotkey {((DorreTia.Utility.HotkeyFunTable)functionType)} with empty argument, result={setHotkeyResult}");
                res = true;
            }
            catch (Exception exp)
            {
                Logger.LogLine(LogLevel.DEBUG, "[UnRegisterHotkey] error:" + exp.ToString());
            }
            return res;
        }

        /// <summary>
        /// Applies a new hotkey for functionType; the previously persisted key list is read first
        /// and serves as the comparison point for rollback.
        /// </summary>
        public bool ChangeRegisterDDMUserHotkeys(Form form, int functionType, ref DorreTia.UISetting.HotkeyWinform hk, bool withSyncHotkey)
        {
            List<int> hkBackList = _ddmUserSettings?.getHotKey(functionType) ?? new List<int>();
            Logger.LogLine(LogLevel.INFO, $"ChangeRegisterDDMUserHotkeys {functionType} hkBack=[{string.Join(",", hkBackList)}]");
            
            bool ret = false;
            // A positive key is registered normally; if that fails and differs from the stored
            // combination, a fresh empty HotkeyWinform is registered instead, hk is replaced by it
            // for the caller, and false is returned.
            if (hk.key > 0)
            {
                ret = RegisterDDMHotkeys(form, functionType, hk, withSyncHotkey);

                DorreTia.UISetting.HotkeyWinform hkBack = new();
                hkBack.setHotkeyBykeyList(hkBackList);
                if (!ret && !hkBack.CompareKey(hk))
                {
                    hk = new DorreTia.UISetting.HotkeyWinform();
                    RegisterDDMHotkeys(form, functionType, hk, withSyncHotkey);

                    ret = false;
                }
            }
            else if (hk.key == -1)
            {
                // A key of -1 means reset: hk is cleared with the key kept at -1 and persisted,
                // re-registered locally only when the stored list actually changed (syncing if
                // withSyncHotkey is set), and DDM always receives an empty hotkey.
                hk.Clear();
                hk.key = -1;
                ret = true;

                // Reset to default => Adjust and Register them
                _ddmUserSettings?.setHotKey(functionType, hk.getKeyList());

                if (!hkBackList.SequenceEqual(hk.getKeyList()))
                {
                    DDMHotkey dDMHotkey = new();
                    if (_systemManager?.HotkeyWinformToDDMHotkey(hk, functionType, out dDMHotkey) ?? false)
                    {
                        ret = _skvmControl?.RegisterLocalDDMHotkey((HotkeyInfo.Types.HotkeyFuncTable)functionType, dDMHotkey) ?? false;
                        if (ret && withSyncHotkey)
                            _skvmControl?.SyncHotkey();
                    }
                }
                SetHotkey((HotkeyFunTable)functionType, new DorreTia.UISetting.HotkeyWinform());
            }
            // Whatever branch ran, the final hk is stored in hkDDMsetting for the two KVM
            // functions; keys of 0 or below -1 reach this with ret still false.
            switch ((DorreTia.Utility.Hotkey.HotkeyFun)functionType)
            {
                case HotkeyFun.KVMLockUnlockInput: hkDDMsetting.hkUSBKVMToggleInputSource = hk; break;
                case HotkeyFun.KVMResetCursorPosition: hkDDMsetting.hkKVMRestoreMouseCursor = hk; break;
            }
            return ret;
        }

        /// <summary>
        /// Moves hk from oldFunc to newFunc: newFunc is set first, which unregisters its previous
        /// combination, then oldFunc is set to a cleared hotkey with key -1.
        /// </summary>
        public void ChangeHotkeyFunc(Form form, int oldFunc, int newFunc, DorreTia.UISetting.HotkeyWinform hk)
        {
            Logger.LogLine(LogLevel.INFO, string.Format("Change HotkeyFunc: {0} to {1}",
                ((DorreTia.Utility.HotkeyFunTable)oldFunc).ToString(),
                ((DorreTia.Utility.HotkeyFunTable)newFunc).ToString()));

            Logger.LogLine(LogLevel.INFO, string.Format("SetHotkeyFunc: {0}, [{1}]",
                ((DorreTia.Utility.HotkeyFunTable)newFunc).ToString(), hk.key.ToString()));
            SetHotkeyFunc(form, newFunc, hk);

            // A separate empty object is used for oldFunc, so the object stored for newFunc is
            // left as it is.
            hk = new DorreTia.UISetting.HotkeyWinform();
            hk.Clear();
            hk.key = -1;

            Logger.LogLine(LogLevel.INFO, string.Format("SetHotkeyFunc: {0}, [{1}]",
                ((DorreTia.Utility.HotkeyFunTable)oldFunc).ToString(), hk.key.ToString()));
            SetHotkeyFunc(form, oldFunc, hk);
        }

        public void RestoreHotkeyFunc(Form form, int newFunc)
        {
            // Rebuilds the hotkey of newFunc from the persisted key list and registers it again
            // through the full RegisterDDMHotkeys sequence.
            Logger.LogLine(LogLevel.INFO, $"RestoreHotkeyFunc: {(HotkeyFunTable)newFunc}");
            DorreTia.UISetting.HotkeyWinform hk = new();
            hk.setHotkeyBykeyList(_ddmUserSettings?.getHotKey(newFunc));
            RegisterDDMHotkeys(form, newFunc, hk, true);
        }

        /// <summary>
        /// Stores hk as the hotkey of Func in hkDDMsetting and the user settings and registers it
        /// locally, syncing on success; unlike RegisterDDMHotkeys it neither asks DDM about
        /// availability nor sends SET_HOTKEY.
        /// </summary>
        public void SetHotkeyFunc(Form form, int Func, DorreTia.UISetting.HotkeyWinform hk)
        {
            switch ((DorreTia.Utility.Hotkey.HotkeyFun)Func)
            {
                case HotkeyFun.KVMLockUnlockInput:
                    hkDDMsetting.hkUSBKVMToggleInputSource = hk;
                    break;
                case HotkeyFun.KVMResetCursorPosition:
                    hkDDMsetting.hkKVMRestoreMouseCursor = hk;
                    break;
            }

            // For a real key, the previously persisted combination is passed to UnRegisterHotkey,
            // which acts only if it matches what hkDDMsetting now returns for Func; a stored ID of
            // 0 means there is nothing to remove.
            if (hk.key != -1)
            {
                DorreTia.UISetting.HotkeyWinform hkBack = new();
                hkBack.setHotkeyBykeyList(_ddmUserSettings?.getHotKey(Func));
                int id = GetWin32ID(hkBack);

                if (id != 0)
                {
                    UnRegisterHotkey(form, id, Func);
                }
            }

            _ddmUserSettings?.setHotKey(Func, hk.getKeyList());
            DDMHotkey ddHotkey = new();
            // Local registration and sync happen only if the conversion succeeds; the settings
            // were already written either way.
            if (_systemManager?.HotkeyWinformToDDMHotkey(hk, Func, out ddHotkey) ?? false)
            {
                bool ret = _skvmControl?.RegisterLocalDDMHotkey((HotkeyInfo.Types.HotkeyFuncTable)Func, ddHotkey) ?? false;
                if (ret)
                    _skvmControl?.SyncHotkey();
            }
        }

        /// <summary>
        /// Local hotkeys are enabled exactly when no hotkey textbox has focus.
        /// </summary>
        public void ChangeHotkeyFocus(bool isFocused, HotkeyFunTable focusedHotkey)
        {
            bIsHotkeyOnFocus = isFocused;
            CurrentFocusHKTextbox = focusedHotkey;

            _skvmControl?.SetLocalHotkeyEnabled(!bIsHotkeyOnFocus);
        }

        /// <summary>
        /// With a textbox focused, pressing the hotkey of the other KVM function sends
        /// SetUserDefineFunctionKey asking to move that function's combination (old) to the focused
        /// textbox's function (new). Example: with the reset-cursor textbox focused, pressing the
        /// toggle-input hotkey sends old=HOT_LOCK_UNLOCK_KVC_INPUT, new=HOT_USERSET_REVERT_CURSOR
        /// and the toggle-input key. Without focus the press is only flagged.
        /// </summary>
        private void OnHotkeyPressed(object? sender, HotkeyFuncTable hotkeyFunc)
        {
            Logger.LogLine(LogLevel.DEBUG, $"OnHotkeyPressed: {hotkeyFunc} bIsHotkeyOnFocus={bIsHotkeyOnFocus} _queueEvents={_queueEvents} _eventQueue.Count={_eventQueue.Count}");
            IsHotkeyPressed = true;
            if (_queueEvents)
            {
                _eventQueue.Enqueue(hotkeyFunc);
            }
            else
            {
                try
                {
                    if (bIsHotkeyOnFocus)
                    {
                        HotkeyFunTable hk = HotkeyFunTable.HOT_NONE;
                        switch (hotkeyFunc)
                        {
                            case HotkeyFuncTable.UsbkvmtoggleInputSource: hk = HotkeyFunTable.HOT_LOCK_UNLOCK_KVC_INPUT; break;
                            case HotkeyFuncTable.KvmrestoreMouseCursor: hk = HotkeyFunTable.HOT_USERSET_REVERT_CURSOR; break;
                            default: return; // if only these two textboxex can be focus
                        }
                        if (hk == CurrentFocusHKTextbox) // when it is already register => set Hotkey function to current textbox
                            return;

                        HotkeyFunTable oldHkFunc = CurrentFocusHKTextbox;
                        DorreTia.UISetting.HotkeyWinform hotkey = hkDDMsetting.GetKey(hk);
                        CommunityDataStruct CDS = new();
                        CDS.AddVal("Job", (byte)TargetJob.SetUserDefineFunctionKey);
                        CDS.AddVal("old", (int)hk);
                        CDS.AddVal("new", (int)oldHkFunc);
                        CDS.AddVal("hk", hotkey);

                        ClassApp2AppCommunication.GetInstance().Send(CDS);
                        Logger.LogLine(LogLevel.DEBUG, $"OnHotkeyPressed: Send {TargetJob.SetUserDefineFunctionKey} {hk} {oldHkFunc} {hotkey}");
                    }
                }
                finally
                {
                    // Runs on every direct path, including the early returns.
                    IsHotkeyPressed = false;
                }
            }
        }

        /// <summary>
        /// Turning queueing off replays every stored press through OnHotkeyPressed; the flag is
        /// cleared first so the replayed presses are handled rather than queued again.
        /// </summary>
        public void SetQueueEvents(bool queueEvents)
        {
            _queueEvents = queueEvents;

            if (!_queueEvents)
            {
                ProcessQueuedEvents();
            }
        }

        private void ProcessQueuedEvents()
        {
            // Presses enqueued while draining are also picked up, since the loop runs until the
            // queue is empty.
            while(_eventQueue.TryDequeue(out HotkeyFuncTable hotkeyFunc))
            {
                OnHotkeyPressed(this, hotkeyFunc);
            }
        }

        /// <summary>
        /// Asks DDM whether the combination can be used, waiting up to 3000 for the reply. Returns
        /// true only for a typed response with both Success and Available set; a missing
        /// IDdmAccess, a null or differently typed response, or either flag false gives false.
        /// </summary>
        public bool IsHotkeyAvailable(DorreTia.UISetting.HotkeyWinform hk)
        {
            if (_ddmAccess is null)
                return false;

            IS_HOTKEY_AVAILABLE isHotkeyAvailablel = new IS_HOTKEY_AVAILABLE()
            {
                Hotkey = new()
                {
                    Control = hk.isControl,
                    Alt = hk.isAlt,
                    Shift = hk.isShift,
                    Key = hk.key
                }
            };
            IS_HOTKEY_AVAILABLE_RESPONSE? response = _ddmAccess.SendCommandAndWaitForResponse<IS_HOTKEY_AVAILABLE, IS_HOTKEY_AVAILABLE_RESPONSE>(isHotkeyAvailablel, 3000);

            if (response is IS_HOTKEY_AVAILABLE_RESPONSE ISAvailableResponse)
            {
                Logger.LogLine(LogLevel.INFO, $"IsHotkeyAvailable response Success={ISAvailableResponse.Success} Available={ISAvailableResponse.Available}");
                if (!ISAvailableResponse.Success)
                    return false;
                else if (!ISAvailableResponse.Available)
                    return false;
                else
                    return true;
            }
            else
            {
                Logger.LogLine(LogLevel.INFO, $"ToHotkeyFunTable unexpected response={response?.GetType()}");
                return false;
            }
        }

        /// <summary>
        /// Sends the combination to DDM as SET_HOTKEY and returns DDM's Success flag; it returns
        /// false without IDdmAccess or on a null or unexpected response. Only the two KVM functions
        /// map to a known HotkeyId, and any other type is sent as HOTKEY_ID_UNKNOWN; callers clear
        /// a hotkey in DDM by passing an empty HotkeyWinform.
        /// </summary>
        private bool SetHotkey(HotkeyFunTable type, DorreTia.UISetting.HotkeyWinform hk)
        {
            if (_ddmAccess is null)
                return false;

            SET_HOTKEY setHotkey = new SET_HOTKEY()
            {
                Hotkey = new()
                {
                    Control = hk.isControl,
                    Alt = hk.isAlt,
                    Shift = hk.isShift,
                    Key = hk.key,
                }
            };
            switch (type)
            {
                case HotkeyFunTable.HOT_LOCK_UNLOCK_KVC_INPUT: setHotkey.Hotkey.Id = SoltarixJsonCommon.HotkeyWinform.HotkeyId.SWITCH_INPUT_SOURCE; break;
                case HotkeyFunTable.HOT_USERSET_REVERT_CURSOR: setHotkey.Hotkey.Id = SoltarixJsonCommon.HotkeyWinform.HotkeyId.RESET_POINTER_POS; break;
                default: setHotkey.Hotkey.Id = SoltarixJsonCommon.HotkeyWinform.HotkeyId.HOTKEY_ID_UNKNOWN; break;
            }

            SET_HOTKEY_RESPONSE? response = _ddmAccess.SendCommandAndWaitForResponse<SET_HOTKEY, SET_HOTKEY_RESPONSE>(setHotkey, 3000);

            if (response is SET_HOTKEY_RESPONSE setHotkeyResponse)
            {
                Logger.LogLine(LogLevel.INFO, $"SetHotkey response Success={setHotkeyResponse.Success}");
                return setHotkeyResponse.Success;
            }
            else
            {
                Logger.LogLine(LogLevel.INFO, $"SetHotkey unexpected response={response?.GetType()}");
                return false;
            }
        }
    }
}
