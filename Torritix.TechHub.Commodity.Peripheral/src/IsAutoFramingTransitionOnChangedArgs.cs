/*
 * Reports a device's IsAutoFramingTransitionOn flag as a bool; Json.NET fills it through the
 * marked constructor because the setter is private.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class IsAutoFramingTransitionOnChangedArgs : BaseEventArgs
    {
        public bool IsAutoFramingTransitionOn { get; private set; }

        [JsonConstructor]
        public IsAutoFramingTransitionOnChangedArgs(string deviceId, bool isAutoFramingTransitionOn)
        {
            DeviceId = deviceId;
            IsAutoFramingTransitionOn = isAutoFramingTransitionOn;
        }
    }
}
