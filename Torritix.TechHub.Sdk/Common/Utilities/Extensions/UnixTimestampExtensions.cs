namespace Torritix.TechHub.Sdk.Common.Utilities.Extensions;

public static class UnixTimestampExtensions
{
    /// <summary>
    /// Seconds since the Unix epoch as a UTC time.
    /// </summary>
    public static DateTime UnixTimestampToUtcDateTime(this ulong seconds) => DateTime.UnixEpoch.AddSeconds(seconds);
}
