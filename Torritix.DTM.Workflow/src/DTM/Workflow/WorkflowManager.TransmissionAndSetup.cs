/*
 * Sends a workflow's data once per transmission schedule and records how each attempt ended. It
 * also gathers collection, analysis and alert items for one schedule, registers a requesting
 * client with both the instrumentation and analytics handlers, and sets up periodic collection,
 * event-based collection and custom realtime alert monitoring. Transmission first blocks until
 * initialization has been signalled. For each schedule it then updates the workflow status,
 * fetches the data unit, transmits it and writes a transmission entry through the data manager.
 * The three configure methods each start one request per matching action and return the started
 * request ids apart from the datatype ids that failed, so one failure does not stop the rest.
 * Cleanup takes request ids of the same types the event-based and realtime alert configure methods
 * return, and undoes them.
 */
using System.Runtime.InteropServices;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Interfaces;
using Torritix.Client.Framework.Security.Interfaces;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.PluginInterfaces.Analytics;
using Torritix.TechHub.Common.PluginInterfaces.Instrumentation;
using Torritix.TechHub.Metadata;
using Torritix.TechHub.Metadata.Interfaces;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;
using Torritix.TechHub.Sdk.Common.Utilities.Extensions;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Torritix.TechHub.Sdk.Exceptions;

namespace Torritix.DTM.Workflow
{
    /// <summary>
    /// This class represents  DCF framework plug-in for Workflow.
    /// </summary>
    public partial class WorkflowManager : IAgentPlugin, IFrameworkPlugin, IWorkflowManager, IInitializationNotificationSupport, IDisposable
    {
        /// <summary>
        /// Schedules are sent in order, and each one gets a transmission entry. Success stores the
        /// real transmission id with an empty reason. Missing consent stores NoTelemetryConsent and moves on
        /// to the next schedule. Any other failure stores Failed and rethrows, so later schedules
        /// are not attempted.
        /// </summary>
        internal async Task TransmitWorkflowDataAsync(ClientAppId clientAppId, string productName, string productVersion, WorkflowRecord workflowRecord, IEnumerable<TelemetryTransmissionSchedule> schedules, CancellationToken cancellationToken)
        {
            // Either the caller's token or the manager's own token source can cancel the linked
            // token, and the linked source is disposed when the method returns. The status update
            // and the transmit call receive the caller's token instead of the linked one.
            using var cts = _tokenSource.LinkToken(cancellationToken);
            var ct = cts.Token;

            // Cancellation is checked before the possibly blocking wait, so a token that is
            // already cancelled never waits on initialization.
            ct.ThrowIfCancellationRequested();
            WaitForInitialization(ct);

            // Schedules run strictly one after another. An empty sequence returns without writing
            // any transmission entry.
            foreach (TelemetryTransmissionSchedule schedule in schedules)
            {
                try
                {
                    // The workflow is marked as transmitting for this schedule before any data is
                    // fetched. If this update throws, the generic catch below records the schedule
                    // as Failed.
                    await UpdateWorkflowStatusAndNotifyClientAsync(workflowRecord.ClientAppId, workflowRecord.WorkflowId, new WorkflowTransmittingOnDatasetReadyStatus(schedule.Name, schedule.ScheduleTime.ToString().ToTransmissionScheduleTime()), cancellationToken).ConfigureAwait(false);

                    var clientInformation = new ClientInformation(clientAppId, productName, productVersion);
                    // An empty collection expression is passed as the second argument.
                    var tdu = await GetTduForTransmissionScheduleAsync(new TransmissionScheduleRequest(workflowRecord.WorkflowId, schedule.Name, clientInformation), [], ct).ConfigureAwait(false);
                    // The schema id, priority and transmission option come from the schedule. The
                    // app metadata is copied into a new dictionary for the call.
                    var transmissionId = await _transmissionHelper.TransmitDataAsync(
                        clientInformation,
                        TransmissionHelper.CreateTduConfiguration(schedule.SchemaId, schedule.Priority.ToPriority(), schedule.TransmissionOption.ToTransmissionOptions()),
                        tdu,
                        schedule.AppMetadata.ToDictionary(x => x.Key, x => x.Value),
                        cancellationToken).ConfigureAwait(false);

                    _log?.Info($"TransmitWorkflowDataAsync[CollectionDatatypeWithItem + AnalysisDatatypeWithItem] + AlertDatatypeWithItem: transmissionId = [{transmissionId}]");

                    // workflowRecord.RowId must have a value, because every transmission entry for
                    // this workflow is keyed by it. The empty string in the reason slot marks a
                    // successful transmission.
                    await _dataManager.UpdateWorkflowTransmissionEntryAsync(workflowRecord.RowId!.Value, transmissionId, schedule.Name, schedule.ScheduleTime.ToString(), string.Empty, ct).ConfigureAwait(false);
                }
                catch (NoTelemetryConsentException ntce)
                {
                    _log.Error($"Error while transmitting data for workflow id {workflowRecord.WorkflowId}, schedule {schedule.Name} as there is no consent for transmission. Exception is {ntce}");
                    // No real transmission id exists, so a newly generated GUID fills the id. The
                    // loop then continues with the next schedule.
                    await _dataManager.UpdateWorkflowTransmissionEntryAsync(workflowRecord.RowId!.Value, new TransmissionId(Guid.NewGuid().ToString()!), schedule.Name, schedule.ScheduleTime.ToString(), NonTransmissionReasonKind.NoTelemetryConsent.ToString(), ct).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    // Cancellation of the linked token also lands here as an
                    // OperationCanceledException, so it is recorded as Failed too.
                    _log.Error($"Error while transmitting data for workflow id {workflowRecord.WorkflowId}, schedule {schedule.Name}. Exception is {ex}");
                    await _dataManager.UpdateWorkflowTransmissionEntryAsync(workflowRecord.RowId!.Value, new TransmissionId(Guid.NewGuid().ToString()!), schedule.Name, schedule.ScheduleTime.ToString(), NonTransmissionReasonKind.Failed.ToString(), ct).ConfigureAwait(false);
                    // Rethrowing with a bare throw keeps the original stack trace. It ends the
                    // loop, so entries already written for earlier schedules stay and later
                    // schedules get none.
                    throw;
                }
            }
        }

