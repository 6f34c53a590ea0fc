/*
 * Offers static calls that read and change a monitor's input source, PIP/PBP layout and
 * limited-software state through the ClassMonitorControllerBase singleton, mostly for its
 * CurrentMonitorIdx. InputSelect reads are retried up to times passes (600 / 200 = 3), pausing 200
 * ms, until the byte taken is a known source; the PIP/PBP getters read the mode only after that.
 * The main source lives in InputSelect, while the three sub sources are packed as 5-bit fields in
 * WindowPos. So SetPBPosition and SetPIPPBPSource read both, change a slot and write WindowPos
 * back. IsNetworkKVMSupportModelChange keeps a count across calls and raises OnChangeEvent only
 * when it crosses zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorreTia.Monitor;
using static DorreTia.Monitor.ClassVcpEngine;
using DorreTia.Utility;
using System.Threading;

namespace DorreTia
{
    /// <summary>
    /// All members are static; the monitor index is read from ClassMonitorControllerBase at each
    /// call rather than stored here.
    /// </summary>
    public class KvmAPI
    {
        public delegate void OnChangeHandler(EventType type);
        /// <summary>
        /// Raised synchronously by Publish_OnChange, so handlers run before
        /// IsNetworkKVMSupportModelChange stores the new count.
        /// </summary>
        public static event OnChangeHandler OnChangeEvent;
        /// <summary>
        /// Monitors that passed the network KVM check on the previous
        /// IsNetworkKVMSupportModelChange call.
        /// </summary>
        public static int CurrentSupportCount = 0;
        private static int GetToleranceTime = 600;
        private static int interval = 200;
        /// <summary>
        /// Retry passes for the input reads: 600 / 200 = 3. GetMainInput pauses interval between
        /// them, while the other loops use a literal 200.
        /// </summary>
        private static int times = ((GetToleranceTime / interval));
        private static string TAG = "KvmAPI";

        #region "API Related"
        public static void Publish_OnChange(EventType type)
        {
            if (OnChangeEvent != null)
            {
                OnChangeEvent(type);
            }
        }

        public static void IsNetworkKVMSupportModelChange()
        {
            try
            {
                // Counts monitors whose name and current MiscBitSupport1 value
                // MISCLibrary.NetworkKVMDetectionLogic accepts; a null MonitorInfos counts as
                // none. Only zero crossings fire: 0 then 2 raises NetworkSupportCT_0toN, 2 then 0
                // raises NetworkSupportCT_Nto0, and 2 then 1 raises nothing.
                int t_CurrentSupportCount = 0;
                MonitorInfo[]? infoList = ClassMonitorControllerBase.GetInstance().MonitorInfos;
                foreach (MonitorInfo info in infoList ?? Enumerable.Empty<MonitorInfo>())
                {
                    if(MISCLibrary.NetworkKVMDetectionLogic(info.name, info.vcpValues.GetVCPValue(VcpTypes.MiscBitSupport1).Now))
                    {
                        t_CurrentSupportCount++;
                    }
                }
                Logger.LogLine(LogLevel.Official, "[IsNetworkKVMSupportModelChange]CurrentSupportCount:" + CurrentSupportCount + ", currentCT:" + t_CurrentSupportCount);
                if(CurrentSupportCount == 0 && t_CurrentSupportCount > 0)
                {
                    Publish_OnChange(EventType.NetworkSupportCT_0toN);
                }
                else if(CurrentSupportCount > 0 && t_CurrentSupportCount == 0)
                {
                    Publish_OnChange(EventType.NetworkSupportCT_Nto0);
                }
                // Skipped when anything above throws, so the previous count stays for the next
                // comparison.
                CurrentSupportCount = t_CurrentSupportCount;
                
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Official, ex.ToString());
            }
        }

        public static Dictionary<string, List<string>>? GetCap()
        {
            return ClassMonitorControllerBase.GetInstance().GetCap();
        }

        public static string GetModelName()
        {
            return ClassMonitorControllerBase.GetInstance().GetCurrMonitorName();
        }

        public static string GetSerialNumber()
        {
            // Returns the text before the first dot, "A1" from "A1.B2". A serial without a dot is
            // returned whole, and one of length 0 or 1 gives "".
            string serial = ClassMonitorControllerBase.GetInstance().GetCurrSerialNum();
            if (serial.Length > 1)
            {
                string[] serialSplit = serial.Split(".");
                if (serialSplit.Length > 0)
                {
                    return serialSplit[0];
                }
            }
            return "";
        }

        public static string GetServiceTag()
        {
            // Returns the text between the first and second dots, "B2" from "A1.B2"; "" when there
            // is no dot or the serial is shorter than two characters.
            string serial = ClassMonitorControllerBase.GetInstance().GetCurrSerialNum();
            if (serial.Length > 1)
            {
                string[] serialSplit = serial.Split(".");
                if (serialSplit.Length > 1)
                {
                    return serialSplit[1];
                }
            }
            return "";
        }

        public static bool GetiMSTState()
        {
            return ClassMonitorControllerBase.GetInstance().GetCurriMST();
        }

        public static void SetMainSource(int iCurrentInputSelect)
        {
            // Writes InputSelect unchecked, then blocks the caller for 500 ms before returning.
            int delayTimeMS = 0;
            int osdControl = 0;
            int monitorIdx = ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx;
            ClassMonitorControllerBase.GetInstance()?.VcpSetCmd(monitorIdx, GetSetMode.Set, VcpTypes.InputSelect, ref osdControl, ref delayTimeMS, iCurrentInputSelect);
            Thread.Sleep(500);
        }

        /// <summary>
        /// Get main input source
        /// </summary>
        /// <returns>&gt;= 0 for current input, -1 for get failed</returns>
        public static int GetMainInput()
        {
            // Reads live from the monitor, since cache defaults to false.
            int monitorIdx = ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx;
            return GetMainInput(monitorIdx);
        }

        public static int GetMainInput(int monitorIdx, bool cache = false)
        {
            // Takes the low byte of InputSelect, so 0x0F11 gives 0x11. A pass succeeds when that
            // byte is a key of the monitor's source-name mapping. After three unmatched passes the
            // last low byte is returned, not -1. -1 remains only when MonitorInfos is null or the
            // first pass throws, for example on an out-of-range monitorIdx.
            int value = 0; 
            int delayTimeMS = 0;
            int current = 0;
            int fcpCurrentInputSource = -1;

            bool valid = false;
            int errCount = 0;
            MonitorInfo[]? infoList = ClassMonitorControllerBase.GetInstance().MonitorInfos;
            if (infoList != null)
            {
                try
                {
                    while (!valid && errCount < times)
                    {
                        var info = infoList[monitorIdx];
                        // With cache set, each pass rereads the stored VCP value instead of
                        // sending a command.
                        if (cache)
                            value = info.vcpValues.GetVCPValue(VcpTypes.InputSelect).Now;
                        else
                            ClassMonitorControllerBase.GetInstance()?.VcpSetCmd(monitorIdx, GetSetMode.Get, VcpTypes.InputSelect, ref value, ref delayTimeMS);

                        var mapping = InputSelectStructure.GetInputSourceNameDefault(info);
                        fcpCurrentInputSource = (value & 0xFF);//Fp Logical source

                        if (mapping.ContainsKey(fcpCurrentInputSource))
                            valid = true;
                        else
                        {
                            Thread.Sleep(interval);
                        }

                        errCount++;
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogLine(LogLevel.Debug, "[GetMainInput]" + ex.ToString());
                }
            }
            return fcpCurrentInputSource;
        }

        public static void SwapPosition(int X, int Y)
        {
            // Sends 0xF000 | X << 4 | Y, so X = 1 and Y = 2 give 0xF012, only when both are below
            // the current mode's window count. The value goes by ref through
            // BlackWhiteList.SetVCPValueForSpecialCase, which can change it before sending. Every
            // exception, including an unknown mode key, is discarded.
            int osdControl = 0;
            int delayTimeMS = 0;
            var monitorIdx = ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx;

            try
            {
                var pipPBPMode = GetPIPPBPMode();

                if (pipPBPMode != -1)
                {
                    int widowCount = InputSelectStructure.PIPPBPMode[pipPBPMode].windowCount;

                    if (X < widowCount && Y < widowCount)
                    {
                        int swapCommand = 0xF000 | (X << 4) | Y;
                        BlackWhiteList.SetVCPValueForSpecialCase(VcpTypes.PIPPBPVideoSwap, ref swapCommand, int.MinValue);
                        ClassMonitorControllerBase.GetInstance()?.VcpSetCmd(monitorIdx, GetSetMode.Set, VcpTypes.PIPPBPVideoSwap, ref osdControl, ref delayTimeMS, swapCommand);
                    }
                }
            }
            catch
            {

            }
        }

        public static int GetPcOutput()
        {
            // Same retry scheme as GetMainInput, but keeps the high byte of InputSelect, so 0x0F11
            // gives 0x0F. The check uses the default mapping built with a null MonitorInfo, and
            // after three unmatched passes the last high byte is returned.
            int value = 0; 
            int delayTimeMS = 0;
            var monitorIdx = ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx;
            bool valid = false;
            int errCount = 0;
            int currentOutputSource = -1;

            try
            {
                while (!valid && errCount < times)
                {
                    var infoList = ClassMonitorControllerBase.GetInstance().MonitorInfos;
                    // An invalid monitorIdx skips the read, so the pass is judged on value 0.
                    if (infoList != null && monitorIdx > -1 && monitorIdx < infoList.Length)
                        GetVCP(infoList[monitorIdx], VcpTypes.InputSelect, ref value, ref delayTimeMS, 1);

                    currentOutputSource = (value >> 8);

                    if (InputSelectStructure.GetInputSourceNameDefault(null).ContainsKey(currentOutputSource))
                        valid = true;
                    else
                    {
                        Thread.Sleep(200);
                    }

                    errCount++;
                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Debug, "[GetPcOutput]" + ex.ToString());
            }

            return currentOutputSource;
        }

        public static void SetPBPosition(int Position, int Source)
        {
            try
            {
                // Position 0 is the main window and 1 to 3 are the WindowPos slots. Sub1 is in
                // bits 0–4, sub2 in bits 5–9 and sub3 in bits 10–14, so subs 1, 2 and 3 pack to
                // 0xC41.
                int[] sources = new int[4] { 0, 0, 0, 0 };
                sources[0] = GetMainInput();
                int value = 0;
                int delayTimeMS = 0;
                var monitorIdx = ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx;
                ClassMonitorControllerBase.GetInstance().VcpSetCmd(monitorIdx, GetSetMode.Get, VcpTypes.WindowPos, ref value, ref delayTimeMS);
                sources[1] = value & 0x1F;
                sources[2] = (value >> 5) & 0x1F;
                sources[3] = (value >> 10) & 0x1F;
                
                // Position 0 with an unchanged source falls to the else branch, where the equality
                // check stops any write.
                if (Position == 0 && Source != sources[0])
                {
                    // The sub sources read above are passed on, so WindowPos is written back with
                    // the sub windows as they were.
                    SetPIPPBPSource(Source, sources[1], sources[2], sources[3]);               
                }
                else
                {
                    var pipPBPMode = GetPIPPBPMode();

                    if (pipPBPMode != -1)
                    {
                        int widowCount = InputSelectStructure.PIPPBPMode[pipPBPMode].windowCount;

                        // Writes only for a position inside the mode's window count and with a
                        // different source; only slots 1 to 3 are packed, since slot 0 is not part
                        // of WindowPos.
                        if (widowCount > Position && sources[Position] != Source)
                        {
                            sources[Position] = Source;

                            int command = (sources[3] << 10) | (sources[2] << 5) | sources[1];
                            ClassMonitorControllerBase.GetInstance().VcpSetCmd(monitorIdx, GetSetMode.Set, VcpTypes.WindowPos, ref value, ref delayTimeMS, command);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Debug, "[SetPBPosition]" + ex.ToString());
            }
        }

        public static int[] GetPBPPosition(int Source)
        {
            // Collects every window index below the window count whose source equals Source. Main
            // 0x11 with WindowPos 0xC41 and two windows gives [1] for Source 1. The result is
            // empty when the mode read fails.
            int[] sources = new int[4] { 0, 0, 0, 0 };
            List<int> positions = new List<int>();

            try
            {
                sources[0] = GetMainInput();
                int value = 0;
                int delayTimeMS = 0;
                var monitorIdx = ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx;
                ClassMonitorControllerBase.GetInstance().VcpSetCmd(monitorIdx, GetSetMode.Get, VcpTypes.WindowPos, ref value, ref delayTimeMS);
                sources[1] = value & 0x1F;
                sources[2] = (value >> 5) & 0x1F;
                sources[3] = (value >> 10) & 0x1F;

                var pipPBPMode = GetPIPPBPMode();

                if (pipPBPMode != -1)
                {
                    int widowCount = InputSelectStructure.PIPPBPMode[pipPBPMode].windowCount;

                    for (int i = 0; i < widowCount; i++)
                    {
                        if (sources[i] == Source)
                            positions.Add(i);
                    }
                }
                
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Debug, "[GetPBPPosition]" + ex.ToString());
            }

            return positions.ToArray();
        }

        /// <summary>
        /// Set main input PIP PBP Mode (0~4)
        /// </summary>
        /// <param name="mode"></param>
        public static void SetPIPPBPMode(int mode)
        {
            // The mode is written without a range check or a read-back.
            int osdControl = 0;
            int delayTimeMS = 0;
            ClassMonitorControllerBase.GetInstance()?.VcpSetCmd(ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx, GetSetMode.Set, VcpTypes.PIPPBPMode, ref osdControl, ref delayTimeMS, mode);
        }

        /// <summary>
        /// Get main input PIP PBP Mode
        /// </summary>
        /// <returns>Current mode, -1 for get failed</returns>
        public static int GetPIPPBPMode()
        {
            int monitorIdx = ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx;
            return GetPIPPBPMode(monitorIdx);
        }

        /// <summary>
        /// Get input source PIP PBP Mode
        /// </summary>
        /// <param name="monitorIdx"></param>
        /// <returns>Current mode, -1 for get failed</returns>
        public static int GetPIPPBPMode(int monitorIdx)
        {
            // Reads InputSelect until its low byte is a key of InputSelectNameDefault, for up to
            // times passes, and only then reads PIPPBPMode once into pipPBPMode. The result stays
            // -1 when no pass recognises the input or a read throws; every caller here checks for
            // -1 before indexing InputSelectStructure.PIPPBPMode.
            int value = 0; 
            int delayTimeMS = 0;
            int count = 0;
            int pipPBPMode = -1;
            int modeDelayTimeMS = -1;
            bool valid = false;

            try
            {
                while (!valid && count < times)
                {
                    ClassMonitorControllerBase.GetInstance()?.VcpSetCmd(monitorIdx, GetSetMode.Get, VcpTypes.InputSelect, ref value, ref delayTimeMS);
                    var tpInputSelect = (value >> 8);
                    var fpInputSelect = (value & 0xFF);

                    if (InputSelectStructure.InputSelectNameDefault.ContainsKey(fpInputSelect))
                    {
                        valid = true;
                        ClassMonitorControllerBase.GetInstance()?.VcpSetCmd(monitorIdx, GetSetMode.Get, VcpTypes.PIPPBPMode, ref pipPBPMode, ref modeDelayTimeMS);
                    }
                    else
                    {
                        Thread.Sleep(200);
                    }
                    count++;
                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Debug, "[GetPIPPBPMode]" + ex.ToString());
            }

            return pipPBPMode;
        }

        /// <summary>
        /// Set main input's pip&pbp source
        /// </summary>
        /// <param name="mainSource"></param>
        /// <param name="sub1Source"></param>
        /// <param name="sub2Source"></param>
        /// <param name="sub3Source"></param>
        public static void SetPIPPBPSource(int mainSource = 0, int sub1Source = 0, int sub2Source = 0, int sub3Source = 0)
        {
            try
            {
                // Once the mode is read, the sub arguments become the new WindowPos value on both
                // paths, so passing 0 for a sub clears that slot.
                int value = 0;
                int delayTimeMS = 0;
                var monitorIdx = ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx;
                int pipPBPMode = GetPIPPBPMode();

                if (pipPBPMode != -1)
                {
                    int widowCount = InputSelectStructure.PIPPBPMode[pipPBPMode].windowCount;
                    int[] sources = new int[4] { 0, 0, 0, 0 };
                    // With mainSource 0 the main input is not read and slot 0 stays 0, so the
                    // equality below holds and no InputSelect write happens when there are several
                    // windows.
                    if (mainSource != 0)
                    {
                        sources[0] = GetMainInput();
                    }

                    if (widowCount > 1)
                    {
                        ClassMonitorControllerBase.GetInstance().VcpSetCmd(monitorIdx, GetSetMode.Get, VcpTypes.WindowPos, ref value, ref delayTimeMS);
                        sources[1] = value & 0x1F;
                        sources[2] = (value >> 5) & 0x1F;
                        sources[3] = (value >> 10) & 0x1F;
                    }

                    int command = (sub3Source << 10) | (sub2Source << 5) | sub1Source;
                    if (mainSource == sources[0] && widowCount > 1)// no refresh Windpos, due to performance issue
                    {
                        ClassMonitorControllerBase.GetInstance().VcpSetCmd(monitorIdx, GetSetMode.Set, VcpTypes.WindowPos, ref value, ref delayTimeMS, command);
                    }
                    else
                    {// only inputselect can switch sub inputs                    
                        // If the requested main is now in sub window n and the current main is
                        // requested for sub n, swap 0xF00n is sent, the same as SwapPosition with
                        // X = 0 and Y = n. For example, main 0x11 and sub1 0x0F, called with main
                        // 0x0F and sub1 0x11, sends 0xF001.
                        if (sources[0] == sub1Source && sources[1] == mainSource)
                            ClassMonitorControllerBase.GetInstance().VcpSetCmd(monitorIdx, GetSetMode.Set, VcpTypes.PIPPBPVideoSwap, ref value, ref delayTimeMS, 0xF001);
                        else if (sources[0] == sub2Source && sources[2] == mainSource)
                            ClassMonitorControllerBase.GetInstance().VcpSetCmd(monitorIdx, GetSetMode.Set, VcpTypes.PIPPBPVideoSwap, ref value, ref delayTimeMS, 0xF002);
                        else if (sources[0] == sub3Source && sources[3] == mainSource)
                            ClassMonitorControllerBase.GetInstance().VcpSetCmd(monitorIdx, GetSetMode.Set, VcpTypes.PIPPBPVideoSwap, ref value, ref delayTimeMS, 0xF003);
                        else
                        {
                            // Otherwise the main input is switched and the thread waits 1000 ms
                            // before the WindowPos write.
                            ClassMonitorControllerBase.GetInstance().VcpSetCmd(monitorIdx, GetSetMode.Set, VcpTypes.InputSelect, ref value, ref delayTimeMS, mainSource);
                            Thread.Sleep(1000);
                        }
                        ClassMonitorControllerBase.GetInstance().VcpSetCmd(monitorIdx, GetSetMode.Set, VcpTypes.WindowPos, ref value, ref delayTimeMS, command);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Debug, "[SetPIPPBPSource]" + ex.ToString());
            }
        }

        /// <summary>
        /// Get input source (During PBP&PIP mode)
        /// </summary>
        /// <param name="Position"></param>
        /// <returns>Source code@GetSourceCode for -1/main input</returns>
        public static int GetPIPPBPSource(int Position)
        {
            try
            {
                // Position 0 returns GetMainInput, and 1 to 3 return their WindowPos slot when
                // below the window count. A negative position, one at or above the window count, a
                // failed mode read or an exception gives -1.
                if(Position == 0)
                {
                    return GetMainInput();
                }
                int pipPBPMode = GetPIPPBPMode();
                if (pipPBPMode != -1)
                {
                    int widowCount = InputSelectStructure.PIPPBPMode[pipPBPMode].windowCount;
                    if (widowCount <= Position)
                        return -1;
                    int[] sources = new int[4] { 0, 0, 0, 0 };
                    int value = 0;
                    int delayTimeMS = 0;
                    var monitorIdx = ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx;

                    ClassMonitorControllerBase.GetInstance().VcpSetCmd(monitorIdx, GetSetMode.Get, VcpTypes.WindowPos, ref value, ref delayTimeMS);
                    sources[1] = value & 0x1F;
                    sources[2] = (value >> 5) & 0x1F;
                    sources[3] = (value >> 10) & 0x1F;

                    if (Position > 0 && Position < 4)//some monitor may not support pip pbp cmd
                    {
                        return sources[Position];
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Debug, "[GetPIPPBPSource]" + ex.ToString());
            }

            return -1;
        }

        /// <summary>
        /// Get whether main input support PIP&PBP
        /// </summary>
        /// <returns>false for monitor not support</returns>
        public static bool GetPIPPBPSupported()
        {
            // Only checks that the current monitor's capability string contains "E9(" without
            // parsing the modes; there is no try, so lookup failures reach the caller.
            if (ClassMonitorControllerBase.GetInstance().MonitorInfos == null)
                return false;

            var monitorIdx = ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx;
            string? result = ClassMonitorControllerBase.GetInstance().MonitorInfos![monitorIdx].CapabilityString;
            int pipPBPIndex = result.IndexOf("E9(", StringComparison.Ordinal);
            if (pipPBPIndex == -1)
                return false;
            
            return true;
        }

        /// <summary>
        /// Get the mode that support PIP&PBP
        /// </summary>
        /// <returns>int array that refer to supported PIP&PBP mode</returns>
        public static int[] GetPIPPBPSupportMode()
        {
            List<int> result = new List<int>();

            try
            {
                // Keeps, in capability-string order, the parsed codes that PIPPBPMode knows and
                // that have more than one window.
                List<int> pipPBPModeList = parseSupportPIPPBPModeList();

                foreach (int mode in pipPBPModeList)
                {
                    if (InputSelectStructure.PIPPBPMode.ContainsKey(mode))
                    {
                        if (InputSelectStructure.PIPPBPMode[mode].windowCount > 1)//doule check
                        {
                            result.Add(mode);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Debug, "[GetPIPPBPSupportMode]" + ex.ToString());
            }
                       
            return result.ToArray(); ;
        }

        //Analyze the capability string
        //05 - (01 02)  PIP 1920 x 1080 (Main 1, Sub 2)
        //06 - (01 15)  PBP 3840 x 2160 (Main 1, Sub 21)
        //08 - (01 25)  PBP 3840 x 2160 (Main 1, Sub 15)
        //09 - (04 05 06 07)  PBP 3840 x 2160 (Main 4, Sub 5, Sub 6, Sub 7)
        //   E9(00 05 06 08 09)  Window Size
        private static List<int> parseSupportPIPPBPModeList()
        {
            int monitorIdx = ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx;
            List<int> result = new List<int>();
            try
            {
                if (ClassMonitorControllerBase.GetInstance().MonitorInfos == null)
                    return result;
                
                string? cs = ClassMonitorControllerBase.GetInstance().MonitorInfos![monitorIdx].CapabilityString;
                int start = cs.IndexOf("E9(", StringComparison.Ordinal);
                if (start == -1)
                    return result;
                // end is the offset of the first ")" after start: in "E9(00 05 06)", end is 11 and
                // Substring(start + 3, 8) yields "00 05 06". Without a closing parenthesis, end is
                // -1, Substring throws, and the catch returns an empty list.
                int end = cs.Substring(start).IndexOf(")", StringComparison.Ordinal);
                string[]? es = cs.Substring(start + 3, end - 3).Split(" ");

                foreach (string e in es)
                {
                    string token = e.Trim();
                    if (token.Length > 0)
                    {
                        // Tokens are hexadecimal, so "09" gives 9 and "1A" gives 26. A token that
                        // fails to parse ends the loop through the catch, keeping the codes added
                        // before it.
                        result.Add(int.Parse(token, System.Globalization.NumberStyles.HexNumber));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Debug, String.Format("{0} parseSupportPIPPBPModeList exception, e = {1}", TAG, ex.ToString()));

            }
            return result;
        }

        public static int[] GetAllSource(int monitorIdx)
        {
            // Slots that are not read stay 0, so a failed mode read returns four zeros. The main
            // source comes from the cached value, so GetMainInput sends no command here.
            int[] sources = new int[4] { 0, 0, 0, 0 };
            int pipPBPMode = GetPIPPBPMode(monitorIdx);
            
            try
            {
                if (pipPBPMode != -1)
                {
                    int widowCount = InputSelectStructure.PIPPBPMode[pipPBPMode].windowCount;

                    int value = 0;
                    int delayTimeMS = 0;
                    sources[0] = GetMainInput(monitorIdx, true);

                    if (widowCount > 1)
                    {
                        ClassMonitorControllerBase.GetInstance().VcpSetCmd(monitorIdx, GetSetMode.Get, VcpTypes.WindowPos, ref value, ref delayTimeMS);
                        sources[1] = value & 0x1F;
                        sources[2] = (value >> 5) & 0x1F;
                        sources[3] = (value >> 10) & 0x1F;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Debug, "[GetAllSource]" + ex.ToString());
            }

            return sources;
        }

        /// <summary>
        /// Get whether Limited SW exist.
        /// </summary>
        /// <returns>Limited SW state. false for normal monitor (full access)</returns>
        public static bool IsLimitedSWExist()
        {
            try
            {
                // Returns false only when bLimitedSW is FullAccess; a null MonitorInfos or an
                // exception, such as an out-of-range index, returns true.
                MonitorInfo[]? infoList = ClassMonitorControllerBase.GetInstance().MonitorInfos;
                if (infoList != null)
                {
                    int monitorIdx = ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx;
                    return (infoList[monitorIdx].bLimitedSW != LimitedSWType.FullAccess);
                }
                else//monitor disconnected
                    return true;
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Debug, "[IsLimitedSwExist]" + ex.ToString());
            }
            return true;
        }

        #endregion


    }

}
