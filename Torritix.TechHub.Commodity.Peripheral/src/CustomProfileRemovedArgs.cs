/*
 * Announces a custom profile removed from a device, identified only by its profile id string.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class CustomProfileRemovedArgs : BaseEventArgs
    {
        public string ProfileId { get; private set; }

        [JsonConstructor]
        public CustomProfileRemovedArgs(string deviceId, string profileId)
        {
            DeviceId = deviceId;
            ProfileId = profileId;
        }
    }
}
