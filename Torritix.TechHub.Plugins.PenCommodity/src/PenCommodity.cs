using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Commodity.Peripheral;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.PluginInterfaces.Commodity;
using Torritix.TechHub.Common.Utilities;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Peripheral.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using JalraRix.DPeM.Broker;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using PelneVio.Common.Enums;
using PenDevice = JalraRix.DPeM.Broker.ILogicalDevicePen;
using PhyPenDevice = JalraRix.DPeM.Broker.IPhysicalPenDevice;
using Torritix.TechHub.Common.Peripheral;

namespace Torritix.TechHub.Plugins;

/// <summary>
///     Manages the Pen peripheral commodity. Provides features for querying connected Pen devices,
///     and notifications for changes to Pen devices.
/// </summary>
[DtpPlugin(DtpPluginId, PluginName, PluginDescription)]
public class PenCommodity : BaseCommoditySupportPlugin
{
    #region Constants
    private const string DtpPluginId = "{B939D4A6-86BC-4FC0-9923-4A0507398E2B}";
    private const string PluginName = "Torritix Pen Peripheral Commodity";
    private const string LogId = "PenCommodity";
    private const string PluginDescription = "Handle Pen commodities core properties and events.";
    /// <summary>
    /// Known pen models map to the Pen cloud type. The comparer ignores case, so the casing of the
    /// model string reported by the device does not matter.
    /// </summary>
    private static readonly Dictionary<string, CloudDeviceType> ModelToCloudTypeMap
        = new(StringComparer.OrdinalIgnoreCase)
        {
            ["PN9315A"] = CloudDeviceType.Pen,
            ["PN7522W"] = CloudDeviceType.Pen,
            ["PN5122W"] = CloudDeviceType.Pen
        };
    #endregion

    #region Private Fields

    private IClient? _client;
    /// <summary>
    /// This is the root item name. Per-pen item IDs are built from it plus an index, and several
    /// getters compare the item text against it exactly.
    /// </summary>
    private readonly string PeripheralItem = "TorritixPeripheral.Pen";
    private readonly EventHandlerIndex _eventHandlers;
    private DeviceFilterManager? _deviceFilterManager;
    /// <summary>
    /// The lock guards _client and _deviceFilterManager during connect, disconnect and device add
    /// or remove. The getters read these fields without taking it.
    /// </summary>
    private object _lock = new();

    #endregion

    #region Constructor/init/cleanup

    /// <summary>
    ///     Creates a new instance of the Pen support plugin.
    /// </summary>
    /// <param name="agent">The agent that can be used to communicate with other plugins.</param>
    // ReSharper disable once UnusedParameter.Local
    public PenCommodity(IAgent agent) : base(LogId)
    {
        // The handler index must exist before the status event is attached, because InvokeEvent
        // uses it on the first status change.
        _eventHandlers = new(_log);

        // The status handler is attached before the impersonator starts, so a status change that
        // arrives during startup is not lost.
        JalraRix.DPeM.Broker.Client.StatusEvent += Client_StatusEvent;

        // If a client is already available, the connect path runs straight away. Otherwise the pen
        // list stays empty until a Running status arrives through Client_StatusEvent.
        var client = JalraRix.DPeM.Broker.Client.StartImpersonator();
        if (client != null)
            OnClientConnected(client);
    }

    /// <summary>
    /// Only Running with a non-null client counts as connected. Every other status, or a null
    /// client, takes the disconnect path, even if it is already disconnected.
    /// </summary>
    private void Client_StatusEvent(PelneVio.Common.Enums.ClientStatus status, IClient? client)
    {
        if (status == PelneVio.Common.Enums.ClientStatus.Running && client != null)
            OnClientConnected(client);
        else
            OnClientDisconnected();

        // Subscribers hear about the status change only after the connect or disconnect work has
        // finished. It is raised on the root item, never on a single pen item.
        InvokeEvent(
            new ItemId(PeripheralItem),
            "PeripheralServiceStatusChanged",
            new PeripheralServiceStatusChangedArgs(status.ToString()));
    }

    /// <summary>
    /// Any pens already present are replayed as Connected events, so a late connect produces the
    /// same events as pens that arrive later.
    /// </summary>
    private void OnClientConnected(IClient client)
    {
        // Logged before the lock is taken, so the entry appears even if another thread is holding
        // _lock.
        _log.Info("Client is connected.");
        lock (_lock)
        {
            // A replaced client and filter manager are released first, so their handlers no
            // longer call into this plugin.
            if (_client != null || _deviceFilterManager != null)
            {
                OnClientDisconnected();
            }
            _client = client;
            // The filter manager is created anew on every connect and is tied to this client's
            // device manager. Every later lookup relies on it being non-null.
            _deviceFilterManager = new DeviceFilterManager(_log, _client.DeviceManager, DeviceInterfaceType.Any,
                [DeviceType.Tablet]);

            // The handlers are attached before the replay loop. A device added during enumeration
            // may therefore be seen both here and through the event.
            _deviceFilterManager.PeripheralAdded += OnPeripheralAdded;
            _deviceFilterManager.PeripheralRemoved += OnPeripheralRemoved;

            // The lock is still held while OnPeripheralAdded runs. Monitor locks are re-entrant,
            // so taking _lock again inside the handler does not deadlock.
            foreach (var device in _deviceFilterManager.GetPeripheralList())
                OnPeripheralAdded(device);
        }
    }

    /// <summary>
    /// The teardown runs in reverse order. The client is dropped first, then the manager's events
    /// are detached, then a Disconnected event is raised for each pen that was known.
    /// </summary>
    private void OnClientDisconnected()
    {
        // Logged before the lock, in the same way as the connect message.
        _log.Info("Client is disconnected.");
        lock (_lock)
        {
            _client = null;

            if (_deviceFilterManager != null)
            {
                // The handlers are detached before the removal replay, so the manager cannot
                // report the same removal a second time while it is being torn down.
                _deviceFilterManager.PeripheralAdded -= OnPeripheralAdded;
                _deviceFilterManager.PeripheralRemoved -= OnPeripheralRemoved;

                // These Disconnected events must be raised before _deviceFilterManager is cleared.
                // OnPeripheralRemoved returns early when the manager is null, so reversing the
                // order would silence them.
                foreach (var device in _deviceFilterManager.GetPeripheralList())
                    OnPeripheralRemoved(device.Id);

                // Once this is null, DeviceAt, the enumerators and device events all treat the
                // client as not ready.
                _deviceFilterManager = null;
            }
        }
    }

