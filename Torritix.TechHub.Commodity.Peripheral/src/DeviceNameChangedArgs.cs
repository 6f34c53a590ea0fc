/*
 * Reports a device's new name; both strings are stored exactly as passed, including null.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class DeviceNameChangedArgs : BaseEventArgs
    {
        public string DeviceName { get; private set; }

        [JsonConstructor]
        public DeviceNameChangedArgs(string deviceId, string deviceName)
        {
            DeviceId = deviceId;
            DeviceName = deviceName;
        }
    }
}
