/*
 * Holds one display's hotkey, input-switch, GameEye, USB and power-nap choices and loads them as
 * soon as it is built. Values come from two stores: GetValueWithDefault and SetValue keyed by
 * monitorID, and DDMMonitorSettings and DDMUserSettings keyed by dsp.model and dsp.serviceTag or
 * by a hotkey function number. Some setters write through to storage at once, while others only
 * change the field in memory. SavePreference writes nothing. resetSettings and SetDefaultSetting
 * swap fields for empty hotkeys by page name, in memory only.
 */
using DorreTia.Monitor;
using DorreTia.Utility;
using static DorreTia.Utility.Hotkey;
using static DorreTia.Utility.GamingStructure;
using static DorreTia.Utility.OthersStructure;
using System;
using System.Collections.Generic;

namespace DorreTia.UISetting
{
    public class HotkeySetting : ClassSetting
    {
        /// <summary>
        /// Input switch hotkey (auto discover input are connected)
        /// </summary>
        public HotkeyWinform hkInputSwitchAuto { get; set; }

        /// <summary>
        /// Manul input 0-3 Index's  input ID.
        /// </summary>
        public int[] inputIDHotkey { get; set; }

        /// <summary>
        /// Manul input 0-3 Index's  hotkey.
        /// </summary>
        public HotkeyWinform[] hkInput { get; set; }

        /// <summary>
        /// Toggle Input Source 1's input 
        /// </summary>
        public int inputIDToggle2InputSource1 { get; set; }

        /// <summary>
        /// Toggle Input Source 2's input 
        /// </summary>
        public int inputIDToggle2InputSource2 { get; set; }

        /// <summary>
        /// Toggle input source hotkeys between inputIDToggle2InputSource1 and inputIDToggle2InputSource2
        /// </summary>
        public HotkeyWinform hkToggle2InputSource { get; set; }

        /// <summary>
        /// Toggle Picture In Picture position hotkey
        /// </summary>
        public HotkeyWinform hkTogglePIPPosition { get; set; }

        /// <summary>
        /// Pitcure by picture hotkey, pick secondary
        /// </summary>
        public HotkeyWinform hkPBPZoomIn { get; set; }

        /// <summary>
        /// Underscan
        /// </summary>
        public HotkeyWinform hkUnderScan { get; set; }

        /// <summary>
        /// GameEye mode by inputID
        /// </summary>
        public GameEyeMode[] inputIDgameEye { get; set; }

        /// <summary>
        /// select GameEye mode hotkeys
        /// </summary>
        public HotkeyWinform[] hkGameEye { get; set; }

        /// <summary>
        /// GameEye mode and the Enable.
        /// </summary>
        public Dictionary<GameEyeMode, bool> dicToggleGameEyeEnable { get; set; }

        /// <summary>
        /// Toggle GameEye hotkeys
        /// </summary>
        public HotkeyWinform hkToggleGameEye { get; set; }

        /// <summary>
        /// Toggle dark stabilizer mode
        /// </summary>
        public HotkeyWinform hkToggleDarkStabilizer { get; set; }

        /// <summary>
        /// What is current GameEye mode?
        /// </summary>
        public GameEyeMode currentGameEyeMode { get; set; }

        /// <summary>
        /// When Only has one PC USB is attached, Is auto switch USB?
        /// </summary>
        public bool isAutoSwitchUSB { get; set; }

        /// <summary>
        /// KVM hotkey to restore the mouse cursor
        /// </summary>
        public HotkeyWinform hkKVMRestoreMouseCursor { get; set; }

        /// <summary>
        /// IsReduceOrSleepRunning = -1   :     LocalDimming not set to YES, Ddm.Reduce not running.
        /// IsReduceOrSleepRunning = 1     :     LocalDimming  set to YES, Ddm.Reduce is Running.
        /// IsReduceOrSleepRunning = 2     :     LocalDimming  set to YES, Ddm.Sleep is Running.
        /// </summary>
        public int iIsReduceOrSleepRunning { get; set; } = -1;

