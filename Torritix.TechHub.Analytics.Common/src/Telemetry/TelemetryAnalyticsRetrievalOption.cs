namespace Torritix.TechHub.Analytics.Common.Telemetry.Options;

/// <summary>
/// Which of a datatype's stored analysis or alert rows a workflow reads: all in the range, or only those that the
/// client has not been handed yet.
/// </summary>
public enum TelemetryAnalyticsRetrievalOption
{
    All,
    FromLastSeenMark,
}