        /// <summary>
        /// Collected items are read from the instrumentation handler, starting at the
        /// instrumentation record's start time. Analysis and alert items are read from the
        /// analytics handler, starting at the analytics record's start time. Both receive the same
        /// optional time range, and when neither range is set both are passed as null.
        /// </summary>
        async Task<(IEnumerable<WorkflowResult<ICollectionDatatypeItem>>, IEnumerable<WorkflowResult<IAnalysisDatatypeItem>> analysisResults, IEnumerable<WorkflowResult<IAlertDatatypeItem>> alertResults)> GetItemsForTransmissionAsync(ClientAppId clientAppId, WorkflowRecord workflowRecord, TelemetryTransmissionSchedule schedule, CancellationToken ct)
        {
            // For example, a schedule that has both a relative and an absolute range throws here,
            // before any status update or item fetch.
            if (schedule.RelativeTimeRange is not null && schedule.AbsoluteTimeRange is not null)
            {
                throw new ArgumentException("Both '" + nameof(schedule.RelativeTimeRange) + "' and '" + nameof(schedule.AbsoluteTimeRange) +
                                            "' have values set. Only one can be set.");
            }
            RelativeTimeRange? relativeTimeRange = schedule.RelativeTimeRange;
            AbsoluteTimeRange? absoluteTimeRange = schedule.AbsoluteTimeRange;

            await UpdateWorkflowStatusAndNotifyClientAsync(workflowRecord.ClientAppId, workflowRecord.WorkflowId, new WorkflowTransmittingOnDatasetReadyStatus(schedule.Name, schedule.ScheduleTime.ToString().ToTransmissionScheduleTime()), ct).ConfigureAwait(false);

            var collectionResults = await _instrumentationCRH.GetCollectedItems(clientAppId, workflowRecord.InstrumentationWorkflowRecord.StartTime, relativeTimeRange, absoluteTimeRange, ct).ConfigureAwait(false);

            var analyticsResults = await _analyticsCRH.GetItems(clientAppId, workflowRecord.AnalyticsWorkflowRecord.StartTime, relativeTimeRange, absoluteTimeRange, ct).ConfigureAwait(false);

            return (collectionResults, analyticsResults.AnalysisItems, analyticsResults.AlertItems);
        }

        /// <summary>
        /// Each registration is attempted independently, so an exception from the instrumentation
        /// handler does not skip the analytics one. The method returns true only when both return
        /// true. For example, if instrumentation throws and analytics returns true, the result is
        /// false and the exception is only logged.
        /// </summary>
        async Task<bool> TryRegisterWorkflowRequestingClientAsync(ClientAppId clientAppId, CancellationToken ct)
        {
            var initializedCrh = false;
            var analyticsCrh = false;
            try
            {
                initializedCrh = await _instrumentationCRH.RegisterAsync(clientAppId, ct).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // The short message is logged as an error, and the full exception is chained to
                // debug output.
                _log?.Error($"Failed to register client {clientAppId} with exception message: {ex.Message} with Instrumentation CRH").Debug(ex);
            }

            try
            {
                analyticsCrh = await _analyticsCRH.RegisterAsync(clientAppId, ct).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _log?.Error($"Failed to register client {clientAppId} with exception message: {ex.Message} with Analytics CRH").Debug(ex);
            }

            return initializedCrh && analyticsCrh;
        }

