/*
 * Connects to the device broker client, follows USB audio and dongle peripherals through a filter
 * manager, and republishes their connection, pairing and configuration changes as commodity
 * events. Control enters through the broker status event or the constructor's direct start of the
 * impersonator. OnClientConnected builds the filter manager and hooks per-device listeners, and
 * OnClientDisconnected undoes both, with _lock guarding the client, the manager and the map of
 * listener removers. Subscribe and Unsubscribe methods register observers in _eventHandlers, which
 * every InvokeEvent call feeds. Get and Set methods resolve an item to a device through DeviceAt,
 * and throw NotSupportedException while no client is connected.
 */
using System.Threading.Tasks;
using System.Threading;
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Torritix.Client.Framework.Interfaces;
using JalraRix.DPeM.Broker;
using PelneVio.Common.Enums;
using Torritix.TechHub.Common.PluginInterfaces.Commodity;
using DeviceAggregator = Torritix.TechHub.Common.Peripheral.DeviceFilterManager;
using PeripheralModelFormatter = Torritix.TechHub.Common.Peripheral.PeripheralListFormatter;
using DongleModel = Torritix.TechHub.Common.Peripheral.DongleModel;
using Torritix.TechHub.Commodity.Peripheral;
using System.Collections.Generic;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using PeripheralItemId = Torritix.TechHub.Common.Peripheral.PeripheralItemId;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Common.Peripheral;
using Torritix.TechHub.Common.Attributes;

namespace Torritix.TechHub.Plugins;

/// <summary>
/// The id, name and description are const fields so that they can be used as attribute arguments.
/// </summary>
[DtpPlugin(DtpPluginId, PluginName, PluginDescription)]
public class DongleCommodity : BaseCommoditySupportPlugin
{

    /// <summary>
    /// Null whenever no client is connected. The enumerator, the support checker and every device
    /// lookup treat null as "client is not ready", so this field is the plugin's connected state.
    /// </summary>
    private DeviceAggregator? _deviceFilterManager;
    /// <summary>
    /// The broker client whose DeviceManager is hooked for the multiple-dongle flag. It is kept so
    /// that OnClientDisconnected can unhook that handler from the same instance.
    /// </summary>
    private IClient? _client;
    /// <summary>
    /// Root item id. Events that are not tied to one device are raised on it. Per-device item ids
    /// are built from it plus the device index, and the DeviceItems getters accept only an item
    /// whose string equals it exactly.
    /// </summary>
    private readonly string PeripheralItem = "TorritixPeripheral.Dongle";

    private const string DtpPluginId = "{037F8DB1-6BA6-40B4-B87E-B93032163CF4}";
    private const string PluginName = "Torritix RF Dongle Peripheral Commodity";
    private const string LogId = "DongleCommodity";
    private const string PluginDescription = "Handle RF Dongle commodities core properties and events.";

    /// <summary>
    /// Subscription registry keyed by item and event name. Subscribe methods add to it, and the
    /// InvokeEvent overloads dispatch through it.
    /// </summary>
    private readonly EventHandlerIndex _eventHandlers;
    /// <summary>
    /// Serializes connect, disconnect, peripheral add and peripheral remove, which otherwise arrive
    /// on broker and device threads.
    /// </summary>
    private object _lock;
    /// <summary>
    /// Maps each device id to a closure that detaches exactly the handlers AddPeripheralListeners
    /// attached. The lambda handlers are captured there because a newly created lambda would not
    /// match the delegate that was added.
    /// </summary>
    private readonly Dictionary<Guid, Action> _peripheralListenerRemovers = new();

    /// <summary>
    /// Subscribing to status changes before starting the impersonator means a status event raised
    /// once it is up still reaches Client_StatusEvent. If a Connected event and the returned client
    /// both arrive, the second OnClientConnected call first releases the setup made by the first.
    /// </summary>
    public DongleCommodity(IAgent agent)
        : base(LogId)
    {
        _lock = new object();

        // Must exist before OnClientConnected runs, because OnPeripheralAdded raises Connected
        // through it.
        _eventHandlers = new(_log);

        JalraRix.DPeM.Broker.Client.StatusEvent += Client_StatusEvent;
        IClient? client = JalraRix.DPeM.Broker.Client.StartImpersonator();
        if (client != null)
        {
            OnClientConnected(client);
        }

    }

