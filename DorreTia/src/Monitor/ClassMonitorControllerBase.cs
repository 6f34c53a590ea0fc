using System.Runtime.InteropServices;
using System.Windows.Forms;
using DdmCommon;
using DorreTia.Utility;

namespace DorreTia.Monitor
{
    public partial class ClassMonitorControllerBase
    {
        private static ClassMonitorControllerBase _instance;
        private static readonly object _instanceLock = new object();

        public static ClassMonitorControllerBase GetInstance() => _instance;

        public static ClassMonitorControllerBase CreateInstance()
        {
            lock (_instanceLock)
                return _instance ??= new ClassMonitorControllerBase();
        }

        public MonitorInfo[] MonitorInfos { get; set; } = new MonitorInfo[0];
        public int CurrentMonitorIdx { get; set; }
        public uint MonitorCount => (uint)(MonitorInfos?.Length ?? 0);
        public Form form { get; set; }
        public string AppStartupPath { get; set; }
        public bool useDDCCI { get; set; } = true;
        public DDMConfig ddmConfig { get; set; } = new DDMConfig();

        /// <summary>
        /// The display devices of the attached monitors, in adapter order.
        /// </summary>
        public List<NativeStructures.DISPLAY_DEVICE> DeviceList { get; private set; } = new List<NativeStructures.DISPLAY_DEVICE>();
        public List<NativeStructures.DISPLAY_DEVICE> CurMonitorsDevice => DeviceList;
        public List<IntPtr> monitorList { get; private set; } = new List<IntPtr>();
        public List<MonitorInfoEx> MonitorHandle_info { get; private set; } = new List<MonitorInfoEx>();
        public List<string> MonitorsEdidList { get; private set; } = new List<string>();
        public List<string> Monitors_MV_Serial { get; private set; } = new List<string>();
        public List<MonitorResolutions> Monitor_Resolutions { get; private set; } = new List<MonitorResolutions>();
        public Dictionary<string, float> Monitors_ScaleFactor { get; set; } = new Dictionary<string, float>();
        public static List<DEVMODE> ALLScreens { get; private set; } = new List<DEVMODE>();

        private readonly object _lock = new object();
        private string _previousMonitorModelTag;

        /// <summary>
        /// Reads the monitors afresh: display devices, monitor handles, physical monitors with
        /// their capability strings, EDIDs and display modes.
        /// </summary>
        public void initialMonitor() => ConnMonitor(CancellationToken.None);

