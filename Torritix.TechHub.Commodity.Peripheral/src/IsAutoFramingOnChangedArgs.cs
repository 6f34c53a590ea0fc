/*
 * Reports whether auto-framing is on for a device as a bool, set once through the constructor.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class IsAutoFramingOnChangedArgs : BaseEventArgs
    {
        public bool IsAutoFramingOn { get; private set; }

        [JsonConstructor]
        public IsAutoFramingOnChangedArgs(string deviceId, bool isAutoFramingOn)
        {
            DeviceId = deviceId;
            IsAutoFramingOn = isAutoFramingOn;
        }
    }
}
