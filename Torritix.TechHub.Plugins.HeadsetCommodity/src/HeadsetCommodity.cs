/*
 * Turns the headset devices reported by a broker client into a commodity of items, events, getters
 * and setters. The constructor subscribes to the broker's static status event and starts a client.
 * A Running status with a client builds a DeviceFilterManager over that client's device manager,
 * and any other status tears it down. Device events reach observers registered by the Add methods
 * through _eventHandlers, and each getter or setter resolves its item with DeviceAt. _client and
 * _deviceFilterManager are swapped together under _lock, and a null manager means not ready:
 * lookups throw and device events are dropped.
 */
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Commodity.Peripheral;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.Peripheral;
using Torritix.TechHub.Common.PluginInterfaces.Commodity;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Peripheral.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using PelneVio.Common.Enums;
using JalraRix.DPeM.Broker;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;
namespace Torritix.TechHub.Plugins;

/// <summary>
/// Handles core properties and events of the Headset Peripheral Commodity Plugin.
/// </summary>
[DtpPlugin("{86037d2f-ed7c-45fe-a5c8-b49859a6b841}", "Torritix Headset Peripheral Commodity", "Handle Headset commodities core properties and events.")]
public class HeadsetCommodity : BaseCommoditySupportPlugin
{
    /// <summary>
    /// Holds the current broker client while connected and is null otherwise. Apart from supplying
    /// DeviceManager when the filter is built, it is read only by the replacement check in
    /// OnClientConnected. Getters and setters never use it; they go through _deviceFilterManager.
    /// </summary>
    private IClient _client;

    /// <summary>
    /// Subscribes to status changes before starting the impersonator, so a status change raised
    /// during or after startup is not lost. A client returned right away is wired up at once.
    /// Otherwise the Running status event does it later.
    /// </summary>
    public HeadsetCommodity(IAgent agent) : base(LogId)
    {
        // The index is created before the status handler is attached. A status change raised while
        // StartImpersonator runs reaches Client_StatusEvent, which ends in InvokeEvent on this
        // index, so it must already exist at that point.
        _eventHandlers = new EventHandlerIndex(_log);
        // StatusEvent is a static member of the broker Client type. The subscription therefore
        // exists before any client object does and is not tied to one client instance.
        JalraRix.DPeM.Broker.Client.StatusEvent += Client_StatusEvent;
        // A null result leaves _client and _deviceFilterManager null. Until a Running status
        // arrives, the enumerator and every getter or setter throw NotSupportedException, and
        // SupportCheckerAsync returns false.
        IClient client = JalraRix.DPeM.Broker.Client.StartImpersonator();
        if (client != null)
        {
            // If a Running status for this client arrives later, OnClientConnected runs a second
            // time. It then tears down the first manager, raising Disconnected for each headset,
            // and rebuilds, raising Connected for each headset again.
            OnClientConnected(client);
        }
    }

    /// <summary>
    /// Any status other than Running, or a missing client, is treated as a disconnect and tears
    /// down the device state. The service status event is always raised afterwards, to the fixed
    /// headset item, so subscribers hear the new status after the device set has been rebuilt or
    /// cleared.
    /// </summary>
    private void Client_StatusEvent(PelneVio.Common.Enums.ClientStatus status, IClient client)
    {
        // Both conditions must hold. A Running status that comes with a null client takes the
        // disconnect branch, exactly like any other status. Only Running together with a non-null
        // client leads to a connected state.
        if (status == ClientStatus.Running && client != null)
        {
            // A repeated Running event always goes through the full teardown and rebuild in
            // OnClientConnected, even when the client is the same object as before, because that
            // method only checks whether a client or manager is already set.
            OnClientConnected(client);
        }
        else
        {
            // With no manager set, this only logs and clears _client. A second non-Running status
            // in a row raises no Disconnected events, but the service status event below is still
            // sent.
            OnClientDisconnected();
        }
        // Example: status Running with a client first raises Connected for each listed headset and
        // then sends this event with the text Running. status.ToString() gives the enum member
        // name. The item name is written as a literal here, and it is equal to PeripheralItem.
        InvokeEvent(new ItemId("TorritixPeripheral.Headset"), "PeripheralServiceStatusChanged", new PeripheralServiceStatusChangedArgs(status.ToString()));

    }

    /// <summary>
    /// Builds a fresh USB headset filter over the client's device manager. Peripherals already
    /// present raise no Added event, so they are replayed through OnPeripheralAdded to get
    /// listeners and a Connected event. Re-entering _lock from OnPeripheralAdded is allowed because
    /// C# lock is re-entrant on the same thread.
    /// </summary>
    private void OnClientConnected(IClient client)
    {
        // The message is logged before the lock is taken. While another connect or disconnect
        // still holds _lock, this line can appear ahead of that call's own log output.
        _log.Info("Client is connected.");
        // _lock is held for the whole swap and replay. A device callback running on another thread
        // waits here and then sees either the old state or the fully built new one, never a
        // manager whose handlers are half attached.
        lock (_lock)
        {
            // A replaced client and filter manager are released first, so their handlers no
            // longer call into this plugin.
            if (_client != null || _deviceFilterManager != null)
            {
                // The nested call takes _lock again on the same thread. It raises Disconnected for
                // every device of the old manager while that manager is still set, and only then
                // is the new manager built.
                OnClientDisconnected();
            }
            _client = client;
            // The manager receives the client's DeviceManager, the USB interface type and a
            // one-element type list holding Headset. These arguments decide which devices it lists
            // and reports through its Added and Removed events.
            _deviceFilterManager = new(_log, _client.DeviceManager, DeviceInterfaceType.Usb, [DeviceType.Headset]);
            // The Added and Removed handlers are attached before the list is read. If a device
            // arrives on another thread between the two steps, its Added callback is not lost: it
            // blocks on _lock until the replay loop has finished and then runs.
            _deviceFilterManager.PeripheralAdded += OnPeripheralAdded;
            _deviceFilterManager.PeripheralRemoved += OnPeripheralRemoved;
            // The list is read once. Each device in it is handled exactly like a newly added one:
            // it gets listeners, and Connected is raised on the collection item with its id.
            foreach (var device in _deviceFilterManager.GetPeripheralList())
            {
                OnPeripheralAdded(device);
            }
        }
    }

    /// <summary>
    /// Detaches the Added and Removed handlers first, so no new device events arrive during
    /// teardown. Disconnected is raised for every listed device while _deviceFilterManager is still
    /// set, because OnPeripheralRemoved only raises events when it is non-null. The manager is
    /// cleared last.
    /// </summary>
    private void OnClientDisconnected()
    {
        // The message is logged on every call, including the no-op case where nothing was
        // connected and the nested call made from OnClientConnected when a client is replaced.
        _log.Info("Client is disconnected.");
        lock (_lock)
        {
            // _client is cleared before the manager check. Even a call that finds no manager
            // therefore leaves the plugin with no client recorded.
            _client = null;
            // remove peripheral listeners
            if (_deviceFilterManager != null)
            {
                // The handlers are removed with the same method groups that OnClientConnected
                // attached. Delegates for the same target and method compare equal, so these
                // removals match the earlier additions.
                _deviceFilterManager.PeripheralAdded -= OnPeripheralAdded;
                _deviceFilterManager.PeripheralRemoved -= OnPeripheralRemoved;
                // Each Disconnected event carries the device Id as text, in the same form the
                // Connected event used, so a subscriber can match the two events for one headset.
                foreach (var device in _deviceFilterManager.GetPeripheralList())
                {
                    OnPeripheralRemoved(device.Id);
                }
                // Per-device listeners added by AddPeripheralListeners are not touched here. Once
                // the field is null, their callbacks still reach the device overload of
                // InvokeEvent, which sends nothing until a manager is set again.
                _deviceFilterManager = null;
            }

        }
    }

    /// <summary>
    /// The null check drops Added callbacks that arrive after a disconnect has cleared the manager.
    /// </summary>
    private void OnPeripheralAdded(IDevice device)
    {
        // This waits for any connect or disconnect in progress. A callback that was queued behind
        // a teardown finds _deviceFilterManager null and is dropped, as the summary describes.
        lock (_lock)
        {
            if (_deviceFilterManager != null)
            {
                // Listeners are attached before Connected is raised. A subscriber that reacts to
                // Connected by subscribing to property events misses no change made after this
                // point.
                AddPeripheralListeners(device);
                // Invoke "Connected" event
                InvokeEvent(new ItemId(PeripheralItem), "Connected", new ConnectedArgs(device.Id.ToString()));
            }
        }
    }

    /// <summary>
    /// Disconnected events are raised only while a manager exists. The teardown in
    /// OnClientDisconnected relies on raising them before it clears the field.
    /// </summary>
    private void OnPeripheralRemoved(Guid guid)
    {
        // The Guid comes either from the manager's Removed event or from the teardown loop in
        // OnClientDisconnected. Only the id is needed, because nothing is read from the device.
        lock (_lock)
        {
            // Invoke "Disconnnected" event
            if (_deviceFilterManager != null)
            {
                // The event goes to the collection item directly instead of through the device
                // overload of InvokeEvent. No DeviceIndex lookup is therefore needed for a device
                // that is leaving the list.
                InvokeEvent(new ItemId(PeripheralItem), "Disconnected", new DisconnectedArgs(guid.ToString()));
            }
        }
    }

