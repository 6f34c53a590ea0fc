using Torritix.DTM.Workflow.Interfaces;
using Torritix.TechHub.Common.PluginInterfaces.Analytics;
using Torritix.TechHub.Common.PluginInterfaces.Instrumentation;
using Torritix.TechHub.Sdk.Common.DataManager;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Metadata;

namespace Torritix.TechHub.Sdk.Common.PluginInterfaces.DataManager;

/// <summary>
/// The workflow manager's store: the workflow requests, their status, the rows of each datatype that a workflow
/// produced (or the fault that kept them), its transmission entries and the notifications a client missed.
/// </summary>
public partial interface IDataManager
{
    /// <summary>
    /// Stores a new workflow request and gives its row id.
    /// </summary>
    Task<long> CreateWorkflowAsync(WorkflowRecord workflowRecord, CancellationToken ct);

    Task<WorkflowRecord> GetWorkflowAsync(WorkflowId workflowId, CancellationToken ct);

    Task<WorkflowRecord> GetWorkflowContextByClientAppIdAndWorkflowIdAsync(ClientAppId clientAppId, WorkflowId workflowId, CancellationToken ct);

    Task SetWorkflowStatusAsync(WorkflowId workflowId, WorkflowStatus workflowStatus, CancellationToken ct);

    Task CancelWorkflowAsync(long workflowRowId, CancellationToken ct);

    /// <summary>
    /// Keeps the workflow's results once it has run; a workflow's rows are kept as long as the store.
    /// </summary>
    Task PersistWorkflowAsync(long workflowRowId, CancellationToken ct);

    /// <summary>
    /// The client's workflow requests of that client workflow id and version.
    /// </summary>
    IAsyncEnumerable<WorkflowRecord> RetrieveClientWorkflowHistoryAsync(ClientAppId clientAppId, WorkflowId clientWorkflowId, string version, CancellationToken ct);

    /// <summary>
    /// The client's workflow requests created within the range.
    /// </summary>
    IAsyncEnumerable<WorkflowRecord> RetrieveClientWorkflowHistoryAsync(ClientAppId clientAppId, TimeRange timeRange, CancellationToken ct);

    Task SaveRequestedInstrumentationResultsAsync(long workflowRowId, IEnumerable<long> rowIds, DatatypeId datatypeId, CancellationToken ct);

    Task SaveRequestedAnalysisResultsAsync(long workflowRowId, IEnumerable<long> rowIds, DatatypeId datatypeId, CancellationToken ct);

    Task SaveRequestedAlertResultsAsync(long workflowRowId, IEnumerable<long> rowIds, DatatypeId datatypeId, CancellationToken ct);

    /// <summary>
    /// Records that the workflow asked for the datatype and got this fault instead of rows.
    /// </summary>
    Task SaveRequestedDatatypeExceptionAsync(long workflowRowId, DatatypeId datatypeId, Exception exception, CancellationToken ct);

    /// <summary>
    /// The rows (or the fault) of each collection datatype the workflow produced, of all or of the given datatypes.
    /// </summary>
    IAsyncEnumerable<(DatatypeId datatypeId, long? rowId, Exception exception)> GetRequestedInstrumentationResultsAsync(long workflowRowId, IEnumerable<DatatypeId> datatypeIds, CancellationToken ct);

    IAsyncEnumerable<(DatatypeId datatypeId, long? rowId, Exception exception)> GetRequestedAnalysisResultsAsync(long workflowRowId, IEnumerable<DatatypeId> datatypeIds, CancellationToken ct);

    IAsyncEnumerable<(DatatypeId datatypeId, long? rowId, Exception exception)> GetRequestedAlertResultsAsync(long workflowRowId, IEnumerable<DatatypeId> datatypeIds, CancellationToken ct);

    IAsyncEnumerable<(long RowId, ICollectionDatatypeItem Item)> RetrieveSavedCollectionDataByRowIdsAsync(IEnumerable<long> rowIds, CancellationToken ct);

    IAsyncEnumerable<(long RowId, IAnalysisDatatypeItem Item)> RetrieveSavedAnalysisDataByRowIdsAsync(IEnumerable<long> rowIds, CancellationToken ct);

    IAsyncEnumerable<(long RowId, IAlertDatatypeItem Item)> RetrieveSavedAlertDataByRowIdsAsync(IEnumerable<long> rowIds, CancellationToken ct);

    Task<IDatatypeMetadata> GetDatatypeMetadataForClientAsync(DatatypeId datatypeId, CancellationToken ct);

    Task SaveWorkflowTransmissionEntryAsync(long workflowRowId, TransmissionId transmissionId, string transmissionScheduleName, string transmissionScheduleTime, string nonTransmissionReason, CancellationToken ct);

    /// <summary>
    /// Replaces the workflow's entry of that schedule.
    /// </summary>
    Task UpdateWorkflowTransmissionEntryAsync(long workflowRowId, TransmissionId transmissionId, string transmissionScheduleName, string transmissionScheduleTime, string nonTransmissionReason, CancellationToken ct);

    Task<IEnumerable<(TransmissionId id, string transmissionScheduleName, string transmissionScheduleTime, string nonTransmissionReason)>> GetWorkflowTransmissionEntriesAsync(long workflowRowId, CancellationToken ct);

    Task SaveWorkflowMissedNotificationAsync(ClientAppId clientAppId, WorkflowId workflowId, CancellationToken ct);

    /// <summary>
    /// The client's workflows whose status change it missed, with their status now.
    /// </summary>
    Task<IEnumerable<(WorkflowId Id, WorkflowStatus Status)>> GetWorkflowMissedNotificationAsync(ClientAppId clientAppId, CancellationToken ct);

    Task<bool> DeleteWorkflowMissedNotificationAsync(ClientAppId clientAppId, WorkflowId workflowId, CancellationToken ct);
}
