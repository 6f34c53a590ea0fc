/*
 * Reports a device's IsCollaborationBlinkEffectEnable flag as a bool, set only through the
 * constructor Json.NET is told to use.
 */
using Newtonsoft.Json;

namespace Torritix.TechHub.Commodity.Peripheral
{
    public class IsCollaborationBlinkEffectEnableChangedArgs : BaseEventArgs
    {
        public bool IsCollaborationBlinkEffectEnable { get; private set; }

        [JsonConstructor]
        public IsCollaborationBlinkEffectEnableChangedArgs(string deviceId, bool isCollaborationBlinkEffectEnable)
        {
            DeviceId = deviceId;
            IsCollaborationBlinkEffectEnable = isCollaborationBlinkEffectEnable;
        }
    
    }
}
