/*
 * Exposes the broker client's keyboard peripherals to the host as commodity items, getters,
 * setters and events. When the broker reports a Ready client, OnClientConnected subscribes to the
 * client's raw input, collaboration and lock-key events and builds a filter manager for USB
 * keyboard and keyboard-dongle device types, attaching listeners to each device it lists or later
 * adds. Tagged operations resolve an ItemId to a logical IO device through that manager, and
 * Add/Remove methods store observers in _eventHandlers, which every InvokeEvent overload feeds.
 * The _client and _deviceFilterManager fields are the shared state, and lookups, enumeration and
 * broadcasts throw until a client connects.
 */
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Commodity.Peripheral;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.Peripheral;
using Torritix.TechHub.Common.PluginInterfaces.Commodity;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Peripheral.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using JalraRix.DPeM.Broker;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using PelneVio.Common.Enums;
using Newtonsoft.Json;

namespace Torritix.TechHub.Plugins
{
    /// <summary>
    /// The class implements no IKeyboardCommodity interface itself. Each operation is tied to that
    /// interface only through the CommoditySupport, ItemEnumerator and OperationSupportChecker
    /// attributes on its methods, so a new operation needs a matching attribute with the right
    /// CommodityOperation and member name, or it is not linked to the interface.
    /// </summary>
    [DtpPlugin(DtpPluginId, PluginName, PluginDescription)]
    public class KeyboardCommodity : BaseCommoditySupportPlugin
    {
        /// <summary>
        /// Replaced on every Ready status and set back to null on disconnect. Writes happen under
        /// _lock, but the getters and the recording calls read it without the lock and treat null
        /// as "not connected".
        /// </summary>
        IClient? _client;

        #region Plugin Constants
        /// <summary>
        /// The braced GUID string is handed to the DtpPlugin attribute as the plugin's identity,
        /// together with the name and description constants below.
        /// </summary>
        private const string DtpPluginId = "{ab63559e-2139-49c1-aba7-73c5ddd29e4c}";
        private const string PluginName = "Torritix Keyboard Peripheral Commodity";
        /// <summary>
        /// Passed to the base constructor. The _log field used throughout the class is not declared
        /// here, so it comes from BaseCommoditySupportPlugin.
        /// </summary>
        private const string LogId = "KeyboardCmmdty";
        private const string PluginDescription = "Handle keyboard commodities core properties and events.";
        #endregion

        #region Private Variables
        /// <summary>
        /// The shared item id string. It is the item that list operations,
        /// PeripheralServiceStatusChanged, Connected and Disconnected are raised on. It is also the
        /// prefix that the per-device item ids are built from, both in PeripheralListFormatter and
        /// in the IDevice overload of InvokeEvent.
        /// </summary>
        private readonly string PeripheralItem;
        /// <summary>
        /// Holds the observers added through the Register methods. Each one is added with an item
        /// and an event name, and every InvokeEvent overload in this class ends in its InvokeEvent
        /// with the same item and name.
        /// </summary>
        readonly EventHandlerIndex _eventHandlers;
        /// <summary>
        /// Non-null only between OnClientConnected and OnClientDisconnected. Its null check serves
        /// as the connection test in DeviceAt, GetIOPeripheralList, SupportCheckerAsync,
        /// OnPeripheralAdded, OnPeripheralRemoved and the IDevice overload of InvokeEvent.
        /// </summary>
        DeviceFilterManager? _deviceFilterManager;
        #endregion

        #region Constructor

        /// <summary>
        /// Serializes connect, disconnect and peripheral add/remove, so that a device event cannot
        /// interleave with the client or filter manager being swapped.
        /// </summary>
        private object _lock;

        /// <summary>
        /// Subscribes to status changes before it checks for an impersonated client that already
        /// exists. That way a client that becomes ready during construction is either picked up
        /// here or reported through the event.
        /// </summary>
        public KeyboardCommodity(IAgent agent) : base(LogId)
        {
            // Assigned first, because OnClientConnected further down can already raise Connected
            // events that build item ids from this string.
            PeripheralItem = "TorritixPeripheral.Keyboard";

            // The lock object has to exist before the status event is subscribed and before
            // OnClientConnected runs, because a lock statement on a null object throws
            // ArgumentNullException.
            _lock = new object();
            // Created with the base class's logger, and before any path below can raise an event
            // through it.
            _eventHandlers = new(_log);

            // StatusEvent is static, so the handler is attached to the broker's Client type rather
            // than to one instance. From this point a status change can reach Client_StatusEvent,
            // possibly before the constructor has finished.
            JalraRix.DPeM.Broker.Client.StatusEvent += Client_StatusEvent;
            
            // When a client is already available at startup, it is wired up at once instead of
            // waiting for a Ready status.
            var impersonatedClient = JalraRix.DPeM.Broker.Client.StartImpersonator();
            // A null result means no client exists yet, and setup waits for a Ready status through
            // Client_StatusEvent.
            if (null != impersonatedClient)
            {
                // Runs the same setup as a Ready status, but this path raises no
                // PeripheralServiceStatusChanged, so listeners get no status event for a client
                // found at startup.
                OnClientConnected(impersonatedClient);
            }
        }

        /// <summary>
        /// Any status other than Ready, and a Ready status that arrives with a null client, are
        /// both treated as a disconnect. Either way, listeners receive
        /// PeripheralServiceStatusChanged afterwards with the status name.
        /// </summary>
        void Client_StatusEvent(ClientStatus status, IClient? client)
        {
            // Both conditions are needed for a connect. For example, Ready with a null client
            // calls OnClientDisconnected and is then still reported as "Ready" in the
            // PeripheralServiceStatusChanged event below.
            if (ClientStatus.Ready == status && null != client)
            {
                OnClientConnected(client);
            }
            else
            {
                // Costs nothing when already disconnected: with both fields null,
                // OnClientDisconnected only logs and raises no events.
                OnClientDisconnected();
            }

            // Raised after the connect or disconnect work, so a listener that reacts by querying
            // the plugin sees the new state.
            InvokeEvent(new ItemId(PeripheralItem), "PeripheralServiceStatusChanged", new PeripheralServiceStatusChangedArgs(status.ToString()));
        }

        /// <summary>
        /// A second Ready without a disconnect in between would subscribe the handlers again on the
        /// new client and replace the filter manager without unsubscribing the old one.
        /// </summary>
        void OnClientConnected(IClient client)
        {
            // Logged before the lock is taken, so the message can appear while another connect or
            // disconnect still holds _lock.
            _log.Info("Client is connected.");

            // Held for the whole swap and for the initial device loop, so a PeripheralAdded or
            // PeripheralRemoved raised on another thread waits until every present device has been
            // reported.
            lock (_lock)
            {
                // A replaced client and filter manager are released first, so their handlers no
                // longer call into this plugin.
                if (null != _client || null != _deviceFilterManager)
                {
                    // Because this runs inside the same lock, the old client's devices are
                    // reported Disconnected before any device of the new client is reported
                    // Connected.
                    OnClientDisconnected();
                }
                // Assigned before the filter manager exists. A getter that reads _client without
                // the lock can therefore see a connected client while _deviceFilterManager is
                // still null.
                _client = client;

                // Every handler added to the client here must have a matching removal in
                // OnClientDisconnected, or it keeps calling into the plugin after the client is
                // dropped. The raw input, collaboration and lock-key handlers are broadcast to all
                // items, unlike the per-device handlers attached in AddPeripheralListeners.
                _client.RawInputManager.IsRecordingInProgressChanged += OnKeystrokeRecordingStateChanged;
                _client.RawInputManager.DisplayDataChanged += OnKeystrokeDisplayDataChanged;

                // The three CTKMessageHelper handlers are the methods in the Callbacks region
                // without the On prefix. Each turns a plain value into a broadcast event with one
                // argument.
                _client.CTKMessageHelper.CollaborationMsgChanged += CollaborationMsgChanged;
                _client.CTKMessageHelper.CollabMultipleCallsDetectedChanged += CollabMultipleCallsDetectedChanged;
                _client.CTKMessageHelper.IsZoomMultipleCallsDetectedChanged += IsZoomMultipleCallsDetectedChanged;

                // All three lock-key notifications end in the single OSDEventsChanged event, told
                // apart by the overlay key passed in the args.
                _client.SettingsManager.CapsLockNotification += OnCapsLockNotification;
                _client.SettingsManager.ScrollLockNotification += OnScrollLockNotification;
                _client.SettingsManager.NumLockNotification += OnNumLockNotification;

                // The filter is limited to USB keyboards and keyboard dongles. It has to exist
                // before the initial list is read, because GetThisPeripheralList throws while the
                // filter is null.
                _deviceFilterManager = new(_log, _client.DeviceManager, DeviceInterfaceType.USB, new List<DeviceType>() { DeviceType.Keyboard, DeviceType.KeyboardDongle });
                // Devices that arrive or leave later come through these two handlers. Both take
                // _lock, so if they are raised on another thread while this method is still
                // running, they wait until the initial list below has been processed.
                _deviceFilterManager.PeripheralAdded += OnPeripheralAdded;
                _deviceFilterManager.PeripheralRemoved += OnPeripheralRemoved;

                // Devices that are already present raise no PeripheralAdded, so each one is added
                // by hand to attach its listeners and raise Connected. This runs while _lock is
                // held. The lock is reentrant for the same thread, so OnPeripheralAdded does not
                // block.
                var initialPeripheralList = GetThisPeripheralList();
                foreach (var device in initialPeripheralList)
                {
                    // Each call attaches the device listeners and raises Connected on the shared
                    // item with the device Guid as a string.
                    OnPeripheralAdded(device);
                }
            }
        }

