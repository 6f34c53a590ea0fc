/*
 * Passes the headset's right-side gesture-control dirty flag, its three gesture-action resets and
 * two case-change events straight through to the wrapped _comObject, with no logic of its own.
 */
using System;

namespace JalraRix.DPeM.Broker.COM
{
    internal partial class LogicalDeviceHeadset : ILogicalDeviceHeadset
    {
        public bool IsGestureControlDirtyRight => _comObject.isGestureControlDirtyRight;

        public void ResetGestureControlActions() => _comObject.resetGestureControlActions();
        public void ResetGestureControlActionsLeft() => _comObject.resetGestureControlActionsLeft();
        public void ResetGestureControlActionsRight() => _comObject.resetGestureControlActionsRight();

        /// <summary>
        /// Handlers are attached directly to _comObject's event, so removing one needs the same
        /// delegate instance that was added.
        /// </summary>
        public event Action<string>? SerialNumberCaseChanged
        {
            add => _comObject.serialNumberCaseChanged += value;
            remove => _comObject.serialNumberCaseChanged -= value;
        }

        public event Action<uint>? FirmwareVersionCaseChanged
        {
            add => _comObject.firmwareVersionCaseChanged += value;
            remove => _comObject.firmwareVersionCaseChanged -= value;
        }
    }
}