    /// <summary>
    /// Any status other than Connected, and Connected with a null client, is handled as a
    /// disconnect. Either way the root item then receives PeripheralServiceStatusChanged carrying
    /// the status name, for example "Connected".
    /// </summary>
    private void Client_StatusEvent(PelneVio.Common.Enums.ClientStatus status, IClient client)
    {
        if ((status == ClientStatus.Connected) && (client != null))
        {
            OnClientConnected(client);
        }
        else
        {
            OnClientDisconnected();
        }

        // Whenever the status changes, we want to notify item subscriptions for the peripheral item.
        InvokeEvent(new ItemId(this.PeripheralItem), nameof(IDongleCommodity.PeripheralServiceStatusChanged), new PeripheralServiceStatusChangedArgs(status.ToString()));
    }

    /// <summary>
    /// Replaces any current client, builds a filter manager over its DeviceManager, and attaches
    /// listeners for both future and already present peripherals.
    /// </summary>
    private void OnClientConnected(IClient client)
    {
        _log.Info("Client is connected.");

        lock (_lock)
        {
            // A replaced client and filter manager are released first, so their handlers no
            // longer call into this plugin.
            if (_client != null || _deviceFilterManager != null)
            {
                // OnClientDisconnected takes _lock again. C# locks are reentrant on the same
                // thread, so this nested call does not deadlock.
                OnClientDisconnected();
            }
            _client = client;
            // Create the DeviceAggregator instance
            _deviceFilterManager = new DeviceAggregator(_log, _client.DeviceManager, DeviceInterfaceType.USB, new List<DeviceType>
            {
                DeviceType.Audio,
                DeviceType.Dongle
            });

            // The handlers are attached before the existing list is walked. A device reported both
            // ways only gets its listeners replaced, because AddPeripheralListeners first runs any
            // earlier remover for that id.
            _deviceFilterManager.PeripheralAdded += OnPeripheralAdded;
            _deviceFilterManager.PeripheralRemoved += OnPeripheralRemoved;
            _client.DeviceManager.IsMultipleAudioDonglesConnectedChanged += OnIsMultipleAudioDonglesConnectedChanged;

            // Initialize event listeners for existing peripheral
            foreach (var device in _deviceFilterManager.GetPeripheralList())
            {
                // Listen to device/dongle specific events
                OnPeripheralAdded(device);
            }
        }
    }

    /// <summary>
    /// Called from the status event and from inside OnClientConnected. It clears the client and the
    /// manager, detaching every handler this plugin put on them and on their devices.
    /// </summary>
    private void OnClientDisconnected()
    {
        _log.Info("Client is disconnected.");

        lock (_lock)
        {
            if (_client != null)
            {
                _client.DeviceManager.IsMultipleAudioDonglesConnectedChanged -= OnIsMultipleAudioDonglesConnectedChanged;
            }
            // The client is cleared even when it was already null, so the method is harmless to
            // call twice.
            _client = null;
            if (_deviceFilterManager != null)
            {
                _deviceFilterManager.PeripheralAdded -= OnPeripheralAdded;
                _deviceFilterManager.PeripheralRemoved -= OnPeripheralRemoved;

                // Unsubscribe from current peripheral events
                // Clean up event listeners
                foreach (var device in _deviceFilterManager.GetPeripheralList())
                {
                    OnPeripheralRemoved(device.Id);
                }

                _deviceFilterManager = null;
            }
        }
    }

    /// <summary>
    /// Does nothing if the manager has already been cleared. This drops a late PeripheralAdded that
    /// arrives after a disconnect.
    /// </summary>
    private void OnPeripheralAdded(IDevice device)
    {
        lock (_lock)
        {
            // Check whether DeviceAggregator is not null before continuing.
            if (_deviceFilterManager != null)
            {
                // Listen to specific events
                AddPeripheralListeners(device);

                // Raise the Connected event of the item peripheral.
                InvokeEvent(new ItemId(PeripheralItem), nameof(IDongleCommodity.Connected), new ConnectedArgs(device.Id.ToString()));
            }
        }
    }

    /// <summary>
    /// Listener removal does not depend on the manager, so a device's handlers are always detached.
    /// Disconnected is raised only while a manager exists. Removing the map entry first means a
    /// repeated removal of the same id detaches nothing twice.
    /// </summary>
    private void OnPeripheralRemoved(Guid guid)
    {
        lock (_lock)
        {
            if (_peripheralListenerRemovers.Remove(guid, out var removeListeners))
            {
                removeListeners();
            }
            // Check whether DeviceAggregator is not null before continuing.
            if (_deviceFilterManager != null)
            {
                // Raise the Disconnected event of the item peripheral.
                InvokeEvent(new ItemId(PeripheralItem), nameof(IDongleCommodity.Disconnected), new DisconnectedArgs(guid.ToString()));
            }
        }
    }