        /// <summary>
        /// Unsubscribes the client handlers in the same order they were added. It then reports
        /// every known device as Disconnected before the filter manager is dropped.
        /// </summary>
        void OnClientDisconnected()
        {
            // Logged outside the lock, as in OnClientConnected.
            _log.Info("Client is disconnected.");

            lock (_lock)
            {
                // Only the client's handlers are removed here. The firmware lambda and the
                // ILogicalDevice3 handlers from AddPeripheralListeners stay on the device objects,
                // and once the filter manager is null their events reach the IDevice overload of
                // InvokeEvent, which then raises nothing.
                if (null != _client)
                {
                    _client.RawInputManager.IsRecordingInProgressChanged -= OnKeystrokeRecordingStateChanged;
                    _client.RawInputManager.DisplayDataChanged -= OnKeystrokeDisplayDataChanged;

                    _client.CTKMessageHelper.CollaborationMsgChanged -= CollaborationMsgChanged;
                    _client.CTKMessageHelper.CollabMultipleCallsDetectedChanged -= CollabMultipleCallsDetectedChanged;
                    _client.CTKMessageHelper.IsZoomMultipleCallsDetectedChanged -= IsZoomMultipleCallsDetectedChanged;

                    _client.SettingsManager.CapsLockNotification -= OnCapsLockNotification;
                    _client.SettingsManager.ScrollLockNotification -= OnScrollLockNotification;
                    _client.SettingsManager.NumLockNotification -= OnNumLockNotification;

                    // Readers outside the lock use _client with the ?. operator, which reads the
                    // field once, so they see either the old client or null and never a
                    // half-cleared one.
                    _client = null;
                }

                if (null != _deviceFilterManager)
                {
                    // Unsubscribed before the final list is read, so the manager cannot raise a
                    // new add or remove into this plugin while the teardown loop runs.
                    _deviceFilterManager.PeripheralAdded -= OnPeripheralAdded;
                    _deviceFilterManager.PeripheralRemoved -= OnPeripheralRemoved;

                    // The device list has to be read before _deviceFilterManager is set to null.
                    // OnPeripheralRemoved also ignores calls once the manager is null, so this
                    // order is required.
                    var peripheralList = GetThisPeripheralList();
                    foreach (var device in peripheralList)
                    {
                        // OnPeripheralRemoved takes _lock again. This works because the same
                        // thread already holds it, and C# lock is reentrant for the owning thread.
                        OnPeripheralRemoved(device.Id);
                    }

                    // From here on GetThisPeripheralList, DeviceAt and ItemEnumerator throw
                    // NotSupportedException, and SupportCheckerAsync answers false.
                    _deviceFilterManager = null;
                }
            }
        }
        
        /// <summary>
        /// Ignored once the filter manager is gone, so a late add after disconnect raises no
        /// Connected event.
        /// </summary>
        void OnPeripheralAdded(IDevice device)
        {
            lock (_lock)
            {
                if (null == _deviceFilterManager)
                {
                    return;
                }

                // Listeners are attached before Connected is raised, so a property event that the
                // device fires right after the announcement already reaches subscribers.
                AddPeripheralListeners(device);

                // Connected is raised on the shared item, not on the device's own item. It carries
                // the device Guid in string form rather than the index-based item id used by the
                // per-device events.
                InvokeEvent(new ItemId(PeripheralItem), "Connected", new ConnectedArgs(device.Id.ToString()));
            }
        }

        /// <summary>
        /// Receives only a Guid, so it cannot detach device listeners. Its only effect is raising
        /// Disconnected on the shared item with the Guid string, the same form that Connected used.
        /// </summary>
        void OnPeripheralRemoved(Guid guid)
        {
            lock (_lock)
            {
                if (null == _deviceFilterManager)
                {
                    return;
                }

                InvokeEvent(new ItemId(PeripheralItem), "Disconnected", new DisconnectedArgs(guid.ToString()));
            }
        }

        /// <summary>
        /// The per-device lambda handlers are never removed. The firmware handler is attached even
        /// to not-supported devices of another attached type, before the early return below.
        /// </summary>
        void AddPeripheralListeners(IDevice device)
        {
            // FirmwareVersionChanged passes only the new version, so the lambda captures device to
            // give the handler the device it belongs to. An anonymous lambda like this cannot be
            // removed later with -=.
            device.FirmwareVersionChanged += (uint version) =>
            {
                OnFirmwareVersionChanged(device, version);
            };

            // An end-of-life device attached as something other than a keyboard gets no property
            // listeners.
            if (device is ILogicalDeviceNotSupported notSupportedDevice && notSupportedDevice.AttachedDeviceType != NotSupportedAttachedDeviceType.Keyboard)
            {
                // The message does not name the device or its attached type, so the log shows only
                // that some device was skipped.
                _log.Info($"Unsupported device type detected: not this type");
                return;
            }

            // Only devices that implement ILogicalDevice3 report battery, pairing, backlight and
            // collaboration changes. Other devices raise firmware events only.
            if (device is ILogicalDevice3 device3)
            {
                // These handlers receive the device as their first argument. A single set of
                // methods can therefore serve every device, and each event is routed to the right
                // per-device item through the IDevice overload of InvokeEvent.
                device3.BatteryLevelChanged += OnBatteryLevelChanged;
                device3.BatteryStatusChanged += OnBatteryStatusChanged;
                device3.InstanceNumberChanged += OnInstanceNumberChanged;
                device3.PairedHostNameChanged += OnPairedHostNameChanged;
                device3.BackLightingControlsChanged += OnBackLightingControlsChanged;
                device3.BackLightingLevelChanged += OnBackLightingLevelChanged;
                device3.IsCollaborationBlinkEffectEnableChanged += OnIsCollaborationBlinkEffectEnableChanged;
                device3.IsCollaborationDoubleTapEnableChanged += OnIsCollaborationDoubleTapEnableChanged;
                device3.IsCollaborationCameraEnableChanged += OnIsCollaborationCameraEnableChanged;
                device3.IsCollaborationChatEnableChanged += OnIsCollaborationChatEnableChanged;
                device3.IsCollaborationKeyEnableChanged += OnIsCollaborationKeyEnableChanged;
                device3.IsCollaborationMicEnableChanged += OnIsCollaborationMicEnableChanged;
                device3.IsCollaborationScreenShareEnableChanged += OnIsCollaborationScreenShareEnableChanged;
            }
        }

        void OnFirmwareVersionChanged(IDevice device, uint newFirmwareVersion)
        {
            // This reads device.FirmwareVersion rather than the newFirmwareVersion argument, so
            // the payload shows whatever the device property holds when the handler runs. It uses
            // plain "X4" hex with no dots, for example "1A2B", unlike the dotted form returned by
            // GetFirmwareVersionAsync.
            InvokeEvent(device, "FirmwareVersionChanged", new FirmwareVersionChangedArgs(device.Id.ToString(), device.FirmwareVersion.ToString("X4")));
        }

