namespace Torritix.DeviceQuery;

/// <summary>
/// The queries' time: nanoseconds since the Unix epoch, UTC.
/// </summary>
public static class Time
{
    public static long ToNanoTime(this DateTime time) => (time.ToUniversalTime() - DateTime.UnixEpoch).Ticks * 100;

    public static DateTime FromNanoTime(long nanoseconds) => DateTime.UnixEpoch.AddTicks(nanoseconds / 100);
}
