/*
 * Reports a device's IsCollaborationMicEnable flag as a bool; from outside the class only the
 * constructor sets it.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class IsCollaborationMicEnableChangedArgs : BaseEventArgs
    {
        public bool IsCollaborationMicEnable { get; private set; }

        [JsonConstructor]
        public IsCollaborationMicEnableChangedArgs(string deviceId, bool isCollaborationMicEnable)
        {
            DeviceId = deviceId;
            IsCollaborationMicEnable = isCollaborationMicEnable;
        }
    }
}
