/*
 * Reports a device's IsCollaborationKeyEnable flag as a bool, filled by Json.NET through the
 * marked constructor.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class IsCollaborationKeyEnableChangedArgs : BaseEventArgs
    {
        public bool IsCollaborationKeyEnable { get; private set; }

        [JsonConstructor]
        public IsCollaborationKeyEnableChangedArgs(string deviceId, bool isCollaborationKeyEnable)
        {
            DeviceId = deviceId;
            IsCollaborationKeyEnable = isCollaborationKeyEnable;
        }
    }
}