    /// <summary>
    /// Firmware changes are watched on every device. Battery events need ILogicalDeviceHeadset3,
    /// and the remaining settings events need ILogicalDeviceHeadset. A device that implements
    /// neither reports firmware changes only.
    /// </summary>
    private void AddPeripheralListeners(IDevice device)
    {
        // The lambda captures the device because FirmwareVersionChanged passes only the version.
        device.FirmwareVersionChanged += (version) =>
        {
            OnFirmwareVersionChanged(device, version);
        };

        // The outer test is against ILogicalDevice3. A device that passes it gets the two battery
        // handlers even when it is not a headset, because those handlers take a plain
        // ILogicalDevice parameter.
        if (device is ILogicalDevice3 newDevice)
        {
            // OnBatteryLevelChanged and OnBatteryStatusChanged accept ILogicalDevice, so they
            // serve any device type that passes the test above.
            newDevice.BatteryLevelChanged += OnBatteryLevelChanged;
            newDevice.BatteryStatusChanged += OnBatteryStatusChanged;
            // This test is nested inside the first one, so a device must implement both interfaces
            // to get the settings handlers. A headset object that fails the ILogicalDevice3 test
            // gets only the firmware handler.
            if (newDevice is ILogicalDeviceHeadset newDeviceHeadset)
            {
                // PairedHostNameChanged passes an index along with the new name. The handler
                // forwards both, so subscribers learn which paired host entry changed and do not
                // have to reread all three names.
                newDeviceHeadset.PairedHostNameChanged += OnPairedHostNameChanged;
                newDeviceHeadset.IsReadyChanged += OnIsReadyChanged;
                newDeviceHeadset.IsDirtyChanged += OnIsDirtyChanged;
                newDeviceHeadset.MicNoiseCancellationChanged += OnMicNoiseCancellationChanged;
                newDeviceHeadset.MicNCIncomingChanged += OnMicNCIncomingChanged;
                newDeviceHeadset.SidetoneChanged += OnSidetoneChanged;
                newDeviceHeadset.BusyLightChanged += OnBusyLightChanged;
                newDeviceHeadset.VoiceGuidanceChanged += OnVoiceGuidanceChanged;
                newDeviceHeadset.SelectedPresetChanged += OnSelectedPresetChanged;
                newDeviceHeadset.SidetoneLevelChanged += OnSidetoneLevelChanged;
                // MuteStatusChanged is only reported here. The commodity has a getter for
                // MuteStatus but no setter, so every change comes from the device side.
                newDeviceHeadset.MuteStatusChanged += OnMuteStatusChanged;
                // All five band events share one handler, which publishes the whole equalizer
                // state.
                newDeviceHeadset.Band1GainChanged += OnBandsGainChanged;
                newDeviceHeadset.Band2GainChanged += OnBandsGainChanged;
                newDeviceHeadset.Band3GainChanged += OnBandsGainChanged;
                newDeviceHeadset.Band4GainChanged += OnBandsGainChanged;
                newDeviceHeadset.Band5GainChanged += OnBandsGainChanged;
                // The ANC mode and gain events carry plain ints that are forwarded unchanged. What
                // each value means is left to the device and to subscribers.
                newDeviceHeadset.AncModeChanged += OnAncModeChanged;
                newDeviceHeadset.AncGainChanged += OnAncGainChanged;
                newDeviceHeadset.IsWearDetectionEnabledChanged += OnIsWearDetectionEnabledChanged;
                newDeviceHeadset.IsWearDetectionPauseMusicEnabledChanged += OnIsWearDetectionPauseMusicEnabledChanged;
                newDeviceHeadset.IsWearDetectionMuteMicEnabledChanged += OnIsWearDetectionMuteMicEnabledChanged;
                newDeviceHeadset.WearDetectionSensitivityChanged += OnWearDetectionSensitivityChanged;
                newDeviceHeadset.WearDetectionQuickPauseChanged += OnWearDetectionQuickPauseChanged;
                // BoomMicChanged reports the boom mic state, and IsBoomMicSupportedChanged on the
                // next line reports whether the feature exists. They are published as two separate
                // events.
                newDeviceHeadset.BoomMicChanged += OnBoomMicChanged;
                newDeviceHeadset.IsBoomMicSupportedChanged += OnIsBoomMicSupportedChanged;
                newDeviceHeadset.SerialNumberChanged += OnSerialNumberChanged;
                // IsConnectedChanged is a property event of the device itself. It is separate from
                // the collection-level Connected and Disconnected events, which come from the
                // filter manager's Added and Removed events.
                newDeviceHeadset.IsConnectedChanged += OnIsConnectedChanged;
                newDeviceHeadset.AutoPowerOffIntervalChanged += OnAutoPowerOffIntervalChanged;
                newDeviceHeadset.IsAutoPowerOffEnabledChanged += OnIsAutoPowerOffEnabledChanged;
                newDeviceHeadset.IsMultipleWiredHeadsetsConnectedChanged += OnIsMultipleWiredHeadsetsConnectedChanged;
                // DeviceHandleIdChanged forwards an int unchanged. Like the other property events,
                // it is published on the device's own item, not on the collection item.
                newDeviceHeadset.DeviceHandleIdChanged += OnDeviceHandleIdChanged;
                newDeviceHeadset.IsAutoPowerOffSupportedChanged += OnIsAutoPowerOffSupportedChanged;
            }
        }
    }

    /// <summary>
    /// Reads the device's current FirmwareVersion rather than the handler argument. The event then
    /// carries the same four-digit hex text as the device property, without the dots added by
    /// GetFirmwareVersionAsync.
    /// </summary>
    private void OnFirmwareVersionChanged(IDevice device, uint newFirmwareVersion) =>
        InvokeEvent(device, "FirmwareVersionChanged", new FirmwareVersionChangedArgs(device.Id.ToString(), device.FirmwareVersion.ToString("X4")));

    /// <summary>
    /// Each handler below reads device.Id, builds one typed args object and passes it to the device
    /// overload of InvokeEvent. That overload maps the device to its item by index, or drops the
    /// event while no client is connected.
    /// </summary>
    private void OnPairedHostNameChanged(ILogicalDevice3 device, int index, string newHostName) =>
        InvokeEvent(device, "PairedHostNameChanged", new PairedHostNameChangedArgs(device.Id.ToString(), index, newHostName));

    /// <summary>
    /// The BatteryStatus value goes into the args as the enum value itself. The wear detection
    /// handlers further down convert their enums to names instead.
    /// </summary>
    private void OnBatteryStatusChanged(ILogicalDevice device, BatteryStatus newBatteryStatus) =>
        InvokeEvent(device, "BatteryStatusChanged", new BatteryStatusChangedArgs(device.Id.ToString(), newBatteryStatus));

    /// <summary>
    /// The level is forwarded exactly as the device reports it. No range or rounding is applied
    /// here, and GetBatteryLevelAsync also returns the raw value.
    /// </summary>
    private void OnBatteryLevelChanged(ILogicalDevice device, int newBatteryLevel) =>
        InvokeEvent(device, "BatteryLevelChanged", new BatteryLevelChangedArgs(device.Id.ToString(), newBatteryLevel));

    /// <summary>
    /// The new serial number string is forwarded as given, whether it is null, empty or unchanged
    /// from the last value.
    /// </summary>
    private void OnSerialNumberChanged(ILogicalDeviceHeadset device, string newSerialNumber) =>
InvokeEvent(device, "SerialNumberChanged", new SerialNumberChangedArgs(device.Id.ToString(), newSerialNumber));

    private void OnIsBoomMicSupportedChanged(ILogicalDeviceHeadset device, bool newBoomMicSupported) =>
  InvokeEvent(device, "IsBoomMicSupportedChanged", new IsBoomMicSupportedChangedArgs(device.Id.ToString(), newBoomMicSupported));

    private void OnBoomMicChanged(ILogicalDeviceHeadset device, bool newBoomMic) =>
        InvokeEvent(device, "BoomMicChanged", new BoomMicChangedArgs(device.Id.ToString(), newBoomMic));

    /// <summary>
    /// The gain is passed through as an int, with the same value that GetAncGainAsync would read
    /// and SetAncGainAsync would write.
    /// </summary>
    private void OnAncGainChanged(ILogicalDeviceHeadset device, int newAncGain) =>
        InvokeEvent(device, "AncGainChanged", new AncGainChangedArgs(device.Id.ToString(), newAncGain));

    /// <summary>
    /// The mode is forwarded as a raw int. SetAncModeAsync also takes an int, so an event value can
    /// be written back unchanged.
    /// </summary>
    private void OnAncModeChanged(ILogicalDeviceHeadset device, int newAncMode) =>
        InvokeEvent(device, "AncModeChanged", new AncModeChangedArgs(device.Id.ToString(), newAncMode));

    /// <summary>
    /// Published as "WearDetectionChanged" to match the name used for subscriptions and for the
    /// getter and setter, not the device event name.
    /// </summary>
    private void OnIsWearDetectionEnabledChanged(ILogicalDeviceHeadset device, bool newValue) =>
        InvokeEvent(device, "WearDetectionChanged", new WearDetectionChangedArgs(device.Id.ToString(), newValue));

