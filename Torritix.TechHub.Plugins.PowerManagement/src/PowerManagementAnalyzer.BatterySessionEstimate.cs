/*
 * Estimates how a device's powered-on time within a time window splits between AC, battery and
 * unknown power, and groups battery sessions by length. ConvertSamples turns power-source samples,
 * power change events, OS boot and shutdown times and service status records into one list of
 * timestamped events. Only events inside the window are kept. Analyze passes that list, with an
 * expected sampling interval, to StateTimeEstimationHelper.Estimate and adds up the hours of the
 * sessions it returns. Without power samples only the total is reported; otherwise battery session
 * lengths are also counted into duration ranges.
 */
namespace Torritix.TechHub.Plugins;

using Torritix.TechHub.AnalyticsDatatypes;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Common.Utilities.Helpers;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Metadata;

/// <summary>
/// The analysis of Power Management plug-in.
/// </summary>
/// <remarks>
/// <para>
/// This plug-in defines the logic of analyzing the power information.
/// </para>
/// <para>
/// Specifically, based on data from <see cref="PowerSource"/>, OS <see cref="OsBootInfo"/>, OS
/// <see cref="OsRestartShutdownInfo"/>, <see cref="ServiceStatus"/> and <see
/// cref="PowerSourceChangeEvent"/>, in addition to some system states.
/// </para>
/// </remarks>
public partial class PowerManagementAnalyzer : BaseAnalyzerPlugin
{
    /// <summary>
    /// Builds the event list by appending each source in turn, without sorting. Every filter keeps
    /// timestamps from fromTime to toTime, both ends included. Only service timeout events carry an
    /// interval; every other event has a null interval.
    /// </summary>
    private IEnumerable<(
        DateTimeOffset Time,
        StateTimeEstimationHelper.Event Data,
        TimeSpan? Interval)> ConvertSamples(
            BatterySessionAnalyzerDependencies dependencies,
            DateTimeOffset fromTime,
            DateTimeOffset toTime)
    {
        // Power-source samples whose state is neither Ac nor Dc are dropped. Ac becomes
        // AcComputing and Dc becomes BatteryComputing. ToList gives a concrete list that the later
        // AddRange calls extend.
        var res = dependencies.PowerSource.Select(
            x => (Timestamp: x.Timestamp, State: x.Data.State)).Where(
            x => x.Timestamp >= fromTime && x.Timestamp <= toTime &&
                x.State is PowerStatus.Ac or PowerStatus.Dc).Select(
                x => (
                    x.Timestamp,
                    Data: x.State == PowerStatus.Ac ?
                            StateTimeEstimationHelper.Event.AcComputing :
                            StateTimeEstimationHelper.Event.BatteryComputing,
                    Interval: (TimeSpan?)null)).ToList();
        // A null change-event timestamp makes both lifted comparisons false. The filter therefore
        // drops it, so Value is read only on times that are present. Ac changes become
        // AcTransition and Dc changes become BatteryTransition.
        res.AddRange(
            dependencies.PowerEvent.Select(
                x => (Timestamp: x.Data.Timestamp?.ToDateTimeOffset(), Status: x.Data.StateChange)).Where(
                x => x.Timestamp >= fromTime && x.Timestamp <= toTime &&
                    x.Status is PowerStatus.Ac or PowerStatus.Dc).Select(
                x => (
                    x.Timestamp!.Value,
                    Data: x.Status == PowerStatus.Ac ?
                            StateTimeEstimationHelper.Event.AcTransition :
                            StateTimeEstimationHelper.Event.BatteryTransition,
                    Interval: (TimeSpan?)null)));
        // Each boot record with a start time inside the window adds one OsStarted event.
        res.AddRange(
            dependencies.OsBootInfo.Select(
                x => x.Data.LastStartTime?.ToDateTimeOffset()).Where(
                    t => t >= fromTime && t <= toTime).Select(
                        t => (
                            t!.Value,
                            StateTimeEstimationHelper.Event.OsStarted,
                            (TimeSpan?)null)));
        // Each shutdown record with a shutdown time inside the window adds one OsStopped event.
        res.AddRange(
            dependencies.OsRestartShutdownInfo.Select(
                x => x.Data.LastShutdownTime?.ToDateTimeOffset()).Where(
                    t => t >= fromTime && t <= toTime).Select(
                        t => (
                            t!.Value,
                            StateTimeEstimationHelper.Event.OsStopped,
                            (TimeSpan?)null)));
        // Timeout records become TopInActive events and keep the record's own Interval.
        res.AddRange(
            dependencies.ServiceStatus.Select(
                x => (
                    Timestamp: x.Data.Timestamp?.ToDateTimeOffset(),
                    Status: x.Data.Status,
                    x.Interval)).Where(
                        x => x.Timestamp >= fromTime && x.Timestamp <= toTime &&
                            x.Status == ServiceStatus.Types.StatusType.Timeout).Select(
                x => (
                    x.Timestamp!.Value,
                    Data: StateTimeEstimationHelper.Event.TopInActive,
                    x.Interval)));
        // Running and Stopped records are read as OS start and stop events. A record has one
        // status, so it is added by at most one of the two service-status passes.
        res.AddRange(
            dependencies.ServiceStatus.Select(
                x => (
                    Timestamp: x.Data.Timestamp?.ToDateTimeOffset(),
                    Status: x.Data.Status)).Where(
                        x => x.Timestamp >= fromTime && x.Timestamp <= toTime &&
                            x.Status is
                                ServiceStatus.Types.StatusType.Running or
                                ServiceStatus.Types.StatusType.Stopped).Select(
                x => (
                    x.Timestamp!.Value,
                    Data: x.Status == ServiceStatus.Types.StatusType.Running ?
                            StateTimeEstimationHelper.Event.OsStarted :
                            StateTimeEstimationHelper.Event.OsStopped,
                    (TimeSpan?)null)));
        return res;
    }

