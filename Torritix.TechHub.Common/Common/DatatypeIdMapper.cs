using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Metadata;

namespace Torritix.TechHub.Common;

/// <summary>
/// The datatype classes of each kind that <see cref="DatatypeMetadataVault"/> knows, and the id of a datatype class.
/// </summary>
public static class DatatypeIdMapper
{
    public static IEnumerable<Type> GetCollectionDatatypes() => DatatypeMetadataVault.Collection.GetDatatypeTypes();

    public static IEnumerable<Type> GetAnalysisDatatypes() => DatatypeMetadataVault.Analysis.GetDatatypeTypes();

    public static IEnumerable<Type> GetAlertDatatypes() => DatatypeMetadataVault.Alert.GetDatatypeTypes();

    public static DatatypeId GetDatatypeId(this Type type) =>
        ((IMetadataProvider<IDatatypeMetadata>)Activator.CreateInstance(type)).Metadata.DatatypeId;
}

public static class DatatypeItemMetadataExtensions
{
    extension(IDatatypeItem item)
    {
        /// <summary>
        /// The metadata of the item's datatype, of whatever kind.
        /// </summary>
        public IDatatypeMetadata MetaData =>
            (IDatatypeMetadata)DatatypeMetadataVault.Collection.GetMetadata(item.DatatypeId)
            ?? (IDatatypeMetadata)DatatypeMetadataVault.Analysis.GetMetadata(item.DatatypeId)
            ?? DatatypeMetadataVault.Alert.GetMetadata(item.DatatypeId);
    }
}
