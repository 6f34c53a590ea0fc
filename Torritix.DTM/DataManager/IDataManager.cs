using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.PluginInterfaces.Analytics;
using Torritix.TechHub.Common.PluginInterfaces.Instrumentation;
using Torritix.TechHub.Common.PluginInterfaces.Transmission;
using Torritix.TechHub.Sdk.Common.DataManager;
using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Sdk.Common.PluginInterfaces.DataManager;

/// <summary>
/// The data manager plugin: keeps what the pipeline plugins store, such as the collected items, the transmission
/// queue, its subscribers and the notification states.
/// </summary>
public partial interface IDataManager : IAgentPlugin
{
    /// <summary>
    /// Stores the collected items and gives the row id of each, in the order of the items.
    /// </summary>
    Task<IEnumerable<long>> SaveCollectionDatatypeAsync(DatatypeId datatypeId, IEnumerable<ItemAndAppIds<ICollectionDatatypeItem>> items, CollectionReason reason, CancellationToken ct);

    /// <summary>
    /// The stored collected items of the datatype and item whose time stamps lie in the range, with their row ids.
    /// </summary>
    IAsyncEnumerable<(long, ICollectionDatatypeItem)> RetrieveSavedCollectionDataWithIdsAsync(DatatypeId datatypeId, ItemId itemId, DateTimeOffset fromTime, DateTimeOffset toTime, CancellationToken ct);

    Task<IEnumerable<long>> SaveAnalysisDatatypeAsync(DatatypeId datatypeId, IEnumerable<ItemAndAppIds<IAnalysisDatatypeItem>> items, CancellationToken ct);

    IAsyncEnumerable<(long, IAnalysisDatatypeItem)> RetrieveSavedAnalysisDataWithIdsAsync(DatatypeId datatypeId, ItemId itemId, DateTimeOffset fromTime, DateTimeOffset toTime, CancellationToken ct);

    IAsyncEnumerable<(long, IAlertDatatypeItem, string)> RetrieveSavedAlertDataWithIdsAsync(DatatypeId datatypeId, ItemId itemId, DateTimeOffset fromTime, DateTimeOffset toTime, CancellationToken ct);

    IAsyncEnumerable<(long, IAlertDatatypeItem, string)> RetrieveSavedAlertDataWithIdsAsync(DatatypeId datatypeId, ItemId itemId, TimeRange range, CancellationToken ct);

    Task PersistQueueItemAsync(DateTimeOffset actionTime, TransmissionDataUnit dataUnit, CancellationToken ct);

    Task RequeueItemAsync(DateTimeOffset actionTime, TransmissionDataUnit dataUnit, CancellationToken ct);

    Task RemoveQueueItemAsync(TransmissionId transmissionId, CancellationToken ct);

    Task<IEnumerable<(DateTimeOffset ActionTime, TransmissionDataUnit DataUnit)>> ReadPersistedQueueAsync(CancellationToken ct);

    Task PersistSubscriberAsync(ClientAppId clientAppId, TransmissionId transmissionId, CancellationToken ct);

    Task RemoveSubscriberAsync(ClientAppId clientAppId, TransmissionId transmissionId, CancellationToken ct);

    Task<IReadOnlyCollection<(ClientAppId ClientAppId, TransmissionId TransmissionId)>> GetSubscribersAsync(CancellationToken ct);

    /// <summary>
    /// The last state of the transmission that was persisted for the client, whether it was notified or not.
    /// </summary>
    Task<(TransmissionState? State, string Message, DateTimeOffset? NotificationTime)> GetCurrentNotificationStateAsync(ClientAppId clientAppId, TransmissionId transmissionId, CancellationToken ct);

    Task PersistCurrentNotificationStateAsync(ClientAppId clientAppId, TransmissionStatus transmissionStatus, CancellationToken ct);

    /// <summary>
    /// The last state of the transmission that the client was notified of.
    /// </summary>
    Task<TransmissionState?> GetNotifiedStateAsync(ClientAppId clientAppId, TransmissionId transmissionId, CancellationToken ct);

    Task PersistNotifiedStateAsync(ClientAppId clientAppId, TransmissionStatus transmissionStatus, CancellationToken ct);
}
