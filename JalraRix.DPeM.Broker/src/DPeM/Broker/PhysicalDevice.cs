/*
 * Wraps one COM physical device and keeps a Guid-keyed map of the logical devices under it, each
 * wrapped in a managed class picked by its device type. The map is filled once from the COM
 * object's current list in the constructor, and after that from the COM add and remove callbacks,
 * which go through CreateDevice and DeleteDevice. One lock guards the map and the disposed checks,
 * so these callbacks, the Devices getter and Dispose do not run at the same time. Subscribers
 * learn of changes through DeviceAddedEvent and DeviceRemovedEvent.
 */
using PelneVio.Common.Enums;
using PelneVio.Common;
using JalraRix.DPeM.Broker.COM;
using System.Runtime.InteropServices;

namespace JalraRix.DPeM.Broker
{
    internal class PhysicalDevice : Device, IPhysicalDevice
    {
        private JalraRix.DPeM.Broker.COM.IPhysicalDevice _comProxy;

        public event Action<ILogicalDevice>? DeviceAddedEvent;
        public event Action<Guid>? DeviceRemovedEvent;

        public IReadOnlyList<ILogicalDevice> Devices
        {
            get
            {
                // The getter returns a copied list, so callers can enumerate it without holding
                // the lock while the map changes.
                lock (_lock)
                {
                    return _logicalDevicesMap.Values.ToList();
                }
            }
        }

        private readonly Dictionary<Guid, LogicalDevice> _logicalDevicesMap = [];
        /// <summary>
        /// Shared by the getter, CreateDevice, DeleteDevice and Dispose; Monitor locks are
        /// reentrant, so Dispose can call DeleteDevice while already holding it.
        /// </summary>
        private object _lock = new object();

        public PhysicalDevice(DeviceManager deviceManager, object comObject) : base(deviceManager, comObject)
        {
            _comProxy = COMProxy<JalraRix.DPeM.Broker.COM.IPhysicalDevice>.CreateProxy(new JalraRix.DPeM.Broker.COM.PhysicalDevice(_comObject));
            _comProxy.LogicalDeviceAdded += OnLogicalDeviceAdded;
            _comProxy.LogicalDeviceRemoved += OnLogicalDeviceRemoved;
            // Subscribing comes before this loop; a device reported both by the callback and by
            // this list is created only once, because CreateDevice skips ids already in the map.
            foreach (dynamic comLogicalDevice in _comProxy.LogicalDevices)
            {
                CreateDevice(comLogicalDevice);
            }
        }

