using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Metadata;

namespace Torritix.TechHub.Common.Utilities.Extensions;

public static class DatatypeIdExtensions
{
    /// <summary>
    /// The protobuf type of the datatype; fails for a datatype that this build does not know.
    /// </summary>
    public static Type DatatypeToType(this DatatypeId datatypeId) =>
        DatatypeMetadataVault.Collection.GetDatatypeType(datatypeId)
        ?? DatatypeMetadataVault.Analysis.GetDatatypeType(datatypeId)
        ?? DatatypeMetadataVault.Alert.GetDatatypeType(datatypeId)
        ?? throw new ArgumentException($"No datatype {datatypeId} is known", nameof(datatypeId));
}
