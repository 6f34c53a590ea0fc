/*
 * Reports whether auto white balance is on for a device; the numeric white balance value travels
 * in a separate event type.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class IsAutoWhiteBalanceOnChangedArgs : BaseEventArgs
    {
        public bool IsAutoWhiteBalanceOn { get; private set; }

        [JsonConstructor]
        public IsAutoWhiteBalanceOnChangedArgs(string deviceId, bool isAutoWhiteBalanceOn)
        {
            DeviceId = deviceId;
            IsAutoWhiteBalanceOn = isAutoWhiteBalanceOn;
        }
    }
}
