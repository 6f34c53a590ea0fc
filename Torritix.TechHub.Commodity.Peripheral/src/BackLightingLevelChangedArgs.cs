/*
 * Carries a device's new back-lighting level as an int, stored as given with no clamping.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class BackLightingLevelChangedArgs : BaseEventArgs
    {
        public int BackLightingLevel { get; private set; }

        [JsonConstructor]
        public BackLightingLevelChangedArgs(string deviceId, int backLightingLevel)
        {
            DeviceId = deviceId;
            BackLightingLevel = backLightingLevel;
        }
    }
}
