/*
 * Relays a broker client's USB webcam devices and settings to the plugin's event stream. Each time
 * the broker client connects, this builds a device filter limited to USB webcams, subscribes to
 * every matching device's change events, and raises a Connected event for each device. After that,
 * each change is re-raised as a named peripheral event carrying the device id as text. The shared
 * fields _client and _deviceFilterManager are guarded by _lock. OnPeripheralAdded and
 * OnPeripheralRemoved emit nothing unless a client is set, so connecting sets the client before
 * enumerating, and disconnecting reports removals before clearing it.
 */
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Commodity.Peripheral;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.Peripheral;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Sdk.Common.Identifiers;
using PelneVio.Common.Enums;
using JalraRix.DPeM.Broker;
using System.Text.Json;

namespace Torritix.TechHub.Plugins
{
    [DtpPlugin(DtpPluginId, PluginName, PluginDescription)]
    public partial class WebcamCommodity : BaseCommoditySupportPlugin
    {
        /// <summary>
        /// Set by OnClientConnected and set back to null by OnClientDisconnected; most handlers
        /// check it for null under _lock before acting, so a null value suppresses Connected and
        /// Disconnected events.
        /// </summary>
        private IClient _client;
        private const string DtpPluginId = "{5452CA9A-BE6C-4F1B-A04D-EE6730754E5F}";
        private const string PluginName = "Torritix Webcam Peripheral Commodity";
        /// <summary>
        /// Passed to the base constructor, which uses it to tag this plugin's log output.
        /// </summary>
        private const string LogId = "WebcamCmmdty";
        private const string PluginDescription = "Handle Webcam commodities core properties and events.";
        /// <summary>
        /// Item name that service-level and connect/disconnect events are raised against; it is
        /// fixed once in the constructor and never changes afterwards.
        /// </summary>
        private readonly string PeripheralItem;
        private readonly EventHandlerIndex _eventHandlers;
        /// <summary>
        /// Null until the first connection, and null again after each disconnection; it is
        /// replaced, not reused, on every reconnection.
        /// </summary>
        private DeviceFilterManager? _deviceFilterManager;

        // lock for use when reading writing to
        // _client or _deviceFilterManager or calling event handlers
        private object _lock = new();

        /// <summary>
        /// Builds the item name, then hooks broker status changes, then tries to start the broker
        /// client at once. The status handler is attached before the start call, so any status
        /// raised from that point on reaches Client_StatusEvent. Connection setup runs directly
        /// here only when the start call returns an IClient.
        /// </summary>
        public WebcamCommodity(IAgent agent) : base(LogId)
        {
            // Joins the shared peripheral item prefix and the webcam peripheral type with a dot to
            // form the item name used for service-level events.
            PeripheralItem = $"{DtpCommodity.Peripheral.ItemNamePrefix}.{PeripheralType.Webcam}";
            _eventHandlers = new(_log);
            JalraRix.DPeM.Broker.Client.StatusEvent += Client_StatusEvent;

            // A result that is null or not an IClient leaves the plugin unconnected, and it then
            // waits for a Connected status event.
            if (JalraRix.DPeM.Broker.Client.StartImpersonator() is IClient client)
            {
                OnClientConnected(client);
            }
        }

        /// <summary>
        /// Every status other than Connected is treated as a disconnection, and so is Connected
        /// with a null client. The service status event is raised afterwards for every status,
        /// including repeated ones, so listeners see it only after the device events that the
        /// connect or disconnect path produced.
        /// </summary>
        private void Client_StatusEvent(ClientStatus status, IClient client)
        {
            if (status == ClientStatus.Connected && client is not null)
            {
                OnClientConnected(client);
            }
            else
            {
                OnClientDisconnected();
            }
            // The status travels as its enum name, so ClientStatus.Connected is sent as the string
            // "Connected".
            InvokeEvent(new ItemId(PeripheralItem), DtpCommodity.Peripheral.EventName.PeripheralServiceStatusChanged, new PeripheralServiceStatusChangedArgs(status.ToString()));
        }

