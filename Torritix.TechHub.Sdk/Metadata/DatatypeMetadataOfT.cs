using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Sdk.Metadata;

/// <summary>
/// A datatype's metadata seen through its metadata class <typeparamref name="T"/>; a datatype's
/// <c>Metadata</c> converts to it by an explicit cast.
/// </summary>
public sealed class DatatypeMetadata<T>(T metadata) where T : IDatatypeMetadata
{
    public DatatypeId DatatypeId => metadata.DatatypeId;

    public static explicit operator DatatypeMetadata<T>(T metadata) => new(metadata);
}
