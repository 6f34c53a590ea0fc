using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.CompilerServices;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Interfaces;
using Torritix.DTM.Workflow.Interfaces;
using Torritix.TechHub.Analytics;
using Torritix.TechHub.Analytics.Common.Telemetry.Options;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Instrumentation;
using Torritix.TechHub.Platform.Common;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Torritix.TechHub.Sdk.Exceptions;
using DtpException = Torritix.TechHub.Sdk.Exceptions.DtpException;
using IWorkflowManager = Torritix.DTM.Workflow.Interfaces.IWorkflowManager;

namespace Torritix.DTM.Workflow;

/// <summary>
/// Provides access to workflow management
/// </summary>
public partial class WorkflowManager : IAgentPlugin, IFrameworkPlugin, IWorkflowManager, IInitializationNotificationSupport
{
    #region Private variables

    /// <summary>
    /// These maps are shared by all instances and filled lazily by the Init methods. Every read and
    /// write locks the map instance itself, because a Dictionary does not support a write running
    /// alongside other access.
    /// </summary>
    private static readonly Dictionary<DatatypeId, Type> _collectionDatatypeIdToTypeMap = new Dictionary<DatatypeId, Type>();
    private static readonly Dictionary<DatatypeId, Type> _alertDatatypeIdToTypeMap = new Dictionary<DatatypeId, Type>();
    private static readonly Dictionary<DatatypeId, Type> _analyticDatatypeIdToTypeMap = new Dictionary<DatatypeId, Type>();


    private record ActionRetrievalResult(bool Success, IEnumerable<ActionElement> DataTypes, ActionPriority? Priority);
    #endregion

    #region Private methods

