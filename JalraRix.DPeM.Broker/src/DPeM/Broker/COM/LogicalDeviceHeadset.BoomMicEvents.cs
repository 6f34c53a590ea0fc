/*
 * Exposes the headset's boom-mic events by forwarding each subscription to the wrapped COM
 * object's events, so the handlers are stored and raised there, not in this class.
 */
using System;

using static System.Threading.Tasks.Task;

using PelneVio.Common;


using System.Security.Principal;
using System.Runtime.InteropServices.Marshalling;

namespace JalraRix.DPeM.Broker.COM
{
    internal partial class LogicalDeviceHeadset : ILogicalDeviceHeadset
    {
        public event Action<bool> BoomMicChanged
        {
            add => _comObject.boomMicChanged += value;
            // To unsubscribe, pass the same delegate instance that was added.
            remove => _comObject.boomMicChanged -= value;
        }
        public event Action<bool> IsBoomMicSupportedChanged
        {
            add => _comObject.isBoomMicSupportedChanged += value;
            remove => _comObject.isBoomMicSupportedChanged -= value;
        }
    }
}
