using PelneVio.Common.Enums;
using Newtonsoft.Json.Linq;
using System;

namespace Torritix.TechHub.Commodity.Peripheral
{
    /// <summary>
    /// IWebcamCommodity implements IWebcam module
    /// </summary> 
    [CommodityInterface("{2A1F0B5F-BB96-4C3C-8393-559F52D11972}")]
    public interface IWebcamCommodity : ICommodity
    {
        /// <summary>
        /// Gets active device items
        /// </summary>
        string[] DeviceItems { get; }

        /// <summary>
        /// Gets device related items like battery level, capabilities
        /// </summary>
        JArray DeviceItemsEx { get; }

        /// <summary>
        /// Device interface type
        /// </summary>
        DeviceInterfaceType InterfaceType { get; }

        /// <summary>
        /// Gets webcam device name
        /// </summary>
        string DeviceName { get; }

        /// <summary>
        /// Gets webcam device id
        /// </summary>
        string DeviceId { get; }

        /// <summary>
        /// Gets webcam CloudDeviceType
        /// </summary>
        string CloudDeviceType { get; }

        /// <summary>
        /// Gets webcam PluginId
        /// </summary>
        string PluginId { get; }

        /// <summary>
        /// Gets webcam ODMId
        /// </summary>
        int ODMId { get; }

        /// <summary>
        /// Gets webcam ModelNumber
        /// </summary>
        string ModelNumber { get; }

        /// <summary>
        /// Gets webcam InstanceNumber
        /// </summary>
        int InstanceNumber { get; }

        /// <summary>
        /// Gets webcam InstanceId
        /// </summary>
        int InstanceId { get; }

        /// <summary>
        /// Gets current device firmware version
        /// </summary>
        string FirmwareVersion { get; }

        /// <summary>
        /// Gets the actual firmware version which will be executed after reboot of the device.
        ///  In case there is already a new firmware version flashed it will be led to reboot 
        /// user to load the new firmware version. showing the actual version helps user to 
        /// understand the firmware version on the device.
        /// </summary>
        string PhysicalDeviceFirmwareVersion { get; }

        /// <summary>
        /// Gets webcam device type
        /// </summary>
        string DeviceType { get; }

        /// <summary>
        /// Gets webcam device symbolink link path required to filter out device in UI application
        /// </summary>
        string DeviceSymbolicLink { get; }

        /// <summary>
        /// Gets webcam device parent device instance Id required to filter out device in UI application 
        /// </summary>
        string ParentDevInstanceId { get; }

        /// <summary>
        /// Indicates whether ESI is present and is enabled
        /// </summary>
        bool IsESISupported { get; }

        /// <summary>
        /// Gets ESI supported fov list.
        /// </summary>
        string[] FOVValues { get; }

        /// <summary>
        /// Gets SupportedResolutions.
        /// </summary>
        byte[] SupportedResolutions { get; }

        /// <summary>
        /// Gets or sets current selected resolution
        /// </summary>
        byte[] SelectedResolution { get; set; }

        /// <summary>
        /// Gets ESI supported features
        /// </summary>
        int SupportedFeatures { get; }

        /// <summary>
        /// Gets ESI current features status
        /// </summary>
        int CurrentFeatures { get; }

        /// <summary>
        /// Gets whether the device supports mic enumeration
        /// </summary>
        bool IsMicEnumerationSupported { get; }

        /// <summary>
        /// Gets or sets whether mic enumeration is turned on. 
        /// </summary>
        bool IsMicEnumerationOn { get; set; }

        /// <summary>
        /// Gets whether the device supports Windows hello IR
        /// </summary>
        bool IsWindowsHelloSupported { get; }

        /// <summary>
        /// Indicates whether ESI is present and supports FOV property
        /// </summary> 
        bool IsPropertyFOVSupported { get; }

        /// <summary>
        /// Indicates whether ESI is present and supports Auto Framing property
        /// </summary>
        bool IsPropertyAutoFramingSupported { get; }