        /// <summary>
        /// Like the other device handlers below, this passes the device to the IDevice overload of
        /// InvokeEvent. The event lands on that device's per-device item, and the args repeat the
        /// device Guid as a string.
        /// </summary>
        void OnBatteryStatusChanged(ILogicalDevice device, BatteryStatus newBatteryStatus)
        {
            InvokeEvent(device, "BatteryStatusChanged", new BatteryStatusChangedArgs(device.Id.ToString(), newBatteryStatus));
        }

        void OnBatteryLevelChanged(ILogicalDevice device, int newBatteryLevel)
        {
            InvokeEvent(device, "BatteryLevelChanged", new BatteryLevelChangedArgs(device.Id.ToString(), newBatteryLevel));
        }

        void OnInstanceNumberChanged(ILogicalDevice3 device, int newInstanceNumber)
        {
            InvokeEvent(device, "InstanceNumberChanged", new InstanceNumberChangedArgs(device.Id.ToString(), newInstanceNumber));
        }

        /// <summary>
        /// The index is forwarded unchanged next to the new name, so subscribers decide which of
        /// PairedHostName1 to PairedHostName3 it refers to.
        /// </summary>
        void OnPairedHostNameChanged(ILogicalDevice3 device, int index, string newHostName)
        {
            InvokeEvent(device, "PairedHostNameChanged", new PairedHostNameChangedArgs(device.Id.ToString(), index, newHostName));
        }

        void OnBackLightingLevelChanged(ILogicalDevice3 device, int newBackLightingLevel)
        {
            InvokeEvent(device, "BackLightingLevelChanged", new BackLightingLevelChangedArgs(device.Id.ToString(), newBackLightingLevel));
        }

        void OnBackLightingControlsChanged(ILogicalDevice3 device, int newBackLightingControls)
        {
           InvokeEvent(device, "BackLightingControlsChanged", new BackLightingControlsChangedArgs(device.Id.ToString(), newBackLightingControls));
        }

        void OnIsCollaborationBlinkEffectEnableChanged(ILogicalDevice3 device, bool value)
        {
            InvokeEvent(device, "IsCollaborationBlinkEffectEnableChanged", new IsCollaborationBlinkEffectEnableChangedArgs(device.Id.ToString(), value));
        }

        void OnIsCollaborationDoubleTapEnableChanged(ILogicalDevice3 device, bool value)
        {
            InvokeEvent(device, "IsCollaborationDoubleTapEnableChanged", new IsCollaborationDoubleTapEnableChangedArgs(device.Id.ToString(), value));
        }

        void OnIsCollaborationCameraEnableChanged(ILogicalDevice3 device, bool value)
        {
            InvokeEvent(device, "IsCollaborationCameraEnableChanged", new IsCollaborationCameraEnableChangedArgs(device.Id.ToString(), value));
        }

        void OnIsCollaborationChatEnableChanged(ILogicalDevice3 device, bool value)
        {
            InvokeEvent(device, "IsCollaborationChatEnableChanged", new IsCollaborationChatEnableChangedArgs(device.Id.ToString(), value));
        }

        void OnIsCollaborationKeyEnableChanged(ILogicalDevice3 device, bool value)
        {
            InvokeEvent(device, "IsCollaborationKeyEnableChanged", new IsCollaborationKeyEnableChangedArgs(device.Id.ToString(), value));
        }

        void OnIsCollaborationMicEnableChanged(ILogicalDevice3 device, bool value)
        {
            InvokeEvent(device, "IsCollaborationMicEnableChanged", new IsCollaborationMicEnableChangedArgs(device.Id.ToString(), value));
        }

        void OnIsCollaborationScreenShareEnableChanged(ILogicalDevice3 device, bool value)
        {
            InvokeEvent(device, "IsCollaborationScreenShareEnableChanged", new IsCollaborationScreenShareEnableChangedArgs(device.Id.ToString(), value));
        }

        #endregion

        #region Callbacks

        /// <summary>
        /// The handlers in this region have no device argument, so they use the broadcast overload
        /// of InvokeEvent. Subscribers on the shared item and on every per-device item all receive
        /// the same args object.
        /// </summary>
        void CollaborationMsgChanged(CollaborationMsg msg)
        {
            InvokeEvent("CollaborationMsgChanged", new CollaborationMsgChangedArgs(msg));
        }

        void IsZoomMultipleCallsDetectedChanged(bool newValue)
        {
            InvokeEvent("IsZoomMultipleCallsDetectedChanged", new IsZoomMultipleCallsDetectedChangedArgs(newValue));
        }

        void CollabMultipleCallsDetectedChanged(bool newValue)
        {
            InvokeEvent("CollabMultipleCallsDetectedChanged", new CollabMultipleCallsDetectedChangedArgs(newValue));
        }

        /// <summary>
        /// Raised whenever the client's RawInputManager reports a change in recording state,
        /// including changes that StartKeystrokeRecording or StopKeystrokeRecording started through
        /// the getters below.
        /// </summary>
        void OnKeystrokeRecordingStateChanged(bool isRecording)
        {
            InvokeEvent("KeystrokeRecordingStateChanged", new KeystrokeRecordingStateChangedArgs(isRecording));
        }

        void OnKeystrokeDisplayDataChanged(string displayData)
        {
            InvokeEvent("KeystrokeDisplayDataChanged", new KeystrokeDisplayDataChangedArgs(displayData));
        }

        /// <summary>
        /// The three lock-key overlays share one event name and are told apart by their overlay
        /// key. The value is sent as the string "True" or "False".
        /// </summary>
        private void OnCapsLockNotification(bool newValue)
        {
            InvokeEvent("OSDEventsChanged", new OSDEventsChangedArgs("Overlay_CapsLock", newValue.ToString()));
        }

        private void OnScrollLockNotification(bool newValue)
        {
            InvokeEvent("OSDEventsChanged", new OSDEventsChangedArgs("Overlay_ScrollLock", newValue.ToString()));
        }

        private void OnNumLockNotification(bool newValue)
        {
            InvokeEvent("OSDEventsChanged", new OSDEventsChangedArgs("Overlay_NumLock", newValue.ToString()));
        }
        #endregion

        #region Operation Handlers

        #region Configuration

        #region Generic Device Info

