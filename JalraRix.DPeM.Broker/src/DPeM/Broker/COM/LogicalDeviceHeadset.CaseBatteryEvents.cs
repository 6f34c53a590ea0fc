/*
 * Exposes the case battery level and left charging status events by handing each added or removed
 * handler straight to the matching event on _comObject, so subscriptions live there and this class
 * stores none.
 */
using System;

namespace JalraRix.DPeM.Broker.COM
{
    internal partial class LogicalDeviceHeadset : ILogicalDeviceHeadset
    {
        public event Action<Int32> BatteryLevelCaseChanged
        {
            add { _comObject.batteryLevelCaseChanged += value; }
            remove { _comObject.batteryLevelCaseChanged -= value; }
        }

        public event Action<Int32> ChargingStatusAndStateLeftChanged
        {
            add { _comObject.chargingStatusAndStateLeftChanged += value; }
            remove { _comObject.chargingStatusAndStateLeftChanged -= value; }
        }
    }
}
