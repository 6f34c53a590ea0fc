namespace Torritix.TechHub.Sdk.Common.DataManager;

/// <summary>
/// The time range of stored items that a request reads.
/// </summary>
public record TimeRange(DateTimeOffset Start, DateTimeOffset End)
{
    public TimeSpan Duration => End - Start;

    public TimeRange ToUniversalTime() => new(Start.ToUniversalTime(), End.ToUniversalTime());
}
