using Torritix.Client.Framework.Common;
using Torritix.TechHub.Common.PluginInterfaces.Instrumentation;
using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Instrumentation;

/// <summary>
/// What the orchestrator asks of the instrumentation request handler.
/// </summary>
public partial interface IClientRequestHandler
{
    Task<bool> UnregisterAsync(ClientAppId clientAppId, CancellationToken ct);

    /// <summary>
    /// Collects the datatype, accepting stored items no older than the maximum age, and stores them for the client.
    /// </summary>
    Task<IEnumerable<ICollectionDatatypeItem>> CollectDatatypeAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId, TimeSpan maximumAge, CancellationToken ct);

    /// <summary>
    /// The stored items of the datatype whose time stamps lie in the range.
    /// </summary>
    IAsyncEnumerable<ICollectionDatatypeItem> RetrieveCollectionDataAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId, DateTimeOffset fromTime, DateTimeOffset toTime, CancellationToken ct);

    /// <summary>
    /// Hands the observer each new value of the datatype until the returned subscription is disposed.
    /// </summary>
    Task<IMarshalableDisposable> SubscribeToDatatypeAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId, IObserver<DatatypeStreamingArg> observer, CancellationToken ct);
}
