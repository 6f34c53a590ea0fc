/*
 * Reports a device's IsBgBlurOn flag as a bool, set once via the JSON constructor.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class IsBgBlurOnChangedArgs : BaseEventArgs
    {
        public bool IsBgBlurOn { get; private set; }

        [JsonConstructor]
        public IsBgBlurOnChangedArgs(string deviceId, bool isBgBlurOn)
        {
            DeviceId = deviceId;
            IsBgBlurOn = isBgBlurOn;
        }
    }
}
