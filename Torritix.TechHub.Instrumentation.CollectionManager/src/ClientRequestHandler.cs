using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Interfaces;
using Torritix.DTM.Workflow.Interfaces;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.PluginInterfaces;
using Torritix.TechHub.Common.PluginInterfaces.Instrumentation;
using Torritix.TechHub.Instrumentation.Interfaces;
using Torritix.TechHub.Sdk.Common.DataManager;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;
using Torritix.TechHub.Sdk.Common.PluginInterfaces.DataManager;
using Torritix.TechHub.Sdk.Common.Utilities.BaseClasses;

namespace Torritix.TechHub.Instrumentation;

/// <summary>
/// The instrumentation request handler that client applications and the workflows call: collections run now or on a
/// schedule through the collection manager, event datatypes turned on for a while, and the stored rows read back
/// from the data manager.
/// </summary>
[DtpPlugin("{8328a7f0-21b0-41cd-85bf-7e019afd273d}", "Instrumentation Client Request Handler Plugin", "Server-side client SDK for the collection of instrumentation datatypes")]
[DtpPublisher]
[PluginRequires(Id = "{a7036587-de7b-46a5-a946-647c1916408d}", Version = "3.6.7.9056", AllowDynamicResolving = true)]
[PluginRequires(Id = "{3C9306B7-CFBE-4936-8B45-B60C8ACA7EDC}", Version = "3.6.7.9056", AllowDynamicResolving = true)]
[PublishedInterface(typeof(IClientRequestHandler))]
public class ClientRequestHandler : BaseClientRequestHandler<IDataManager>, IClientRequestHandler
{
    private readonly ICollectionManager _collectionManager;
    private readonly ConcurrentDictionary<(ClientAppId, DatatypeId, ItemId), CollectionRequestId> _periodicRequests = new();
    private readonly ConcurrentDictionary<DatatypeStateChangeRequestId, (ClientAppId ClientAppId, DatatypeId DatatypeId)> _eventDatatypeRequests = new();

    public ClientRequestHandler(IAgent agent)
        : base(agent, "InstrumentationCRH")
    {
        _collectionManager = PluginProxy.Create<ICollectionManager>(agent, _log);
    }

