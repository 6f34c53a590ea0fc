/*
 * Passes subscriptions for two gesture-control dirty events straight through to _comObject's
 * matching events, so handlers are stored there rather than on this class.
 */
using System;

namespace JalraRix.DPeM.Broker.COM
{
    internal partial class LogicalDeviceHeadset : ILogicalDeviceHeadset
    {
        public event Action<bool> IsGestureControlDirtyChanged
        {
            add{ _comObject.isGestureControlDirtyChanged += value; }
            remove{ _comObject.isGestureControlDirtyChanged -= value; }
        }
        
        /// <summary>
        /// Same pass-through, for the left-side variant.
        /// </summary>
        public event Action<bool> IsGestureControlDirtyLeftChanged
        {
            add{ _comObject.isGestureControlDirtyLeftChanged += value; }
            remove{ _comObject.isGestureControlDirtyLeftChanged -= value; }
        }
    }
}
