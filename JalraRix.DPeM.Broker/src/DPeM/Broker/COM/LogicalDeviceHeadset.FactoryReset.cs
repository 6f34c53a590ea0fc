/*
 * Passes headset settings, a factory reset and event subscriptions straight through to the COM
 * object held in _comObject, which the other parts of this partial class share. Each setter
 * assigns one COM property with the value unchanged.
 */
using System;

namespace JalraRix.DPeM.Broker.COM
{
    internal partial class LogicalDeviceHeadset
        : ILogicalDeviceHeadset
    {
        public void SetWearDetectionSensitivity(int value)
        {
            _comObject.wearDetectionSensitivity = value;
        }

        public void SetWearDetectionQuickPause(int value)
        {
            _comObject.wearDetectionQuickPause = value;
        }

        public void SetIsWearDetectionAnswerCallsEnabled(bool value)
        {
            _comObject.isWearDetectionAnswerCallsEnabled = value;
        }

        public void SetMicNCIncoming(bool value)
        {
            _comObject.micNCIncoming = value;
        }

        public void FactoryReset()
        {
            _comObject.factoryReset();
        }

        /// <summary>
        /// Handlers are attached to the COM object's own event, so removing one needs the same
        /// delegate instance that was added.
        /// </summary>
        public event Action<int> DeviceHandleIdChanged
        {
            add => _comObject.deviceHandleIdChanged += value;
            remove => _comObject.deviceHandleIdChanged -= value;
        }
        public event Action<bool> IsReadyChanged
        {
            add => _comObject.isReadyChanged += value;
            remove => _comObject.isReadyChanged -= value;
        }
    }
}
