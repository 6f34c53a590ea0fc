using Torritix.TechHub.Common;
using Torritix.TechHub.Common.PluginInterfaces.Analytics;
using Torritix.TechHub.Common.PluginInterfaces.Instrumentation;
using Torritix.TechHub.Sdk.Common.DataManager;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;

namespace Torritix.DTM.Workflow.Interfaces;

/// <summary>
/// The workflow manager plugin: creates a client's workflow from its JSON definition, starts and cancels it, tells its
/// status to the client's observer, and hands back its results and transmission data.
/// </summary>
public interface IWorkflowManager
{
    Task<IDisposable> RegisterObserverAsync(ClientAppId clientAppId, IObserver<WorkflowStatusChangeEventArgs> statusObserver, CancellationToken cancellationToken);

    Task SubscribeForNotificationAsync(ClientAppId clientAppId, WorkflowId workflowId, CancellationToken cancellationToken);

    Task PublishPendingNotificationsForClientAsync(ClientAppId clientAppId, CancellationToken cancellationToken);

    Task<WorkflowStatus> GetStatusAsync(ClientAppId clientAppId, WorkflowId workflowId, CancellationToken cancellationToken);

    Task<WorkflowId> CreateOrGetWorkflowAsync(ClientAppId clientAppId, ClientInformation clientInformation, string workflowJson, CancellationToken cancellationToken);

    Task<WorkflowId> CreateWorkflowAsync(ClientAppId clientAppId, ClientInformation clientInformation, string workflowJson, CancellationToken cancellationToken);

    Task<WorkflowId> StartWorkflowAsync(ClientAppId clientAppId, ClientInformation clientInformation, string workflowJson, CancellationToken cancellationToken);

    Task StartWorkflowAsync(ClientAppId clientAppId, WorkflowId workflowId, CancellationToken cancellationToken);

    Task CancelWorkflowAsync(ClientAppId clientAppId, WorkflowId workflowId, CancellationToken cancellationToken);

    Task<WorkflowRecord> RetrieveWorkflowAsync(ClientAppId clientAppId, WorkflowId workflowId, CancellationToken cancellationToken);

    Task<bool> IsWorkflowActiveAsync(ClientAppId clientAppId, string workflowJson, CancellationToken cancellationToken);

    IAsyncEnumerable<WorkflowRecord> GetWorkflowRequestHistoryAsync(ClientAppId clientAppId, TimeRange timeRange, CancellationToken cancellationToken);

    Task<TransmissionDataUnit> GetTduForTransmissionScheduleAsync(TransmissionScheduleRequest transmissionScheduleRequest, HashSet<ClientAppId> supplementalClientAppIds, CancellationToken cancellationToken);

    Task TransmitScheduleAsync(WorkflowId workflowId, string scheduleName, CancellationToken cancellationToken);

    Task<IReadOnlyList<WorkflowTransmissionStatus>> GetTransmissionStatusesAsync(ClientAppId clientAppId, WorkflowId workflowId, CancellationToken cancellationToken);

    IAsyncEnumerable<DatatypeId> GetCollectionDatatypeIdsAsync(ClientAppId clientAppId, WorkflowId workflowId, CancellationToken cancellationToken);

    IAsyncEnumerable<WorkflowResult<ICollectionDatatypeItem>> GetCollectionDatatypeItemsAsync(ClientAppId clientAppId, WorkflowId workflowId, IEnumerable<DatatypeId> ids, CancellationToken cancellationToken);

    IAsyncEnumerable<WorkflowResult<ICollectionDatatypeItem>> GetCollectionDatatypeItemsAsync(ClientAppId clientAppId, WorkflowId workflowId, CancellationToken cancellationToken);

    IAsyncEnumerable<DatatypeId> GetAnalysisDatatypeIdsAsync(ClientAppId clientAppId, WorkflowId workflowId, CancellationToken cancellationToken);

    IAsyncEnumerable<WorkflowResult<IAnalysisDatatypeItem>> GetAnalysisDatatypeItemsAsync(ClientAppId clientAppId, WorkflowId workflowId, IEnumerable<DatatypeId> ids, CancellationToken cancellationToken);

    IAsyncEnumerable<WorkflowResult<IAnalysisDatatypeItem>> GetAnalysisDatatypeItemsAsync(ClientAppId clientAppId, WorkflowId workflowId, CancellationToken cancellationToken);

    IAsyncEnumerable<DatatypeId> GetAlertDatatypeIdsAsync(ClientAppId clientAppId, WorkflowId workflowId, CancellationToken cancellationToken);

    IAsyncEnumerable<WorkflowResult<IAlertDatatypeItem>> GetAlertDatatypeItemsAsync(ClientAppId clientAppId, WorkflowId workflowId, IEnumerable<DatatypeId> ids, CancellationToken cancellationToken);

    IAsyncEnumerable<WorkflowResult<IAlertDatatypeItem>> GetAlertDatatypeItemsAsync(ClientAppId clientAppId, WorkflowId workflowId, CancellationToken cancellationToken);
}

