/*
 * Exposes a late-bound COM device manager through IDeviceManager by forwarding every event
 * subscription, property read and method call to the wrapped object through dynamic dispatch.
 * Nothing is cached, and member names bind only at runtime, so a misspelled name fails when used
 * rather than at compile time.
 */
using System;
using System.Collections.Generic;

namespace JalraRix.DPeM.Broker.COM
{
    internal class DeviceManager : IDeviceManager
    {
        private readonly dynamic _comObject;

        public DeviceManager(dynamic comObject)
        {
            _comObject = comObject;
        }

        // Events
        public event Action<string, dynamic> PhysicalDeviceAdded
        {
            // Handlers attach straight to the COM object's event, so unsubscribing needs the same
            // delegate instance.
            add => _comObject.physicalDeviceAdded += value;
            remove => _comObject.physicalDeviceAdded -= value;
        }

        public event Action<string> PhysicalDeviceRemoved
        {
            add => _comObject.physicalDeviceRemoved += value;
            remove => _comObject.physicalDeviceRemoved -= value;
        }

        public event Action<bool> IsMultipleAudioDonglesConnectedChanged
        {
            add => _comObject.isMultipleAudioDonglesConnectedChanged += value;
            remove => _comObject.isMultipleAudioDonglesConnectedChanged -= value;
        }

        public event Action<string, uint> WiredHeadsetConnectedCountChanged
        {
            add => _comObject.wiredHeadsetConnectedCountChanged += value;
            remove => _comObject.wiredHeadsetConnectedCountChanged -= value;
        }

        // Properties
        public IEnumerable<dynamic> PhysicalDevices => _comObject.physicalDevices;
        /// <summary>
        /// Each read queries the COM object again instead of returning a stored value.
        /// </summary>
        public bool IsMultipleAudioDonglesConnected => _comObject.isMultipleAudioDonglesConnected;

        // Methods
        public uint GetWiredHeadsetConnectedCount(string pluginId)
            => _comObject.getWiredHeadsetConnectedCount(pluginId);
    }
}
