/*
 * Lists connected monitors that pass a vendor check and a model check, and watches Windows display
 * changes to report plugs, unplugs and screen layout changes. The constructor snapshots supported
 * device IDs, screen info and logical monitor handles, then subscribes to
 * SystemEvents.DisplaySettingsChanged. Each event restarts a one-shot timer; when it fires, fresh
 * state is compared with the snapshots, the snapshots are replaced, and MonitorPlugDetected or
 * DisplaySettingsChanged is raised. GetSupportedMonitorInfo builds MonitorInfo objects from
 * handles and device IDs, and its response variant overlays index, flags, capability and VCP from
 * matching response entries.
 */
using DorreTia;
using DorreTia.Utility;
using SoltarixJsonCommon;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Monitor = SoltarixJsonCommon.Monitor;
using DdmCommon.VCP;

namespace DdmCommon
{
    public class MonitorInfoHelper : IMonitorInfoHelper
    {
        IMonitorUtilities _monitorUtilities;
        IDDMUserSettingsService _settingsService;

        /// <summary>
        /// Baseline of supported device IDs; it is compared on each debounced display change and
        /// then replaced with the fresh list.
        /// </summary>
        List<string> _deviceIDs;

        /// <summary>
        /// Baseline screen info; it is refilled in place after each comparison rather than
        /// reassigned.
        /// </summary>
        List<ScreenInfo> _screensInfo;
        List<nint> _logicalMonitorHandlers;

        private Timer? _debounceTimer;

        public MonitorInfoHelper(IMonitorUtilities monitorUtilities, IDDMUserSettingsService settingsService)
        {
            _monitorUtilities = monitorUtilities;
            _settingsService = settingsService;
            // The snapshots are taken here so the first debounced event has a baseline; with null
            // utilities every snapshot is an empty list.
            _deviceIDs = GetAllSupportedDeviceID();

            _screensInfo = _monitorUtilities?.GetAllScreenInfo() ?? new List<ScreenInfo>();
            _logicalMonitorHandlers = _monitorUtilities?.GetLogicalMonitorHandles() ?? new List<nint>();

            // 디스플레이 설정 변경 이벤트 등록
            SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
        }

        /// <summary>
        /// 지원하는 모니터의 MonitorInfo를 가져옴
        /// </summary>
        public List<MonitorInfo> GetSupportedMonitorInfo()
        {
            List<MonitorInfo> result = new List<MonitorInfo>();

            if (_monitorUtilities == null)
            {
                return result;
            }

            // Handles are read fresh instead of from the cached snapshot, so the result reflects
            // the current layout.
            List<nint> monitorHandles = _monitorUtilities?.GetLogicalMonitorHandles() ?? new List<nint>();

            Logger.LogLine(LogLevel.Debug, $"[SKVM][MonitorInfoHelper][GetSupportedMonitorInfo] monitorHandles.Count={monitorHandles.Count}");

            foreach (var handle in monitorHandles)
            {
                // Every monitor found under one handle shares this device name.
                string deviceName = _monitorUtilities?.GetDeviceName(handle) ?? string.Empty;
                List<string> deviceIDs = _monitorUtilities?.GetDeviceIDs(handle) ?? new List<string>();
                Logger.LogLine(LogLevel.Debug, "[SKVM][MonitorInfoHelper][GetSupportedMonitorInfo] deviceIDs=[" + string.Join(",", deviceIDs) + "]");

                // The index restarts at 0 for each handle and counts only IDs passing both checks;
                // e.g. a handle with IDs A (rejected) and B (accepted) gives B index 0.
                int monitorIndex = 0;

                // Monitor
                foreach (var id in deviceIDs)
                {
                    // IsTorritixMonitor is called without the null-conditional used elsewhere; the
                    // early return above keeps this from being reached with null utilities.
                    if (!_monitorUtilities.IsTorritixMonitor(id))
                    {
                        continue;
                    }

                    string modelName = _monitorUtilities?.GetModelName(id) ?? string.Empty;
                    modelName = modelName.ToUpper();
                    Logger.LogLine(LogLevel.Debug, "[SKVM][MonitorInfoHelper][GetSupportedMonitorInfo] modelName=" + modelName);
                    // Upper-casing and stripping the vendor prefix give the same form that
                    // GetSupportedMonitorInfoWithResponse applies to response names, so the two
                    // can be matched.
                    modelName = _monitorUtilities?.RemovePrefix(modelName, "TORRITIX") ?? modelName;

                    if (!IsSupportedModel(modelName))
                    {
                        continue;
                    }

                    string serialNo = _monitorUtilities?.GetSerialNum(id) ?? string.Empty;
                    string serviceTag = _monitorUtilities?.GetServiceTag(id) ?? string.Empty;
                    Logger.LogLine(LogLevel.Debug, "[SKVM][MonitorInfoHelper][GetSupportedMonitorInfo] serialNo=" + serialNo + ", serviceTag=" + serviceTag);

                    MonitorInfo monitorInfo = new MonitorInfo(modelName, serialNo, serviceTag, deviceName);
                    monitorInfo.Index = monitorIndex;
                    // Locally found monitors start with LimitedSW false; the response variant
                    // overwrites it only for monitors it matches.
                    monitorInfo.LimitedSW = false;

                    monitorIndex++;
                    result.Add(monitorInfo);
                }
            }

            return result;
        }

