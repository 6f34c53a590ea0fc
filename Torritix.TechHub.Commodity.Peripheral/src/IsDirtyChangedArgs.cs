/*
 * Reports a device's IsDirty flag as a bool, set once through the JSON constructor.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class IsDirtyChangedArgs : BaseEventArgs
    {
        public bool IsDirty { get; private set; }

        [JsonConstructor]
        public IsDirtyChangedArgs(string deviceId, bool isDirty)
        {
            DeviceId = deviceId;
            IsDirty = isDirty;
        }
    }
}
