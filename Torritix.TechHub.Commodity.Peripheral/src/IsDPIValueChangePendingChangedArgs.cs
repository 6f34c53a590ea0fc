/*
 * Reports a device's pending DPI value change flag through the property
 * IsDPIValueChangePendingChanged, stored as passed.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class IsDPIValueChangePendingChangedArgs : BaseEventArgs
    {
        public bool IsDPIValueChangePendingChanged { get; private set; }

        [JsonConstructor]
        public IsDPIValueChangePendingChangedArgs(string deviceId, bool isDPIValueChangePendingChanged)
        {
            DeviceId = deviceId;
            IsDPIValueChangePendingChanged = isDPIValueChangePendingChanged;
        }
    }
}
