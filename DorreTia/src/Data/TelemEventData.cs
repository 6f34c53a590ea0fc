/*
 * Builds the telemetry records that describe the attached displays, peripherals, application
 * settings, updates and screen time, along with private helpers that read details from a single
 * monitor. Many record constructors start a thread that fills identity properties, either from
 * TelemetryGetDataAPI or from a given MonitorInfo through the helpers, and then set isDataReady to
 * true. Those properties stay null until that thread writes them. DisplayFeatures, DisplaySettings
 * and MonitorSettings take their identity from DisplayInfoBase, whose constructor starts its own
 * thread that runs alongside any thread the subclass starts. Maximum resolutions are cached in one
 * static list that every one of these threads shares, and callers fill the remaining settable
 * properties themselves.
 */
using DorreTia.Monitor;
using DorreTia.Utility;
using DDMextension.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using System.Threading;
using System.Windows.Forms;
using static DorreTia.Data.TelemEventData.DeviceTypeConnected;

namespace DorreTia.Data
{
    /// <summary>
    /// Every record type is nested here and referenced as TelemEventData.X. The nested classes'
    /// thread bodies can call the private static helpers below directly.
    /// </summary>
    public static class TelemEventData
    {
        #region MaxResolution
        /// <summary>
        /// Cache entry that pairs a monitor's DeviceID with its largest supported mode, already
        /// formatted by ToResolutionString.
        /// </summary>
        private class MonitorResolutionInfo
        {
            public string DeviceID { get; set; }
            public string MaxResolution { get; set; }
        }
        /// <summary>
        /// Temporary sort item: the pixel count used as the key, plus the Resolution it came from.
        /// </summary>
        private class MaxResolutionInfo
        {
            public uint MaxResolutionValue { get; set; }
            public Resolution Resolution { get; set; }
        }
        /// <summary>
        /// Entries are only ever added and never removed or refreshed, so each DeviceID's maximum
        /// is computed once per process. Later changes to the supported-mode list are not seen.
        /// </summary>
        private static List<MonitorResolutionInfo> monitorResolutionInfos= new List<MonitorResolutionInfo>();
        /// <summary>
        /// Returns the supported mode with the most pixels for mi, as a display string. It returns
        /// "" when the controller has no records or mi's deviceName has no entry in
        /// Monitor_Resolutions.
        /// </summary>
        public static string GetMaxResolution(MonitorInfo mi)
        {
            var _devicelist = ClassMonitorControllerBase.GetInstance()?.DeviceList?.ToArray();
            var _miArray = ClassMonitorControllerBase.GetInstance()?.MonitorInfos;
            var _Monitor_Resolutions = ClassMonitorControllerBase.GetInstance()?.Monitor_Resolutions;
            // All three controller collections must be present before the cache is consulted. If
            // any is missing, the result is "" and nothing is cached.
            if (_devicelist == null || _miArray == null || _Monitor_Resolutions == null)
            {
                Logger.LogLine(LogLevel.Debug, "   [GetMaxResolution] do not work : Record of monitor is null.");
                return "";
            }

            // A cache hit returns the stored string without enumerating modes again. The lookup is
            // keyed by DeviceID, while the source lookup below matches on deviceName.
            var mri = monitorResolutionInfos.Find(x => x.DeviceID == mi.DeviceID);
            if (mri == null)
            {
                // Only the first resolution record whose devName equals mi.deviceName is used.
                var targetMonitor = _Monitor_Resolutions.Find(x => x.devName == mi.deviceName);
                if (targetMonitor != null)
                {
                    List<MaxResolutionInfo> _maxResolutionInfos = new List<MaxResolutionInfo>();
                    foreach (var res in targetMonitor.allSuportedResolution)
                    {
                        // The pixel count is the sort key: 2560x1440 gives 3,686,400 and 1920x1080
                        // gives 2,073,600.
                        _maxResolutionInfos.Add(new MaxResolutionInfo
                        {
                            MaxResolutionValue = Convert.ToUInt32(res.width * res.height),
                            Resolution = res
                        });
                    }
                    // Negating CompareTo sorts in descending order, so index 0 holds the largest
                    // area. With the modes above, 2560x1440 comes first.
                    _maxResolutionInfos.Sort((x, y) => -x.MaxResolutionValue.CompareTo(y.MaxResolutionValue));

                    // The cache is written only on this path. When no monitor matches, control
                    // falls through to the final return "", so the next call searches again.
                    monitorResolutionInfos.Add(new MonitorResolutionInfo
                    {
                        DeviceID = mi.DeviceID,
                        MaxResolution = _maxResolutionInfos[0].Resolution.ToResolutionString()
                    });
                    return _maxResolutionInfos[0].Resolution.ToResolutionString();
                }
            }
            else
            {
                return mri.MaxResolution;
            }
            return "";
        }
        #endregion
        #region Monitor info helpers
        private static string GetDisplayResolution(MonitorInfo mi)
        {
            if (mi == null)
                return "";
            // Reads the mode currently in use for mi.deviceName through the Win32
            // EnumDisplaySettings call with ENUM_CURRENT_SETTINGS. The width, height and frequency
            // go into a throwaway Resolution so the formatting matches GetMaxResolution.
            DEVMODE devMode = default(DEVMODE);
            NativeMethods.EnumDisplaySettings(mi.deviceName, NativeConstants.ENUM_CURRENT_SETTINGS, ref devMode);
            Resolution res = new Resolution();
            res.modeNum = -1;
            res.frequency = devMode.dmDisplayFrequency;
            res.width = devMode.dmPelsWidth;
            res.height = devMode.dmPelsHeight;
            return res.ToResolutionString();
        }
        private static string GetDisplayServiceTag(MonitorInfo mi)
        {
            if (mi != null)
            {
                // The service tag is the second '.'-separated segment of DeviceID: "A.B.C" gives
                // "B". A DeviceID with no '.' gives null, as does a null mi.
                string[] parts = mi.DeviceID.Split('.', StringSplitOptions.None);
                if (parts.Length > 1)
                    return parts[1];
            }
            return null;
        }
        /// <summary>
        /// Formats the effective scaling of mi's screen as a percentage string: a scale of 1.25
        /// gives "125%". A null mi gives null, while missing controller records give "".
        /// </summary>
        public static string GetStringScaleFactor(MonitorInfo mi)
        {
            if (mi == null)
                return null;
            // Stays 0 when no device in DeviceList has a DeviceID containing mi.MVID, so an
            // unmatched monitor reports "0%" rather than "100%".
            float scale = 0f;
            var _devicelist = ClassMonitorControllerBase.GetInstance()?.DeviceList?.ToArray();
            var _miArray = ClassMonitorControllerBase.GetInstance()?.MonitorInfos;
            if (_devicelist == null || _miArray == null)
            {
                Logger.LogLine(LogLevel.Debug, "   [GetStringScaleFactor] do not work : Record of monitor is null.");
                return "";
            }
            // Only the first device whose DeviceID contains the MVID is used. Its DeviceName is
            // then matched against the Windows Forms screens.
            for (int i = 0; i < _devicelist.Length; i++)
            {
                if (_devicelist[i].DeviceID.Contains(mi.MVID))
                {
                    scale = GetScaleFactor(_devicelist[i].DeviceName);
                    break;
                }
            }
            return $"{scale * 100f}%";
        }
        /// <summary>
        /// Finds the first Screen whose DeviceName is a substring of deviceName, reads its
        /// effective DPI, and maps the horizontal DPI through CalMouseLocation.DPImapping. The
        /// result is 1 when no screen matches or the DPI has no entry in the map.
        /// </summary>
        private static float GetScaleFactor(string deviceName)
        {
            float scale = 1f;
            foreach (Screen screen in Screen.AllScreens)
            {
                if (deviceName.Contains(screen.DeviceName))
                {
                    uint dpiX, dpiY;
                    ScreenExtensions.GetDpi(screen, DpiType.Effective, out dpiX, out dpiY);
                    // Only dpiX is looked up; dpiY is read and ignored.
                    if (CalMouseLocation.DPImapping.ContainsKey((int)dpiX))
                    {
                        scale = CalMouseLocation.DPImapping[(int)dpiX];
                    }
                    break;
                }
            }
            return scale;
        }
        /// <summary>
        /// Returns "SDK" when the monitor has an SDK index of 0 or above, "Video" for -1 or lower,
        /// and "None" for a null mi or an exception while reading.
        /// </summary>
        private static string GetCommunicationPath(MonitorInfo mi)
        {
            if (mi == null)
                return "None";
            try
            {
                if (mi.sdk_Monitor_index > -1)
                    return "SDK";
                return "Video";
            }
            catch
            {
                return "None";
            }
        }
        /// <summary>
        /// Any exception from DiagnosticReport.getFW is turned into the string "None", so callers
        /// never see a failure here.
        /// </summary>
        private static string GetFirmwareVersion(MonitorInfo mi)
        {
            if (mi == null)
                return "None";
            try
            {
                return new DiagnosticReport().getFW(mi);
            }
            catch
            {
                return "None";
            }
        }
        /// <summary>
        /// Takes the first two digits found anywhere in the model name as the screen size. For
        /// example, "AB2723C" gives the digits "2723", which gives "27".
        /// </summary>
        private static string GetScreenSize(MonitorInfo mi)
        {
            if (mi == null)
                return "None";
            try
            {
                string digits = new string(mi.name.Where(char.IsDigit).ToArray());
                // When the name has fewer than two digits, Substring throws and the catch returns
                // "None".
                string size = digits.Substring(0, 2);
                return size;
            }
            catch
            {
                return "None";
            }
        }
        /// <summary>
        /// Reads the firmware string again, because each call of these helpers creates its own
        /// DiagnosticReport. It then passes the string to CLI.GetScalarIC. Empty firmware, a null
        /// mi or an exception all give null.
        /// </summary>
        private static string GetDspDctrl(MonitorInfo mi)
        {
            if (mi != null)
            {
                try
                {
                    string fw = new DiagnosticReport().getFW(mi);
                    if (fw.Length > 0)
                        return new CLI().GetScalarIC(fw);
                }
                catch
                {
                    return null;
                }
            }
            return null;
        }
        /// <summary>
        /// Uses the same firmware-first pattern as GetDspDctrl, but asks CLI for the supplier ID.
        /// Empty firmware, a null mi or an exception give null.
        /// </summary>
        private static string GetSupplierID(MonitorInfo mi)
        {
            if (mi != null)
            {
                try
                {
                    string fw = new DiagnosticReport().getFW(mi);
                    if (fw.Length > 0)
                        return new CLI().GetSupplierID(fw);
                }
                catch
                {
                    return null;
                }
            }
            return null;
        }
        #endregion
        #region Display Features
        /// <summary>
        /// Display feature usage record. Its identity comes from DisplayInfoBase, and the feature
        /// flags are set by the caller.
        /// </summary>
        public class DisplayFeatures : DisplayInfoBase
        {
            public string EasyArrange { get; set; }
            public string EasyArrangeLayout { get; set; }
            public string EasyArrangeLayoutNo { get; set; }
            public string Nightlight { get; set; }
            public string EasyMemory { get; set; }
            public string EasyMemoryProfileCount { get; set; }
            public string MaxEasyMemoryLayoutUsed { get; set; }
            public string PBPorPIP { get; set; }
            public string KVMMode { get; set; }
            public string USBKVMMode { get; set; }
            public string NetworkKVMMode { get; set; }
            public string KVMPCs { get; set; }
            public string KVMMaxMonitorPerPCs { get; set; }
            public string AutoBrightness { get; set; }
            public string AutoColorTemp { get; set; }
            public string AutoBrightnessRangeLevel { get; set; }
            public string PrimaryMonitorSync { get; set; }
            public string ScheduledBrightness { get; set; }
            public string ScreenSize { get; private set; }
            public string ScaleFactor { get; private set; }
            /// <summary>
            /// Set to true only after ScaleFactor (and, in the parameterless constructor,
            /// ScreenSize) have been written. The base-class thread has its own timing.
            /// </summary>
            private bool isDataReady = false;

