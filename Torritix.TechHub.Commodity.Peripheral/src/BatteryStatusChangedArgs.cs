/*
 * Reports a device's battery status as a BatteryStatus enum value rather than a raw number, with
 * the device id beside it.
 */
using PelneVio.Common.Enums;
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class BatteryStatusChangedArgs : BaseEventArgs
    {
        public BatteryStatus BatteryStatus { get; private set; }
        [JsonConstructor]
        public BatteryStatusChangedArgs(string deviceId, BatteryStatus batteryStatus)
        {
            DeviceId = deviceId;
            BatteryStatus = batteryStatus;
        }

    }
}
