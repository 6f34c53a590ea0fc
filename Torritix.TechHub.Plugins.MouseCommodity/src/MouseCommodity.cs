/*
 * Connects the mouse devices of a broker client to the plugin host's commodity interface. Device
 * properties are exposed as routed Get operations, device changes as routed Set operations, and
 * device and client notifications as events that observers can subscribe to. The constructor hooks
 * the broker's status event and connects at once if a client is already running. Connecting builds
 * a filtered device view of USB devices of the two mouse device types, wires per-device property
 * events and announces each device already present. Device events become named events that are
 * relayed through _eventHandlers to observers registered by the Add...Async methods. _client and
 * _deviceFilterManager are the shared state: both are null while disconnected, every device
 * operation goes through DeviceAt, and connect, disconnect, add and remove are serialized on
 * _lock.
 */
using Torritix.Client.Framework.Interfaces;

using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.PluginInterfaces.Commodity;
using Torritix.TechHub.Commodity.Peripheral;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Peripheral.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using PelneVio.Common.Enums;
using JalraRix.DPeM.Broker;
using Torritix.TechHub.Common.Peripheral;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Threading;

namespace Torritix.TechHub.Plugins;

/// <summary>
/// Plugin for the core mouse commodity. Implements all methods related to core mouse properties and events. Any
/// operation that is not directly supported by this plugin will be routed to other plugins that do support it.
/// </summary>
[DtpPlugin(DtpPluginId, PluginName, PluginDescription)]
public class MouseCommodity : BaseCommoditySupportPlugin
{
    /// <summary>
    /// Broker client currently in use, or null while disconnected. It is assigned and cleared only
    /// inside the _lock blocks of the connect and disconnect handlers. The keystroke operations
    /// read it with ?. so that they do nothing or return default values when it is null.
    /// </summary>
    private IClient? _client;

    /// <summary>
    /// Plugin identifier passed to the DtpPlugin attribute on the class, together with the name and
    /// description below.
    /// </summary>
    private const string DtpPluginId = "{a93dd192-c426-4a6d-b10b-b38b3453085f}";
    private const string PluginName = "Torritix Mouse Peripheral Commodity";
    /// <summary>
    /// Log tag passed to the base constructor; the _log used throughout this class is the base
    /// class logger.
    /// </summary>
    private const string LogId = "MouseCmmdty";
    private const string PluginDescription = "Handle Mouse commodities core properties and events.";

    /// <summary>
    /// Item id string of the aggregate peripheral item. Connected, Disconnected and service-status
    /// events are raised on this item, and GetDeviceItems accepts only this item. Per-device item
    /// ids are built from it plus a device index in the IDevice overload of InvokeEvent.
    /// </summary>
    private readonly string PeripheralItem = "TorritixPeripheral.Mouse";
    /// <summary>
    /// Registry of observer callbacks keyed by item and event name. The Add methods insert into it,
    /// the Remove methods delete from it by subscription id, and the InvokeEvent helpers dispatch
    /// through it.
    /// </summary>
    private readonly EventHandlerIndex _eventHandlers;
    /// <summary>
    /// Filtered view of the client's device manager. A null value means no client is connected:
    /// DeviceAt, GetIOPeripheralList and SupportCheckerAsync treat it as the not-ready signal, and
    /// the peripheral handlers skip their work.
    /// </summary>
    private DeviceFilterManager? _deviceFilterManager;
    /// <summary>
    /// Guards the swap of _client and _deviceFilterManager and the peripheral add and remove
    /// handlers. C# lock is reentrant on the same thread. That matters because OnClientConnected
    /// calls OnClientDisconnected and OnPeripheralAdded while it already holds this lock.
    /// </summary>
    private object _lock;

    /// <summary>
    /// Constructs a new instance of the plugin.
    /// </summary>
    public MouseCommodity(IAgent agent) : base(LogId)
    {
        // Created first because every later step in the constructor can reach OnClientConnected,
        // which locks on this object.
        _lock = new object();
        // _eventHandlers is readonly, so it can only be assigned here. It shares the base class
        // logger.
        _eventHandlers = new(_log);

        // DPeM client is required for this commodity. Set up a callback for when a connection is established so we can
        // respond to device events from the DPeM. If a connection is already established, immediately invoke the
        // callback.
        JalraRix.DPeM.Broker.Client.StatusEvent += Client_StatusEvent;

        // A non-null result is connected immediately. A null result leaves the plugin disconnected
        // until the StatusEvent handler reports a connection. Because the handler is attached
        // first, a client reported through both paths only causes a second OnClientConnected,
        // which tears down the first setup before rebuilding it.
        IClient? activeClient = JalraRix.DPeM.Broker.Client.StartImpersonator();
        if (activeClient is not null)
        {
            OnClientConnected(activeClient);
        }
    }

    // Handle connections to the DPeM Client. Clients connect after this commodity is instantiated.
    private void Client_StatusEvent(ClientStatus status, IClient? client)
    {
        // If client is connected and it is not null we will invoke disconnected as safety measure to remove peripherals
        // and refresh client and device watchers.
        if (status == ClientStatus.Connected && client is not null)
        {
            // Connected with a non-null client rebuilds the whole setup; OnClientConnected
            // releases any previous client itself.
            OnClientConnected(client);
        }
        else
        {
            // Every other status, and Connected with a null client, counts as a disconnect:
            // per-device Disconnected events are sent and the filter manager is dropped. When the
            // plugin is already disconnected this only logs, because both null checks inside fail.
            OnClientDisconnected();
        }

        // Raised after the connect or disconnect work is done, for every status including repeats,
        // and only on the aggregate item. Observers receive the enum member's name as text.
        InvokeEvent(new ItemId(PeripheralItem), "PeripheralServiceStatusChanged",
             new PeripheralServiceStatusChangedArgs(status.ToString()));
    }

    // This method is called when a client connects to the DPeM. If an active DeviceManager instance already existed,
    // those resources are disposed.
    private void OnClientConnected(IClient client)
    {
        _log.Info("Client is connected.");

        // The DPeM client is required for this commodity to function.
        lock (_lock)
        {
            // A replaced client and filter manager are released first, so their handlers no
            // longer call into this plugin.
            if (_client is not null || _deviceFilterManager is not null)
            {
                // Tears down the previous client and filter manager inside the same lock. This
                // sends Disconnected for each device the old filter manager still lists, before
                // the new objects replace the old ones.
                OnClientDisconnected();
            }

            _client = client;
            // The keystroke notifications are client-wide, not per device. Their handlers
            // broadcast to every enumerated item through the string-only InvokeEvent overload.
            _client.RawInputManager.IsRecordingInProgressChanged += OnKeystrokeRecordingStateChanged;
            _client.RawInputManager.DisplayDataChanged += OnKeystrokeDisplayDataChanged;
            // Restricts the client's device manager to USB devices of the two mouse device types.
            // Everything this plugin lists, looks up or indexes goes through this object.
            _deviceFilterManager = new(_log,
                                _client.DeviceManager,
                                DeviceInterfaceType.USB,
                                [DeviceType.MiceAsGamepad, DeviceType.Mouse]);

            // Subscribe to the event handlers we need.
            _deviceFilterManager.PeripheralAdded += OnPeripheralAdded;
            // Both handlers are attached before existing devices are enumerated, so a device that
            // appears after the enumeration is still reported through PeripheralAdded.
            _deviceFilterManager.PeripheralRemoved += OnPeripheralRemoved;

            // Now that our event handler has been added, start event handling. We call the event handler
            // directly for each device.
            foreach (IDevice device in GetThisPeripheralList())
            {
                // Devices already present are replayed here through the same handler. Each one
                // gets its property listeners and a Connected event, just as a newly attached
                // device would.
                OnPeripheralAdded(device);
            }
        }
    }

    // This method is called when the active connection to the DPeM is lost. Resources are cleaned up at this point.
    private void OnClientDisconnected()
    {
        _log.Info("Client is disconnected.");

        lock (_lock)
        {
            if (_client is not null)
            {
                // Handlers are detached before the reference is cleared. A replaced client
                // therefore no longer calls into this plugin through the keystroke events.
                _client.RawInputManager.IsRecordingInProgressChanged -= OnKeystrokeRecordingStateChanged;
                _client.RawInputManager.DisplayDataChanged -= OnKeystrokeDisplayDataChanged;
                _client = null;
            }

            // Disconnection occurred, send disconnected events, cleanup peripheral event watchers and device manager.
            if (_deviceFilterManager is not null)
            {
                 // The add and remove handlers are detached before the loop below, so no further
                 // peripheral events reach this plugin through them while the Disconnected events
                 // are being sent.
                 _deviceFilterManager.PeripheralAdded -= OnPeripheralAdded;
                 _deviceFilterManager.PeripheralRemoved -= OnPeripheralRemoved;

                // Sends Disconnected for each device still listed. GetThisPeripheralList throws
                // while _deviceFilterManager is null, and OnPeripheralRemoved does nothing in that
                // state, so the field must stay set until this loop finishes.
                foreach (IDevice device in GetThisPeripheralList())
                {
                    OnPeripheralRemoved(device.Id);
                }

                // From here until the next connection, DeviceAt and the listing helpers throw
                // NotSupportedException and SupportCheckerAsync reports false.
                _deviceFilterManager = null;
            }
        }
    }

