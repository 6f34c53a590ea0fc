/*
 * Computes lid-open hours, lid-closed hours and the lid transition count for a time window.
 * RunLidStateAnalysis validates the inputs and calls ConvertSamples. ConvertSamples merges lid
 * state samples, lid change events, OS boot and shutdown times and service status records into one
 * list of timed events. That list goes to StateTimeEstimationHelper.Estimate, whose open and
 * closed contexts are summed into a single LidStateAnalysis item. Any failure during conversion or
 * estimation is logged and yields an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Exceptions;
using Torritix.TechHub.Metadata;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.Client.Framework.Interfaces;
using System.Threading;
using Torritix.TechHub.Common.Utilities.Helpers;
using System;
using Torritix.TechHub.AnalyticsDatatypes;

namespace Torritix.TechHub.Plugins;

public partial class PowerManagementAnalyzer : BaseAnalyzerPlugin
{
    public PowerManagementAnalyzer(IAgent agent) : base("PowMAnlz")
    {
    }

    [AnalysisMethod]
    private List<AnalysisDatatypeItem<LidStateAnalysis>> RunLidStateAnalysis(ItemId e, DateTimeOffset fromTime, DateTimeOffset toTime,
        LidStateAnalyzerDependencies dependencies, CancellationToken ct)
    {
        // A null input collection throws before any work. Empty service, boot or shutdown
        // collections still pass this check.
        if (dependencies == null || dependencies.LidEvent == null || dependencies.LidState == null
            || dependencies.ServiceStatus == null || dependencies.OsBootInfo == null || dependencies.OsRestartShutdownInfo == null)
        {
            throw new ArgumentNullException("dependencies or its fields");
        }

        // At least one lid source must have entries. This check runs on unfiltered input, so
        // samples lying entirely outside the window still pass it.
        if (!dependencies.LidState.Any() && !dependencies.LidEvent.Any())
        {
            throw new InsufficientAnalyticsDependenciesException("Not enough LidState or LidStateChangeEvent");
        }

        _log.Trace($"{nameof(RunLidStateAnalysis)}: Analyze lid fromTime = {fromTime}, toTime = {toTime}");

        List<AnalysisDatatypeItem<LidStateAnalysis>> m_List = new List<AnalysisDatatypeItem<LidStateAnalysis>>();

        try
        {
            var data = ConvertSamples(dependencies, fromTime, toTime);
            // Passed to the estimator next to the per-record intervals. Those intervals are null
            // for every event except ServiceStatus Up records.
            var defaultServiceStatusInterval = new ServiceStatus().Metadata.DefaultCollectionInterval;
            // The third context returned by Estimate is discarded.
            var (openStateContext, closedStateContext, _) = StateTimeEstimationHelper.Estimate(fromTime, toTime, data, defaultServiceStatusInterval, str => _log.Trace(str));

            // Transitions from both contexts are added together. Hours are the sum of each
            // session's EstimatedLength, narrowed to float.
            LidStateAnalysis analysis = new LidStateAnalysis()
            {
                LidTransitions = openStateContext.TransitionCount + closedStateContext.TransitionCount,
                LidHoursOpen = (float)openStateContext.Sessions.Sum(s => s.EstimatedLength.TotalHours),
                LidHoursClosed = (float)closedStateContext.Sessions.Sum(s => s.EstimatedLength.TotalHours)
            };

            // The item is stamped with the current UTC time, not with fromTime or toTime.
            m_List.Add(new AnalysisDatatypeItem<LidStateAnalysis>(analysis, new ItemId(nameof(LidStateAnalysis)), DateTimeOffset.UtcNow));
        }
        catch (Exception ex)
        {
            // Any exception ends here, so the caller receives the empty list instead of an
            // exception.
            _log.Error(LidStateAnalysisErrorMsg).Debug(ex);
        }

        return m_List;
    }

    private IEnumerable<(DateTimeOffset Time, StateTimeEstimationHelper.Event Event, TimeSpan? Interval)> ConvertSamples(
        LidStateAnalyzerDependencies _dependencies, DateTimeOffset fromTime, DateTimeOffset toTime)
    {
        var result = new List<(DateTimeOffset Time, StateTimeEstimationHelper.Event Event, TimeSpan? Interval)>();

        // States other than Open and Closed are dropped. Both ends of the window are inclusive.
        result.AddRange(_dependencies.LidState
            .Select(x => (x.Timestamp, x.Data.State))
            .Where(x => x.Timestamp >= fromTime && x.Timestamp <= toTime
                && (x.State == LidState.Types.StateType.Open || x.State == LidState.Types.StateType.Closed))
            .Select(x => (x.Timestamp, x.State == LidState.Types.StateType.Open ? StateTimeEstimationHelper.Event.DataOpen : StateTimeEstimationHelper.Event.DataClosed, null as TimeSpan?)));

        // A missing timestamp makes the lifted comparisons false, so such entries are filtered out
        // before .Value is read. ClosedToOpenSwitch maps to PlugInOpen and OpenToClosedSwitch to
        // PlugInClosed.
        result.AddRange(_dependencies.LidEvent
            .Select(x => (x.Data.Timestamp?.ToDateTimeOffset(), x.Data.StateChange))
            .Where(x => (x.Item1 >= fromTime && x.Item1 <= toTime) && (x.StateChange == LidStateChangeEvent.Types.ChangeType.OpenToClosedSwitch || x.StateChange == LidStateChangeEvent.Types.ChangeType.ClosedToOpenSwitch))
            .Select(x => (x.Item1.Value, x.StateChange == LidStateChangeEvent.Types.ChangeType.ClosedToOpenSwitch ? StateTimeEstimationHelper.Event.PlugInOpen : StateTimeEstimationHelper.Event.PlugInClosed, null as TimeSpan?))
            );

        // A missing LastStartTime is excluded by the range check, so .Value below never sees null.
        result.AddRange(_dependencies.OsBootInfo
            .Select(x => x.Data.LastStartTime?.ToDateTimeOffset())
            .Where(t => t >= fromTime && t <= toTime)
            .Select(t => (t.Value, StateTimeEstimationHelper.Event.PowerOn, null as TimeSpan?))
        );

        result.AddRange(_dependencies.OsRestartShutdownInfo
            .Select(x => x.Data.LastShutdownTime?.ToDateTimeOffset())
            .Where(t => t >= fromTime && t <= toTime)
            .Select(t => (t.Value, StateTimeEstimationHelper.Event.PowerOff, null as TimeSpan?))
        );

        // Only Up records are used here, and they keep their own Interval.
        result.AddRange(_dependencies.ServiceStatus
            .Select(x => (x.Data.Timestamp?.ToDateTimeOffset(), x.Data.Status, x.Interval))
            .Where(x => x.Item1 >= fromTime && x.Item1 <= toTime && x.Item2 == ServiceStatus.Types.StatusType.Up)
            .Select(x => (x.Item1.Value, StateTimeEstimationHelper.Event.ServiceUp, x.Interval))
       );

        // The same records are read a second time: Up becomes PowerOn and Idle becomes PowerOff.
        // For example, one Up record at 10:00 yields both ServiceUp and PowerOn at 10:00.
        result.AddRange(_dependencies.ServiceStatus
            .Select(x => (x.Data.Timestamp?.ToDateTimeOffset(), x.Data.Status))
            .Where(x => x.Item1 >= fromTime && x.Item1 <= toTime && (x.Item2 == ServiceStatus.Types.StatusType.Up || x.Item2 == ServiceStatus.Types.StatusType.Idle))
            .Select(x => (x.Item1.Value, x.Item2 == ServiceStatus.Types.StatusType.Up ? StateTimeEstimationHelper.Event.PowerOn : StateTimeEstimationHelper.Event.PowerOff, null as TimeSpan?))
       );

        // Events are left in source order, grouped by source, and are not sorted by time.
        return result;
    }
}
