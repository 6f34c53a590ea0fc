using System.Collections.Concurrent;
using Torritix.DTM.Workflow.Interfaces;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.PluginInterfaces.Analytics;
using Torritix.TechHub.Common.PluginInterfaces.Instrumentation;
using Torritix.TechHub.Sdk.Common.DataManager;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Metadata;

namespace Torritix.TechHub.DataManager;

/// <summary>
/// The workflow manager's store, kept like the rest.
/// </summary>
public partial class DataManager
{
    private readonly ConcurrentDictionary<long, WorkflowRecord> _workflows = new();
    private readonly ConcurrentDictionary<(long WorkflowRowId, string Kind), ConcurrentQueue<(DatatypeId DatatypeId, long? RowId, Exception Exception)>> _requestedResults = new();
    private readonly ConcurrentDictionary<(long WorkflowRowId, string ScheduleName), (TransmissionId Id, string ScheduleTime, string NonTransmissionReason)> _transmissionEntries = new();
    private readonly ConcurrentDictionary<(ClientAppId, WorkflowId), byte> _missedNotifications = new();

    public Task<long> CreateWorkflowAsync(WorkflowRecord workflowRecord, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        long rowId = Interlocked.Increment(ref _lastRowId);
        var now = DateTimeOffset.Now;
        Keep("Workflow", _workflows, rowId, workflowRecord with
        {
            RowId = rowId,
            CreationTime = now,
            InstrumentationWorkflowRecord = workflowRecord.InstrumentationWorkflowRecord ?? new WorkflowExecutionRecord(now),
            AnalyticsWorkflowRecord = workflowRecord.AnalyticsWorkflowRecord ?? new WorkflowExecutionRecord(now),
        });
        return Task.FromResult(rowId);
    }

    public Task<WorkflowRecord> GetWorkflowAsync(WorkflowId workflowId, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        return Task.FromResult(_workflows.Values.FirstOrDefault(w => w.WorkflowId == workflowId));
    }

    public async Task<WorkflowRecord> GetWorkflowContextByClientAppIdAndWorkflowIdAsync(ClientAppId clientAppId, WorkflowId workflowId, CancellationToken ct) =>
        await GetWorkflowAsync(workflowId, ct).ConfigureAwait(false) is { } workflow && workflow.ClientAppId == clientAppId ? workflow : null;

    public Task SetWorkflowStatusAsync(WorkflowId workflowId, WorkflowStatus workflowStatus, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        foreach (var (rowId, workflow) in _workflows.Where(w => w.Value.WorkflowId == workflowId))
        {
            Keep("Workflow", _workflows, rowId, workflow with { Status = workflowStatus });
        }

        return Task.CompletedTask;
    }

    public Task CancelWorkflowAsync(long workflowRowId, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        if (_workflows.TryGetValue(workflowRowId, out var workflow) && workflow.Status is not WorkflowCanceledStatus)
        {
            Keep("Workflow", _workflows, workflowRowId, workflow with { Status = new WorkflowCanceledStatus() });
        }

        return Task.CompletedTask;
    }

    // Each change of a workflow and of its rows is stored as it is made, so there is nothing more to keep.
    public Task PersistWorkflowAsync(long workflowRowId, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        return Task.CompletedTask;
    }

    public IAsyncEnumerable<WorkflowRecord> RetrieveClientWorkflowHistoryAsync(ClientAppId clientAppId, WorkflowId clientWorkflowId, string version, CancellationToken ct) =>
        _workflows.Values.Where(w => w.ClientAppId == clientAppId && w.ClientWorkflowId == clientWorkflowId && w.Version == version)
            .OrderBy(w => w.RowId).ToAsyncEnumerable();

    public IAsyncEnumerable<WorkflowRecord> RetrieveClientWorkflowHistoryAsync(ClientAppId clientAppId, TimeRange timeRange, CancellationToken ct) =>
        _workflows.Values.Where(w => w.ClientAppId == clientAppId && w.CreationTime >= timeRange.Start && w.CreationTime <= timeRange.End)
            .OrderBy(w => w.RowId).ToAsyncEnumerable();

    public Task SaveRequestedInstrumentationResultsAsync(long workflowRowId, IEnumerable<long> rowIds, DatatypeId datatypeId, CancellationToken ct) =>
        SaveRequestedResults(workflowRowId, "Collection", rowIds, datatypeId, ct);

