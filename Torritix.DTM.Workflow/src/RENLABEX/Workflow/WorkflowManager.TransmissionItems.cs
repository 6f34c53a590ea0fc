/*
 * Gathers the items due for one transmission schedule and streams the recorded workflow request
 * history. GetItemsForTransmissionAsync takes the datatype ids of each of the schedule's three
 * categories (collection, analysis, alert) in that order. It drains the matching async enumerator
 * for each category into its own list and returns the three lists as a tuple. An error while
 * enumerating is logged and rethrown, then caught and logged again at the outer level, so the
 * caller gets the lists as filled so far. GetWorkflowRequestHistoryAsync passes records from
 * _dataManager through under a linked cancellation token once initialization has been waited for.
 */
using DCF.Common;
using DCF.Interfaces;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Interfaces;
using Torritix.Client.Framework.Security;
using Torritix.RENLABEX.Workflow.Processing;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Exceptions;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.Interfaces;
using Torritix.TechHub.Common.PluginInterfaces.Analytics;
using Torritix.TechHub.Common.PluginInterfaces.Instrumentation;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;
using Torritix.TechHub.Sdk.Common.Utilities;
using Torritix.TechHub.Sdk.Common.Utilities.Extensions;
using Torritix.TechHub.Sdk.Exceptions;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Torritix.RENLABEX.Workflow.Interfaces;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Transmission.ClientRequestHandler.Interfaces;
using System.Net.Http;
using Torritix.RENLABEX.ConfigurationManager.Interfaces;
using Torritix.TechHub.Metadata;
using Torritix.TechHub.Metadata.Interfaces;
using System.Collections;
using Torritix.TechHub.Common.Teams;
using Torritix.TechHub.Data.Models;
using Torritix.RENLABEX.TransmissionData;
using Torritix.TechHub.Common.Legal;
using Torritix.Client.Framework.Security.Interfaces;
using Torritix.RENLABEX.Workflow.Common;
using Torritix.TechHub.Common.PluginInterfaces.Instrumentation.Collectors;
using Torritix.RENLABEX.Workflow.Processing.Models;
using Torritix.TechHub.Sdk.Common_NET;
using Torritix.TechHub.Sdk.Common.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Torritix.TechHub.Sdk.Common.Configuration;
using Torritix.TechHub.Sdk.Metadata;
using Torritix.TechHub.Platform.Common_NET;
using Torritix.TechHub.Common.Extensions;
using Torritix.TechHub.Sdk.Common.Diagnostics;

namespace Torritix.RENLABEX.Workflow
{
    public partial class WorkflowManager : IAgentPlugin, IWorkflowManager
    {
        #region Get items for transmission