    /// <summary>
    /// Raised on the root item, since the flag describes all dongles rather than one device.
    /// </summary>
    private void OnIsMultipleAudioDonglesConnectedChanged(bool isMultipleConnected)
    {
        this.InvokeEvent(new ItemId(PeripheralItem), nameof(IDongleCommodity.IsMultipleAudioDonglesConnectedChanged), new IsMultipleAudioDonglesConnectedChangedArgs(isMultipleConnected));
    }

    /// <summary>
    /// Raised on the dongle's own item; the device overload of InvokeEvent maps the dongle to its
    /// per-device item id.
    /// </summary>
    private void OnActiveDeviceIdChanged(IPhysicalAudioDeviceDongle deviceDongle, Guid newValue)
    {
        this.InvokeEvent(deviceDongle, nameof(IDongleCommodity.ActiveDeviceIdChanged), new ActiveDeviceIdChangedArgs(deviceDongle.Id.ToString(), newValue.ToString()));
    }

    /// <summary>
    /// Both callers hold _lock. Devices that match neither dongle interface get no handlers and no
    /// map entry. A device matching both interfaces takes only the first branch.
    /// </summary>
    private void AddPeripheralListeners(IDevice device)
    {
        // Running an existing remover first keeps handlers from stacking when the same device is
        // added twice.
        if (_peripheralListenerRemovers.Remove(device.Id, out var previousRemover))
        {
            previousRemover();
        }

        if (device is IPhysicalDeviceDongle physicalDeviceDongle)
        {
            physicalDeviceDongle.PairedDeviceCountChanged += OnPairedDeviceCountChanged;
            physicalDeviceDongle.PairingStatusChanged += OnPairingStatusChanged;
            // The logical-device events carry only the logical device or its id. These lambdas
            // capture the physical dongle so the whole connected list can be rebuilt for it. They
            // are kept in locals so the remover can detach the same delegate instances.
            Action<ILogicalDevice> onDeviceAdded = ((ILogicalDevice logicalDevice) => {
                RaiseConnectedDeviceInfoChanged(physicalDeviceDongle);
            });
            Action<Guid> onDeviceRemoved = ((Guid logicalDeviceId) => {
                RaiseConnectedDeviceInfoChanged(physicalDeviceDongle);
            });
            physicalDeviceDongle.DeviceAddedEvent += onDeviceAdded;
            physicalDeviceDongle.DeviceRemovedEvent += onDeviceRemoved;
            // The closure captures the locals above and is the only way these lambda handlers can
            // be detached later.
            _peripheralListenerRemovers[device.Id] = () =>
            {
                physicalDeviceDongle.PairedDeviceCountChanged -= OnPairedDeviceCountChanged;
                physicalDeviceDongle.PairingStatusChanged -= OnPairingStatusChanged;
                physicalDeviceDongle.DeviceAddedEvent -= onDeviceAdded;
                physicalDeviceDongle.DeviceRemovedEvent -= onDeviceRemoved;
            };
        }
        else if (device is IPhysicalAudioDeviceDongle physicalAudioDevice)
        {
            // Audio dongles share the paired-count handler but use their own pairing-status
            // handler. They also report management support and the active device id, which the
            // plain dongle branch does not hook.
            physicalAudioDevice.PairedDeviceCountChanged += OnPairedDeviceCountChanged;
            physicalAudioDevice.PairingStatusChanged += OnAudioPairingStatusChanged;
            physicalAudioDevice.IsDongleMgmtSupportedChanged += OnIsDongleMgmtSupportedChanged;
            physicalAudioDevice.ActiveDeviceIdChanged += OnActiveDeviceIdChanged;
            Action<ILogicalDevice> onDeviceAdded = ((ILogicalDevice logicalDevice) => {
                RaiseConnectedDeviceInfoChanged(physicalAudioDevice);
            });
            Action<Guid> onDeviceRemoved = ((Guid logicalDeviceId) => {
                RaiseConnectedDeviceInfoChanged(physicalAudioDevice);
            });
            physicalAudioDevice.DeviceAddedEvent += onDeviceAdded;
            physicalAudioDevice.DeviceRemovedEvent += onDeviceRemoved;
            _peripheralListenerRemovers[device.Id] = () =>
            {
                physicalAudioDevice.PairedDeviceCountChanged -= OnPairedDeviceCountChanged;
                physicalAudioDevice.PairingStatusChanged -= OnAudioPairingStatusChanged;
                physicalAudioDevice.IsDongleMgmtSupportedChanged -= OnIsDongleMgmtSupportedChanged;
                physicalAudioDevice.ActiveDeviceIdChanged -= OnActiveDeviceIdChanged;
                physicalAudioDevice.DeviceAddedEvent -= onDeviceAdded;
                physicalAudioDevice.DeviceRemovedEvent -= onDeviceRemoved;
            };
        }
    }

