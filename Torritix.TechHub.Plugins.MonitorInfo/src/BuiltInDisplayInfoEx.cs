using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Plugins;

/// <summary>One built-in display's information, with the item id and time it is reported under.</summary>
public class BuiltInDisplayInfoEx
{
    public ItemId ItemId { get; init; }

    public DateTimeOffset CollectionTime { get; init; }
}
