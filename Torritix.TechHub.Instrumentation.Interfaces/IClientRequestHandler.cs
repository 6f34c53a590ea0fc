using Torritix.DTM.Workflow.Interfaces;
using Torritix.TechHub.Common.PluginInterfaces.Instrumentation;
using Torritix.TechHub.Sdk.Common.DataManager;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;

namespace Torritix.TechHub.Instrumentation;

/// <summary>
/// The agent's instrumentation request handler, as client applications and the workflows call it: collections are
/// run and scheduled for a registered client and their stored rows read back.
/// </summary>
public partial interface IClientRequestHandler : IInitializationNotificationSupport
{
    Task<bool> RegisterAsync(ClientAppId clientAppId, CancellationToken ct);

    /// <summary>
    /// Collects the datatype every <paramref name="interval"/> (else its default interval) for <paramref name="duration"/>.
    /// </summary>
    Task<CollectionRequestId> StartPeriodicCollectionRequestAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId, TimeSpan interval, TimeSpan duration, CancellationToken ct);

    Task<CollectionRequestId> StartPeriodicCollectionRequestAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId, TimeSpan duration, CancellationToken ct);

    Task CancelPeriodicCollectionRequestAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId, CancellationToken ct);

    /// <summary>
    /// Turns on the collection of an event datatype for <paramref name="duration"/>; undone by <see cref="UndoDatatypeStateRequestAsync"/>.
    /// </summary>
    Task<DatatypeStateChangeRequestId> EnableEventBasedDatatypeAsync(ClientAppId clientAppId, DatatypeId datatypeId, TimeSpan duration, CancellationToken ct);

    Task UndoDatatypeStateRequestAsync(ClientAppId clientAppId, DatatypeStateChangeRequestId requestId, CancellationToken ct);

    /// <summary>
    /// Collects the datatype now and gives the stored items with their row ids.
    /// </summary>
    Task<List<(long RowId, ICollectionDatatypeItem Item)>> CollectDatatypeAndRowIdsAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId, CancellationToken ct);

    /// <summary>
    /// The row ids of the datatype's items stored in the range for this client.
    /// </summary>
    Task<IEnumerable<long>> RetrieveCollectionDataRowIdsForClientAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId, TimeRange timeFrame, CancellationToken ct);

    Task<IEnumerable<long>> RetrieveCollectionDataRowIdsAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId, TimeRange timeFrame,
        TelemetryInstrumentationRetrievalOption retrievalOption, CancellationToken ct);

    /// <summary>
    /// The client's collected items from <paramref name="startTime"/>, within the relative range (back from now) or the
    /// absolute range, one result per datatype.
    /// </summary>
    Task<IEnumerable<WorkflowResult<ICollectionDatatypeItem>>> GetCollectedItems(ClientAppId clientAppId, DateTimeOffset startTime,
        RelativeTimeRange relativeTimeRange, AbsoluteTimeRange absoluteTimeRange, CancellationToken ct);
}

/// <summary>
/// Which of a datatype's stored rows a workflow reads: all in the range, or only those that the client has not been
/// handed yet.
/// </summary>
public enum TelemetryInstrumentationRetrievalOption
{
    All,
    FromLastSeenMark,
}