        /// <summary>
        /// Indicates whether ESI is present and supports Auto Framing transition property
        /// </summary>
        bool IsPropertyAutoFramingTransitionSupported { get; }

        /// <summary> 
        /// Indicates whether ESI is present and supports Auto Framing sensitivity property
        /// </summary>
        bool IsPropertyAutoFramingSensitivitySupported { get; }

        /// <summary>
        /// Indicates whether ESI is present and supports Auto Framing size property
        /// </summary>
        bool IsPropertyAutoFramingSizeSupported { get; }

        /// <summary>
        /// Indicates whether ESI is present and supports Zoom property
        /// </summary>
        bool IsPropertyZoomSupported { get; }

        /// <summary>
        /// Indicates whether ESI is present and supports Focus property
        /// </summary>
        bool IsPropertyFocusSupported { get; }

        /// <summary>
        /// Indicates whether ESI is present and supports Priority property
        /// </summary>
        bool IsPropertyPrioritySupported { get; }

        /// <summary>
        /// Indicates whether ESI is present and supports HDR property
        /// </summary>
        bool IsPropertyHDRSupported { get; }

        /// <summary>
        /// Indicates whether ESI is present and supports White Balance property
        /// </summary>
        bool IsPropertyWhiteBalanceSupported { get; }

        /// <summary>
        /// Indicates whether ESI is present and supports Brightness property
        /// </summary>
        bool IsPropertyBrightnessSupported { get; }

        /// <summary>
        /// Indicates whether ESI is present and supports Sharpness property
        /// </summary>
        bool IsPropertySharpnessSupported { get; }

        /// <summary>
        /// Indicates whether ESI is present and supports Contrast property
        /// </summary>
        bool IsPropertyContrastSupported { get; }

        /// <summary>
        /// Indicates whether ESI is present and supports Saturation property
        /// </summary>
        bool IsPropertySaturationSupported { get; }

        /// <summary>
        /// Indicates whether ESI is present and supports Anti Flicker property
        /// </summary>
        bool IsPropertyAntiFlickerSupported { get; }

        /// <summary>
        /// Indicates whether ESI is present and supports Tilt property
        /// </summary>
        bool IsPropertyTiltSupported { get; }

        /// <summary>
        /// Indicates whether ESI is present and supports Pan property
        /// </summary>
        bool IsPropertyPanSupported { get; }

        /// <summary>
        /// Indicates whether ESI is present and supports Background Blur property
        /// </summary>
        bool IsPropertyBgBlurSupported { get; }

        /// <summary>
        /// Gets ESI supported minimum value for zoom
        /// </summary>
        int ZoomMin { get; }

        /// <summary>
        /// Gets ESI supported maximum value for zoom
        /// </summary>
        int ZoomMax { get; }

        /// <summary>
        /// Gets ESI supported minimum value for Steeping delta for zoom
        /// </summary>
        int ZoomSteppingDelta { get; }

        /// <summary>
        /// Gets ESI supported minimum value for focus
        /// </summary>
        int FocusMin { get; }

        /// <summary>
        /// Gets ESI supported maximum value for focus
        /// </summary>
        int FocusMax { get; }

        /// <summary>
        /// Gets ESI supported value for Steeping delta for focus
        /// </summary>
        int FocusSteppingDelta { get; }

        /// <summary>
        /// Gets ESI supported minimum value for WhiteBalance
        /// </summary>
        int WhiteBalanceMin { get; }

        /// <summary>
        /// Gets ESI supported maximum value for WhiteBalance
        /// </summary>
        int WhiteBalanceMax { get; }

        /// <summary>
        /// Gets ESI supported value for Steeping delta for WhiteBalance
        /// </summary>
        int WhiteBalanceSteppingDelta { get; }

        /// <summary>
        /// Gets ESI supported minimum value for Brightness
        /// </summary>
        int BrightnessMin { get; }

        /// <summary>
        /// Gets ESI supported maximum value for Brightness
        /// </summary>
        int BrightnessMax { get; }

        /// <summary>
        /// Gets ESI supported value for Steeping delta for Brightness
        /// </summary>
        int BrightnessSteppingDelta { get; }

