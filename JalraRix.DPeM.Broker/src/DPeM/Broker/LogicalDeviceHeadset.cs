/*
 * Mirrors one headset's state from a COM logical device into cached read-only properties, and
 * re-raises each change as a .NET event with this object as the sender. The constructor wraps the
 * COM object in a proxy, hooks the proxy's change events, and then takes a snapshot of the current
 * values. After that, the cached state moves only through the private On...Changed handlers. Each
 * handler compares the incoming value with the cached one and updates, logs and raises only on a
 * real change, so repeated reports are swallowed. Battery status is never read directly: it is
 * derived from a battery level and a hidden charging status, and is recomputed when either one
 * changes. The setters and actions write straight through to the proxy and leave the cache alone.
 */
using System;

namespace JalraRix.DPeM.Broker
{
    /// <summary>
    /// Every event this class raises passes the instance itself as the ILogicalDeviceHeadset
    /// argument, so one listener can serve several headsets and still tell them apart.
    /// </summary>
    internal class LogicalDeviceHeadset : LogicalDevice, ILogicalDeviceHeadset
    {
        /// <summary>
        /// Assigned once in the constructor and never replaced. All reads, writes and COM
        /// subscriptions go through this proxy.
        /// </summary>
        private COM.ILogicalDeviceHeadset _comProxy;

        // This local value is to be extended if not yet having been exposed as an device interface property
        // For example: if property BatteryLevelLeft is requested by an application, but need to know the battery charging status
        //              currently no interface property to provide the battery charging status.
        //              this information is getting from the reply event handler OnChargingStatusAndStateLeftChanged(int value)

        private int _chargingStatusAndStateLeft;
        /// <summary>
        /// Like the left value above, the right and case values are seeded in the constructor and
        /// replaced only by their change handlers. They are not exposed and serve only as the
        /// second input to GetBatteryStatus.
        /// </summary>
        private int _chargingStatusAndStateRight;
        /// <summary>
        /// Pairs with BatteryLevelCase in every GetBatteryStatus call for the case.
        /// </summary>
        private int _chargingStatusAndStateCase;

        /// <summary>
        /// The handle can change while this object lives, because OnDeviceHandleIdChanged replaces
        /// it. A copy taken earlier may be stale once DeviceHandleIdChanged fires.
        /// </summary>
        public int DeviceHandleId { get; private set; } //m_dwLogicDevHCHandle
        public bool IsReady { get; private set; }
        public bool IsDirty { get; private set; }
        /// <summary>
        /// This flag and the other capability flags down to IsWearDetectionAnswerCallsSupported,
        /// including ConnectionType, are read once in the constructor. No handler updates them, so
        /// they stay fixed for the object's life.
        /// </summary>
        public bool IsMicNoiseCancellationSupported { get; private set; }
        public bool IsSidetoneSupported { get; private set; }
        public bool IsBusyLightSupported { get; private set; }
        public bool IsVoiceGuidanceSupported { get; private set; }
        public bool IsPresetsSupported { get; private set; }
        public bool IsEqualizerSupported { get; private set; }
        public PelneVio.Common.Enums.HeadsetConnectionType ConnectionType { get; private set; }
        public bool IsANCSupported { get; private set; }
        public bool IsWearDetectionSupported { get; private set; }
        public bool IsWearDetectionSensitivitySupported { get; private set; }
        public bool IsWearDetectionPauseMusicSupported { get; private set; }
        public bool IsWearDetectionMuteMicSupported { get; private set; }
        public bool IsWearDetectionQuickPauseSupported { get; private set; }
        public bool IsWearDetectionAnswerCallsSupported { get; private set; }
        public bool MicNoiseCancellation { get; private set; }
        public bool MicNCIncoming { get; private set; }
        public bool Sidetone { get; private set; }
        public bool BusyLight { get; private set; }
        public bool VoiceGuidance { get; private set; }
        /// <summary>
        /// Kept as the raw int from the device with no range check. SetSelectedPreset passes its
        /// argument through unchanged, and this value moves only when the device reports it.
        /// </summary>
        public int SelectedPreset { get; private set; }
        public int SidetoneLevel { get; private set; }
        public bool MuteStatus { get; private set; } //Main/Primary mic status - This is the one that counts!
        /// <summary>
        /// The five band gains are filled with GetBandsGain(1) through GetBandsGain(5). All of them
        /// are updated by the single OnBandsGainChanged handler, which routes by index.
        /// </summary>
        public int Band1Gain { get; private set; }
        public int Band2Gain { get; private set; }
        public int Band3Gain { get; private set; }
        public int Band4Gain { get; private set; }
        public int Band5Gain { get; private set; }
        /// <summary>
        /// AncMode and AncGain stay plain ints with no enum mapping, unlike wear-detection
        /// sensitivity and quick pause.
        /// </summary>
        public int AncMode { get; private set; }
        public int AncGain { get; private set; }
        public bool IsWearDetectionEnabled { get; private set; }
        public bool IsWearDetectionPauseMusicEnabled { get; private set; }
        public bool IsWearDetectionMuteMicEnabled { get; private set; }
        /// <summary>
        /// Sensitivity and quick pause arrive from the proxy as ints and are mapped with
        /// Util.InterpretEnum. An unmappable value becomes a fallback at construction, but later it
        /// is ignored and the previous value is kept.
        /// </summary>
        public WearDetectionSensitivity WearDetectionSensitivity { get; private set; }
        public WearDetectionQuickPause WearDetectionQuickPause { get; private set; }
        public bool IsWearDetectionAnswerCallsEnabled { get; private set; }
        /// <summary>
        /// Read once in the constructor; no handler updates it.
        /// </summary>
        public bool IsMicNCIncomingSupported { get; private set; }
        /// <summary>
        /// Can change after construction. The comparison in OnSerialNumberChanged is by string
        /// value, so an identical serial sent again raises nothing.
        /// </summary>
        public string SerialNumber { get; private set; }
        public bool BoomMic { get; private set; }
        public bool IsBoomMicSupported { get; private set; }
        public bool IsConnected { get; private set; }
        public string SerialNumberCase { get; private set; }
        public uint FirmwareVersionCase { get; private set; }
        /// <summary>
        /// Levels are stored exactly as reported, with no range check. Each real change also
        /// recomputes the matching BatteryStatus.
        /// </summary>
        public int BatteryLevelLeft { get; private set; }
        public int BatteryLevelRight { get; private set; }
        public int BatteryLevelCase { get; private set; }
        /// <summary>
        /// No proxy property backs these statuses. Each one is GetBatteryStatus applied to a level
        /// and the matching _chargingStatusAndState field.
        /// </summary>
        public PelneVio.Common.Enums.BatteryStatus BatteryStatusLeft { get; private set; }
        public PelneVio.Common.Enums.BatteryStatus BatteryStatusRight { get; private set; }
        public PelneVio.Common.Enums.BatteryStatus BatteryStatusCase { get; private set; }
        public bool IsAutoPowerOffEnabled { get; private set; }
        /// <summary>
        /// The setter below names its argument minutes. The cached value is whatever the device
        /// reports back through OnAutoPowerOffIntervalChanged.
        /// </summary>
        public int AutoPowerOffInterval { get; private set; }
        public bool IsConnectedLeft { get; private set; }
        public bool IsConnectedRight { get; private set; }
        public bool IsAutoPowerOffSupported { get; private set; }
        /// <summary>
        /// Gesture-control actions are not cached. Each call goes to the proxy and returns whatever
        /// byte array it supplies, and the set call passes the caller's array straight through.
        /// </summary>
        public byte[] GetGestureControlAssignedActions() => this._comProxy.GetGestureControlAssignedActions();
        public byte[] GetGestureControlSupportedActions() => this._comProxy.GetGestureControlSupportedActions();
        public void SetGestureControlAssignedAction(byte[] data) { this._comProxy.SetGestureControlAssignedAction(data); }
        
