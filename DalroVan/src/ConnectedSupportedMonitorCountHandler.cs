/*
 * Tracks the supported monitor device IDs and logical monitor handles reported by
 * IMonitorInfoHelper, and turns a change in the supported-monitor count into a state-machine
 * event. The constructor takes the first snapshot. Handle then either compares a fresh snapshot
 * with the stored one, returning a 0-to-N, N-to-0 or M-to-N event, or just replaces the snapshot
 * and returns null. Only the device ID count decides the event; the logical handle list is
 * compared for logging and stored so the next comparison has a baseline.
 */
using DdmCommon;
using DorreTia;
using DalroVan.StateMachine;

namespace DalroVan
{
    public class ConnectedSupportedMonitorCountHandler
    {
        IMonitorInfoHelper _monitorInfoHelper;

        //record all device_id list for plug detection evetn and make sure connected monitor count update
        List<string> _deviceIDs = new List<string>();
        /// <summary>
        /// Snapshot from the last comparison or refresh; both lists start empty and stay so when
        /// the helper is null.
        /// </summary>
        List<nint> _logicalMonitorHandlers = new List<nint>();

        public ConnectedSupportedMonitorCountHandler(IMonitorInfoHelper monitorInfoHelper)
        {
            _monitorInfoHelper = monitorInfoHelper;
            if (_monitorInfoHelper != null)
            {
                _deviceIDs = _monitorInfoHelper.GetAllSupportedDeviceID();
                _logicalMonitorHandlers = _monitorInfoHelper.GetAllLogicalMonitorHandles();
            }
        }

        /// <summary>
        /// Plug detection and supported-list updates may yield an event.
        /// JustUpdateConnectedMonitorCount only refreshes the snapshot, so the next comparison
        /// starts from the current state without raising anything for this change. Any other input
        /// is ignored and yields null.
        /// </summary>
        public ConnectedSupportedMonitorCountChanged? Handle(IStateMachInput input)
        {
            ConnectedSupportedMonitorCountChanged? event_obj = null;

            switch (input)
            {
                case MonitorPlugDetection _:
                case UpdateSupportedMonitorList _:
                    LogHandle(input);
                    event_obj = CompareBeforeAfterConnectedMonitorCount();
                    break;

                case JustUpdateConnectedMonitorCount _:
                    LogHandle(input);
                    UpdateConnectedMonitorCount();
                    break;
            }

            return event_obj;
        }

        private void UpdateConnectedMonitorCount()
        {
            _deviceIDs = (_monitorInfoHelper?.GetAllSupportedDeviceID()) ?? new List<string>();
            _logicalMonitorHandlers = (_monitorInfoHelper?.GetAllLogicalMonitorHandles()) ?? new List<nint>();
        }

        private ConnectedSupportedMonitorCountChanged? CompareBeforeAfterConnectedMonitorCount()
        {
            ConnectedSupportedMonitorCountChanged? event_obj = null;

            // Without a helper the snapshot is left untouched and no event is produced.
            if (_monitorInfoHelper == null)
            {
                Logger.LogLine(LogLevel.Debug, $"[SKVM][CSM][CBACM] null _monitorInfoHelper");
                return event_obj;
            }

            //check if new device id list is same as old list (maybe result from plug monitor out/in the same monitor)
            List<string> previousDeviceIDs = _deviceIDs;
            var currentDeviceIDs = (_monitorInfoHelper?.GetAllSupportedDeviceID()) ?? new List<string>();
            if (currentDeviceIDs?.SequenceEqual(previousDeviceIDs) == true)
            {
                Logger.LogLine(LogLevel.Debug, $"[SKVM][CSM][CBACM] same device id=[" + String.Join(",", currentDeviceIDs) + "]");
            }
            else
            {
                Logger.LogLine(LogLevel.Debug, $"[SKVM][CSM][CBACM] not same device id. previous=[{String.Join(",", previousDeviceIDs)}], current=[{String.Join(",", currentDeviceIDs!)}]");
            }

            //check if new logical handle list is same as old list (maybe result from plug monitor out/in the same monitor, or from BFR changing PBP by OSD)
            var previousLogicalHandlers = _logicalMonitorHandlers;
            // Logical handles are compared only for the log messages below; they play no part in
            // choosing the event.
            var currentLogicalHandlers = (_monitorInfoHelper?.GetAllLogicalMonitorHandles()) ?? new List<nint>();
            if (currentLogicalHandlers?.SequenceEqual(previousLogicalHandlers) == true)
            {
                Logger.LogLine(LogLevel.Debug, $"[SKVM][CSM][CBACM] same logical handlers=[" + String.Join(",", currentLogicalHandlers) + "]");
            }
            else
            {
                Logger.LogLine(LogLevel.Debug, $"[SKVM][CSM][CBACM] not same logical handlers. previous=[{String.Join(",", previousLogicalHandlers)}], current=[{String.Join(",", currentLogicalHandlers!)}]");
            }

            //check all info
            if ((currentDeviceIDs?.SequenceEqual(previousDeviceIDs) ?? false)
                && previousLogicalHandlers.Count == currentLogicalHandlers!.Count)
            {
                // Same IDs with an unchanged handle count is only logged here; the count
                // comparison below still runs and still produces an event for non-zero counts.
                Logger.LogLine(LogLevel.Debug, $"[SKVM][CSM][CBACM] plug out/in the same monitor, or change pbp by OSD");
            }

            //update
            int oldCount = previousDeviceIDs.Count;
            // Counts are read before the snapshot is replaced. The snapshot is replaced whatever
            // the outcome, so each change is compared once against the state just before it.
            int newCount = currentDeviceIDs!.Count;
            _deviceIDs = currentDeviceIDs;
            _logicalMonitorHandlers = currentLogicalHandlers!;

            //diff
            Logger.LogLine(LogLevel.Debug, $"[SKVM][CSM][CBACM] oldCount={oldCount} -> newCount={newCount}");
            if (oldCount < 0 || newCount < 0)
            {
                Logger.LogLine(LogLevel.Debug, $"[SKVM][CSM][CBACM] should not here");
            }
            else if (oldCount == 0 && newCount == 0)
            {
                Logger.LogLine(LogLevel.Debug, $"[SKVM][CSM][CBACM] both zero");
            }
            else if (oldCount == 0 && newCount > 0)
            {
                // For example, old 0 and new 2 gives ConnectedSupportedMonitorCount_0toN with
                // OldCount 0 and NewCount 2.
                event_obj = new ConnectedSupportedMonitorCount_0toN
                {
                    OldCount = oldCount,
                    NewCount = newCount,
                };
            }
            else if (oldCount > 0 && newCount == 0)
            {
                event_obj = new ConnectedSupportedMonitorCount_Nto0
                {
                    OldCount = oldCount,
                    NewCount = newCount,
                };
            }
            else
            {
                // Reached when both counts are non-zero, including equal ones: old 2 and new 2
                // still gives ConnectedSupportedMonitorCount_MtoN.
                event_obj = new ConnectedSupportedMonitorCount_MtoN
                {
                    OldCount = oldCount,
                    NewCount = newCount,
                };
            }

            return event_obj;
        }

        private void LogHandle(IStateMachInput input)
        {
            Logger.LogLine(LogLevel.Debug, $"[SKVM][CSM] handle({input})");
        }
    }
}
