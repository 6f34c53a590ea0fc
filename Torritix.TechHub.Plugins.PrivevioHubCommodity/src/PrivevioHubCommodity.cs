/*
 * Bridges a broker client's device manager to a commodity plugin for hub peripherals. It follows
 * the broker client's connection status and, while connected, keeps a DeviceFilterManager limited
 * to HID devices of type RTKHUB. Device arrival, removal, firmware changes and callback-setting
 * changes become named events delivered through an EventHandlerIndex. Attribute-marked public
 * methods let the host add and remove observers, enumerate item ids and read per-device
 * properties, each resolving devices through the current filter manager. The shared state is
 * _deviceFilterManager: it is null before a connection and after a disconnect. Connect and
 * disconnect swap it under _lock and replay the device list, so observers get Connected or
 * Disconnected for devices that were already present.
 */
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Commodity.Peripheral;
using Torritix.TechHub.Common.Peripheral;
using Torritix.TechHub.Common.PluginInterfaces.Commodity;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Sdk.Common.Identifiers;
using PelneVio.Common.Enums;
using JalraRix.DPeM.Broker;
using Newtonsoft.Json.Linq;

namespace Torritix.TechHub.Plugins;

/// <summary>
/// Plugin for the interface PrivevioHubCommodity
/// </summary>
[DtpPlugin(DtpPluginId, PluginName, PluginDescription)]
public class PrivevioHubCommodity : BaseCommoditySupportPlugin
{
    #region Constant

    /// <summary>
    /// Plugin identifier handed to the DtpPlugin attribute together with the name and description
    /// below.
    /// </summary>
    private const string DtpPluginId = "{D9A85025-9F58-4830-B3BE-8065BA53C8BF}";
    private const string PluginName = "Torritix PrivevioHub Peripheral Commodity";
    /// <summary>
    /// Passed to the base class constructor.
    /// </summary>
    private const string LogId = "RHubCommodity";
    private const string PluginDescription = "Handle PrivevioHub commodities core properties and events.";

    #endregion

    #region Private Members

    /// <summary>
    /// Current broker client, kept so that a repeated connect notification for the same instance
    /// can be recognised by reference and ignored.
    /// </summary>
    private IClient? _client;
    /// <summary>
    /// Item id string of the root hub item. Connected, Disconnected and
    /// PeripheralServiceStatusChanged are raised on this item, and per-device item ids are built
    /// from it plus a device index.
    /// </summary>
    private readonly string PeripheralItem;
    /// <summary>
    /// Registry of observer callbacks keyed by item and event name; the Add, Remove and InvokeEvent
    /// paths all go through it.
    /// </summary>
    private readonly EventHandlerIndex _eventHandlers;
    /// <summary>
    /// Null means no client is connected. Property getters and enumeration throw
    /// NotSupportedException, the support checker returns false, and device event callbacks are
    /// dropped.
    /// </summary>
    private DeviceFilterManager? _deviceFilterManager;
    /// <summary>
    /// Guards replacement of _deviceFilterManager and the replay of added or removed devices. C#
    /// lock is re-entrant, so OnPeripheralAdded and OnPeripheralRemoved can take it again when
    /// called from inside OnClientConnected or OnClientDisconnected.
    /// </summary>
    private object _lock;

    #endregion

