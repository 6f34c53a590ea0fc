/*
 * Streams, without repeats, the datatype identifiers requested for alerts by a finished workflow.
 * It loads the workflow record through _dataManager, checks that the workflow exists, is completed
 * and has a row identifier, then reads the alert datatype requests stored under that row.
 */
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Interfaces;
using Torritix.Client.Framework.Messaging.MessageProxyTypes;
using Torritix.Client.Framework.Security.Interfaces;
using Torritix.RENLABEX.ConfigurationManager.Interfaces;
using Torritix.RENLABEX.Datatypes.StatusRegister;
using Torritix.RENLABEX.Instrumentation.ClientRequestHandler.Interfaces;
using Torritix.TechHub.Analytics.ClientRequestHandler.Interfaces;
using Torritix.TechHub.Analytics.ClientRequestHandler.Interfaces.AnalysisScheduleAccess;
using Torritix.TechHub.Analytics.ClientRequestHandler.Interfaces.DatatypeAccess;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.PluginInterfaces.Analytics;
using Torritix.TechHub.Common.PluginInterfaces.Instrumentation;
using Torritix.TechHub.Exceptions;
using Torritix.TechHub.Instrumentation.ClientRequestHandler.Interfaces;
using Torritix.TechHub.Instrumentation.ClientRequestHandler.Interfaces.CollectionConfig;
using Torritix.TechHub.Platform.Common;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.AccessModifiers;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;
using Torritix.TechHub.Sdk.Common.TechHubTypes;
using Torritix.TechHub.Sdk.Common.Utilities.Extensions;
using Torritix.TechHub.Sdk.DatatypeMetadata;
using Torritix.TechHub.Sdk.Exceptions;
using Torritix.TechHub.Sdk.Metadata;
using Torritix.TechHub.Transmission.ClientRequestHandler.Interfaces;
using Torritix.TechHub.Transmission.ClientRequestHandler.Interfaces.CollectionDestination;
using Torritix.TechHub.Transmission.ClientRequestHandler.Interfaces.ConfigurationManager;
using Torritix.TechHub.Transmission.ClientRequestHandler.Interfaces.ProcessingDestination;
using Torritix.TechHub.Transmission.ClientRequestHandler.Interfaces.ValidationDestination;
using Torritix.TransmissionData.Data.Provider.ClientRequestHandler.Interfaces;
using Torritix.TransmissionData.Data.Provider.ClientRequestHandler.Interfaces.Collection;
using Torritix.TransmissionData.Data.Provider.ClientRequestHandler.Interfaces.ConfigurationManager;
using Torritix.TransmissionData.Data.Provider.ClientRequestHandler.Interfaces.Processing;
using Torritix.TransmissionData.Data.Provider.ClientRequestHandler.Interfaces.Results;
using Torritix.TransmissionData.Data.Provider.ClientRequestHandler.Interfaces.Validation;
using Torritix.TransmissionData.Shared.Common.Resources;
using System.Runtime.CompilerServices;

namespace Torritix.RENLABEX.Workflow;

public partial class WorkflowManager : IAgentPlugin, IFrameworkPlugin, IWorkflowManager, IInitializationNotificationSupport, IDisposable
{
    #region Methods

    /// <summary>
    /// Because this is an async iterator, none of the checks or data reads run when it is called.
    /// They run on the first MoveNextAsync, so each WorkflowException surfaces at the consumer's
    /// first await foreach step.
    /// </summary>
    private async IAsyncEnumerable<DatatypeId> GetRequestedDataTypes(
        WorkflowId        workflowId,
        [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        // The using disposes this source when the enumeration ends, including when the consumer
        // stops early, because disposing the async enumerator runs the pending using.
        using var cancellationTokenSource = _tokenSource.LinkToken(cancellationToken);
        var linkedToken = cancellationTokenSource.Token;
        // A null record means the identifier matched no stored workflow.
        var record = await _dataManager.GetWorkflowAsync(workflowId, linkedToken).ConfigureAwait(false);
        if (record is null) throw new WorkflowException($"Workflow {
            workflowId} does not exist");
        // Only a WorkflowCompletedStatus passes. Any other status, such as a running workflow,
        // throws here before any datatypes are read.
        if (record.Status is not WorkflowCompletedStatus) throw new WorkflowException($"Workflow {
            workflowId} is not completed");
        // RowId is nullable, and its Value is used below as the key for the request lookup, so a
        // missing value must be rejected first.
        var rowId = record.RowId;
        if (rowId is null) throw new WorkflowException($"Workflow {
            workflowId} does not have a row identifier");
        // Tracks identifiers already yielded.
        var returned                 = new HashSet<DatatypeId>();
        await foreach (var request in _dataManager
                                     .GetRequestedAlertDatatypesAsync(
                                         rowId.Value,
                                         linkedToken)
                                     .ConfigureAwait(false))
        {
            // Only the first tuple element is used; any other element of the request is ignored.
            var datatypeId = request.Item1;
            // Add returns false for an identifier already seen, so requests A, B, A yield A then
            // B, keeping first-seen order.
            if (!returned.Add(datatypeId)) continue;
            yield return datatypeId;
        }
    }

    #endregion
}
