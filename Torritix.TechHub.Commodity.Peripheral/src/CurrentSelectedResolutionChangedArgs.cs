/*
 * Carries a device's currently selected resolution as a byte array whose layout is not read here;
 * the array reference is stored, not copied.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class CurrentSelectedResolutionChangedArgs : BaseEventArgs
    {
        public byte[] CurrentSelectedResolution { get; private set; }

        [JsonConstructor]
        public CurrentSelectedResolutionChangedArgs(string deviceId, byte[] data)
        {
            DeviceId = deviceId;
            CurrentSelectedResolution = data;
        }
    }
}
