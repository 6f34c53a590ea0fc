namespace Torritix.TechHub.Plugins;

/// <summary>
/// One device of the machine's device tree, with the properties that <see cref="DeviceManagement"/> read from it,
/// named "DevicePropKey" and the property key's name (DevicePropKeyDeviceInstanceId, DevicePropKeyName, ...).
/// </summary>
public class Device
{
    public Dictionary<string, object> AvailableProperties { get; } = new();

    /// <summary>The property as text; null when the device lacks it.</summary>
    internal string GetString(string name) => AvailableProperties.TryGetValue(name, out object value) ? Convert.ToString(value) : null;

    /// <summary>Whether the device is of one of the given device setup classes.</summary>
    internal bool IsOfClass(params Guid[] classGuids) =>
        AvailableProperties.TryGetValue("DevicePropKeyDeviceClassGuid", out object value) && value is Guid guid && classGuids.Contains(guid);
}