        public ConnectStatus ConnMonitor(CancellationToken token)
        {
            lock (_lock)
            {
                try
                {
                    var devices = new List<NativeStructures.DISPLAY_DEVICE>();
                    var adapters = new NativeStructures.DISPLAY_DEVICE { cb = Marshal.SizeOf(typeof(NativeStructures.DISPLAY_DEVICE)) };
                    for (uint a = 0; NativeMethods.EnumDisplayDevices(null, a, ref adapters, 0); a++)
                    {
                        var monitor = new NativeStructures.DISPLAY_DEVICE { cb = Marshal.SizeOf(typeof(NativeStructures.DISPLAY_DEVICE)) };
                        for (uint m = 0; NativeMethods.EnumDisplayDevices(adapters.DeviceName, m, ref monitor, 0); m++)
                        {
                            if ((monitor.StateFlags & 0x1) != 0)
                                devices.Add(monitor);
                            monitor.cb = Marshal.SizeOf(typeof(NativeStructures.DISPLAY_DEVICE));
                        }
                        adapters.cb = Marshal.SizeOf(typeof(NativeStructures.DISPLAY_DEVICE));
                    }
                    if (token.IsCancellationRequested)
                        return ConnectStatus.Invalid;

                    var utilities = new MonitorUtilities();
                    var handles = utilities.GetLogicalMonitorHandles();
                    var handleInfos = new List<MonitorInfoEx>();
                    var infos = new List<MonitorInfo>();
                    var edids = new List<string>();
                    var mvSerials = new List<string>();
                    var screens = new List<DEVMODE>();
                    var resolutions = new List<MonitorResolutions>();
                    int index = 0;
                    foreach (var hMonitor in handles)
                    {
                        if (token.IsCancellationRequested)
                            return ConnectStatus.Invalid;
                        var mi = new MonitorInfoEx();
                        if (!GetMonitorInfo(hMonitor, mi))
                            continue;
                        handleInfos.Add(mi);
                        var gdiName = mi.DeviceName;
                        var dev = devices.FirstOrDefault(d => d.DeviceName != null && d.DeviceName.StartsWith(gdiName + "\\", StringComparison.OrdinalIgnoreCase));
                        var mode = new DEVMODE { dmSize = (short)Marshal.SizeOf(typeof(DEVMODE)) };
                        NativeMethods.EnumDisplaySettings(gdiName, NativeConstants.ENUM_CURRENT_SETTINGS, ref mode);
                        screens.Add(mode);
                        resolutions.Add(MonitorResolutions.Read(gdiName));

                        var edidBytes = dev.DeviceID == null ? Array.Empty<byte>() : utilities.GetEDIDFromRegistry(dev.DeviceID);
                        var parser = new ClassEdidParser();
                        parser.Push(edidBytes);
                        var edid = parser.HexString;
                        edids.Add(edid);
                        var ids = (dev.DeviceID ?? "").Split('\\');
                        var mvid = ids.Length > 1 ? ids[1] : "";
                        var serial = edid.Length >= 32 ? edid.Substring(24, 8) : "";
                        mvSerials.Add(mvid + "_" + serial);

                        foreach (var (physical, description) in PhysicalMonitors(hMonitor))
                        {
                            var caps = useDDCCI ? ReadCapabilities(physical) : "";
                            var capsMap = new Dictionary<string, List<string>>();
                            var limited = LimitedSWType.none;
                            if (string.IsNullOrEmpty(caps))
                                limited = LimitedSWType.CapStringNull;
                            else if (ClassDDCCIProcessCaps.startProcess(ref capsMap, caps))
                                limited = LimitedSWType.FullAccess;
                            var name = ModelFromCaps(caps) ?? description;
                            var info = new MonitorInfo(name, physical, caps, edid, capsMap, "", mvid, index + 1, mode, -1, gdiName, null, false)
                            {
                                DeviceString = dev.DeviceString ?? "",
                                bLimitedSW = limited,
                            };
                            info.DeviceID = serial + "." + info.ServiceTag;
                            infos.Add(info);
                            index++;
                        }
                    }

                    DeviceList = devices;
                    monitorList = handles.Select(h => (IntPtr)h).ToList();
                    MonitorHandle_info = handleInfos;
                    MonitorsEdidList = edids;
                    Monitors_MV_Serial = mvSerials;
                    Monitor_Resolutions = resolutions;
                    ALLScreens = screens;
                    MonitorInfos = infos.ToArray();
                    if (CurrentMonitorIdx >= MonitorInfos.Length)
                        CurrentMonitorIdx = 0;
                    return MonitorInfos.Length == 0 ? ConnectStatus.Error : ConnectStatus.Reload;
                }
                catch (Exception e)
                {
                    Logger.LogLine(LogLevel.Official, "ConnMonitor exception: " + e.Message);
                    return ConnectStatus.Error;
                }
            }
        }

        /// <summary>
        /// Tries DDC/CI again on one monitor whose capabilities could not be read; true when it now
        /// answers.
        /// </summary>
        public bool ConnDDCCIWithSpecifyMonitor(CancellationToken token, MonitorInfo info, int idx)
        {
            if (info == null || token.IsCancellationRequested)
                return false;
            var caps = ReadCapabilities(info.PhysicalMonitor);
            var map = new Dictionary<string, List<string>>();
            if (string.IsNullOrEmpty(caps) || !ClassDDCCIProcessCaps.startProcess(ref map, caps))
                return false;
            info.CapabilityString = caps;
            info.CapsDataMap = map;
            info.bLimitedSW = LimitedSWType.FullAccess;
            return true;
        }