            /// <summary>
            /// ScaleFactor is computed synchronously here. Only the base constructor's thread runs
            /// in the background, and ScreenSize stays null on this path.
            /// </summary>
            public DisplayFeatures(MonitorInfo info) : base(info)
            {
                ScaleFactor = GetStringScaleFactor(info);
                isDataReady = true;
            }

            public DisplayFeatures() : base()
            {
                // Runs alongside the base constructor's thread, which also writes isDataValid, so
                // the final value depends on which thread writes last.
                new Thread(() => {
                    TelemetryGetDataAPI api = new DDMextension.Utility.TelemetryGetDataAPI();
                    ScreenSize = (api.GetScreenSize());
                    // Uses whichever monitor the controller reports as current. With no current
                    // monitor, ScaleFactor stays null and the record is marked invalid.
                    MonitorInfo _info = ClassMonitorControllerBase.GetInstance().GetCurrMonitorInfo();
                    if (_info != null)
                        ScaleFactor = GetStringScaleFactor(_info);
                    else
                        isDataValid = false;
                    isDataReady = true;
                }).Start();
            }
        }
        #endregion
        #region Display Features EasyActive
        /// <summary>
        /// EasyArrange/EasyMemory record for one monitor index. It does not derive from
        /// DisplayInfoBase, so every identity field is fetched here by index.
        /// </summary>
        public class DisplayFeaturesEA
        {
            public string EasyArrange { get; set; }
            public string EasyArrangeLayout { get; set; }
            public string EasyMemory { get; set; }
            public string EasyMemoryProfileCount { get; set; }
            public string MaxEasyMemoryLayoutUsed { get; set; }
            public string CommunicationPath { get; private set; }
            public string DisplayModelname { get; private set; }
            public string DisplayServiceTag { get; private set; }
            public string FirmwareVersion { get; private set; }
            public string ScreenSize { get; private set; }
            public string CurrentResolution { get; set; }
            public string MaxResolution { get; set; }
            public string ScaleFactor { get; set; }
            private bool isDataReady;
            /// <summary>
            /// The constructor returns at once; the five read-only properties are filled on the
            /// thread. CurrentResolution, MaxResolution and ScaleFactor are never set here and are
            /// left for the caller.
            /// </summary>
            public DisplayFeaturesEA(int monitorIdx)
            {
                isDataReady = false;
                new Thread(() =>
                {
                    TelemetryGetDataAPI api = new DDMextension.Utility.TelemetryGetDataAPI();
                    ScreenSize = api.GetScreenSize(monitorIdx);
                    CommunicationPath = api.GetCommunicationPath(monitorIdx);
                    DisplayModelname = api.GetDisplayModelName(monitorIdx);
                    DisplayServiceTag = api.GetDisplayServiceTag(monitorIdx);
                    FirmwareVersion = api.GetFirmwareVersion(monitorIdx);
                    isDataReady = true;
                }).Start();
            }

        }
        #endregion
        #region Device Type
        /// <summary>
        /// Summarises every connected display in one record. Each list from TelemetryGetDataAPI is
        /// joined with ", ", so two displays give values like "M1, M2".
        /// </summary>
        public class DeviceTypeConnected
        {
            public string VideoPortInUsed { get; set; } 
            public string Ext_Camera { get; set; }  
            public string Ext_Audio { get; set; }        
            public string DisplayModelname { get; private set; }
            public string CameraModelname { get; set; }
            public string AudioModelname { get; set; }
            public string ConnectedType { get; set; }
            public string DisplayServiceTag { get; set; }
            private bool isDataReady = false;
            protected bool isDataValid = true;
            public DeviceTypeConnected()
            {
                new Thread(() => {
                    TelemetryGetDataAPI api = new DDMextension.Utility.TelemetryGetDataAPI();
                    // Calling ToArray on each result means the API must return a non-null
                    // sequence. An empty sequence joins to "", which marks the record invalid
                    // further down.
                    DisplayModelname = string.Join(", ", api.GetDisplayAllModelName().ToArray());
                    ConnectedType = string.Join(", ", api.GetConnectedType().ToArray());
                    DisplayServiceTag = string.Join(", ", api.GetAllDisplayServiceTag().ToArray());
                    VideoPortInUsed = api.GetVideoPortInUsed().ToString();
                    isDataReady = true;
                    // Validity depends only on at least one model name being found; the connection
                    // types and service tags are not checked.
                    isDataValid = !string.IsNullOrEmpty(DisplayModelname);
                }).Start();
            }

        }
        #endregion
        #region Display Setting
        /// <summary>
        /// The parameterless constructor describes the current monitor through the base class. The
        /// overload describes the given monitor and never changes isDataValid itself.
        /// </summary>
        /// <summary>
        /// Monitor settings telemetry: the display's identity.
        /// </summary>
        public class MonitorSettings : DisplayInfoBase
        {
        }

