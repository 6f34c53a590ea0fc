using SOLTARIX.SA.Common;

namespace SOLTARIX.UI.Plugin.ViewModels;

/// <summary>
/// Finds a page's device among those the service side's device manager reports.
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
}
