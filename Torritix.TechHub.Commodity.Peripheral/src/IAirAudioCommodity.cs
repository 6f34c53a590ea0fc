using Newtonsoft.Json.Linq;
using System;
using PelneVio.Common.Enums;

namespace Torritix.TechHub.Commodity.Peripheral
{
    /// <summary>
    /// The attribute ties this contract to a fixed identifier string. Keep it unchanged when
    /// members are added, so anything that resolves the interface by that identifier still finds
    /// it.
    /// </summary>
    [CommodityInterface("{C195B55B-53F1-4DE5-9DC6-A9F4C0DFC4CA}")]
    public interface IAirAudioCommodity : ICommodity
    {
        //
        // AirAudioCommodity properties Get
        //
        string[] DeviceItems { get; }
        /// <summary>
        /// This exposes the same device list as DeviceItems, but as JSON. Both getters should
        /// describe the same devices.
        /// </summary>
        JArray DeviceItemsEx { get; }
        DeviceInterfaceType InterfaceType { get; }
        string ParentDeviceType { get; }
        string DeviceName { get; }
        string DeviceId { get; }
        string CloudDeviceType { get; }
        string PluginId { get; }
        string FirmwareVersion { get; }
        /// <summary>
        /// ODMId, InstanceNumber and InstanceId are plain ints. The contract gives them no range
        /// and no meaning for zero.
        /// </summary>
        int ODMId { get; }
        int InstanceNumber { get; }
        int InstanceId { get; }
        string DeviceType { get; }
        string ModelNumber { get; }
        /// <summary>
        /// The count and the maximum are ints, but only three host-name slots are exposed below.
        /// Callers reading names must stop at PairedHostName3, whatever these counts report.
        /// </summary>
        int TotalNumberOfPairedHostName { get; }
        int MaxAllowedPairedHost { get; }
        string PairingStatusName { get; }
        /// <summary>
        /// The three numbered names are fixed slots, not a list. An unused slot still has a getter,
        /// and its value is up to the implementation.
        /// </summary>
        string PairedHostName1 { get; }
        string PairedHostName2 { get; }
        string PairedHostName3 { get; }
        int MaxPairingSlots { get; }
        int PairedDeviceCount { get; }
        /// <summary>
        /// Read this flag before relying on BatteryLevel. The level getter has no separate way to
        /// say it is unsupported.
        /// </summary>
        bool IsBatteryLevelSupported { get; }
        int BatteryLevel { get; }
        string DeviceBatteryStatus { get; }
        bool IsReady { get; }
        bool IsDirty { get; }
        /// <summary>
        /// Each Is...Supported flag gates the setter of the feature with the same name. The
        /// contract does not say what a setter does on a device whose flag is false.
        /// </summary>
        bool IsMicNoiseCancellationSupported { get; }
        bool IsSidetoneSupported { get; }
        bool IsBusyLightSupported { get; }
        bool IsVoiceGuidanceSupported { get; }
        bool IsPresetsSupported { get; }
        bool IsEqualizerSupported { get; }
        HeadsetConnectionType ConnectionType { get; }
        bool IsANCSupported { get; }
        /// <summary>
        /// Like the other settings here, this is get/set and has its own ...Changed event. A UI can
        /// write the value and then wait for the event to confirm it.
        /// </summary>
        bool MicNoiseCancellation { get; set; }
        bool MicNCIncoming { get; set; }
        bool Sidetone { get; set; }
        bool BusyLight { get; set; }
        bool VoiceGuidance { get; set; }
        int SelectedPreset { get; set; }
        int SidetoneLevel { get; set; }
        bool MuteStatus { get; }
        /// <summary>
        /// There are five separate band setters but only one BandsGainChanged event. A handler
        /// cannot tell which band changed from the event type alone.
        /// </summary>
        int Band1Gain { get; set; }
        int Band2Gain { get; set; }
        int Band3Gain { get; set; }
        int Band4Gain { get; set; }
        int Band5Gain { get; set; }
        /// <summary>
        /// AncMode and AncGain are ints with no range in the contract. Values must come from what
        /// the device supports.
        /// </summary>
        int AncMode { get; set; }
        int AncGain { get; set; }
        bool WearDetection { get; set; }
        bool IsWearDetectionPauseMusicEnabled { get; set; }
        bool IsWearDetectionMuteMicEnabled { get; set; }
        int WearDetectionSensitivity { get; set; }
        int WearDetectionQuickPause { get; set; }
        bool IsWearDetectionAnswerCallsEnabled { get; set; }
        bool IsWearDetectionSupported { get; }
        bool IsWearDetectionSensitivitySupported { get; }
        bool IsWearDetectionPauseMusicSupported { get; }
        bool IsWearDetectionMuteMicSupported { get; }
        bool IsWearDetectionQuickPauseSupported { get; }
        bool IsWearDetectionAnswerCallsSupported { get; }
        /// <summary>
        /// This supported flag has a setter here, while the matching headset member is read-only.
        /// Changing either signature affects the two contracts differently.
        /// </summary>
        bool IsMicNCIncomingSupported { get; set; }
        /// <summary>
        /// FactoryReset and UnPair are set-only, so they work as commands. Nothing can read them
        /// back to see whether they ran.
        /// </summary>
        bool FactoryReset { set; }
        string SerialNumber { get; }
        bool UnPair { set; }
        bool IsBoomMicSupported { get; }
        bool BoomMic { get; set; }