        /// <summary>
        /// 지원하는 모니터의 MonitorInfo를 가져옴
        /// </summary>
        public List<MonitorInfo> GetSupportedMonitorInfoWithResponse(GET_MONITOR_INFO_RESPONSE response, Func<Monitor, IVCP> createVcpFunc)
        {
            // Starting from the locally detected list means only monitors present both locally and
            // in the response receive response data.
            List<MonitorInfo> result = GetSupportedMonitorInfo();

            List<Monitor> monitors = response?.Monitors ?? new List<Monitor>();

            if (monitors?.Count > 0)
            {
                // 응답에서 모델명 대문자로 변환
                foreach (Monitor monitor in monitors)
                {
                    // Response names are normalized in place, which changes the response's own
                    // Monitor objects, so they match the form produced by GetSupportedMonitorInfo.
                    if (!string.IsNullOrEmpty(monitor.ModelName))
                    {
                        monitor.ModelName = monitor.ModelName.ToUpper();
                        monitor.ModelName = _monitorUtilities?.RemovePrefix(monitor.ModelName, "TORRITIX") ?? monitor.ModelName;
                    }
                }

                // When the response has any monitors, every local index is reset to -1 first, so a
                // local monitor with no matching entry ends at -1; with a null or empty response
                // the local indexes remain.
                foreach (MonitorInfo info in result)
                {
                    info.Index = -1;
                }

                foreach (MonitorInfo info in result)
                {
                    // A match needs model, serial number and service tag all equal, and the first
                    // matching entry wins; e.g. local ABC/123/T1 matched to a response entry with
                    // Index 2 takes Index 2 and that entry's LimitedSW.
                    Monitor? monitor = monitors.FirstOrDefault(m => m.ModelName == info.ModelName && m.SerialNumber == info.SerialNumber && m.ServiceTag == info.ServiceTag);
                    if (monitor != null)
                    {
                        info.Index = monitor.Index;
                        info.LimitedSW = monitor.LimitedSW;
                        info.Capability = new Capability(monitor.CapabilityString);
                        // VCP is created only for matched monitors; unmatched ones keep the null
                        // set by the constructor.
                        info.VCP = createVcpFunc.Invoke(monitor);
                    }
                }
            }

            return result;
        }

        public void UpdateSupportedMonitorList(List<string> monitors)
        {
            // This appends rather than replaces, so stored models accumulate, and each one then
            // passes the third check in IsSupportedModel.
            _settingsService?.AppendSupportedMonitorList(monitors);
        }