        /// <summary>
        /// KVM in T-Q/S2521H/S2522HN support for ddm network mode, could hotkey to switch PC network
        /// </summary>
        public HotkeyWinform hkSwitchPCNetwork { get; set; }

        /// <summary>
        /// brightness before Ddm.Reduce is Running.
        /// </summary>
        public int iBrightnessBeforePowerNap { get; set; }
        /// <summary>
        /// Fields get defaults first: three GameEye slots at enum value 0 with null hotkeys, four
        /// input slots with ID 0 and null hotkeys, and empty hotkeys elsewhere. LoadPreference then
        /// overwrites them.
        /// </summary>
        public HotkeySetting(MonitorInfo info)
        {
            if (info == null)
            {
                monitorID = "unKnow";
            }
            setMonitorInfo(info);

            hkInputSwitchAuto = new HotkeyWinform();
            hkToggle2InputSource = new HotkeyWinform();
            hkTogglePIPPosition = new HotkeyWinform();
            hkPBPZoomIn = new HotkeyWinform();
            hkUnderScan = new HotkeyWinform();

            inputIDgameEye = new GameEyeMode[3] { 0, 0, 0 };  //iniit 0.
            hkGameEye = new HotkeyWinform[3];
            hkToggleGameEye = new HotkeyWinform();
            hkToggleDarkStabilizer = new HotkeyWinform();

            hkSwitchPCNetwork = new HotkeyWinform();
            currentGameEyeMode = GameEyeMode.Off;

            isAutoSwitchUSB = false;

            // 4 upstream
            inputIDHotkey = new int[4];  //init 0
            hkInput = new HotkeyWinform[4];

            dicToggleGameEyeEnable = new Dictionary<GameEyeMode, bool>();

            // If LoadPreference returns false early, the defaults above stay, and the four hkInput
            // slots stay null.
            LoadPreference();
        }
        /// <summary>
        /// Writes the key and the three modifier flags under the "hkInputSwitchAuto_" prefix.
        /// LoadPreference also reads a win32ID key, which this method does not write. hk must not
        /// be null.
        /// </summary>
        internal bool setHotkeyInputSwitchAuto(HotkeyWinform hk)
        {
            hkInputSwitchAuto = hk;
            string prefix = "hkInputSwitchAuto_";
            SetValue(monitorID, prefix + "key", hk.key);
            SetValue(monitorID, prefix + "isControl", hk.isControl);
            SetValue(monitorID, prefix + "isAlt", hk.isAlt);
            SetValue(monitorID, prefix + "isShift", hk.isShift);
            return true;
        }

        /// <summary>
        /// index must be 0 to 3 or the array access throws. All four slots' input IDs are rewritten
        /// to DDMMonitorSettings on each call, not only the changed one. The hotkey itself is kept
        /// in memory only.
        /// </summary>
        public bool SavePreferenceInputInput(int index, int inputId, HotkeyWinform hk)
        {
            inputIDHotkey[index] = inputId;
            hkInput[index] = hk;
            for (int i = 0; i < inputIDHotkey.Length; i++)
            {
                DDMMonitorSettings.setSwitchInputHotkeyInfo(dsp.model, dsp.serviceTag, i, inputIDHotkey[i]);
            }
            return true;
        }

        /// <summary>
        /// A null hk is replaced by an empty HotkeyWinform, so the field is never null afterwards.
        /// setKeyExclusiveSpecial is then applied to whichever object was stored.
        /// setHotkey_hkPBPZoomIn and setHotkey_hkUnderScan below follow the same steps.
        /// </summary>
        internal bool setHotkey_hkTogglePIPPosition(HotkeyWinform hk)
        {
            if (hk != null)
                hkTogglePIPPosition = hk;
            else
                hkTogglePIPPosition = new HotkeyWinform();
            hkTogglePIPPosition.setKeyExclusiveSpecial();
            return true;
        }