        /// <summary>
        /// Every getter carries AllowConcurrentCalls = true, while the setters in the Setters
        /// region leave it out. Both list getters read the filtered device list fresh on each call.
        /// </summary>
        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.DeviceItems), AllowConcurrentCalls = true)]
        public Task<string[]> GetDeviceItemsAsync(ItemId item, CancellationToken e)
        {
            // These list operations accept only the shared PeripheralItem id. A per-device item id
            // is rejected.
            if (item.ToString() != PeripheralItem)
                throw new NotSupportedException($"Invalid Item: {item}");

            // These methods are not async. An exception such as the NotSupportedException from
            // GetThisPeripheralList is therefore thrown directly from the call, instead of being
            // stored in the returned task.
            return Task.FromResult(new PeripheralListFormatter(PeripheralItem, GetThisPeripheralList()).GetDeviceItems());
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.DeviceItemsEx), AllowConcurrentCalls = true)]
        public Task<JArray> GetDeviceItemsExAsync(ItemId item, CancellationToken e)
        {
            if (item.ToString() != PeripheralItem)
                throw new NotSupportedException($"Invalid Item: {item}");

            // JArray.FromObject serializes the formatter's result with Json.NET's default
            // serializer, so the JSON shape follows the public members of the type that
            // GetDeviceItemsEx returns.
            return Task.FromResult(JArray.FromObject(new PeripheralListFormatter(PeripheralItem, GetThisPeripheralList()).GetDeviceItemsEx()));
        }

        #endregion

        #region Per Device Info

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.InterfaceType), AllowConcurrentCalls = true)]
        public Task<DeviceInterfaceType> GetInterfaceTypeAsync(ItemId item, CancellationToken e)
        {
            // The per-device getters pass the item straight to DeviceAt. Unlike the list getters,
            // they do not check it against the shared item themselves, and they throw "Client is
            // not ready" while disconnected.
            return Task.FromResult(DeviceAt(item).InterfaceType);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.DeviceName), AllowConcurrentCalls = true)]
        public Task<string> GetDeviceNameAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).Name);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.DeviceId), AllowConcurrentCalls = true)]
        public Task<string> GetDeviceIdAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).Id.ToString());
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.CloudDeviceType), AllowConcurrentCalls = true)]
        public Task<string> GetCloudDeviceTypeAsync(ItemId item, CancellationToken e)
        {
            // The check is the reverse of the one in the list getters. The shared PeripheralItem
            // is refused here, because only a per-device item has a model number.
            if (item.ToString() == PeripheralItem)
                throw new NotSupportedException($"Invalid Item: {item}");

            // A null ModelNumber would make the dictionary lookup below throw
            // ArgumentNullException, because Dictionary keys cannot be null.
            string model = DeviceAt(item).ModelNumber;

            // For example, a device whose model is "KB555" returns "Keyboard". An unlisted model
            // returns the enum name "UnknowPeripheral", spelled as the enum member is.
            if (ModelToCloudTypeMap.TryGetValue(model, out var deviceType))
            {
                return Task.FromResult(deviceType.ToString());
            }

            return Task.FromResult(CloudDeviceType.UnknowPeripheral.ToString());
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.PluginId), AllowConcurrentCalls = true)]
        public Task<string> GetPluginIdAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).PluginId);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.ODMId), AllowConcurrentCalls = true)]
        public Task<int> GetODMIdAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).ODMId);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.DeviceType), AllowConcurrentCalls = true)]
        public Task<string> GetDeviceTypeAsync(ItemId item, CancellationToken e)
        {
            // Returns the enum name of the logical device's Type, not a number.
            return Task.FromResult(DeviceAt(item).Type.ToString());
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.FirmwareVersion), AllowConcurrentCalls = true)]
        public Task<string> GetFirmwareVersionAsync(ItemId item, CancellationToken e)
        {
            // Formatted as uppercase hex with at least four digits, the same way the
            // FirmwareVersionChanged event reports it, except that this getter separates the
            // digits with dots.
            string firmwareVersion = DeviceAt(item).FirmwareVersion.ToString("X4");
            // The pattern ".{1}" matches each character and the replacement appends a dot, and
            // Substring then drops the final dot. For example, 0x1A2B gives "1A2B", which becomes
            // "1A2B" with a dot after each character, and the substring of length 4*2-1=7 is
            // "1.A.2.B". A five-digit value such as 0x12345 gives "1.2.3.4.5".
            return Task.FromResult(Regex.Replace(firmwareVersion, ".{1}", "$0.").Substring(0, firmwareVersion.Length * 2 - 1));
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.ModelNumber), AllowConcurrentCalls = true)]
        public Task<string> GetModelNumberAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).ModelNumber.ToString());
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.InstanceNumber), AllowConcurrentCalls = true)]
        public Task<int> GetInstanceNumberAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).InstanceNumber);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.InstanceId), AllowConcurrentCalls = true)]
        public Task<int> GetInstanceIdAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).InstanceId);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.PhysicalDeviceFirmwareVersion), AllowConcurrentCalls = true)]
        public Task<string> GetPhysicalDeviceFirmwareVersionAsync(ItemId item, CancellationToken e)
        {
            // Reads the parent physical device rather than the logical one and uses plain
            // ToString, so it does not get the hex, dotted form that GetFirmwareVersionAsync
            // produces.
            return Task.FromResult(DeviceAt(item).ParentPhysicalDevice.FirmwareVersion.ToString());
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.ParentDeviceType), AllowConcurrentCalls = true)]
        public Task<string> GetParentDeviceTypeAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).ParentPhysicalDevice.Type.ToString());
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.IsNotSupportedEOLDevice), AllowConcurrentCalls = true)]
        public Task<bool> GetIsNotSupportedEOLDeviceAsync(ItemId item, CancellationToken e)
        {
            // True for end-of-life devices that the client wraps as not supported.
            return Task.FromResult(DeviceAt(item) is ILogicalDeviceNotSupported);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.ColorCode), AllowConcurrentCalls = true)]
        public Task<int> GetColorCodeAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).ColorCode);
        }

        #endregion

        #endregion

        #region Operation

        #region Generic Device Info

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.IsBatteryLevelSupported), AllowConcurrentCalls = true)]
        public Task<bool> GetIsBatteryLevelSupportedAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).IsBatteryLevelSupported);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.BatteryLevel), AllowConcurrentCalls = true)]
        public Task<int> GetBatteryLevelAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).BatteryLevel);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.DeviceBatteryStatus), AllowConcurrentCalls = true)]
        public Task<string> GetDeviceBatteryStatusAsync(ItemId item, CancellationToken e)
        {
            // Returns the BatteryStatus enum name as text. BatteryStatusChanged instead passes the
            // enum value itself in its args.
            return Task.FromResult(DeviceAt(item).BatteryStatus.ToString());
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.TotalNumberOfPairedHostName), AllowConcurrentCalls = true)]
        public Task<int> GetTotalNumberOfPairedHostNameAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).TotalNumberOfPaiedHostName);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.PairingStatusName), AllowConcurrentCalls = true)]
        public Task<string> GetPairingStatusAsync(ItemId item, CancellationToken e)
        {
            // A new DongleModel is built from the parent physical device on every call, so nothing
            // is cached between requests.
            return Task.FromResult(new DongleModel(DeviceAt(item).ParentPhysicalDevice).PairingStatus);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.MaxPairingSlots), AllowConcurrentCalls = true)]
        public Task<int> GetMaxPairingSlotsAsync(ItemId item, CancellationToken e)
        {
            // This getter and PairedDeviceCount each build their own DongleModel from the parent
            // physical device, so values read through separate calls can come from different
            // moments.
            return Task.FromResult(new DongleModel(DeviceAt(item).ParentPhysicalDevice).MaxPairingSlots);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.PairedDeviceCount), AllowConcurrentCalls = true)]
        public Task<int> GetPairedDeviceCountAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(new DongleModel(DeviceAt(item).ParentPhysicalDevice).PairedDeviceCount);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.PairedHostName1), AllowConcurrentCalls = true)]
        public Task<string> GetPairedHostName1Async(ItemId item, CancellationToken e)
        {
            // The three host-name getters map one-to-one to fixed slots, while
            // PairedHostNameChanged reports a slot by index together with the new name.
            return Task.FromResult(DeviceAt(item).PairedHostName1);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.PairedHostName2), AllowConcurrentCalls = true)]
        public Task<string> GetPairedHostName2Async(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).PairedHostName2);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.PairedHostName3), AllowConcurrentCalls = true)]
        public Task<string> GetPairedHostName3Async(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).PairedHostName3);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.ProgrammableKeys), AllowConcurrentCalls = true)]
        public Task<JArray> GetProgrammableKeysAsync(ItemId item, CancellationToken e)
        {
            // The keys come from the global profile, whereas assignable and assigned actions come
            // from the currently active profile. A missing profile yields an empty array instead
            // of an error.
            JArray programmableKeys = JArray.FromObject(DeviceAt(item).GlobalProfile?.ProgrammableKeys ?? new List<IProgrammableKey>()); 
            // The whole JSON array is written to the Info log on every call, as it also is for
            // assignable and assigned actions.
            _log.Info($"Programmable Keys JSON: {programmableKeys}");

            return Task.FromResult(programmableKeys);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.AssignableActions), AllowConcurrentCalls = true)]
        public Task<JArray> GetAssignableActionsAsync(ItemId item, CancellationToken e)
        {
            var logicalDevice = DeviceAt(item);
            // The ?? fallback yields an empty JSON array only when both profiles are null. An
            // existing profile whose list is null would also fall back to the empty list.
            var assignableActions = JArray.FromObject(CurrentActiveProfile(logicalDevice)?.AssignableActions ?? new List<IAssignableAction>());
            _log.Info($"Assignable Actions JSON: {assignableActions}");

            return Task.FromResult(assignableActions);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.AssignedActions), AllowConcurrentCalls = true)]
        public Task<JArray> GetAssignedActionsAsync(ItemId item, CancellationToken e)
        {
            var logicalDevice = DeviceAt(item);
            var assignedActions = JArray.FromObject(CurrentActiveProfile(logicalDevice)?.AssignedActions ?? new List<IAssignedAction>());
            _log.Info($"Assigned Actions JSON: {assignedActions}");

            return Task.FromResult(assignedActions);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.StartKeystrokeRecording), AllowConcurrentCalls = true)]
        public Task<bool> GetStartKeystrokeRecordingAsync(ItemId item, CancellationToken e)
        {    
            // Does nothing while no client is connected, yet still returns true.
            _client?.RawInputManager.StartKeystrokeRecording();
            return Task.FromResult(true);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.StopKeystrokeRecording), AllowConcurrentCalls = true)]
        public Task<bool> GetStopKeystrokeRecordingAsync(ItemId item, CancellationToken e)
        {
            // As with StartKeystrokeRecording, nothing happens without a client, and true is
            // returned either way.
            _client?.RawInputManager.StopKeystrokeRecording();
            return Task.FromResult(true);
        }

        /// <summary>
        /// This method modifies state even though it is exposed as a configuration getter. It
        /// throws when no profile is available, instead of returning false.
        /// </summary>
        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.DeleteAllAssignedActions), AllowConcurrentCalls = true)]
        public Task<bool> GetDeleteAllAssignedActionsAsync(ItemId item, CancellationToken e)
        {
            var logicalDevice = DeviceAt(item);
            var currentActiveProfile = CurrentActiveProfile(logicalDevice);

            if (currentActiveProfile != null)
            {
                // Works on the app-specific profile when one is selected, so the global profile's
                // assignments stay in place in that case.
                currentActiveProfile.DeleteAllAssignedActions();
            }
            else
            {
                throw new NotSupportedException("Unexpected: no IO profile is currently set.");
            }

            return Task.FromResult(true);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.CTKMessage), AllowConcurrentCalls = true)]
        public Task<CollaborationMsg> GetCTKMessageAsync(ItemId item, CancellationToken e)
        {
            // Falls back to NoAction when there is no client.
            return Task.FromResult(_client?.CTKMessageHelper.CollaborationMsg ?? CollaborationMsg.NoAction);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.IsCollabsKeysSupported), AllowConcurrentCalls = true)]
        public Task<bool> GetIsCollabsKeysSupportedAsync(ItemId item, CancellationToken e)
        {
            return Task.FromResult(DeviceAt(item).IsCollabsKeysSupported);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.IsCollaborationKeyEnable), AllowConcurrentCalls = true)]
        public Task<bool> GetIsCollaborationKeyEnableAsync(ItemId item, CancellationToken e)
        {
            // The collaboration getters read device properties directly. Their matching setters
            // call the device's Set methods, and the Changed events come back only from
            // ILogicalDevice3 devices whose handlers were attached in AddPeripheralListeners.
            var value = DeviceAt(item).IsCollaborationKeyEnable;
            return Task.FromResult(value);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.IsCollaborationMicEnable), AllowConcurrentCalls = true)]
        public Task<bool> GetIsCollaborationMicEnableAsync(ItemId item, CancellationToken e)
        {
            var value = DeviceAt(item).IsCollaborationMicEnable;
            return Task.FromResult(value);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.IsCollaborationScreenShareEnable), AllowConcurrentCalls = true)]
        public Task<bool> GetIsCollaborationScreenShareEnableAsync(ItemId item, CancellationToken e)
        {
            var value = DeviceAt(item).IsCollaborationScreenShareEnable;
            return Task.FromResult(value);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.IsCollaborationCameraEnable), AllowConcurrentCalls = true)]
        public Task<bool> GetIsCollaborationCameraEnableAsync(ItemId item, CancellationToken e)
        {
            var value = DeviceAt(item).IsCollaborationCameraEnable;
            return Task.FromResult(value);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.IsCollaborationChatEnable), AllowConcurrentCalls = true)]
        public Task<bool> GetIsCollaborationChatEnableAsync(ItemId item, CancellationToken e)
        {
            var value = DeviceAt(item).IsCollaborationChatEnable;
            return Task.FromResult(value);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.IsCollaborationBlinkEffectEnable), AllowConcurrentCalls = true)]
        public Task<bool> GetIsCollaborationBlinkEffectEnableAsync(ItemId item, CancellationToken e)
        {
            var value = DeviceAt(item).IsCollaborationBlinkEffectEnable;
            return Task.FromResult(value);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.IsCollaborationDoubleTapEnable), AllowConcurrentCalls = true)]
        public Task<bool> GetIsCollaborationDoubleTapEnableAsync(ItemId item, CancellationToken e)
        {
            var value = DeviceAt(item).IsCollaborationDoubleTapEnable;
            return Task.FromResult(value);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.IsIlluminationSupported), AllowConcurrentCalls = true)]
        public Task<bool> GetIsIlluminationSupportedsyncAsync(ItemId item, CancellationToken e)
        {
            var value = DeviceAt(item).IsIlluminationSupported;
            return Task.FromResult(value);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.BackLightingControls), AllowConcurrentCalls = true)]
        public Task<int> GetBackLightingControlsAsync(ItemId item, CancellationToken e)
        {
            var value = DeviceAt(item).BackLightingControls;
            return Task.FromResult(value);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.BackLightingLevel), AllowConcurrentCalls = true)]
        public Task<int> GetBackLightingLevelAsync(ItemId item, CancellationToken e)
        {
            var value = DeviceAt(item).BackLightingLevel;
            return Task.FromResult(value);
        }


        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.IsKeystrokeRecordingInProgress), AllowConcurrentCalls = true)]
        public Task<bool> GetIsKeystrokeRecordingInProgressAsync(ItemId item, CancellationToken e)
        {
            // Reports false both when no recording runs and when no client is connected; callers
            // cannot tell the two apart.
            return Task.FromResult(_client?.RawInputManager.IsRecordingInProgress ?? false);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.KeystrokeDisplayData), AllowConcurrentCalls = true)]
        public Task<string> GetKeystrokeDisplayDataAsync(ItemId item, CancellationToken e)
        {
            // An empty string stands for no client.
            return Task.FromResult(_client?.RawInputManager.DisplayData ?? "");
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.ConfigurationDeviceInfo, nameof(IKeyboardCommodity.IsCopilotKeyPresent), AllowConcurrentCalls = true)]
        public Task<bool> GetIsCopilotKeyPresentAsync(ItemId item, CancellationToken e)
        {
            var value = DeviceAt(item).IsCopilotKeyPresent;
            return Task.FromResult(value);
        }

        #endregion

        #region Setters

        /// <summary>
        /// The setters are registered as OperationDeviceInfo and leave out AllowConcurrentCalls.
        /// AssignKeystrokeAction and AssignDialogAction forward to the same AssignAction below, so
        /// all three accept the same DTO JSON and differ only in the member name they are
        /// registered under.
        /// </summary>
        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.OperationDeviceInfo, nameof(IKeyboardCommodity.AssignAction))]
        public async Task SetAssignActionAsync(ItemId item, byte[] newValue, CancellationToken _)
        {
            await AssignAction(item, newValue, _);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.OperationDeviceInfo, nameof(IKeyboardCommodity.AssignKeystrokeAction))]
        public async Task SetAssignKeystrokeActionAsync(ItemId item, byte[] newValue, CancellationToken _)
        {
            await AssignAction(item, newValue, _);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.OperationDeviceInfo, nameof(IKeyboardCommodity.AssignDialogAction))]
        public async Task SetAssignDialogActionAsync(ItemId item, byte[] newValue, CancellationToken _)
        {
            await AssignAction(item, newValue, _);
        }

        /// <summary>
        /// newValue is UTF-8 JSON for an AssignedActionDTO. The key is looked up by PkId in the
        /// active profile, and the action by its Guid in that profile's assignable actions. An
        /// unknown key is reported before an unknown action. JSON that is malformed in a way the
        /// parser rejects throws from DeserializeObject itself, while a literal null deserializes
        /// to null and ends up as the ArgumentException below.
        /// </summary>
        private Task AssignAction(ItemId item, byte[] newValue, CancellationToken e)
        {
            // Encoding.UTF8 replaces invalid byte sequences with the replacement character instead
            // of throwing, so bad bytes reach the JSON parser as text.
            string assignedActionAsJson = Encoding.UTF8.GetString(newValue);

            AssignedActionDTO? assignedAction = JsonConvert.DeserializeObject<AssignedActionDTO>(assignedActionAsJson);
            if (assignedAction != null)
            {
                // Parsing happens before DeviceAt, so a bad payload fails as such even while no
                // client is connected.
                var logicalDevice = DeviceAt(item);
                var currentActiveProfile = CurrentActiveProfile(logicalDevice);
                if (currentActiveProfile != null)
                {
                    // The first match wins if the profile ever holds duplicate ids.
                    var pk = currentActiveProfile.ProgrammableKeys.Where(x => x.Id == assignedAction.PkId).FirstOrDefault();
                    // Both lookups use the same active profile. GetProgrammableKeysAsync lists
                    // keys from GlobalProfile instead, so a PkId taken from that list resolves
                    // here only if the active profile holds a key with the same Id.
                    var action = currentActiveProfile.AssignableActions.Where(x => x.Guid == assignedAction.ActionId).FirstOrDefault();

                    if ((pk != null) && (action != null))
                    {
                        if (currentActiveProfile != null)
                        {
                            // Command is passed through unchanged from the DTO. Both lookups have
                            // succeeded by this point, so the profile receives live key and action
                            // objects rather than ids.
                            currentActiveProfile.AssignAction(pk, action, assignedAction.Command);
                        }
                    }
                    else
                    {
                        if (pk == null)
                        {
                            throw new ArgumentException($"Invalid pkId: {assignedAction.PkId}");
                        }
                        if (action == null)
                        {
                            throw new ArgumentException($"Invalid actionId: {assignedAction.ActionId}");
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

            // The method is not async, so every exception above is thrown synchronously. The async
            // wrappers turn those exceptions into faulted tasks when they await this call.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Clears the assignment on a single key of the active profile. An unknown pkId throws
        /// ArgumentException.
        /// </summary>
        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.OperationDeviceInfo, nameof(IKeyboardCommodity.DeleteAssignedAction))]
        public async Task SetDeleteAssignedActionAsync(ItemId item, int pkId, CancellationToken e)
        {
            // Resolves the device and profile the same way as AssignAction, so the key must exist
            // in the active profile, not only in the global one.
            var logicalDevice = DeviceAt(item);
            var currentActiveProfile = CurrentActiveProfile(logicalDevice);

            if (currentActiveProfile != null)
            {
                var pk = currentActiveProfile.ProgrammableKeys.Where(x => x.Id == pkId).FirstOrDefault();
                if (pk != null)
                {
                    if (currentActiveProfile != null)
                    {
                        // Clears the key only in the active profile. When an app-specific profile
                        // is selected, the global profile's assignment for the same key stays as
                        // it was.
                        currentActiveProfile.DeleteAssignedAction(pk);
                    }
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

            // Awaiting a completed task keeps the method async, so the exceptions above reach the
            // caller through the returned task rather than being thrown directly.
            await Task.CompletedTask;
        }

        /// <summary>
        /// newValue is ignored. Unpairing happens only when the parent physical device is a dongle,
        /// and any other parent returns quietly.
        /// </summary>
        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.OperationDeviceInfo, nameof(IKeyboardCommodity.UnPair))]
        public async Task SetUnPairAsync(ItemId item, bool newValue, CancellationToken e)
        {
            var logicalDevice = DeviceAt(item);

            // The pattern match also binds the dongle. The logical device's Guid string, the same
            // form that Connected reports, tells the dongle which pairing to drop.
            if (logicalDevice.ParentPhysicalDevice is IPhysicalDeviceDongle dongle)
            {
                dongle.UnPair(logicalDevice.Id.ToString());
            }

            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.OperationDeviceInfo, nameof(IKeyboardCommodity.IsCollaborationKeyEnable))]
        public async Task SetIsCollaborationKeyEnableAsync(ItemId item, bool newValue, CancellationToken e)
        {
            var device = DeviceAt(item);
            // The value goes to the device's own setter. Whether IsCollaborationKeyEnableChanged
            // follows is up to the device, and it reaches subscribers only when the device
            // implements ILogicalDevice3.
            device.SetCollaborationKeyEnable(newValue);
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.OperationDeviceInfo, nameof(IKeyboardCommodity.IsCollaborationMicEnable))]
        public async Task SetIsCollaborationMicEnableAsync(ItemId item, bool newValue, CancellationToken e)
        {
            var device = DeviceAt(item);
            device.SetCollaborationMicEnable(newValue);
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.OperationDeviceInfo, nameof(IKeyboardCommodity.IsCollaborationScreenShareEnable))]
        public async Task SetIsCollaborationScreenShareEnableAsync(ItemId item, bool newValue, CancellationToken e)
        {
            var device = DeviceAt(item);
            device.SetCollaborationScreenShareEnable(newValue);
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.OperationDeviceInfo, nameof(IKeyboardCommodity.IsCollaborationCameraEnable))]
        public async Task SetIsCollaborationCameraEnableAsync(ItemId item, bool newValue, CancellationToken e)
        {
            var device = DeviceAt(item);
            device.SetCollaborationCameraEnable(newValue);
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.OperationDeviceInfo, nameof(IKeyboardCommodity.IsCollaborationChatEnable))]
        public async Task SetIsCollaborationChatEnableAsync(ItemId item, bool newValue, CancellationToken e)
        {
            var device = DeviceAt(item);
            device.SetCollaborationChatEnable(newValue);
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.OperationDeviceInfo, nameof(IKeyboardCommodity.IsCollaborationBlinkEffectEnable))]
        public async Task SetIsCollaborationBlinkEffectEnableAsync(ItemId item, bool newValue, CancellationToken e)
        {
            var device = DeviceAt(item);
            device.SetCollaborationBlinkEffectEnable(newValue);
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.OperationDeviceInfo, nameof(IKeyboardCommodity.IsCollaborationDoubleTapEnable))]
        public async Task SetIsCollaborationDoubleTapEnableAsync(ItemId item, bool newValue, CancellationToken e)
        {
            var device = DeviceAt(item);
            device.SetCollaborationDoubleTapEnable(newValue);
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.OperationDeviceInfo, nameof(IKeyboardCommodity.BackLightingControls))]
        public async Task SetBackLightingControlsAsync(ItemId item, int newValue, CancellationToken e)
        {
            var device = DeviceAt(item);
            // newValue is forwarded as it is, with no range handling in this class, for both
            // backlight setters.
            device.SetBackLightingControls(newValue);    
            await Task.CompletedTask;
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.OperationDeviceInfo, nameof(IKeyboardCommodity.BackLightingLevel))]
        public async Task SetBackLightingLevelAsync(ItemId item, int newValue, CancellationToken e)
        {
            var device = DeviceAt(item); 
            device.SetBackLightingLevel(newValue);
            await Task.CompletedTask;
        }

        #endregion

        #endregion

        #region Lifecycle

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Register, "Connected")]
        public Task<CommodityEventSubscriptionId> AddConnectedAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            // The observer runs for every InvokeEvent of this name on the given item. Broadcast
            // events reach all enumerated items, so per-device subscribers receive them too.
            return _eventHandlers.AddEventAsync(item, "Connected", (s, o) => { observer.OnNext(o); });
        }

        /// <summary>
        /// Every Remove method passes only the subscription id to RemoveEventAsync and does not use
        /// the event it is registered for, so the id alone selects what is removed.
        /// </summary>
        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Unregister, "Connected")]
        public Task RemoveConnectedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Register, "Disconnected")]
        public Task<CommodityEventSubscriptionId> AddDisconnectedAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, "Disconnected", (s, o) => { observer.OnNext(o); });
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Unregister, "Disconnected")]
        public Task RemoveDisconnectedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Register, nameof(IKeyboardCommodity.PeripheralServiceStatusChanged))]
        public Task<CommodityEventSubscriptionId> AddPeripheralServiceStatusChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            // Client_StatusEvent raises this event only on the shared item, so a subscription on a
            // per-device item receives nothing.
            return _eventHandlers.AddEventAsync(item, "PeripheralServiceStatusChanged", (s, o) => { observer.OnNext(o); });
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Unregister, nameof(IKeyboardCommodity.PeripheralServiceStatusChanged))]
        public Task RemovePeripheralServiceStatusChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Register, nameof(IKeyboardCommodity.FirmwareVersionChanged))]
        public Task<CommodityEventSubscriptionId> AddFirmwareVersionChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            // FirmwareVersionChanged and the battery, pairing, instance-number and backlight
            // events below are raised only on per-device items, so subscribing on the shared item
            // yields no calls for them.
            return _eventHandlers.AddEventAsync(item, "FirmwareVersionChanged", (s, o) => { observer.OnNext(o); });
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Unregister, nameof(IKeyboardCommodity.FirmwareVersionChanged))]
        public Task RemoveFirmwareVersionChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Register, nameof(IKeyboardCommodity.BatteryLevelChanged))]
        public Task<CommodityEventSubscriptionId> AddBatteryLevelChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            // Battery events come only from devices that implement ILogicalDevice3; other
            // keyboards never raise them.
            return _eventHandlers.AddEventAsync(item, "BatteryLevelChanged", (s, o) => { observer.OnNext(o); });
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Unregister, nameof(IKeyboardCommodity.BatteryLevelChanged))]
        public Task RemoveBatteryLevelChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Register, nameof(IKeyboardCommodity.BatteryStatusChanged))]
        public Task<CommodityEventSubscriptionId> AddBatteryStatusChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, "BatteryStatusChanged", (s, o) => { observer.OnNext(o); });
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Unregister, nameof(IKeyboardCommodity.BatteryStatusChanged))]
        public Task RemoveBatteryStatusChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Register, nameof(IKeyboardCommodity.PairedHostNameChanged))]
        public Task<CommodityEventSubscriptionId> AddPairedHostNameChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, "PairedHostNameChanged", (s, o) => { observer.OnNext(o); });
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Unregister, nameof(IKeyboardCommodity.PairedHostNameChanged))]
        public Task RemovePairedHostNameChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Register, nameof(IKeyboardCommodity.InstanceNumberChanged))]
        public Task<CommodityEventSubscriptionId> AddInstanceNumberChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, "InstanceNumberChanged", (s, o) => { observer.OnNext(o); });
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Unregister, nameof(IKeyboardCommodity.InstanceNumberChanged))]
        public Task RemoveInstanceNumberChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Register, nameof(IKeyboardCommodity.BackLightingControlsChanged))]
        public Task<CommodityEventSubscriptionId> AddBackLightingControlsChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, "BackLightingControlsChanged", (s, o) => { observer.OnNext(o); });
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Unregister, nameof(IKeyboardCommodity.BackLightingControlsChanged))]
        public Task RemoveBackLightingControlsChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Register, nameof(IKeyboardCommodity.BackLightingLevelChanged))]
        public Task<CommodityEventSubscriptionId> AddBackLightingLevelChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, "BackLightingLevelChanged", (s, o) => { observer.OnNext(o); });
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Unregister, nameof(IKeyboardCommodity.BackLightingLevelChanged))]
        public Task RemoveBackLightingLevelChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Register, nameof(IKeyboardCommodity.CollaborationMsgChanged))]
        public Task<CommodityEventSubscriptionId> AddCollaborationMsgChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            // CollaborationMsgChanged and the two multiple-call events are broadcast, so they
            // reach a subscriber on whichever item it chose, shared or per-device.
            return _eventHandlers.AddEventAsync(item, "CollaborationMsgChanged", (s, o) => { observer.OnNext(o); });
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Unregister, nameof(IKeyboardCommodity.CollaborationMsgChanged))]
        public Task RemoveCollaborationMsgChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Register, nameof(IKeyboardCommodity.IsZoomMultipleCallsDetectedChanged))]
        public Task<CommodityEventSubscriptionId> AddIsZoomMultipleCallsDetectedChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, "IsZoomMultipleCallsDetectedChanged", (s, o) => { observer.OnNext(o); });
        }
        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Unregister, nameof(IKeyboardCommodity.IsZoomMultipleCallsDetectedChanged))]
        public Task RemoveIsZoomMultipleCallsDetectedChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Register, nameof(IKeyboardCommodity.CollabMultipleCallsDetectedChanged))]
        public Task<CommodityEventSubscriptionId> AddCollabMultipleCallsDetectedChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, "CollabMultipleCallsDetectedChanged", (s, o) => { observer.OnNext(o); });
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Unregister, nameof(IKeyboardCommodity.CollabMultipleCallsDetectedChanged))]
        public Task RemoveCollabMultipleCallsDetectedChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Register, nameof(IKeyboardCommodity.KeystrokeRecordingStateChanged))]
        public Task<CommodityEventSubscriptionId> AddIsKeystrokeRecordingInProgressChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            // This lambda and the next one use an expression body instead of a block; the observer
            // is called the same way.
            return _eventHandlers.AddEventAsync(item, "KeystrokeRecordingStateChanged", (s, o) => observer.OnNext(o));
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Unregister, nameof(IKeyboardCommodity.KeystrokeRecordingStateChanged))]
        public Task RemoveIsKeystrokeRecordingInProgressChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Register, nameof(IKeyboardCommodity.KeystrokeDisplayDataChanged))]
        public Task<CommodityEventSubscriptionId> AddKeystrokeDisplayDataChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, "KeystrokeDisplayDataChanged", (s, o) => observer.OnNext(o));
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Unregister, nameof(IKeyboardCommodity.KeystrokeDisplayDataChanged))]
        public Task RemoveKeystrokeDisplayDataChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Register, nameof(IKeyboardCommodity.OSDEventsChanged))]
        public Task<CommodityEventSubscriptionId> AddOSDEventsChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            // One OSDEventsChanged subscription receives all three lock-key overlays, and the
            // overlay key in the args tells them apart.
            return _eventHandlers.AddEventAsync(item, "OSDEventsChanged", (s, o) => { observer.OnNext(o); });
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Unregister,  nameof(IKeyboardCommodity.OSDEventsChanged))]
        public Task RemoveOSDEventsChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Register, nameof(IKeyboardCommodity.IsCollaborationBlinkEffectEnableChanged))]
        public Task<CommodityEventSubscriptionId> AddIsCollaborationBlinkEffectEnableChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            // The collaboration-enable events come from ILogicalDevice3 devices through
            // AddPeripheralListeners and land only on that device's per-device item.
            return _eventHandlers.AddEventAsync(item, "IsCollaborationBlinkEffectEnableChanged", (s, o) => { observer.OnNext(o); });
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Unregister, nameof(IKeyboardCommodity.IsCollaborationBlinkEffectEnableChanged))]
        public Task RemoveIsCollaborationBlinkEffectEnableChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Register, nameof(IKeyboardCommodity.IsCollaborationDoubleTapEnableChanged))]
        public Task<CommodityEventSubscriptionId> AddIsCollaborationDoubleTapEnableChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, "IsCollaborationDoubleTapEnableChanged", (s, o) => { observer.OnNext(o); });
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Unregister, nameof(IKeyboardCommodity.IsCollaborationDoubleTapEnableChanged))]
        public Task RemoveIsCollaborationDoubleTapEnableChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Register, nameof(IKeyboardCommodity.IsCollaborationCameraEnableChanged))]
        public Task<CommodityEventSubscriptionId> AddIsCollaborationCameraEnableChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, "IsCollaborationCameraEnableChanged", (s, o) => { observer.OnNext(o); });
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Unregister, nameof(IKeyboardCommodity.IsCollaborationCameraEnableChanged))]
        public Task RemoveIsCollaborationCameraEnableChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Register, nameof(IKeyboardCommodity.IsCollaborationChatEnableChanged))]
        public Task<CommodityEventSubscriptionId> AddIsCollaborationChatEnableChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, "IsCollaborationChatEnableChanged", (s, o) => { observer.OnNext(o); });
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Unregister, nameof(IKeyboardCommodity.IsCollaborationChatEnableChanged))]
        public Task RemoveIsCollaborationChatEnableChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Register, nameof(IKeyboardCommodity.IsCollaborationKeyEnableChanged))]
        public Task<CommodityEventSubscriptionId> AddIsCollaborationKeyEnableChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, "IsCollaborationKeyEnableChanged", (s, o) => { observer.OnNext(o); });
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Unregister, nameof(IKeyboardCommodity.IsCollaborationKeyEnableChanged))]
        public Task RemoveIsCollaborationKeyEnableChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Register, nameof(IKeyboardCommodity.IsCollaborationMicEnableChanged))]
        public Task<CommodityEventSubscriptionId> AddIsCollaborationMicEnableChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, "IsCollaborationMicEnableChanged", (s, o) => { observer.OnNext(o); });
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Unregister, nameof(IKeyboardCommodity.IsCollaborationMicEnableChanged))]
        public Task RemoveIsCollaborationMicEnableChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Register, nameof(IKeyboardCommodity.IsCollaborationScreenShareEnableChanged))]
        public Task<CommodityEventSubscriptionId> AddIsCollaborationScreenShareEnableChangedEventAsync(ItemId item, IObserver<EventArgs> observer, CancellationToken e)
        {
            return _eventHandlers.AddEventAsync(item, "IsCollaborationScreenShareEnableChanged", (s, o) => { observer.OnNext(o); });
        }

        [CommoditySupport(typeof(IKeyboardCommodity), CommodityOperation.Unregister, nameof(IKeyboardCommodity.IsCollaborationScreenShareEnableChanged))]
        public Task RemoveIsCollaborationScreenShareEnableChangedEventAsync(CommodityEventSubscriptionId subscription, CancellationToken e)
        {
            return _eventHandlers.RemoveEventAsync(subscription);
        }
        #endregion

        #endregion

        #region Discovery

        /// <summary>
        /// Enumerates the shared item plus one id per device, as built by PeripheralListFormatter.
        /// Throws NotSupportedException before a client connects.
        /// </summary>
        [ItemEnumerator(typeof(IKeyboardCommodity), AllowConcurrentCalls = true)]
        public Task<IEnumerable<ItemId>> ItemEnumeratorAsync(CancellationToken e)
        {
            // Because this is not an async method, the NotSupportedException from ItemEnumerator
            // is thrown directly from the call, as in the getters.
            return Task.FromResult(ItemEnumerator());
        }

        /// <summary>
        /// Throws NotSupportedException while no client is connected, through
        /// GetThisPeripheralList. The broadcast InvokeEvent depends on this method as well.
        /// </summary>
        private IEnumerable<ItemId> ItemEnumerator()
        {
            // A new formatter is built on every call, so the returned ids follow the filter
            // manager's current list, including index shifts after devices come or go.
            return new PeripheralListFormatter(PeripheralItem, GetThisPeripheralList()).GetItemIdList();
        }

        /// <summary>
        /// Answers false instead of throwing while no client is connected, and logs the reason.
        /// Otherwise an operation is supported only for item ids that the formatter currently
        /// lists, which is the same list ItemEnumerator returns.
        /// </summary>
        [OperationSupportChecker(typeof(IKeyboardCommodity), AllowConcurrentCalls = true)]
        public ValueTask<bool> SupportCheckerAsync(ItemId item, string memberName, CommodityOperation operation, CancellationToken e)
        {
            if (null == _deviceFilterManager)
            {
                _log.Error("Client is not ready");
                return ValueTask.FromResult(false);
            }

            // The list is rebuilt on every call, so an item stops being supported as soon as its
            // device leaves the filter manager.
            return ValueTask.FromResult(new PeripheralListFormatter(PeripheralItem, GetThisPeripheralList()).GetItemIdList().Contains(item));
        }

        #endregion

        #region Helper Functions

        /// <summary>
        /// Resolves an item id to its logical IO device. All per-device getters and setters go
        /// through this method, so they throw NotSupportedException with "Client is not ready"
        /// while disconnected. An unknown id is handled inside DeviceAt of the filter manager.
        /// </summary>
        private ILogicalDeviceIO DeviceAt(ItemId item)
        {
            if (_deviceFilterManager == null)
            {
                throw new NotSupportedException("Client is not ready");
            }
            return _deviceFilterManager.DeviceAt<ILogicalDeviceIO>(item);
        }

        /// <summary>
        /// Broadcast form for events that belong to no single device, such as collaboration,
        /// keystroke and lock-key events. It raises the event once on every item that
        /// ItemEnumerator currently returns. ItemEnumerator throws NotSupportedException while no
        /// client is connected, because the filter manager is null then.
        /// </summary>
        private void InvokeEvent<TEventArgs>(string eventName, TEventArgs eventArgs)
                    where TEventArgs : EventArgs
        {
            // The item list is rebuilt on every broadcast. For example, with the shared item plus
            // one id for each of two keyboards, a single CapsLock notification invokes the event
            // three times with the same args object.
            foreach (var item in ItemEnumerator())
            {
                InvokeEvent(item, eventName, eventArgs);
            }
        }

        private void InvokeEvent<TEventArgs>(ItemId item, string eventName, TEventArgs eventArgs)
                    where TEventArgs : EventArgs
        {
            // All three overloads end here, so this is the single point where an event reaches the
            // observers stored in _eventHandlers.
            _eventHandlers.InvokeEvent(item, eventName, eventArgs);
        }

        /// <summary>
        /// Turns a device into its per-device item id by its current index in the filter manager,
        /// then raises the event on that item. Nothing is raised after disconnect. A
        /// NotSupportedException from the index lookup, for example when the device has already
        /// left the list, is logged and swallowed so that a device callback never throws back into
        /// the client.
        /// </summary>
        private void InvokeEvent<TEventArgs>(IDevice device, string eventName, TEventArgs eventArgs)
                    where TEventArgs : EventArgs
        {
            if (null != _deviceFilterManager)
            {
                try
                {
                    // The item id is derived from the device's position in the filter manager, not
                    // from its Guid, so the same device can map to a different item after other
                    // devices are added or removed.
                    InvokeEvent(new PeripheralItemId(PeripheralItem, _deviceFilterManager.DeviceIndex(device.Id)).ToItemId(), eventName, eventArgs);
                }
                catch (NotSupportedException ex)
                {
                    _log.Error($"Failed to invoke device event: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Picks the profile that action assignment works on: the app-specific profile currently
        /// selected, or the global profile when none is selected. Returns null only when both are
        /// null. Callers that modify assignments then throw NotSupportedException, and callers that
        /// read them fall back to an empty list.
        /// </summary>
        private IDeviceProfileIO? CurrentActiveProfile(ILogicalDeviceIO logicalDevice)
        {
            // If there is no app-specific IO profile currently
            // selected (i.e. the value is null), the get property
            // returns a reference to the global IO profile.
            return logicalDevice.CurrentSelectedAppSpecificProfile ?? logicalDevice.GlobalProfile;
        }

        /// <summary>
        /// Keyboard is the attached type accepted for not-supported devices. AddPeripheralListeners
        /// compares against the same type when it decides whether such a device gets property
        /// listeners.
        /// </summary>
        private IList<IDevice> GetThisPeripheralList()
        {
            return GetIOPeripheralList(NotSupportedAttachedDeviceType.Keyboard);
        }

        /// <summary>
        /// Throws NotSupportedException when no client is connected. Every item lookup, enumeration
        /// and broadcast event passes through here, so all of them fail the same way until
        /// OnClientConnected has built the filter manager.
        /// </summary>
        private IList<IDevice> GetIOPeripheralList(NotSupportedAttachedDeviceType attachedType)
        {
            if (null == _deviceFilterManager)
            {
                throw new NotSupportedException("Client is not ready");
            }

            // A plain device always passes this filter. A not-supported device passes only when
            // its attached type matches attachedType, so unsupported end-of-life mice or other
            // peripherals on a shared filter never show up as keyboards here.
            return _deviceFilterManager.GetPeripheralList().Where(o => o is not ILogicalDeviceNotSupported notSupportedDevice || notSupportedDevice.AttachedDeviceType == attachedType).ToList();
        }
        #endregion

        #region Private Dictionaries

        /// <summary>
        /// Model numbers are matched case-insensitively, so "kb526" and "KB526" both map to
        /// Keyboard. Any model that is not listed falls back to UnknowPeripheral in
        /// GetCloudDeviceTypeAsync.
        /// </summary>
        private static readonly Dictionary<string, CloudDeviceType> ModelToCloudTypeMap = new(StringComparer.OrdinalIgnoreCase)
        {
            ["KB526"] = CloudDeviceType.Keyboard,
            ["KB726"] = CloudDeviceType.Keyboard,
            ["KB826"] = CloudDeviceType.Keyboard,
            ["KB740"] = CloudDeviceType.Keyboard,
            ["KB500"] = CloudDeviceType.Keyboard,
            ["KB900"] = CloudDeviceType.Keyboard,
            ["KB700"] = CloudDeviceType.Keyboard,
            ["KB525C"] = CloudDeviceType.Keyboard,
            ["KB555"] = CloudDeviceType.Keyboard,
        };
        #endregion
    }
}
