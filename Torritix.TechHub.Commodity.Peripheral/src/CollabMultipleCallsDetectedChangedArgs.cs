/*
 * Carries a single CollabMultipleCallsDetected flag; the constructor takes no device id, so
 * DeviceId stays null unless a caller sets it afterwards.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class CollabMultipleCallsDetectedChangedArgs : BaseEventArgs
    {
        public bool CollabMultipleCallsDetected { get; private set; }

        [JsonConstructor]
        public CollabMultipleCallsDetectedChangedArgs(bool collabMultipleCallsDetected)
        {
            CollabMultipleCallsDetected = collabMultipleCallsDetected;
        }
    }
}
