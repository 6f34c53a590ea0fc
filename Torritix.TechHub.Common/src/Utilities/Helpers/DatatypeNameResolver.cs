/*
 * Maps datatype ids to display names, falling back to "UNKNOWN". The map is built once, on first
 * use, by instantiating every exported type from the two datatype assemblies that implements the
 * datatype metadata provider interface. GetNameAndId appends the id in parentheses after the name.
 */
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;
using Torritix.TechHub.Sdk.Metadata;
using System.Reflection;

namespace Torritix.TechHub.Common.Utilities.Helpers;

public static class DatatypeNameResolver
{
    private const string UnresolvedName = "UNKNOWN";
    /// <summary>
    /// Runs on the first GetName call. The default Lazy mode lets only one thread build the
    /// dictionary.
    /// </summary>
    private static readonly Lazy<Dictionary<DatatypeId, string>> _datatypeNames = new(() =>
    {
        var names = new Dictionary<DatatypeId, string>();

        var exportedTypes = typeof(Torritix.TechHub.Datatypes.CpuStaticInfo).Assembly.ExportedTypes.Concat(typeof(Torritix.TechHub.AnalyticsDatatypes.IAnalysisTarget).Assembly.ExportedTypes);

        var providerTypes = exportedTypes.Where(t => t.IsAssignableTo(typeof(IMetadataProvider<IDatatypeMetadata>)));

        foreach (var providerType in providerTypes)
        {
            // Each provider type needs a public parameterless constructor for
            // Activator.CreateInstance.
            var p = (IMetadataProvider<IDatatypeMetadata>)Activator.CreateInstance(providerType)!;
            // Add throws on a duplicate DatatypeId, so each id may come from only one provider.
            names.Add(p.Metadata.DatatypeId, p.Metadata.Name);
        }

        return names;
    });

    public static string GetName(DatatypeId datatypeId)
    {
        return _datatypeNames.Value.TryGetValue(datatypeId, out var name)
            ? name
            : UnresolvedName;
    }

    public static string GetNameAndId(DatatypeId datatypeId)
    {
        // Produces text such as "Name (id)", or "UNKNOWN (id)" for an id with no provider.
        return $"{GetName(datatypeId)} ({datatypeId})";
    }
}