        //
        // Get Charging case properties
        //
        string SerialNumberCase { get; }
        /// <summary>
        /// The ...Case members cover the charging case. They sit beside the earbud members but have
        /// their own change events.
        /// </summary>
        string FirmwareVersionCase { get; }
        /// <summary>
        /// Left, right and case levels are separate ints, so a caller combining them chooses its
        /// own rule. All three share BatteryLevelChangedArgs, so subscribe to each event by name.
        /// </summary>
        int BatteryLevelLeft { get; }
        int BatteryLevelRight { get; }
        int BatteryLevelCase { get; }
        string BatteryStatusLeft { get; }
        string BatteryStatusRight { get; }
        string BatteryStatusCase { get; }
        /// <summary>
        /// Auto power off is changed through this flag and AutoPowerOffInterval. Check
        /// IsAutoPowerOffSupported first.
        /// </summary>
        bool IsAutoPowerOffEnabled { get; set; }
        int AutoPowerOffInterval { get; set; }

        //
        // Get Commodity interface
        //
        bool IsConnected { get; }
        /// <summary>
        /// Left and right connection are reported apart from IsConnected. A single bud can be
        /// connected while the other is not.
        /// </summary>
        bool IsConnectedLeft { get; }
        bool IsConnectedRight { get; }
        /// <summary>
        /// This property is named for wired audio, but its event further down uses the
        /// IsMultipleWiredHeadsetsConnectedChangedArgs type.
        /// </summary>
        bool IsMultipleWiredAudioConnected { get; }
        /// <summary>
        /// DeviceHandleId can change while the device is in use, as DeviceHandleIdChanged shows. Do
        /// not cache it across that event.
        /// </summary>
        int DeviceHandleId { get; }
        bool IsAutoPowerOffSupported { get; }

        /// <summary>
        /// Event occurs when device is connected.
        /// </summary>
        event EventHandler<ConnectedArgs> Connected;

        /// <summary>
        /// Event occurs when device is disconnected.
        /// </summary>
        event EventHandler<DisconnectedArgs> Disconnected;

        /// <summary>
        /// Event occurs when peripheral service is disconnected/service status change events will be notified.
        /// </summary>
        event EventHandler<PeripheralServiceStatusChangedArgs> PeripheralServiceStatusChanged;

        /// <summary>
        /// Event occurs when firmware version changes.
        /// </summary>
        event EventHandler<FirmwareVersionChangedArgs> FirmwareVersionChanged;

        /// <summary>
        /// Event occurs when paired host name changes.
        /// </summary>
        event EventHandler<PairedHostNameChangedArgs> PairedHostNameChanged;

        /// <summary>
        /// Event occurs when instance number changes.
        /// </summary>
        event EventHandler<InstanceNumberChangedArgs> InstanceNumberChanged;

        /// <summary>
        /// Event occurs when IsReady changes.
        /// </summary>
        event EventHandler<IsReadyChangedArgs> IsReadyChanged;

        /// <summary>
        /// Event occurs when IsDirty changes.
        /// </summary>
        event EventHandler<IsDirtyChangedArgs> IsDirtyChanged;

