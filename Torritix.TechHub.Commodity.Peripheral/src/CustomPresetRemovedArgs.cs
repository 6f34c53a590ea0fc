/*
 * Announces a custom preset removed from a device, identified only by its preset id string.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class CustomPresetRemovedArgs : BaseEventArgs
    {
        public string PresetId { get; private set; }

        [JsonConstructor]
        public CustomPresetRemovedArgs(string deviceId, string presetId)
        {
            DeviceId = deviceId;
            PresetId = presetId;
        }
    }
}