        /// <summary>
        /// Gets ESI supported minimum value for Sharpness
        /// </summary>
        int SharpnessMin { get; }

        /// <summary>
        /// Gets ESI supported maximum value for Sharpness
        /// </summary>
        int SharpnessMax { get; }

        /// <summary>
        /// Gets ESI supported value for Steeping delta for Sharpness
        /// </summary>
        int SharpnessSteppingDelta { get; }

        /// <summary>
        /// Gets ESI supported minimum value for Contrast
        /// </summary>
        int ContrastMin { get; }

        /// <summary>
        /// Gets ESI supported maximum value for Contrast
        /// </summary>
        int ContrastMax { get; }

        /// <summary>
        /// Gets ESI supported value for Steeping delta for Contrast
        /// </summary>
        int ContrastSteppingDelta { get; }

        /// <summary>
        /// Gets ESI supported minimum value for Saturation
        /// </summary>
        int SaturationMin { get; }

        /// <summary>
        /// Gets ESI supported maximum value for Saturation
        /// </summary>
        int SaturationMax { get; }

        /// <summary>
        /// Gets ESI supported value for Steeping delta for Saturation
        /// </summary>
        int SaturationSteppingDelta { get; }

        /// <summary>
        /// Gets ESI supported minimum value for Tilt
        /// </summary>
        int TiltMin { get; }

        /// <summary>
        /// Gets ESI supported maximum value for Tilt
        /// </summary>
        int TiltMax { get; }

        /// <summary>
        /// Gets ESI supported value for Steeping delta for Tilt
        /// </summary>
        int TiltSteppingDelta { get; }

        /// <summary>
        /// Gets ESI supported minimum value for Pan
        /// </summary>
        int PanMin { get; }

        /// <summary>
        /// Gets ESI supported maximum value for Pan
        /// </summary>
        int PanMax { get; }

        /// <summary>
        /// Gets ESI supported value for Steeping delta for Pan
        /// </summary>
        int PanSteppingDelta { get; }

        /// <summary>
        /// Gets or sets ESI property priority
        /// </summary>
        int Priority { get; set; }

        /// <summary>
        /// Gets or sets ESI property Focus status
        /// </summary>
        bool IsFocusOn { get; set; }

        /// <summary>
        /// Gets or sets ESI property Focus value
        /// </summary>
        int Focus { get; set; }

        /// <summary>
        /// Gets or sets ESI property Pan value
        /// </summary>
        int Pan { get; set; }

        /// <summary>
        /// Gets or sets ESI property Tilt value
        /// </summary>
        int Tilt { get; set; }

        /// <summary>
        /// Gets or sets ESI property Zoom value
        /// </summary>
        int Zoom { get; set; }

        /// <summary>
        /// Gets or sets ESI property Brightness value
        /// </summary>
        int Brightness { get; set; }

        /// <summary>
        /// Gets or sets ESI property Contrast value
        /// </summary>
        int Contrast { get; set; }

        /// <summary>
        /// Gets or sets ESI property AntiFlicker value
        /// </summary>
        int AntiFlicker { get; set; }

        /// <summary>
        /// Gets or sets ESI property Saturation value
        /// </summary>
        int Saturation { get; set; }

        /// <summary>
        /// Gets or sets ESI property Sharpness value
        /// </summary>
        int Sharpness { get; set; }

        /// <summary>
        /// Gets or sets ESI property AutoWhiteBalance status
        /// </summary>
        bool IsAutoWhiteBalanceOn { get; set; }

        /// <summary>
        /// Gets or sets ESI property AutoWhiteBalance value
        /// </summary>
        int AutoWhiteBalance { get; set; }

        /// <summary>
        /// Gets or sets ESI property AutoFraming status
        /// </summary>
        bool IsAutoFramingOn { get; set; }

        /// <summary>
        /// Gets or sets ESI property AutoFramingSensitivity value
        /// </summary>
        int AutoFramingSensitivity { get; set; }

        /// <summary>
        /// Gets or sets ESI property AutoFramingFrameSize value
        /// </summary>
        int AutoFramingFrameSize { get; set; }

