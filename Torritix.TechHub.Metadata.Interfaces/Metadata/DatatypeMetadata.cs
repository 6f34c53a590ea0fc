using Torritix.TechHub.Metadata.Interfaces;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Metadata;

namespace Torritix.TechHub.Metadata;

/// <summary>
/// The metadata fields that every kind of datatype shares.
/// </summary>
public abstract class DatatypeMetadata(DatatypeId datatypeId, string datatypeName, Version typeVersion,
    CommodityType commodityType, DatatypeState datatypeState, string protoFileName) : IDatatypeMetadata
{
    public DatatypeId DatatypeId { get; } = datatypeId;

    public string Name { get; } = datatypeName;

    public Version TypeVersion { get; } = typeVersion;

    public CommodityType CommodityType { get; } = commodityType;

    public DatatypeState DatatypeState { get; } = datatypeState;

    public string ProtoFileName { get; } = protoFileName;

    public string Description { get; set; }

    public override string ToString() => $"{Name} ({DatatypeId}) v{TypeVersion}";
}

/// <summary>
/// Metadata of a collected datatype.
/// </summary>
public class CollectionDatatypeMetadata(DatatypeId datatypeId, string datatypeName, Version typeVersion,
    CommodityType commodityType, string protoFileName, DatatypeState datatypeState, CollectionTrigger collectionTrigger,
    Volatility volatility, TimeSpan retentionPeriod, TimeSpan defaultCollectionInterval)
    : DatatypeMetadata(datatypeId, datatypeName, typeVersion, commodityType, datatypeState, protoFileName), ICollectionDatatypeMetadata
{
    public CollectionTrigger CollectionTrigger { get; } = collectionTrigger;

    public Volatility Volatility { get; } = volatility;

    public TimeSpan RetentionPeriod { get; } = retentionPeriod;

    public TimeSpan DefaultCollectionInterval { get; } = defaultCollectionInterval;

    public string PluginId { get; init; }

    public string PluginVersion { get; init; }
}

/// <summary>
/// Metadata of an analysis datatype, with the rules of the data it is computed from.
/// </summary>
public class AnalysisDatatypeMetadata(DatatypeId id, string name, Version version, CommodityType commodity,
    DatatypeState state, string source, IEnumerable<DependencyRulesBase> dependencies)
    : DatatypeMetadata(id, name, version, commodity, state, source), IAnalysisDatatypeMetadata
{
    /// <summary>
    /// The spelling of the analysis datatypes that name their arguments datatypeId, protoFileName and dependencies.
    /// </summary>
    public AnalysisDatatypeMetadata(DatatypeId datatypeId, string name, Version version, CommodityType commodityType,
        DatatypeState datatypeState, string protoFileName, List<DependencyRulesBase> dependencies)
        : this(datatypeId, name, version, commodityType, datatypeState, protoFileName, (IEnumerable<DependencyRulesBase>)dependencies)
    {
    }

    /// <summary>
    /// The spelling of the analysis datatypes that name their arguments as the base metadata does, with filename and
    /// dependencyRules.
    /// </summary>
    public AnalysisDatatypeMetadata(DatatypeId datatypeId, string datatypeName, Version typeVersion, CommodityType commodityType,
        DatatypeState datatypeState, string filename, IList<DependencyRulesBase> dependencyRules)
        : this(datatypeId, datatypeName, typeVersion, commodityType, datatypeState, filename, (IEnumerable<DependencyRulesBase>)dependencyRules)
    {
    }

    public IEnumerable<DependencyRulesBase> DependencyRules { get; } = dependencies?.ToArray() ?? [];
}