        /// <summary>
        /// Can run more than once, from the constructor and from each Connected status, so it must
        /// first tolerate an existing manager. The whole swap happens under _lock so peripheral
        /// handlers never see a half-replaced client and manager pair.
        /// </summary>
        private void OnClientConnected(IClient client)
        {
            _log.Info($"Client is connected.");

            lock (_lock)
            {
                // Detach the previous manager so it raises no further peripheral events
                if (_deviceFilterManager is not null)
                {
                    _deviceFilterManager.PeripheralAdded -= OnPeripheralAdded;
                    _deviceFilterManager.PeripheralRemoved -= OnPeripheralRemoved;
                }

                // The client is stored before the manager is created and devices are enumerated,
                // because OnPeripheralAdded does nothing while _client is null.
                _client = client;
                // Narrows the client's device manager to USB devices of webcam type only; the
                // filter manager's list and its add/remove events cover only those devices.
                _deviceFilterManager = new(_log, _client.DeviceManager, DeviceInterfaceType.Usb, new List<DeviceType> { DeviceType.Webcam });

                _deviceFilterManager.PeripheralAdded += OnPeripheralAdded;
                _deviceFilterManager.PeripheralRemoved += OnPeripheralRemoved;
                // Devices already present when the manager is created get no PeripheralAdded
                // event, so each one is fed to OnPeripheralAdded by hand. The lock is already held
                // here, and because C# lock is reentrant on the same thread, the nested lock in
                // OnPeripheralAdded does not block.
                foreach (IDevice device in _deviceFilterManager.GetPeripheralList())
                {
                    OnPeripheralAdded(device);
                }
            }
        }

        /// <summary>
        /// Reverses OnClientConnected under the same lock. If no manager exists, only the client
        /// reference is cleared and no Disconnected events are raised.
        /// </summary>
        private void OnClientDisconnected()
        {
            _log.Info($"Client is disconnected.");

            lock (_lock)
            {
                /// Cleanup the peripheral created in OnClientConnected
                if (_deviceFilterManager is not null)
                {
                    // Handlers are detached first so the manager cannot report adds or removes
                    // while its device list is being walked.
                    _deviceFilterManager.PeripheralAdded -= OnPeripheralAdded;
                    _deviceFilterManager.PeripheralRemoved -= OnPeripheralRemoved;
                    foreach (IDevice device in _deviceFilterManager.GetPeripheralList())
                    {
                        // Runs while _client is still set, because OnPeripheralRemoved raises
                        // Disconnected only when a client exists; clearing _client before this
                        // loop would silence every removal.
                        OnPeripheralRemoved(device.Id);
                    }
                    _deviceFilterManager = null;
                }

                _client = null;
            }
        }

