using Google.Protobuf;
using Torritix.TechHub.Common.PluginInterfaces.Instrumentation;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Common;

/// <summary>
/// Untyped collected item, as read back from storage or rebuilt from another item.
/// </summary>
public class CollectionDatatypeItem : DatatypeItem, ICollectionDatatypeItem
{
    public CollectionId CollectionId { get; set; }

    public TimeSpan Interval { get; set; }
}

/// <summary>
/// A collected value of the protobuf datatype T, for one item at one time.
/// </summary>
public class CollectionDatatypeItem<T> : DatatypeItem<T>, ICollectionDatatypeItem where T : class, IMessage<T>, new()
{
    public CollectionDatatypeItem(T value, ItemId itemId, DateTimeOffset timestamp) : base(value, itemId, timestamp) { }

    public CollectionId CollectionId { get; set; }

    public TimeSpan Interval { get; set; }
}

/// <summary>
/// Tells that a collector has a new value of a datatype for an item.
/// </summary>
public class DatatypeValueChangedArg(DateTimeOffset timestamp, DatatypeId datatypeId, ItemId itemId) : EventArgs
{
    public DateTimeOffset Timestamp { get; } = timestamp;

    public DatatypeId DatatypeId { get; } = datatypeId;

    public ItemId ItemId { get; } = itemId;
}