        /// <summary>
        /// PbpZoom
        /// </summary>
        internal bool setHotkey_hkPBPZoomIn(HotkeyWinform hk)
        {
            if (hk != null)
                hkPBPZoomIn = hk;
            else
                hkPBPZoomIn = new HotkeyWinform();
            hkPBPZoomIn.setKeyExclusiveSpecial();
            return true;
        }

        /// <summary>
        /// Underscan
        /// </summary>
        internal bool setHotkey_hkUnderScan(HotkeyWinform hk)
        {
            if (hk != null)
                hkUnderScan = hk;
            else
                hkUnderScan = new HotkeyWinform();
            hkUnderScan.setKeyExclusiveSpecial();
            return true;
        }

        /// <summary>
        /// Stores only the two input IDs. The toggle hotkey is read from DDMUserSettings in
        /// LoadPreference.
        /// </summary>
        public bool SaveInputIDToggle2InputSource()
        {
            DDMMonitorSettings.setToogle2InputHotkeysInfo(dsp.model, dsp.serviceTag, inputIDToggle2InputSource1, inputIDToggle2InputSource2);
            return true;
        }

        public void SavePreferenceIsAutoSwitchUSB(bool bIsAuto)
        {
            isAutoSwitchUSB = bIsAuto;
            DDMMonitorSettings.setAutoSwitchUSB(dsp.model, dsp.serviceTag, bIsAuto);
        }

        /// <summary>
        /// Save PowerNap On off and Mode(ReduceBrightness, PutDisplaySleep)
        /// </summary>
        /// <param name="powerNapEnable">PowerNap On/Off</param>
        /// <param name="mode">ReduceBrightness, PutDisplaySleep</param>
        /// <returns>true: OK, false : fail</returns>
        public bool SavePreferencePowerNapMode(bool powerNapEnable, PowerNapMode mode)
        {
            // Packs the setting into bits: 0x01 for enabled, 0x02 for ReduceBrightness, 0x04 for
            // PutDisplaySleep. value starts at 0, so clearing bit 0 leaves it 0. Example: enabled
            // with PutDisplaySleep gives 0x01 | 0x04 = 5. Disabled with ReduceBrightness gives 2.
            // Any other mode sets neither mode bit.
            int value = 0;
            if (powerNapEnable)
                value |= 0x01;
            else
                value &= ~0x01;

            switch (mode)
            {
                case PowerNapMode.ReduceBrightness:
                    value |= 0x02;
                    break;
                case PowerNapMode.PutDisplaySleep:
                    value |= 0x04;
                    break;
                default:
                    break;
            }
            DDMMonitorSettings.setPowerNap(dsp.model, dsp.serviceTag, value);
            return true;
        }

        public bool IsPowerNapEnable()
        {
            int powerNapValue = DDMMonitorSettings.getPowerNap(dsp.model, dsp.serviceTag);

            // Only bit 0 counts: a stored 5 gives true, a stored 2 gives false.
            bool isPowerNapEnable = ((powerNapValue & 0x01) > 0) ? true : false;

            return isPowerNapEnable;
        }

        public PowerNapMode GetPowerNapMode()
        {
            int powerNapValue = DDMMonitorSettings.getPowerNap(dsp.model, dsp.serviceTag);
            // Only bit 2 is tested, so any value without it, such as 0, 1 or 3, reads as
            // ReduceBrightness. A stored 5 reads as PutDisplaySleep.
            PowerNapMode mode = ((powerNapValue & 0x04) > 0) ? PowerNapMode.PutDisplaySleep : PowerNapMode.ReduceBrightness;
            return mode;
        }

        /// <summary>
        /// Copies slot index (0 to 3) into the ref arguments. The return value is always false.
        /// </summary>
        internal bool GetInputSwitchSettings(int index, ref int inputId, ref HotkeyWinform hk)
        {
            bool bIsSave = false;
            inputId = inputIDHotkey[index];
            hk = hkInput[index];
            return bIsSave;
        }

