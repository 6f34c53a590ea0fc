/*
 * Carries an IsLockKeyNotificationsEnabled flag without a device id, so the inherited DeviceId
 * stays null unless set later.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class IsLockKeyNotificationsEnabledChangedArgs : BaseEventArgs
    {
        public bool IsLockKeyNotificationsEnabled { get; private set; }

        [JsonConstructor]
        public IsLockKeyNotificationsEnabledChangedArgs(bool isLockKeyNotificationsEnabled)
        {
            IsLockKeyNotificationsEnabled = isLockKeyNotificationsEnabled;
        }
    }
}
