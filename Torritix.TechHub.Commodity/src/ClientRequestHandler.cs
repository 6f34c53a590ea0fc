using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.PluginInterfaces.Commodity;
using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Commodity;

/// <summary>
/// What the commodity client SDK asks of the agent: the commodity interfaces and their items, and
/// get, set, subscribe and unsubscribe on an item's members.
/// </summary>
public interface IClientRequestHandler
{
    Task<IEnumerable<CommodityInterfaceId>> GetCommodityInterfacesAsync(ClientAppId clientAppId, CancellationToken ct);

    Task<IEnumerable<ItemId>> GetItemsAsync(ClientAppId clientAppId, CommodityInterfaceId commodityInterfaceId, CancellationToken ct);

    Task<bool> IsOperationSupportedAsync(ClientAppId clientAppId, CommodityInterfaceId commodityInterfaceId, ItemId itemId,
        CommodityOperation operation, string memberName, CancellationToken ct);

    Task<object> GetPropertyAsync(ClientAppId clientAppId, CommodityInterfaceId commodityInterfaceId, ItemId itemId,
        string memberName, CancellationToken ct);

    Task SetPropertyAsync(ClientAppId clientAppId, CommodityInterfaceId commodityInterfaceId, ItemId itemId,
        string memberName, object value, CancellationToken ct);

    Task<CommodityEventSubscriptionId> SubscribeAsync(ClientAppId clientAppId, CommodityInterfaceId commodityInterfaceId,
        ItemId itemId, string memberName, IObserver<SerializedEventArgs> observer, CancellationToken ct);

    Task UnsubscribeAsync(ClientAppId clientAppId, CommodityInterfaceId commodityInterfaceId, ItemId itemId,
        CommodityEventSubscriptionId subscriptionId, CancellationToken ct);
}

/// <summary>
/// The agent side of the commodity client SDK: routes each request for a commodity interface, item
/// and member to the commodity support plugin that serves that interface and lists that item.
/// Values and events cross to the client as JSON, as over the agent's channel to a client process.
/// </summary>
[DtpPlugin(PluginId, "DTP Commodity Client Request Handler", "Routes commodity client requests to the commodity support plugins")]
[DtpPublisher]
public sealed class ClientRequestHandler(IAgent agent) : BaseAgentPlugin(agent, "CommodityCRH"), IClientRequestHandler
{
    private const string PluginId = "{b958ae4e-12bd-4135-afe3-6c4843a093c7}";

    private static readonly JsonSerializerSettings s_wire = new() { Converters = { new StringEnumConverter() } };

    private IEnumerable<ICommoditySupport> Plugins => Agent.PluginManager.FindPluginsByType<ICommoditySupport>();

    public Task<IEnumerable<CommodityInterfaceId>> GetCommodityInterfacesAsync(ClientAppId clientAppId, CancellationToken ct)
        => Task.FromResult<IEnumerable<CommodityInterfaceId>>(Plugins.SelectMany(p => p.CommodityInterfaces).Distinct().ToList());

    public async Task<IEnumerable<ItemId>> GetItemsAsync(ClientAppId clientAppId, CommodityInterfaceId commodityInterfaceId, CancellationToken ct)
    {
        var items = new List<ItemId>();
        foreach (var plugin in Serving(commodityInterfaceId))
        {
            items.AddRange(await plugin.GetItemsAsync(commodityInterfaceId, ct).ConfigureAwait(false));
        }
        return items;
    }

    public async Task<bool> IsOperationSupportedAsync(ClientAppId clientAppId, CommodityInterfaceId commodityInterfaceId, ItemId itemId,
        CommodityOperation operation, string memberName, CancellationToken ct)
    {
        var plugin = await FindAsync(commodityInterfaceId, itemId, ct).ConfigureAwait(false);
        return plugin != null && await plugin.IsOperationSupportedAsync(commodityInterfaceId, itemId, operation, memberName, ct).ConfigureAwait(false);
    }

