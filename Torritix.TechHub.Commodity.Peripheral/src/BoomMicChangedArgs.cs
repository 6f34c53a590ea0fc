/*
 * Reports a device's BoomMic state as a bool; true and false are the only states this event can
 * carry.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class BoomMicChangedArgs : BaseEventArgs
    {
        public bool BoomMic { get; private set; }

        [JsonConstructor]
        public BoomMicChangedArgs(string deviceId, bool boomMic)
        {
            DeviceId = deviceId;
            BoomMic = boomMic;
        }
    }
}
