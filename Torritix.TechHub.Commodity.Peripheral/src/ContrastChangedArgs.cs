/*
 * Carries a device's new contrast value as an int, set once in the JSON constructor.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class ContrastChangedArgs : BaseEventArgs
    {
        public int Contrast { get; private set; }

        [JsonConstructor]
        public ContrastChangedArgs(string deviceId, int contrast) {
            DeviceId = deviceId;
            Contrast = contrast;
        }
    }
}
