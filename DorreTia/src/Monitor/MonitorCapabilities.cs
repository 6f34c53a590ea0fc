/*
 * Answers feature questions about one monitor by reading its parsed capability map, CapsDataMap,
 * in which each code key holds a list of string values, along with its model name and a few live
 * settings. Each public static method takes a MonitorInfo. The boolean feature checks treat a null
 * one as unsupported. The PxP full-screen and page-visibility checks default to true for null, and
 * the PxP mode list comes back empty. The gaming check feeds both page-visibility methods, and the
 * PxP mode list is built once and then cached on the MonitorInfo itself. Many checks log their
 * result at Official level before returning.
 */
using DorreTia.Utility;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace DorreTia.Monitor
{
    public class MonitorCapabilities
    {
        private const string TAG = "MonitorCapabilities";

        /// <summary>
        /// check if the monitor is one of Gaming supported by DDM or not.
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static bool isMonitorSupportOneOfGaming(MonitorInfo info)
        {
            // The result is true only when a series keyword is found for the model name and the
            // capability test below passes; a null info or an unknown series leaves it false.
            bool bSupported = false;
            if (info != null)
            {
                // The keyword is the trimmed, uppercased series, so the comparisons below are
                // exact matches against "AW", "G" and "S".
                string? sKeyword = MonitorCategoryTable.GetModelSeires(info.name)?.Trim()?.ToUpper();
                if (sKeyword != null)
                {
                    try
                    {
                        // The empty branch is the unsupported case. Negated, support means one of
                        // three things: the keyword is not "AW" and key EC exists; key F4 exists;
                        // or key E3 exists with keyword "AW", "G" or "S". For example, keyword "G"
                        // with only E3 is supported. Keyword "AW" with only EC is not, because the
                        // first clause passes and neither F4 nor E3 is present.
                        if ((sKeyword.Equals("AW") || !info.CapsDataMap.ContainsKey("EC")) && !info.CapsDataMap.ContainsKey("F4") && (!info.CapsDataMap.ContainsKey("E3") || (!sKeyword.Equals("AW") && !sKeyword.Equals("G") && !sKeyword.Equals("S"))))
                        {

                        }
                        else
                        {
                            bSupported = true;
                        }
                    }
                    catch (Exception e)
                    {
                        // Any exception leaves the result false and is only logged.
                        Logger.LogLine(LogLevel.Official, string.Format("{0} {1} exception, e = {2}", TAG, MethodBase.GetCurrentMethod().Name, e.Message));
                    }
                }
            }
            // With a null info, the name argument formats as empty text, so the line still prints
            // the result.
            Logger.LogLine(LogLevel.Official, string.Format("{0} {1}, {2}={3}", TAG, MethodBase.GetCurrentMethod().Name, info?.name, bSupported));
            return bSupported;
        }

        /// <summary>
        /// check if the monitor support Win11 HDR or not, and which way the HDR is controlled.
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static bool IsMonitorSupportHDR(MonitorInfo info, out MonitorHDRType type)
        {
            // The checks run in a fixed order and the first one that decides ends the search:
            // whitelist, blacklist, then the F4, EA and E2 capability values.
            bool bSupported = false;
            type = MonitorHDRType.UnKnow;
            if (info != null)
            {
                var name = info.name;

                // check if monitor is in whitelist
                if (!bSupported)
                {
                    var inWhiteList = BlackWhiteList.MonitorSupportHDRWhiteList;
                    foreach (var item in inWhiteList)
                    {
                        // The model name must match exactly, ignoring case; a whitelist hit yields
                        // true while type stays UnKnow, since no capability check runs afterwards.
                        if (name.Equals(item, StringComparison.OrdinalIgnoreCase))
                        {
                            bSupported = true;
                            Logger.LogLine(LogLevel.Official, $"{TAG} {MethodBase.GetCurrentMethod().Name}, {name} is in the white list");
                            break;
                        }
                    }
                }

                // check if monitor is in blacklist
                if (!bSupported)
                {
                    var inBlackList = BlackWhiteList.MonitorSupportHDRBlackList;
                    foreach (var item in inBlackList)
                    {
                        // A blacklist hit always returns from inside this block, skipping the
                        // capability checks and the closing log line.
                        if (name.Equals(item, StringComparison.OrdinalIgnoreCase))
                        {
                            Logger.LogLine(LogLevel.Official, $"{TAG} {MethodBase.GetCurrentMethod().Name}, {name} is in the black list");

                            // Only these two models can override the blacklist, and only through
                            // their firmware text.
                            switch (name.ToUpper())
                            {
                                case "U3224KB":
                                case "U3224KBA":
                                    // The firmware is compared as text, not as a number: "M2T106"
                                    // passes and "M2T104" does not. A null firmware makes the
                                    // comparison null, which fails the >= test and falls through
                                    // to return false.
                                    var fw = new DiagnosticReport()?.getFW(info)?.ToUpper();
                                    if (fw?.CompareTo("M2T105") >= 0)
                                    {
                                        type = MonitorHDRType.OldVCPEA;
                                        return true;
                                    }
                                    break;
                                default:
                                    break;
                            }
                            return false;
                        }
                    }
                }

                // check if having cap string F4 with one of HDR presets
                if (!bSupported)
                {
                    // This is reached only when the model is on neither list.
                    if (info.CapsDataMap.ContainsKey("F4"))
                    {
                        var li = info.CapsDataMap["F4"];
                        if (li != null)
                        {
                            foreach (var strF4value in li)
                            {
                                // int.MinValue marks an entry that failed to parse; it lies
                                // outside the range tested below, so such entries are logged and
                                // then skipped.
                                int cpF4Value = int.MinValue;

                                try
                                {
                                    // Entries are hex text without a prefix; for example, "44"
                                    // parses to 0x44, which falls in the range below.
                                    cpF4Value = int.Parse(strF4value, System.Globalization.NumberStyles.HexNumber);
                                }
                                catch (Exception e)
                                {
                                    Logger.LogLine(LogLevel.Official, string.Format("{0} {1}, {2} the Cap. String F4 is illegal. e={3}", TAG, MethodBase.GetCurrentMethod().Name, name, e.Message));
                                }

                                // The range 0x41 to 0x46 is inclusive; the first matching entry
                                // sets type VCPF4 and stops the scan.
                                if (cpF4Value >= 0x41 && cpF4Value <= 0x46)
                                {
                                    bSupported = true;
                                    type = MonitorHDRType.VCPF4;
                                    Logger.LogLine(LogLevel.Official, $"{TAG} {MethodBase.GetCurrentMethod().Name}, {name} Cap. String F4 contains one of HDR preset(0x{cpF4Value:X2})");
                                    break;
                                }
                            }
                        }
                    }
                }
                // check if having cap string EA #FE
                if (!bSupported)
                {
                    if (info.CapsDataMap.ContainsKey("EA"))
                    {
                        var li = info.CapsDataMap["EA"];
                        if (li != null)
                        {
                            foreach (var strEAvalue in li)
                            {
                                // Entries are trimmed and uppercased, so " fe " counts as "FE".
                                string? cpEAValue = strEAvalue?.Trim()?.ToUpper();
                                if (cpEAValue != null)
                                {
                                    // An exact "FE" gives NewVCPEA, while "FE00" or "FE01" give
                                    // OldVCPEA; whichever matching entry comes first in list order
                                    // wins.
                                    if (cpEAValue.Equals("FE"))
                                    {
                                        bSupported = true;
                                        type = MonitorHDRType.NewVCPEA;
                                        break;
                                    }
                                    else if (cpEAValue.Equals("FE00") || cpEAValue.Equals("FE01"))
                                    {
                                        bSupported = true;
                                        type = MonitorHDRType.OldVCPEA;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                // check if having cap string E2 with one of HDR values
                if (!bSupported)
                {
                    // E2 is consulted last, only when neither F4 nor EA produced a match.
                    if (info.CapsDataMap.ContainsKey("E2"))
                    {
                        var li = info.CapsDataMap["E2"];
                        if (li != null)
                        {
                            foreach (var strE2value in li)
                            {
                                // This uses the same sentinel as the F4 scan, so a value that
                                // fails to parse can't fall in either range below.
                                int cpE2Value = int.MinValue;

                                try
                                {
                                    cpE2Value = int.Parse(strE2value, System.Globalization.NumberStyles.HexNumber);
                                }
                                catch (Exception e)
                                {
                                    Logger.LogLine(LogLevel.Official, string.Format("{0} {1}, {2} the Cap. String E2 is illegal. e={3}", TAG, MethodBase.GetCurrentMethod().Name, name, e.Message));
                                }

                                // There are two inclusive ranges, 0x23 to 0x28 and 0x3A to 0x3C;
                                // for example, "3B" parses to 0x3B and matches, while "29" does
                                // not.
                                if ((cpE2Value >= 0x23 && cpE2Value <= 0x28) || (cpE2Value >= 0x3A && cpE2Value <=0x3C))
                                {
                                    bSupported = true;
                                    type = MonitorHDRType.VCPE2;
                                    Logger.LogLine(LogLevel.Official, $"{TAG} {MethodBase.GetCurrentMethod().Name}, {name} Cap. String E2 contains 0x{cpE2Value:X2}");
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            // This line is reached for null info, whitelist hits and every capability-based
            // outcome, but never after a blacklist hit.
            Logger.LogLine(LogLevel.Official, string.Format("{0} {1}, {2}={3}, type={4}", TAG, MethodBase.GetCurrentMethod().Name, info?.name, bSupported, type));
            return bSupported;
        }

        /// <summary>
        /// check if the monitor supports full function of Ambient light sensor
        /// full function = Brightness Mapping + Color Mapping
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static bool IsMonitorSupportALSFullFunction(MonitorInfo info)
        {
            Logger.LogLine(LogLevel.Debug, string.Format("{0} {1} IN, info.name={2}", TAG, MethodBase.GetCurrentMethod().Name, info?.name));
            // The result is true when any entry under key 66, trimmed and uppercased, is "0F02" or
            // "00F2"; later entries never reset it to false.
            bool bSupported = false;
            if (info != null)
            {
                if (info.CapsDataMap.ContainsKey("66"))
                {
                    List<string> list = info.CapsDataMap["66"];
                    foreach (string type in list)
                    {
                        Logger.LogLine(LogLevel.Debug, string.Format("{0} {1}, cap in 66={2}", TAG, MethodBase.GetCurrentMethod().Name, type));
                        if (!String.IsNullOrEmpty(type))
                        {
                            // The break only leaves the switch, so the loop keeps scanning the
                            // remaining entries; the continue in default just moves on to the next
                            // one.
                            switch (type?.Trim()?.ToUpper())
                            {
                                case "0F02":
                                case "00F2":
                                    bSupported = true;
                                    break;
                                default:
                                    continue;
                            }
                        }
                    }
                }
                else
                {
                    Logger.LogLine(LogLevel.Debug, string.Format("{0} {1}, CapsDataMap doesn't contain 66", TAG, MethodBase.GetCurrentMethod().Name));
                }
            }
            else
            {
                Logger.LogLine(LogLevel.Official, string.Format("{0} {1}, info=null", TAG, MethodBase.GetCurrentMethod().Name));
            }
            Logger.LogLine(LogLevel.Official, string.Format("{0} {1}, {2}={3}", TAG, MethodBase.GetCurrentMethod().Name, info?.name, bSupported));
            return bSupported;
        }

        /// <summary>
        /// check if the cap string 66 exists without 0D02(Brightness Mapping)
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static bool IsMonitorSupportALSPrimary(MonitorInfo info)
        {
            // Unlike the full-function check, the presence of key 66 alone makes this true, and
            // only an entry equal to "0D02" turns it false; a null or empty list keeps it true.
            bool bSupported = false;
            if (info != null)
            {
                if (info.CapsDataMap.ContainsKey("66"))
                {
                    bSupported = true;
                    List<string> list = info.CapsDataMap["66"];
                    if (list != null)
                    {
                        foreach (string type in list)
                        {
                            if (!String.IsNullOrEmpty(type))
                            {
                                // Once "0D02" has been seen the result stays false, since no case
                                // sets it back.
                                switch (type?.Trim()?.ToUpper())
                                {
                                    case "0D02":
                                        bSupported = false;
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            Logger.LogLine(LogLevel.Official, string.Format("{0} {1}, {2}={3}", TAG, MethodBase.GetCurrentMethod().Name, info?.name, bSupported));
            return bSupported;
        }

        /// <summary>
        /// check if the cap string 66 exists without 0102(ALS on Sensor)
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static bool IsMonitorSupportALSSensor(MonitorInfo info)
        {
            // This follows the same pattern as the primary check, with "0102" as the disqualifying
            // entry: key 66 gives true unless some entry, trimmed and uppercased, equals "0102".
            bool bSupported = false;
            if (info != null)
            {
                if (info.CapsDataMap.ContainsKey("66"))
                {
                    bSupported = true;
                    List<string> list = info.CapsDataMap["66"];
                    if (list != null)
                    {
                        foreach (string type in list)
                        {
                            if (!String.IsNullOrEmpty(type))
                            {
                                switch (type?.Trim()?.ToUpper())
                                {
                                    case "0102":
                                        bSupported = false;
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            Logger.LogLine(LogLevel.Official, string.Format("{0} {1}, {2}={3}", TAG, MethodBase.GetCurrentMethod().Name, info?.name, bSupported));
            return bSupported;
        }

        /// <summary>
        /// Check if having key string EA F8 or not.
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static bool IsMonitorSupportUsbCPrioritization(MonitorInfo info)
        {
            bool bSupported = false;
            if (info != null)
            {
                // A missing EA key or a null list leaves the result false.
                if (info.CapsDataMap.ContainsKey("EA"))
                {
                    List<string> list = info.CapsDataMap["EA"];
                    // List.Contains uses plain string equality, so only an entry of exactly "F8"
                    // counts; unlike the trimmed comparisons elsewhere, " f8" or "F8 " do not.
                    if (list != null && list.Contains("F8"))
                    {
                        bSupported = true;
                    }
                }
            }
            Logger.LogLine(LogLevel.Official, string.Format("{0} {1}, {2}={3}", TAG, MethodBase.GetCurrentMethod().Name, info?.name, bSupported));
            return bSupported;
        }

        /// <summary>
        /// Check if the monitor supports Audio Profiles.
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static bool IsMonitorSupportAudioProfiles(MonitorInfo info)
        {
            bool bSupported = false;
            if (info != null)
            {
                if (info.CapsDataMap.ContainsKey("69"))
                {
                    List<string> list = info.CapsDataMap["69"];
                    if (list != null)
                    {
                        // Entries are used as dictionary keys just as stored, with no trimming or
                        // case change; the first one found among the
                        // AudioStructure.AudioProfilesName keys is enough.
                        foreach (string type in list)
                        {
                            // Is there any one Audio profile name in cap 69 that are on whitelist.
                            if (AudioStructure.AudioProfilesName.ContainsKey(type))
                            {
                                bSupported = true;
                                break;
                            }
                        }
                    }
                }
            }
            Logger.LogLine(LogLevel.Official, string.Format("{0} {1}, {2}={3}", TAG, MethodBase.GetCurrentMethod().Name, info?.name, bSupported));
            return bSupported;
        }

        /// <summary>
        /// check if the PxP window's rect in full screen or not.
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static bool IsPxPFullScreen(MonitorInfo info)
        {
            // The default is true, so a null info or a monitor without PxP support counts as full
            // screen.
            bool bIsFullScreen = true;
            if (info != null)
            {
                // The mode value is read only when the MISCLibrary PxP check passes.
                if (MISCLibrary.isMonitorSupportPxP(info))
                {
                    // This reads the current value of PIPPBPMode; values below 0x20 mean full
                    // screen, so 0x10 gives true and 0x24 gives false.
                    int iPxPMode = info.vcpValues.GetVCPValue(VcpTypes.PIPPBPMode).Now;
                    bIsFullScreen = (iPxPMode < 0x20) ? true : false;
                }
            }
            return bIsFullScreen;
        }

        public static bool IsMonitorSupportCapability(MonitorInfo info, string sCap, int iSubItem= int.MinValue)
        {
            // int.MinValue is the default sub item and means the key's presence alone is enough,
            // so int.MinValue itself can't be asked for as a real sub item.
            bool bIsSupported = false;
            if (info == null)
                return false;
            if (!string.IsNullOrEmpty(sCap))
            {
                // sCap is uppercased before the lookup, so "e9" finds a key stored as "E9"; the
                // lookup only matches keys stored in uppercase.
                if (info.CapsDataMap.ContainsKey(sCap.ToUpper()))
                {
                    // No need to check the sub item, wolud like this is one kind of captype without sub item.
                    if (iSubItem == int.MinValue)
                    {
                        bIsSupported = true;
                    }
                    else
                    {
                        if ( info.CapsDataMap.TryGetValue(sCap.ToUpper(), out var llSubItems))
                        {
                            foreach (var subitem in llSubItems)
                            {
                                try
                                {
                                    // Sub items are hex text; with sCap "E9" and iSubItem 0x24, an
                                    // entry "24" parses to 36 and returns true at once, while
                                    // entries that fail to parse are skipped without logging.
                                    int l = int.Parse(subitem, System.Globalization.NumberStyles.HexNumber);
                                    if (l == iSubItem)
                                    {
                                        return true;
                                    }
                                }
                                catch
                                {

                                }
                            }

                        }
                    }    
                }
            }
            // The result is false when sCap is null or empty, the key is absent, or no entry
            // matches the sub item.
            return bIsSupported;
        }


        /// <summary>
        /// check if the ddm show whole display page.
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static bool IsDDMShowDisplayPage(MonitorInfo info)
        {
            // The page is shown by default; a null info, a monitor that fails the gaming check, or
            // a model year of 24 or lower keeps it shown.
            bool bIsFullScreen = true;

            // DDM hides the display page for gaming monitors of model year 25 and newer.
            if (info != null && isMonitorSupportOneOfGaming(info))
            {
                if (MonitorCategoryTable.GetModelYear(info.name) >= 25)
                {
                    bIsFullScreen = false;
                }
            }

            return bIsFullScreen;
        }

        /// <summary>
        /// check if the ddm show color page.
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static bool IsDDMShowColorPage(MonitorInfo info)
        {
            // All three conditions below must hold together: a year-25 gaming monitor with Windows
            // HDR off and F2_6 off still shows the page. Because the gaming check runs first, its
            // log line appears on every call with a non-null info.
            bool bIshowColorPage = true;

            /*DDM hides color page when:
            * 1. Monitor is Gaming monitor.
            * 2. Windows's system HDR is ON, or the monitor has HDR color format turned on in F2.
            * 3. The model year is 25 or newer. */
            if (info != null && isMonitorSupportOneOfGaming(info) && (info.IsWindowsHDROn || MISCLibrary.IsMonitorF2_6On(info)))
            {
                if (MonitorCategoryTable.GetModelYear(info.name) >= 25)
                {
                    bIshowColorPage = false;
                }
            }

            return bIshowColorPage;
        }

        /// <summary>
        /// Get the list of Supported PXP modes.
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static List<PIPPBPStructure> GetMonitorSupportPXPModes(MonitorInfo info)
        {
            // For null info, this fresh empty list is returned and is not cached anywhere.
            List<PIPPBPStructure> ModeList = new List<PIPPBPStructure>();
            if (info != null)
            {
                // The list is built once per MonitorInfo; once SupportPXPModes is set, even to an
                // empty list, later calls return it without reading E9 again.
                if (info.SupportPXPModes == null)
                {
                    // Get the list index of PXP mode for the "What we Support". [Should match the cap set of vcp E9]
                    if (info.CapsDataMap.TryGetValue("E9", out var llModes))
                    {
                        if (llModes != null)
                        {
                            foreach (var modesStr in llModes)
                            {
                                try
                                {
                                    // Each entry is trimmed hex text looked up in
                                    // InputSelectStructure.PIPPBPMode; modes not found there are
                                    // dropped, and entries that fail to parse are logged and
                                    // skipped.
                                    int mode = int.Parse(modesStr.Trim(), System.Globalization.NumberStyles.HexNumber);
                                    if (InputSelectStructure.PIPPBPMode.TryGetValue(mode, out var structure ))
                                    {
                                        // Modes whose structure reports zero windows are left out
                                        // of the list.
                                        if (structure.windowCount > 0)
                                        {
                                            ModeList.Add(structure);
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    Logger.LogLine(LogLevel.Official, string.Format("{0} {1} exception, e = {2}", TAG, MethodBase.GetCurrentMethod().Name, e.Message));
                                }
                            }
                        }
                    }
                    // Sort by mode, follow the column "Mode" of Physical_OSD HLD.xlsx.
                    ModeList.Sort((a, b) => (a.mode.CompareTo(b.mode)));

                    // Sorting happens before caching, so the stored list is ascending by mode; for
                    // example, E9 entries "24" and "02" yield 0x02 and then 0x24. The same list
                    // object is cached and returned, so a caller that edits the result also
                    // changes the cache.
                    info.SupportPXPModes = ModeList;
                    Logger.LogLine(LogLevel.Official, $"The supported number of PXP Modes ({info.name}) is {ModeList.Count}");
                }
                else
                {
                    // This returns the cached list object itself, not a copy.
                    ModeList = info.SupportPXPModes;
                }
            }
            return ModeList;
        }
    }
}
