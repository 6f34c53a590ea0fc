/*
 * Reports a device's IsCollaborationChatEnable flag as a bool, copied unchanged from the
 * constructor argument.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class IsCollaborationChatEnableChangedArgs : BaseEventArgs
    {
        public bool IsCollaborationChatEnable { get; private set; }

        [JsonConstructor]
        public IsCollaborationChatEnableChangedArgs(string deviceId, bool isCollaborationChatEnable)
        {
            DeviceId = deviceId;
            IsCollaborationChatEnable = isCollaborationChatEnable;
        }
    }
}