        /// <summary>
        /// The three gesture dirty flags are seeded in the constructor and kept current by their
        /// own handlers. They are independent of IsDirty.
        /// </summary>
        public bool IsGestureControlDirty { get; private set; }
        public bool IsGestureControlDirtyLeft { get; private set; }
        public bool IsGestureControlDirtyRight { get; private set; }

        /// <summary>
        /// This reset only forwards to the proxy. IsGestureControlDirty and its side variants
        /// change only when the proxy reports them.
        /// </summary>
        public void ResetGestureControlActions()
        {
            this._comProxy.ResetGestureControlActions();
        }

        /// <summary>
        /// The left and right resets are separate proxy calls. Nothing here chains them to
        /// ResetGestureControlActions or to each other.
        /// </summary>
        public void ResetGestureControlActionsLeft()
        {
            this._comProxy.ResetGestureControlActionsLeft();
        }

        public void ResetGestureControlActionsRight()
        {
            this._comProxy.ResetGestureControlActionsRight();
        }

        // This is for internal use only
        // It should NOT be exposed via interfac ILogicalDeviceHeadset because it's extra.
        public bool IsMultipleWiredHeadsetsConnected { get; private set; }

        // Events
        public event Action<ILogicalDeviceHeadset, bool>? IsReadyChanged;

        /// <summary>
        /// Each handler updates its property before invoking the matching event, so a listener that
        /// reads the property inside its callback sees the new value.
        /// </summary>
        public event Action<ILogicalDeviceHeadset, bool>? IsDirtyChanged;

        public event Action<ILogicalDeviceHeadset, bool>? MicNoiseCancellationChanged;

        public event Action<ILogicalDeviceHeadset, bool>? MicNCIncomingChanged;

        public event Action<ILogicalDeviceHeadset, bool>? SidetoneChanged;

        public event Action<ILogicalDeviceHeadset, bool>? BusyLightChanged;

        public event Action<ILogicalDeviceHeadset, bool>? VoiceGuidanceChanged;

        /// <summary>
        /// The int events carry the same raw number stored in the property, with no translation.
        /// </summary>
        public event Action<ILogicalDeviceHeadset, int>? SelectedPresetChanged;

        public event Action<ILogicalDeviceHeadset, int>? SidetoneLevelChanged;

        public event Action<ILogicalDeviceHeadset, bool>? MuteStatusChanged;

        /// <summary>
        /// There is one public event per band, although the proxy reports all bands through a
        /// single BandsGainChanged(index, value).
        /// </summary>
        public event Action<ILogicalDeviceHeadset, int>? Band1GainChanged;

        public event Action<ILogicalDeviceHeadset, int>? Band2GainChanged;

        public event Action<ILogicalDeviceHeadset, int>? Band3GainChanged;

        public event Action<ILogicalDeviceHeadset, int>? Band4GainChanged;

        public event Action<ILogicalDeviceHeadset, int>? Band5GainChanged;

        public event Action<ILogicalDeviceHeadset, int>? AncModeChanged;

        public event Action<ILogicalDeviceHeadset, int>? AncGainChanged;

        public event Action<ILogicalDeviceHeadset, bool>? IsWearDetectionEnabledChanged;

        public event Action<ILogicalDeviceHeadset, bool>? IsWearDetectionPauseMusicEnabledChanged;

        public event Action<ILogicalDeviceHeadset, bool>? IsWearDetectionMuteMicEnabledChanged;

        /// <summary>
        /// Raised only with values that Util.InterpretEnum accepted. Rejected ints produce a
        /// warning log and no event.
        /// </summary>
        public event Action<ILogicalDeviceHeadset, WearDetectionSensitivity>? WearDetectionSensitivityChanged;

        public event Action<ILogicalDeviceHeadset, WearDetectionQuickPause>? WearDetectionQuickPauseChanged;

        public event Action<ILogicalDeviceHeadset, bool>? IsWearDetectionAnswerCallsEnabledChanged;

        public event Action<ILogicalDeviceHeadset, bool>? BoomMicChanged;

        public event Action<ILogicalDeviceHeadset, bool>? IsBoomMicSupportedChanged;

        public event Action<ILogicalDeviceHeadset, string>? SerialNumberChanged;

