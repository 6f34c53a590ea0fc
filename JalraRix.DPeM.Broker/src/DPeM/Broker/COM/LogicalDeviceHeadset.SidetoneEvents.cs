/*
 * Forwards the headset's two boolean change events by adding and removing handlers directly on the
 * matching events of the wrapped _comObject.
 */
using System;

namespace JalraRix.DPeM.Broker.COM
{
    internal partial class LogicalDeviceHeadset : ILogicalDeviceHeadset
    {
        public event Action<bool> MicNCIncomingChanged
        {
            // Handlers live only on _comObject, so removal needs the same delegate that was added.
            add => _comObject.micNCIncomingChanged += value;
            remove => _comObject.micNCIncomingChanged -= value;
        }
        public event Action<bool> SidetoneChanged
        {
            add => _comObject.sidetoneChanged += value;
            remove => _comObject.sidetoneChanged -= value;
        }
    }
}