    public Task SaveRequestedAnalysisResultsAsync(long workflowRowId, IEnumerable<long> rowIds, DatatypeId datatypeId, CancellationToken ct) =>
        SaveRequestedResults(workflowRowId, "Analysis", rowIds, datatypeId, ct);

    public Task SaveRequestedAlertResultsAsync(long workflowRowId, IEnumerable<long> rowIds, DatatypeId datatypeId, CancellationToken ct) =>
        SaveRequestedResults(workflowRowId, "Alert", rowIds, datatypeId, ct);

    public Task SaveRequestedDatatypeExceptionAsync(long workflowRowId, DatatypeId datatypeId, Exception exception, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        var kind = DatatypeMetadataVault.IsAnalysisDatatype(datatypeId) ? "Analysis" : DatatypeMetadataVault.IsAlertDatatype(datatypeId) ? "Alert" : "Collection";
        KeepResults(workflowRowId, kind, [(datatypeId, null, exception)]);
        return Task.CompletedTask;
    }

    public IAsyncEnumerable<(DatatypeId datatypeId, long? rowId, Exception exception)> GetRequestedInstrumentationResultsAsync(long workflowRowId, IEnumerable<DatatypeId> datatypeIds, CancellationToken ct) =>
        RequestedResults(workflowRowId, "Collection", datatypeIds);

    public IAsyncEnumerable<(DatatypeId datatypeId, long? rowId, Exception exception)> GetRequestedAnalysisResultsAsync(long workflowRowId, IEnumerable<DatatypeId> datatypeIds, CancellationToken ct) =>
        RequestedResults(workflowRowId, "Analysis", datatypeIds);

    public IAsyncEnumerable<(DatatypeId datatypeId, long? rowId, Exception exception)> GetRequestedAlertResultsAsync(long workflowRowId, IEnumerable<DatatypeId> datatypeIds, CancellationToken ct) =>
        RequestedResults(workflowRowId, "Alert", datatypeIds);

    public IAsyncEnumerable<(long RowId, ICollectionDatatypeItem Item)> RetrieveSavedCollectionDataByRowIdsAsync(IEnumerable<long> rowIds, CancellationToken ct) =>
        rowIds.Where(_collectionRows.ContainsKey).Select(id => (id, _collectionRows[id].Item)).ToAsyncEnumerable();

    public IAsyncEnumerable<(long RowId, IAnalysisDatatypeItem Item)> RetrieveSavedAnalysisDataByRowIdsAsync(IEnumerable<long> rowIds, CancellationToken ct) =>
        rowIds.Where(_analysisRows.ContainsKey).Select(id => (id, _analysisRows[id].Item)).ToAsyncEnumerable();

    // No plugin of this build computes alerts, so no alert row is stored.
    public IAsyncEnumerable<(long RowId, IAlertDatatypeItem Item)> RetrieveSavedAlertDataByRowIdsAsync(IEnumerable<long> rowIds, CancellationToken ct) =>
        AsyncEnumerable.Empty<(long, IAlertDatatypeItem)>();

    public Task<IDatatypeMetadata> GetDatatypeMetadataForClientAsync(DatatypeId datatypeId, CancellationToken ct) =>
        Task.FromResult<IDatatypeMetadata>((IDatatypeMetadata)DatatypeMetadataVault.Collection.GetMetadata(datatypeId)
                                           ?? (IDatatypeMetadata)DatatypeMetadataVault.Analysis.GetMetadata(datatypeId)
                                           ?? DatatypeMetadataVault.Alert.GetMetadata(datatypeId));

    public Task SaveWorkflowTransmissionEntryAsync(long workflowRowId, TransmissionId transmissionId, string transmissionScheduleName, string transmissionScheduleTime, string nonTransmissionReason, CancellationToken ct) =>
        UpdateWorkflowTransmissionEntryAsync(workflowRowId, transmissionId, transmissionScheduleName, transmissionScheduleTime, nonTransmissionReason, ct);

    public Task UpdateWorkflowTransmissionEntryAsync(long workflowRowId, TransmissionId transmissionId, string transmissionScheduleName, string transmissionScheduleTime, string nonTransmissionReason, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        Keep("TransmissionEntry", _transmissionEntries, (workflowRowId, transmissionScheduleName), (transmissionId, transmissionScheduleTime, nonTransmissionReason));
        return Task.CompletedTask;
    }

