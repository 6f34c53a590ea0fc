using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using Torritix.DTM.Common;
using Torritix.DTM.ConfigurationManager.Interfaces;
using Torritix.DTM.Workflow.Interfaces;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.PluginInterfaces.Analytics;
using Torritix.TechHub.Common.PluginInterfaces.Instrumentation;
using Torritix.TechHub.Common.PluginInterfaces.Transmission;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;
using Torritix.TechHub.Sdk.Common.PluginInterfaces.DataManager;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;

namespace Torritix.DTM.Workflow;

/// <summary>
/// The workflow manager's side of transmission: registers its clients with the transmission request handler, builds
/// a workflow's data unit from its results, transmits it and reads its status, and reads a workflow's stored items.
/// </summary>
public class TransmissionHelper(Torritix.TechHub.Transmission.IClientRequestHandler transmissionCrh, ITelemetryAuditFlagsProvider telemetryAuditFlagsProvider, IDtpLog log)
{
    private readonly ConcurrentDictionary<ClientAppId, byte> _registered = new();

    public bool IsRegistered(ClientAppId clientAppId) => _registered.ContainsKey(clientAppId);

    public async Task RegisterAsync(ClientAppId clientAppId, CancellationToken ct)
    {
        if (await transmissionCrh.RegisterAsync(clientAppId, ct).ConfigureAwait(false))
        {
            _registered[clientAppId] = 0;
        }
    }

    public static TransmissionConfiguration CreateTduConfiguration(int schemaId, Priority priority, TransmissionOptions options) =>
        new(schemaId, "1", DataClassificationId.None, priority, null, options);

    /// <summary>
    /// One payload unit per datatype of the results (the datatypes that failed go as failed units), for the client and
    /// the supplemental clients.
    /// </summary>
    public Task<TransmissionDataUnit> PrepareTransmissionDataUnitAsync(
        ClientInformation clientInformation,
        HashSet<ClientAppId> supplementalClientAppIds,
        TransmissionConfiguration configuration,
        IEnumerable<WorkflowResult<ICollectionDatatypeItem>> collections,
        IEnumerable<WorkflowResult<IAnalysisDatatypeItem>> analyses,
        IEnumerable<WorkflowResult<IAlertDatatypeItem>> alerts,
        DateTime targetDate,
        Dictionary<string, string> appMetadata,
        Dictionary<string, string> customPayloadMetadata,
        TransmissionId transmissionId,
        CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        var clientAppIds = (supplementalClientAppIds ?? []).Append(clientInformation.ClientAppId).Distinct().ToArray();
        var payloadUnits = PayloadUnits(collections, clientAppIds).Concat(PayloadUnits(analyses, clientAppIds)).Concat(PayloadUnits(alerts, clientAppIds)).ToList();
        log?.Trace($"Data unit of {payloadUnits.Count} payload units prepared for client {clientInformation.ClientAppId}, target date {targetDate:d}");
        var data = new TransmissionData(clientInformation, configuration, payloadUnits, customPayloadMetadata, appMetadata);
        return Task.FromResult<TransmissionDataUnit>(new TransmissionDataUnit<TransmissionData>(data, transmissionId ?? data.Id, new DateTimeOffset(targetDate)));
    }

    /// <summary>
    /// Transmits the data unit's data for the client; the transmission manager checks the consent.
    /// </summary>
    public Task<TransmissionId> TransmitDataAsync(ClientInformation clientInformation, TransmissionConfiguration configuration,
        TransmissionDataUnit tdu, Dictionary<string, string> appMetadata, CancellationToken ct)
    {
        ArgumentNullException.ThrowIfNull(tdu);
        log?.Trace($"Transmitting data unit {tdu.Id} of client {clientInformation.ClientAppId} under schema {configuration?.SchemaId}");
        return transmissionCrh.TransmitDataAsync(clientInformation.ClientAppId, tdu.Data, ct);
    }

    public Task<TransmissionStatus> GetTransmissionStatusAsync(ClientAppId clientAppId, TransmissionId transmissionId, CancellationToken ct) =>
        transmissionCrh.QueryCurrentTransmissionStatusAsync(clientAppId, transmissionId, ct);