    private BatterySessionAnalysis Analyze(
        BatterySessionAnalyzerDependencies dependencies,
        DateTimeOffset fromTime,
        DateTimeOffset toTime,
        bool isAnyPowerSamples)
    {
        // The expected gap between samples is the default collection interval in the metadata of a
        // new ServiceStatus instance.
        var expectedSampleInterval = new ServiceStatus().Metadata.DefaultCollectionInterval;
        var samples = this.ConvertSamples(dependencies, fromTime, toTime);
        // The AC and battery results are used directly below, but the unknown result is accessed
        // null-conditionally.
        var (acM, batteryM, unknownM) = StateTimeEstimationHelper.Estimate(
            fromTime,
            toTime,
            samples,
            expectedSampleInterval,
            this.LogBatterySession);

        var acHours = (float)acM.Sessions.Sum(s => s.EstimatedLength.TotalHours);
        var batteryHours = (float)batteryM.Sessions.Sum(s => s.EstimatedLength.TotalHours);
        // A null unknown result counts as 0 hours.
        var unknownHours = (float)(unknownM?.Sessions.Sum(s => s.EstimatedLength.TotalHours) ?? 0);
        // HoursOn is the sum of all three categories, so unknown time is included in the total.
        var totalHours = acHours + batteryHours + unknownHours;
        // Without power samples, the AC and battery figures are left unset and only the total is
        // returned.
        if (!isAnyPowerSamples)
        {
            return new BatterySessionAnalysis
            {
                HoursOn = totalHours,
            };
        }

        // Each battery session length is floored to whole minutes before the statistics are
        // computed. A 29.9-minute session becomes 29 and falls in the 0–29 range, while a
        // 30.2-minute session becomes 30 and falls in the 30–59 range.
        var stats = NumericalMeasureHelper.ComputeStatistics(
            batteryM.Sessions.Select(s => Math.Floor(s.EstimatedLength.TotalMinutes)));
        // NumberOfAcInsertion comes from the AC estimate's transition count, not from the number
        // of AC sessions.
        return new BatterySessionAnalysis
        {
            HoursOn = totalHours,
            HoursOnAc = acHours,
            HoursOnBattery = batteryHours,
            NumberOfAcInsertion = acM.TransitionCount,
            NumberOfBatterySession = batteryM.Sessions.Count(),
            BatterySession0To30Mins = NumericalMeasureHelper.SumInRange(stats.Distribution, 0, 29, true, true),
            BatterySession31MinsTo1Hr = NumericalMeasureHelper.SumInRange(stats.Distribution, 30, 59, true, true),
            BatterySession1HrTo2Hrs = NumericalMeasureHelper.SumInRange(stats.Distribution, 60, 119, true, true),
            BatterySession2HrsTo3Hrs = NumericalMeasureHelper.SumInRange(stats.Distribution, 120, 179, true, true),
            BatterySession3HrsTo4Hrs = NumericalMeasureHelper.SumInRange(stats.Distribution, 180, 239, true, true),
            BatterySession4HrsTo6Hrs = NumericalMeasureHelper.SumInRange(stats.Distribution, 240, 359, true, true),
            BatterySession6HrsTo8Hrs = NumericalMeasureHelper.SumInRange(stats.Distribution, 360, 479, true, true),
            BatterySession8HrsTo12Hrs = NumericalMeasureHelper.SumInRange(stats.Distribution, 480, 719, true, true),
            BatterySessionGreaterThanOrEqualTo12Hrs = NumericalMeasureHelper.SumOverRange(stats.Distribution, 719),
        };
    }
}
