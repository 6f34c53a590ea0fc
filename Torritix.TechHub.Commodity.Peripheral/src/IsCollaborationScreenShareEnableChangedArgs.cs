/*
 * Reports a device's IsCollaborationScreenShareEnable flag as a bool, paired with the device id it
 * applies to.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class IsCollaborationScreenShareEnableChangedArgs : BaseEventArgs
    {

        public bool IsCollaborationScreenShareEnable { get; private set; }

        [JsonConstructor]
        public IsCollaborationScreenShareEnableChangedArgs(string deviceId, bool isCollaborationScreenShareEnable)
        {
            DeviceId = deviceId;
            IsCollaborationScreenShareEnable = isCollaborationScreenShareEnable;
        }
    }
}