    # region device-related event handlers

    /// <summary>
    /// Called by the filter manager for new devices, and directly by OnClientConnected for devices
    /// already present. A call that arrives after a disconnect finds _deviceFilterManager null and
    /// is ignored.
    /// </summary>
    private void OnPeripheralAdded(IDevice device)
    {
        lock (_lock)
        {
            if (_deviceFilterManager is not null)
            {
                // Add plugin specific event handlers.
                AddPeripheralListeners(device);

                // Connected is raised on the aggregate item, not on a per-device item, with the
                // device's Guid as its text payload.
                InvokeEvent(new ItemId(PeripheralItem), "Connected", new ConnectedArgs(device.Id.ToString()));
            }
        }
    }

    /// <summary>
    /// Takes only the Guid, so no device object is needed. The Disconnected event on the aggregate
    /// item carries that Guid as text. As with OnPeripheralAdded, nothing is sent once
    /// _deviceFilterManager is null.
    /// </summary>
    private void OnPeripheralRemoved(Guid guid)
    {
        lock (_lock)
        {
            if (_deviceFilterManager is not null)
            {
                // Send Disconnected event.
                InvokeEvent(new ItemId(PeripheralItem), "Disconnected", new DisconnectedArgs(guid.ToString()));
            }
        }
    }

    /// <summary>
    /// Attaches per-device handlers. The firmware subscription is made for every device passed in,
    /// including unsupported devices of another attached type. The property subscriptions below are
    /// made only for devices that pass the type check and implement ILogicalDevice3.
    /// </summary>
    private void AddPeripheralListeners(IDevice device)
    {
        // Device-level event subscriptions.
        device.FirmwareVersionChanged += (uint version) => {
            // The lambda captures the device so that the handler can resolve its per-device item
            // id and read its current firmware version.
            OnFirmwareVersionChanged(device, version);
        };  // firmwareVersion

        // Logical device property changes.
        if (device is ILogicalDeviceNotSupported logicalDeviceNotSupported &&
            logicalDeviceNotSupported.AttachedDeviceType != NotSupportedAttachedDeviceType.Mouse)
        {
            // Reached for devices that implement ILogicalDeviceNotSupported with an attached type
            // other than Mouse. This is the same condition GetIOPeripheralList uses to leave a
            // device out of the list.
            _log.Info("Unsupported device type detected: not this type");
            return;
        }

        // ILogicalDevice3 carries all the mouse property events. A device that does not implement
        // it gets no property listeners here, so through this plugin it raises only
        // FirmwareVersionChanged.
        if (device is ILogicalDevice3 logicalDevice3)
        {
            logicalDevice3.BatteryLevelChanged += OnBatteryLevelChanged; // batteryLevel
            logicalDevice3.BatteryStatusChanged += OnBatteryStatusChanged; // batteryStatus
            logicalDevice3.InstanceNumberChanged += OnInstanceNumberChanged;     // instanceNumber
            logicalDevice3.PairedHostNameChanged += OnPairedHostNameChanged; // pairedHostNames
            logicalDevice3.MousePrimaryButtonChanged += OnMousePrimaryButtonChanged;     // mousePrimaryButton
            logicalDevice3.TouchScrollSensitivityLevelChanged += OnTouchScrollSensitivityLevelChanged;     // touchScrollSensitivityLevel
            logicalDevice3.DpiLevelChanged += OnDpiLevelChanged;     // dpiLevel
            logicalDevice3.DPIValueChanged += OnDPIValueChanged;     // dpiValue
            logicalDevice3.DpiMinChanged += OnDpiMinChanged;     // dpiMin
            logicalDevice3.DpiMaxChanged += OnDpiMaxChanged;     // dpiMax
            logicalDevice3.DpiDeltaChanged += OnDpiDeltaChanged;     // dpiDelta
            logicalDevice3.IsDPILevelSupportedChanged += OnIsDPILevelSupportedChanged;     // isDPILevelSupported
            logicalDevice3.IsDPIValueSupportedChanged += OnIsDPIValueSupportedChanged;     // isDPIValueSupported
            logicalDevice3.IsDPILevelChangePendingChanged += OnIsDPILevelChangePendingChanged; // isDPILevelChangePending
            logicalDevice3.IsDPIValueChangePendingChanged += OnIsDPIValueChangePendingChanged; // isDPIValueChangePending
            logicalDevice3.ReportRateChanged += OnReportRateChanged;  // reportRate
            logicalDevice3.ReportRateValuesChanged += OnReportRateValuesChanged;
            logicalDevice3.IsReportRateSupportedChanged += OnIsReportRateSupportedChanged; // isReportRateSupported
            logicalDevice3.IsReportRateChangePendingChanged += OnIsReportRateChangePendingChanged; // isReportRateChangePending
        }
    }

    /// <summary>
    /// Each per-device handler below follows one pattern: it wraps the value in its args type with
    /// the device id as text, then passes the device to the IDevice InvokeEvent overload, which
    /// maps it to its per-device item. Here the version is read from device.FirmwareVersion as at
    /// least four uppercase hex digits, so 0x012C becomes 012C. GetFirmwareVersionAsync returns a
    /// dotted form instead.
    /// </summary>
    private void OnFirmwareVersionChanged(IDevice device, uint newFirmwareVersion)
    {
        InvokeEvent(device, "FirmwareVersionChanged", new FirmwareVersionChangedArgs(
            device.Id.ToString(), device.FirmwareVersion.ToString("X4")));
    }

    private void OnBatteryStatusChanged( ILogicalDevice device, BatteryStatus newBatteryStatus)
    {
            // The BatteryStatus enum value is passed as is, whereas the DeviceBatteryStatus getter
            // returns its name as a string.
            InvokeEvent(device, "BatteryStatusChanged", new BatteryStatusChangedArgs(
            device.Id.ToString(), newBatteryStatus));
    }

    private void OnBatteryLevelChanged( ILogicalDevice device, int newBatteryLevel)
    {
        // The battery level is forwarded unchanged, with no range check here.
        InvokeEvent(device, "BatteryLevelChanged", new BatteryLevelChangedArgs(device.Id.ToString(), newBatteryLevel));
    }

    private void OnInstanceNumberChanged(ILogicalDevice3 device, int newInstanceNumber)
    {
        InvokeEvent(device, "InstanceNumberChanged", new InstanceNumberChangedArgs(device.Id.ToString(), newInstanceNumber));
    }

    private void OnPairedHostNameChanged(ILogicalDevice3 device, int index, string newHostName)
    {
        // Carries the slot index together with the host name, so observers can tell which paired
        // host slot changed.
        InvokeEvent(device, "PairedHostNameChanged", new PairedHostNameChangedArgs(device.Id.ToString(), index, newHostName));
    }

    private void OnReportRateValuesChanged(ILogicalDevice3 device, string[] newReportRateValues)
    {
        // The whole array of allowed rates is forwarded, in the same shape the ReportRateValues
        // getter returns.
        InvokeEvent(device, "ReportRateValuesChanged", new ReportRateValuesChangedArgs(device.Id.ToString(), newReportRateValues));
    }

    private void OnIsReportRateChangePendingChanged(ILogicalDevice3 device, bool newIsReportRateChangePending)
    {
        InvokeEvent(device, "IsReportRateChangePendingChanged", new IsReportRateChangePendingChangedArgs(device.Id.ToString(), newIsReportRateChangePending));
    }

    private void OnReportRateChanged(ILogicalDevice3 device, int newReportRate)
    {
        InvokeEvent(device, "ReportRateChanged", new ReportRateChangedArgs(device.Id.ToString(), newReportRate));
    }

    private void OnIsReportRateSupportedChanged(ILogicalDevice3 device, bool newIsReportRateSupported)
    {
        InvokeEvent(device, "IsReportRateSupportedChanged", new IsReportRateSupportedChangedArgs(device.Id.ToString(), newIsReportRateSupported));
    }

    private void OnIsDPIValueChangePendingChanged(ILogicalDevice3 device, bool newIsDPIValueChangePending)
    {
            InvokeEvent(device, "IsDPIValueChangePendingChanged", new IsDPIValueChangePendingChangedArgs(device.Id.ToString(), newIsDPIValueChangePending));
    }

    private void OnIsDPILevelChangePendingChanged(ILogicalDevice3 device, bool newIsDPILevelChangePending)
    {
            InvokeEvent(device, "IsDPILevelChangePendingChanged", new IsDPILevelChangePendingChangedArgs(device.Id.ToString(), newIsDPILevelChangePending));
    }

    private void OnIsDPIValueSupportedChanged(ILogicalDevice3 device, bool newIsDPIValueSupported)
    {
            InvokeEvent(device, "IsDPIValueSupportedChanged", new IsDPIValueSupportedChangedArgs(device.Id.ToString(), newIsDPIValueSupported));
    }

