/*
 * Reports a device's instance number as an int, kept beside the string DeviceId from the base
 * class.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class InstanceNumberChangedArgs : BaseEventArgs
    {
        public int InstanceNumber {get; private set;}

        [JsonConstructor]
        public InstanceNumberChangedArgs(string deviceId, int instanceNumber)
        {
            DeviceId = deviceId;
            InstanceNumber = instanceNumber;
        }
    }
}