        /// <summary>
        /// Hooks one device's change events and announces it with a Connected event, all under
        /// _lock, and does nothing while no client is set. Devices that are not
        /// ILogicalDeviceWebcam get only the firmware and name hooks plus the Connected event.
        /// </summary>
        private void OnPeripheralAdded(IDevice device)
        {
            lock (_lock)
            {
                if (_client != null)
                {
                    // The settings-manager events belong to the client, not the device, yet this
                    // method runs once per device. Removing each handler before adding it again
                    // keeps exactly one subscription per handler, because removing a handler that
                    // was never added has no effect on a C# event. For example, with three
                    // webcams, OnIsZoomMeetingActiveChanged is still attached once, not three
                    // times.
                    _client.SettingsManager.IsZoomMeetingActiveChanged -= OnIsZoomMeetingActiveChanged;
                    _client.SettingsManager.IsZoomScreenShareActiveChanged -= OnIsZoomScreenShareActiveChanged;
                    _client.SettingsManager.ZoomMeetingTypeChanged -= OnZoomMeetingTypeChanged;
                    _client.SettingsManager.IsCameraSensorCoveredChanged -= OnIsCameraSensorCoveredChanged;
                    _client.SettingsManager.SnoozeLengthChanged -= OnWALSnoozeTimeLeftInSecondsChanged;
                    _client.SettingsManager.IsWALLockCountdownStartedChanged -= OnIsWALLockCountdownStartedChanged;
                    _client.SettingsManager.WALLockCountdownChanged -= OnWALLockCountdownChanged;
                    _client.SettingsManager.SnoozeChanged -= OnSnoozeChanged;
                    _client.SettingsManager.SnoozeLengthChanged -= OnSnoozeLengthChanged;
                    _client.SettingsManager.IsWakeonApproachEnableChanged -= OnIsWakeonApproachEnableChanged;
                    _client.SettingsManager.IsWalkAwayLockEnableChanged -= OnIsWalkAwayLockEnableChanged;
                    _client.SettingsManager.IsPrioritizeExternalWebcamChanged -= OnIsPrioritizeExternalWebcamChanged;
                    _client.SettingsManager.WALTimeChanged -= OnWALTimeChanged;
                    _client.SettingsManager.IsProximitySensorEnableChanged -= OnIsProximitySensorEnableChanged;
                    _client.SettingsManager.IsZoomMeetingActiveChanged += OnIsZoomMeetingActiveChanged;
                    _client.SettingsManager.IsZoomScreenShareActiveChanged += OnIsZoomScreenShareActiveChanged;
                    _client.SettingsManager.ZoomMeetingTypeChanged += OnZoomMeetingTypeChanged;
                    _client.SettingsManager.IsCameraSensorCoveredChanged += OnIsCameraSensorCoveredChanged;
                    // SnoozeLengthChanged is routed to two handlers, this one and
                    // OnSnoozeLengthChanged further down, so one snooze-length change reaches
                    // both.
                    _client.SettingsManager.SnoozeLengthChanged += OnWALSnoozeTimeLeftInSecondsChanged;
                    _client.SettingsManager.IsWALLockCountdownStartedChanged += OnIsWALLockCountdownStartedChanged;
                    _client.SettingsManager.WALLockCountdownChanged += OnWALLockCountdownChanged;
                    _client.SettingsManager.SnoozeChanged += OnSnoozeChanged;
                    _client.SettingsManager.SnoozeLengthChanged += OnSnoozeLengthChanged;
                    _client.SettingsManager.IsWakeonApproachEnableChanged += OnIsWakeonApproachEnableChanged;
                    _client.SettingsManager.IsWalkAwayLockEnableChanged += OnIsWalkAwayLockEnableChanged;
                    _client.SettingsManager.IsPrioritizeExternalWebcamChanged += OnIsPrioritizeExternalWebcamChanged;
                    _client.SettingsManager.WALTimeChanged += OnWALTimeChanged;
                    _client.SettingsManager.IsProximitySensorEnableChanged += OnIsProximitySensorEnableChanged;
                    // These lambdas capture the device, so handlers whose event signature carries
                    // no device still know which device to report. Being anonymous, they cannot be
                    // detached later with -=.
                    device.FirmwareVersionChanged += (uint version) => { OnFirmwareVersionChanged(device, version); };
                    device.NameChanged += (string name) => { OnDeviceNameChanged(device, name); };

                    if (device is ILogicalDeviceWebcam webcam)
                    {
                        webcam.PriorityChanged += OnPriorityChanged;
                        webcam.IsFocusOnChanged += OnIsFocusOnChanged;
                        webcam.FocusChanged += OnFocusChanged;
                        webcam.PanChanged += OnPanChanged;
                        webcam.TiltChanged += OnTiltChanged;
                        webcam.ZoomChanged += OnZoomChanged;
                        webcam.BrightnessChanged += OnBrightnessChanged;
                        webcam.ContrastChanged += OnContrastChanged;
                        webcam.AntiFlickerChanged += OnAntiFlickerChanged;
                        webcam.SaturationChanged += OnSaturationChanged;
                        webcam.SharpnessChanged += OnSharpnessChanged;
                        webcam.IsAutoWhiteBalanceOnChanged += OnIsAutoWhiteBalanceOnChanged;
                        webcam.AutoWhiteBalanceChanged += OnAutoWhiteBalanceChanged;
                        webcam.IsAutoFramingOnChanged += OnIsAutoFramingOnChanged;
                        webcam.AutoFramingSensitivityChanged += OnAutoFramingSensitivityChanged;
                        webcam.AutoFramingFrameSizeChanged += OnAutoFramingFrameSizeChanged;
                        webcam.IsAutoFramingTransitionOnChanged += OnIsAutoFramingTransitionOnChanged;
                        webcam.FieldOfViewChanged += OnFieldOfViewChanged;
                        webcam.IsHDROnChanged += OnIsHDROnChanged;
                        webcam.IsBgBlurOnChanged += OnIsBgBlurOnChanged;
                        webcam.BgBlurChanged += OnBgBlurChanged;
                        webcam.InstanceNumberChanged += OnInstanceNumberChanged;
                        webcam.IsMicEnumerationOnChanged += OnIsMicEnumerationOnChanged;
                        webcam.SerialNumberChanged += OnSerialNumberChanged;
                        webcam.SupportedResolutionsAdded += OnSupportedResolutionsAdded;
                        webcam.IsAllSupportedResolutionsFoundChanged += OnIsAllSupportedResolutionsFoundChanged;
                        webcam.IsWindowsHelloCapabilityVerifiedChanged += OnIsWindowsHelloCapabilityVerifiedChanged;
                        // The profile event supplies only the profile, so the delegate pairs it
                        // with the captured webcam before passing it on.
                        webcam.DeviceProfileAdded += delegate (IDeviceProfileWebcam deviceProfile)
                        {
                            OnDeviceProfileAdded(webcam, deviceProfile);
                        };

                        // A webcam may have no resolution set yet. In that case the selection hook
                        // is attached later by OnSupportedResolutionsAdded, when
                        // SupportedResolutionsAdded fires.
                        if (webcam.SupportedResolutions != null)
                        {
                            webcam.SupportedResolutions.CurrentSelectedChanged += delegate (Tuple<SupportedResolution, SupportedFps> tuple)
                            {
                                OnCurrentSelectedResolutionChanged(webcam, tuple);
                            };
                        }

                        // A profile that already exists will not raise DeviceProfileAdded, so its
                        // preset events are hooked directly here.
                        if (webcam.DeviceProfile is IDeviceProfileWebcam deviceProfile)
                        {
                            OnDeviceProfileAdded(webcam, deviceProfile);
                        }
                    }

                    // Raised against the shared peripheral item rather than the device, and only
                    // after all hooks are in place, so later changes to the device are not missed
                    // by a listener that reacts to Connected.
                    InvokeEvent<ConnectedArgs>(new ItemId(PeripheralItem), DtpCommodity.Peripheral.EventName.Connected, new ConnectedArgs(device.Id.ToString()));
                }
            }
        }