        /// <summary>
        /// Gets or sets ESI property AutoFramingTransition status
        /// </summary>
        bool IsAutoFramingTransitionOn { get; set; }

        /// <summary>
        /// Gets or sets ESI property FOV value
        /// </summary>
        int FieldOfView { get; set; }

        /// <summary>
        /// Gets or sets ESI property HDR status
        /// </summary>
        bool IsHDROn { get; set; }

        /// <summary>
        /// Gets or sets ESI property BgBlur value
        /// </summary>
        int BgBlur { get; set; }

        /// <summary>
        /// Gets or sets ESI property BgBlur status
        /// </summary>
        bool IsBgBlurOn { get; set; }

        /// <summary>
        /// Gets or sets ESI property Snooze mode
        /// </summary>
        int Snooze { get; set; }

        /// <summary>
        /// Gets Snooze mode time left in seconds
        /// </summary>
        int SnoozeLength { get; }

        /// <summary>
        /// Gets or sets ESI property IsProximitySensorEnable status
        /// </summary>
        bool IsProximitySensorEnable { get; set; }

        /// <summary>
        /// Gets or sets ESI property IsWakeonApproachEnable status
        /// </summary>
        bool IsWakeonApproachEnable { get; set; }

        /// <summary>
        /// Gets or sets ESI property IsWalkAwayLockEnable status
        /// </summary>
        bool IsWalkAwayLockEnable { get; set; }

        /// <summary>
        /// Walk away lock countdown time from the moment when 
        /// person goes away from peripheral monitoring. WAL countdown ticker
        /// starts when countdown time into 10 seconds and lock the TechHub Client
        /// on countdown ticker timeout
        /// </summary>
        int WALTime { get; set; }

        /// <summary>
        /// Gets or sets ESI property IsPrioritizeExternalWebcam status
        /// </summary>
        bool IsPrioritizeExternalWebcam { get; set; }

        /// <summary>
        /// Gets ESI property IsZoomMeetingActive status
        /// </summary>
        bool IsZoomMeetingActive { get; }

        /// <summary>
        /// Gets ESI property IsZoomScreenShareActive status
        /// </summary>
        bool IsZoomScreenShareActive { get; }

        /// <summary>
        /// Gets ESI property ZoomMeetingType
        /// </summary>
        int ZoomMeetingType { get; }

        /// <summary>
        /// Gets Webcam serial Number
        /// </summary>
        string SerialNumber { get; }

        /// <summary>
        /// Gets a collection of TorritixEsiPreDefinedPreset objects
        /// </summary>
        JArray PredefinedPresets { get; }

        /// <summary>
        /// Gets a collection of TorritixEsiCustomPreset objects
        /// </summary>
        JArray CustomPresets { get; }

        /// <summary>
        /// Creates a custom preset.
        ///   Parameter   : preset json string.
        ///           {
        ///             "Action":"OP_TYPE_ADD_PRESET",
        ///             "PresetName":"<<name of the custom preset>>",
        ///             "PresetUIDPrefix":"<<custom Preset UIDPrefix>>",
        ///             "PresetDescription":"<< description of custom preset >>",  
        ///             "DeviceID":"<<Device Id string>>",
        ///             "FilterDeviceName": "<<Camera FriendlyName>>".
        ///             "Properties":
        ///             []
        ///         } 
        /// </summary>
        string CreateCustomPreset { get; }

        /// <summary>
        /// Gets or sets the current selected preset ID
        /// </summary>
        string CurrentSelectedPresetId { get; set; }

        /// <summary>
        /// Deletes the given custom preset from the list of CustomPresets.
        ///   Parameter   : preset json string.
        ///           {
        ///             "Action":"OP_TYPE_REMOVE_PRESET",
        ///             "PresetUID":"<presetId of existing preset>",
        ///         } 
        /// </summary>
        string DeleteCustomPreset { set; }