    #region Constructor
    /// <summary>
    /// The agent argument is not used. The log id goes to the base class, whose _log is then shared
    /// with the event registry and the filter manager.
    /// </summary>
    public PrivevioHubCommodity(IAgent agent) : base(LogId)
    {
        PeripheralItem = "TorritixPeripheral.PrivevioHub";
        _lock = new object();
        _eventHandlers = new EventHandlerIndex(_log);

        // The status handler is attached before StartImpersonator, so a connect notification
        // raised during start-up is not lost. If that handler and the direct call below both
        // deliver the same client, the ReferenceEquals check in OnClientConnected makes the second
        // call a no-op.
        JalraRix.DPeM.Broker.Client.StatusEvent += Client_StatusEvent;

        // A non-null return means a client is already available, so devices are wired up at once
        // instead of waiting for a status event.
        IClient? client = JalraRix.DPeM.Broker.Client.StartImpersonator();
        if (client != null)
        {
            OnClientConnected(client);
        }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Any status other than Connected with a non-null client, including Connected with a null
    /// client, is treated as a disconnect.
    /// </summary>
    private void Client_StatusEvent(ClientStatus status, IClient? client)
    {
        if (status == ClientStatus.Connected && client != null)
        {
            OnClientConnected(client);
        }
        else
        {
            OnClientDisconnected();
        }

        // Raised after the connect or disconnect handling for every status notification, carrying
        // the status enum name as text, so observers see the change even when the device set did
        // not change.
        InvokeEvent(new ItemId(PeripheralItem), "PeripheralServiceStatusChanged", new PeripheralServiceStatusChangedArgs(status.ToString()));
    }

    /// <summary>
    /// Builds a fresh filter manager for the given client and reports all devices it already lists
    /// as Connected. Running everything under _lock stops a concurrent disconnect from interleaving
    /// with the swap.
    /// </summary>
    private void OnClientConnected(IClient client)
    {
        _log.Info("Client is connected.");
        lock (_lock)
        {
            if (_deviceFilterManager != null)
            {
                // Same client instance already wired: returning here avoids a second manager and
                // duplicate Connected events for the same devices.
                if (ReferenceEquals(_client, client))
                {
                    return;
                }

                // Handlers are detached from the outgoing manager so its late notifications no
                // longer reach this plugin. No Disconnected events are raised for its devices on
                // this path.
                _deviceFilterManager.PeripheralAdded -= OnPeripheralAdded;
                _deviceFilterManager.PeripheralRemoved -= OnPeripheralRemoved;
            }

            _client = client;
            _deviceFilterManager = new DeviceFilterManager(_log, _client.DeviceManager, DeviceInterfaceType.HID, new List<DeviceType> { DeviceType.RTKHUB });
            _deviceFilterManager.PeripheralAdded += OnPeripheralAdded;
            _deviceFilterManager.PeripheralRemoved += OnPeripheralRemoved;
            // Devices present before the subscription would never raise PeripheralAdded, so each
            // one is pushed through OnPeripheralAdded to attach listeners and raise Connected.
            foreach (IDevice device in _deviceFilterManager.GetPeripheralList())
            {
                OnPeripheralAdded(device);
            }
        }
    }

    /// <summary>
    /// Reports every device the manager still lists as Disconnected, then clears the manager so
    /// later callbacks and lookups see the not-ready state.
    /// </summary>
    private void OnClientDisconnected()
    {
        _log.Info("Client is disconnected.");
        lock (_lock)
        {
            _client = null;
            if (_deviceFilterManager != null)
            {
                _deviceFilterManager.PeripheralAdded -= OnPeripheralAdded;
                _deviceFilterManager.PeripheralRemoved -= OnPeripheralRemoved;
                // This loop must run before the manager is set to null, because
                // OnPeripheralRemoved only raises its event while _deviceFilterManager is
                // non-null. Example: with two hubs listed, two Disconnected events are raised,
                // carrying their Guid strings.
                foreach (IDevice device in _deviceFilterManager.GetPeripheralList())
                {
                    OnPeripheralRemoved(device.Id);
                }

                _deviceFilterManager = null;
            }
        }
    }

    /// <summary>
    /// Called both by the manager's PeripheralAdded event and by the replay loop. The null check
    /// drops notifications that arrive after a disconnect.
    /// </summary>
    private void OnPeripheralAdded(IDevice device)
    {
        lock (_lock)
        {
            if (_deviceFilterManager != null)
            {
                AddPeripheralListeners(device);
                // Raised on the root item rather than a per-device item, with the device Guid as
                // text, so one subscription on the root covers all hubs.
                InvokeEvent(new ItemId(PeripheralItem), "Connected", new ConnectedArgs(device.Id.ToString()));
            }
        }
    }

    /// <summary>
    /// Receives only the Guid, since the removed device object is not passed. Like Connected, the
    /// event goes to the root item.
    /// </summary>
    private void OnPeripheralRemoved(Guid guid)
    {
        lock (_lock)
        {
            if (_deviceFilterManager != null)
            {
                InvokeEvent(new ItemId(PeripheralItem), "Disconnected", new DisconnectedArgs(guid.ToString()));
            }
        }
    }

    /// <summary>
    /// Attaches a firmware-change listener to any device. The two callback-setting listeners are
    /// attached only when the device implements ILogicalDeviceHub. These subscriptions are made per
    /// call, so a device replayed twice gets two sets of handlers.
    /// </summary>
    private void AddPeripheralListeners(IDevice device)
    {
        device.FirmwareVersionChanged += (uint fwVersion) => OnFirmwareVersionChanged(device, fwVersion);
        if (device is ILogicalDeviceHub logicalDeviceHub)
        {
            logicalDeviceHub.PortInfoCallbackSettingsChanged += OnPortInfoCallbackSettingsChanged;
            logicalDeviceHub.ErrorCallbackSettingsChanged += OnErrorCallbackSettingsChanged;
        }
    }

    private void OnFirmwareVersionChanged(IDevice device, uint newFirmwareVersion)
    {
        // The text value is read from the device's FirmwareVersion property with format X4, giving
        // at least four uppercase hex digits; for example 0x1A becomes 001A. The getter further
        // down pads the same value to eight digits instead.
        InvokeEvent(device, "FirmwareVersionChanged", new FirmwareVersionChangedArgs(device.Id.ToString(), device.FirmwareVersion.ToString("X4")));
    }

    private void OnPortInfoCallbackSettingsChanged(ILogicalDeviceHub device, byte[]? newValue)
    {
        // Passes the new settings bytes, which may be null, straight through. The event goes to
        // the device's own item id, not the root.
        InvokeEvent(device, "PortInfoCallbackSettingsChanged", new PortInfoCallbackSettingsChangedArgs(device.Id.ToString(), newValue));
    }

    private void OnErrorCallbackSettingsChanged(ILogicalDeviceHub device, byte[]? newValue)
    {
        // Same routing as the port-info callback: the device's own item id, with a possibly null
        // byte array.
        InvokeEvent(device, "ErrorCallbackSettingsChanged", new ErrorCallbackSettingsChangedArgs(device.Id.ToString(), newValue));
    }

    #endregion

    #region Commodity Operation

    /// <summary>
    /// Adds an event observer for the "Connected" event exposed by the commodity interface IPrivevioHubCommodity.
    /// </summary>
    /// <param name="observer">The observer observing the event.</param>
    /// <returns>A <see cref="Task{EventFilter}"/> containing an instance of <see cref="CommodityEventSubscriptionId"/> for the observed event.</returns>
    [CommoditySupport(typeof(IPrivevioHubCommodity), CommodityOperation.AddEvent, "Connected")]
    public Task<CommodityEventSubscriptionId> AddConnectedAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e) => _eventHandlers.AddEventAsync(item, "Connected", (s, q) => observer.OnNext(q));

