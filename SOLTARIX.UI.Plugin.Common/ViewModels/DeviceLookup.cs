using Newtonsoft.Json.Linq;
using SOLTARIX.SA.Common;
using Torritix.Client.Framework.Common;
using Torritix.TechHub.Commodity;
using Torritix.TechHub.Sdk.Common.Identifiers;

namespace SOLTARIX.UI.Plugin.ViewModels;

/// <summary>
/// Finds a page's device among those the service side's device manager reports, and its commodity.
/// </summary>
public static class DeviceLookup
{
    /// <summary>
    /// The device of the id, else the first whose logical type names the kind (case ignored).
    /// </summary>
    public static Device_Peripherals Find(IDeviceManagerSA deviceManager, string deviceId, string kind)
    {
        List<Device_Peripherals> devices = deviceManager?.GetDevices().Result?.deviceInfo ?? new List<Device_Peripherals>();
        List<Device_Peripherals> ofKind = devices.Where(d => d.LogicalDeviceType?.Contains(kind, StringComparison.OrdinalIgnoreCase) == true).ToList();
        return ofKind.FirstOrDefault(d => d.ID == deviceId) ?? ofKind.FirstOrDefault();
    }

    /// <summary>
    /// The commodity of the device of the id, through the commodity client SDK among the console's plugins: the
    /// peripheral's own item lists its devices (DeviceItemsEx) in the order of their items (DeviceItems). Null
    /// where the SDK or the device is not found.
    /// </summary>
    public static T Commodity<T>(IConsole console, string peripheralItem, string deviceId, Func<T, string[]> items, Func<T, JArray> devices)
        where T : class, ICommodity
    {
        ICommodityClientSdk sdk = console?.PluginManager.FindPluginByType<ICommodityClientSdk>();
        if (sdk == null || deviceId == null)
        {
            return null;
        }
        T peripheral = sdk.GetCommodityAsync<T>(new ItemId(peripheralItem), CancellationToken.None).GetAwaiter().GetResult();
        int index = devices(peripheral).ToList().FindIndex(d => string.Equals((string)d["DeviceId"], deviceId, StringComparison.OrdinalIgnoreCase));
        return index < 0 ? null : sdk.GetCommodityAsync<T>(new ItemId(items(peripheral)[index]), CancellationToken.None).GetAwaiter().GetResult();
    }
}
