/*
 * Runs command-line monitor actions. Each public method looks up a monitor in the MonitorInfos
 * array of the ClassMonitorControllerBase singleton, turns its argument into a VCP code and value,
 * and goes through the static SetVCP/GetVCP pair. That pair picks the ClassVcpEngine direct or SDK
 * path and notifies the UI after successful writes. Several setters read a negative index as every
 * monitor and AND the results. Rotation, disconnect and resolution use the Windows display
 * configuration calls instead. Reports parse the EDID hex string at fixed offsets, and Log sets
 * the static log_path and log_start that later ConsoleWriteLine calls append through.
 */
using DorreTia.Communication;
using DorreTia.Data;
using DorreTia.Monitor;
using DorreTia.UISetting;
using DorreTia.Utility;
using DorreTia.Utility.Securiry;
using FortifyUtils.BrokenAccess;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;

namespace DorreTia
{
    public class CLI
    {
        /// <summary>
        /// Prefix that the static methods put into their log lines, since they have no instance to
        /// call GetType() on.
        /// </summary>
        private const string TAG = "CLI";
        /// <summary>
        /// Source of the token that ReScan hands to ConnMonitor; nothing in this class cancels it,
        /// so a scan started from here runs until it finishes on its own.
        /// </summary>
        private CancellationTokenSource source = new CancellationTokenSource();
        /// <summary>
        /// Append stream for the command log. CheckLogWriteStreamAndWrite opens it on demand and
        /// FsClose closes and nulls it after every write, so between calls it is normally null.
        /// </summary>
        public StreamWriter fs = null;

        /// <summary>
        /// When true, ConsoleWriteLine prefixes every line with the local time down to milliseconds
        /// before logging, writing to file and printing.
        /// </summary>
        public static bool IS_LOG_WITH_SYSTEM_TIME = false;

        /// <summary>
        /// Set by Log and shared by all instances. CheckLogWriteStreamAndWrite reopens this path
        /// for appending on each write, and while it is empty nothing reaches a file even for
        /// forced writes.
        /// </summary>
        public static string log_path = "";
        /// <summary>
        /// Set to true by Log. Before that, only writes with bForceWrite reach the log file;
        /// afterwards every ConsoleWriteLine does.
        /// </summary>
        public static bool log_start = false;

        /// <summary>
        /// Preset name that setValue puts into its Ok message for the three color-space codes; it
        /// is static, so every instance shares whatever value was last assigned.
        /// </summary>
        public static string presetName;

        /// <summary>
        /// Filled from source by ReScan right before it is passed to ConnMonitor.
        /// </summary>
        private CancellationToken token;


        #region Proprietary Methods
        /// <summary>
        /// [english:
        /// Read the data value(s) for the specified opcode.
        /// 
        /// This command returns the data value for the readable VCP opcode specified in the OP Code parameter]
        /// </summary>
        public bool getValue(MonitorInfo info, VcpTypes vcp, string command, int ind, string vcp_check, ref string returnMsg)
        {
            // now receives the current VCP value that the message reports; max is filled by the
            // read but never shown.
            int now = 0;
            int max = 0;
            string TextMsg = "";

            // The capability check is a case-insensitive substring test on the raw capability
            // string, so vcp_check is plain text such as the "b6" that GetTechnologyType passes.
            // Without a match, no read is made and the message is "command = error".
            if (!info.CapabilityString.ToLower().Contains(vcp_check.ToLower()))
            {
                returnMsg = command + " = error";
                return false;
            }

            // The read result is not checked; if the read leaves now at 0, the branches below
            // format 0 as the current value.
            GetVCP(info, vcp, ref now, ref max);


            // Messages take the form "ind:command = value" when ind is positive and "command =
            // value" otherwise, so ind 2 and command GetX with value 50 give "2:GetX = 50". For
            // this code the value shown is the preset name that VCPE2 holds for the reading.
            if (vcp == VcpTypes.ColorSpaceE2)
            {
                returnMsg = ind > 0 ? ind.ToString() + ":" + command + " = " + ColorPresetModeStruct.VCPE2[now] : command + " = " + ColorPresetModeStruct.VCPE2[now];
            }
            else if (vcp == VcpTypes.TechnologyType)
            {
                // Turns the technology code into text; codes above 9 leave TextMsg empty. Unlike
                // the other branches, the message carries only this text, with no index or command
                // prefix.
                switch (now)
                {
                    case 0:
                        TextMsg = "Reserved, must be ignored";
                        break;
                    case 1:
                        TextMsg = "CRT (shadow mask)";
                        break;
                    case 2:
                        TextMsg = "CRT (aperture grill)";
                        break;
                    case 3:
                        TextMsg = "LCD (active matrix)";
                        break;
                    case 4:
                        TextMsg = "LCoS";
                        break;
                    case 5:
                        TextMsg = "Plasma";
                        break;
                    case 6:
                        TextMsg = "OLED";
                        break;
                    case 7:
                        TextMsg = "EL";
                        break;
                    case 8:
                        TextMsg = "Dynamic MEM";
                        break;
                    case 9:
                        TextMsg = "Static MEM";
                        break;
                }
                returnMsg = TextMsg;
            }
            else if (vcp == VcpTypes.Rotate)
            {
                // The chained ifs turn the orientation code into degrees: 1 to 0, 4 to 90, 3 to
                // 180, 2 to 270. Every result lies outside 1..4, so a converted value is never
                // caught again by a later test; other codes are printed as read.
                if (now == 1)
                    now = 0;
                if (now == 4)
                    now = 90;
                if (now == 3)
                    now = 180;
                if (now == 2)
                    now = 270;

                returnMsg = ind > 0 ? ind.ToString() + ":" + command + " = " + now.ToString() : command + " = " + now.ToString();
            }
            else if (vcp == VcpTypes.InputSelect)
            {
                string InputSourceName = "";
                // Only the low byte selects the input, so a reading of 0x010F looks up 0x0F in the
                // monitor's own input-name table.
                InputSourceName = InputSelectStructure.GetInputSourceNameDefault(info)[now & 0xff];

                returnMsg = ind > 0 ? ind.ToString() + ":" + command + " = " + InputSourceName : command + " = " + InputSourceName;
            }
            else
            {
                returnMsg = ind > 0 ? ind.ToString() + ":" + command + " = " + now.ToString() : command + " = " + now.ToString();
            }

            return true;
        }

        /// <summary>
        /// Writes first and then builds the message. The capability substring check is the only
        /// gate before the write; the later false returns for unnamed values happen after the value
        /// has already been sent to the monitor.
        /// </summary>
        private bool setValue(MonitorInfo info, VcpTypes vcp, string command, int value, int ind, string vcp_check, ref string returnMsg)
        {
            if (!info.CapabilityString.ToLower().Contains(vcp_check.ToLower()))
            {
                returnMsg = command + " = error";
                return false;
            }

            SetVCP(info, vcp, value);
            // The message shape depends on the code: color-space writes report the shared
            // presetName, generic control commands report only Ok, and OSD language, uniformity
            // and rotation report a readable name for value.
            switch (vcp)
            {
                case VcpTypes.ColorSpaceF0:
                case VcpTypes.ColorSpaceDC:
                case VcpTypes.ColorSpace14:
                    returnMsg = ind > 0 ? ind.ToString() + ":" + command + " " + presetName + " = Ok" : command + " " + presetName + " = Ok";
                    break;
                default:
                    // The command text, compared lowercase and by substring, picks the generic
                    // form, so for these three command names it wins over the per-code branches
                    // below, even for the OSD language or rotation codes.
                    if (command.ToLower().Contains("setcontrol") || command.ToLower().Contains("deccontrol") || command.ToLower().Contains("inccontrol"))
                    {
                        returnMsg = ind > 0 ? ind.ToString() + ":" + command + " = Ok" : command + " = Ok";
                    }
                    else if (vcp == VcpTypes.OSDLanguage)
                    {
                        string osdName = "";
                        // Names for the OSD language codes. Any other value leaves osdName empty,
                        // and the method then returns false with an error message even though the
                        // write has already gone out.
                        switch (value)
                        {
                            case 0x02:
                                osdName = "ENGLISH";
                                break;
                            case 0x0A:
                                osdName = "ESPANOL";
                                break;
                            case 0x03:
                                osdName = "FRANCAIS";
                                break;
                            case 0x04:
                                osdName = "DEUTSCHI";
                                break;
                            case 0x08:
                                osdName = "PORTUGUESE";
                                break;
                            case 0x09:
                                osdName = "RUSSIAN";
                                break;
                            case 13:
                                osdName = "CHINESE_S";
                                break;
                            case 0x06:
                                osdName = "JAPAN";
                                break;

                            default:
                                break;
                        }

                        if (osdName.Length == 0)
                        {
                            returnMsg = command + " " + osdName + " = error";
                            return false;
                        }

                        returnMsg = ind > 0 ? ind.ToString() + ":" + command + " " + osdName + " = Ok" : command + " " + osdName + " = Ok";
                    }
                    else if (vcp == VcpTypes.UniformityCalibrated)
                    {
                        string osdName = "";
                        // 0 off, 1 high, 2 low, the same codes that WriteUC sends for the
                        // uniformity code; any other value produces the error message and false.
                        switch (value)
                        {
                            case 0:
                                osdName = "off";
                                break;
                            case 1:
                                osdName = "high";
                                break;
                            case 2:
                                osdName = "low";
                                break;
                        }

                        if (osdName.Length == 0)
                        {
                            returnMsg = command + " " + osdName + " = error";
                            return false;
                        }

                        returnMsg = ind > 0 ? ind.ToString() + ":" + command + " " + osdName + " = Ok" : command + " " + osdName + " = Ok";
                    }
                    else if (vcp == VcpTypes.Rotate)
                    {
                        // Same code-to-degree conversion as getValue, so the Ok message shows
                        // degrees: a written value of 3 is reported as "180".
                        if (value == 1)
                            value = 0;
                        if (value == 4)
                            value = 90;
                        if (value == 3)
                            value = 180;
                        if (value == 2)
                            value = 270;

                        returnMsg = ind > 0 ? ind.ToString() + ":" + command + " " + value.ToString() + " = Ok" : command + " " + value.ToString() + " = Ok";
                    }
                    else
                        returnMsg = ind > 0 ? ind.ToString() + ":" + command + " " + value.ToString() + " = Ok" : command + " " + value.ToString() + " = Ok";
                    break;
            }
            return true;
        }

        /// <summary>
        /// Central write path for the setters in this class. It chooses the direct engine or the
        /// SDK call from info.useSDK and, on success, tells the UI about the change. Exceptions are
        /// logged and come back as false.
        /// </summary>
        public static bool SetVCP(MonitorInfo info, VcpTypes vcp, int data)
        {
            bool result = false;

            try
            {
                // The SDK branch takes a byte opcode and a ushort value, so on that path the upper
                // 16 bits of data are dropped by the cast, while the direct engine receives the
                // full int.
                if (!info.useSDK)
                {
                    result = ClassVcpEngine.SetVCP(info, vcp, data, 3, true);
                }
                else
                {
                    result = ClassVcpEngine.SDKSetDDCCI(ref info, (byte)vcp, (ushort)data, 0);
                }

                // Only a successful write triggers a notification; the cases below choose which
                // kind, if any, is sent.
                if (result)
                {
                    switch (vcp)
                    {
                        case VcpTypes.GamingWidgetsControls:
                            // workaround to let GamingWidgets work.
                            break;
                        // The PIPPBP mode notification is posted from a new thread after a
                        // three-second sleep, so this call returns at once and the UI hears of the
                        // layout change later.
                        case VcpTypes.PIPPBPMode:
                            Thread t1 = new Thread(() =>
                            {
                                Thread.Sleep(3000);
                                ClassMessage.sendMessage2WPF(TargetJob.OnVcpStatusChange, (byte)vcp, data, info);
                            });
                            t1.Start();
                            break;
                        // Color-space writes send nothing here; WriteColorPreset sends its own
                        // notification through ProcessSuccesededPresset after choosing the code.
                        case VcpTypes.ColorSpace14:
                        case VcpTypes.ColorSpaceDC:
                        case VcpTypes.ColorSpaceF0:
                            break;
                        case VcpTypes.AmbientLightSensor:
                            break;
                        default:
                            // Other codes notify only when info is the monitor that MISCLibrary
                            // treats as the current one, so writes to a background monitor stay
                            // silent.
                            if (MISCLibrary.IsMonitorInfoSameWithCurrMonitorInfo(info))
                            {
                                ClassMessage.sendMessage2WPF(TargetJob.OnVcpStatusChange, (byte)vcp, data, info);
                            }
                            break;
                    }
                }
                else
                {
                    // A false result is only logged here; callers learn of it through the return
                    // value.
                    Logger.LogLine(LogLevel.Debug, String.Format("{0} {1} set VCP({2}) return false, info.name={3}, data={4}",
                        TAG,
                        MethodBase.GetCurrentMethod().Name,
                        vcp,
                        info.name,
                        data));
                }
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Debug, String.Format("MISCEX SetVCP exception, e = {0}", e.Message));
            }

            return result;
        }

        /// <summary>
        /// Central read path. On the direct path, data and max come from the engine; on the SDK
        /// path, the ushort results are widened into them. A null info returns false and leaves
        /// both arguments untouched.
        /// </summary>
        public static bool GetVCP(MonitorInfo info, VcpTypes vcp, ref int data, ref int max)
        {
            bool result = false;

            if (info == null) return result;

            if (!info.useSDK)
            {
                result = ClassVcpEngine.GetVCP(info, vcp, ref data, ref max, 1);
            }
            else
            {
                // The SDK reports unsigned 16-bit values, so on this path data and max always land
                // in 0..65535, even when the direct engine would report more bits.
                ushort maximum = 0;
                ushort current = 0;
                result = ClassVcpEngine.SDKGetDDCCI(ref info, (byte)vcp, ref maximum, ref current, 0, true);
                max = maximum;
                data = current;
            }

            return result;
        }

        /// <summary>
        /// Joins the capability opcodes in the dictionary's enumeration order, e.g. "10,12,60". The
        /// last character is removed to drop the trailing comma, which requires at least one key to
        /// be present.
        /// </summary>
        public string getOPcode(MonitorInfo info)
        {
            string output = "";

            foreach (String key in info.CapsDataMap.Keys)
            {
                output += key + ",";
            }
            output = output.Remove(output.Length - 1);

            return output;
        }
        #endregion


        /// <summary>
        /// Index-checked wrapper. A null or empty array, or an index outside it, returns without
        /// reading and leaves now and max as the caller set them, so callers that start from zeros
        /// then see 0.
        /// </summary>
        public void GetVCP(MonitorInfo[] infos, int ind, VcpTypes vcp, ref int now, ref int max)
        {
            if (infos == null || infos.Length == 0 || ind < 0 || ind >= infos.Length)
            {
                return;
            }

            GetVCP(infos[ind], vcp, ref now, ref max);
        }

        /// <summary>
        /// Index-checked wrapper: a null or empty array, or an index outside it, returns false
        /// without any write being attempted.
        /// </summary>
        public bool SetVCP(MonitorInfo[] infos, int ind, VcpTypes vcp, int value)
        {
            bool result = false;

            if (infos == null || infos.Length == 0 || ind < 0 || ind >= infos.Length)
            {
                return result;
            }


            result = SetVCP(infos[ind], vcp, value);

            return result;
        }


        /// <summary>
        /// Disconnect a display from the desktop
        /// </summary>
        /// <param name="displayNumber"></param>
        /// <returns></returns>
        public bool DisconnectDisplay(int displayNumber)
        {
            int numPathArrayElements = -1;
            int numModeInfoArrayElements = -1;
            // Asks for buffer sizes covering active paths only; the two arrays below are sized
            // from the counts this call fills in.
            DisplayConfigStructure.StatusCode result = NativeMethods.GetDisplayConfigBufferSizes(DisplayConfigStructure.QueryDisplayFlags.OnlyActivePaths,
                                                                    out numPathArrayElements,
                                                                    out numModeInfoArrayElements);

            if (result != DisplayConfigStructure.StatusCode.Success) { }

            DisplayConfigStructure.DisplayConfigPathInfo[] pathInfoArray = new DisplayConfigStructure.DisplayConfigPathInfo[numPathArrayElements];
            DisplayConfigStructure.DisplayConfigModeInfo[] modeInfoArray = new DisplayConfigStructure.DisplayConfigModeInfo[numModeInfoArrayElements];

            //// Get active path and mode (pathInfoArray and modeInfoArray array indexes should be same)
            result = NativeMethods.QueryDisplayConfig(DisplayConfigStructure.QueryDisplayFlags.OnlyActivePaths,
                                                              ref numPathArrayElements,
                                                              pathInfoArray,
                                                              ref numModeInfoArrayElements,
                                                              modeInfoArray,
                                                              IntPtr.Zero);
            if (result != DisplayConfigStructure.StatusCode.Success)
                return false;

            // displayNumber indexes the array of active paths, not a Windows display number, and
            // an index at or past its end returns false.
            if (pathInfoArray.Length <= displayNumber)
                return false;

            // The path's source mode index must point inside the mode array; otherwise nothing is
            // applied and false is returned.
            ulong indexValue = (ulong)pathInfoArray[displayNumber].sourceInfo.modeInfoIdx;

            if (indexValue < (ulong)modeInfoArray.Length)
            {
                // The path's active flag (DISPLAYCONFIG_PATH_ACTIVE, 1) is cleared, so the apply
                // takes the display off the desktop; the other paths go back unchanged.
                pathInfoArray[displayNumber].flags &= ~1u;
                // Applying with AllowChanges lets Windows adjust modes while it applies the edited
                // set; any status other than success becomes false.
                result = NativeMethods.SetDisplayConfig(pathInfoArray.Length, pathInfoArray, modeInfoArray.Length, modeInfoArray, DisplayConfigStructure.SdcFlags.UseSuppliedDisplayConfig | DisplayConfigStructure.SdcFlags.Apply | DisplayConfigStructure.SdcFlags.AllowChanges);
                if (result != DisplayConfigStructure.StatusCode.Success)
                {
                    return false;
                }
            }
            else
                return false;

            return true;
        }