        /// <summary>
        /// Display setting values for one monitor. Identity fields come from DisplayInfoBase, and
        /// GraphicCardName and MonitorName are read on this class's own thread.
        /// </summary>
        public class DisplaySettings : DisplayInfoBase
        {
            public string Brightness { get; set; }
            public string Contrast { get; set; }
            public string Luminance { get; set; }
            public string InputSource { get; set; }
            public string USB_Association { get; set; }
            public string NightLightSchedule { get; set; }
            public string ColorPresetManual { get; set; }
            public string ColorPresetAuto { get; set; }
            public string Gaming { get; set; }
            public string PowerNap { get; set; }
            public string GraphicCardName { get; private set; }
            public string MonitorName { get; private set; }
            private bool isDataReady = false;

            public DisplaySettings() : base()
            {
                new Thread(() => {
                    TelemetryGetDataAPI api = new DDMextension.Utility.TelemetryGetDataAPI();
                    GraphicCardName = (api.GetGraphicCardName());
                    MonitorName = (api.GetMonitorName());
                    isDataReady = true;
                    // Checks DisplayModelname, which the base-class thread writes, alongside
                    // MonitorName from this thread. Both must be non-empty for the record to count
                    // as valid.
                    isDataValid = !string.IsNullOrEmpty(DisplayModelname) && !string.IsNullOrEmpty(MonitorName);
                }).Start();
            }
            public DisplaySettings(MonitorInfo _info) : base(_info)
            {
                new Thread(() => {
                    TelemetryGetDataAPI api = new DDMextension.Utility.TelemetryGetDataAPI();
                    GraphicCardName = (api.GetGraphicCardName());
                    MonitorName = (api.GetMonitorName());
                    isDataReady = true;
                }).Start();
            }
        }
        #endregion
        #region Display Information
        /// <summary>
        /// Full description of one monitor, gathered entirely through the private helpers for _info
        /// rather than through TelemetryGetDataAPI.
        /// </summary>
        public class DisplayInformation
        {
            public string CurrentDisplayResolution { get; set; }
            public string RefreshRate { get; set; }
            public string ExtendedMode { get; set; }
            public string Text_app_size { get; set; }
            public string Orientation { get; set; }
            public string ProjectionMode { get; set; }
            public string SmartHDR { get; set; }
            public string AdapterName { get; set; }
            public string AdapterStrings { get; set; }
            public string MonitorName { get; set; }
            public string MaxDisplayResolution { get; set; }
            public string ActiveInputSource { get; set; }
            public string CommunicationPath { get; private set; }
            public string DisplayModelname { get; private set; }
            public string DisplayServiceTag { get; private set; }
            public string FirmwareVersion { get; private set; }
            public string ScreenSize { get; private set; }
            public string ScaleFactor { get; private set; }
            public string D_Ctrl { get; private set; }
            public string SupplierID { get; private set; }
            private bool isDataReady;
            private bool isDataValid;
            /// <summary>
            /// _info is dereferenced inside the thread, not here, so the constructor returns before
            /// any of the helpers run.
            /// </summary>
            public DisplayInformation(MonitorInfo _info)
            {
                isDataReady = false;
                isDataValid = true;
                new Thread(() => {
                    CommunicationPath = GetCommunicationPath(_info);
                    DisplayModelname = _info.name;
                    DisplayServiceTag = GetDisplayServiceTag(_info);
                    // GetFirmwareVersion, GetDspDctrl and GetSupplierID each call getFW again, so
                    // firmware is read three times per record.
                    FirmwareVersion = GetFirmwareVersion(_info);
                    ScreenSize = GetScreenSize(_info);
                    ScaleFactor = GetStringScaleFactor(_info);
                    D_Ctrl = GetDspDctrl(_info);                    
                    SupplierID = GetSupplierID(_info);
                    isDataReady = true;
                    // MonitorName has only a public setter and is never assigned in this class.
                    // The caller must set it before this line runs, or isDataValid ends up false.
                    isDataValid = !string.IsNullOrEmpty(DisplayModelname) && !string.IsNullOrEmpty(MonitorName);
                }).Start();
            }
        }
        #endregion
        #region MMS Monitor
        /// <summary>
        /// Plain data record that the caller fills; it starts no thread and has no readiness flag.
        /// </summary>
        public class Torritix_CP_device
        {
            public string Connectivity { get; set; }
            public string Speed { get; set; }
            public string FirmwareVersion { get; set; }
            public string DeviceModelNumber { get; set; }
            public string SupplierID { get; set; }
        }
        #endregion
        #region MMS Camera
        /// <summary>
        /// Plain camera settings record that the caller fills; it fetches nothing itself.
        /// </summary>
        public class Camera
        {
            public string HDR { get; set; }
            public string AIAutoFraming { get; set; }
            public string Brightness { get; set; }
            public string Saturation { get; set; }
            public string Contrast { get; set; }
            public string Sharpness { get; set; }
            public string FieldOfView { get; set; }
            public string AutoWhiteBalance { get; set; }
            public string Anti_flicker { get; set; }
            public string Video_Noise_Reduction { get; set; }
            public string Focus { get; set; }
            public string Microphone { get; set; }
            public string Priority { get; set; }
            public string CameraPresets { get; set; }
            public string DeviceModelNumber { get; set; }
            public string FirmwareVersion { get; set; }
            public string SupplierID { get; set; }
        }
        #endregion
        #region Software update
        /// <summary>
        /// Software update event. Only the display identity is fetched on the thread; the dates,
        /// version and results come from the caller.
        /// </summary>
        public class SoftwareUpdate
        {
            public string DisplayModelname { get; private set; }
            public string DisplayServiceTag { get; private set; }
            public string D_Ctrl { get; private set; }
            public string SW_Available_date { get; set; }
            public string SW_Update_date { get; set; }
            public string UpdateVersion { get; set; }
            public string Results { get; set; }
            private bool isDataReady = false;
            /// <summary>
            /// Protected but never changed in this class, so it stays true whatever the thread
            /// finds.
            /// </summary>
            protected bool isDataValid = true;