    private void OnDpiDeltaChanged(ILogicalDevice3 device, int newDpiDelta)
    {
        InvokeEvent(device, "DpiDeltaChanged", new DpiDeltaChangedArgs(device.Id.ToString(), newDpiDelta));
    }

    private void OnDpiMaxChanged(ILogicalDevice3 device, int newDpiMax)
    {
        InvokeEvent(device, "DpiMaxChanged", new DpiMaxChangedArgs(device.Id.ToString(), newDpiMax));
    }

    private void OnDpiMinChanged(ILogicalDevice3 device, int newDpiMin)
    {
        InvokeEvent(device, "DpiMinChanged", new DpiMinChangedArgs(device.Id.ToString(), newDpiMin));
    }

        private void OnIsDPILevelSupportedChanged(ILogicalDevice3 device, bool newIsDPILevelSupported)
    {
            InvokeEvent(device, "IsDPILevelSupportedChanged", new IsDPILevelSupportedChangedArgs(device.Id.ToString(), newIsDPILevelSupported));
    }

    private void OnTouchScrollSensitivityLevelChanged(ILogicalDevice3 device, int newTouchScrollSensitivityLevel)
    {
        InvokeEvent(device, "TouchScrollSensitivityLevelChanged", new TouchScrollSensitivityLevelChangedArgs(device.Id.ToString(), newTouchScrollSensitivityLevel));
    }

    private void OnDPIValueChanged(ILogicalDevice3 device, int newDPIValue)
    {
        InvokeEvent(device, "DPIValueChanged", new DPIValueChangedArgs(device.Id.ToString(), newDPIValue));
    }

    private void OnDpiLevelChanged(ILogicalDevice2 device, int newDpiLevel)
    {
        // Raised under the name DPILevelChanged, spelled with capital DPI to match
        // AddDPILevelChangedEventAsync, while the handler and the device event spell it DpiLevel.
        InvokeEvent(device, "DPILevelChanged", new DPILevelChangedArgs(device.Id.ToString(), newDpiLevel));
    }

    private void OnMousePrimaryButtonChanged(ILogicalDevice3 device, MouseButton newPrimaryButton)
    {
    }

    private void OnKeystrokeRecordingStateChanged(bool isRecording)
    {
        // This is a client-wide event, so it is broadcast to every item that ItemEnumerator
        // returns. That enumeration throws NotSupportedException once the filter manager has been
        // cleared.
        InvokeEvent("KeystrokeRecordingStateChanged", new KeystrokeRecordingStateChangedArgs(isRecording));
    }

    private void OnKeystrokeDisplayDataChanged(string displayData)
    {
        // Uses the same broadcast path as the recording state, and the display text is passed
        // unchanged.
        InvokeEvent("KeystrokeDisplayDataChanged", new KeystrokeDisplayDataChangedArgs(displayData));
    }

    # endregion

    # region event subscriber methods

