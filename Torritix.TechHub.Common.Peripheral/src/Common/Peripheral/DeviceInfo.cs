/*
 * Pairs a plugin id with a device id; both default to empty strings.
 */
namespace Torritix.TechHub.Common.Peripheral
{
    public class DeviceInfo
    {
        public string PluginId { get; set; } = string.Empty;
        public string DeviceId { get; set; } = string.Empty;
    }
}
