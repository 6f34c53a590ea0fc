namespace Torritix.DTM.Workflow;

/// <summary>
/// The ids of the plugins whose results a workflow reads back: the instrumentation and the analytics request handler.
/// </summary>
public static class DtpPluginIds
{
    public const string InstrumentationId = "{8328a7f0-21b0-41cd-85bf-7e019afd273d}";

    public const string AnalyticsId = "{e42712de-b325-4513-961f-46d454d00e43}";
}