    public Task<IEnumerable<(TransmissionId id, string transmissionScheduleName, string transmissionScheduleTime, string nonTransmissionReason)>> GetWorkflowTransmissionEntriesAsync(long workflowRowId, CancellationToken ct) =>
        Task.FromResult(_transmissionEntries.Where(e => e.Key.WorkflowRowId == workflowRowId)
            .Select(e => (e.Value.Id, e.Key.ScheduleName, e.Value.ScheduleTime, e.Value.NonTransmissionReason)).ToList().AsEnumerable());

    public Task SaveWorkflowMissedNotificationAsync(ClientAppId clientAppId, WorkflowId workflowId, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        Keep("MissedNotification", _missedNotifications, (clientAppId, workflowId), (byte)0);
        return Task.CompletedTask;
    }

    public async Task<IEnumerable<(WorkflowId Id, WorkflowStatus Status)>> GetWorkflowMissedNotificationAsync(ClientAppId clientAppId, CancellationToken ct)
    {
        var missed = new List<(WorkflowId, WorkflowStatus)>();
        foreach (var (_, workflowId) in _missedNotifications.Keys.Where(k => k.Item1 == clientAppId))
        {
            missed.Add((workflowId, (await GetWorkflowAsync(workflowId, ct).ConfigureAwait(false))?.Status ?? new WorkflowUnknownStatus()));
        }

        return missed;
    }

    public Task<bool> DeleteWorkflowMissedNotificationAsync(ClientAppId clientAppId, WorkflowId workflowId, CancellationToken ct) =>
        Task.FromResult(Drop("MissedNotification", _missedNotifications, (clientAppId, workflowId)));

    private Task SaveRequestedResults(long workflowRowId, string kind, IEnumerable<long> rowIds, DatatypeId datatypeId, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        KeepResults(workflowRowId, kind, rowIds.Select(rowId => (datatypeId, (long?)rowId, (Exception)null)));
        return Task.CompletedTask;
    }

    /// <summary>
    /// Adds the results to the workflow's and stores them all; a fault is stored as its type and message.
    /// </summary>
    private void KeepResults(long workflowRowId, string kind, IEnumerable<(DatatypeId, long?, Exception)> added)
    {
        lock (_store)
        {
            var results = Results(workflowRowId, kind);
            foreach (var result in added)
            {
                results.Enqueue(result);
            }

            _store.Put("Results", (workflowRowId, kind), (workflowRowId, kind, results.Select(r => (r.Item1, r.Item2, r.Item3 == null ? null : $"{r.Item3.GetType().FullName}, {r.Item3.GetType().Assembly.GetName().Name}", r.Item3?.Message)).ToList()));
        }
    }

    private void LoadWorkflows()
    {
        Load("Workflow", _workflows);
        foreach (var (workflowRowId, kind, results) in _store.Read<(long, string, List<(DatatypeId, long?, string ExceptionType, string Message)>)>("Results"))
        {
            _requestedResults[(workflowRowId, kind)] = new(results.Select(r => (r.Item1, r.Item2, r.ExceptionType == null ? null : Fault(r.ExceptionType, r.Message))));
        }

        Load("TransmissionEntry", _transmissionEntries);
        Load("MissedNotification", _missedNotifications);
    }

    /// <summary>
    /// A stored fault again as its exception type where that type takes a message, else as a plain exception.
    /// </summary>
    private static Exception Fault(string typeName, string message) =>
        Type.GetType(typeName) is { } type && typeof(Exception).IsAssignableFrom(type) && type.GetConstructor([typeof(string)]) != null
            ? (Exception)Activator.CreateInstance(type, message)
            : new Exception(message);

    private ConcurrentQueue<(DatatypeId, long?, Exception)> Results(long workflowRowId, string kind) =>
        _requestedResults.GetOrAdd((workflowRowId, kind), _ => new());

    private IAsyncEnumerable<(DatatypeId, long?, Exception)> RequestedResults(long workflowRowId, string kind, IEnumerable<DatatypeId> datatypeIds) =>
        Results(workflowRowId, kind).Where(r => datatypeIds is null || datatypeIds.Contains(r.Item1)).ToList().ToAsyncEnumerable();
}