    /// <summary>
    /// Sends the full current list rather than the single change. For example, a dongle with two
    /// logical devices yields a two-element array of DeviceId and PluginId entries, and a dongle
    /// with none yields an empty array.
    /// </summary>
    private void RaiseConnectedDeviceInfoChanged(IPhysicalDevice device)
    {
        List<DeviceInfo> VcDeviceInfoList = new();
        foreach (ILogicalDevice logicalDevice in device.Devices)
        {
            VcDeviceInfoList.Add(new DeviceInfo
            {
                DeviceId = logicalDevice.Id.ToString(),
                PluginId = logicalDevice.PluginId
            });
        }
        InvokeEvent(device, nameof(IDongleCommodity.ConnectedDeviceInfoChanged), new ConnectedDeviceInfoChangedArgs(JArray.FromObject(VcDeviceInfoList)));
    }

    private void OnPairedDeviceCountChanged(IDevice device, int newPairedDeviceCount)
    {
        InvokeEvent(device, nameof(IDongleCommodity.PairedDeviceCountChanged), new PairedDeviceCountChangedArgs(newPairedDeviceCount));
    }

    /// <summary>
    /// Only the status value is forwarded, cast from int to DonglePairingStatus. The device-type
    /// and requesting-name arguments are not passed on.
    /// </summary>
    private void OnPairingStatusChanged(IPhysicalDeviceDongle device, int newPairingStatus, int dongleDeviceType, string requestDeviceName)
    {
        InvokeEvent(device, nameof(IDongleCommodity.IOPairingStatusChanged), new IOPairingStatusChangedArgs((DonglePairingStatus)newPairingStatus));
    }

    private void OnAudioPairingStatusChanged(IPhysicalAudioDeviceDongle device, AudioDonglePairingStatus newPairingStatusName)
    {
        InvokeEvent(device, nameof(IDongleCommodity.AudioPairingStatusChanged), new AudioPairingStatusChangedArgs(newPairingStatusName));
    }

    private void OnIsDongleMgmtSupportedChanged(IDevice device, bool newIsDongleMgmtSupported)
    {
        InvokeEvent(device, nameof(IDongleCommodity.IsDongleMgmtSupportedChanged), new IsDongleMgmtSupportedChangedArgs(newIsDongleMgmtSupported));
    }

    #region Commodity Support Interface

    #region Events

    #region Subscribe