    /// <summary>
    ///     Invoked when IDeviceManager has added a new peripheral device.
    /// </summary>
    /// <param name="device">Newly added peripheral device.</param>
    private void OnPeripheralAdded(IDevice device)
    {
        lock (_lock)
        {
            // A callback that arrives after disconnect finds the manager cleared and is ignored,
            // so no listeners are attached and no event is raised for it.
            if (_deviceFilterManager == null)
                return;

            // Listeners are attached before Connected is raised, so a subscriber reacting to
            // Connected will not miss the pen's first changes.
            AddPeripheralListeners(device);

            InvokeEvent(
                new ItemId(PeripheralItem),
                "Connected",
                new ConnectedArgs(device.Id.ToString()));
        }
    }

   
    /// <summary>
    /// Attaches per-device change handlers. Battery, pen-setting and key-capture handlers apply
    /// only when the device is a logical pen. The active-pen and version handlers apply only when
    /// its parent is a physical pen device.
    /// </summary>
    private void AddPeripheralListeners(IDevice device)
    {
        // Add the callback to handle any FW or driver version changes
        device.FirmwareVersionChanged += (version) => OnFirmwareVersionChanged(device, version);
        
        // Device-specific properties
        if (device is PenDevice penDevice)
        {
            // Add the device battery level changed event
            penDevice.BatteryLevelChanged += OnBatteryLevelChanged;

            // Add the device battery status changed event
            penDevice.BatteryStatusChanged += OnBatteryStatusChanged;

            // Pen-specific properties
            if (penDevice.ParentPhysicalDevice is PhyPenDevice phyPenDevice)
            {
                // Add the active pen info changed event
                phyPenDevice.ActivePenInformationChanged += OnActivePenInformationChanged;

                // Add isd version changed event
                phyPenDevice.IsdVersionChanged += OnIsdVersionChanged;
            }

            // Add the pen settings changed event
            penDevice.PenSettingChanged += OnPenSettingChanged;

            // Add the key capture data changed event
            penDevice.KeyCaptureDataChanged += OnKeyCaptureDataChanged;

            // Add the key capture progress data changed event
            penDevice.KeyCaptureProgressDataChanged += OnKeyCaptureProgressDataChanged;

            // Add the key capture started event
            penDevice.KeyCaptureStarted += OnKeyCaptureStarted;

            // Add the key capture finished event
            penDevice.KeyCaptureFinished += OnKeyCaptureFinished;
        }
    }

    /// <summary>
    ///     Invoked when IDeviceManager has removed a new peripheral device.
    /// </summary>
    /// <param name="guid">Unique GUID of removed peripheral device.</param>
    private void OnPeripheralRemoved(Guid guid)
    {
        lock (_lock)
        {
            // Removals reported after disconnect are dropped, for the same reason as in
            // OnPeripheralAdded.
            if (_deviceFilterManager == null)
                return;

            // Only the GUID is sent, because the device may no longer be resolvable to an item
            // index.
            InvokeEvent(
                new ItemId(PeripheralItem),
                "Disconnected",
                new DisconnectedArgs(guid.ToString()));
        }
    }
    /// <summary>
    ///     Invoked when any device firmware version changes.
    ///     <p>Triggers the 'PenCommodity.FirmwareVersionChanged' event.</p>
    /// </summary>
    /// <param name="device">Device with changed firmware version.</param>
    /// <param name="newFirmwareVersion">New firmware version.</param>
    private void OnFirmwareVersionChanged(IDevice device, uint newFirmwareVersion)
    {
        // The value comes from device.FirmwareVersion, not from the event argument. It is
        // formatted as plain X4 hex without dots, unlike GetFirmwareVersionAsync. For example,
        // 0x1A2B is sent as "1A2B".
        InvokeEvent(
            device,
            "FirmwareVersionChanged",
            new FirmwareVersionChangedArgs(device.Id.ToString(), device.FirmwareVersion.ToString("X4")));
    }

    /// <summary>
    ///     Invoked when pen's battery status changes.
    ///     <p>Triggers the 'BatteryStatusChanged' event.</p>
    /// </summary>
    /// <param name="device">Pen device for which the battery status has changed.</param>
    /// <param name="newBatteryStatus">Battery Status enumerated value.</param>
    private void OnBatteryStatusChanged(ILogicalDevice device, BatteryStatus newBatteryStatus)
    {
        InvokeEvent(
            device,
            "BatteryStatusChanged",
            new BatteryStatusChangedArgs(device.Id.ToString(), newBatteryStatus));
    }

    /// <summary>
    ///     Invoked when pen's battery level changes.
    ///     <p>Triggers the 'BatteryLevelChanged' event.</p>
    /// </summary>
    /// <param name="device">Pen device for which the battery level has changed.</param>
    /// <param name="newBatteryLevel">Newly updated battery level.</param>
    private void OnBatteryLevelChanged(ILogicalDevice device, int newBatteryLevel)
    {
        InvokeEvent(
            device,
            "BatteryLevelChanged",
            new BatteryLevelChangedArgs(device.Id.ToString(), newBatteryLevel));
    }

    /// <summary>
    ///     Invoked when pen's key capturing is finished.
    ///     <p>Triggers the 'KeyCaptureFinished' event.</p>
    /// </summary>
    /// <param name="device">Pen device for which the key capture finishes.</param>
    private void OnKeyCaptureFinished(PenDevice device)
    {
        InvokeEvent(
            device,
            "KeyCaptureFinished",
            new KeyCaptureFinishedArgs(device.Id.ToString(), true));
    }
    /// <summary>
    ///     Invoked when pen's key capturing is started.
    ///     <p>Triggers the 'KeyCaptureStarted' event.</p>
    /// </summary>
    /// <param name="device">Pen device for which the key capture starts.</param>
    private void OnKeyCaptureStarted(PenDevice device)
    {
        InvokeEvent(
            device,
            "KeyCaptureStarted",
            new KeyCaptureStartedArgs(device.Id.ToString(), true));
    }

    /// <summary>
    ///     Invoked when pen's key capturing progress data is published.
    ///     <p>Triggers the 'KeyCaptureProgressDataChanged' event.</p>
    /// </summary>
    /// <param name="device">Pen device for which the key capture progress data is published.</param>
    /// <param name="newValue">Key capture progress data value read from device BIOS.</param>
    private void OnKeyCaptureProgressDataChanged(PenDevice device, string newValue)
    {
        InvokeEvent(
            device,
            "KeyCaptureProgressDataChanged",
            new KeyCaptureProgressDataChangedArgs(device.Id.ToString(), newValue));
    }

    /// <summary>
    ///     Invoked when pen's key capture data is published.
    ///     <p>Triggers the 'KeyCaptureDataChanged' event.</p>
    /// </summary>
    /// <param name="device">Pen device for which the key capture data is published.</param>
    /// <param name="newValue">Key capture data value read from device BIOS.</param>
    private void OnKeyCaptureDataChanged(PenDevice device, string newValue)
    {
        InvokeEvent(
            device,
            "KeyCaptureDataChanged",
            new KeyCaptureDataChangedArgs(device.Id.ToString(), newValue));
    }
    
