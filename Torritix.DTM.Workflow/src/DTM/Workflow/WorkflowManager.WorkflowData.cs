#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Interfaces;
using Torritix.DTM.ConfigurationManager.Interfaces;
using Torritix.DTM.TransmissionData;
using Torritix.DTM.Workflow.Common;
using Torritix.DTM.Workflow.Interfaces;
using Torritix.DTM.Workflow.Processing;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.PluginInterfaces;
using Torritix.TechHub.Common.PluginInterfaces.Analytics;
using Torritix.TechHub.Common.PluginInterfaces.Instrumentation;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;
using Torritix.TechHub.Sdk.Common.Utilities;
using Torritix.TechHub.Sdk.Common.Utilities.Extensions;
using Torritix.TechHub.Sdk.Exceptions;
using Torritix.TechHub.Sdk.Logging.Serialization.Impl;
using Torritix.TechHub.Sdk.Metadata;
using Destructurama;
using ILogger = cxLogger.ILogger;

#endregion

namespace Torritix.DTM.Workflow
{
    [DtpPlugin("{689DA439-A15C-4DD5-BB45-5D3732EF6DC0}", "Workflow Manager Plugin",
        "Provides access to workflow management"),
     PluginRequires(Id = "{8328a7f0-21b0-41cd-85bf-7e019afd273d}", Version = "3.6.7.9056",
         AllowDynamicResolving = true),

     PluginRequires(Id = "{ee7a4e17-f8e0-4e69-b7c3-3ee7f245880a}", Version = "3.6.7.9056",
         AllowDynamicResolving = true),

     PluginRequires(Id = "{e42712de-b325-4513-961f-46d454d00e43}", Version = "3.6.7.9056",
         AllowDynamicResolving = true),

     PluginRequires(Id = "{3C9306B7-CFBE-4936-8B45-B60C8ACA7EDC}", Version = "3.6.7.9056",
         AllowDynamicResolving = false)]
    public partial class WorkflowManager : IAgentPlugin, IWorkflowManager, IInitializationNotificationSupport
    {