        /// <summary>
        /// Event occurs when MicNoiseCancellation changes.
        /// </summary>
        event EventHandler<MicNoiseCancellationChangedArgs> MicNoiseCancellationChanged;

        /// <summary>
        /// Event occurs when MicNCIncoming changes.
        /// </summary>
        event EventHandler<MicNCIncomingChangedArgs> MicNCIncomingChanged;

        /// <summary>
        /// Event occurs when Sidetone changes.
        /// </summary>
        event EventHandler<SidetoneChangedArgs> SidetoneChanged;

        /// <summary>
        /// Event occurs when BusyLight changes.
        /// </summary>
        event EventHandler<BusyLightChangedArgs> BusyLightChanged;

        /// <summary>
        /// Event occurs when VoiceGuidance changes.
        /// </summary>
        event EventHandler<VoiceGuidanceChangedArgs> VoiceGuidanceChanged;

        /// <summary>
        /// Event occurs when SelectedPreset changes.
        /// </summary>
        event EventHandler<SelectedPresetChangedArgs> SelectedPresetChanged;

        /// <summary>
        /// Event occurs when SidetoneLevel changes.
        /// </summary>
        event EventHandler<SidetoneLevelChangedArgs> SidetoneLevelChanged;

        /// <summary>
        /// Event occurs when mute status changes.
        /// </summary>
        event EventHandler<MuteStatusChangedArgs> MuteStatusChanged;

        /// <summary>
        /// Event occurs when BandsGain changes.
        /// </summary>
        event EventHandler<BandsGainChangedArgs> BandsGainChanged;

        /// <summary>
        /// Event occurs when ANCMode change.
        /// </summary>
        event EventHandler<AncModeChangedArgs> AncModeChanged;

        /// <summary>
        /// Event occurs when anc gain changed
        /// </summary>
        event EventHandler<AncGainChangedArgs> AncGainChanged;

        /// <summary>
        /// Event occurs when boom mic changed
        /// </summary>
        event EventHandler<BoomMicChangedArgs> BoomMicChanged;

        /// <summary>
        /// Event occurs when isBoomMic supported
        /// </summary>
        event EventHandler<IsBoomMicSupportedChangedArgs> IsBoomMicSupportedChanged;

        /// <summary>
        /// Event occurs when serial number changed
        /// </summary>
        event EventHandler<SerialNumberChangedArgs> SerialNumberChanged;

        /// <summary>
        /// Event occurs when Wear Detection changes.
        /// </summary>
        event EventHandler<WearDetectionChangedArgs> WearDetectionChanged;

        /// <summary>
        /// Event occurs when Wear Detection Pause Music Enabled changes.
        /// </summary>
        event EventHandler<IsWearDetectionPauseMusicEnabledChangedArgs> IsWearDetectionPauseMusicEnabledChanged;

        /// <summary>
        /// Event occurs when Wear Detection Mute Mic Enabled changes.
        /// </summary>
        event EventHandler<IsWearDetectionMuteMicEnabledChangedArgs> IsWearDetectionMuteMicEnabledChanged;

        /// <summary>
        /// Event occurs when Wear Detection Sensitivity changes.
        /// </summary>
        event EventHandler<WearDetectionSensitivityChangedArgs> WearDetectionSensitivityChanged;

        /// <summary>
        /// Event occurs when Wear Detection Quick Pause changes.
        /// </summary>
        event EventHandler<WearDetectionQuickPauseChangedArgs> WearDetectionQuickPauseChanged;

        /// <summary>
        /// Event occurs when Wear Detection Answer Calls Enabled changes.
        /// </summary>
        event EventHandler<IsWearDetectionAnswerCallsEnabledChangedArgs> IsWearDetectionAnswerCallsEnabledChanged;

        /// <summary>
        /// Event occurs when BatteryLevel changes.
        /// </summary>
        event EventHandler<BatteryLevelChangedArgs> BatteryLevelChanged;

        /// <summary>
        /// Event occurs when batterystatus changes.
        /// </summary>
        event EventHandler<BatteryStatusChangedArgs> BatteryStatusChanged;

        /// <summary>
        /// This raises when the charging case firmware version changes. It has its own args type,
        /// unlike the serial-number event below.
        /// </summary>
        event EventHandler<FirmwareVersionCaseChangedArgs> FirmwareVersionCaseChanged;

