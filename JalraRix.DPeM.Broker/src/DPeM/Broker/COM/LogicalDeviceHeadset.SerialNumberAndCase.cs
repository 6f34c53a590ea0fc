/*
 * Exposes a headset's serial-number and connection-change events and its case and battery readings
 * by passing each straight through to the wrapped _comObject.
 */
using System;

namespace JalraRix.DPeM.Broker.COM
{
    internal partial class LogicalDeviceHeadset : ILogicalDeviceHeadset
    {
        /// <summary>
        /// Adding or removing a handler acts directly on _comObject's event, so this wrapper keeps
        /// no handler list of its own.
        /// </summary>
        public event Action<string> SerialNumberChanged
        {
            add => _comObject.serialNumberChanged += value;
            remove => _comObject.serialNumberChanged -= value;
        }

        public event Action<bool> IsConnectedChanged
        {
            add => _comObject.isConnectedChanged += value;
            remove => _comObject.isConnectedChanged -= value;
        }

        /// <summary>
        /// Each of these properties reads _comObject anew on every access, and nothing is cached
        /// here.
        /// </summary>
        public string SerialNumberCase => _comObject.serialNumberCase;
        public uint FirmwareVersionCase => _comObject.firmwareVersionCase;
        public int BatteryLevelLeft => _comObject.batteryLevelLeft;
    }
}
