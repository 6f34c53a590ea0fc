/*
 * Carries a device's new focus value as an int, set once through the JSON constructor.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class FocusChangedArgs : BaseEventArgs
    {
        public int Focus { get; private set; }

        [JsonConstructor]
        public FocusChangedArgs(string deviceId, int focus)
        {
            DeviceId = deviceId;
            Focus = focus;
        }
    }
}