    /// <summary>
    /// Retrieves analysis datatype items asynchronously based on the specified client, workflow record, and cancellation token.
    /// </summary>
    private async Task RetrieveAnalysisDatatypeItemsAsync(ClientAppId clientAppId, WorkflowRecord workflowRecord, Workflow workflow, CancellationToken cancellationToken)
    {
        // Checked before any query or save, so an already-canceled call writes nothing.
        cancellationToken.ThrowIfCancellationRequested();

        ArgumentNullException.ThrowIfNull(workflowRecord, nameof(workflowRecord));
        // RowId is nullable. Checking it here, before any query, means the .Value read at each
        // save cannot throw halfway through the loop.
        ArgumentNullException.ThrowIfNull(workflowRecord.RowId, nameof(workflowRecord.RowId));

        var analysisDatatypes = workflow.Telemetry.Analytics.Datatypes.Analysis;

        foreach (var datatype in analysisDatatypes)
        {
            var rowIds = new List<long>();
            if (datatype.HasAnalyzeAction)
            {
                var analyzeAction = datatype.Analyze;
                _log?.Trace($@"{nameof(RetrieveAnalysisDatatypeItemsAsync)}: Retrieving analysis datatype for {analyzeAction.DatatypeMetadata.Name} with Analyze action.");
                // Analyze always queries client-scoped rows from the last-seen mark, while the
                // Retrieve branch below uses the unscoped query with the option carried by the
                // action. Time ranges are converted to UTC before querying.
                rowIds.AddRange(await _analyticsCRH.RetrieveAnalysisDataRowIdsForClientAsync(clientAppId: clientAppId, datatypeId: analyzeAction.DatatypeMetadata.DatatypeId, ItemId.All,
                                                                                             timeFrame: analyzeAction.TimeRange.ToUniversalTime(),
                                                                                             retrievalOption: TelemetryAnalyticsRetrievalOption.FromLastSeenMark, cancellationToken).ConfigureAwait(false));
            }

            if (datatype.HasRetrieveAction)
            {
                var retrieveAction = datatype.Retrieve;
                _log?.Trace($@"{nameof(RetrieveAnalysisDatatypeItemsAsync)}: Retrieving analysis datatype for {retrieveAction.DatatypeMetadata.Name} with Retrieve action.");
                rowIds.AddRange(await _analyticsCRH.RetrieveAnalysisDataRowIdsAsync(clientAppId: clientAppId, datatypeId: retrieveAction.DatatypeMetadata.DatatypeId, ItemId.All, timeFrame: retrieveAction.TimeRange.ToUniversalTime(),
                                                                                    retrievalOption: retrieveAction.RetrievalOption, cancellationToken).ConfigureAwait(false));
            }

            _log?.Trace($"{nameof(RetrieveAnalysisDatatypeItemsAsync)}: Saving retrieved analysis datatype for {datatype.DatatypeMetadata.Name} with {rowIds.Count} results.");
            // Distinct drops rows returned by both the Analyze and the Retrieve action. The save
            // also runs when no rows were found, so a requested datatype with zero results is
            // still recorded for the workflow.
            await _dataManager.SaveRequestedAnalysisResultsAsync(workflowRecord.RowId.Value, rowIds.Distinct(), datatype.DatatypeMetadata.DatatypeId, cancellationToken).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Retrieves alert datatype items asynchronously based on the specified client, workflow record, and cancellation token.
    /// </summary>
    private async Task RetrieveAlertsDatatypeItemsAsync(ClientAppId clientAppId, WorkflowRecord workflowRecord, Workflow workflow, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();

        ArgumentNullException.ThrowIfNull(workflowRecord, nameof(workflowRecord));
        ArgumentNullException.ThrowIfNull(workflowRecord.RowId, nameof(workflowRecord.RowId));

        var alertDatatypes = workflow.Telemetry.Analytics.Datatypes.Alert;

        foreach (var datatype in alertDatatypes)
        {
            var rowIds = new List<long>();
            if (datatype.HasMonitorAction)
            {
                var monitorAction = datatype.Monitor;
                _log?.Trace($@"{nameof(RetrieveAlertsDatatypeItemsAsync)}: Retrieving alert datatype for {monitorAction.DatatypeMetadata.Name} for monitor action");
                // Monitor and compute both read client-scoped rows from the last-seen mark. Only
                // the retrieve branch uses the unscoped query with the action's own option.
                rowIds.AddRange(await _analyticsCRH.RetrieveAlertDataRowIdsForClientAsync(clientAppId, monitorAction.DatatypeMetadata.DatatypeId,
                                                                                          ItemId.All, monitorAction.TimeRange.ToUniversalTime(),
                                                                                          TelemetryAnalyticsRetrievalOption.FromLastSeenMark, cancellationToken).ConfigureAwait(false));
            }

            if (datatype.HasComputeAction)
            {
                var computeAction = datatype.Compute;
                _log?.Trace($@"{nameof(RetrieveAlertsDatatypeItemsAsync)}: Retrieving alert datatype for {datatype.DatatypeMetadata.Name} for compute action");
                rowIds.AddRange(await _analyticsCRH.RetrieveAlertDataRowIdsForClientAsync(clientAppId, computeAction.DatatypeMetadata.DatatypeId,
                                                                                          ItemId.All, computeAction.TimeRange.ToUniversalTime(),
                                                                                          TelemetryAnalyticsRetrievalOption.FromLastSeenMark, cancellationToken).ConfigureAwait(false));
            }

            if (datatype.HasRetrieveAction)
            {
                var retrieveAction = datatype.Retrieve;
                _log?.Trace($@"{nameof(RetrieveAlertsDatatypeItemsAsync)}: Retrieving alert datatype for {retrieveAction.DatatypeMetadata.Name} for retrieve action");
                rowIds.AddRange(await _analyticsCRH.RetrieveAlertDataRowIdsAsync(clientAppId, retrieveAction.DatatypeMetadata.DatatypeId,
                                                                                 ItemId.All, retrieveAction.TimeRange.ToUniversalTime(),
                                                                                 retrieveAction.RetrievalOption, cancellationToken).ConfigureAwait(false));
            }

            _log?.Trace($@"{nameof(RetrieveAlertsDatatypeItemsAsync)}: Saving retrieved alert datatype for {datatype.DatatypeMetadata.Name} with {rowIds.Count} results.");
            // Monitor, compute and retrieve can report the same row, so duplicates are dropped
            // before saving. As with analysis, an empty set is still saved.
            await _dataManager.SaveRequestedAlertResultsAsync(workflowRecord.RowId.Value, rowIds.Distinct(), datatype.DatatypeMetadata.DatatypeId, cancellationToken).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Helper method for getting a collection of collection datatypes or alert datatypes.
    /// </summary>
    /// <typeparam name="T">Types that implement <see cref="IDatatypeItem"/>.</typeparam>
    /// <param name="clientAppId"><see cref="ClientAppId"/> for workflow.</param>
    /// <param name="workflowId"><see cref="WorkflowId"/> for workflow.</param>
    /// <param name="datatypeIds">Collection of <see cref="DatatypeId"/> for the datatype items to be retrieved.</param>
    /// <param name="getDatatypeRowIdAndExceptionWithDatatypesFunc">Function that takes the workflow row id and <see cref="IEnumerable{T}"/> of <see cref="DatatypeId"/> and returns <see cref="IAsyncEnumerable{T}"/>
    /// of <see cref="DatatypeId"/>, <see cref="long"/>? and <see cref="Exception"/>. In addition, it takes in a <see cref="CancellationToken" />.</param>
    /// <param name="getDatatypeRowIdAndExceptionWithoutDatatypesFunc">Function that takes the workflow row id and returns <see cref="IAsyncEnumerable{T}"/>
    /// of <see cref="DatatypeId"/>, <see cref="long"/>? and <see cref="Exception"/>. In addition, it takes in a <see cref="CancellationToken" />.</param>
    /// <param name="retrieveSavedDataFunc">Function that takes <see cref="ClientAppId" /> and <see cref="IEnumerable{T}"/> of <see cref="long"/> that is rowIds
    /// and returns <see cref="IAsyncEnumerable{T}"/> of <see cref="DatatypeId"/> and the item. In addition, it takes in a <see cref="CancellationToken" />.</param>
    /// <param name="cancellationToken"><see cref="CancellationToken"/> for async operation.</param>
    /// <returns><see cref="IAsyncEnumerable{T}"/> of <see cref="WorkflowResult{T}"/>.</returns>
    private async IAsyncEnumerable<WorkflowResult<T>> GetDatatypeItemsHelperAsync<T>(
        ClientAppId clientAppId,
        WorkflowId workflowId, IEnumerable<DatatypeId> datatypeIds,
        Func<
            long, // rowId
            IEnumerable<DatatypeId>, // datatypeIds
            CancellationToken,
            IAsyncEnumerable<(DatatypeId datatypeId, long? rowId, Exception? exception)>> getDatatypeRowIdAndExceptionWithDatatypesFunc,
        Func<
            long, // rowId
            CancellationToken,
            IAsyncEnumerable<(DatatypeId datatypeId, long? rowId, Exception? exception)>> getDatatypeRowIdAndExceptionWithoutDatatypesFunc,
        Func<
            ClientAppId,
            IEnumerable<long>, // rowIds
            CancellationToken,
            IAsyncEnumerable<(DatatypeId datatypeId, T item)>> retrieveSavedDataFunc,
        [EnumeratorCancellation] CancellationToken cancellationToken)
                                     where T : IDatatypeItem
    {
        cancellationToken.ThrowIfCancellationRequested();
        IAsyncEnumerable<(DatatypeId datatypeId, long? rowId, Exception? exception)> datatypeRowIdAndExceptionList;
        ArgumentNullException.ThrowIfNull(workflowId, nameof(workflowId));
        ArgumentNullException.ThrowIfNull(datatypeIds, nameof(datatypeIds));

        // Materialized once so the length test and the later call do not enumerate the source
        // twice. An array argument is reused without copying.
        var enumerable = datatypeIds as DatatypeId[] ?? datatypeIds.ToArray();
        if (enumerable.Length > 0)
        {
            _log?.Trace($"{nameof(GetDatatypeItemsHelperAsync)}: Getting the overall status of the workflow {workflowId}.",
                        sourceFilePath: ProjectSourcePath.Value);
            var overallStatus = await GetStatusAsync(clientAppId, workflowId, cancellationToken).ConfigureAwait(false);
            // Only terminal failure states are rejected here. Running or pending workflows pass
            // and return whatever rows are saved so far. This check runs only when specific
            // datatypes were asked for; the request for all data in the else branch skips it.
            if (overallStatus is WorkflowCanceledStatus or WorkflowFailedStatus or WorkflowUnknownStatus)
            {
                var message = $"The workflow '{workflowId}' ended with '{overallStatus}' status. This data cannot be retrieved.";
                _log?.Error(message, sourceFilePath: ProjectSourcePath.Value);
                throw new WorkflowFailedException(message);
            }

            _log?.Trace($"{nameof(GetDatatypeItemsHelperAsync)}: Retrieving data for datatypes [{string.Join(", ", enumerable)}] from di storage... retry later.",
                        sourceFilePath: ProjectSourcePath.Value);
            var workflowContext = await _dataManager.GetWorkflowContextByClientAppIdAndWorkflowIdAsync(clientAppId, workflowId, cancellationToken).ConfigureAwait(false);
            if (workflowContext == null)
            {
                var message = $"Trying to get data for nonexistent workflow {workflowId}";
                _log?.Error(message, sourceFilePath: ProjectSourcePath.Value);
                throw new DtpException(message); // Shouldn't happen.
            }
            // The row id is assumed to be set on any context the store returns.
            datatypeRowIdAndExceptionList = getDatatypeRowIdAndExceptionWithDatatypesFunc(workflowContext.RowId!.Value, enumerable, cancellationToken);
        }
        else
        {
            _log?.Trace($"{nameof(GetDatatypeItemsHelperAsync)}: Retrieving all data for workflow {workflowId} from di storage... retry later.",
                        sourceFilePath: ProjectSourcePath.Value);
            var workflowContext = await _dataManager.GetWorkflowContextByClientAppIdAndWorkflowIdAsync(clientAppId, workflowId, cancellationToken).ConfigureAwait(false);
            if (workflowContext == null)
            {
                var message = $"Trying to get data for nonexistent workflow {workflowId}";
                _log?.Error(message, sourceFilePath: ProjectSourcePath.Value);
                throw new DtpException(message); // Shouldn't happen.
            }
            datatypeRowIdAndExceptionList = getDatatypeRowIdAndExceptionWithoutDatatypesFunc(workflowContext.RowId!.Value, cancellationToken);
        }

        await foreach (var (datatypeId, rowId, exception) in datatypeRowIdAndExceptionList.WithCancellation(cancellationToken).ConfigureAwait(false))
        {
            // A LocalDataException drops the datatype with no result at all, while any other
            // exception still yields an entry carrying the fault. This check has to stay ahead of
            // the general exception branch, or local data failures would surface as error results.
            if ((exception != null) && (exception is LocalDataException))
            {
                _log?.Trace($"{nameof(GetDatatypeItemsHelperAsync)}: Skipping datatype {datatypeId} because there was a LocalDataException.",
                            sourceFilePath: ProjectSourcePath.Value);
                continue;
            }

            if (exception != null)
            {
                _log?.Error($"{nameof(GetDatatypeItemsHelperAsync)}: Skipping job {(rowId == null ? "NULL" : rowId.ToString())} because it failed with exception {exception.InnerException}.",
                            sourceFilePath: ProjectSourcePath.Value);
                var datatypeMetadata = await _dataManager.GetDatatypeMetadataForClientAsync(datatypeId, cancellationToken).ConfigureAwait(false);
                // The error entry has no item (default), so the metadata is looked up only to give
                // it a readable name. The null-forgiving operator assumes metadata exists for
                // every datatype id the storage reports.
                yield return new WorkflowResult<T>(datatypeMetadata!.Name, datatypeId, default)
                {
                    Error = exception.ToDtpFault(),
                };

                continue;
            }

            _log?.Trace($"{nameof(GetDatatypeItemsHelperAsync)}: Found saved data for datatype {datatypeId} - attempting to retrieve saved data.",
                        sourceFilePath: ProjectSourcePath.Value);
            // Reaching here means the exception is null, and the row id is taken to be present in
            // that case. Each saved row is fetched with its own call, and one row may yield
            // several items or none.
            await foreach (var (_, item) in retrieveSavedDataFunc(clientAppId, new[] { rowId!.Value }, cancellationToken).WithCancellation(cancellationToken).ConfigureAwait(false))
            {

                // Name and id come from the item's own metadata, not from the datatypeId in the
                // tuple above.
                yield return new WorkflowResult<T>(item.MetaData.Name, item.MetaData.DatatypeId, item);
            }
        }
    }


    /// <summary>
    /// Ensures workflow is complete for specified <see cref="WorkflowRecord"/>.
    /// </summary>
    /// <param name="workflowRecord"><see cref="WorkflowRecord"/> to check status of.</param>
    private void EnsureWorkflowIsComplete(WorkflowRecord workflowRecord)
    {
        // Statuses not listed here, such as a finished workflow, fall through without throwing;
        // that is the only way this method lets the caller continue. Unknown is treated as failed,
        // and cancellation has its own exception type.
        switch (workflowRecord.Status)
        {
            case WorkflowCanceledStatus:
                throw new WorkflowCanceledException($"Workflow {workflowRecord.WorkflowId} was canceled. No data results will be available.");
            case WorkflowRunningStatus:
            case WorkflowPendingStatus:
            case WorkflowConfiguringStatus:
            case WorkflowRetrieveStatus:
                throw new WorkflowIncompleteException($"Workflow {workflowRecord.WorkflowId} is not yet complete.");
            case WorkflowFailedStatus:
            case WorkflowUnknownStatus:
                throw new WorkflowFailedException($"Workflow {workflowRecord.WorkflowId} failed to complete. No data results will be available.");
        }
    }

    /// <summary>
    /// Updates the workflow status and notifies the client asynchronously.
    /// </summary>
    private async Task UpdateWorkflowStatusAndNotifyClientAsync(ClientAppId clientAppId,
                                                                WorkflowId workflowId,
                                                                WorkflowStatus workflowStatus,
                                                                CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        // Missing arguments end the call silently: no status is cached, stored or sent.
        if (workflowStatus == null)
        {
            return;
        }

        if (clientAppId == null)
        {
            return;
        }

        if (workflowId == null)
        {
            return;
        }

        // The in-memory status is replaced before the store write, so if the write below throws,
        // the cache already holds the new status.
        _workflowIdToCurrentWorkflowStatusDictionary.AddOrUpdate(workflowId, workflowStatus, (_, _) => workflowStatus);

        await _dataManager.SetWorkflowStatusAsync(workflowId: workflowId, workflowStatus: workflowStatus, ct).ConfigureAwait(false);

        // A notification needs both a registered observer for the client and a subscription to
        // this exact workflow. Otherwise the status is stored, but nothing is sent or recorded as
        // missed.
        if (!_clientAppIdToWorkflowStatusObserverDictionary.TryGetValue(clientAppId, out var observer))
        {
            _log?.Trace($@"Client {clientAppId} has not been registered for workflow notifications. Skipping notification.");
        }
        else if (!_workflowSubscriptions.TryGetValue(clientAppId, out var value) || !value.Contains(workflowId))
        {
            _log?.Trace(@$"Client {clientAppId} has not subscribed to workflow {workflowId}. Skipping notification.");
        }
        else
        {
            // Any exception from the observer is absorbed here. Only the client and workflow ids
            // are saved for later delivery, not the status itself. A failure in that save
            // propagates to the caller.
            try
            {
                observer.OnNext(new WorkflowStatusChangeEventArgs(workflowId: workflowId, status: workflowStatus));
                _log?.Info($@"Notified client {clientAppId} of workflow {workflowId} status {workflowStatus}.");
            }
            catch (Exception e)
            {
                _log?.Trace($@"Failed to notify client {clientAppId} of workflow {workflowId} status {workflowStatus}.");
                _log?.Info($@"Saving the event to DB, to be propagated later to the client {clientAppId} for the workflow {workflowId} and status {workflowStatus}. Exception: {e}");
                await _dataManager.SaveWorkflowMissedNotificationAsync(clientAppId: clientAppId, workflowId: workflowId, ct).ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// Initializes the dictionary.
    /// </summary>
    private static void InitAllCollectionDatatypeIdToTypeDictionary()
    {
        // The Any() check makes the call idempotent: once the map holds entries, later calls
        // return without rescanning. Before the first call, every lookup returns false.
        lock (_collectionDatatypeIdToTypeMap)
        {
            if (_collectionDatatypeIdToTypeMap.Any())
            {
                return;
            }
            var datatypeTypes = DatatypeIdMapper.GetCollectionDatatypes();
            foreach (var type in datatypeTypes)
            {
                var datatypeId = DatatypeIdMapper.GetDatatypeId(type);
                // TryAdd fails when two types map to the same id. Initialization then stops with a
                // DtpException instead of letting one type replace the other.
                if (!_collectionDatatypeIdToTypeMap.TryAdd(datatypeId, type))
                {
                    throw new DtpException($"Datatype id [{datatypeId}] of {type.Name} is duplicated");
                }
            }
        }

        return;
    }

    /// <summary>
    /// Initializes the dictionary.
    /// </summary>
    private static void InitAllAlertDatatypeIdToTypeDictionary()
    {
        lock (_alertDatatypeIdToTypeMap)
        {
            if (_alertDatatypeIdToTypeMap.Any())
            {
                return;
            }
            var datatypeTypes = DatatypeIdMapper.GetAlertDatatypes();
            foreach (var type in datatypeTypes)
            {
                var datatypeId = DatatypeIdMapper.GetDatatypeId(type);
                if (!_alertDatatypeIdToTypeMap.TryAdd(datatypeId, type))
                {
                    throw new DtpException($"Datatype id [{datatypeId}] of {type.Name} is duplicated");
                }
            }
        }
    }

    /// <summary>
    /// Initializes the dictionary.
    /// </summary>
    private static void InitAllAnalysisDatatypeIdToTypeDictionary()
    {
        lock (_analyticDatatypeIdToTypeMap)
        {
            if (_analyticDatatypeIdToTypeMap.Any())
            {
                return;
            }
            var datatypeTypes = DatatypeIdMapper.GetAnalysisDatatypes();
            foreach (var type in datatypeTypes)
            {
                var datatypeId = DatatypeIdMapper.GetDatatypeId(type);
                if (!_analyticDatatypeIdToTypeMap.TryAdd(datatypeId, type))
                {
                    throw new DtpException($"Datatype id [{datatypeId}] of {type.Name} is duplicated");
                }
            }
        }
    }

    /// <summary>
    /// Attempts to retrieve the collection <see cref="Type"/> corresponding to the given <see cref="DatatypeId"/>.
    /// </summary>
    /// <param name="datatypeId">The datatype identifier.</param>
    /// <param name="type">When this method returns, contains the type of the collection datatype if found; otherwise, null.</param>
    /// <returns>
    /// <c>true</c> if a matching collection datatype type is found; otherwise, <c>false</c>.
    /// </returns>
    /// <exception cref="ArgumentNullException"><paramref name="datatypeId"/> is <c>null</c>.</exception>
    private static bool GetCollectionDatatypeByDatatypeId(DatatypeId datatypeId, out Type? type)
    {
        // Locked even for reads because an Init call may be adding entries at the same time.
        lock (_collectionDatatypeIdToTypeMap)
        {
            return _collectionDatatypeIdToTypeMap.TryGetValue(datatypeId, out type);
        }
    }

    /// <summary>
    /// Attempts to retrieve the alert <see cref="Type"/> corresponding to the given <see cref="DatatypeId"/>.
    /// </summary>
    /// <param name="datatypeId">The datatype identifier.</param>
    /// <param name="type">When this method returns, contains the type of the alert datatype if found; otherwise, null.</param>
    /// <returns>
    /// <c>true</c> if a matching alert datatype type is found; otherwise, <c>false</c>.
    /// </returns>
    /// <exception cref="ArgumentNullException"><paramref name="datatypeId"/> is <c>null</c>.</exception>
    private static bool GetAlertDatatypeByDatatypeId(DatatypeId datatypeId, out Type? type)
    {
        lock (_alertDatatypeIdToTypeMap)
        {
            return _alertDatatypeIdToTypeMap.TryGetValue(datatypeId, out type);
        }
    }

    /// <summary>
    /// Attempts to retrieve the analysis <see cref="Type"/> corresponding to the given <see cref="DatatypeId"/>.
    /// </summary>
    /// <param name="datatypeId">The datatype identifier.</param>
    /// <param name="type">When this method returns, contains the type of the analysis datatype if found; otherwise, null.</param>
    /// <returns>
    /// <c>true</c> if a matching analysis datatype type is found; otherwise, <c>false</c>.
    /// </returns>
    /// <exception cref="ArgumentNullException"><paramref name="datatypeId"/> is <c>null</c>.</exception>
    private static bool GetAnalysisDatatypeByDatatypeId(DatatypeId datatypeId, out Type? type)
    {
        lock (_analyticDatatypeIdToTypeMap)
        {
            return _analyticDatatypeIdToTypeMap.TryGetValue(datatypeId, out type);
        }
    }

    #endregion



    #region Dispose implementations


    /// <summary>
    /// <see cref="Unsubscriber"/> class that implements the <see cref="IDisposable"/> interface and allows
    /// the caller to unsubscribe from workflow status notifications.
    /// </summary>
    private class Unsubscriber : IDisposable
    {
        /// <summary>
        /// Dictionary containing client application IDs and their corresponding observers.
        /// </summary>
        private readonly ConcurrentDictionary<ClientAppId,
            IObserver<WorkflowStatusChangeEventArgs>> _observers;

        /// <summary>
        /// Observer instance implementing the <see cref="IObserver{T}"/> interface for receiving workflow status change notifications.
        /// </summary>
        private readonly IObserver<WorkflowStatusChangeEventArgs> _observer;

        /// <summary>
        /// Logging instance implementing the <see cref="IDtpLog"/> interface for logging informational messages and errors.
        /// </summary>
        private readonly IDtpLog? _log;

        /// <summary>
        /// The client application identifier associated with the observer for workflow status change notifications.
        /// </summary>
        private readonly ClientAppId _clientAppId;

        /// <summary>
        /// Initializes a new instance of the <see cref="Unsubscriber"/> class.
        /// </summary>
        /// <param name="clientAppId">The client application identifier.</param>
        /// <param name="observers">The ConcurrentDictionary containing client application IDs and their corresponding observers.</param>
        /// <param name="observer">The observer instance implementing the <see cref="IObserver{T}"/> interface for receiving workflow status change notifications.</param>
        /// <param name="log">The logging instance implementing the <see cref="IDtpLog"/> interface for logging informational messages and errors.</param>
        public Unsubscriber(ClientAppId clientAppId,
                            ConcurrentDictionary<ClientAppId, IObserver<WorkflowStatusChangeEventArgs>> observers,
                            IObserver<WorkflowStatusChangeEventArgs> observer,
                            IDtpLog? log)
        {
            // Store the observers, observer, logging instance, and client application identifier
            _observers = observers;
            _observer = observer;
            _log = log;
            // Only the client id is used for removal. Dispose removes whichever observer is stored
            // under that id when it runs. A second Dispose only attempts to remove a key that is
            // already gone.
            _clientAppId = clientAppId;
        }

        /// <summary>
        /// Disposes the resources used by the Unsubscriber.
        /// </summary>
        public void Dispose()
        {
            // Check if an observer is specified for unsubscription
            if (_observer != null)
            {
                // Log the removal of the workflow observer for a specific client
                _log?.Info($@"Removing and workflow observer for client {_clientAppId}.");

                // Remove the observer from the dictionary
                _observers.Remove(_clientAppId, out _);
            }
        }
    }


    /// <summary>
    /// Represents a task that can be canceled.
    /// </summary>
    private class CancellableTask : IDisposable
    {
        /// <summary>
        /// CancellationTokenSource used to cancel the task.
        /// </summary>
        private readonly CancellationTokenSource _cts;

        /// <summary>
        /// The task that can be canceled.
        /// </summary>
        private readonly Task _task;

        /// <summary>
        /// Initializes a new instance of the <see cref="CancellableTask"/> class.
        /// </summary>
        /// <param name="action">The action to be executed by the task.</param>
        public CancellableTask(Action<CancellationToken> action)
        {
            // Initialize the CancellationTokenSource
            _cts = new CancellationTokenSource();

            // Create the task, passing the cancellation token
            _task = new Task(() => action(_cts.Token), _cts.Token);
        }

        /// <summary>
        /// Starts the task.
        /// </summary>
        public void Start()
        {
            // Start the task if it has not already been started, otherwise throw an exception.
            if (_task.Status == TaskStatus.Created)
            {
                // The task is created cold in the constructor, so nothing runs until this call. A
                // second Start, or a Start after the task has left the Created state, throws.
                _task.Start();
            }
            else
            {
                throw new InvalidOperationException("Task is already started.");
            }
        }

        /// <summary>
        /// Requests cancellation of the task.
        /// </summary>
        public void Cancel()
        {
            // This only signals the token. The action has to observe the token, and the task keeps
            // running until it does.
            if (!_cts.IsCancellationRequested)
            {
                _cts.Cancel();
            }
        }

        /// <summary>
        /// Waits for the task to complete.
        /// </summary>
        /// <returns>Task representing the asynchronous operation.</returns>
        public async Task WaitForCompletionAsync()
        {
            // This method never throws. Every failure is written to the console and swallowed, so
            // callers cannot tell a clean finish from a failure here.
            try
            {
                // An action that throws OperationCanceledException for this token ends the task as
                // Canceled. Await then surfaces TaskCanceledException, which the first handler
                // catches.
                await _task.ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                Console.WriteLine("Task was canceled.");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Task encountered an exception: {ex.Message}");
            }
        }

        /// <summary>
        /// Gets the status of the task.
        /// </summary>
        public TaskStatus Status => _task.Status;

        /// <summary>
        /// Gets a value indicating whether the <see cref="CancellableTask"/> is disposed.
        /// </summary>
        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Disposes the resources used by the CancellableTask.
        /// </summary>
        /// <param name="disposing">Indicates whether the method is called from the Dispose method.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (IsDisposed)
            {
                return;
            }

            if (disposing)
            {
                // Dispose managed resources
                _cts.Cancel();
                // Task.Dispose throws InvalidOperationException unless the task has reached a
                // final state, so the task must have finished before this runs.
                _task.Dispose();
            }
        }

        /// <summary>
        /// Implements the Dispose method.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }


    /// <summary>
    /// Gets a value indicating whether the resources used by the WorkflowManager have been disposed.
    /// </summary>
    public bool IsDisposed { get; private set; }

    /// <summary>
    /// Disposes the resources used by the WorkflowManager.
    /// </summary>
    /// <param name="disposing">Indicates whether managed resources should be disposed.</param>
    protected virtual void Dispose(bool disposing)
    {
        // A second call returns early only after a disposing call has finished, because the flag
        // is set at the end of that branch.
        if (IsDisposed)
        {
            return;
        }

        if (disposing)
        {
            // Cancel and dispose the cancellation token source
            _tokenSource.Cancel();
            // The shared token source is canceled before the tasks are waited on, so work that
            // observes it can stop while the loop below blocks.
            _tokenSource.Dispose();

            // Clear client app ID to definitions dictionary
            _clientAppIdToDefinitionsDictionary.Clear();

            // Cancel and wait for completion of all workflow tasks
            foreach (var task in _workflowIdToTask.Values)
            {
                task.Cancel();
                // This blocks the disposing thread until each task ends, one task after another.
                // WaitForCompletionAsync swallows exceptions, so one failing task does not stop
                // the rest from being canceled and awaited.
                task.WaitForCompletionAsync().GetAwaiter().GetResult();
            }

            // Clear workflow ID to task dictionary
            _workflowIdToTask.Clear();

            // Unsubscribe from the PluginsStarted event
            ((IPluginManagerExposer)_agent).PluginManager.PluginsStarted -= PluginsStarted;

            // Set the IsDisposed flag to true
            IsDisposed = true;
        }
    }

    #region IDispose implementations

    /// <summary>
    /// Releases the resources used by the WorkflowManager.
    /// </summary>
    public void Dispose()
    {
        // Dispose managed and unmanaged resources
        Dispose(true);

        // Suppress finalization to optimize performance
        GC.SuppressFinalize(this);
    }

    #endregion

    #endregion
}
