namespace Torritix.DTM.Orchestration;

/// <summary>
/// Spans of time in milliseconds.
/// </summary>
internal static class Constants
{
    public const double OneMinute = 60_000;
}
