using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Commodity;

/// <summary>
/// A commodity interface: what a client can get, set and subscribe to on one item.
/// </summary>
public interface ICommodity
{
    ItemId ItemId { get; }

    CommodityInterfaceId InterfaceId { get; }
}

/// <summary>
/// Gives a commodity interface its id.
/// </summary>
[AttributeUsage(AttributeTargets.Interface, AllowMultiple = false, Inherited = false)]
public class CommodityInterfaceAttribute(string interfaceId) : Attribute
{
    public CommodityInterfaceId InterfaceId { get; } = new(interfaceId);

    public static CommodityInterfaceId GetInterfaceId(Type commodityInterface) =>
        ((CommodityInterfaceAttribute)GetCustomAttribute(commodityInterface, typeof(CommodityInterfaceAttribute)))?.InterfaceId;
}
