#pragma warning disable CA1416

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.PluginInterfaces.Instrumentation;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Plugins;

[DtpPlugin(id: Id,
           name: Name,
           description: Description)]
[PluginRequires(Id = "{e61d6670-ae2c-4219-b2e8-d7aca45a8efe}", Version = "1.0.0.0")]
[PluginRequires(Id = "{b06f1a67-adc4-44e2-9cb8-d178e3d5f0c5}", Version = "3.6.7.9056")]
public class DockCollector : BaseCollectorPlugin, IDisposable
{
    /// <summary>
    ///     DTP DockCollector ID
    /// </summary>
    private const string Id = "{d0552ab4-112c-4636-b14d-22da5b740b27}";

    /// <summary>
    ///     DTP DockCollector name
    /// </summary>
    private const string Name = "Dock Collector Plugin";

    /// <summary>
    ///     DTP DockCollector LogId
    /// </summary>
    private const string LogId = "DockColl";

    /// <summary>
    ///     DTP DockCollector Description
    /// </summary>
    private const string Description = "Collect dock data";

    private readonly CancellationTokenSource cancellationTokenSource = new();

    private readonly DatatypeId dockInfoDatatypeId =
        DatatypeMetadataVault.Collection.GetDatatypeId("DockInfo");

    private readonly DatatypeId dockStateEventDatatypeId =
        DatatypeMetadataVault.Collection.GetDatatypeId("DockStateEvent");

    private readonly IDockRetriever _dockRetriever;
    private bool _disposed;

    private List<CollectionDatatypeItem<DockInfo>> _cachedDockInfoItems = new();
    private List<CollectionDatatypeItem<DockStateEvent>> _cachedDockStateEventItems = new();
    /// <summary>
    /// Cap shared by both caches; it bounds memory when the host does not collect.
    /// </summary>
    public const int MaxCachedEvents = 10;

    /// <summary>
    ///     Create an instance of DockCollector
    /// </summary>
    /// <param name="agent">Torritix.Client.Framework.Interfaces.IAgent</param>
    public DockCollector(IAgent agent): base(LogId)
    {
        // The retriever gets a default token, not one from cancellationTokenSource, so cancelling
        // in Dispose does not reach it.
        _dockRetriever = new DockRetriever(agent, _log, default(CancellationToken));
    }

    /// <summary>
    ///     Implement IDisposable.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    ///     Implementation of Dispose pattern.
    /// </summary>
    /// <param name="disposing"></param>
    protected virtual void Dispose(bool disposing)
    {
        // Repeated calls do nothing, so the token source is cancelled and disposed once.
        if (_disposed) return;
        if (disposing)
        {
            cancellationTokenSource?.Cancel();
            cancellationTokenSource?.Dispose();
        }

        _disposed = true;
    }

    private void OnDockInfoCollected(object? sender, IDockRetriever.DockInfoRaisedEventArgs args)
    {
        using (DebugEx.DebugEntryAndExit($"{nameof(DockCollector)}.{nameof(OnDockInfoCollected)}"))
        {
            lock (_cachedDockInfoItems)
            {
                _cachedDockInfoItems.Add(new CollectionDatatypeItem<DockInfo>(args.Data, args.ItemId, args.TimeStampUtc));
                // Keeps at most MaxCachedEvents items, dropping the oldest first; with 10 cached,
                // adding an 11th removes the item at index 0.
                while(_cachedDockInfoItems.Count > MaxCachedEvents)
                {
                    _cachedDockInfoItems.RemoveAt(0);
                }
            }
            // The host is notified after the lock is released, so a collection call it makes in
            // response does not wait on this handler.
            OnDatatypeValueChanged(new DatatypeValueChangedArg(args.TimeStampUtc, dockInfoDatatypeId, args.ItemId));
        }
    }
    
    private void OnDockStateEventReceived(object? sender, IDockRetriever.DockStateEventRaisedEventArgs args)
    {
        using (DebugEx.DebugEntryAndExit($"{nameof(DockCollector)}.{nameof(OnDockStateEventReceived)}"))
        {
            lock (_cachedDockStateEventItems)
            {
                // update the cached dock state event data for collection
                _cachedDockStateEventItems.Add(new CollectionDatatypeItem<DockStateEvent>(args.Data,
                    args.ItemId, args.TimeStamp));
                // Same bound as the dock info cache: never more than MaxCachedEvents events,
                // oldest dropped first.
                while(_cachedDockStateEventItems.Count > MaxCachedEvents)
                {
                    _cachedDockStateEventItems.RemoveAt(0);
                }
            }

            // The datatype id is taken from the event data itself rather than from
            // dockStateEventDatatypeId.
            OnDatatypeValueChanged(new DatatypeValueChangedArg(args.TimeStamp, args.Data.Metadata.DatatypeId, args.ItemId));
        }
    }

