namespace Torritix.TechHub.Plugins.SystemNotification.Events;

/// <summary>
/// Base of the events that the system-notification support delivers: when the system reported it.
/// </summary>
public abstract class SystemNotificationEvent
{
    public DateTime OccurrenceTime { get; set; } = DateTime.UtcNow;
}

/// <summary>
/// Usage of each kind of raw-input device over one broadcast interval.
/// </summary>
public class RawInputUsageEvent : SystemNotificationEvent
{
    public enum DeviceType
    {
        Unknown = 0,
        DtUndefined = Unknown,
        BuiltInKeyboard = 1,
        DtKeyboard = BuiltInKeyboard,
        Mouse = 2,
        DtMouse = Mouse,
        Touchpad = 3,
        DtPointer = Touchpad,
        Touchscreen = 4,
        DtTouchscreen = Touchscreen,
    }

    public List<(DeviceType, TimeSpan)> TotalTimeOfUsingDevice { get; set; } = new();

    public TimeSpan Interval { get; set; }
}

/// <summary>
/// An entry written to a Windows event log.
/// </summary>
public class EventLogChangedEvent : SystemNotificationEvent
{
    public enum EventListenType
    {
        AllEvents,
        CertainEventIds,
    }

    /// <summary>
    /// What a listener asks for: all entries, or those with the given event ids.
    /// </summary>
    public class UserArgument(EventListenType listenType, List<long> eventIds)
    {
        public EventListenType ListenType { get; } = listenType;

        public List<long> EventIds { get; } = eventIds ?? new List<long>();

        public bool Accepts(EventLogChangedEvent e) => ListenType == EventListenType.AllEvents || EventIds.Contains(e.EventId);
    }

    public long EventId { get; set; }

    public string LogName { get; set; }
}

/// <summary>
/// The system suspends or resumes.
/// </summary>
public class SuspendResumeNotificationEvent : SystemNotificationEvent
{
    public enum SuspendResumeType
    {
        Suspend,
        Resume,
        Resumed = Resume,
        ResumeAutomatic,
    }

    public SuspendResumeType Type { get; set; }
}

/// <summary>
/// The power mode of the system changes.
/// </summary>
public class PowerModeChangedEvent : SystemNotificationEvent
{
    public enum PowerMode
    {
        Resume = 1,
        StatusChange = 2,
        Suspend = 3,
    }

    public PowerMode Mode { get; set; }
}

/// <summary>
/// A device interface arrives or leaves.
/// </summary>
public class DeviceChangeEvent : SystemNotificationEvent
{
    public enum EventType
    {
        Unknown,
        Insertion,
        Removal,
    }

    /// <summary>
    /// The device interface classes a listener asks for, each with a filter on the device name.
    /// </summary>
    public class UserArgument(List<(Guid, Func<string, bool>)> deviceFilters)
    {
        public List<(Guid, Func<string, bool>)> DeviceFilters { get; } = deviceFilters ?? new();

        public bool Accepts(DeviceChangeEvent e) =>
            DeviceFilters.Any(f => f.Item1 == e.ClassId && (f.Item2 == null || f.Item2(e.DeviceName)));
    }

    public EventType Type { get; set; }

    public Guid ClassId { get; set; }

    public string DeviceName { get; set; }
}

/// <summary>
/// An event that the BIOS raised, with its raw data.
/// </summary>
public class BiosEvent : SystemNotificationEvent
{
    public enum EventType
    {
        Unknown = 0,
        AcSti = 1,
        SystemEvent = 2,
    }

    public EventType Type { get; set; }

    public byte[] Data { get; set; } = Array.Empty<byte>();
}
