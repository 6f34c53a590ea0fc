/*
 * Reports a device's minimum DPI as an int; no check ties it to the maximum.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class DpiMinChangedArgs : BaseEventArgs
    {
        public int DpiMin { get; private set; }

        [JsonConstructor]
        public DpiMinChangedArgs(string deviceId, int dpiMin) {
            DeviceId = deviceId;
            DpiMin = dpiMin;
        }
    }
}
