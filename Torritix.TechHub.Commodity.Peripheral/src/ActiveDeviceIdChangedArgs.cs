/*
 * Pairs the reporting device id with a new active device id; both strings are stored unchanged,
 * null included.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class ActiveDeviceIdChangedArgs : BaseEventArgs
    {
        public string ActiveDeviceId { get; private set; }

        [JsonConstructor]
        public ActiveDeviceIdChangedArgs(string deviceId, string activeDeviceId)
        {
            DeviceId = deviceId;
            ActiveDeviceId = activeDeviceId;
        }
    }
}