        /// <summary>
        /// Receives only the device id, which is forwarded as text. The Disconnected event is
        /// dropped if no client is set at the moment the removal is reported.
        /// </summary>
        private void OnPeripheralRemoved(Guid guid)
        {
            lock (_lock)
            {
                if (_client != null)
                {
                    // Guid.ToString() uses the default hyphenated form of 32 hex digits in five
                    // groups.
                    InvokeEvent<DisconnectedArgs>(new ItemId(PeripheralItem), DtpCommodity.Peripheral.EventName.Disconnected, new DisconnectedArgs(guid.ToString()));
                }
            }
        }

        /// <summary>
        /// Attaches the three preset events of one profile. It runs under _lock when called from
        /// OnPeripheralAdded, but without the lock when DeviceProfileAdded fires later. Each lambda
        /// captures the webcam so the resulting event names its device.
        /// </summary>
        private void OnDeviceProfileAdded(ILogicalDeviceWebcam device, IDeviceProfileWebcam deviceProfile)
        {
            deviceProfile.CustomPresetAdded += (IWebcamPreset value) => { OnCustomPresetAdded(device, value); };
            deviceProfile.CustomPresetRemoved += (string value) => { OnCustomPresetRemoved(device, value); };
            deviceProfile.CurrentSelectedPresetIdChanged += (string value) => { OnCurrentSelectedPresetIdChanged(device, value); };
        }

        /// <summary>
        /// Forwards the newly selected preset id unchanged, alongside the device id as text.
        /// </summary>
        private void OnCurrentSelectedPresetIdChanged(ILogicalDeviceWebcam device, string newPresetId)
        {
            InvokeEvent<CurrentSelectedPresetIdChangedArgs>(device, DtpCommodity.Peripheral.EventName.CurrentSelectedPresetIdChanged, new CurrentSelectedPresetIdChangedArgs(device.Id.ToString(), newPresetId));
        }