        /// <summary>
        /// Gets or sets a preset's properties. This property returns the value sent in CustomPresetPropertiesChanged if none is provided.
        ///   Parameter   : preset json string.
        ///           {
        ///                 "Action":"OP_TYPE_MODIFY_PRESET",
        ///                 "PresetUID":"<presetId of existing preset>", 
        ///                 "PresetName":"<custom Preset  Display Name>",
        ///                 "PresetUIDPrefix":"<custom Preset UIDPrefix>",
        ///                 "PresetDescription":"<< custom desc >>",
        ///                 "TriggerType":"<< OP_TRIGGER_TYPE_APP_LAUNCH (or) OP_TRIGGER_TYPE_CUSTOM >>",
        ///                 "TriggerValue":"<< Process Name or Process Id mapped to TriggerType >>",
        ///                 "TriggerTitleName": "<< Title Name of Trigger Type >>",
        ///                  "DeviceID":"<<Device Id string>>",
        ///                  "FilterDeviceName": "<<Camera FriendlyName>>",
        ///            "Properties":
        ///          [
        ///             {
        ///                     "PropertyID":"<<Id for each property>>",
        ///                     "PropertyValue":"<<value of Each Property>>" 
        ///              },
        ///               { ... }
        ///          ]
        ///       } 
        /// </summary>
        string CustomPresetProperties { set; }

        /// <summary>
        /// Indicates whether the walk away lock countdown has started. Changes are announced
        /// through Esi_IsWALLockCountdownStartedChanged, and the time left comes from
        /// Esi_WALLockCountdownChanged.
        /// </summary>
        bool IsWALLockCountdownStarted { get; }

        /// <summary>
        /// Indicates whether the camera sensor is covered. Changes are announced through
        /// Esi_IsCameraSensorCoveredChanged.
        /// </summary>
        bool IsCameraSensorCovered { get; }

        /// <summary>
        /// Indicates whether every supported resolution has been found. Until it is true,
        /// SupportedResolutions may be incomplete, so do not treat that list as final before then.
        /// </summary>
        bool IsAllSupportedResolutionsFound { get; }

        /// <summary>
        /// Indicates whether the Windows Hello capability has been verified.
        /// IsWindowsHelloSupported should be read as settled only once this is true.
        /// </summary>
        bool IsWindowsHelloCapabilityVerified { get; }

        /// <summary>
        /// Called when connected update needed for Torritix webcam devices
        /// </summary>
        new event EventHandler<ConnectedArgs> Connected;

        /// <summary>
        /// Called when disconnected update needed for Torritix webcam devices
        /// </summary>
        new event EventHandler<DisconnectedArgs> Disconnected;

        /// <summary>
        /// Event which notifies if peripheral service comes and go line.
        /// </summary>
        new event EventHandler<PeripheralServiceStatusChangedArgs> PeripheralServiceStatusChanged;

        /// <summary>
        /// Called when device firmware version gets changed 
        /// </summary>
        new event EventHandler<FirmwareVersionChangedArgs> FirmwareVersionChanged;

        /// <summary>
        /// Called when IsMicEnumerationOn value is changed
        /// </summary>
        event EventHandler<IsMicEnumerationOnChangedArgs> IsMicEnumerationOnChanged;

        /// <summary>
        /// Called when priority value changes 
        /// </summary>
        event EventHandler<PriorityChangedArgs> PriorityChanged;

        /// <summary>
        /// Called when focus is turned on/off changes 
        /// </summary>
        event EventHandler<IsFocusOnChangedArgs> IsFocusOnChanged;

        /// <summary>
        /// Called when focus value changes 
        /// </summary>
        event EventHandler<FocusChangedArgs> FocusChanged;

        /// <summary>
        /// Called when pan value changes 
        /// </summary>
        event EventHandler<PanChangedArgs> PanChanged;

        /// <summary>
        /// Called when tilt value changes 
        /// </summary>
        event EventHandler<TiltChangedArgs> TiltChanged;

        /// <summary>
        /// Called when zoom value changes 
        /// </summary>
        event EventHandler<ZoomChangedArgs> ZoomChanged;

        /// <summary>
        /// Called when brightness value changes 
        /// </summary>
        event EventHandler<BrightnessChangedArgs> BrightnessChanged;

