/*
 * Keeps lists of monitor model names that switch on per-model behaviour, and parses a DDC/CI
 * capabilities string. BlackWhiteList matches a monitor's name against these lists and can rewrite
 * a VCP value in place for some models. ClassDDCCIProcessCaps first checks the capabilities
 * string, then pads every ")" with spaces and splits on spaces. It walks the tokens after the one
 * holding "VCP(", filling a dictionary that maps each code to its list of values, or to null. Both
 * classes catch exceptions, log them and return false.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DorreTia.Monitor
{
    public class BlackWhiteList
    {
        /// <summary>
        /// Holds no entries, so a lookup against it never matches.
        /// </summary>
        public static readonly string[] MonitorSupportHDRWhiteList = {  };

        public static readonly string[] MonitorSupportHDRBlackList = {             
            "U3224KB",
            "U3224KBA"
        };

        /// <summary>
        /// IsMonitorSupportInputAAMode matches these as whole names, ignoring case, so a suffixed
        /// model such as "UP2720QA" needs its own entry.
        /// </summary>
        private static readonly string[] MonitorSupportInputAAModeList = {
            "UP3221Q",
            "U4320Q",
            "UP2720Q",
            "UP2720QA",
            "U4323QE"
        };

        private const string TAG = "BlackWhiteList";

        /// <summary>
        /// Returns true only when info is non-null and its name equals an entry. A null info gives
        /// false, and the result is logged either way.
        /// </summary>
        public static bool IsMonitorSupportInputAAMode(MonitorInfo info)
        {
            bool isSupport = false;
            if (info != null)
            {
                foreach (string str in MonitorSupportInputAAModeList)
                {
                    if (info.name.Equals(str, StringComparison.OrdinalIgnoreCase))
                    {
                        isSupport = true;
                        break;
                    }
                }
            }
            Logger.LogLine(LogLevel.Debug, String.Format("{0} {1} IsMonitorSupportInputAAMode = {2}", TAG, System.Reflection.MethodBase.GetCurrentMethod().Name, isSupport));
            return isSupport;
        }

        /// <summary>
        /// The value is rewritten in place, and only for models whose name contains UP2720Q or
        /// U4919DW. If CurrentMonitorIdx is left at Int32.MinValue, the controller's current
        /// monitor index is used.
        /// </summary>
        public static bool SetVCPValueForSpecialCase(VcpTypes vcp, ref int value, int CurrentMonitorIdx = Int32.MinValue)
        {
            bool changed = false;

            try
            {
                var Monitors = Monitor.ClassMonitorControllerBase.GetInstance().MonitorInfos;
                if (Monitors == null)
                    return false;

                if (CurrentMonitorIdx == Int32.MinValue)
                {
                    CurrentMonitorIdx = Monitor.ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx;
                }

                // An index outside MonitorInfos throws, and the catch below logs it and leaves
                // value untouched.
                var info = Monitors[CurrentMonitorIdx];
                // This is a substring test on the upper-cased name, so "UP2720QA" matches here,
                // unlike the exact match in IsMonitorSupportInputAAMode.
                if (info != null && (info.name.ToUpper().Contains("UP2720Q") || info.name.ToUpper().Contains("U4919DW")))
                {
                    switch (vcp)
                    {
                        case VcpTypes.PIPPBPVideoSwap:
                            // Any bit in the top nibble forces the whole value to 0xf000. For
                            // example, 0x1003 becomes 0xf000, while 0x0003 is kept.
                            if ((value & 0xf000) > 0)
                            {
                                value = 0xf000;
                            }
                            break;
                        default:

                            break;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Debug, String.Format("MISC SetVCPValueForSpecialCase exception, e = {0}", e.ToString()));
            }
            return changed;
        }
    }

    public class ClassDDCCIProcessCaps
    {
        /// <summary>
        /// Returns false for a null string, for unbalanced parentheses, when MCCS_VER or PROT is
        /// missing, or on any exception. CapsDataMap may already hold some keys when a failure
        /// happens partway.
        /// </summary>
        public static bool startProcess(ref Dictionary<string, List<string> > CapsDataMap, string caps)
        {
            try
            {
                if (caps == null)
                {
                    return false;
                }
                // Counts "(" by splitting on it: "a(b(c" splits into 3 parts, giving 2.
                int nCountLeft = caps.Split('(').Length - 1;
                int nCountRight = caps.Split(')').Length - 1;
                if (nCountLeft != nCountRight)
                {
                    Logger.LogLine(LogLevel.Official, string.Format("[Process Cap] Error: left count:{0}, right count:{1} not equal. Cap string is incomplete.", nCountLeft, nCountRight));
                    return false;
                }
                if (!(caps.Contains("MCCS_VER") && caps.Contains("PROT")))
                {
                    Logger.LogLine(LogLevel.Official, string.Format("[Process Cap] Error: Cap string not contain prot or mccs_ver."));
                    return false;
                }
                // Spaces around ")" are first removed, then added back evenly, so every ")"
                // becomes its own token: "14(05 08) 60(" turns into "14(05 08 ) 60(".
                caps = caps.Replace(") ", ")");
                caps = caps.Replace(" )", ")");
                caps = caps.Replace(")", " ) ");

                string[] code = null;
                // Repeated spaces produce empty tokens; the list loop below skips them by length.
                string[] array = caps.Split(" ");
                int index = 0;
                // A string without "MODEL(" throws here, and the catch turns that into a false
                // result.
                var modelName = caps.Split("MODEL(")[1].Split(")")[0];
                // Token 0 is never tested. If no later token holds "VCP", the index runs off the
                // array and the catch returns false.
                while (!array[++index].Contains("VCP"))
                { }

                // The code glued to "VCP(" becomes the first key, for example "VCP(02" gives "02",
                // with no value list.
                string key = array[index].Substring(array[index].IndexOf("VCP(", StringComparison.Ordinal) + "VCP(".Length);
                // Dictionary.Add throws on a repeated key, so a capabilities string that lists a
                // code twice makes the method return false.
                CapsDataMap.Add(key, null);

                while (true)
                {
                    index++;

                    if (index == array.Length)
                        break;
                    // Parsing stops at the first of these top-level fields, so everything after it
                    // is ignored.
                    if (array[index].Contains("MCCS_VER") || array[index].Contains("MSWHQL") || array[index].Contains("ASSET_EEP"))
                        break;

                    // A token with "(" opens a value list. For example, "14(05 08 0B )" gives key
                    // "14" with the list ["05","08","0B"].
                    if (array[index].Contains("("))
                    {
                        List<string> list = new List<string>();
                        key = array[index].Split("(")[0];
                        string tempString = array[index].Split("(")[1];
                        if (tempString.Length > 0)
                            list.Add(tempString);

                        while (!array[++index].Contains(")"))
                        {
                            if (array[index].Length > 0)
                                list.Add(array[index]);
                        }
                        // A lone ")" adds nothing; only a longer token ending the list has its
                        // remainder kept.
                        if (array[index].Length > 1)
                        {
                            tempString = array[index].Replace(")", "");
                            if (tempString.Length > 0)
                                list.Add(tempString);
                        }
                        CapsDataMap.Add(key, list);

                        if (code != null && code.Length > 1 && code[1].Length > 0)
                        {
                            CapsDataMap.Add(code[1], null);
                        }
                        code = null;
                    }
                    else if (array[index] != ")")
                        CapsDataMap.Add(array[index], null);
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Official, "[Process Cap] error:" + e.Message.ToString());
                return false;
            }
        }
    }
}