    // Any time the plugin supports a non-device related event, there is no need for any extra operations.
    // Referencing the event name (built into the plugin DTPI) is required.
    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventSubscription, "Connected")]
    public Task<CommodityEventSubscriptionId> AddConnectedAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken ct)
        => _eventHandlers.AddEventAsync(item, "Connected", (s, o) => observer.OnNext(o));

    // Any time the plugin supports a non-device related event, there is no need for any extra operations.
    // Referencing the event name (built into the plugin DTPI) is required.
    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventSubscription, "Disconnected")]
    public Task<CommodityEventSubscriptionId> AddDisconnectedAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken ct)
        => _eventHandlers.AddEventAsync(item, "Disconnected", (s, o) => observer.OnNext(o));

    // Any time the plugin supports a non-device related event, there is no need for any extra operations.
    // Referencing the event name (built into the plugin DTPI) is required.
    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventSubscription, "PeripheralServiceStatusChanged")]
    public Task<CommodityEventSubscriptionId> AddPeripheralServiceStatusChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken ct)
        => _eventHandlers.AddEventAsync(item, "PeripheralServiceStatusChanged", (s, o) => observer.OnNext(o));

    #region device profile change event subscribers

    // Any time the plugin supports a property change event, the plugin is required to indicate support in the DTPI, and
    // route the operation here. This method has the same signature as the core plugin. Referencing the event name
    // (built into the plugin DTPI) is required. Any time new DTPIs are released with new support, the plugin will need
    // an update with that support.
    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventSubscription, "FirmwareVersionChanged")]
    public Task<CommodityEventSubscriptionId> AddFirmwareVersionChangedEventAsync(ItemId item,
                                                                                  IObserver<EventArgs> observer,
                                                                                  CancellationToken ct)
        => _eventHandlers.AddEventAsync(item, "FirmwareVersionChanged", (s, o) => observer.OnNext(o));

    #endregion Device profile change event subscribers
    # region core mouse event subscribers

    /// <summary>
    /// Each subscriber registers the observer with _eventHandlers under the item and an event name.
    /// That name must equal, character for character, the name passed to InvokeEvent. Only the
    /// event args are forwarded to OnNext; the sender is dropped. The member name in the attribute
    /// is what routes the host's request to this method.
    /// </summary>
    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventSubscription, "BatteryLevelChanged")]
    public Task<CommodityEventSubscriptionId> AddBatteryLevelChangedEventAsync(ItemId item,
                                                                               IObserver<EventArgs> observer,
                                                                               CancellationToken ct)
        => _eventHandlers.AddEventAsync(item, "BatteryLevelChanged", (s, o) => observer.OnNext(o));

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventSubscription, "BatteryStatusChanged")]
    public Task<CommodityEventSubscriptionId> AddBatteryStatusChangedEventAsync(ItemId item,
                                                                                    IObserver<EventArgs> observer,
                                                                                    CancellationToken ct)
        => _eventHandlers.AddEventAsync(item, "BatteryStatusChanged", (s, o) => observer.OnNext(o));

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventSubscription, "PairedHostNameChanged")]
    public Task<CommodityEventSubscriptionId> AddPairedHostNameChangedEventAsync(ItemId item,
                                                                                 IObserver<EventArgs> observer,
                                                                                 CancellationToken ct)
        => _eventHandlers.AddEventAsync(item, "PairedHostNameChanged", (s, o) => observer.OnNext(o));

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventSubscription, "InstanceNumberChanged")]
    public Task<CommodityEventSubscriptionId> AddInstanceNumberChangedEventAsync(ItemId item,
                                                                                     IObserver<EventArgs> observer,
                                                                                     CancellationToken ct)
        => _eventHandlers.AddEventAsync(item, "InstanceNumberChanged", (s, o) => observer.OnNext(o));

    /// <summary>
    /// The Add methods for the supported and pending flags follow the same pattern. Each receives
    /// events raised by the handler of the same name, sent on the per-device item of the changed
    /// device.
    /// </summary>
    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventSubscription, "IsDPILevelSupportedChanged")]
    public Task<CommodityEventSubscriptionId> AddIsDPILevelSupportedChangedEventAsync(ItemId item,
                                                                                      IObserver<EventArgs> observer,
                                                                                      CancellationToken ct)
        => _eventHandlers.AddEventAsync(item, "IsDPILevelSupportedChanged", (s, o) => observer.OnNext(o));

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventSubscription, "IsDPIValueSupportedChanged")]
    public Task<CommodityEventSubscriptionId> AddIsDPIValueSupportedChangedEventAsync(ItemId item,
                                                                                      IObserver<EventArgs> observer,
                                                                                      CancellationToken ct)
        => _eventHandlers.AddEventAsync(item, "IsDPIValueSupportedChanged", (s, o) => observer.OnNext(o));

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventSubscription, "DPIValueChanged")]
    public Task<CommodityEventSubscriptionId> AddDPIValueChangedEventAsync(ItemId item,
                                                                           IObserver<EventArgs> observer,
                                                                           CancellationToken ct)
        => _eventHandlers.AddEventAsync(item, "DPIValueChanged", (s, o) => observer.OnNext(o));

    /// <summary>
    /// Receives events raised by OnDpiLevelChanged, which uses this exact DPILevelChanged spelling.
    /// </summary>
    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventSubscription, "DPILevelChanged")]
    public Task<CommodityEventSubscriptionId> AddDPILevelChangedEventAsync(ItemId item,
                                                                           IObserver<EventArgs> observer,
                                                                           CancellationToken ct)
        => _eventHandlers.AddEventAsync(item, "DPILevelChanged", (s, o) => observer.OnNext(o));

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventSubscription, "DpiDeltaChanged")]
    public Task<CommodityEventSubscriptionId> AddDpiDeltaChangedEventAsync(ItemId item,
                                                                                IObserver<EventArgs> observer,
                                                                                CancellationToken ct)
        => _eventHandlers.AddEventAsync(item, "DpiDeltaChanged", (s, o) => observer.OnNext(o));

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventSubscription, "DpiMaxChanged")]
    public Task<CommodityEventSubscriptionId> AddDpiMaxChangedEventAsync(ItemId item,
                                                                                IObserver<EventArgs> observer,
                                                                                CancellationToken ct)
        => _eventHandlers.AddEventAsync(item, "DpiMaxChanged", (s, o) => observer.OnNext(o));

        [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventSubscription, "DpiMinChanged")]
    public Task<CommodityEventSubscriptionId> AddDpiMinChangedEventAsync(ItemId item,
                                                                                IObserver<EventArgs> observer,
                                                                                CancellationToken ct)
        => _eventHandlers.AddEventAsync(item, "DpiMinChanged", (s, o) => observer.OnNext(o));

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventSubscription, "IsDPILevelChangePendingChanged")]
    public Task<CommodityEventSubscriptionId> AddIsDPILevelChangePendingChangedEventAsync(ItemId item,
                                                                                          IObserver<EventArgs> observer,
                                                                                          CancellationToken ct)
        => _eventHandlers.AddEventAsync(item, "IsDPILevelChangePendingChanged", (s, o) => observer.OnNext(o));

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventSubscription, "IsDPIValueChangePendingChanged")]
    public Task<CommodityEventSubscriptionId> AddIsDPIValueChangePendingChangedEventAsync(ItemId item,
                                                                                          IObserver<EventArgs> observer,
                                                                                          CancellationToken ct)
        => _eventHandlers.AddEventAsync(item, "IsDPIValueChangePendingChanged", (s, o) => observer.OnNext(o));

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventSubscription, "TouchScrollSensitivityLevelChanged")]
    public Task<CommodityEventSubscriptionId> AddTouchScrollSensitivityLevelChangedEventAsync(ItemId item,
                                                                                               IObserver<EventArgs> observer,
                                                                                               CancellationToken ct)
        => _eventHandlers.AddEventAsync(item, "TouchScrollSensitivityLevelChanged", (s, o) => observer.OnNext(o));

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventSubscription, "IsReportRateSupportedChanged")]
    public Task<CommodityEventSubscriptionId> AddIsReportRateSupportedChangedEventAsync(ItemId item,
                                                                                           IObserver<EventArgs> observer,
                                                                                           CancellationToken ct)
        => _eventHandlers.AddEventAsync(item, "IsReportRateSupportedChanged", (s, o) => observer.OnNext(o));

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventSubscription, "ReportRateChanged")]
    public Task<CommodityEventSubscriptionId> AddReportRateChangedEventAsync(ItemId item,
                                                                             IObserver<EventArgs> observer,
                                                                             CancellationToken ct)
        => _eventHandlers.AddEventAsync(item, "ReportRateChanged", (s, o) => observer.OnNext(o));

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventSubscription, "ReportRateValuesChanged")]
    public Task<CommodityEventSubscriptionId> AddReportRateValuesChangedEventAsync(ItemId item,
                                                                                   IObserver<EventArgs> observer,
                                                                                   CancellationToken ct)
        => _eventHandlers.AddEventAsync(item, "ReportRateValuesChanged", (s, o) => observer.OnNext(o));

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventSubscription, "IsReportRateChangePendingChanged")]
    public Task<CommodityEventSubscriptionId> AddIsReportRateChangePendingChangedEventAsync(ItemId item,
                                                                                     IObserver<EventArgs> observer,
                                                                                     CancellationToken ct)
        => _eventHandlers.AddEventAsync(item, "IsReportRateChangePendingChanged", (s, o) => observer.OnNext(o));

    /// <summary>
    /// The routed name KeystrokeRecordingStateChanged differs from this method's name. It is the
    /// string that OnKeystrokeRecordingStateChanged raises, broadcast to every enumerated item.
    /// </summary>
    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventSubscription, "KeystrokeRecordingStateChanged")]
    public Task<CommodityEventSubscriptionId> AddIsKeystrokeRecordingInProgressChangedEventAsync(ItemId item,
                                                                                                 IObserver<EventArgs> observer,
                                                                                                 CancellationToken ct)
        => _eventHandlers.AddEventAsync(item, "KeystrokeRecordingStateChanged", (s, o) => observer.OnNext(o));

    /// <summary>
    /// Receives the broadcast that OnKeystrokeDisplayDataChanged sends for each enumerated item.
    /// </summary>
    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventSubscription, "KeystrokeDisplayDataChanged")]
    public Task<CommodityEventSubscriptionId> AddKeystrokeDisplayDataChangedEventAsync(ItemId item,
                                                                                       IObserver<EventArgs> observer,
                                                                                       CancellationToken ct)
        => _eventHandlers.AddEventAsync(item, "KeystrokeDisplayDataChanged", (s, o) => observer.OnNext(o));

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventSubscription, "ActiveAppProfileChanged")]
    public Task<CommodityEventSubscriptionId> AddActiveAppProfileChangedEventAsync(ItemId item,
                                                                                   IObserver<EventArgs> observer,
                                                                                   CancellationToken ct)
        => _eventHandlers.AddEventAsync(item, "ActiveAppProfileChanged", (s, o) => observer.OnNext(o));

    #endregion core mouse event subscribers

    #endregion event subscriber methods

    #region event un-subscribers

    // Any time the plugin supports a non-device related event, there is no need for any extra operations.
    // Referencing the event name (built into the plugin DTPI) is required.
    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventUnsubscription, "Connected")]
    public Task RemoveConnectedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken ct)
        => _eventHandlers.RemoveEventAsync(subscription);

    // Any time the plugin supports a non-device related event, there is no need for any extra operations.
    // Referencing the event name (built into the plugin DTPI) is required.
    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventUnsubscription, "Disconnected")]
    public Task RemoveDisconnectedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken ct)
        => _eventHandlers.RemoveEventAsync(subscription);

    // Any time the plugin supports a non-device related event, there is no need for any extra operations.
    // Referencing the event name (built into the plugin DTPI) is required.
    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventUnsubscription, "PeripheralServiceStatusChanged")]
    public Task RemovePeripheralServiceStatusChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken ct)
        => _eventHandlers.RemoveEventAsync(subscription);

    // Any time the plugin supports a change event, the plugin is required to indicate support in the DTPI, and route
    // the operation here. This method has the same signature as the core plugin. Referencing the event name (built
    // into the plugin DTPI) is required. Any time new DTPIs are released with new support, the plugin will need an
    // update with that support.
    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventUnsubscription, "FirmwareVersionChanged")]
    public Task RemoveFirmwareVersionChangedEventAsync(CommodityEventSubscriptionId subscription,
                                                                                         CancellationToken ct)
        => _eventHandlers.RemoveEventAsync(subscription);

    #region core mouse event unsubscribers

    /// <summary>
    /// Every unsubscriber removes by subscription id alone, so the event name in the attribute only
    /// routes the call. Since all of them make the same call, an id removes the same registration
    /// whichever of these methods receives it.
    /// </summary>
    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventUnsubscription, "BatteryLevelChanged")]
    public Task RemoveBatteryLevelChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken ct)
        => _eventHandlers.RemoveEventAsync(subscription);

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventUnsubscription, "BatteryStatusChanged")]
    public Task RemoveBatteryStatusChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken ct)
        => _eventHandlers.RemoveEventAsync(subscription);

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventUnsubscription, "PairedHostNameChanged")]
    public Task RemovePairedHostNameChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken ct)
        => _eventHandlers.RemoveEventAsync(subscription);

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventUnsubscription, "InstanceNumberChanged")]
    public Task RemoveInstanceNumberChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken ct)
        => _eventHandlers.RemoveEventAsync(subscription);

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventUnsubscription, "IsDPILevelSupportedChanged")]
    public Task RemoveIsDPILevelSupportedChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken ct)
        => _eventHandlers.RemoveEventAsync(subscription);

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventUnsubscription, "IsDPIValueSupportedChanged")]
    public Task RemoveIsDPIValueSupportedChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken ct)
        => _eventHandlers.RemoveEventAsync(subscription);

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventUnsubscription, "DPIValueChanged")]
    public Task RemoveDPIValueChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken ct)
        => _eventHandlers.RemoveEventAsync(subscription);

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventUnsubscription, "DPILevelChanged")]
    public Task RemoveDPILevelChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken ct)
        => _eventHandlers.RemoveEventAsync(subscription);

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventUnsubscription, "DpiDeltaChanged")]
    public Task RemoveDpiDeltaChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken ct)
        => _eventHandlers.RemoveEventAsync(subscription);

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventUnsubscription, "DpiMaxChanged")]
    public Task RemoveDpiMaxChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken ct)
        => _eventHandlers.RemoveEventAsync(subscription);

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventUnsubscription, "DpiMinChanged")]
    public Task RemoveDpiMinChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken ct)
        => _eventHandlers.RemoveEventAsync(subscription);

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventUnsubscription, "IsDPILevelChangePendingChanged")]
    public Task RemoveIsDPILevelChangePendingChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken ct)
        => _eventHandlers.RemoveEventAsync(subscription);

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventUnsubscription, "IsDPIValueChangePendingChanged")]
    public Task RemoveIsDPIValueChangePendingChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken ct)
        => _eventHandlers.RemoveEventAsync(subscription);

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventUnsubscription, "TouchScrollSensitivityLevelChanged")]
    public Task RemoveTouchScrollSensitivityLevelChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken ct)
        => _eventHandlers.RemoveEventAsync(subscription);

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventUnsubscription, "IsReportRateSupportedChanged")]
    public Task RemoveIsReportRateSupportedChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken ct)
        => _eventHandlers.RemoveEventAsync(subscription);

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventUnsubscription, "ReportRateChanged")]
    public Task RemoveReportRateChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken ct)
        => _eventHandlers.RemoveEventAsync(subscription);

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventUnsubscription, "ReportRateValuesChanged")]
    public Task RemoveReportRateValuesChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken ct)
        => _eventHandlers.RemoveEventAsync(subscription);

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventUnsubscription, "IsReportRateChangePendingChanged")]
    public Task RemoveIsReportRateChangePendingChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken ct)
        => _eventHandlers.RemoveEventAsync(subscription);

    /// <summary>
    /// Routed under KeystrokeRecordingStateChanged to match the subscriber above, not under this
    /// method's name.
    /// </summary>
    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventUnsubscription, "KeystrokeRecordingStateChanged")]
    public Task RemoveIsKeystrokeRecordingInProgressChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken ct)
        => _eventHandlers.RemoveEventAsync(subscription);

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventUnsubscription, "KeystrokeDisplayDataChanged")]
    public Task RemoveKeystrokeDisplayDataChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken ct)
        => _eventHandlers.RemoveEventAsync(subscription);

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.EventUnsubscription, "ActiveAppProfileChanged")]
    public Task RemoveActiveAppProfileChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken ct)
        => _eventHandlers.RemoveEventAsync(subscription);

    #endregion core mouse event unsubscribers

    #endregion event un-subscriber methods

    #region commodity support methods

    // This must be implemented by each plugin, and set to allow concurrent calls. As an enumerator, this has a special
    // signature, and will not be routed like the other operations.
    [ItemEnumerator(typeof(IMouseCommodity), AllowConcurrentCalls = true)]
    public Task<IEnumerable<ItemId>> ItemEnumeratorAsync(CancellationToken ct)
        => Task.FromResult(ItemEnumerator());

    // As an enumerator, the signature is special and doesn't use the regular routing path.
    private IEnumerable<ItemId> ItemEnumerator()
    {
        // Builds the item list from the current filtered devices through PeripheralListFormatter.
        // It is used by the host enumerator, the support checker and the broadcast InvokeEvent. It
        // throws NotSupportedException while no client is connected.
        return new PeripheralListFormatter(PeripheralItem, GetThisPeripheralList()).GetItemIdList();
    }

    // Any time an operation needs to check support in realtime, implement a method with this signature. This must be
    // added as an attribute to the plugin, and must allow concurrent calls.
    [OperationSupportChecker(typeof(IMouseCommodity), AllowConcurrentCalls = true)]
    public ValueTask<bool> SupportCheckerAsync(ItemId item, string memberName, CommodityOperation operation,
                                                                                CancellationToken ct)
    {
        // Before a connection there are no items, so every operation is reported unsupported
        // instead of letting the listing helper throw.
        if (_deviceFilterManager is null)
        {
            _log.Error("Client is not ready");
            return ValueTask.FromResult<bool>(false);
        }

        // Support is decided per item, not per member: any operation on an item in the current
        // list is reported as supported. memberName and operation are not consulted here.
        return ValueTask.FromResult(
            new PeripheralListFormatter(PeripheralItem, GetThisPeripheralList()).GetItemIdList().Contains(item));
    }

    #region device-related operation implementation

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "DeviceItems", AllowConcurrentCalls = true)]
    public Task<string[]> GetDeviceItemsAsync(ItemId item, CancellationToken ct)
    {
        // Throw if invalid instance is specified.
        // Note: if we are here calling this method, the ItemId is already validated, so this shouldn't throw. 
        // This is just to satisfy the interface contract.
        if (item.ToString() != PeripheralItem)
        {
            // The exact string comparison means only the aggregate item passes; a per-device item
            // id is rejected.
            throw new NotSupportedException($"Invalid Item: {item}");
        }

        return Task.FromResult(new PeripheralListFormatter(PeripheralItem,
                                                           GetThisPeripheralList()).GetDeviceItems());
    }

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "DeviceItemsEx", AllowConcurrentCalls = true)]
    public Task<JArray> GetDeviceItemsExAsync(ItemId item, CancellationToken ct)
    {
        // Throw if invalid instance is specified.
        // Note: if we are here calling this method, the ItemId is already validated, so this shouldn't throw. 
        // This is just to satisfy the interface contract.
        if (item.ToString() != PeripheralItem)
        {
            throw new NotSupportedException($"Invalid Item: {item}");
        }

        // The formatter's extended list is serialized with Newtonsoft's default settings into a
        // JArray.
        return Task.FromResult(JArray.FromObject(new PeripheralListFormatter(PeripheralItem,
                                                                             GetThisPeripheralList()).GetDeviceItemsEx()));
    }

    /// <summary>
    /// The per-device getters from here on all resolve the item through DeviceAt. Each of them
    /// therefore throws NotSupportedException while disconnected and behaves as the filter manager
    /// does for an unknown item.
    /// </summary>
    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "InterfaceType", AllowConcurrentCalls = true)]
    public Task<DeviceInterfaceType> GetInterfaceTypeAsync(ItemId item, CancellationToken ct)
        => Task.FromResult(DeviceAt(item).InterfaceType);

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "DeviceName", AllowConcurrentCalls = true)]
    public Task<string> GetDeviceNameAsync(ItemId item, CancellationToken ct)
        => Task.FromResult(DeviceAt(item).Name);

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "DeviceId", AllowConcurrentCalls = true)]
    public Task<string> GetDeviceIdAsync(ItemId item, CancellationToken ct)
        => Task.FromResult(DeviceAt(item).Id.ToString());

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "CloudDeviceType", AllowConcurrentCalls = true)]
    public Task<string> GetCloudDeviceTypeAsync(ItemId item, CancellationToken ct)
    {
        // Throw if invalid instance is specified.
        // Note: if we are here calling this method, the ItemId is already validated, so this shouldn't throw. 
        // This is just to satisfy the interface contract.
        if (item.ToString() == PeripheralItem)
        {
            // This is the opposite check from the device-list getters: the aggregate item is
            // rejected because a model number needs one concrete device.
            throw new NotSupportedException($"Invalid Item: {item}");
        }

        string modelNumber = DeviceAt(item).ModelNumber;
        
        // The map ignores case, so a model reported as ms300 still maps. A model missing from the
        // table yields the name of CloudDeviceType.None.
        if (ModelToCloudTypeMap.TryGetValue(modelNumber, out var cloudType))
        {
            return Task.FromResult(cloudType.ToString());
        }

        return Task.FromResult(CloudDeviceType.None.ToString());
    }

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "PluginId", AllowConcurrentCalls = true)]
    public Task<string> GetPluginIdAsync(ItemId item, CancellationToken ct)
        => Task.FromResult(DeviceAt(item).PluginId);

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "ODMId", AllowConcurrentCalls = true)]
    public Task<int> GetODMIdAsync(ItemId item, CancellationToken ct)
        => Task.FromResult(DeviceAt(item).ODMId);

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "DeviceType", AllowConcurrentCalls = true)]
    public Task<string> GetDeviceTypeAsync(ItemId item, CancellationToken ct)
        => Task.FromResult(DeviceAt(item).Type.ToString());

    /// <summary>
    /// Formats the version as hex with at least four digits and a dot between the digits. For
    /// example, 0x1A2B gives 1A2B; the regex appends a dot after every character to make 1.A.2.B.;
    /// and the substring of length 4*2-1 = 7 drops the trailing dot, giving 1.A.2.B. A value above
    /// 0xFFFF has more digits, so 0x12345 gives 1.2.3.4.5.
    /// </summary>
    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "FirmwareVersion", AllowConcurrentCalls = true)]
    public Task<string> GetFirmwareVersionAsync(ItemId item, CancellationToken ct)
        => Task.FromResult(Regex.Replace(DeviceAt(item).FirmwareVersion.ToString("X4"), @".{1}", "$0.").Substring(0, DeviceAt(item).FirmwareVersion.ToString("X4").Length * 2 - 1));

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "ModelNumber", AllowConcurrentCalls = true)]
    public Task<string> GetModelNumberAsync(ItemId item, CancellationToken ct)
        => Task.FromResult(DeviceAt(item).ModelNumber.ToString());

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "InstanceNumber", AllowConcurrentCalls = true)]
    public Task<int> GetInstanceNumberAsync(ItemId item, CancellationToken ct)
        => Task.FromResult(DeviceAt(item).InstanceNumber);

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "InstanceId", AllowConcurrentCalls = true)]
    public Task<int> GetInstanceIdAsync(ItemId item, CancellationToken ct)
        => Task.FromResult(DeviceAt(item).InstanceId);
    
    /// <summary>
    /// Reads from the parent physical device and uses its plain ToString(), not the dotted hex form
    /// of the FirmwareVersion getter.
    /// </summary>
    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "PhysicalDeviceFirmwareVersion", AllowConcurrentCalls = true)]
    public Task<string> GetPhysicalDeviceFirmwareVersionAsync(ItemId item, CancellationToken ct)
        => Task.FromResult(DeviceAt(item).ParentPhysicalDevice.FirmwareVersion.ToString());

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "ParentDeviceType", AllowConcurrentCalls = true)]
    public Task<string> GetParentDeviceTypeAsync(ItemId item, CancellationToken ct)
        => Task.FromResult(DeviceAt(item).ParentPhysicalDevice.Type.ToString());
    #endregion device-related implementation

    #region core mouse operation support

    /// <summary>
    /// True only when the device implements ILogicalDeviceNotSupported. Such devices still appear
    /// in the item list when their attached type is Mouse.
    /// </summary>
    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "IsNotSupportedEOLDevice", AllowConcurrentCalls = true)]
    public Task<bool> GetIsNotSupportedEOLDeviceAsync(ItemId item, CancellationToken ct)
        => Task.FromResult(DeviceAt(item) is ILogicalDeviceNotSupported);

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "IsBatteryLevelSupported", AllowConcurrentCalls = true)]
    public Task<bool> GetIsBatteryLevelSupportedAsync(ItemId item, CancellationToken ct)
        => Task.FromResult(DeviceAt(item).IsBatteryLevelSupported);
    
    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "BatteryLevel", AllowConcurrentCalls = true)]
    public Task<int> GetBatteryLevelAsync(ItemId item, CancellationToken ct)
        => Task.FromResult(DeviceAt(item).BatteryLevel);
    
    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "DeviceBatteryStatus", AllowConcurrentCalls = true)]
    public Task<string> GetDeviceBatteryStatusAsync(ItemId item, CancellationToken ct)
        => Task.FromResult(DeviceAt(item).BatteryStatus.ToString());
    
    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "TotalNumberOfPairedHostName", AllowConcurrentCalls = true)]
    public Task<int> GetTotalNumberOfPairedHostNameAsync(ItemId item, CancellationToken ct)
        => Task.FromResult(DeviceAt(item).TotalNumberOfPaiedHostName);
            
    /// <summary>
    /// The pairing getters here each build a new DongleModel around the parent physical device on
    /// every call, so nothing is kept between calls.
    /// </summary>
    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "PairingStatusName", AllowConcurrentCalls = true)]
    public Task<string> GetPairingStatusAsync(ItemId item, CancellationToken ct)
        => Task.FromResult(new DongleModel(DeviceAt(item).ParentPhysicalDevice).PairingStatus);
    
    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "MaxPairingSlots", AllowConcurrentCalls = true)]
    public Task<int> GetMaxPairingSlotsAsync(ItemId item, CancellationToken ct)
        => Task.FromResult(new DongleModel(DeviceAt(item).ParentPhysicalDevice).MaxPairingSlots);

        [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "PairedDeviceCount", AllowConcurrentCalls = true)]
    public Task<int> GetPairedDeviceCountAsync(ItemId item, CancellationToken ct)
        => Task.FromResult(new DongleModel(DeviceAt(item).ParentPhysicalDevice).PairedDeviceCount);

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "PairedHostName1", AllowConcurrentCalls = true)]
    public Task<string> GetPairedHostName1Async(ItemId item, CancellationToken ct)
        => Task.FromResult(DeviceAt(item).PairedHostName1);

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "PairedHostName2", AllowConcurrentCalls = true)]
    public Task<string> GetPairedHostName2Async(ItemId item, CancellationToken ct)
        => Task.FromResult(DeviceAt(item).PairedHostName2);

        [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "PairedHostName3", AllowConcurrentCalls = true)]
    public Task<string> GetPairedHostName3Async(ItemId item, CancellationToken ct)
        => Task.FromResult(DeviceAt(item).PairedHostName3);

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "ColorCode", AllowConcurrentCalls = true)]
    public Task<int> GetColorCodeAsync(ItemId item, CancellationToken ct)
        => Task.FromResult(DeviceAt(item).ColorCode);

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "DpiMin", AllowConcurrentCalls = true)]
    public Task<int> GetDpiMinAsync(ItemId item, CancellationToken ct)
        => Task.FromResult(DeviceAt(item).DpiMin);

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "DpiMax", AllowConcurrentCalls = true)]
    public Task<int> GetDpiMaxAsync(ItemId item, CancellationToken ct)
        => Task.FromResult(DeviceAt(item).DpiMax);

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "DpiDelta", AllowConcurrentCalls = true)]
    public Task<int> GetDpiDeltaAsync(ItemId item, CancellationToken ct)
        => Task.FromResult(DeviceAt(item).DpiDelta);
        
    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "DpiLevelValues", AllowConcurrentCalls = true)]
    public Task<string[]> GetDpiLevelValuesAsync(ItemId item, CancellationToken ct)
        => Task.FromResult(DeviceAt(item).DpiLevelValues);

        [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "IsDPIValueSupported", AllowConcurrentCalls = true)]
    public Task<bool> GetIsDPIValueSupportedAsync(ItemId item, CancellationToken ct)
        => Task.FromResult(DeviceAt(item).IsDPIValueSupported);

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "IsDPILevelSupported", AllowConcurrentCalls = true)]
    public Task<bool> GetIsDPILevelSupportedAsync(ItemId item, CancellationToken ct)
        => Task.FromResult(DeviceAt(item).IsDPILevelSupported);

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "IsDPILevelChangePending", AllowConcurrentCalls = true)]
    public Task<bool> GetIsDPILevelChangePendingAsync(ItemId item, CancellationToken ct)
        => Task.FromResult(DeviceAt(item).IsDPILevelChangePending);

        [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "IsDPIValueChangePending", AllowConcurrentCalls = true)]
    public Task<bool> GetIsDPIValueChangePendingAsync(ItemId item, CancellationToken ct)
        => Task.FromResult(DeviceAt(item).IsDPIValueChangePending);

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "IsTouchScrollSensitivitySupported", AllowConcurrentCalls = true)]
    public Task<bool> GetIsTouchScrollSensitivitySupportedAsync(ItemId item, CancellationToken ct)
        => Task.FromResult(DeviceAt(item).IsTouchScrollSensitivitySupported);

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "MousePrimaryButton", AllowConcurrentCalls = true)]
    public Task<string> GetMousePrimaryButtonAsync(ItemId item, CancellationToken ct)
        => Task.FromResult(DeviceAt(item).MousePrimaryButton.ToString());

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "DpiValue", AllowConcurrentCalls = true)]
    public Task<int> GetDpiValueAsync(ItemId item, CancellationToken ct)
        => Task.FromResult(DeviceAt(item).DpiValue);

        [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "DpiLevel", AllowConcurrentCalls = true)]
    public Task<int> GetDpiLevelAsync(ItemId item, CancellationToken ct)
        => Task.FromResult(DeviceAt(item).DpiLevel);

    /// <summary>
    /// Unlike the getters around it, this getter does not set AllowConcurrentCalls.
    /// </summary>
    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "TouchScrollSensitivityLevel")]
    public Task<int> GetTouchScrollSensitivityLevelAsync(ItemId item, CancellationToken ct)
        => Task.FromResult(DeviceAt(item).TouchScrollSensitivityLevel);
    
    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "ProgrammableKeys", AllowConcurrentCalls = true)]
    public Task<JArray> GetProgrammableKeysAsync(ItemId item, CancellationToken ct)
    {
        // Keys come from the global profile even when an app-specific profile is selected, whereas
        // the action getters below use CurrentActiveProfile. With no global profile, an empty
        // array is returned.
        JArray keys = JArray.FromObject(DeviceAt(item).GlobalProfile?.ProgrammableKeys ?? new List<IProgrammableKey>());
        // The full JSON is written to the info log on every call, and likewise for the two action
        // lists below.
        _log.Info($"Programmable Keys JSON: {keys}");

        return Task.FromResult(keys);
    }

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "AssignableActions", AllowConcurrentCalls = true)]
    public Task<JArray> GetAssignableActionsAsync(ItemId item, CancellationToken ct)
    {
        // Assignable actions come from the active profile: the app-specific profile first, then
        // the global one. With neither, an empty list is serialized as [].
        ILogicalDeviceIO device = DeviceAt(item);

        // JObject doesn't directly support veneer interfaces, so first convert it to an array of its type, before
        // converting it to JSON.
        JArray actions = JArray.FromObject(CurrentActiveProfile(device)?.AssignableActions ?? new List<IAssignableAction>());
        _log.Info($"Assignable Actions JSON: {actions}");

        return Task.FromResult(actions);
    }

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "AssignedActions", AllowConcurrentCalls = true)]
    public Task<JArray> GetAssignedActionsAsync(ItemId item, CancellationToken ct)
    {
        // Uses the same profile choice and empty fallback as the assignable actions above.
        ILogicalDeviceIO device = DeviceAt(item);
        
        // JObject doesn't directly support veneer interfaces, so first convert it to an array of its type, before
        // converting it to JSON.
        JArray actions = JArray.FromObject(CurrentActiveProfile(device)?.AssignedActions ?? new List<IAssignedAction>());
        _log.Info($"Assigned Actions JSON: {actions}");

        return Task.FromResult(actions);
    }

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "StartKeystrokeRecording", AllowConcurrentCalls = true)]
    public Task<bool> GetStartKeystrokeRecordingAsync(ItemId item, CancellationToken ct)
    {
        // This Get starts recording as a side effect. With no client it does nothing and still
        // returns true. Changes in recording state arrive through the
        // KeystrokeRecordingStateChanged event.
        _client?.RawInputManager.StartKeystrokeRecording();

        return Task.FromResult(true);
    }

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "StopKeystrokeRecording", AllowConcurrentCalls = true)]
    public Task<bool> GetStopKeystrokeRecordingAsync(ItemId item, CancellationToken ct)
    {
        // Counterpart of the start call; it returns true whether or not a client exists.
        _client?.RawInputManager.StopKeystrokeRecording();

        return Task.FromResult(true);
    }

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "DeleteAllAssignedActions", AllowConcurrentCalls = true)]
    public Task<bool> GetDeleteAllAssignedActionsAsync(ItemId item, CancellationToken ct)
    {
        ILogicalDeviceIO device = DeviceAt(item);
        // Clears the assignments on whichever profile is active. With no profile at all it throws
        // rather than returning false.
        IDeviceProfileIO? activeProfile = CurrentActiveProfile(device);

        if (activeProfile is not null)
        {
            activeProfile.DeleteAllAssignedActions();
        }
        else
        {
            throw new NotSupportedException("Unexpected: no IO profile is currently set.");
        }

        return Task.FromResult(true);
    }

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "AppSpecificProfiles", AllowConcurrentCalls = true)]
    public Task<JArray> GetAppSpecificProfilesAsync(ItemId item, CancellationToken ct)
    {
        // Returns only the ProfileGuid strings of the app-specific profiles, which is the form
        // SetCurrentSelectedAppSpecificProfileAsync matches against.
        ILogicalDeviceIO device = DeviceAt(item);
        // The token for the default profile is not well-formed, and cannot be parsed as GUID. Therefore, use just the
        // profile ID as a string.
        return Task.FromResult(JArray.FromObject(device.AppSpecificProfiles.Select(o => o.ProfileGuid)));
    }

    /// <summary>
    /// With no client, the display text is an empty string and the recording flag below is false.
    /// </summary>
    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "KeystrokeDisplayData", AllowConcurrentCalls = true)]
    public Task<string> GetKeystrokeDisplayDataAsync(ItemId item, CancellationToken ct)
        => Task.FromResult(_client?.RawInputManager.DisplayData ?? "");

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "IsKeystrokeRecordingInProgress", AllowConcurrentCalls = true)]
    public Task<bool> GetIsKeystrokeRecordingInProgressAsync(ItemId item, CancellationToken ct)
        => Task.FromResult(_client?.RawInputManager.IsRecordingInProgress ?? false);

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "IsReportRateSupported", AllowConcurrentCalls = true)]
    public Task<bool> GetIsReportRateSupportedAsync(ItemId item, CancellationToken ct)
        => Task.FromResult(DeviceAt(item).IsReportRateSupported);

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "IsReportRateChangePending", AllowConcurrentCalls = true)]
    public Task<bool> GetIsReportRateChangePendingAsync(ItemId item, CancellationToken ct)
        => Task.FromResult(DeviceAt(item).IsReportRateChangePending);

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "ReportRate", AllowConcurrentCalls = true)]
    public Task<int> GetReportRateAsync(ItemId item, CancellationToken ct)
        => Task.FromResult(DeviceAt(item).ReportRate);

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "ReportRateValues", AllowConcurrentCalls = true)]
    public Task<string[]> GetReportRateValuesAsync(ItemId item, CancellationToken ct)
        => Task.FromResult(DeviceAt(item).ReportRateValues);

        /// <summary>
        /// Like its setter, this getter lacks AllowConcurrentCalls. Because CurrentActiveProfile
        /// falls back to GlobalProfile, it returns the global profile's ProfileGuid whenever no
        /// app-specific profile is selected, and throws only when both are missing.
        /// </summary>
        [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Get, "CurrentSelectedAppSpecificProfile")]
    public Task<string> GetCurrentSelectedAppSpecificProfileAsync(ItemId item, CancellationToken ct)
    {
        ILogicalDeviceIO device = DeviceAt(item);

        IDeviceProfileIO? currentProfile = CurrentActiveProfile(device);

        if (currentProfile is not null)
        {
            return Task.FromResult(currentProfile.ProfileGuid);
        }
        else
        {
            // This should never happen.
            throw new NotSupportedException("Unexpected: no IO profile is currently set.");
        }
    }
    #endregion core mouse operation support

    #endregion commodity support methods

    #region operation implementation methods

    // Put any operation implementation methods here and organize in regions.
    // These methods must have the same signature as the ones declared in the plugin interface, and have the correct attribute providing routing

    #region core mouse operation implementation methods

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Set, "AssignAction")]
    public async Task SetAssignActionAsync(ItemId item, byte[] newValue, CancellationToken _)
        => await AssignAction(item, newValue, _);

    /// <summary>
    /// All three assign operations accept the same UTF-8 JSON payload and share AssignAction; the
    /// routed member name is the only difference between them.
    /// </summary>
    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Set, "AssignKeystrokeAction")]
    public async Task SetAssignKeystrokeActionAsync(ItemId item, byte[] newValue, CancellationToken _)
        => await AssignAction(item, newValue, _);

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Set, "AssignDialogAction")]
    public async Task SetAssignDialogActionAsync(ItemId item, byte[] newValue, CancellationToken _)
        => await AssignAction(item, newValue, _);

    /// <summary>
    /// Runs synchronously and returns a completed task. Each caller awaits it inside an async
    /// method, so exceptions thrown here end up in the caller's returned task instead of escaping
    /// the call directly.
    /// </summary>
    Task AssignAction(ItemId item, byte[] newValue, CancellationToken _)
    {
        // The payload is raw bytes decoded as UTF-8. A JSON literal null deserializes to a null
        // DTO, which the final else handles, while malformed JSON makes Newtonsoft throw before
        // that check.
        string newValueText = Encoding.UTF8.GetString(newValue);
        AssignedActionDTO? assignedActionDTO = JsonConvert.DeserializeObject<AssignedActionDTO>(newValueText);

        if (assignedActionDTO is not null)
        {
            ILogicalDeviceIO device = DeviceAt(item);
            IDeviceProfileIO? activeProfile = CurrentActiveProfile(device);

             if (activeProfile is not null)
            {
                // Looks up the programmable key by Id and the action by Guid, both in the same
                // active profile. If an id occurs more than once, the first match is used.
                IProgrammableKey? targetProgKey = activeProfile.ProgrammableKeys
                                                                      .Where(x => x.Id == assignedActionDTO.PkId)
                                                                      .FirstOrDefault();
                IAssignableAction? targetAssignableAction = activeProfile.AssignableActions
                                                                              .Where(x => x.Guid == assignedActionDTO.ActionId)
                                                                              .FirstOrDefault();
                
                if (targetProgKey is not null && targetAssignableAction is not null)
                {
                    // Both lookups succeeded, so the action is bound to the key together with the
                    // DTO's Command.
                    activeProfile?.AssignAction(targetProgKey, targetAssignableAction, assignedActionDTO.Command);
                }
                else
                {
                    // A missing key is reported before a missing action, so when both ids are
                    // wrong the message names only the pkId.
                    if (targetProgKey == null)
                    {
                        throw new ArgumentException($"Invalid pkId: {assignedActionDTO.PkId}");
                    }
                    else if (targetAssignableAction == null)
                    {
                        throw new ArgumentException($"Invalid actionId: {assignedActionDTO.ActionId}");
                    }
                }
            }
            else
            {
                throw new NotSupportedException("Unexpected: no IO profile is currently set.");
            }
        }
        else
        {
            throw new ArgumentException("Failed to parse JSON for assigned action DTO.");
        }

        return Task.CompletedTask;
    }

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Set, "DeleteAssignedAction")]
    public async Task SetDeleteAssignedActionAsync(ItemId item, int pkId, CancellationToken ct)
    {
        // Uses the same profile choice as AssignAction. The key id is matched against the active
        // profile's ProgrammableKeys, not against the global list that GetProgrammableKeysAsync
        // returns.
        ILogicalDeviceIO device = DeviceAt(item);
        IDeviceProfileIO? activeProfile = CurrentActiveProfile(device);

        if (activeProfile is not null)
        {
            IProgrammableKey? targetProgKey = activeProfile.ProgrammableKeys
                                                                 .Where(x => x.Id == pkId)
                                                                 .FirstOrDefault();
            
            if (targetProgKey is not null)
            {
                activeProfile?.DeleteAssignedAction(targetProgKey);
            }
            else
            {
                throw new ArgumentException($"Invalid pkId: {pkId}");
            }
        }
        else
        {
            throw new NotSupportedException("Unexpected: no IO profile is currently set.");
        }

        await Task.CompletedTask;
    }

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Set, "CurrentSelectedAppSpecificProfile")]
    public async Task SetCurrentSelectedAppSpecificProfileAsync(ItemId item, string newValue, CancellationToken ct)
    {
        // Selection is by exact, case-sensitive string match against ProfileGuid. The single fixed
        // string checked below clears the selection instead, so CurrentActiveProfile then falls
        // back to the global profile. Any other string not found among AppSpecificProfiles throws
        // ArgumentException and leaves the current selection unchanged.
        ILogicalDeviceIO device = DeviceAt(item);

        // When the default profile is selected, select null profile to avoid device timeout.
        if (newValue != "{76824745-CE06-4358-835D-7BB991CB71A0}")
        {
            IDeviceProfileIO? targetProfile = device.AppSpecificProfiles
                                                    .Where(x => x.ProfileGuid == newValue)
                                                    .FirstOrDefault();

            if (targetProfile is not null)
            {
                device.CurrentSelectedAppSpecificProfile = targetProfile;
            }
            else
            {
                throw new ArgumentException("Invalid profileId = " + newValue);
            }
        }
        else
        {
            // Here default is null for the profile interface type.
            device.CurrentSelectedAppSpecificProfile = default;
        }

        await Task.CompletedTask;
    }

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Set, "MousePrimaryButton")]
    public async Task SetMousePrimaryButtonAsync(ItemId item, string newValue, CancellationToken ct)
    {
        // Only the exact string Left selects the left button. Every other value, including left in
        // lower case, selects Right.
        DeviceAt(item).SetPrimaryMouseButton(newValue == "Left" ? MouseButton.Left : MouseButton.Right);

        await Task.CompletedTask;
    }

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Set, "DpiValue")]
    public async Task SetDpiValueAsync(ItemId item, int newValue, CancellationToken ct)
    {
        // The value goes straight to the device. No check against DpiMin, DpiMax or DpiDelta is
        // made here.
        DeviceAt(item).SetDPIValue(newValue);

        await Task.CompletedTask;
    }

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Set, "DpiLevel")]
    public async Task SetDpiLevelAsync(ItemId item, int newValue, CancellationToken ct)
    {
        // The level is passed through unchanged. No check against DpiLevelValues is made here.
        DeviceAt(item).SetDPILevel(newValue);

        await Task.CompletedTask;
    }

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Set, "TouchScrollSensitivityLevel")]
    public async Task SetTouchScrollSensitivityLevelAsync(ItemId item, int newValue, CancellationToken ct)
    {
        // The sensitivity level is passed through unchanged, with no range check here.
        DeviceAt(item).SetTouchScrollSensitivityLevel(newValue);

        await Task.CompletedTask;
    }

    [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Set, "ReportRate")]
    public async Task SetReportRateAsync(ItemId item, int newValue, CancellationToken ct)
    {
        // The rate is passed through unchanged. No check against ReportRateValues is made here.
        DeviceAt(item).SetReportRate(newValue);

        await Task.CompletedTask;
    }

     [CommoditySupport(typeof(IMouseCommodity), CommodityOperation.Set, "UnPair")]
    public async Task SetUnPairAsync(ItemId item, bool newValue, CancellationToken ct)
    { 
        ILogicalDeviceIO logicalDevice = DeviceAt(item);

        // Unpairing applies only when the parent is a dongle; for any other parent the call
        // completes with no effect and no error. The dongle is told which logical device to drop
        // by that device's id as text.
        if (logicalDevice.ParentPhysicalDevice is IPhysicalDeviceDongle)
        {
            ((IPhysicalDeviceDongle)logicalDevice.ParentPhysicalDevice).UnPair(logicalDevice.Id.ToString());
        }

        await Task.CompletedTask;
    }
    #endregion core mouse operation implementation methods

    #endregion operation implementation methods
    #region helper methods

    /// <summary>
    /// Central lookup for every per-device operation. It throws NotSupportedException while
    /// disconnected; otherwise it asks the filter manager for the device behind the item as
    /// ILogicalDeviceIO.
    /// </summary>
    private ILogicalDeviceIO DeviceAt(ItemId item)
    {
        if (_deviceFilterManager is null)
        {
            throw new NotSupportedException("Client is not ready");
        }

        return _deviceFilterManager.DeviceAt<ILogicalDeviceIO>(item);
    }
    #region event invoker helper methods

    /// <summary>
    /// Broadcast overload for client-wide events. It sends the same args object to each item that
    /// ItemEnumerator returns, one dispatch per item.
    /// </summary>
    void InvokeEvent<TEventArgs>(string eventName, TEventArgs eventArgs) where TEventArgs : EventArgs
    {
        foreach (var item in ItemEnumerator())
        {
            InvokeEvent(item, eventName, eventArgs);
        }
    }

    /// <summary>
    /// Lowest-level overload; the other two overloads both end up here.
    /// </summary>
    void InvokeEvent<TEventArgs>(ItemId item, string eventName, TEventArgs eventArgs) where TEventArgs : EventArgs
    {
        // Relay the supported core events to the callbacks.
        _eventHandlers.InvokeEvent(item, eventName, eventArgs);
    }

    void InvokeEvent<TEventArgs>(IDevice device, string eventName, TEventArgs eventArgs) where TEventArgs : EventArgs
    {
        // Peripheral removed event might be invoked after client is disconnected, this results in null watcher.
        if (_deviceFilterManager is not null)
        {
            try
            {
                // Builds the per-device item from the aggregate item string and the device's index
                // in the filter manager. The event therefore reaches observers that subscribed on
                // that device's item, not those on the aggregate item.
                InvokeEvent(new PeripheralItemId(PeripheralItem, _deviceFilterManager.DeviceIndex(device.Id)).ToItemId(), eventName, eventArgs);
            }
            catch (NotSupportedException e)
            {
                // A NotSupportedException from resolving the index or dispatching is logged and
                // swallowed, so it does not propagate back into the device's event source. Other
                // exception types still propagate.
                _log.Error($"Failed to invoke device event: {e.Message}");
            }
        }
    }
    #endregion event invoker helper methods
    
    /// <summary>
    /// Returns the current profile for the given device. Profiles are prioritized as follows:
    /// 1. If the app specific profile is selected, that is active
    /// 2. If global profile is selected, it is active
    /// 3. No active profile
    /// </summary>
    /// <param name="logicalDevice">Logical Device</param>
    /// <returns>Active profile for the provided device, or null if no active profile</returns>
    private IDeviceProfileIO? CurrentActiveProfile(ILogicalDeviceIO logicalDevice)
        => logicalDevice.CurrentSelectedAppSpecificProfile ?? logicalDevice.GlobalProfile;

        /// <summary>
        /// Every device listing in this class goes through here, using the Mouse attached type.
        /// </summary>
        private IList<IDevice> GetThisPeripheralList() => GetIOPeripheralList(NotSupportedAttachedDeviceType.Mouse);

        // Filter by attachedType of ILogicalDeviceNotSupported
        private IList<IDevice> GetIOPeripheralList(NotSupportedAttachedDeviceType attachedType)
        {
            // Throws while disconnected. Callers that must not throw check _deviceFilterManager
            // before calling.
            if (_deviceFilterManager is null)
            {
                throw new NotSupportedException("Client is not ready");
            }
            
            // Keeps every device that does not implement ILogicalDeviceNotSupported, and keeps one
            // that does only when its AttachedDeviceType equals attachedType. ToList takes a
            // snapshot, so later device changes do not alter a list a caller is iterating.
            return _deviceFilterManager.GetPeripheralList().Where(o => o is ILogicalDeviceNotSupported device ?
                                                          (device is ILogicalDeviceNotSupported && device.AttachedDeviceType == attachedType)
                                                                                                   : true)
                                                            .ToList();
        }
        #endregion

    /// <summary>
    /// Case-insensitive lookup table from model number to cloud type, read only by
    /// GetCloudDeviceTypeAsync. Models missing from it map to CloudDeviceType.None there.
    /// </summary>
    private static readonly Dictionary<string, CloudDeviceType> ModelToCloudTypeMap = new(StringComparer.OrdinalIgnoreCase)
    {
        ["MS300"] = CloudDeviceType.Mouse,
        ["MS3220"] = CloudDeviceType.Mouse,
        ["MS3320W"] = CloudDeviceType.Mouse,
        ["MS5120W"] = CloudDeviceType.Mouse,
        ["MS5320W"] = CloudDeviceType.Mouse,
        ["MS7421W"] = CloudDeviceType.Mouse,
        ["MS700"] = CloudDeviceType.Mouse,
        ["MS900"] = CloudDeviceType.Mouse,
        ["MS355"] = CloudDeviceType.Mouse,
        ["MS326"] = CloudDeviceType.Mouse,
        ["MS726"] = CloudDeviceType.Mouse,
        ["MS826"] = CloudDeviceType.Mouse,
    };
}
