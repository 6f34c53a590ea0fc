/*
 * Reports a device's battery level as an int; the value is stored as given, with no percentage
 * clamping.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class BatteryLevelChangedArgs : BaseEventArgs
    {
        public int BatteryLevel { get; private set; }
        [JsonConstructor]
        public BatteryLevelChangedArgs(string deviceId, int batteryLevel)
        {
            DeviceId = deviceId;
            BatteryLevel = batteryLevel;
        }

    }
}
