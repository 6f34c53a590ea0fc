/*
 * Reports a device's new field of view as an int, stored as given without bounds.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class FieldOfViewChangedArgs : BaseEventArgs
    {
        public int FieldOfView { get; private set; }

        [JsonConstructor]
        public FieldOfViewChangedArgs(string deviceId, int fieldOfView)
        {
            DeviceId = deviceId;
            FieldOfView = fieldOfView;
        }
    }
}