    public IAsyncEnumerable<ICollectionDatatypeItem> RetrieveCollectionDatatypeItemsAsync(IDataManager dataManager, IEnumerable<long> rowIds, CancellationToken ct) =>
        dataManager.RetrieveSavedCollectionDataByRowIdsAsync(rowIds, ct).Select(x => x.Item);

    public IAsyncEnumerable<IAnalysisDatatypeItem> RetrieveAnalysisDatatypeItemsAsync(IDataManager dataManager, IEnumerable<long> rowIds, CancellationToken ct) =>
        dataManager.RetrieveSavedAnalysisDataByRowIdsAsync(rowIds, ct).Select(x => x.Item);

    public IAsyncEnumerable<IAlertDatatypeItem> RetrieveAlertDatatypeItemsAsync(IDataManager dataManager, IEnumerable<long> rowIds, CancellationToken ct) =>
        dataManager.RetrieveSavedAlertDataByRowIdsAsync(rowIds, ct).Select(x => x.Item);

    public static IEnumerable<DatatypeId> GetExistingCollectionDatatypeIdListForWorkflowId(TransmissionRecordsContext context, WorkflowId workflowId) =>
        context.GetRequestedDatatypeIds(workflowId, (dm, rowId) => dm.GetRequestedInstrumentationResultsAsync(rowId, null, default));

    public static IEnumerable<DatatypeId> GetExistingAnalysisDatatypeIdListForWorkflowId(TransmissionRecordsContext context, WorkflowId workflowId) =>
        context.GetRequestedDatatypeIds(workflowId, (dm, rowId) => dm.GetRequestedAnalysisResultsAsync(rowId, null, default));

    public static IEnumerable<DatatypeId> GetExistingAlertDatatypeIdListForWorkflowId(TransmissionRecordsContext context, WorkflowId workflowId) =>
        context.GetRequestedDatatypeIds(workflowId, (dm, rowId) => dm.GetRequestedAlertResultsAsync(rowId, null, default));

    private static IEnumerable<PayloadUnit> PayloadUnits<T>(IEnumerable<WorkflowResult<T>> results, ClientAppId[] clientAppIds) where T : IDatatypeItem =>
        (results ?? []).Where(r => r.DatatypeId != null).GroupBy(r => r.DatatypeId).Select(g =>
        {
            var items = g.Where(r => r.Result != null).SelectMany(r => r.Result).Cast<IDatatypeItem>().ToList();
            var failure = g.FirstOrDefault(r => r.Exception != null || r.Error != null);
            return new PayloadUnit(g.Key, items, DataClassificationId.None, clientAppIds)
            {
                Status = items.Count == 0 && failure != null
                    ? new PayloadUnit.Failure(failure.Exception?.Message ?? failure.Error?.Message)
                    : new PayloadUnit.Success(),
            };
        });
}

/// <summary>
/// The workflows' transmission records: which datatypes each workflow's results hold, read from the data manager
/// that the workflow manager of this process stores them in.
/// </summary>
public class TransmissionRecordsContext(IDtpLog log)
{
    /// <summary>
    /// The data manager that the workflow manager found when it started.
    /// </summary>
    internal static IDataManager DataManager { get; set; }

    internal IEnumerable<DatatypeId> GetRequestedDatatypeIds(WorkflowId workflowId,
        Func<IDataManager, long, IAsyncEnumerable<(DatatypeId datatypeId, long? rowId, Exception exception)>> results)
    {
        var dataManager = DataManager ?? throw new WorkflowException("The workflow records are not available yet");
        var workflow = dataManager.GetWorkflowAsync(workflowId, default).GetAwaiter().GetResult()
                       ?? throw new WorkflowException($"Workflow {workflowId} does not exist");
        var ids = results(dataManager, workflow.RowId!.Value).ToListAsync().AsTask().GetAwaiter().GetResult()
            .Where(r => r.rowId.HasValue).Select(r => r.datatypeId).Distinct().ToList();
        log?.Trace($"Workflow {workflowId} holds results of {ids.Count} datatypes");
        return ids;
    }
}
