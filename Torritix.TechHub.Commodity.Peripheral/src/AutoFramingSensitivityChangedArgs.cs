/*
 * Carries a device's new auto-framing sensitivity as an int, set only through the constructor
 * Json.NET is told to use.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class AutoFramingSensitivityChangedArgs : BaseEventArgs
    {
        public int AutoFramingSensitivity { get; private set; }

        [JsonConstructor]
        public AutoFramingSensitivityChangedArgs(string deviceId, int autoFramingSensitivity)
        {
            DeviceId = deviceId;
            AutoFramingSensitivity = autoFramingSensitivity;
        }
    }
}
