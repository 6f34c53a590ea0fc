/*
 * Answers a client's queries about stored workflows. It fetches a record with an ownership check
 * and decides whether a workflow is still active. It builds a transmission data unit for a named
 * schedule, streams the collected, analysed and alert datatypes, reports per-schedule transmission
 * statuses and triggers on-demand schedules. Most public methods first link the caller's token
 * with the shared _tokenSource so that either side can cancel, and some of them then wait in
 * WaitForInitialization before touching data. Records come from _dataManager, their stored JSON is
 * reparsed through _workflowLoader to reach the transmission schedules, and _transmissionHelper
 * does the transmission-side work. Item retrieval runs through RetrieveDatatypesAsync and reports
 * failures as WorkflowResult values instead of throwing.
 */
using System;
using System.Buffers;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Interfaces;
using Torritix.Client.Framework.Security;
using Torritix.DTM.ConfigurationManager.Interfaces;
using Torritix.DTM.Workflow.Interfaces;
using Torritix.DTM.Workflow.Loading;
using Torritix.TechHub.Analytics.Interfaces;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.PluginInterfaces.Analytics;
using Torritix.TechHub.Common.PluginInterfaces.Instrumentation;
using Torritix.TechHub.Common.PluginInterfaces;
using Torritix.TechHub.Common.PluginInterfaces.Transmission;
using Torritix.TechHub.Instrumentation.Interfaces;
using Torritix.TechHub.Metadata;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;
using Torritix.TechHub.Sdk.Common.Utilities;
using Torritix.TechHub.Sdk.Common.Utilities.Extensions;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using TransmissionStatus = Torritix.TechHub.Common.PluginInterfaces.Transmission.TransmissionStatus;

namespace Torritix.DTM.Workflow
{
    public partial class WorkflowManager : IAgentPlugin, IFrameworkPlugin, IWorkflowManager, IInitializationNotificationSupport, IDisposable
    {
        #region WorkflowCRUD
        /// <summary>
        /// Returns the stored record only when it exists and belongs to clientAppId; either failure
        /// raises WorkflowException, so a caller never receives null.
        /// </summary>
        public async Task<WorkflowRecord> RetrieveWorkflowAsync(ClientAppId clientAppId, WorkflowId workflowId, CancellationToken cancellationToken)
        {
            // The using scope keeps the trace open until the method returns or throws.
            using var _ = _debugEx!.TraceEntryAndExit();
            // Linking with the manager's _tokenSource lets a shutdown of the manager cancel this
            // call as well as the caller's own token; the linked source is disposed when the
            // method ends.
            using var cts = _tokenSource.LinkToken(cancellationToken);
            var cancelToken = cts.Token;
            cancelToken.ThrowIfCancellationRequested();
            // Called without await, so the wait for initialization happens synchronously on the
            // calling thread before the data manager is queried.
            WaitForInitialization(cancelToken);
            var workflowRecord = await _dataManager!.GetWorkflowAsync(workflowId, cancelToken).ConfigureAwait(false);
            if (workflowRecord == null)
            {
                throw new WorkflowException($"Workflow {workflowId} does not exist");
            }

            // The ownership check comes after the lookup, so another client's workflow gets a
            // different message from a missing one.
            if (workflowRecord.ClientAppId != clientAppId)
            {
                throw new WorkflowException($"Workflow {workflowId} does not belong to client {clientAppId}");
            }

            return workflowRecord;
        }
        