        /// <summary>
        /// Called when contrast value changes 
        /// </summary>
        event EventHandler<ContrastChangedArgs> ContrastChanged;

        /// <summary>
        /// Called when anti flicker value changes 
        /// </summary>
        event EventHandler<AntiFlickerChangedArgs> AntiFlickerChanged;

        /// <summary>
        /// Called when saturation value changes 
        /// </summary>
        event EventHandler<SaturationChangedArgs> SaturationChanged;

        /// <summary>
        /// Called when sharpness value changes 
        /// </summary>
        event EventHandler<SharpnessChangedArgs> SharpnessChanged;

        /// <summary>
        /// Called when auto white balance on/off value changes 
        /// </summary>
        event EventHandler<IsAutoWhiteBalanceOnChangedArgs> IsAutoWhiteBalanceOnChanged;

        /// <summary>
        /// Called when auto white balance value changes 
        /// </summary>
        event EventHandler<AutoWhiteBalanceChangedArgs> AutoWhiteBalanceChanged;

        /// <summary>
        /// Called when parent editor's auto framing on off value changes 
        /// </summary>
        event EventHandler<IsAutoFramingOnChangedArgs> IsAutoFramingOnChanged;

        /// <summary>
        /// Called auto framing when sensitivity value changes 
        /// </summary>
        event EventHandler<AutoFramingSensitivityChangedArgs> AutoFramingSensitivityChanged;

        /// <summary>
        /// Called auto framing when frames size value changes 
        /// </summary>
        event EventHandler<AutoFramingFrameSizeChangedArgs> AutoFramingFrameSizeChanged;

        /// <summary>
        /// Called when parent editor's auto framing transitions on off value changes 
        /// </summary>
        event EventHandler<IsAutoFramingTransitionOnChangedArgs> IsAutoFramingTransitionOnChanged;

        /// <summary>
        /// Called when parent editor's Field of view value changes 
        /// </summary>
        event EventHandler<FieldOfViewChangedArgs> FieldOfViewChanged;

        /// <summary>
        /// Called when HDR on off value changes 
        /// </summary>
        event EventHandler<IsHDROnChangedArgs> IsHDROnChanged;

        /// <summary>
        /// Called when Background blur value changes 
        /// </summary>
        event EventHandler<BgBlurChangedArgs> BgBlurChanged;

        /// <summary>
        /// Called when Background blur button is turned on/off changes 
        /// </summary>
        event EventHandler<IsBgBlurOnChangedArgs> IsBgBlurOnChanged;

        /// <summary>
        /// Called when changing the IsZoomMeetingActive status
        /// </summary>
        event EventHandler<IsZoomMeetingActiveChangedArgs> IsZoomMeetingActiveChanged;

        /// <summary>
        /// Called when changing the IsZoomScreenShareActive status
        /// </summary>
        event EventHandler<IsZoomScreenShareActiveChangedArgs> IsZoomScreenShareActiveChanged;

        /// <summary>
        /// Called when changing the zoom meeting type status
        /// </summary>
        event EventHandler<ZoomMeetingTypeChangedArgs> ZoomMeetingTypeChanged;

        /// <summary>
        /// Called when webcam serial number change.
        /// </summary>
        event EventHandler<SerialNumberChangedArgs> SerialNumberChanged;

        /// <summary>
        /// Called when Esi_IsCameraSensorCovered changes
        /// </summary>
        event EventHandler<Esi_IsCameraSensorCoveredChangedArgs> Esi_IsCameraSensorCoveredChanged;

        /// <summary>
        /// Called when ESI WALSnoozeTimeLeftInSeconds changes
        /// </summary>
        event EventHandler<WALSnoozeTimeLeftInSecondsChangedArgs> WALSnoozeTimeLeftInSecondsChanged;

        /// <summary>
        /// Called to get WAL lock countdown status started
        /// </summary>
        event EventHandler<Esi_IsWALLockCountdownStartedChangedArgs> Esi_IsWALLockCountdownStartedChanged;

