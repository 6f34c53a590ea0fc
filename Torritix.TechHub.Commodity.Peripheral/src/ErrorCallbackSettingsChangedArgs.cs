/*
 * Carries error data for a device as a raw byte array that is stored by reference and not decoded
 * here.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class ErrorCallbackSettingsChangedArgs : BaseEventArgs
    {

        public byte[] Error { get; private set; }

        [JsonConstructor]
        public ErrorCallbackSettingsChangedArgs(string deviceId, byte[] error)
        {
            DeviceId = deviceId;
            Error = error;
        }
    }
}
