using System.Reflection;

namespace Torritix.TechHub.Sdk.Common.Utilities.Helpers;

/// <summary>
/// Reads the resources embedded in an assembly.
/// </summary>
public interface IAssemblyResourceHelper
{
    /// <summary>
    /// The resource whose name ends with the given file name; null when there is none.
    /// </summary>
    Stream GetStream(string resourceName);
}

/// <summary>
/// Reads the resources embedded in the orchestrator's assembly (or the one given).
/// </summary>
public class AssemblyResourceHelper(Assembly assembly) : IAssemblyResourceHelper
{
    public AssemblyResourceHelper()
        : this(typeof(AssemblyResourceHelper).Assembly)
    {
    }

    public Stream GetStream(string resourceName)
    {
        var name = assembly.GetManifestResourceNames().FirstOrDefault(n => n == resourceName || n.EndsWith("." + resourceName, StringComparison.Ordinal));
        return name == null ? null : assembly.GetManifestResourceStream(name);
    }
}
