/*
 * Carries a CollaborationMsg enum value with no device id, leaving the inherited DeviceId null
 * unless it is set later.
 */
using PelneVio.Common.Enums;
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class CollaborationMsgChangedArgs : BaseEventArgs
    {
        public CollaborationMsg CollaborationMsg {  get; private set; }

        [JsonConstructor]
        public CollaborationMsgChangedArgs(CollaborationMsg collaborationMsg)
        {
            CollaborationMsg = collaborationMsg;
        }
    }
}
