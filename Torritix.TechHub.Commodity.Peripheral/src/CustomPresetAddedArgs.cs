/*
 * Announces a custom preset added to a device by its preset id, with no other preset data.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class CustomPresetAddedArgs : BaseEventArgs
    {
        public string PresetId { get; private set; }

        [JsonConstructor]
        public CustomPresetAddedArgs(string deviceId, string presetId)
        {
            DeviceId = deviceId;
            PresetId = presetId;
        }
    }
}
