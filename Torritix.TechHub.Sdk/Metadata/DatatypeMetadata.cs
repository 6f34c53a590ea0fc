using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Sdk.Metadata;

/// <summary>
/// A datatype (a protobuf message class) that describes itself. Covariant, so a provider of a more specific
/// metadata serves where a general one is asked for.
/// </summary>
public interface IMetadataProvider<out T> where T : IDatatypeMetadata
{
    T Metadata { get; }
}

/// <summary>
/// What every datatype's metadata tells: its id, name, version, the commodity it describes and its state.
/// </summary>
public interface IDatatypeMetadata
{
    DatatypeId DatatypeId { get; }

    string Name { get; }

    Version TypeVersion { get; }

    CommodityType CommodityType { get; }

    DatatypeState DatatypeState { get; }

    string ProtoFileName { get; }

    string Description { get; }
}

/// <summary>
/// Metadata of a collected datatype: when it is collected, how fast it changes, how long and how often it is kept.
/// </summary>
public interface ICollectionDatatypeMetadata : IDatatypeMetadata
{
    CollectionTrigger CollectionTrigger { get; }

    Volatility Volatility { get; }

    TimeSpan RetentionPeriod { get; }

    TimeSpan DefaultCollectionInterval { get; }

    /// <summary>
    /// The collector plugin that the datatype's items come from, where the metadata names one.
    /// </summary>
    string PluginId { get; }

    string PluginVersion { get; }
}

public enum CommodityType
{
    General,
    Analysis,
    ComputeIndividual,
    ReliabilityAvailablilityServiceability,
}

public enum DatatypeState
{
    Preliminary,
    Alpha,
    PilotReady,
    Release,
}

public enum CollectionTrigger
{
    Periodic,
    PeriodicOnly,
    PeriodicSnapshot,
    Event,
    OnDemandRequest,
}

public enum Volatility
{
    Low,
    Medium,
    High,
    VeryHigh,
}

public static class CommonValues
{
    public static Version Version1 { get; } = new(1, 0, 0, 0);
}