    /// <summary>
    /// The device event name and the published name match here, unlike the plain wear detection
    /// flag just above.
    /// </summary>
    private void OnIsWearDetectionPauseMusicEnabledChanged(ILogicalDeviceHeadset device, bool newValue) =>
            InvokeEvent(device, "IsWearDetectionPauseMusicEnabledChanged", new IsWearDetectionPauseMusicEnabledChangedArgs(device.Id.ToString(), newValue));

    /// <summary>
    /// The value is forwarded unchanged as a bool. SetIsWearDetectionMuteMicEnabledAsync sets the
    /// same property.
    /// </summary>
    private void OnIsWearDetectionMuteMicEnabledChanged(ILogicalDeviceHeadset device, bool newValue) =>
        InvokeEvent(device, "IsWearDetectionMuteMicEnabledChanged", new IsWearDetectionMuteMicEnabledChangedArgs(device.Id.ToString(), newValue));

    /// <summary>
    /// Sends the enum name as text, while GetWearDetectionSensitivityAsync returns the numeric
    /// value.
    /// </summary>
    private void OnWearDetectionSensitivityChanged(ILogicalDeviceHeadset device, WearDetectionSensitivity newValue) =>
        InvokeEvent(device, "WearDetectionSensitivityChanged", new WearDetectionSensitivityChangedArgs(device.Id.ToString(), newValue.ToString()));

    /// <summary>
    /// Sends the enum name as text, while GetWearDetectionQuickPauseAsync returns the numeric
    /// value.
    /// </summary>
    private void OnWearDetectionQuickPauseChanged(ILogicalDeviceHeadset device, WearDetectionQuickPause newValue) =>
        InvokeEvent(device, "WearDetectionQuickPauseChanged", new WearDetectionQuickPauseChangedArgs(device.Id.ToString(), newValue.ToString()));

    /// <summary>
    /// Every band sends the same event name with all five current gains. The changed value is
    /// ignored, so subscribers always get the full set. A change to one band produces a snapshot
    /// read from the device at that moment.
    /// </summary>
    private void OnBandsGainChanged(ILogicalDeviceHeadset device, int value)
            => InvokeEvent(device, "BandsGainChanged", new BandsGainChangedArgs(device.Id.ToString(), device.Band1Gain, device.Band2Gain, device.Band3Gain, device.Band4Gain, device.Band5Gain));

    /// <summary>
    /// The boolean mute state is published as is. No other state is read from the device.
    /// </summary>
    private void OnMuteStatusChanged(ILogicalDeviceHeadset device, bool newMuteStatus) =>
        InvokeEvent(device, "MuteStatusChanged", new MuteStatusChangedArgs(device.Id.ToString(), newMuteStatus));
    /// <summary>
    /// The sidetone level is sent as an int. SidetoneChanged, the on and off flag, is a separate
    /// event.
    /// </summary>
    private void OnSidetoneLevelChanged(ILogicalDeviceHeadset device, int newSidetoneLevel) =>
        InvokeEvent(device, "SidetoneLevelChanged", new SidetoneLevelChangedArgs(device.Id.ToString(), newSidetoneLevel));

    /// <summary>
    /// The preset is sent as an int index, in the same form that GetSelectedPresetAsync returns and
    /// SetSelectedPresetAsync accepts.
    /// </summary>
    private void OnSelectedPresetChanged(ILogicalDeviceHeadset device, int newSelectedPreset) =>
    InvokeEvent(device, "SelectedPresetChanged", new SelectedPresetChangedArgs(device.Id.ToString(), newSelectedPreset));
    private void OnVoiceGuidanceChanged(ILogicalDeviceHeadset device, bool newVoiceGuidance) =>
        InvokeEvent(device, "VoiceGuidanceChanged", new VoiceGuidanceChangedArgs(device.Id.ToString(), newVoiceGuidance));

    /// <summary>
    /// The busy light flag is forwarded unchanged. SetBusyLightAsync writes the same property.
    /// </summary>
    private void OnBusyLightChanged(ILogicalDeviceHeadset device, bool newBusyLight) =>
        InvokeEvent(device, "BusyLightChanged", new BusyLightChangedArgs(device.Id.ToString(), newBusyLight));

    private void OnSidetoneChanged(ILogicalDeviceHeadset device, bool newSidetone) =>
        InvokeEvent(device, "SidetoneChanged", new SidetoneChangedArgs(device.Id.ToString(), newSidetone));

    /// <summary>
    /// The MicNCIncoming flag is forwarded unchanged. It is separate from MicNoiseCancellation on
    /// the handler below.
    /// </summary>
    private void OnMicNCIncomingChanged(ILogicalDeviceHeadset device, bool newMicNCIncoming) =>
        InvokeEvent(device, "MicNCIncomingChanged", new MicNCIncomingChangedArgs(device.Id.ToString(), newMicNCIncoming));

    private void OnMicNoiseCancellationChanged(ILogicalDeviceHeadset device, bool newMicNoiseCancellation) =>
        InvokeEvent(device, "MicNoiseCancellationChanged", new MicNoiseCancellationChangedArgs(device.Id.ToString(), newMicNoiseCancellation));

    /// <summary>
    /// The IsDirty flag is forwarded unchanged. Nothing in this class reacts to it apart from
    /// publishing.
    /// </summary>
    private void OnIsDirtyChanged(ILogicalDeviceHeadset device, bool newIsDirty) =>
    InvokeEvent(device, "IsDirtyChanged", new IsDirtyChangedArgs(device.Id.ToString(), newIsDirty));

    /// <summary>
    /// IsReady is forwarded unchanged. The plugin does not check it before reading or writing other
    /// properties.
    /// </summary>
    private void OnIsReadyChanged(ILogicalDeviceHeadset device, bool newIsReady) =>
InvokeEvent(device, "IsReadyChanged", new IsReadyChangedArgs(device.Id.ToString(), newIsReady));

    private void OnIsConnectedChanged(ILogicalDeviceHeadset device, bool newIsConnected) =>
InvokeEvent(device, "IsConnectedChanged", new IsConnectedChangedArgs(device.Id.ToString(), newIsConnected));

    /// <summary>
    /// The enable flag is published here, and the interval in minutes or other units comes through
    /// the next handler as a raw int.
    /// </summary>
    private void OnIsAutoPowerOffEnabledChanged(ILogicalDeviceHeadset device, bool newValue)
   => InvokeEvent(device, "IsAutoPowerOffEnabledChanged", new IsAutoPowerOffEnabledChangedArgs(device.Id.ToString(), newValue));

    private void OnAutoPowerOffIntervalChanged(ILogicalDeviceHeadset device, int newValue)
   => InvokeEvent(device, "AutoPowerOffIntervalChanged", new AutoPowerOffIntervalChangedArgs(device.Id.ToString(), newValue));

    /// <summary>
    /// The flag describes the wired headset setup as the device reports it. It is forwarded without
    /// any check against the peripheral list.
    /// </summary>
    private void OnIsMultipleWiredHeadsetsConnectedChanged(ILogicalDeviceHeadset device, bool newIsMultipleWiredHeadsetsConnected) =>
InvokeEvent(device, "IsMultipleWiredHeadsetsConnectedChanged", new IsMultipleWiredHeadsetsConnectedChangedArgs(device.Id.ToString(), newIsMultipleWiredHeadsetsConnected));

    /// <summary>
    /// The handle id is passed through as an int. The item's index comes from DeviceIndex, not from
    /// this value.
    /// </summary>
    private void OnDeviceHandleIdChanged(ILogicalDeviceHeadset device, int newDeviceHandleId) =>
InvokeEvent(device, "DeviceHandleIdChanged", new DeviceHandleIdChangedArgs(device.Id.ToString(), newDeviceHandleId));
    /// <summary>
    /// The support flag can change at run time, so subscribers to this event learn when the auto
    /// power off getters and setters become meaningful for the device.
    /// </summary>
    private void OnIsAutoPowerOffSupportedChanged(ILogicalDeviceHeadset device, bool newValue)
   => InvokeEvent(device, "IsAutoPowerOffSupportedChanged", new IsAutoPowerOffSupportedChangedArgs(device.Id.ToString(), newValue));

