using Torritix.TechHub.Sdk.Metadata;

namespace Torritix.TechHub.Instrumentation;

/// <summary>
/// New values of a datatype that a subscriber of the instrumentation request handler is handed.
/// </summary>
public class DatatypeStreamingArg(IDatatypeMetadata datatype, IEnumerable<DatatypeStreamingItem> datatypes)
{
    public IDatatypeMetadata Datatype { get; } = datatype;

    public IEnumerable<DatatypeStreamingItem> Datatypes { get; } = datatypes;
}

/// <summary>
/// One streamed value: the datatype's metadata and the serialized protobuf value.
/// </summary>
public record DatatypeStreamingItem(IDatatypeMetadata Metadata, byte[] SerializedBlob);
