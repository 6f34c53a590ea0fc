/*
 * Reports a device's connection state as a bool, unlike the separate connect and disconnect events
 * that carry only an id.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class IsConnectedChangedArgs : BaseEventArgs
    {
        public bool IsConnected { get; private set; }

        [JsonConstructor]
        public IsConnectedChangedArgs(string deviceId, bool isConnected)
        {
            DeviceId = deviceId;
            IsConnected = isConnected;
        }
    }
}
