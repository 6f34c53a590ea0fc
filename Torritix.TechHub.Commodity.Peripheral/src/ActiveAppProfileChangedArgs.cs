/*
 * Carries a device id and the name of that device's active app profile; Json.NET rebuilds it
 * through the marked constructor.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class ActiveAppProfileChangedArgs : BaseEventArgs
    {
        public string ActiveAppProfile { get; private set; }

        [JsonConstructor]
        public ActiveAppProfileChangedArgs(string deviceId, string activeAppProfile)
        {
            DeviceId = deviceId;
            ActiveAppProfile = activeAppProfile;
        }
    }
}
