/*
 * Reports a device's maximum DPI as an int, stored without comparing it to any minimum.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class DpiMaxChangedArgs : BaseEventArgs
    {
        public int DpiMax {  get; private set; }

        [JsonConstructor]
        public DpiMaxChangedArgs(string deviceId, int dpiMax)
        {
            DeviceId = deviceId;
            DpiMax = dpiMax;
        }
    }
}
