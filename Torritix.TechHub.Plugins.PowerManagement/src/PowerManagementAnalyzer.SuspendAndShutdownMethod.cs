/*
 * Builds the suspend and shutdown analysis for a time window. It first checks that some boot,
 * restart/shutdown or suspend/resume samples exist, then hands the dependencies and window to
 * SuspendAndShutdownEstimator and wraps the result as a single timestamped item.
 */
namespace Torritix.TechHub.Plugins
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using Torritix.TechHub.Sdk.Common.Identifiers;
    using Torritix.TechHub.AnalyticsDatatypes;
    using Torritix.TechHub.Common;
    using Torritix.TechHub.Common.Attributes;
    using Torritix.TechHub.Common.Utilities.BaseClasses;
    using Torritix.TechHub.Datatypes;
    using Torritix.TechHub.Exceptions;

    /// <summary>
    /// Part of the Power Management Analyzer Plugin
    /// * Perform analysis on the SuspendAndShutdownAnalysis
    /// </summary>
    public partial class PowerManagementAnalyzer
    {
        /// <summary>
        /// Run Suspend And Shutdown Analysis
        /// </summary>
        [BaseAnalyzer.AnalysisMethod]
        private List<AnalysisDatatypeItem<SuspendAndShutdownAnalysis>> RunSuspendAndShutdownAnalysis(ItemId e, DateTimeOffset fromTime, DateTimeOffset toTime, SuspendAndShutdownAnalyzerDependencies dependencies, CancellationToken ct)
        {
            // Null and empty are treated alike here. The analysis stops only when all three
            // sources lack data, so boot samples alone, or suspend/resume samples alone, are
            // enough to proceed.
            if (dependencies?.OsBootInfo?.Any() != true)
            {
                if (dependencies?.OsRestartShutdownInfo?.Any() != true
                   && dependencies?.SuspendResumeEvent?.Any() != true)
                {
                    // This throw sits outside the try, so it reaches the caller instead of being
                    // logged and swallowed.
                    throw new InsufficientAnalyticsDependenciesException("None of OsBootInfo, OsRestartShutdownInfo, and ModernStandbyData data for analytics");
                }
            }

            this._log.Trace($"{nameof(RunSuspendAndShutdownAnalysis)}: Analyze modern standby/suspend and S5 fromTime = {fromTime}, toTime = {toTime}");
            try
            {
                var suspendAndShutdownAnalysis = new SuspendAndShutdownEstimator(dependencies, fromTime, toTime, this._log).Analyze();

                // The item is keyed by the fixed type name and stamped with the current UTC time,
                // not with fromTime or toTime.
                var suspendAndShutdownAnalysesList = new List<AnalysisDatatypeItem<SuspendAndShutdownAnalysis>>
                {
                    new AnalysisDatatypeItem<SuspendAndShutdownAnalysis>(
                    suspendAndShutdownAnalysis,
                    new ItemId(nameof(SuspendAndShutdownAnalysis)),
                    DateTimeOffset.UtcNow)
                };
                return suspendAndShutdownAnalysesList;
            }
            catch (Exception ex)
            {
                // Any exception from building or running the estimator is logged, with its details
                // at debug level, and then falls through to the empty list.
                this._log.Error(SuspendAndShutdownAnalysisErrorMsg).Debug(ex);
            }

            return new List<AnalysisDatatypeItem<SuspendAndShutdownAnalysis>>();
        }
    }
}
