using System.Collections.Concurrent;
using Torritix.DTM.Workflow.Interfaces;
using Torritix.TechHub.Analytics.Common.Telemetry.Options;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.PluginInterfaces.Analytics;
using Torritix.TechHub.Sdk.Common.DataManager;
using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Analytics;

/// <summary>
/// The workflows' requests: row ids of stored analyses and alerts (from the last seen mark: only rows after the last
/// one this client was handed), their items for a transmission, and realtime alert monitoring.
/// </summary>
public partial class ClientRequestHandler
{
    private readonly ConcurrentDictionary<DatatypeStateChangeRequestId, (ClientAppId ClientAppId, DatatypeId DatatypeId)> _realtimeAlertRequests = new();

    public Task<IEnumerable<long>> RetrieveAnalysisDataRowIdsForClientAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId, TimeRange timeFrame,
        TelemetryAnalyticsRetrievalOption retrievalOption, CancellationToken ct) =>
        RowIdsAsync(clientAppId, datatypeId, DataManager.RetrieveSavedAnalysisDataWithIdsAsync(datatypeId, itemId, timeFrame.Start, timeFrame.End, ct).Select(x => x.Item1), retrievalOption, ct);

    public Task<IEnumerable<long>> RetrieveAnalysisDataRowIdsAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId, TimeRange timeFrame,
        TelemetryAnalyticsRetrievalOption retrievalOption, CancellationToken ct) =>
        RetrieveAnalysisDataRowIdsForClientAsync(clientAppId, datatypeId, itemId, timeFrame, retrievalOption, ct);

    public Task<IEnumerable<long>> RetrieveAlertDataRowIdsForClientAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId, TimeRange timeFrame,
        TelemetryAnalyticsRetrievalOption retrievalOption, CancellationToken ct) =>
        RowIdsAsync(clientAppId, datatypeId, DataManager.RetrieveSavedAlertDataWithIdsAsync(datatypeId, itemId, timeFrame, ct).Select(x => x.Item1), retrievalOption, ct);

    public Task<IEnumerable<long>> RetrieveAlertDataRowIdsAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId, TimeRange timeFrame,
        TelemetryAnalyticsRetrievalOption retrievalOption, CancellationToken ct) =>
        RetrieveAlertDataRowIdsForClientAsync(clientAppId, datatypeId, itemId, timeFrame, retrievalOption, ct);

    public async Task<(IEnumerable<WorkflowResult<IAnalysisDatatypeItem>> AnalysisItems, IEnumerable<WorkflowResult<IAlertDatatypeItem>> AlertItems)> GetItems(
        ClientAppId clientAppId, DateTimeOffset startTime, RelativeTimeRange relativeTimeRange, AbsoluteTimeRange absoluteTimeRange, CancellationToken ct)
    {
        await ValidateClientRegisteredAsync(clientAppId, ct).ConfigureAwait(false);
        var now = DateTimeOffset.UtcNow;
        var from = absoluteTimeRange?.Start ?? (relativeTimeRange is null ? startTime : now - relativeTimeRange.Duration);
        from = from < startTime ? startTime : from;
        var to = absoluteTimeRange?.End ?? now;

        var analyses = new List<WorkflowResult<IAnalysisDatatypeItem>>();
        foreach (var datatypeId in DatatypeIdMapper.GetAnalysisDatatypes().Select(DatatypeIdMapper.GetDatatypeId).Distinct())
        {
            var items = await DataManager.RetrieveSavedAnalysisDataWithIdsAsync(datatypeId, ItemId.All, from, to, ct).Select(x => x.Item2).ToListAsync(ct).ConfigureAwait(false);
            if (items.Count > 0)
            {
                analyses.Add(new WorkflowResult<IAnalysisDatatypeItem>(datatypeId, items, null));
            }
        }

        var alerts = new List<WorkflowResult<IAlertDatatypeItem>>();
        foreach (var datatypeId in DatatypeIdMapper.GetAlertDatatypes().Select(DatatypeIdMapper.GetDatatypeId).Distinct())
        {
            var items = await DataManager.RetrieveSavedAlertDataWithIdsAsync(datatypeId, ItemId.All, from, to, ct).Select(x => x.Item2).ToListAsync(ct).ConfigureAwait(false);
            if (items.Count > 0)
            {
                alerts.Add(new WorkflowResult<IAlertDatatypeItem>(datatypeId, items, null));
            }
        }

        return (analyses, alerts);
    }

    /// <summary>
    /// No part of this build computes a custom alert, so the request is only kept until it is cancelled.
    /// </summary>
    public async Task<DatatypeStateChangeRequestId> MonitorRealtimeAlertAsync(ClientAppId clientAppId, DatatypeId datatypeId, TimeSpan? duration, CancellationToken ct)
    {
        await ValidateClientRegisteredAsync(clientAppId, ct).ConfigureAwait(false);
        var requestId = DatatypeStateChangeRequestId.New();
        _realtimeAlertRequests[requestId] = (clientAppId, datatypeId);
        return requestId;
    }

    public Task CancelRealtimeAlertMonitoringRequestAsync(ClientAppId clientAppId, DatatypeStateChangeRequestId requestId, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        _realtimeAlertRequests.TryRemove(requestId, out _);
        return Task.CompletedTask;
    }

    private async Task<IEnumerable<long>> RowIdsAsync(ClientAppId clientAppId, DatatypeId datatypeId, IAsyncEnumerable<long> rows,
        TelemetryAnalyticsRetrievalOption retrievalOption, CancellationToken ct)
    {
        await ValidateClientRegisteredAsync(clientAppId, ct).ConfigureAwait(false);
        var rowIds = await rows.ToListAsync(ct).ConfigureAwait(false);
        return ApplyLastSeenMark(clientAppId, datatypeId, rowIds, retrievalOption == TelemetryAnalyticsRetrievalOption.FromLastSeenMark);
    }
}
