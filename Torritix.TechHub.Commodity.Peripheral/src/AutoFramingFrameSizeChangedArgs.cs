/*
 * Carries a device's new auto-framing frame size as an int; the constructor copies both arguments
 * and checks neither.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class AutoFramingFrameSizeChangedArgs : BaseEventArgs
    {
        public int AutoFramingFrameSize { get; private set; }

        [JsonConstructor]
        public AutoFramingFrameSizeChangedArgs(string deviceId, int autoFramingFrameSize)
        {
            DeviceId = deviceId;
            AutoFramingFrameSize = autoFramingFrameSize;
        }
    }
}
