/*
 * Reports a device's IsConnectedRight flag as a bool, mirroring the left-hand event type.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class IsConnectedRightChangedArgs : BaseEventArgs
    {
        public bool IsConnectedRight { get; private set; }

        [JsonConstructor]
        public IsConnectedRightChangedArgs(string deviceId, bool isConnectedRight)
        {
            DeviceId = deviceId;
            IsConnectedRight = isConnectedRight;
        }
    }
}
