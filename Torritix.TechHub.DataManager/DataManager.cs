using System.Collections.Concurrent;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.PluginInterfaces.Analytics;
using Torritix.TechHub.Common.PluginInterfaces.Instrumentation;
using Torritix.TechHub.Common.PluginInterfaces.Transmission;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.DataManager;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;
using Torritix.TechHub.Sdk.Common.PluginInterfaces.DataManager;
using Torritix.TechHub.Sdk.Common.PluginInterfaces.DataManager;

namespace Torritix.TechHub.DataManager;

/// <summary>
/// Keeps what the pipeline plugins store: the collected items, the transmission queue, its subscribers and the notification states. It
/// reads them from memory and writes each change through to its store in the agent's database folder, from which a new data manager
/// reads them back after a restart.
/// </summary>
[Plugin("{3C9306B7-CFBE-4936-8B45-B60C8ACA7EDC}", "Data Manager Plugin", Version = "3.6.7.9056", Description = "Stores the data of the telemetry pipeline")]
[PublishedInterface(typeof(IDataManager))]
public partial class DataManager : BaseAgentPlugin, IDataManager
{
    private readonly ConcurrentDictionary<long, (DatatypeId DatatypeId, ICollectionDatatypeItem Item, ClientAppId[] AppIds)> _collectionRows = new();
    private readonly ConcurrentDictionary<long, (DatatypeId DatatypeId, IAnalysisDatatypeItem Item, ClientAppId[] AppIds)> _analysisRows = new();
    private long _lastRowId;
    private readonly ConcurrentDictionary<TransmissionId, (DateTimeOffset ActionTime, TransmissionDataUnit DataUnit)> _queue = new();
    private readonly ConcurrentDictionary<(ClientAppId, TransmissionId), byte> _subscribers = new();
    private readonly ConcurrentDictionary<(ClientAppId, TransmissionId), TransmissionStatus> _currentStates = new();
    private readonly ConcurrentDictionary<(ClientAppId, TransmissionId), TransmissionState> _notifiedStates = new();
    private readonly RecordStore _store;

    public DataManager(IAgent agent)
        : base(agent, "DataManager")
    {
        _store = new RecordStore(KnownFolders.Database, Log);
        Load("CollectionRow", _collectionRows);
        Load("AnalysisRow", _analysisRows);
        Load("Queue", _queue);
        Load("Subscriber", _subscribers);
        Load("CurrentState", _currentStates);
        Load("NotifiedState", _notifiedStates);
        LoadWorkflows();
        Load("BundleRecord", _bundleRecords);
        _lastRowId = _collectionRows.Keys.Concat(_analysisRows.Keys).Concat(_workflows.Keys).DefaultIfEmpty().Max();
    }

    public Task<IEnumerable<long>> SaveCollectionDatatypeAsync(DatatypeId datatypeId, IEnumerable<ItemAndAppIds<ICollectionDatatypeItem>> items, CollectionReason reason, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        var rowIds = new List<long>();
        foreach (var item in items)
        {
            long rowId = Interlocked.Increment(ref _lastRowId);
            Keep("CollectionRow", _collectionRows, rowId, (datatypeId, item.Item, item.AppIds.ToArray()));
            rowIds.Add(rowId);
        }

        return Task.FromResult<IEnumerable<long>>(rowIds);
    }

    public IAsyncEnumerable<(long, ICollectionDatatypeItem)> RetrieveSavedCollectionDataWithIdsAsync(DatatypeId datatypeId, ItemId itemId, DateTimeOffset fromTime, DateTimeOffset toTime, CancellationToken ct) =>
        Select(_collectionRows, datatypeId, itemId, fromTime, toTime, ct).ToAsyncEnumerable();

    public Task<IEnumerable<long>> SaveAnalysisDatatypeAsync(DatatypeId datatypeId, IEnumerable<ItemAndAppIds<IAnalysisDatatypeItem>> items, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        var rowIds = new List<long>();
        foreach (var item in items)
        {
            long rowId = Interlocked.Increment(ref _lastRowId);
            Keep("AnalysisRow", _analysisRows, rowId, (datatypeId, item.Item, item.AppIds.ToArray()));
            rowIds.Add(rowId);
        }

        return Task.FromResult<IEnumerable<long>>(rowIds);
    }

    public IAsyncEnumerable<(long, IAnalysisDatatypeItem)> RetrieveSavedAnalysisDataWithIdsAsync(DatatypeId datatypeId, ItemId itemId, DateTimeOffset fromTime, DateTimeOffset toTime, CancellationToken ct) =>
        Select(_analysisRows, datatypeId, itemId, fromTime, toTime, ct).ToAsyncEnumerable();

    // No plugin of this build computes alerts, so no alert is stored.
    public IAsyncEnumerable<(long, IAlertDatatypeItem, string)> RetrieveSavedAlertDataWithIdsAsync(DatatypeId datatypeId, ItemId itemId, DateTimeOffset fromTime, DateTimeOffset toTime, CancellationToken ct) =>
        AsyncEnumerable.Empty<(long, IAlertDatatypeItem, string)>();

