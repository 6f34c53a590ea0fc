using System.Reflection;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.TechHub.Common.Attributes;

namespace Torritix.Client.Framework.Agent;

/// <summary>
/// A plugin class that the agent found, and once created, its instance.
/// </summary>
internal sealed class LoadedPlugin
{
    private LoadedPlugin(Type type, Guid id, string name, int orderGroup)
    {
        Type = type;
        Id = id;
        Name = name;
        OrderGroup = orderGroup;
        Requires = type.GetCustomAttributes<PluginRequiresAttribute>(true).ToList();
    }

    public Type Type { get; }

    public Guid Id { get; }

    public string Name { get; }

    public int OrderGroup { get; }

    public IReadOnlyList<PluginRequiresAttribute> Requires { get; }

    public object Instance { get; set; }

    public bool Started { get; set; }

    /// <summary>
    /// Reads the plugin's identity from its [Plugin] attribute, or from [DtpPlugin] (the TechHub plugins' own).
    /// Returns null for a class that has neither or whose id is not a GUID.
    /// </summary>
    public static LoadedPlugin FromType(Type type)
    {
        if (type.GetCustomAttribute<PluginAttribute>(false) is PluginAttribute plugin)
        {
            return Create(type, plugin.Id, plugin.Name, (int)plugin.OrderGroup);
        }

        return type.GetCustomAttribute<DtpPluginAttribute>(false) is DtpPluginAttribute dtpPlugin
            ? Create(type, dtpPlugin.Id, dtpPlugin.Name, 0)
            : null;
    }

    private static LoadedPlugin Create(Type type, string id, string name, int orderGroup)
    {
        return Guid.TryParse(id, out Guid guid) ? new LoadedPlugin(type, guid, name ?? type.Name, orderGroup) : null;
    }

    /// <summary>
    /// Ids of the required plugins that must be there before this one starts.
    /// </summary>
    public IEnumerable<Guid> HardRequirements =>
        Requires.Where(r => !r.AllowDynamicResolving).Select(r => Guid.TryParse(r.Id, out Guid g) ? g : Guid.Empty);

    public IEnumerable<Guid> AllRequirements =>
        Requires.Select(r => Guid.TryParse(r.Id, out Guid g) ? g : Guid.Empty);

    public override string ToString() => $"{Name} {{{Id}}}";
}
