/*
 * Pairs one collected settings payload with its per-user item ID and its UTC collection time.
 */
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Plugins;

public class WindowsUserSettings
{
    public required ItemId ItemId { get; init; }

    public DateTimeOffset CollectionTime { get; init; }

    public required WindowsUserSettingsInfo Data { get; init; }
}