        /// <summary>
        ///     Enumerates results from the datatype repository for the specified workflow ID and datatype IDs.
        ///     Data will only be returned for a workflow if it has completed all operations needed to prepare the data or if
        ///     a timeout has been reached (e.g. data had been collected and perhaps analyzed and attempted to send but
        ///     the miscollection had not yet reported an alert, the data will always be returned regardless of the state of the
        ///     workflow). However, alerts are only ever returned once a final alert state determination has been made.
        /// </summary>
        /// <param name="clientAppId">The client ID under which the data was saved.</param>
        /// <param name="workflowId">Workflow identifier </param>
        /// <param name="datatypeIds">
        ///     The specific set of datatypes to fetch (or null to disable filtering and fetch all
        ///     datatypes).
        /// </param>
        /// <param name="cancellationToken">Cancellation token for the asynchronous retrieval operation.</param>
        /// <returns>
        ///     An enumerable that asynchronously retrieves the next segment of workflow results.
        ///     Each element will contain the results for that unique datatype for the given workflow. That enumerable will
        ///     cease returning results once all available results for the workflow have been returned.
        /// </returns>
        private async IAsyncEnumerable<WorkflowResult<T>> RetrieveWorkflowData<T>(
        ClientAppId clientAppId, WorkflowId workflowId, IEnumerable<DatatypeId>? datatypeIds,
        Func<long, IEnumerable<DatatypeId>?, CancellationToken, IAsyncEnumerable<(DatatypeId, long?, Exception?)>> getDatatypeRowIdAndExceptionWithDatatypesFunc,
        Func<long, CancellationToken, IAsyncEnumerable<(DatatypeId, long?, Exception?)>> getDatatypeRowIdAndExceptionWithoutDatatypesFunc,
        Func<ClientAppId, IEnumerable<long>, CancellationToken, IAsyncEnumerable<(DatatypeId, T)>> retrieveSavedDataFunc,
        CancellationToken cancellationToken) where T : IDatatypeItem
        {
            // Links the caller's token with the manager's own token source, so either one cancels
            // the retrieval. The linked source is disposed when enumeration ends or is abandoned.
            using var linkedTokenSource = _tokenSource.LinkToken(cancellationToken);
            var ct = linkedTokenSource.Token;

            // An async iterator body runs only on the first MoveNextAsync, so this check and the
            // validation below happen then, not at the call.
            ct.ThrowIfCancellationRequested();

            if (datatypeIds != null)
            {
                // Each requested id gets its own result entries, so duplicates are rejected. For
                // example, [A, B, A] gives 3 against 2 distinct and throws before any database
                // access.
                if (datatypeIds.Count() != datatypeIds.Distinct().Count())
                {
                    throw new ArgumentException("Duplicate datatype identifiers", nameof(datatypeIds));
                }
            }

            var workflow =
            await _dataManager.GetWorkflowAsync(workflowId, ct).ConfigureAwait(false) ??
            throw new WorkflowException($"Workflow {workflowId} does not exist");

            // Checked before the row id is used, so an incomplete workflow fails before any
            // datatype rows are read.
            EnsureWorkflowIsComplete(workflow);

            // The row id keys the datatype lookups below; without it nothing can be fetched.
            if (workflow.RowId is not { } workflowRowId)
            {
                throw new WorkflowException($"Workflow {workflowId} does not have a row identifier!");
            }

            // The lookup is fully buffered so that grouping sees every row of a datatype before
            // anything is yielded.
            var datatypeRowIdAndExceptions =
            await (
            datatypeIds == null ?
            getDatatypeRowIdAndExceptionWithoutDatatypesFunc(workflowRowId, ct) :
            getDatatypeRowIdAndExceptionWithDatatypesFunc(workflowRowId, datatypeIds, ct)
            )
            .ToListAsync(ct)
            .ConfigureAwait(false);

            // One entry per datatype, holding its (row id, exception) pairs; a datatype may have
            // several rows.
            var datatypeResults = datatypeRowIdAndExceptions.GroupBy(x => x.Item1)
                                                            .ToDictionary(g => g.Key, g => g.Select(x => (x.Item2, x.Item3)));

            // With a filter, ids are walked in the caller's order, including ids that have no
            // rows. Without one, only datatypes that have rows are visited.
            foreach (var datatypeId in datatypeIds ?? datatypeResults.Keys)
            {
                // A requested id with no rows still yields one error result rather than being
                // skipped. Unfiltered keys always exist, so this only applies when filtering.
                if (datatypeIds != null && !datatypeResults.ContainsKey(datatypeId))
                {
                    yield return new WorkflowResult<T>(datatypeId, null,
                    new WorkflowException(new DtpException("Datatype could not be retrieved")));
                    continue;
                }

                var datatypeRecord = datatypeResults[datatypeId];

                // Rows without a row id carry only an exception and are left out of the data
                // fetch.
                var rowIds = datatypeRecord.Where(l => l.Item1.HasValue).Select(l => l.Item1!.Value);
                var savedData = await retrieveSavedDataFunc(clientAppId, rowIds, ct).ToListAsync(ct).ConfigureAwait(false);

                // Null and empty items are dropped; a datatype whose saved items are all empty is
                // treated as having no data.
                var values = savedData.Where(kvp => kvp.Item2 != null && !kvp.Item2.IsEmpty()).Select(kvp => kvp.Item2);

                // When data exists, a single result carries all of it, and any exceptions recorded
                // for that datatype are not reported.
                if (values.Any())
                {
                    yield return new WorkflowResult<T>(datatypeId, values, null);
                    continue;
                }

                // pertinent exceptions may be saved associated 
                // with a given datatype, e.g. from a plugin
                // that failed to process and save the expected data;
                // this gets passed back as a flag that data was attempted
                // to be collected for a given datatype but it failed
                var exceptions = datatypeRecord.Where(o => o.Item2 != null).Select(o => o.Item2);
                // Without data, one error result is yielded per recorded exception, with
                // non-workflow exceptions wrapped. A datatype with neither data nor exceptions
                // yields nothing.
                foreach (var ex in exceptions)
                {
                    yield return new WorkflowResult<T>(datatypeId, null,
                    ex is WorkflowException wfEx ? wfEx : new WorkflowException(ex!));
                }
            }
        }