    /// <summary>
    ///     Invoked when pen's settings change.
    ///     <p>Triggers the 'PenSettingChanged' event.</p>
    /// </summary>
    /// <param name="device">Pen device for which the pen settings have changed.</param>
    /// <param name="propertyName">name of the setting that has changed.</param>
    private void OnPenSettingChanged(PenDevice device, string propertyName)
    {
        InvokeEvent(
            device,
            "PenSettingChanged",
            new PenSettingChangedArgs(device.Id.ToString(), propertyName));
    }
    /// <summary>
    /// Active-pen information is raised on the root peripheral item, not on a per-pen item, so
    /// subscribers must subscribe on the root ItemId to receive it.
    /// </summary>
    private void OnActivePenInformationChanged(PhyPenDevice device, string penId, string aesSn,
            string btId, bool isSupported, bool isPaired, bool isInProx,
            bool isBtPen, int batteryLevel)
        {
            InvokeEvent(
                new ItemId(PeripheralItem),
                "ActivePenInformationChanged",
                new ActivePenInformationChangedArgs(PeripheralItem.ToString(),
                    penId, aesSn, btId,
                    isSupported, isPaired, isInProx, isBtPen, batteryLevel));
        }

    /// <summary>
    /// ISD version changes come from the physical device, so they are also raised on the root item.
    /// </summary>
    private void OnIsdVersionChanged(PhyPenDevice device, string isdDriverVersion, string isdServiceVersion)
    {
        InvokeEvent(
            new ItemId(PeripheralItem),
            "IsdVersionChanged",
            new IsdVersionChangedArgs(isdDriverVersion, isdServiceVersion));
    }

    #endregion

    #region Event Handling

    #region TH Events

    /// <summary>
    ///     Adds an event subscription for the 'Connected' event.
    /// </summary>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.EventSubscribe, "Connected")]
    public Task<CommodityEventSubscriptionId> AddConnectedAsync(ItemId item, IObserver<EventArgs> observer,
        CancellationToken e)
    {
        // Subscriptions are keyed by item and event name. Each callback forwards only the event
        // args to the observer and drops the sender.
        return _eventHandlers.AddEventAsync(
            item,
            "Connected",
            (s, x) => { observer.OnNext(x); });
    }

    /// <summary>
    ///     Adds an event subscription for the 'Disconnected' event.
    /// </summary>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.EventSubscribe, "Disconnected")]
    public Task<CommodityEventSubscriptionId> AddDisconnectedAsync(ItemId item, IObserver<EventArgs> observer,
        CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(
            item,
            "Disconnected",
            (s, x) => { observer.OnNext(x); });
    }

    /// <summary>
    ///     Adds an event subscription for the 'PeripheralServiceStatusChanged' event.
    /// </summary>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.EventSubscribe, "PeripheralServiceStatusChanged")]
    public Task<CommodityEventSubscriptionId> AddPeripheralServiceStatusChangedEventAsync(ItemId item,
        IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(
            item,
            "PeripheralServiceStatusChanged",
            (s, x) => { observer.OnNext(x); });
    }
    #endregion

    #region Device Events

    /// <summary>
    ///     Adds an event subscription for the 'FirmwareVersionChanged' event.
    /// </summary>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.EventSubscribe, "FirmwareVersionChanged")]
    public Task<CommodityEventSubscriptionId> AddFirmwareVersionChangedEventAsync(ItemId item,
        IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(
            item,
            "FirmwareVersionChanged",
            (s, x) => { observer.OnNext(x); });
    }

    /// <summary>
    ///     Adds an event subscription for the 'BatteryLevelChanged' event.
    /// </summary>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.EventSubscribe, "BatteryLevelChanged")]
    public Task<CommodityEventSubscriptionId> AddBatteryLevelChangedEventAsync(ItemId item,
        IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(
            item,
            "BatteryLevelChanged",
            (s, x) => { observer.OnNext(x); });
    }

    /// <summary>
    ///     Adds an event subscription for the 'BatteryStatusChanged' event.
    /// </summary>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.EventSubscribe, "BatteryStatusChanged")]
    public Task<CommodityEventSubscriptionId> AddBatteryStatusChangedEventAsync(ItemId item,
        IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(
            item,
            "BatteryStatusChanged",
            (s, x) => { observer.OnNext(x); });
    }

    /// <summary>
    ///     Adds an event subscription for the 'ActivePenInformationChanged' event.
    /// </summary>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.EventSubscribe, "ActivePenInformationChanged")]
    public Task<CommodityEventSubscriptionId> AddActivePenInformationChangedEventAsync(
        ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(
            item,
            "ActivePenInformationChanged",
            (s, x) => observer.OnNext(x));
    }

    /// <summary>
    ///     Adds an event subscription for the 'PenSettingChanged' event.
    /// </summary>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.EventSubscribe, "PenSettingChanged")]
    public Task<CommodityEventSubscriptionId> AddPenSettingChangedEventAsync(ItemId item, IObserver<EventArgs> observer,
        CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(
            item,
            "PenSettingChanged",
            (s, x) => observer.OnNext(x));
    }

    /// <summary>
    ///     Adds an event subscription for the 'KeyCaptureDataChanged' event.
    /// </summary>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.EventSubscribe, "KeyCaptureDataChanged")]
    public Task<CommodityEventSubscriptionId> AddKeyCaptureDataChangedEventAsync(ItemId item,
        IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(
            item,
            "KeyCaptureDataChanged",
            (s, x) => observer.OnNext(x));
    }

    /// <summary>
    ///     Adds an event subscription for the 'KeyCaptureProgressDataChanged' event.
    /// </summary>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.EventSubscribe, "KeyCaptureProgressDataChanged")]
    public Task<CommodityEventSubscriptionId> AddKeyCaptureProgressDataChangedEventAsync(ItemId item,
        IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(
            item,
            "KeyCaptureProgressDataChanged",
            (s, x) => observer.OnNext(x));
    }

    /// <summary>
    ///     Adds an event subscription for the 'KeyCaptureStarted' event.
    /// </summary>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.EventSubscribe, "KeyCaptureStarted")]
    public Task<CommodityEventSubscriptionId> AddKeyCaptureStartedEventAsync(ItemId item,
        IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(
            item,
            "KeyCaptureStarted",
            (s, x) => observer.OnNext(x));
    }

    /// <summary>
    ///     Adds an event subscription for the 'KeyCaptureFinished' event.
    /// </summary>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.EventSubscribe, "KeyCaptureFinished")]
    public Task<CommodityEventSubscriptionId> AddKeyCaptureFinishedEventAsync(ItemId item,
        IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(
            item,
            "KeyCaptureFinished",
            (s, x) => observer.OnNext(x));
    }