        /// <summary>
        ///    Checks to see if a workflow is active given the client and the workflow definition.
        /// </summary>
        /// <returns>bool</returns>
        public async Task<bool> IsWorkflowActiveAsync(ClientAppId clientAppId,
                                                    string workflowJson,
                                                    CancellationToken cancellationToken)
        {
            using var cts = _tokenSource.LinkToken(cancellationToken);
            var cancelToken = cts.Token;
            cancelToken.ThrowIfCancellationRequested();
            WaitForInitialization(cancelToken);

            try
            {
                // A client with an entry in _clientAppIdToDefinitionsDictionary gets true at once,
                // before workflowJson is parsed; the JSON is only examined for clients without
                // such an entry.
                if (_clientAppIdToDefinitionsDictionary.ContainsKey(clientAppId))
                {
                    return true;
                }

                // Parsing yields the workflow id and version used for the history lookup; JSON
                // that fails to load or lacks these header fields lands in the catch and gives
                // false.
                var workflow = _workflowLoader.Load(workflowJson, DateTimeOffset.Now);
                var workflowId = new WorkflowId(workflow.Telemetry.Header.ClientWorkflowId.ToString());
                var version = workflow.Telemetry.Header.Version;

                // Exceptions from the history lookup are caught below as well, so inside this try
                // every failure becomes false rather than an exception.
                return await HasActiveWorkflowRecordAsync(clientAppId, workflowId, version, cancelToken);
            }
            catch (Exception ex)
            {
                // Cancellation raised inside the try is caught here too and reported as false,
                // logged at Info level; only cancellation or a wait failure before the try reaches
                // the caller.
                _log!.Info(ex, "Error parsing workflow json");
                return false;
            }
        }