            public SoftwareUpdate()
            {
                new Thread(() => {
                    TelemetryGetDataAPI api = new DDMextension.Utility.TelemetryGetDataAPI();
                    DisplayModelname = (api.GetDisplayModelName());
                    DisplayServiceTag = (api.GetDisplayServiceTag());
                    D_Ctrl = (api.GetDCtrl());
                    isDataReady = true;
                }).Start();
            }
        }
        #endregion
        #region Software Failure monitor Part A
        /// <summary>
        /// Software failure event, with the same identity fetch as SoftwareUpdate. The error code,
        /// message and dates come from the caller.
        /// </summary>
        public class SoftwareFailure
        {
            public string ErrorCode { get; set; }
            public string FailureMessage { get; set; }
            public string DisplayModelname { get; private set; }
            public string DisplayServiceTag { get; private set; }
            public string D_Ctrl { get; private set; }
            public string SW_Available_date { get; set; }
            public string SW_Update_date { get; set; }
            private bool isDataReady = false;
            protected bool isDataValid = true;
            public SoftwareFailure()
            {
                new Thread(() => {
                    TelemetryGetDataAPI api = new DDMextension.Utility.TelemetryGetDataAPI();
                    DisplayModelname = (api.GetDisplayModelName());
                    DisplayServiceTag = (api.GetDisplayServiceTag());
                    D_Ctrl = (api.GetDCtrl());
                    isDataReady = true;
                }).Start();
            }
        }
        #endregion
        #region Application Settings
        /// <summary>
        /// Application settings snapshot. DisplayModelname, DisplayServiceTag and D_Ctrl come from
        /// the AppSettingInfoBase thread; every property declared here is set by the caller.
        /// </summary>
        public class ApplicationSettings : AppSettingInfoBase
        {
            public string AppMenu { get; set; }
            public string AutoLoadatStartup { get; set; }
            public string OnScreenNotification { get; set; }
            public string SaveDiagnosticReport { get; set; }
            public string SaveMonitorAssetReport { get; set; }
            public string App_Copy_Settings { get; set; }
            public string MMS { get; set; }
            public string Display_Matrix { get; set; }
            public string LockRotation { get; set; }
            public string UsedLanguage { get; set; }
            public string Color_Management { get; set; }  
            public string Toggle_2_input_sources_hotkey { get; set; }
            public string Video_swap_hotkey { get; set; }
            public string EasyArrange_hotkey { get; set; }
            public string PIP_Toggle_hotkey { get; set; }
            public string EasyArrangeRecentHotkey { get; set; }
            public string VisionEngineHotkey { get; set; }
            public string individualengine_hotkey { get; set; }
            public string BlackStablizer_hotkey { get; set; }
            public string LauncherFunction { get; set; }
            public string Function1 { get; set; }
            public string Function2 { get; set; }
            public string Function3 { get; set; }
            public string Function4 { get; set; }
            public string Function5 { get; set; }
            public string Function6 { get; set; }
        }

