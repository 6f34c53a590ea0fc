/*
 * Answers questions about the currently selected monitor and drives shared window, dialog and
 * theme chores for the WPF interface. The instance methods read the current monitor from the
 * DDMHandler singleton or a MISCEX lookup, then test its capability map (keyed by VCP code strings
 * such as "E9" or "60") or its VCP values. The static methods build and position pop-up windows
 * against the MainMenu window, reach into ModernWpf control templates, swap theme brushes, run
 * file dialogs and shut the process down. The static state is one monitor-location helper used to
 * size and place windows, plus the most recent save and open dialogs, each disposed when the next
 * one is created. Most UI work is queued onto the application Dispatcher, so it runs later on the
 * UI thread rather than inside the caller.
 */
using MonitorInfo = DorreTia.Monitor.MonitorInfo;
using DorreTia.Communication;
using DDMExtension.DDMHandler;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Runtime.Versioning;
using System.Threading;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shell;
using System.Windows.Threading;
using Microsoft.Win32;
using BRANOVIO._0_UX.UI;
using BRANOVIO._0_UX.UI.UIComponent;
using BRANOVIO._0_UX.UIComponent;
using BRANOVIO._0_UX.ViewPage;
using DorreTia.Communication;
using DDMextension.Utility;
using DorreTia;
using System.Diagnostics;
using DDMExtension.DDMHandler;
using DDMExtension.Utility;
using DorreTia.Monitor;
using DorreTia.Communication;
using DorreTia.UISetting;
using DorreTia.Utility;
using DdmCommon;
using MessageBox = System.Windows.MessageBox;
using DialogResult = System.Windows.Forms.DialogResult;
using Path = System.IO.Path;
using ModernWpf;
using ModernWpf.Controls;
using DDMextension.SeamlessKVM;
using MainBackgroundStatus = DDMExtension.ClassMainBackground.MainBackgroundStatus;


namespace BRANOVIO._0_UX.DorreTia.Utility
{
    /// <summary>
    /// Mixes stateless instance checks, which need a fresh MISC object but keep no fields, with
    /// static UI helpers that share the class-level dialog and location-helper fields.
    /// </summary>
    public class MISC
    {
        /// <summary>
        /// Prefix written by the file-dialog helpers as the first field of their log lines.
        /// </summary>
        private const string TAG = "MISC";

        /// <summary>
        /// Holds the last export dialog so that the next CreateFileToExport call can dispose it
        /// before making a new one; it stays alive between calls.
        /// </summary>
        private static System.Windows.Forms.SaveFileDialog? sfd { get; set; }

        /// <summary>
        /// Same role as sfd but for OpenFileToImport; replaced and disposed on each new import
        /// call.
        /// </summary>
        private static System.Windows.Forms.OpenFileDialog? ofd { get; set; }
        
        
        /// <summary>
        /// Single location helper handed to every window these helpers construct and used to read
        /// the owner window's rectangle, so all pop-ups are placed with the same logic.
        /// </summary>
        private static IMonitorLocationUtils _IMonitorLocationUtils = MonitorLocationUtils.GetInstance();
        /// <summary>
        /// Maps the focus flag to 1 or 0 for the message's third argument and sends 0 as the id;
        /// the function-table type is passed through unchanged, Default when omitted.
        /// </summary>
        public static void sendHotkeyFocusChanged2Winform(bool bFocus,HotkeyFunTable type = HotkeyFunTable.Default)
        {
            ClassMessage.sendMessage2Winform(TargetJob.hotkeyFocusChanged, 0, bFocus?1:0,type);
        }
        
        /// <summary>
        /// Resolves the hotkey's Win32 registration id and asks the WinForms side to drop it;
        /// param2 is forwarded as the hotkey type and is also logged.
        /// </summary>
        public static void sendHotkeyUnregistry2Winform(global::DorreTia.UISetting.HotkeyWinform WinHK, int param2)
        {
            Logger.LogLine(LogLevel.Information, $"[sendHotkeyUnregistry2Winform] WinHK={WinHK} HotkeyType={param2}");

            // An id of 0 from the lookup is treated as "nothing registered", so no message goes
            // out in that case.
            int hotkeyId = RegisterSOLTARIXHotkey.GetWin32ID(WinHK);
            if (hotkeyId != 0)
                ClassMessage.sendMessage2Winform(TargetJob.hotkeyUnregister, hotkeyId, param2);
        }

        /// <summary>
        /// Use to detect the screen size is greater then param name inch
        /// </summary>
        /// <param name="inch"></param>
        /// <returns>true: greater then param name inch, false: less then param name inch</returns>
        public bool isScreenSizeInchLargeThan(int inch)
        {
            // Starts as true so that, when no monitor info can be found, the screen is assumed to
            // be larger than the limit.
            bool ret = true;

            MonitorInfo info = DDMExtension.Utility.MISCEX.GetMonitorInfo(int.MinValue);
            if(info != null)
            {
                // Strictly greater: a 27-inch model tested against 27 returns false, against 24
                // returns true.
                ret = MonitorCategoryTable.GetScreenSize(info.name) > inch;
            }

            return ret;
        }

        /// <summary>
        /// Use to detect monitor support USB UpStream function or not
        /// </summary>
        /// <returns>true: support, false: Not support</returns>
        public bool isMonitorSupportUSBUpStream()
        {
            return false;
        }


        /// <summary>
        /// Use to detect monitor support Network KVM function or not
        /// </summary>
        /// <returns>true: support, false: Not support</returns>
        public bool isMonitorSupportNetworkKVM()
        {
            // The result depends on three things in order: the global network KVM switch, then a
            // detection rule on the current monitor, then a user-maintained list of supported
            // model names.
            bool bRet = false;
            MonitorCategoryTable.GetModelType("");
            DDMHandler? handler = DDMHandler.GetInstance();
            MonitorInfo[]? monitorInfos = handler?.monitorInfos;
            int? monitorInfoIdx = handler?.iCurrMonitorIndex;

            // When network KVM is turned off in settings the monitor is reported as unsupported
            // before any monitor data is read.
            if (DDMNetworkKVMSettings.isNetworkKVMEnable() == false)
            {
                return false;
            }

            // Guards the array access: the index must be non-null, not negative and below the
            // array length, and a null array makes the length comparison false, so the block is
            // skipped.
            if (monitorInfoIdx != null && monitorInfoIdx >= 0 && monitorInfos?.Length > monitorInfoIdx && monitorInfoIdx < monitorInfos.Length)
            {
                MonitorInfo info = monitorInfos[(int)monitorInfoIdx];
                // The detection rule receives the model name together with the current value of
                // the monitor's F1 VCP entry.
                bRet = MISCLibrary.NetworkKVMDetectionLogic(info.name, info.vcpValues.GetVCPValue(VcpTypes.VCP_F1).Now);

                if(bRet == false)
                {
                    // Fallback path: a model the detection rule rejected still counts as supported
                    // when its exact name (case-sensitive List.Contains) appears in the user
                    // settings list.
                    DDMUserSettingsService settingsService = new DDMUserSettingsService();
                    List<string> supportedMonitorList = settingsService.GetSupportedMonitorList();
                    string modelName = info.name;
                    if (supportedMonitorList != null && supportedMonitorList.Contains(modelName))
                    {
                        bRet = true;
                    }
                }
                
            }

            return bRet;
        }

