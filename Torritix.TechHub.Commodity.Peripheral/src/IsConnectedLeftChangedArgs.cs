/*
 * Reports a device's IsConnectedLeft flag as a bool; the right-hand counterpart is a separate
 * event type.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class IsConnectedLeftChangedArgs : BaseEventArgs
    {
        public bool IsConnectedLeft { get; private set; }

        [JsonConstructor]
        public IsConnectedLeftChangedArgs(string deviceId, bool isConnectedLeft)
        {
            DeviceId = deviceId;
            IsConnectedLeft = isConnectedLeft;
        }
    }
}
