/*
 * Reports whether a device supports auto power-off, as a bool separate from the enabled flag
 * carried by another event type.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class IsAutoPowerOffSupportedChangedArgs : BaseEventArgs
    {
        public bool IsAutoPowerOffSupported { get; private set; }

        [JsonConstructor]
        public IsAutoPowerOffSupportedChangedArgs(string deviceId, bool isAutoPowerOffSupported)
        {
            DeviceId = deviceId;
            IsAutoPowerOffSupported = isAutoPowerOffSupported;
        }
    }
}
