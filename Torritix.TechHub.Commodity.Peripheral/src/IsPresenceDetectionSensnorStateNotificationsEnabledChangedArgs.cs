/*
 * Carries the IsPresenceDetectionSensnorStateNotificationsEnabled flag with no device id; the
 * inherited DeviceId keeps its null default unless a caller assigns it through the public setter.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class IsPresenceDetectionSensnorStateNotificationsEnabledChangedArgs : BaseEventArgs
    {
        public bool IsPresenceDetectionSensnorStateNotificationsEnabled { get; private set; }

        [JsonConstructor]
        public IsPresenceDetectionSensnorStateNotificationsEnabledChangedArgs(bool isPresenceDetectionSensnorStateNotificationsEnabled)
        {
            IsPresenceDetectionSensnorStateNotificationsEnabled = isPresenceDetectionSensnorStateNotificationsEnabled;
        }

    }
}