        /// <summary>
        /// Only the added preset's Id is sent on; the rest of the preset object is not included.
        /// </summary>
        private void OnCustomPresetAdded(ILogicalDeviceWebcam device, IWebcamPreset preset)
        {
            InvokeEvent<CustomPresetAddedArgs>(device, DtpCommodity.Peripheral.EventName.CustomPresetAdded, new CustomPresetAddedArgs(device.Id.ToString(), preset.Id));
        }
        /// <summary>
        /// The removed preset is known only by its string id, which is sent as received.
        /// </summary>
        private void OnCustomPresetRemoved(ILogicalDeviceWebcam device, string profileId)
        {
            InvokeEvent<CustomPresetRemovedArgs>(device, DtpCommodity.Peripheral.EventName.CustomPresetRemoved, new CustomPresetRemovedArgs(device.Id.ToString(), profileId));
        }

        /// <summary>
        /// Device-level handlers from here on share one pattern: raise the matching named event
        /// against the device, passing the device id as text and the new value unchanged. The value
        /// has no range check here, so ints and bools arrive as the device reported them.
        /// </summary>
        private void OnPriorityChanged(IDevice device, int value)
        {
            InvokeEvent<PriorityChangedArgs>(device, DtpCommodity.Peripheral.EventName.PriorityChanged, new PriorityChangedArgs(device.Id.ToString(), value));
        }

        private void OnIsFocusOnChanged(IDevice device, bool value)
        {
            InvokeEvent<IsFocusOnChangedArgs>(device, DtpCommodity.Peripheral.EventName.IsFocusOnChanged, new IsFocusOnChangedArgs(device.Id.ToString(), value));
        }

        private void OnFocusChanged(IDevice device, int value)
        {
            InvokeEvent<FocusChangedArgs>(device, DtpCommodity.Peripheral.EventName.FocusChanged, new FocusChangedArgs(device.Id.ToString(), value));
        }

        private void OnPanChanged(IDevice device, int value)
        {
            InvokeEvent<PanChangedArgs>(device, DtpCommodity.Peripheral.EventName.PanChanged, new PanChangedArgs(device.Id.ToString(), value));
        }

        private void OnTiltChanged(IDevice device, int value)
        {
            InvokeEvent<TiltChangedArgs>(device, DtpCommodity.Peripheral.EventName.TiltChanged, new TiltChangedArgs(device.Id.ToString(), value));
        }

        /// <summary>
        /// Same pattern for zoom; the int is passed through with no scaling.
        /// </summary>
        private void OnZoomChanged(IDevice device, int value)
        {
            InvokeEvent<ZoomChangedArgs>(device, DtpCommodity.Peripheral.EventName.ZoomChanged, new ZoomChangedArgs(device.Id.ToString(), value));
        }

        private void OnBrightnessChanged(IDevice device, int value)
        {
            InvokeEvent<BrightnessChangedArgs>(device, DtpCommodity.Peripheral.EventName.BrightnessChanged, new BrightnessChangedArgs(device.Id.ToString(), value));
        }

        private void OnContrastChanged(IDevice device, int value)
        {
            InvokeEvent<ContrastChangedArgs>(device, DtpCommodity.Peripheral.EventName.ContrastChanged, new ContrastChangedArgs(device.Id.ToString(), value));
        }

        private void OnAntiFlickerChanged(IDevice device, int value)
        {
            InvokeEvent<AntiFlickerChangedArgs>(device, DtpCommodity.Peripheral.EventName.AntiFlickerChanged, new AntiFlickerChangedArgs(device.Id.ToString(), value));
        }

        private void OnSaturationChanged(IDevice device, int value)
        {
            InvokeEvent<SaturationChangedArgs>(device, DtpCommodity.Peripheral.EventName.SaturationChanged, new SaturationChangedArgs(device.Id.ToString(), value));
        }

        private void OnSharpnessChanged(IDevice device, int value)
        {
            InvokeEvent<SharpnessChangedArgs>(device, DtpCommodity.Peripheral.EventName.SharpnessChanged, new SharpnessChangedArgs(device.Id.ToString(), value));
        }

        private void OnIsAutoWhiteBalanceOnChanged(IDevice device, bool value)
        {
            InvokeEvent<IsAutoWhiteBalanceOnChangedArgs>(device, DtpCommodity.Peripheral.EventName.IsAutoWhiteBalanceOnChanged, new IsAutoWhiteBalanceOnChangedArgs(device.Id.ToString(), value));
        }