    public async Task<object> GetPropertyAsync(ClientAppId clientAppId, CommodityInterfaceId commodityInterfaceId, ItemId itemId,
        string memberName, CancellationToken ct)
    {
        var plugin = await RouteAsync(commodityInterfaceId, itemId, ct).ConfigureAwait(false);
        var value = await plugin.GetPropertyAsync(commodityInterfaceId, itemId, memberName, ct).ConfigureAwait(false);
        return value == null ? null : JsonConvert.DeserializeObject(JsonConvert.SerializeObject(value, s_wire));
    }

    public async Task SetPropertyAsync(ClientAppId clientAppId, CommodityInterfaceId commodityInterfaceId, ItemId itemId,
        string memberName, object value, CancellationToken ct)
    {
        var plugin = await RouteAsync(commodityInterfaceId, itemId, ct).ConfigureAwait(false);
        await plugin.SetPropertyAsync(commodityInterfaceId, itemId, memberName, value, ct).ConfigureAwait(false);
    }

    public async Task<CommodityEventSubscriptionId> SubscribeAsync(ClientAppId clientAppId, CommodityInterfaceId commodityInterfaceId,
        ItemId itemId, string memberName, IObserver<SerializedEventArgs> observer, CancellationToken ct)
    {
        var plugin = await RouteAsync(commodityInterfaceId, itemId, ct).ConfigureAwait(false);
        return await plugin.SubscribeAsync(commodityInterfaceId, itemId, memberName, new SerializingObserver(observer), ct).ConfigureAwait(false);
    }

    public async Task UnsubscribeAsync(ClientAppId clientAppId, CommodityInterfaceId commodityInterfaceId, ItemId itemId,
        CommodityEventSubscriptionId subscriptionId, CancellationToken ct)
    {
        var plugin = await RouteAsync(commodityInterfaceId, itemId, ct).ConfigureAwait(false);
        await plugin.UnsubscribeAsync(commodityInterfaceId, itemId, subscriptionId, ct).ConfigureAwait(false);
    }

    private IEnumerable<ICommoditySupport> Serving(CommodityInterfaceId commodityInterfaceId)
        => Plugins.Where(p => p.CommodityInterfaces.Contains(commodityInterfaceId));

    /// <summary>
    /// The plugin that serves the interface and lists the item, or null.
    /// </summary>
    private async Task<ICommoditySupport> FindAsync(CommodityInterfaceId commodityInterfaceId, ItemId itemId, CancellationToken ct)
    {
        foreach (var plugin in Serving(commodityInterfaceId))
        {
            var items = await plugin.GetItemsAsync(commodityInterfaceId, ct).ConfigureAwait(false);
            if (items.Any(i => i.Equals(itemId)))
            {
                return plugin;
            }
        }
        return null;
    }

    private async Task<ICommoditySupport> RouteAsync(CommodityInterfaceId commodityInterfaceId, ItemId itemId, CancellationToken ct)
        => await FindAsync(commodityInterfaceId, itemId, ct).ConfigureAwait(false)
           ?? throw new NotSupportedException($"No commodity support for {commodityInterfaceId} item {itemId}");

    /// <summary>
    /// Hands each event to the client as its type name and JSON.
    /// </summary>
    private sealed class SerializingObserver(IObserver<SerializedEventArgs> client) : IObserver<EventArgs>
    {
        public void OnCompleted() => client.OnCompleted();

        public void OnError(Exception error) => client.OnError(error);

        public void OnNext(EventArgs value)
            => client.OnNext(new SerializedEventArgs(value.GetType().FullName, JsonConvert.SerializeObject(value, s_wire)));
    }
}

/// <summary>
/// An event as it reaches a client: the full name of its EventArgs type and its JSON.
/// </summary>
public class SerializedEventArgs(string fullyQualifiedName, string serializedJson) : EventArgs
{
    public string FullyQualifiedName { get; } = fullyQualifiedName;

    public string SerializedJson { get; } = serializedJson;
}

/// <summary>
/// Asks whether the item behind a commodity proxy supports a property or an event.
/// </summary>
public interface ICommodityMemberSupport
{
    Task<bool> IsPropertySupportedAsync(string name);

    Task<bool> IsEventSupportedAsync(string @event);
}
