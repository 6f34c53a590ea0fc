/*
 * Carries an IsQuickAccessMenuEnabled flag without a device id; the bool is the event's only
 * payload.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class IsQuickAccessMenuEnabledChangedArgs : BaseEventArgs
    {
        public bool IsQuickAccessMenuEnabled { get; private set; }

        [JsonConstructor]
        public IsQuickAccessMenuEnabledChangedArgs(bool isQuickAccessMenuEnabled)
        {
            IsQuickAccessMenuEnabled = isQuickAccessMenuEnabled;
        }
    }
}
