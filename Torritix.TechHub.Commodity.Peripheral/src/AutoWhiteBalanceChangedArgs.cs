/*
 * Carries a device's new auto white balance value as an int, copied unchanged from the constructor
 * argument.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class AutoWhiteBalanceChangedArgs : BaseEventArgs
    {
        public int AutoWhiteBalance { get; private set; }

        [JsonConstructor]
        public AutoWhiteBalanceChangedArgs(string deviceId, int autoWhiteBalance)
        {
            DeviceId = deviceId;
            AutoWhiteBalance = autoWhiteBalance;
        }
    }
}
