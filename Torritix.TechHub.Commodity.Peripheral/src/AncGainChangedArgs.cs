/*
 * Reports a new Anc gain value for one device; the int is stored as given, with no range check.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class AncGainChangedArgs : BaseEventArgs
    {
        public int AncGain { get; private set; }

        [JsonConstructor]
        public AncGainChangedArgs(string deviceId, int ancGain)
        {
            DeviceId = deviceId;
            AncGain = ancGain;
        }
    }
}
