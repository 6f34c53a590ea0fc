/*
 * Reports whether auto power-off is enabled for a device through a property named simply
 * IsEnabled.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class IsAutoPowerOffEnabledChangedArgs : BaseEventArgs
    {
        public bool IsEnabled { get; private set; }

        [JsonConstructor]
        public IsAutoPowerOffEnabledChangedArgs(string deviceId, bool isEnabled)
        {
            DeviceId = deviceId;
            IsEnabled = isEnabled;
        }
    }
}
