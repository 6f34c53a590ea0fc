/*
 * Runs one workflow from start to finish and reports each phase to the requesting client through
 * UpdateWorkflowStatusAndNotifyClientAsync. The phases are: register the client, then configure
 * periodic, event-based and, only when the analytics window is not negative, realtime-alert
 * collection. It then takes a before snapshot, waits out the instrumentation window and takes an
 * after snapshot. Next it runs analyses and alerts, retrieves their results, persists the workflow
 * and writes transmission entries. Last, it transmits on dataset-ready schedules. In the finally
 * block it reads the workflow's status from _workflowIdToCurrentWorkflowStatusDictionary to decide
 * whether to clean up, and it drops the client's entry from _clientAppIdToDefinitionsDictionary.
 */
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Interfaces;
using Torritix.Client.Framework.Security.Interfaces;
using Torritix.DTM.Workflow.Interfaces;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.NonTransmissionReasons;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Exceptions;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;
using Torritix.TechHub.Sdk.Common.Utilities;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Torritix.TechHub.Sdk.Exceptions;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using DTM_Config = Torritix.DTM.ConfigurationManager.Interfaces;

namespace Torritix.DTM.Workflow
{
    /// <summary>
    /// Workflow manager
    /// </summary>
    public partial class WorkflowManager : IAgentPlugin, IWorkflowManager, IInitializationNotificationSupport
    {
        /// <summary>
        /// Drives one workflow through every phase in a fixed order. Returns normally on completion
        /// or cancellation, and rethrows any other exception after reporting a failed status. Each
        /// phase needs the one before it: analyses and retrieval read what collection produced, and
        /// transmission reads what was persisted.
        /// </summary>
        async Task StartWorkflowExecutionAsync(WorkflowRecord workflowRecord, Workflow workflow, CancellationToken cancellationToken)
        {
            using var _ = _debugEx.TraceEntryAndExit();

            // These checks run before the try block, so a missing argument throws
            // ArgumentNullException with no status update, no cleanup and no definitions removal.
            // RowId must be checked here because RowId.Value is read later for persistence and
            // transmission entries.
            ArgumentNullException.ThrowIfNull(workflowRecord);
            ArgumentNullException.ThrowIfNull(workflowRecord.WorkflowId);
            ArgumentNullException.ThrowIfNull(workflowRecord.ClientAppId);
            ArgumentNullException.ThrowIfNull(workflowRecord.RowId);
            ArgumentNullException.ThrowIfNull(workflow);

            // A token that is already cancelled stops the call before registration and outside the
            // try, so the client gets no canceled status in this case.
            cancellationToken.ThrowIfCancellationRequested();

            // Both stay null until their configuration step succeeds, and the finally block passes
            // them to cleanup. A failure in an earlier phase therefore hands null to
            // CleanupWorkflowAsync for the steps that never ran.
            IEnumerable<DatatypeStateChangeRequestId>? eventBasedDatatypeStateChangeRequestIds = null,  //  Event based datatypes.
                                                       realtimeAlertsDatatypeStateChangeRequestIds = null; //  Realtime alerts datatypes.

            //  Instrumentation collection.
            IEnumerable<CollectionRequestId>? periodicCollectionRequestIds = null;

            //  Register both Instrumentation and Requesting client for this workflow.
            var success = await TryRegisterWorkflowRequestingClientAsync(workflowRecord.ClientAppId, cancellationToken).ConfigureAwait(false);
            // Registration failure is handled outside the try. The client is told the workflow
            // failed and WorkflowFailedException is thrown, but the finally block never runs, so
            // no cleanup happens and the definitions entry is left in place.
            if (!success)
            {
                var msg = $"Failed to register client {workflowRecord.ClientAppId} for workflow {workflowRecord.WorkflowId} with Instrumentation and Analytics ClientRequestHandlers.";

                _log?.Error(msg);
                await UpdateWorkflowStatusAndNotifyClientAsync(workflowRecord.ClientAppId, workflowRecord.WorkflowId, new WorkflowFailedStatus(msg), cancellationToken).ConfigureAwait(false);
                throw new WorkflowFailedException(msg);
            }

            // From here on every exit goes through the catch blocks and then the finally block,
            // which decides cleanup from the recorded status.
            try
            {
                //  Start of workflow.
                DateTimeOffset instrumentationStartTime = DateTimeOffset.UtcNow,
                               analyticsStartTime = instrumentationStartTime;
                // Both windows begin at the same instant. For example, an InstrumentationDuration
                // of 30 minutes and an AnalyticsDuration of 10 minutes give ranges of start to
                // start plus 30 minutes and start to start plus 10 minutes. A negative
                // AnalyticsDuration makes every analytics-gated block below get skipped.
                DateTimeOffset instrumentationEndTime = instrumentationStartTime.Add(workflow.Telemetry.InstrumentationDuration),
                    analyticsEndTime = analyticsStartTime.Add(workflow.Telemetry.AnalyticsDuration);

                TimeRange instrumentationTimeRange = new TimeRange(instrumentationStartTime, instrumentationEndTime),
                                              analyticsTimeRange = new TimeRange(analyticsStartTime, analyticsEndTime);

                // One Performance instance is reused for every phase. Each log line reads
                // ExecutionTimeSpan right after its own MeasureExecutionAsync call, so a new
                // measured step must be placed before its matching log line.
                var performance = new Performance();

                _log?.Info($"Workflow {workflowRecord.WorkflowId} requested by clientAppId {workflowRecord.ClientAppId} has started.. ");
                _log?.Trace($"{workflowRecord.WorkflowId}: Collection Duration: {workflow.Telemetry.InstrumentationDuration}");
                // The same zero-or-more test on the analytics duration gates realtime alerts,
                // analyses, default alerts and analytics retrieval. A zero duration still runs
                // them.
                if (analyticsTimeRange.Duration >= TimeSpan.Zero)
                {
                    _log?.Trace($"{workflowRecord.WorkflowId}: Analytics Duration: {workflow.Telemetry.AnalyticsDuration}");
                }

                // The client sees the configuring status before any collection request is made,
                // and stays in it until all configuration steps succeed.
                await UpdateWorkflowStatusAndNotifyClientAsync(workflowRecord.ClientAppId, workflowRecord.WorkflowId, new WorkflowConfiguringStatus(), cancellationToken).ConfigureAwait(false);
                // The measured call returns a pair: the periodic collection request IDs and the
                // datatypes that could not be configured.
                var result = await performance.MeasureExecutionAsync(async () => await ConfigurePeriodicDatatypeCollectionAsync(workflowRecord.ClientAppId, workflow, cancellationToken)
                                                               .ConfigureAwait(false))
                                              .ConfigureAwait(false);
                (periodicCollectionRequestIds, var failedPeriodicDatatypes) = result;
                _log?.Info($"\n**** Total time to execute {nameof(ConfigurePeriodicDatatypeCollectionAsync)}: {performance.ExecutionTimeSpan.TotalMilliseconds}ms ****\n");

                // Any single failed datatype aborts the workflow. The exception is caught by the
                // general handler below, which reports failure, rethrows, and lets the finally
                // block run cleanup.
                if (failedPeriodicDatatypes.Any())
                {
                    throw new WorkflowConfigurationException("Failed to configure periodic collection for datatypes: " + string.Join(", ", failedPeriodicDatatypes));
                }

                _log?.Trace($"{workflowRecord.WorkflowId}: Periodic datatype configuration completed for workflow with {periodicCollectionRequestIds?.Count()} requests");

                //  Configure for event based collection.
                var eventBasedResult = await performance.MeasureExecutionAsync(async () => await ConfigureEventBasedDatatypeCollectionAsync(workflowRecord.ClientAppId, workflow, cancellationToken)
                        .ConfigureAwait(false))
                        .ConfigureAwait(false);

                (eventBasedDatatypeStateChangeRequestIds, failedPeriodicDatatypes) = eventBasedResult;
                _log?.Info($"\n**** Total time to execute {nameof(ConfigureEventBasedDatatypeCollectionAsync)}: {performance.ExecutionTimeSpan.TotalMilliseconds}ms ****\n");

                // As with periodic collection, one failed event-based datatype turns the whole
                // workflow into a failure.
                if (failedPeriodicDatatypes.Any())
                {
                    throw new WorkflowConfigurationException("Failed to configure event based collection for datatypes: " + string.Join(", ", failedPeriodicDatatypes));
                }

                _log?.Trace($"{workflowRecord.WorkflowId}: Event based datatype configuration completed for workflow with {eventBasedDatatypeStateChangeRequestIds?.Count()} requests");

                //  Configure for Realtime alerts.
                if (analyticsTimeRange.Duration >= TimeSpan.Zero)
                {
                    // This step runs only when the analytics window is not negative. Otherwise
                    // realtimeAlertsDatatypeStateChangeRequestIds stays null when it is passed to
                    // cleanup.
                    var realtimeAlertsResult = await performance.MeasureExecutionAsync(async () => await ConfigureRealtimeAlertsAsync(workflowRecord.ClientAppId, workflow, cancellationToken)
                            .ConfigureAwait(false))
                            .ConfigureAwait(false);

                    (realtimeAlertsDatatypeStateChangeRequestIds, var failedRealtimeAlertsDatatypes) = realtimeAlertsResult;
                    _log?.Info($"\n**** Total time to execute {nameof(ConfigureRealtimeAlertsAsync)}: {performance.ExecutionTimeSpan.TotalMilliseconds}ms ****\n");

                    // Failed alert datatypes abort the workflow the same way as the collection
                    // failures above.
                    if (failedRealtimeAlertsDatatypes.Any())
                    {
                        throw new WorkflowConfigurationException("Failed to configure realtime alerts for datatypes: " + string.Join(", ", failedRealtimeAlertsDatatypes));
                    }

                    _log?.Trace($"{workflowRecord.WorkflowId}: Realtime alert configuration completed for workflow with {realtimeAlertsDatatypeStateChangeRequestIds?.Count()} requests");
                }

                //  Move workflow to running state.
                await UpdateWorkflowStatusAndNotifyClientAsync(workflowRecord.ClientAppId, workflowRecord.WorkflowId, new WorkflowRunningStatus(), cancellationToken).ConfigureAwait(false);

                //  Collect on demand (dump all) instrumentation data before the scheduled collection of periodic and event based datatypes.
                await performance.MeasureExecutionAsync(async () =>
                        await CollectOnDemandDatatypeItemsAsync(workflowRecord.ClientAppId, workflowRecord, TelemetryInstrumentationCollectOnDemandSnapshotFlags.Before,
                                                                workflow, cancellationToken)
                                                  .ConfigureAwait(false))
                                 .ConfigureAwait(false);

                // After this log the method sleeps for exactly InstrumentationDuration, since both
                // ends of the range come from the same start. Cancelling during the wait throws an
                // OperationCanceledException, which takes the canceled branch and skips the after
                // snapshot and every later phase.
                _log?.Info($"\n**** Total time to execute {nameof(CollectOnDemandDatatypeItemsAsync)}({TelemetryInstrumentationCollectOnDemandSnapshotFlags.Before}): {performance.ExecutionTimeSpan.TotalMilliseconds}ms ****\n");

                //  Wait until instrumentation collection has finished.
                await Task.Delay(instrumentationTimeRange.End - instrumentationTimeRange.Start, cancellationToken).ConfigureAwait(false);

                //  Collect on demand (dump all) instrumentation data after the scheduled collection of periodic and event based datatypes.
                await performance.MeasureExecutionAsync(async () =>
                        await CollectOnDemandDatatypeItemsAsync(workflowRecord.ClientAppId, workflowRecord, TelemetryInstrumentationCollectOnDemandSnapshotFlags.After,
                                                                workflow, cancellationToken)
                                                  .ConfigureAwait(false))
                                 .ConfigureAwait(false);

                // The before and after on-demand snapshots frame the scheduled collection window,
                // so the after snapshot must stay behind the delay.
                _log?.Info($"\n**** Total time to execute {nameof(CollectOnDemandDatatypeItemsAsync)}({TelemetryInstrumentationCollectOnDemandSnapshotFlags.After}): {performance.ExecutionTimeSpan.TotalMilliseconds}ms ****\n");

                //  Start of Analytics Week period.
                if (analyticsTimeRange.Duration >= TimeSpan.Zero)
                {
                    // Analyses run only after the after snapshot, so they see the full
                    // instrumentation window. Default alerts follow the analyses.
                    await performance.MeasureExecutionAsync(async () => await RunAnalysesAsync(workflowRecord.ClientAppId, workflowRecord, workflow, cancellationToken)
                                                               .ConfigureAwait(false))
                                              .ConfigureAwait(false);

                    _log?.Info($"\n**** Total time to execute {nameof(RunAnalysesAsync)}: {performance.ExecutionTimeSpan.TotalMilliseconds}ms ****\n");

                    await performance.MeasureExecutionAsync(async () => await RunDefaultAlertsAsync(workflowRecord.ClientAppId, workflowRecord, workflow, cancellationToken)
                                                               .ConfigureAwait(false))
                                              .ConfigureAwait(false);

                    _log?.Info($"\n**** Total time to execute {nameof(RunDefaultAlertsAsync)}: {performance.ExecutionTimeSpan.TotalMilliseconds}ms ****\n");
                }

                // Retrieval status marks the move from gathering data to pulling results.
                // Instrumentation results are retrieved first, then analysis and alert results
                // when the analytics window applies.
                await UpdateWorkflowStatusAndNotifyClientAsync(workflowRecord.ClientAppId, workflowRecord.WorkflowId, new WorkflowRetrieveStatus(),
                                                               cancellationToken)
                                        .ConfigureAwait(false);

                //  Retrieve instrumentation collection.
                await performance.MeasureExecutionAsync(async () => await RetrieveInstrumentationDatatypeItemsAsync(workflowRecord.ClientAppId, workflowRecord, workflow, cancellationToken)
                                                               .ConfigureAwait(false))
                                              .ConfigureAwait(false);

                _log?.Info($"\n**** Total time to execute {nameof(RetrieveInstrumentationDatatypeItemsAsync)}: {performance.ExecutionTimeSpan.TotalMilliseconds}ms ****\n");

                if (analyticsTimeRange.Duration >= TimeSpan.Zero)
                {
                    //  Retrieve analytics week.
                    await performance.MeasureExecutionAsync(async () => await RetrieveAnalysisDatatypeItemsAsync(workflowRecord.ClientAppId, workflowRecord, workflow, cancellationToken).ConfigureAwait(false))
                                                  .ConfigureAwait(false);

                    _log?.Info($"\n**** Total time to execute {nameof(RetrieveAnalysisDatatypeItemsAsync)}: {performance.ExecutionTimeSpan.TotalMilliseconds}ms ****\n");

                    await performance.MeasureExecutionAsync(async () => await RetrieveAlertsDatatypeItemsAsync(workflowRecord.ClientAppId, workflowRecord, workflow, cancellationToken).ConfigureAwait(false))
                                                  .ConfigureAwait(false);

                    _log?.Info($"\n**** Total time to execute {nameof(RetrieveAlertsDatatypeItemsAsync)}: {performance.ExecutionTimeSpan.TotalMilliseconds}ms ****\n");
                }

                // The workflow is saved by its row ID once all retrieval steps have finished, so
                // the saved data includes every retrieved item.
                await performance.MeasureExecutionAsync(async () => await _dataManager.PersistWorkflowAsync(workflowRecord.RowId.Value, cancellationToken).ConfigureAwait(false))
                                              .ConfigureAwait(false);

                _log?.Info($"\n**** Total time to execute {nameof(IDataManager.PersistWorkflowAsync)} (save workflow): {performance.ExecutionTimeSpan.TotalMilliseconds}ms ****\n");


                // Writes one transmission entry per configured schedule, whatever its schedule
                // time. Each entry gets a fresh GUID-based TransmissionId, the schedule name, the
                // schedule time as text and WorkflowCanceled as its reason text.
                foreach (var schedule in workflow.Telemetry.Transmission.Schedules.Select(s => s.Value))
                {
                    await _dataManager.SaveWorkflowTransmissionEntryAsync(workflowRecord.RowId.Value,
                                                               new TransmissionId(Guid.NewGuid().ToString()),
                                                               schedule.Name,
                                                               schedule.ScheduleTime.ToString(),
                                                               NonTransmissionReasonKind.WorkflowCanceled.ToString(),
                                                               cancellationToken)
                                     .ConfigureAwait(false);
                }

                //  Transmit on workflow data ready schedules.
                var onWorkflowDatasetReadySchedules = workflow.Telemetry.Transmission.Schedules
                                                                      .Where(x => x.Value.ScheduleTime == TelemetryTransmissionScheduleTime.OnWorkflowDatasetReady)
                                                                      .Select(x => x.Value)
                                                                      .ToList();

                // Only schedules whose time is OnWorkflowDatasetReady are sent now. With none
                // configured, the workflow goes straight to the completed status.
                if (onWorkflowDatasetReadySchedules.Any())
                {
                    // Any failure in this block, including cancellation, is logged as a warning
                    // and swallowed, so the workflow still reaches the completed status.
                    try
                    {
                        await UpdateWorkflowStatusAndNotifyClientAsync(workflowRecord.ClientAppId, workflowRecord.WorkflowId, new WorkflowTransmittingOnDatasetReadyStatus(),
                                                                       cancellationToken)
                                                .ConfigureAwait(false);

                        await performance.MeasureExecutionAsync(async () => await TransmitWorkflowDataAsync(workflowRecord.ClientAppId,
                                                                                                            workflowRecord.ClientAppName, workflowRecord.ClientAppVersion,
                                                                                                            workflowRecord, onWorkflowDatasetReadySchedules,
                                                                                                            cancellationToken)
                                                                                                  .ConfigureAwait(false))
                                                         .ConfigureAwait(false);
                        _log?.Info($"\n**** Total time to execute {nameof(TransmitWorkflowDataAsync)} has been done in {performance.ExecutionTimeSpan.TotalMilliseconds}ms ****\n");
                    }
                    catch (Exception ex)
                    {
                        _log?.Warning($"Transmission of OnWorkflowDatasetReadySchedules failed. The error is : {ex.Message}").Debug(ex);
                    }
                }

                // Recording the completed status is what later stops the finally block from
                // running cleanup.
                await UpdateWorkflowStatusAndNotifyClientAsync(workflowRecord.ClientAppId, workflowRecord.WorkflowId, new WorkflowCompletedStatus("Workflow has completed successfully."),
                                                               cancellationToken)
                                        .ConfigureAwait(false);

                _log?.Trace($"Workflow {workflowRecord.WorkflowId} completed...");

                // The finally block removes the same key again. TryRemove on a missing key just
                // returns false, so the second removal has no effect.
                _clientAppIdToDefinitionsDictionary.TryRemove(workflowRecord.ClientAppId, out var _);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is reported to the client and not rethrown, so the caller sees a
                // normal return. The finally block then runs cleanup unless the recorded status is
                // completed.
                _log?.Info($"Workflow {workflowRecord.WorkflowId} canceled by client {workflowRecord.ClientAppId}");

                await UpdateWorkflowStatusAndNotifyClientAsync(workflowRecord.ClientAppId, workflowRecord.WorkflowId, new WorkflowCanceledStatus("Workflow has been canceled."),
                                                               cancellationToken)
                                        .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // The exception message goes into the failed status shown to the client, and the
                // full exception is logged at debug level.
                var errorMessage = $"Workflow {workflowRecord.WorkflowId} received an exception with message: {ex.Message}";
                _log?.Error(errorMessage).Debug(ex);

                await UpdateWorkflowStatusAndNotifyClientAsync(workflowRecord.ClientAppId, workflowRecord.WorkflowId, new WorkflowFailedStatus(errorMessage), cancellationToken).ConfigureAwait(false);

                // The bare throw rethrows the original exception with its stack trace after the
                // failed status has been sent.
                throw;
            }
            finally
            {
                // Cleanup runs for any recorded status other than completed: canceled, failed, or
                // a run cut short. If no status is recorded for the workflow, no cleanup runs. The
                // default token is CancellationToken.None, so an already cancelled workflow token
                // cannot abort cleanup.
                if (_workflowIdToCurrentWorkflowStatusDictionary.TryGetValue(workflowRecord.WorkflowId, out var status) && status is not WorkflowCompletedStatus)
                {
                    await CleanupWorkflowAsync(workflowRecord, workflow, eventBasedDatatypeStateChangeRequestIds, realtimeAlertsDatatypeStateChangeRequestIds, default).ConfigureAwait(false);
                }

                // The client's definitions entry is removed on every exit that reached the try
                // block, whether the workflow completed, was cancelled or failed.
                _clientAppIdToDefinitionsDictionary.TryRemove(workflowRecord.ClientAppId, out var _);
            }
        }
    }
}
