/*
 * Builds per-monitor asset reports from the EDID blocks stored in the Windows registry, and works
 * out which gaming features a monitor supports and which are currently active.
 * GetMonitorAssetReport reads every EDID through GetCurrentMonitorEdid and matches each one to a
 * caller-supplied MonitorInfo by EDID hex prefix. For matched monitors it fills extra fields
 * through VCP reads (GetVCPCapability). GetGamingProperties_SupportedList parses parenthesised
 * code lists from the monitor's capability string, asks the GetCurrent* methods for the live value
 * of each supported feature, and stores the result in _displayDataManger. Each GetCurrent* method
 * returns a cached value unless reGet is true; otherwise it reads the monitor and writes the value
 * back into an existing cache entry, and four of the six raise GamingChangeEventByPass around the
 * read.
 */
using System.Reflection;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Interfaces;
using VcpCore.Common;
using VcpCore.Interfaces;
using SOLTARIX.SA.Common;
using Microsoft.Win32;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace SOLTARIX.SA.Plugins.User.DisplayManager
{
    public partial class DisplayMangerPlugin : BaseAgentPlugin, IDisplayService
    {
        #region Display
        #region MonitorAssetReport
        /// <summary>
        /// Returns one report per non-null EDID found in the registry, in registry order, and
        /// completes synchronously. monitorInfos only enriches entries and never adds or removes
        /// any. An EDID with no matching MonitorInfo still gets a report built from EDID fields
        /// alone, with "N/A" placeholders and a model name assembled from the vendor and product
        /// codes.
        /// </summary>
        public Task<List<MonitorAssetReport>> GetMonitorAssetReport(List<MonitorInfo> monitorInfos)
        {
            _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetMonitorAssetReport)} start");
            List<MonitorAssetReport> ret = new List<MonitorAssetReport>();
            // An empty list comes back when the registry read fails before any EDID is collected,
            // so the method then returns an empty report list instead of throwing.
            List<byte[]> currentMnoitorByteArr = GetCurrentMonitorEdid();
            for (int i = 0; i < currentMnoitorByteArr.Count; i++)
            {
                // GetCurrentMonitorEdid adds null for a monitor whose Device Parameters key has no
                // EDID value; such monitors are skipped and get no report.
                if (currentMnoitorByteArr[i] == null)
                    continue;
                var eDID = CommonFun.getEDID(currentMnoitorByteArr[i]);
                byte[] currentEDIDByte = currentMnoitorByteArr[i];
                var (maxWidthInMM, maxHeightInMM, refreshRate) = EDIDReader.Preferred_Detailed_Timing.GetResolutionAndRefreshRate(currentEDIDByte);
                // Age is counted in whole days from the start of the manufacture week recorded in
                // the EDID up to today.
                int AgeinDays = DaysBetweenWeekStartAndToday(eDID.Year, eDID.Week);
                
                string vendor_Name = EDIDReader.Vendor_Product_Identification.Manufacturer_Name(currentEDIDByte);
                // Padding gives the product code at least four characters, e.g. "1A" becomes
                // "001A", and PlugandPlayID below is the vendor code followed by this padded
                // value.
                string product_Id = EDIDReader.Vendor_Product_Identification.Product_Id(currentEDIDByte).PadLeft(4, '0');
                // The EDID bytes are rendered as one uppercase hex string without separators
                // (bytes 00 FF 4C become "00FF4C"). The first MonitorInfo whose stored EDID string
                // is a case-sensitive prefix of it is taken.
                MonitorInfo? monitorInfo = monitorInfos.Find(o=> BitConverter.ToString(currentMnoitorByteArr[i]).Replace("-","").StartsWith(o.edid.Edid));
                // Fallback model name, kept only when no MonitorInfo matches, e.g. vendor "ABC"
                // and product "001A" give "ABC ABC001A".
                string modelName = vendor_Name +" "+ vendor_Name + product_Id;
                string manufacturer = vendor_Name;
                string physicalOrientation = "N/A";
                string activeHour = "N/A";
                string tech = "N/A";
                string powerStatus= "N/A";
                string controllerID = "N/A";
                string firmVersion = "N/A";
                // For unmatched monitors Connection defaults to "DisplayPort", while the other
                // unknown text fields default to "N/A".
                string inputsource = "DisplayPort";
                string serial = "N/A";
                string optimalResolution = "N/A";
                _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetMonitorAssetReport)} monitorInfo is null :{monitorInfo == null}");
                if (monitorInfo != null)
                {
                    modelName = monitorInfo.modelName;
                    // The matched model name gets one of two brand prefixes, chosen by whether it
                    // starts with "AW".
                    if (modelName.StartsWith("AW"))
                    {
                        modelName = "Fabrikam " + modelName;
                    }
                    else
                    {
                        modelName = "Contoso " + modelName;
                    }
                    // For a matched monitor, Manufacturer becomes a fixed brand name only when the
                    // EDID vendor code is "DEL", and an empty string otherwise; unmatched monitors
                    // keep the raw vendor code.
                    manufacturer = vendor_Name.Equals("DEL") ? "Contoso" : "";
                    // .Result blocks until the orientation read finishes; a null or empty answer
                    // is turned back into "N/A" on the next line.
                    physicalOrientation = GetOSDOrientation(monitorInfo).Result;
                    if (string.IsNullOrEmpty(physicalOrientation))
                        physicalOrientation = "N/A";
                    // GetActiveHour returns the raw VCP value as text, e.g. 1234 becomes "1234
                    // hours".
                    activeHour = GetActiveHour(monitorInfo) + " hours";
                    powerStatus = GetPowerStatus(monitorInfo);
                    controllerID = GetControllerID(monitorInfo);
                    firmVersion = monitorInfo.FwVersion;
                    inputsource = monitorInfo.inputSource;
                    // The serial joins two EDID-derived fields with a hyphen and is only filled in
                    // for matched monitors.
                    serial = eDID.ServiceTag + "-" + eDID.SerialNumber;
                }
                // The technology type is inferred solely from the preferred timing's refresh rate:
                // 60 gives "LCD", 75 or 85 gives "CRT", and any other rate leaves "N/A".
                if (refreshRate == 60)
                {
                    tech = "LCD";
                }
                else if (refreshRate == 75 || refreshRate == 85)
                {
                    tech = "CRT";
                }
                // Filled only when all three preferred-timing values are positive, e.g. (2560,
                // 1440, 144) gives "2560x1440 at 144Hz"; a zero from any of them keeps "N/A".
                if (maxWidthInMM > 0 && maxHeightInMM > 0 && refreshRate > 0)
                {
                    optimalResolution = $"{maxWidthInMM}x{maxHeightInMM} at {refreshRate}Hz";
                }
                _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetMonitorAssetReport)} ret.Add : {modelName}");
                // ScreenSize and OptimalAspectRatio are read straight from the EDID bytes, so they
                // are present even for monitors without a matching MonitorInfo; InputFrequency is
                // always "N/A".
                ret.Add(new MonitorAssetReport()
                {
                    ModelName = modelName,
                    Manufacturer = manufacturer,
                    PlugandPlayID = vendor_Name + product_Id,
                    SerialNumber = serial,
                    DateOfManufacture = $"{eDID.Year} ISO week {eDID.Week}",
                    Age = AgeinDays.ToString() +" days",
                    ScreenSize= $"{EDIDReader.Display_Parameters.Max_Horizontal_Image_Size(currentEDIDByte)} x {EDIDReader.Display_Parameters.Max_Vertical_Image_Size(currentEDIDByte)} mm ({EDIDReader.Display_Parameters.Max_Display_Size(currentEDIDByte)} in)",
                    InputFrequency = "N/A",
                    PhysicalOrientation = physicalOrientation,
                    TechnologyType = tech,
                    UsageTime = activeHour,
                    ControllerID = controllerID,
                    FirmwareVersion = firmVersion,
                    PowerState = powerStatus,
                    OptimalResolution = optimalResolution,
                    OptimalAspectRatio = EDIDReader.Preferred_Detailed_Timing.Active_Ratio(currentEDIDByte),
                    Connection = inputsource
                });
            }
            _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetMonitorAssetReport)} end");
            return Task.FromResult(ret);
        }
        /// <summary>
        /// Reads raw EDID blocks through the monitor service's Enum key. Its Count value says how
        /// many numbered values ("0", "1", ...) exist, and each holds a device instance path under
        /// Enum whose Device Parameters key carries the EDID binary value. The list has one entry
        /// per counted monitor, with null where the EDID value is absent.
        /// </summary>
        private List<byte[]> GetCurrentMonitorEdid()
        {
            _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetCurrentMonitorEdid)} start");
            List<byte[]> ret = new List<byte[]>();
            // Any failure, such as a missing key, a non-numeric Count or a missing device key, is
            // logged and ends the scan. The method then returns whatever entries were gathered
            // before the failure, and exceptions never reach the caller.
            try
            {
                var root = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Services\\monitor\\Enum");
                string[] SubKeyNames = root.GetSubKeyNames();
                // e.g. a Count of 2 leads to values "0" and "1" being read, which produces two
                // Device Parameters paths in the order of those numbers.
                int monitorCount = int.Parse(root.GetValue("Count").ToString());
                List<string> regKeyNameList = new List<string>();
                for (int i = 0; i < monitorCount; i++)
                {
                    regKeyNameList.Add("SYSTEM\\CurrentControlSet\\Enum\\" + root.GetValue(i.ToString()).ToString() + "\\Device Parameters");
                }
                for (int i = 0; i < regKeyNameList.Count; i++)
                {
                    // When the device key does not exist, OpenSubKey yields null and this call
                    // throws, which the catch turns into an early end of the scan; a device key
                    // without an EDID value adds null instead.
                    byte[]? arrBytesGetValue = (byte[]?)Registry.LocalMachine.OpenSubKey(regKeyNameList[i]).GetValue("EDID");
                    ret.Add(arrBytesGetValue);
                }
            }
            catch(Exception ex)
            {
                _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetCurrentMonitorEdid)} error:" + ex.ToString());
            }
            _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetCurrentMonitorEdid)} end");
            return ret;
        }
        /// <summary>
        /// Converts an EDID manufacture year and week into an age in days relative to today's date.
        /// </summary>
        private int DaysBetweenWeekStartAndToday(int year, int weekOfYear)
        {
            DateTime today = DateTime.Today;
            CultureInfo myCI = CultureInfo.CurrentCulture;
            Calendar myCal = myCI.Calendar;
            // This finds the first day of week 1 under the current culture's week rule and first
            // day of week. It moves from 1 January by (1 - week number of 1 January) weeks, where a
            // 1 January that falls in the previous year's last week counts as week 0.
            // The result is culture-dependent, so the same EDID can report a different age on
            // machines with different regional settings.
            int jan1Week = myCal.GetWeekOfYear(new DateTime(year, 01, 01), myCI.DateTimeFormat.CalendarWeekRule, myCI.DateTimeFormat.FirstDayOfWeek);
            if (jan1Week > 1)
                jan1Week = 0;
            DateTime weekstart = myCal.AddWeeks(new DateTime(year, 1, 1), 1 - jan1Week);
            // Week N starts (N - 1) whole weeks after the start of week 1, e.g. week 10 starts 63
            // days after it and week 1 starts on it.
            DateTime targetWeekStart = weekstart.AddDays((weekOfYear - 1) * 7);
            // The cast truncates TotalDays toward zero, and a week start later than today yields a
            // negative age.
            return (int)(today - targetWeekStart).TotalDays;
        }

        #endregion
        #region OSD
        /// <summary>
        /// Reads VCP code 0xC0 and returns its value as text; a failed read or any exception leaves
        /// "N/A".
        /// </summary>
        private string GetActiveHour(MonitorInfo monitorInfo)
        {
            string ret = "N/A";
            try
            {
                var res = GetVCPCapability(monitorInfo, (byte)0xC0, Guid.Empty).Result;
                if (res.result)
                {
                    ret = res.value.ToString();
                }
            }catch { }

            return ret;
        }
        /// <summary>
        /// Maps the value of VCP code 0xD6 to text: 1 is "On", 4 is "Saving" and 5 is "Off". Any
        /// other value, a failed read or an exception leaves "N/A".
        /// </summary>
        private string GetPowerStatus(MonitorInfo monitorInfo)
        {
            string ret = "N/A";
            try
            {
                var res = GetVCPCapability(monitorInfo, (byte)0xD6, Guid.Empty).Result;
                if (res.result)
                {
                    uint tmp = (uint)res.value;
                    // The whole value is compared, so a value with any bits set above these small
                    // numbers matches no case and stays "N/A".
                    switch (tmp)
                    {
                        case 1: ret = "On"; break;
                        case 4: ret = "Saving"; break;
                        case 5: ret = "Off"; break;
                    }
                }
            }catch { }
            return ret;
        }

        /// <summary>
        /// Looks up the low byte of VCP code 0xC8 in VcpCodeList.VCPC8, e.g. a value of 0x0112 is
        /// looked up as 0x12. A byte missing from the table, a failed read or an exception gives
        /// "N/A".
        /// </summary>
        private string GetControllerID(MonitorInfo monitorInfo)
        {
            string ret = "N/A";
            try
            {
                var res = GetVCPCapability(monitorInfo, (byte)0xC8, Guid.Empty).Result;
                if (res.result)
                {
                    uint val = (uint)res.value & 0xFF;
                    if (VcpCodeList.VCPC8.ContainsKey(val))
                    {
                        ret = VcpCodeList.VCPC8[val];
                    }
                }
            }
            catch { }
            return ret;
        }
        #endregion
        #endregion

        #region Gaming
        /// <summary>
        /// Returns the gaming feature set of one monitor, completing synchronously. It first tries
        /// the cache, otherwise it parses the F4, EA and EC code lists from the capability string,
        /// reads current values for the supported features and caches the result.
        /// </summary>
        public Task<GamingDisplayPropertiesInfo> GetGamingProperties_SupportedList(MonitorInfo monitorInfo)
        {
            _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetGamingProperties_SupportedList)} start");
            GamingDisplayPropertiesInfo monitorGamingDisplayPropertiesInfo = new GamingDisplayPropertiesInfo();
            // A cached entry is returned as it is, so its supported lists and current values are
            // not refreshed by later calls; the GetCurrent* methods with reGet true read live
            // values instead.
            if (_displayDataManger != null)
            {
                if (_displayDataManger.GetMonitorGamingDisplayPropertiesInfo(monitorInfo, out monitorGamingDisplayPropertiesInfo))
                {
                    return Task.FromResult(monitorGamingDisplayPropertiesInfo);
                }
            }
            monitorGamingDisplayPropertiesInfo.DisplayName = monitorInfo.DisplayName;
            // Blocks on the display properties plugin for the general list of supported
            // properties.
            monitorGamingDisplayPropertiesInfo.SupportedProperties = _DisplayPropertiesPlugin.GetDisplaySupportedProperties(monitorInfo).Result.SupportedProperties;
            // The F4 list is parsed only when "F4(" occurs exactly once, since only then does the
            // split give two parts. The text up to the first ")" is then split on spaces, and
            // empty tokens from double or trailing spaces are skipped.
            string[] tmpSplit = monitorInfo.CapabilityString.Split("F4(");

            if (tmpSplit.Length == 2)
            {
                tmpSplit = tmpSplit[1].Split(")");
                _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetGamingProperties_SupportedList)} ss : {tmpSplit}");
                tmpSplit = tmpSplit[0].Split(" ");

                foreach (var item in tmpSplit)
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        // Each token is read as hex. Its high nibble chooses the feature and its
                        // low nibble the enum value, e.g. "F4(11 23 )" adds GameEnhancementMode
                        // value 1 and ResponseTime value 3. Codes whose high nibble is 0 or 5 and
                        // above are ignored, and a non-hex token throws FormatException out of
                        // this method.
                        uint tmpCode = Convert.ToUInt32("0x" + item, 16);
                        switch (tmpCode & 0xF0)
                        {
                            case 0x10:
                                monitorGamingDisplayPropertiesInfo.IsSupported_GameEnhancementMode = true;
                                monitorGamingDisplayPropertiesInfo.Supported_GameEnhancementMode.Add((Gaming_GameEnhancementMode)(tmpCode & 0xF));
                                break;
                            case 0x20:
                                monitorGamingDisplayPropertiesInfo.IsSupported_ResponseTime = true;
                                monitorGamingDisplayPropertiesInfo.Supported_ResponseTime.Add((Gaming_ResponseTime)(tmpCode & 0xF));
                                break;
                            case 0x30:
                                monitorGamingDisplayPropertiesInfo.IsSupported_DarkStabilizer = true;
                                monitorGamingDisplayPropertiesInfo.Supported_DarkStabilizer.Add((Gaming_DarkStabilizer)(tmpCode & 0xF));
                                break;
                            case 0x40:
                                monitorGamingDisplayPropertiesInfo.IsSupported_HDRType = true;
                                monitorGamingDisplayPropertiesInfo.Supported_HDRType.Add((Gaming_HDRType)(tmpCode & 0xF));
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            string capibilityString = monitorInfo.CapabilityString;
            // For model names that contain this string, compared in uppercase, the EA list comes
            // from a fixed string with codes F810 and F811 instead of from the monitor's
            // capability string.
            if (monitorInfo.modelName.ToUpper().Contains("AW2725QF"))
            {
                capibilityString = "EA(F810 F811 )";
            }

            tmpSplit = capibilityString.Split("EA(");
            if (tmpSplit.Length == 2)
            {
                tmpSplit = tmpSplit[1].Split(")");
                tmpSplit = tmpSplit[0].Split(" ");

                foreach (var item in tmpSplit)
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        // EA tokens are whole hex codes, e.g. "F810" is 0xF810. A code is kept
                        // only when Gaming_DualResolutionType defines that exact value, and
                        // unknown codes are silently dropped.
                        uint tmpCode = Convert.ToUInt32(item, 16);
                        if (Enum.IsDefined(typeof(Gaming_DualResolutionType), tmpCode))
                        {
                            monitorGamingDisplayPropertiesInfo.IsSupported_DualResolutionType = true;
                            monitorGamingDisplayPropertiesInfo.Supported_DualResolutionType.Add((Gaming_DualResolutionType)tmpCode);
                        }
                    }
                }
            }

            // The EC list is parsed only when the model name contains an uppercase "G"
            // (case-sensitive), and always from the real capability string.
            if (monitorInfo.modelName.Contains("G"))
            {
                tmpSplit = monitorInfo.CapabilityString.Split("EC(");
                if (tmpSplit.Length == 2)
                {
                    tmpSplit = tmpSplit[1].Split(")");
                    tmpSplit = tmpSplit[0].Split(" ");

                    foreach (var item in tmpSplit)
                    {
                        if (!string.IsNullOrEmpty(item))
                        {
                            uint tmpCode = Convert.ToUInt32(item, 16);
                            if (Enum.IsDefined(typeof(Gaming_VisionEngineType), tmpCode))
                            {
                                monitorGamingDisplayPropertiesInfo.IsSupported_VisionEngineType = true;
                                monitorGamingDisplayPropertiesInfo.Supported_VisionEngineType.Add((Gaming_VisionEngineType)tmpCode);
                            }
                        }
                    }
                    // The enable array gets one slot per supported vision engine type. It is
                    // allocated whenever an EC list is present, even when none of its codes were
                    // recognised and the array is empty.
                    monitorGamingDisplayPropertiesInfo.IsEnable_VisionEngineType = new bool[monitorGamingDisplayPropertiesInfo.Supported_VisionEngineType.Count];
                }
            }
            // Current values are read only for supported features. The object is stored in the
            // cache only after these reads, so each value is set on it here from the method's
            // return value.
            if (monitorGamingDisplayPropertiesInfo.IsSupported_GameEnhancementMode)
            {
                monitorGamingDisplayPropertiesInfo.Current_GameEnhancementMode = GetCurrentGame_EnhancementMode(monitorInfo).Result;
            }
            if (monitorGamingDisplayPropertiesInfo.IsSupported_ResponseTime)
            {
                monitorGamingDisplayPropertiesInfo.Current_ResponseTime = GetCurrentGaming_ResponseTime(monitorInfo).Result;
            }
            if (monitorGamingDisplayPropertiesInfo.IsSupported_DarkStabilizer)
            {
                monitorGamingDisplayPropertiesInfo.Current_DarkStabilizer = GetCurrentGaming_DarkStabilizer(monitorInfo).Result;
            }
            if (monitorGamingDisplayPropertiesInfo.IsSupported_HDRType)
            {
                monitorGamingDisplayPropertiesInfo.Current_HDRType = GetCurrentGaming_HDRType(monitorInfo).Result;
            }
            if (monitorGamingDisplayPropertiesInfo.IsSupported_DualResolutionType)
            {
                monitorGamingDisplayPropertiesInfo.Current_DualResolutionType = GetCurrentGaming_DualResolutionType(monitorInfo).Result;
            }
            if (monitorGamingDisplayPropertiesInfo.IsSupported_VisionEngineType)
            {
                // The vision engine reader receives the partly built info object, including the
                // supported vision engine list filled above.
                monitorGamingDisplayPropertiesInfo.IsEnable_VisionEngineType = GetCurrentGaming_VisionEngineEnableType(monitorInfo, monitorGamingDisplayPropertiesInfo).Result;
            }

            if (_displayDataManger != null)
            {
                // Stored only after every field is filled, so later calls find the complete object
                // through the cache lookup at the top and through the GetCurrent* lookups.
                _displayDataManger.SetMonitorGamingDisplayPropertiesInfo(monitorInfo, monitorGamingDisplayPropertiesInfo);
            }
            _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetGamingProperties_SupportedList)} done");
            return Task.FromResult(monitorGamingDisplayPropertiesInfo);
        }

        /// <summary>
        /// Returns the current game enhancement mode, from the cache when reGet is false and a
        /// cached entry exists. Otherwise it reads the named VCP capability; a failed read or
        /// exception yields NOT_SUPPORTED, and the result is written back into any existing cache
        /// entry.
        /// </summary>
        public Task<Gaming_GameEnhancementMode> GetCurrentGame_EnhancementMode(MonitorInfo monitorInfo, bool reGet = false)
        {
            _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetCurrentGame_EnhancementMode)} start");
            Gaming_GameEnhancementMode tmpRet = Gaming_GameEnhancementMode.NOT_SUPPORTED;
            GamingDisplayPropertiesInfo monitorGamingDisplayPropertiesInfo;
            if (!reGet)
            {
                if (_displayDataManger != null)
                {
                    if (_displayDataManger.GetMonitorGamingDisplayPropertiesInfo(monitorInfo, out monitorGamingDisplayPropertiesInfo))
                    {
                        if (monitorGamingDisplayPropertiesInfo.Current_GameEnhancementMode != null)
                        {
                            tmpRet = monitorGamingDisplayPropertiesInfo.Current_GameEnhancementMode;
                            return Task.FromResult(tmpRet);
                        }
                    }
                }
            }

            // The flag is true only while the read runs. It is cleared after the catch, so it is
            // reset even when the read throws.
            GamingChangeEventByPass = true;
            try
            {
                    _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetCurrentGame_EnhancementMode)} GetVCPCapability go");
                    var res = GetVCPCapability(monitorInfo, "Gaming_GameEnhancementMode", Guid.Empty).Result;
                    _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetCurrentGame_EnhancementMode)} GetVCPCapability ObjGetVCP.result : {res.result}");
                    if (res.result)
                    {
                        _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetCurrentGame_EnhancementMode)} GetVCPCapability ObjGetVCP.result : {((uint)res.value)}");
                        // The raw value is cast without a range check, so a value that the enum
                        // does not define is still returned and cached.
                        tmpRet = (Gaming_GameEnhancementMode)((uint)res.value);
                    }
            }
            catch (Exception ex)
            {
                _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetCurrentGame_EnhancementMode)} Error : {ex.ToString()}");
            }
            GamingChangeEventByPass = false;


            // The write-back only updates an existing cache entry; with no entry, the value read
            // is returned but not remembered.
            if (_displayDataManger != null)
            {
                if (_displayDataManger.GetMonitorGamingDisplayPropertiesInfo(monitorInfo, out monitorGamingDisplayPropertiesInfo))
                {
                    monitorGamingDisplayPropertiesInfo.Current_GameEnhancementMode = tmpRet;
                }
            }
            _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetCurrentGame_EnhancementMode)} done Result : {tmpRet}");
            return Task.FromResult(tmpRet);
        }

        /// <summary>
        /// Same cache-then-read pattern as the enhancement mode, for response time. Here
        /// GamingChangeEventByPass is cleared only after the cache write-back, so it stays true
        /// while the cached entry is updated.
        /// </summary>
        public Task<Gaming_ResponseTime> GetCurrentGaming_ResponseTime(MonitorInfo monitorInfo, bool reGet = false)
        {
            _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetCurrentGaming_ResponseTime)} start");
            Gaming_ResponseTime tmpRet = Gaming_ResponseTime.NOT_SUPPORTED;
            GamingDisplayPropertiesInfo monitorGamingDisplayPropertiesInfo;
            if (!reGet)
            {
                if (_displayDataManger != null)
                {
                    if (_displayDataManger.GetMonitorGamingDisplayPropertiesInfo(monitorInfo, out monitorGamingDisplayPropertiesInfo))
                    {
                        if (monitorGamingDisplayPropertiesInfo.Current_ResponseTime != null)
                        {
                            tmpRet = monitorGamingDisplayPropertiesInfo.Current_ResponseTime;
                            return Task.FromResult(tmpRet);
                        }
                    }
                }
            }

            GamingChangeEventByPass = true;
            try
            {
                    var res = GetVCPCapability(monitorInfo, "Gaming_ResponseTime", Guid.Empty).Result;
                    _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetCurrentGaming_ResponseTime)} GetVCPCapability ObjGetVCP.result : {res.result}");

                    if (res.result)
                    {
                        _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetCurrentGaming_ResponseTime)} GetVCPCapability ObjGetVCP.result : {((uint)res.value)}");
                        tmpRet = (Gaming_ResponseTime)((uint)res.value);
                    }
            }
            catch (Exception ex)
            {
                _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetCurrentGaming_ResponseTime)} Error : {ex.ToString()}");
            }

            if (_displayDataManger != null)
            {
                if (_displayDataManger.GetMonitorGamingDisplayPropertiesInfo(monitorInfo, out monitorGamingDisplayPropertiesInfo))
                {
                    monitorGamingDisplayPropertiesInfo.Current_ResponseTime = tmpRet;
                }
            }
            _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetCurrentGaming_ResponseTime)} done Result : {tmpRet}");
            GamingChangeEventByPass = false;

            return Task.FromResult(tmpRet);
        }


        /// <summary>
        /// Same cache-then-read pattern for the dark stabilizer. A failed read or exception yields
        /// NOT_SUPPORTED, and the flag is cleared after the cache write-back.
        /// </summary>
        public Task<Gaming_DarkStabilizer> GetCurrentGaming_DarkStabilizer(MonitorInfo monitorInfo, bool reGet = false)
        {
            _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetCurrentGaming_DarkStabilizer)} start");
            Gaming_DarkStabilizer tmpRet = Gaming_DarkStabilizer.NOT_SUPPORTED;
            GamingDisplayPropertiesInfo monitorGamingDisplayPropertiesInfo;
            if (!reGet)
            {
                if (_displayDataManger != null)
                {
                    if (_displayDataManger.GetMonitorGamingDisplayPropertiesInfo(monitorInfo, out monitorGamingDisplayPropertiesInfo))
                    {
                        if (monitorGamingDisplayPropertiesInfo.Current_DarkStabilizer != null)
                        {
                            tmpRet = monitorGamingDisplayPropertiesInfo.Current_DarkStabilizer;
                            return Task.FromResult(tmpRet);
                        }
                    }
                }
            }
            GamingChangeEventByPass = true;

            try
            {
                    var res = GetVCPCapability(monitorInfo, "Gaming_DarkStabilizer", Guid.Empty).Result;
                    _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetCurrentGaming_DarkStabilizer)} GetVCPCapability ObjGetVCP.result : {res.result}");
                    if (res.result)
                    {
                        _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetCurrentGaming_DarkStabilizer)} GetVCPCapability ObjGetVCP.result : {((uint)res.value)}");
                        tmpRet = (Gaming_DarkStabilizer)((uint)res.value);
                    }
            }
            catch (Exception ex)
            {
                _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetCurrentGaming_DarkStabilizer)} Error : {ex.ToString()}");
            }


            if (_displayDataManger != null)
            {
                if (_displayDataManger.GetMonitorGamingDisplayPropertiesInfo(monitorInfo, out monitorGamingDisplayPropertiesInfo))
                {
                    monitorGamingDisplayPropertiesInfo.Current_DarkStabilizer = tmpRet;
                }
            }
            _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetCurrentGaming_DarkStabilizer)} done Result : {tmpRet}");
            GamingChangeEventByPass = false;

            return Task.FromResult(tmpRet);
        }


        /// <summary>
        /// Returns the current HDR type with the same cache-then-read pattern. A value read from
        /// the monitor is then checked against the PxP mode before it is cached.
        /// </summary>
        public Task<Gaming_HDRType> GetCurrentGaming_HDRType(MonitorInfo monitorInfo, bool reGet = false)
        {
            _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetCurrentGaming_HDRType)} start");
            Gaming_HDRType tmpRet = Gaming_HDRType.NOT_SUPPPORTED;
            GamingDisplayPropertiesInfo monitorGamingDisplayPropertiesInfo;
            if (!reGet)
            {
                if (_displayDataManger != null)
                {
                    if (_displayDataManger.GetMonitorGamingDisplayPropertiesInfo(monitorInfo, out monitorGamingDisplayPropertiesInfo))
                    {
                        if (monitorGamingDisplayPropertiesInfo.Current_HDRType != null)
                        {
                            tmpRet = monitorGamingDisplayPropertiesInfo.Current_HDRType;
                            return Task.FromResult(tmpRet);
                        }
                    }
                }
            }

            GamingChangeEventByPass = true;
            try
            {
                    var res = GetVCPCapability(monitorInfo, "Gaming_HDRType", Guid.Empty).Result;
                    _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetCurrentGaming_HDRType)} GetVCPCapability ObjGetVCP.result : {res.result}");
                    if (res.result)
                    {
                        _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetCurrentGaming_HDRType)} GetVCPCapability ObjGetVCP.result : {((uint)res.value)}");
                        tmpRet = (Gaming_HDRType)((uint)res.value);
                    }
            }
            catch (Exception ex)
            {
                _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetCurrentGaming_HDRType)} Error : {ex.ToString()}");
            }
            _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetCurrentGaming_HDRType)} Result : {tmpRet}");
            GamingChangeEventByPass = false;

            // The HDR type is reported only while the PxP mode reads as 0; any non-zero mode, e.g.
            // 2, forces NOT_SUPPPORTED. If the PxP read itself fails, the HDR value that was read
            // stands.
            if (tmpRet != Gaming_HDRType.NOT_SUPPPORTED)
            {
                ushort codeRes = 0;
                var pxpCodeRes = GetPxpMode(monitorInfo).Result;
                _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetCurrentGaming_HDRType)} GetPxpMode ret.result: {pxpCodeRes.result}");
                if (pxpCodeRes.result)
                {
                    // This conversion sits outside any try block, so a PxP value that does not fit
                    // a ushort throws to the caller.
                    ushort _curPxpMode = Convert.ToUInt16(pxpCodeRes.value);
                    _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetCurrentGaming_HDRType)} GetPxpMode _curPxpMode : {_curPxpMode}");
                    if (_curPxpMode != codeRes)
                    {
                        tmpRet = Gaming_HDRType.NOT_SUPPPORTED;
                    }
                }
            }

            if (_displayDataManger != null)
            {
                if (_displayDataManger.GetMonitorGamingDisplayPropertiesInfo(monitorInfo, out monitorGamingDisplayPropertiesInfo))
                {
                    monitorGamingDisplayPropertiesInfo.Current_HDRType = tmpRet;
                }
            }
            _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetCurrentGaming_HDRType)} done");
            return Task.FromResult(tmpRet);
        }

        /// <summary>
        /// Returns the current dual resolution type with the cache-then-read pattern, reading the
        /// named capability "USB-C Prioritization" without touching GamingChangeEventByPass. A
        /// value whose text is "4K" gives TYPE_4K, and any other successfully read value gives
        /// TYPE_2K. A failed read or exception leaves the enum's default value.
        /// </summary>
        public Task<Gaming_DualResolutionType> GetCurrentGaming_DualResolutionType(MonitorInfo monitorInfo, bool reGet = false)
        {
            _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetCurrentGaming_DualResolutionType)} start");
            Gaming_DualResolutionType tmpRet = default;
            GamingDisplayPropertiesInfo monitorGamingDisplayPropertiesInfo;
            if (!reGet)
            {
                if (_displayDataManger != null)
                {
                    if (_displayDataManger.GetMonitorGamingDisplayPropertiesInfo(monitorInfo, out monitorGamingDisplayPropertiesInfo))
                    {
                        if (monitorGamingDisplayPropertiesInfo.Current_DualResolutionType != null)
                        {
                            tmpRet = monitorGamingDisplayPropertiesInfo.Current_DualResolutionType;
                            return Task.FromResult(tmpRet);
                        }
                    }
                }
            }
            try
            {
                var res = GetVCPCapability(monitorInfo, "USB-C Prioritization", Guid.Empty).Result;
                _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetCurrentGaming_DualResolutionType)} GetVCPCapability ObjGetVCP.result : {res.result}");
                if (res.result)
                {
                    _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetCurrentGaming_DualResolutionType)} GetVCPCapability ObjGetVCP.result : {res.value}");
                    tmpRet = res.value.ToString() == "4K" ?  Gaming_DualResolutionType.TYPE_4K : Gaming_DualResolutionType.TYPE_2K;
                }
            }
            catch (Exception ex)
            {
                _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetCurrentGaming_DualResolutionType)} Error : {ex.ToString()}");
            }

            if (_displayDataManger != null)
            {
                if (_displayDataManger.GetMonitorGamingDisplayPropertiesInfo(monitorInfo, out monitorGamingDisplayPropertiesInfo))
                {
                    monitorGamingDisplayPropertiesInfo.Current_DualResolutionType = tmpRet;
                }
            }
            _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetCurrentGaming_DualResolutionType)} done Result : {tmpRet}");
            return Task.FromResult(tmpRet);
        }

        /// <summary>
        /// Returns the current vision engine type, starting from VA. Any existing cache entry is
        /// returned without checking its value. Otherwise VCP code 0xEC is read only for model
        /// names containing an uppercase "G", and its low nibble becomes the result, e.g. 0x23
        /// gives 3. In every other case VA is returned and written back into an existing cache
        /// entry.
        /// </summary>
        public Task<Gaming_VisionEngineType> GetCurrentGaming_VisionEngineType(MonitorInfo monitorInfo, bool reGet = false)
        {
            _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetCurrentGaming_VisionEngineType)} start");
            Gaming_VisionEngineType tmpRet = Gaming_VisionEngineType.VA;
            GamingDisplayPropertiesInfo monitorGamingDisplayPropertiesInfo;
            if (!reGet)
            {
                if (_displayDataManger != null)
                {
                    if (_displayDataManger.GetMonitorGamingDisplayPropertiesInfo(monitorInfo, out monitorGamingDisplayPropertiesInfo))
                    {
                        tmpRet = monitorGamingDisplayPropertiesInfo.Current_VisionEngineType;
                        return Task.FromResult(tmpRet);
                    }
                }
            }
            try
            {
                    if (monitorInfo.modelName.Contains("G"))
                    {
                        var res = GetVCPCapability(monitorInfo, (byte)0xEC, Guid.Empty).Result;
                    _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetCurrentGaming_VisionEngineType)} GetVCPCapability ObjGetVCP.result : {res.result}");
                    if (res.result)
                        {
                        _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetCurrentGaming_VisionEngineType)} GetVCPCapability ObjGetVCP.result : {((uint)res.value)}");
                        tmpRet = (Gaming_VisionEngineType)((uint)res.value & 0xF);
                        }
                    }
            }
            catch (Exception ex)
            {
                _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetCurrentGaming_VisionEngineType)} Error : {ex.ToString()}");
            }

            if (_displayDataManger != null)
            {
                if (_displayDataManger.GetMonitorGamingDisplayPropertiesInfo(monitorInfo, out monitorGamingDisplayPropertiesInfo))
                {
                    monitorGamingDisplayPropertiesInfo.Current_VisionEngineType = tmpRet;
                }
            }
            _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(GetCurrentGaming_VisionEngineType)} done Result : {tmpRet}");
            return Task.FromResult(tmpRet);
        }
        #endregion
    }
}
