/*
 * Reports a device's firmware version as a plain string; no parsing or comparison happens here.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class FirmwareVersionChangedArgs : BaseEventArgs
    {
        public string FirmwareVersion { get; private set; }

        [JsonConstructor]
        public FirmwareVersionChangedArgs(string deviceId, string firmwareVersion)
        {
            DeviceId = deviceId;
            FirmwareVersion = firmwareVersion;
        }
    }

}