        /// <summary>
        /// Applies the same filter order as GetSupportedMonitorInfo (vendor check, then the
        /// normalized model check) and returns an empty list when utilities are null.
        /// </summary>
        public List<string> GetAllSupportedDeviceID()
        {
            List<string> deviceIDs = new List<string>();

            List<string> allDeviceIDs = GetAllDeviceID();

            foreach (string dID in allDeviceIDs)
            {
                if (_monitorUtilities == null || !_monitorUtilities.IsTorritixMonitor(dID))
                {
                    continue;
                }
                
                string modelName = _monitorUtilities?.GetModelName(dID) ?? string.Empty;
                modelName = modelName.ToUpper();
                modelName = _monitorUtilities?.RemovePrefix(modelName, "TORRITIX") ?? modelName;
                if (!IsSupportedModel(modelName))
                {
                    continue;
                }

                deviceIDs.Add(dID);
            }

            return deviceIDs;
        }
        public List<nint> GetAllLogicalMonitorHandles()
        {

            return _monitorUtilities?.GetLogicalMonitorHandles() ?? new List<nint>();
        }



        /// <summary>
        /// Concatenates IDs across handles in handle order; the order matters because the change
        /// check compares the lists element by element.
        /// </summary>
        private List<string> GetAllDeviceID()
        {
            List<string> deviceIDs = new List<string>();

            List<nint> monitorHandles = _monitorUtilities?.GetLogicalMonitorHandles() ?? new List<nint>();

            foreach (var handle in monitorHandles)
            {
                List<string> ids = _monitorUtilities?.GetDeviceIDs(handle) ?? new List<string>();

                deviceIDs.AddRange(ids);
            }

            return deviceIDs;
        }

        /// <summary>
        /// Disposing the previous timer before creating a new one means a burst of events produces
        /// one callback, fired once no event has arrived for the debounce delay.
        /// </summary>
        void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            // Debounce를 위한 타이머 설정 (옵션 1: 500ms)
            int debounceTime = DebounceInterval.MonitorPlugDetectionDebounce;

            // 이전 타이머 중지 및 폐기
            _debounceTimer?.Dispose();

            // 새로운 타이머 생성 - 지정된 시간이 지난 후 이벤트 핸들러 실행
            _debounceTimer = new Timer(DebouncedDisplaySettingsChanged, null, debounceTime, Timeout.Infinite);
        }

