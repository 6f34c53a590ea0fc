namespace Torritix.TechHub.AnalyticsDatatypes;
/// <summary>
/// LHS side inclusive to left, non inclusive to right. IE 3-4 returns 3 but not 4
/// </summary>
public record RangeLeft(float? Lower, float? Upper);

/// <summary>
/// LHS side non inclusive to left, inclusive to right. IE 3-4 returns 4 but not 3
/// </summary>
public record RangeRight(float? Lower, float? Upper);
