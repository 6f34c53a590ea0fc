/*
 * Builds a time-ordered list of power-state transitions for the estimator from three optional
 * dependency sources: suspend/resume events, OS boot info and restart/shutdown info. Each source
 * is filtered with IsTimestampInRange, mapped to a SuspendState, and adds nothing when it is null.
 */
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Exceptions;
using Torritix.TechHub.Metadata;
using Google.Protobuf;

namespace Torritix.TechHub.Plugins
{
    public partial class PowerManagementAnalyzer : BaseAnalyzerPlugin
    {
        /// <summary>
        /// Estimates a power management timeline combining suspend/resume and boot/shutdown events.
        /// </summary>
        private sealed partial class SuspendAndShutdownEstimator : SuspendTimelineEstimator
        {
            /// <summary>
            /// The sort is deferred until the result is enumerated. OrderBy is stable, so entries
            /// with equal timestamps keep insertion order: suspend, resume, SystemOn, then
            /// SystemOff.
            /// </summary>
            private IEnumerable<(DateTimeOffset timeStamp, SuspendState state)> GetEventTimeline()
            {
                // The tuple elements are unnamed here, which is why the sort key is Item1.
                var timeline = new List<(DateTimeOffset, SuspendState)>();

                // Suspend events
                var suspendEvents = _dependencies.SuspendResumeEvent?
                    .Where(x => IsTimestampInRange(x.Data.Timestamp))
                    .ToList();

                // Only the three successful enter types count as Suspend, and the matching exit
                // types below count as Resume. Other event types are dropped. The filtered list is
                // reused for both passes. A null source makes the ?. chain null, and the ??
                // fallback then adds nothing.
                timeline.AddRange(suspendEvents?
                    .Where(x => x.Data.Type is
                        SuspendResumeEventType.SuspendCallEnterSuccess or
                        SuspendResumeEventType.StandbyCallEnterSuccess or
                        SuspendResumeEventType.HibernateCallEnterSuccess)
                    .Select(x => (x.Data.Timestamp.ToDateTimeOffset(), SuspendState.Suspend)) ?? Enumerable.Empty<(DateTimeOffset, SuspendState)>());

                // Resume events
                timeline.AddRange(suspendEvents?
                    .Where(x => x.Data.Type is
                        SuspendResumeEventType.SuspendCallExitSuccess or
                        SuspendResumeEventType.StandbyCallExitSuccess or
                        SuspendResumeEventType.HibernateCallExitSuccess)
                    .Select(x => (x.Data.Timestamp.ToDateTimeOffset(), SuspendState.Resume)) ?? Enumerable.Empty<(DateTimeOffset, SuspendState)>());


                // Each boot record gives one SystemOn entry and each shutdown record one SystemOff
                // entry. The same field (LastStartTime or LastShutdownTime) is used both for the
                // range check and as the entry's timestamp.
                var bootEvents = _dependencies.OsBootInfo?
                    .Where(x => IsTimestampInRange(x.Data.LastStartTime))
                    .ToList();

                // System On events (from boot info)
                timeline.AddRange(bootEvents?.Select(x => (x.Data.LastStartTime.ToDateTimeOffset(), SuspendState.SystemOn))
                                  ?? Enumerable.Empty<(DateTimeOffset, SuspendState)>());

                // shutdown events
                var shutdownEvents = _dependencies.OsRestartShutdownInfo?
                    .Where(x => IsTimestampInRange(x.Data.LastShutdownTime))
                    .ToList();
                // System Off events (from restart shutdown info)
                timeline.AddRange(shutdownEvents?.Select(x => (x.Data.LastShutdownTime.ToDateTimeOffset(), SuspendState.SystemOff))
                                  ?? Enumerable.Empty<(DateTimeOffset, SuspendState)>());

                // Return sorted timeline
                return timeline.OrderBy(x => x.Item1);
            }
        }
    }
}