        private void OnAutoWhiteBalanceChanged(IDevice device, int value)
        {
            InvokeEvent<AutoWhiteBalanceChangedArgs>(device, DtpCommodity.Peripheral.EventName.AutoWhiteBalanceChanged, new AutoWhiteBalanceChangedArgs(device.Id.ToString(), value));
        }

        /// <summary>
        /// Bool flags such as this one are passed through as they arrive, with no check against the
        /// previous value, so a repeated value still raises an event.
        /// </summary>
        private void OnIsAutoFramingOnChanged(IDevice device, bool value)
        {
            InvokeEvent<IsAutoFramingOnChangedArgs>(device, DtpCommodity.Peripheral.EventName.IsAutoFramingOnChanged, new IsAutoFramingOnChangedArgs(device.Id.ToString(), value));
        }

        private void OnAutoFramingSensitivityChanged(IDevice device, int value)
        {
            InvokeEvent<AutoFramingSensitivityChangedArgs>(device, DtpCommodity.Peripheral.EventName.AutoFramingSensitivityChanged, new AutoFramingSensitivityChangedArgs(device.Id.ToString(), value));
        }

        private void OnAutoFramingFrameSizeChanged(IDevice device, int value)
        {
            InvokeEvent<AutoFramingFrameSizeChangedArgs>(device, DtpCommodity.Peripheral.EventName.AutoFramingFrameSizeChanged, new AutoFramingFrameSizeChangedArgs(device.Id.ToString(), value));
        }

        private void OnIsAutoFramingTransitionOnChanged(IDevice device, bool value)
        {
            InvokeEvent<IsAutoFramingTransitionOnChangedArgs>(device, DtpCommodity.Peripheral.EventName.IsAutoFramingTransitionOnChanged, new IsAutoFramingTransitionOnChangedArgs(device.Id.ToString(), value));
        }

        /// <summary>
        /// Field-of-view values are forwarded as raw ints in whatever unit the device reports.
        /// </summary>
        private void OnFieldOfViewChanged(IDevice device, int value)
        {
            InvokeEvent<FieldOfViewChangedArgs>(device, DtpCommodity.Peripheral.EventName.FieldOfViewChanged, new FieldOfViewChangedArgs(device.Id.ToString(), value));
        }
        private void OnIsHDROnChanged(IDevice device, bool value)
        {
            InvokeEvent<IsHDROnChangedArgs>(device, DtpCommodity.Peripheral.EventName.IsHDROnChanged, new IsHDROnChangedArgs(device.Id.ToString(), value));
        }

        private void OnIsBgBlurOnChanged(IDevice device, bool value)
        {
            InvokeEvent<IsBgBlurOnChangedArgs>(device, DtpCommodity.Peripheral.EventName.IsBgBlurOnChanged, new IsBgBlurOnChangedArgs(device.Id.ToString(), value));
        }

        /// <summary>
        /// Background blur strength; its on/off state comes through the separate
        /// OnIsBgBlurOnChanged event.
        /// </summary>
        private void OnBgBlurChanged(IDevice device, int value)
        {
            InvokeEvent<BgBlurChangedArgs>(device, DtpCommodity.Peripheral.EventName.BgBlurChanged, new BgBlurChangedArgs(device.Id.ToString(), value));
        }

        /// <summary>
        /// The outgoing text is built from the device's FirmwareVersion property, not from the
        /// newFirmwareVersion argument. The "X4" format gives uppercase hex padded to at least four
        /// digits, so 419 becomes "01A3" and 0x12345 stays "12345".
        /// </summary>
        private void OnFirmwareVersionChanged(IDevice device, uint newFirmwareVersion)
        {
            InvokeEvent<FirmwareVersionChangedArgs>(device, DtpCommodity.Peripheral.EventName.FirmwareVersionChanged, new FirmwareVersionChangedArgs(device.Id.ToString(), device.FirmwareVersion.ToString("X4")));
        }