        public event Action<ILogicalDeviceHeadset, bool>? IsConnectedChanged;
        public event Action<ILogicalDeviceHeadset, string>? SerialNumberCaseChanged;
        public event Action<ILogicalDeviceHeadset, uint>? FirmwareVersionCaseChanged;
        public event Action<ILogicalDeviceHeadset, int>? BatteryLevelLeftChanged;
        public event Action<ILogicalDeviceHeadset, int>? BatteryLevelRightChanged;
        public event Action<ILogicalDeviceHeadset, int>? BatteryLevelCaseChanged;
        /// <summary>
        /// A status event can come from a level change or from a charging-status change. For a
        /// level change, it fires after the matching level event.
        /// </summary>
        public event Action<ILogicalDeviceHeadset, PelneVio.Common.Enums.BatteryStatus>? BatteryStatusLeftChanged;
        public event Action<ILogicalDeviceHeadset, PelneVio.Common.Enums.BatteryStatus>? BatteryStatusRightChanged;
        public event Action<ILogicalDeviceHeadset, PelneVio.Common.Enums.BatteryStatus>? BatteryStatusCaseChanged;
        public event Action<ILogicalDeviceHeadset, bool>? IsAutoPowerOffEnabledChanged;
        public event Action<ILogicalDeviceHeadset, int>? AutoPowerOffIntervalChanged;
        /// <summary>
        /// No cached property or equality check stands behind this event. Every proxy notification
        /// is forwarded as it is, repeats included.
        /// </summary>
        public event Action<ILogicalDeviceHeadset, byte[]>? GestureControlAssignedActionChanged;
        public event Action<ILogicalDeviceHeadset, bool>? IsConnectedLeftChanged;
        public event Action<ILogicalDeviceHeadset, bool>? IsConnectedRightChanged;
        public event Action<ILogicalDeviceHeadset, bool>? IsGestureControlDirtyChanged;
        public event Action<ILogicalDeviceHeadset, bool>? IsGestureControlDirtyLeftChanged;
        public event Action<ILogicalDeviceHeadset, bool>? IsGestureControlDirtyRightChanged;

        // This is for internal use only
        // It should NOT be exposed via interfac ILogicalDeviceHeadset because it's extra.
        public event Action<ILogicalDeviceHeadset, bool>? IsMultipleWiredHeadsetsConnectedChanged;
        /// <summary>
        /// Raised only when the handle value actually differs from the cached one.
        /// </summary>
        public event Action<ILogicalDeviceHeadset, int>? DeviceHandleIdChanged;
        /// <summary>
        /// One of the few capability flags that can change after construction; the other is
        /// IsBoomMicSupported.
        /// </summary>
        public event Action<ILogicalDeviceHeadset, bool>? IsAutoPowerOffSupportedChanged;

