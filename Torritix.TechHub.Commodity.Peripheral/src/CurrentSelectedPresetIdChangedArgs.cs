/*
 * Reports the id of the preset now selected on a device; a null preset id is passed through as is.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class CurrentSelectedPresetIdChangedArgs : BaseEventArgs
    {
        public string PresetId { get; private set; }

        [JsonConstructor]
        public CurrentSelectedPresetIdChangedArgs(string deviceId, string presetId) 
        {
            DeviceId = deviceId;
            PresetId = presetId;
        }
    }
}
