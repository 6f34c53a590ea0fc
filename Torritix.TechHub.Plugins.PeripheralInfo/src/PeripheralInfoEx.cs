using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Plugins;

/// <summary>One peripheral snapshot, with the item id and time it is reported under.</summary>
public class PeripheralInfoEx
{
    public ItemId ItemId { get; init; }

    public DateTimeOffset CollectionTime { get; init; }

    public PeripheralInfo Data { get; set; }
}