        /// <summary>
        /// Streams the client's history for this workflow id and version and returns true at the
        /// first record whose status is not terminal, which also stops the enumeration. For
        /// example, a history of Completed then Running gives true on the second record; an empty
        /// history, or one holding only Failed and Canceled records, gives false.
        /// </summary>
        private async Task<bool> HasActiveWorkflowRecordAsync(ClientAppId clientAppId,
                                                        WorkflowId workflowId,
                                                        string version,
                                                        CancellationToken ct)
        {
            await foreach (var workflowRecord in _dataManager!.RetrieveClientWorkflowHistoryAsync(clientAppId, workflowId, version, ct).ConfigureAwait(false))
            {
                // One log line is written for each record examined, up to and including the first
                // active one.
                _log!.Info($"Workflow {workflowRecord.WorkflowId} has status {workflowRecord.Status}");
                if (!IsWorkflowInTerminalState(workflowRecord.Status))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The is patterns match by type, so these four status types and any subclasses of them
        /// count as terminal; every other status counts as active.
        /// </summary>
        private bool IsWorkflowInTerminalState(WorkflowStatus workflowStatus)
        {
            return workflowStatus is WorkflowFailedStatus or WorkflowFailedTransmissionStatus or WorkflowCanceledStatus or WorkflowCompletedStatus;
        }

        #endregion
        /// <summary>
        /// Creates a TransmissionDataUnit (TDU) for the specified workflow transmission schedule request.
        /// </summary>
        /// <returns>A task that resolves to the created TransmissionDataUnit.</returns>
        /// <exception cref="WorkflowException">Thrown when the workflow or schedule is not found.</exception>
        public async Task<Torritix.TechHub.Common.TransmissionDataUnit> GetTduForTransmissionScheduleAsync(
            TransmissionScheduleRequest transmissionScheduleRequest,
            HashSet<ClientAppId> supplementalClientAppIds,
            CancellationToken cancellationToken)
        {
            using var cts = _tokenSource.LinkToken(cancellationToken);
            var ct = cts.Token;
            ct.ThrowIfCancellationRequested();
            WaitForInitialization(ct);
            var workflowId = transmissionScheduleRequest.WorkflowId;
            // A missing workflow throws here, before any schedule or item work starts.
            var workflowRecord = await _dataManager!.GetWorkflowAsync(workflowId, ct).ConfigureAwait(false);
            if (workflowRecord == null)
            {
                throw new WorkflowException($"Workflow {workflowId} does not exist");
            }

            // The record's stored JSON is reparsed on every call to reach its transmission
            // schedules.
            var workflow = _workflowLoader.Load(workflowRecord.Json, DateTime.UtcNow);
            // The request's TargetDate is used when set; otherwise the DateTime part of the
            // record's CreationTime is taken, which must then have a value or .Value throws
            // InvalidOperationException.
            var targetDate = transmissionScheduleRequest.TargetDate.HasValue
                ? transmissionScheduleRequest.TargetDate
                : workflowRecord.CreationTime.Value.DateTime;
            var scheduleName = transmissionScheduleRequest.ScheduleName;
            var clientInformation = transmissionScheduleRequest.ClientInformation;
            // A null metadata map is replaced by an empty dictionary, so the preparation step
            // always receives a map.
            var customPayloadMetadata = transmissionScheduleRequest.CustomPayloadMetadata ?? new Dictionary<string, string>();
            // TryGetValue leaves schedule null when the name is absent, and the check below turns
            // that into a WorkflowException.
            workflow.Telemetry.Transmission.Schedules.TryGetValue(scheduleName, out var schedule);
            if (schedule == null)
            {
                throw new WorkflowException($"Schedule {scheduleName} does not exist in the workflow {transmissionScheduleRequest.WorkflowId} transmission schedule");
            }
            // Item gathering sits outside the try, so its exceptions reach the caller, while only
            // failures of the preparation step below are turned into a null result.
            var (collections, analyses, alerts) = await GetItemsForTransmissionAsync(
                clientInformation.ClientAppId, workflowRecord,
                schedule, ct);
            try
            {
                // The schedule's priority and transmission option are mapped to transmission enums
                // for the TDU configuration, and its AppMetadata is copied into a new dictionary
                // for the call.
                return await _transmissionHelper.PrepareTransmissionDataUnitAsync(
                    clientInformation,
                    supplementalClientAppIds,
                    TransmissionHelper.CreateTduConfiguration(
                        schedule.SchemaId, TransmissionEnumMapper.ToPriority(schedule.Priority),
                        TransmissionEnumMapper.ToTransmissionOptions(schedule.TransmissionOption)),
                    collections,
                    analyses,
                    alerts,
                    targetDate.Value,
                    schedule.AppMetadata.ToDictionary(x => x.Key, x => x.Value),
                    customPayloadMetadata,
                    transmissionScheduleRequest.TransmissionId,
                    ct).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, and the caller learns of the failure from
                // the null return rather than from an exception.
                _log?.Error("GetTduForTransmissionScheduleAsync:Error while preparing TDU " +
                           $"Occurring exception: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Retrieves an asynchronous enumerable of collection datatype IDs that can be retrieved 
        /// from the specified workflow transmission.
        /// </summary>
        public async IAsyncEnumerable<DatatypeId> GetCollectionDatatypeIdsAsync(
            ClientAppId clientAppId, 
            WorkflowId workflowId,
            [EnumeratorCancellation] CancellationToken cancellationToken)
        {
            using var cTokenSrc = _tokenSource.LinkToken(cancellationToken);
            // The ids come from the workflow's transmission records through a fresh
            // TransmissionRecordsContext. As an async iterator, the method runs this lookup when
            // enumeration starts, not when it is called.
            var collectionIds = TransmissionHelper.GetExistingCollectionDatatypeIdListForWorkflowId(new TransmissionRecordsContext(_log), workflowId);
            foreach (var collectionId in collectionIds)
            {
                // Cancellation is checked before each id, so a cancelled enumeration stops between
                // ids.
                cancellationToken.ThrowIfCancellationRequested();
                yield return collectionId;
            }
        }

        /// <summary>
        /// Retrieves the collection datatype items that were collected as a result of a workflow.
        /// </summary>
        public async IAsyncEnumerable<WorkflowResult<ICollectionDatatypeItem>> GetCollectionDatatypeItemsAsync(
            ClientAppId clientAppId, 
            WorkflowId workflowId,
            IEnumerable<DatatypeId> ids,
            [EnumeratorCancellation] CancellationToken cancellationToken)
        {
            using var cTokenSrc = _tokenSource.LinkToken(cancellationToken);
            var cancelToken = cTokenSrc.Token;
            cancelToken.ThrowIfCancellationRequested();
            // Items already yielded stay with the caller. An exception ends the stream with a
            // single failure result instead of propagating.
            // A yield may not stand in a try block with a catch clause, so the results are gathered first.
            var results = new List<WorkflowResult<ICollectionDatatypeItem>>();
            try
            {
                // Collection items come from the instrumentation plugin through
                // RetrieveDatatypesAsync, limited to ids, with the helper's collection retriever
                // passed in as the fetch step.
                await foreach (var item in RetrieveDatatypesAsync(clientAppId, workflowId, DtpPluginIds.InstrumentationId, ids, _transmissionHelper.RetrieveCollectionDatatypeItemsAsync, cancelToken)
                                   .ConfigureAwait(false))
                {
                    results.Add(WorkflowResult<ICollectionDatatypeItem>.ToSuccessResult(item));
                }
            }
            catch (Exception ex)
            {
                // A NotPartOfBatchExecutionException still produces a failure result but is not
                // logged as an error.
                if (ex is not NotPartOfBatchExecutionException)
                {
                    _log?.Error(ex, "Exception while retrieving instrumentation datatypes");
                }

                // The failure result is appended after any successes gathered before the
                // exception, so a consumer sees those successes first and at most one failure
                // last.
                results.Add(WorkflowResult<ICollectionDatatypeItem>.ToFailureResult(ex, workflowId, clientAppId));
            }

            // Nothing is yielded until retrieval has finished, so every result is held in memory
            // and the first one arrives only after the last has been fetched.
            foreach (var result in results)
            {
                yield return result;
            }
        }

        /// <summary>
        /// Retrieves all collection datatype items that were collected as a result of a workflow.
        /// </summary>
        public async IAsyncEnumerable<WorkflowResult<ICollectionDatatypeItem>> GetCollectionDatatypeItemsAsync(
            ClientAppId clientAppId,
            WorkflowId workflowId,
            [EnumeratorCancellation] CancellationToken cancellationToken)
        {
            using var cTokenSrc = _tokenSource.LinkToken(cancellationToken);
            var cancelToken = cTokenSrc.Token;
            cancelToken.ThrowIfCancellationRequested();
            // A yield may not stand in a try block with a catch clause, so the results are gathered first.
            var results = new List<WorkflowResult<ICollectionDatatypeItem>>();
            try
            {
                // Without an id list, RetrieveDatatypesAsync is asked for every collection item of
                // the workflow.
                await foreach (var item in RetrieveDatatypesAsync(clientAppId, workflowId, DtpPluginIds.InstrumentationId, _transmissionHelper.RetrieveCollectionDatatypeItemsAsync, cancelToken)
                                   .ConfigureAwait(false))
                {
                    results.Add(WorkflowResult<ICollectionDatatypeItem>.ToSuccessResult(item));
                }
            }
            catch (Exception ex)
            {
                // In this overload every exception, NotPartOfBatchExecutionException included, is
                // logged before it becomes the failure result.
                _log?.Error(ex, "Exception while retrieving instrumentation datatypes");
                results.Add(WorkflowResult<ICollectionDatatypeItem>.ToFailureResult(ex, workflowId, clientAppId));
            }

            foreach (var result in results)
            {
                yield return result;
            }
        }

        /// <summary>
        /// Retrieves an asynchronous enumerable of analysis datatype IDs that can be retrieved 
        /// from a specified workflow transmission.
        /// </summary>
        public async IAsyncEnumerable<DatatypeId> GetAnalysisDatatypeIdsAsync(ClientAppId clientAppId, WorkflowId workflowId,
            [EnumeratorCancellation] CancellationToken cancellationToken)
        {
            using var cTokenSrc = _tokenSource.LinkToken(cancellationToken);
            // Analysis ids are read from the workflow's transmission records in the same way as
            // collection ids, with a check for cancellation before each one.
            var analysisIds = TransmissionHelper.GetExistingAnalysisDatatypeIdListForWorkflowId(new TransmissionRecordsContext(_log), workflowId);
            foreach (var analysisId in analysisIds)
            {
                cancellationToken.ThrowIfCancellationRequested();
                yield return analysisId;
            }
        }

        /// <summary>
        /// Retrieves the analysis datatype items that were collected as a result of a workflow.
        /// </summary>
        public async IAsyncEnumerable<WorkflowResult<IAnalysisDatatypeItem>> GetAnalysisDatatypeItemsAsync(
            ClientAppId clientAppId,
            WorkflowId workflowId,
            IEnumerable<DatatypeId> ids,
            [EnumeratorCancellation] CancellationToken cancellationToken)
        {
            using var cTokenSrc = _tokenSource.LinkToken(cancellationToken);
            var cancelToken = cTokenSrc.Token;
            cancelToken.ThrowIfCancellationRequested();
            // A yield may not stand in a try block with a catch clause, so the results are gathered first.
            var results = new List<WorkflowResult<IAnalysisDatatypeItem>>();
            try
            {
                // Analysis items come from the analytics plugin id with the helper's analysis
                // retriever; successes are buffered, and a failure ends the list as in the
                // collection overloads.
                await foreach (var item in RetrieveDatatypesAsync(clientAppId, workflowId, DtpPluginIds.AnalyticsId, ids, _transmissionHelper.RetrieveAnalysisDatatypeItemsAsync, cancelToken)
                                   .ConfigureAwait(false))
                {
                    results.Add(WorkflowResult<IAnalysisDatatypeItem>.ToSuccessResult(item));
                }

            }
            catch (Exception ex)
            {
                _log?.Error(ex, "Exception while retrieving analytics datatypes");
                results.Add(WorkflowResult<IAnalysisDatatypeItem>.ToFailureResult(ex, workflowId, clientAppId));
            }

            foreach (var result in results)
            {
                yield return result;
            }
        }
        
        /// <summary>
        /// Retrieves all analysis datatype items that were collected as a result of a workflow.
        /// </summary>
        public async IAsyncEnumerable<WorkflowResult<IAnalysisDatatypeItem>> GetAnalysisDatatypeItemsAsync(
                   ClientAppId clientAppId,
                   WorkflowId workflowId,
                   [EnumeratorCancellation] CancellationToken cancellationToken)
        {
            using var cTokenSrc = _tokenSource.LinkToken(cancellationToken);
            var cancelToken = cTokenSrc.Token;
            cancelToken.ThrowIfCancellationRequested();
            // A yield may not stand in a try block with a catch clause, so the results are gathered first.
            var results = new List<WorkflowResult<IAnalysisDatatypeItem>>();
            try
            {
                // Every analysis item of the workflow is requested, and any exception becomes a
                // single trailing failure result after the successes gathered so far.
                await foreach (var item in RetrieveDatatypesAsync(clientAppId, workflowId, DtpPluginIds.AnalyticsId, _transmissionHelper.RetrieveAnalysisDatatypeItemsAsync, cancelToken)
                                   .ConfigureAwait(false))
                {
                    results.Add(WorkflowResult<IAnalysisDatatypeItem>.ToSuccessResult(item));
                }
            }
            catch (Exception ex)
            {
                _log?.Error(ex, "Exception while retrieving analytics datatypes");
                results.Add(WorkflowResult<IAnalysisDatatypeItem>.ToFailureResult(ex, workflowId, clientAppId));
            }

            foreach (var result in results)
            {
                yield return result;
            }
        }

        /// <summary>
        /// Retrieves an asynchronous enumerable of alert datatype IDs that can be retrieved 
        /// from a specified workflow transmission.
        /// </summary>
        public async IAsyncEnumerable<DatatypeId> GetAlertDatatypeIdsAsync(ClientAppId clientAppId, WorkflowId workflowId,
            [EnumeratorCancellation] CancellationToken cancellationToken)
        {
            using var cTokenSrc = _tokenSource.LinkToken(cancellationToken);
            // Alert ids are read from the workflow's transmission records in the same way as
            // collection and analysis ids.
            var alertIds = 
                TransmissionHelper.GetExistingAlertDatatypeIdListForWorkflowId(new TransmissionRecordsContext(_log), workflowId);
            foreach (var alertId in alertIds)
            {
                cancellationToken.ThrowIfCancellationRequested();
                yield return alertId;
            }
        }

        /// <summary>
        /// Retrieves the alert datatype items that were collected as a result of a workflow.
        /// </summary>
        public async IAsyncEnumerable<WorkflowResult<IAlertDatatypeItem>> GetAlertDatatypeItemsAsync(
            ClientAppId clientAppId,
            WorkflowId workflowId,
            IEnumerable<DatatypeId> ids,
            [EnumeratorCancellation] CancellationToken cancellationToken)
        {
            using var cTokenSrc = _tokenSource.LinkToken(cancellationToken);
            var cancelToken = cTokenSrc.Token;
            cancelToken.ThrowIfCancellationRequested();
            // A yield may not stand in a try block with a catch clause, so the results are gathered first.
            var results = new List<WorkflowResult<IAlertDatatypeItem>>();
            try
            {
                // Alerts share the analytics plugin id with analyses; only the retriever passed
                // in, RetrieveAlertDatatypeItemsAsync, differs.
                await foreach (var item in RetrieveDatatypesAsync(clientAppId, workflowId, DtpPluginIds.AnalyticsId, ids, _transmissionHelper.RetrieveAlertDatatypeItemsAsync, cancelToken)
                                   .ConfigureAwait(false))
                {
                    results.Add(WorkflowResult<IAlertDatatypeItem>.ToSuccessResult(item));
                }
            }
            catch (Exception ex)
            {
                _log?.Error(ex, "Exception while retrieving analytics datatypes");
                results.Add(WorkflowResult<IAlertDatatypeItem>.ToFailureResult(ex, workflowId, clientAppId));
            }

            foreach (var result in results)
            {
                yield return result;
            }
        }

        /// <summary>
        /// Retrieves all alert datatype items that were collected as a result of a workflow.
        /// </summary>
        public async IAsyncEnumerable<WorkflowResult<IAlertDatatypeItem>> GetAlertDatatypeItemsAsync(
            ClientAppId clientAppId,
            WorkflowId workflowId,
            [EnumeratorCancellation] CancellationToken cancellationToken)
        {
            using var cTokenSrc = _tokenSource.LinkToken(cancellationToken);
            var cancelToken = cTokenSrc.Token;
            cancelToken.ThrowIfCancellationRequested();
            // A yield may not stand in a try block with a catch clause, so the results are gathered first.
            var results = new List<WorkflowResult<IAlertDatatypeItem>>();
            try
            {
                // Every alert item of the workflow is requested; the results are buffered and
                // yielded only after retrieval ends.
                await foreach (var item in RetrieveDatatypesAsync(clientAppId, workflowId, DtpPluginIds.AnalyticsId, _transmissionHelper.RetrieveAlertDatatypeItemsAsync, cancelToken)
                                   .ConfigureAwait(false))
                {
                    results.Add(WorkflowResult<IAlertDatatypeItem>.ToSuccessResult(item));
                }
            }
            catch (Exception ex)
            {
                _log?.Error(ex, "Exception while retrieving analytics datatypes");
                results.Add(WorkflowResult<IAlertDatatypeItem>.ToFailureResult(ex, workflowId, clientAppId));
            }

            foreach (var result in results)
            {
                yield return result;
            }
        }

        /// <summary>
        /// Retrieves an asynchronous enumerable of WorkflowRecord objects that represent all instances of
        /// a given workflow that were requested by a client within the provided time range.
        /// </summary>
        public async IAsyncEnumerable<WorkflowRecord> GetWorkflowRequestHistoryAsync(ClientAppId clientAppId, TimeRange timeRange, [EnumeratorCancellation] CancellationToken cancellationToken)
        {
            using var cTokenSrc = _tokenSource.LinkToken(cancellationToken);
            var cancelToken = cTokenSrc.Token;
            cancelToken.ThrowIfCancellationRequested();
            // Records pass straight through as the data manager yields them, with no buffering and
            // no try block, so an exception from the data manager ends the stream and reaches the
            // consumer at that point.
            await foreach (var workflowRecord in _dataManager!.RetrieveClientWorkflowHistoryAsync(clientAppId, timeRange, cancelToken)
                               .ConfigureAwait(false))
            {
                yield return workflowRecord;
            }
        }

        // IWorkflowManager
        public async Task<IReadOnlyList<WorkflowTransmissionStatus>> GetTransmissionStatusesAsync(ClientAppId clientAppId, WorkflowId workflowId,
            CancellationToken cancellationToken)
        {
            using var cTokenSrc = _tokenSource.LinkToken(cancellationToken);
            var ct = cTokenSrc.Token;
            ct.ThrowIfCancellationRequested();
            // A missing record throws, and so does a record without a RowId, because the
            // transmission entries are looked up by that row id.
            var workflowRecord = await _dataManager!.GetWorkflowAsync(workflowId, ct).ConfigureAwait(false)
                                 ?? throw new WorkflowException($"Workflow {workflowId} does not exist");
            if (!workflowRecord.RowId.HasValue)
            {
                throw new WorkflowException($"Workflow {workflowId} does not have a row identifier!");
            }

            // EnsureWorkflowIsComplete runs before any entry is read, so its checks apply to the
            // whole listing.
            EnsureWorkflowIsComplete(workflowRecord);
            var workflowTransmissionEntries = await _dataManager.GetWorkflowTransmissionEntriesAsync(workflowRecord.RowId.Value, ct).ConfigureAwait(false);
            var workflowTransmissionStatuses = new List<WorkflowTransmissionStatus>();
            foreach (var entry in workflowTransmissionEntries)
            {
                try
                {
                    TransmissionStatus? transmissionStatus = null;
                    // Only entries whose nonTransmissionReason is null or empty are looked up in
                    // the transmission helper; the others keep a null status and carry their
                    // reason instead.
                    if (string.IsNullOrEmpty(entry.nonTransmissionReason))
                    {
                        transmissionStatus = await _transmissionHelper.GetTransmissionStatusAsync(clientAppId, entry.id, ct);
                    }
                     
                    // Each entry becomes one status holding its schedule name, its schedule time
                    // mapped by TransmissionEnum and its reason mapped from text.
                    workflowTransmissionStatuses.Add(new WorkflowTransmissionStatus(entry.transmissionScheduleName,
                        TransmissionEnum.ToTransmissionScheduleTime(entry.transmissionScheduleTime),  transmissionStatus, 
                        NonTransmissionReasonMapper.FromString(entry.nonTransmissionReason)));
                }
                catch (Exception ex)
                {
                    // A failed lookup is logged and the entry is still added with a null status,
                    // so one failing entry does not drop the rest.
                    _log!.Error(ex, $"Error retrieving transmission status for {entry.id}");
                    workflowTransmissionStatuses.Add(new WorkflowTransmissionStatus(entry.transmissionScheduleName,
                        TransmissionEnum.ToTransmissionScheduleTime(entry.transmissionScheduleTime), null,
                        NonTransmissionReasonMapper.FromString(entry.nonTransmissionReason)));
                }
            }

            return workflowTransmissionStatuses;
        }

        #region Plugins and Initialization

        /// <summary>
        /// Handles the plugins-started event. Initialization is signalled only when the changed
        /// plugins include an instrumentation or analytics client request handler and
        /// _notificationSupport reports its conditions met. Other plugin changes are ignored, and a
        /// check that fails now can still pass on a later event.
        /// </summary>
        private void PluginsStarted(object sender, PluginsStartedEventArgs e)
        {
            if (e.ChangedPlugins.OfType<Torritix.TechHub.Instrumentation.IClientRequestHandler>().Any() ||
                e.ChangedPlugins.OfType<Torritix.TechHub.Analytics.IClientRequestHandler>().Any())
            {
                if (_notificationSupport.InitializationConditionsMet())
                {
                    _notificationSupport.SignalInitialization();
                }
            }
        }

        /// <summary>
        /// Registers each client id that the helper does not yet report as registered, so ids
        /// already registered are skipped. An exception stops the loop, leaves the later ids
        /// unregistered for this call and is logged by message only, without being rethrown.
        /// </summary>
        private async Task SubAgentsRegisterAsync(HashSet<ClientAppId> clientAppIds, CancellationToken cancellationToken)
        {
            using var cancelTokenSrc = _tokenSource.LinkToken(cancellationToken);
            var ct = cancelTokenSrc.Token;
            ct.ThrowIfCancellationRequested();
            try
            {
                foreach (var clientAppId in clientAppIds)
                {
                    if (!_transmissionHelper.IsRegistered(clientAppId))
                    {
                        // Registrations are awaited one at a time in the set's enumeration order,
                        // so they never overlap.
                        await _transmissionHelper.RegisterAsync(clientAppId, ct).ConfigureAwait(false);
                        _log?.Info($"{nameof(SubAgentsRegisterAsync)}: TransmissionRegisterAsync for " +
                                   $"{clientAppId} completed");
                    }
                }
            }
            catch (Exception ex)
            {
                _log?.Error($"{nameof(SubAgentsRegisterAsync)}: {ex.Message}");
            }
        }
        /// <summary>
        /// Sends one named schedule of a stored workflow on request; the request is accepted only
        /// when that schedule's time is OnDemandOnly.
        /// </summary>
        public async Task TransmitScheduleAsync(WorkflowId workflowId, string scheduleName, CancellationToken cancellationToken)
        {
            using var cTokenSrc = _tokenSource.LinkToken(cancellationToken);
            var cancelToken = cTokenSrc.Token;
            cancelToken.ThrowIfCancellationRequested();
            // The record's own ClientAppId is used later for the transmission, because the caller
            // supplies no client.
            var workflowRecord = await _dataManager!.GetWorkflowAsync(workflowId, cancellationToken).ConfigureAwait(false) ??
                                 throw new WorkflowException($"Workflow {workflowId} does not exist");

            var workflow = _workflowLoader.Load(workflowRecord.Json, DateTime.UtcNow);

            // SingleOrDefault gives a default pair with a null Key when nothing matches, and the
            // check below uses that to detect absence. A schedule with the right name but a
            // different schedule time is treated as absent.
            var scheduleRecord = workflow.Telemetry.Transmission.Schedules.SingleOrDefault(
                x => x.Key == scheduleName && x.Value.ScheduleTime == TelemetryTransmissionScheduleTime.OnDemandOnly);

            if (scheduleRecord.Key == null)
            {
                throw new WorkflowException($"Schedule {scheduleName} with OnDemanOnly transmission time does not exist in the workflow {workflowId} transmission schedule");
            }

            // The matching schedule is passed as a one-element collection, together with the
            // agent's product name and version.
            await TransmitWorkflowDataAsync(workflowRecord.ClientAppId,
                                            _agent.ProductName,
                                            _agent.ProductVersion,
                                            workflowRecord,
                                            [scheduleRecord.Value],
                                            cancellationToken).ConfigureAwait(false);
        }
        #endregion
    }
}
