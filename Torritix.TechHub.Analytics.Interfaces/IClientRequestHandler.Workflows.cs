using Torritix.DTM.Workflow.Interfaces;
using Torritix.TechHub.Analytics.Common.Telemetry.Options;
using Torritix.TechHub.Common.PluginInterfaces.Analytics;
using Torritix.TechHub.Sdk.Common.DataManager;
using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Analytics;

/// <summary>
/// What the workflows ask of the analytics request handler: the row ids of the stored analyses and alerts, their
/// items for a transmission, and realtime alert monitoring.
/// </summary>
public partial interface IClientRequestHandler
{
    Task<IEnumerable<long>> RetrieveAnalysisDataRowIdsForClientAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId, TimeRange timeFrame,
        TelemetryAnalyticsRetrievalOption retrievalOption, CancellationToken ct);

    Task<IEnumerable<long>> RetrieveAnalysisDataRowIdsAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId, TimeRange timeFrame,
        TelemetryAnalyticsRetrievalOption retrievalOption, CancellationToken ct);

    Task<IEnumerable<long>> RetrieveAlertDataRowIdsForClientAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId, TimeRange timeFrame,
        TelemetryAnalyticsRetrievalOption retrievalOption, CancellationToken ct);

    Task<IEnumerable<long>> RetrieveAlertDataRowIdsAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId, TimeRange timeFrame,
        TelemetryAnalyticsRetrievalOption retrievalOption, CancellationToken ct);

    /// <summary>
    /// The client's stored analysis and alert items from <paramref name="startTime"/>, within the relative range (back
    /// from now) or the absolute range, one result per datatype.
    /// </summary>
    Task<(IEnumerable<WorkflowResult<IAnalysisDatatypeItem>> AnalysisItems, IEnumerable<WorkflowResult<IAlertDatatypeItem>> AlertItems)> GetItems(
        ClientAppId clientAppId, DateTimeOffset startTime, RelativeTimeRange relativeTimeRange, AbsoluteTimeRange absoluteTimeRange, CancellationToken ct);

    /// <summary>
    /// Watches a custom alert datatype for <paramref name="duration"/> (else until cancelled).
    /// </summary>
    Task<DatatypeStateChangeRequestId> MonitorRealtimeAlertAsync(ClientAppId clientAppId, DatatypeId datatypeId, TimeSpan? duration, CancellationToken ct);

    Task CancelRealtimeAlertMonitoringRequestAsync(ClientAppId clientAppId, DatatypeStateChangeRequestId requestId, CancellationToken ct);
}
