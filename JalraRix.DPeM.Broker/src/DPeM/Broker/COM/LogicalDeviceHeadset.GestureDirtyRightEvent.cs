/*
 * Forwards subscriptions for the right-side gesture-control dirty flag change to the wrapped
 * object's event rather than storing handlers here.
 */
using System;

namespace JalraRix.DPeM.Broker.COM
{
    internal partial class LogicalDeviceHeadset : ILogicalDeviceHeadset
    {
        /// <summary>
        /// Handlers live only on _comObject's event, so removing one needs a delegate equal to the
        /// one that was added.
        /// </summary>
        public event Action<bool> IsGestureControlDirtyRightChanged
        {
            add
            {
                _comObject.isGestureControlDirtyRightChanged += value;
            }
            remove
            {
                _comObject.isGestureControlDirtyRightChanged -= value;
            }
        }
    }
}
