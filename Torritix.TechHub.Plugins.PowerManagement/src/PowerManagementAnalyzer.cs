/*
 * Builds the AC session analysis for the power management plugin. AnalyzeAcSessionData first
 * checks that every dependency collection is present and that service status samples exist. It
 * then passes the dependencies and time window to Analyze and wraps the result as a single
 * timestamped item. ConvertSamples flattens power source readings, power source change events,
 * boot and shutdown times and service status samples into one list of (timestamp, event, optional
 * interval) tuples, keeping only those inside the inclusive window.
 */
using Torritix.TechHub.AnalyticsDatatypes;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Common.Utilities.Helpers;
using Torritix.TechHub.Datatypes;
using static Torritix.TechHub.Datatypes.ServiceStatus.Types;
using Torritix.TechHub.Exceptions;
using Torritix.TechHub.Metadata;
using Torritix.TechHub.Sdk.Common.Identifiers;
using DtpExceptions = Torritix.TechHub.Exceptions;

namespace Torritix.TechHub.Plugins
{
    /// <summary>
    /// Tries to analyze data on the power management
    /// </summary>
    [DtpPluginAttribute(Id, Name, Description)]
    public partial class PowerManagementAnalyzer : BaseAnalyzerPlugin
    {
        private const string AcSessionAnalysisErrorMsg = "Error during AC sessions analysis";
        private const string BatterySessionAnalysisErrorMsg = "Error during battery sessions analysis";
        private const string LidStateAnalysisErrorMsg = "Error during lid analysis";
        /// <summary>
        /// Passed with Name and Description to DtpPluginAttribute to identify the plugin.
        /// </summary>
        private const string Id = "{c521ac28-c9a2-4c63-aeb2-06e417bcd3d6}";
        private const string Name = "Power Management Analyzer Plugin";
        private const string LogId = "PowMAnlz";
        private const string Description = "Analyze the data related to Power Management";
        private const string SuspendAndShutdownAnalysisErrorMsg = "Error during modern standby/suspend(S3), and S5 analysis";

        /// <summary>
        /// Analyzes power management and generates the AC session information
        /// </summary>
        /// <param name="itemId">Id of the item being analyzed</param>
        /// <param name="fromTime">Start of the period of analysis</param>
        /// <param name="toTime">End of the period of analysis</param>
        /// <param name="dependencies">Data samples the analysis is based on</param>
        /// <param name="ct">Used to notify the plugin the process needs to be cancelled</param>
        /// <returns>AC session analysis</returns>
        [AnalysisMethodAttribute]
        private List<AnalysisDatatypeItem<AcSessionAnalysis>> AnalyzeAcSessionData(ItemId itemId, DateTimeOffset fromTime, DateTimeOffset toTime, AcSessionAnalyzerDependencies dependencies, CancellationToken ct)
        {
            #region Ensure data is present for analysis
            // This validation sits outside the try block, so these exceptions reach the caller
            // instead of being logged and swallowed like failures inside Analyze.
            if (dependencies == null ||
                dependencies.OsBootInfo == null ||
                dependencies.OsRestartShutdownInfo == null ||
                dependencies.ServiceStatus == null ||
                dependencies.PowerSource == null ||
                dependencies.PowerSourceChangeEvent == null ||
                dependencies.PowerPlan == null ||
                dependencies.EffectivePowerModeEvent == null ||
                dependencies.BiosIqGenericEvent == null ||
                dependencies.BiosAttributes == null ||
                dependencies.ChargerBiosEventInfo == null)
            {
                throw new ArgumentNullException("dependencies or its fields");
            }
            else if (!dependencies.ServiceStatus.Any())
            {
                // An empty ServiceStatus collection is rejected here, while any other collection
                // may be empty as long as it is not null.
                throw new InsufficientAnalyticsDependenciesException("Not enough ServiceStatus");
            }

            _log.Trace($"{nameof(AnalyzeAcSessionData)}: Analyze input device " +
                $"fromTime = {fromTime}, toTime = {toTime}");
            #endregion

            List<AnalysisDatatypeItem<AcSessionAnalysis>> results = new List<AnalysisDatatypeItem<AcSessionAnalysis>>();

            // Any exception from Analyze is logged and swallowed, so the caller gets an empty
            // list. On success the list holds exactly one item, with the fixed id
            // "AcSessionAnalysis" and the current UTC time.
            try
            {
                var analysisData = Analyze(dependencies, fromTime, toTime);
                results.Add(new AnalysisDatatypeItem<AcSessionAnalysis>(analysisData, new ItemId("AcSessionAnalysis"), DateTimeOffset.UtcNow));
            }
            catch (Exception ex)
            {
                _log.Error(AcSessionAnalysisErrorMsg).Debug(ex);
            }

            return results;
        }

