/*
 * Carries a device's new brightness as an int, with no range check on the value.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class BrightnessChangedArgs : BaseEventArgs
    {
        public int Brightness { get; private set; }

        [JsonConstructor]
        public BrightnessChangedArgs(string deviceId, int brightness)
        {
            DeviceId = deviceId;
            Brightness = brightness;
        }
    }
}
