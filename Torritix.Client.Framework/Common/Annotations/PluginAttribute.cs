namespace Torritix.Client.Framework.Common.Annotations;

/// <summary>
/// Marks a class as a plugin that the agent creates; the id is the plugin's GUID string.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public class PluginAttribute : Attribute
{
    public PluginAttribute(string id, string name)
    {
        Id = id;
        Name = name;
    }

    public PluginAttribute(string id, string name, PluginOrderGroupType orderGroup)
        : this(id, name)
    {
        OrderGroup = orderGroup;
    }

    public string Id { get; }

    public string Name { get; }

    public PluginOrderGroupType OrderGroup { get; }

    public string Version { get; set; }

    public string Description { get; set; }

    public Category Category { get; set; }
}

/// <summary>
/// Start order group of a plugin; lower groups start first.
/// </summary>
public enum PluginOrderGroupType
{
    OrderGroup0 = 0,
}

/// <summary>
/// What a plugin is for.
/// </summary>
public enum Category
{
    Unknown = 0,
    Framework,
    Security,
    Peripherals,
    UX,
    Page,
    Popup,
}