        /// <summary>
        /// Gets all the new items in the datatype instance store for the specified transmission
        /// </summary>
        /// <param name="schedule">schedule to run</param>
        /// <returns>All the datatype instances since the last transmission</returns>
        public async ValueTask<(IEnumerable<WorkflowResult<ICollectionDatatypeItem>>, IEnumerable<WorkflowResult<IAnalysisDatatypeItem>>, IEnumerable<WorkflowResult<IAlertDatatypeItem>>)> GetItemsForTransmissionAsync(ClientAppId clientAppId, TelemetryTransmissionSchedule schedule, WorkflowRecord workflowRecord, CancellationToken ct)
        {
            // This check sits outside the try, so a token that is already cancelled throws to the
            // caller rather than being logged and swallowed by the outer catch.
            ct.ThrowIfCancellationRequested();
            // The lists are created before the try so the outer catch can still return them. If
            // the analysis enumeration fails after three items, the result is all collection
            // items, those three analysis items and an empty alert list.
            var collectionResults = new List<WorkflowResult<ICollectionDatatypeItem>>();
            var analysisResults = new List<WorkflowResult<IAnalysisDatatypeItem>>();
            var alertResults = new List<WorkflowResult<IAlertDatatypeItem>>();
            try
            {
                // A null schedule gives null ids and takes the else branch. Select is deferred, so
                // the ids are only read while GetCollectionDatatypeItemsAsync enumerates them.
                var collectionDatatypeIds = schedule?.CollectionDatatypes.Select(x => x.DatatypeId);
                        
                if (collectionDatatypeIds != null)
                {
                    try
                    {
                        // Items are appended in the order the enumerator yields them.
                        // ConfigureAwait(false) lets each continuation run without the captured
                        // synchronization context.
                        await foreach (var collection in GetCollectionDatatypeItemsAsync(clientAppId, workflowRecord.WorkflowId,collectionDatatypeIds, ct).ConfigureAwait(false))
                        {
                            collectionResults.Add(collection);
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error($"Exception while getting collection datatype items.  Error is {ex}");
                        // A bare throw keeps the original stack trace and hands the exception to
                        // the outer catch. That ends the gathering, so the analysis and alert
                        // categories are not fetched.
                        throw;
                    }
                }
                else
                {
                    _log.Info($"No collection data types defined for the schedule {schedule.Name}");
                }

                // This follows the same pattern as the collection step and runs only if that step
                // finished without an exception.
                var analysisDatatypeIds = schedule?.AnalysisDatatypes.Select(x => x.DatatypeId);
                        
                if (analysisDatatypeIds != null)
                {
                    try
                    {
                        await foreach (var analysisItem in GetAnalysisDatatypeItemsAsync(clientAppId, workflowRecord.WorkflowId,analysisDatatypeIds, ct).ConfigureAwait(false))
                        {
                            analysisResults.Add(analysisItem);
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error($"Exception while getting collection datatype items.  Error is {ex}");
                        throw;
                    }
                }
                else
                {
                    _log.Info($"No analysis data types defined for the schedule {schedule.Name}");
                }

                // Alerts come last, so a failure here leaves the collection and analysis lists
                // complete in the returned tuple.
                var alertDatatypeIds = schedule?.AlertDatatypes.Select(x => x.DatatypeId);
                        
                if (alertDatatypeIds != null)
                {
                    try
                    {
                        await foreach (var alertItem in GetAlertDatatypeItemsAsync(clientAppId, workflowRecord.WorkflowId, alertDatatypeIds, ct).ConfigureAwait(false))
                        {
                            alertResults.Add(alertItem);
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error($"Exception while getting collection datatype items.  Error is {ex}");
                        throw;
                    }
                }
                else
                {
                    _log.Info($"No analysis data types defined for the schedule {schedule.Name}");
                }
            }
            catch (Exception e)
            {
                // An OperationCanceledException raised during any enumeration also lands here
                // after being rethrown. Cancellation mid-way therefore returns partial lists
                // rather than throwing.
                _log?.Error($"GetItemsForTransmissionAsync: Occurring exception: {e.Message}");
            }

            // The tuple order is collection, analysis, alert, matching the order of the method's
            // declared return type.
            return (collectionResults, analysisResults, alertResults);
        }
        
        #endregion

        #region Workflow request history

        /// <summary>
        /// Gets the workflow requests recorded for the client within the specified time range
        /// </summary>
        /// <param name="clientAppId">client whose requests are returned</param>
        /// <param name="timeRange">time range to search</param>
        /// <param name="cancellationToken">token to cancel the enumeration</param>
        /// <returns>The recorded workflow requests</returns>
        public async IAsyncEnumerable<WorkflowRecord> GetWorkflowRequestHistoryAsync(ClientAppId clientAppId, TimeRange timeRange, [EnumeratorCancellation] CancellationToken cancellationToken)
        {
            // The token from LinkToken combines _tokenSource with the caller's token. The using
            // block disposes it when the enumeration completes or the consumer disposes the
            // enumerator early.
            using (var linkedTokenSource = _tokenSource.LinkToken(cancellationToken))
            {
                var token = linkedTokenSource.Token;
                // As an async iterator, this body first runs on the first MoveNextAsync call, not
                // when the method is called. A token that is already cancelled throws before any
                // waiting is done.
                token.ThrowIfCancellationRequested();
                // This call is synchronous and blocks the enumerating thread before any record is
                // requested from _dataManager.
                WaitForInitialization(token);

                // Records are yielded one at a time as _dataManager produces them, without
                // buffering, so cancelling the linked token stops the underlying enumeration too.
                await foreach (var record in _dataManager.GetWorkflowRequestHistoryAsync(clientAppId, timeRange, token).ConfigureAwait(false))
                {
                    yield return record;
                }
            }
        }

        #endregion
    }
}
