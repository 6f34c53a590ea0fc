/*
 * Reports a device's DPI delta as an int; the code places no sign or range limit on it.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class DpiDeltaChangedArgs : BaseEventArgs
    {
        public int DpiDelta { get; private set; }

        [JsonConstructor]
        public DpiDeltaChangedArgs(string deviceId, int dpiDelta)
        {
            DeviceId = deviceId;
            DpiDelta = dpiDelta;
        }
    }
}
