/*
 * Reports a device's new DPI value as an int; level changes use a separate argument type.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class DPIValueChangedArgs : BaseEventArgs
    {
        public int DpiValue { get; private set; }

        [JsonConstructor]
        public DPIValueChangedArgs(string deviceId, int dpiValue)
        {
            DeviceId = deviceId;
            DpiValue = dpiValue;
        }
    }
}
