/*
 * Carries a device's new BgBlur value as an int, copied straight from the constructor.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class BgBlurChangedArgs : BaseEventArgs
    {
        public int BgBlur { get; private set; }

        [JsonConstructor]
        public BgBlurChangedArgs(string deviceId, int bgBlur)
        {
            DeviceId = deviceId;
            BgBlur = bgBlur;
        }
    }
}
