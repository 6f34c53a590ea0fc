using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Common.PluginInterfaces.Commodity;

/// <summary>
/// The four operations on a commodity member. The plugins name each in several ways; every name of an operation
/// has the same value.
/// </summary>
public enum CommodityOperation
{
    Get = 0,
    GetValue = Get,
    GET = Get,
    GetProperty = Get,
    PropertyGetter = Get,
    ConfigurationDeviceInfo = Get,

    Set = 1,
    SetValue = Set,
    SET = Set,
    PropertySetter = Set,
    AllowSet = Set,
    OperationDeviceInfo = Set,

    Subscribe = 2,
    AddEventListener = Subscribe,
    AddEvent = Subscribe,
    EventAdd = Subscribe,
    EventSubscribe = Subscribe,
    EventSubscription = Subscribe,
    EnableEventSubscription = Subscribe,
    Events = Subscribe,
    Notification = Subscribe,
    Register = Subscribe,

    Unsubscribe = 3,
    RemoveEventListener = Unsubscribe,
    RemoveEvent = Unsubscribe,
    RemoveEvents = Unsubscribe,
    EventRemove = Unsubscribe,
    Remove = Unsubscribe,
    EventUnsubscribe = Unsubscribe,
    EventUnsubscription = Unsubscribe,
    UnsubscribeEvent = Unsubscribe,
    Unregister = Unsubscribe,
}

/// <summary>
/// What a commodity support plugin serves: the items of its commodity interfaces, and get, set, subscribe and
/// unsubscribe on their members.
/// </summary>
public interface ICommoditySupport
{
    IEnumerable<CommodityInterfaceId> CommodityInterfaces { get; }

    Task<IEnumerable<ItemId>> GetItemsAsync(CommodityInterfaceId commodityInterfaceId, CancellationToken ct);

    Task<bool> IsOperationSupportedAsync(CommodityInterfaceId commodityInterfaceId, ItemId itemId,
        CommodityOperation operation, string memberName, CancellationToken ct);

    Task<object> GetPropertyAsync(CommodityInterfaceId commodityInterfaceId, ItemId itemId, string memberName, CancellationToken ct);

    Task SetPropertyAsync(CommodityInterfaceId commodityInterfaceId, ItemId itemId, string memberName, object value, CancellationToken ct);

    Task<CommodityEventSubscriptionId> SubscribeAsync(CommodityInterfaceId commodityInterfaceId, ItemId itemId,
        string memberName, IObserver<EventArgs> observer, CancellationToken ct);

    Task UnsubscribeAsync(CommodityInterfaceId commodityInterfaceId, ItemId itemId,
        CommodityEventSubscriptionId subscriptionId, CancellationToken ct);
}
