/*
 * Forwards subscriptions for two charging events, right and case, straight to the wrapped
 * _comObject, which stores and raises the handlers; each handler receives an int.
 */
using System;
using JalraRix.DPeM.Broker.COM;

namespace JalraRix.DPeM.Broker.COM;

internal partial class LogicalDeviceHeadset : ILogicalDeviceHeadset
{
    public event Action<int> ChargingStatusAndStateRightChanged
    {
        // No handler list is kept here, so removing needs the same delegate instance that was
        // added.
        add => _comObject.chargingStatusAndStateRightChanged += value;
        remove => _comObject.chargingStatusAndStateRightChanged -= value;
    }

    public event Action<int> ChargingStatusAndStateCaseChanged
    {
        add => _comObject.chargingStatusAndStateCaseChanged += value;
        remove => _comObject.chargingStatusAndStateCaseChanged -= value;
    }
}
