/*
 * Reports a device's IsCollaborationDoubleTapEnable flag as a bool, with the device id stored on
 * the shared base class.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class IsCollaborationDoubleTapEnableChangedArgs : BaseEventArgs
    {
        public bool IsCollaborationDoubleTapEnable { get; private set; }

        [JsonConstructor]
        public IsCollaborationDoubleTapEnableChangedArgs(string deviceId, bool isCollaborationDoubleTapEnable)
        {
            DeviceId = deviceId;
            IsCollaborationDoubleTapEnable = isCollaborationDoubleTapEnable;
        }
    
    }
}