        /// <summary>
        ///     Retrieves the raw telemetry data from the database, for one or more datatypes that were saved from a workflow of
        ///     an <see cref="TelemetryTransmissionSchedule" />.
        /// </summary>
        /// <param name="schedule">Transmission schedule defining which datatypes are retrieved.</param>
        /// <param name="clientAppId">Client application identifier.</param>
        /// <param name="workflowRecord">Workflow record for which telemetry data will be retrieved.</param>
        /// <param name="ct">Cancellation token for the asynchronous task.</param>
        /// <returns> A tuple of results per telemetry-related datatype group.</returns>
        private async Task<(
        IEnumerable<WorkflowResult<ICollectionDatatypeItem>> CollectionResults,
        IEnumerable<WorkflowResult<IAnalysisDatatypeItem>> AnalysisResults,
        IEnumerable<WorkflowResult<IAlertDatatypeItem>> AlertResults
        )>
        GetData(
        TelemetryTransmissionSchedule schedule,
        ClientAppId clientAppId, WorkflowRecord workflowRecord,
        CancellationToken ct
        )
        {
            // Flattens the datatypes of every platform identity, skipping identities with no
            // datatype list. The query is lazy and is only evaluated by the log call.
            var DatatypesRecorded = from item in workflowRecord.PlatformIdentities
                                    where item.Datatypes != null
                                    from datatype in item.Datatypes
                                    select datatype;
            _logger.Debug("DatatypesRecorded in this workflow: {Datatypes}", DatatypesRecorded);

            // Calling through the interface reaches the members even if they are implemented
            // explicitly.
            var manager = (IWorkflowManager)this;

            var collectionResults = new List<WorkflowResult<ICollectionDatatypeItem>>();
            var analyzedDatatypes = new List<WorkflowResult<IAnalysisDatatypeItem>>();
            var alertResults = new List<WorkflowResult<IAlertDatatypeItem>>();

            // Collection results are gathered regardless of the schedule's transmit flags.
            await foreach (var collectionResult in manager.GetInstrumentationDataAsync(clientAppId,
                                                 workflowId: workflowRecord.WorkflowId,
                                                 datatypeIds: schedule.CollectionDatatypeIds,
                                                 ct).ConfigureAwait(false))
            {
                _logger.Logd($"For the workflow {workflowRecord.WorkflowId}, the datatype {collectionResult.DatatypeId} " +
                             $"has results {(collectionResult.Result != null)}");
                _logger.Logd($"For the workflow {workflowRecord.WorkflowId}, the datatype {collectionResult.DatatypeId} " +
                             $"has exception {(collectionResult.Exception != null)}");

                collectionResults.Add(collectionResult);
            }

            // Analysis is fetched only when enabled and a list is given; a null list here means
            // nothing is fetched, and the result stays an empty list.
            if (schedule.TransmitAnalysis && schedule.AnalysisDatatypeIds != null)
            {
                await foreach (var analysisResult in manager.GetAnalysisDataAsync(clientAppId,
                                                                  workflowId: workflowRecord.WorkflowId,
                                                                  datatypeIds: schedule.AnalysisDatatypeIds,
                                                                  ct).ConfigureAwait(false))
                {
                    _logger.Logd($"For the workflow {workflowRecord.WorkflowId}, the datatype {analysisResult.DatatypeId} " +
                                 $"has results {analysisResult.Result != null}");
                    _logger.Logd($"For the workflow {workflowRecord.WorkflowId}, the datatype {analysisResult.DatatypeId} " +
                                 $"has exception {analysisResult.Exception != null}");

                    analyzedDatatypes.Add(analysisResult);
                }
            }

            // Same rule as analysis: alerts need both the flag and a non-null id list, otherwise
            // the alert list stays empty.
            if (schedule.TransmitAlerts && schedule.AlertDatatypeIds is not null)
            {
                await foreach (var alertResult in manager.GetAlertDataAsync(clientAppId,
                                                                workflowId: workflowRecord.WorkflowId,
                                                                datatypeIds: schedule.AlertDatatypeIds,
                                                                ct).ConfigureAwait(false))
                {
                    _logger.Logd($"For the workflow {workflowRecord.WorkflowId}, the datatype {alertResult.DatatypeId} " +
                                 $"has results {alertResult.Result != null}");
                    _logger.Logd($"For the workflow {workflowRecord.WorkflowId}, the datatype {alertResult.DatatypeId} " +
                                 $"has exception {alertResult.Exception != null}");

                    alertResults.Add(alertResult);
                }
            }

            // All three lists are fully buffered and never null; skipped groups come back empty.
            return (collectionResults, analyzedDatatypes, alertResults);
        }
    }
}