        // Constructor
        public LogicalDeviceHeadset(DeviceManager deviceManager, PhysicalDevice physicalDevice, object comObject)
            : base(deviceManager, physicalDevice, comObject)
        {
            // Wraps the base class's _comObject. The base constructor has already run by this
            // point.
            _comProxy = COMProxy<COM.ILogicalDeviceHeadset>.CreateProxy(new COM.LogicalDeviceHeadset(_comObject));

            // Handlers are attached before the snapshot below, so a change reported after its
            // value has been read still reaches the cache. Events raised during construction reach
            // only listeners attached by then.
            _comProxy.IsReadyChanged += OnIsReadyChanged;
            _comProxy.IsDirtyChanged += OnIsDirtyChanged;
            _comProxy.MicNoiseCancellationChanged += OnMicNoiseCancellationChanged;
            _comProxy.MicNCIncomingChanged += OnMicNCIncomingChanged;
            _comProxy.SidetoneChanged += OnSidetoneChanged;
            _comProxy.BusyLightChanged += OnBusyLightChanged;
            _comProxy.VoiceGuidanceChanged += OnVoiceGuidanceChanged;
            _comProxy.SelectedPresetChanged += OnSelectedPresetChanged;
            _comProxy.SidetoneLevelChanged += OnSidetoneLevelChanged;
            _comProxy.MuteStatusChanged += OnMuteStatusChanged;
            // One proxy event covers all five bands, and OnBandsGainChanged splits it by index.
            _comProxy.BandsGainChanged += OnBandsGainChanged;
            _comProxy.AncModeChanged += OnAncModeChanged;
            _comProxy.AncGainChanged += OnAncGainChanged;
            _comProxy.IsWearDetectionEnabledChanged += OnIsWearDetectionEnabledChanged;
            _comProxy.IsWearDetectionPauseMusicEnabledChanged += OnIsWearDetectionPauseMusicEnabledChanged;
            _comProxy.IsWearDetectionMuteMicEnabledChanged += OnIsWearDetectionMuteMicEnabledChanged;
            _comProxy.WearDetectionSensitivityChanged += OnWearDetectionSensitivityChanged;
            _comProxy.WearDetectionQuickPauseChanged += OnWearDetectionQuickPauseChanged;
            _comProxy.IsWearDetectionAnswerCallsEnabledChanged += OnIsWearDetectionAnswerCallsEnabledChanged;
            _comProxy.IsBoomMicSupportedChanged += OnIsBoomMicSupportedChanged;
            _comProxy.BoomMicChanged += OnBoomMicChanged;
            _comProxy.SerialNumberChanged += OnSerialNumberChanged;
            _comProxy.IsConnectedChanged += OnIsConnectedChanged;
            _comProxy.SerialNumberCaseChanged += OnSerialNumberCaseChanged;
            _comProxy.FirmwareVersionCaseChanged += OnFirmwareVersionCaseChanged;
            _comProxy.BatteryLevelLeftChanged += OnBatteryLevelLeftChanged;
            _comProxy.BatteryLevelRightChanged += OnBatteryLevelRightChanged;
            _comProxy.BatteryLevelCaseChanged += OnBatteryLevelCaseChanged;
            // The three charging-status events have no public counterpart. Their handlers only
            // refresh the derived battery status.
            _comProxy.ChargingStatusAndStateLeftChanged += OnChargingStatusAndStateLeftChanged;
            _comProxy.ChargingStatusAndStateRightChanged += OnChargingStatusAndStateRightChanged;
            _comProxy.ChargingStatusAndStateCaseChanged += OnChargingStatusAndStateCaseChanged;
            _comProxy.IsAutoPowerOffEnabledChanged += OnIsAutoPowerOffEnabledChanged;
            _comProxy.AutoPowerOffIntervalChanged += OnAutoPowerOffIntervalChanged;
            // Forwarded inline without a cached copy. Because the handler is an anonymous lambda,
            // it cannot later be detached by naming a method with -=.
            _comProxy.GestureControlAssignedActionChanged += (byte[] data) => { GestureControlAssignedActionChanged?.Invoke(this, data); };
            _comProxy.IsConnectedLeftChanged += OnIsConnectedLeftChanged;
            _comProxy.IsConnectedRightChanged += OnIsConnectedRightChanged;
            _comProxy.DeviceHandleIdChanged += OnDeviceHandleIdChanged;
            _comProxy.IsAutoPowerOffSupportedChanged += OnIsAutoPowerOffSupportedChanged;
            _comProxy.IsGestureControlDirtyChanged += OnIsGestureControlDirtyChanged;
            _comProxy.IsGestureControlDirtyLeftChanged += OnIsGestureControlDirtyLeftChanged;
            _comProxy.IsGestureControlDirtyRightChanged += OnIsGestureControlDirtyRightChanged;

            // The snapshot starts here. Everything read from now on overwrites the defaults with
            // the proxy's current values.
            DeviceHandleId = _comProxy.DeviceHandleId;
            IsReady = _comProxy.IsReady;
            IsDirty = _comProxy.IsDirty;
            IsMicNoiseCancellationSupported = _comProxy.IsMicNoiseCancellationSupported;
            IsSidetoneSupported = _comProxy.IsSidetoneSupported;
            IsBusyLightSupported = _comProxy.IsBusyLightSupported;
            IsVoiceGuidanceSupported = _comProxy.IsVoiceGuidanceSupported;
            IsPresetsSupported = _comProxy.IsPresetsSupported; // assuming if preset supported then gain supported too
            IsEqualizerSupported = _comProxy.IsEqualizerSupported;
            ConnectionType = _comProxy.ConnectionType;
            IsANCSupported = _comProxy.IsANCSupported;
            IsWearDetectionSupported = _comProxy.IsWearDetectionSupported;
            IsWearDetectionSensitivitySupported = _comProxy.IsWearDetectionSensitivitySupported;
            IsWearDetectionPauseMusicSupported = _comProxy.IsWearDetectionPauseMusicSupported;
            IsWearDetectionMuteMicSupported = _comProxy.IsWearDetectionMuteMicSupported;
            IsWearDetectionQuickPauseSupported = _comProxy.IsWearDetectionQuickPauseSupported;
            IsWearDetectionAnswerCallsSupported = _comProxy.IsWearDetectionAnswerCallsSupported;
            SerialNumber = _comProxy.SerialNumber;
            IsBoomMicSupported = _comProxy.IsBoomMicSupported;

            // From here on the values can change and have handlers. The block above holds mostly
            // fixed capabilities.
            MuteStatus = _comProxy.MuteStatus;
            MicNoiseCancellation = _comProxy.MicNoiseCancellation;
            MicNCIncoming = _comProxy.MicNCIncoming;
            Sidetone = _comProxy.Sidetone;
            BusyLight = _comProxy.BusyLight;
            VoiceGuidance = _comProxy.VoiceGuidance;
            SelectedPreset = _comProxy.SelectedPreset;
            SidetoneLevel = _comProxy.SidetoneLevel;
            // GetBandsGain takes a 1-based band index, matching the indexes used by
            // OnBandsGainChanged and the SetBandNGain methods.
            Band1Gain = _comProxy.GetBandsGain(1);
            Band2Gain = _comProxy.GetBandsGain(2);
            Band3Gain = _comProxy.GetBandsGain(3);
            Band4Gain = _comProxy.GetBandsGain(4);
            Band5Gain = _comProxy.GetBandsGain(5);
            AncMode = _comProxy.AncMode;
            AncGain = _comProxy.AncGain;
            IsWearDetectionEnabled = _comProxy.IsWearDetectionEnabled;
            IsWearDetectionPauseMusicEnabled = _comProxy.IsWearDetectionPauseMusicEnabled;
            IsWearDetectionMuteMicEnabled = _comProxy.IsWearDetectionMuteMicEnabled;
            // At construction, an unmappable int falls back to Low or Off through the two
            // Interpret helpers. The change handlers instead keep the previous value.
            WearDetectionSensitivity = InterpretWearDetectionSensitivity(_comProxy.WearDetectionSensitivity);
            WearDetectionQuickPause = InterpretWearDetectionQuickPause(_comProxy.WearDetectionQuickPause);
            IsWearDetectionAnswerCallsEnabled = _comProxy.IsWearDetectionAnswerCallsEnabled;
            BoomMic = _comProxy.BoomMic;
            IsMicNCIncomingSupported = _comProxy.IsMicNCIncomingSupported;
            IsConnected = _comProxy.IsConnected;
            SerialNumberCase = _comProxy.SerialNumberCase;
            FirmwareVersionCase = _comProxy.FirmwareVersionCase;
            BatteryLevelLeft = _comProxy.BatteryLevelLeft;
            BatteryLevelRight = _comProxy.BatteryLevelRight;
            BatteryLevelCase = _comProxy.BatteryLevelCase;
            // The charging values must be read before the three GetBatteryStatus calls below,
            // which combine them with the levels read just above.
            _chargingStatusAndStateLeft = _comProxy.ChargingStatusAndStateLeft;
            _chargingStatusAndStateRight = _comProxy.ChargingStatusAndStateRight;
            _chargingStatusAndStateCase = _comProxy.ChargingStatusAndStateCase;
            // The initial statuses are assigned directly and raise no BatteryStatus...Changed
            // event.
            BatteryStatusLeft = GetBatteryStatus(BatteryLevelLeft, _chargingStatusAndStateLeft);
            BatteryStatusRight = GetBatteryStatus(BatteryLevelRight, _chargingStatusAndStateRight);
            BatteryStatusCase = GetBatteryStatus(BatteryLevelCase, _chargingStatusAndStateCase);
            IsAutoPowerOffEnabled = _comProxy.IsAutoPowerOffEnabled;
            AutoPowerOffInterval = _comProxy.AutoPowerOffInterval;
            IsConnectedLeft = _comProxy.IsConnectedLeft;
            IsConnectedRight = _comProxy.IsConnectedRight;
            IsAutoPowerOffSupported = _comProxy.IsAutoPowerOffSupported;
            IsGestureControlDirty = _comProxy.IsGestureControlDirty;
            IsGestureControlDirtyLeft = _comProxy.IsGestureControlDirtyLeft;
            IsGestureControlDirtyRight = _comProxy.IsGestureControlDirtyRight;

            // Subscribing before the count is read means a count change that lands after the read
            // still updates the flag. Dispose removes this handler again.
            _deviceManager.WiredHeadsetConnectedCountChanged += OnWiredHeadsetConnectedCountChanged;

            // ModelNumber comes from the base class. For example, two wired headsets of this model
            // give a count of 2 and a value of true, while a single one gives false.
            IsMultipleWiredHeadsetsConnected = _deviceManager.GetWiredHeadsetConnectedCount(ModelNumber) > 1;
        }