    /// <summary>
    /// Each subscribe method wraps the observer in a handler that passes the event args to OnNext
    /// and ignores the sender. The item given decides whether root-item events or per-device events
    /// reach it.
    /// </summary>
    [CommoditySupport(typeof(IDongleCommodity), CommodityOperation.Subscribe, nameof(IDongleCommodity.Connected))]
    public Task<CommodityEventSubscriptionId> AddConnectedAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, nameof(IDongleCommodity.Connected), (object? s, EventArgs args) => observer.OnNext(args));
    }

    [CommoditySupport(typeof(IDongleCommodity), CommodityOperation.Subscribe, nameof(IDongleCommodity.Disconnected))]
    public Task<CommodityEventSubscriptionId> AddDisconnectedAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, nameof(IDongleCommodity.Disconnected), (object? s, EventArgs args) => observer.OnNext(args));
    }

    [CommoditySupport(typeof(IDongleCommodity), CommodityOperation.Subscribe, nameof(IDongleCommodity.PeripheralServiceStatusChanged))]
    public Task<CommodityEventSubscriptionId> AddPeripheralServiceStatusChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, nameof(IDongleCommodity.PeripheralServiceStatusChanged), (object? s, EventArgs args) => observer.OnNext(args));
    }

    [CommoditySupport(typeof(IDongleCommodity), CommodityOperation.Subscribe, nameof(IDongleCommodity.ConnectedDeviceInfoChanged))]
    public Task<CommodityEventSubscriptionId> AddConnectedDeviceInfoChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, nameof(IDongleCommodity.ConnectedDeviceInfoChanged), (object? s, EventArgs args) => observer.OnNext(args));
    }

    [CommoditySupport(typeof(IDongleCommodity), CommodityOperation.Subscribe, nameof(IDongleCommodity.IsMultipleAudioDonglesConnectedChanged))]
    public Task<CommodityEventSubscriptionId> AddIsMultipleAudioDonglesConnectedChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, nameof(IDongleCommodity.IsMultipleAudioDonglesConnectedChanged), (object? s, EventArgs args) => observer.OnNext(args));
    }

    [CommoditySupport(typeof(IDongleCommodity), CommodityOperation.Subscribe, nameof(IDongleCommodity.PairedDeviceCountChanged))]
    public Task<CommodityEventSubscriptionId> AddPairedDeviceCountChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, nameof(IDongleCommodity.PairedDeviceCountChanged), (object? s, EventArgs args) => observer.OnNext(args));
    }

    [CommoditySupport(typeof(IDongleCommodity), CommodityOperation.Subscribe, nameof(IDongleCommodity.IOPairingStatusChanged))]
    public Task<CommodityEventSubscriptionId> AddIOPairingStatusChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, nameof(IDongleCommodity.IOPairingStatusChanged), (object? s, EventArgs args) => observer.OnNext(args));
    }

    [CommoditySupport(typeof(IDongleCommodity), CommodityOperation.Subscribe, nameof(IDongleCommodity.AudioPairingStatusChanged))]
    public Task<CommodityEventSubscriptionId> AddAudioPairingStatusChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, nameof(IDongleCommodity.AudioPairingStatusChanged), (object? s, EventArgs args) => observer.OnNext(args));
    }

    [CommoditySupport(typeof(IDongleCommodity), CommodityOperation.Subscribe, nameof(IDongleCommodity.IsDongleMgmtSupportedChanged))]
    public Task<CommodityEventSubscriptionId> AddIsDongleMgmtSupportedChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, nameof(IDongleCommodity.IsDongleMgmtSupportedChanged), (object? s, EventArgs args) => observer.OnNext(args));
    }

    [CommoditySupport(typeof(IDongleCommodity), CommodityOperation.Subscribe, nameof(IDongleCommodity.ActiveDeviceIdChanged))]
    public Task<CommodityEventSubscriptionId> AddActiveDeviceIdChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, nameof(IDongleCommodity.ActiveDeviceIdChanged), (object? s, EventArgs args) => observer.OnNext(args));
    }

    #endregion
    
    #region Unsubscribe
    
    /// <summary>
    /// Every unsubscribe method passes only the subscription id to RemoveEventAsync. The event name
    /// in the attribute routes the call but plays no part in the removal.
    /// </summary>
    [CommoditySupport(typeof(IDongleCommodity), CommodityOperation.Unsubscribe, nameof(IDongleCommodity.Connected))]
    public Task RemoveConnectedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    [CommoditySupport(typeof(IDongleCommodity), CommodityOperation.Unsubscribe, nameof(IDongleCommodity.Disconnected))]
    public Task RemoveDisconnectedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    [CommoditySupport(typeof(IDongleCommodity), CommodityOperation.Unsubscribe, nameof(IDongleCommodity.PeripheralServiceStatusChanged))]
    public Task RemovePeripheralServiceStatusChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    [CommoditySupport(typeof(IDongleCommodity), CommodityOperation.Unsubscribe, nameof(IDongleCommodity.ConnectedDeviceInfoChanged))]
    public Task RemoveConnectedDeviceInfoChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    [CommoditySupport(typeof(IDongleCommodity), CommodityOperation.Unsubscribe, nameof(IDongleCommodity.IsMultipleAudioDonglesConnectedChanged))]
    public Task RemoveIsMultipleAudioDonglesConnectedChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    [CommoditySupport(typeof(IDongleCommodity), CommodityOperation.Unsubscribe, nameof(IDongleCommodity.PairedDeviceCountChanged))]
    public Task RemovePairedDeviceCountChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    [CommoditySupport(typeof(IDongleCommodity), CommodityOperation.Unsubscribe, nameof(IDongleCommodity.IOPairingStatusChanged))]
    public Task RemoveIOPairingStatusChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    [CommoditySupport(typeof(IDongleCommodity), CommodityOperation.Unsubscribe, nameof(IDongleCommodity.AudioPairingStatusChanged))]
    public Task RemoveAudioPairingStatusChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    [CommoditySupport(typeof(IDongleCommodity), CommodityOperation.Unsubscribe, nameof(IDongleCommodity.IsDongleMgmtSupportedChanged))]
    public Task RemoveIsDongleMgmtSupportedChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    [CommoditySupport(typeof(IDongleCommodity), CommodityOperation.Unsubscribe, nameof(IDongleCommodity.ActiveDeviceIdChanged))]
    public Task RemoveActiveDeviceIdChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }


    #endregion

    #endregion

    #region Item Enumerator
    /// <summary>
    /// Returns a list of peripherals.
    /// </summary>
    /// <param name="e">The cancellation token of the request.</param>
    /// <returns>
    /// A task that yields the item ids of the peripherals.
    /// </returns>
    /// <exception cref="NotSupportedException">Client is not ready.</exception>
    [ItemEnumerator(typeof(IDongleCommodity), AllowConcurrentCalls = true)]
    public Task<IEnumerable<ItemId>> ItemEnumeratorAsync(CancellationToken e)
    {
        // The field is read once into a local, so a disconnect that clears it between the check
        // and the use cannot cause a null dereference here.
        var deviceFilterManager = _deviceFilterManager;
        if (deviceFilterManager == null)
        {
            throw new NotSupportedException("Client is not ready");
        }

        // The formatter builds the item ids from the root item and the peripherals the manager
        // lists at this moment.
        return Task.FromResult<IEnumerable<ItemId>>(new PeripheralModelFormatter(this.PeripheralItem, deviceFilterManager.GetPeripheralList()).GetItemIdList());
    }
    #endregion

    #region Support Checker

    /// <summary>
    /// Returns a value that indicates whether the current peripheral supports the commodity operation.
    /// </summary>
    /// <param name="item">The Item Id.</param>
    /// <param name="memberName">The name of the commodity member being checked.</param>
    /// <param name="operation">The commodity operation being checked for support.</param>
    /// <param name="e">The cancellation token of the request.</param>
    /// <returns>
    /// A System.Threading.Tasks.ValueTask`1 of System.Boolean requiring true if the operation is supported, otherwise false.
    /// </returns>
    [OperationSupportChecker(typeof(IDongleCommodity), AllowConcurrentCalls = true)]
    public ValueTask<bool> SupportCheckerAsync(ItemId item, string memberName, CommodityOperation operation, CancellationToken e)
    {
        // Unlike the other members, this returns false rather than throwing when no client is
        // connected.
        var deviceFilterManager = _deviceFilterManager;

        if (deviceFilterManager == null)
        {
            _log.Error("Client is not ready");
            return ValueTask.FromResult<bool>(false);
        }

        // To validate if the item peripheral is supported
        var peripheralItemIds = new PeripheralModelFormatter(this.PeripheralItem, deviceFilterManager.GetPeripheralList()).GetItemIdList();
        return ValueTask.FromResult<bool>(peripheralItemIds.Contains(item));
    }
    #endregion

    #region Commodities

    #region Get

    [CommoditySupport(typeof(IDongleCommodity), CommodityOperation.Get, nameof(IDongleCommodity.DeviceItems), AllowConcurrentCalls = true)]
    public Task<string[]> GetDeviceItemsAsync(ItemId item, CancellationToken e)
    {
        var deviceFilterManager = _deviceFilterManager;

        if (deviceFilterManager is null)
        {
            throw new NotSupportedException("Client is not ready");
        }

        // Exact string comparison: only the root item is accepted here, and any per-device item id
        // is rejected.
        if (item.ToString() != PeripheralItem)
        {
            throw new NotSupportedException($"Invalid Item: {item}");
        }

        return Task.FromResult<string[]>(new PeripheralModelFormatter(this.PeripheralItem, deviceFilterManager.GetPeripheralList()).GetDeviceItems());
    }

    [CommoditySupport(typeof(IDongleCommodity), CommodityOperation.Get, nameof(IDongleCommodity.DeviceItemsEx), AllowConcurrentCalls = true)]
    public Task<JArray> GetDeviceItemsExAsync(ItemId item, CancellationToken e)
    {
        var deviceFilterManager = _deviceFilterManager;

        if (deviceFilterManager == null)
        {
            throw new NotSupportedException("Client is not ready");
        }

        if (item.ToString() != PeripheralItem)
        {
            throw new NotSupportedException($"Invalid Item: {item}");
        }

        return Task.FromResult<JArray>(
            JArray.FromObject(new PeripheralModelFormatter(this.PeripheralItem, deviceFilterManager.GetPeripheralList()).GetDeviceItemsEx()) 
            );
    }

    [CommoditySupport(typeof(IDongleCommodity), CommodityOperation.Get, nameof(IDongleCommodity.InterfaceType), AllowConcurrentCalls = true)]
    public Task<DeviceInterfaceType> GetInterfaceTypeAsync(ItemId item, CancellationToken e)
    {
        // DeviceAt throws NotSupportedException when no client is connected. This and the
        // following single-device getters rely on it for that case.
        return Task.FromResult<DeviceInterfaceType>(this.DeviceAt(item).InterfaceType);
    }

    [CommoditySupport(typeof(IDongleCommodity), CommodityOperation.Get, nameof(IDongleCommodity.DeviceName), AllowConcurrentCalls = true)]
    public Task<string> GetDeviceNameAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult<string>(this.DeviceAt(item).Name);
    }

    [CommoditySupport(typeof(IDongleCommodity), CommodityOperation.Get, nameof(IDongleCommodity.DeviceId), AllowConcurrentCalls = true)]
    public Task<string> GetDeviceIdAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult<string>(this.DeviceAt(item).Id.ToString());
    }

    [CommoditySupport(typeof(IDongleCommodity), CommodityOperation.Get, nameof(IDongleCommodity.PluginId), AllowConcurrentCalls = true)]
    public Task<string> GetPluginIdAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult<string>(this.DeviceAt(item).PluginId);
    }

    [CommoditySupport(typeof(IDongleCommodity), CommodityOperation.Get, nameof(IDongleCommodity.ODMId), AllowConcurrentCalls = true)]
    public Task<int> GetODMIdAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult<int>(this.DeviceAt(item).ODMId);
    }

    [CommoditySupport(typeof(IDongleCommodity), CommodityOperation.Get, nameof(IDongleCommodity.DeviceType), AllowConcurrentCalls = true)]
    public Task<string> GetDeviceTypeAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult<string>(this.DeviceAt(item).Type.ToString());
    }

    [CommoditySupport(typeof(IDongleCommodity), CommodityOperation.Get, nameof(IDongleCommodity.FirmwareVersion), AllowConcurrentCalls = true)]
    public Task<string> GetFirmwareVersionAsync(ItemId item, CancellationToken e)
    {
        // DongleModel wraps the device to expose dongle-specific values such as the firmware
        // version and the pairing data read below.
        return Task.FromResult<string>(new DongleModel(this.DeviceAt(item)).FirmwareVersion);
    }

    [CommoditySupport(typeof(IDongleCommodity), CommodityOperation.Get, nameof(IDongleCommodity.MaxPairingSlots), AllowConcurrentCalls = true)]
    public Task<int> GetMaxPairingSlotsAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult<int>(new DongleModel(this.DeviceAt(item)).MaxPairingSlots);
    }

    [CommoditySupport(typeof(IDongleCommodity), CommodityOperation.Get, nameof(IDongleCommodity.PairedDeviceCount), AllowConcurrentCalls = true)]
    public Task<int> GetPairedDeviceCountAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult<int>(new DongleModel(this.DeviceAt(item)).PairedDeviceCount);
    }

    [CommoditySupport(typeof(IDongleCommodity), CommodityOperation.Get, nameof(IDongleCommodity.PairingStatusName), AllowConcurrentCalls = true)]
    public Task<string> GetPairingStatusNameAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult<string>(new DongleModel(this.DeviceAt(item)).PairingStatus);
    }

    [CommoditySupport(typeof(IDongleCommodity), CommodityOperation.Get, nameof(IDongleCommodity.IsMultipleAudioDonglesConnected), AllowConcurrentCalls = true)]
    public Task<bool> GetIsMultipleAudioDonglesConnectedAsync(ItemId item, CancellationToken e)
    {
        // The item is not used. When no client is connected this returns false instead of
        // throwing.
        return Task.FromResult<bool>(_client?.DeviceManager.IsMultipleAudioDonglesConnected ?? false);
    }

    [CommoditySupport(typeof(IDongleCommodity), CommodityOperation.Get, nameof(IDongleCommodity.Pair), AllowConcurrentCalls = true)]
    public Task<string> GetPairAsync(ItemId item, CancellationToken e)
    {
        // A Get operation that starts pairing as a side effect and always returns an empty string.
        // A device of neither dongle kind does nothing and still returns the empty string.
        IDevice device = DeviceAt(item);
        if (device is IPhysicalDeviceDongle physicalDeviceDongle)
        {
            physicalDeviceDongle.StartPairing();
        }
        else if (device is IPhysicalAudioDeviceDongle physicalAudioDeviceDongle)
        {
            physicalAudioDeviceDongle.StartPairing();
        }
        return Task.FromResult<string>(string.Empty);
    }

    [CommoditySupport(typeof(IDongleCommodity), CommodityOperation.Get, nameof(IDongleCommodity.ConnectedDeviceInfo), AllowConcurrentCalls = true)]
    public Task<JArray> GetConnectedDeviceInfoAsync(ItemId item, CancellationToken cancellationToken)
    {
        List<DeviceInfo> VcDeviceInfoList = new();
        // The cast throws InvalidCastException if the device is not an IPhysicalDevice. The array
        // has the same shape as the one RaiseConnectedDeviceInfoChanged raises.
        foreach (ILogicalDevice logicalDevice in ((IPhysicalDevice)DeviceAt(item)).Devices)
        {
            VcDeviceInfoList.Add(new DeviceInfo
            {
                DeviceId = logicalDevice.Id.ToString(),
                PluginId = logicalDevice.PluginId
            });
        }
        return Task.FromResult<JArray>(JArray.FromObject(VcDeviceInfoList));
    }

    [CommoditySupport(typeof(IDongleCommodity), CommodityOperation.Get, nameof(IDongleCommodity.IsDongleMgmtSupported), AllowConcurrentCalls = true)]
    public Task<bool> GetIsDongleMgmtSupportedAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult<bool>(new DongleModel(DeviceAt(item)).IsDongleMgmtSupported);
    }

    [CommoditySupport(typeof(IDongleCommodity), CommodityOperation.Get, nameof(IDongleCommodity.ActiveDeviceId), AllowConcurrentCalls = true)]
    public Task<string> GetActiveDeviceIdAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult<string>(new DongleModel(DeviceAt(item)).ActiveDeviceId);
    }

    #endregion

    #region Set

    [CommoditySupport(typeof(IDongleCommodity), CommodityOperation.Set, nameof(IDongleCommodity.ActiveDeviceId))]
    public async Task SetActiveDeviceIdAsync(ItemId item, string newValue, CancellationToken e)
    {
        // Only audio dongles accept an active device. For any other device the call completes
        // without doing anything.
        if (DeviceAt(item) is IPhysicalAudioDeviceDongle physicalAudioDeviceDongle)
        {
            // Guid.Parse throws FormatException on a malformed value, for example "abc", and the
            // exception propagates to the caller.
            physicalAudioDeviceDongle.SetActiveDeviceId(Guid.Parse(newValue));
        }
        // Awaiting an already completed task lets the method finish synchronously while still
        // matching the async Set signature.
        await Task.CompletedTask;
    }

    #endregion

    #endregion

    /// <summary>
    /// Shared lookup for the single-device getters. It turns a missing manager into
    /// NotSupportedException, and the manager resolves the item to a device.
    /// </summary>
    private IDevice DeviceAt(ItemId item)
    {
        if (_deviceFilterManager == null)
        {
            throw new NotSupportedException("Client is not ready");
        }

        return _deviceFilterManager.DeviceAt<IDevice>(item);
    }

    /// <summary>
    /// Dispatches directly on the given item id; this is used for root-item events.
    /// </summary>
    private void InvokeEvent<TEventArgs>(ItemId item, string eventName, TEventArgs eventArgs) where TEventArgs : EventArgs
    {
        _eventHandlers.InvokeEvent<TEventArgs>(item, eventName, eventArgs);
    }

    /// <summary>
    /// Converts a device into its per-device item id using the device's index in the current
    /// manager. If there is no manager the event is dropped.
    /// </summary>
    private void InvokeEvent<TEventArgs>(IDevice device, string eventName, TEventArgs eventArgs)  where TEventArgs : EventArgs
    {
        if (_deviceFilterManager != null)
        {
            try
            {
                // A NotSupportedException from the index lookup or the id conversion is logged and
                // not rethrown, so the device event that triggered this call does not receive it.
                InvokeEvent(new PeripheralItemId(PeripheralItem, _deviceFilterManager.DeviceIndex(device.Id)).ToItemId(), eventName, eventArgs);
            }
            catch (System.NotSupportedException e)
            {
                _log.Error($"Failed to invoke device event: {e.Message}");
            }
        }
    }
}
#endregion
