/*
 * Runs the per-datatype steps of a workflow for one client app: canceling periodic snapshot
 * collections, collecting on-demand items, running analyses, computing default alerts and
 * gathering stored collection row IDs. Each method reduces the workflow's telemetry datatypes to
 * those that carry the action it needs, then loops over them and calls the instrumentation or
 * analytics CRH once per datatype with ItemId.All. Row IDs and per-datatype exceptions are stored
 * through _dataManager under workflowRecord.RowId. The shared _performance timer is reused for
 * every measured call, so its ExecutionTimeSpan is read right after each measurement, before the
 * next one overwrites it.
 */
#pragma warning disable S125

using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Interfaces;
using Torritix.Client.Framework.Security;
using Torritix.Client.Framework.Security.Interfaces;
using Torritix.TechHub.Analytics;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.PluginInterfaces.Analytics;
using Torritix.TechHub.Common.PluginInterfaces.Instrumentation;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Exceptions;
using Torritix.TechHub.Instrumentation;
using Torritix.TechHub.Metadata;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.Utilities;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Torritix.TechHub.Sdk.Exceptions;
using Torritix.TechHub.Transmission;

namespace Torritix.DTM.Workflow
{
    /// <summary>
    /// Provides workflow management APIs.
    /// </summary>
    public partial class WorkflowManager : IAgentPlugin, IWorkflowManager
    {
        #region "Methods"

#pragma warning restore S125

        /// <summary>
        /// Cancel periodic collections for the specified clientAppId.
        /// </summary>
        /// <param name="clientAppId">Clients unique identifier</param>
        /// <param name="workflow">Workflow used to collect datatypes</param>
        /// <param name="cancellationToken">Cancellation token that indicates when the operation should be canceled.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        private async Task CancelPeriodicDatatypeCollectionAsync(ClientAppId clientAppId, Workflow workflow, CancellationToken cancellationToken)
        {
            // Cancellation is checked once at entry; after that it is only seen through the token
            // passed to each cancel request.
            cancellationToken.ThrowIfCancellationRequested();

            // Get all datatypes with PeriodicSnapshot action.
            IEnumerable<TelemetryInstrumentationDatatypeCollectAction> datatypes = workflow.Telemetry.Instrumentation.Datatypes
                .Where(d => d.Key.Trigger == CollectionTrigger.PeriodicSnapshot && d.Value.HasCollectAction)
                .Select(d => d.Value.Collect);

            // Cancel periodic collection for each datatype.
            foreach (TelemetryInstrumentationDatatypeCollectAction action in datatypes)
            {
                // Only DtpException is caught, so a failure on one datatype does not stop the
                // others; any other exception type leaves the loop and later datatypes are not
                // canceled.
                try
                {
                    // ItemId.All asks for the periodic collection of every item of this datatype
                    // to be canceled, not just one item.
                    await _instrumentationCRH.CancelPeriodicCollectionRequestAsync(
                        clientAppId,
                        action.DatatypeMetadata.DatatypeId,
                        ItemId.All,
                        cancellationToken)
                        .ConfigureAwait(false);
                }
                catch (DtpException dtpex)
                {
                    // A failed cancel is only logged as a warning with exception detail at debug
                    // level; unlike the other methods here, nothing is saved to the workflow
                    // record.
                    _log?.Warning($"Failed to cancel periodic collection for {action.DatatypeMetadata.Name} with exception message: {dtpex.Message}")
                        .Debug(dtpex);
                }
            }
        }

