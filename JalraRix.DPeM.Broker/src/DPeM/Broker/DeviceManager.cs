/*
 * Wraps a COM device-manager object behind a proxy and keeps a managed map of physical-device
 * wrappers keyed by the GUID parsed from each device id. Events fire as devices arrive or leave.
 * The constructor subscribes to the proxy's events, reads the current multiple-dongle flag, then
 * builds a wrapper for each device the proxy already lists. Later additions and removals arrive
 * through the same CreateDevice and DeleteDevice paths. The device map and disposed flag share one
 * lock, while per-plugin wired headset counts are guarded by locking their own dictionary. Dispose
 * detaches the add/remove handlers, disposes every device wrapper and releases the underlying COM
 * object when it is one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using PelneVio.Common;
using PelneVio.Common.Enums;

namespace JalraRix.DPeM.Broker
{
    internal sealed class DeviceManager : IDeviceManager, IDisposable
    {
        public event Action<IPhysicalDevice> DeviceAddedEvent;
        public event Action<Guid> DeviceRemovedEvent;
        public event Action<bool> IsMultipleAudioDonglesConnectedChanged;
        public event Action<string, uint> WiredHeadsetConnectedCountChanged;

        public IClient Client => _client;

        public IReadOnlyList<IPhysicalDevice> Devices
        {
            // Returns a copy built under the lock, so callers can enumerate it while devices are
            // being added or removed.
            get { lock(_lock) return _physicalDevicesMap.Values.ToList(); }
        }

        public bool IsMultipleAudioDonglesConnected { get; private set; }

        /// <summary>
        /// The first call for a plugin id queries the proxy and caches the answer; later calls read
        /// the cache, which change notifications keep current. If a change notification arrives
        /// first, it seeds the entry and the proxy is never queried for that plugin.
        /// </summary>
        public uint GetWiredHeadsetConnectedCount(string pluginId)
        {
            // Locking the dictionary itself rather than _lock means count lookups never wait on
            // device creation or removal.
            lock (_wiredHeadsetConnectedCount)
            {
                if (!_wiredHeadsetConnectedCount.TryGetValue(pluginId, out uint count))
                {
                    count = _comProxy.GetWiredHeadsetConnectedCount(pluginId);
                    _wiredHeadsetConnectedCount.Add(pluginId, count);

                    Logger.LogInformation($"Initialied WiredHeadsetConnectedCount for PluginId {pluginId} : {count}");
                }

                return count;
            }
        }

        public DeviceManager(Client client, object comObject)
        {
            _client = client;
            _comObject = comObject;

            // Handlers are attached before the existing devices are enumerated, so a device
            // reported both by event and in the list is caught by the duplicate check in
            // CreateDevice.
            _comProxy = COMProxy<DPeM.Broker.COM.IDeviceManager>.CreateProxy(new DPeM.Broker.COM.DeviceManager(comObject));
            _comProxy.PhysicalDeviceAdded += OnPhysicalDeviceAdded;
            _comProxy.PhysicalDeviceRemoved += OnPhysicalDeviceRemoved;
            _comProxy.IsMultipleAudioDonglesConnectedChanged += OnIsMultipleAudioDonglesConnectedChanged;
            _comProxy.WiredHeadsetConnectedCountChanged += OnWiredHeadsetConnectedCountChanged;

            // This seeds the cached flag; the change handler raises its event only when a
            // notification differs from it.
            IsMultipleAudioDonglesConnected = _comProxy.IsMultipleAudioDonglesConnected;

            foreach(var deviceComObject in _comProxy.PhysicalDevices)
            {
                CreateDevice(deviceComObject);
            }
        }

        /// <summary>
        /// The finalizer passes false, which only marks the manager disposed without touching
        /// devices or COM objects.
        /// </summary>
        ~DeviceManager()
        {
            Dispose(false);
        }

        public void LaunchUI()
        {
            (_client.SettingsManager as SettingsManager).LaunchAddDeviceUi();
        }

        /// <summary>
        /// comObject is dynamic, so id and Type are resolved at run time. On each rejection path
        /// (disposed, empty id, duplicate id), the COM object is released because no wrapper takes
        /// ownership of it.
        /// </summary>
        private void CreateDevice(dynamic comObject)
        {
            lock (_lock)
            {
                if (!_disposed)
                {
                    Guid id = DeviceID.Parse(comObject.id);
                    if (id != Guid.Empty)
                    {
                        DeviceType type = (DeviceType)comObject.Type;
                        if (!_physicalDevicesMap.ContainsKey(id))
                        {
                            Logger.LogInformation($"Creating {type} with guid: {id}");
                            PhysicalDevice physicalDevice;

                            // Known types get a specialised wrapper; any other DeviceType falls
                            // back to the base PhysicalDevice.
                            switch (type)
                            {
                                case DeviceType.Dongle:
                                    physicalDevice = new PhysicalDeviceDongle(this, comObject);
                                    break;
                                case DeviceType.AudioDongle:
                                    physicalDevice = new PhysicalAudioDeviceDongle(this, comObject);
                                    break;
                                case DeviceType.Pen:
                                    physicalDevice = new PhysicalPenDevice(this, comObject);
                                    break;
                                default:
                                    physicalDevice = new PhysicalDevice(this, comObject);
                                    break;
                            }

                            _physicalDevicesMap.Add(id, physicalDevice);
                            // Subscribers run while _lock is still held.
                            DeviceAddedEvent?.Invoke(physicalDevice);
                        }
                        else
                        {
                            Logger.LogWarning($"Device already exists with guid: {id}");
                            if (Marshal.IsComObject(comObject)) Marshal.ReleaseComObject(comObject);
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
                    Logger.LogWarning("Cannot create physical device - DeviceManager is disposed");
                    if (Marshal.IsComObject(comObject)) Marshal.ReleaseComObject(comObject);
                }
            }
        }

        /// <summary>
        /// The string id is parsed with the same DeviceID.Parse used at creation, so it must yield
        /// the same GUID to find the device.
        /// </summary>
        private void DeleteDevice(string id)
        {
            lock (_lock)
            {
                if (!_disposed)
                {
                    var idVidPid = DeviceID.Parse(id);
                    if (idVidPid != Guid.Empty)
                    {
                        if(_physicalDevicesMap.TryGetValue(idVidPid, out PhysicalDevice device))
                        {
                            Logger.LogInformation($"Deleting physical device with guid: {idVidPid}");
                            // The wrapper is disposed before it leaves the map and before
                            // subscribers learn of the removal.
                            device.Dispose();
                            _physicalDevicesMap.Remove(idVidPid);
                            DeviceRemovedEvent?.Invoke(idVidPid);
                        }
                        else
                        {
                            Logger.LogWarning($"No device exists with guid: {idVidPid}");
                        }
                    }
                    else
                    {
                        Logger.LogError("Device id is empty");
                    }
                }
                else
                {
                    Logger.LogWarning("Cannot delete physical device - DeviceManager is disposed");
                }
            }
        }

        private void OnPhysicalDeviceAdded(string id, object comObject)
        {
            CreateDevice(comObject);
        }

        private void OnPhysicalDeviceRemoved(string id)
        {
            DeleteDevice(id);
        }

        private void OnIsMultipleAudioDonglesConnectedChanged(bool isMultipleConnected)
        {
            // Repeated notifications with the same value are ignored, so subscribers see only real
            // transitions.
            if (IsMultipleAudioDonglesConnected != isMultipleConnected)
            {
                Logger.LogInformation($"IsMultipleAudioDonglesConnected changed = {isMultipleConnected}");
                IsMultipleAudioDonglesConnected = isMultipleConnected;
                IsMultipleAudioDonglesConnectedChanged?.Invoke(IsMultipleAudioDonglesConnected);
            }
        }

        /// <summary>
        /// An unknown plugin is seeded with 0, so a first notification of 0 raises nothing. For
        /// example, a first notification of ("X", 2) seeds 0, finds 2 ≠ 0, stores 2 and raises the
        /// event. The event is raised after the lock is released.
        /// </summary>
        private void OnWiredHeadsetConnectedCountChanged(string pluginId, uint newCount)
        {
            bool changed = false;

            lock (_wiredHeadsetConnectedCount)
            {
                if (!_wiredHeadsetConnectedCount.ContainsKey(pluginId))
                {
                    _wiredHeadsetConnectedCount[pluginId] = 0;
                }

                if (_wiredHeadsetConnectedCount[pluginId] != newCount)
                {
                    Logger.LogInformation($"WiredHeadsetConnectedCount changed for PluginId {pluginId} : {newCount}");
                    _wiredHeadsetConnectedCount[pluginId] = newCount;
                    changed = true;
                }
            }

            if(changed)
            {
                WiredHeadsetConnectedCountChanged?.Invoke(pluginId, newCount);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Monitor locks are re-entrant, so the DeleteDevice calls below can take _lock again on
        /// this thread. They succeed only because _disposed is set after the loop, not before it.
        /// </summary>
        private void Dispose(bool disposing)
        {
            lock (_lock)
            {
                if (!_disposed)
                {
                    if (disposing)
                    {
                        // Detaching these handlers stops new add and remove notifications from
                        // arriving during teardown.
                        _comProxy.PhysicalDeviceAdded -= OnPhysicalDeviceAdded;
                        _comProxy.PhysicalDeviceRemoved -= OnPhysicalDeviceRemoved;

                        // The values are copied because DeleteDevice removes entries from the map
                        // inside the loop.
                        foreach (var physicalDevice in _physicalDevicesMap.Values.ToList())
                        {
                            DeleteDevice(physicalDevice.Id.ToString());
                        }

                        if (Marshal.IsComObject(_comObject)) Marshal.ReleaseComObject(_comObject);
                    }

                    // The flag is set on both paths, so CreateDevice and DeleteDevice refuse work
                    // after a finalizer run as well.
                    _disposed = true;
                }
            }
        }

        /// <summary>
        /// Keys are the GUIDs from DeviceID.Parse; entries with Guid.Empty are never added.
        /// </summary>
        private readonly Dictionary<Guid, PhysicalDevice> _physicalDevicesMap = new Dictionary<Guid, PhysicalDevice>();
        private readonly Client _client;
        private bool _disposed;
        private object _lock = new object();
        private object _comObject;
        private DPeM.Broker.COM.IDeviceManager _comProxy;
        /// <summary>
        /// Cached connected-headset count per plugin id; filled lazily by
        /// GetWiredHeadsetConnectedCount or by change notifications.
        /// </summary>
        private Dictionary<string, uint> _wiredHeadsetConnectedCount = new Dictionary<string, uint>();
    }
}
