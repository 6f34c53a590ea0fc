/*
 * Passes two headset events straight through to the wrapped COM object, adding and removing
 * handlers on its events directly, so no subscription state is kept here.
 */
using System;

namespace JalraRix.DPeM.Broker.COM
{
    internal partial class LogicalDeviceHeadset : ILogicalDeviceHeadset
    {
        public event Action<byte[]> GestureControlAssignedActionChanged
        {
            // The caller's delegate is attached unchanged, so unsubscribing needs an equal
            // delegate.
            add => _comObject.gestureControlAssignedActionChanged += value;
            remove => _comObject.gestureControlAssignedActionChanged -= value;
        }

        public event Action<bool> IsConnectedLeftChanged
        {
            add => _comObject.isConnectedLeftChanged += value;
            remove => _comObject.isConnectedLeftChanged -= value;
        }
    }
}