        /// <summary>
        /// Use to detect monitor support PxP function or not.
        /// </summary>
        /// <returns></returns>
        public bool isMonitorSupportPxP(MonitorInfo info = null)
        {
            // With no argument the current monitor is looked up; a caller can pass a specific
            // MonitorInfo to test another monitor.
            bool bSupportPxP = false;

            if (info == null)
            {
                info = DDMExtension.Utility.MISCEX.GetMonitorInfo(Int32.MinValue);
            }
            if (info == null) return false;

            //get pip list
            if (info.CapsDataMap.ContainsKey("E9"))

            {
                // Copies the E9 entry into a new list so that the removals below leave the shared
                // capability map untouched.
                List<string> pipList = new List<string>(info.CapsDataMap["E9"]);

                //reomove "00" "01" "02"
                pipList.Remove("00");
                // List.Remove drops only the first match of each code; the check treats any code
                // other than "00", "01" and "02" as a picture-by-picture mode.
                pipList.Remove("01");
                pipList.Remove("02");

                //check remain
                if (pipList.Count > 0)
                {
                    // Example: ["00", "02", "21"] leaves ["21"], so PxP is reported; ["00", "01"]
                    // leaves nothing and the result stays false.
                    bSupportPxP = true;
                }
            }

            return bSupportPxP;
        }

        /// <summary>
        /// Use to detect monitor support PIP function or not
        /// </summary>
        /// <returns>true: support, false: Not support</returns>
        public bool isMonitorSupportPIP()
        {
            // Unlike isMonitorSupportPxP this looks for the two specific E9 codes "21" and "22"
            // instead of anything outside a set of excluded codes.
            bool bRet = false;

            MonitorInfo info = DDMExtension.Utility.MISCEX.GetMonitorInfo(Int32.MinValue);
            if (info == null) return false;

            if (info.CapsDataMap.ContainsKey("E9"))
            {
                List<string> pipEnableList = info.CapsDataMap["E9"];

                // If PIP_S,  PxP_S
                if (pipEnableList.Contains("21") || pipEnableList.Contains("22"))
                {
                    bRet = true;
                }
            }

            return bRet;
        }

        /// <summary>
        /// Use to detect monitor support PBP function or not
        /// </summary>
        /// <returns>true: support, false: Not support</returns>
        public bool isMonitorSupportPBP()
        {
            // Reports PBP when any E9 code sorts at or above "23" under string comparison, with no
            // upper bound.
            bool bRet = false;
            MonitorInfo info = DDMExtension.Utility.MISCEX.GetMonitorInfo(Int32.MinValue);
            if (info == null) return false;
            if (info.CapsDataMap.ContainsKey("E9"))
            {
                List<string> pipEnableList = info.CapsDataMap["E9"];
                // get extPbpMode compatible
                foreach(string extEnable in pipEnableList)
                {
                    // This is a string comparison of the two-character codes: "24" and "2A" pass,
                    // while "21" and "22" fail; the loop stops at the first passing code.
                    if (extEnable.CompareTo("23") >= 0)
                    {
                        bRet = true;
                        break;
                    }
                }

            }

            return bRet;
        }

        /// <summary>
        /// Use to detect monitor support PIP position function or not
        /// </summary>
        /// <returns>true: support, false: Not support</returns>
        public bool isMonitorSupportPIPPosision()
        {
            // Reports position support when the E9 list contains the code "02"; a missing monitor
            // or a missing E9 entry both give false.
            bool bRet = false;
            MonitorInfo info = DDMExtension.Utility.MISCEX.GetMonitorInfo(Int32.MinValue);
            if (info == null) return false;
            if (info.CapsDataMap.ContainsKey("E9") == false)
                return false;

            List<string> pipEnableList = info.CapsDataMap["E9"];

            if (pipEnableList.Contains("02"))
            {
                bRet = true;
            }

            return bRet;
        }

        /// <summary>
        /// Use to detect monitor support PBP to split function or not
        /// </summary>
        /// <returns>true: support, false: Not support</returns>
        public bool isMonitorSupportPBP2Split()
        {
            // Accepts the E9 codes from "23" to "2F" inclusive, compared as strings; "30" or above
            // does not count, which narrows the open-ended test in isMonitorSupportPBP.
            bool bRet = false;
            MonitorInfo info = DDMExtension.Utility.MISCEX.GetMonitorInfo(Int32.MinValue);
            if (info == null) return false;
            if (info.CapsDataMap.ContainsKey("E9") == true)
            {
                List<string> pipEnableList = info.CapsDataMap["E9"];

                foreach (string modeCode in pipEnableList)
                {
                    // The loop does not break, so it visits every code, but once bRet is true it
                    // stays true.
                    if (modeCode.CompareTo("23") >= 0)
                    {
                        if (modeCode.CompareTo("2F") <= 0)
                        {
                            bRet = true;
                        }
                    }
                }
            }

            return bRet;
        }

        /// <summary>
        /// Reads the audio-profile flag that is already stored on the current MonitorInfo; no
        /// capability string is parsed here.
        /// </summary>
        public bool isMonitorSupportAudio()
        {
            bool bRet = false;
            MonitorInfo info = DDMExtension.Utility.MISCEX.GetMonitorInfo(Int32.MinValue);
            if (info == null) return false;

            if (info.IsMonitorSupportAudioProfiles == true)
            {
                bRet = true;
            }

            return bRet;
        }

        /// <summary>
        /// Int32.MinValue (the default) or 0 makes the method read F1 from the current monitor; any
        /// other value is used as the F1 reading directly.
        /// </summary>
        public bool isMonitorSupportUnderScan(int F1 = Int32.MinValue)
        {
            bool bRet = false;
            // Stays 0 when no valid current monitor exists, and 0 decodes to "not supported"
            // below.
            int F1_Value = 0;

            if (F1 == Int32.MinValue || F1 == 0)
            {
                DDMHandler? handler = DDMHandler.GetInstance();
                MonitorInfo[]? monitorInfos = handler?.monitorInfos;
                int? monitorInfoIdx = handler?.iCurrMonitorIndex;
                if (monitorInfoIdx != null && monitorInfoIdx >= 0 && monitorInfos?.Length > monitorInfoIdx && monitorInfoIdx < monitorInfos.Length)
                {
                    MonitorInfo monitorInfo = monitorInfos[(int)monitorInfoIdx];
                    int cur = 0;
                    // GetVCP fills F1_Value by reference; the second reference argument is passed
                    // in but never read here.
                    MISCEX.GetVCP(monitorInfo, VcpTypes.VCP_F1, ref F1_Value, ref cur);
                }
            }
            else
            {
                F1_Value = F1;
            }

            // Keeps bits 4 and 5 of the F1 value. Example: 0x25 gives (0x25 >> 4) & 3 = 2, so
            // underscan is supported; 0x35 gives 3 and 0x15 gives 1, both unsupported.
            F1_Value = (F1_Value >> 4) & 0x03;

            bRet = (F1_Value == 0x2) ? true : false;

            return bRet;
        }