    public Task<CollectionRequestId> StartPeriodicCollectionRequestAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId, TimeSpan duration, CancellationToken ct) =>
        StartPeriodicCollectionRequestAsync(clientAppId, datatypeId, itemId,
            DatatypeMetadataVault.Collection.GetMetadata(datatypeId)?.DefaultCollectionInterval ?? throw new ArgumentException($"{datatypeId} is no collection datatype"),
            duration, ct);

    public async Task<CollectionRequestId> StartPeriodicCollectionRequestAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId, TimeSpan interval, TimeSpan duration, CancellationToken ct)
    {
        await ValidateClientRegisteredAsync(clientAppId, ct).ConfigureAwait(false);
        var requestId = await _collectionManager.RequestCollectionAsync(new CollectionRequestData
        {
            ClientAppId = clientAppId,
            DatatypeId = datatypeId,
            ItemId = itemId,
            Interval = interval,
            Duration = duration,
            Expires = DateTimeOffset.UtcNow + duration,
        }, ct).ConfigureAwait(false);
        _periodicRequests[(clientAppId, datatypeId, itemId)] = requestId;
        return requestId;
    }

    public async Task CancelPeriodicCollectionRequestAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId, CancellationToken ct)
    {
        if (_periodicRequests.TryRemove((clientAppId, datatypeId, itemId), out var requestId))
        {
            await _collectionManager.CancelCollectionRequestAsync(requestId, ct).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// The collection manager activates the datatype's collectors; the request holds until it is undone or its
    /// duration, when finite and positive, ends.
    /// </summary>
    public async Task<DatatypeStateChangeRequestId> EnableEventBasedDatatypeAsync(ClientAppId clientAppId, DatatypeId datatypeId, TimeSpan duration, CancellationToken ct)
    {
        await ValidateClientRegisteredAsync(clientAppId, ct).ConfigureAwait(false);
        await _collectionManager.ChangeDatatypeStateAsync(datatypeId, true, ct).ConfigureAwait(false);
        var requestId = DatatypeStateChangeRequestId.New();
        _eventDatatypeRequests[requestId] = (clientAppId, datatypeId);
        if (duration > TimeSpan.Zero && duration != Timeout.InfiniteTimeSpan && duration != TimeSpan.MaxValue)
        {
            _ = Task.Delay(duration).ContinueWith(_ => UndoDatatypeStateRequestAsync(clientAppId, requestId, CancellationToken.None), TaskScheduler.Default);
        }

        return requestId;
    }

    public async Task UndoDatatypeStateRequestAsync(ClientAppId clientAppId, DatatypeStateChangeRequestId requestId, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        if (_eventDatatypeRequests.TryRemove(requestId, out var request))
        {
            await _collectionManager.ChangeDatatypeStateAsync(request.DatatypeId, false, ct).ConfigureAwait(false);
        }
    }

    public async Task<List<(long RowId, ICollectionDatatypeItem Item)>> CollectDatatypeAndRowIdsAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId, CancellationToken ct)
    {
        await ValidateClientRegisteredAsync(clientAppId, ct).ConfigureAwait(false);
        var items = (await _collectionManager.CollectDatatypeAsync(clientAppId, datatypeId, itemId, TimeSpan.Zero, ct).ConfigureAwait(false)).ToList();
        if (items.Count == 0)
        {
            return [];
        }

        var rows = await DataManager.RetrieveSavedCollectionDataWithIdsAsync(datatypeId, itemId, items.Min(i => i.Timestamp), items.Max(i => i.Timestamp), ct)
            .ToListAsync(ct).ConfigureAwait(false);
        return rows.Where(row => items.Contains(row.Item2)).Select(row => (row.Item1, row.Item2)).ToList();
    }

    public async Task<IEnumerable<long>> RetrieveCollectionDataRowIdsForClientAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId, TimeRange timeFrame, CancellationToken ct)
    {
        await ValidateClientRegisteredAsync(clientAppId, ct).ConfigureAwait(false);
        return await DataManager.RetrieveSavedCollectionDataWithIdsAsync(datatypeId, itemId, timeFrame.Start, timeFrame.End, ct)
            .Select(row => row.Item1).ToListAsync(ct).ConfigureAwait(false);
    }

    /// <summary>
    /// The row ids in the range; from the last seen mark, only those after the last row that this client was handed.
    /// </summary>
    public async Task<IEnumerable<long>> RetrieveCollectionDataRowIdsAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId, TimeRange timeFrame,
        TelemetryInstrumentationRetrievalOption retrievalOption, CancellationToken ct)
    {
        var rowIds = (await RetrieveCollectionDataRowIdsForClientAsync(clientAppId, datatypeId, itemId, timeFrame, ct).ConfigureAwait(false)).ToList();
        return ApplyLastSeenMark(clientAppId, datatypeId, rowIds, retrievalOption == TelemetryInstrumentationRetrievalOption.FromLastSeenMark);
    }

    /// <summary>
    /// Collects the datatype through the collection manager, which answers from its last collection while that is
    /// younger than <paramref name="maximumAge"/>, and stores what it collects.
    /// </summary>
    public async Task<IEnumerable<ICollectionDatatypeItem>> CollectDatatypeAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId, TimeSpan maximumAge, CancellationToken ct)
    {
        await ValidateClientRegisteredAsync(clientAppId, ct).ConfigureAwait(false);
        return await _collectionManager.CollectDatatypeAsync(clientAppId, datatypeId, itemId, maximumAge, ct).ConfigureAwait(false);
    }

    public async IAsyncEnumerable<ICollectionDatatypeItem> RetrieveCollectionDataAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId, DateTimeOffset fromTime, DateTimeOffset toTime,
        [EnumeratorCancellation] CancellationToken ct)
    {
        await ValidateClientRegisteredAsync(clientAppId, ct).ConfigureAwait(false);
        await foreach (var item in ResultFilterAsync(DataManager.RetrieveSavedCollectionDataWithIdsAsync(datatypeId, itemId, fromTime, toTime, ct).Select(row => row.Item2), ct).ConfigureAwait(false))
        {
            yield return item;
        }
    }

    /// <summary>
    /// Each time a collector of the datatype tells of a new value, the value is collected and stored through the
    /// collection manager and handed to the observer, until the subscription is disposed. While the datatype is on,
    /// the collection manager collects it once and the observer is handed the items of its item that it stored.
    /// </summary>
    public async Task<IMarshalableDisposable> SubscribeToDatatypeAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId, IObserver<DatatypeStreamingArg> observer,
        CancellationToken ct)
    {
        ArgumentNullException.ThrowIfNull(observer);
        await ValidateClientRegisteredAsync(clientAppId, ct).ConfigureAwait(false);
        var metadata = DatatypeMetadataVault.Collection.GetMetadata(datatypeId) ?? throw new ArgumentException($"{datatypeId} is no collection datatype");
        var collectors = Agent.PluginManager.FindPluginsByType<ICollector>().Where(collector => collector.SupportedDatatypes?.Contains(datatypeId) == true).ToList();
        var collectionManager = Agent.PluginManager.FindPluginByType<CollectionManager.CollectionManager>();
        bool IsOfItem(ItemId valueItemId) => itemId == null || itemId.IsAll || valueItemId == itemId;

        async Task HandAsync(Func<Task<IEnumerable<ICollectionDatatypeItem>>> collect)
        {
            try
            {
                var items = await collect().ConfigureAwait(false);
                observer.OnNext(new DatatypeStreamingArg(metadata, items.Select(item => new DatatypeStreamingItem(metadata, item.SerializedBlob)).ToList()));
            }
            catch (Exception ex)
            {
                _log.Error(ex, $"{nameof(SubscribeToDatatypeAsync)}: failed to hand {metadata.Name} to {clientAppId}");
            }
        }

        void OnValueChanged(object sender, DatatypeValueChangedArg e)
        {
            if (e.DatatypeId != datatypeId || !IsOfItem(e.ItemId) || collectionManager.IsDatatypeOn(datatypeId))
            {
                return;
            }

            _ = Task.Run(() => HandAsync(() => _collectionManager.CollectDatatypeAsync(clientAppId, datatypeId, itemId, TimeSpan.Zero, CancellationToken.None)));
        }

        void OnReportedValueCollected(DatatypeValueChangedArg e, IEnumerable<ICollectionDatatypeItem> items)
        {
            if (e.DatatypeId == datatypeId && IsOfItem(e.ItemId))
            {
                _ = HandAsync(() => Task.FromResult(items.Where(item => IsOfItem(item.ItemId))));
            }
        }

        collectors.ForEach(collector => collector.DatatypeValueChanged += OnValueChanged);
        collectionManager.ReportedValueCollected += OnReportedValueCollected;
        return new DatatypeSubscription(() =>
        {
            collectors.ForEach(collector => collector.DatatypeValueChanged -= OnValueChanged);
            collectionManager.ReportedValueCollected -= OnReportedValueCollected;
        });
    }

    private sealed class DatatypeSubscription(Action unsubscribe) : IMarshalableDisposable
    {
        private Action _unsubscribe = unsubscribe;

        public void Dispose() => Interlocked.Exchange(ref _unsubscribe, null)?.Invoke();
    }

    /// <summary>
    /// The client's collected items of every collection datatype, from <paramref name="startTime"/> within the
    /// relative range (back from now) or the absolute range, one result per datatype.
    /// </summary>
    public async Task<IEnumerable<WorkflowResult<ICollectionDatatypeItem>>> GetCollectedItems(ClientAppId clientAppId, DateTimeOffset startTime,
        RelativeTimeRange relativeTimeRange, AbsoluteTimeRange absoluteTimeRange, CancellationToken ct)
    {
        await ValidateClientRegisteredAsync(clientAppId, ct).ConfigureAwait(false);
        var now = DateTimeOffset.UtcNow;
        var from = absoluteTimeRange?.Start ?? (relativeTimeRange is null ? startTime : now - relativeTimeRange.Duration);
        if (from < startTime)
        {
            from = startTime;
        }

        var to = absoluteTimeRange?.End ?? now;
        var results = new List<WorkflowResult<ICollectionDatatypeItem>>();
        foreach (var datatypeId in DatatypeIdMapper.GetCollectionDatatypes().Select(DatatypeIdMapper.GetDatatypeId).Distinct())
        {
            var items = await DataManager.RetrieveSavedCollectionDataWithIdsAsync(datatypeId, ItemId.All, from, to, ct)
                .Select(row => row.Item2).ToListAsync(ct).ConfigureAwait(false);
            if (items.Count > 0)
            {
                results.Add(new WorkflowResult<ICollectionDatatypeItem>(datatypeId, items, null));
            }
        }

        return results;
    }
}
