using Google.Protobuf;
using Newtonsoft.Json;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Metadata;

namespace Torritix.TechHub.Sdk.Common;

/// <summary>
/// One sample of a datatype: the protobuf value as serialized bytes, the item it describes and when it was taken.
/// </summary>
public interface IDatatypeItem
{
    DatatypeId DatatypeId { get; }

    ItemId ItemId { get; }

    DateTimeOffset Timestamp { get; }

    byte[] SerializedBlob { get; }

    string PluginId { get; }

    string PluginVersion { get; }
}

/// <summary>
/// Untyped datatype item, as read back from storage or JSON.
/// </summary>
public class DatatypeItem : IDatatypeItem
{
    public DatatypeId DatatypeId { get; set; }

    public ItemId ItemId { get; set; }

    public DateTimeOffset Timestamp { get; set; }

    public byte[] SerializedBlob { get; set; }

    public string PluginId { get; set; }

    public string PluginVersion { get; set; }

    /// <summary>
    /// Whether the value has been stripped of personal data.
    /// </summary>
    public bool AnonymizedData { get; set; }
}

/// <summary>
/// Datatype item built from a value of the protobuf datatype T; its datatype id is the one T's metadata names.
/// </summary>
public class DatatypeItem<T> : DatatypeItem where T : class, IMessage<T>, new()
{
    public DatatypeItem(T value, ItemId itemId, DateTimeOffset timestamp)
    {
        ArgumentNullException.ThrowIfNull(value, nameof(value));
        ArgumentNullException.ThrowIfNull(itemId, nameof(itemId));
        DatatypeId = (value as IMetadataProvider<IDatatypeMetadata>)?.Metadata.DatatypeId;
        ItemId = itemId;
        Timestamp = timestamp;
        SerializedBlob = value.ToByteArray();
    }

    /// <summary>
    /// Used by Json.NET, which fills every value after construction.
    /// </summary>
    protected DatatypeItem() { }

    /// <summary>
    /// The value, parsed from <see cref="DatatypeItem.SerializedBlob"/>.
    /// </summary>
    [JsonIgnore]
    public T Value => SerializedBlob.Deserialize<T>();
}

public static class ProtobufExtension
{
    /// <summary>
    /// Parses serialized bytes as the protobuf datatype T.
    /// </summary>
    public static T Deserialize<T>(this byte[] blob) where T : class, IMessage<T>, new()
    {
        var value = new T();
        value.MergeFrom(blob ?? []);
        return value;
    }

    /// <summary>
    /// Parses an item's value as the protobuf datatype of the given type; null when the type is not one.
    /// </summary>
    public static IMessage Deserialize(this IDatatypeItem item, Type datatypeType)
    {
        if (datatypeType == null || !typeof(IMessage).IsAssignableFrom(datatypeType))
        {
            return null;
        }

        var value = (IMessage)Activator.CreateInstance(datatypeType);
        value.MergeFrom(item.SerializedBlob ?? []);
        return value;
    }
}
