namespace Torritix.TechHub.Common.Utilities.Helpers;

/// <summary>
/// Estimates the time a system spent in each of two states (AC or battery, lid open or closed) from a merged list of
/// timed events: readings of the state, changes of state, the system starting and stopping, and a service's sign of
/// life that covers the interval before it.
/// </summary>
public static class StateTimeEstimationHelper
{
    /// <summary>
    /// The events, under the names each analysis gives them. Names with the same value mean the same.
    /// </summary>
    public enum Event
    {
        /// <summary>A reading: the system is in the first state.</summary>
        PluggedInFromUnplugged = 0,
        AcComputing = 0,
        DataOpen = 0,

        /// <summary>A reading: the system is in the second state.</summary>
        UnplugFromPluggedInn = 1,
        BatteryComputing = 1,
        DataClosed = 1,

        /// <summary>The system changed to the first state.</summary>
        PowerSourceChangedToAc = 2,
        AcTransition = 2,
        PlugInOpen = 2,

        /// <summary>The system changed to the second state.</summary>
        PowerSourceChangedToBattery = 3,
        BatteryTransition = 3,
        PlugInClosed = 3,

        /// <summary>The system started; its state is not known yet.</summary>
        SystemStart = 4,
        OsStarted = 4,
        PowerOn = 4,

        /// <summary>The system stopped.</summary>
        SystemShutDown = 5,
        OsStopped = 5,
        PowerOff = 5,

        /// <summary>The system was running during the event's interval before it.</summary>
        PowerManagerServiceRunning = 6,
        TopInActive = 6,
        ServiceUp = 6,
    }

    /// <summary>
    /// The sessions spent in one state and the number of changes into it.
    /// </summary>
    public class StateContext
    {
        private readonly List<Session> _sessions = new();

        public IReadOnlyList<Session> Sessions => _sessions;

        public int TransitionCount { get; internal set; }

        internal void Add(DateTimeOffset start, DateTimeOffset end)
        {
            if (end > start)
            {
                _sessions.Add(new Session(start, end));
            }
        }

        public class Session(DateTimeOffset startTime, DateTimeOffset endTime)
        {
            public DateTimeOffset StartTime { get; } = startTime;

            public DateTimeOffset EndTime { get; } = endTime;

            public TimeSpan EstimatedLength => EndTime - StartTime;
        }
    }

    /// <summary>
    /// Walks the events of [<paramref name="fromTime"/>, <paramref name="toTime"/>] in time order. A session starts
    /// when the system is seen running and ends at a change of state, at a stop, or, where no event came for longer
    /// than the expected interval, at the last event seen; the last session runs one expected interval past its
    /// last event (at most to <paramref name="toTime"/>). Time running in no known state is the third context's.
    /// </summary>
    /// <returns>The first state's context, the second state's, and the unknown state's.</returns>
    public static (StateContext, StateContext, StateContext) Estimate(
        DateTimeOffset fromTime,
        DateTimeOffset toTime,
        IEnumerable<(DateTimeOffset Time, Event Event, TimeSpan? Interval)> events,
        TimeSpan expectedInterval,
        Action<string> log)
    {
        var contexts = new[] { new StateContext(), new StateContext(), new StateContext() };
        const int unknown = 2;
        int? current = null;
        DateTimeOffset start = default, lastSeen = default;

        void Close(DateTimeOffset at)
        {
            if (current is int state)
            {
                contexts[state].Add(start, at);
                log?.Invoke($"state {state} from {start:o} to {at:o}");
            }

            current = null;
        }

        void Enter(int state, DateTimeOffset at)
        {
            Close(at);
            current = state;
            start = at;
        }

        foreach (var (time, @event, interval) in (events ?? []).Where(e => e.Time >= fromTime && e.Time <= toTime).OrderBy(e => e.Time))
        {
            var gap = interval is TimeSpan i && i > expectedInterval ? i : expectedInterval;
            if (current != null && time - lastSeen > gap)
            {
                Close(lastSeen);
            }

            switch (@event)
            {
                case Event.AcComputing or Event.BatteryComputing:
                case Event.AcTransition or Event.BatteryTransition:
                    var state = @event is Event.AcComputing or Event.AcTransition ? 0 : 1;
                    if (current != state)
                    {
                        if (current is 0 or 1 || @event is Event.AcTransition or Event.BatteryTransition)
                        {
                            contexts[state].TransitionCount++;
                        }

                        Enter(state, time);
                    }

                    break;
                case Event.OsStarted:
                    if (current == null)
                    {
                        Enter(unknown, time);
                    }

                    break;
                case Event.OsStopped:
                    Close(time);
                    break;
                case Event.TopInActive:
                    if (current == null)
                    {
                        var since = time - (interval ?? TimeSpan.Zero);
                        Enter(unknown, since < fromTime ? fromTime : since < lastSeen ? lastSeen : since);
                    }

                    break;
            }

            lastSeen = time;
        }

        if (current != null)
        {
            var end = lastSeen + expectedInterval;
            Close(end > toTime ? toTime : end);
        }

        return (contexts[0], contexts[1], contexts[unknown]);
    }
}
