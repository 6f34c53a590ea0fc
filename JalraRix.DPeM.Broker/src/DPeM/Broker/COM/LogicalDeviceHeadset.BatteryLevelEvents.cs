/*
 * Passes subscriptions to the left and right battery level events straight through to the matching
 * events on _comObject, so handlers attach there directly.
 */
using System;

namespace JalraRix.DPeM.Broker.COM
{
    internal partial class LogicalDeviceHeadset : ILogicalDeviceHeadset
    {
        public event Action<int> BatteryLevelLeftChanged
        {
            // No handler list is kept here, so each handler stays registered on _comObject until
            // removed.
            add => _comObject.batteryLevelLeftChanged += value;
            remove => _comObject.batteryLevelLeftChanged -= value;
        }

        public event Action<int> BatteryLevelRightChanged
        {
            add => _comObject.batteryLevelRightChanged += value;
            remove => _comObject.batteryLevelRightChanged -= value;
        }
    }
}
