using Torritix.TechHub.Common.PluginInterfaces.Instrumentation;
using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Instrumentation.Interfaces;

/// <summary>
/// Collects datatypes for the client applications, through the collector plugins that support them.
/// </summary>
public interface ICollectionManager
{
    /// <summary>
    /// Collects the datatype now and stores the items for the client.
    /// </summary>
    Task<IEnumerable<ICollectionDatatypeItem>> CollectDatatypeAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId, TimeSpan maximumAge, CancellationToken ct);

    /// <summary>
    /// Collects the datatype, accepting stored items no older than the datatype's default collection interval.
    /// </summary>
    Task<IEnumerable<ICollectionDatatypeItem>> CollectDatatypeUsingDefaultAgeAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId, CancellationToken ct);

    /// <summary>
    /// Starts collecting the datatype every interval of the request until its duration ends or it is cancelled.
    /// </summary>
    Task<CollectionRequestId> RequestCollectionAsync(CollectionRequestData request, CancellationToken ct);

    Task CancelCollectionRequestAsync(CollectionRequestId requestId, CancellationToken ct);

    /// <summary>
    /// Turns the collection of an event datatype on or off in the collectors that support it: the first request that
    /// turns it on activates them, the end of the last one deactivates them.
    /// </summary>
    Task ChangeDatatypeStateAsync(DatatypeId datatypeId, bool active, CancellationToken ct);
}
