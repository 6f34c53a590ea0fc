/*
 * Reports a device's BusyLight flag as a bool, paired with the id of the device it came from.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class BusyLightChangedArgs : BaseEventArgs
    {
        public bool BusyLight { get; private set; }

        [JsonConstructor]
        public BusyLightChangedArgs(string deviceId, bool busyLight)
        {
            DeviceId = deviceId;
            BusyLight = busyLight;
        }
    }
}
