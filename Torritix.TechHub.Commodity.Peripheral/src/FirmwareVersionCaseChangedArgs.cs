/*
 * Reports a device's FirmwareVersionCase string, kept as given rather than parsed into version
 * parts.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class FirmwareVersionCaseChangedArgs : BaseEventArgs
    {
        public string FirmwareVersionCase { get; private set; }

        [JsonConstructor]
        public FirmwareVersionCaseChangedArgs(string deviceId, string firmwareVersionCase)
        {
            DeviceId = deviceId;
            FirmwareVersionCase = firmwareVersionCase;
        }
    }
}
