namespace Torritix.TechHub.Transmission
{
    /// <summary>
    /// The clock that the transmission schedule is computed from.
    /// </summary>
    internal interface ITimeManager
    {
        DateTimeOffset GetCurrentTime();

        DateTimeOffset GetCurrentUtcTime();

        /// <summary>
        /// The offset of the machine's time zone from UTC now.
        /// </summary>
        TimeSpan GetTimeZoneOffset();
    }

    internal class TimeManager : ITimeManager
    {
        public DateTimeOffset GetCurrentTime() => DateTimeOffset.Now;

        public DateTimeOffset GetCurrentUtcTime() => DateTimeOffset.UtcNow;

        public TimeSpan GetTimeZoneOffset() => TimeZoneInfo.Local.GetUtcOffset(DateTimeOffset.UtcNow);
    }
}