    public IAsyncEnumerable<(long, IAlertDatatypeItem, string)> RetrieveSavedAlertDataWithIdsAsync(DatatypeId datatypeId, ItemId itemId, TimeRange range, CancellationToken ct) =>
        RetrieveSavedAlertDataWithIdsAsync(datatypeId, itemId, range.Start, range.End, ct);

    /// <summary>
    /// The rows of the datatype and item stamped within the range, oldest first.
    /// </summary>
    private static List<(long, T)> Select<T>(ConcurrentDictionary<long, (DatatypeId DatatypeId, T Item, ClientAppId[] AppIds)> rows, DatatypeId datatypeId, ItemId itemId, DateTimeOffset fromTime, DateTimeOffset toTime, CancellationToken ct)
        where T : IDatatypeItem
    {
        ct.ThrowIfCancellationRequested();
        return rows.Where(row => row.Value.DatatypeId == datatypeId && (itemId == null || itemId.IsAll || row.Value.Item.ItemId == itemId)
                && row.Value.Item.Timestamp >= fromTime && row.Value.Item.Timestamp <= toTime)
            .OrderBy(row => row.Value.Item.Timestamp)
            .Select(row => (row.Key, row.Value.Item))
            .ToList();
    }

    public Task PersistQueueItemAsync(DateTimeOffset actionTime, TransmissionDataUnit dataUnit, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        Keep("Queue", _queue, dataUnit.Id, (actionTime, dataUnit));
        return Task.CompletedTask;
    }

    public Task RequeueItemAsync(DateTimeOffset actionTime, TransmissionDataUnit dataUnit, CancellationToken ct) =>
        PersistQueueItemAsync(actionTime, dataUnit, ct);

    public Task RemoveQueueItemAsync(TransmissionId transmissionId, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        Drop("Queue", _queue, transmissionId);
        return Task.CompletedTask;
    }

    public Task<IEnumerable<(DateTimeOffset ActionTime, TransmissionDataUnit DataUnit)>> ReadPersistedQueueAsync(CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        return Task.FromResult<IEnumerable<(DateTimeOffset, TransmissionDataUnit)>>(_queue.Values.OrderBy(item => item.ActionTime).ToList());
    }

    public Task PersistSubscriberAsync(ClientAppId clientAppId, TransmissionId transmissionId, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        Keep("Subscriber", _subscribers, (clientAppId, transmissionId), (byte)0);
        return Task.CompletedTask;
    }

    public Task RemoveSubscriberAsync(ClientAppId clientAppId, TransmissionId transmissionId, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        Drop("Subscriber", _subscribers, (clientAppId, transmissionId));
        return Task.CompletedTask;
    }

    public Task<IReadOnlyCollection<(ClientAppId ClientAppId, TransmissionId TransmissionId)>> GetSubscribersAsync(CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        return Task.FromResult<IReadOnlyCollection<(ClientAppId, TransmissionId)>>(_subscribers.Keys.ToList());
    }

    public Task<(TransmissionState? State, string Message, DateTimeOffset? NotificationTime)> GetCurrentNotificationStateAsync(ClientAppId clientAppId, TransmissionId transmissionId, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        return Task.FromResult(_currentStates.TryGetValue((clientAppId, transmissionId), out var status)
            ? ((TransmissionState?)status.State, status.Message, status.NotificationTime)
            : (null, null, null));
    }

    public Task PersistCurrentNotificationStateAsync(ClientAppId clientAppId, TransmissionStatus transmissionStatus, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        Keep("CurrentState", _currentStates, (clientAppId, transmissionStatus.Id),
            transmissionStatus with { NotificationTime = transmissionStatus.NotificationTime ?? DateTimeOffset.UtcNow });
        return Task.CompletedTask;
    }

    public Task<TransmissionState?> GetNotifiedStateAsync(ClientAppId clientAppId, TransmissionId transmissionId, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        return Task.FromResult(_notifiedStates.TryGetValue((clientAppId, transmissionId), out var state) ? state : (TransmissionState?)null);
    }

    public Task PersistNotifiedStateAsync(ClientAppId clientAppId, TransmissionStatus transmissionStatus, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        Keep("NotifiedState", _notifiedStates, (clientAppId, transmissionStatus.Id), transmissionStatus.State);
        return Task.CompletedTask;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _store.Dispose();
        }
    }

    /// <summary>
    /// Sets the record in memory and in the store, under one lock so that both hold the last change.
    /// </summary>
    private void Keep<TKey, TValue>(string kind, ConcurrentDictionary<TKey, TValue> records, TKey key, TValue value)
    {
        lock (_store)
        {
            records[key] = value;
            _store.Put(kind, key, (key, value));
        }
    }

    private bool Drop<TKey, TValue>(string kind, ConcurrentDictionary<TKey, TValue> records, TKey key)
    {
        lock (_store)
        {
            _store.Delete(kind, key);
            return records.TryRemove(key, out _);
        }
    }

    private void Load<TKey, TValue>(string kind, ConcurrentDictionary<TKey, TValue> records)
    {
        foreach (var (key, value) in _store.Read<(TKey, TValue)>(kind))
        {
            records[key] = value;
        }
    }
}