        public void UpdateMonitorInfo() => ConnMonitor(CancellationToken.None);

        public void MonitorHandelUpdate() => ConnMonitor(CancellationToken.None);

        public void ClearMonitorInfo()
        {
            lock (_lock)
            {
                MonitorInfos = new MonitorInfo[0];
                DeviceList = new List<NativeStructures.DISPLAY_DEVICE>();
                monitorList = new List<IntPtr>();
                MonitorHandle_info = new List<MonitorInfoEx>();
            }
        }

        public MonitorInfo[] GetMonitorInfoArray() => MonitorInfos;

        public MonitorInfo GetCurrMonitorInfo() => CurrentMonitorIdx >= 0 && CurrentMonitorIdx < MonitorInfos.Length ? MonitorInfos[CurrentMonitorIdx] : null;
        public string GetCurrMonitorName() => GetCurrMonitorInfo()?.name ?? "";
        public string GetCurrSerialNum() => GetCurrMonitorInfo()?.DeviceID?.Split('.')[0] ?? "";
        public bool GetCurriMST() => GetCurrMonitorInfo()?.iMST ?? false;
        public Dictionary<string, List<string>> GetCap() => GetCurrMonitorInfo()?.CapsDataMap;

        public void SetPreviousMonitorModelTag(int previousIndex)
        {
            var info = previousIndex >= 0 && previousIndex < MonitorInfos.Length ? MonitorInfos[previousIndex] : null;
            _previousMonitorModelTag = info == null ? null : info.name + "_" + info.ServiceTag;
        }

        /// <summary>
        /// Gets or sets one VCP code of the monitor at the index over DDC/CI, or through its host
        /// for a host's monitor (the host gives no max); a get fills value and max, a set writes
        /// setVal.
        /// </summary>
        public bool VcpSetCmd(int monitorIdx, GetSetMode mode, VcpTypes vcp, ref int value, ref int max, int setVal = 0, int retry = 3, bool isForced = true)
        {
            var infos = MonitorInfos;
            if (monitorIdx < 0 || monitorIdx >= infos.Length || infos[monitorIdx] == null)
                return false;
            var info = infos[monitorIdx];
            if (info.HostVCP != null)
            {
                if (info.bLimitedSW != LimitedSWType.FullAccess)
                    return false;
                var (success, now) = mode == GetSetMode.Get ? info.HostVCP.GetValue((byte)vcp) : (info.HostVCP.SetValue((byte)vcp, setVal), setVal);
                if (success)
                    new VCPCacheHandler().SetVCPCache(info, vcp, now);
                if (success && mode == GetSetMode.Get)
                    value = now;
                return success;
            }
            if (mode == GetSetMode.Get)
                return ClassVcpEngine.GetVCP(infos[monitorIdx], vcp, ref value, ref max, Math.Max(1, retry));
            return ClassVcpEngine.SetVCP(infos[monitorIdx], vcp, setVal, retry, isForced);
        }

        public DisplayConfigStructure.StatusCode ChangeMonitorResolution(string devName, int modeNum)
        {
            var mode = new DEVMODE { dmSize = (short)Marshal.SizeOf(typeof(DEVMODE)) };
            if (!NativeMethods.EnumDisplaySettings(devName, modeNum, ref mode))
                return DisplayConfigStructure.StatusCode.InvalidParameter;
            return NativeMethods.ChangeDisplaySettingsEx(devName, ref mode, IntPtr.Zero, 0, IntPtr.Zero);
        }

        public bool ChangeMonitorDpi(string devName, string monitorID, int dpiValue)
        {
            var info = MonitorInfos.FirstOrDefault(i => i != null && i.DeviceID == monitorID) ?? MonitorInfos.FirstOrDefault(i => i?.deviceName == devName);
            return info != null && MISCLibrary.SetDisplayConfigSourceDpiScale(info, dpiValue);
        }

