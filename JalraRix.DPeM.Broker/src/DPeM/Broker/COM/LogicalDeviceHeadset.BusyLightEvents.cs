using System;

namespace JalraRix.DPeM.Broker.COM
{
    internal partial class LogicalDeviceHeadset : ILogicalDeviceHeadset
    {
        /// <summary>
        /// Custom accessors store no delegate here; each subscription is forwarded to the COM
        /// object's busyLightChanged event, so the same handler instance must be passed to remove.
        /// </summary>
        public event Action<bool>? BusyLightChanged 
        {
            add
            {
                dynamic comEvent = _comObject;
                // Resolved at run time; a missing member throws RuntimeBinderException.
                comEvent.busyLightChanged += value;
            }
            remove
            {
                dynamic comEvent = _comObject;
                comEvent.busyLightChanged -= value;
            }
        }

        public event Action<bool>? VoiceGuidanceChanged
        {
            add
            {
                dynamic comEvent = _comObject;
                comEvent.voiceGuidanceChanged += value;
            }
            remove
            {
                dynamic comEvent = _comObject;
                comEvent.voiceGuidanceChanged -= value;
            }
        }
    }
}