        /// <summary>
        /// The case serial event reuses SerialNumberChangedArgs. A handler shared with
        /// SerialNumberChanged cannot tell earbud from case by argument type.
        /// </summary>
        event EventHandler<SerialNumberChangedArgs> SerialNumberCaseChanged;

        /// <summary>
        /// Event occurs when left earbud battery level changes.
        /// </summary>
        event EventHandler<BatteryLevelChangedArgs> BatteryLevelLeftChanged;

        /// <summary>
        /// Event occurs when right earbud battery level changes.
        /// </summary>
        event EventHandler<BatteryLevelChangedArgs> BatteryLevelRightChanged;

        /// <summary>
        /// Event occurs when charging case battery level changes.
        /// </summary>
        event EventHandler<BatteryLevelChangedArgs> BatteryLevelCaseChanged;

        /// <summary>
        /// The left and right battery status events share BatteryStatusChangedArgs with the overall
        /// and case events. Subscribe per event to know which side changed.
        /// </summary>
        event EventHandler<BatteryStatusChangedArgs> BatteryStatusLeftChanged;
        event EventHandler<BatteryStatusChangedArgs> BatteryStatusRightChanged;

        /// <summary>
        /// Event occurs when charging case battery status changes.
        /// </summary>
        event EventHandler<BatteryStatusChangedArgs> BatteryStatusCaseChanged;

        /// <summary>
        /// Event occurs when IsAutoPowerOffEnabled changed.
        /// </summary>
        event EventHandler<IsAutoPowerOffEnabledChangedArgs> IsAutoPowerOffEnabledChanged;

        /// <summary>
        /// Event occurs when AutoPowerOffInterval changed.
        /// </summary>
        event EventHandler<AutoPowerOffIntervalChangedArgs> AutoPowerOffIntervalChanged;

        //
        // Gesture properties
        //
        event EventHandler<GestureControlAssignedActionChangedArgs> GestureControlAssignedActionChanged;

        //
        // Audio Commodity interface
        //
        byte[] GestureControlSupportedActions { get; }
        /// <summary>
        /// The list and the single-action setter are raw bytes. This contract fixes no layout for
        /// them, so both sides must agree on the encoding.
        /// </summary>
        byte[] GestureControlAssignedActionList { get; }
        /// <summary>
        /// This is set-only. To confirm an assignment, read GestureControlAssignedActionList again
        /// or handle GestureControlAssignedActionChanged.
        /// </summary>
        byte[] GestureControlAssignedAction { set; }
        event EventHandler<IsConnectedChangedArgs> IsConnectedChanged;
        event EventHandler<IsConnectedLeftChangedArgs> IsConnectedLeftChanged;
        event EventHandler<IsConnectedRightChangedArgs> IsConnectedRightChanged;
        event EventHandler<IsMultipleWiredHeadsetsConnectedChangedArgs> IsMultipleWiredAudioConnectedChanged;
        event EventHandler<DeviceHandleIdChangedArgs> DeviceHandleIdChanged;
        event EventHandler<IsAutoPowerOffSupportedChangedArgs> IsAutoPowerOffSupportedChanged;

        /// <summary>
        /// These three set-only commands reset gestures for both buds, the left only, or the right
        /// only. Each has its own dirty flag below.
        /// </summary>
        bool ResetGestureControlActions { set; }
        bool ResetGestureControlActionsLeft { set; }
        bool ResetGestureControlActionsRight { set; }
        bool IsGestureControlDirty { get; }
        bool IsGestureControlDirtyLeft { get; }
        bool IsGestureControlDirtyRight { get; }

        /// <summary>
        /// Event occurs when IsGestureControlDirty changes.
        /// </summary>
        event EventHandler<IsGestureControlDirtyChangedArgs> IsGestureControlDirtyChanged;

        /// <summary>
        /// Event occurs when IsGestureControlDirtyLeft changes.
        /// </summary>
        event EventHandler<IsGestureControlDirtyLeftChangedArgs> IsGestureControlDirtyLeftChanged;

        /// <summary>
        /// Event occurs when IsGestureControlDirtyRight changes.
        /// </summary>
        event EventHandler<IsGestureControlDirtyRightChangedArgs> IsGestureControlDirtyRightChanged;
    }
}
