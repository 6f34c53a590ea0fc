using Newtonsoft.Json.Linq;
using System;
using PelneVio.Common.Enums;

namespace Torritix.TechHub.Commodity.Peripheral
{
    /// <summary>
    /// This identifier string binds the headset contract. Note that it is written in lowercase,
    /// unlike the others.
    /// </summary>
    [CommodityInterface("{419bb63a-25c2-40fe-a45f-66b47dd7c249}")]
    public interface IHeadsetCommodity: ICommodity
    {
        //
        // HeadsetCommodity properties Get
        //
        public string[] DeviceItems { get; }
        /// <summary>
        /// The public modifier on interface members changes nothing in C# 8 and later. These
        /// members are public either way.
        /// </summary>
        public JArray DeviceItemsEx { get; }
        DeviceInterfaceType InterfaceType { get; }
        string ParentDeviceType { get; }
        string DeviceName { get; }
        string DeviceId { get; }
        string CloudDeviceType { get; }
        string PluginId { get; }
        string FirmwareVersion { get; }
        int ODMId { get; }
        int InstanceNumber { get; }
        int InstanceId { get; }
        string DeviceType { get; }
        string ModelNumber { get; }
        /// <summary>
        /// Only three host-name slots exist here, whatever this count reports.
        /// </summary>
        int TotalNumberOfPairedHostName { get; }
        int MaxAllowedPairedHost { get; }
        string PairingStatusName { get; }
        string PairedHostName1 { get; }
        string PairedHostName2 { get; }
        string PairedHostName3 { get; }
        int MaxPairingSlots { get; }
        int PairedDeviceCount { get; }
        /// <summary>
        /// Check this flag before trusting BatteryLevel.
        /// </summary>
        bool IsBatteryLevelSupported { get; }
        int BatteryLevel { get; }
        string DeviceBatteryStatus { get; }
        bool IsReady { get; }
        bool IsDirty { get; }
        bool IsMicNoiseCancellationSupported { get; }
        bool IsSidetoneSupported { get; }
        bool IsBusyLightSupported { get; }
        bool IsVoiceGuidanceSupported { get; }
        bool IsPresetsSupported { get; }
        bool IsEqualizerSupported { get; }
        /// <summary>
        /// ConnectionType is an enum, separate from the IsConnected flag below.
        /// </summary>
        HeadsetConnectionType ConnectionType { get; }
        bool IsANCSupported { get; }
        /// <summary>
        /// Unlike the earbud contract, this one has no answer-calls wear detection member. Shared
        /// code must not assume the two contracts match.
        /// </summary>
        bool IsWearDetectionSupported { get; }
        bool IsWearDetectionSensitivitySupported { get; }
        bool IsWearDetectionPauseMusicSupported { get; }
        bool IsWearDetectionMuteMicSupported { get; }
        bool IsWearDetectionQuickPauseSupported { get; }

        //
        // HeadsetCommodity properties Set
        //
        bool MicNoiseCancellation { get; set; }
        bool MicNCIncoming { get; set; }
        bool Sidetone { get; set; }
        bool BusyLight { get; set; }
        bool VoiceGuidance { get; set; }
        int SelectedPreset { get; set; }
        int SidetoneLevel { get; set; }
        bool MuteStatus { get; }
        /// <summary>
        /// All five bands report through the single BandsGainChanged event.
        /// </summary>
        int Band1Gain { get; set; }
        int Band2Gain { get; set; }
        int Band3Gain { get; set; }
        int Band4Gain { get; set; }
        int Band5Gain { get; set; }
        int AncMode { get; set; }
        int AncGain { get; set; }
        bool WearDetection { get; set; }
        bool IsWearDetectionPauseMusicEnabled { get; set; }
        bool IsWearDetectionMuteMicEnabled { get; set; }
        int WearDetectionSensitivity { get; set; }
        int WearDetectionQuickPause { get; set; }
        /// <summary>
        /// This flag is read-only here but get/set in the earbud contract.
        /// </summary>
        bool IsMicNCIncomingSupported { get; }
        /// <summary>
        /// FactoryReset and UnPair are set-only commands and cannot be read back.
        /// </summary>
        bool FactoryReset { set; }
        string SerialNumber { get; }
        bool UnPair { set; }
        bool IsBoomMicSupported { get; }
        bool BoomMic { get; set; }

        //
        // Get Commodity interface
        //
        bool IsConnected { get; }
        bool IsAutoPowerOffEnabled { get; set; }
        int AutoPowerOffInterval { get; set; }
        /// <summary>
        /// The name here says headsets, while the earbud contract calls the same idea
        /// IsMultipleWiredAudioConnected.
        /// </summary>
        bool IsMultipleWiredHeadsetsConnected { get; }
        /// <summary>
        /// The handle can change, as DeviceHandleIdChanged shows. Do not keep it across that event.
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
        /// Event occurs when BatteryLevel changes.
        /// </summary>
        event EventHandler<BatteryLevelChangedArgs> BatteryLevelChanged;

        /// <summary>
        /// Event occurs when batterystatus changes.
        /// </summary>
        event EventHandler<BatteryStatusChangedArgs> BatteryStatusChanged;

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
        /// Event occurs when anc gain change.
        /// </summary>
        event EventHandler<AncGainChangedArgs> AncGainChanged;

        /// <summary>
        /// Event occurs when boom mic changed.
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
        /// These wear detection events match the get/set members above one for one.
        /// </summary>
        event EventHandler<WearDetectionChangedArgs> WearDetectionChanged;
        event EventHandler<IsWearDetectionPauseMusicEnabledChangedArgs> IsWearDetectionPauseMusicEnabledChanged;
        event EventHandler<IsWearDetectionMuteMicEnabledChangedArgs> IsWearDetectionMuteMicEnabledChanged;
        event EventHandler<WearDetectionSensitivityChangedArgs> WearDetectionSensitivityChanged;
        event EventHandler<WearDetectionQuickPauseChangedArgs> WearDetectionQuickPauseChanged;

        /// <summary>
        /// Event occurs when IsConnected changes.
        /// </summary>
        event EventHandler<IsConnectedChangedArgs> IsConnectedChanged;

        /// <summary>
        /// Event occurs when IsAutoPowerOffEnabled changed.
        /// </summary>
        event EventHandler<IsAutoPowerOffEnabledChangedArgs> IsAutoPowerOffEnabledChanged;

        /// <summary>
        /// Event occurs when AutoPowerOffInterval changed.
        /// </summary>
        event EventHandler<AutoPowerOffIntervalChangedArgs> AutoPowerOffIntervalChanged;

        /// <summary>
        /// Event occurs when IsMultipleWiredHeadsetsConnected changes.
        /// </summary>
        event EventHandler<IsMultipleWiredHeadsetsConnectedChangedArgs> IsMultipleWiredHeadsetsConnectedChanged;

        /// <summary>
        /// Event occurs when DeviceHandleIdChanged changes.
        /// </summary>
        event EventHandler<DeviceHandleIdChangedArgs> DeviceHandleIdChanged;

        /// <summary>
        /// Event occurs when IsAutoPowerOffSupported changed.
        /// </summary>
        event EventHandler<IsAutoPowerOffSupportedChangedArgs> IsAutoPowerOffSupportedChanged;
    }
}
