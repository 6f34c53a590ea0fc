/*
 * Reports a device's new DPI level as an int, stored without validation; level and value travel in
 * separate event types.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class DPILevelChangedArgs : BaseEventArgs
    {
        public int DpiLevel { get; private set; }

        [JsonConstructor]
        public DPILevelChangedArgs(string deviceId, int dpiLevel)
        {
            DeviceId = deviceId;
            DpiLevel = dpiLevel;
        }
    }
}
