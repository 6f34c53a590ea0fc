/*
 * Reports a device's IsCollaborationCameraEnable flag as a bool; the setter is private, so the
 * constructor is the only outside way in.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class IsCollaborationCameraEnableChangedArgs : BaseEventArgs
    {
        public bool IsCollaborationCameraEnable { get; private set; }

        [JsonConstructor]
        public IsCollaborationCameraEnableChangedArgs(string deviceId, bool isCollaborationCameraEnable)
        {
            DeviceId = deviceId;
            IsCollaborationCameraEnable = isCollaborationCameraEnable;
        }
    }
}