        public bool ReadManufacturedWeek(int monitorIndex, ref string returnMsg)
        {
            returnMsg = "";
            // The index is not range-checked; the null-conditional only covers a missing
            // controller instance.
            MonitorInfo info = ClassMonitorControllerBase.GetInstance()?.MonitorInfos[monitorIndex];
            string edid = info?.edid;

            if (!string.IsNullOrEmpty(edid))
            {
                // The EDID is held as a hex string of two characters per byte, so Substring(32, 4)
                // covers bytes 16 and 17, the EDID week and year of manufacture; a week byte of
                // 0x0A gives "10".
                string temp = edid?.Substring(32, 4);
                int WeekData = int.Parse(temp?.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                returnMsg = WeekData.ToString();
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Unlike ReadManufacturedWeek, returnMsg is left as the caller passed it when no EDID is
        /// present.
        /// </summary>
        public bool ReadManufacturedYear(int monitorIndex, ref string returnMsg)
        {
            MonitorInfo info = ClassMonitorControllerBase.GetInstance()?.MonitorInfos[monitorIndex];
            string edid = info?.edid;

            if (!string.IsNullOrEmpty(edid))
            {
                string temp = edid?.Substring(32, 4);
                // The EDID year byte counts from 1990, so a byte of 0x1C yields 1990 + 28.
                int YearData = int.Parse(temp?.Substring(2, 2), System.Globalization.NumberStyles.HexNumber) + 1990;
                returnMsg = YearData.ToString();
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// A non-negative index writes 1 to the auto-setup code of that monitor only; a negative
        /// index writes to every monitor and succeeds only if all writes do.
        /// </summary>
        public bool AutoSetup(int monitorIndex)
        {
            bool succeed = false;

            try
            {
                MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance()?.MonitorInfos;
                if (infos != null)
                {
                    if (monitorIndex >= 0)
                    {
                        succeed = SetVCP(infos, monitorIndex, VcpTypes.AutoSetup, 1);
                    }
                    else
                    {
                        // Starts true so that the &= chain reflects every write; an empty monitor
                        // list therefore reports success.
                        succeed = true;
                        foreach (MonitorInfo info in infos)
                        {
                            succeed &= SetVCP(info, VcpTypes.AutoSetup, 1);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Debug, String.Format("{0} {1} exception, e = {2}" ,this.GetType().Name, MethodBase.GetCurrentMethod().Name, e.Message));
            }
            return succeed;
        }

        public bool RestoreColorDefaults(int monitorIndex)
        {
            bool succeed = false;

            // Same single-or-all pattern as AutoSetup for the restore-color code, but with no
            // exception handling of its own.
            MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance().MonitorInfos;
            if (infos != null)
            {
                if (monitorIndex >= 0)
                {
                    succeed = SetVCP(infos, monitorIndex, VcpTypes.RestoreColor, 1);
                }
                else
                {
                    succeed = true;
                    foreach (MonitorInfo info in infos)
                    {
                        succeed &= SetVCP(info, VcpTypes.RestoreColor, 1);
                    }
                }                
            }

            return succeed;
        }

        public bool RestoreLevelDefaults(int monitorIndex)
        {
            bool succeed = false;

            try
            {
                MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance()?.MonitorInfos;
                if (infos != null)
                {
                    if (monitorIndex >= 0)
                    {
                        succeed = SetVCP(infos, monitorIndex, VcpTypes.RestoreLevel, 1);
                    }
                    else
                    {
                        succeed = true;
                        foreach (MonitorInfo info in infos)
                        {
                            succeed &= SetVCP(info, VcpTypes.RestoreLevel, 1);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Debug, String.Format("{0} {1} exception, e = {2}", this.GetType().Name, MethodBase.GetCurrentMethod().Name, e.Message));
            }
            return succeed;
        }

        public bool RestoreFactoryDefaults(int monitorIndex)
        {
            MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance().MonitorInfos;

            // Only a single index is handled. The index-checked SetVCP overload turns a negative
            // or out-of-range index into false without writing.
            return SetVCP(infos, monitorIndex, VcpTypes.RestoreFactoryDefaults, 1);
        }

        public bool WriteSubInput(int monitorIndex, string[] subInputs)
        {
            // Starts at int.MinValue, which doubles as the "nothing matched" marker; because
            // matches are ORed in, its sign bit stays set in any value sent.
            int value = int.MinValue;

            MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance().MonitorInfos;
            Dictionary<int, string> inputsource = InputSelectStructure.GetInputSourceNameDefault(infos[monitorIndex]);

            for (int i = 0; i < subInputs.Length; i++)
            {
                string param1 = subInputs[i].ToLower();

                foreach (KeyValuePair<int, string> source in inputsource)
                {
                    string sourceName = source.Value.ToLower();
                    if (sourceName.IsEquals(param1))
                    {
                        // Each position takes a 5-bit slot, with input i shifted by 5*i. With keys
                        // 3 and 5 for the first two names, value becomes int.MinValue | 3 | (5 <<
                        // 5), which is int.MinValue | 163. A name not found leaves its slot at
                        // zero.
                        value |= source.Key << (5 * i);
                        break;
                    }
                }
            }

            // The write happens only if at least one name matched the monitor's input table.
            if (value != int.MinValue)
            {
                return SetVCP(infos, monitorIndex, VcpTypes.PIPPBP1080p, value);
            }

            return false;
        }

        public bool WritePXP(int monitorIndex, string param1)
        {
            int value = 0;

            // Maps a layout name, case-insensitively, to a PIP/PBP mode code. Several names share
            // one code: "pip-2h", "pbp" and "split" all give 0x23. An unknown name returns false
            // before any monitor is touched.
            switch (param1.ToLower())
            {
                case "off":
                    value = 0;
                    break;
                case "pip":
                case "pip-small":
                    value = 0x21;
                    break;
                case "pip-large":
                    value = 0x22;
                    break;
                case "pip-2h":
                case "pbp":
                case "split":
                    value = 0x23;
                    break;
                case "pbp-2h":
                case "pbp-2h-fill":
                    value = 0x24;
                    break;
                case "pbp-3a":
                    value = 0x31;
                    break;
                case "pbp-3b":
                    value = 0x32;
                    break;
                case "pbp-3c":
                    value = 0x33;
                    break;
                case "pbp-3d":
                    value = 0x34;
                    break;
                case "pbp-3e":
                    value = 0x35;
                    break;
                case "pbp-4a":
                case "quad":
                    value = 0x41;
                    break;
                case "pbp-4b":
                    value = 0x42;
                    break;
                case "pbp-2h-37":
                    value = 0x25;
                    break;
                case "pbp-2h-73":
                    value = 0x26;
                    break;
                case "pbp-2h-28":
                    value = 0x27;
                    break;
                case "pbp-2h-82":
                    value = 0x28;
                    break;
                case "pbp-2h-2575":
                    value = 0x29;
                    break;
                case "pbp-2h-7525":
                    value = 0x2A;
                    break;
                case "pbp-2h-2674":
                    value = 0x2B;
                    break;
                case "pbp-2h-7426":
                    value = 0x2C;
                    break;
                case "pbp-2h-3367":
                    value = 0x2D;
                    break;
                case "pbp-2h-6733":
                    value = 0x2E;
                    break;
                case "pbp-2v":
                    value = 0x2F;
                    break;
                default:
                    return false;
            }

            MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance().MonitorInfos;

            // The index is not range-checked, and the write goes through MISCLibrary.SetPIPPBPMode
            // rather than SetVCP.
            return MISCLibrary.SetPIPPBPMode(infos[monitorIndex], value);
        }

        public bool Zoom(int monitorIndex)
        {
            MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance().MonitorInfos;

            MonitorInfo info = infos[monitorIndex];

            // No E5
            bool IsNoE5Support = false;
            // Looks for an "e5" opcode among the capability keys, compared lowercase;
            // IsNoE5Support becomes true when it is found.
            foreach (KeyValuePair<string, List<string>> data in info.CapsDataMap)
            {
                string key = data.Key.ToLower();
                if (key.Equals("e5"))
                {
                    IsNoE5Support = true;
                    break;
                }
            }

            // Return error while no E5 support.
            if (!IsNoE5Support)
            {
                return false;
            }

            // With E5 present, writes 2 to the Zoom code through the index-checked overload.
            return SetVCP(infos, monitorIndex, VcpTypes.Zoom, 2);
        }

        public bool SwapVideo(int monitorIndex)
        {
            bool succeed = false;

            int value = 0xf001;

            MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance().MonitorInfos;

            MonitorInfo info = infos[monitorIndex];

            int data = 0, max = 0;
            // Swaps only when a PIP/PBP layout is active. WritePXP's layout codes start at 0x21
            // and off is 0, so a reading below 0x21, or a failed read, makes the method return
            // false.
            if (GetVCP(info, VcpTypes.PIPPBPMode, ref data, ref max))
            {
                if (data >= 0x21)
                {
                    // The high 8 bit is the same
                    // The low  8 bit need carry on

                    // Check Black and White list 
                    BlackWhiteList.SetVCPValueForSpecialCase(VcpTypes.PIPPBPVideoSwap, ref value, monitorIndex);

                    // BlackWhiteList may replace value for specific monitors before it is written
                    // to the swap code; otherwise 0xF001 is sent.
                    succeed = SetVCP(infos, monitorIndex, VcpTypes.ToggleSwapVideoAudio, value);
                }
            }

            return succeed;
        }

        public bool SwapVideo(int monitorIndex, int x, int y)
        {
            bool succeed = false;

            int value = 0xf000;

            // Packs the 1-based positions into the low byte: x-1 goes in the high nibble and y-1
            // in the low nibble, so x=2, y=3 gives 0xF012. Positions above 16 spill into the upper
            // byte.
            value |= (x - 1) << 4;
            value |= (y - 1);

            MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance()?.MonitorInfos;

            // A missing or empty monitor list returns false; the index itself is not checked
            // against the list.
            if (infos == null || infos.Length == 0)
                return false;

            MonitorInfo info = infos[monitorIndex];

            int data = 0, max = 0;
            if (GetVCP(info, VcpTypes.PIPPBPMode, ref data, ref max))
            {
                if (data >= 0x21)
                {
                    // Check Black and White list 
                    BlackWhiteList.SetVCPValueForSpecialCase(VcpTypes.PIPPBPVideoSwap, ref value, monitorIndex);

                    // The high 8 bit is the same
                    // The low  8 bit need carry on
                    succeed = SetVCP(infos, monitorIndex, VcpTypes.ToggleSwapVideoAudio, value);
                }
            }

            return succeed;
        }

        public bool SwapUSB(int monitorIndex)
        {
            bool succeed = false;

            int value = 0xff00;

            MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance().MonitorInfos;
            MonitorInfo info = infos[monitorIndex];

            // Allow unknow capabilities
            // Need to record the product which has E7 but doesn't have 6C cap
            // 7225QW, U2520D, U3021D, U4919DW, U2422H, U2422NF, U2419H, SE2419H, HD2419H, HC2024 and C2721H	
            if (info.CapsDataMap.ContainsKey("E7"))
            {
                // Only monitors whose capability map has an "E7" key get the toggle; without it
                // nothing is written and false is returned.
                succeed = SetVCP(infos, monitorIndex, VcpTypes.ToggleSwapUSB, value);
            }
            else
            {                   
            }

            return succeed;
        }

        public bool ReadActiveInput(int monitorIndex, ref string returnMsg)
        {
            bool result = false;

            MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance().MonitorInfos;
            // Covers a missing list and an index past the end, though not a negative index.
            if (infos == null || infos.Length <= monitorIndex) return false;

            MonitorInfo info = infos[monitorIndex];

            int now = 0, max = 0;
            if (GetVCP(info, VcpTypes.InputSelect, ref now, ref max))
            {
                Dictionary<int, string> inputsources = InputSelectStructure.GetInputSourceNameDefault(info);

                // The low byte of the reading is looked up in the monitor's own input-name table;
                // an unknown code leaves returnMsg unchanged and the result false.
                if (inputsources.TryGetValue(now & 0xff, out string ActiveInput))
                {
                    returnMsg = ActiveInput;
                    result = true;
                }
            }


            return result;
        }

        public void ReadActiveInput(string modelName, string serviceTag, ref string returnMsg)
        {
            returnMsg = "";

            // Both search keys are lowercased, as are each monitor's model name and service tag
            // below, so matching ignores case.
            string modelNameToUpper = modelName.ToLower();
            string serviceTagToUpper = serviceTag.ToLower();

            try
            {
                MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance().MonitorInfos;
                if (infos != null)
                {
                    MonitorInfo theOne = null;
                    foreach (MonitorInfo info in infos)
                    {
                        // The service tag is parsed from the cached EDID of each monitor on every
                        // call, not stored between calls.
                        string st = new EDIDParser().GetServiceTag(info.edid).ToLower();
                        string mn = info.name.ToLower();

                        // Matching rules: with only a model name, it may match either the
                        // monitor's model name or its service tag; with only a service tag,
                        // likewise; with both given, both must match. The first monitor that
                        // satisfies a rule wins.
                        if (string.IsNullOrEmpty(serviceTag))
                        {
                            if (mn.Equals(modelNameToUpper) || st.Equals(modelNameToUpper))
                            {
                                theOne = info;
                                break;
                            }
                        }


                        if (string.IsNullOrEmpty(modelName))
                        {
                            if (mn.Equals(serviceTagToUpper) || st.Equals(serviceTagToUpper))
                            {
                                theOne = info;
                                break;
                            }
                        }
                        else
                        {
                            if (st.Equals(serviceTagToUpper) && mn.Equals(modelNameToUpper))
                            {
                                theOne = info;
                                break;
                            }
                        }
                    }


                    if (theOne != null)
                    {
                        int now = 0, max = 0;
                        // The read result is ignored, so a failed read looks up input 0. A code
                        // missing from the dictionary makes the indexer throw KeyNotFoundException
                        // into the catch below, leaving returnMsg empty.
                        GetVCP(theOne, VcpTypes.InputSelect, ref now, ref max);

                        returnMsg = InputSelectStructure.GetInputSourceNameDefault(theOne)[now & 0xff];
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Official, String.Format("{0} {1} exception, e = {2}", this.GetType().Name, MethodBase.GetCurrentMethod().Name, e.Message));
            }
        }

        public void ReadActiveInput(MonitorInfo info, ref string returnMsg)
        {
            
            int now = 0, max = 0;
            GetVCP(info, VcpTypes.InputSelect, ref now, ref max);

            // Only the low byte selects the input. Codes 0x0F, 0x13 and 0x17 all report
            // "DisplayPort"; other codes use the shared default name table, and unknown ones give
            // "n/a". Unlike the other overloads, this one ignores the monitor's own input table.
            int masked_value = now & 0x00ff;

            switch (masked_value)
            {
                case 0x0f:
                case 0x13:
                case 0x17:
                    returnMsg = "DisplayPort";
                    break;
                default:
                    if(InputSelectStructure.InputSelectNameDefault.ContainsKey(masked_value))
                    {
                        returnMsg = InputSelectStructure.InputSelectNameDefault[masked_value];
                    }
                    else
                    {
                        returnMsg = "n/a";
                    }
                    break;
            }
        }

        /// <summary>
        /// Starts from "n/a" so that a failed read or an unknown code still yields text; Inventory
        /// uses this for its connection column.
        /// </summary>
        private void ReadActiveInputName(MonitorInfo info, out string input)
        {
            input = "n/a";
            int now = 0, max = 0;
            if (GetVCP(info, VcpTypes.InputSelect, ref now, ref max))
            {
                int temp = now & 0xff;
                Dictionary<int, string> inputsources = InputSelectStructure.GetInputSourceNameDefault(info);
                if (inputsources.TryGetValue(temp, out string ActiveInput))
                {
                    input = ActiveInput;
                }
            }
        }

        public bool writeactiveinput(int monitorIndex, string input)
        {
            string param1 = input.ToLower();

            MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance().MonitorInfos;
            // The given name is compared with each entry of the monitor's own table, and the first
            // matching entry's key is written as the input code; no match returns false without
            // writing.
            Dictionary<int, string> inputsources = InputSelectStructure.GetInputSourceNameDefault(infos[monitorIndex]);

            // Key: int value, Value: input name. 
            // E.g.: 0x03 -> "VGA-1"
            foreach (KeyValuePair<int, string> source in inputsources)
            {
                string sourceName = source.Value.ToLower();
                if (sourceName.IsEquals(param1))
                {
                    return SetVCP(infos, monitorIndex, VcpTypes.InputSelect, source.Key);
                }
            }

            return false;
        }


        public bool writepower(int monitorIndex, string powerMode)
        {

            bool result = false;

            int dataValue = 0;


            // Power codes: On 1, Standby 4, Off 5. Any other text returns false before the monitor
            // list is read.
            if ("On".IsEquals(powerMode))
            {
                dataValue = 1;
            }
            else if ("Standby".IsEquals(powerMode))
            {
                dataValue = 4;
            }
            else if ("Off".IsEquals(powerMode))
            {
                dataValue = 5;
            }
            else
            {
                return false;
            }

            MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance().MonitorInfos;
            // A negative index writes to every monitor and ANDs the results, as in AutoSetup.
            if (monitorIndex >= 0)
            {
                result = SetVCP(infos, monitorIndex, VcpTypes.WritePowerMode, dataValue);
            }
            else
            {
                result = true;

                foreach (MonitorInfo info in infos)
                {
                    result &= SetVCP(info, VcpTypes.WritePowerMode, dataValue);
                }
            }

            return result;
        }


        public bool WriteOSDLanguage(int monitorIndex, string language)
        {
            bool succeed = false;
            try
            {
                MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance().MonitorInfos;
                if (infos != null)
                {
                    // Only a single valid index is handled here; a negative index, which other
                    // setters treat as every monitor, leaves the result false.
                    if (monitorIndex >= 0 && monitorIndex < infos.Length)
                    {
                        MonitorInfo info = infos[monitorIndex];
                        // The CC capability entry lists the language codes the monitor accepts as
                        // two-digit uppercase hex text; a language is written only if its code
                        // appears there.
                        if (info.CapsDataMap.ContainsKey("CC"))
                        {
                            List<string> lstosd = info.CapsDataMap["CC"];
                            int value = 0;
                            // English and native names share codes, so "german" and "deutschi"
                            // both need "04". Portuguese tries 08 first and falls back to 0E.
                            // Anything unmatched or unsupported leaves value 0, and nothing is
                            // written.
                            switch (language.ToLower())
                            {
                                case "chinese":
                                    if (lstosd.Contains("01"))
                                        value = 0x01;
                                    break;
                                case "english":
                                    if (lstosd.Contains("02"))
                                        value = 0x02;
                                    break;
                                case "francais":
                                case "french":
                                    if (lstosd.Contains("03"))
                                        value = 0x03;
                                    break;
                                case "deutschi":
                                case "german":
                                    if (lstosd.Contains("04"))
                                        value = 0x04;
                                    break;
                                case "japan":
                                case "japanese":
                                    if (lstosd.Contains("06"))
                                        value = 0x06;
                                    break;
                                case "portuguese":
                                    if (lstosd.Contains("08"))
                                    {
                                        value = 0x08;
                                    }
                                    else if (lstosd.Contains("0E"))
                                    {
                                        value = 0x0E;
                                    }
                                    break;
                                case "russian":
                                    if (lstosd.Contains("09"))
                                        value = 0x09;
                                    break;
                                case "espanol":
                                case "spanish":
                                    if (lstosd.Contains("0A"))
                                        value = 0x0A;
                                    break;
                                case "chinese_s":
                                case "chinese-simplified":
                                    if (lstosd.Contains("0D"))
                                        value = 0x0D;
                                    break;
                                default:
                                    break;
                            }

                            if (value != 0)
                            {
                                succeed = SetVCP(info, VcpTypes.OSDLanguage, value);
                            }

                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Debug, String.Format("{0} {1} exception, e = {2}", this.GetType().Name, MethodBase.GetCurrentMethod().Name, e.Message));
            }
            return succeed;
        }

        public bool OSD(int monitorIndex, string mode)
        {
            int value = 0;
            bool succeed = false;

            // Lock writes 1 and Unlock 2 to the on-screen display code; anything else returns
            // false before any monitor is touched.
            if ("Lock".IsEquals(mode))
            {
                value = 0x01;
            }
            else if ("Unlock".IsEquals(mode))
            {
                value = 0x02;
            }
            else
            {
                return false;
            }

            MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance().MonitorInfos;
            if (infos != null)
            {
                if (monitorIndex >= 0)
                {
                    MonitorInfo info = infos[monitorIndex];
                    succeed = SetVCP(info, VcpTypes.TVOnScreenDisplay, value);
                }
                else
                {
                    succeed = true;
                    // In the all-monitors case, null entries are skipped and do not affect the
                    // result.
                    foreach (MonitorInfo info in infos)
                    {
                        if (info != null)
                        {
                            succeed &= SetVCP(info, VcpTypes.TVOnScreenDisplay, value);
                        }
                    }
                }
            }

            return succeed;
        }

        public void ReadEDID(int monitorIndex, ref string returnMsg)
        {
            MonitorInfo info = ClassMonitorControllerBase.GetInstance().MonitorInfos[monitorIndex];

            // Returns the cached EDID hex string as stored, without reading the monitor again.
            returnMsg = info.edid;
        }

        public bool WriteUC(int monitorIndex, string param)
        {
            bool result = false;
            int data = 0;

            try
            {
                // Off 0, On or High 1, Low 2, the same values setValue names off, high and low for
                // the uniformity code.
                if ("Off".IsEquals(param))
                {
                    data = 0;
                }
                else if ("On".IsEquals(param) || "High".IsEquals(param))
                {
                    data = 1;
                }
                else if ("Low".IsEquals(param))
                {
                    data = 2;
                }
                else
                {
                    return false;
                }

                MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance()?.MonitorInfos;
                if (infos != null)
                {
                    if (monitorIndex >= 0)
                    {
                        MonitorInfo info = infos[monitorIndex];
                        if (info != null)
                        {
                            // Monitors without an E4 capability entry are skipped. In the single
                            // case that leaves false; in the all case they leave the running
                            // result unchanged.
                            if (info.CapsDataMap.ContainsKey("E4"))
                            {
                                result = SetVCP(info, VcpTypes.UniformityCalibrated, data);
                            }
                        }
                    }
                    else
                    {
                        result = true;
                        foreach (MonitorInfo info in infos)
                        {
                            if (info != null)
                            {
                                if (info.CapsDataMap.ContainsKey("E4"))
                                {
                                    result &= SetVCP(info, VcpTypes.UniformityCalibrated, data);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Debug, String.Format("{0} {1} exception, e = {2}", this.GetType().Name, MethodBase.GetCurrentMethod().Name, e.Message));
            }
            return result;
        }

        #region "Increasecontrol"
        public bool IncreaseControl(int monitorIndex, string param1, string param2)
        {
            // Both arguments are hex text, so "10" and "5" step code 0x10 up by 5. There is no
            // catch here, so text that is not hex throws FormatException to the caller.
            int vcpcode = int.Parse(param1, System.Globalization.NumberStyles.HexNumber);
            int value = int.Parse(param2, System.Globalization.NumberStyles.HexNumber);

            // Codes outside 1..0xFF are rejected before the byte cast, which would otherwise wrap
            // them into range.
            if (vcpcode > 0xff || vcpcode <= 0x00)
            {
                return false;
            }

            // The code must also be a member of VcpTypes; it is passed as a byte because
            // Enum.IsDefined needs a value of the enum's underlying type.
            if (!Enum.IsDefined(typeof(VcpTypes), (byte)vcpcode))
            {
                return false;
            }

            VcpTypes features = (VcpTypes)((byte)vcpcode);
            int now = 0, max = 0;

            MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance().MonitorInfos;

            // The read is unchecked, so after a failed read the step starts from 0. The sum is not
            // clamped to max; the monitor receives whatever now + value comes to.
            GetVCP(infos, monitorIndex, features, ref now, ref max);
            now += value;


            return SetVCP(infos, monitorIndex, features, now);
        }

        #endregion

        #region "Decreasecontrol"
        public bool Decreasecontrol(int monitorIndex, string param1, string param2)
        {
            int vcpcode = int.Parse(param1, System.Globalization.NumberStyles.HexNumber);
            int value = int.Parse(param2, System.Globalization.NumberStyles.HexNumber);

            if (vcpcode > 0xff || vcpcode <= 0x00)
            {
                return false;
            }

            if (!Enum.IsDefined(typeof(VcpTypes), (byte)vcpcode))
            {
                return false;
            }

            VcpTypes features = (VcpTypes)((byte)vcpcode);
            int now = 0, max = 0;

            MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance().MonitorInfos;

            GetVCP(infos, monitorIndex, features, ref now, ref max);
            // Same parsing and checks as IncreaseControl; the step is subtracted from the current
            // value with no lower bound applied here.
            now -= value;


            return SetVCP(infos, monitorIndex, features, now);
        }

        #endregion

        #region "Readcontrol"
        public bool ReadControl(int monitorIndex, int vcpCode, ref int returnValue)
        {
            if (vcpCode > 0xff || vcpCode <= 0x00)
            {
                return false;
            }

            if (!Enum.IsDefined(typeof(VcpTypes), (byte)vcpCode))
            {
                return false;
            }

            VcpTypes features = (VcpTypes)((byte)vcpCode);
            int max = 0;

            MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance().MonitorInfos;

            // vcpCode is already an int here, unlike the hex text the write commands take. Once
            // the code passes the checks, true is returned whether or not the read succeeded.
            GetVCP(infos, monitorIndex, features, ref returnValue, ref max);

            return true;
        }

        #endregion

        #region "writecontrol"
        public bool WriteControl(int monitorIndex, string param1, string param2)
        {
            int vcpcode = int.Parse(param1, System.Globalization.NumberStyles.HexNumber);
            // Both code and value are hex text, so "10" and "32" write 0x32, which is 50, to code
            // 0x10.
            int value = int.Parse(param2, System.Globalization.NumberStyles.HexNumber);

            if (vcpcode > 0xff || vcpcode <= 0x00)
            {
                return false;
            }

            if (!Enum.IsDefined(typeof(VcpTypes), (byte)vcpcode))
            {
                return false;
            }

            VcpTypes features = (VcpTypes)((byte)vcpcode);

            MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance().MonitorInfos;

            return SetVCP(infos, monitorIndex, features, value);
        }

        #endregion

        #region "ReadCapabilities2"
        public bool ReadPossible(int monitorIndex, string param1, ref string returnMsg)
        {
            // Special case: SDK will return error while SDK query not-last fw release fw
            // Fix it with query from CAPS Cache
            bool succeed = false;

            // Capability keys are looked up in uppercase, so "e2" and "E2" find the same entry.
            param1 = param1.ToUpper();

            MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance()?.MonitorInfos;
            if (infos == null) return false;

            MonitorInfo info = infos[monitorIndex];
            if (info == null) return false;

            bool hasValue = false;
            if (info.CapsDataMap.ContainsKey(param1))
            {
                List<string> valueList = info.CapsDataMap[param1];
                if (valueList != null && valueList.Count >= 1)
                {
                    hasValue = true;
                }
            }


            if (hasValue)
            {
                string result = "";
                // Lists the allowed values from the capability string, joined by commas, e.g.
                // "01,05,0B".
                for (int i = 0; i < info.CapsDataMap[param1].Count; i++)
                {
                    result += info.CapsDataMap[param1].ToArray()[i];
                    if (i != (info.CapsDataMap[param1].Count - 1))
                        result += ",";
                }
                returnMsg = result;
                succeed = true;
            }
            else
            {
                try
                {
                    // Codes without listed values fall back to a live read and report a continuous
                    // range. The byte cast here is not checked against VcpTypes, and text that is
                    // not hex lands in the catch, which returns false.
                    int vcpcode = int.Parse(param1, System.Globalization.NumberStyles.HexNumber);
                    VcpTypes vcp = (VcpTypes)((byte)vcpcode);
                    int now = 0, max = 0;

                    GetVCP(infos, monitorIndex, vcp, ref now, ref max);

                    string[] hexValuesMax = BitConverter.ToString(BitConverter.GetBytes(0)).Split("-");
                    // GetBytes gives the bytes of max little-endian first on this platform, so
                    // element 1 followed by element 0 prints its low 16 bits in normal order: a
                    // max of 100 yields "0000..0064".
                    string[] hexValuesNow = BitConverter.ToString(BitConverter.GetBytes(max)).Split("-");
                    returnMsg = "0000.." + hexValuesNow[1] + hexValuesNow[0];
                    succeed = true;
                }
                catch (Exception e)
                {
                    Logger.LogLine(LogLevel.Official, String.Format("{0} {1} exception, e = {2}", this.GetType().Name, MethodBase.GetCurrentMethod().Name, e.Message));
                    return false;
                }
            }

            return succeed;
        }

        public bool ReadMax(int monitorIndex, string vcpCode, ref int returnValue)
        {
            MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance()?.MonitorInfos;
            // Accepts a hex code of one to three characters and any monitor index below the list
            // length; the true result does not depend on the read.
            if (infos == null || infos.Length == 0 || infos.Length <= monitorIndex || vcpCode == null || vcpCode.Length > 3 || vcpCode.Length <= 0)
                return false;

            int vcpcodeInt = int.Parse(vcpCode, System.Globalization.NumberStyles.HexNumber);
            VcpTypes vcp = (VcpTypes)((byte)vcpcodeInt);
            int now = 0;
            GetVCP(infos, monitorIndex, vcp, ref now, ref returnValue);

            return true;
        }
        #endregion

        #region "ReadPrivacy"
        public void ReadPrivacy(int monitorIndex, ref string returnValue)
        {
            returnValue = "Error";

            MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance().MonitorInfos;
            MonitorInfo info = infos[monitorIndex];

            int now = 0, max = 0;
            bool succeed = false;

            // How privacy is read depends on the EA capability version that MISCLibrary reports;
            // the old version reads the test-pattern code directly.
            switch (MISCLibrary.GetVCPEACapability(info))
            {
                case VCPEACapability.OldVersion:
                    GetVCP(info, VcpTypes.TestPattern, ref now, ref max);
                    succeed = true;
                    break;
                case VCPEACapability.NewVersion:
                    // The new version is a query: writing sub-code FA with FF in the low byte asks
                    // for that sub-function, and the following read returns 0xFAxx with the state
                    // in the low byte. It runs only if the EA capability lists FA.
                    if (info.CapsDataMap["EA"].Contains("FA"))
                    {
                        SetVCP(info, VcpTypes.TestPattern, 0xfaff);
                        GetVCP(info, VcpTypes.TestPattern, ref now, ref max);
                        succeed = true;
                    }
                    break;
            }

            if (succeed)
            {
                // 0xFA00 is Off, 0xFA01 to 0xFA03 are levels 1 to 3, and 0xFAFF is Always On; any
                // other reading, or an unsupported monitor, leaves "Error".
                switch (now)
                {
                    case 0xfa00:
                        returnValue = "Off";
                        break;
                    case 0xfa01:
                        returnValue = "Level1";
                        break;
                    case 0xfa02:
                        returnValue = "Level2";
                        break;
                    case 0xfa03:
                        returnValue = "Level3";
                        break;
                    case 0xfaff:
                        returnValue = "Always On";
                        break;
                    default: // set Error.
                        break;
                }
            }
        }
        #endregion

        #region "writeprivacy"
        public int writeprivacy(int monitorIndex, string param)
        {
            // Returns -1 for an unknown argument, 1 when every attempted write succeeded, and 0
            // otherwise, which includes a single monitor without EA.
            int result = 0;

            try
            {
                int value = 0;

                // On writes 0xFA01, Off 0xFA00 and Locked 0xFAFF, the same values that ReadPrivacy
                // decodes as Level1, Off and Always On.
                if ("On".IsEquals(param))
                {
                    value = 0xfa01;
                }
                else if ("Off".IsEquals(param))
                {
                    value = 0xfa00;
                }
                else if ("Locked".IsEquals(param))
                {
                    value = 0xfaff;
                }
                else
                {
                    return -1;
                }

                MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance()?.MonitorInfos;
                if (infos != null)
                {
                    if (monitorIndex >= 0)
                    {
                        MonitorInfo info = infos[monitorIndex];

                        if (info != null)
                        {
                            if (info.CapsDataMap.ContainsKey("EA"))
                            {
                                result = SetVCP(info, VcpTypes.TestPattern, value) ? 1 : 0;
                            }
                        }
                    }
                    else
                    {
                        result = 1;
                        foreach (MonitorInfo info in infos)
                        {
                            if (info != null)
                            {
                                if (info.CapsDataMap.ContainsKey("EA"))
                                {
                                    bool succeed = SetVCP(info, VcpTypes.TestPattern, value);
                                    // Once a write fails, the result stays 0; later successes do
                                    // not restore it. Monitors without EA are skipped and leave it
                                    // unchanged.
                                    if (result != 0)
                                    {
                                        result = succeed ? 1 : 0;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Debug, String.Format("{0} {1} exception, e = {2}", this.GetType().Name, MethodBase.GetCurrentMethod().Name, e.Message));
            }

            return result;
        }

        #endregion

        public string ReadFirmwareVersion(int monitorIndex)
        {
            // Returns empty text when no list exists; otherwise the firmware text comes from
            // DiagnosticReport.getFW for the indexed monitor.
            if (ClassMonitorControllerBase.GetInstance().MonitorInfos == null)
                return "";

            MonitorInfo info = ClassMonitorControllerBase.GetInstance().MonitorInfos[monitorIndex];

            DiagnosticReport DR = new DiagnosticReport();

            return DR.getFW(info);
        }

        #region Write_volume
        public bool writevolume(int monitorIndex, string param)
        {
            int value = 0;

            // Mute writes 0xFF. Other text must parse as a decimal integer and is written as
            // given, with no range check here.
            if ("Mute".IsEquals(param))
            {
                value = 0xff;
            }
            else
            {
                if (!int.TryParse(param, out value))
                {
                    return false;
                }
            }

            MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance().MonitorInfos;
            return SetVCP(infos, monitorIndex, VcpTypes.SpeakerVolume, value);
        }
        #endregion

        #region Read_volume
        public void readvolume(int monitorIndex, ref int returnValue)
        {
            MonitorInfo info = ClassMonitorControllerBase.GetInstance().MonitorInfos[monitorIndex];
            int max = 0;
            // Reads straight into returnValue; the read result is not returned to the caller.
            GetVCP(info, VcpTypes.SpeakerVolume, ref returnValue, ref max);
        }
        #endregion

        #region Read_orientation
        public void readorientation(int monitorIndex, ref int returnValue)
        {
            MonitorInfo info = ClassMonitorControllerBase.GetInstance().MonitorInfos[monitorIndex];

            // The AA capability decides the source: read-only monitors report the Windows rotation
            // of their display path, read-write ones report the monitor's own orientation code,
            // and unsupported ones give -1.
            VCPAACapability capability = MISCLibrary.GetVCPAACapability(info);
            switch (capability)
            {
                case VCPAACapability.ReadOnly:
                    DisplayConfigStructure.DisplayConfigRotation rotationValue = ReadOSOrientation(info);
                    // A rotation outside these cases leaves returnValue as the caller passed it.
                    switch (rotationValue)
                    {
                        case DisplayConfigStructure.DisplayConfigRotation.Zero:
                        case DisplayConfigStructure.DisplayConfigRotation.Identity:
                            returnValue = 0;
                            break;
                        case DisplayConfigStructure.DisplayConfigRotation.Rotate90:
                            returnValue = 90;
                            break;
                        case DisplayConfigStructure.DisplayConfigRotation.Rotate270:
                            returnValue = 270;
                            break;
                        case DisplayConfigStructure.DisplayConfigRotation.Rotate180:
                            returnValue = 180;
                            break;
                    }
                    break;
                case VCPAACapability.ReadWrite:
                    // Holds VCPSetAndVerifyService.Lock so that this read does not interleave with
                    // orientation writes made through that service, as RotateOSD does.
                    lock (VCPSetAndVerifyService.Lock)
                    {
                        returnValue = -1;
                        int now = 0;
                        int max = 0;
                        if (GetVCP(info, VcpTypes.OrientationDefault, ref now, ref max))
                        {
                            // Maps 1 to 0, 2 to 90, 3 to 180 and 4 to 270; other codes, and failed
                            // reads, give -1.
                            switch (now)
                            {
                                case 0x01:
                                    returnValue = 0;
                                    break;
                                case 0x02:
                                    returnValue = 90;
                                    break;
                                case 0x03:
                                    returnValue = 180;
                                    break;
                                case 0x04:
                                    returnValue = 270;
                                    break;
                                default:
                                    returnValue = -1;
                                    break;
                            }
                        }
                    }
                    break;
                case VCPAACapability.NotSupport:
                    returnValue = -1;
                    break;
            }
        }

        public int ReadOSOrientationDegree(int monitorIndex)
        {
            MonitorInfo info = ClassMonitorControllerBase.GetInstance().MonitorInfos[monitorIndex];

            int UIndex = 0;

            DisplayConfigStructure.DisplayConfigRotation rotationValue = ReadOSOrientation(info);
            // Identity and Zero both count as 0 degrees; any other rotation value leaves the
            // starting 0.
            switch (rotationValue)
            {
                case DisplayConfigStructure.DisplayConfigRotation.Zero:
                case DisplayConfigStructure.DisplayConfigRotation.Identity:
                    UIndex = 0;
                    break;
                case DisplayConfigStructure.DisplayConfigRotation.Rotate90:
                    UIndex = 90;
                    break;
                case DisplayConfigStructure.DisplayConfigRotation.Rotate270:
                    UIndex = 270;
                    break;
                case DisplayConfigStructure.DisplayConfigRotation.Rotate180:
                    UIndex = 180;
                    break;
            }

            return UIndex;
        }

        public DisplayConfigStructure.DisplayConfigRotation ReadOSOrientation(MonitorInfo info)
        {
            DisplayConfigStructure.DisplayConfigRotation returnValue = DisplayConfigStructure.DisplayConfigRotation.Zero;

            string edid = info.edid;
            // The product code from the cached EDID is parsed as hex and later compared with the
            // code Windows reports for each target.
            int productCodeInfo = int.Parse(new ClassEdidParser().GetProductCode(edid), System.Globalization.NumberStyles.HexNumber);

            int numPathArrayElements = 0;
            int numModeInfoArrayElements = 0;

            // Buffer sizes are requested for all paths, but the query fetches active paths only.
            // QueryDisplayConfig overwrites numPathArrayElements with the count it filled, so the
            // loop below walks only those.
            if (NativeMethods.GetDisplayConfigBufferSizes(DisplayConfigStructure.QueryDisplayFlags.AllPaths, out numPathArrayElements, out numModeInfoArrayElements) == DisplayConfigStructure.StatusCode.Success)
            {
                DisplayConfigStructure.DisplayConfigPathInfo[] pathInfoArray = new DisplayConfigStructure.DisplayConfigPathInfo[numPathArrayElements];
                DisplayConfigStructure.DisplayConfigModeInfo[] modeInfoArray = new DisplayConfigStructure.DisplayConfigModeInfo[numModeInfoArrayElements];

                // Get active path and mode (pathInfoArray and modeInfoArray array indexes should be active in same element)
                DisplayConfigStructure.StatusCode status = NativeMethods.QueryDisplayConfig(DisplayConfigStructure.QueryDisplayFlags.OnlyActivePaths,
                                                                    ref numPathArrayElements,
                                                                    pathInfoArray,
                                                                    ref numModeInfoArrayElements,
                                                                    modeInfoArray,
                                                                    IntPtr.Zero);
                if (status == DisplayConfigStructure.StatusCode.Success)
                {
                    int i = 0;
                    for (i = 0; i < numPathArrayElements; i++)
                    {
                        DisplayConfigStructure.LUID adapterId = pathInfoArray[i].targetInfo.adapterId;
                        uint id = pathInfoArray[i].targetInfo.id;

                        NativeStructures.DISPLAYCONFIG_TARGET_DEVICE_NAME deviceName = new NativeStructures.DISPLAYCONFIG_TARGET_DEVICE_NAME();
                        deviceName.header.size = (uint)Marshal.SizeOf(typeof(NativeStructures.DISPLAYCONFIG_TARGET_DEVICE_NAME));
                        deviceName.header.adapterId = adapterId;
                        deviceName.header.id = id;
                        deviceName.header.type = NativeStructures.DISPLAYCONFIG_DEVICE_INFO_TYPE.DISPLAYCONFIG_DEVICE_INFO_GET_TARGET_NAME;
                        status = NativeMethods.DisplayConfigGetDeviceInfo(ref deviceName);

                        if (status == DisplayConfigStructure.StatusCode.Success)
                        {
                            string monitorFriendlyDeviceName = deviceName.monitorFriendlyDeviceName;
                            int productCodeId = deviceName.edidProductCodeId;

                            // A path belongs to this monitor only if its friendly name contains
                            // info.name, the product codes agree, and the path's source device
                            // name equals info.deviceName; the last test tells apart two identical
                            // monitors on different outputs.
                            if (monitorFriendlyDeviceName.Contains(info.name) &&
                                productCodeInfo == productCodeId &&
                                MISCLibrary.getDisplayConfigSourceDeviceName(pathInfoArray[i], out string deviceNameFromAPI) &&
                                deviceNameFromAPI.IsEquals(info.deviceName))
                            {
                                break;
                            }
                            else
                            {
                            }
                        }
                        else
                        {
                        }
                    }

                    // No path matched, so the default Zero rotation is returned.
                    if (i >= numPathArrayElements)
                    {
                        return returnValue;
                    }


                    returnValue = pathInfoArray[i].targetInfo.rotation;
                }
            }

            return returnValue;
        }

        public bool GetDisplayConfigPathInfo(string modelName, string edid, ref DisplayConfigStructure.DisplayConfigPathInfo pathInfo)
        {
            int productCodeInfo = int.Parse(new ClassEdidParser().GetProductCode(edid), System.Globalization.NumberStyles.HexNumber);

            if (NativeMethods.GetDisplayConfigBufferSizes(DisplayConfigStructure.QueryDisplayFlags.AllPaths, out int numPathArrayElements, out int numModeInfoArrayElements) == DisplayConfigStructure.StatusCode.Success)
            {
                DisplayConfigStructure.DisplayConfigPathInfo[] pathInfoArray = new DisplayConfigStructure.DisplayConfigPathInfo[numPathArrayElements];
                DisplayConfigStructure.DisplayConfigModeInfo[] modeInfoArray = new DisplayConfigStructure.DisplayConfigModeInfo[numModeInfoArrayElements];

                DisplayConfigStructure.StatusCode status = NativeMethods.QueryDisplayConfig(DisplayConfigStructure.QueryDisplayFlags.OnlyActivePaths,
                                                                    ref numPathArrayElements,
                                                                    pathInfoArray,
                                                                    ref numModeInfoArrayElements,
                                                                    modeInfoArray,
                                                                    IntPtr.Zero);
                if (status == DisplayConfigStructure.StatusCode.Success)
                {
                    int i = 0;
                    for (i = 0; i < numPathArrayElements; i++)
                    {
                        DisplayConfigStructure.LUID adapterId = pathInfoArray[i].targetInfo.adapterId;
                        uint id = pathInfoArray[i].targetInfo.id;

                        NativeStructures.DISPLAYCONFIG_TARGET_DEVICE_NAME deviceName = new NativeStructures.DISPLAYCONFIG_TARGET_DEVICE_NAME();
                        deviceName.header.size = (uint)Marshal.SizeOf(typeof(NativeStructures.DISPLAYCONFIG_TARGET_DEVICE_NAME));
                        deviceName.header.adapterId = adapterId;
                        deviceName.header.id = id;
                        deviceName.header.type = NativeStructures.DISPLAYCONFIG_DEVICE_INFO_TYPE.DISPLAYCONFIG_DEVICE_INFO_GET_TARGET_NAME;
                        status = NativeMethods.DisplayConfigGetDeviceInfo(ref deviceName);

                        if (status == DisplayConfigStructure.StatusCode.Success)
                        {
                            string monitorFriendlyDeviceName = deviceName.monitorFriendlyDeviceName;
                            int productCodeId = deviceName.edidProductCodeId;

                            // The match uses the product code alone, so with two monitors of the
                            // same model the first active path wins. pathInfo is written only on a
                            // match.
                            if (productCodeId == productCodeInfo)
                            {
                                pathInfo = pathInfoArray[i];
                                return true;
                            }
                        }
                        else
                        {
                        }
                    }

                    if (i >= numPathArrayElements)
                    {
                    }
                }
            }

            return false;
        }

        public bool WriteWindowsOrientation(MonitorInfo info, int degree)
        {
            int data = 1;
            // Degrees become the 1..4 codes that RotateScreen expects, and any other degree
            // returns false. Only the Windows rotation changes here, and RotateScreen's result is
            // not passed on.
            switch (degree)
            {
                case 0:     data = 1; break;
                case 90:    data = 2; break;
                case 180:   data = 3; break;
                case 270:   data = 4; break;
                default:    return false;
            }

            RotateScreen(info, data);

            return true;
        }

        public bool writeorientation(int monitorIndex, int degree, bool bIsForceRotateWindows = false)
        {
            int data = 1;
            switch (degree)
            {
                case 0:     data = 1; break;
                case 90:    data = 2; break;
                case 180:   data = 3; break;
                case 270:   data = 4; break;
                default:    return false;
            }

            MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance().MonitorInfos;
            // Rotate also turns the monitor OSD and first clears the lock-after-import flag. Its
            // result is not passed on, so any accepted degree returns true.
            Rotate(infos, monitorIndex, data);

            return true;
        }

        #endregion

        public void ReadMonitorActiveHours(int monitorIndex, ref int returnValue)
        {
            MonitorInfo info = ClassMonitorControllerBase.GetInstance().MonitorInfos[monitorIndex];
            int max = 0;
            // Reads the active-hours counter into returnValue; the read result is not checked.
            GetVCP(info, VcpTypes.MonitorActiveHours, ref returnValue, ref max);
        }

        #region Manufacturer Extensions
        /// <summary>
        /// [english: Write the current color preset to a new one
        /// For example: ddm.exe -jWriteColorPreset:movie -p / dev / null -f test.log]
        /// </summary>
        public bool WriteColorPreset(int monitorIndex, string presetName)
        {
            bool succeed = false;

            try
            {
                // int.MinValue marks "no table matched"; the table values are bytes, so a real
                // match can never equal it.
                int value = int.MinValue;
                VcpTypes vcp = VcpTypes.None;
                string presetNameFinal = presetName.ToLower();

                // First resolves a CLI nickname to the internal preset name through
                // Cli_PresetName_HardCode; a name that is not a nickname is used as typed,
                // lowercased.
                foreach (KeyValuePair<string, string> pair in ColorPresetModeStruct.Cli_PresetName_HardCode)
                {
                    string nickname = pair.Key;
                    if (presetName.ToLower().Equals(nickname.ToLower()))
                    {
                        presetNameFinal = pair.Value.ToLower();
                        break;
                    }
                }

                // The name is searched in the DC table, then F0, then 14. The first table that has
                // it decides both the VCP code and the value, so a name present in two tables
                // always goes to the earlier one.
                foreach (KeyValuePair<string, byte> pair in ColorPresetModeStruct.VCPDC)
                {
                    string preset_key = pair.Key.ToLower();
                    if (preset_key.Equals(presetNameFinal))
                    {
                        value = pair.Value;
                        vcp = VcpTypes.ColorSpaceDC;
                        break;
                    }
                }

                if (value == int.MinValue)
                {
                    foreach (KeyValuePair<string, byte> pair in ColorPresetModeStruct.VCPF0)
                    {
                        string preset_key = pair.Key.ToLower();
                        if (preset_key.Equals(presetNameFinal))
                        {
                            value = pair.Value;
                            vcp = VcpTypes.ColorSpaceF0;
                            break;
                        }
                    }
                }

                if (value == int.MinValue)
                {
                    foreach (KeyValuePair<string, byte> pair in ColorPresetModeStruct.VCP14)
                    {
                        string preset_key = pair.Key.ToLower();
                        if (preset_key.Equals(presetNameFinal))
                        {
                            value = pair.Value;
                            vcp = VcpTypes.ColorSpace14;
                            break;
                        }
                    }
                }

                if (value != int.MinValue)
                {
                    MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance()?.MonitorInfos;
                    if (infos != null)
                    {
                        if (monitorIndex >= 0)
                        {
                            // Before writing, ProcessPreset checks that the preset's E2 code
                            // appears in the monitor's E2 capability list. A monitor without an E2
                            // entry makes the indexer throw, and the catch leaves the result
                            // false.
                            if (ProcessPreset(presetNameFinal, infos[monitorIndex].CapsDataMap["E2"]))
                            {
                                MonitorInfo info = infos[monitorIndex];

                                // When GetMonitorDolbyStatus reports true, the preset is refused
                                // and false is returned without writing.
                                if (MISCLibrary.GetMonitorDolbyStatus(info))
                                    return false;

                                succeed = SetVCP(info, vcp, value);
                                // Updates the cached preset and sends the UI and color-page
                                // notifications for this monitor.
                                ProcessSuccesededPresset(infos[monitorIndex], presetNameFinal, vcp, value);

                                // When this monitor is the ALS sync primary and ALS is on, the
                                // matching E2 preset value is pushed to the other ALS monitors.
                                if (MISCLibrary.IsALSSupport(info) && MISCLibrary.IsPrimaryMonitorForSync(info) && MISCLibrary.IsALSOn(info))
                                {
                                    int colorpreset = MISCLibrary.GetVCPE2ValueBy14DCF0(info, presetName);
                                    MISCLibrary.SyncColorPreset2AllALSMonitors(info, colorpreset, out List<int> succeed_monitors);
                                }

                                // With the display matrix enabled and this monitor in a matrix,
                                // the same code and value are copied to the other matrix monitors.
                                if (DDMUserSettings.isDisplayMatrixEnable() && MISCLibrary.CheckMatrixEnable(monitorIndex, infos[monitorIndex].MatrixControlID))
                                {
                                    MISCLibrary.SyncColor2AllMatrixMonitors(infos, value, monitorIndex, vcp);
                                }
                            }
                            else
                            {
                                succeed = false;
                                Logger.LogLine(LogLevel.Official, infos[monitorIndex].name + " " + presetName + " = Invalid command");
                            }
                        }
                        else
                        {
                            // In the all-monitors case, any monitor that lacks the preset or
                            // reports that status turns the result false, but the others are still
                            // written; ALS and matrix sync do not run on this path.
                            succeed = true;
                            foreach (MonitorInfo info in infos)
                            {
                                if (ProcessPreset(presetNameFinal, info.CapsDataMap["E2"]))
                                {
                                    if (MISCLibrary.GetMonitorDolbyStatus(info))
                                    {
                                        succeed = false;
                                    }
                                    else
                                    {
                                        succeed &= SetVCP(info, vcp, value);
                                        ProcessSuccesededPresset(info, presetNameFinal, vcp, value);
                                    }
                                }
                                else
                                {
                                    succeed = false;
                                    Logger.LogLine(LogLevel.Official, info.name + " " + presetName + " = Invalid command");
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Debug, String.Format("{0} {1} exception, e = {2}", this.GetType().Name, MethodBase.GetCurrentMethod().Name, e.Message));
            }

            return succeed;
        }

        public bool WriteColorPreset(MonitorInfo info, string presetName)
        {
            bool succeed = false;

            try
            {
                int value = int.MinValue;
                VcpTypes vcp = VcpTypes.None;
                string presetNameFinal = presetName.ToLower();

                foreach (KeyValuePair<string, string> pair in ColorPresetModeStruct.Cli_PresetName_HardCode)
                {
                    string nickname = pair.Key;
                    if (presetName.ToLower().Equals(nickname.ToLower()))
                    {
                        presetNameFinal = pair.Value.ToLower();
                        break;
                    }
                }

                foreach (KeyValuePair<string, byte> pair in ColorPresetModeStruct.VCPDC)
                {
                    string preset_key = pair.Key.ToLower();
                    if (preset_key.Equals(presetNameFinal))
                    {
                        value = pair.Value;
                        vcp = VcpTypes.ColorSpaceDC;
                        break;
                    }
                }

                if (value == int.MinValue)
                {
                    foreach (KeyValuePair<string, byte> pair in ColorPresetModeStruct.VCPF0)
                    {
                        string preset_key = pair.Key.ToLower();
                        if (preset_key.Equals(presetNameFinal))
                        {
                            value = pair.Value;
                            vcp = VcpTypes.ColorSpaceF0;
                            break;
                        }
                    }
                }

                if (value == int.MinValue)
                {
                    foreach (KeyValuePair<string, byte> pair in ColorPresetModeStruct.VCP14)
                    {
                        string preset_key = pair.Key.ToLower();
                        if (preset_key.Equals(presetNameFinal))
                        {
                            value = pair.Value;
                            vcp = VcpTypes.ColorSpace14;
                            break;
                        }
                    }
                }

                if (value != int.MinValue)
                {
                    MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance()?.MonitorInfos;
                    if (infos != null)
                    {
                        // Here a null info means every monitor. Unlike the index overload, this
                        // one makes no GetMonitorDolbyStatus check and runs no ALS or matrix sync.
                        if (info == null)
                        {
                            succeed = true;
                            foreach (MonitorInfo tmp in infos)
                            {
                                if (ProcessPreset(presetNameFinal, tmp.CapsDataMap["E2"]))
                                {
                                    succeed &= SetVCP(tmp, vcp, value);
                                    ProcessSuccesededPresset(tmp, presetNameFinal, vcp, value);
                                }
                                else
                                {
                                    succeed = false;
                                    Logger.LogLine(LogLevel.Official, tmp.name + " " + presetName + " = Invalid command");
                                }
                            }
                        }
                        else
                        {
                            if (ProcessPreset(presetNameFinal, info.CapsDataMap["E2"]))
                            {
                                succeed = SetVCP(info, vcp, value);
                                ProcessSuccesededPresset(info, presetNameFinal, vcp, value);
                            }
                            else
                            {
                                succeed = false;
                                Logger.LogLine(LogLevel.Official, info.name + " " + presetName + " = Invalid command");
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Debug, String.Format("{0} {1} exception, e = {2}", this.GetType().Name, MethodBase.GetCurrentMethod().Name, e.Message));
            }

            return succeed;
        }

        private bool ProcessPreset(string presetName, List<string> lstPresetModepe)
        {
            if (lstPresetModepe == null || lstPresetModepe.Count == 0)
                return false;

            presetName = presetName.ToLower();
            int colorValue = -1;

            // Finds the E2 code whose name matches. FirstOrDefault yields a default pair with key
            // 0 when nothing matches, so 0 is ambiguous; only "standard" is accepted as a real
            // code 0.
            int temp_colorValue = ColorPresetModeStruct.VCPE2.FirstOrDefault(f => f.Value.ToLower() == presetName).Key;
            if (temp_colorValue == 0 && presetName != "standard")
            {
                // Otherwise the hard-coded table is tried, and its 0 result is likewise taken only
                // for "native". A name found in neither table leaves colorValue at -1, so the
                // check fails.
                int hardcode_value = ColorPresetModeStruct.VCPE2_HardCode.FirstOrDefault(f => f.Key.ToLower() == presetName).Value;
                if (hardcode_value != 0 || presetName == "native")
                {
                    colorValue = hardcode_value;
                }
            }
            else
            {
                colorValue = temp_colorValue;
            }

            if (colorValue > -1)
            {
                // The code is written as two uppercase hex digits to match the capability list
                // entries, so 11 becomes "0B".
                string hexdata = colorValue.ToString("X2");
                if (lstPresetModepe.Contains(hexdata))
                    return true;
            }

            return false;
        }

        private void ProcessSuccesededPresset(MonitorInfo info, string presetName, VcpTypes vcp, int data)
        {
            // Stores the E2 equivalent of the DC/F0/14 preset in the cached color info, so that
            // later reads of PresetMode from the cache see the new preset, then tells the WPF UI
            // and the color page.
            int presetmodepev2 = MISCLibrary.GetVCPE2ValueBy14DCF0(info, presetName);

            info.ColorInfos.PresetMode = presetmodepev2;

            ClassMessage.sendMessage2WPF(TargetJob.OnVcpStatusChange, (byte)vcp, data, info);
            MISCLibrary.SendColorPresetChangeEventToPage();
        }
        #endregion

        #region Manufacturer Extensions - Bug Fixing
        public void ReadColorPreset(int monitorIndex, ref string returnMsg)
        {
            MonitorInfo info = ClassMonitorControllerBase.GetInstance().MonitorInfos[monitorIndex];
            // The index is not checked; a null entry returns with returnMsg unchanged.
            if (info == null) return;

            int now = 0, max = 0;
            GetVCP(info, VcpTypes.PresetMode, ref now, ref max);
            // Code 0x14 is reported as Custom. Other codes are named from VCPE2 and then adjusted
            // per model name by CheckSpecialCase.
            switch (now)
            {
                case 0x14: // Custom 
                    returnMsg = "Custom";
                    break;
                default:
                    returnMsg = ColorPresetModeStruct.VCPE2[now];

                    ColorPresetModeStruct.CheckSpecialCase(info.name, ref returnMsg, null);
                    break;
            }
        }
        #endregion

        #region OPCodesReturn()
        public void ReadSupportedControls(int monitorIndex, ref string returnMsg)
        {
            MonitorInfo info = ClassMonitorControllerBase.GetInstance().MonitorInfos[monitorIndex];
            // Returns the opcode list from the cached capability map, joined by commas.
            returnMsg = getOPcode(info);
        }

        public bool ReadCapabilities(int monitorIndex, ref string returnMsg)
        {
            MonitorInfo info = ClassMonitorControllerBase.GetInstance().MonitorInfos[monitorIndex];
            // Nothing is read again: the cached capability string is returned with " (cached)"
            // appended, and the result is always true.
            returnMsg = info.CapabilityString + " (cached)";
            return true;
        }
        #endregion

        #region Write_Contrast
        public bool WriteContrastLevel(int monitorIndex, int value)
        {
            bool succeed = false;

            try
            {
                MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance()?.MonitorInfos;
                if (infos != null)
                {
                   
                    if (monitorIndex >= 0)
                    {
                        MonitorInfo info = infos[monitorIndex];
                        succeed = SetVCP(info, VcpTypes.Contrast, value);

                        // ALS and matrix sync run only for a single index, copying the same
                        // contrast value to the other monitors in the group.
                        if (MISCLibrary.IsALSSupport(info) && MISCLibrary.IsPrimaryMonitorForSync(info) && MISCLibrary.IsALSOn(info))
                        {
                            MISCLibrary.SyncContrast2AllALSMonitors(info, value);
                        }

                        if (DDMUserSettings.isDisplayMatrixEnable() && MISCLibrary.CheckMatrixEnable(monitorIndex, infos[monitorIndex].MatrixControlID))
                        {
                            MISCLibrary.Sync2AllMatrixMonitors(infos, value, monitorIndex, VcpTypes.Contrast);
                        }
                    }
                    else
                    {
                        succeed = true;
                        foreach (MonitorInfo info in infos)
                        {
                            succeed &= SetVCP(info, VcpTypes.Contrast, value);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Debug, String.Format("{0} {1} exception, e = {2}", this.GetType().Name, MethodBase.GetCurrentMethod().Name, e.Message));
            }

            return succeed;
        }

        public bool ReadContrastLevel(int monitorIndex, ref int returnValue)
        {
            MonitorInfo info = ClassMonitorControllerBase.GetInstance().MonitorInfos[monitorIndex];
            int max = 0;
            GetVCP(info, VcpTypes.Contrast, ref returnValue, ref max);
            return true;
        }

        #endregion Write_Contrast

        #region Write_brightness
        public bool writebrightnesslevel(int monitorIndex, int value)
        {
            bool succeed = false;

            try
            {
                MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance()?.MonitorInfos;
                if (infos != null)
                {
                    if (monitorIndex >= 0)
                    {
                        MonitorInfo info = infos[monitorIndex];

                        // UP series monitors use their own brightness scale, so the percentage is
                        // converted first; the converted value is also what ALS and matrix sync
                        // receive.
                        value = ProcessUPSeriesBrightness(info, value);

                        succeed = SetVCP(info, VcpTypes.Brightness, value);

                        if (MISCLibrary.IsALSSupport(info) && MISCLibrary.IsPrimaryMonitorForSync(info) && MISCLibrary.IsALSOn(info))
                        {
                            MISCLibrary.SyncBrightness2AllALSMonitors(info, value);
                        }

                        if (DDMUserSettings.isDisplayMatrixEnable() && MISCLibrary.CheckMatrixEnable(monitorIndex, infos[monitorIndex].MatrixControlID))
                        {
                            MISCLibrary.Sync2AllMatrixMonitors(infos, value, monitorIndex, VcpTypes.Brightness);
                        }
                    }
                    else
                    {
                        succeed = true;
                        foreach (MonitorInfo info in infos)
                        {
                            // In the all case, each monitor gets its own conversion, since each
                            // may report a different max.
                            int tempValue = ProcessUPSeriesBrightness(info, value);

                            succeed &= SetVCP(info, VcpTypes.Brightness, tempValue);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Debug, String.Format("{0} {1} exception, e = {2}", this.GetType().Name, MethodBase.GetCurrentMethod().Name, e.Message));
            }

            return succeed;
        }


        /// <summary>
        /// Turns a 0..100 value into the UP series raw scale: values at or below 4500/max become
        /// 45, others scale as max*value/100. With max 255, 4500/255 is 17, so 10 becomes 45 and 50
        /// becomes 127. Non-UP monitors and failed reads keep the value as given.
        /// </summary>
        private int ProcessUPSeriesBrightness(MonitorInfo info, int oldValue)
        {
            int newValue = oldValue;

            bool bIsUPSeries = MonitorCategoryTable.IsUPSeries(info.name);

            // UP series monitors have special requirement of brightness.
            if (bIsUPSeries)
            {
                int now = 0, max = 0;
                if (GetVCP(info, VcpTypes.Brightness, ref now, ref max))
                {
                    int point4500 = 4500 / max;
                    if (oldValue <= point4500)
                        newValue = 45;
                    else
                        newValue = max * oldValue / 100;
                }
            }

            Logger.LogLine(LogLevel.Official, String.Format("{0} {1}, bIsUPSeries={2}, oldValue={3}, newValue={4}" ,GetType().Name,
                                                                                           MethodBase.GetCurrentMethod().Name,
                                                                                           bIsUPSeries, 
                                                                                           oldValue, 
                                                                                           newValue));

            return newValue;
        }

        /// <summary>
        /// Inverse of the write conversion, used for reads: a raw 45 maps back to 4500/max and
        /// other raw values to a percentage. With max 255, raw 127 gives 49 and raw 45 gives 17. A
        /// max of 0 returns -1 before any division, for every monitor.
        /// </summary>
        private int ProcessUPSeriesBrightness(MonitorInfo info, int nowValue, int maxValue)
        {
            if (maxValue == 0)
                return -1;

            int newValue = nowValue;

            int point4500 = 4500 / maxValue;


            bool bIsUPSeries = MonitorCategoryTable.IsUPSeries(info.name);

            // UP series monitors have special requirement of brightness.
            if (bIsUPSeries)
            {
                if (nowValue == 45)
                    newValue = point4500;
                else
                    newValue = nowValue * 100 / maxValue;
            }

            Logger.LogLine(LogLevel.Official, String.Format("{0} {1}, bIsUPSeries={2}, oldValue={3}, newValue={4}", GetType().Name,
                                                                                           MethodBase.GetCurrentMethod().Name,
                                                                                           bIsUPSeries,
                                                                                           nowValue,
                                                                                           newValue));

            return newValue;
        }

        public bool ReadBrightnessLevel(int monitorIndex, ref int returnValue)
        {
            MonitorInfo info = ClassMonitorControllerBase.GetInstance().MonitorInfos[monitorIndex];
            int now = 0, max = 0;
            bool succeed = GetVCP(info, VcpTypes.Brightness, ref now, ref max);

            // The raw reading is converted back for UP series monitors; a max of 0 turns into -1,
            // while the return value carries the read result.
            returnValue = ProcessUPSeriesBrightness(info, now, max);

            return succeed;
        }

        #endregion

        #region debug
        /// <summary>
        /// [english:
        ///  ddm.exe -jDEBUG -p / dev / null -f test.log]
        /// </summary>
        public void DebugWrite(int indTemp, int addr, int value)
        {
            MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance().MonitorInfos;
            // Writes the address and then the value, both to the backlight-level code, as two
            // separate writes with no pause between them.
            SetVCP(infos, indTemp, VcpTypes.BackLightLevel, addr);

            SetVCP(infos, indTemp, VcpTypes.BackLightLevel, value);
        }

        public void DebugRead(int indTemp, int address, ref int returnValue)
        {
            MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance().MonitorInfos;
            SetVCP(infos, indTemp, VcpTypes.BackLightLevel, address);

            // Waits three seconds after writing the address before reading the result back from
            // the same code.
            Thread.Sleep(3000);

            int max = 0;
            GetVCP(infos, indTemp, VcpTypes.BackLightLevel, ref returnValue, ref max);
        }
        #endregion debug




        /// <summary>
        /// [english:
        /// Record and save the instruction of CLI command line
        /// example: ddm / ddm.exe -jLOG: log.txt -p / dev / null -f test.log]
        /// </summary>
        /// <param name="path"></param>
        public void Log(string path)
        {
            // The raw path is kept for CheckLogWriteStreamAndWrite and saved to the registry
            // before filtering; the file is created here only if it does not exist and the path is
            // not a symbolic link.
            log_path = path;

            WriteCLILogPathToRegistry(path); 

            path = Validator.PathFilter(path);
            // Check whether the file exists
            if (!File.Exists(path) && !MISCLibrary.IsSymbolic(path, true))
            {
                FileStream fs1 = File.Create(Validator.PathFilter(path));
                fs1.Close();
            }
            log_start = true;
            // The header becomes the first entry, written through the same open-write-close path
            // as every later line.
            CheckLogWriteStreamAndWrite("Contoso Display Management Console", false);
        }



        public static unsafe DisplayConfigStructure.StatusCode ReconnectDisplays(string name, DEVMODE mode)
        {
            // According to the parameters of ChangeDisplaySettingsEx, remark the location of the current passed display
            DisplayConfigStructure.StatusCode lResult;
            // Three display calls run in order. Each overwrites lResult, so only the status of
            // SetDisplayConfig is returned and the two earlier statuses are not reported.
            lResult = NativeMethods.ChangeDisplaySettingsEx(name, ref mode, IntPtr.Zero, DisplayConfigStructure.ChangeDisplaySettings.NEED_RESTART | DisplayConfigStructure.ChangeDisplaySettings.WILL_NEED_RESTART, IntPtr.Zero);

            DEVMODE defaultMode = new DEVMODE();

            lResult = NativeMethods.ChangeDisplaySettingsEx(null, ref defaultMode, IntPtr.Zero, 0, IntPtr.Zero);
            lResult = NativeMethods.SetDisplayConfig(0, null, 0, null, DisplayConfigStructure.SdcFlags.UseSuppliedDisplayConfig | DisplayConfigStructure.SdcFlags.Apply | DisplayConfigStructure.SdcFlags.AllowChanges);


            return lResult;
        }


        public void ReScan()
        {
            // Takes the token before the rescan so that ConnMonitor gets one tied to this
            // instance's source; initialMonitor runs first and ConnMonitor second.
            token = source.Token;
            ClassMonitorControllerBase.GetInstance()?.initialMonitor();
            ClassMonitorControllerBase.GetInstance()?.ConnMonitor(token);
        }




        public bool SaveDiagnosticReport(string diagnosticPath)
        {
            // Rejects paths with invalid characters and symbolic links. With no monitors the
            // report is skipped, and the method still returns true.
            bool succeed = !FileUtils.IsFilePathContainsInvalidChar(diagnosticPath);
            if (!succeed)
                return false;

            if (MISCLibrary.IsSymbolic(diagnosticPath, true))
                return false;

            MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance()?.MonitorInfos;

            if (infos != null && infos.Length != 0)
            {
                DiagnosticReport DR = new DiagnosticReport();

                succeed = DR.saveDiagnosticreport(infos, diagnosticPath, "SaveDiagnosticReport");
            }

            // The diagnostic file is then cut to its last 50000 lines by CheckLogFileSize.
            CheckLogFileSize(diagnosticPath);

            return succeed;
        }





        public void AssetReport(string path)
        {
            // Check the parameters passed in. If not, don't do it
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            if (MISCLibrary.IsSymbolic(path, true))
                return;

            // Any existing file is removed and an empty one created, so the report always starts
            // fresh; a symbolic link is refused before that.
            File.Delete(path);

            // Determine whether the log file exists
            if (!File.Exists(path))
            {
                FileStream fs1 = File.Create(path);
                fs1.Close();
            }

            // The writer is closed in finally, both on the early return and after an exception.
            // Exceptions are swallowed, so a failure part way leaves a partial report.
            StreamWriter sw = new StreamWriter(path);

            try
            {
                NativeStructures.DISPLAY_DEVICE[] deviceList = ClassMonitorControllerBase.GetInstance()?.DeviceList?.ToArray();
                DEVMODE[] ALLScreens = ClassMonitorControllerBase.ALLScreens?.ToArray();
                MonitorInfo[] minfo = ClassMonitorControllerBase.GetInstance()?.MonitorInfos;
                ClassMonitorControllerBase.MonitorInfoEx[] MonitorHandle_info = ClassMonitorControllerBase.GetInstance()?.MonitorHandle_info?.ToArray();
                IntPtr[] DeviceHandleArr = ClassMonitorControllerBase.GetInstance()?.monitorList?.ToArray();
                string[] MonitorsEdidList = ClassMonitorControllerBase.GetInstance()?.MonitorsEdidList?.ToArray();
                string[] _MVID_Serial = ClassMonitorControllerBase.GetInstance()?.Monitors_MV_Serial?.ToArray();


                // All seven controller lists must exist; otherwise the file is left empty.
                if (deviceList == null || ALLScreens == null || minfo == null || MonitorHandle_info == null || DeviceHandleArr == null || _MVID_Serial == null || MonitorsEdidList == null)
                {
                    sw.Close();
                    return;
                }


                sw.WriteLine("Start Component");
                sw.WriteLine("  Name = \"Machine\"");



                // One group per Windows display device. The EDID and serial lists are indexed with
                // the same i, so their order must match DeviceList.
                for (int i = 0; i < deviceList.Length; i++)
                {

                    sw.WriteLine("  Start Group");
                    sw.WriteLine("    Name = \"Monitor Information\"");
                    sw.WriteLine("    ID = " + (i + 1).ToString());
                    sw.WriteLine("    Class = \"Contoso|Monitor Information|1.0\"");

                    Size OptimalSize = GetOptimalScreenResolution(MonitorsEdidList[i]);
                    // Aspect ratio buckets: below 1.7 is "4:3", below 2.3 "16:9", else "21:9".
                    // 1920x1080 gives 1.78 and so "16:9"; 3440x1440 gives 2.39 and so "21:9";
                    // 1920x1200 gives 1.6 and so "4:3".
                    double ratio = (double)OptimalSize.Width / OptimalSize.Height;
                    string ratioString = ratio < 1.7 ? "4:3" : (ratio < 2.3 ? "16:9" : "21:9");

                    DateTime timeNow = DateTime.Now;

                    // Device IDs containing "DEL" take the full branch, which reads values from
                    // the monitor itself; other monitors are described from EDID data only.
                    if (deviceList[i].DeviceID.Contains("DEL"))
                    {
                        string modelName = "";
                        MonitorInfo monitorinfo = null;

                        foreach (MonitorInfo info in minfo)
                        {
                            // Finds the MonitorInfo whose MVID appears in the device ID and whose
                            // device name is part of the Windows device name, the latter compared
                            // ignoring case; a series code of "AW" switches the vendor text.
                            if (deviceList[i].DeviceID.Contains(info.MVID) && deviceList[i].DeviceName.Contains(info.deviceName, StringComparison.OrdinalIgnoreCase))
                            {
                                string vendor = "Contoso";
                                string _series = MonitorCategoryTable.GetModelSeires(info.name).Trim().ToUpper();
                                switch (_series)
                                {
                                    case "AW": vendor = "Cyberel"; break;
                                    default: break;
                                }

                                modelName = "\"" + vendor + " " + info.name + "\"";
                                monitorinfo = info;
                                break;
                            }
                        }

                        // AttributeExtension takes name, attribute ID, string length, storage
                        // class and quoted value; the IDs run 1 to 17 in the fixed order below.
                        sw.WriteLine(AttributeExtension("\"ModelName\"", "1", "64", "Specific", modelName));
                        sw.WriteLine(AttributeExtension("\"Manufacturer\"", "2", "30", "Specific", "\"Contoso\""));

                        string PNPID = monitorinfo == null ? "" : monitorinfo.MVID;
                        sw.WriteLine(AttributeExtension("\"PlugandPlayID\"", "3", "7", "Specific", "\"" + PNPID + "\""));

                        // EDID bytes 12 to 15 hold the serial number least significant byte first,
                        // so the loop shifts byte k by 8*k: "01020304" becomes 0x04030201, which
                        // is 67305985.
                        string temp = MonitorsEdidList[i].Substring(24, 8);
                        int serialnum = 0;
                        for (int k = 3; k > -1; k--)
                            serialnum = serialnum + (int.Parse(temp.Substring(2 * k, 2), System.Globalization.NumberStyles.HexNumber) << (8 * k));

                        // The serial field joins the part of DeviceID after its first dot with the
                        // EDID serial; if no MonitorInfo matched, the null-conditionals leave the
                        // first part empty.
                        sw.WriteLine(AttributeExtension("\"SerialNumber\"", "4", "32", "Specific", "\"" + monitorinfo?.DeviceID?.Split(".")[1] + "-" + serialnum.ToString() + "\""));

                        string temp_DOM = MonitorsEdidList[i].Substring(32, 4);// 3,4 byte
                        int WeekData = int.Parse(temp_DOM.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);// 3,4 byte to int ,file:eti.pdf page 43
                        // Week and year come from EDID bytes 16 and 17, with the year counted from
                        // 1990.
                        int YearData = int.Parse(temp_DOM.Substring(2, 2), System.Globalization.NumberStyles.HexNumber) + 1990;

                        sw.WriteLine(AttributeExtension("\"DateOfManufacture\"", "5", "18", "Specific", "\"" + YearData.ToString() + " ISO week " + WeekData.ToString() + "\""));

                        DateTime firstDateISO8601 = MISCLibrary.FirstDateOfWeekISO8601(YearData, WeekData);
                        // Age is the whole days since the date FirstDateOfWeekISO8601 returns,
                        // minus six, so 106 days after that date prints "100 days".
                        int day = (timeNow - firstDateISO8601).Days - 6;

                        sw.WriteLine(AttributeExtension("\"Age\"", "6", "16", "Specific", string.Format("\"{0} days\"", day)));

                        // EDID bytes 21 and 22 hold width and height in centimetres; times 10
                        // gives millimetres, and the diagonal in inches is the hypotenuse over
                        // 25.4. A 60 x 34 cm panel prints "600 x 340 mm (27.2 in)".
                        int xWidth = int.Parse(monitorinfo?.edid.Substring(42, 2), System.Globalization.NumberStyles.HexNumber) * 10;
                        int yHeight = int.Parse(monitorinfo?.edid.Substring(44, 2), System.Globalization.NumberStyles.HexNumber) * 10;
                        double InchSize = Math.Sqrt(xWidth * xWidth + yHeight * yHeight) / 2.54 / 10;

                        sw.WriteLine(AttributeExtension("\"ScreenSize\"", "7", "22", "Specific", string.Format("\"{0} x {1} mm ({2} in)\"", xWidth, yHeight, InchSize.ToString("0.0"))));

                        sw.WriteLine(AttributeExtension("\"InputFrequency\"", "8", "36", "Specific", "\"n/a\""));

                        int masked_max = 0, masked_now = 0;
                        string PhysicalOrientation = "n/a";
                        // Because of the argument order, masked_max receives the current value and
                        // masked_now the maximum, so the checks below test the current orientation
                        // code: 1 landscape, 4 for 90, 3 for 180, 2 for 270.
                        GetVCP(monitorinfo, VcpTypes.OrientationDefault, ref masked_max, ref masked_now);
                        if (masked_max == 1)
                            PhysicalOrientation = "Normal landscape";
                        if (masked_max == 4)
                            PhysicalOrientation = "90 degrees portrait";
                        if (masked_max == 3)
                            PhysicalOrientation = "180 degrees portrait";
                        if (masked_max == 2)
                            PhysicalOrientation = "270 degrees portrait";
                        sw.WriteLine(AttributeExtension("\"PhysicalOrientation\"", "9", "21", "Specific", "\"" + PhysicalOrientation + "\""));



                        string TechnologyType = "n/a";
                        GetVCP(monitorinfo, VcpTypes.TechnologyType, ref masked_max, ref masked_now);
                        // Technology codes are reduced to the report's wording: 1 and 2 both print
                        // "CRT", 3 "TFT"; other codes stay "n/a".
                        switch (masked_max & 0xFF)
                        {
                            case 0x1:
                            case 0x2:
                                TechnologyType = "CRT";
                                break;
                            case 0x3:
                                TechnologyType = "TFT";
                                break;
                            case 0x4:
                                TechnologyType = "LCos";
                                break;
                            case 0x5:
                                TechnologyType = "Plasma";
                                break;
                            case 0x6:
                                TechnologyType = "OLED";
                                break;
                        }
                        sw.WriteLine(AttributeExtension("\"TechnologyType\"", "10", "4", "Specific", String.Format("\"{0}\"", TechnologyType)));

                        GetVCP(monitorinfo, VcpTypes.MonitorActiveHours, ref masked_max, ref masked_now);
                        // The current value of the active-hours code is printed as hours.
                        sw.WriteLine(AttributeExtension("\"UsageTime\"", "11", "16", "Specific", "\"" + masked_max.ToString() + " hours" + "\""));

                        string Controller = "n/a";
                        GetVCP(monitorinfo, VcpTypes.Controller, ref masked_max, ref masked_now);
                        // The low byte of the current reading selects the controller vendor name;
                        // unknown codes keep "n/a".
                        switch (masked_max & 0xFF)
                        {
                            case 0x05:
                                Controller = "MStar/MediaTek";
                                break;
                            case 0x09:
                                Controller = "RealTek";
                                break;
                            case 0x12:
                                Controller = "Novatek Microelectronics";
                                break;
                        }

                        // The ID text is the maximum as two hex digits followed by the current
                        // value's second byte: a maximum of 0x12 and a current value of 0x3405
                        // give "0x1234".
                        string ControllerID = "0x" + masked_now.ToString("X2") + (masked_max >> 8).ToString("X2");

                        sw.WriteLine(AttributeExtension("\"ControllerID\"", "12", "21", "Specific", String.Format("\"{0} {1}\"", Controller, ControllerID)));

                        string FWversion = new DiagnosticReport().getFW(monitorinfo);
                        sw.WriteLine(AttributeExtension("\"FirmwareVersion\"", "13", "8", "Specific", String.Format("\"{0}\"", FWversion)));

                        string PowerState = "n/a";
                        GetVCP(monitorinfo, VcpTypes.WritePowerMode, ref masked_max, ref masked_now);
                        // Power codes: 1 On, 2 Standby, 3 Suspend, 4 and 5 Off; anything else
                        // stays "n/a".
                        switch (masked_max)
                        {
                            case 1:
                                PowerState = "On";
                                break;
                            case 2:
                                PowerState = "Standby";
                                break;
                            case 3:
                                PowerState = "Suspend";
                                break;
                            case 4:
                            case 5:
                                PowerState = "Off";
                                break;
                        }
                        sw.WriteLine(AttributeExtension("\"PowerState\"", "14", "8", "Specific", String.Format("\"{0}\"", PowerState)));

                        string temp_edid = monitorinfo == null ? "" : monitorinfo.edid;
                        // The refresh rate comes from the first detailed timing in the EDID and is
                        // rounded to two places.
                        double hz = Math.Round(GetOptimalScreenRefreshRate(temp_edid), 2);



                        sw.WriteLine(AttributeExtension("\"OptimalResolution\"", "15", "20", "Specific", String.Format("\"{0}x{1} at {2}Hz\"", OptimalSize.Width, OptimalSize.Height, hz.ToString("0.00"))));


                        sw.WriteLine(AttributeExtension("\"OptimalAspectRatio\"", "16", "5", "Specific", "\"" + ratioString + "\""));
                        string activeInput = "";
                        // Connection uses the default-table overload of ReadActiveInput, not the
                        // monitor's own input names.
                        ReadActiveInput(monitorinfo, ref activeInput);
                        sw.WriteLine(AttributeExtension("\"Connection\"", "17", "12", "Specific", "\"" + activeInput + "\""));
                    }
                    else
                    {
                        // Monitor of another manufacturer
                        Logger.LogLine(LogLevel.Debug, String.Format("Non CONTOSO monitor, edid={0}", MonitorsEdidList[i]));

                        string deviceName = "";

                        string temp_mvid_serial = _MVID_Serial[i];

                        deviceName = temp_mvid_serial.Split(".")[0];


                        string productCode = deviceName;

                        // For other monitors the first dot-separated part of the
                        // Monitors_MV_Serial entry serves as product code and, minus its last four
                        // characters, as manufacturer: "ABC1234.XYZ" yields manufacturer "ABC" and
                        // model "ABC ABC1234".
                        string manufacturer_name = deviceName.Split(".")[0].Substring(0, deviceName.Split(".")[0].Length - 4);

                        sw.WriteLine(AttributeExtension("\"ModelName\"", "1", "64", "Specific", "\"" + manufacturer_name + " " + productCode + "\""));
                        sw.WriteLine(AttributeExtension("\"Manufacturer\"", "2", "30", "Specific", "\"" + manufacturer_name + "\""));
                        sw.WriteLine(AttributeExtension("\"PlugandPlayID\"", "3", "7", "Specific", "\"" + productCode + "\""));




                        string serialnumber_ = MonitorsEdidList[i].Substring(24, 8);
                        Logger.LogLine(LogLevel.Debug, String.Format("{0} {1} serialnumber_={2}", GetType().Name, MethodBase.GetCurrentMethod().Name, serialnumber_));

                        int serialnumberInt = 0;
                        for (int k = 3; k > -1; k--)
                            serialnumberInt = serialnumberInt + (int.Parse(serialnumber_.Substring(2 * k, 2), System.Globalization.NumberStyles.HexNumber) << (8 * k));


                        // An EDID serial of zero prints "n/a"; otherwise the second part of the
                        // entry and the number are joined as in the first branch.
                        if (serialnumberInt != 0)
                        {
                            sw.WriteLine(AttributeExtension("\"SerialNumber\"", "4", "32", "Specific", "\"" + temp_mvid_serial.Split(".")[1] + "-" + serialnumberInt.ToString() + "\""));
                        }
                        else
                            sw.WriteLine(AttributeExtension("\"SerialNumber\"", "4", "32", "Specific", "\"n/a\""));


                        string temp_DOM = MonitorsEdidList[i].Substring(32, 4);// 3,4 byte
                        int WeekData = int.Parse(temp_DOM.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);// 3,4 byte to int ,file:eti.pdf page 43
                        int YearData = int.Parse(temp_DOM.Substring(2, 2), System.Globalization.NumberStyles.HexNumber) + 1990;

                        sw.WriteLine(AttributeExtension("\"DateOfManufacture\"", "5", "18", "Specific", "\"" + YearData.ToString() + " ISO week " + WeekData.ToString() + "\""));

                        DateTime firstDateISO8601 = MISCLibrary.FirstDateOfWeekISO8601(YearData, WeekData);
                        int day = (timeNow - firstDateISO8601).Days - 6;

                        sw.WriteLine(AttributeExtension("\"Age\"", "6", "16", "Specific", string.Format("\"{0} days\"", day)));


                        int xWidth = int.Parse(MonitorsEdidList[i].Substring(42, 2), System.Globalization.NumberStyles.HexNumber) * 10;
                        int yHeight = int.Parse(MonitorsEdidList[i].Substring(44, 2), System.Globalization.NumberStyles.HexNumber) * 10;
                        double InchSize = Math.Sqrt(xWidth * xWidth + yHeight * yHeight) / 2.54 / 10;

                        sw.WriteLine(AttributeExtension("\"ScreenSize\"", "7", "22", "Specific", string.Format("\"{0} x {1} mm ({2} in)\"", xWidth, yHeight, InchSize.ToString("0.0"))));


                        sw.WriteLine(AttributeExtension("\"InputFrequency\"", "8", "36", "Specific", "\"n/a\""));
                        // Fields that need the monitor's own VCP replies are printed as "n/a" for
                        // these monitors.
                        sw.WriteLine(AttributeExtension("\"PhysicalOrientation\"", "9", "21", "Specific", "\"n/a\""));
                        sw.WriteLine(AttributeExtension("\"TechnologyType\"", "10", "4", "Specific", "\"n/a\""));
                        sw.WriteLine(AttributeExtension("\"UsageTime\"", "11", "16", "Specific", "\"n/a\""));
                        sw.WriteLine(AttributeExtension("\"ControllerID\"", "12", "20", "Specific", "\"n/a\""));

                        sw.WriteLine(AttributeExtension("\"FirmwareVersion\"", "13", "8", "Specific", "\"n/a\""));
                        sw.WriteLine(AttributeExtension("\"PowerState\"", "14", "8", "Specific", "\"n/a\""));


                        String temp_edid = MonitorsEdidList[i];
                        double hz = Math.Round(GetOptimalScreenRefreshRate(temp_edid), 2);
                        sw.WriteLine(AttributeExtension("\"OptimalResolution\"", "15", "20", "Specific", String.Format("\"{0}x{1} at {2}Hz\"", OptimalSize.Width, OptimalSize.Height, hz.ToString("0.00"))));
                        sw.WriteLine(AttributeExtension("\"OptimalAspectRatio\"", "16", "5", "Specific", "\"" + ratioString + "\""));



                        string tempVID = MonitorsEdidList[i].Substring(40, 2);
                        int TempVIDint = int.Parse(tempVID, System.Globalization.NumberStyles.HexNumber);
                        Logger.LogLine(LogLevel.Debug, String.Format("{0} {1} temp_VID={2}", GetType().Name, MethodBase.GetCurrentMethod().Name, TempVIDint));
                        string VID = "n/a";
                        // The low nibble of EDID byte 20 selects the connection: 0 prints
                        // "Digital", 1 "DVI", 2 and 3 "HDMI", 4 "MDDI", 5 "DisplayPort", and
                        // others "n/a".
                        switch (TempVIDint & 0x0f)
                        {
                            case 0x00:
                                VID = "Digital";
                                break;
                            case 0x01:
                                VID = "DVI";
                                break;
                            case 0x02:
                                VID = "HDMI";
                                break;
                            case 0x03:
                                VID = "HDMI";
                                break;
                            case 0x04:
                                VID = "MDDI";
                                break;
                            case 0x05:
                                VID = "DisplayPort";
                                break;
                        }

                        sw.WriteLine(AttributeExtension("\"Connection\"", "17", "12", "Specific", "\"" + VID + "\""));


                        DisplayConfigStructure.DisplayConfigPathInfo pathInfo = new DisplayConfigStructure.DisplayConfigPathInfo();

                        // The path lookup only writes its output technology to the debug log;
                        // nothing from it reaches the report.
                        if (GetDisplayConfigPathInfo(productCode, MonitorsEdidList[i], ref pathInfo))
                        {
                            Logger.LogLine(LogLevel.Debug, "*************************************** " + pathInfo.targetInfo.outputTechnology.ToString());
                        }
                        else
                        {

                            Logger.LogLine(LogLevel.Debug, "*************************************** Not found.");
                        }

                    }
                    sw.WriteLine("  End Group");
                }

                // Closing marker; the trailing \n adds a blank line after it.
                sw.WriteLine("End Component\n");


            }
            catch (Exception)
            {
            }
            finally
            {
                sw.Close();
            }
        }


        public void Inventory(string path)
        {
            // Check the parameters passed in. If not, don't do it
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            if (MISCLibrary.IsSymbolic(path, true))
                return;

            // Same file handling and guards as AssetReport, but each monitor becomes one
            // comma-separated line instead of an attribute group.
            File.Delete(path);

            // Determine whether the log file exists
            if (!File.Exists(path))
            {
                FileStream fs1 = File.Create(path);
                fs1.Close();
            }

            StreamWriter sw = new StreamWriter(path);

            try
            {
                NativeStructures.DISPLAY_DEVICE[] deviceList = ClassMonitorControllerBase.GetInstance()?.DeviceList?.ToArray();
                DEVMODE[] ALLScreens = ClassMonitorControllerBase.ALLScreens?.ToArray();
                MonitorInfo[] minfo = ClassMonitorControllerBase.GetInstance()?.MonitorInfos;
                ClassMonitorControllerBase.MonitorInfoEx[] MonitorHandle_info = ClassMonitorControllerBase.GetInstance()?.MonitorHandle_info?.ToArray();
                IntPtr[] DeviceHandleArr = ClassMonitorControllerBase.GetInstance()?.monitorList?.ToArray();
                string[] MonitorsEdidList = ClassMonitorControllerBase.GetInstance()?.MonitorsEdidList?.ToArray();
                string[] _MVID_Serial = ClassMonitorControllerBase.GetInstance()?.Monitors_MV_Serial?.ToArray();


                if (deviceList == null || ALLScreens == null || minfo == null || MonitorHandle_info == null || DeviceHandleArr == null || _MVID_Serial == null || MonitorsEdidList == null)
                {
                    sw.Close();
                    return;
                }

                for (int i = 0; i < deviceList.Length; i++)
                {
                    Size OptimalSize = GetOptimalScreenResolution(MonitorsEdidList[i]);
                    double ratio = (double)OptimalSize.Width / OptimalSize.Height;
                    string ratioString = ratio < 1.7 ? "4:3" : (ratio < 2.3 ? "16:9" : "21:9");

                    DateTime timeNow = DateTime.Now;

                    // Same vendor split as AssetReport; here the MVID test also ignores case.
                    if (deviceList[i].DeviceID.Contains("DEL"))
                    {
                        string modelName = "";
                        MonitorInfo info_single = null;

                        foreach (MonitorInfo info in minfo)
                        {
                            if (deviceList[i].DeviceID.Contains(info.MVID, StringComparison.OrdinalIgnoreCase) && deviceList[i].DeviceName.Contains(info.deviceName, StringComparison.OrdinalIgnoreCase))
                            {
                                string vendor = "Contoso";
                                string _series = MonitorCategoryTable.GetModelSeires(info.name).Trim().ToUpper();
                                switch (_series)
                                {
                                    case "AW": vendor = "Cyberel"; break;
                                    default: break;
                                }

                                modelName = vendor + " " + info.name;
                                info_single = info;
                                break;
                            }
                        }

                        // Fields in order: model, manufacturer, PnP ID, serial, manufacture date,
                        // age, size, input frequency, orientation, technology, hours, controller,
                        // firmware, power, resolution, aspect ratio and input, with no quoting.
                        string returnStr = modelName;
                        returnStr += "," + "Contoso";


                        string PNPID = info_single == null ? "" : info_single.MVID;
                        returnStr += "," + PNPID;


                        string temp = MonitorsEdidList[i].Substring(24, 8);
                        int serialnum = 0;
                        for (int k = 3; k > -1; k--)
                            serialnum = serialnum + (int.Parse(temp.Substring(2 * k, 2), System.Globalization.NumberStyles.HexNumber) << (8 * k));

                        returnStr += "," + info_single?.DeviceID?.Split(".")[1] + "-" + serialnum.ToString();


                        string temp_DOM = MonitorsEdidList[i].Substring(32, 4);// 3,4 byte
                        int WeekData = int.Parse(temp_DOM.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);// 3,4 byte to int ,file:eti.pdf page 43
                        int YearData = int.Parse(temp_DOM.Substring(2, 2), System.Globalization.NumberStyles.HexNumber) + 1990;

                        temp_DOM = YearData.ToString() + " ISO week " + WeekData.ToString();
                        returnStr += "," + temp_DOM;

                        DateTime firstDateISO8601 = MISCLibrary.FirstDateOfWeekISO8601(YearData, WeekData);
                        int day = (timeNow - firstDateISO8601).Days - 6;

                        returnStr += "," + day + " days";

                        // These size reads take the EDID from the matched MonitorInfo, while the
                        // serial and date above come from MonitorsEdidList.
                        int xWidth = int.Parse(info_single?.edid.Substring(42, 2), System.Globalization.NumberStyles.HexNumber) * 10;
                        int yHeight = int.Parse(info_single?.edid.Substring(44, 2), System.Globalization.NumberStyles.HexNumber) * 10;
                        double InchSize = Math.Sqrt(xWidth * xWidth + yHeight * yHeight) / 2.54 / 10;

                        returnStr += "," + string.Format("{0} x {1} mm ({2} in)", xWidth, yHeight, InchSize.ToString("0.0"));

                        // Input frequency
                        returnStr += ",n/a";


                        int masked_max = 0, masked_now = 0;
                        string PhysicalOrientation = "n/a";
                        GetVCP(info_single, VcpTypes.OrientationDefault, ref masked_max, ref masked_now);
                        if (masked_max == 1)
                            PhysicalOrientation = "Normal landscape";
                        if (masked_max == 4)
                            PhysicalOrientation = "90 degrees portrait";
                        if (masked_max == 3)
                            PhysicalOrientation = "180 degrees portrait";
                        if (masked_max == 2)
                            PhysicalOrientation = "270 degrees portrait";
                        returnStr += "," + PhysicalOrientation;



                        string TechnologyType = "n/a";
                        GetVCP(info_single, VcpTypes.TechnologyType, ref masked_max, ref masked_now);
                        switch (masked_max & 0xFF)
                        {
                            case 0x1:
                            case 0x2:
                                TechnologyType = "CRT";
                                break;
                            case 0x3:
                                TechnologyType = "TFT";
                                break;
                            case 0x4:
                                TechnologyType = "LCos";
                                break;
                            case 0x5:
                                TechnologyType = "Plasma";
                                break;
                            case 0x6:
                                TechnologyType = "OLED";
                                break;
                        }
                        returnStr += "," + TechnologyType;


                        GetVCP(info_single, VcpTypes.MonitorActiveHours, ref masked_max, ref masked_now);
                        returnStr += "," + masked_max.ToString() + " hours";



                        string Controller = "n/a";
                        GetVCP(info_single, VcpTypes.Controller, ref masked_max, ref masked_now);
                        switch (masked_max & 0xFF)
                        {
                            case 0x05:
                                Controller = "MStar/MediaTek";
                                break;
                            case 0x09:
                                Controller = "RealTek";
                                break;
                            case 0x12:
                                Controller = "Novatek Microelectronics";
                                break;
                        }

                        string ControllerID = "0x" + masked_now.ToString("X2") + (masked_max >> 8).ToString("X2");

                        returnStr += "," + String.Format("{0} {1}", Controller, ControllerID);



                        string FWversion = new DiagnosticReport().getFW(info_single);
                        returnStr += "," + FWversion;



                        string PowerState = "n/a";
                        GetVCP(info_single, VcpTypes.WritePowerMode, ref masked_max, ref masked_now);
                        switch (masked_max)
                        {
                            case 1:
                                PowerState = "On";
                                break;
                            case 2:
                                PowerState = "Standby";
                                break;
                            case 3:
                                PowerState = "Suspend";
                                break;
                            case 4:
                            case 5:
                                PowerState = "Off";
                                break;
                        }
                        returnStr += "," + PowerState;




                        // Resolution here is the current Windows mode of the monitor, where
                        // AssetReport prints the EDID preferred timing.
                        DEVMODE devMode = MISCLibrary.GetCurrentDsiplayResolution(info_single);
                        double hz = Math.Round((double)devMode.dmDisplayFrequency, 2);

                        string resolution = string.Format("{0}x{1} at {2}Hz", devMode.dmPelsWidth, devMode.dmPelsHeight, hz.ToString("0.00"));
                        returnStr += "," + resolution;


                        returnStr += "," + ratioString;


                        string activeInput = "";
                        // The input name comes from the monitor's own table through
                        // ReadActiveInputName, unlike AssetReport, which uses the default table.
                        ReadActiveInputName(info_single, out activeInput);
                        returnStr += "," + activeInput;


                        sw.WriteLine(returnStr);

                    }
                    else
                    {
                        // Monitor of another manufacturer
                        Logger.LogLine(LogLevel.Debug, String.Format("Non CONTOSO monitor, edid={0}", MonitorsEdidList[i]));

                        string returnStr = "";

                        string deviceName = "";

                        string temp_mvid_serial = _MVID_Serial[i];

                        deviceName = temp_mvid_serial.Split(".")[0];

                        string productCode = deviceName;
                        string manufacturer_name = deviceName.Split(".")[0].Substring(0, deviceName.Split(".")[0].Length - 4);
                        string modelName = manufacturer_name + " " + productCode;

                        returnStr = modelName;
                        returnStr += "," + manufacturer_name;
                        returnStr += "," + productCode;



                        string serialnumber_ = MonitorsEdidList[i].Substring(24, 8);
                        Logger.LogLine(LogLevel.Debug, String.Format("{0} {1} serialnumber_={2}", GetType().Name, MethodBase.GetCurrentMethod().Name, serialnumber_));


                        int serialnumberInt = 0;
                        for (int k = 3; k > -1; k--)
                            serialnumberInt = serialnumberInt + (int.Parse(serialnumber_.Substring(2 * k, 2), System.Globalization.NumberStyles.HexNumber) << (8 * k));


                        if (serialnumberInt != 0)
                        {
                            returnStr += "," + temp_mvid_serial.Split(".")[1] + "-" + serialnumberInt.ToString();
                        }
                        else
                        {
                            returnStr += ",n/a";
                        }
                            


                        string temp_DOM = MonitorsEdidList[i].Substring(32, 4);// 3,4 byte
                        int WeekData = int.Parse(temp_DOM.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);// 3,4 byte to int ,file:eti.pdf page 43
                        int YearData = int.Parse(temp_DOM.Substring(2, 2), System.Globalization.NumberStyles.HexNumber) + 1990;

                        temp_DOM = YearData.ToString() + " ISO week " + WeekData.ToString();
                        returnStr += "," + temp_DOM;


                        DateTime firstDateISO8601 = MISCLibrary.FirstDateOfWeekISO8601(YearData, WeekData);
                        int day = (timeNow - firstDateISO8601).Days - 6;

                        returnStr += "," +  day + " days";


                        int xWidth = int.Parse(MonitorsEdidList[i].Substring(42, 2), System.Globalization.NumberStyles.HexNumber) * 10;
                        int yHeight = int.Parse(MonitorsEdidList[i].Substring(44, 2), System.Globalization.NumberStyles.HexNumber) * 10;
                        double InchSize = Math.Sqrt(xWidth * xWidth + yHeight * yHeight) / 2.54 / 10;

                        returnStr += "," + string.Format("{0} x {1} mm ({2} in)", xWidth, yHeight, InchSize.ToString("0.0"));


                        string InputFrequency = "n/a";
                        string PhysicalOrientation = "n/a";
                        string TechnologyType = "n/a";
                        string UsageTime = "n/a";
                        string ControllerID = "n/a";
                        string FirmwareVersion = "n/a";
                        string PowerState = "n/a";
                        returnStr += "," + InputFrequency + "," + PhysicalOrientation + "," + TechnologyType + "," + UsageTime + "," + ControllerID + "," + FirmwareVersion + "," + PowerState;


                        // Current settings of the adapter the monitor is attached to
                        string adapterName = deviceList[i].DeviceName.Substring(0, deviceList[i].DeviceName.LastIndexOf("\\", StringComparison.Ordinal));
                        // The adapter name is the device name up to its last backslash, so
                        // "\\.\DISPLAY1\Monitor0" becomes "\\.\DISPLAY1", and that adapter's
                        // current settings give the resolution and frequency printed.
                        DEVMODE devMode = new DEVMODE();
                        NativeMethods.EnumDisplaySettings(adapterName, DisplayConfigStructure.ENUM_CURRENT_SETTINGS, ref devMode);
                        double hz = Math.Round((double)devMode.dmDisplayFrequency, 2);

                        string resolution = string.Format("{0}x{1} at {2}Hz", devMode.dmPelsWidth, devMode.dmPelsHeight, hz.ToString("0.00"));
                        returnStr += "," + resolution;


                        returnStr += "," + ratioString;


                        string tempVID = MonitorsEdidList[i].Substring(40, 2);
                        int TempVIDint = int.Parse(tempVID, System.Globalization.NumberStyles.HexNumber);
                        Logger.LogLine(LogLevel.Debug, String.Format("{0} {1} temp_VID={2}", GetType().Name, MethodBase.GetCurrentMethod().Name, TempVIDint));
                        string VID = "n/a";
                        switch (TempVIDint & 0x0f)
                        {
                            case 0x00:
                                VID = "Digital";
                                break;
                            case 0x01:
                                VID = "DVI";
                                break;
                            case 0x02:
                                VID = "HDMI";
                                break;
                            case 0x03:
                                VID = "HDMI";
                                break;
                            case 0x04:
                                VID = "MDDI";
                                break;
                            case 0x05:
                                // Here code 5 prints "DP", where AssetReport prints "DisplayPort".
                                VID = "DP";
                                break;
                        }

                        returnStr += "," + VID;




                        DisplayConfigStructure.DisplayConfigPathInfo pathInfo = new DisplayConfigStructure.DisplayConfigPathInfo();

                        // The path lookup is only logged, as in AssetReport.
                        if (GetDisplayConfigPathInfo(modelName, MonitorsEdidList[i], ref pathInfo))
                        {
                            Logger.LogLine(LogLevel.Debug, "*************************************** " + pathInfo.targetInfo.outputTechnology.ToString());
                        }
                        else
                        {

                            Logger.LogLine(LogLevel.Debug, "*************************************** Not found.");
                        }

                        sw.WriteLine(returnStr);
                    }
                }

            }
            catch (Exception)
            {
            }
            finally
            {
                sw.Close();
            }
        }

        /// <summary>
        /// Builds one attribute block from newline-separated lines; the caller's WriteLine adds the
        /// final newline after "End Attribute". The type argument goes inside String(...), so "64"
        /// gives "Type = String(64)".
        /// </summary>
        private string AttributeExtension(string Name, string id, string type, string addbel, string value)
        {
            string input = "    Start Attribute\n";
            input = input + "      Name = " + Name + "\n";
            input = input + "      ID = " + id + "\n";
            input = input + "      Type = String(" + type + ")\n";
            input = input + "      Storage = " + addbel + "\n";
            input = input + "      Value = " + value + "\n";
            input = input + "    End Attribute";
            return input;
        }

        public bool Rotate(MonitorInfo[] infos, int ind, int degree)
        {
            bool succeed = false;

            // An index at or past the end returns false; a negative index is not tested.
            if (infos != null && infos.Length > ind)
            {
                MonitorInfo theInfo = infos[ind];

                // According to the previous design, set to rotate,
                // we need to cancel the lockrotate after import rule
                LockRotateHandler temp_LockRotateHandler = LockRotateHandler.GetInstance();
                // degree is the 1..4 code, not degrees. The lock-after-import flag is cleared
                // first so an explicit rotate is not blocked by it, and the OSD is turned only if
                // RotateScreen returns true.
                temp_LockRotateHandler?.SetLockRotateAfterImport(false);

                if (RotateScreen(theInfo, degree) && RotateOSD(theInfo, degree))
                {
                    succeed = true;
                }
            }

            return succeed;
        }


        /// <summary>
        /// Sets the Windows rotation of the path that belongs to info from the 1..4 code. While the
        /// lock-after-import flag is set, nothing is changed and true is returned.
        /// </summary>
        public bool RotateScreen(MonitorInfo info, int degree)
        {
            Logger.LogLine(LogLevel.Official, String.Format("{0} {1} IN, info.name={2}, degree={3}",
               this.GetType().Name,
               MethodBase.GetCurrentMethod().Name,
               info.name,
               degree));


            LockRotateHandler temp_LockRotateHandler = LockRotateHandler.GetInstance();

            if (info != null && temp_LockRotateHandler?.IsLockRotateAfterImport() != true)
            {
                string edid = info.edid;
                int productCodeInfo = int.Parse(new ClassEdidParser().GetProductCode(edid), System.Globalization.NumberStyles.HexNumber);

                DisplayConfigStructure.StatusCode status;

                status = NativeMethods.GetDisplayConfigBufferSizes(DisplayConfigStructure.QueryDisplayFlags.OnlyActivePaths,
                                                                                    out int numPathArrayElements,
                                                                                    out int numModeInfoArrayElements);
                if (status == DisplayConfigStructure.StatusCode.Success)
                {
                    DisplayConfigStructure.DisplayConfigPathInfo[] pathInfoArray = new DisplayConfigStructure.DisplayConfigPathInfo[numPathArrayElements];
                    DisplayConfigStructure.DisplayConfigModeInfo[] modeInfoArray = new DisplayConfigStructure.DisplayConfigModeInfo[numModeInfoArrayElements];

                    // Get active path and mode (pathInfoArray and modeInfoArray array indexes should be same)
                    status = NativeMethods.QueryDisplayConfig(DisplayConfigStructure.QueryDisplayFlags.OnlyActivePaths,
                                                                        ref numPathArrayElements,
                                                                        pathInfoArray,
                                                                        ref numModeInfoArrayElements,
                                                                        modeInfoArray,
                                                                        IntPtr.Zero);
                    if (status == DisplayConfigStructure.StatusCode.Success)
                    {
                        int i = 0;
                        for (i = 0; i < numPathArrayElements; i++)
                        {
                            DisplayConfigStructure.LUID adapterId = pathInfoArray[i].targetInfo.adapterId;
                            uint id = pathInfoArray[i].targetInfo.id;

                            NativeStructures.DISPLAYCONFIG_TARGET_DEVICE_NAME deviceName = new NativeStructures.DISPLAYCONFIG_TARGET_DEVICE_NAME();
                            deviceName.header.size = (uint)Marshal.SizeOf(typeof(NativeStructures.DISPLAYCONFIG_TARGET_DEVICE_NAME));
                            deviceName.header.adapterId = adapterId;
                            deviceName.header.id = id;
                            deviceName.header.type = NativeStructures.DISPLAYCONFIG_DEVICE_INFO_TYPE.DISPLAYCONFIG_DEVICE_INFO_GET_TARGET_NAME;
                            status = NativeMethods.DisplayConfigGetDeviceInfo(ref deviceName);

                            if (status == DisplayConfigStructure.StatusCode.Success)
                            {
                                string monitorFriendlyDeviceName = deviceName.monitorFriendlyDeviceName;
                                int productCodeId = deviceName.edidProductCodeId;

                                Logger.LogLine(LogLevel.Official, String.Format("RotateMonitor, deviceName = {0}, info.name = {1}, productCode = {2}, degree = {3}",
                                        monitorFriendlyDeviceName,
                                        info.name,
                                        productCodeId,
                                        degree));

                                // Same three-part match as ReadOSOrientation: name, product code
                                // and source device name.
                                if (monitorFriendlyDeviceName.Contains(info.name) &&
                                    productCodeInfo == productCodeId &&
                                    MISCLibrary.getDisplayConfigSourceDeviceName(pathInfoArray[i], out string deviceNameFromAPI) &&
                                    deviceNameFromAPI.IsEquals(info.deviceName))
                                {
                                    break;
                                }
                                else
                                {
                                    Logger.LogLine(LogLevel.Debug, String.Format("{0} {1}, deviceName={2}, productCode={3}, productCodeInfo={4}",
                                        GetType().Name,
                                        MethodBase.GetCurrentMethod().Name,
                                        monitorFriendlyDeviceName,
                                        productCodeId,
                                        productCodeInfo));
                                }
                            }
                            else
                            {
                                // A device-info failure on any path aborts the whole rotation with
                                // false, even if a later path would have matched.
                                Logger.LogLine(LogLevel.Official, "RotateMonitor DisplayConfigGetDeviceInfo error, status = " + status);
                                return false;
                            }
                        }

                        if (i >= numPathArrayElements)
                        {
                            Logger.LogLine(LogLevel.Official, "RotateMonitor DisplayConfigGetDeviceInfo error, device not found.");
                            return false;
                        }

                        DisplayConfigStructure.DisplayConfigRotation rotation = DisplayConfigStructure.DisplayConfigRotation.Identity;

                        // Codes 2, 3 and 4 become 90, 180 and 270; 1 and any other code become
                        // Identity.
                        switch (degree)
                        {
                            case 2: rotation = DisplayConfigStructure.DisplayConfigRotation.Rotate90; break;
                            case 3: rotation = DisplayConfigStructure.DisplayConfigRotation.Rotate180; break;
                            case 4: rotation = DisplayConfigStructure.DisplayConfigRotation.Rotate270; break;
                        }


                        // Nothing is applied when the path already has this rotation. Otherwise
                        // the edited set is applied with SaveToDatabase among the flags.
                        if (rotation != pathInfoArray[i].targetInfo.rotation)
                        {
                            pathInfoArray[i].targetInfo.rotation = rotation;

                            status = NativeMethods.SetDisplayConfig(numPathArrayElements,
                                                                    pathInfoArray,
                                                                    numModeInfoArrayElements,
                                                                    modeInfoArray,
                                                                    DisplayConfigStructure.SdcFlags.UseSuppliedDisplayConfig | DisplayConfigStructure.SdcFlags.Apply | DisplayConfigStructure.SdcFlags.SaveToDatabase | DisplayConfigStructure.SdcFlags.AllowChanges);

                            // The apply status is only logged; the orientation notification and
                            // the true result follow either way.
                            Logger.LogLine(LogLevel.Official, "RotateMonitor SetDisplayConfig, status = " + status);


                            // IMPORTANT: When rorate all monitors and set MdtMatchModel.ddm,
                            // DMC will send rotate commands to SMProvider repeatedly.
                            // Direct call back from SM will cause DMC crash.
                            // Add some sleep time between calls.

                            CommunityDataStruct data2wpf = new CommunityDataStruct();
                            data2wpf.AddVal("Job", (byte)TargetJob.OnOrientationChange);
                            ClassApp2AppCommunication.GetInstance().Send(data2wpf);
                            Thread.Sleep(500);
                        }
                    }
                }
                else
                {
                    Logger.LogLine(LogLevel.Official, String.Format("{0} {1}, GetDisplayConfigBufferSizes()={2}", this.GetType().Name,
                                                                                                      MethodBase.GetCurrentMethod().Name,
                                                                                                      status));
                }
            }

            // True covers success, a rotation that already matched, the lock skip and a failed
            // buffer-size query; false comes only from the two early returns above.
            return true;
        }

        public bool RotateOSD(MonitorInfo info, int degree)
        {
            LockRotateHandler temp_LockRotateHandler = LockRotateHandler.GetInstance();

            if (info != null && temp_LockRotateHandler?.IsLockRotateAfterImport() != true)
            {
                VCPAACapability capability = MISCLibrary.GetVCPAACapability(info);
                // Only monitors whose AA capability is read-write, and whose capability list
                // allows this code, get the OSD write, which passes the code twice to VCPSet. The
                // method always returns true.
                if (capability == VCPAACapability.ReadWrite)
                {
                    if (MonitorCapabilities.IsMonitorSupportCapability(info, "AA", degree))
                    {
                        //you need to get AA VCP to check if support write or only read. 
                        //Write:DDMSMonitorCommand:VCP:AA:xx , eg. DDMSMonitorCommand:VCP:AA:01 (Not support on 25xx since AA only support read.)
                        VCPSetAndVerifyService iService = new VCPSetAndVerifyService();
                        iService.VCPSet(info, VcpTypes.OrientationDefault, degree, degree);
                    }
                }
            }

            return true;
        }

        public Size GetOptimalScreenResolution(string edid)
        {
            Size size = new Size();

            // Needs at least 128 hex characters, the first 64 EDID bytes; shorter input gives a 0
            // x 0 size.
            if (edid == null || edid.Length < 128) return size;

            // Reads the first detailed timing. Byte 56 is the low eight bits of the horizontal
            // active pixels, and the upper nibble of byte 58 (hex character 116) adds the top four
            // bits; for 1920 = 0x780, character 116 is '7' and byte 56 is 0x80.
            int xWidth = int.Parse(edid.Substring(116, 1), System.Globalization.NumberStyles.HexNumber) << 8;
            xWidth += int.Parse(edid.Substring(112, 2), System.Globalization.NumberStyles.HexNumber);

            // Vertical active pixels are built the same way, from byte 59 and the upper nibble of
            // byte 61 (hex character 122).
            int yHeight = int.Parse(edid.Substring(122, 1), System.Globalization.NumberStyles.HexNumber) << 8;
            yHeight += int.Parse(edid.Substring(118, 2), System.Globalization.NumberStyles.HexNumber);

            size.Width = xWidth;
            size.Height = yHeight;

            return size;
        }

        public double GetOptimalScreenRefreshRate(string edid)
        {
            double hz = 0;

            if (edid == null || edid.Length < 128) return hz;

            Size size = GetOptimalScreenResolution(edid);


            // Bytes 54 and 55 hold the pixel clock in 10 kHz units, least significant byte first;
            // multiplying by 10000 gives Hz.
            double totalArea = int.Parse(edid.Substring(110, 2), System.Globalization.NumberStyles.HexNumber) << 8;
            totalArea += int.Parse(edid.Substring(108, 2), System.Globalization.NumberStyles.HexNumber);
            totalArea *= 10000;

            // Horizontal blanking, from byte 57 plus the lower nibble of byte 58, is added to the
            // active width to give the total line length; the vertical total below is built the
            // same way.
            double hPixels = int.Parse(edid.Substring(117, 1), System.Globalization.NumberStyles.HexNumber) << 8;
            hPixels += int.Parse(edid.Substring(114, 2), System.Globalization.NumberStyles.HexNumber);
            hPixels += size.Width;

            double vPixels = int.Parse(edid.Substring(123, 1), System.Globalization.NumberStyles.HexNumber) << 8;
            vPixels += int.Parse(edid.Substring(120, 2), System.Globalization.NumberStyles.HexNumber);
            vPixels += size.Height;

            // Refresh = clock / (h total * v total). A 148.5 MHz clock (bytes 02 3A) with totals
            // of 2200 x 1125 gives 60 Hz. Since these are doubles, zero totals give infinity or
            // NaN rather than an exception.
            hz = totalArea / hPixels / vPixels;

            return hz;
        }


        //[CLS] the C6000 restriction
        public void CheckLogFileSize(string path)
        {
            List<string> lstLog = new List<string>();

            // Reads the whole file into memory one line at a time; a read failure is only logged.
            try                  // read file and add them the lstLog list for calcuate the length
            {
                string line;
                StreamReader sr = new StreamReader(path);
                line = sr.ReadLine();

                while (line != null)
                {
                    lstLog.Add(line);
                    line = sr.ReadLine();
                }
                sr.Close();

            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Debug, "ReadSDKlog Exception: " + e.Message);
            }
            finally
            {
                Logger.LogLine(LogLevel.Debug, "ReadSDKlog : Executing finally block.");
            }

            if (lstLog.Count > 50000) //length greater than 50000
            {
                File.Delete(path); //clear the log file
                Thread.Sleep(100);
                File.Create(path).Dispose();

                StreamWriter sw = new StreamWriter(path);
                string[] sArray = lstLog.ToArray();
                for (int i = 0; i < 50000; i++)
                    sw.WriteLine(sArray[sArray.Length - 50000 + i]); //only write the last 50000 lines
                sw.Close();

            }


        }

        public void CreateFileAndWrite(string path, string s)
        {
            // Replaces any existing file with one that holds s followed by a line break.
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            FileStream fs1 = File.Create(path);
            fs1.Close();
            StreamWriter sw = File.AppendText(path);
            sw.WriteLine(s);
            sw.Close();
        }

        /// <summary>
        /// Counts the MonitorInfos entries, giving 0 when there is no list; MonitorNumber returns
        /// the controller's MonitorCount instead.
        /// </summary>
        public int MonitorNumberCI()
        {
            MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance()?.MonitorInfos;

            int result = 0;

            if (infos != null)
                result = infos.Length;

            return result;
        }

        public int MonitorNumber()
        {
            int result = (int)ClassMonitorControllerBase.GetInstance().MonitorCount;

            return result;
        }

        #region Proprietary Methods

        public void ConsoleWriteLine(string s, LogLevel logLevel = LogLevel.Debug, bool bForceWrite = false)
        {
            if (IS_LOG_WITH_SYSTEM_TIME)
            {
                // The timestamp uses MM/dd/yyyy hh:mm:ss.fff, a 12-hour clock with no AM/PM
                // marker.
                string time = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss.fff");
                s = time + " " + s;
            }

            Logger.LogLine(logLevel, String.Format("{0} {1} s={2}", GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, s));

            // The line goes to the command log file before the console, and a console failure is
            // swallowed, so it cannot keep the file entry from being written.
            CheckLogWriteStreamAndWrite(s, bForceWrite);

            try
            {
                Console.WriteLine(s);
            }
            catch
            {
            }

            // Every line costs a 100 ms pause, so output of many lines takes correspondingly long.
            Thread.Sleep(100);
        }

        private void CheckLogWriteStreamAndWrite(string s, bool bForceWrite = false)
        {
            // Writes only after Log has run, or when forced. The stream is opened for appending
            // and closed in finally on every call, so each line reaches the file before returning
            // and no handle stays open between lines; failures are swallowed.
            if (log_start || bForceWrite)
            {
                try
                {
                    if (fs == null)
                    {
                        if (!string.IsNullOrEmpty(log_path))
                        {
                            fs = File.AppendText(Validator.PathFilter(log_path));
                        }
                    }

                    fs?.WriteLine(s);
                }
                catch (Exception)
                {
                }
                finally
                {
                    FsClose();
                }
            }
        }

        /// <summary>
        /// Handles a null or failing stream without throwing and always leaves fs null.
        /// </summary>
        public void FsClose()
        {
            try
            {
                fs?.Close();
            }
            catch
            {
            }

            fs = null;
        }
        #endregion

        /// <summary>
        /// Read monitor technology type
        /// For example: ddm.exe -jGetTechnologyType -p / dev / null -f test.log]
        /// </summary>
        public void GetTechnologyType(int indTemp, ref string returnMsg)
        {
            MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance().MonitorInfos;
            // Passes "b6" as the capability text to look for and the index as the message prefix.
            // getValue returns bare text for this code, so indTemp does not appear in a successful
            // result.
            getValue(infos[indTemp], VcpTypes.TechnologyType, "GetTechnologyType", indTemp, "b6", ref returnMsg);
        }


        /// <summary> [english: set monitor power on/off].
        /// Parameters:
        /// param:
        ///     on: set monitor power on
        ///     off: set monitor power off
        /// example: ddm.exe -jWriteMonitorPower:help -p / dev / null -f test.log]
        /// </summary>
        /// <returns></returns>
        public bool WriteMonitorPower(string param)
        {
            int dataValue;
            // On sends -1 and Off sends 2 as the message argument; any other text returns false.
            // PostMessage only queues the message and its result is ignored, so true means it was
            // posted, not that any monitor changed state.
            if("On".IsEquals(param))
            {
                dataValue = -1;
            }
            else if("Off".IsEquals(param))
            {
                dataValue = 2;  // want to set the monitor power off
            }
            else
            {
                return false;
            }
            NativeMethods.PostMessage(0xFFFF, 0x0112, 0xF170, dataValue);

            return true;
        }

        /// <summary>
        /// [english: Save current settings.
        /// example: ddm.exe -jSaveCurrentSettings -p / dev / null -f test.log]
        /// </summary>
        public string SaveCurrentSettings(int indTemp)
        {
            MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance().MonitorInfos;
            // Writes 1 to the save-settings code and turns the result into the Ok or Error text.
            return SetVCP(infos[indTemp], VcpTypes.SaveDisplaySettings, 1) ? "SaveCurrentSettings = Ok" : "SaveCurrentSettings = Error";
        }

        /// <summary>
        /// [english: Force restart the display to arrange the layout of multiple monitors normal
        /// example: ddm.exe -jForceReset -p / dev / null -f test.log]
        /// </summary>
        public void ForceReset()
        {
            // Reconfigure all all devices
            NativeStructures.DISPLAY_DEVICE device = new NativeStructures.DISPLAY_DEVICE();

            device.cb = Marshal.SizeOf(device);
            uint DeviceNum = 0;
            // Enumerates display devices by increasing index until EnumDisplayDevices fails and
            // reapplies each one's current mode through ReconnectDisplays; the same device struct
            // is reused, with cb set once.
            while (NativeMethods.EnumDisplayDevices(null, DeviceNum, ref device, 0))
            {
                DeviceNum++;
                DEVMODE devMode = new DEVMODE();
                NativeMethods.EnumDisplaySettings(device.DeviceName, DisplayConfigStructure.ENUM_CURRENT_SETTINGS, ref devMode);
                ReconnectDisplays(device.DeviceName, devMode);
                System.Threading.Thread.Sleep(500);   // This wait is necessary because the above operation is not synchronized!
            }
        }


        ///  <summary>
        /// [english:  Program sleep in milliseconds
        /// For example: ddm.exe -jWait: 500 -p / dev / null -f test.log]
        ///  </summary>
        ///  <param name="millisecond"> </param>
        public void Wait(int millisecond)
        {
            Thread.Sleep(millisecond);
        }

        /// <summary>
        /// [english: Read the current display mode of the monitor]
        /// </summary>
        public void ReadDisplayMode(int indTemp, ref DISPLAY_MODE dm)
        {
            MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance().MonitorInfos;
            MonitorInfo info = infos[indTemp];

            DEVMODE devMode = MISCLibrary.GetDEVMODE(info);

            int orientation = 0;
            // Maps the DEVMODE orientation index to degrees as 3 to 90, 2 to 180, 1 to 270 and 0
            // to 0; any other value gives 0.
            switch (devMode.dmDisplayOrientation)
            {
                case 3:
                    orientation = 90;
                    break;
                case 2:
                    orientation = 180;
                    break;
                case 1:
                    orientation = 270;
                    break;
                case 0:
                    orientation = 0;
                    break;
            }

            dm.width = devMode.dmPelsWidth;
            dm.height = devMode.dmPelsHeight;
            dm.bit = devMode.dmBitsPerPel;
            dm.freq = devMode.dmDisplayFrequency;
            dm.orientation = orientation;
        }

        ///  <summary>
        /// [english:  Write optimization resolution, the name represents the resolution, EDID resolution
        /// For example: ddm.exe -jWriteOptimalResolution -p / dev / null -f test.log]
        ///  </summary>
        public void WriteOptimalResolution(int indTemp)
        {
            MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance().MonitorInfos;
            MonitorInfo info = infos[indTemp];

            Size size = new Size();
            double hz = 0;

            // The target size and rate come from MISCLibrary's EDID reading. The adapter is found
            // by treating info.Index as 1-based, and an index with no adapter throws
            // ArgumentOutOfRangeException.
            MISCLibrary.GetOptimalScreenResolution(info, out size, out hz);

            NativeStructures.DISPLAY_DEVICE device = new NativeStructures.DISPLAY_DEVICE();

            device.cb = Marshal.SizeOf(device);
            int DeviceNum = (info.Index);

            if (!NativeMethods.EnumDisplayDevices(null, (uint)(DeviceNum - 1), ref device, 0))
            {
                throw new ArgumentOutOfRangeException("DisplayNumber", DeviceNum, "Number is greater than connected displays.");
            }

            DEVMODE mode = info.devmode;

            mode.dmPelsHeight = (int)size.Height;
            mode.dmPelsWidth = (int)size.Width;

            mode.dmDisplayFrequency = (int)Math.Round(hz);

            // Two separate changes are made: first width and height only, then frequency only,
            // both with the same flags value. The first status is overwritten, so only the second
            // is logged; a rate of 59.94 is rounded to 60.
            mode.dmFields = DM.PelsWidth | DM.PelsHeight;

            DisplayConfigStructure.StatusCode ret = NativeMethods.ChangeDisplaySettingsEx(device.DeviceName, ref mode, IntPtr.Zero, 1, IntPtr.Zero);

            mode.dmFields = DM.DisplayFrequency;
            ret = NativeMethods.ChangeDisplaySettingsEx(device.DeviceName, ref mode, IntPtr.Zero, 1, IntPtr.Zero);
            Logger.LogLine(LogLevel.Debug, String.Format("{0} {1}, status = {2}", this.GetType().Name, MethodBase.GetCurrentMethod().Name, ret));
        }

        /// <summary>
        /// [english: Read monitor timing
        /// For example: ddm.exe -jReadTiming -p / dev / null -f test.log]
        /// </summary>
        public string ReadTiming(int indTemp)
        {
            MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance().MonitorInfos;
            int now = 0, max = 0;

            GetVCP(infos, indTemp, VcpTypes.HorizontalFrequency, ref now, ref max);
            // Horizontal frequency is 24 bits: the low byte of max sits above the 16-bit current
            // value, in Hz, divided by 1000. max 0x01 and now 3000 give (65536 + 3000) / 1000,
            // printed as 68.54 kHz.
            double HSYNC = (((max & 0xff) << 16) + now) / 1000.0;

            GetVCP(infos, indTemp, VcpTypes.VerticalFrequency, ref now, ref max);
            // Vertical frequency is in hundredths of a hertz, so 6000 prints 60.00. The reads are
            // unchecked, and both polarities are always printed as +.
            double VSYNC = now / 100.0;

            string HSYNC_Frequency = HSYNC.ToString("0.00");
            string VSYNC_Frequency = VSYNC.ToString("0.00");
            string HSYNC_Polarity = "+";
            string VSYNC_Polarity = "+";

            return string.Format("{0} kHz ({1}), {2} Hz ({3})", HSYNC_Frequency, HSYNC_Polarity, VSYNC_Frequency, VSYNC_Polarity);
        }

        /// <summary>
        /// [english: Read monitor asset attributes
        /// For example: ddm.exe -jReadAssetAttributes -p / dev / null -f test.log]
        /// </summary>
        public string ReadAssetAttributes(int indTemp)
        {
            MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance()?.MonitorInfos;
            MonitorInfo info = infos != null ? infos[indTemp] : null;
            if (info == null) return "";

            int now = 0, max = 0;

            GetVCP(info, VcpTypes.HorizontalFrequency, ref now, ref max);
            double HSYNC = ((max << 16) + now) / 1000.0;

            GetVCP(info, VcpTypes.VerticalFrequency, ref now, ref max);
            double VSYNC = now / 100.0;

            // This last read supplies the active-hours field: now from it is the final value in
            // the output.
            GetVCP(info, VcpTypes.MonitorActiveHours, ref now, ref max);
            string temp = info.edid;
            string temp_DOM = temp.Substring(32, 4);// 3,4 byte
            int WeekData = int.Parse(temp_DOM.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);// 3,4 byte to int ,file:eti.pdf page 43
            int YearData = int.Parse(temp_DOM.Substring(2, 2), System.Globalization.NumberStyles.HexNumber) + 1990;


            string monitorVendor = "Contoso";
            string _series = MonitorCategoryTable.GetModelSeires(info.name).Trim().ToUpper();
            switch (_series)
            {
                case "AW": monitorVendor = "Cyberel"; break;
                default: break;
            }

            // Output: MVID, vendor and model, the part of DeviceID after its first dot, the
            // manufacture date, and the active hours.
            return string.Format("{0},{1} {2},{3},{4},{5}", info.MVID, monitorVendor, info.name, info.DeviceID.Split(".")[1], YearData.ToString() + " ISO week " + WeekData.ToString(), now);
        }

        /// <summary>
        /// [english: Read monitor decode
        /// For example: ddm.exe -jReadDecodedEDID -p / dev / null -f test.log]
        /// </summary>
        public string ReadDecodedEDID(int indTemp)
        {
            MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance()?.MonitorInfos;

            if (infos == null)
                return "";

            int now = 0, max = 0;

            GetVCP(infos, indTemp, VcpTypes.HorizontalFrequency, ref now, ref max);
            double HSYNC = ((max << 16) + now) / 1000.0;

            GetVCP(infos, indTemp, VcpTypes.VerticalFrequency, ref now, ref max);
            double VSYNC = now / 100.0;

            string edid = infos != null ? infos[indTemp]?.edid : null;

            if (edid == null) return "";

            string temp_DOM = edid.Substring(32, 4);// 3,4 byte
            int WeekData = int.Parse(temp_DOM.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);// 3,4 byte to int ,file:eti.pdf page 43
            int YearData = int.Parse(temp_DOM.Substring(2, 2), System.Globalization.NumberStyles.HexNumber) + 1990;

            // Bytes 18 and 19 are printed joined by a dot, so values 1 and 4 give "1.4".
            int xWidth = int.Parse(edid.Substring(36, 2), System.Globalization.NumberStyles.HexNumber);
            int yHeight = int.Parse(edid.Substring(38, 2), System.Globalization.NumberStyles.HexNumber);

            string ScreenSize = xWidth.ToString() + "." + yHeight.ToString();

            // Bytes 21 and 22 hold width and height in centimetres, printed as e.g. "60x34cm".
            string returnMsg = edid.Substring(42, 4);
            int _H = int.Parse(returnMsg.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
            int _V = int.Parse(returnMsg.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
            string resolution = _H.ToString() + "x" + _V.ToString() + "cm";

            string resultColor0 = edid.Substring(40, 2);
            int resultColor = int.Parse(resultColor0, System.Globalization.NumberStyles.HexNumber);
            string bit_depth = "";
            string video_source = "";

            switch (resultColor >> 4)
            {
                case 0x8:
                    bit_depth = "";
                    break;
                case 0x9:
                    bit_depth = "6-bit";
                    break;
                case 0xa:
                    bit_depth = "8-bit";
                    break;
                case 0xb:
                    bit_depth = "10-bit";
                    break;
                case 0xc:
                    bit_depth = "12-bit";
                    break;
                case 0xd:
                    bit_depth = "14-bit";
                    break;
                case 0xe:
                    bit_depth = "16-bit";
                    break;
                case 0xf:
                    bit_depth = "";
                    break;
            }

            switch (resultColor & 0xf)
            {
                case 0:
                    video_source = "Digital";
                    break;
                case 1:
                    video_source = "DVI";
                    break;
                case 2:
                    video_source = "HDMI-a";
                    break;
                case 3:
                    video_source = "HDMI-b";
                    break;
                case 4:
                    video_source = "MDDI";
                    break;
                case 5:
                    video_source = "DisplayPort";
                    break;
            }
            // The reported source is set by bit 7 of byte 20 alone: set prints "Digital", clear
            // prints "Analog". bit_depth is then emptied, so no depth text follows.
            video_source = ((resultColor & 0x80) > 0) ? "Digital" : "Analog";

            bit_depth = "";

            MonitorInfo tempinfo = infos[indTemp];

            string prefix = (bit_depth.Length == 0) ? "" : " ";

            // MVID loses its first three characters, and the serial field is the part of DeviceID
            // after its first dot.
            return string.Format("{0},{1},{2},{3},{4},{5},{6}", "Contoso", tempinfo.MVID.Substring(3), tempinfo.DeviceID.Split(".")[1], YearData.ToString() + " ISO week " + WeekData.ToString(), ScreenSize, video_source + prefix + bit_depth, resolution);
        }

        public string GetScalarIC(string FWversion)
        {
            string returnStr = "";
            if (FWversion.Length <= 0)
                return returnStr;

            int Temperature_Index1 = 1;
            // The character at index 1 of the firmware version selects the name; unlisted
            // characters give an empty string.
            char char1 = FWversion[Temperature_Index1];
            switch (char1)
            {
                case '0':
                    returnStr = "Nvidia";
                    break;
                case '1':
                    returnStr = "STM";
                    break;
                case '2':
                    returnStr = "Mediatek";
                    break;
                case '3':
                    returnStr = "RealTek";
                    break;
                case '4':
                    returnStr = "NovaTek";
                    break;
            }

            return returnStr;
        }

        public string GetSupplierID(string FWversion)
        {
            string returnStr = "";
            if (FWversion.Length <= 0)
                return returnStr;

            int Temperature_Index2 = 2;

            // Index 2 selects the name here; 'D', 'E' and unlisted characters give an empty
            // string.
            char char1 = FWversion[Temperature_Index2];
            switch (char1)
            {
                case 'C':
                    returnStr = "TPV";
                    break;
                case 'B':
                    returnStr = "Ralrivo";
                    break;
                case 'T':
                    returnStr = "Torlato";
                    break;
                case 'F':
                    returnStr = "Foxconn";
                    break;
                case 'O':
                    returnStr = "BOE";
                    break;
                case 'D':
                    break;
                case 'E':
                    break;
            }

            return returnStr;
        }

        /// <summary>
        /// [english: export settings to file]
        /// </summary>
        /// <param name="monitorIndex"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public string ExportToFile(int monitorIndex, string modelName, string serviceTag, string filePath)
        {
            // An empty string means success, and any other text is the failure reason; a null or
            // blank path does nothing and also returns empty.
            string errorMessage = "";

            try
            {
                if (filePath != null)
                {
                    string path = filePath.Trim();
                    if (path.Length > 0)
                    {
                        // Application
                        DDMAppSettings ddms = null;
                        if (!DDMAppSettings.getAppSettings(ref ddms))
                        {
                            return "Get app settings failed.";
                        }

                        // User
                        DDMUserSettings ddmu = null;
                        if (!DDMUserSettings.getUserSettings(ref ddmu))
                        {
                            return "Get user settings failed.";
                        }

                        // User profiles are cleared on the in-memory copy before export.
                        if(!ExportSpecificUserSetting(ddmu))
                        {
                            return "Export specific user settings failed.";
                        }

                        // Monitor
                        DDMMonitorSettings ddmm = null;
                        if (!DDMMonitorSettings.getMonitorSettings(modelName, serviceTag, ref ddmm))
                        {
                            return "Get monitor settings failed.";
                        }

                        if (!ExportSpecificMonitorSetting(ddmm))
                        {
                            return "Export specific monitor settings failed.";
                        }

                        // A failed or empty VCP query sets an error text but does not stop the
                        // export, so the files are still written and the caller gets that text
                        // back.
                        List<VCP> vcpList = QueryAllVCPValue(monitorIndex);
                        if(vcpList == null || vcpList.Count == 0)
                        {
                            errorMessage = "Query VCPs error.";
                        }    

                        ddmm.VCPs = vcpList;

                        // Save an backup file for next import.
                        string dirPath = Path.Combine(ProgramDataHandler.UserProfilePth, "ApplicationSettingsImport");
                        string ImportBackUpPath = Path.Combine(dirPath, modelName + ".json");
                        // A model name whose combined path resolves outside the backup folder,
                        // such as one containing ..\ segments, is refused.
                        if (!IsPathInsideFolder(ImportBackUpPath, dirPath))
                        {
                            return "Export settings to file failed.";
                        }

                        // The backup copy goes under the user profile folder as model.json and is
                        // written before the requested file; MISCLibrary then sets its access
                        // rights.
                        if(!DDMSettings.exportSettingstoFile(ImportBackUpPath, ddms, ddmu, ddmm))
                        {
                            return "Export settings to file failed.";
                        }
                        MISCLibrary.GrantAccess(ImportBackUpPath);


                        // Save settings to the requested path.
                        if (!DDMSettings.exportSettingstoFile(path, ddms, ddmu, ddmm))
                        {
                            return "Export settings to file failed.";
                        }
                        MISCLibrary.GrantADSystemCurrentUserAccessOnly(path);
                    }
                }
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                Logger.LogLine(LogLevel.Debug, String.Format("{0} ExportToFile exception, e = {1}", GetType().Name, errorMessage));
            }

            return errorMessage;
        }

        private bool ExportSpecificMonitorSetting(DDMMonitorSettings ddmm)
        {
            bool bOK = true;

            try
            {
                if(ddmm != null)
                {
                    // Profile settings are cleared for every desktop. When the monitor can be
                    // found by its service tag, the current resolution, DPI scale, Windows
                    // rotation and HDR state are then captured.
                    for(int i = 0; i < ddmm.EasyArrangement.Desktops.Count; i++)
                    {
                        ddmm.EasyArrangement.Desktops[i].ProfileSettings.Clear();
                    }

                    MonitorInfo info = MISCLibrary.GetMonitorInfoByServiceTag(ddmm.ServiceTag);
                    if (info != null)
                    {
                        ddmm.Display.devmode = MISCLibrary.GetCurrentDsiplayResolution(info);

                        // bOK is ANDed with the DPI and HDR queries, but their out values are
                        // stored either way.
                        bOK &= MISCLibrary.GetDPIScalingInfo(info, out NativeStructures.DPIScalingInfo outinfo);
                        ddmm.Display.scale = outinfo.current;

                        DisplayConfigStructure.DisplayConfigRotation rotationValue = ReadOSOrientation(info);
                        ddmm.Display.orientation = rotationValue;

                        bOK &= MISCLibrary.GetWindowsHDRStatus(info, out NativeStructures.DISPLAYCONFIG_GET_ADVANCED_COLOR_INFO outColorInfo);
                        ddmm.Display.SmartHDR = outColorInfo.advancedColorEnabled;
                    }    
                }
            }
            catch(Exception e)
            {
                bOK = false;
                Logger.LogLine(LogLevel.Official, String.Format("{0} {1} exception, e = {2}", this.GetType().Name, 
                                                                                               MethodBase.GetCurrentMethod().Name, 
                                                                                               e.Message));
            }
            return bOK;
        }

        private bool ExportSpecificUserSetting(DDMUserSettings ddmu)
        {
            bool bOK = true;

            try
            {
                if (ddmu != null)
                {
                    ddmu.Profiles.Clear();
                }
            }
            catch (Exception e)
            {
                bOK = false;
                Logger.LogLine(LogLevel.Official, String.Format("{0} {1} exception, e = {2}", this.GetType().Name,
                                                                                               MethodBase.GetCurrentMethod().Name,
                                                                                               e.Message));
            }
            return bOK;
        }

        /// <summary>
        /// [english: import settings from file.]
        /// example    : ddm.exe -jImportFromFile -p C:\1.json -fe]
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public string ImportFromFile(string filePath, ref DDMSettings ddms)
        {
            // Starts with the localized corrupt-file message, which every failing step returns. It
            // is cleared to empty only after all steps succeed, and an exception returns its own
            // message instead.
            string errorMessage = LanguageLibrary.FindResourceString("ApplicationSettingsImportFileCorrupt");

            try
            {
                if (filePath != null)
                {
                    string path = filePath.Trim();
                    if (path.Length > 0)
                    {
                        DDMAppSettings ddmApp = null;
                        DDMUserSettings ddmUser = null;
                        DDMMonitorSettings ddmMonitor = null;

                        // Save the settings
                        if (!DDMSettings.getSettingsforImport(path, ref ddmApp, ref ddmUser, ref ddmMonitor))
                        {
                            return errorMessage;
                        }

                        // ddms is assigned as soon as parsing succeeds, so the caller can hold
                        // settings even when a later step reports failure.
                        ddms = new DDMSettings(ddmApp, ddmUser, ddmMonitor);

                        // Save an backup file for next import.
                        string model = ddms.MonitorSettings.Model;
                        string dirPath = Path.Combine(ProgramDataHandler.UserProfilePth, "ApplicationSettingsImport");
                        string ImportBackUpPath = Path.Combine(dirPath, model + ".json");
                        if (!IsPathInsideFolder(ImportBackUpPath, dirPath))
                        {
                            return errorMessage;
                        }

                        // A backup of the imported settings is written as model.json in the import
                        // folder and its access rights are set, before the existing imported
                        // settings for that model are cleared.
                        if (!DDMSettings.exportSettingstoFile(ImportBackUpPath, ddmApp, ddmUser, ddmMonitor))
                        {
                            return errorMessage;
                        }
                        MISCLibrary.GrantAccess(ImportBackUpPath);

                        // clear original monitor settings
                        if (!DDMSettings.clearMonitorSetttingsImported(model, false))
                        {
                            return errorMessage;
                        }

                        errorMessage = "";
                    }
                }
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                Logger.LogLine(LogLevel.Debug, String.Format("{0} ImportFromFile exception, e = {1}", GetType().Name, errorMessage));
            }

            return errorMessage;
        }

        private static bool IsPathInsideFolder(string path, string folder)
        {
            // A trailing separator is added to the folder so that a sibling such as
            // "ApplicationSettingsImportX" is not taken as inside. Both paths are made absolute
            // first, which resolves .. segments, and they are compared ignoring case.
            string fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }

        private List<VCP> QueryAllVCPValue(int monitorIndex)
        {
            List<VCP> result = new List<VCP>();

            try
            {
                MonitorInfo info = ClassMonitorControllerBase.GetInstance().MonitorInfos[monitorIndex];
                Dictionary<string, List<string>> capsDict = info.CapsDataMap;

                // query only if the monitor support those vcps.
                foreach (string key in capsDict.Keys)
                {
                    // Every capability key is parsed as hex; a key that is not hex throws, and the
                    // catch returns null for the whole list.
                    int vcpvalue = int.Parse(key, System.Globalization.NumberStyles.HexNumber);

                    // Codes that are not members of VcpTypes are skipped.
                    if (Enum.IsDefined(typeof(VcpTypes), (byte)vcpvalue))
                    {
                        VcpTypes vcp = (VcpTypes)((byte)vcpvalue);

                        int now = 0, max = 0;

                        switch (vcp)
                        {
                            case VcpTypes.GamingWidgetsControls:
                                List<int> glstl = new List<int>();
                                // Left top = 31, left right = 47, right down = 63, right top = 79
                                int[] temp_gv = new int[4] { 0x1f, 0x2f, 0x3f, 0x4f };
                                // Gaming widgets: each corner selector is written and then read
                                // back, and one value is collected per corner; a failed read
                                // simply omits that corner.
                                foreach (int data in temp_gv)
                                {
                                    SetVCP(info, vcp, data);

                                    if (GetVCP(info, vcp, ref now, ref max))
                                    {
                                        glstl.Add(now);
                                    }
                                }
                                VCP gvcp = new VCP((int)vcp, glstl);
                                result.Add(gvcp);
                                break;
                            case VcpTypes.MonitorPrivacyControls:
                                switch (MISCLibrary.GetVCPEACapability(info))
                                {
                                    case VCPEACapability.OldVersion:
                                        if (GetVCP(info, vcp, ref now, ref max))
                                        {
                                            VCP pvcp = new VCP((int)vcp, now);
                                            result.Add(pvcp);
                                        }
                                        break;
                                    case VCPEACapability.NewVersion:
                                        // New-version privacy: each listed sub-code gets FF
                                        // appended and is written as a query, so "FA" becomes
                                        // 0xFAFF, and the reply is read and collected. Only pairs
                                        // where both the write and the read succeed are kept.
                                        List<string> subKeys = info.CapsDataMap["EA"];
                                        if (subKeys != null && subKeys.Count > 0)
                                        {
                                            List<int> pls = new List<int>();
                                            foreach (string tempvcp in subKeys)
                                            {
                                                string tempsubVCP = tempvcp + "FF";
                                                int tempsubVCPInt = int.Parse(tempsubVCP, System.Globalization.NumberStyles.HexNumber);

                                                if (SetVCP(info, vcp, tempsubVCPInt))
                                                {
                                                    if (GetVCP(info, vcp, ref now, ref max))
                                                    {
                                                        pls.Add(now);
                                                    }
                                                }
                                            }

                                            VCP pvcp = new VCP((int)vcp, pls);
                                            result.Add(pvcp);
                                        }
                                        break;
                                }
                                break;
                            default:
                                if (GetVCP(info, vcp, ref now, ref max))
                                {
                                    // Other codes store only their current value; max is
                                    // discarded.
                                    VCP vcppp = new VCP((int)vcp, now);
                                    result.Add(vcppp);
                                }
                                break;
                        }


                    }
                }
            }
            catch (Exception e)
            {
                result = null;
                Logger.LogLine(LogLevel.Debug, String.Format("{0} QueryAllVCPValue exception, e = {1}", GetType().Name, e.Message));
            }

            return result;
        }

        public bool WriteEALayout(int monitorIndex, int activeLayout)
        {
            bool succeed = false;

            bool checkDBLayout = false;

            // The minimal layout
            const int minLayout = 0;
            // The largest layout
            const int maxLayout = 49;

            MonitorInfo monitorinfo = ClassMonitorControllerBase.GetInstance().MonitorInfos[monitorIndex];
            string modelname = monitorinfo.name;


            // device Id is SerialNumber
            string deviceId = monitorinfo?.DeviceID;
            if (deviceId == null) return false;
            // The serial part is the text after the last dot of DeviceID, so "ABC.123" gives
            // "123".
            deviceId = deviceId.Substring(deviceId.LastIndexOf(".", StringComparison.Ordinal) + 1);


            // Layouts outside 0..49 are rejected without touching the database. The layout is
            // written for the virtual desktop derived from the MST flag and index, non-empty
            // layouts are also added to the recently used list, and success reflects only the
            // first write.
            if (activeLayout >= minLayout && activeLayout <= maxLayout)
            {
                // Modify the data of the database
                checkDBLayout = DDMMonitorSettings.setActiveLayout(modelname, deviceId, ClassEASetting.getVirtualDesktopID(monitorinfo.iMST, monitorIndex), activeLayout);

                // Make sure Layout is not Empty
                if (activeLayout != (int)EasyArrangementStyleTableXML.DesktopLayoutTemplate.Empty)
                {
                    DDMMonitorSettings.addtoLayoutMRU(modelname, deviceId, ClassEASetting.getVirtualDesktopID(monitorinfo.iMST, monitorIndex), activeLayout);
                }
            }


            // Database success, to set the database process is completed
            if (checkDBLayout)
            {
                succeed = true;
            }

            return succeed;
        }

        /// <summary>
        /// [english: Communication port setting USB passthrough to pc(On) or hub(Off)
        /// example: ddm.exe -jUSBPassthrough: off -p / dev / null -f test.log]
        /// </summary>
        public static bool USBPassthrough(string param)
        {
            bool ret = true;
            // The switch is case-sensitive, so only lowercase "on" and "off" are accepted. It sets
            // a static flag on ClassVcpEngine and writes nothing to any monitor.
            switch (param)
            {
                case "on":
                    ClassVcpEngine.isUSBPassthroughFirst = true;
                    break;
                case "off":
                    ClassVcpEngine.isUSBPassthroughFirst = false;
                    break;
                default:
                    ret = false;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// [english: Setting update lock
        /// Parameters:
        ///     On: lock update
        ///     Off: unlock update]
        /// </summary>
        /// <returns></returns>
        public static bool Lockupdate(bool bOn)
        {
            PersonalizeSetting personalizettings = ClassPersonalizeSetting.GetInstance().GetPersonalizeSetting();
            // Blocking updates also turns automatic checking off. Unblocking turns it back on and
            // calls UnlockNotifyUpdate, and the result is always true.
            personalizettings.SaveBlockUserUpdate(bOn);

            personalizettings.bAutoCheckUpdate = !bOn;
            personalizettings.SaveAutoCheckUpdate();

            if (!bOn)
                personalizettings.UnlockNotifyUpdate();

            return true;
        }
        /// <summary>
        /// [english: Setting automatically check for update
        /// Parameters:
        ///     On: update automatically
        ///     Off: do not check for update automatically]
        /// </summary>
        public static bool Noupdate(bool bOn)
        {
            PersonalizeSetting personalizettings = ClassPersonalizeSetting.GetInstance().GetPersonalizeSetting();
            // On means no automatic checks, so the stored flag is the inverse of bOn.
            personalizettings.bAutoCheckUpdate = !bOn;
            personalizettings.SaveAutoCheckUpdate();
            return true;
        }
        /// <summary>
        /// [english: Setting notifications (screen corner) for event
        /// Parameters:
        ///     On: 
        ///     Off:     ]
        /// </summary>
        public static bool ScreenNotification(bool bOn)
        {
            PersonalizeSetting personalizettings = ClassPersonalizeSetting.GetInstance().GetPersonalizeSetting();
            personalizettings.bNotification = bOn;
            personalizettings.SaveNotificationPreference();

            return true;
        }
        /// <summary>
        /// [english: Setting rotate the lock, you can use the normal Orientation file
        /// Parameters:
        ///     On: lock rotate
        ///     Off: rotate not locked]
        /// </summary>
        public static bool LockRotate(bool bOn)
        {
            DDMUserSettings.setLockRotate(bOn);

            return true;
        }
        /// <summary>
        /// [english: Setting automatic start-up application
        /// Parameters:
        ///     On: automatic start-up
        ///     Off: not] 
        /// Precautions: If the CLI is not listed in the registry key [HKEY_CURRENT_USER \ SOFTWARE \ Microsoft \ Windows \ CurrentVersion \ Run]
        /// Please add the CLI path on the basis of 'ddm.exe -jAutoStartup: On -p / dev / null -f test.log']
        /// </summary>
        public static bool AutoStartup(bool bOn)
        {
            PersonalizeSetting personalizettings = ClassPersonalizeSetting.GetInstance().GetPersonalizeSetting();
            personalizettings.runStartup = bOn;
            personalizettings.SaveRunStartupPreference();

            return true;
        }
        /// <summary>
        /// [english: Set the monitor to automatically save power in the input off
        /// Parameters:
        ///     Off: not save power
        ///     ReduceBrightness: reduced brightness and save power
        ///     Sleep: power save sleep
        /// instance : ddm.exe -jPowerNap:off -p / dev / null -f test.log]
        /// </summary>
        public static bool PowerNap(int monitorIndex, string param)
        {
            // The index is not checked here; the work happens in SetPowerNapSetting.
            MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance().MonitorInfos;

            MonitorInfo info = infos[monitorIndex];
            return SetPowerNapSetting(info, param);
        }

        public static bool SetPowerNapSetting(MonitorInfo info, string param)
        {
            bool succeed = false;

            if (info == null || string.IsNullOrEmpty(param))
                return false;

            string modelname = info.name;
            string serviceTag = new EDIDParser().GetServiceTag(info.edid);


            if ("Off".IsEquals(param))
            {
                // Off clears only bit 0 of the stored state and keeps the others, so 0x05 becomes
                // 0x04. ReduceBrightness stores 0x03 and Sleep stores 0x05.
                int currState = DDMMonitorSettings.getPowerNap(modelname, serviceTag);
                int setState = currState & (~0x01);
                succeed = DDMMonitorSettings.setPowerNap(modelname, serviceTag, setState);
            }
            else if ("ReduceBrightness".IsEquals(param))
            {
                succeed = DDMMonitorSettings.setPowerNap(modelname, serviceTag, 0x03);
            }
            else if ("Sleep".IsEquals(param))
            {
                succeed = DDMMonitorSettings.setPowerNap(modelname, serviceTag, 0x05);
            }

            // The change notification is sent even for unknown text, which leaves the result
            // false.
            ClassMessage.sendMessage2WPF(TargetJob.PowerNapChanged, 0, 0, null);

            return succeed;
        }

        /// <summary>
        /// [english: Set the application interface language
        /// Parameters:
        ///     English, French, Deutschi, Japanese, Spanish, Portuguese, Chinese, Russian
        /// instance : ddm.exe -jWriteAppLanguage:english -p / dev / null -f test.log]
        /// </summary>
        public static bool WriteAppLanguage(string language, ref int iLanguage)
        {
            bool succeed = false;

            PersonalizeSetting personalizettings = ClassPersonalizeSetting.GetInstance().GetPersonalizeSetting();

            string lang = language.ToLower();

            iLanguage = int.MinValue;

            // Aliases are replaced by names from LanguagesMap entries 1, 8 and 7 before the
            // lookup. The match then compares lowercase names, and iLanguage stays int.MinValue
            // when none fits.
            switch (lang)
            {
                case "german":
                    lang = SupportLanguage.LanguagesMap[1].ToLower();
                    break;
                case "chinese":
                    lang = SupportLanguage.LanguagesMap[8].ToLower();
                    break;
                case "chinese-simplified":
                    lang = SupportLanguage.LanguagesMap[7].ToLower();
                    break;
            }

            bool ok = false;
            foreach (KeyValuePair<int, string> pair in SupportLanguage.LanguagesMap)
            {
                string name = pair.Value.ToLower();
                if (name.Equals(lang))
                {
                    iLanguage = pair.Key;
                    ok = true;
                    break;
                }
            }

            if (ok)
            {
                // Only a changed language is saved, but a language that already matches still
                // counts as success.
                if (iLanguage != personalizettings.Language)
                {
                    personalizettings.Language = iLanguage;
                    personalizettings.SaveLanguage();
                }

                succeed = true;
            }

            return succeed;
        }

        /// <summary>
        /// [english: Setting the automatic brightness / contrast (ON / OFF)
        /// Set the monitor automatically adjust the backlight and display signals according to environmental factors.
        /// Input:
        ///     On: Set automatic brightness
        ///     Off: Cancel the setting
        /// example: ddm.exe -jAutoBrightness:on -p / dev / null -f test.log]
        /// </summary>
        public static bool SetAutoBrightness(MonitorInfo info, bool isOn, bool bSetPrimaryMonitorForSyncOn = false)
        {
            bool succeed = false;

            try
            {
                // Runs only for ALS-capable monitors with Windows HDR off; otherwise it logs and
                // returns false.
                if (info != null && MISCLibrary.IsALSSupport(info) && !info.IsWindowsHDROn)
                {
                    // LockALS serializes this read-modify-write of the sensor control bits with
                    // the other ALS setters below.
                    lock (MISCLibrary.LockALS)
                    {
                        int data = 0, max = 0;

                        // The starting bits come from the cached VCP values, not a live read, so
                        // the write builds on the last value the cache holds.
                        data = info.vcpValues.GetVCPValue(VcpTypes.AmbientLightSensor).Now;
                        max = info.vcpValues.GetVCPValue(VcpTypes.AmbientLightSensor).Max;

                        // With bSetPrimaryMonitorForSyncOn, bit 5 is set and sent as a write of
                        // its own before the main change.
                        if (bSetPrimaryMonitorForSyncOn)
                        {
                            data |= (1 << 5); // bit_5
                            SetVCP(info, VcpTypes.AmbientLightSensorControlValue, data);
                        }

                        if (isOn)
                        {
                            // Bits 0 and 1 select off or auto: 0xFFFC clears both and then one is
                            // set, so a cached 0x21 becomes 0x22 for on and stays 0x21 for off.
                            // The mask also drops anything above bit 15.
                            data &= 0xfffC; //The destination bit is 0
                            data |= (1 << 1);//bit_1
                        }
                        else
                        {
                            data &= 0xfffC; //The destination bit is 0
                            data |= (1 << 0);//bit_0
                        }

                        if (SetVCP(info, VcpTypes.AmbientLightSensorControlValue, data))
                        {
                            succeed = true;

                            // A successful write is copied to the other ALS monitors, and the
                            // brightness/contrast sync state is recalculated.
                            MISCLibrary.SyncALS2AllALSMonitors(info, data);

                            MISCLibrary.CalIsBriConSyncEnabled();
                        }
                        else
                        {
                            int lastError = Marshal.GetLastWin32Error();
                            Logger.LogLine(LogLevel.Official, String.Format("{0} {1} SetVCP({2}) failed, lasterror = {3}", TAG,
                                                                                                        MethodBase.GetCurrentMethod().Name,
                                                                                                        VcpTypes.AmbientLightSensor.ToString(),
                                                                                                        lastError.ToString("X")));
                        }

                        // A background thread then reads the control value back and tells the UI,
                        // whether or not the write succeeded. It runs outside the lock once
                        // started.
                        Thread t123 = new Thread(() =>
                        {
                            GetVCP(info, VcpTypes.AmbientLightSensorControlValue, ref data, ref max);
                            ClassMessage.sendMessage2WPF(TargetJob.OnVcpStatusChange, (byte)VcpTypes.AmbientLightSensorControlValue, data, info);
                        });
                        t123.Start();
                    }
                }
                else
                {
                    Logger.LogLine(LogLevel.Official, String.Format("MISCLibrary.cs {0} failed, {1} doesn't support ALS", MethodBase.GetCurrentMethod().Name, info.name));
                }
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Official, String.Format("{0} {1} exception, e = {2}", TAG,
                                                                              MethodBase.GetCurrentMethod().Name,
                                                                              e.Message));
            }

            return succeed;
        }

        /// <summary>
        /// [english: Setting automatic color temperature (ON / OFF)
        /// Set the monitor to automatically adjust the color temperature according to environmental factors
        /// Input:
        ///     On: set to adjust the color temperature
        ///     Off: Cancel the setting
        /// example: ddm.exe -jAutoColorTemperature:on -p / dev / null -f test.log]
        /// </summary>
        public static bool SetAutoColorTemperature(MonitorInfo info, bool isOn, bool bSetPrimaryMonitorForSyncOn = false)
        {
            bool succeed = false;

            try
            {
                if (info != null && MISCLibrary.IsALSSupport(info) && !info.IsWindowsHDROn)
                {
                    lock (MISCLibrary.LockALS)
                    {
                        int data = 0, max = 0;

                        data = info.vcpValues.GetVCPValue(VcpTypes.AmbientLightSensor).Now;
                        max = info.vcpValues.GetVCPValue(VcpTypes.AmbientLightSensor).Max;

                        if (bSetPrimaryMonitorForSyncOn)
                        {
                            data |= (1 << 5); // bit_5
                            SetVCP(info, VcpTypes.AmbientLightSensorControlValue, data);
                        }

                        // Bit 4 alone switches auto color temperature and the other cached bits
                        // are kept, so 0x22 becomes 0x32 for on.
                        if (isOn)
                        {
                            data |= (1 << 4);
                        }
                        else
                        {
                            data &= ~(1 << 4);
                        }

                        if (SetVCP(info, VcpTypes.AmbientLightSensorControlValue, data))
                        {
                            succeed = true;

                            MISCLibrary.SyncALS2AllALSMonitors(info, data);
                        }
                        else
                        {
                            int lastError = Marshal.GetLastWin32Error();
                            Logger.LogLine(LogLevel.Official, String.Format("{0} {1} SetVCP({2}) failed, lasterror = {3}", TAG,
                                                                                                        MethodBase.GetCurrentMethod().Name,
                                                                                                        VcpTypes.AmbientLightSensor.ToString(),
                                                                                                        lastError.ToString("X")));
                        }

                        Thread t123 = new Thread(() =>
                        {
                            GetVCP(info, VcpTypes.AmbientLightSensorControlValue, ref data, ref max);
                            ClassMessage.sendMessage2WPF(TargetJob.OnVcpStatusChange, (byte)VcpTypes.AmbientLightSensorControlValue, data, info);
                        });
                        t123.Start();
                    }
                }
                else
                {
                    Logger.LogLine(LogLevel.Official, String.Format("MISCLibrary.cs {0} failed, {1} doesn't support ALS", MethodBase.GetCurrentMethod().Name, info.name));
                }
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Official, String.Format("{0} {1} exception, e = {2}", TAG,
                                                                              MethodBase.GetCurrentMethod().Name,
                                                                              e.Message));
            }

            return succeed;
        }

        /// <summary>
        /// [english: Setting primary monitor for sync color. (ON / OFF)
        /// Set the first monitor color synchronization.
        /// Input:
        ///     On: Set color
        ///     Off: Cancel the setting
        /// example: ddm.exe -jSetPrimaryMonitorForSync:on -p / dev / null -f test.log]
        /// </summary>
        public static bool SetPrimaryMonitorForSync(MonitorInfo info, bool isOn)
        {
            bool succeed = false;

            try
            {
                if (info != null && MISCLibrary.IsALSSupport(info) && !info.IsWindowsHDROn)
                {
                    lock (MISCLibrary.LockALS)
                    {
                        int data = 0, max = 0;

                        data = info.vcpValues.GetVCPValue(VcpTypes.AmbientLightSensor).Now;
                        max = info.vcpValues.GetVCPValue(VcpTypes.AmbientLightSensor).Max;

                        // Bit 5 marks the sync primary. Unlike the other ALS setters, no extra
                        // write is made before the main one here.
                        if (isOn)
                        {
                            data |= (1 << 5); // bit_5
                        }
                        else
                        {
                            data &= ~(1 << 5); //The destination bit is 0
                        }

                        if (SetVCP(info, VcpTypes.AmbientLightSensorControlValue, data))
                        {
                            succeed = true;
                            MISCLibrary.SyncALS2AllALSMonitors(info, data);
                        }
                        else
                        {
                            int lastError = Marshal.GetLastWin32Error();
                            Logger.LogLine(LogLevel.Official, String.Format("{0} {1} SetVCP({2}) failed, lasterror = {3}", TAG,
                                                                                                        MethodBase.GetCurrentMethod().Name,
                                                                                                        VcpTypes.AmbientLightSensor.ToString(),
                                                                                                        lastError.ToString("X")));
                        }

                        Thread t123 = new Thread(() =>
                        {
                            GetVCP(info, VcpTypes.AmbientLightSensorControlValue, ref data, ref max);
                            ClassMessage.sendMessage2WPF(TargetJob.OnVcpStatusChange, (byte)VcpTypes.AmbientLightSensorControlValue, data, info);
                        });
                        t123.Start();
                    }
                }
                else
                {
                    Logger.LogLine(LogLevel.Official, String.Format("MISCLibrary.cs {0} failed, {1} doesn't support ALS", MethodBase.GetCurrentMethod().Name, info.name));
                }
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Official, String.Format("{0} {1} exception, e = {2}", TAG,
                                                                              MethodBase.GetCurrentMethod().Name,
                                                                              e.Message));
            }

            return succeed;
        }

        /// <summary>
        /// [english: Setting automatic brightness range
        /// Setting the range of automatically adjust the backlight and signals of the monitor based on ambient light conditions
        /// Input:
        ///     Low, Standard, High
        /// example ddm.exe -jSetAutoBrightnessRange:standard -p / dev / null -f test.log]
        /// </summary>
        public static bool SetAutoBrightnessRange(MonitorInfo info, ALSStructure.AutoBrightnessRange level, bool bSetPrimaryMonitorForSyncOn = false)
        {
            bool succeed = false;

            try
            {
                if (info != null && MISCLibrary.IsALSSupport(info) && !info.IsWindowsHDROn)
                {
                    lock (MISCLibrary.LockALS)
                    {
                        int data = 0, max = 0;

                        data = info.vcpValues.GetVCPValue(VcpTypes.AmbientLightSensor).Now;
                        max = info.vcpValues.GetVCPValue(VcpTypes.AmbientLightSensor).Max;

                        if (bSetPrimaryMonitorForSyncOn)
                        {
                            data |= (1 << 5); // bit_5
                            SetVCP(info, VcpTypes.AmbientLightSensorControlValue, data);
                        }

                        // Bits 6 and 7 hold the range level: 0xFF3F clears them and the level is
                        // shifted in, so level 2 with a cached 0x22 gives 0xA2.
                        data &= 0xFF3F; //The destination bits are 0
                        data |= ((int)level) << 6;

                        if (SetVCP(info, VcpTypes.AmbientLightSensorControlValue, data))
                        {
                            succeed = true;

                            MISCLibrary.SyncALS2AllALSMonitors(info, data);
                        }
                        else
                        {
                            int lastError = Marshal.GetLastWin32Error();
                            Logger.LogLine(LogLevel.Official, String.Format("{0} {1} SetVCP({2}) failed, lasterror = {3}", TAG,
                                                                                                        MethodBase.GetCurrentMethod().Name,
                                                                                                        VcpTypes.AmbientLightSensor.ToString(),
                                                                                                        lastError.ToString("X")));
                        }

                        Thread t123 = new Thread(() =>
                        {
                            GetVCP(info, VcpTypes.AmbientLightSensorControlValue, ref data, ref max);
                            ClassMessage.sendMessage2WPF(TargetJob.OnVcpStatusChange, (byte)VcpTypes.AmbientLightSensorControlValue, data, info);
                        });
                        t123.Start();
                    }
                }
                else
                {
                    Logger.LogLine(LogLevel.Official, String.Format("MISCLibrary.cs {0} failed, {1} doesn't support ALS", MethodBase.GetCurrentMethod().Name, info.name));
                }
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Official, String.Format("{0} {1} exception, e = {2}", TAG,
                                                                              MethodBase.GetCurrentMethod().Name,
                                                                              e.Message));
            }

            return succeed;
        }

        /// <summary>
        /// [english: Read USBC prioritization (USB type c)
        /// Output:
        ///     HighResolution, HighDataSpeed]
        /// </summary>
        public static bool ReadUsbCPrioritization(MonitorInfo info, out string output)
        {
            bool succeed = false;

            output = "Error";

            try
            {
                // Needs the new EA capability version. The query writes F8 with FF in the low byte
                // and then reads 0xF800 for HighResolution or 0xF801 for HighDataSpeed; any other
                // reply keeps "Error" while still returning true.
                if (info != null && MISCLibrary.GetVCPEACapability(info) == VCPEACapability.NewVersion)
                {
                    int setValue = int.MinValue, getValue = int.MinValue;

                    const VcpTypes vcp = VcpTypes.MonitorPrivacyControls;
                    setValue = 0xF8FF;
                    succeed = SetVCP(info, vcp, setValue);

                    Logger.LogLine(LogLevel.Official, String.Format("{0} {1} {2}=SetVCP({3}-{4}, {5}(0x{6}), {7}(0x{8}))", TAG,
                                                                                            MethodBase.GetCurrentMethod().Name,
                                                                                            succeed,
                                                                                            info.name,
                                                                                            info.ServiceTag,
                                                                                            vcp, ((byte)vcp).ToString("X2"),
                                                                                            setValue, setValue.ToString("X")));

                    if (succeed)
                    {
                        int max = int.MinValue;
                        succeed = GetVCP(info, vcp, ref getValue, ref max);

                        if (succeed)
                        {
                            switch (getValue)
                            {
                                case 0xf800:
                                    output = "HighResolution";
                                    break;
                                case 0xf801:
                                    output = "HighDataSpeed";
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Official, String.Format("{0} {1} exception, e = {2}", TAG,
                                                                              MethodBase.GetCurrentMethod().Name,
                                                                              e.Message));
            }

            return succeed;
        }

        /// <summary>
        /// [english: Internal use only!!!
        /// Write USBC prioritization (USB type c)
        /// Output:
        ///     HighResolution: Set the highest display resolution, efficient communication USB type C,
        ///                     advanced monitors support 4K at 60Hz
        ///     HighDataSpeed:  Set maximum data transfer speeds, 
        ///                     advanced monitors support FHD at 60Hz, set to use highDataSpeed mode(USB 3.1 Gen2)]
        /// </summary>
        public static bool WriteUsbCPrioritization(MonitorInfo info, string param)
        {
            bool succeed = false;

            try
            {
                if (info != null && !string.IsNullOrEmpty(param))
                {
                    VcpTypes vcp = VcpTypes.MonitorPrivacyControls;
                    int setValue = int.MinValue;

                    // HighResolution writes 0xF800 and HighDataSpeed 0xF801 to the
                    // privacy-controls code; unknown text writes nothing and returns false.
                    if ("HighResolution".IsEquals(param))
                    {
                        setValue = 0xf800;
                    }
                    else if ("HighDataSpeed".IsEquals(param))
                    {
                        setValue = 0xf801;
                    }

                    // Write VCP command is success. 
                    // Also need to check this vcp return value.
                    if (setValue != int.MinValue)
                    {
                        succeed = SetVCP(info, vcp, setValue);
                        Logger.LogLine(LogLevel.Official, String.Format("{0} {1} {2}=SetVCP({3}-{4}, {5}(0x{6}), {7}(0x{8}))", TAG,
                                                                                 MethodBase.GetCurrentMethod().Name,
                                                                                 succeed,
                                                                                 info.name,
                                                                                 info.ServiceTag,
                                                                                 vcp, ((byte)vcp).ToString("X2"),
                                                                                 setValue, setValue.ToString("X")));
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Official, String.Format("{0} {1} exception, e = {2}", TAG,
                                                                              MethodBase.GetCurrentMethod().Name,
                                                                              e.Message));
            }

            return succeed;
        }

        /// <summary>
        /// [english: Setting built-in speaker
        /// Input:
        ///     Mute,
        ///     UnMute]
        /// </summary>
        public static bool SetSpeaker(MonitorInfo info, List<string> lsParams)
        {
            bool succeed = true;

            // Applies every entry in order and succeeds only if all do; an empty list returns
            // true.
            foreach (string param in lsParams)
            {
                succeed &= SetSpeaker(info, param);
            }

            return succeed;
        }

        public static bool SetSpeaker(MonitorInfo info, string param)
        {
            bool succeed = false;

            try
            {
                if (info != null && !string.IsNullOrEmpty(param))
                {
                    VcpTypes vcp = VcpTypes.SpeakerVolume;
                    int setValue = int.MinValue;

                    // Mute writes 0xFF and Unmute 0xFE to the speaker-volume code; writevolume
                    // uses the same 0xFF for Mute.
                    if ("Mute".IsEquals(param))
                    {
                        setValue = 0xff;
                    }
                    else if ("Unmute".IsEquals(param))
                    {
                        setValue = 0xfe;
                    }
                    else
                    {
                        setValue = int.MinValue;
                    }

                    // Write VCP command is success. 
                    // Also need to check this vcp return value.
                    if (setValue != int.MinValue)
                    {
                        succeed = SetVCP(info, vcp, setValue);
                        Logger.LogLine(LogLevel.Official, String.Format("{0} {1} {2}=SetVCP({3}-{4}, {5}(0x{6}), {7}(0x{8}))", TAG,
                                                                                 MethodBase.GetCurrentMethod().Name,
                                                                                 succeed,
                                                                                 info.name,
                                                                                 info.ServiceTag,
                                                                                 vcp, ((byte)vcp).ToString("X2"),
                                                                                 setValue, setValue.ToString("X")));
                    }
                    else
                    {
                        succeed = false;
                        Logger.LogLine(LogLevel.Official, String.Format("{0} {1} The paramater({2}) is not defined", TAG,
                                                                                            MethodBase.GetCurrentMethod().Name,
                                                                                                param));
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Official, String.Format("{0} {1} exception, e = {2}", TAG,
                                                                              MethodBase.GetCurrentMethod().Name,
                                                                              e.Message));
            }

            return succeed;
        }

        /// <summary>
        /// [english: Setting built-in microphone
        /// Input:
        ///     Mute,
        ///     UnMute]
        /// </summary>
        public static bool SetMicrophone(MonitorInfo info, List<string> lsParams)
        {
            bool succeed = true;

            foreach (string param in lsParams)
            {
                succeed &= SetMicrophone(info, param);
            }

            return succeed;
        }

        public static bool SetMicrophone(MonitorInfo info, string param)
        {
            bool succeed = false;

            try
            {
                if (info != null && !string.IsNullOrEmpty(param))
                {
                    VcpTypes vcp = VcpTypes.MonitorPrivacyControls;
                    int setValue = int.MinValue;

                    // Mute writes 0xF900 and Unmute 0xF901 to the privacy-controls code, whose
                    // high byte selects the sub-function as in the privacy and USB-C commands.
                    if ("Mute".IsEquals(param))
                    {
                        setValue = 0xf900;
                    }
                    else if ("Unmute".IsEquals(param))
                    {
                        setValue = 0xf901;
                    }

                    // Write VCP command is success. 
                    // Also need to check this vcp return value.
                    if (setValue != int.MinValue)
                    {
                        succeed = SetVCP(info, vcp, setValue);
                        Logger.LogLine(LogLevel.Official, String.Format("{0} {1} {2}=SetVCP({3}-{4}, {5}(0x{6}), {7}(0x{8}))", TAG,
                                                                                 MethodBase.GetCurrentMethod().Name,
                                                                                 succeed,
                                                                                 info.name,
                                                                                 info.ServiceTag,
                                                                                 vcp, ((byte)vcp).ToString("X2"),
                                                                                 setValue, setValue.ToString("X")));
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Official, String.Format("{0} {1} exception, e = {2}", TAG,
                                                                              MethodBase.GetCurrentMethod().Name,
                                                                              e.Message));
            }

            return succeed;
        }

        /// <summary>
        /// [english: Set built-in audio profiles]
        /// </summary>
        public static bool WriteAudioProfiles(MonitorInfo info, string audioProfilesName)
        {
            bool succeed = false;

            if (info == null)
            {
                Logger.LogLine(LogLevel.Official, String.Format("{0} {1} error, info=null", TAG,
                                                                MethodBase.GetCurrentMethod().Name));
                return false;
            }
            if (!info.IsMonitorSupportAudioProfiles || string.IsNullOrEmpty(audioProfilesName))
            {
                Logger.LogLine(LogLevel.Official, String.Format("{0} {1} error, info.name={2}, info.ServiceTag={3}, info.IsMonitorSupportAudioProfiles={4}, audioProfilesName={5}", TAG,
                                                                MethodBase.GetCurrentMethod().Name,
                                                                info.name,
                                                                info.ServiceTag,
                                                                info.IsMonitorSupportAudioProfiles,
                                                                audioProfilesName));
                return false;
            }

            // Find that if the audioProfilesName is ok.
            bool isOk = false;
            string wToWriteVcpHexStr = "";
            // The loop has no break, so if two entries share the name, the last one's code is
            // used.
            foreach (var pair in AudioStructure.AudioProfilesName)
            {
                string hexStr = pair.Key;
                string name = pair.Value;

                if (name.IsEquals(audioProfilesName))
                {
                    isOk = true;
                    wToWriteVcpHexStr = hexStr;
                }
            }

            // Find that if the monitor supports audioProfilesName.
            if (isOk)
            {
                isOk = false;

                // The profile must also appear under capability 69 as the same hex text.
                if (info.CapsDataMap.ContainsKey("69"))
                {
                    List<string> AudioPreset = info.CapsDataMap["69"];

                    if(AudioPreset != null && AudioPreset.Contains(wToWriteVcpHexStr))
                    {
                        isOk = true;
                    }
                }
            }

            if (isOk)
            {
                try
                {
                    int Final_value = Int32.Parse(wToWriteVcpHexStr, System.Globalization.NumberStyles.HexNumber);
                    succeed = SetVCP(info, VcpTypes.AudioPreset, Final_value);
                }
                catch
                {


                }
            }
            else
            {

                Logger.LogLine(LogLevel.Official, String.Format("{0} {1} error, info.name={2}, info.ServiceTag={3}, monitor doesn't support {4}", TAG,
                                                                MethodBase.GetCurrentMethod().Name,
                                                                info.name,
                                                                info.ServiceTag,
                                                                audioProfilesName));
            }

            // The UI refresh is sent once the null and support checks pass, whether or not the
            // write happened.
            ClassMessage.sendMessage2WPF(TargetJob.RefreshUI, 0, 0, info);

            return succeed;
        }

        /// <summary>
        /// [english: Read built-in audio profiles]
        /// </summary>
        public static bool ReadAudioProfiles(MonitorInfo info, out string audioProfilesName)
        {
            bool succeed = false;

            audioProfilesName = "";

            if (info == null)
            {
                Logger.LogLine(LogLevel.Official, String.Format("{0} {1} error, info=null", TAG,
                                                                MethodBase.GetCurrentMethod().Name));
                return false;
            }

            if (!info.IsMonitorSupportAudioProfiles)
            {
                Logger.LogLine(LogLevel.Official, String.Format("{0} {1} error, info.name={2}, info.ServiceTag={3}, info.IsMonitorSupportAudioProfiles={4}", TAG,
                                                                MethodBase.GetCurrentMethod().Name,
                                                                info.name,
                                                                info.ServiceTag,
                                                                info.IsMonitorSupportAudioProfiles));
                return false;
            }

            int now = int.MinValue;
            int max = int.MinValue;
            // The read result is unchecked. now starts at int.MinValue, which no hex key parses
            // to, so a reading that leaves it untouched matches nothing.
            GetVCP(info, VcpTypes.AudioPreset, ref now, ref max);

            foreach (var pair in AudioStructure.AudioProfilesName)
            {
                string hexStr = pair.Key;
                string name = pair.Value;

                int hexInt = int.MinValue;
                try
                {
                    hexInt = int.Parse(hexStr, System.Globalization.NumberStyles.HexNumber);
                }
                catch(Exception e)
                {
                    Logger.LogLine(LogLevel.Official, String.Format("{0} {1} error, info.name={2}, info.ServiceTag={3}, int.Parse({4}) exception={5}", TAG,
                                                                MethodBase.GetCurrentMethod().Name,
                                                                info.name,
                                                                info.ServiceTag,
                                                                hexStr,
                                                                e.Message));
                }

                if (hexInt == now)
                {
                    succeed = true;
                    // The name is localized into English through LanguageLibrary, regardless of
                    // the app's own language.
                    audioProfilesName = LanguageLibrary.GetLocalizationString(AudioStructure.AudioProfilesName[hexStr], DDMUserSettings.Languages.en);
                    break;
                }
            }

            return succeed;
        }

        /// <summary>
        /// [english: Write C# CLI log path to registry]
        /// </summary>
        public static void WriteCLILogPathToRegistry(string logPath)
        {
            try
            {
                // Registry.CurrentUser.Name is the hive name, so the combined string is a full key
                // name under HKEY_CURRENT_USER, as Registry.SetValue expects; SetValue creates the
                // key if it is missing.
                string logpath = Path.Combine(Registry.CurrentUser.Name, "SOFTWARE\\Contoso\\DDPMW-NKVM", "DDMSettings");
                Microsoft.Win32.Registry.SetValue(logpath,
                                                  "CLILogPath",
                                                  logPath,
                                                  RegistryValueKind.String);
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Official, String.Format("{0} {1} exception, e = {2}", TAG,
                                                                              MethodBase.GetCurrentMethod().Name,
                                                                              e.Message));
            }
        }

        public static string GetCLILogPathFromRegistry()
        {
            string result = "";

            try
            {
                string logpath = Path.Combine(Registry.CurrentUser.Name, "SOFTWARE\\Contoso\\DDPMW-NKVM", "DDMSettings");

                // Registry.GetValue returns null when the key does not exist and the given default
                // when only the value is missing, so the result can be null as well as empty.
                result = Microsoft.Win32.Registry.GetValue(logpath,
                                                  "CLILogPath",
                                                  "") as string;
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Official, String.Format("{0} {1} exception, e = {2}", TAG,
                                                                              MethodBase.GetCurrentMethod().Name,
                                                                              e.Message));
            }

            return result;
        }



    }
}