        private void CreateDevice(dynamic comObject)
        {
            lock (_lock)
            {
                if (!_disposed)
                {
                    // An id that parses to Guid.Empty is rejected below and its COM object
                    // released.
                    Guid id = DeviceID.Parse(comObject.id);

                    if (id != Guid.Empty)
                    {
                        DeviceType deviceType = (DeviceType)comObject.Type;

                        // Parsed as (deviceType is LogicalDeviceNone) == false, so devices of type
                        // None are skipped without a log entry.
                        if (deviceType is DeviceType.LogicalDeviceNone == false)
                        {
                            if (_logicalDevicesMap.ContainsKey(id) == false)
                            {
                                Logger.LogInformation($"Creating logical device with deviceType: {deviceType}, guid: {id}");

                                // Wireless audio shares the headset wrapper and smart card shares
                                // the camera's IO wrapper; any type not listed gets the plain
                                // LogicalDevice base class.
                                LogicalDevice logicalDevice = deviceType switch
                                {
                                    DeviceType.LogicalDeviceWiredAudio => new LogicalWiredAudio(_deviceManager, this, comObject),
                                    DeviceType.LogicalDeviceHeadset => new LogicalDeviceHeadset(_deviceManager, this, comObject),
                                    DeviceType.LogicalDeviceWirelessAudio => new LogicalDeviceHeadset(_deviceManager, this, comObject),
                                    DeviceType.LogicalDeviceWebcam => new LogicalDeviceWebcam(_deviceManager, this, comObject),
                                    DeviceType.LogicalDeviceInputPen => new LogicalDevicePen(_deviceManager, this, comObject),
                                    DeviceType.LogicalDeviceDock => new LogicalDeviceDock(_deviceManager, this, comObject),
                                    DeviceType.LogicalDeviceUSBHub => new LogicalDeviceHub(_deviceManager, this, comObject),
                                    DeviceType.LogicalDeviceSmartCard => new LogicalDeviceIO(_deviceManager, this, comObject),
                                    DeviceType.LogicalDeviceCamera => new LogicalDeviceIO(_deviceManager, this, comObject),
                                    DeviceType.LogicalDeviceNotSupported => new LogicalDeviceNotSupported(_deviceManager, this, comObject),
                                    _ => new LogicalDevice(_deviceManager, this, comObject),
                                };
                                _logicalDevicesMap.Add(id, logicalDevice);
                                // The event is raised while the lock is held, so a handler on
                                // another thread that reads Devices waits until this method
                                // returns.
                                DeviceAddedEvent?.Invoke(logicalDevice);
                            }
                            else
                            {
                                Logger.LogWarning($"Device already exists with guid: {id}");
                                // No wrapper took this COM reference, so it is released here
                                // rather than left to the runtime.
                                if (Marshal.IsComObject(comObject)) Marshal.ReleaseComObject(comObject);
                            }
                        }
                    }
                    else
                    {
                        Logger.LogError("Device id is empty");
                        if (Marshal.IsComObject(comObject)) Marshal.ReleaseComObject(comObject);
                    }
                }
                else
                {
                    // logical device should be destroyed by physical device
                    Logger.LogWarning("Cannot create logical device - PhysicalDevice is disposed");
                    if (Marshal.IsComObject(comObject)) Marshal.ReleaseComObject(comObject);
                }
            }
        }

        private void DeleteDevice(string id)
        {
            lock (_lock)
            {
                if (!_disposed)
                {
                    Guid guid = DeviceID.Parse(id);

                    if (guid != Guid.Empty)
                    {
                        if (_logicalDevicesMap.TryGetValue(guid, out LogicalDevice? logicalDevice))
                        {
                            Logger.LogInformation($"Deleting logical device with guid: {guid}");
                            // The wrapper is disposed before it leaves the map and before
                            // subscribers hear of the removal.
                            logicalDevice.Dispose();
                            _logicalDevicesMap.Remove(guid);
                            DeviceRemovedEvent?.Invoke(guid);
                        }
                        else
                        {
                            // A removal for an unknown id is only logged, so a repeated remove
                            // callback does no harm.
                            Logger.LogWarning($"No device exists with guid: {guid}");
                        }
                    }
                    else
                    {
                        Logger.LogError("Device id is empty");
                    }
                }
                else
                {
                    // just ignore, the object has been disposed or destoryed along with the object
                    Logger.LogWarning("Cannot delete logical device - PhysicalDevice is disposed");
                }
            }
        }

        /// <summary>
        /// The id argument is not used; CreateDevice reads the id from the COM object itself.
        /// </summary>
        private void OnLogicalDeviceAdded(string id, object comObject)
        {
            CreateDevice(comObject);
        }

        private void OnLogicalDeviceRemoved(string id)
        {
            DeleteDevice(id);
        }

        protected override void Dispose(bool disposing)
        {
            // Holding the lock keeps COM callbacks from adding or removing entries while teardown
            // runs.
            lock (_lock)
            {
                if (!_disposed)
                {
                    if (disposing)
                    {
                        // Unsubscribing first stops the COM object from calling back into this
                        // instance once teardown begins.
                        _comProxy.LogicalDeviceAdded -= OnLogicalDeviceAdded;
                        _comProxy.LogicalDeviceRemoved -= OnLogicalDeviceRemoved;

                        foreach (LogicalDevice logicalDevice in _logicalDevicesMap.Values)
                        {
                            DeleteDevice(logicalDevice.Id.ToString());
                        }
                    }
                }
                // The base call is made on every call, even when this instance was already
                // disposed, and still inside the lock.
                base.Dispose(disposing);
            }
        }
    }
}