        /// <summary>
        /// Use to detect device support specific VCP capability or not
        /// </summary>
        /// <param name="key">Target key</param>
        /// <returns>true: support, false: Not support</returns>
        public bool isCapabilityStringContainKey(string key)
        {
            // Tests the current monitor's capability map for an exact key; no valid monitor index
            // yields false.
            bool bRet = false;
            DDMHandler? handler = DDMHandler.GetInstance();
            MonitorInfo[]? monitorInfos = handler?.monitorInfos;
            int? monitorInfoIdx = handler?.iCurrMonitorIndex;
            if (monitorInfoIdx != null && monitorInfoIdx >= 0 && monitorInfos?.Length > monitorInfoIdx && monitorInfoIdx < monitorInfos.Length)
            {
                MonitorInfo monitorInfo = monitorInfos[(int)monitorInfoIdx];
                if (monitorInfo.CapsDataMap.ContainsKey(key))
                {
                    bRet = true;
                }
            }
            return bRet;
        }

        /// <summary>
        /// Use to detect device support specific VCP capability or not
        /// </summary>
        /// <param name="t">Target key</param>
        /// <returns>true: support, false: Not support</returns>
        public bool isCapabilityStringContainVCPTypes(VcpTypes t)
        {
            int vcpCode = (int)t;
            // Formats the enum value as uppercase hexadecimal without padding, for example 233
            // becomes "E9", and that text becomes the map key tested by
            // isCapabilityStringContainKey.
            string key = vcpCode.ToString("X");
            return isCapabilityStringContainKey(key);
        }

