namespace Torritix.Client.Framework.Common.Annotations;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public class DescriptorAttribute : Attribute
{
    public string Description { get; set; }
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public class PublisherAttribute : Attribute
{
    public string Name { get; set; }

    public string Support { get; set; }

    public string Website { get; set; }
}

/// <summary>
/// The interfaces of a plugin that the agent publishes to other processes.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public class PublishedInterfaceAttribute : Attribute
{
    public PublishedInterfaceAttribute(params Type[] interfaces)
    {
        Interfaces = interfaces ?? Array.Empty<Type>();
    }

    public Type[] Interfaces { get; }
}

/// <summary>
/// The interfaces of a plugin that the agent publishes to unelevated processes as well.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public class PublishedUnelevatedInterfaceAttribute : PublishedInterfaceAttribute
{
    public PublishedUnelevatedInterfaceAttribute(params Type[] interfaces)
        : base(interfaces)
    {
    }
}

/// <summary>
/// Types that travel through a plugin's published interfaces.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public class DependencyKnownTypesAttribute : Attribute
{
    public DependencyKnownTypesAttribute(params Type[] knownTypes)
    {
        KnownTypes = knownTypes ?? Array.Empty<Type>();
    }

    public Type[] KnownTypes { get; }
}
