/*
 * Reports a device's new handle id as an int, carried alongside the string DeviceId from the base
 * class.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class DeviceHandleIdChangedArgs : BaseEventArgs
    {
        public int DeviceHandleId { get; private set; }

        [JsonConstructor]
        public DeviceHandleIdChangedArgs(string deviceId, int deviceHandleId)
        {
            DeviceId = deviceId;
            DeviceHandleId = deviceHandleId;
        }
    }
}
