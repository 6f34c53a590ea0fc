/*
 * Reports a device's IsBgBlurEnable flag as a bool, distinct from the IsBgBlurOn flag carried by
 * another event type.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class IsBgBlurEnableChangedArgs : BaseEventArgs
    {
        public bool IsBgBlurEnable { get; private set; }

        [JsonConstructor]
        public IsBgBlurEnableChangedArgs(string deviceId, bool isBgBlurEnable)
        {
            DeviceId = deviceId;
            IsBgBlurEnable = isBgBlurEnable;
        }
    }
}
