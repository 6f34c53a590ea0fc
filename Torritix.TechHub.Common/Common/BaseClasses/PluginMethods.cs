using System.Reflection;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Sdk.Metadata;

namespace Torritix.TechHub.Common.Utilities.BaseClasses;

/// <summary>
/// Finds a plugin's attributed methods and calls them, awaiting what they return.
/// </summary>
internal static class PluginMethods
{
    /// <summary>
    /// The methods of the plugin's type and its bases, private ones included, each with its attributes of type T.
    /// </summary>
    public static IEnumerable<(MethodInfo Method, T Attribute)> Find<T>(Type pluginType) where T : Attribute
    {
        for (var type = pluginType; type != null && type != typeof(object); type = type.BaseType)
        {
            var methods = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            foreach (var method in methods)
            {
                foreach (var attribute in method.GetCustomAttributes<T>(false))
                {
                    yield return (method, attribute);
                }
            }
        }
    }

    /// <summary>
    /// Calls the method and awaits the task it may return; gives the result, or null for a method without one.
    /// The method's own exceptions are thrown as they are.
    /// </summary>
    public static async Task<object> InvokeAsync(object plugin, MethodInfo method, params object[] args)
    {
        var returned = method.Invoke(plugin, BindingFlags.DoNotWrapExceptions, null, args, null);
        var returnType = method.ReturnType;
        if (returned is Task task)
        {
            await task.ConfigureAwait(false);
            return returnType.IsGenericType ? returnType.GetProperty(nameof(Task<object>.Result))!.GetValue(task) : null;
        }

        if (returnType.IsGenericType && returnType.GetGenericTypeDefinition() == typeof(ValueTask<>))
        {
            var asTask = (Task)returnType.GetMethod(nameof(ValueTask<object>.AsTask))!.Invoke(returned, null);
            await asTask!.ConfigureAwait(false);
            return asTask.GetType().GetProperty(nameof(Task<object>.Result))!.GetValue(asTask);
        }

        if (returned is ValueTask valueTask)
        {
            await valueTask.ConfigureAwait(false);
            return null;
        }

        return returned;
    }

    /// <summary>
    /// The type argument T of a return type such as <c>List&lt;X&lt;T&gt;&gt;</c> or <c>Task&lt;List&lt;X&lt;T&gt;&gt;&gt;</c>,
    /// where X is the given generic item type.
    /// </summary>
    public static Type ItemDatatype(Type returnType, Type genericItemType)
    {
        if (returnType.IsGenericType && returnType.GetGenericTypeDefinition() == genericItemType)
        {
            return returnType.GetGenericArguments()[^1];
        }

        return returnType.IsGenericType
            ? returnType.GetGenericArguments().Select(a => ItemDatatype(a, genericItemType)).FirstOrDefault(t => t != null)
            : null;
    }

    /// <summary>
    /// The id that a datatype's metadata gives it; null for a datatype without metadata.
    /// </summary>
    public static Sdk.Common.Identifiers.DatatypeId DatatypeIdOf(Type datatype) =>
        datatype?.GetConstructor(Type.EmptyTypes) != null && datatype.IsAssignableTo(typeof(IMetadataProvider<IDatatypeMetadata>))
            ? ((IMetadataProvider<IDatatypeMetadata>)Activator.CreateInstance(datatype)).Metadata.DatatypeId
            : null;

    /// <summary>
    /// The plugin id and version its <see cref="DtpPluginAttribute"/> and assembly give.
    /// </summary>
    public static (string Id, string Version) Identity(Type pluginType) =>
        (pluginType.GetCustomAttribute<DtpPluginAttribute>()?.Id, pluginType.Assembly.GetName().Version?.ToString());
}