        /// <summary>
        /// Use to detect input source is disconnection mode or is seamless USB input
        /// </summary>
        /// <param name="inputID">Selected input source</param>
        /// <returns>true: seamless KVM, false: Not seamless KVM</returns>
        public bool isInputEqualUSBport(int inputID)
        {
            // Returns true for the USB disconnect mode and for the USB upstream ids from 1 to 5;
            // every other input id, video inputs included, gives false.
            switch (inputID)
            {
                case (int)InputSelectTypes.USBDisconnectMode:
                case (int)InputSelectTypes.USB_Up1:
                case (int)InputSelectTypes.USB_Up2:
                case (int)InputSelectTypes.USB_Up3:
                case (int)InputSelectTypes.USB_Up4:
                case (int)InputSelectTypes.USB_Up5:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Show ready state in notify area
        /// </summary>
        public void showReadyInfo2Notify()
        {
            // Builds a status line per monitor only while the background status is Ready; any
            // other status leaves the method with nothing done.
            if (NotifyIconHandler.status == MainBackgroundStatus.Ready)
            {
                try
                {
                    DDMHandler ddmHandler = DDMHandler.GetInstance();
                    if (ddmHandler.monitorInfos != null)
                    {
                        try
                        {
                            // Each monitor adds a line such as "2. <prefix> - <preset>", and the
                            // list is numbered from 1 in monitorInfos order.
                            string updateNotifyText = "";
                            for (int i = 0; i < ddmHandler.monitorInfos.Length; i++)
                            {
                                string modelName = ddmHandler.monitorInfos[i].name;
                                int index = ddmHandler.monitorInfos[i].ColorInfos.PresetMode;
                                string syncString = "";

                                // A preset index of -1 marks a monitor that is still busy, so a
                                // localized "Busy" suffix is shown instead of a preset name.
                                if (index == -1)
                                {
                                    syncString = " - " + DDMExtension.Utility.MISCEX.getLocalizationStr("Busy");
                                }
                                else if (ddmHandler.monitorInfos[i].bLimitedSW == LimitedSWType.Ready)
                                {
                                    // While HDR is both supported and switched on, the preset name
                                    // comes from the VCPF4 table; otherwise it comes from the
                                    // VCPE2 table after model-specific adjustment.
                                    if (!(ddmHandler.monitorInfos[i].ColorInfos.bSupportSHDR && ddmHandler.monitorInfos[i].ColorInfos.bHDROn))
                                    {
                                        syncString = ColorPresetModeStruct.VCPE2[index];
                                        // CheckSpecialCase may replace the table name by
                                        // reference, depending on the model and its colour array,
                                        // before the name is localized.
                                        ColorPresetModeStruct.CheckSpecialCase(modelName, ref syncString, ddmHandler.monitorInfos[i].ColorArray);
                                        string syncStr = DDMExtension.Utility.MISCEX.getLocalizationStr(syncString);
                                        syncString = " - " + syncStr;
                                    }
                                    else
                                    {
                                        syncString = ColorPresetModeStruct.VCPF4[index];
                                        string syncStr = DDMExtension.Utility.MISCEX.getLocalizationStr(syncString);
                                        syncString = " - " + syncStr;
                                    }
                                }

                                string prefix = MonitorCategoryTable.Getprefix(ddmHandler.monitorInfos[i].name);
                                updateNotifyText += (i + 1).ToString() + ". " + prefix + syncString + "\n";
                            }

                            // Removes the trailing newline. With an empty monitor array the string
                            // is empty, Substring gets a length of -1 and throws, and the inner
                            // catch swallows it.
                            updateNotifyText = updateNotifyText.Substring(0, updateNotifyText.Length - 1);

                            // A single-monitor system drops the "1. " numbering, so "1. P2422H -
                            // Standard" would become "P2422H - Standard".
                            if (ddmHandler.monitorInfos.Length == 1)
                            {
                                updateNotifyText = updateNotifyText.Replace("1. ", "");
                            }

                            MainBackgroundStatus tempStatus = MainBackgroundStatus.Ready;
                        }
                        catch (Exception ex)
                        {

                        }
                    }
                }
                catch (Exception ex)
                {

                }
            }
        }

        /// <summary>
        /// Get current and sorted support input list
        /// </summary>
        /// <returns></returns>
        public List<int> getParseSupportInputList()
        {
            // Sorts the parsed input ids ascending in place before returning them.
            List<int> list = parseSupportInputList();
            list.Sort();
            return list;
        }

        /// <summary>
        /// Use to parse monitor support input list
        /// </summary>
        /// <returns></returns>
        public List<int> parseSupportInputList()
        {
            // The raw parsing lives in MISCLibrary; this wrapper supplies the current monitor's
            // info.
            MonitorInfo info = DDMExtension.Utility.MISCEX.GetMonitorInfo(Int32.MinValue);
            return MISCLibrary.parseSupportInputList(info);
        }

        /// <summary>
        /// Get support input list from VCP capability and capatulate non-Sorted to Sorted.
        /// </summary>
        /// <returns>A sorted list that current monitor supported = </returns>
        public List<int> getSupportInputListSortedByGroup()
        {
            // Sorts numerically first, then hands the list to InputSelectStructure for regrouping.
            List<int> list = getParseSupportInputList();
            return InputSelectStructure.getSupportInputListSortedByGroup(list);
        }
        
        /// <summary>
        /// Use to parse monitor support input list
        /// </summary>
        /// <returns></returns>
        public List<USBUpstreamPort> parseSupportUSBUpstreamPortList()
        {
            List<USBUpstreamPort> list = new List<USBUpstreamPort>();

            return list;
        }

        /// <summary>
        /// Get seamless bitmap URI accroding to specific input name
        /// </summary>
        /// <param name="inputName"></param>
        /// <returns></returns>
        public static Uri getInputBitmapUriByName(string inputName)
        {
            // Falls back to the generic icon when no name fragment matches or when the theme is
            // neither Dark nor Light; the _B files serve the dark theme and the _W files the light
            // theme.
            Uri uri = new Uri("pack://application:,,,/Icon/new.png");
            switch (ThemeManager.Current.ApplicationTheme)
            {
                case ApplicationTheme.Dark:
                    // Matching is case-sensitive String.Contains and the first hit wins; a null
                    // name throws here.
                    if (inputName.Contains("HDMI"))
                    {
                        uri = new Uri("pack://application:,,,/Icon/P-hdmi_B.png");
                    }
                    else if (inputName.Contains("mDP"))
                    {
                        uri = new Uri("pack://application:,,,/Icon/P-mDP_B.png");
                    }
                    else if (inputName.Contains("DP"))
                    {
                        uri = new Uri("pack://application:,,,/Icon/P-dp_B.png");
                    }
                    else if (inputName.Contains("USB"))
                    {
                        uri = new Uri("pack://application:,,,/Icon/P-TYPEC_B.png");
                    }
                    else if (inputName.Contains("DVI"))
                    {
                        uri = new Uri("pack://application:,,,/Icon/P-DVI_B.png");
                    }
                    else if (inputName.Contains("VGA"))
                    {
                        uri = new Uri("pack://application:,,,/Icon/P-VGA_B.png");
                    }
                    else if (inputName.Contains("Thunderbolt"))
                    {
                        uri = new Uri("pack://application:,,,/Icon/P-Thunderbolt_B.png");
                    }
                    break;

                case ApplicationTheme.Light:
                    if (inputName.Contains("HDMI"))
                    {
                        uri = new Uri("pack://application:,,,/Icon/P-hdmi_W.png");
                    }
                    else if (inputName.Contains("mDP"))
                    {
                        uri = new Uri("pack://application:,,,/Icon/P-mDP_W.png");
                    }
                    else if (inputName.Contains("DP"))
                    {
                        uri = new Uri("pack://application:,,,/Icon/P-dp_W.png");
                    }
                    else if (inputName.Contains("USB"))
                    {
                        uri = new Uri("pack://application:,,,/Icon/P-TYPEC_W.png");
                    }
                    else if (inputName.Contains("DVI"))
                    {
                        uri = new Uri("pack://application:,,,/Icon/P-DVI_W.png");
                    }
                    else if (inputName.Contains("VGA"))
                    {
                        uri = new Uri("pack://application:,,,/Icon/P-VGA_W.png");
                    }
                    else if (inputName.Contains("Thunderbolt"))
                    {
                        uri = new Uri("pack://application:,,,/Icon/P-Thunderbolt_W.png");
                    }
                    break;
            }
            return uri;
        }
        public static Uri getUSBBitmapUriByName(string inputName)
        {
            // Same theme-split lookup as getInputBitmapUriByName but keyed on USB connector names;
            // unmatched names keep the generic icon.
            Uri uri = new Uri("pack://application:,,,/Icon/new.png");
            switch (ThemeManager.Current.ApplicationTheme)
            {
                case ApplicationTheme.Dark:
                    if (inputName.Contains("USB-A"))
                    {
                        uri = new Uri("pack://application:,,,/Icon/P-mDP_B.png");
                    }
                    else if (inputName.Contains("USB-B"))
                    {
                        uri = new Uri("pack://application:,,,/Icon/P-USBB_B.png");
                    }
					else if (inputName.Contains("USB-C"))
					{
						uri = new Uri("pack://application:,,,/Icon/P-TYPEC_B.png");
					}
					else if (inputName.Contains("Thunderbolt"))
                    {
                        uri = new Uri("pack://application:,,,/Icon/P-Thunderbolt_B.png");
                    }
                    break;

                case ApplicationTheme.Light:
                    if (inputName.Contains("USB-A"))
                    {
                        uri = new Uri("pack://application:,,,/Icon/P-mDP_W.png");
                    }
                    else if (inputName.Contains("USB-B"))
                    {
                        uri = new Uri("pack://application:,,,/Icon/P-USBB_W.png");
                    }
					else if (inputName.Contains("USB-C"))
					{
						uri = new Uri("pack://application:,,,/Icon/P-TYPEC_W.png");
					}
					else if (inputName.Contains("Thunderbolt"))
                    {
                        uri = new Uri("pack://application:,,,/Icon/P-Thunderbolt_W.png");
                    }
                    break;
            }
            return uri;
        }

        /// <summary>
        /// Show FullSize UI dialog, and the parameter data.
        /// </summary>
        /// <param name="o"></param>
        public static void showFullSizeDialog(object o)
        {
            // Queued with BeginInvoke, so the call returns at once and the modal dialog opens
            // later on the UI thread; ShowDialog then blocks inside that queued callback until the
            // dialog closes.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => {
                PopupStyleWindow dialog = new PopupStyleWindow(_IMonitorLocationUtils);
                // Default bounds come from the base UI size at the origin and are used only when
                // no MainMenu window is open.
                System.Drawing.Rectangle rec = new System.Drawing.Rectangle(0, 0, UISetting.BasicUIWidth, UISetting.BasicUIHeight);
                // Copies the position and size of the first window whose runtime type name is
                // exactly "MainMenu", so the dialog covers the main window.
                foreach (Window w in Application.Current.Windows)
                {
                    string typename = w.GetType().Name;
                    if (typename.Equals("MainMenu"))
                    {
                        rec.Width = (int)w.Width;
                        rec.Height = (int)w.Height;
                        rec.X = (int)w.Left;
                        rec.Y = (int)w.Top;
                        break;
                    }
                }
                dialog.AllowsTransparency = true;
                dialog.WindowStyle = System.Windows.WindowStyle.None;
                // A fully transparent background together with AllowsTransparency and no window
                // chrome leaves only the supplied content visible.
                dialog.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0, 0, 0, 0));
                dialog.Content = o;
                System.Windows.Forms.IWin32Window ws = new WindowWrapper(FormHandler.GetInstance()?.GetCurrentShowWindow());
                // Moves to the chosen rectangle before resizing and showing, so the dialog opens
                // over the main window rather than at a default spot.
                dialog.MoveThisWindow(rec);
                dialog.Resize(true);
                dialog.ShowDialog();
            }));
        }

        /// <summary>
        /// Get current model name
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentModelName()
        {
            // Precondition: monitorInfos is populated and iCurrMonitorIndex lies inside it;
            // otherwise the indexing throws, since nothing here checks it.
            DDMHandler ddmHandler = DDMHandler.GetInstance();
            MonitorInfo monitorInfo = ddmHandler.monitorInfos[ddmHandler.iCurrMonitorIndex];
            return monitorInfo.name;
        }

        public static string GetCurrentServiceTag()
        {
            // Same indexing precondition as GetCurrentModelName; the service tag is parsed from
            // the current monitor's EDID bytes on each call.
            DDMHandler ddmHandler = DDMHandler.GetInstance();
            MonitorInfo monitorInfo = ddmHandler.monitorInfos[ddmHandler.iCurrMonitorIndex];
            EDIDParser parser = new EDIDParser();
            return parser.GetServiceTag(monitorInfo.edid);
        }

        /// <summary>
        /// Get input Name according to current model and specific inputID
        /// </summary>
        /// <param name="inputID"></param>
        /// <returns></returns>
        public static string GetInputNameDefaultByInputID(int inputID)
        {
            // Returns an empty string when the model has no default name map or when the map lacks
            // this input id.
            string ret = "";
            DDMHandler ddmHandler = DDMHandler.GetInstance();
            MonitorInfo current = ddmHandler.monitorInfos[ddmHandler.iCurrMonitorIndex];
            var inputNameMap = InputSelectStructure.GetInputSourceNameDefault(current);
            if (inputNameMap != null)
            {
                if (inputNameMap.ContainsKey(inputID))
                {
                    ret = inputNameMap[inputID];
                }
            }
            return ret;
        }

        internal static void ShowNotifyUserEnableTelemetryDiaog()
        {
            // The async lambda makes Invoke run on the UI thread only until the first await, so
            // the caller gets control back while the dialog is still open, and the user's answer
            // is handled later.
            Application.Current.Dispatcher.Invoke(async () =>
            {
                try
                {
                    // Hides any ContentDialog that is already open before this one is shown.
                    MISC.ClosePreviousPopup();
                    ModernWpf.Controls.ContentDialog cd = new CustomDialog();
                    cd.Owner = FormHandler.GetInstance()?.GetCurrentShowWindow();
                    ((CustomDialog)cd).SetContent(LanguageLibrary.FindResourceString("NotifyUserEnableTelemetry"));
                    ((CustomDialog)cd).SetButton(0, LanguageLibrary.FindResourceString("No"));
                    ((CustomDialog)cd).SetButton(1, LanguageLibrary.FindResourceString("Yes"));
                    ((CustomDialog)cd).SetDefault(1);
                    // If the dialog already sits in a ContentPresenter, that presenter's content
                    // is cleared before the dialog is shown.
                    var dialogParent = cd.Parent;
                    dialogParent?.SetValue(ContentPresenter.ContentProperty, null);
                    Logger.LogLine(LogLevel.Information, "[MISC.ShowNotifyUserEnableTelemetryDiaog] show NotifyUserEnableTelemetry ShowAsync");
                    // Resumes here only after the dialog closes; exceptions thrown from this point
                    // on are still caught by the try block inside the lambda.
                    await cd.ShowAsync();

                    DDMHandler? hDDM = DDMHandler.GetInstance();
                    if(hDDM != null)
                    {
                        var th = hDDM.TelemetryHandler;
                        // Button 1 (Yes, also the default) calls TelemetryOn(true) and button 0
                        // (No) calls TelemetryOff(false); any other index, such as closing without
                        // a button, leaves telemetry as it was.
                        switch (((CustomDialog)cd).actionIndex)
                        {
                            case 1:
                                th.TelemetryOn(true);
                                break;
                            case 0:
                                th.TelemetryOff(false);
                                break;
                            default:
                                break;
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.LogLine(LogLevel.Information, "[ShowNotifyUserEnableTelemetryDiaog]" + e.ToString());
                }
            });
        }

        /// <summary>
        /// Get how many instances can be displayed on the monitor
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        internal int GetVideoInputCount(MonitorInfo info = null)
        {
            // Returns 0 when no monitor info is available, when the "60" capability is absent, or
            // when its list is null.
            int videoCount = 0;

            if (info == null)
            {
                info = DDMExtension.Utility.MISCEX.GetMonitorInfo(Int32.MinValue);
            }
            if (info == null) return videoCount;

            try
            {
                if (info.CapsDataMap.ContainsKey("60"))
                {
                    List<string>? inputCap = info.CapsDataMap["60"];
                    if (inputCap != null)
                    {
                        // Counts the entries listed under capability "60"; for example three
                        // listed codes give 3, and duplicates are counted as well.
                        return inputCap.Count;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged with the class and method name and reported as 0 inputs.
                Logger.LogLine(LogLevel.Information, string.Format("{0} {1} exception, e = {2}", this.GetType().Name, MethodBase.GetCurrentMethod().Name, ex.Message));
            }
            return videoCount;
        }
        
        public static void ExitDDM()
        {
            // Path.Combine joins with backslashes, giving a full registry path that begins with
            // the current-user hive name, which is the form Registry.SetValue expects; SetValue
            // creates the key if it is missing.
            string baseKey = Path.Combine(Registry.CurrentUser.Name, "SOFTWARE\\Torritix\\DDPMW-NKVM", "DDMSettings");
            // Stores the current page and sub-page so the next start can reopen them; the sub-page
            // is written as a DWORD, so it must convert to a 32-bit integer.
            Registry.SetValue(baseKey, "LastPageName", FormHandler.GetInstance().curPageType, RegistryValueKind.String);
            Registry.SetValue(baseKey, "LastSubPage", FormHandler.GetInstance().curSubPage, RegistryValueKind.DWord);

            // Cleanup runs before the process is killed, because Kill ends the process immediately
            // and nothing after it can rely on running.
            PowerStatusNotification.GetInstance().Unregister();

            BRANOVIO._0_UX.DorreTia.Utility.ToastHandler.ClearToast();

            Process.GetCurrentProcess().Kill();
            Environment.Exit(0);
        }

        public static void ClosePreviousPopup(Window? w = null)
        {
            // Hides an open ContentDialog found in the full UI form and, when a window is given,
            // one found in that window as well.
            var formHandler = FormHandler.GetInstance();
            if (formHandler != null)
            {
                // FindChild returns one matching ContentDialog or null; only that one dialog in
                // the form is hidden.
                ContentDialog? main = MISCLibrary.FindChild<ContentDialog>(formHandler.FullUIForm);
                if (main != null)
                {
                    main.Hide();
                }
            }

            if (w != null)
            {
                ContentDialog? other = MISCLibrary.FindChild<ContentDialog>(w);
                if (other != null)
                {
                    other.Hide();
                }
            }

            // DialogCloser runs later on the UI thread, after the hides above have been issued,
            // and does not block the caller.
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                DialogCloser.Execute();
            });
        }

        /// <summary>
        /// Rewrites brush resources in every merged dictionary by key name, so all elements bound
        /// to those keys pick up the new colours.
        /// </summary>
        public static void CheckHighContrast()
        {
            try
            {
                // In high-contrast mode, background keys take the system window brush and line and
                // border keys take the system window-text brush.
                if (SystemParameters.HighContrast == true)
                {
                    Collection<ResourceDictionary> myResourceDictionary = Application.Current.Resources.MergedDictionaries;

                    for (int dictIndex = 0; dictIndex < myResourceDictionary.Count; dictIndex++)
                    {
                        // Only keys whose text matches a listed name are touched; other keys are
                        // left alone, and a listed key missing from a dictionary is simply not
                        // visited.
                        foreach (object key in myResourceDictionary[dictIndex].Keys)
                        {
                            string keyName = key.ToString();
                            switch (keyName)
                            {
                                case "SystemBackgroundColor":
                                case "MenuLauncherBackgroundColor":
                                case "myExpanderBackground":
                                case "SilderBackground":
                                case "AnalyticsPageBackground":
                                case "menuLeftBackground":
                                case "SplashBackground":
                                case "CustomWindowBackground":
                                case "AppsListBackgroundColor":
                                    myResourceDictionary[dictIndex][key] = System.Windows.SystemColors.WindowBrush;
                                    break;
                                case "SplitLineColor":
                                case "AppsListBorderColor":
                                    myResourceDictionary[dictIndex][key] = System.Windows.SystemColors.WindowTextBrush;
                                    break;
                            }
                        }
                    }

                }
                else
                {
                    // Outside high contrast each key gets back its fixed theme brush, and the
                    // ModernWpf accent colour is reset afterwards.
                    Collection<ResourceDictionary> myResourceDictionary = Application.Current.Resources.MergedDictionaries;

                    for (int dictIndex = 0; dictIndex < myResourceDictionary.Count; dictIndex++)
                    {
                        foreach (object key in myResourceDictionary[dictIndex].Keys)
                        {
                            string keyName = key.ToString();
                            switch (keyName)
                            {
                                case "SystemBackgroundColor":
                                    myResourceDictionary[dictIndex][key] = new SolidColorBrush((System.Windows.Media.Color)(ColorConverter.ConvertFromString("#191919")));
                                    break;
                                case "MenuLauncherBackgroundColor":
                                case "SplashBackground":
                                    myResourceDictionary[dictIndex][key] = new SolidColorBrush((System.Windows.Media.Color)(ColorConverter.ConvertFromString("#282D32")));
                                    break;
                                case "myExpanderBackground":
                                    myResourceDictionary[dictIndex][key] = new SolidColorBrush((System.Windows.Media.Color)(ColorConverter.ConvertFromString("#22252a")));
                                    break;
                                case "SilderBackground":
                                case "CustomWindowBackground":
                                    myResourceDictionary[dictIndex][key] = System.Windows.Media.Brushes.Black;
                                    break;
                                case "AnalyticsPageBackground":
                                    myResourceDictionary[dictIndex][key] = new SolidColorBrush((System.Windows.Media.Color)(ColorConverter.ConvertFromString("#2f2f2f")));
                                    break;
                                case "menuLeftBackground":
                                    myResourceDictionary[dictIndex][key] = new SolidColorBrush((System.Windows.Media.Color)(ColorConverter.ConvertFromString("#2A2A2A")));
                                    break;
                                case "SplitLineColor":
                                    myResourceDictionary[dictIndex][key] = System.Windows.Media.Brushes.White;
                                    break;
                                case "AppsListBackgroundColor":
                                    myResourceDictionary[dictIndex][key] = new SolidColorBrush((System.Windows.Media.Color)(ColorConverter.ConvertFromString("#282D32")));
                                    break;
                                case "AppsListBorderColor":
                                    myResourceDictionary[dictIndex][key] = new SolidColorBrush((System.Windows.Media.Color)(ColorConverter.ConvertFromString("#4E4E4E")));
                                    break;
                            }
                        }
                    }
                    ThemeManager.Current.AccentColor = (System.Windows.Media.Color)(ColorConverter.ConvertFromString("#FF0078D7"));
                }
            }
            catch (Exception ex)
            {
                // Any failure while rewriting resources is logged and not rethrown, so a partly
                // updated theme can remain.
                Logger.LogLine(LogLevel.Information, "[CheckHighContrast] error:" + ex.ToString());
            }
        }

        public static SolidColorBrush GetCustomWindowProperBackground(System.Windows.Media.Color _normalColor)
        {
            // High contrast overrides the requested colour with the system window brush; otherwise
            // a new brush of the given colour is returned on every call.
            if (SystemParameters.HighContrast)
                return System.Windows.SystemColors.WindowBrush;
            else
                return new SolidColorBrush(_normalColor);
        }

        public static string GetNarratorModelName(string modelName)
        {
            // Split(null) splits on whitespace. Only the first two tokens are used; later tokens
            // are dropped, and a name with fewer than two tokens comes back unchanged.
            string[] arr = modelName.Split(null);
            string spelledName = string.Empty;
            if (arr.Length >= 2)
            {
                // Rewrites the second token so a screen reader says digit pairs as numbers and
                // everything else character by character.
                char[] nameArray = arr[1].ToCharArray();
                for (int i = 0; i < nameArray.Length; i++)
                {
                    if (Char.IsDigit(nameArray[i]))
                    {
                        // Two adjacent digits are emitted together and the loop skips the second
                        // one, so "2723Q" becomes "27 23 Q " and "123" becomes "12 3 ".
                        if (i + 1 < nameArray.Length && Char.IsDigit(nameArray[i + 1]))
                        {
                            spelledName += new string(nameArray, i, 2) + " ";
                            i++;
                        }
                        else
                        {
                            spelledName += nameArray[i] + " ";
                        }
                    }
                    else
                    {
                        spelledName += nameArray[i] + " ";
                    }
                }
                // Example: "AB 2723Q" returns "AB 27 23 Q ", which keeps a trailing space; two
                // spaces in a row produce an empty second token and give "AB ".
                return arr[0] + " " + spelledName;
            }
            else
                return modelName;
        }

        /// <summary>
        /// Runs synchronously and walks the AutoSuggestBox template by fixed child positions, so
        /// the template must already be applied; a missing child throws in GetChild, which the
        /// null-conditional calls cannot prevent.
        /// </summary>
        public static void SetSuggestionBoxCustom(DependencyObject _object)
        {
            FrameworkElement _temp1 = (FrameworkElement)VisualTreeHelper.GetChild(_object, 0);
            TextBox _textBox = (TextBox)_temp1.FindName("TextBox");
            // The automation name is a dynamic resource reference, so it follows later language
            // changes of the "Search" resource.
            _textBox.SetResourceReference(AutomationProperties.NameProperty, "Search");

            FrameworkElement _temp2 = (FrameworkElement)VisualTreeHelper.GetChild(_textBox, 0);
            FrameworkElement _temp3 = (FrameworkElement)VisualTreeHelper.GetChild(_temp2, 3);
            FrameworkElement _temp4 = (FrameworkElement)VisualTreeHelper.GetChild(_temp3, 0);
            FrameworkElement _temp5 = (FrameworkElement)VisualTreeHelper.GetChild(_temp4, 0);
            _temp5?.SetValue(TextElement.ForegroundProperty, System.Windows.Media.Brushes.Black);
            FrameworkElement _temp6 = (FrameworkElement)VisualTreeHelper.GetChild(_temp2, 5);
            // Recolours child 5 of the text box's first visual child with the accent brush.
            _temp6?.SetValue(Control.ForegroundProperty, (SolidColorBrush)(new BrushConverter().ConvertFromString("#FF0078D7")));

            FrameworkElement _temp = (FrameworkElement)VisualTreeHelper.GetChild(_temp2, 4);
            // Hides child 4 of the same element; Hidden keeps its layout space, unlike Collapsed.
            _temp?.SetValue(FrameworkElement.VisibilityProperty, Visibility.Hidden);
        }

        public static void SetDeleteButtonOfSuggestionBox(DependencyObject _object, bool _isShow)
        {
            // Queued on the Dispatcher so the template is likely in place when it runs; it follows
            // the same fixed child path as SetSuggestionBoxCustom, here down from child 4.
            Application.Current.Dispatcher.BeginInvoke(() => {
                FrameworkElement _temp1 = (FrameworkElement)VisualTreeHelper.GetChild(_object, 0);
                TextBox _textBox = (TextBox)_temp1.FindName("TextBox");

                FrameworkElement _temp2 = (FrameworkElement)VisualTreeHelper.GetChild(_textBox, 0);
                FrameworkElement _temp3 = (FrameworkElement)VisualTreeHelper.GetChild(_temp2, 4);
                FrameworkElement _temp4 = (FrameworkElement)VisualTreeHelper.GetChild(_temp3, 0);
                FrameworkElement _temp5 = (FrameworkElement)VisualTreeHelper.GetChild(_temp4, 0);

                // A transparent foreground hides the element's glyph without changing its
                // visibility or layout.
                if(_isShow)
                    _temp5?.SetValue(Control.ForegroundProperty, (SolidColorBrush)(new BrushConverter().ConvertFromString("#FF0078D7")));
                else
                    _temp5?.SetValue(Control.ForegroundProperty, Brushes.Transparent);
            });
        }

        public static void SetSuggestionBoxPopClick(DependencyObject _object, bool _isEnable)
        {
            // Finds the named template parts "SuggestionsPopup", "SuggestionsContainer" and
            // "SuggestionsList" by FindName and turns the suggestion list's input on or off.
            Application.Current.Dispatcher.BeginInvoke(() => {
                FrameworkElement _temp1 = (FrameworkElement)VisualTreeHelper.GetChild(_object, 0);
                System.Windows.Controls.Primitives.Popup _suggestionsPopup = (System.Windows.Controls.Primitives.Popup)_temp1.FindName("SuggestionsPopup");

                Border _popup = (Border)_suggestionsPopup.FindName("SuggestionsContainer");
                ModernWpf.Controls.Primitives.AutoSuggestBoxListView _listView = (ModernWpf.Controls.Primitives.AutoSuggestBoxListView)_popup.FindName("SuggestionsList");
                _listView.IsEnabled = _isEnable;
            });
        }

        /// <summary>
        /// Queued on the Dispatcher; inside the template part "SliderContainer" it collapses child
        /// 1 and sets a fixed 15 by 15 size on a nested element found by child position.
        /// </summary>
        public static void SetSchSliderInSettings(DependencyObject _object)
        {
            Application.Current.Dispatcher.BeginInvoke(() => {
                FrameworkElement _temp1 = (FrameworkElement)VisualTreeHelper.GetChild(_object, 0);
                Grid _myGrid = (Grid)_temp1.FindName("SliderContainer");

                FrameworkElement _temp2 = (FrameworkElement)VisualTreeHelper.GetChild(_myGrid, 0);
                FrameworkElement _temp3 = (FrameworkElement)VisualTreeHelper.GetChild(_temp2, 1);
                _temp3.Visibility = Visibility.Collapsed;

                FrameworkElement _temp4 = (FrameworkElement)VisualTreeHelper.GetChild(_temp2, 4);
                FrameworkElement _temp5 = (FrameworkElement)VisualTreeHelper.GetChild(_temp4, 2);
                _temp5.Width = 15;
                _temp5.Height = 15;
            });
        }

        /// <summary>
        /// The first switch picks the owner window and rectangle, the second fills content,
        /// background and narrator text by tag; the window is returned unshown, so the caller
        /// decides how to show it.
        /// </summary>
        public static Window InitCustomWindowForShowDialog(string _tag, int _tabIndex = -1)
        {
            CustomWindow _customWindow = new CustomWindow(_IMonitorLocationUtils);
            System.Drawing.Rectangle rec = new System.Drawing.Rectangle(0, 0, UISetting.BasicUIWidth, UISetting.BasicUIHeight);
            switch (_tag)
            {
                // These tags anchor to the first CustomWindow that already has an owner, so a page
                // opened from inside another CustomWindow sits over that window;
                // NetworkKvmEnterPinPage2 does this but NetworkKvmEnterPinPage1 does not.
                case "AnalyticsPage":
                case "ThirdPartyLicensesPage":
                case "NetworkKvmEnterPinPage2":
                    foreach (Window w in Application.Current.Windows)
                    {
                        string typename = w.GetType().Name;
                        if (typename.Equals("CustomWindow") && w.Owner != null)
                        {
                            var wrapper = new global::DorreTia.Utility.NKVMWindowWrapper(w);
                            rec = _IMonitorLocationUtils.GetWindowRect(wrapper);
                            _customWindow.Owner = w;
                            break;
                        }
                    }
                    break;
                default:
                    // Every other tag anchors to the MainMenu window; when no window matches, the
                    // base UI size at the origin is kept and no owner is set.
                    foreach (Window w in Application.Current.Windows)
                    {
                        string typename = w.GetType().Name;
                        if (typename.Equals("MainMenu"))
                        {
                            var wrapper = new global::DorreTia.Utility.NKVMWindowWrapper(w);
                            rec = _IMonitorLocationUtils.GetWindowRect(wrapper);
                            _customWindow.Owner = w;
                            break;
                        }
                    }
                    break;
            }

            // An unknown tag gets no content and no background, only the position and owner picked
            // above; for example "HelpPage" takes the MainMenu bounds, a HelpPage and the narrator
            // key "OpenHelp".
            switch (_tag)
            {
                case "AnalyticsPage":
                    _customWindow.PageContent = new AnalyticsPage(_customWindow);
                    // Backgrounds go through GetCustomWindowProperBackground, so high-contrast
                    // mode replaces the fixed colour with the system window brush.
                    _customWindow.Background = MISC.GetCustomWindowProperBackground(System.Windows.Media.Color.FromArgb(255, 47, 47, 47));
                    _customWindow.SetResourceReference(CustomWindow.NarratorContentProperty, "Setting");
                    break;
                case "HelpPage":
                    _customWindow.PageContent = new HelpPage();
                    _customWindow.SetResourceReference(CustomWindow.NarratorContentProperty, "OpenHelp");
                    break;
                case "ApplicationList":
                    _customWindow.Background = MISC.GetCustomWindowProperBackground(System.Windows.Media.Color.FromArgb(255, 0, 0, 0));
                    _customWindow.SetResourceReference(CustomWindow.NarratorContentProperty, "AppList");
                    break;
                case "ThirdPartyLicensesPage":
                    _customWindow.PageContent = new ThirdPartyLicensesPage(_customWindow);
                    _customWindow.SetResourceReference(CustomWindow.NarratorContentProperty, "ThirdPartyLicenses");
                    break;
                case "KVMConfigureScreenPage":
                    // These tags show the user-control area and collapse the page area, while
                    // NetworkKvmConfigureScreenPage does the reverse; the content itself is set by
                    // the caller.
                    _customWindow.UserControlContentVisibility = Visibility.Visible;
                    _customWindow.PageContentVisibility = Visibility.Collapsed;
                    _customWindow.Background = MISC.GetCustomWindowProperBackground(System.Windows.Media.Color.FromArgb(255, 25, 25, 25));
                    _customWindow.SetResourceReference(CustomWindow.NarratorContentProperty, "KVMConfigureScreen");
                    break;
                case "MenuLauncherConfigPage":
                    _customWindow.PageContent = new MenuLauncherConfigPage();
                    _customWindow.SetResourceReference(CustomWindow.NarratorContentProperty, "MLauncherConfigScript");
                    break;
                case "NetworkKvmSettingPage":
                    _customWindow.UserControlContentVisibility = Visibility.Visible;
                    _customWindow.PageContentVisibility = Visibility.Collapsed;
                    _customWindow.Background = MISC.GetCustomWindowProperBackground(System.Windows.Media.Color.FromArgb(255, 25, 25, 25));
                    _customWindow.SetResourceReference(CustomWindow.NarratorContentProperty, "KVMSetting");
                    break;
                case "NetworkKvmConfigureScreenPage":
                    _customWindow.UserControlContentVisibility = Visibility.Collapsed;
                    _customWindow.PageContentVisibility = Visibility.Visible;
                    _customWindow.Background = MISC.GetCustomWindowProperBackground(System.Windows.Media.Color.FromArgb(255, 25, 25, 25));
                    _customWindow.SetResourceReference(CustomWindow.NarratorContentProperty, "KVMConfigureScreen");
                    break;
                case "NetworkKvmAddPCPage":
                    _customWindow.Background = MISC.GetCustomWindowProperBackground(System.Windows.Media.Color.FromArgb(255, 25, 25, 25));
                    _customWindow.SetResourceReference(CustomWindow.NarratorContentProperty, "NetworkKVMAddPC");
                    break;
                case "NetworkKvmEnterPinPage1":
                case "NetworkKvmEnterPinPage2":
                    _customWindow.Background = MISC.GetCustomWindowProperBackground(System.Windows.Media.Color.FromArgb(255, 40, 45, 50));
                    _customWindow.SetResourceReference(CustomWindow.NarratorContentProperty, "NetworkKVMEnterPinPage");
                    break;
            }
            // Positioning happens after content is assigned and before Resize, matching the order
            // used by the other window builders.
            _customWindow.MoveThisWindow(rec);
            _customWindow.Resize(true);

            return _customWindow;
        }


        /// <summary>
        /// Same two-step anchoring and setup as InitCustomWindowForShowDialog, but for the
        /// reposition window; only the "NetworkKvmRepositionScreenPage" tag gets content.
        /// </summary>
        public static Window CustomWindowRepositionScreenForShowDialog(string _tag, int _tabIndex = -1)
        {
            CustomWindowRepositionScreen _customWindow = new CustomWindowRepositionScreen(_IMonitorLocationUtils);
            System.Drawing.Rectangle rec = new System.Drawing.Rectangle(0, 0, UISetting.BasicUIWidth, UISetting.BasicUIHeight);
            // That one content tag is not in the first case group, so the reposition page anchors
            // to MainMenu.
            switch (_tag)
            {
                case "AnalyticsPage":
                case "ThirdPartyLicensesPage":
                    foreach (Window w in Application.Current.Windows)
                    {
                        string typename = w.GetType().Name;
                        if (typename.Equals("CustomWindow") && w.Owner != null)
                        {
                            var wrapper = new global::DorreTia.Utility.NKVMWindowWrapper(w);
                            rec = _IMonitorLocationUtils.GetWindowRect(wrapper);
                            _customWindow.Owner = w;
                            break;
                        }
                    }
                    break;
                default:
                    foreach (Window w in Application.Current.Windows)
                    {
                        string typename = w.GetType().Name;
                        if (typename.Equals("MainMenu"))
                        {
                            var wrapper = new global::DorreTia.Utility.NKVMWindowWrapper(w);
                            rec = _IMonitorLocationUtils.GetWindowRect(wrapper);
                            _customWindow.Owner = w;
                            break;
                        }
                    }
                    break;
            }

            switch (_tag)
            {
                case "NetworkKvmRepositionScreenPage":
                    _customWindow.PageContent = new ViewPage.NetworkKVM.RepositionScreen();
                    break;
            }
            _customWindow.MoveThisWindow(rec);
            _customWindow.Resize(true);
            return _customWindow;
        }

        /// <summary>
        /// Builds an empty pop-up window placed over and owned by MainMenu; the caller supplies the
        /// content and shows it.
        /// </summary>
        public static Window InitPopupStyleWindowForShowDialog()
        {
            PopupStyleWindow _popupStyleWindow = new PopupStyleWindow(_IMonitorLocationUtils);
            System.Drawing.Rectangle rec = new System.Drawing.Rectangle(0, 0, UISetting.BasicUIWidth, UISetting.BasicUIHeight);
            foreach (Window w in Application.Current.Windows)
            {
                string typename = w.GetType().Name;
                if (typename.Equals("MainMenu"))
                {
                    var wrapper = new global::DorreTia.Utility.NKVMWindowWrapper(w);
                    rec = _IMonitorLocationUtils.GetWindowRect(wrapper);
                    _popupStyleWindow.Owner = w;
                    break;
                }
            }
            _popupStyleWindow.MoveThisWindow(rec);
            _popupStyleWindow.Resize(true);
            return _popupStyleWindow;
        }

        public static MonitorInfo GetMonitorInfoByModelServiceTag(string model, string servicetag)
        {
            // Returns the first monitor whose name and service tag both match exactly and
            // case-sensitively; null when there is no match or when the controller or its list is
            // null.
            MonitorInfo? res = ClassMonitorControllerBase.GetInstance()?.MonitorInfos?.ToList().Find(x => x.name.Equals(model) && x.ServiceTag.Equals(servicetag));
            return res;
        }

        public static DialogResult CreateFileToExport(ref string filePath, string filter)
        {
            // Disposes the dialog from the previous call before making a new one, so at most one
            // export dialog is kept in the static field.
            sfd?.Dispose();
            sfd = new System.Windows.Forms.SaveFileDialog();

            sfd.Filter = filter;
            sfd.RestoreDirectory = true;

            Window? w = FormHandler.GetInstance()?.GetCurrentShowWindow();
            // Wraps the window currently shown by FormHandler, which may be null, as the WinForms
            // owner of the dialog.
            System.Windows.Forms.IWin32Window? ws = new WindowWrapper(w);

            DialogResult result = sfd.ShowDialog(ws); //must to use the route of show window, or the dlg blink when invoke in DDMHandler (Timer)

            // OK yields the absolute path of the chosen file; Cancel or any other result clears
            // filePath to an empty string, so callers can test either the result or the path.
            if (result == DialogResult.OK)
            {
                filePath = Path.GetFullPath(sfd.FileName);
            }
            else
            {
                filePath = "";
            }

            // Logs the dialog result and the resolved path, an empty one when the dialog was
            // cancelled.
            Logger.LogLine(LogLevel.Information, string.Format("{0} {1}, result = {2}, filePath = {3}", TAG, MethodBase.GetCurrentMethod().Name, result, filePath));
            return result;
        }

        public static DialogResult OpenFileToImport(ref string filePath, string filter)
        {
            // Mirrors CreateFileToExport for opening: the previous open dialog is disposed and
            // replaced, and the filter string is passed straight to the dialog.
            ofd?.Dispose();
            ofd = new System.Windows.Forms.OpenFileDialog();

            ofd.Filter = filter;
            ofd.RestoreDirectory = true;
            Window? w = FormHandler.GetInstance()?.GetCurrentShowWindow();
            System.Windows.Forms.IWin32Window? ws = new WindowWrapper(w);

            DialogResult result = ofd.ShowDialog(ws); //must to use the route of show window, or the dlg blink when invoke in DDMHandler (Timer)

            // On OK the chosen name is turned into a full path; any other result gives an empty
            // path.
            if (result == DialogResult.OK)
            {
                filePath = Path.GetFullPath(ofd.FileName);
            }
            else
            {
                filePath = "";
            }

            Logger.LogLine(LogLevel.Information, string.Format("{0} {1}, result = {2}, filePath = {3}", TAG, MethodBase.GetCurrentMethod().Name, result, filePath));
            return result;
        }
    }
}
