namespace Torritix.TechHub.Common.Utilities.Extensions;

public static class DateOnlyExtensions
{
    /// <summary>
    /// The date of the time, in the time's own offset.
    /// </summary>
    public static DateOnly ToDateOnly(this DateTimeOffset time) => DateOnly.FromDateTime(time.DateTime);

    /// <summary>
    /// The midnight that starts the date, at the given offset from UTC.
    /// </summary>
    public static DateTimeOffset ToLocalMidnight(this DateOnly date, TimeSpan offset) =>
        new(date.ToDateTime(TimeOnly.MinValue), offset);

    /// <summary>
    /// The midnight that starts the date, in UTC.
    /// </summary>
    public static DateTimeOffset ToDateTimeOffsetUtc(this DateOnly date) => date.ToLocalMidnight(TimeSpan.Zero);
}
