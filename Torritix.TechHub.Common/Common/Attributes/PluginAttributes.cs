using Torritix.Client.Framework.Common.Annotations;

namespace Torritix.TechHub.Common.Attributes;

/// <summary>
/// Marks a class as an agent plugin of the TechHub family; the agent reads its id and name.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public class DtpPluginAttribute : PluginAttribute
{
    public DtpPluginAttribute(string id, string name, string description)
        : base(id, name)
    {
        Description = description;
    }
}

/// <summary>
/// Names the product's own publisher on a plugin.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public class DtpPublisherAttribute : PublisherAttribute
{
    public DtpPublisherAttribute() => Name = "Torritix";
}

/// <summary>
/// Marks a collector method that starts the collection of an event datatype.
/// </summary>
[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
public class ActivateAttribute(Type datatype) : Attribute
{
    public Type Datatype { get; } = datatype;
}

/// <summary>
/// Marks a collector method that stops the collection of an event datatype.
/// </summary>
[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
public class DeactivateAttribute(Type datatype) : Attribute
{
    public Type Datatype { get; } = datatype;
}

