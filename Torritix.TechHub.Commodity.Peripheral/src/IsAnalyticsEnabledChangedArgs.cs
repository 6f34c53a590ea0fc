/*
 * Carries an IsAnalyticsEnabled flag with no device id, so the inherited DeviceId stays at its
 * null default.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class IsAnalyticsEnabledChangedArgs : BaseEventArgs
    {
        public bool IsAnalyticsEnabled { get; private set; }

        [JsonConstructor]
        public IsAnalyticsEnabledChangedArgs(bool isAnalyticsEnabled)
        {
            IsAnalyticsEnabled = isAnalyticsEnabled;
        }
    }
}
