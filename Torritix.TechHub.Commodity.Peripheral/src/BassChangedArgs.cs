/*
 * Carries a device's new bass value as an int, set once through the JSON constructor.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class BassChangedArgs : BaseEventArgs
    {
        public int Bass { get; private set; }

        [JsonConstructor]
        public BassChangedArgs(string deviceId, int bass)
        {
            DeviceId = deviceId;
            Bass = bass;
        }
    }
}
