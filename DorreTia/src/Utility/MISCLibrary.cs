using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using DorreTia.Communication;
using DorreTia.Monitor;

namespace DorreTia.Utility
{
    /// <summary>
    /// Helpers shared by the display manager's pages and services: file safety, monitor lookup,
    /// display-configuration queries, and the ambient-light (ALS) and display-matrix sync that
    /// copies one monitor's VCP values to its peers.
    /// </summary>
    public static partial class MISCLibrary
    {
        public enum RunProcessReturnCode
        {
            RUNSUCCESS = 0,
            RUNFAIL = 1,
            TIMEOUT = 2,
        }

        /// <summary>
        /// A display mode that a monitor's adapter offers, as the display page lists it.
        /// </summary>
        public class SupportedMode : Resolution
        {
            public DEVMODE dm;

            public string ResolutionAndRefreshRateString => $"{dm.dmPelsWidth} x {dm.dmPelsHeight}, {dm.dmDisplayFrequency}Hz";
        }

        public static readonly object LockALS = new object();
        public static readonly object LockAutoSwitchUSB = new object();
        public static bool IgnoreAutoSwitchUSB { get; set; }

        /// <summary>
        /// Model names that are handled although they carry no maker prefix.
        /// </summary>
        public static readonly List<string> WhiteList = new List<string>();

        private static readonly Random _random = new Random();
        private static readonly HashSet<string> _primaryForSync = new HashSet<string>();

        #region files
        /// <summary>
        /// True when the path, or with checkParents any folder above it, is a link.
        /// </summary>
        public static bool IsSymbolic(string path, bool checkParents = false)
        {
            try
            {
                if (string.IsNullOrEmpty(path))
                    return false;
                var full = Path.GetFullPath(path);
                for (var current = full; !string.IsNullOrEmpty(current); current = checkParents ? Path.GetDirectoryName(current) : null)
                {
                    FileSystemInfo fsi = Directory.Exists(current) ? new DirectoryInfo(current) : new FileInfo(current);
                    if (fsi.Exists && fsi.LinkTarget != null)
                        return true;
                }
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Debug, "IsSymbolic Exception:" + e.Message);
            }
            return false;
        }

