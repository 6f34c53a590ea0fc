/*
 * Reports whether a device supports a boom mic as a bool, separate from the BoomMic state event.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class IsBoomMicSupportedChangedArgs : BaseEventArgs
    {
        public bool IsBoomMicSupported { get; private set; }

        [JsonConstructor]
        public IsBoomMicSupportedChangedArgs(string deviceId, bool isBoomMicSupported)
        {
            DeviceId = deviceId;
            IsBoomMicSupported = isBoomMicSupported;
        }
    }
}
