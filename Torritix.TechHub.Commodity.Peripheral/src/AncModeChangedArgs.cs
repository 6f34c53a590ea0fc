/*
 * Reports a new Anc mode for one device as a raw int, stored without any mapping or validation.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class AncModeChangedArgs : BaseEventArgs
    {
        public int AncMode { get; private set; }

        [JsonConstructor]
        public AncModeChangedArgs(string deviceId, int ancMode)
        {
            DeviceId = deviceId;
            AncMode = ancMode;
        }
    }
}
