/*
 * Passes busy-light and voice-guidance event subscriptions straight through to the matching events
 * on the wrapped COM object, so handlers receive its bool notifications directly.
 */
using System;

namespace JalraRix.DPeM.Broker.COM
{
    internal partial class LogicalDeviceHeadset : ILogicalDeviceHeadset
    {
        public event Action<bool>? BusyLightChanged 
        {
            add
            {
                // No handler list is kept here, because every add and remove is applied directly
                // to _comObject.
                _comObject.busyLightChanged += value;
            }
            remove
            {
                _comObject.busyLightChanged -= value;
            }
        }

        public event Action<bool>? VoiceGuidanceChanged
        {
            add
            {
                _comObject.voiceGuidanceChanged += value;
            }
            remove
            {
                _comObject.voiceGuidanceChanged -= value;
            }
        }
    }
}
