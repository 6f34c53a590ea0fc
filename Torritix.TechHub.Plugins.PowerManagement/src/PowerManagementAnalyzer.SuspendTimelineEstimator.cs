/*
 * Turns a time-ordered list of power-state events into the lengths of suspend periods, and gives a
 * derived estimator its dependencies plus a check that timestamps fall inside the analysis window.
 * The base estimator keeps the window bounds that derived classes read. EstimateTimeline walks the
 * events once, remembering the previous state and when the open suspend began, and adds a span
 * when a resume closes that suspend. The derived estimator takes the suspend/resume, boot and
 * restart/shutdown sample collections as one record.
 */
using System.Linq;
using System.Numerics;

using Torritix.TechHub.AnalyticsDatatypes;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Metadata;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.Utilities.Extensions;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Torritix.TechHub.Sdk.Exceptions;

using Google.Protobuf.WellKnownTypes;

namespace Torritix.TechHub.Plugins
{
    public partial class PowerManagementAnalyzer : BaseAnalyzerPlugin
    {
        /// <summary>
        /// Groups the three sample collections a suspend and shutdown estimate draws on; any of
        /// them may be null.
        /// </summary>
        [BaseAnalyzer.AnalysisDependencies]
        private record SuspendAndShutdownAnalyzerDependencies(
            IEnumerable<BaseAnalyticsMethodRegistration<AnalysisDatatypeMetadata>.CollectionSample<SuspendResumeEvent>>? SuspendResumeEvent,
            IEnumerable<BaseAnalyticsMethodRegistration<AnalysisDatatypeMetadata>.CollectionSample<OsBootInfo>>? OsBootInfo,
            IEnumerable<BaseAnalyticsMethodRegistration<AnalysisDatatypeMetadata>.CollectionSample<OsRestartShutdownInfo>>? OsRestartShutdownInfo);

        private partial record LidStateAnalyzerDependencies
        {
        }

        /// <summary>
        /// Base for estimators bound to an analysis window; the window start also stands in as the
        /// suspend start when the first event is a resume.
        /// </summary>
        private class SuspendTimelineEstimator(DateTimeOffset fromTime, DateTimeOffset toTime, IDtpLog log)
            : DebugExProperty(log)
        {
            protected readonly DateTimeOffset _fromTime = fromTime;
            protected readonly DateTimeOffset _toTime = toTime;
            private readonly IDtpLog _log = log;

            /// <summary>
            /// Returns one span per resume that directly follows a suspend. Example: with fromTime
            /// 10:00 and events 10:30 Resume, 11:00 Suspend, 11:45 Resume, the result is 30 and 45
            /// minutes.
            /// </summary>
            protected IEnumerable<TimeSpan> EstimateTimeline(IEnumerable<(DateTimeOffset dateTime, SuspendState state)> timeline)
            {
                ArgumentNullException.ThrowIfNull(timeline);
                if (!timeline.Any())
                {
                    throw new DtpException("Timeline should not be empty");
                }

                // Starting as if suspended at the window start lets a leading resume count the
                // time from the window start.
                DateTimeOffset suspendTime = _fromTime;
                SuspendState state = SuspendState.Suspend;
                DateTimeOffset dateTime = DateTimeOffset.MinValue;
                List<TimeSpan> ret = [];

                foreach ((DateTimeOffset Time, SuspendState State) t in timeline)
                {
                    // Timestamps must not decrease; equal times pass.
                    if (t.Time < dateTime)
                    {
                        throw new DtpException($"{nameof(EstimateTimeline)} - timestamp mistaken, last: {dateTime.ToLocalTime()}, current: {t.Time.ToLocalTime()}");
                    }

                    // An exact repeat of the previous event is ignored, so it neither adds a span
                    // nor resets the suspend start.
                    if (t.Time == dateTime && t.State == state)
                    {
                        continue;
                    }

                    switch (t.State)
                    {
                        case SuspendState.Suspend:
                            if (state == SuspendState.SystemOff)
                            {
                                _log.Debug("EstimateTimeline - Get weird state (SystemOff -> Suspend)");
                            }
                            break;

                        case SuspendState.Resume:
                            // A resume after power-on or power-off has no suspend to close, so no
                            // span is added, though the state still becomes Resume below.
                            if (state is SuspendState.SystemOn or SuspendState.SystemOff)
                            {
                                _log.Debug($"{nameof(EstimateTimeline)} - Get weird state ({state} -> Resume), skip resume state");
                                break;
                            }

                            // A resume right after another resume adds nothing.
                            if (state != SuspendState.Suspend)
                            {
                                break;
                            }

                            // default marks that no suspend is open; the strict comparison drops
                            // zero-length spans.
                            if (suspendTime != default && suspendTime < t.Time)
                            {
                                ret.Add(t.Time.Subtract(suspendTime));
                            }
                            break;

                        case SuspendState.SystemOn:
                            break;

                        case SuspendState.SystemOff:
                            break;
                    }

                    // Only a suspend opens a period; any other event clears the start time.
                    suspendTime = t.State == SuspendState.Suspend ? t.Time : default;
                    state = t.State;
                    dateTime = t.Time;
                }

                return ret;
            }

            protected enum SuspendState
            {
                SystemOn,
                SystemOff,
                Suspend,
                Resume,
            }
        }

        private sealed partial class SuspendAndShutdownEstimator(
            SuspendAndShutdownAnalyzerDependencies dependencies,
            DateTimeOffset fromTime,
            DateTimeOffset toTime,
            IDtpLog log
        ) : SuspendTimelineEstimator(fromTime, toTime, log)
        {
            /// <summary>
            /// A null dependencies record fails construction with ArgumentNullException.
            /// </summary>
            private readonly SuspendAndShutdownAnalyzerDependencies _dependencies = dependencies ?? throw new ArgumentNullException(nameof(SuspendAndShutdownEstimator));
            /// <summary>
            /// Protobuf timestamp of default(DateTime) after conversion to UTC.
            /// </summary>
            private readonly Google.Protobuf.WellKnownTypes.Timestamp _defaultDateTime = default(DateTime).ToUniversalTime().ToTimestamp();

            /// <summary>
            /// A null timestamp counts as out of range; otherwise it is tested against the window
            /// bounds with Between.
            /// </summary>
            private bool IsTimestampInRange(Google.Protobuf.WellKnownTypes.Timestamp? t) =>
                t != null && t.ToDateTimeOffset().Between(_fromTime, _toTime);
        }
    }
}
