/*
 * Builds the suspend and shutdown summary from the dependency event data. Analyze takes the event
 * timeline from the inherited estimator and turns it into suspend durations. Each duration is
 * floored to whole minutes to form a distribution, which feeds the duration bins. Separately, it
 * counts suspend, standby and hibernate events and restart and shutdown records whose timestamps
 * pass the range check. Each count stays null when its source collection is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torritix.TechHub.AnalyticsDatatypes;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Common.Utilities.Helpers;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Exceptions;
using Torritix.TechHub.Metadata;
using Google.Protobuf.WellKnownTypes;

#pragma warning disable IDE0130 // Namespace does not match folder structure

namespace Torritix.TechHub.Plugins
{
    /// <summary>
    /// The PowerManagementAnalyzer class is responsible for analyzing power management events
    /// and generating relevant analysis messages from the data collected.
    /// </summary>
    public partial class PowerManagementAnalyzer : BaseAnalyzerPlugin
    {

        #region Helper class

        private sealed partial class SuspendAndShutdownEstimator : SuspendTimelineEstimator
        {

            public SuspendAndShutdownAnalysis Analyze()
            {

                var eventTimeline = GetEventTimeline();

                // The timeline is fetched first because the estimate is built from it; the
                // resulting durations are read below through TotalMinutes and Ticks.
                var suspendTimeline = EstimateTimeline(eventTimeline);

                // Flooring places, for example, a 29.9-minute suspend at 29, so it lands in the 0
                // to 29 bin rather than the 30 to 59 one.
                var statistics = NumericalMeasureHelper.ComputeStatistics(
                    suspendTimeline.Select(x => Math.Floor(x.TotalMinutes))
                );

                // A null SuspendResumeEvent collection yields a null count rather than zero, so a
                // missing source stays distinguishable from zero events in the result.
                var suspendEventCounter = _dependencies.SuspendResumeEvent?.Where(
                    x => x.Data.Type == SuspendResumeEventType.Suspend && IsTimestampInRange(x.Data.Timestamp)
                ).Count();

                var suspendCounter = suspendEventCounter.HasValue ? (uint)suspendEventCounter : (uint?)null;

                var standByEventCounter = _dependencies.SuspendResumeEvent?.Where(
                    x => x.Data.Type == SuspendResumeEventType.Standby && IsTimestampInRange(x.Data.Timestamp)
                ).Count();

                var standByCounter = standByEventCounter.HasValue ? (uint)standByEventCounter : (uint?)null;

                var hibernateEventCounter = _dependencies.SuspendResumeEvent?.Where(
                    x => x.Data.Type == SuspendResumeEventType.Hibernate && IsTimestampInRange(x.Data.Timestamp)
                ).Count();

                var hibernateCounter = hibernateEventCounter.HasValue ? (uint)hibernateEventCounter : (uint?)null;

                // The total is null only when both counts are null; a missing count otherwise adds
                // zero, so 3 suspends with no standby data give 3. Hibernate events are not part
                // of this total.
                uint? totalSuspendRequests = suspendCounter.HasValue || standByCounter.HasValue
                    ? suspendCounter.GetValueOrDefault() + standByCounter.GetValueOrDefault()
                    : null;

                // Each OsRestartShutdownInfo record adds at most one to each count, judged
                // separately by its last restart time and its last shutdown time.
                var restartRequestEventCounter = _dependencies.OsRestartShutdownInfo?.Where(
                    x => IsTimestampInRange(x.Data.LastRestartTime)
                ).Count();

                var shutdownRequestEventCounter = _dependencies.OsRestartShutdownInfo?.Where(
                    x => IsTimestampInRange(x.Data.LastShutdownTime)
                ).Count();

                // TotalSuspendTime sums the raw ticks rather than the floored minutes, so it keeps
                // the sub-minute precision that the bins drop.
                var suspendAndShutdownAnalysis = new SuspendAndShutdownAnalysis
                {
                    TotalSuspendTime = Duration.FromTimeSpan(new TimeSpan(suspendTimeline.Sum(x => x.Ticks))),
                    ShutdownRequestsCounter = shutdownRequestEventCounter.HasValue ? (uint)shutdownRequestEventCounter : (uint?)null,
                    RestartRequestsCount = restartRequestEventCounter.HasValue ? (uint)restartRequestEventCounter : (uint?)null,
                    SuspendEventBin0To30Mins = (uint)NumericalMeasureHelper.SumInRange(statistics.Distribution, 0, 29),
                    SuspendEventBin30To60Mins = (uint)NumericalMeasureHelper.SumInRange(statistics.Distribution, 30, 59),
                    SuspendEventBin60To120Mins = (uint)NumericalMeasureHelper.SumInRange(statistics.Distribution, 60, 119),
                    SuspendEventBin120To240Mins = (uint)NumericalMeasureHelper.SumInRange(statistics.Distribution, 120, 239),
                    SuspendEventBin240To480Mins = (uint)NumericalMeasureHelper.SumInRange(statistics.Distribution, 240, 479),
                    SuspendEventBin480To960Mins = (uint)NumericalMeasureHelper.SumInRange(statistics.Distribution, 480, 959),
                    SuspendEventBinGreaterThanOrEqualTo960Mins = (uint)NumericalMeasureHelper.SumOverRange(statistics.Distribution, 960 - 1),
                    SuspendRequestsCounter = totalSuspendRequests,
                    MordenStandbyRequestsCount = standByCounter,
                    LegacySuspendRequestsCount = suspendCounter,
                    HibernateRequestsCount = hibernateCounter,
                };

                return suspendAndShutdownAnalysis;

            }

        }

        #endregion
    }
}
