using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Sdk.Common.PluginInterfaces.DataManager;

/// <summary>
/// An item to store, with the client applications it was collected for.
/// </summary>
public record ItemAndAppIds<T>(T Item, IEnumerable<ClientAppId> AppIds, ItemId ItemId) where T : IDatatypeItem;