        private static bool SetAccess(string path, params (WellKnownSidType sid, FileSystemRights rights)[] rules)
        {
            if (!OperatingSystem.IsWindows())
                return false;
            try
            {
                if (Directory.Exists(path))
                {
                    var di = new DirectoryInfo(path);
                    var security = new DirectorySecurity();
                    security.SetAccessRuleProtection(true, false);
                    foreach (var (sid, rights) in rules)
                        security.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(sid, null), rights, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow));
                    di.SetAccessControl(security);
                }
                else
                {
                    var fi = new FileInfo(path);
                    var security = new FileSecurity();
                    security.SetAccessRuleProtection(true, false);
                    foreach (var (sid, rights) in rules)
                        security.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(sid, null), rights, AccessControlType.Allow));
                    fi.SetAccessControl(security);
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Debug, "SetAccess Exception:" + e.Message);
                return false;
            }
        }

        public static bool GrantAccess(string path) => SetAccess(path, (WellKnownSidType.LocalSystemSid, FileSystemRights.FullControl), (WellKnownSidType.BuiltinAdministratorsSid, FileSystemRights.FullControl), (WellKnownSidType.BuiltinUsersSid, FileSystemRights.Modify));
        public static bool GrantADSystemAccessOnly(string path) => SetAccess(path, (WellKnownSidType.LocalSystemSid, FileSystemRights.FullControl), (WellKnownSidType.BuiltinAdministratorsSid, FileSystemRights.FullControl));
        public static bool GrantADSystemCurrentUserAccessOnly(string path)
        {
            if (!OperatingSystem.IsWindows())
                return false;
            var ok = GrantADSystemAccessOnly(path);
            try
            {
                var fi = new FileInfo(path);
                var security = fi.GetAccessControl();
                security.AddAccessRule(new FileSystemAccessRule(WindowsIdentity.GetCurrent().User, FileSystemRights.Modify, AccessControlType.Allow));
                fi.SetAccessControl(security);
                return ok;
            }
            catch (Exception)
            {
                return false;
            }
        }
        public static bool GrantUserReadonlyAccess(string path) => SetAccess(path, (WellKnownSidType.LocalSystemSid, FileSystemRights.FullControl), (WellKnownSidType.BuiltinAdministratorsSid, FileSystemRights.FullControl), (WellKnownSidType.BuiltinUsersSid, FileSystemRights.ReadAndExecute));
        #endregion

        #region process, input, misc
        public static RunProcessReturnCode RunProcess(this Process process, bool waitForInput, bool waitForExit)
        {
            try
            {
                if (!process.Start())
                    return RunProcessReturnCode.RUNFAIL;
                if (waitForExit && !process.WaitForExit(30000))
                    return RunProcessReturnCode.TIMEOUT;
                return RunProcessReturnCode.RUNSUCCESS;
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Debug, "RunProcess Exception:" + e.Message);
                return RunProcessReturnCode.RUNFAIL;
            }
        }

        public static bool IsRunningWithAdministratoPrivilege()
        {
            if (!OperatingSystem.IsWindows())
                return false;
            using var identity = WindowsIdentity.GetCurrent();
            return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
        }

        public static bool IsScreensaverRunning()
        {
            try
            {
                return Process.GetProcesses().Any(p => { try { return p.ProcessName.EndsWith(".scr", StringComparison.OrdinalIgnoreCase); } catch { return false; } });
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool IsAnyKeyPressed()
        {
            var keys = new byte[256];
            try
            {
                if (!NativeMethods.NativeGetKeyboardState(keys))
                    return false;
            }
            catch (Exception)
            {
                return false;
            }
            return keys.Any(k => (k & 0x80) != 0);
        }

        /// <summary>
        /// A wait of 100 to 500 ms, so that two retrying callers fall into different slots.
        /// </summary>
        public static int GenerateRandomRetryValue()
        {
            lock (_random)
                return _random.Next(100, 501);
        }

        /// <summary>
        /// Turns full-width digits (U+FF10..U+FF19) into ASCII digits.
        /// </summary>
        public static string ConvertToHalfwidthNumber(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            return new string(text.Select(c => c >= '\uFF10' && c <= '\uFF19' ? (char)('0' + (c - '\uFF10')) : c).ToArray());
        }

        /// <summary>
        /// The Monday of the ISO 8601 week of the year.
        /// </summary>
        public static DateTime FirstDateOfWeekISO8601(int year, int weekOfYear) => ISOWeek.ToDateTime(year, Math.Max(1, weekOfYear), DayOfWeek.Monday);

        public static void SendTargetJobEvent(TargetJob job, params object[] args)
        {
            var data = new CommunityDataStruct();
            data.AddVal("Job", (byte)job);
            for (int i = 0; i < args.Length; i++)
                data.AddVal("Arg" + i, args[i]);
            ClassApp2AppCommunication.GetInstance().Send(data);
        }

        public static void SendColorPresetChangeEventToPage() => SendTargetJobEvent(TargetJob.PresetMode_Updated);

        public static void SendAdjustedByManualEvent(MonitorInfo info) => SendTargetJobEvent(TargetJob.PresetMode_Updated, info?.Index ?? -1);

        public static void SendAdjustedByManualEvent(int monitorIndex) => SendTargetJobEvent(TargetJob.PresetMode_Updated, monitorIndex);

        public static bool NetworkKVMDetectionLogic(string modelName, int miscBitSupport1) => !string.IsNullOrEmpty(modelName) && (miscBitSupport1 & 0x01) != 0;
        #endregion

        #region monitors
        private static MonitorInfo[] Infos => ClassMonitorControllerBase.GetInstance()?.MonitorInfos ?? new MonitorInfo[0];

        /// <summary>
        /// The monitor with the id (its DeviceID) and model name.
        /// </summary>
        public static MonitorInfo GetMonitorInfo(string monitorID, string modelName) => Infos.FirstOrDefault(i => i != null && i.DeviceID == monitorID && i.name == modelName);

        public static MonitorInfo GetMonitorInfoByServiceTag(string serviceTag) => Infos.FirstOrDefault(i => i != null && i.ServiceTag == serviceTag);

        public static bool IsMonitorInfoSameWithCurrMonitorInfo(MonitorInfo info) => info != null && Infos.Any(i => i != null && i.DeviceID == info.DeviceID && i.name == info.name);

        public static string GetCapabilityString(MonitorInfo info) => info?.CapabilityString ?? "";

        private static bool HasCap(MonitorInfo info, VcpTypes code) => info?.CapsDataMap != null && info.CapsDataMap.ContainsKey(((byte)code).ToString("X2"));

        /// <summary>
        /// The input ids that the capability string lists for Input Select (0x60).
        /// </summary>
        public static List<int> parseSupportInputList(MonitorInfo info)
        {
            var result = new List<int>();
            if (info?.CapsDataMap != null && info.CapsDataMap.TryGetValue("60", out var values))
            {
                foreach (var v in values)
                    if (int.TryParse(v, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var id) && !result.Contains(id))
                        result.Add(id);
            }
            return result;
        }

        public static bool isMonitorSupportPxP(MonitorInfo info) => HasCap(info, VcpTypes.PIPPBPMode);

        public static bool SetPIPPBPMode(MonitorInfo info, int mode) => CLI.SetVCP(info, VcpTypes.PIPPBPMode, mode);

        public static VCPAACapability GetVCPAACapability(MonitorInfo info)
        {
            if (!HasCap(info, VcpTypes.Rotate))
                return VCPAACapability.NotSupport;
            return info.CapsDataMap["AA"].Count > 0 ? VCPAACapability.ReadWrite : VCPAACapability.ReadOnly;
        }

        public static VCPEACapability GetVCPEACapability(MonitorInfo info)
        {
            const string key = "EA";
            if (info?.CapsDataMap == null || !info.CapsDataMap.TryGetValue(key, out var values))
                return VCPEACapability.NotSupport;
            return values.Count > 0 ? VCPEACapability.NewVersion : VCPEACapability.OldVersion;
        }

        /// <summary>
        /// The 0xE2 preset that belongs to a 0x14/0xDC/0xF0 preset name, or -1.
        /// </summary>
        public static int GetVCPE2ValueBy14DCF0(MonitorInfo info, string presetName)
        {
            if (info?.CapsDataMap == null || string.IsNullOrEmpty(presetName) || !info.CapsDataMap.TryGetValue("E2", out var values))
                return -1;
            int idx = values.FindIndex(v => string.Equals(v, presetName, StringComparison.OrdinalIgnoreCase));
            if (idx < 0)
                return -1;
            return int.TryParse(values[idx], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var code) ? code : -1;
        }

        public static bool GetMonitorDolbyStatus(MonitorInfo info)
        {
            int now = 0, max = 0;
            return HasCap(info, VcpTypes.AudioPreset) && CLI.GetVCP(info, VcpTypes.AudioPreset, ref now, ref max) && now != 0;
        }

        public static bool IsMonitorF2_6On(MonitorInfo info)
        {
            int now = 0, max = 0;
            return CLI.GetVCP(info, VcpTypes.hdr_ctrl_mode, ref now, ref max) && (now & F2Struct.HDR) != 0;
        }

        public static bool CheckIfiMSTOn(IntPtr hMonitor)
        {
            int now = 0, max = 0;
            return ClassVcpEngine.GetVCPwithHMonitor(hMonitor, VcpTypes.hdr_ctrl_mode, ref now, ref max) && (now & F2Struct.iMST) != 0;
        }
        #endregion

        #region ALS and matrix sync
        public static bool IsALSSupport(MonitorInfo info) => HasCap(info, VcpTypes.AmbientLightSensor);

        public static bool IsALSOn(MonitorInfo info)
        {
            int now = 0, max = 0;
            return IsALSSupport(info) && CLI.GetVCP(info, VcpTypes.AmbientLightSensor, ref now, ref max) && (now & 0x01) != 0;
        }

        public static bool GetAutoBrightness(MonitorInfo info) => IsALSOn(info);

        private static string SyncKey(MonitorInfo info) => $"{info?.name}|{info?.ServiceTag}";

        public static bool IsPrimaryMonitorForSync(MonitorInfo info)
        {
            lock (_primaryForSync)
                return info != null && _primaryForSync.Contains(SyncKey(info));
        }

        public static void SetPrimaryMonitorForSync(MonitorInfo info, bool isOn)
        {
            lock (_primaryForSync)
            {
                if (isOn)
                {
                    _primaryForSync.Clear();
                    _primaryForSync.Add(SyncKey(info));
                }
                else
                {
                    _primaryForSync.Remove(SyncKey(info));
                }
            }
        }

        public static void SetAllPrimaryMonitorForSyncOffIfNeeded(MonitorInfo info = null)
        {
            lock (_primaryForSync)
            {
                if (info == null || !IsALSOn(info))
                    _primaryForSync.Clear();
            }
        }

        public static bool CalIsBriConSyncEnabled()
        {
            lock (_primaryForSync)
                return _primaryForSync.Count > 0;
        }

        public static bool SetAutoBrightness(MonitorInfo info, bool isOn, bool setPrimaryForSync) => SetAmbientLightBit(info, 0x01, isOn, setPrimaryForSync);

        public static bool SetAutoColorTemperature(MonitorInfo info, bool isOn, bool setPrimaryForSync) => SetAmbientLightBit(info, 0x02, isOn, setPrimaryForSync);

        // Auto brightness and auto colour temperature are two bits of the one ambient-light VCP value.
        private static bool SetAmbientLightBit(MonitorInfo info, int bit, bool isOn, bool setPrimaryForSync)
        {
            int now = 0, max = 0;
            if (!CLI.GetVCP(info, VcpTypes.AmbientLightSensor, ref now, ref max))
                return false;
            var value = isOn ? (now | bit) : (now & ~bit);
            var ok = CLI.SetVCP(info, VcpTypes.AmbientLightSensor, value);
            if (ok && setPrimaryForSync)
                SetPrimaryMonitorForSync(info, isOn);
            return ok;
        }

        public static bool SetAutoBrightnessRange(MonitorInfo info, ALSStructure.AutoBrightnessRange level, bool setPrimaryForSync)
        {
            var ok = CLI.SetVCP(info, VcpTypes.ALS_NITS, (int)level);
            if (ok && setPrimaryForSync)
                SetPrimaryMonitorForSync(info, true);
            return ok;
        }

        private static List<MonitorInfo> OtherALSMonitors(MonitorInfo info) =>
            Infos.Where(i => i != null && !ReferenceEquals(i, info) && i.DeviceID != info?.DeviceID && IsALSSupport(i)).ToList();

        private static List<int> SyncToALSMonitors(MonitorInfo info, VcpTypes code, int value)
        {
            var lost = new List<int>();
            lock (LockALS)
            {
                foreach (var other in OtherALSMonitors(info))
                    if (!CLI.SetVCP(other, code, value))
                        lost.Add(other.Index);
            }
            return lost;
        }

        public static void SyncALS2AllALSMonitors(MonitorInfo info, int value) => SyncToALSMonitors(info, VcpTypes.AmbientLightSensor, value);
        public static void SyncALSNITS2AllALSMonitors(MonitorInfo info, int value) => SyncToALSMonitors(info, VcpTypes.ALS_NITS, value);
        public static void SyncALSColorTemperature2AllALSMonitors(MonitorInfo info, int value) => SyncToALSMonitors(info, VcpTypes.COLOR_TEMP, value);
        public static void SyncBrightness2AllALSMonitors(MonitorInfo info, int value) => SyncToALSMonitors(info, VcpTypes.Brightness, value);
        public static void SyncContrast2AllALSMonitors(MonitorInfo info, int value) => SyncToALSMonitors(info, VcpTypes.Contrast, value);

        public static void SyncColorPreset2AllALSMonitors(MonitorInfo info, int value, out List<int> lostMonitors) => lostMonitors = SyncToALSMonitors(info, VcpTypes.ColorPresetMode, value);

        public static void SyncColorPreset2AllALSMonitors(MonitorInfo info, int value, ref List<int> lostMonitors, bool unused = false) => lostMonitors = SyncToALSMonitors(info, VcpTypes.ColorPresetMode, value);

        /// <summary>
        /// True when the monitor at the index takes part in a display matrix of more than one
        /// monitor.
        /// </summary>
        public static bool CheckMatrixEnable(int monitorIndex, List<int> matrixControlID) => monitorIndex >= 0 && matrixControlID != null && matrixControlID.Count > 1 && matrixControlID.Contains(monitorIndex);

        public static void Sync2AllMatrixMonitors(MonitorInfo[] infos, int value, int monitorIndex, VcpTypes code)
        {
            var ids = infos?[monitorIndex]?.MatrixControlID;
            if (ids == null)
                return;
            foreach (var id in ids.Where(i => i != monitorIndex && i >= 0 && i < infos.Length))
                CLI.SetVCP(infos[id], code, value);
        }

        public static void SyncColor2AllMatrixMonitors(MonitorInfo[] infos, int value, int monitorIndex, VcpTypes code) => Sync2AllMatrixMonitors(infos, value, monitorIndex, code);

        public static void ToggleVisionEngine(MonitorInfo info)
        {
            int now = 0, max = 0;
            if (CLI.GetVCP(info, VcpTypes.display_application, ref now, ref max))
                CLI.SetVCP(info, VcpTypes.display_application, now == 0 ? 1 : 0);
        }
        #endregion

        #region display configuration
        private static bool QueryActivePaths(out DisplayConfigStructure.DisplayConfigPathInfo[] paths, out DisplayConfigStructure.DisplayConfigModeInfo[] modes)
        {
            paths = null;
            modes = null;
            if (NativeMethods.GetDisplayConfigBufferSizes(DisplayConfigStructure.QueryDisplayFlags.OnlyActivePaths, out int numPaths, out int numModes) != DisplayConfigStructure.StatusCode.Success)
                return false;
            paths = new DisplayConfigStructure.DisplayConfigPathInfo[numPaths];
            modes = new DisplayConfigStructure.DisplayConfigModeInfo[numModes];
            return NativeMethods.QueryDisplayConfig(DisplayConfigStructure.QueryDisplayFlags.OnlyActivePaths, ref numPaths, paths, ref numModes, modes, IntPtr.Zero) == DisplayConfigStructure.StatusCode.Success;
        }

        public static bool getDisplayConfigSourceDeviceName(DisplayConfigStructure.DisplayConfigPathInfo path, out string deviceName)
        {
            deviceName = "";
            var source = new NativeStructures.DISPLAYCONFIG_SOURCE_DEVICE_NAME();
            source.header.type = NativeStructures.DISPLAYCONFIG_DEVICE_INFO_TYPE.DISPLAYCONFIG_DEVICE_INFO_GET_SOURCE_NAME;
            source.header.size = (uint)Marshal.SizeOf(source);
            source.header.adapterId = path.sourceInfo.adapterId;
            source.header.id = path.sourceInfo.id;
            if (NativeMethods.DisplayConfigGetDeviceInfo(ref source) != DisplayConfigStructure.StatusCode.Success)
                return false;
            deviceName = source.viewGdiDeviceName;
            return true;
        }

        public static bool getDisplayConfigPathInfo(MonitorInfo info, ref DisplayConfigStructure.DisplayConfigPathInfo path)
        {
            if (!QueryActivePaths(out var paths, out _))
                return false;
            foreach (var p in paths)
            {
                if (getDisplayConfigSourceDeviceName(p, out var name) && string.Equals(name, info?.deviceName, StringComparison.OrdinalIgnoreCase))
                {
                    path = p;
                    return true;
                }
            }
            return false;
        }

        public static bool GetWindowsHDRStatus(MonitorInfo info, out NativeStructures.DISPLAYCONFIG_GET_ADVANCED_COLOR_INFO colorInfo)
        {
            colorInfo = new NativeStructures.DISPLAYCONFIG_GET_ADVANCED_COLOR_INFO();
            var path = new DisplayConfigStructure.DisplayConfigPathInfo();
            if (!getDisplayConfigPathInfo(info, ref path))
                return false;
            colorInfo.header.type = NativeStructures.DISPLAYCONFIG_DEVICE_INFO_TYPE.DISPLAYCONFIG_DEVICE_INFO_GET_ADVANCED_COLOR_INFO;
            colorInfo.header.size = (uint)Marshal.SizeOf(colorInfo);
            colorInfo.header.adapterId = path.targetInfo.adapterId;
            colorInfo.header.id = path.targetInfo.id;
            return NativeMethods.DisplayConfigGetDeviceInfo(ref colorInfo) == DisplayConfigStructure.StatusCode.Success;
        }

        public static bool IsWindowsHDROn(MonitorInfo info) => GetWindowsHDRStatus(info, out var colorInfo) && colorInfo.advancedColorEnabled;

        private static readonly uint[] DpiValues = NativeStructures.DpiVals;

        public static bool GetDPIScalingInfo(MonitorInfo info, out NativeStructures.DPIScalingInfo scaling)
        {
            scaling = new NativeStructures.DPIScalingInfo();
            var path = new DisplayConfigStructure.DisplayConfigPathInfo();
            if (!getDisplayConfigPathInfo(info, ref path))
                return false;
            var get = new NativeStructures.DISPLAYCONFIG_SOURCE_DPI_SCALE_GET();
            get.header.type = NativeStructures.DISPLAYCONFIG_DEVICE_INFO_TYPE.DISPLAYCONFIG_DEVICE_INFO_GET_DPI_SCALE;
            get.header.size = (uint)Marshal.SizeOf(get);
            get.header.adapterId = path.sourceInfo.adapterId;
            get.header.id = path.sourceInfo.id;
            if (NativeMethods.DisplayConfigGetDeviceInfo(ref get) != DisplayConfigStructure.StatusCode.Success)
                return false;
            int recommendedIdx = Math.Abs(get.minScaleRel);
            uint At(int rel) => DpiValues[Math.Clamp(recommendedIdx + rel, 0, DpiValues.Length - 1)];
            scaling.mininum = At(get.minScaleRel);
            scaling.maximum = At(get.maxScaleRel);
            scaling.current = At(get.curScaleRel);
            scaling.recommended = At(0);
            scaling.bInitDone = true;
            return true;
        }

        public static bool SetDisplayConfigSourceDpiScale(MonitorInfo info, int dpiPercent)
        {
            var path = new DisplayConfigStructure.DisplayConfigPathInfo();
            if (!getDisplayConfigPathInfo(info, ref path))
                return false;
            var get = new NativeStructures.DISPLAYCONFIG_SOURCE_DPI_SCALE_GET();
            get.header.type = NativeStructures.DISPLAYCONFIG_DEVICE_INFO_TYPE.DISPLAYCONFIG_DEVICE_INFO_GET_DPI_SCALE;
            get.header.size = (uint)Marshal.SizeOf(get);
            get.header.adapterId = path.sourceInfo.adapterId;
            get.header.id = path.sourceInfo.id;
            if (NativeMethods.DisplayConfigGetDeviceInfo(ref get) != DisplayConfigStructure.StatusCode.Success)
                return false;
            int target = Array.IndexOf(DpiValues, (uint)dpiPercent);
            if (target < 0)
                return false;
            var set = new NativeStructures.DISPLAYCONFIG_SOURCE_DPI_SCALE_SET();
            set.header = get.header;
            set.header.type = NativeStructures.DISPLAYCONFIG_DEVICE_INFO_TYPE.DISPLAYCONFIG_DEVICE_INFO_SET_DPI_SCALE;
            set.header.size = (uint)Marshal.SizeOf(set);
            set.scaleRel = target - Math.Abs(get.minScaleRel);
            return NativeMethods.DisplayConfigSetDeviceInfo(ref set) == DisplayConfigStructure.StatusCode.Success;
        }

        /// <summary>
        /// Switches the desktop to extend mode when the monitor is only cloned.
        /// </summary>
        public static bool checkAndSetExtendMode(MonitorInfo info)
        {
            if (!QueryActivePaths(out var paths, out _))
                return false;
            bool cloned = paths.GroupBy(p => (p.sourceInfo.adapterId.LowPart, p.sourceInfo.id)).Any(g => g.Count() > 1);
            if (!cloned)
                return false;
            return NativeMethods.SetDisplayConfig(0, null, 0, null, DisplayConfigStructure.SdcFlags.TopologyExtend | DisplayConfigStructure.SdcFlags.Apply) == DisplayConfigStructure.StatusCode.Success;
        }

        private static string GdiName(MonitorInfo info) => info?.deviceName ?? "";

        public static DEVMODE GetDEVMODE(MonitorInfo info)
        {
            var mode = new DEVMODE { dmSize = (short)Marshal.SizeOf(typeof(DEVMODE)) };
            NativeMethods.EnumDisplaySettings(GdiName(info), NativeConstants.ENUM_CURRENT_SETTINGS, ref mode);
            return mode;
        }

        public static DEVMODE GetCurrentDsiplayResolution(MonitorInfo info) => GetDEVMODE(info);

        public static List<SupportedMode> GetResolutionAndRefreshRates(MonitorInfo info)
        {
            var result = new List<SupportedMode>();
            var mode = new DEVMODE { dmSize = (short)Marshal.SizeOf(typeof(DEVMODE)) };
            for (int i = 0; NativeMethods.EnumDisplaySettings(GdiName(info), i, ref mode); i++)
            {
                if (!result.Any(m => m.dm.dmPelsWidth == mode.dmPelsWidth && m.dm.dmPelsHeight == mode.dmPelsHeight && m.dm.dmDisplayFrequency == mode.dmDisplayFrequency && m.dm.dmDisplayFlags == mode.dmDisplayFlags))
                    result.Add(new SupportedMode { dm = mode, modeNum = i, width = mode.dmPelsWidth, height = mode.dmPelsHeight, frequency = mode.dmDisplayFrequency });
            }
            return result;
        }

        /// <summary>
        /// The largest mode the adapter offers, with its highest refresh rate.
        /// </summary>
        public static void GetOptimalScreenResolution(MonitorInfo info, out System.Windows.Size size, out double hz)
        {
            var best = GetResolutionAndRefreshRates(info)
                .OrderByDescending(m => (long)m.dm.dmPelsWidth * m.dm.dmPelsHeight)
                .ThenByDescending(m => m.dm.dmDisplayFrequency)
                .FirstOrDefault();
            size = best == null ? System.Windows.Size.Empty : new System.Windows.Size(best.dm.dmPelsWidth, best.dm.dmPelsHeight);
            hz = best?.dm.dmDisplayFrequency ?? 0;
        }

        
        public static bool WriteResolution(MonitorInfo info, List<string> widthHeight)
        {
            if (widthHeight == null || widthHeight.Count < 2 || !int.TryParse(widthHeight[0], out var width) || !int.TryParse(widthHeight[1], out var height))
                return false;
            return WriteResolution(info, width, height);
        }

        public static bool WriteResolution(MonitorInfo info, int width, int height)
        {
            var mode = GetDEVMODE(info);
            mode.dmPelsWidth = width;
            mode.dmPelsHeight = height;
            mode.dmFields = DM.PelsWidth | DM.PelsHeight;
            return NativeMethods.ChangeDisplaySettingsEx(GdiName(info), ref mode, IntPtr.Zero, 0, IntPtr.Zero) == DisplayConfigStructure.StatusCode.Success;
        }

        public static bool WriteRefreshRate(MonitorInfo info, List<string> refreshRate)
        {
            if (refreshRate == null || refreshRate.Count < 1 || !int.TryParse(refreshRate[0], out var hz))
                return false;
            return WriteRefreshRate(info, hz);
        }

        public static bool WriteRefreshRate(MonitorInfo info, int hz)
        {
            var mode = GetDEVMODE(info);
            mode.dmDisplayFrequency = hz;
            mode.dmFields = DM.DisplayFrequency;
            return NativeMethods.ChangeDisplaySettingsEx(GdiName(info), ref mode, IntPtr.Zero, 0, IntPtr.Zero) == DisplayConfigStructure.StatusCode.Success;
        }
        #endregion
    }
}
