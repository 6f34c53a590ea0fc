namespace Torritix.TechHub.Commodity.Peripheral
{
    using PelneVio.Common.Enums;
    using Newtonsoft.Json.Linq;
    using System;

    /// <summary>
    /// ISpeakerCommodity implements IPeripheral interface to get instance specific details and actions which can be performed with bluetooth speaker sound driver
    /// </summary>
    [CommodityInterface("{403ce89d-bc31-46d0-83ee-ee61cdceca6a}")]
    public interface ISpeakerCommodity : ICommodity
    {
        /// <summary>
        /// Indicates device interface type of connected device.
        /// </summary>
        DeviceInterfaceType InterfaceType { get; }

        /// <summary>
        /// Gets device related items like battery level, capabilities
        /// </summary>
        JArray DeviceItemsEx { get; }

        /// <summary>
        /// Gets device name
        /// </summary>
        string DeviceName { get; }

        /// <summary>
        /// Gets devices unique id
        /// </summary>
        string DeviceId { get; }

        /// <summary>
        /// Gets device related items like battery level
        /// </summary>
        string[] DeviceItems { get; }

        /// <summary>
        /// Gets CloudDeviceType
        /// </summary>
        string CloudDeviceType { get; }

        /// <summary>
        /// Gets PluginId
        /// </summary>
        string PluginId { get; }

        /// <summary>
        /// Gets ODMId
        /// </summary>
        int ODMId { get; }

        /// <summary>
        /// Gets device color
        /// </summary>
        int ColorCode { get; }

        /// <summary>
        /// Gets ModelNumber
        /// </summary>
        string ModelNumber { get; }

        /// <summary>
        /// Gets InstanceNumber
        /// </summary>
        int InstanceNumber { get; }

        /// <summary>
        /// Gets InstanceId
        /// </summary>
        int InstanceId { get; }

        /// <summary>
        /// Gets firmware version
        /// </summary>
        string FirmwareVersion { get; }

        /// <summary>
        /// Gets Speaker parent device type
        /// </summary>
        string DeviceType { get; }

        /// <summary>
        /// Gets Speaker mute Status
        ///       Parameter :
        ///            OutPut :
        ///                 true  : mute
        ///                 false : un-mute
        /// </summary>
        bool MuteStatus { get; }

        /// <summary>
        /// Gets IsDirty
        /// </summary>
        bool IsDirty { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the device IMic NS is enabled
        /// </summary>
        bool IsWiredAudioIMicNSEnable { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the device microphone mute is on
        /// </summary>
        bool IsWiredAudioMicMuteSoundEnable { get; set; }

        /// <summary>
        /// Gets or sets the device wired audio volume adjustment tone
        /// </summary>
        int WiredAudioVolumeAdjustmentTone { get; set; }

        /// <summary>
        /// Gets or sets the currently selected preset ID
        /// </summary>
        string CurrentSelectedPresetId { get; set; }

        /// <summary>
        /// Indicates whether the audio equalizer feature is supported by the device
        /// </summary>
        bool IsAudioEqualizerSupported { get; }

        /// <summary>
        /// Indicates whether the bass equalizer feature is supported by the device
        /// </summary>
        bool IsBassEqualizerSupported { get; }

        /// <summary>
        /// Indicates whether the mid-range equalizer feature is supported by the device
        /// </summary>
        bool IsMidRangeEqualizerSupported { get; }

        /// <summary>
        /// Indicates whether the treble equalizer feature is supported by the device
        /// </summary>
        bool IsTrebleEqualizerSupported { get; }

        /// <summary>
        /// Minimum bass equalizer value
        /// </summary>
        int BassEqualizerMin { get; }

        /// <summary>
        /// Maximum bass equalizer value
        /// </summary>
        int BassEqualizerMax { get; }

        /// <summary>
        /// Stepping delta for the bass equalizer
        /// </summary>
        int BassEqualizerSteppingDelta { get; }

        /// <summary>
        /// Minimum mid-range equalizer value
        /// </summary>
        int MidRangeEqualizerMin { get; }

        /// <summary>
        /// Maximum mid-range equalizer value
        /// </summary>
        int MidRangeEqualizerMax { get; }

        /// <summary>
        /// Stepping delta for the mid-range equalizer
        /// </summary>
        int MidRangeEqualizerSteppingDelta { get; }

        /// <summary>
        /// Minimum treble equalizer value
        /// </summary>
        int TrebleEqualizerMin { get; }

        /// <summary>
        /// Maximum treble equalizer value
        /// </summary>
        int TrebleEqualizerMax { get; }

        /// <summary>
        /// Gets the stepping delta for the treble equalizer
        /// </summary>
        int TrebleEqualizerSteppingDelta { get; }

        /// <summary>
        /// Indicates whether the IMic NS feature is supported by the device
        /// </summary>
        bool IsIMicNSSupported { get; }

        /// <summary>
        /// Indicates whether the volume adjustment tone feature is supported by the device
        /// </summary>
        bool IsVolumeAdjustmentToneSupported { get; }

        /// <summary>
        /// Indicates whether the mic mute sound feature is supported by the device
        /// </summary>
        bool IsMicMuteSoundSupported { get; }

        /// <summary>
        /// Sets the bass equalizer value
        /// </summary>
        int Bass { set; get; }

        /// <summary>
        /// Sets the mid-range equalizer value
        /// </summary>
        int MidRange { set; get; }

        /// <summary>
        /// Sets the treble equalizer value
        /// </summary>
        int Treble { set; get; }

        /// <summary>
        /// Gets the speaker custom presets
        /// </summary>
        JArray Presets { get; }

        /// <summary>
        /// Resets the speaker to default settings
        /// </summary>
        bool ResetToDefault { set; }

        /// <summary>
        /// Called when connected update needed for Torritix Bluetooth Sound devices
        /// </summary>
        new event EventHandler<ConnectedArgs> Connected;

        /// <summary>
        /// Called when disconnected update needed for Torritix Bluetooth Sound devices
        /// </summary>
        new event EventHandler<DisconnectedArgs> Disconnected;

        /// <summary>
        /// Event which notifies if peripheral service comes and go line.
        /// </summary>
        new event EventHandler<PeripheralServiceStatusChangedArgs> PeripheralServiceStatusChanged;

        /// <summary>
        /// Called when the peripheral firmware version gets changed
        /// </summary> 
        new event EventHandler<FirmwareVersionChangedArgs> FirmwareVersionChanged;

        /// <summary>
        /// Called when linked instance number
        /// </summary> 
        new event EventHandler<InstanceNumberChangedArgs> InstanceNumberChanged;

        /// <summary>
        /// Called when speaker mute status changes
        /// </summary>
        event EventHandler<MuteStatusChangedArgs> MuteStatusChanged;

        /// <summary>
        /// Called when device IsIMicNSEnabled flag is changed
        /// </summary>
        event EventHandler<IsIMicNSEnabledChangedArgs> IsIMicNSEnabledChanged;

        /// <summary>
        /// Called when device VolumeAdjustmentTone flag is changed
        /// </summary>
        event EventHandler<VolumeAdjustmentToneChangedArgs> VolumeAdjustmentToneChanged;

        /// <summary>
        /// Called when device IsMicMuteSoundEnabled flag is changed
        /// </summary>
        event EventHandler<IsMicMuteSoundEnabledChangedArgs> IsMicMuteSoundEnabledChanged;

        /// <summary>
        /// Called when bass equalizer value gets changed
        /// </summary>
        event EventHandler<BassChangedArgs> BassChanged;

        /// <summary>
        /// Called when mid-range equalizer value gets changed
        /// </summary>
        event EventHandler<MidRangeChangedArgs> MidRangeChanged;

        /// <summary>
        /// Called when treble equalizer value gets changed
        /// </summary>
        event EventHandler<TrebleChangedArgs> TrebleChanged;

        /// <summary>
        /// Called when the current selected preset ID changes
        /// </summary>
        event EventHandler<CurrentSelectedPresetIdChangedArgs> CurrentSelectedPresetIdChanged;

        /// <summary>
        /// Called when IsDirty changed
        /// </summary>
        event EventHandler<IsDirtyChangedArgs> IsDirtyChanged;
    }
}
