/*
 * Reports a device's IsAllSupportedResolutionsFound flag as a bool; no resolution list travels
 * with it, only the flag and the device id.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class IsAllSupportedResolutionsFoundChangedArgs : BaseEventArgs
    {
        public bool IsAllSupportedResolutionsFound { get; private set; }

        [JsonConstructor]
        public IsAllSupportedResolutionsFoundChangedArgs(string deviceId, bool isAllSupportedResolutionsFound)
        {
            DeviceId = deviceId;
            IsAllSupportedResolutionsFound = isAllSupportedResolutionsFound;
        }
    }
}