    /// <summary>
    ///     Adds an event subscription for the 'IsdVersionChanged' event.
    /// </summary>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.EventSubscribe, "IsdVersionChanged")]
    public Task<CommodityEventSubscriptionId> AddIsdVersionChangedEventAsync(ItemId item,
        IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(
            item,
            "IsdVersionChanged",
            (s, x) => observer.OnNext(x));
    }
    /// <summary>
    ///     Removes the input event subscription for the 'Connected' event.
    /// </summary>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.EventUnsubscribe, "Connected")]
    public Task RemoveConnectedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        // Every remove method uses the same call. The subscription ID alone identifies what to
        // remove, whichever event name it was made for.
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    /// <summary>
    ///     Removes the input event subscription for the 'Disconnected' event.
    /// </summary>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.EventUnsubscribe, "Disconnected")]
    public Task RemoveDisconnectedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    /// <summary>
    ///     Removes the input event subscription for the 'PeripheralServiceStatusChanged' event.
    /// </summary>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.EventUnsubscribe, "PeripheralServiceStatusChanged")]
    public Task RemovePeripheralServiceStatusChangedEventAsync(CommodityEventSubscriptionId subscription,
        CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    /// <summary>
    ///     Removes the input event subscription for the 'FirmwareVersionChanged' event.
    /// </summary>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.EventUnsubscribe, "FirmwareVersionChanged")]
    public Task RemoveFirmwareVersionChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    /// <summary>
    ///     Removes the input event subscription for the 'BatteryLevelChanged' event.
    /// </summary>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.EventUnsubscribe, "BatteryLevelChanged")]
    public Task RemoveBatteryLevelChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    /// <summary>
    ///     Removes the input event subscription for the 'BatteryStatusChanged' event.
    /// </summary>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.EventUnsubscribe, "BatteryStatusChanged")]
    public Task RemoveBatteryStatusChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    /// <summary>
    ///     Removes the input event subscription for the 'ActivePenInformationChanged' event.
    /// </summary>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.EventUnsubscribe, "ActivePenInformationChanged")]
    public Task RemoveActivePenInformationChangedEventAsync(CommodityEventSubscriptionId subscription,
        CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    /// <summary>
    ///     Removes the input event subscription for the 'PenSettingChanged' event.
    /// </summary>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.EventUnsubscribe, "PenSettingChanged")]
    public Task RemovePenSettingChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    /// <summary>
    ///     Removes the input event subscription for the 'KeyCaptureDataChanged' event.
    /// </summary>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.EventUnsubscribe, "KeyCaptureDataChanged")]
    public Task RemoveKeyCaptureDataChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    /// <summary>
    ///     Removes the input event subscription for the 'KeyCaptureProgressDataChanged' event.
    /// </summary>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.EventUnsubscribe, "KeyCaptureProgressDataChanged")]
    public Task RemoveKeyCaptureProgressDataChangedEventAsync(CommodityEventSubscriptionId subscription,
        CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    /// <summary>
    ///     Removes the input event subscription for the 'KeyCaptureStarted' event.
    /// </summary>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.EventUnsubscribe, "KeyCaptureStarted")]
    public Task RemoveKeyCaptureStartedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    /// <summary>
    ///     Removes the input event subscription for the 'KeyCaptureFinished' event.
    /// </summary>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.EventUnsubscribe, "KeyCaptureFinished")]
    public Task RemoveKeyCaptureFinishedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    /// <summary>
    ///     Removes the input event subscription for the 'IsdVersionChanged' event.
    /// </summary>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.EventUnsubscribe, "IsdVersionChanged")]
    public Task RemoveIsdVersionChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }
    #endregion

    #endregion

    #region Property Accessors

    /// <summary>
    ///     Handles a request to enumerate all pen devices.
    /// </summary>
    [ItemEnumerator(typeof(IPenCommodity), AllowConcurrentCalls = true)]
    public Task<IEnumerable<ItemId>> ItemEnumeratorAsync(CancellationToken e)
    {
        // The host may call this before a client has connected. In that case the call fails
        // instead of returning an empty list.
        if (_deviceFilterManager == null)
            throw new NotSupportedException("Client is not ready");

        // Item IDs are built from the root name plus each pen's place in the manager's list. An
        // index can therefore shift when pens come and go.
        return Task.FromResult(
            new PeripheralListFormatter(PeripheralItem, _deviceFilterManager.GetPeripheralList()).GetItemIdList());
    }

    /// <summary>
    ///     Handles a request to check if item id instance of pen device exists.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>Returns a boolean value of true if item id instance of pen device exists, otherwise, returns false.</returns>
    [OperationSupportChecker(typeof(IPenCommodity), AllowConcurrentCalls = true)]
    public ValueTask<bool> SupportCheckerAsync(ItemId item, string memberName, CommodityOperation operation,
        CancellationToken e)
    {
        // This returns false instead of throwing, so every operation is reported unsupported until
        // a client has connected.
        if (_deviceFilterManager == null)
        {
            _log.Error("Client is not ready");
            return ValueTask.FromResult(false);
        }

        // The full item list is rebuilt on each check. The cost grows with the number of connected
        // pens.
        var itemIds = new PeripheralListFormatter(PeripheralItem, _deviceFilterManager.GetPeripheralList())
            .GetItemIdList();
        return ValueTask.FromResult(itemIds.Contains(item));
    }

    /// <summary>
    ///     Handles a request to return list of device items.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>Returns a collection of device items for the specified commodity item.</returns>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "DeviceItems", AllowConcurrentCalls = true)]
    public Task<string[]> GetDeviceItemsAsync(ItemId item, CancellationToken e)
    {
        if (_deviceFilterManager == null)
            throw new NotSupportedException("Client is not ready");

        // The device item lists are served only for the root peripheral item. A per-pen item is
        // rejected.
        if (item.ToString() != PeripheralItem)
            throw new NotSupportedException($"Invalid Item: {item}");

        return Task.FromResult(
            new PeripheralListFormatter(PeripheralItem, _deviceFilterManager.GetPeripheralList()).GetDeviceItems());
    }

    /// <summary>
    ///     Handles a request to return list of extended device items.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>
    ///     Returns a collection of extended device items for the specified commodity item.
    ///     These data are supplemental data we want to send for the device items.
    /// </returns>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "DeviceItemsEx", AllowConcurrentCalls = true)]
    public Task<JArray> GetDeviceItemsExAsync(ItemId item, CancellationToken e)
    {
        if (_deviceFilterManager == null)
            throw new NotSupportedException("Client is not ready");

        // This uses the same root-only rule as DeviceItems. The extended items are serialised to a
        // JArray with Newtonsoft's default settings.
        if (item.ToString() != PeripheralItem)
            throw new NotSupportedException($"Invalid Item: {item}");

        return Task.FromResult(JArray.FromObject(
            new PeripheralListFormatter(PeripheralItem, _deviceFilterManager.GetPeripheralList()).GetDeviceItemsEx()));
    }

    #region Device Properties

    /// <summary>
    ///     Gets the device interface type for the input commodity item ID.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>
    ///     Enumeration of the device interface types:
    ///     Bluetooth device, BluetoothLowEnergy device, Usb device, Wuakeup device, etc.
    /// </returns>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "InterfaceType", AllowConcurrentCalls = true)]
    public Task<DeviceInterfaceType> GetInterfaceTypeAsync(ItemId item, CancellationToken e)
    {
        // All the per-pen getters below resolve the item through DeviceAt. They throw
        // NotSupportedException when no client is connected, and otherwise behave however the
        // manager's DeviceAt behaves for an unknown item.
        return Task.FromResult(DeviceAt(item).InterfaceType);
    }

    /// <summary>
    ///     Gets the device name for the input commodity item ID.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>Device Name is combination of Device Type + Instance number.</returns>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "DeviceName", AllowConcurrentCalls = true)]
    public Task<string> GetDeviceNameAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).Name);
    }

    /// <summary>
    ///     Gets the device ID for the input commodity item ID.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>Returns the GUID value of the device object.</returns>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "DeviceId", AllowConcurrentCalls = true)]
    public Task<string> GetDeviceIdAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).Id.ToString());
    }

    /// <summary>
    ///     Gets the cloud device type for the input commodity item ID.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>
    ///     Enumeration of the cloud device types:
    ///     Unknown, Tablet, TouchScreen, etc.
    /// </returns>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "CloudDeviceType", AllowConcurrentCalls = true)]
    public Task<string> GetCloudDeviceTypeAsync(ItemId item, CancellationToken e)
    {
        // This is the opposite of the device-list rule: the root item is rejected here, because
        // the cloud type is defined only for a single pen.
        if (item.ToString() == PeripheralItem)
            throw new NotSupportedException($"Invalid Item: {item}");

        var model = DeviceAt(item).ModelNumber;
        // The model lookup ignores case, so "pn9315a" matches. Any model that is not in the map is
        // reported as Unknown, not as an error.
        if (ModelToCloudTypeMap.TryGetValue(model, out var cloudType))
            return Task.FromResult(cloudType.ToString());
        return Task.FromResult(CloudDeviceType.Unknown.ToString());
    }
    /// <summary>
    ///     Gets the plugin ID extracted from the notification input string for the input commodity item ID.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>Plugin ID extracted from the notification input string.</returns>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "PluginId", AllowConcurrentCalls = true)]
    public Task<string> GetPluginIdAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).PluginId);
    }

    /// <summary>
    ///     Gets the ODM ID of the device extracted from the device.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>ODM ID of the device extracted from the device.</returns>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "ODMId", AllowConcurrentCalls = true)]
    public Task<int> GetODMIdAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).ODMId);
    }

    /// <summary>
    ///     Gets the device type for the input commodity item ID.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>
    ///     Enumeration of the device types:
    ///     Mouse, KeyboardSupported, KeyboardUnSupported, Pen, WirelessCharger, etc.
    /// </returns>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "DeviceType", AllowConcurrentCalls = true)]
    public Task<string> GetDeviceTypeAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).Type.ToString());
    }

    /// <summary>
    ///     Gets the device firmware version for the input commodity item ID.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>Any device firmware version.</returns>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "FirmwareVersion", AllowConcurrentCalls = true)]
    public Task<string> GetFirmwareVersionAsync(ItemId item, CancellationToken e)
    {
        // The firmware number is written as four or more hex digits with a dot between each digit.
        // For example, 0x1A2B becomes "1A2B", the regex turns that into "1.A.2.B.", and taking
        // Length*2-1 = 7 characters drops the trailing dot to give "1.A.2.B". A value above 0xFFFF
        // gives more digits, and the same length rule still holds.
        return Task.FromResult(Regex
            .Replace(DeviceAt(item).FirmwareVersion.ToString("X4"), ".{1}", "$0.").Substring(0,
                DeviceAt(item).FirmwareVersion.ToString("X4").Length * 2 - 1));
    }

    /// <summary>
    ///     Gets the device model for the input commodity item ID.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>Device model obtained from the device.</returns>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "ModelNumber", AllowConcurrentCalls = true)]
    public Task<string> GetModelNumberAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).ModelNumber.ToString());
    }

    /// <summary>
    ///     Gets the device instance number for the input commodity item ID.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>Returns the valid instance number assigned to the device</returns>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "InstanceNumber", AllowConcurrentCalls = true)]
    public Task<int> GetInstanceNumberAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).InstanceNumber);
    }

    /// <summary>
    ///     Gets the device instance id for the input commodity item ID.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>Device instance ID obtained from the device</returns>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "InstanceId", AllowConcurrentCalls = true)]
    public Task<int> GetInstanceIdAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).InstanceId);
    }

    /// <summary>
    ///     Gets the device parent type for the input commodity item ID.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>Device parent type from the device.</returns>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "ParentDeviceType", AllowConcurrentCalls = true)]
    public Task<string> GetParentDeviceTypeAsync(ItemId item, CancellationToken e)
    {
        // ParentPhysicalDevice is dereferenced directly, so a pen with no parent device makes this
        // getter throw.
        return Task.FromResult(DeviceAt(item).ParentPhysicalDevice.Type.ToString());
    }

    /// <summary>
    ///     Gets the boolean value identifying if pen battery is supported.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>A boolean value for identifying if the pen battery is supported.</returns>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "IsBatteryLevelSupported", AllowConcurrentCalls = true)]
    public Task<bool> GetIsBatteryLevelSupportedAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).IsBatteryLevelSupported);
    }

    /// <summary>
    ///     Gets the current battery level of the pen for the input commodity item ID.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>Current battery level of the pen device.</returns>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "BatteryLevel", AllowConcurrentCalls = true)]
    public Task<int> GetBatteryLevelAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).BatteryLevel);
    }

    /// <summary>
    ///     Gets the current battery status of the pen for the input commodity item ID.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>Current battery status of the pen device.</returns>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "DeviceBatteryStatus", AllowConcurrentCalls = true)]
    public Task<string> GetDeviceBatteryStatusAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).BatteryStatus.ToString());
    }

    /// <summary>
    ///     Indicates if the connected device connectivity is BLE..
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>boolean value of IsBLE of pen device.</returns>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "IsBLE", AllowConcurrentCalls = true)]
    public Task<bool> GetIsBLEAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).IsBLE);
    }

    /// <summary>
    ///     Gets the tip sensitivity value.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>Pen Tip Sensitivity value stored in the pen device.</returns>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "TipSensitivity", AllowConcurrentCalls = true)]
    public Task<int> GetTipSensitivityAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).TipSensitivity);
    }

    /// <summary>
    ///     Gets Pen TipSensitivityValues stored in the pen device.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>Pen Tip Sensitivity Values stored in the pen device.</returns>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "TipSensitivityValues", AllowConcurrentCalls = true)]
    public Task<byte[]> GetTipSensitivityValuesAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).TipSensitivityValues);
    }

    /// <summary>
    ///     Gets the tilt sensitivity value.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>Pen Tilt Sensitivity value stored in the pen device.</returns>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "TiltSensitivity", AllowConcurrentCalls = true)]
    public Task<int> GetTiltSensitivityAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).TiltSensitivity);
    }

    /// <summary>
    ///     Gets the Pen TiltSensitivityValues stored in the pen device.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>Pen Tilt Sensitivity Values stored in the pen device.</returns>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "TiltSensitivityValues", AllowConcurrentCalls = true)]
    public Task<byte[]> GetTiltSensitivityValuesAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).TiltSensitivityValues);
    }

    /// <summary>
    ///     Gets the Pen Eraser Single Press switch setting value.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>Pen EraserSinglePressSetting value stored in the pen device.</returns>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "EraserSinglePressSetting", AllowConcurrentCalls = true)]
    public Task<byte[]> GetEraserSinglePressSettingAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).EraserSinglePressSetting);
    }

    /// <summary>
    ///     Gets the Pen EraserSinglePress switch setting values.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>Pen EraserSinglePress switch values stored in the pen device.</returns>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "EraserSinglePressValues", AllowConcurrentCalls = true)]
    public Task<byte[]> GetEraserSinglePressValuesAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).EraserSinglePressValues);
    }

    /// <summary>
    ///     Gets the Pen Eraser Double Press switch setting value.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>Pen EraserDoublePressSetting value stored in the pen device.</returns>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "EraserDoublePressSetting", AllowConcurrentCalls = true)]
    public Task<byte[]> GetEraserDoublePressSettingAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).EraserDoublePressSetting);
    }

    /// <summary>
    ///     Gets the Pen EraserDoublePress switch setting values.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>Pen EraserDoublePress switch values stored in the pen device.</returns>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "EraserDoublePressValues", AllowConcurrentCalls = true)]
    public Task<byte[]> GetEraserDoublePressValuesAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).EraserDoublePressValues);
    }

    /// <summary>
    ///     Gets the Pen Eraser Long Press switch setting value.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>Pen EraserLongPressSetting value stored in the pen device.</returns>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "EraserLongPressSetting", AllowConcurrentCalls = true)]
    public Task<byte[]> GetEraserLongPressSettingAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).EraserLongPressSetting);
    }

    /// <summary>
    ///     Gets the Pen EraserLongPress switch setting values.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>Pen EraserLongPress switch values stored in the pen device.</returns>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "EraserLongPressValues", AllowConcurrentCalls = true)]
    public Task<byte[]> GetEraserLongPressValuesAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).EraserLongPressValues);
    }

    /// <summary>
    ///     Gets the Pen Side Top switch setting value.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>Pen SideTopSwitchSinglePressSetting value stored in the pen device.</returns>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "SideTopSwitchSinglePressSetting", AllowConcurrentCalls = true)]
    public Task<byte[]> GetSideTopSwitchSinglePressSettingAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).SideTopSwitchSinglePressSetting);
    }

    /// <summary>
    ///     Gets the Pen Side Bottom switch setting value.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>Pen SideBottomSwitchSinglePressSetting value stored in the pen device.</returns>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "SideBottomSwitchSinglePressSetting", AllowConcurrentCalls = true)]
    public Task<byte[]> GetSideBottomSwitchSinglePressSettingAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).SideBottomSwitchSinglePressSetting);
    }

    /// <summary>
    ///     Gets the Pen Side Switch Single Press switch setting values.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>Pen Side Switch Single Press switch values stored in the pen device.</returns>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "SideSwitchSinglePressValues", AllowConcurrentCalls = true)]
    public Task<byte[]> GetSideSwitchSinglePressValuesAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).SideSwitchSinglePressValues);
    }

    /// <summary>
    ///     Gets the Pen Menu Single Press switch setting value.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>Pen MenuSinglePressSetting value stored in the pen device.</returns>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "MenuSinglePressSetting", AllowConcurrentCalls = true)]
    public Task<byte[]> GetMenuSinglePressSettingAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).MenuSinglePressSetting);
    }

    /// <summary>
    ///     Gets the Pen Menu Single Press switch setting values.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>Pen Menu Single Press switch values stored in the pen device.</returns>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "MenuSinglePressValues", AllowConcurrentCalls = true)]
    public Task<byte[]> GetMenuSinglePressValuesAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).MenuSinglePressValues);
    }

    /// <summary>
    ///     Gets the Pen Menu Center Right Click switch setting value.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>Pen MenuCenterRightClickSetting value stored in the pen device.</returns>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "MenuCenterRightClickSetting", AllowConcurrentCalls = true)]
    public Task<bool> GetMenuCenterRightClickSettingAsync(ItemId item, CancellationToken e)
    {
        // MenuCenterRightClickSetting is a bool, unlike the other button settings, which are byte
        // arrays.
        return Task.FromResult(DeviceAt(item).MenuCenterRightClickSetting);
    }

    /// <summary>
    ///     Gets the Pen LaunchableAppValues switch setting values.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>Pen LaunchableAppValues switch values stored in the pen device.</returns>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "LaunchableAppValues", AllowConcurrentCalls = true)]
    public Task<byte[]> GetLaunchableAppValuesAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).LaunchableAppValues);
    }

    /// <summary>
    ///     Gets the Start Key Capture value.
    ///     Reading this property starts the key capturing process.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>Calls the StartKeyCapture method of IPE device interface.</returns>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "StartKeyCapture", AllowConcurrentCalls = true)]
    public Task<bool> GetStartKeyCaptureAsync(ItemId item, CancellationToken e)
    {
        // Reading this value has a side effect. It starts key capture on the pen and always
        // returns true, and progress is reported later through the KeyCapture events.
        DeviceAt(item).StartKeyCapture();
        return Task.FromResult(true);
    }

    /// <summary>
    ///     Gets the Finish Key Capture value.
    ///     Reading this property finishes the key capturing process.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>Calls the FinishKeyCapture method of IPE device interface.</returns>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "FinishKeyCapture", AllowConcurrentCalls = true)]
    public Task<bool> GetFinishKeyCaptureAsync(ItemId item, CancellationToken e)
    {
        // Reading this value ends key capture. The result is always true, whatever the device
        // does.
        DeviceAt(item).FinishKeyCapture();
        return Task.FromResult(true);
    }

    /// <summary>
    ///     Gets the Key Capture data read from device BIOS.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>Key Capture data read from device BIOS.</returns>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "KeyCaptureData", AllowConcurrentCalls = true)]
    public Task<string> GetKeyCaptureDataAsync(ItemId item, CancellationToken e)
    {
        // This returns the last key-capture data the device holds. It does not start a capture.
        return Task.FromResult(DeviceAt(item).KeyCaptureData);
    }

    /// <summary>
    ///     Gets the Key Capture Progress data read from device BIOS.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>Key Capture Progress data read from device BIOS.</returns>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "KeyCaptureProgressData", AllowConcurrentCalls = true)]
    public Task<string> GetKeyCaptureProgressDataAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).KeyCaptureProgressData);
    }

    /// <summary>
    ///     Gets the Is Side Top Button Hover Click value of pen device.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>Is Side Top Button Hover Click value of pen device..</returns>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "IsSideTopButtonHoverClick", AllowConcurrentCalls = true)]
    public Task<bool> GetIsSideTopButtonHoverClickAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).IsSideTopButtonHoverClick);
    }

    /// <summary>
    ///     Gets the Is Side Bottom Button Hover Click value of pen device.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>Is Side Bottom Button Hover Click value of pen device.</returns>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "IsSideBottomButtonHoverClick", AllowConcurrentCalls = true)]
    public Task<bool> GetIsSideBottomButtonHoverClickAsync(ItemId item, CancellationToken e)
    {
        return Task.FromResult(DeviceAt(item).IsSideBottomButtonHoverClick);
    }

    /// <summary>
    /// This is reading the driver version from the physical device
    /// </summary>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "IsdDriverVersion", AllowConcurrentCalls = true)]
    public Task<string> GetIsdDriverVersionAsync(ItemId item, CancellationToken e)
    {
        // ISD versions are served only on the root item, because they belong to the physical pen
        // device, not to one logical pen.
        if (item.ToString() != PeripheralItem)
            throw new NotSupportedException($"Invalid Item: {item}");

        // This takes the first pen-type device from the whole device list, not one chosen by the
        // item. With no client or no physical pen, the result is an empty string.
        var phyDevice = _client?.DeviceManager.Devices
            .FirstOrDefault(x => x.Type == DeviceType.Pen);

        if (phyDevice is PhyPenDevice phyPenDevice)
        {
            _log.Info($"IsdDriverVersion: {phyPenDevice.IsdDriverVersion}");
            return Task.FromResult(phyPenDevice.IsdDriverVersion);
        }

        // Returning an empty string means either no client or no physical pen device was found.
        // Callers cannot tell these two cases apart.
        return Task.FromResult(string.Empty);
    }

    /// <summary>
    /// This is reading the service version from the physical device
    /// </summary>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "IsdServiceVersion", AllowConcurrentCalls = true)]
    public Task<string> GetIsdServiceVersionAsync(ItemId item, CancellationToken e)
    {
        // This follows the same root-only rule and first-pen lookup as IsdDriverVersion.
        if (item.ToString() != PeripheralItem)
            throw new NotSupportedException($"Invalid Item: {item}");

        var phyDevice = _client?.DeviceManager.Devices
            .FirstOrDefault(x => x.Type == DeviceType.Pen);

        if (phyDevice is PhyPenDevice phyPenDevice)
        {
            _log.Info($"IsdServiceVersion: {phyPenDevice.IsdServiceVersion}");
            return Task.FromResult(phyPenDevice.IsdServiceVersion);
        }

        return Task.FromResult(string.Empty);
    }

    /// <summary>
    /// Reading "Pair" starts pairing on the first physical pen device as a side effect. It returns
    /// an empty string whether or not pairing was started.
    /// </summary>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.GetValue, "Pair", AllowConcurrentCalls = true)]
    public Task<string> GetPairAsync(ItemId item, CancellationToken cancellationToken)
    {
        if (item.ToString() != PeripheralItem)
            throw new NotSupportedException($"Invalid Item: {item}");

        var phyDevice = _client?.DeviceManager.Devices
            .FirstOrDefault(x => x.Type == DeviceType.Pen);

        if (phyDevice is PhyPenDevice phyPenDevice)
        {
            // StartPairing is fire-and-forget here. Its outcome reaches subscribers only through
            // device events such as ActivePenInformationChanged.
            phyPenDevice.StartPairing();
        }

        return Task.FromResult(string.Empty);
    }

    #endregion

    #endregion

    #region Property Mutators

    /// <summary>
    ///     Sets whether to unpair the device.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <param name="newValue">To UnPair set to 'true'</param>.
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.SetValue, "UnPair")]
    public async Task SetUnPairAsync(ItemId item, bool newValue, CancellationToken e)
    {
        // The unpair request goes to the parent physical device and passes this pen's GUID as a
        // string. The newValue argument is not read, so any set triggers the unpair.
        PenDevice penDevice = DeviceAt(item);
        ((PhyPenDevice)penDevice.ParentPhysicalDevice)?.UnPair(penDevice.Id.ToString());
        // The mutators finish synchronously. Awaiting a completed task only gives them the async
        // signature the host expects.
        await Task.CompletedTask;
    }

    /// <summary>
    ///     Sets the pen Tip Sensitivity value.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <param name="newValue">Key value for TipSensitivity</param>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.SetValue, "TipSensitivity")]
    public async Task SetTipSensitivityAsync(ItemId item, int newValue, CancellationToken e)
    {
        // The value is passed to the device unchanged. Any range check is left to the device
        // property.
        DeviceAt(item).TipSensitivity = newValue;
        await Task.CompletedTask;
    }

    /// <summary>
    ///     Sets the pen Tilt Sensitivity value.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <param name="newValue">Key value for TiltSensitivity</param>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.SetValue, "TiltSensitivity")]
    public async Task SetTiltSensitivityAsync(ItemId item, int newValue, CancellationToken e)
    {
        DeviceAt(item).TiltSensitivity = newValue;
        await Task.CompletedTask;
    }

    /// <summary>
    ///     Sets the value for IsSideTopButtonHoverClick.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <param name="newValue">Key value for IsSideTopButtonHoverClick.</param>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.SetValue, "IsSideTopButtonHoverClick")]
    public async Task SetIsSideTopButtonHoverClickAsync(ItemId item, bool newValue, CancellationToken e)
    {
        DeviceAt(item).IsSideTopButtonHoverClick = newValue;
        await Task.CompletedTask;
    }

    /// <summary>
    ///     Sets the value for IsSideBottomButtonHoverClick.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <param name="newValue">Key value for IsSideBottomButtonHoverClick.</param>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.SetValue, "IsSideBottomButtonHoverClick")]
    public async Task SetIsSideBottomButtonHoverClickAsync(ItemId item, bool newValue, CancellationToken e)
    {
        DeviceAt(item).IsSideBottomButtonHoverClick = newValue;
        await Task.CompletedTask;
    }

    /// <summary>
    ///     Sets the pen SideTopSwitchSinglePressSetting value.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <param name="newValue">Key value for specified SideTopSwitchSinglePressSetting</param>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.SetValue, "SideTopSwitchSinglePressSetting")]
    public async Task SetSideTopSwitchSinglePressSettingAsync(ItemId item, byte[] newValue, CancellationToken e)
    {
        // The byte array is assigned as the caller gave it, and the device property decides how it
        // is used.
        DeviceAt(item).SideTopSwitchSinglePressSetting = newValue;
        await Task.CompletedTask;
    }

    /// <summary>
    ///     Sets the pen SideBottomSwitchSinglePressSetting value.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <param name="newValue">Key value for specified SideBottomSwitchSinglePressSetting</param>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.SetValue, "SideBottomSwitchSinglePressSetting")]
    public async Task SetSideBottomSwitchSinglePressSettingAsync(ItemId item, byte[] newValue, CancellationToken e)
    {
        DeviceAt(item).SideBottomSwitchSinglePressSetting = newValue;
        await Task.CompletedTask;
    }

    /// <summary>
    ///     Sets the pen EraserSinglePressSetting value.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <param name="newValue">Key value for EraserSinglePressSetting</param>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.SetValue, "EraserSinglePressSetting")]
    public async Task SetEraserSinglePressSettingAsync(ItemId item, byte[] newValue, CancellationToken e)
    {
        DeviceAt(item).EraserSinglePressSetting = newValue;
        await Task.CompletedTask;
    }

    /// <summary>
    ///     Sets the pen EraserDoublePressSetting value.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <param name="newValue">Key value for EraserDoublePressSetting</param>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.SetValue, "EraserDoublePressSetting")]
    public async Task SetEraserDoublePressSettingAsync(ItemId item, byte[] newValue, CancellationToken e)
    {
        DeviceAt(item).EraserDoublePressSetting = newValue;
        await Task.CompletedTask;
    }

    /// <summary>
    ///     Sets the pen EraserLongPressSetting value.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <param name="newValue">Key value for EraserLongPressSetting</param>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.SetValue, "EraserLongPressSetting")]
    public async Task SetEraserLongPressSettingAsync(ItemId item, byte[] newValue, CancellationToken e)
    {
        DeviceAt(item).EraserLongPressSetting = newValue;
        await Task.CompletedTask;
    }

    /// <summary>
    ///     Sets the pen MenuSinglePressSetting value.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <param name="newValue">Key value for MenuSinglePressSetting</param>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.SetValue, "MenuSinglePressSetting")]
    public async Task SetMenuSinglePressSettingAsync(ItemId item, byte[] newValue, CancellationToken e)
    {
        DeviceAt(item).MenuSinglePressSetting = newValue;
        await Task.CompletedTask;
    }

    /// <summary>
    ///     Sets the pen MenuCenterRightClickSetting value.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <param name="newValue">Key value for MenuCenterRightClickSetting</param>
    [CommoditySupport(typeof(IPenCommodity), CommodityOperation.SetValue, "MenuCenterRightClickSetting")]
    public async Task SetMenuCenterRightClickSettingAsync(ItemId item, bool newValue, CancellationToken e)
    {
        DeviceAt(item).MenuCenterRightClickSetting = newValue;
        await Task.CompletedTask;
    }

    #endregion

    #region Private Methods

    /// <summary>
    ///     Gets the peripheral device at the given input commodity item ID.
    /// </summary>
    /// <param name="item">Specifies the commodity item ID.</param>
    /// <returns>A valid ILogicalDevice object if found, otherwise, returns null.</returns>
    /// <exception cref="NotSupportedException"></exception>
    private PenDevice DeviceAt(ItemId item)
    {
        // This shared guard makes every per-pen operation fail with NotSupportedException while no
        // client is connected.
        if (_deviceFilterManager == null)
            throw new NotSupportedException("Client is not ready");

        // The manager resolves the item index to a device and returns it as a logical pen. Lookup
        // failures surface from the manager.
        return _deviceFilterManager.DeviceAt<PenDevice>(item);
    }

    /// <summary>
    ///     Invokes the registed handlers for the input item ID and given event name,
    ///     passing the input eventArgs to the handler methods.
    /// </summary>
    /// <typeparam name="TEventArgs">Argument class type derived from the System.EventArg class.</typeparam>
    /// <param name="item">Specifies the commodity item ID associated with the event.</param>
    /// <param name="eventName">Specifies the event name.</param>
    /// <param name="eventArgs">Data relating to the event being invoked.</param>
    private void InvokeEvent<TEventArgs>(ItemId item, string eventName, TEventArgs eventArgs)
        where TEventArgs : EventArgs
    {
        // Handlers registered for this item and event name are invoked. An event with no
        // subscribers does nothing here.
        _eventHandlers.InvokeEvent(item, eventName, eventArgs);
    }

    /// <summary>
    ///     Invokes the registered handlers for the input device and given event name,
    ///     passing the input eventArgs to the handler methods.
    /// </summary>
    /// <typeparam name="TEventArgs">Argument class type derived from the System.EventArg class.</typeparam>
    /// <param name="device">Specifies the device object associated with the event.</param>
    /// <param name="eventName">Specifies the event name.</param>
    /// <param name="eventArgs">Data relating to the event being invoked.</param>
    private void InvokeEvent<TEventArgs>(IDevice device, string eventName, TEventArgs eventArgs)
        where TEventArgs : EventArgs
    {
        // Device events that arrive while no manager exists are dropped without a log entry.
        if (_deviceFilterManager != null)
        {
            try
            {
                // The device GUID is turned back into its current list index, because subscribers
                // register on per-pen item IDs, not on GUIDs.
                InvokeEvent(
                    new PeripheralItemId(PeripheralItem, _deviceFilterManager.DeviceIndex(device.Id)).ToItemId(),
                    eventName, eventArgs);
            }
            catch (NotSupportedException e)
            {
                // A device the manager no longer knows makes DeviceIndex throw
                // NotSupportedException. The error is logged so that it does not escape into the
                // device's event thread.
                _log.Error($"Failed to invoke device event: {e.Message}");
            }
        }
    }
    #endregion
}