        #endregion
        #region Display screen time info.
        /// <summary>
        /// Per-monitor screen-time record. Each property holds one comma-joined value per monitor,
        /// in MonitorInfos order.
        /// </summary>
        public class ScreenTimeInfo
        {
            public string ScreenTime { get; set; }
            public string ActiveTotal { get; set; }
            public string DisplayModelname { get; set; }
            public string DisplayServiceTag { get; set; }
            private bool isDataReady = false;
            protected bool isDataValid = true;
            public ScreenTimeInfo()
            {
                new Thread(() => {
                    TelemetryGetDataAPI api = new DDMextension.Utility.TelemetryGetDataAPI();
                    MonitorInfo[] _miArray = ClassMonitorControllerBase.GetInstance().MonitorInfos;
                    // With no monitor list, the record is marked ready and invalid immediately,
                    // and every property stays null.
                    if (_miArray == null) {
                        isDataReady = true;
                        isDataValid = false;
                        return;
                    }

                    // list screen time
                    ScreenTime = string.Join(", ", Enumerable.Repeat("0", _miArray.Length));

                    // list active hours
                    int[] HoursTotal = new int[_miArray.Length];
                    // Monitor index i is passed to CLI as the position in MonitorInfos. Each read
                    // fills HoursTotal[i] through ref, so two monitors reporting 1200 and 0 hours
                    // give ActiveTotal "1200, 0". ScreenTime is a fixed "0" per monitor, so three
                    // monitors give "0, 0, 0".
                    for (int i = 0; i < _miArray.Length; i++)
                    {
                        CLI cli = new CLI();
                        cli.ReadMonitorActiveHours(i, ref HoursTotal[i]);
                    }
                    ActiveTotal = string.Join(", ", HoursTotal);

                    // list serial no.
                    DisplayModelname = string.Join(", ", api.GetDisplayAllModelName().ToArray());
                    // The model names and service tags come from the API's own lists, not from
                    // _miArray, so their count may differ from the per-index hour values.
                    DisplayServiceTag = string.Join(", ", api.GetAllDisplayServiceTag().ToArray());

                    isDataReady = true;
                    isDataValid = !string.IsNullOrEmpty(DisplayModelname);
                }).Start();
            }
            /// <summary>
            /// Lets code outside the class set the private flag. The JSON constructor below leaves
            /// it false, so deserialized records need this call to be marked ready.
            /// </summary>
            public void Set_isDataReady(bool value) { isDataReady = value; }

