/*
 * Exposes a COM object as IPhysicalDevice by forwarding events and the device list to it through
 * late binding.
 */
using System;
using System.Collections.Generic;

namespace JalraRix.DPeM.Broker.COM
{
    internal class PhysicalDevice : IPhysicalDevice
    {
        /// <summary>
        /// Member names are resolved at run time, so a missing one throws on first use.
        /// </summary>
        private readonly dynamic _comObject;

        public PhysicalDevice(object comObject)
        {
            _comObject = comObject;
        }

        public event Action<string, object>? LogicalDeviceAdded
        {
            add => _comObject.logicalDeviceAdded += value;
            remove => _comObject.logicalDeviceAdded -= value;
        }

        public event Action<string>? LogicalDeviceRemoved
        {
            add => _comObject.logicalDeviceRemoved += value;
            remove => _comObject.logicalDeviceRemoved -= value;
        }

        /// <summary>
        /// Fetched anew on each read; nothing is cached.
        /// </summary>
        public IEnumerable<object> LogicalDevices => _comObject.logicalDevices;
    }
}
