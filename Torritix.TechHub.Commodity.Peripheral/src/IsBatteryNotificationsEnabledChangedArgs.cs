/*
 * Carries an IsBatteryNotificationsEnabled flag with no device id, leaving the inherited DeviceId
 * null unless set afterwards.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class IsBatteryNotificationsEnabledChangedArgs : BaseEventArgs
    {
        public bool IsBatteryNotificationsEnabled { get; private set; }

        [JsonConstructor]
        public IsBatteryNotificationsEnabledChangedArgs(bool isBatteryNotificationsEnabled)
        {
            IsBatteryNotificationsEnabled = isBatteryNotificationsEnabled;
        }
    }
}