            /// <summary>
            /// Used by System.Text.Json when deserializing. Its parameter names match the
            /// properties case-insensitively, and it starts no thread, so the values come only from
            /// the JSON.
            /// </summary>
            [JsonConstructor]
            public ScreenTimeInfo(string screenTime, string activeTotal, string displayModelname, string displayServiceTag)
            {
                ScreenTime = screenTime;
                ActiveTotal = activeTotal;
                DisplayModelname = displayModelname;
                DisplayServiceTag = displayServiceTag;
            }
        }
        #endregion
        #region Monitor FW update
        /// <summary>
        /// Monitor firmware update event; the caller sets every field.
        /// </summary>
        public class Monitor_FW_Update
        {
            public string FWVersionFrom { get; set; }
            public string FWVersionTo { get; set; }
            public string Results { get; set; }
            public string ErrorCode { get; set; }
            public string FailureMessage { get; set; }
            public string DisplayModelname { get; set; }
            public string DisplayServiceTag { get; set; }
            public string D_Ctrl { get; set; }
            public string SupplierID { get; set; }
            public string FW_Available_date { get; set; }
            public string FW_Update_date { get; set; }
        }
        #endregion
        #region Camera firmware update success 
        /// <summary>
        /// Camera firmware success event. FirmwareVersion holds the version before the update, and
        /// TargetFirmwareVersion holds the version being installed.
        /// </summary>
        public class Camera_FW_Update_Success
        {
            public string Connectivity { get; set; }
            public string DeviceModelNumber { get; set; }
            public string FirmwareVersion { get; set; } //Previous Version
            public string SupplierID { get; set; }
            public string TargetFirmwareVersion{ get; set; }
        }
        #endregion
        #region Camera firmware update fail 
        /// <summary>
        /// Camera firmware failure event, with the same version fields as the success record plus
        /// an ErrorCode.
        /// </summary>
        public class Camera_FW_Update_Fail
        {
            public string Connectivity { get; set; }
            public string DeviceModelNumber { get; set; }
            public string FirmwareVersion { get; set; } //Previous Version
            public string ErrorCode { get; set; }
            public string SupplierID { get; set; }
            public string TargetFirmwareVersion { get; set; }
        }
        #endregion
        #region Network KVM Events
        /// <summary>
        /// Network KVM event record that the caller fills.
        /// </summary>
        public class NetworkKVM
        {
            public string Event { get; set; }
            public string Configuration { get; set; }
            public string Cluster { get; set; }
        }
        #endregion
        #region
        public enum AppSession
        {
            AppStarted
        }
        /// <summary>
        /// ON and OFF are aliases: ON equals Enabled (0) and OFF equals Disabled (1). Enum.ToString
        /// on a value with two names does not define which name it returns, so compare values
        /// rather than strings.
        /// </summary>
        public enum AppTelemetry
        {
            Enabled,
            Disabled,
            ON = Enabled,
            OFF = Disabled,
        }
        #endregion