        /// <summary>
        /// Called only for webcams, so the device is typed as ILogicalDeviceWebcam; the bool is
        /// forwarded unchanged.
        /// </summary>
        private void OnIsMicEnumerationOnChanged(ILogicalDeviceWebcam device, bool newValue)
        {
            InvokeEvent<IsMicEnumerationOnChangedArgs>(device, DtpCommodity.Peripheral.EventName.IsMicEnumerationOnChanged, new IsMicEnumerationOnChangedArgs(device.Id.ToString(), newValue));
        }

        private void OnIsWindowsHelloCapabilityVerifiedChanged(ILogicalDeviceWebcam device, bool newValue)
        {
            InvokeEvent<IsWindowsHelloCapabilityVerifiedChangedArgs>(device, DtpCommodity.Peripheral.EventName.IsWindowsHelloCapabilityVerifiedChanged, new IsWindowsHelloCapabilityVerifiedChangedArgs(device.Id.ToString(), newValue));
        }

        private void OnIsAllSupportedResolutionsFoundChanged(ILogicalDeviceWebcam device, bool newValue)
        {
            InvokeEvent<IsAllSupportedResolutionsFoundChangedArgs>(device, DtpCommodity.Peripheral.EventName.IsAllSupportedResolutionsFoundChanged, new IsAllSupportedResolutionsFoundChangedArgs(device.Id.ToString(), newValue));
        }

        /// <summary>
        /// A newly added resolution set gets its selection hook first, so selection changes are
        /// reported from then on. The full list is then sent as UTF-8 JSON bytes, one
        /// WebcamResolutionDTO per resolution. An empty Resolutions list is sent as the bytes of
        /// "[]".
        /// </summary>
        private void OnSupportedResolutionsAdded(ILogicalDeviceWebcam device, ISupportedResolutions supportedResolutions)
        {
            supportedResolutions.CurrentSelectedChanged += delegate (Tuple<SupportedResolution, SupportedFps> tuple)
            {
                OnCurrentSelectedResolutionChanged(device, tuple);
            };

            InvokeEvent<SupportedResolutionsChangedArgs>(device, DtpCommodity.Peripheral.EventName.SupportedResolutionsChanged, new SupportedResolutionsChangedArgs(device.Id.ToString(),
                JsonSerializer.SerializeToUtf8Bytes(supportedResolutions.Resolutions.Select(o => new WebcamResolutionDTO(o)).ToList())));
        }

        /// <summary>
        /// The tuple pairs a resolution (Item1) with a frame rate (Item2). The two are merged into
        /// one WebcamResolutionDTO and sent as a single JSON object in UTF-8 bytes.
        /// </summary>
        private void OnCurrentSelectedResolutionChanged(ILogicalDeviceWebcam device, Tuple<SupportedResolution, SupportedFps> tuple)
        {
            InvokeEvent<CurrentSelectedResolutionChangedArgs>(device, DtpCommodity.Peripheral.EventName.CurrentSelectedResolutionChanged, new CurrentSelectedResolutionChangedArgs(device.Id.ToString(),
                 JsonSerializer.SerializeToUtf8Bytes(new WebcamResolutionDTO(tuple.Item1, tuple.Item2))));
        }

        /// <summary>
        /// Forwards the serial number string exactly as received, alongside the device id as text.
        /// </summary>
        private void OnSerialNumberChanged(ILogicalDeviceWebcam device, string newValue)
        {
            InvokeEvent<SerialNumberChangedArgs>(device, DtpCommodity.Peripheral.EventName.SerialNumberChanged, new SerialNumberChangedArgs(device.Id.ToString(), newValue));
        }

        /// <summary>
        /// Reached through the name lambda attached in OnPeripheralAdded, so it applies to every
        /// filtered device, not only webcams.
        /// </summary>
        private void OnDeviceNameChanged(IDevice device, string newValue)
        {
            InvokeEvent<DeviceNameChangedArgs>(device, DtpCommodity.Peripheral.EventName.DeviceNameChanged, new DeviceNameChangedArgs(device.Id.ToString(), newValue));
        }

        /// <summary>
        /// InstanceNumberChanged is subscribed for each webcam, but this handler raises no event,
        /// so instance number changes go no further than here.
        /// </summary>
        private void OnInstanceNumberChanged(ILogicalDevice3 device, int newInstanceNumber)
        {
        }
    }
}