        /// <summary>
        /// Called when wal lock countdown time left value changes
        /// </summary>
        event EventHandler<Esi_WALLockCountdownChangedArgs> Esi_WALLockCountdownChanged;

        /// <summary>
        /// Called when supported webcam capture resolutions changes.
        /// supported resolutions comes under property "EsiUsbWebcamFullResolutionList" 
        /// that returns comma separted resolutions. for ex: "1280*720,640*480,320*240"
        /// </summary>
        event EventHandler<SupportedResolutionsChangedArgs> SupportedResolutionsChanged;

        /// <summary>
        /// Called when current webcam resolution setting changes
        /// </summary>
        event EventHandler<CurrentSelectedResolutionChangedArgs> CurrentSelectedResolutionChanged;

        /// <summary>
        /// Called when IsAllSupportedResolutionsFound flag changes 
        /// </summary>
        event EventHandler<IsAllSupportedResolutionsFoundChangedArgs> IsAllSupportedResolutionsFoundChanged;

        /// <summary>
        /// Called when changing the IsWindowsHelloCapabilityVerified status
        /// </summary>
        event EventHandler<IsWindowsHelloCapabilityVerifiedChangedArgs> IsWindowsHelloCapabilityVerifiedChanged;

        /// <summary>
        /// Gets called when IsProximitySensorEnable value changes due to setting application side changes
        /// or any setting value changes from hardware side.
        /// </summary>
        event EventHandler<IsProximitySensorEnableChangedArgs> IsProximitySensorEnableChanged;

        /// <summary>
        /// Gets called when IsPrioritizeExternalWebcam value changes due to setting application side changes
        /// or any setting value changes from hardware side.
        /// </summary>
        event EventHandler<IsPrioritizeExternalWebcamChangedArgs> IsPrioritizeExternalWebcamChanged;

        /// <summary>
        /// Gets called when WALTime value changes due to setting application side changes
        /// or any setting value changes from hardware side.
        /// </summary>
        event EventHandler<WALTimeChangedArgs> WALTimeChanged;

        /// <summary>
        /// Gets called when IsWalkAwayLockEnable value changes due to setting application side changes
        /// or any setting value changes from hardware side.
        /// </summary>
        event EventHandler<IsWalkAwayLockEnableChangedArgs> IsWalkAwayLockEnableChanged;

        /// <summary>
        /// Gets called when IsWakeonApproachEnable value changes due to setting application side changes
        /// or any setting value changes from hardware side.
        /// </summary>
        event EventHandler<IsWakeonApproachEnableChangedArgs> IsWakeonApproachEnableChanged;

        /// <summary>
        /// Gets called when Snooze length value changes due to setting application side changes
        /// or any setting value changes from hardware side.
        /// </summary>
        event EventHandler<SnoozeLengthChangedArgs> SnoozeLengthChanged;

        /// <summary>
        /// Gets called when Snooze value changes due to setting application side changes
        /// or any setting value changes from hardware side.
        /// </summary>
        event EventHandler<SnoozeChangedArgs> SnoozeChanged;

        /// <summary>
        /// Gets called when Devices name changed
        /// </summary>
        event EventHandler<DeviceNameChangedArgs> DeviceNameChanged;

        /// <summary>
        /// Called when a Custom preset is added into CustomPreset collection Signature is same as OP_EsiPersonalEditorCusPerfAdded 
        /// </summary>
        event EventHandler<CustomPresetAddedArgs> CustomPresetAdded;

        /// <summary>
        /// Called when a Custom preset is removed from the CustomPreset collection Signature is same as OP_EsiPersonalEditorCusPerfRemoved
        /// </summary>
        event EventHandler<CustomPresetRemovedArgs> CustomPresetRemoved;

        /// <summary>
        /// Called when the CurrentSelectedPresetId value changes due to modification of custom preset collection. Signature is same as OP_EsiPersonalEditorSelectPerfId
        /// </summary>
        event EventHandler<CurrentSelectedPresetIdChangedArgs> CurrentSelectedPresetIdChanged;
    }
}