        /// <summary>
        /// Puts the hotkeys of one settings page back to their defaults; SavePreference stores them.
        /// </summary>
        public void SetDefaultSetting(string page)
        {
            // Only the "GamingSetting" page is handled; any other string changes nothing.
            if (page == "GamingSetting")
            {
                hkToggleGameEye = new HotkeyWinform();
                hkToggleDarkStabilizer = new HotkeyWinform();
                currentGameEyeMode = GameEyeMode.Off;
                dicToggleGameEyeEnable = new Dictionary<GameEyeMode, bool>();
            }
        }

        /// <summary>
        /// Nothing is written here; storage is updated by the individual Save and set methods.
        /// </summary>
        public bool SavePreference()
        {
            return true;
        }

        public bool LoadPreference()
        {
            // Returns false and loads nothing when the controller has no monitor list or its
            // current index is outside that list. The values loaded afterwards come from this
            // object's monitorID and dsp, not from infos.
            MonitorInfo[] infos = Monitor.ClassMonitorControllerBase.GetInstance()?.MonitorInfos;
            if (infos == null) return false;
            int currentMonitorIndex = ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx;
            if (currentMonitorIndex < 0 || currentMonitorIndex >= infos.Length) return false;

            string prefix = "hkInputSwitchAuto_";
            // Missing keys give 0 or false, and Convert turns whatever type was stored into int or
            // bool.
            hkInputSwitchAuto.key = Convert.ToInt32(GetValueWithDefault(monitorID, prefix + "key", 0));
            hkInputSwitchAuto.isControl = Convert.ToBoolean(GetValueWithDefault(monitorID, prefix + "isControl", false));
            hkInputSwitchAuto.isAlt = Convert.ToBoolean(GetValueWithDefault(monitorID, prefix + "isAlt", false));
            hkInputSwitchAuto.isShift = Convert.ToBoolean(GetValueWithDefault(monitorID, prefix + "isShift", false));
            hkInputSwitchAuto.win32ID = Convert.ToInt32(GetValueWithDefault(monitorID, prefix + "win32ID", 0));

            // Each slot gets the input ID that SavePreferenceInputInput stored and an empty hotkey.
            for (int i = 0; i < inputIDHotkey.Length; i++)
            {
                int inputId = DDMMonitorSettings.getSwitchInputHotkeyInfo(dsp.model, dsp.serviceTag, i);
                HotkeyWinform hk;
                hk = new HotkeyWinform();
                hk.setKeyExclusiveSpecial();
                inputIDHotkey[i] = inputId;
                hkInput[i] = hk;
            }

            {
                prefix = monitorID;
                this.inputIDToggle2InputSource1 = Convert.ToInt32(GetValueWithDefault(prefix, "inputIDToggle2InputSource1", 0));
                this.inputIDToggle2InputSource2 = Convert.ToInt32(GetValueWithDefault(prefix, "inputIDToggle2InputSource2", 0));
                HotkeyWinform hk = new HotkeyWinform();
                List<int> sysHotkeys = DDMUserSettings.getHotKey(12);//HOTKEY_INPUTSELECT_INPUT_TOGGLE_2  =12
                List<int> monitorHotkeys = DDMMonitorSettings.getToogle2InputHotkeysInfo(dsp.model, dsp.serviceTag);
                // The stored pair of input IDs and the system hotkey are used only when both lists
                // exist and the monitor list holds at least two IDs. Otherwise both IDs become 0
                // and the hotkey stays empty.
                if ((sysHotkeys != null)
                    && (monitorHotkeys != null)
                    && (monitorHotkeys.Count >= 2))
                {
                    this.inputIDToggle2InputSource1 = monitorHotkeys[0];
                    this.inputIDToggle2InputSource2 = monitorHotkeys[1];
                    hk.setHotkeyBykeyList(sysHotkeys);
                }
                else
                {
                    this.inputIDToggle2InputSource1 = 0;
                    this.inputIDToggle2InputSource2 = 0;
                }
                // Exclusivity is applied on both paths before the hotkey is stored.
                hk.setKeyExclusiveSpecial();
                hkToggle2InputSource = hk;
            }

            // Each of these comes from DDMUserSettings by function number through
            // getHotkeyWinForm, so one with no stored key list becomes an empty hotkey.
            hkTogglePIPPosition = getHotkeyWinForm(HotkeyFun.PIPPosition);
            hkPBPZoomIn = getHotkeyWinForm(HotkeyFun.PBPZoom);
            hkUnderScan = getHotkeyWinForm(HotkeyFun.UnderScan);
            hkToggleGameEye = getHotkeyWinForm(HotkeyFun.VisionEngineToggle);
            hkToggleDarkStabilizer = getHotkeyWinForm(HotkeyFun.DarkStablizer);
            hkSwitchPCNetwork = getHotkeyWinForm(HotkeyFun.NetworkKVMToggleInputSource);
            hkKVMRestoreMouseCursor = getHotkeyWinForm(HotkeyFun.KVMRestoreMouseCursor);

            isAutoSwitchUSB = DDMMonitorSettings.isAutoSwitchUSB(dsp.model, dsp.serviceTag);

            string value = (string)GetValueWithDefault(monitorID, "currentGameEyeMode", GameEyeMode.Off);
            // The stored value must be a GameEyeMode member name, which Enum.Parse turns back into
            // the enum; an unknown name makes Enum.Parse throw.
            currentGameEyeMode = (GameEyeMode)Enum.Parse(typeof(GameEyeMode), value);
            return true;
        }
        /// <summary>
        /// Builds a hotkey from the user-level key list for one function. A null list leaves it
        /// empty, and setKeyExclusiveSpecial is applied in either case.
        /// </summary>
        private HotkeyWinform getHotkeyWinForm(HotkeyFun type)
        {
            HotkeyWinform hk = new HotkeyWinform();
            List<int> keylist = DDMUserSettings.getHotKey((int)type);
            if (keylist != null)
                hk.setHotkeyBykeyList(keylist);
            hk.setKeyExclusiveSpecial();
            return hk;
        }

