/*
 * Forwards the headset's wear-detection events straight to the wrapped COM object's events, so
 * handlers attach to that object itself.
 */
using System;

namespace JalraRix.DPeM.Broker.COM
{
    internal partial class LogicalDeviceHeadset : ILogicalDeviceHeadset
    {
        /// <summary>
        /// Adds and removes the caller's delegate unwrapped, so removing the same delegate detaches
        /// it.
        /// </summary>
        public event Action<bool> IsWearDetectionMuteMicEnabledChanged
        {
            add => _comObject.isWearDetectionMuteMicEnabledChanged += value;
            remove => _comObject.isWearDetectionMuteMicEnabledChanged -= value;
        }

        /// <summary>
        /// Same forwarding, carrying an int.
        /// </summary>
        public event Action<int> WearDetectionSensitivityChanged
        {
            add => _comObject.wearDetectionSensitivityChanged += value;
            remove => _comObject.wearDetectionSensitivityChanged -= value;
        }
    }
}