        /// <summary>
        /// Collect on demand datatypes. This enables support for the API
        /// 'GetInstrumentationCollectionRequestJsonItemsAsync'.
        /// </summary>
        /// <param name="clientAppId">Client app ID</param>
        /// <param name="workflowRecord">Workflow used for the request</param>
        /// <param name="snapShotFlags">
        /// Scheduled snapshot trigger that caused this collection to start.
        /// </param>
        /// <param name="workflow">Workflow associated with the request</param>
        /// <param name="cancellationToken">Cancellation token that indicates when the operation should be canceled.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        private async Task CollectOnDemandDatatypeItemsAsync(
           ClientAppId clientAppId,
           WorkflowRecord workflowRecord,
           TelemetryInstrumentationCollectOnDemandSnapshotFlags snapShotFlags,
           Workflow workflow,
           CancellationToken cancellationToken)
        {
            // This check throws before any argument validation, so a canceled token wins over a
            // null record.
            cancellationToken.ThrowIfCancellationRequested();
            // RowId is nullable and is the key that results and exceptions are saved under;
            // checking it here lets the later .Value calls assume it is set.
            ArgumentNullException.ThrowIfNull(workflowRecord, nameof(workflowRecord));
            ArgumentNullException.ThrowIfNull(workflowRecord.RowId);

            // Keeps collect actions whose trigger is on-demand or periodic, then keeps only those
            // whose OnDemandSnapshot has every bit set in snapShotFlags. If an action has flags
            // A|B and the trigger is A, it is kept; if the trigger is A|B and the action has only
            // A, it is skipped. A zero snapShotFlags matches every action.
            IEnumerable<TelemetryInstrumentationDatatypeCollectAction> datatypes = workflow.Telemetry.Instrumentation.Datatypes
                .Where(d =>
                    (d.Key.Trigger == CollectionTrigger.OnDemandRequest || d.Key.Trigger == CollectionTrigger.PeriodicSnapshot)
                    && d.Value.HasCollectAction)
                .Select(d => d.Value.Collect)
                .Where(d => d.OnDemandSnapshot.HasFlag(snapShotFlags));

            // The query is lazy and is evaluated here against the workflow's datatypes.
            foreach (TelemetryInstrumentationDatatypeCollectAction action in datatypes)
            {
                // Any exception in collecting or saving one datatype is caught per iteration, so
                // it is recorded against the workflow record and the loop moves on to the next
                // datatype.
                try
                {
                    _log?.Trace($"{nameof(CollectOnDemandDatatypeItemsAsync)}({snapShotFlags}): Starting collection of on-demand data for {action.DatatypeMetadata.Name}");

                    // Collect datatype and row IDs.
                    List<(long RowId, ICollectionDatatypeItem Item)>? items = await _performance.MeasureExecutionAsync(async () =>
                    {
                        // Returns pairs of stored row ID and collected item; only the row IDs are
                        // used after this.
                        return await _instrumentationCRH.CollectDatatypeAndRowIdsAsync(
                            clientAppId,
                            action.DatatypeMetadata.DatatypeId,
                            ItemId.All,
                            cancellationToken).ConfigureAwait(false);
                    }).ConfigureAwait(false);
                    // ExecutionTimeSpan holds the duration of the collection measured just above.
                    _log?.Info($"{nameof(CollectOnDemandDatatypeItemsAsync)}({snapShotFlags}): Completed collection of on-demand data for {action.DatatypeMetadata.Name} in {_performance.ExecutionTimeSpan.TotalMilliseconds}ms");

                    // A null or empty result skips the save for this datatype. No exception is
                    // recorded, so the record has no entry for it.
                    if (items is null || items.Count() == 0)
                    {
                        // No items were collected.
                        continue;
                    }

                    // Save results.
                    IEnumerable<long> rowIds = items.Select(item => item.RowId);
                    // rowIds is a lazy projection over items, evaluated when the save below reads
                    // it.
                    _log?.Trace($"{nameof(CollectOnDemandDatatypeItemsAsync)}({snapShotFlags}): Starting save of on-demand data for {action.DatatypeMetadata.Name}");
                    await _performance.MeasureExecutionAsync(async () =>
                    {
                        // The collected row IDs are linked to this workflow record as the results
                        // for this datatype.
                        await _dataManager!.SaveRequestedInstrumentationResultsAsync(
                            workflowRecord.RowId.Value,
                            rowIds,
                            action.DatatypeMetadata.DatatypeId,
                            cancellationToken)
                            .ConfigureAwait(false);
                    }).ConfigureAwait(false);

                    // The timer now holds the save duration, not the collection duration logged
                    // earlier.
                    _log?.Trace($"{nameof(CollectOnDemandDatatypeItemsAsync)}({snapShotFlags}): Completed save of on-demand data for {action.DatatypeMetadata.Name} in {_performance.ExecutionTimeSpan.TotalMilliseconds}ms");
                }
                catch (Exception ex)
                {
                    // The failure is logged at trace level with exception detail at debug level;
                    // the exception itself is persisted below.
                    _log?.Trace($"{nameof(CollectOnDemandDatatypeItemsAsync)}({snapShotFlags}): Failed to collect on demand data for {action.DatatypeMetadata.Name} with exception message: {ex.Message}")
                        .Debug(ex);
                    // Stores the exception against the record and datatype, so a requester can see
                    // which datatype failed.
                    await _dataManager!.SaveRequestedDatatypeExceptionAsync(
                        workflowRecord.RowId!.Value,
                        action.DatatypeMetadata.DatatypeId,
                        ex,
                        cancellationToken)
                        .ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Run analyses.
        /// </summary>
        /// <param name="clientAppId">Client app ID</param>
        /// <param name="workflowRecord">Workflow used for the request</param>
        /// <param name="workflow">Workflow associated with the request</param>
        /// <param name="cancellationToken">Cancellation token that indicates when the operation should be canceled.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        private async Task RunAnalysesAsync(
           ClientAppId clientAppId,
           WorkflowRecord workflowRecord,
           Workflow workflow,
           CancellationToken cancellationToken)
        {
            // Same entry checks as the on-demand collection: cancellation first, then a record
            // with a RowId.
            cancellationToken.ThrowIfCancellationRequested();
            ArgumentNullException.ThrowIfNull(workflowRecord, nameof(workflowRecord));
            ArgumentNullException.ThrowIfNull(workflowRecord.RowId);

            // Only analysis entries that carry an Analyze action are run; their trigger is not
            // considered.
            IEnumerable<TelemetryAnalyticsDatatypeAnalyzeAction> actions = workflow.Telemetry.Analytics.Datatypes.Analysis
                .Where(d => d.HasAnalyzeAction)
                .Select(d => d.Analyze);

            // Each analysis runs in turn; a failure in one is saved and the loop continues with
            // the next.
            foreach (TelemetryAnalyticsDatatypeAnalyzeAction action in actions)
            {
                // The whole analysis and its logging share one try block, so an exception anywhere
                // here is recorded for this datatype.
                try
                {
                    _log?.Trace("RunAnalysesAsync: Starting analysis for " + action.DatatypeMetadata.Name);
                    // ToListAsync reads the whole async result stream inside the measured block,
                    // so the timing covers the full enumeration and the results can be counted
                    // afterwards.
                    var analysisResults = await _performance.MeasureExecutionAsync(async () =>
                    {
                        return await _analyticsCRH.RunCustomAnalysisAsync(
                            clientAppId,
                            action.DatatypeMetadata.DatatypeId,
                            ItemId.All,
                            action.TimeRange.Start,
                            action.TimeRange.End,
                            cancellationToken)
                        .ToListAsync(cancellationToken: cancellationToken)
                        .ConfigureAwait(false);
                    }).ConfigureAwait(false);
                    // The results are only counted for the log; this method does not save them.
                    _log?.Trace($"{nameof(RunAnalysesAsync)}: Completed analysis for {action.DatatypeMetadata.Name} with {analysisResults.Count()} results.");
                    _log?.Info($"**** Completed analysis for {action.DatatypeMetadata.Name} in {_performance.ExecutionTimeSpan.TotalMilliseconds}ms ****");
                }
                catch (Exception ex)
                {
                    // Failures are logged at trace level with exception detail at debug level
                    // before being persisted.
                    _log?.Trace($"{nameof(RunAnalysesAsync)}: Failed to run analysis {action.DatatypeMetadata.Name} with exception message: {ex.Message}")
                        .Debug(ex);
                    // The exception is stored under the record and analysis datatype, in the same
                    // way as collection failures.
                    await _dataManager!.SaveRequestedDatatypeExceptionAsync(
                        workflowRecord.RowId!.Value,
                        action.DatatypeMetadata.DatatypeId,
                        ex,
                        cancellationToken)
                        .ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Compute default alerts.
        /// </summary>
        /// <param name="clientAppId">Client app ID</param>
        /// <param name="workflowRecord">Workflow record associated to the request.</param>
        /// <param name="workFlow">Workflow associated to the request.</param>
        /// <param name="cancellationToken">Cancellation token that indicates when the operation should be canceled.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        private async Task RunDefaultAlertsAsync(
           ClientAppId clientAppId,
           WorkflowRecord workflowRecord,
           Workflow workFlow,
           CancellationToken cancellationToken)
        {
            // Same entry checks as the other methods: cancellation, record, then RowId.
            cancellationToken.ThrowIfCancellationRequested();
            ArgumentNullException.ThrowIfNull(workflowRecord, nameof(workflowRecord));
            ArgumentNullException.ThrowIfNull(workflowRecord.RowId);
            // Only alert entries that carry a Compute action are processed.
            IEnumerable<TelemetryAnalyticsDatatypeComputeAction> actions = workFlow.Telemetry.Analytics.Datatypes.Alert
                .Where(d => d.HasComputeAction)
                .Select(d => d.Compute);

            // Each alert computation runs in turn; a failure in one is saved and the loop
            // continues with the next.
            foreach (TelemetryAnalyticsDatatypeComputeAction action in actions)
            {
                // Computation and its logging share one try block, so any exception here is
                // recorded for this datatype.
                try
                {
                    _log?.Trace("RunDefaultAlertsAsync: Starting computation of alerts for " + action.DatatypeMetadata.Name);
                    // The alert call runs over the action's time range for every item of the
                    // datatype.
                    IEnumerable<IAlertDatatypeItem> alertDatatypeItems = await _performance.MeasureExecutionAsync(async () =>
                    {
                        return await _analyticsCRH.RunDefaultAlertAsync(
                            clientAppId,
                            action.DatatypeMetadata.DatatypeId,
                            ItemId.All,
                            action.TimeRange.Start,
                            action.TimeRange.End,
                            cancellationToken).ConfigureAwait(false);
                    }).ConfigureAwait(false);
                    // The alert items are only counted for logging; they are not saved here.
                    _log?.Trace($"{nameof(RunDefaultAlertsAsync)}: Completed computation of alerts for {action.DatatypeMetadata.Name} with {alertDatatypeItems.Count()} results.");
                    // ExecutionTimeSpan holds the duration of the alert computation measured just
                    // above.
                    _log?.Info($"**** Completed computation of alerts for {action.DatatypeMetadata.Name} in {_performance.ExecutionTimeSpan.TotalMilliseconds}ms ****");
                }
                catch (Exception ex)
                {
                    // Unlike the other methods, alert failures are logged at error level.
                    _log?.Error(ex, $"RunDefaultAlertsAsync: Error computing alerts for " + action.DatatypeMetadata.Name);
                    // The exception is persisted against the record and alert datatype.
                    await _dataManager!.SaveRequestedDatatypeExceptionAsync(
                        workflowRecord.RowId!.Value,
                        action.DatatypeMetadata.DatatypeId,
                        ex,
                        cancellationToken)
                        .ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Retrieve the collection row ids.
        /// </summary>
        /// <param name="clientAppId">Client app ID</param>
        /// <param name="workflowRecord">Workflow record associated to the request.</param>
        /// <param name="workflow">Workflow associated to the request.</param>
        /// <param name="cancellationToken">Cancellation token that indicates when the operation should be canceled.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        private async Task RetrieveInstrumentationDatatypeItemsAsync(
            ClientAppId clientAppId,
            WorkflowRecord workflowRecord,
            Workflow workflow,
            CancellationToken cancellationToken)
        {
            // Same entry checks as the other methods: cancellation, record, then RowId.
            cancellationToken.ThrowIfCancellationRequested();
            ArgumentNullException.ThrowIfNull(workflowRecord, nameof(workflowRecord));
            ArgumentNullException.ThrowIfNull(workflowRecord.RowId);

            // Every instrumentation datatype is visited, whatever its trigger; which IDs are
            // gathered depends on its actions.
            IEnumerable<TelemetryInstrumentationDatatypeActions> datatypes = workflow.Telemetry.Instrumentation.Datatypes
                .Select(d => d.Value);

            foreach (TelemetryInstrumentationDatatypeActions datatype in datatypes)
            {
                // A new list per datatype keeps row IDs from mixing across datatypes.
                List<long> rowIds = [];

                // A datatype may have a collect action, a retrieve action, both or neither.
                if (datatype.HasCollectAction)
                {
                    TelemetryInstrumentationDatatypeCollectAction collectAction = datatype.Collect;
                    // Only collect actions with no on-demand snapshot flags are read here; collect
                    // actions with flags are the ones CollectOnDemandDatatypeItemsAsync collects
                    // and saves.
                    if (collectAction.OnDemandSnapshot == TelemetryInstrumentationCollectOnDemandSnapshotFlags.None)
                    {
                        _log?.Trace($"{nameof(RetrieveInstrumentationDatatypeItemsAsync)}: Retrieving collection datatype for {collectAction.DatatypeMetadata.Name} with Collect action.");
                        // The collect action's time range is converted to UTC before the row IDs
                        // stored for this client are looked up.
                        rowIds.AddRange(await _instrumentationCRH.RetrieveCollectionDataRowIdsForClientAsync(
                            clientAppId,
                            collectAction.DatatypeMetadata.DatatypeId,
                            ItemId.All,
                            collectAction.TimeRange.ToUniversalTime(),
                            cancellationToken)
                            .ConfigureAwait(false));
                    }
                }

                // Updated rowIds with the items from the collection start and end dates.
                if (datatype.HasRetrieveAction)
                {
                    // IDs from the retrieve action are added to any IDs found by the collect
                    // action above.
                    TelemetryInstrumentationDatatypeRetrieveAction retrieveAction = datatype.Retrieve;
                    _log?.Trace($"{nameof(RetrieveInstrumentationDatatypeItemsAsync)}: Retrieving collection datatype for {retrieveAction.DatatypeMetadata.Name} with Retrieve action.");
                    // This lookup also passes the action's RetrievalOption, unlike the
                    // client-specific lookup above.
                    rowIds.AddRange(await _instrumentationCRH.RetrieveCollectionDataRowIdsAsync(
                        clientAppId,
                         retrieveAction.DatatypeMetadata.DatatypeId,
                         ItemId.All,
                         retrieveAction.TimeRange.ToUniversalTime(),
                         retrieveAction.RetrievalOption,
                         cancellationToken)
                        .ConfigureAwait(false));
                }

                // The count logged includes duplicates, since Distinct is applied only when
                // saving.
                _log?.Trace($"{nameof(RetrieveInstrumentationDatatypeItemsAsync)}: Saving retrieved collection datatype for {datatype.DatatypeMetadata.Name} with {rowIds.Count} results.");
                // Distinct drops row IDs that both lookups return, for example [5, 7] and [7, 9]
                // save as 5, 7, 9. A save is made even when the list is empty. There is no try
                // block here, so one failure ends the loop and reaches the caller.
                await _dataManager!.SaveRequestedInstrumentationResultsAsync(
                    workflowRecord.RowId!.Value,
                    rowIds.Distinct(),
                    datatype.DatatypeMetadata.DatatypeId,
                    cancellationToken)
                    .ConfigureAwait(false);
            }
        }

#pragma warning disable S125

        #endregion "Methods"
    }
}