    /// <summary>
    ///     Main function for Dock Collector plugin to start processes
    ///     Commonly used to start monitoring/notification processes,
    ///     perform initialization, etc...
    /// </summary>
    public override void OnStart()
    {
        using (DebugEx.DebugEntryAndExit($"{nameof(DockCollector)}.{nameof(OnStart)}"))
        {
            // The retriever is started before the handlers are attached, so anything it raises
            // during start-up is not cached.
            _dockRetriever.StartUp();
            _dockRetriever.DockInfoRaised += OnDockInfoCollected;
            _dockRetriever.DockStateEventRaised += OnDockStateEventReceived;
        }
    }

    /// <summary>
    ///     Main function for Dock Collector plugin to terminate processes
    ///     Commonly used to close down monitoring/notification processes,
    ///     perform cleanup, etc...
    /// </summary>
    public override void OnStop()
    {
        using (DebugEx.DebugEntryAndExit($"{nameof(DockCollector)}.{nameof(OnStop)}"))
        {
            // Handlers are detached before CloseDown, in reverse order of OnStart, so no event
            // reaches the caches while the retriever is shutting down.
            _dockRetriever.DockStateEventRaised -= OnDockStateEventReceived;
            _dockRetriever.DockInfoRaised -= OnDockInfoCollected;
            _dockRetriever.CloseDown();
        }
    }

    #region Collection methods
    
    /// <summary>
    ///     Obtain dock info data in this method
    /// </summary>
    /// <param name="itemId"> Item Id used to differentiate between instances of datatype </param>
    /// <param name="d">
    ///     CancellationToken
    /// </param>
    /// <returns>DatatypeInstance</returns>
    [BaseCollector.CollectionMethod]
    private List<CollectionDatatypeItem<DockInfo>> CollectDockInfoData(ItemId itemId, CancellationToken d)
    {
        using (DebugEx.DebugEntryAndExit($"{nameof(DockCollector)}.{nameof(CollectDockInfoData)}"))
        {
            lock (_cachedDockInfoItems)
            {
                List<CollectionDatatypeItem<DockInfo>> collectedItems = _cachedDockInfoItems
                    .Where(item => itemId.IsAll || item.ItemId == itemId)
                    .ToList();

                if (collectedItems.Count > 0)
                {
                    // Collected items leave the cache, so each cached dock info item is handed to
                    // the host once. The cache list is changed in place, so the lock object stays
                    // the same.
                    _cachedDockInfoItems.RemoveAll(item => itemId.IsAll || item.ItemId == itemId);
                    return collectedItems;
                }

                // A missing specific id is only logged here; the code still falls through and
                // tries a fresh fetch.
                if (itemId.IsSpecific)
                {
                    _log.Error($"This itemId {itemId} is non-existent")
                        .Debug($"{nameof(DockCollector)}.{nameof(CollectDockInfoData)}");
                }
            }
            // Reached only when nothing matching is cached. Fresh events from the retriever are
            // filtered to the requested id and returned without being cached.
            return (_dockRetriever?.CollectDockInfoEvents() ?? new List<IDockRetriever.DockInfoRaisedEventArgs>())
                .Where(
                    dockInfoItem => !itemId.IsSpecific ||
                                    dockInfoItem.ItemId.Equals(itemId)
                )
                .Select(
                    dockInfoItem => new CollectionDatatypeItem<DockInfo>(
                        dockInfoItem.Data,
                        dockInfoItem.ItemId,
                        dockInfoItem.TimeStampUtc
                    )
                )
                .ToList();
        }
    }
    
    /// <summary>
    ///     Obtain dock state event data in this method
    /// </summary>
    /// <param name="itemId"> Item Id used to differentiate between instances of datatype </param>
    /// <param name="d">
    ///     CancellationToken
    /// </param>
    /// <returns>DatatypeInstance</returns>
    [BaseCollector.CollectionMethod]
    private List<CollectionDatatypeItem<DockStateEvent>> CollectDockStateEventData(ItemId itemId, CancellationToken d)
    {
        using (DebugEx.DebugEntryAndExit($"{nameof(DockCollector)}.{nameof(CollectDockStateEventData)}"))
        {
            lock (_cachedDockStateEventItems)
            {
                List<CollectionDatatypeItem<DockStateEvent>> collectedItems = _cachedDockStateEventItems
                    .Where(item => itemId.IsAll || item.ItemId == itemId)
                    .ToList();

                if (collectedItems.Count > 0)
                {
                    // Collected items leave the cache, so each cached event is handed to the host
                    // once. The cache list is changed in place, so the lock object stays the same.
                    _cachedDockStateEventItems.RemoveAll(item => itemId.IsAll || item.ItemId == itemId);
                    return collectedItems;
                }

                // Unlike dock info, state events are never fetched fresh: an all-items request
                // with nothing cached gives an empty list, while a specific id that is not cached
                // throws.
                if (!itemId.IsSpecific)
                    return [];

                throw new ArgumentOutOfRangeException(nameof(itemId), $"This itemId {itemId} is non-existent");
            }
        }
    }
    #endregion
}
