using System;

namespace JalraRix.DPeM.Broker.COM
{
    /// <summary>
    /// Represents a headset device logical and provides functionality to send the necessary commands to the device.
    /// </summary>
    internal partial class LogicalDeviceHeadset : ILogicalDeviceHeadset
    {
        /// <summary>
        /// Occurs when property IsWearDetectionEnabled is changed.
        /// </summary>
        public event Action<bool> IsWearDetectionEnabledChanged
        {
            // Handlers are forwarded straight to the late-bound COM object, so this wrapper keeps
            // no list of its own; subscribing goes through the dynamic binder at runtime.
            add { _comObject.isWearDetectionEnabledChanged += value; }
            // Removal only takes effect when the same delegate instance that was added is passed.
            remove { _comObject.isWearDetectionEnabledChanged -= value; }
        }

        /// <summary>
        /// Occurs when property IsWearDetectionPauseMusicEnabled is changed.
        /// </summary>
        public event Action<bool> IsWearDetectionPauseMusicEnabledChanged
        {
            add { _comObject.isWearDetectionPauseMusicEnabledChanged += value; }
            remove { _comObject.isWearDetectionPauseMusicEnabledChanged -= value; }
        }
    }
}
