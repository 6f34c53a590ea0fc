/*
 * Reports a device's DPI value support flag as a bool, exposed as IsDPIValueSupportedChanged.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class IsDPIValueSupportedChangedArgs : BaseEventArgs
    {
        public bool IsDPIValueSupportedChanged { get; private set; }

        [JsonConstructor]
        public IsDPIValueSupportedChangedArgs(string deviceId, bool isDPIValueSupportedChanged)
        {
            DeviceId = deviceId;
            IsDPIValueSupportedChanged = isDPIValueSupportedChanged;
        }

    }
}