        private IEnumerable<(DateTimeOffset Timestamp, StateTimeEstimationHelper.Event EventType, TimeSpan? DeltaInterval)> ConvertSamples(AcSessionAnalyzerDependencies dependencies, DateTimeOffset fromTime, DateTimeOffset toTime)
        {
            // Readings in any state other than Ac or Battery are dropped. Ac becomes
            // PluggedInFromUnplugged and Battery becomes UnplugFromPluggedInn, both with no
            // interval.
            var list = dependencies.PowerSource.Select(x => (x.Timestamp, x.Data.State))
                .Where(x => x.Timestamp >= fromTime && x.Timestamp <= toTime && (x.State == PowerStatus.Ac || x.State == PowerStatus.Battery))
                .Select(x =>
                (Timestamp: x.Timestamp,
                    EventType: x.State == PowerStatus.Ac ? StateTimeEstimationHelper.Event.PluggedInFromUnplugged : StateTimeEstimationHelper.Event.UnplugFromPluggedInn,
                    DeltaInterval: (TimeSpan?)null)).ToList();
            // Change-event timestamps are nullable. Comparing a null DateTimeOffset? with >= or <=
            // yields false, so null timestamps are filtered out before .Value is read, and .Value
            // cannot throw.
            list.AddRange(dependencies.PowerSourceChangeEvent.Select(x => (x.Data.Timestamp?.ToDateTimeOffset(), x.Data.StateChange))
                .Where(x => x.Item1 >= fromTime && x.Item1 <= toTime && (x.StateChange == PowerStatus.Ac || x.StateChange == PowerStatus.Battery))
                .Select(x => (Timestamp: x.Item1.Value,
                    EventType: x.StateChange == PowerStatus.Ac ? StateTimeEstimationHelper.Event.PowerSourceChangedToAc : StateTimeEstimationHelper.Event.PowerSourceChangedToBattery,
                    DeltaInterval: (TimeSpan?)null)).ToList());

            // Boot and shutdown times use the same null-filtering as change events and become
            // SystemStart and SystemShutDown events respectively.
            list.AddRange(dependencies.OsBootInfo.Select(x => x.Data.LastStartTime?.ToDateTimeOffset())
                .Where(t => t >= fromTime && t <= toTime)
                .Select(t => (t.Value, StateTimeEstimationHelper.Event.SystemStart, (TimeSpan?)null)));
            list.AddRange(dependencies.OsRestartShutdownInfo.Select(x => x.Data.LastShutdownTime?.ToDateTimeOffset())
                .Where(t => t >= fromTime && t <= toTime)
                .Select(t => (t.Value, StateTimeEstimationHelper.Event.SystemShutDown, (TimeSpan?)null)));

            // Only Running samples carry their own Interval as the delta; every other event in the
            // list has a null delta.
            list.AddRange(dependencies.ServiceStatus.Select(x => (x.Data.Timestamp?.ToDateTimeOffset(), x.Data.Status, x.Interval)).Where(x => x.Item1 >= fromTime && x.Item1 <= toTime && x.Item2 == StatusType.Running)
                .Select(x => (x.Item1.Value, StateTimeEstimationHelper.Event.PowerManagerServiceRunning, x.Item3)));
            // This second pass over ServiceStatus turns Stopped into SystemShutDown and Error into
            // SystemStart. Samples with any other status produce no event.
            list.AddRange(dependencies.ServiceStatus.Select(x => (x.Data.Timestamp?.ToDateTimeOffset(), x.Data.Status)).Where(x => x.Item1 >= fromTime && x.Item1 <= toTime && (x.Item2 == StatusType.Stopped || x.Item2 == StatusType.Error))
                .Select(x => (x.Item1.Value, x.Item2 == StatusType.Stopped ? StateTimeEstimationHelper.Event.SystemShutDown : StateTimeEstimationHelper.Event.SystemStart, (TimeSpan?)null)));

            // The list is grouped by source in the order added, not sorted by time. A sample
            // stamped exactly at fromTime or toTime is kept, because both bounds are inclusive.
            return list;
        }
    }
}
