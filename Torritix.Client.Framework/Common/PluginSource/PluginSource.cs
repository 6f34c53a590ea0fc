using System.Reflection;

namespace Torritix.Client.Framework.Common.PluginSource;

/// <summary>
/// A source of plugin types: the assemblies that GetAssemblies names, loaded, and their public
/// concrete classes that implement the plugin interface T.
/// </summary>
public abstract class PluginSource<T>
{
    private readonly Type _pluginInterface;

    protected PluginSource(ILog log, Type pluginInterface)
    {
        Log = log;
        _pluginInterface = pluginInterface ?? typeof(T);
    }

    protected ILog Log { get; }

    /// <summary>
    /// The assembly files that may hold plugins.
    /// </summary>
    protected abstract IEnumerable<FileInfo> GetAssemblies();

    /// <summary>
    /// Loads each assembly that <paramref name="accept"/> lets through and returns its plugin
    /// types. An assembly that fails to load is logged and skipped.
    /// </summary>
    public IReadOnlyList<Type> LoadPluginTypes(Func<FileInfo, bool> accept)
    {
        var types = new List<Type>();
        foreach (FileInfo file in GetAssemblies())
        {
            if (accept != null && !accept(file))
            {
                continue;
            }

            try
            {
                Assembly assembly = Assembly.LoadFrom(file.FullName);
                types.AddRange(GetLoadableTypes(assembly).Where(t =>
                    t.IsClass && !t.IsAbstract && t.IsPublic && _pluginInterface.IsAssignableFrom(t)));
            }
            catch (Exception e)
            {
                Log?.Error(e, $"Could not load plugin assembly {file.FullName}");
            }
        }

        return types;
    }

    private IEnumerable<Type> GetLoadableTypes(Assembly assembly)
    {
        try
        {
            return assembly.GetExportedTypes();
        }
        catch (ReflectionTypeLoadException e)
        {
            Log?.Warning($"Some types of {assembly.GetName().Name} could not be loaded: {e.LoaderExceptions.FirstOrDefault()?.Message}");
            return e.Types.Where(t => t != null);
        }
    }
}