        public bool ChangeProjectionMode(DisplayConfigStructure.DisplayConfigTopologyId value)
        {
            var flags = value switch
            {
                DisplayConfigStructure.DisplayConfigTopologyId.DISPLAYCONFIG_TOPOLOGY_INTERNAL => DisplayConfigStructure.SdcFlags.TopologyInternal,
                DisplayConfigStructure.DisplayConfigTopologyId.DISPLAYCONFIG_TOPOLOGY_CLONE => DisplayConfigStructure.SdcFlags.TopologyClone,
                DisplayConfigStructure.DisplayConfigTopologyId.DISPLAYCONFIG_TOPOLOGY_EXTERNAL => DisplayConfigStructure.SdcFlags.TopologyExternal,
                _ => DisplayConfigStructure.SdcFlags.TopologyExtend,
            };
            return NativeMethods.SetDisplayConfig(0, null, 0, null, flags | DisplayConfigStructure.SdcFlags.Apply) == DisplayConfigStructure.StatusCode.Success;
        }

        /// <summary>
        /// The model is the "model(...)" entry of the capability string.
        /// </summary>
        private static string ModelFromCaps(string caps)
        {
            if (string.IsNullOrEmpty(caps))
                return null;
            int i = caps.IndexOf("model(", StringComparison.OrdinalIgnoreCase);
            if (i < 0)
                return null;
            int j = caps.IndexOf(')', i);
            return j < 0 ? null : caps.Substring(i + 6, j - i - 6).Trim();
        }

        private static IEnumerable<(IntPtr handle, string description)> PhysicalMonitors(IntPtr hMonitor)
        {
            if (!GetNumberOfPhysicalMonitorsFromHMONITOR(hMonitor, out uint count) || count == 0)
                yield break;
            var physical = new PHYSICAL_MONITOR[count];
            if (!GetPhysicalMonitorsFromHMONITOR(hMonitor, count, physical))
                yield break;
            foreach (var p in physical)
                yield return (p.hPhysicalMonitor, p.szPhysicalMonitorDescription);
        }

        private static string ReadCapabilities(IntPtr physicalMonitor)
        {
            if (physicalMonitor == IntPtr.Zero || !GetCapabilitiesStringLength(physicalMonitor, out uint length) || length == 0)
                return "";
            var buffer = new System.Text.StringBuilder((int)length);
            return CapabilitiesRequestAndCapabilitiesReply(physicalMonitor, buffer, length) ? buffer.ToString() : "";
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct PHYSICAL_MONITOR
        {
            public IntPtr hPhysicalMonitor;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string szPhysicalMonitorDescription;
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern bool GetMonitorInfo(IntPtr hMonitor, [In, Out] MonitorInfoEx lpmi);

        [DllImport("dxva2.dll", SetLastError = true)]
        private static extern bool GetNumberOfPhysicalMonitorsFromHMONITOR(IntPtr hMonitor, out uint pdwNumberOfPhysicalMonitors);

        [DllImport("dxva2.dll", SetLastError = true)]
        private static extern bool GetPhysicalMonitorsFromHMONITOR(IntPtr hMonitor, uint dwPhysicalMonitorArraySize, [Out] PHYSICAL_MONITOR[] pPhysicalMonitorArray);

        [DllImport("dxva2.dll", SetLastError = true)]
        private static extern bool GetCapabilitiesStringLength(IntPtr hMonitor, out uint pdwCapabilitiesStringLengthInCharacters);

        [DllImport("dxva2.dll", SetLastError = true, CharSet = CharSet.Ansi)]
        private static extern bool CapabilitiesRequestAndCapabilitiesReply(IntPtr hMonitor, System.Text.StringBuilder pszASCIICapabilitiesString, uint dwCapabilitiesStringLengthInCharacters);

        public enum ConnectStatus
        {
            Invalid = 0,
            Error,
            Reload,
            ComposeUpdateUI,
        }

        /// <summary>
        /// A rectangle by its edges, in the monitor controller's coordinates.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Rect
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        /// <summary>
        /// user32's MONITORINFOEX: a monitor's bounds, work area and GDI device name.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class MonitorInfoEx
        {
            public int cbSize = Marshal.SizeOf(typeof(MonitorInfoEx));
            public Rect rcMonitor;
            public Rect rcWork;
            public int dwFlags;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public char[] szDevice = new char[32];

            public string DeviceName => new string(szDevice).TrimEnd('\0');
            public System.Drawing.Rectangle Bounds => System.Drawing.Rectangle.FromLTRB(rcMonitor.left, rcMonitor.top, rcMonitor.right, rcMonitor.bottom);
        }
    }
}

namespace DorreTia.Monitor
{
    /// <summary>
    /// The other name the pages use for the monitor controller's list and selection.
    /// </summary>
    public class ClassMonitorInfo
    {
        private static readonly ClassMonitorInfo _instance = new ClassMonitorInfo();

