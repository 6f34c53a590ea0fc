/*
 * Carries an IsMuteStatusNotificationsEnabled flag; its constructor takes no device id and leaves
 * the inherited DeviceId unset.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class IsMuteStatusNotificationsEnabledChangedArgs : BaseEventArgs
    {
        public bool IsMuteStatusNotificationsEnabled { get; private set; }

        [JsonConstructor]
        public IsMuteStatusNotificationsEnabledChangedArgs(bool isMuteStatusNotificationsEnabled)
        {
            IsMuteStatusNotificationsEnabled = isMuteStatusNotificationsEnabled;
        }
    }
}