        /// <summary>
        /// Runs on a thread-pool thread after the quiet period. SequenceEqual is order-sensitive,
        /// so a reordered but otherwise equal list also counts as a plug change, and a null fresh
        /// list counts as changed.
        /// </summary>
        void DebouncedDisplaySettingsChanged(object? state)
        {
            // Monitor plug or unplug
            List<string> oldDeviceIDs = _deviceIDs;
            List<string> newDeviceIDs = GetAllSupportedDeviceID();
            bool areEqualDeviceIDs = newDeviceIDs?.SequenceEqual(oldDeviceIDs) == true;
            _deviceIDs = newDeviceIDs;

            List<nint> oldLogicalMonitorHandlers = _logicalMonitorHandlers;
            List<nint> newLogicalMonitorHandlers = _monitorUtilities?.GetLogicalMonitorHandles() ?? new List<nint>();
            bool areEqualLogicalMonitorHandlers = newLogicalMonitorHandlers?.SequenceEqual(oldLogicalMonitorHandlers) == true;
            _logicalMonitorHandlers = newLogicalMonitorHandlers!;

            // A difference in either the device IDs or the handles raises a single
            // MonitorPlugDetection.
            if (!(areEqualDeviceIDs && areEqualLogicalMonitorHandlers))
            {
                Logger.LogLine(LogLevel.Debug, $"[SKVM][MonitorInfoHelper][DebouncedDisplaySettingsChanged] areDeviceIDsEqual={areEqualDeviceIDs}. areLogicalMonitorHandlersEqual={areEqualLogicalMonitorHandlers}");

                // 필요한 작업 수행 (모니터 연결 변경)
                MonitorPlugDetected?.Invoke(this, new MonitorPlugDetection());
            }

            // Screen positions & resolutions
            // Position 변경 및 해상도 변경 감지
            List<ScreenInfo> oldScreenInfos = _screensInfo;
            List<ScreenInfo> newScreenInfos = _monitorUtilities?.GetAllScreenInfo() ?? new List<ScreenInfo>();
            // With null utilities both flags are false, so both screen events fire.
            bool areEqualResolutions = _monitorUtilities?.AreSameScreenResolutions(oldScreenInfos, newScreenInfos) ?? false;
            bool areEqualPositions = _monitorUtilities?.AreSameScreenPositions(oldScreenInfos, newScreenInfos) ?? false;

            // Clearing must follow the comparisons above, because oldScreenInfos refers to this
            // same list.
            _screensInfo.Clear();
            _screensInfo.AddRange(newScreenInfos);

            // Positions and resolutions are reported as separate events; when both differ, both
            // fire, positions first.
            if (!areEqualPositions)
            {
                // 필요한 작업 수행 (화면 간의 위치가 변경됨)
                Logger.LogLine(LogLevel.Debug, $"[SKVM][MonitorInfoHelper][DebouncedDisplaySettingsChanged] areEqualPositions={areEqualPositions}");
                DisplaySettingsChanged?.Invoke(this, new ScreenPositionsChanged());
            }
            if (!areEqualResolutions)
            {
                // 필요한 작업 수행 (화면 해상도가 변경됨)
                Logger.LogLine(LogLevel.Debug, $"[SKVM][MonitorInfoHelper][DebouncedDisplaySettingsChanged] areEqualResolutions={areEqualResolutions}");
                DisplaySettingsChanged?.Invoke(this, new ScreenResolutionsChanged());
            }
        }

        bool IsSupportedModelSeries(string modelName)
        {
            // Series support needs a model year of 24 or lower and a series exactly equal to UP, U
            // or C; e.g. year 23 with series U passes, while year 25 with series U fails.
            int modelYear = MonitorCategoryTable.GetModelYear(modelName);
            if (modelYear <= 24)
            {
                var modelSeires = MonitorCategoryTable.GetModelSeires(modelName);
                if (modelSeires.Equals("UP") || modelSeires.Equals("U") || modelSeires.Equals("C"))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// 화이트 리스트에 등록되어 있는 모니터면 true 반환
        /// </summary>
        public bool IsSupportedModel(string modelName)
        {
            // 1. WhiteList
            if (MISCLibrary.WhiteList.Contains(modelName.Trim().ToUpper())) return true;
            // 2. Series Name
            else if (IsSupportedModelSeries(modelName)) return true;
            // 3. Optional
            else
            {
                // This is reached only when the whitelist and series checks both fail; the stored
                // list is matched on the name exactly as passed, without the trimming and
                // upper-casing used for the whitelist.
                if (_settingsService != null)
                {
                    List<string>? monitors = _settingsService.GetSupportedMonitorList();

                    if (monitors != null && monitors.Contains(modelName)) return true;
                }
            }

            return false;
        }

        public bool IsNewPBPModeSupportedModel(string modelName)
        {
            // Only a model year of 26 or higher qualifies; e.g. 25 returns false.
            int modelYear = MonitorCategoryTable.GetModelYear(modelName);
            if (modelYear >= 26)
                return true;

            return false;
        }

        /// <summary>
        /// Raised from the debounce timer thread, carrying ScreenPositionsChanged or
        /// ScreenResolutionsChanged.
        /// </summary>
        public event EventHandler<IDdmNotification>? DisplaySettingsChanged;
        /// <summary>
        /// Raised with a MonitorPlugDetection when the device IDs or logical handles differ from
        /// the last snapshot.
        /// </summary>
        public event EventHandler<IDdmNotification>? MonitorPlugDetected; // 모니터 plug, unplug 이벤트 핸들러
    }
}