    /// <summary>
    /// Adds an event observer for the "Disconnected" event exposed by the commodity interface IPrivevioHubCommodity.
    /// </summary>
    /// <param name="observer">The observer observing the event.</param>
    /// <returns>A <see cref="Task{EventFilter}"/> containing an instance of <see cref="CommodityEventSubscriptionId"/> for the observed event.</returns>
    [CommoditySupport(typeof(IPrivevioHubCommodity), CommodityOperation.AddEvent, "Disconnected")]
    public Task<CommodityEventSubscriptionId> AddDisconnectedAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e) => _eventHandlers.AddEventAsync(item, "Disconnected", (s, q) => observer.OnNext(q));

    /// <summary>
    /// Adds an event observer for the "PeripheralServiceStatusChanged" event exposed by the commodity interface IPrivevioHubCommodity.
    /// </summary>
    /// <param name="observer">The observer observing the event.</param>
    /// <returns>A <see cref="Task{EventFilter}"/> containing an instance of <see cref="CommodityEventSubscriptionId"/> for the observed event.</returns>
    [CommoditySupport(typeof(IPrivevioHubCommodity), CommodityOperation.AddEvent, "PeripheralServiceStatusChanged")]
    public Task<CommodityEventSubscriptionId> AddPeripheralServiceStatusChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e) => _eventHandlers.AddEventAsync(item, "PeripheralServiceStatusChanged", (s, q) => observer.OnNext(q));

    /// <summary>
    /// Adds an event observer for the "FirmwareVersionChanged" event exposed by the commodity interface IPrivevioHubCommodity.
    /// </summary>
    /// <param name="observer">The observer observing the event.</param>
    /// <returns>A <see cref="Task{EventFilter}"/> containing an instance of <see cref="CommodityEventSubscriptionId"/> for the observed event.</returns>
    [CommoditySupport(typeof(IPrivevioHubCommodity), CommodityOperation.AddEvent, "FirmwareVersionChanged")]
    public Task<CommodityEventSubscriptionId> AddFirmwareVersionChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e) => _eventHandlers.AddEventAsync(item, "FirmwareVersionChanged", (s, q) => observer.OnNext(q));

    /// <summary>
    /// Adds an event observer for the "PortInfoCallbackSettingsChanged" event exposed by the commodity interface IPrivevioHubCommodity.
    /// </summary>
    /// <param name="observer">The observer observing the event.</param>
    /// <returns>A <see cref="Task{EventFilter}"/> containing an instance of <see cref="CommodityEventSubscriptionId"/> for the observed event.</returns>
    [CommoditySupport(typeof(IPrivevioHubCommodity), CommodityOperation.AddEvent, "PortInfoCallbackSettingsChanged")]
    public Task<CommodityEventSubscriptionId> AddPortInfoCallbackSettingsChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e) => _eventHandlers.AddEventAsync(item, "PortInfoCallbackSettingsChanged", (s, q) => observer.OnNext(q));

    /// <summary>
    /// Adds an event observer for the "ErrorCallbackSettingsChanged" event exposed by the commodity interface IPrivevioHubCommodity.
    /// </summary>
    /// <param name="observer">The observer observing the event.</param>
    /// <returns>A <see cref="Task{EventFilter}"/> containing an instance of <see cref="CommodityEventSubscriptionId"/> for the observed event.</returns>
    [CommoditySupport(typeof(IPrivevioHubCommodity), CommodityOperation.AddEvent, "ErrorCallbackSettingsChanged")]
    public Task<CommodityEventSubscriptionId> AddErrorCallbackSettingsChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e) => _eventHandlers.AddEventAsync(item, "ErrorCallbackSettingsChanged", (s, q) => observer.OnNext(q));

    /// <summary>
    /// Removes a previously registered "Connected" event observer.
    /// </summary>
    /// <param name="subscription">The subscription for which the observer shall be removed.</param>
    [CommoditySupport(typeof(IPrivevioHubCommodity), CommodityOperation.RemoveEvent, "Connected")]
    public Task RemoveConnectedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e) => _eventHandlers.RemoveEventAsync(subscription);

    /// <summary>
    /// Removes a previously registered "Disconnected" event observer.
    /// </summary>
    /// <param name="subscription">The subscription for which the observer shall be removed.</param>
    [CommoditySupport(typeof(IPrivevioHubCommodity), CommodityOperation.RemoveEvent, "Disconnected")]
    public Task RemoveDisconnectedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e) => _eventHandlers.RemoveEventAsync(subscription);

    /// <summary>
    /// Removes a previously registered "PeripheralServiceStatusChanged" event observer.
    /// </summary>
    /// <param name="subscription">The subscription for which the observer shall be removed.</param>
    [CommoditySupport(typeof(IPrivevioHubCommodity), CommodityOperation.RemoveEvent, "PeripheralServiceStatusChanged")]
    public Task RemovePeripheralServiceStatusChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e) => _eventHandlers.RemoveEventAsync(subscription);

    /// <summary>
    /// Removes a previously registered "FirmwareVersionChanged" event observer.
    /// </summary>
    /// <param name="subscription">The subscription for which the observer shall be removed.</param>
    [CommoditySupport(typeof(IPrivevioHubCommodity), CommodityOperation.RemoveEvent, "FirmwareVersionChanged")]
    public Task RemoveFirmwareVersionChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e) => _eventHandlers.RemoveEventAsync(subscription);

    /// <summary>
    /// Removes a previously registered "PortInfoCallbackSettingsChanged" event observer.
    /// </summary>
    /// <param name="subscription">The subscription for which the observer shall be removed.</param>
    [CommoditySupport(typeof(IPrivevioHubCommodity), CommodityOperation.RemoveEvent, "PortInfoCallbackSettingsChanged")]
    public Task RemovePortInfoCallbackSettingsChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e) => _eventHandlers.RemoveEventAsync(subscription);

    /// <summary>
    /// Removes a previously registered "ErrorCallbackSettingsChanged" event observer.
    /// </summary>
    /// <param name="subscription">The subscription for which the observer shall be removed.</param>
    [CommoditySupport(typeof(IPrivevioHubCommodity), CommodityOperation.RemoveEvent, "ErrorCallbackSettingsChanged")]
    public Task RemoveErrorCallbackSettingsChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e) => _eventHandlers.RemoveEventAsync(subscription);

    /// <summary>
    /// Provides support for the commodity command "ItemEnumerator" exposed by the commodity interface IPrivevioHubCommodity.
    /// </summary>
    /// <returns>A populated list of all available <see cref="ItemId"/> for this interface</returns>
    [ItemEnumerator(typeof(IPrivevioHubCommodity), AllowConcurrentCalls = true)]
    public Task<IEnumerable<ItemId>> ItemEnumeratorAsync(CancellationToken e)
    {
        // Throwing here is the not-ready signal for enumeration. The support checker below instead
        // logs and returns false.
        if (_deviceFilterManager == null)
        {
            throw new NotSupportedException("Client is not ready");
        }

        // Item ids are computed from a snapshot of the current peripheral list on every call and
        // are not cached.
        return Task.FromResult(new PeripheralListFormatter(PeripheralItem, _deviceFilterManager.GetPeripheralList()).GetItemIdList());
    }

    /// <summary>
    /// Provides support for the commodity command "SupportChecker" exposed by the commodity interface IPrivevioHubCommodity.
    /// </summary>
    /// <returns>A boolean indicating whether the command is supported or not</returns>
    [OperationSupportChecker(typeof(IPrivevioHubCommodity), AllowConcurrentCalls = true)]
    public ValueTask<bool> SupportCheckerAsync(ItemId item, string memberName, CommodityOperation operation, CancellationToken e)
    {
        // memberName and operation are not consulted. Any operation is reported as supported
        // exactly when the item appears among the current item ids, and false is returned while no
        // client is connected.
        if (_deviceFilterManager == null)
        {
            _log.Error("Client is not ready");
            return ValueTask.FromResult(false);
        }
        // Rebuilds the full item id list and tests membership, so the cost grows with the number
        // of connected hubs.
        return ValueTask.FromResult(new PeripheralListFormatter(PeripheralItem, _deviceFilterManager.GetPeripheralList()).GetItemIdList().Contains(item));
    }

    [CommoditySupport(typeof(IPrivevioHubCommodity), CommodityOperation.GetProperty, "DeviceItems", AllowConcurrentCalls = true)]
    public Task<string[]> GetDeviceItemsAsync(ItemId item, CancellationToken e)
    {
        if (_deviceFilterManager == null)
        {
            throw new NotSupportedException("Client is not ready");
        }

        // Only the root item, compared by its string form, may request the device list. Asking
        // with a per-device item id throws NotSupportedException.
        if (item.ToString() != PeripheralItem)
        {
            throw new NotSupportedException($"Invalid Item: {item}");
        }

        return Task.FromResult(new PeripheralListFormatter(PeripheralItem, _deviceFilterManager.GetPeripheralList()).GetDeviceItems());
    }

    [CommoditySupport(typeof(IPrivevioHubCommodity), CommodityOperation.GetProperty, "DeviceItemsEx", AllowConcurrentCalls = true)]
    public Task<JArray> GetDeviceItemsExAsync(ItemId item, CancellationToken e)
    {
        if (_deviceFilterManager == null)
        {
            throw new NotSupportedException("Client is not ready");
        }

        if (item.ToString() != PeripheralItem)
        {
            throw new NotSupportedException($"Invalid Item: {item}");
        }

        // Same checks as DeviceItems. The formatter's extended records are serialised with
        // JArray.FromObject, so their public members become JSON properties.
        return Task.FromResult(JArray.FromObject(new PeripheralListFormatter(PeripheralItem, _deviceFilterManager.GetPeripheralList()).GetDeviceItemsEx()));
    }

    [CommoditySupport(typeof(IPrivevioHubCommodity), CommodityOperation.GetProperty, "InterfaceType", AllowConcurrentCalls = true)]
    public Task<DeviceInterfaceType> GetInterfaceTypeAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).InterfaceType);

    [CommoditySupport(typeof(IPrivevioHubCommodity), CommodityOperation.GetProperty, "DeviceName", AllowConcurrentCalls = true)]
    public Task<string?> GetDeviceNameAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).Name);

    [CommoditySupport(typeof(IPrivevioHubCommodity), CommodityOperation.GetProperty, "DeviceId", AllowConcurrentCalls = true)]
    public Task<string?> GetDeviceIdAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).Id.ToString());

    [CommoditySupport(typeof(IPrivevioHubCommodity), CommodityOperation.GetProperty, "PluginId", AllowConcurrentCalls = true)]
    public Task<string> GetPluginIdAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).PluginId);

    [CommoditySupport(typeof(IPrivevioHubCommodity), CommodityOperation.GetProperty, "ODMId", AllowConcurrentCalls = true)]
    public Task<int> GetODMIdAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).ODMId);

    [CommoditySupport(typeof(IPrivevioHubCommodity), CommodityOperation.GetProperty, "DeviceType", AllowConcurrentCalls = true)]
    public Task<string> GetDeviceTypeAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).Type.ToString());

    [CommoditySupport(typeof(IPrivevioHubCommodity), CommodityOperation.GetProperty, "FirmwareVersion", AllowConcurrentCalls = true)]
    public Task<string> GetFirmwareVersionAsync(ItemId item, CancellationToken e) => Task.FromResult(System.Text.RegularExpressions.Regex.Replace(DeviceAt(item).FirmwareVersion.ToString("X4").PadLeft(8, '0'), ".{2}", "$0.").TrimEnd('.'));

    [CommoditySupport(typeof(IPrivevioHubCommodity), CommodityOperation.GetProperty, "ModelNumber", AllowConcurrentCalls = true)]
    public Task<string> GetModelNumberAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).ModelNumber.ToString());

    [CommoditySupport(typeof(IPrivevioHubCommodity), CommodityOperation.GetProperty, "InstanceNumber", AllowConcurrentCalls = true)]
    public Task<int> GetInstanceNumberAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).InstanceNumber);

    [CommoditySupport(typeof(IPrivevioHubCommodity), CommodityOperation.GetProperty, "InstanceId", AllowConcurrentCalls = true)]
    public Task<int> GetInstanceIdAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).InstanceId);

    [CommoditySupport(typeof(IPrivevioHubCommodity), CommodityOperation.GetProperty, "ParentDeviceType", AllowConcurrentCalls = true)]
    public Task<string> GetParentDeviceTypeAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).ParentPhysicalDevice.Type.ToString());

    [CommoditySupport(typeof(IPrivevioHubCommodity), CommodityOperation.GetProperty, "Data", AllowConcurrentCalls = true)]
    public Task<byte[]?> GetDataAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).GetData());

    [CommoditySupport(typeof(IPrivevioHubCommodity), CommodityOperation.GetProperty, "Count", AllowConcurrentCalls = true)]
    public Task<byte[]?> GetCountAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).GetCount());

    [CommoditySupport(typeof(IPrivevioHubCommodity), CommodityOperation.GetProperty, "PPID", AllowConcurrentCalls = true)]
    public Task<byte[]?> GetPPIDeAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).GetPPID());

    [CommoditySupport(typeof(IPrivevioHubCommodity), CommodityOperation.GetProperty, "HubType", AllowConcurrentCalls = true)]
    public Task<byte[]?> GetHubTypeAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).GetHubType());

    [CommoditySupport(typeof(IPrivevioHubCommodity), CommodityOperation.GetProperty, "APILibVersion", AllowConcurrentCalls = true)]
    public Task<byte[]?> GetAPILibVersionAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).GetAPILibVersion());

    [CommoditySupport(typeof(IPrivevioHubCommodity), CommodityOperation.GetProperty, "PKGFWVersion", AllowConcurrentCalls = true)]
    public Task<byte[]?> GetPKGFWVersionAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).GetPKGFWVersion());

    [CommoditySupport(typeof(IPrivevioHubCommodity), CommodityOperation.GetProperty, "Mode", AllowConcurrentCalls = true)]
    public Task<byte[]?> GetModeAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).GetMode());

    [CommoditySupport(typeof(IPrivevioHubCommodity), CommodityOperation.GetProperty, "ServiceTag", AllowConcurrentCalls = true)]
    public Task<byte[]?> GetServiceTagAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).GetServiceTag());

    [CommoditySupport(typeof(IPrivevioHubCommodity), CommodityOperation.GetProperty, "SerialNumber", AllowConcurrentCalls = true)]
    public Task<byte[]?> GetSerialNumberAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).GetSerialNumber());

    [CommoditySupport(typeof(IPrivevioHubCommodity), CommodityOperation.GetProperty, "MacAddress", AllowConcurrentCalls = true)]
    public Task<byte[]?> GetMacAddressAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).GetMacAddress());

    [CommoditySupport(typeof(IPrivevioHubCommodity), CommodityOperation.GetProperty, "BoardID", AllowConcurrentCalls = true)]
    public Task<byte[]?> GetBoardIDAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).GetBoardID());

    [CommoditySupport(typeof(IPrivevioHubCommodity), CommodityOperation.GetProperty, "MonitorCount", AllowConcurrentCalls = true)]
    public Task<byte[]?> GetMonitorCountAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).GetMonitorCount());

    [CommoditySupport(typeof(IPrivevioHubCommodity), CommodityOperation.GetProperty, "USBDeviceCount", AllowConcurrentCalls = true)]
    public Task<byte[]?> GetUSBDeviceCountAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).GetUSBDeviceCount());

    [CommoditySupport(typeof(IPrivevioHubCommodity), CommodityOperation.GetProperty, "Reboot", AllowConcurrentCalls = true)]
    public Task<byte[]?> GetRebootAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).SetReboot());

    [CommoditySupport(typeof(IPrivevioHubCommodity), CommodityOperation.GetProperty, "PortsInfo", AllowConcurrentCalls = true)]
    public Task<byte[]?> GetPortsInfoAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).GetPortsInfo());

    [CommoditySupport(typeof(IPrivevioHubCommodity), CommodityOperation.GetProperty, "Power", AllowConcurrentCalls = true)]
    public Task<byte[]?> GetPowerAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).GetPower());

    [CommoditySupport(typeof(IPrivevioHubCommodity), CommodityOperation.GetProperty, "Error", AllowConcurrentCalls = true)]
    public Task<byte[]?> GetErrorAsync(ItemId item, CancellationToken e) => Task.FromResult(DeviceAt(item).GetError());


    #endregion

    #region Utility Methods

    /// <summary>
    /// Central lookup for the property getters; it applies the not-ready check before asking the
    /// manager for the device as ILogicalDeviceHub.
    /// </summary>
    private ILogicalDeviceHub DeviceAt(ItemId item)
    {
        if (_deviceFilterManager == null)
        {
            throw new NotSupportedException("Client is not ready");
        }
        return _deviceFilterManager.DeviceAt<ILogicalDeviceHub>(item);
    }

    /// <summary>
    /// Thin wrapper used for root-item events; it does not check the connection state.
    /// </summary>
    private void InvokeEvent<TEventArgs>(ItemId item, string eventName, TEventArgs eventArgs) where TEventArgs : EventArgs
    {
        _eventHandlers.InvokeEvent(item, eventName, eventArgs);
    }

    /// <summary>
    /// Per-device events are addressed by the device's position in the filter manager's list,
    /// combined with the root item string into a PeripheralItemId. Events are skipped when no
    /// manager is set.
    /// </summary>
    private void InvokeEvent<TEventArgs>(IDevice device, string eventName, TEventArgs eventArgs) where TEventArgs : EventArgs
    {
        if (_deviceFilterManager != null)
        {
            try
            {
                // The index is looked up at the moment the event fires, so the same device can map
                // to a different item id if the list order changes between events.
                PeripheralItemId peripheralItemId = new(PeripheralItem, _deviceFilterManager.DeviceIndex(device.Id));
                InvokeEvent(peripheralItemId.ToItemId(), eventName, eventArgs);
            }
            catch (NotSupportedException e)
            {
                // A NotSupportedException raised while building the id or invoking is logged and
                // swallowed, so it does not propagate back into the device's event-raising code.
                // Other exception types are not caught.
                _log.Error($"Failed to invoke device event: {e.Message}");
            }
        }
    }
    #endregion
}
