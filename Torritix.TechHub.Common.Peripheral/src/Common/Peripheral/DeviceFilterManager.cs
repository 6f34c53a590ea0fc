/*
 * Keeps an indexed list of the devices from an IDeviceManager whose interface type and device type
 * match the filter given at construction. The constructor hooks the manager's add and remove
 * events before it scans the devices already present. A matching physical device is added as is. A
 * physical device that doesn't match has its logical devices filtered, and its own add and remove
 * events are hooked. Each device's list position is its index, mirrored from Guid to position in a
 * dictionary. Both are changed only under a lock on the list, and callers learn of changes through
 * PeripheralAdded and PeripheralRemoved.
 */
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using PelneVio.Common.Enums;
using JalraRix.DPeM.Broker;
using System;
using System.Collections.Generic;

namespace Torritix.TechHub.Common.Peripheral;

public class DeviceFilterManager {

	public DeviceFilterManager(IDtpLog log, IDeviceManager deviceManager, DeviceInterfaceType deviceInterfaceType, IList<DeviceType> deviceTypes) {
        _log = log;
        _deviceManager = deviceManager;
        _deviceInterfaceType = deviceInterfaceType;
        _deviceTypes = deviceTypes;

        // Add new physical devices to the list.
        _deviceManager.DeviceAddedEvent += FilterAddPhysicalDevice;
        // Removals from the manager and from every hooked physical device share this handler; a
        // Guid that is not in the list is ignored.
        _deviceManager.DeviceRemovedEvent += TryRemoveDevice;

        // Populate with already existing devices.
        foreach (var physicalDevice in _deviceManager.Devices)
            FilterAddPhysicalDevice(physicalDevice);
    }

	public event Action<IDevice>? PeripheralAdded;
	public event Action<Guid>? PeripheralRemoved;

    public IList<IDevice> GetPeripheralList() {
        lock (_peripheralList)
            return new List<IDevice>(_peripheralList);
    }

    /// <summary>
    /// The item is parsed into a slot index. An item with no numeric last part gives index -1, so
    /// the lookup yields null and this throws, as it also does when the device is not a T.
    /// </summary>
    public T DeviceAt<T>(ItemId item) {
        var pItem = new PeripheralItemId(item);
        var device = DeviceAt(pItem.ItemIndex);
        if (device != null && device is T) {
            var ret = (T)device;
            return ret;
        } else
            throw new NotSupportedException($"Invalid Item: {item}");
    }

    public IDevice? DeviceAt(Int32 index) {
        lock (_peripheralList) {
            if (index >= 0 && index < _peripheralList.Count)
                return _peripheralList[index];
        }

        return null;
    }

    public Int32 DeviceIndex(Guid deviceId) {
        lock (_peripheralList) {
            if (_itemIndexLookup.TryGetValue(deviceId, out int index))
                return index;
        }

        throw new NotSupportedException($"No device exists at guid: {deviceId}");
    }

    private void FilterAddPhysicalDevice(IPhysicalDevice physicalDevice) {
        if (_deviceInterfaceType == physicalDevice.InterfaceType && _deviceTypes.Contains(physicalDevice.Type)) {
            AddDevice(physicalDevice);
            return;
        }

        // Only physical devices that don't match are descended into, so the logical devices of a
        // matching physical device are not added.
        physicalDevice.DeviceAddedEvent += FilterAddLogicalDevice;
        physicalDevice.DeviceRemovedEvent += TryRemoveDevice;
        foreach (var logicalDevice in physicalDevice.Devices)
            FilterAddLogicalDevice(logicalDevice);
    }

    private void FilterAddLogicalDevice(ILogicalDevice logicalDevice) {
        if (_deviceInterfaceType == logicalDevice.InterfaceType && _deviceTypes.Contains(logicalDevice.Type)) {
            AddDevice(logicalDevice);
        }
    }

    private void AddDevice(IDevice device) {
        lock (_peripheralList) {
            if (!_itemIndexLookup.ContainsKey(device.Id)) {
                _log.Info($"Adding [{device.Type}] device: {device.Id}");
                // The new device goes at the end, so its index is the count before it is added.
                _itemIndexLookup.Add(device.Id, _peripheralList.Count);
                _peripheralList.Add(device);
                // Handlers run while the list lock is still held.
                PeripheralAdded?.Invoke(device);
            } else
                _log.Warning($"Device already exists at guid {device.Id}");
        }
    }

    private void TryRemoveDevice(Guid guid) {
        lock (_peripheralList) {
            if (_itemIndexLookup.TryGetValue(guid, out Int32 index)) {
                _log.Info($"Removing device: {guid}");
                _itemIndexLookup.Remove(guid);
                _peripheralList.RemoveAt(index);

                // Update remaining indexes for our _peripheralList
                for (Int32 i = index; i < _peripheralList.Count; i++) {
                    _itemIndexLookup[_peripheralList[i].Id] = i;
                }

                PeripheralRemoved?.Invoke(guid);
            }
        }
    }

    #region Fields
    IDtpLog _log;
    IDeviceManager _deviceManager;
    readonly DeviceInterfaceType _deviceInterfaceType;
    readonly IList<DeviceType> _deviceTypes;
    IList<IDevice> _peripheralList { get; set; } = new List<IDevice>();
    IDictionary<Guid, Int32> _itemIndexLookup = new Dictionary<Guid, Int32>();
    #endregion Fields

}