    #region event member functions

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.AddEventListener, "Connected")]
    public Task<CommodityEventSubscriptionId> AddConnectedAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        // Each subscription forwards the event arguments to the observer unchanged. The sender is
        // ignored and the token is not used.
        return _eventHandlers.AddEventAsync(item, "Connected", (s, args) => {
            observer.OnNext(args);
        });
    }

    /// <summary>
    /// The event name given here must be spelled exactly as in the matching InvokeEvent call, here
    /// in OnPeripheralRemoved and the teardown loop. A different spelling would register a
    /// subscription that never fires.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.AddEventListener, "Disconnected")]
    public Task<CommodityEventSubscriptionId> AddDisconnectedAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, "Disconnected", (s, args) => {
            observer.OnNext(args);
        });
    }

    /// <summary>
    /// Client_StatusEvent raises this event only on the collection item, so the item passed here
    /// decides whether the observer can hear it at all.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.AddEventListener, "PeripheralServiceStatusChanged")]
    public Task<CommodityEventSubscriptionId> AddPeripheralServiceStatusChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, "PeripheralServiceStatusChanged", (s, args) => {
            observer.OnNext(args);
        });
    }

    /// <summary>
    /// Observers receive the firmware text built by OnFirmwareVersionChanged, four hex digits
    /// without dots, such as 1A2B rather than 1.A.2.B.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.AddEventListener, "FirmwareVersionChanged")]
    public Task<CommodityEventSubscriptionId> AddFirmwareVersionChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, "FirmwareVersionChanged", (s, args) => {
            observer.OnNext(args);
        });
    }

    /// <summary>
    /// The battery events are raised for any device that passes the ILogicalDevice3 test, so a
    /// subscription here can fire for devices that get no settings handlers.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.AddEventListener, "BatteryLevelChanged")]
    public Task<CommodityEventSubscriptionId> AddBatteryLevelChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, "BatteryLevelChanged", (s, args) => {
            observer.OnNext(args);
        });
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.AddEventListener, "BatteryStatusChanged")]
    public Task<CommodityEventSubscriptionId> AddBatteryStatusChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, "BatteryStatusChanged", (s, args) => {
            observer.OnNext(args);
        });
    }

    /// <summary>
    /// The args include the index from the device event along with the name, so a single
    /// subscription covers all paired host entries.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.AddEventListener, "PairedHostNameChanged")]
    public Task<CommodityEventSubscriptionId> AddPairedHostNameChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, "PairedHostNameChanged", (s, args) => {
            observer.OnNext(args);
        });
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.AddEventListener, "InstanceNumberChanged")]
    public Task<CommodityEventSubscriptionId> AddInstanceNumberChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, "InstanceNumberChanged", (s, args) => {
            observer.OnNext(args);
        });
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.AddEventListener, "IsReadyChanged")]
    public Task<CommodityEventSubscriptionId> AddIsReadyChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, "IsReadyChanged", (s, args) => {
            observer.OnNext(args);
        });
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.AddEventListener, "IsDirtyChanged")]
    public Task<CommodityEventSubscriptionId> AddIsDirtyChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, "IsDirtyChanged", (s, args) => {
            observer.OnNext(args);
        });
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.AddEventListener, "MicNoiseCancellationChanged")]
    public Task<CommodityEventSubscriptionId> AddMicNoiseCancellationChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, "MicNoiseCancellationChanged", (s, args) => {
            observer.OnNext(args);
        });
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.AddEventListener, "MicNCIncomingChanged")]
    public Task<CommodityEventSubscriptionId> AddMicNCIncomingChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, "MicNCIncomingChanged", (s, args) => {
            observer.OnNext(args);
        });
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.AddEventListener, "SidetoneChanged")]
    public Task<CommodityEventSubscriptionId> AddSidetoneChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, "SidetoneChanged", (s, args) => {
            observer.OnNext(args);
        });
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.AddEventListener, "BusyLightChanged")]
    public Task<CommodityEventSubscriptionId> AddBusyLightChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, "BusyLightChanged", (s, args) => {
            observer.OnNext(args);
        });
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.AddEventListener, "VoiceGuidanceChanged")]
    public Task<CommodityEventSubscriptionId> AddVoiceGuidanceChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, "VoiceGuidanceChanged", (s, args) => {
            observer.OnNext(args);
        });
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.AddEventListener, "SelectedPresetChanged")]
    public Task<CommodityEventSubscriptionId> AddSelectedPresetChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, "SelectedPresetChanged", (s, args) => {
            observer.OnNext(args);
        });
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.AddEventListener, "SidetoneLevelChanged")]
    public Task<CommodityEventSubscriptionId> AddSidetoneLevelChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, "SidetoneLevelChanged", (s, args) => {
            observer.OnNext(args);
        });
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.AddEventListener, "MuteStatusChanged")]
    public Task<CommodityEventSubscriptionId> AddMuteStatusChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, "MuteStatusChanged", (s, args) => {
            observer.OnNext(args);
        });
    }
    /// <summary>
    /// One subscription receives the snapshot built by OnBandsGainChanged. A change to a single
    /// band arrives with all five gains in one args object.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.AddEventListener, "BandsGainChanged")]
    public Task<CommodityEventSubscriptionId> AddBandsGainChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, "BandsGainChanged", (s, args) => {
            observer.OnNext(args);
        });
    }
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.AddEventListener, "AncModeChanged")]
    public Task<CommodityEventSubscriptionId> AddAncModeChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, "AncModeChanged", (s, args) => {
            observer.OnNext(args);
        });
    }
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.AddEventListener, "AncGainChanged")]
    public Task<CommodityEventSubscriptionId> AddAncGainChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, "AncGainChanged", (s, args) => {
            observer.OnNext(args);
        });
    }
    /// <summary>
    /// Subscribers must use the name WearDetectionChanged. The device event
    /// IsWearDetectionEnabledChanged is republished under this name and never under its own.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.AddEventListener, "WearDetectionChanged")]
    public Task<CommodityEventSubscriptionId> AddWearDetectionChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, "WearDetectionChanged", (s, args) => {
            observer.OnNext(args);
        });
    }
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.AddEventListener, "IsWearDetectionMuteMicEnabledChanged")]
    public Task<CommodityEventSubscriptionId> AddIsWearDetectionMuteMicEnabledEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, "IsWearDetectionMuteMicEnabledChanged", (s, args) => {
            observer.OnNext(args);
        });
    }
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.AddEventListener, "IsWearDetectionPauseMusicEnabledChanged")]
    public Task<CommodityEventSubscriptionId> AddIsWearDetectionPauseMusicEnabledChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, "IsWearDetectionPauseMusicEnabledChanged", (s, args) => {
            observer.OnNext(args);
        });
    }
    /// <summary>
    /// The args carry the enum name as text, which differs from the number returned by the matching
    /// getter.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.AddEventListener, "WearDetectionSensitivityChanged")]
    public Task<CommodityEventSubscriptionId> AddWearDetectionSensitivityChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, "WearDetectionSensitivityChanged", (s, args) => {
            observer.OnNext(args);
        });
    }
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.AddEventListener, "WearDetectionQuickPauseChanged")]
    public Task<CommodityEventSubscriptionId> AddWearDetectionQuickPauseChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, "WearDetectionQuickPauseChanged", (s, args) => {
            observer.OnNext(args);
        });
    }
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.AddEventListener, "IsBoomMicSupportedChanged")]
    public Task<CommodityEventSubscriptionId> AddIsBoomMicSupportedChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, "IsBoomMicSupportedChanged", (s, args) => {
            observer.OnNext(args);
        });
    }
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.AddEventListener, "BoomMicChanged")]
    public Task<CommodityEventSubscriptionId> AddBoomMicChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, "BoomMicChanged", (s, args) => {
            observer.OnNext(args);
        });
    }
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.AddEventListener, "SerialNumberChanged")]
    public Task<CommodityEventSubscriptionId> AddSerialNumberChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, "SerialNumberChanged", (s, args) => {
            observer.OnNext(args);
        });
    }

    /// <summary>
    /// This subscribes to the device's own IsConnectedChanged property event, which is separate
    /// from the Connected event.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.AddEventListener, "IsConnectedChanged")]
    public Task<CommodityEventSubscriptionId> AddIsConnectedChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, "IsConnectedChanged", (s, args) => {
            observer.OnNext(args);
        });
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.AddEventListener, "IsAutoPowerOffEnabledChanged")]
    public Task<CommodityEventSubscriptionId> AddIsAutoPowerOffEnabledChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, "IsAutoPowerOffEnabledChanged", (s, args) => {
            observer.OnNext(args);
        });
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.AddEventListener, "AutoPowerOffIntervalChanged")]
    public Task<CommodityEventSubscriptionId> AddAutoPowerOffIntervalChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, "AutoPowerOffIntervalChanged", (s, args) => {
            observer.OnNext(args);
        });
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.AddEventListener, "IsMultipleWiredHeadsetsConnectedChanged")]
    public Task<CommodityEventSubscriptionId> AddIsMultipleWiredHeadsetsConnectedChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, "IsMultipleWiredHeadsetsConnectedChanged", (s, args) => {
            observer.OnNext(args);
        });
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.AddEventListener, "DeviceHandleIdChanged")]
    public Task<CommodityEventSubscriptionId> AddDeviceHandleIdChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, "DeviceHandleIdChanged", (s, args) => {
            observer.OnNext(args);
        });
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.AddEventListener, "IsAutoPowerOffSupportedChanged")]
    public Task<CommodityEventSubscriptionId> AddIsAutoPowerOffSupportedChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
    {
        return _eventHandlers.AddEventAsync(item, "IsAutoPowerOffSupportedChanged", (s, args) => {
            observer.OnNext(args);
        });
    }

    /// <summary>
    /// Removal goes by subscription id only, so every Remove method makes the same call whatever
    /// its event name.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.RemoveEventListener, "Connected")]
    public Task RemoveConnectedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        // Neither the event name nor the CancellationToken is used. A subscription id taken from
        // one Add method could be passed to any of these Remove methods with the same effect.
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.RemoveEventListener, "Disconnected")]
    public Task RemoveDisconnectedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.RemoveEventListener, "PeripheralServiceStatusChanged")]
    public Task RemovePeripheralServiceStatusChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.RemoveEventListener, "FirmwareVersionChanged")]
    public Task RemoveFirmwareVersionChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.RemoveEventListener, "BatteryLevelChanged")]
    public Task RemoveBatteryLevelChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.RemoveEventListener, "BatteryStatusChanged")]
    public Task RemoveBatteryStatusChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.RemoveEventListener, "PairedHostNameChanged")]
    public Task RemovePairedHostNameChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    /// <summary>
    /// The Remove methods run the same call whatever their event name, so this one behaves exactly
    /// like the others.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.RemoveEventListener, "InstanceNumberChanged")]
    public Task RemoveInstanceNumberChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.RemoveEventListener, "IsReadyChanged")]
    public Task RemoveIsReadyChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.RemoveEventListener, "IsDirtyChanged")]
    public Task RemoveIsDirtyChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.RemoveEventListener, "MicNoiseCancellationChanged")]
    public Task RemoveMicNoiseCancellationChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.RemoveEventListener, "MicNCIncomingChanged")]
    public Task RemoveMicNCIncomingChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.RemoveEventListener, "SidetoneChanged")]
    public Task RemoveSidetoneChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.RemoveEventListener, "BusyLightChanged")]
    public Task RemoveBusyLightChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.RemoveEventListener, "VoiceGuidanceChanged")]
    public Task RemoveVoiceGuidanceChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.RemoveEventListener, "SelectedPresetChanged")]
    public Task RemoveSelectedPresetChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.RemoveEventListener, "SidetoneLevelChanged")]
    public Task RemoveSidetoneLevelChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.RemoveEventListener, "MuteStatusChanged")]
    public Task RemoveMuteStatusChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    /// <summary>
    /// The BandsGainChanged subscription is a single id even though five device events feed it, so
    /// one removal stops every band update.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.RemoveEventListener, "BandsGainChanged")]
    public Task RemoveBandsGainChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.RemoveEventListener, "AncModeChanged")]
    public Task RemoveAncModeChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.RemoveEventListener, "AncGainChanged")]
    public Task RemoveAncGainChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    /// <summary>
    /// The attribute uses WearDetectionChanged, matching the name used for the subscription, so
    /// clients remove it under the same name they added it with.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.RemoveEventListener, "WearDetectionChanged")]
    public Task RemoveWearDetectionChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.RemoveEventListener, "IsWearDetectionMuteMicEnabledChanged")]
    public Task RemoveIsWearDetectionMuteMicEnabledChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.RemoveEventListener, "IsWearDetectionPauseMusicEnabledChanged")]
    public Task RemoveIsWearDetectionPauseMusicEnabledChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.RemoveEventListener, "WearDetectionSensitivityChanged")]
    public Task RemoveWearDetectionSensitivityChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.RemoveEventListener, "WearDetectionQuickPauseChanged")]
    public Task RemoveWearDetectionQuickPauseChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.RemoveEventListener, "IsBoomMicSupportedChanged")]
    public Task RemoveIsBoomMicSupportedChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.RemoveEventListener, "BoomMicChanged")]
    public Task RemoveBoomMicChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.RemoveEventListener, "SerialNumberChanged")]
    public Task RemoveSerialNumberChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.RemoveEventListener, "IsConnectedChanged")]
    public Task RemoveIsConnectedChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.RemoveEventListener, "IsAutoPowerOffEnabledChanged")]
    public Task RemoveIsAutoPowerOffEnabledChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.RemoveEventListener, "AutoPowerOffIntervalChanged")]
    public Task RemoveAutoPowerOffIntervalChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.RemoveEventListener, "IsMultipleWiredHeadsetsConnectedChanged")]
    public Task RemoveIsMultipleWiredHeadsetsConnectedChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.RemoveEventListener, "DeviceHandleIdChanged")]
    public Task RemoveDeviceHandleIdChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.RemoveEventListener, "IsAutoPowerOffSupportedChanged")]
    public Task RemoveIsAutoPowerOffSupportedChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
    {
        return _eventHandlers.RemoveEventAsync(subscription);
    }

    #endregion event member functions

    #region method member functions

    /// <summary>
    /// Throws rather than returning an empty list while no client is connected, so callers can tell
    /// "not ready" apart from "no headsets".
    /// </summary>
    [ItemEnumerator(typeof(IHeadsetCommodity), AllowConcurrentCalls = true)]
    public Task<IEnumerable<ItemId>> ItemEnumeratorAsync(CancellationToken e)
    {
        // Only the field's null state is checked. The item list is then built from whatever
        // GetPeripheralList returns at that moment.
        if (_deviceFilterManager == null)
            throw new NotSupportedException("Client is not ready");
        // PeripheralListFormatter builds the ids from PeripheralItem and the current list.
        // Task.FromResult wraps an already computed result, so all the work runs synchronously on
        // the caller's thread.
        return Task.FromResult(new PeripheralListFormatter(PeripheralItem, _deviceFilterManager.GetPeripheralList()).GetItemIdList());
    }

    /// <summary>
    /// Returns false rather than throwing when no client is connected. An item is supported only
    /// while it is in the current peripheral list.
    /// </summary>
    [OperationSupportChecker(typeof(IHeadsetCommodity), AllowConcurrentCalls = true)]
    public ValueTask<bool> SupportCheckerAsync(ItemId item, string memberName, CommodityOperation operation, CancellationToken e)
    {
        if (_deviceFilterManager == null)
        {
            // The error is logged on every support check made while no client is connected, so a
            // burst of checks produces one log line each.
            _log.Error("Client is not ready");
            return ValueTask.FromResult(false);
        }
        // memberName and operation do not affect the answer. A listed item is reported as
        // supporting every member and operation, and any item the formatter does not produce gets
        // false for all of them.
        return ValueTask.FromResult(new PeripheralListFormatter(PeripheralItem, _deviceFilterManager.GetPeripheralList()).GetItemIdList().Contains(item));
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "DeviceItems", AllowConcurrentCalls = true)]
    public Task<string[]> GetDeviceItemsAsync(ItemId item, CancellationToken e)
    {
        // Both the not-ready check and the item check throw NotSupportedException, so a caller
        // sees the same exception type for a missing client and for a wrong item.
        if (_deviceFilterManager == null)
            throw new NotSupportedException("Client is not ready");
        // Only the collection item PeripheralItem may ask for the device list. A single-device
        // item is rejected.
        if (item.ToString() != PeripheralItem)
            throw new NotSupportedException($"Invalid Item: {item}");
        // The device list is rebuilt from the manager on each call. Nothing is cached between
        // calls.
        return Task.FromResult(new PeripheralListFormatter(PeripheralItem, _deviceFilterManager.GetPeripheralList()).GetDeviceItems());
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "DeviceItemsEx", AllowConcurrentCalls = true)]
    public Task<JArray> GetDeviceItemsExAsync(ItemId item, CancellationToken e)
    {
        if (_deviceFilterManager == null)
            throw new NotSupportedException("Client is not ready");
        if (item.ToString() != PeripheralItem)
            throw new NotSupportedException($"Invalid Item: {item}");
        // JArray.FromObject serializes the result of GetDeviceItemsEx with Newtonsoft's default
        // serializer settings, so the JSON property names follow that object's member names.
        return Task.FromResult(JArray.FromObject(new PeripheralListFormatter(PeripheralItem, _deviceFilterManager.GetPeripheralList()).GetDeviceItemsEx()));
    }

    /// <summary>
    /// Each one-line getter below reads a single property from the headset that DeviceAt resolves.
    /// A missing client throws NotSupportedException, and an unknown item fails in the manager's
    /// DeviceAt.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "InterfaceType", AllowConcurrentCalls = true)]
    public Task<DeviceInterfaceType> GetInterfaceTypeAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).InterfaceType);

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "DeviceName", AllowConcurrentCalls = true)]
    public Task<string> GetDeviceNameAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).Name);


    /// <summary>
    /// The id is rendered with ToString, the same text used as the id in the Connected,
    /// Disconnected and property event args.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "DeviceId", AllowConcurrentCalls = true)]
    public Task<string> GetDeviceIdAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).Id.ToString());

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "CloudDeviceType", AllowConcurrentCalls = true)]
    public Task<string> GetCloudDeviceTypeAsync(ItemId item, CancellationToken e)
    {
        // The reverse of the device list rule: the collection item itself has no model and is
        // rejected.
        if (item.ToString() == PeripheralItem)
            throw new NotSupportedException($"Invalid Item: {item}");

        // ModelNumber is used as the dictionary key. A null value would make TryGetValue throw
        // ArgumentNullException, and the method would fail instead of reporting None.
        string modelNumber = DeviceAt(item).ModelNumber;
        // The lookup ignores case. A model not in the map reports CloudDeviceType.None rather than
        // failing.
        if (ModelToCloudTypeMap.TryGetValue(modelNumber, out var type))
        {
            // Example: a device reporting wl5024 matches the WL5024 entry because the comparer
            // ignores case, and the method returns the text Wired_Headset.
            return Task.FromResult(type.ToString());
        }

        // Example: a model such as WH9999, which has no entry, gets the name of
        // CloudDeviceType.None.
        return Task.FromResult(CloudDeviceType.None.ToString());
    }

    /// <summary>
    /// Model numbers compared ignoring case, each mapped to the cloud device type it reports.
    /// </summary>
    private static readonly Dictionary<string, CloudDeviceType> ModelToCloudTypeMap =
        new(StringComparer.OrdinalIgnoreCase)
        {
            ["WH3024"] = CloudDeviceType.Wired_Headset,
            ["WH5024"] = CloudDeviceType.Wired_Headset,
            ["WL3024"] = CloudDeviceType.Wired_Headset,
            ["WL5024"] = CloudDeviceType.Wired_Headset,
            ["WL7024"] = CloudDeviceType.Wired_Headset
        };
    /// <summary>
    /// The plugin id is read from the device and returned unchanged. It is not the DtpPluginId
    /// constant of this class.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "PluginId", AllowConcurrentCalls = true)]
    public Task<string> GetPluginIdAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).PluginId);


    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "ODMId", AllowConcurrentCalls = true)]
    public Task<int> GetODMIdAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).ODMId);

    /// <summary>
    /// The device type is returned as its enum member name, not as a number.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "DeviceType", AllowConcurrentCalls = true)]
    public Task<string> GetDeviceTypeAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).Type.ToString());

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "FirmwareVersion", AllowConcurrentCalls = true)]
    public Task<string> GetFirmwareVersionAsync(ItemId item, CancellationToken e)
    {
        string raw = DeviceAt(item).FirmwareVersion.ToString("X4");
        // Puts a dot after every hex digit, then trims the trailing dot. For example, firmware
        // 0x1A2B gives raw "1A2B", then "1.A.2.B.", and the Substring of length 2*4-1 = 7 gives
        // "1.A.2.B". X4 pads to at least four digits. A longer value still works because the
        // length comes from raw.
        string formatted = Regex.Replace(raw, ".{1}", "$0.").Substring(0, (raw.Length * 2) - 1);
        return Task.FromResult(formatted);
    }

    /// <summary>
    /// ModelNumber is already a string, so ToString returns it unchanged. The result matches the
    /// key that GetCloudDeviceTypeAsync looks up.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "ModelNumber", AllowConcurrentCalls = true)]
    public Task<string> GetModelNumberAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).ModelNumber.ToString());

    /// <summary>
    /// The instance number and the instance id on the next getter are two separate device
    /// properties. Neither one is the index used to build item ids.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "InstanceNumber", AllowConcurrentCalls = true)]
    public Task<int> GetInstanceNumberAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).InstanceNumber);

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "InstanceId", AllowConcurrentCalls = true)]
    public Task<int> GetInstanceIdAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).InstanceId);

    /// <summary>
    /// ParentPhysicalDevice is dereferenced without a check, so a headset with no parent makes this
    /// getter throw NullReferenceException.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "ParentDeviceType", AllowConcurrentCalls = true)]
    public Task<string> GetParentDeviceTypeAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).ParentPhysicalDevice.Type.ToString());

    /// <summary>
    /// The support flag is read separately from BatteryLevel. Callers can check it first, because
    /// BatteryLevel is returned whatever the flag says.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "IsBatteryLevelSupported", AllowConcurrentCalls = true)]
    public Task<bool> GetIsBatteryLevelSupportedAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).IsBatteryLevelSupported);

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "BatteryLevel", AllowConcurrentCalls = true)]
    public Task<int> GetBatteryLevelAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).BatteryLevel);

    /// <summary>
    /// Unlike BatteryStatusChanged, which carries the enum value, this getter returns the status as
    /// its enum member name.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "DeviceBatteryStatus", AllowConcurrentCalls = true)]
    public Task<string> GetDeviceBatteryStatusAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).BatteryStatus.ToString());

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "TotalNumberOfPairedHostName", AllowConcurrentCalls = true)]
    public Task<int> GetTotalNumberOfPairedHostNameAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).TotalNumberOfPaiedHostName);

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "MaxAllowedPairedHost", AllowConcurrentCalls = true)]
    public Task<int> GetMaxAllowedPairedHostAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).TotalNumberOfPaiedHostName);

    /// <summary>
    /// A new DongleModel is built from the parent physical device on every call. The cast throws
    /// InvalidCastException if the parent is not an IDevice.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "PairingStatusName", AllowConcurrentCalls = true)]
    public Task<string> GetPairingStatusAsync(ItemId item, CancellationToken e)
    {
        var headsetDevice = DeviceAt(item);
        var deviceModel = new DongleModel((IDevice)headsetDevice.ParentPhysicalDevice);
        return Task.FromResult(deviceModel.PairingStatus);
    }

    /// <summary>
    /// Each of these three dongle getters builds its own DongleModel. Values read through separate
    /// calls can therefore come from different moments.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "MaxPairingSlots", AllowConcurrentCalls = true)]
    public Task<int> GetMaxPairingSlotsAsync(ItemId item, CancellationToken e)
    {
        var headsetDevice = DeviceAt(item);
        var deviceModel = new DongleModel((IDevice)headsetDevice.ParentPhysicalDevice);
        return Task.FromResult(deviceModel.MaxPairingSlots);
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "PairedDeviceCount", AllowConcurrentCalls = true)]
    public Task<int> GetPairedDeviceCountAsync(ItemId item, CancellationToken e)
    {
        var headsetDevice = DeviceAt(item);
        var deviceModel = new DongleModel((IDevice)headsetDevice.ParentPhysicalDevice);
        return Task.FromResult(deviceModel.PairedDeviceCount);
    }

    /// <summary>
    /// The names are exposed as three fixed properties, PairedHostName1 to PairedHostName3, while
    /// PairedHostNameChanged reports the changed entry by index.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "PairedHostName1", AllowConcurrentCalls = true)]
    public Task<string> GetPairedHostName1Async(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).PairedHostName1);

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "PairedHostName2", AllowConcurrentCalls = true)]
    public Task<string> GetPairedHostName2Async(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).PairedHostName2);

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "PairedHostName3", AllowConcurrentCalls = true)]
    public Task<string> GetPairedHostName3Async(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).PairedHostName3);

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "SerialNumber", AllowConcurrentCalls = true)]
    public Task<string> GetSerialNumberAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).SerialNumber);

    /// <summary>
    /// IsReady is read as is. No getter or setter in this class waits for it or checks it.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "IsReady", AllowConcurrentCalls = true)]
    public Task<bool> GetIsReadyAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).IsReady);

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "IsDirty", AllowConcurrentCalls = true)]
    public Task<bool> GetIsDirtyAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).IsDirty);

    /// <summary>
    /// The feature support flags below are read independently of their settings. A setting getter
    /// still returns a value when its support flag is false.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "IsMicNoiseCancellationSupported", AllowConcurrentCalls = true)]
    public Task<bool> GetIsMicNoiseCancellationSupportedAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).IsMicNoiseCancellationSupported);

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "IsSidetoneSupported", AllowConcurrentCalls = true)]
    public Task<bool> GetIsSidetoneSupportedAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).IsSidetoneSupported);

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "IsBusyLightSupported", AllowConcurrentCalls = true)]
    public Task<bool> GetIsBusyLightSupportedAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).IsBusyLightSupported);

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "IsVoiceGuidanceSupported", AllowConcurrentCalls = true)]
    public Task<bool> GetIsVoiceGuidanceSupportedAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).IsVoiceGuidanceSupported);

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "IsPresetsSupported", AllowConcurrentCalls = true)]
    public Task<bool> GetIsPresetsSupportedAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).IsPresetsSupported);

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "IsEqualizerSupported", AllowConcurrentCalls = true)]
    public Task<bool> GetIsEqualizerSupportedAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).IsEqualizerSupported);

    /// <summary>
    /// The HeadsetConnectionType enum value is returned itself, not converted to a name as
    /// DeviceType and ParentDeviceType are.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "ConnectionType", AllowConcurrentCalls = true)]
    public Task<HeadsetConnectionType> GetConnectionTypeAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).ConnectionType);

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "IsANCSupported", AllowConcurrentCalls = true)]
    public Task<bool> GetIsANCSupportedAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).IsANCSupported);

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "IsWearDetectionSupported", AllowConcurrentCalls = true)]
    public Task<bool> GetIsWearDetectionSupportedAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).IsWearDetectionSupported);

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "IsWearDetectionSensitivitySupported", AllowConcurrentCalls = true)]
    public Task<bool> GetIsWearDetectionSensitivitySupportedAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).IsWearDetectionSensitivitySupported);

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "IsWearDetectionPauseMusicSupported", AllowConcurrentCalls = true)]
    public Task<bool> GetIsWearDetectionPauseMusicSupportedAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).IsWearDetectionPauseMusicSupported);

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "IsWearDetectionMuteMicSupported", AllowConcurrentCalls = true)]
    public Task<bool> GetIsWearDetectionMuteMicSupportedAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).IsWearDetectionMuteMicSupported);

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "IsWearDetectionQuickPauseSupported", AllowConcurrentCalls = true)]
    public Task<bool> GetIsWearDetectionQuickPauseSupportedAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).IsWearDetectionQuickPauseSupported);

    /// <summary>
    /// This is the current noise cancellation state, separate from the support flag read by
    /// IsMicNoiseCancellationSupported.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "MicNoiseCancellation", AllowConcurrentCalls = true)]
    public Task<bool> GetMicNoiseCancellationAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).MicNoiseCancellation);

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "MicNCIncoming", AllowConcurrentCalls = true)]
    public Task<bool> GetMicNCIncomingAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).MicNCIncoming);

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "Sidetone", AllowConcurrentCalls = true)]
    public Task<bool> GetSidetoneAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).Sidetone);

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "BusyLight", AllowConcurrentCalls = true)]
    public Task<bool> GetBusyLightAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).BusyLight);

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "VoiceGuidance", AllowConcurrentCalls = true)]
    public Task<bool> GetVoiceGuidanceAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).VoiceGuidance);

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "SelectedPreset", AllowConcurrentCalls = true)]
    public Task<int> GetSelectedPresetAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).SelectedPreset);

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "SidetoneLevel", AllowConcurrentCalls = true)]
    public Task<int> GetSidetoneLevelAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).SidetoneLevel);

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "MuteStatus", AllowConcurrentCalls = true)]
    public Task<bool> GetMuteStatusAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).MuteStatus);

    /// <summary>
    /// Each band getter reads one gain. BandsGainChanged reads all five together when any one of
    /// them changes.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "Band1Gain", AllowConcurrentCalls = true)]
    public Task<int> GetBand1GainAsync(ItemId item, CancellationToken e)
            => Task.FromResult(DeviceAt(item).Band1Gain);
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "Band2Gain", AllowConcurrentCalls = true)]
    public Task<int> GetBand2GainAsync(ItemId item, CancellationToken e)
                => Task.FromResult(DeviceAt(item).Band2Gain);

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "Band3Gain", AllowConcurrentCalls = true)]
    public Task<int> GetBand3GainAsync(ItemId item, CancellationToken e)
                => Task.FromResult(DeviceAt(item).Band3Gain);

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "Band4Gain", AllowConcurrentCalls = true)]
    public Task<int> GetBand4GainAsync(ItemId item, CancellationToken e)
                    => Task.FromResult(DeviceAt(item).Band4Gain);

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "Band5Gain", AllowConcurrentCalls = true)]
    public Task<int> GetBand5GainAsync(ItemId item, CancellationToken e)
                    => Task.FromResult(DeviceAt(item).Band5Gain);

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "AncMode", AllowConcurrentCalls = true)]
    public Task<int> GetAncModeAsync(ItemId item, CancellationToken e)
    => Task.FromResult(DeviceAt(item).AncMode);

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "AncGain", AllowConcurrentCalls = true)]
    public Task<int> GetAncGainAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).AncGain);

    /// <summary>
    /// The commodity member WearDetection reads IsWearDetectionEnabled, the same renaming used by
    /// the event and by SetWearDetectionAsync.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "WearDetection", AllowConcurrentCalls = true)]
    public Task<bool> GetWearDetectionAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).IsWearDetectionEnabled);

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "IsWearDetectionPauseMusicEnabled", AllowConcurrentCalls = true)]
    public Task<bool> GetIsWearDetectionPauseMusicEnabledAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).IsWearDetectionPauseMusicEnabled);

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "IsWearDetectionMuteMicEnabled", AllowConcurrentCalls = true)]
    public Task<bool> GetIsWearDetectionMuteMicEnabledAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).IsWearDetectionMuteMicEnabled);

    /// <summary>
    /// The cast returns the enum's numeric value, while WearDetectionSensitivityChanged sends the
    /// member name. Callers mixing the two must convert between them.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "WearDetectionSensitivity", AllowConcurrentCalls = true)]
    public Task<int> GetWearDetectionSensitivityAsync(ItemId item, CancellationToken e)
        => Task.FromResult((int)DeviceAt(item).WearDetectionSensitivity);

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "WearDetectionQuickPause", AllowConcurrentCalls = true)]
    public Task<int> GetWearDetectionQuickPauseAsync(ItemId item, CancellationToken e)
        => Task.FromResult((int)DeviceAt(item).WearDetectionQuickPause);

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "IsMicNCIncomingSupported", AllowConcurrentCalls = true)]
    public Task<bool> GetIsMicNCIncomingSupportedAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).IsMicNCIncomingSupported);

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "IsBoomMicSupported", AllowConcurrentCalls = true)]
    public Task<bool> GetIsBoomMicSupportedAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).IsBoomMicSupported);

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "BoomMic", AllowConcurrentCalls = true)]
    public Task<bool> GetBoomMicAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).BoomMic);

    /// <summary>
    /// This reads the device's own connected flag. A device that has left the list cannot be read
    /// at all, because DeviceAt no longer finds it.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "IsConnected", AllowConcurrentCalls = true)]
    public Task<bool> GetIsConnectedAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).IsConnected);

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "IsAutoPowerOffEnabled", AllowConcurrentCalls = true)]
    public Task<bool> GetIsAutoPowerOffEnabledAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).IsAutoPowerOffEnabled);

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "AutoPowerOffInterval", AllowConcurrentCalls = true)]
    public Task<int> GetAutoPowerOffIntervalAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).AutoPowerOffInterval);

    /// <summary>
    /// The flag is read from this one headset item. The plugin itself does not count wired
    /// headsets.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "IsMultipleWiredHeadsetsConnected", AllowConcurrentCalls = true)]
    public Task<bool> GetIsMultipleWiredHeadsetsConnectedAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).IsMultipleWiredHeadsetsConnected);

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "DeviceHandleId", AllowConcurrentCalls = true)]
    public Task<int> GetDeviceHandleIdAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).DeviceHandleId);

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Get, "IsAutoPowerOffSupported", AllowConcurrentCalls = true)]
    public Task<bool> GetIsAutoPowerOffSupportedAsync(ItemId item, CancellationToken e)
        => Task.FromResult(DeviceAt(item).IsAutoPowerOffSupported);

    /// <summary>
    /// The bool value is ignored. Any Set request triggers a factory reset.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Set, "FactoryReset")]
    public async Task SetFactoryResetAsync(ItemId item, bool newValue, CancellationToken e)
    {
        // DeviceAt runs before anything is sent to the device, so with no client or an unknown
        // item, no reset takes place and the exception surfaces through the returned task.
        var headsetDevice = DeviceAt(item);
        headsetDevice.FactoryReset();
        await Task.CompletedTask;
    }

    /// <summary>
    /// The device call runs synchronously. Awaiting the completed task only makes the method async,
    /// so any exception from DeviceAt or the device is surfaced through the returned Task.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Set, "AncMode")]
    public async Task SetAncModeAsync(ItemId item, int newValue, CancellationToken e)
    {
        var headsetDevice = DeviceAt(item);
        // The int goes to the device with no range check here. Any limit on valid modes is applied
        // by the device, if at all.
        headsetDevice.SetAncMode(newValue);
        await Task.CompletedTask;

    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Set, "AncGain")]
    public async Task SetAncGainAsync(ItemId item, int newValue, CancellationToken e)
    {
        var headsetDevice = DeviceAt(item);
        headsetDevice.SetAncGain(newValue);
        await Task.CompletedTask;
    }

    /// <summary>
    /// The preset index is passed through unchanged. If the device raises SelectedPresetChanged,
    /// subscribers see the new value.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Set, "SelectedPreset")]
    public async Task SetSelectedPresetAsync(ItemId item, int newValue, CancellationToken e)
    {
        var headsetDevice = DeviceAt(item);
        headsetDevice.SetSelectedPreset(newValue);
        await Task.CompletedTask;
    }

    /// <summary>
    /// This sets the on and off flag only. The level is written separately by
    /// SetSidetoneLevelAsync.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Set, "Sidetone")]
    public async Task SetSidetoneAsync(ItemId item, bool newValue, CancellationToken e)
    {
        var headsetDevice = DeviceAt(item);
        headsetDevice.SetSidetone(newValue);
        await Task.CompletedTask;
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Set, "SidetoneLevel")]
    public async Task SetSidetoneLevelAsync(ItemId item, int newValue, CancellationToken e)
    {
        var headsetDevice = DeviceAt(item);
        headsetDevice.SetSidetoneLevel(newValue);
        await Task.CompletedTask;
    }

    /// <summary>
    /// The commodity member WearDetection writes the device's IsWearDetectionEnabled flag, matching
    /// the getter and the WearDetectionChanged event.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Set, "WearDetection")]
    public async Task SetWearDetectionAsync(ItemId item, bool newValue, CancellationToken e)
    {
        var headsetDevice = DeviceAt(item);
        headsetDevice.SetIsWearDetectionEnabled(newValue);
        await Task.CompletedTask;
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Set, "IsWearDetectionMuteMicEnabled")]
    public async Task SetIsWearDetectionMuteMicEnabledAsync(ItemId item, bool newValue, CancellationToken e)
    {
        var headsetDevice = DeviceAt(item);
        headsetDevice.SetIsWearDetectionMuteMicEnabled(newValue);
        await Task.CompletedTask;
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Set, "IsWearDetectionPauseMusicEnabled")]
    public async Task SetIsWearDetectionPauseMusicEnabledAsync(ItemId item, bool newValue, CancellationToken e)
    {
        var headsetDevice = DeviceAt(item);
        headsetDevice.SetIsWearDetectionPauseMusicEnabled(newValue);
        await Task.CompletedTask;
    }

    /// <summary>
    /// The int is cast to the enum without a range check, so a value outside the enum still reaches
    /// the device.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Set, "WearDetectionQuickPause")]
    public async Task SetWearDetectionQuickPauseAsync(ItemId item, int newValue, CancellationToken e)
    {
        var headsetDevice = DeviceAt(item);
        // Example: newValue 7 is passed on as (WearDetectionQuickPause)7 even if the enum defines
        // no member with that value.
        headsetDevice.SetWearDetectionQuickPause((WearDetectionQuickPause)newValue);
        await Task.CompletedTask;
    }

    /// <summary>
    /// The int is cast to the enum without a range check, so a value outside the enum still reaches
    /// the device.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Set, "WearDetectionSensitivity")]
    public async Task SetWearDetectionSensitivityAsync(ItemId item, int newValue, CancellationToken e)
    {
        var headsetDevice = DeviceAt(item);
        headsetDevice.SetWearDetectionSensitivity((WearDetectionSensitivity)newValue);
        await Task.CompletedTask;
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Set, "BusyLight")]
    public async Task SetBusyLightAsync(ItemId item, bool newValue, CancellationToken e)
    {
        var headsetDevice = DeviceAt(item);
        headsetDevice.SetBusyLight(newValue);
        await Task.CompletedTask;
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Set, "VoiceGuidance")]
    public async Task SetVoiceGuidanceAsync(ItemId item, bool newValue, CancellationToken e)
    {
        var headsetDevice = DeviceAt(item);
        headsetDevice.SetVoiceGuidance(newValue);
        await Task.CompletedTask;
    }
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Set, "MicNCIncoming")]
    public async Task SetMicNCIncomingAsync(ItemId item, bool newValue, CancellationToken e)
    {
        var headsetDevice = DeviceAt(item);
        headsetDevice.SetMicNCIncoming(newValue);
        await Task.CompletedTask;
    }
    /// <summary>
    /// Each band setter writes one band. If the device then raises Band1GainChanged, subscribers
    /// get a BandsGainChanged carrying all five current gains.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Set, "Band1Gain")]
    public async Task SetBand1GainAsync(ItemId item, int newValue, CancellationToken e)
    {
        var headsetDevice = DeviceAt(item);
        headsetDevice.SetBand1Gain(newValue);
        await Task.CompletedTask;
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Set, "Band2Gain")]
    public async Task SetBand2GainAsync(ItemId item, int newValue, CancellationToken e)
    {
        var headsetDevice = DeviceAt(item);
        headsetDevice.SetBand2Gain(newValue);
        await Task.CompletedTask;
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Set, "Band3Gain")]
    public async Task SetBand3GainAsync(ItemId item, int newValue, CancellationToken e)
    {
        var headsetDevice = DeviceAt(item);
        headsetDevice.SetBand3Gain(newValue);
        await Task.CompletedTask;
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Set, "Band4Gain")]
    public async Task SetBand4GainAsync(ItemId item, int newValue, CancellationToken e)
    {
        var headsetDevice = DeviceAt(item);
        headsetDevice.SetBand4Gain(newValue);
        await Task.CompletedTask;
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Set, "Band5Gain")]
    public async Task SetBand5GainAsync(ItemId item, int newValue, CancellationToken e)
    {
        var headsetDevice = DeviceAt(item);
        headsetDevice.SetBand5Gain(newValue);
        await Task.CompletedTask;
    }

    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Set, "MicNoiseCancellation")]
    public async Task SetMicNoiseCancellationAsync(ItemId item, bool newValue, CancellationToken e)
    {
        var headsetDevice = DeviceAt(item);
        headsetDevice.SetMicNoiseCancellation(newValue);
        await Task.CompletedTask;
    }

    /// <summary>
    /// The boom mic setter writes the state only. The plugin does not check IsBoomMicSupported
    /// before calling the device.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Set, "BoomMic")]
    public async Task SetBoomMicAsync(ItemId item, bool newValue, CancellationToken e)
    {
        var headsetDevice = DeviceAt(item);
        headsetDevice.SetBoomMic(newValue);
        await Task.CompletedTask;

    }

    /// <summary>
    /// Unpairs only when the headset's parent is a dongle. For any other parent, the request does
    /// nothing. The bool value is ignored.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Set, "UnPair")]
    public async Task SetUnPairAsync(ItemId item, bool newValue, CancellationToken e)
    {
        var headsetDevice = DeviceAt(item);

        // A null parent fails the type test, so nothing is unpaired and no exception is thrown.
        // The method completes normally for every parent that is not a dongle.
        if (headsetDevice.ParentPhysicalDevice is IPhysicalAudioDeviceDongle physicalAudioDeviceDongle)
        {
            // The dongle receives the headset's Id as text, not the commodity item id.
            physicalAudioDeviceDongle.UnPair(headsetDevice.Id.ToString());
        }
        await Task.CompletedTask;
    }

    /// <summary>
    /// These two auto power off setters carry AllowConcurrentCalls = true, which none of the other
    /// setters have.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Set, "IsAutoPowerOffEnabled", AllowConcurrentCalls = true)]
    public async Task SetIsAutoPowerOffEnabledAsync(ItemId item, bool newValue, CancellationToken e)
    {
        var headsetDevice = DeviceAt(item);
        headsetDevice.SetIsAutoPowerOffEnabled(newValue);
        await Task.CompletedTask;
    }

    /// <summary>
    /// The interval is passed as a raw int with no range check here. IsAutoPowerOffEnabled is a
    /// separate property and is not changed by this call.
    /// </summary>
    [CommoditySupport(typeof(IHeadsetCommodity), CommodityOperation.Set, "AutoPowerOffInterval", AllowConcurrentCalls = true)]
    public async Task SetAutoPowerOffIntervalAsync(ItemId item, int newValue, CancellationToken e)
    {
        var headsetDevice = DeviceAt(item);
        headsetDevice.SetAutoPowerOffInterval(newValue);
        await Task.CompletedTask;
    }
    #endregion method member functions

    #region plugin native functions

    /// <summary>
    /// The single lookup used by every getter and setter. It throws NotSupportedException while no
    /// client is connected, so callers see the same "not ready" error as the enumerator.
    /// </summary>
    private ILogicalDeviceHeadset DeviceAt(ItemId item)
    {
        if (_deviceFilterManager == null)
        {
            throw new NotSupportedException("Client is not ready");
        }
        // The generic argument fixes the result type to ILogicalDeviceHeadset, which lets every
        // getter and setter use headset members directly. The manager alone decides how an item
        // maps to a device.
        return _deviceFilterManager.DeviceAt<ILogicalDeviceHeadset>(item);
    }

    /// <summary>
    /// Raises an event on an explicit item. It is used for the collection-level events Connected,
    /// Disconnected and PeripheralServiceStatusChanged.
    /// </summary>
    private void InvokeEvent<TEventArgs>(ItemId item, string eventName, TEventArgs eventArgs) where TEventArgs : EventArgs => _eventHandlers.InvokeEvent(item, eventName, eventArgs);

    /// <summary>
    /// Maps a device to its peripheral item by asking the filter manager for the device's index.
    /// For example, the device at index 2 becomes the item built from PeripheralItem and 2. Nothing
    /// is sent while no client is connected. A device the manager cannot index is logged and its
    /// event is dropped, so a late device callback cannot throw into the device layer.
    /// </summary>
    private void InvokeEvent<TEventArgs>(IDevice device, string eventName, TEventArgs eventArgs)
        where TEventArgs : EventArgs
    {
        if (_deviceFilterManager != null)
        {
            try
            {
                // The index is looked up on every event rather than stored when listeners are
                // attached, so each event is addressed by the device's position in the list at the
                // moment it is raised.
                int instanceId = _deviceFilterManager.DeviceIndex(device.Id);
                // PeripheralItemId combines the collection name and the index. ToItemId converts
                // it for the explicit-item overload, which hands it to _eventHandlers.
                PeripheralItemId peripheralItemId = new(PeripheralItem, instanceId);
                InvokeEvent(peripheralItemId.ToItemId(), eventName, eventArgs);
            }
            catch (NotSupportedException e)
            {
                // Only NotSupportedException is caught. Exceptions of any other type from the
                // lookup or from raising the event propagate to whoever raised the device event.
                _log.Error("Failed to invoke device event: " + e.Message);
            }
        }
    }

    /// <summary>
    /// Item name for the headset collection. Device items are this name plus the device index, and
    /// it is also the item that receives service status events.
    /// </summary>
    const string PeripheralItem = "TorritixPeripheral.Headset";
    #endregion plugin native functions

    #region commodity class members
    /// <summary>
    /// Guards swaps of _client and _deviceFilterManager and the replay and teardown loops. Getters
    /// read _deviceFilterManager without taking it.
    /// </summary>
    private object _lock = new object();
    /// <summary>
    /// Holds the same GUID text as the DtpPlugin attribute on the class.
    /// </summary>
    private const string DtpPluginId = "{86037d2f-ed7c-45fe-a5c8-b49859a6b841}";
    private const string PluginName = "Torritix Headset Peripheral Commodity";
    /// <summary>
    /// Passed to the base constructor, and used nowhere else in this class.
    /// </summary>
    private const string LogId = "HeadsetCommodity";
    private const string PluginDescription = "Handle Headset commodities core properties and events.";
    /// <summary>
    /// Readonly and assigned once, in the constructor before any status handler is attached. It
    /// therefore outlives every client change and keeps subscriptions across disconnects.
    /// </summary>
    private readonly EventHandlerIndex _eventHandlers;
    /// <summary>
    /// Null means not ready. It is set only in OnClientConnected and cleared only in
    /// OnClientDisconnected, both under _lock, and it is read without the lock by getters, setters
    /// and InvokeEvent.
    /// </summary>
    private DeviceFilterManager _deviceFilterManager;
    #endregion commodity class members
}