        #region ErrorCode
        /// <summary>
        /// DownloadFail through SkippedCA take the values 0 to 4. The numbering then restarts at
        /// 96, so CheckPathAbsoluteFail is 97, CheckSHA256Fail is 98 and CheckSignedFail is 99.
        /// </summary>
        public enum ErrorCode
        {
            DownloadFail,
            UpdateFail,
            ExtractZIPFail,
            CheckCAFail,
            SkippedCA,
            CheckSymlinkFail = 96,
            CheckPathAbsoluteFail,
            CheckSHA256Fail,
            CheckSignedFail
        }
        #endregion
        #region DisplayFeatureBase
        /// <summary>
        /// Base class for per-monitor records. It fills the identity and resolution fields on a
        /// thread that starts in either constructor and that derived classes can neither wait for
        /// nor see finish.
        /// </summary>
        public class DisplayInfoBase
        {
            public string CommunicationPath { get; private set; }
            public string DisplayModelname { get; private set; }
            public string DisplayServiceTag { get; private set; }
            public string FirmwareVersion { get; private set; }
            public string D_Ctrl { get; private set; }
            public string SupplierID { get; private set; }
            public string DisplayResolution { get; private set; }
            public string MaxDisplayResolution { get; private set; }
            /// <summary>
            /// Protected so derived classes can clear it. Both the base thread and derived threads
            /// write it, and there is no ordering between them. It is a private field, so
            /// System.Text.Json does not serialize it by default.
            /// </summary>
            protected bool isDataValid = true;
            public DisplayInfoBase()
            {
                // A thread created with new Thread is a foreground thread by default, so the
                // process stays alive until these telemetry reads finish.
                new Thread(() => {
                    TelemetryGetDataAPI api = new DDMextension.Utility.TelemetryGetDataAPI();
                    CommunicationPath = (api.GetCommunicationPath());
                    DisplayModelname = (api.GetDisplayModelName());
                    DisplayServiceTag = (api.GetDisplayServiceTag());
                    FirmwareVersion = (api.GetFirmwareVersion());
                    D_Ctrl = (api.GetDCtrl());
                    SupplierID = (api.GetSupplierID());
                    // Set from the model name first, then forced to false when there is no current
                    // monitor. Either condition on its own makes the record invalid.
                    isDataValid = !string.IsNullOrEmpty(DisplayModelname);
                    MonitorInfo _info = ClassMonitorControllerBase.GetInstance().GetCurrMonitorInfo();
                    if (_info != null)
                    {
                        DisplayResolution = (GetDisplayResolution(_info));
                        // Goes through the shared static cache in GetMaxResolution, so repeated
                        // records for one monitor reuse the first result.
                        MaxDisplayResolution = (GetMaxResolution(_info));
                    }
                    else
                        isDataValid = false;
                }).Start();
            }
            /// <summary>
            /// Describes the given monitor through the private helpers instead of
            /// TelemetryGetDataAPI. _info must be non-null, because _info.name is read on the
            /// thread without a check.
            /// </summary>
            public DisplayInfoBase(MonitorInfo _info)
            {
                isDataValid = true;
                new Thread(() => {
                    DisplayModelname = _info.name;
                    DisplayServiceTag = GetDisplayServiceTag(_info);
                    CommunicationPath = GetCommunicationPath(_info);
                    FirmwareVersion = GetFirmwareVersion(_info);
                    D_Ctrl = GetDspDctrl(_info);
                    SupplierID = GetSupplierID(_info);
                    DisplayResolution = GetDisplayResolution(_info);
                    MaxDisplayResolution = GetMaxResolution(_info);
                    // Recomputed after every other field is written, overwriting the true set at
                    // the start of the constructor.
                    isDataValid = !string.IsNullOrEmpty(DisplayModelname);
                }).Start();
            }
        }
        #endregion
        #region AppSettingInfoBase
        /// <summary>
        /// Base class for app-level records. It fetches only the current display's model name,
        /// service tag and D_Ctrl on a background thread.
        /// </summary>
        public class AppSettingInfoBase
        {
            public string DisplayModelname { get; private set; }
            public string DisplayServiceTag { get; private set; }
            public string D_Ctrl { get; private set; }
            protected bool isDataValid = true;
            public AppSettingInfoBase()
            {
                new Thread(() => {
                    TelemetryGetDataAPI api = new DDMextension.Utility.TelemetryGetDataAPI();
                    DisplayModelname = (api.GetDisplayModelName());
                    DisplayServiceTag = (api.GetDisplayServiceTag());
                    D_Ctrl = (api.GetDCtrl());
                    // The only readiness signal here is this validity flag; this class has no
                    // isDataReady.
                    isDataValid = !string.IsNullOrEmpty(DisplayModelname);
                }).Start();
            }
        }
        #endregion
    }

}