        public static ClassMonitorInfo GetInstance() => _instance;

        /// <summary>
        /// The model name of the monitor the main window shows.
        /// </summary>
        public static string currentMonitorName { get; set; } = "";

        public MonitorInfo[] monitorInfos => ClassMonitorControllerBase.GetInstance()?.MonitorInfos;

        public int iCurrentMonitorSelectIndex
        {
            get => ClassMonitorControllerBase.GetInstance()?.CurrentMonitorIdx ?? 0;
            set { var c = ClassMonitorControllerBase.GetInstance(); if (c != null) c.CurrentMonitorIdx = value; }
        }
    }

    /// <summary>
    /// The display modes one GDI display offers, and its scale.
    /// </summary>
    public class MonitorResolutions
    {
        public string devName { get; set; }
        public decimal ScaleFactor { get; set; }
        public List<Resolution> allSuportedResolution { get; set; } = new List<Resolution>();

        public static MonitorResolutions Read(string devName)
        {
            var result = new MonitorResolutions { devName = devName };
            var mode = new DEVMODE { dmSize = (short)Marshal.SizeOf(typeof(DEVMODE)) };
            for (int i = 0; DorreTia.Utility.NativeMethods.EnumDisplaySettings(devName, i, ref mode); i++)
            {
                if (!result.allSuportedResolution.Any(r => r.width == mode.dmPelsWidth && r.height == mode.dmPelsHeight))
                    result.allSuportedResolution.Add(new Resolution { modeNum = i, frequency = mode.dmDisplayFrequency, width = mode.dmPelsWidth, height = mode.dmPelsHeight });
            }
            return result;
        }
    }

    public class Resolution
    {
        /// <summary>
        /// The mode's number in EnumDisplaySettings, or -1 for the current mode.
        /// </summary>
        public int modeNum { get; set; }
        public int frequency { get; set; }
        public int width { get; set; }
        public int height { get; set; }

        public string ToResolutionString() => $"{width}x{height}";

        public string ToFrequencyString() => $"{frequency}Hz";
    }

}

namespace DorreTia.Utility
{
    /// <summary>
    /// Switches of the display manager that a command line or a test turns on, and the version
    /// of the preference files.
    /// </summary>
    public class DDMConfig
    {
        public const string PREFERENCE_VERSION = "1";

        /// <summary>
        /// The monitor index that the last UI resize was for.
        /// </summary>
        public static int lasterMonitorIndex;

        public bool bTestMode { get; set; }

        /// <summary>
        /// How soon a single-key hotkey box and the video-swap panel take the same input again.
        /// </summary>
        public static readonly TimeSpan HotekeyInvokeDelay = TimeSpan.FromMilliseconds(500);
        public static readonly TimeSpan VideoSwapInvokeDelay = TimeSpan.FromMilliseconds(500);
    }
}