        /// <summary>
        /// Only changes memory. "GamingSetting" clears the same fields as SetDefaultSetting plus
        /// the three GameEye slots. "InputSelectSetting" clears the input-switch, toggle, PIP, PBP
        /// and underscan hotkeys and IDs, leaving the four hkInput slots null. Neither case touches
        /// isAutoSwitchUSB, hkSwitchPCNetwork or hkKVMRestoreMouseCursor, and any other string does
        /// nothing.
        /// </summary>
        internal void resetSettings(string feature)
        {
            switch (feature)
            {
                case "GamingSetting":
                    inputIDgameEye = new GameEyeMode[3] { 0, 0, 0 };
                    hkGameEye = new HotkeyWinform[3];
                    dicToggleGameEyeEnable = new Dictionary<GameEyeMode, bool>();
                    hkToggleGameEye = new HotkeyWinform();
                    hkToggleDarkStabilizer = new HotkeyWinform();
                    currentGameEyeMode = GameEyeMode.Off;
                    break;
                case "InputSelectSetting":
                    hkInputSwitchAuto = new HotkeyWinform();
                    inputIDHotkey = new int[4];
                    hkInput = new HotkeyWinform[4];
                    inputIDToggle2InputSource1 = 0;
                    inputIDToggle2InputSource2 = 0;
                    hkToggle2InputSource = new HotkeyWinform();
                    hkTogglePIPPosition = new HotkeyWinform();
                    hkPBPZoomIn = new HotkeyWinform();
                    hkUnderScan = new HotkeyWinform();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Public variant keyed by HotkeyFunTable: the key list goes straight to
        /// setHotkeyBykeyList, and the loaded key is passed to setKeyExclusiveSpecial.
        /// </summary>
        public HotkeyWinform GetHotkeyWinform(HotkeyFunTable type)
        {
            HotkeyWinform hk = new HotkeyWinform();
            hk.setHotkeyBykeyList(DDMUserSettings.getHotKey((int)type));
            hk.setKeyExclusiveSpecial(hk.key);
            return hk;
        }
    }
}
