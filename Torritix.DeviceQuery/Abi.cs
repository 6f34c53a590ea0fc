using System.Diagnostics.Eventing.Reader;
using Torritix.Serdes.Wevt;

namespace Torritix.DeviceQuery;

/// <summary>
/// The events of one query, one record for each bucket of alike events.
/// </summary>
public class EventBuckets<T> where T : WevtEventType
{
    public List<T> Events { get; } = [];
}

/// <summary>
/// The device queries that the collectors call. Times are nanoseconds since the Unix epoch (<see cref="Time"/>).
/// </summary>
public static class Abi
{
    /// <summary>
    /// The application crashes (Application Error 1000) logged from <paramref name="fromNanoTime"/> up to
    /// <paramref name="toNanoTime"/>, one for each application, module, exception and offset, with their count.
    /// </summary>
    public static EventBuckets<AppCrashEventType> BucketizeAppCrashEvents(long fromNanoTime, long toNanoTime) =>
        BucketizeAppCrashEvents(ReadXml("Application Error", 1000, fromNanoTime, toNanoTime));

    internal static EventBuckets<AppCrashEventType> BucketizeAppCrashEvents(IEnumerable<string> eventXml) =>
        Bucketize(eventXml.Select(AppCrashEventType.FromXml),
            e => (e.AppName, e.AppVersion, e.ModuleName, e.ModuleVersion, e.ExceptionCode, e.FaultingOffset));

    /// <summary>
    /// The application hangs (Application Hang 1002) logged in the range, one for each application and version, with
    /// their count.
    /// </summary>
    public static EventBuckets<AppHangEventType> BucketizeAppHangEvents(long fromNanoTime, long toNanoTime) =>
        Bucketize(ReadXml("Application Hang", 1002, fromNanoTime, toNanoTime).Select(AppHangEventType.FromXml),
            e => (e.AppName, e.AppVersion));

    /// <summary>
    /// Keeps the latest event of each bucket, counting the bucket's events in its <see cref="WevtEventType.Occurrence"/>.
    /// </summary>
    private static EventBuckets<T> Bucketize<T, TKey>(IEnumerable<T> events, Func<T, TKey> bucketOf) where T : WevtEventType
    {
        var result = new EventBuckets<T>();
        foreach (var bucket in events.GroupBy(bucketOf))
        {
            var latest = bucket.OrderBy(e => e.System.TimeCreated.SystemTime?.ToDateTime() ?? DateTime.MinValue).Last();
            latest.Occurrence = (uint)bucket.Count();
            result.Events.Add(latest);
        }

        return result;
    }

    private static IEnumerable<string> ReadXml(string provider, int eventId, long fromNanoTime, long toNanoTime)
    {
        var query = new EventLogQuery("Application", PathType.LogName,
            $"*[System[Provider[@Name='{provider}'] and (EventID={eventId}) and TimeCreated[@SystemTime>='{Time.FromNanoTime(fromNanoTime):o}' and @SystemTime<'{Time.FromNanoTime(toNanoTime):o}']]]");
        using var reader = new EventLogReader(query);
        for (var record = reader.ReadEvent(); record != null; record = reader.ReadEvent())
        {
            using (record)
            {
                yield return record.ToXml();
            }
        }
    }
}
