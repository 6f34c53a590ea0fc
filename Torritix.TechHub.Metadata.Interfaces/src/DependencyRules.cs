using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Metadata;

namespace Torritix.TechHub.Metadata.Interfaces;

/// <summary>
/// One datatype an analysis or alert depends on: which samples of it to retrieve, and how many must be there
/// (0 makes the dependency optional).
/// </summary>
public abstract class DependencyRulesBase(Type datatypeType, RetrievalOptions retrievalOption, DependencyAge age, int minimumSamples)
{
    public Type DatatypeType { get; } = datatypeType;

    public RetrievalOptions RetrievalOption { get; } = retrievalOption;

    public DependencyAge Age { get; } = age;

    public int MinimumSamples { get; } = minimumSamples;

    /// <summary>
    /// The datatype's id, where the datatype carries its metadata.
    /// </summary>
    public DatatypeId DatatypeId =>
        (Activator.CreateInstance(DatatypeType) as IMetadataProvider<IDatatypeMetadata>)?.Metadata.DatatypeId;
}

/// <summary>
/// A dependency on the collected datatype T.
/// </summary>
public class CollectionDependencyRule<T> : DependencyRulesBase where T : class, new()
{
    public CollectionDependencyRule(RetrievalOptions retrievalOption, int minimumSamples = 0)
        : base(typeof(T), retrievalOption, null, minimumSamples) { }

    public CollectionDependencyRule(RetrievalOptions retrievalOption, DependencyAge age, int minimumSamples = 0)
        : base(typeof(T), retrievalOption, age, minimumSamples) { }
}

/// <summary>
/// How old a dependency's samples may be.
/// </summary>
public sealed record DependencyAge(TimeSpan MaximumAge)
{
    public static DependencyAge FromMinutes(double minutes) => new(TimeSpan.FromMinutes(minutes));
}