        /// <summary>
        /// Periodic collection for the whole workflow is cancelled first, and any exception from
        /// that step propagates. Event-based requests are then undone through the instrumentation
        /// handler, and realtime alert requests are cancelled through the analytics handler.
        /// </summary>
        async Task CleanupWorkflowAsync(WorkflowRecord workflowRecord, Workflow workflow, IEnumerable<DatatypeStateChangeRequestId>? eventBasedDatatypeStateChangeRequestIds, IEnumerable<DatatypeStateChangeRequestId>? realtimeAlertsDatatypeStateChangeRequestIds, CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(workflowRecord, nameof(workflowRecord));
            ArgumentNullException.ThrowIfNull(workflowRecord.WorkflowId);
            ArgumentNullException.ThrowIfNull(workflowRecord.ClientAppId);

            _log?.Info($"Cleaning up workflow {workflowRecord.WorkflowId}..");

            await CancelPeriodicDatatypeCollectionAsync(workflowRecord.ClientAppId, workflow, cancellationToken).ConfigureAwait(false);

            // A null list means nothing of that kind was set up, and it is skipped.
            if (eventBasedDatatypeStateChangeRequestIds is not null)
            {
                foreach (var requestId in eventBasedDatatypeStateChangeRequestIds)
                {
                    // Each undo is wrapped on its own, so a failure, including cancellation, is
                    // logged as a warning and the remaining request ids are still processed.
                    try
                    {
                        await _instrumentationCRH.UndoDatatypeStateRequestAsync(workflowRecord.ClientAppId, requestId, cancellationToken).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        _log?.Warning($"Failed to undo datatype state change for event based datatype with request id {requestId} for workflow {workflowRecord.WorkflowId} with exception message: {ex.Message}").Debug(ex);
                    }
                }
            }

            if (realtimeAlertsDatatypeStateChangeRequestIds is not null)
            {
                foreach (var requestId in realtimeAlertsDatatypeStateChangeRequestIds)
                {
                    try
                    {
                        // Realtime alert request ids are released through the analytics handler,
                        // not the instrumentation handler used for event-based ones.
                        await _analyticsCRH.CancelRealtimeAlertMonitoringRequestAsync(workflowRecord.ClientAppId, requestId, cancellationToken).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        _log?.Warning($"Failed to undo datatype state change for realtime alert with request id {requestId} for workflow {workflowRecord.WorkflowId} with exception message: {ex.Message}").Debug(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Blocks the calling thread synchronously. If the event is not yet set but the
        /// initialization conditions already hold, initialization is signalled first. If the
        /// conditions do not hold, the wait lasts until the event is set or the token cancels, and
        /// cancellation throws OperationCanceledException.
        /// </summary>
        private void WaitForInitialization(CancellationToken cancellationToken)
        {
            if (_initializationEvent.IsSet == false)
            {
                if (_notificationSupport.InitializationConditionsMet())
                {
                    _notificationSupport.SignalInitialization();
                }
                _initializationEvent.Wait(cancellationToken);
            }
        }

        /// <summary>
        /// Handles only datatypes whose key trigger is Periodic, that have a collect action, and
        /// whose action mode is Configure.
        /// </summary>
        private async Task<(IEnumerable<CollectionRequestId> collectionRequestIds, IEnumerable<DatatypeId> failedDatatypeIds)> ConfigurePeriodicDatatypeCollectionAsync(ClientAppId clientAppId, Workflow workflow, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // The query is lazy and is evaluated once by the foreach below.
            var datatypeCollectActions = workflow.Telemetry.Instrumentation.Datatypes
                .Where(d => d.Key.Trigger == CollectionTrigger.Periodic && d.Value.HasCollectAction)
                .Select(d => d.Value.Collect!)
                .Where(d => d.ActionMode == Interfaces.Workflows.TelemetryDatatypeActionMode.Configure);

            var collectionRequestIds = new List<CollectionRequestId>();
            var failedDatatypeIds = new List<DatatypeId>();

            foreach (var action in datatypeCollectActions)
            {
                try
                {
                    CollectionRequestId requestId;

                    // When the action has a custom interval, the overload that takes the interval
                    // is used. Otherwise the handler's overload without an interval is called.
                    if (action.CustomCollectionInterval.HasValue)
                    {
                        // A missing duration is passed as the default value of its type rather
                        // than being rejected.
                        requestId = await _instrumentationCRH.StartPeriodicCollectionRequestAsync(clientAppId, action.DatatypeMetadata.DatatypeId, ItemId.All, action.CustomCollectionInterval.Value, action.Duration.GetValueOrDefault(), cancellationToken).ConfigureAwait(false);
                        collectionRequestIds.Add(requestId);
                    }
                    else
                    {
                        requestId = await _instrumentationCRH.StartPeriodicCollectionRequestAsync(clientAppId, action.DatatypeMetadata.DatatypeId, ItemId.All, action.Duration.GetValueOrDefault(), cancellationToken).ConfigureAwait(false);
                        collectionRequestIds.Add(requestId);
                    }
                }
                catch (Exception ex)
                {
                    _log?.Error($"Failed to configure periodic collection for {action.DatatypeMetadata.Name} with exception message: {ex.Message}").Debug(ex);
                    // A failed datatype is recorded and the loop continues, so the result can
                    // contain both started request ids and failed ids.
                    failedDatatypeIds.Add(action.DatatypeMetadata.DatatypeId);
                }
            }

            return (collectionRequestIds, failedDatatypeIds);
        }

        /// <summary>
        /// Handles only event-triggered datatypes with a collect action whose on-demand snapshot
        /// flags are None. Actions that carry any snapshot flag are left out.
        /// </summary>
        private async Task<(IEnumerable<DatatypeStateChangeRequestId> DatatypeStateChangeRequestIds, IEnumerable<DatatypeId> FailedDatatypeIds)> ConfigureEventBasedDatatypeCollectionAsync(ClientAppId clientAppId, Workflow workflow, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            var eventBasedDatatypeCollectActions = workflow.Telemetry.Instrumentation.Datatypes
                .Where(d => d.Key.Trigger == CollectionTrigger.Event && d.Value.HasCollectAction)
                .Select(d => d.Value.Collect!)
                .Where(d => d.OnDemandSnapshot == Interfaces.Workflows.TelemetryInstrumentationCollectOnDemandSnapshotFlags.None);

            var datatypeStateChangeRequestIds = new List<DatatypeStateChangeRequestId>();
            var failedDatatypeIds = new List<DatatypeId>();

            foreach (var action in eventBasedDatatypeCollectActions)
            {
                try
                {
                    // The returned state change request id is what the event-based branch of
                    // cleanup later undoes.
                    var requestId = await _instrumentationCRH.EnableEventBasedDatatypeAsync(clientAppId, action.DatatypeMetadata.DatatypeId, action.Duration.GetValueOrDefault(), cancellationToken).ConfigureAwait(false);
                    datatypeStateChangeRequestIds.Add(requestId);
                }
                catch (Exception ex)
                {
                    _log?.Error($"Failed to configure event based collection for {action.DatatypeMetadata.Name} with exception message: {ex.Message}").Debug(ex);
                    failedDatatypeIds.Add(action.DatatypeMetadata.DatatypeId);
                }
            }

            return (datatypeStateChangeRequestIds, failedDatatypeIds);
        }

        /// <summary>
        /// Handles only alert datatypes whose metadata is an IAlertDatatypeMetadata of
        /// AlertType.Custom and that have a monitor action. Other alert types are never monitored
        /// here.
        /// </summary>
        private async Task<(IEnumerable<DatatypeStateChangeRequestId> DatatypeStateChangeRequestIds, IEnumerable<DatatypeId> FailedDatatypeIds)> ConfigureRealtimeAlertsAsync(ClientAppId clientAppId, Workflow workflow, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            var customAlertsForMonitoring = workflow.Telemetry.Analytics.Datatypes.Alert
                .Where(d => d.DatatypeMetadata is IAlertDatatypeMetadata alertDatatypeMetadata && alertDatatypeMetadata.AlertType == AlertType.Custom && d.HasMonitorAction)
                .Select(d => d.Monitor!);

            var customAlertRequestIds = new List<DatatypeStateChangeRequestId>();
            var failedDatatypeIds = new List<DatatypeId>();

            foreach (var action in customAlertsForMonitoring)
            {
                try
                {
                    await Task.CompletedTask;
                    // The action's duration is passed as is, without the default fallback used by
                    // the collection methods.
                    var requestId = await _analyticsCRH.MonitorRealtimeAlertAsync(clientAppId, action.DatatypeMetadata.DatatypeId, action.Duration, cancellationToken).ConfigureAwait(false);
                    customAlertRequestIds.Add(requestId);
                }
                catch (Exception ex)
                {
                    _log?.Error($"Failed to configure realtime alert for {action.DatatypeMetadata.Name} with exception message: {ex.Message}").Debug(ex);
                    failedDatatypeIds.Add(action.DatatypeMetadata.DatatypeId);
                }
            }

            // Failed datatypes are returned alongside the successful request ids instead of being
            // thrown, so the caller decides how to treat a partial setup.
            return (customAlertRequestIds, failedDatatypeIds);
        }
    }
}
