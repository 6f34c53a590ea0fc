/*
 * Carries a device's gesture control assigned action as a byte array; the bytes are stored by
 * reference and their layout is left to the consumer.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class GestureControlAssignedActionChangedArgs : BaseEventArgs
    {
        public byte[] GestureControlAssignedAction { get; private set; }

        [JsonConstructor]
        public GestureControlAssignedActionChangedArgs(string deviceId, byte[] gestureControlAssignedAction)
        {
            DeviceId = deviceId;
            GestureControlAssignedAction = gestureControlAssignedAction;
        }
    }
}