        /// <summary>
        /// Detaches the handler attached to the device manager, which outlives a removed device,
        /// so it no longer reaches this object.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // When disposing is false, only the base cleanup runs and the manager subscription is
            // left untouched. base.Dispose is called in both cases.
            if (disposing)
            {
                _deviceManager.WiredHeadsetConnectedCountChanged -= OnWiredHeadsetConnectedCountChanged;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Follows the same compare, update, log and raise order as the other handlers. A repeated
        /// report raises nothing.
        /// </summary>
        private void OnIsAutoPowerOffSupportedChanged(bool value)
        {
            if (IsAutoPowerOffSupported != value)
            {
                PelneVio.Common.Logger.LogInformation($"Updating to newIsAutoPowerOffSupported = {value}");
                IsAutoPowerOffSupported = value;
                IsAutoPowerOffSupportedChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        /// Replaces the handle that later proxy calls relate to. Listeners learn of the replacement
        /// through DeviceHandleIdChanged.
        /// </summary>
        private void OnDeviceHandleIdChanged(int value)
        {
            if (DeviceHandleId != value)
            {
                PelneVio.Common.Logger.LogInformation($"Updating to newDeviceHandleId = {value}");
                DeviceHandleId = value;
                DeviceHandleIdChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        /// The count is kept per model number, and reports for other models are ignored. For
        /// example, a count going from 1 to 2 raises true, 2 to 3 raises nothing because the value
        /// stays true, and 3 to 1 raises false.
        /// </summary>
        private void OnWiredHeadsetConnectedCountChanged(string modelNumber, uint count)
        {
            if (modelNumber == ModelNumber)
            {
                var newValue = count > 1; // :Select one when more than one headsets of the same model connected. :
                if (IsMultipleWiredHeadsetsConnected != newValue)
                {
                    PelneVio.Common.Logger.LogInformation($"Updating to newIsMultipleWiredHeadsetsConnected = {newValue}");
                    IsMultipleWiredHeadsetsConnected = newValue;
                    IsMultipleWiredHeadsetsConnectedChanged?.Invoke(this, IsMultipleWiredHeadsetsConnected);
                }
            }
        }

        /// <summary>
        /// C# string != compares by value. Going from null to any text, or from text to null,
        /// counts as a change.
        /// </summary>
        private void OnSerialNumberChanged(string value)
        {
            if (SerialNumber != value)
            {
                PelneVio.Common.Logger.LogInformation("Updating to newSerialNumber = " + value);
                SerialNumber = value;
                SerialNumberChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        /// Calling SetIsWearDetectionEnabled does not reach this handler directly. Only the proxy's
        /// report updates the cached flag.
        /// </summary>
        private void OnIsWearDetectionEnabledChanged(bool value)
        {
            if (IsWearDetectionEnabled != value)
            {
                PelneVio.Common.Logger.LogInformation($"Update newValue = {value}");
                IsWearDetectionEnabled = value;
                IsWearDetectionEnabledChanged?.Invoke(this, value);
            }
        }

        private void OnIsWearDetectionPauseMusicEnabledChanged(bool value)
        {
            if (IsWearDetectionPauseMusicEnabled != value)
            {
                PelneVio.Common.Logger.LogInformation($"Update newValue = {value}");
                IsWearDetectionPauseMusicEnabled = value;
                IsWearDetectionPauseMusicEnabledChanged?.Invoke(this, value);
            }
        }

        private void OnIsWearDetectionMuteMicEnabledChanged(bool value)
        {
            if (IsWearDetectionMuteMicEnabled != value)
            {
                PelneVio.Common.Logger.LogInformation($"Update newValue = {value}");
                IsWearDetectionMuteMicEnabled = value;
                IsWearDetectionMuteMicEnabledChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        /// Util.InterpretEnum both validates and converts the value. If it rejects the int, the
        /// warning is the only effect: the cached sensitivity and its event stay as they were.
        /// </summary>
        private void OnWearDetectionSensitivityChanged(int value)
        {
            if (Util.InterpretEnum(value, out WearDetectionSensitivity newValue))
            {
                if (WearDetectionSensitivity != newValue)
                {
                    PelneVio.Common.Logger.LogInformation($"Update newValue = {newValue}");
                    WearDetectionSensitivity = newValue;
                    WearDetectionSensitivityChanged?.Invoke(this, newValue);
                }
            }
            else
            {
                PelneVio.Common.Logger.LogWarning($"Invalid value: {value}");
            }
        }

        /// <summary>
        /// Follows the same rule as sensitivity. Unlike the Off fallback used in the constructor, a
        /// rejected int here leaves the previous quick-pause value in place.
        /// </summary>
        private void OnWearDetectionQuickPauseChanged(int value)
        {
            if (Util.InterpretEnum(value, out WearDetectionQuickPause newValue))
            {
                if (WearDetectionQuickPause != newValue)
                {
                    PelneVio.Common.Logger.LogInformation($"Update newValue = {newValue}");
                    WearDetectionQuickPause = newValue;
                    WearDetectionQuickPauseChanged?.Invoke(this, newValue);
                }
            }
            else
            {
                PelneVio.Common.Logger.LogWarning($"Invalid value: {value}");
            }
        }

        /// <summary>
        /// Updated only from the proxy's report. SetIsWearDetectionAnswerCallsEnabled never writes
        /// this property itself.
        /// </summary>
        private void OnIsWearDetectionAnswerCallsEnabledChanged(bool value)
        {
            if (IsWearDetectionAnswerCallsEnabled != value)
            {
                PelneVio.Common.Logger.LogInformation($"Update newValue = {value}");
                IsWearDetectionAnswerCallsEnabled = value;
                IsWearDetectionAnswerCallsEnabledChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        /// The gain is stored as the raw int with no range check.
        /// </summary>
        private void OnAncGainChanged(int value)
        {
            if (AncGain != value)
            {
                PelneVio.Common.Logger.LogInformation($"Updating to newAncGain = {value}");
                AncGain = value;
                AncGainChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        /// The mode stays an int. Listeners must interpret the number themselves.
        /// </summary>
        private void OnAncModeChanged(int value)
        {
            if (AncMode != value)
            {
                PelneVio.Common.Logger.LogInformation($"Updating to newAncMode = {value}");
                AncMode = value;
                AncModeChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        /// Each branch requires both a matching index and a changed value. For example, index 3
        /// with value 4 while Band3Gain is 2 sets Band3Gain to 4 and raises Band3GainChanged. A
        /// repeated value, or an index outside 1 to 5, falls through every branch with no log and
        /// no event.
        /// </summary>
        private void OnBandsGainChanged(int index, int value)
        {
            if (index == 1 && Band1Gain != value)
            {
                PelneVio.Common.Logger.LogInformation($"Band1Gain newValue = {value}");
                Band1Gain = value;
                Band1GainChanged?.Invoke(this, value);
            }
            else if (index == 2 && Band2Gain != value)
            {
                PelneVio.Common.Logger.LogInformation($"Band2Gain newValue = {value}");
                Band2Gain = value;
                Band2GainChanged?.Invoke(this, value);
            }
            else if (index == 3 && Band3Gain != value)
            {
                PelneVio.Common.Logger.LogInformation($"Band3Gain newValue = {value}");
                Band3Gain = value;
                Band3GainChanged?.Invoke(this, value);
            }
            else if (index == 4 && Band4Gain != value)
            {
                PelneVio.Common.Logger.LogInformation($"Band4Gain newValue = {value}");
                Band4Gain = value;
                Band4GainChanged?.Invoke(this, value);
            }
            else if (index == 5 && Band5Gain != value)
            {
                PelneVio.Common.Logger.LogInformation($"Band5Gain newValue = {value}");
                Band5Gain = value;
                Band5GainChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        /// The level is cached independently of the Sidetone on/off flag. Neither handler looks at
        /// the other.
        /// </summary>
        private void OnSidetoneLevelChanged(int value)
        {
            if (SidetoneLevel != value)
            {
                PelneVio.Common.Logger.LogInformation($"Updating to newSidetoneLevel = {value}");
                SidetoneLevel = value;
                SidetoneLevelChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        /// The preset and the band gains are tracked separately, so a preset change updates no band
        /// gain here.
        /// </summary>
        private void OnSelectedPresetChanged(int value)
        {
            if (SelectedPreset != value)
            {
                PelneVio.Common.Logger.LogInformation($"Updating to newSelectedPreset = {value}");
                SelectedPreset = value;
                SelectedPresetChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        /// Mirrors the device's voice-guidance flag. The capability flag IsVoiceGuidanceSupported
        /// is not consulted.
        /// </summary>
        private void OnVoiceGuidanceChanged(bool value)
        {
            if (VoiceGuidance != value)
            {
                PelneVio.Common.Logger.LogInformation($"Updating to newVoiceGuidance = {value}");
                VoiceGuidance = value;
                VoiceGuidanceChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        /// Updated only from proxy reports, not by SetBusyLight.
        /// </summary>
        private void OnBusyLightChanged(bool value)
        {
            if (BusyLight != value)
            {
                PelneVio.Common.Logger.LogInformation($"Updating to newBusyLight = {value}");
                BusyLight = value;
                BusyLightChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        /// The on/off flag only; SidetoneLevel has its own handler.
        /// </summary>
        private void OnSidetoneChanged(bool value)
        {
            if (Sidetone != value)
            {
                PelneVio.Common.Logger.LogInformation($"Updating to newSidetone = {value}");
                Sidetone = value;
                SidetoneChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        /// IsMicNCIncomingSupported is not checked here, so the flag is cached whatever the
        /// capability says.
        /// </summary>
        private void OnMicNCIncomingChanged(bool value)
        {
            if (MicNCIncoming != value)
            {
                PelneVio.Common.Logger.LogInformation($"Updating to newMicNCIncoming = {value}");
                MicNCIncoming = value;
                MicNCIncomingChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        /// Independent of MicNCIncoming; each flag has its own proxy event.
        /// </summary>
        private void OnMicNoiseCancellationChanged(bool value)
        {
            if (MicNoiseCancellation != value)
            {
                PelneVio.Common.Logger.LogInformation($"Updating to newMicNoiseCancellation = {value}");
                MicNoiseCancellation = value;
                MicNoiseCancellationChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        /// The general dirty flag, separate from the three gesture-control dirty flags.
        /// </summary>
        private void OnIsDirtyChanged(bool value)
        {
            if (IsDirty != value)
            {
                PelneVio.Common.Logger.LogInformation($"Updating to newIsDirty = {value}");
                IsDirty = value;
                IsDirtyChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        /// Mirrored only. Nothing in this class checks IsReady before reading properties or
        /// forwarding setters.
        /// </summary>
        private void OnIsReadyChanged(bool value)
        {
            if (IsReady != value)
            {
                PelneVio.Common.Logger.LogInformation($"Updating to newIsReady = {value}");
                IsReady = value;
                IsReadyChanged?.Invoke(this, value);            
            }        
        }

        /// <summary>
        /// There is no SetMuteStatus among the setters below, so mute state is only observed here,
        /// never written.
        /// </summary>
        private void OnMuteStatusChanged(bool value)
        {
            if (MuteStatus != value)
            {
                PelneVio.Common.Logger.LogInformation($"Updating to newMuteStatus = {value}");
                MuteStatus = value;
                MuteStatusChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        /// One of the capability flags that can change. OnBoomMicChanged does not check it.
        /// </summary>
        private void OnIsBoomMicSupportedChanged(bool value)
        {
            if (IsBoomMicSupported != value)
            {
                PelneVio.Common.Logger.LogInformation($"Updating to newIsBoomMicSupported = {value}");
                IsBoomMicSupported = value;
                IsBoomMicSupportedChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        /// The boom mic state is cached and raised without regard to IsBoomMicSupported.
        /// </summary>
        private void OnBoomMicChanged(bool value)
        {
            if (BoomMic != value)
            {
                PelneVio.Common.Logger.LogInformation($"Updating to newBoomMic = {value}");
                BoomMic = value;
                BoomMicChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        /// String value comparison, the same as for SerialNumber.
        /// </summary>
        private void OnSerialNumberCaseChanged(string value)
        {
            if (SerialNumberCase != value)
            {
                PelneVio.Common.Logger.LogInformation("Updating to newSerialNumberCase = " + value);
                SerialNumberCase = value;
                SerialNumberCaseChanged?.Invoke(this, value);
            }
        }
        /// <summary>
        /// The firmware version is compared as a plain uint, and any difference counts as a change.
        /// </summary>
        private void OnFirmwareVersionCaseChanged(uint value)
        {
            if (FirmwareVersionCase != value)
            {
                PelneVio.Common.Logger.LogInformation($"Updating to newFirmwareVersionCase = {value}");
                FirmwareVersionCase = value;
                FirmwareVersionCaseChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        /// BatteryLevelLeftChanged fires before the status is recomputed, so a listener on the
        /// level event still sees the old BatteryStatusLeft. The status is recomputed only when the
        /// level actually changed.
        /// </summary>
        private void OnBatteryLevelLeftChanged(int value)
        {
            if (BatteryLevelLeft != value)
            {
                PelneVio.Common.Logger.LogInformation($"Updating to newBatteryLevelLeft = {value}");
                BatteryLevelLeft = value;
                BatteryLevelLeftChanged?.Invoke(this, value);

                PelneVio.Common.Enums.BatteryStatus newStatus = GetBatteryStatus(BatteryLevelLeft, _chargingStatusAndStateLeft);
                if (newStatus != BatteryStatusLeft)
                {
                    PelneVio.Common.Logger.LogInformation($"Battery status left changed from {BatteryStatusLeft} to {newStatus}");
                    BatteryStatusLeft = newStatus;
                    BatteryStatusLeftChanged?.Invoke(this, BatteryStatusLeft);
                }
            }
        }

        /// <summary>
        /// Same order as the left side: the level event first, then the status event if the derived
        /// status differs.
        /// </summary>
        private void OnBatteryLevelRightChanged(int value)
        {
            if (BatteryLevelRight != value)
            {
                PelneVio.Common.Logger.LogInformation($"Updating to newBatteryLevelRight = {value}");
                BatteryLevelRight = value;
                BatteryLevelRightChanged?.Invoke(this, value);

                PelneVio.Common.Enums.BatteryStatus newStatus = GetBatteryStatus(BatteryLevelRight, _chargingStatusAndStateRight);
                if (newStatus != BatteryStatusRight)
                {
                    PelneVio.Common.Logger.LogInformation($"Battery status right changed from {BatteryStatusRight} to {newStatus}");
                    BatteryStatusRight = newStatus;
                    BatteryStatusRightChanged?.Invoke(this, BatteryStatusRight);
                }
            }
        }

        /// <summary>
        /// Same order for the case, using _chargingStatusAndStateCase as the second input.
        /// </summary>
        private void OnBatteryLevelCaseChanged(int value)
        {
            if (BatteryLevelCase != value)
            {
                PelneVio.Common.Logger.LogInformation($"Updating to newBatteryLevelCase = {value}");
                BatteryLevelCase = value;
                BatteryLevelCaseChanged?.Invoke(this, value);

                PelneVio.Common.Enums.BatteryStatus newStatus = GetBatteryStatus(BatteryLevelCase, _chargingStatusAndStateCase);
                if (newStatus != BatteryStatusCase)
                {
                    PelneVio.Common.Logger.LogInformation($"Battery status case changed from {BatteryStatusCase} to {newStatus}");
                    BatteryStatusCase = newStatus;
                    BatteryStatusCaseChanged?.Invoke(this, BatteryStatusCase);
                }
            }
        }

        /// <summary>
        /// The raw charging value has no event of its own. The field is always updated on a
        /// difference, but an event fires only if the derived BatteryStatusLeft changes as a
        /// result.
        /// </summary>
        private void OnChargingStatusAndStateLeftChanged(int value)
        {
            if (_chargingStatusAndStateLeft != value)
            {
                PelneVio.Common.Logger.LogInformation($"Updating to newChargingStatusAndStateLeft = {value}");
                _chargingStatusAndStateLeft = value;

                PelneVio.Common.Enums.BatteryStatus newStatus = GetBatteryStatus(BatteryLevelLeft, _chargingStatusAndStateLeft);
                if (newStatus != BatteryStatusLeft)
                {
                    PelneVio.Common.Logger.LogInformation($"Battery status left changed from {BatteryStatusLeft} to {newStatus}");
                    BatteryStatusLeft = newStatus;
                    BatteryStatusLeftChanged?.Invoke(this, BatteryStatusLeft);
                }
            }
        }

        /// <summary>
        /// Right-side counterpart. The field updates even when the derived status stays the same.
        /// </summary>
        private void OnChargingStatusAndStateRightChanged(int value)
        {
            if (_chargingStatusAndStateRight != value)
            {
                PelneVio.Common.Logger.LogInformation($"Updating to newChargingStatusAndStateRight = {value}");
                _chargingStatusAndStateRight = value;

                PelneVio.Common.Enums.BatteryStatus newStatus = GetBatteryStatus(BatteryLevelRight, _chargingStatusAndStateRight);
                if (newStatus != BatteryStatusRight)
                {
                    PelneVio.Common.Logger.LogInformation($"Battery status right changed from {BatteryStatusRight} to {newStatus}");
                    BatteryStatusRight = newStatus;
                    BatteryStatusRightChanged?.Invoke(this, BatteryStatusRight);
                }
            }
        }

        /// <summary>
        /// Case counterpart, combined with BatteryLevelCase.
        /// </summary>
        private void OnChargingStatusAndStateCaseChanged(int value)
        {
            if (_chargingStatusAndStateCase != value)
            {
                PelneVio.Common.Logger.LogInformation($"Updating to newChargingStatusAndStateCase = {value}");
                _chargingStatusAndStateCase = value;

                PelneVio.Common.Enums.BatteryStatus newStatus = GetBatteryStatus(BatteryLevelCase, _chargingStatusAndStateCase);
                if (newStatus != BatteryStatusCase)
                {
                    PelneVio.Common.Logger.LogInformation($"Battery status case changed from {BatteryStatusCase} to {newStatus}");
                    BatteryStatusCase = newStatus;
                    BatteryStatusCaseChanged?.Invoke(this, BatteryStatusCase);
                }
            }
        }

        /// <summary>
        /// Mirrors the device flag. IsAutoPowerOffSupported is not consulted.
        /// </summary>
        private void OnIsAutoPowerOffEnabledChanged(bool value)
        {
            if (IsAutoPowerOffEnabled != value)
            {
                PelneVio.Common.Logger.LogInformation($"Updating to newIsAutoPowerOffEnabled = {value}");
                IsAutoPowerOffEnabled = value;
                IsAutoPowerOffEnabledChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        /// Stored as reported, with no unit conversion or range check.
        /// </summary>
        private void OnAutoPowerOffIntervalChanged(int value)
        {
            if (AutoPowerOffInterval != value)
            {
                PelneVio.Common.Logger.LogInformation($"Updating to newAutoPowerOffInterval = {value}");
                AutoPowerOffInterval = value;
                AutoPowerOffIntervalChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        /// Overall connection flag, tracked separately from the left and right flags below.
        /// </summary>
        private void OnIsConnectedChanged(bool value)
        {
            if (IsConnected != value)
            {
                PelneVio.Common.Logger.LogInformation($"Updating to newIsConnected = {value}");
                IsConnected = value;
                IsConnectedChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        /// Left-side connection flag. No derived value depends on it here.
        /// </summary>
        private void OnIsConnectedLeftChanged(bool value)
        {
            if (IsConnectedLeft != value)
            {
                PelneVio.Common.Logger.LogInformation($"Updating to newIsConnectedLeft = {value}");
                IsConnectedLeft = value;
                IsConnectedLeftChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        /// Right-side counterpart of IsConnectedLeft.
        /// </summary>
        private void OnIsConnectedRightChanged(bool value)
        {
            if (IsConnectedRight != value)
            {
                PelneVio.Common.Logger.LogInformation($"Updating to newIsConnectedRight = {value}");
                IsConnectedRight = value;
                IsConnectedRightChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        /// Changes only on proxy reports, including those that follow a ResetGestureControlActions
        /// call.
        /// </summary>
        private void OnIsGestureControlDirtyChanged(bool value)
        {
            if (IsGestureControlDirty != value)
            {
                PelneVio.Common.Logger.LogInformation($"Updating to IsGestureControlDirty = {value}");
                IsGestureControlDirty = value;
                IsGestureControlDirtyChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        /// Left-side gesture dirty flag, updated independently of the combined flag.
        /// </summary>
        private void OnIsGestureControlDirtyLeftChanged(bool value)
        {
            if (IsGestureControlDirtyLeft != value)
            {
                PelneVio.Common.Logger.LogInformation($"Updating to IsGestureControlDirtyLeft = {value}");
                IsGestureControlDirtyLeft = value;
                IsGestureControlDirtyLeftChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        /// Right-side counterpart.
        /// </summary>
        private void OnIsGestureControlDirtyRightChanged(bool value)
        {
            if (IsGestureControlDirtyRight != value)
            {
                PelneVio.Common.Logger.LogInformation($"Updating to IsGestureControlDirtyRight = {value}");
                IsGestureControlDirtyRight = value;
                IsGestureControlDirtyRightChanged?.Invoke(this, value);
            }
        }


        // Methods
        public void SetBand1Gain(int value) { _comProxy.SetBandsGain(1, value); }
        /// <summary>
        /// Each setter here, like SetBand1Gain above, only forwards to the proxy and leaves the
        /// cached property alone. A property read straight after a set can still return the old
        /// value until the proxy's change event arrives.
        /// </summary>
        public void SetBand2Gain(int value) { _comProxy.SetBandsGain(2, value); }
        public void SetBand3Gain(int value) { _comProxy.SetBandsGain(3, value); }
        public void SetBand4Gain(int value) { _comProxy.SetBandsGain(4, value); }
        public void SetBand5Gain(int value) { _comProxy.SetBandsGain(5, value); }
        /// <summary>
        /// The gain is passed through with no range check here.
        /// </summary>
        public void SetAncGain(int value) { _comProxy.SetAncGain(value); }
        public void SetAncMode(int value) { _comProxy.SetAncMode(value); }
        public void SetBusyLight(bool value) { _comProxy.SetBusyLight(value); }
        public void SetMicNoiseCancellation(bool value) { _comProxy.SetMicNoiseCancellation(value); }
        /// <summary>
        /// The int is forwarded unchanged; SelectedPreset updates only from the device's report.
        /// </summary>
        public void SetSelectedPreset(int value) { _comProxy.SetSelectedPreset(value); }
        public void SetSidetone(bool value) { _comProxy.SetSidetone(value); }
        public void SetSidetoneLevel(int value) { _comProxy.SetSidetoneLevel(value); }
        public void SetVoiceGuidance(bool value) { _comProxy.SetVoiceGuidance(value); }
        public void SetIsWearDetectionEnabled(bool value) { _comProxy.SetIsWearDetectionEnabled(value); }
        public void SetIsWearDetectionPauseMusicEnabled(bool value) { _comProxy.SetIsWearDetectionPauseMusicEnabled(value); }
        public void SetIsWearDetectionMuteMicEnabled(bool value) { _comProxy.SetIsWearDetectionMuteMicEnabled(value); }
        /// <summary>
        /// The enum is cast back to int for the proxy, which is the reverse of the
        /// Util.InterpretEnum mapping used when values come in.
        /// </summary>
        public void SetWearDetectionSensitivity(WearDetectionSensitivity value) { _comProxy.SetWearDetectionSensitivity((int)value); }
        public void SetWearDetectionQuickPause(WearDetectionQuickPause value) { _comProxy.SetWearDetectionQuickPause((int)value); }
        public void SetIsWearDetectionAnswerCallsEnabled(bool value) { _comProxy.SetIsWearDetectionAnswerCallsEnabled(value); }
        public void SetMicNCIncoming(bool value) { _comProxy.SetMicNCIncoming(value); }
        /// <summary>
        /// Nothing is reset locally. The cached properties follow only as the proxy reports new
        /// values.
        /// </summary>
        public void FactoryReset() { _comProxy.FactoryReset(); }
        public void SetBoomMic(bool value) { _comProxy.SetBoomMic(value); }
        public void SetIsAutoPowerOffEnabled(bool value) { _comProxy.SetIsAutoPowerOffEnabled(value); }
        /// <summary>
        /// The minutes value is forwarded as given.
        /// </summary>
        public void SetAutoPowerOffInterval(int minutes) { _comProxy.SetAutoPowerOffInterval(minutes); }

        /// <summary>
        /// Used only by the constructor. An int that Util.InterpretEnum rejects is logged and
        /// replaced by Low.
        /// </summary>
        private static WearDetectionSensitivity InterpretWearDetectionSensitivity(int value)
        {
            if (Util.InterpretEnum(value, out WearDetectionSensitivity result) == true)
            {
                return result;
            }
            else
            {
                PelneVio.Common.Logger.LogWarning($"Invalid value: {value}");
                return WearDetectionSensitivity.Low;
            }
        }
        /// <summary>
        /// Constructor-only helper. A rejected int is logged and replaced by Off.
        /// </summary>
        private static WearDetectionQuickPause InterpretWearDetectionQuickPause(int value)
        {
            if (Util.InterpretEnum(value, out WearDetectionQuickPause result) == true)
            {
                return result;
            }
            else
            {
                PelneVio.Common.Logger.LogWarning($"Invalid value: {value}");
                return WearDetectionQuickPause.Off;
            }
        }


    }
}
