namespace Torritix.TechHub.Sdk.Common.DataManager;

/// <summary>
/// The time range of stored items that a request reads.
/// </summary>
public record TimeRange(DateTimeOffset Start, DateTimeOffset End);
