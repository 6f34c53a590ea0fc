namespace Torritix.TechHub.Sdk.Common.Utilities.Extensions;

/// <summary>
/// Time helpers of the SDK.
/// </summary>
public static class DateTimeOffsetExtensions
{
    /// <summary>
    /// Whether the time lies within from..to, both ends included.
    /// </summary>
    public static bool Between(this DateTimeOffset time, DateTimeOffset from, DateTimeOffset to) => time >= from && time <= to;
}
