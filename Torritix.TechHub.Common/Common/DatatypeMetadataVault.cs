using System.Reflection;
using Torritix.TechHub.Metadata.Interfaces;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Metadata;

namespace Torritix.TechHub.Common;

/// <summary>
/// Selects one item, or every item (no <see cref="ItemId"/>), of a datatype.
/// </summary>
public record DatatypeItemSelector(DatatypeId Datatype, ItemId ItemId = null);

/// <summary>
/// Finds the metadata of every known datatype: the protobuf datatypes that describe themselves through
/// <see cref="IMetadataProvider{T}"/>, in the datatype assemblies and in the loaded assemblies built on the SDK.
/// </summary>
public static class DatatypeMetadataVault
{
    private static readonly Lazy<IReadOnlyList<(Type Type, IDatatypeMetadata Metadata)>> Datatypes = new(Discover);

    public static MetadataVault<ICollectionDatatypeMetadata> Collection { get; } = new(() => Datatypes.Value);

    public static MetadataVault<IAnalysisDatatypeMetadata> Analysis { get; } = new(() => Datatypes.Value);

    public static MetadataVault<IAlertDatatypeMetadata> Alert { get; } = new(() => Datatypes.Value);

    /// <summary>
    /// The id of the datatype of that name, of whatever kind. A name that no datatype of this build carries gets an id
    /// of that name, which no item carries.
    /// </summary>
    public static DatatypeId GetDatatypeId(string name) =>
        Collection.GetDatatypeId(name) ?? Analysis.GetDatatypeId(name) ?? Alert.GetDatatypeId(name) ?? new DatatypeId(name);

    public static bool IsCollectionDatatype(DatatypeId datatypeId) => Collection.GetMetadata(datatypeId) != null;

    public static bool IsAnalysisDatatype(DatatypeId datatypeId) => Analysis.GetMetadata(datatypeId) != null;

    public static bool IsAlertDatatype(DatatypeId datatypeId) => Alert.GetMetadata(datatypeId) != null;

    private static IReadOnlyList<(Type, IDatatypeMetadata)> Discover()
    {
        var sdk = typeof(IMetadataProvider<>).Assembly.GetName().Name;
        var assemblies = AppDomain.CurrentDomain.GetAssemblies()
            .Where(a => !a.IsDynamic && a.GetReferencedAssemblies().Any(r => r.Name == sdk))
            .Concat([typeof(Torritix.TechHub.Datatypes.CpuStaticInfo).Assembly, typeof(Torritix.TechHub.AnalyticsDatatypes.IAnalysisTarget).Assembly])
            .Distinct();

        var found = new List<(Type, IDatatypeMetadata)>();
        foreach (var type in assemblies.SelectMany(LoadableTypes))
        {
            if (type.IsClass && !type.IsAbstract && type.IsAssignableTo(typeof(IMetadataProvider<IDatatypeMetadata>))
                && type.GetConstructor(Type.EmptyTypes) != null)
            {
                found.Add((type, ((IMetadataProvider<IDatatypeMetadata>)Activator.CreateInstance(type)).Metadata));
            }
        }

        return found;
    }

    private static IEnumerable<Type> LoadableTypes(Assembly assembly)
    {
        try
        {
            return assembly.GetTypes();
        }
        catch (ReflectionTypeLoadException e)
        {
            return e.Types.Where(t => t != null);
        }
    }
}

/// <summary>
/// The datatypes whose metadata is of kind T.
/// </summary>
public class MetadataVault<T>(Func<IEnumerable<(Type Type, IDatatypeMetadata Metadata)>> datatypes) where T : class, IDatatypeMetadata
{
    private IEnumerable<(Type Type, T Metadata)> Entries =>
        datatypes().Where(x => x.Metadata is T).Select(x => (x.Type, (T)x.Metadata));

    public T GetMetadata(DatatypeId datatypeId) =>
        datatypeId == null ? null : Entries.FirstOrDefault(x => x.Metadata.DatatypeId == datatypeId).Metadata;

    public DatatypeId GetDatatypeId(string name) =>
        Entries.FirstOrDefault(x => string.Equals(x.Metadata.Name, name, StringComparison.Ordinal)).Metadata?.DatatypeId;

    public Type GetDatatypeType(DatatypeId datatypeId) =>
        Entries.FirstOrDefault(x => x.Metadata.DatatypeId == datatypeId).Type;

    public IEnumerable<Type> GetDatatypeTypes() => Entries.Select(x => x.Type);
}
