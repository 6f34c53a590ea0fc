/*
 * Defines the payload objects handed to event subscribers when one peripheral setting or state
 * changes; each carries one new value and, for most, the id of the device it came from. Most types
 * derive from BaseEventArgs and assign its DeviceId in the constructor. Five derive straight from
 * System.EventArgs and have no device id, and several BaseEventArgs types never assign DeviceId.
 * Every type marks its only constructor with JsonConstructor, so Newtonsoft.Json builds instances
 * through it. Values are set once in the constructor behind private setters, except in the
 * wear-detection types, whose setters are public.
 */
using PelneVio.Common.Enums;
using Newtonsoft.Json;
using System;

namespace Torritix.TechHub.Commodity.Peripheral
{
    /// <summary>
    /// Carries driver and service version strings together and never assigns the inherited
    /// DeviceId. Both strings are stored as passed, with no parsing or null check, so either may be
    /// null or empty.
    /// </summary>
    public class IsdVersionChangedArgs : BaseEventArgs
    {
        public string IsdDriverVersion { get; private set; }
        public string IsdServiceVersion { get; private set; }

        /// <summary>
        /// Newtonsoft.Json fills each constructor parameter from the JSON property of the same
        /// name, ignoring case. Renaming a parameter without renaming the JSON field leaves that
        /// value at its default, here null.
        /// </summary>
        [JsonConstructor]
        public IsdVersionChangedArgs(string isdDriverVersion, string isdServiceVersion)
        {
            IsdDriverVersion = isdDriverVersion;
            IsdServiceVersion = isdServiceVersion;
        }
    }

    /// <summary>
    /// Device-scoped flag. The same shape of a device id plus one value repeats through most types
    /// below.
    /// </summary>
    public class IsFocusOnChangedArgs : BaseEventArgs
    {
        public bool IsFocusOn { get; private set; }

        /// <summary>
        /// Copies deviceId into the inherited DeviceId so a handler can tell which device the flag
        /// belongs to. A payload without deviceId yields a null DeviceId.
        /// </summary>
        [JsonConstructor]
        public IsFocusOnChangedArgs(string deviceId, bool isFocusOn)
        {
            DeviceId = deviceId;
            IsFocusOn = isFocusOn;
        }
    }

    /// <summary>
    /// Whole-device flag. The Left and Right types below carry the same kind of flag per side, each
    /// as its own class with its own property name.
    /// </summary>
    public class IsGestureControlDirtyChangedArgs : BaseEventArgs
    {
        public bool IsGestureControlDirty { get; private set; }

        /// <summary>
        /// A JSON payload without isGestureControlDirty still deserializes, with the flag false,
        /// because Newtonsoft passes a parameter's default when no property matches it.
        /// </summary>
        [JsonConstructor]
        public IsGestureControlDirtyChangedArgs(string deviceId, bool isGestureControlDirty)
        {
            DeviceId = deviceId;
            IsGestureControlDirty = isGestureControlDirty;
        }
    }

    public class IsGestureControlDirtyLeftChangedArgs : BaseEventArgs
    {
        public bool IsGestureControlDirtyLeft { get; private set; }

        /// <summary>
        /// The JSON field must be isGestureControlDirtyLeft; a payload using the whole-device name
        /// fills nothing here and leaves the flag false.
        /// </summary>
        [JsonConstructor]
        public IsGestureControlDirtyLeftChangedArgs(string deviceId, bool isGestureControlDirtyLeft)
        {
            DeviceId = deviceId;
            IsGestureControlDirtyLeft = isGestureControlDirtyLeft;
        }
    }

    public class IsGestureControlDirtyRightChangedArgs : BaseEventArgs
    {
        public bool IsGestureControlDirtyRight { get; private set; }

        /// <summary>
        /// Mirrors the Left variant, so a change to one side's payload shape usually needs the same
        /// change on the other.
        /// </summary>
        [JsonConstructor]
        public IsGestureControlDirtyRightChangedArgs(string deviceId, bool isGestureControlDirtyRight)
        {
            DeviceId = deviceId;
            IsGestureControlDirtyRight = isGestureControlDirtyRight;
        }
    }

    public class IsHDROnChangedArgs : BaseEventArgs
    {
        public bool IsHDROn { get; private set; }

        /// <summary>
        /// The parameter isHDROn matches a JSON property written IsHDROn or ishdron alike, since
        /// the match ignores case.
        /// </summary>
        [JsonConstructor]
        public IsHDROnChangedArgs(string deviceId, bool isHDROn)
        {
            DeviceId = deviceId;
            IsHDROn = isHDROn;
        }
    }

    public class IsIMicNSEnabledChangedArgs : BaseEventArgs
    {
        public bool IsIMicNSEnabled { get; private set; }

        /// <summary>
        /// Same shape as the other device flag types: a device id and one bool, both fixed after
        /// construction.
        /// </summary>
        [JsonConstructor]
        public IsIMicNSEnabledChangedArgs(string deviceId, bool isIMicNSEnabled)
        {
            DeviceId = deviceId;
            IsIMicNSEnabled = isIMicNSEnabled;
        }
    }

    public class IsMicEnumerationOnChangedArgs : BaseEventArgs
    {
        public bool IsMicEnumerationOn { get; private set; }

        /// <summary>
        /// A missing isMicEnumerationOn in JSON gives false, which a handler can't tell apart from
        /// an explicit false.
        /// </summary>
        [JsonConstructor]
        public IsMicEnumerationOnChangedArgs(string deviceId, bool isMicEnumerationOn)
        {
            DeviceId = deviceId;
            IsMicEnumerationOn = isMicEnumerationOn;
        }
    }

    public class IsMicMuteSoundEnabledChangedArgs : BaseEventArgs
    {
        public bool IsMicMuteSoundEnabled { get; private set; }

        /// <summary>
        /// Device id plus one bool, fixed at construction like its neighbours.
        /// </summary>
        [JsonConstructor]
        public IsMicMuteSoundEnabledChangedArgs(string deviceId, bool isMicMuteSoundEnabled)
        {
            DeviceId = deviceId;
            IsMicMuteSoundEnabled = isMicMuteSoundEnabled;
        }
    }

    /// <summary>
    /// Derives from EventArgs rather than BaseEventArgs, so it carries only the flag and no
    /// DeviceId at all.
    /// </summary>
    public class IsMultipleAudioDonglesConnectedChangedArgs : EventArgs
    {
        public bool IsMultipleAudioDonglesConnected { get; private set; }

        /// <summary>
        /// The only parameter is the flag; a deviceId field in incoming JSON has nowhere to go and
        /// is not stored.
        /// </summary>
        [JsonConstructor]
        public IsMultipleAudioDonglesConnectedChangedArgs(bool isMultipleAudioDonglesConnected)
        {
            IsMultipleAudioDonglesConnected = isMultipleAudioDonglesConnected;
        }
    }

    /// <summary>
    /// Unlike the dongle type above, this one derives from BaseEventArgs and takes a deviceId.
    /// </summary>
    public class IsMultipleWiredHeadsetsConnectedChangedArgs : BaseEventArgs
    {
        public bool IsMultipleWiredHeadsetsConnected { get; private set; }

        [JsonConstructor]
        public IsMultipleWiredHeadsetsConnectedChangedArgs(string deviceId, bool isMultipleWiredHeadsetsConnected)
        {
            DeviceId = deviceId;
            IsMultipleWiredHeadsetsConnected = isMultipleWiredHeadsetsConnected;
        }
    }

    /// <summary>
    /// Derives from BaseEventArgs, but its constructor takes no deviceId, so the inherited DeviceId
    /// keeps whatever BaseEventArgs gives it by default.
    /// </summary>
    public class IsPrioritizeExternalWebcamChangedArgs : BaseEventArgs
    {
        public bool IsPrioritizeExternalWebcam { get; private set; }

        [JsonConstructor]
        public IsPrioritizeExternalWebcamChangedArgs(bool isPrioritizeExternalWebcam)
        {
            IsPrioritizeExternalWebcam = isPrioritizeExternalWebcam;
        }
    }

    /// <summary>
    /// Like the webcam type above, a BaseEventArgs type whose constructor never assigns DeviceId.
    /// </summary>
    public class IsProximitySensorEnableChangedArgs : BaseEventArgs
    {
        public bool IsProximitySensorEnable { get; private set; }

        [JsonConstructor]
        public IsProximitySensorEnableChangedArgs(bool isProximitySensorEnable)
        {
            IsProximitySensorEnable = isProximitySensorEnable;
        }
    }

    public class IsReadyChangedArgs : BaseEventArgs
    {
        public bool IsReady { get; private set; }

        /// <summary>
        /// Handlers get the device id with the readiness flag; false is also what a payload lacking
        /// isReady produces.
        /// </summary>
        [JsonConstructor]
        public IsReadyChangedArgs(string deviceId, bool isReady)
        {
            DeviceId = deviceId;
            IsReady = isReady;
        }
    }

    /// <summary>
    /// Pending flag for a report-rate change, scoped to one device; the rate itself travels in
    /// ReportRateChangedArgs.
    /// </summary>
    public class IsReportRateChangePendingChangedArgs : BaseEventArgs
    {
        public bool IsReportRateChangePending { get; private set; }

        [JsonConstructor]
        public IsReportRateChangePendingChangedArgs(string deviceId, bool isReportRateChangePending)
        {
            DeviceId = deviceId;
            IsReportRateChangePending = isReportRateChangePending;
        }
    }

    /// <summary>
    /// The property is named IsReportRateSupportedChanged, and the JSON field must use that name,
    /// not IsReportRateSupported, for the constructor to receive the value.
    /// </summary>
    public class IsReportRateSupportedChangedArgs : BaseEventArgs
    {
        public bool IsReportRateSupportedChanged { get; private set; }

        [JsonConstructor]
        public IsReportRateSupportedChangedArgs(string deviceId, bool isReportRateSupportedChanged)
        {
            DeviceId = deviceId;
            IsReportRateSupportedChanged = isReportRateSupportedChanged;
        }
    }

    /// <summary>
    /// No device id is assigned; the flag is the whole payload.
    /// </summary>
    public class IsTeamsMeetingActiveChangedArgs : BaseEventArgs
    {
        public bool IsTeamsMeetingActive { get; private set; }

        [JsonConstructor]
        public IsTeamsMeetingActiveChangedArgs(bool isTeamsMeetingActive)
        {
            IsTeamsMeetingActive = isTeamsMeetingActive;
        }
    }

    /// <summary>
    /// Another BaseEventArgs type with no deviceId parameter.
    /// </summary>
    public class IsWakeonApproachEnableChangedArgs : BaseEventArgs
    {
        public bool IsWakeonApproachEnable { get; private set; }

        [JsonConstructor]
        public IsWakeonApproachEnableChangedArgs(bool isWakeonApproachEnable)
        {
            IsWakeonApproachEnable = isWakeonApproachEnable;
        }
    }

    /// <summary>
    /// Same shape as the one above: one bool, DeviceId left unassigned.
    /// </summary>
    public class IsWalkAwayLockEnableChangedArgs : BaseEventArgs
    {
        public bool IsWalkAwayLockEnable { get; private set; }

        [JsonConstructor]
        public IsWalkAwayLockEnableChangedArgs(bool isWalkAwayLockEnable)
        {
            IsWalkAwayLockEnable = isWalkAwayLockEnable;
        }
    }

    /// <summary>
    /// Device-scoped, unlike the neighbouring walk-away and wake types, which take no deviceId.
    /// </summary>
    public class IsWindowsHelloCapabilityVerifiedChangedArgs : BaseEventArgs
    {
        public bool IsWindowsHelloCapabilityVerified { get; private set; }

        [JsonConstructor]
        public IsWindowsHelloCapabilityVerifiedChangedArgs(string deviceId, bool isWindowsHelloCapabilityVerified)
        {
            DeviceId = deviceId;
            IsWindowsHelloCapabilityVerified = isWindowsHelloCapabilityVerified;
        }
    }

    /// <summary>
    /// Holds a single bool; DeviceId is not assigned.
    /// </summary>
    public class IsZoomCallbacksRegisteredChangedArgs : BaseEventArgs
    {
        public bool IsZoomCallbacksRegistered { get; private set; }

        [JsonConstructor]
        public IsZoomCallbacksRegisteredChangedArgs(bool isZoomCallbacksRegistered)
        {
            IsZoomCallbacksRegistered = isZoomCallbacksRegistered;
        }
    }

    /// <summary>
    /// The meeting-active, multiple-calls and screen-share types below each carry one bool and no
    /// device id.
    /// </summary>
    public class IsZoomMeetingActiveChangedArgs : BaseEventArgs
    {
        public bool IsZoomMeetingActive { get; private set; }

        [JsonConstructor]
        public IsZoomMeetingActiveChangedArgs(bool isZoomMeetingActive)
        {
            IsZoomMeetingActive = isZoomMeetingActive;
        }
    }

    public class IsZoomMultipleCallsDetectedChangedArgs : BaseEventArgs
    {
        public bool IsZoomMultipleCallsDetected { get; private set; }

        [JsonConstructor]
        public IsZoomMultipleCallsDetectedChangedArgs(bool isZoomMultipleCallsDetected)
        {
            IsZoomMultipleCallsDetected = isZoomMultipleCallsDetected;
        }
    }

    /// <summary>
    /// Last of the flag-only types in this group; DeviceId stays unassigned.
    /// </summary>
    public class IsZoomScreenShareActiveChangedArgs : BaseEventArgs
    {
        public bool IsZoomScreenShareActive { get; private set; }

        [JsonConstructor]
        public IsZoomScreenShareActiveChangedArgs(bool isZoomScreenShareActive)
        {
            IsZoomScreenShareActive = isZoomScreenShareActive;
        }
    }

    /// <summary>
    /// Capture data arrives as a string that nothing here parses or validates; null passes through.
    /// </summary>
    public class KeyCaptureDataChangedArgs : BaseEventArgs
    {
        public string KeyCaptureData { get; private set; }

        [JsonConstructor]
        public KeyCaptureDataChangedArgs(string deviceId, string keyCaptureData)
        {
            DeviceId = deviceId;
            KeyCaptureData = keyCaptureData;
        }
    }

    /// <summary>
    /// Started and finished are separate types, each with its own bool, rather than one state
    /// value.
    /// </summary>
    public class KeyCaptureFinishedArgs : BaseEventArgs
    {
        public bool KeyCaptureFinished { get; private set; }

        [JsonConstructor]
        public KeyCaptureFinishedArgs(string deviceId, bool keyCaptureFinished)
        {
            DeviceId = deviceId;
            KeyCaptureFinished = keyCaptureFinished;
        }
    }

    /// <summary>
    /// Progress data is also an unparsed string, kept apart from the final capture data above.
    /// </summary>
    public class KeyCaptureProgressDataChangedArgs : BaseEventArgs
    {
        public string KeyCaptureProgressData { get; private set; }

        [JsonConstructor]
        public KeyCaptureProgressDataChangedArgs(string deviceId, string keyCaptureProgressData)
        {
            DeviceId = deviceId;
            KeyCaptureProgressData = keyCaptureProgressData;
        }
    }

    public class KeyCaptureStartedArgs : BaseEventArgs
    {
        public bool KeyCaptureStarted { get; private set; }

        [JsonConstructor]
        public KeyCaptureStartedArgs(string deviceId, bool keyCaptureStarted)
        {
            DeviceId = deviceId;
            KeyCaptureStarted = keyCaptureStarted;
        }
    }

    /// <summary>
    /// Takes no deviceId, so DeviceId is left unassigned.
    /// </summary>
    public class KeystrokeDisplayDataChangedArgs : BaseEventArgs
    {
        public string KeystrokeDisplayData { get; private set; }

        [JsonConstructor]
        public KeystrokeDisplayDataChangedArgs(string keystrokeDisplayData)
        {
            KeystrokeDisplayData = keystrokeDisplayData;
        }
    }

    /// <summary>
    /// The recording state is a bool here, not an enum or string.
    /// </summary>
    public class KeystrokeRecordingStateChangedArgs : BaseEventArgs
    {
        public bool KeystrokeRecordingState { get; private set; }

        [JsonConstructor]
        public KeystrokeRecordingStateChangedArgs(bool keystrokeRecordingState)
        {
            KeystrokeRecordingState = keystrokeRecordingState;
        }
    }

    /// <summary>
    /// Device id plus one bool, both set once in the constructor.
    /// </summary>
    public class MicNCIncomingChangedArgs : BaseEventArgs
    {
        public bool MicNCIncoming { get; private set; }

        [JsonConstructor]
        public MicNCIncomingChangedArgs(string deviceId, bool micNCIncoming)
        {
            DeviceId = deviceId;
            MicNCIncoming = micNCIncoming;
        }
    }

    /// <summary>
    /// Device-scoped bool, same pattern as the neighbouring microphone types.
    /// </summary>
    public class MicNoiseCancellationChangedArgs : BaseEventArgs
    {
        public bool MicNoiseCancellation { get; private set; }

        [JsonConstructor]
        public MicNoiseCancellationChangedArgs(string deviceId, bool micNoiseCancellation)
        {
            DeviceId = deviceId;
            MicNoiseCancellation = micNoiseCancellation;
        }
    }

    /// <summary>
    /// The int is stored as passed, with no range check. The same holds for the other int values
    /// below, such as Treble, Pan and Zoom.
    /// </summary>
    public class MidRangeChangedArgs : BaseEventArgs
    {
        public int MidRange { get; private set; }

        [JsonConstructor]
        public MidRangeChangedArgs(string deviceId, int midRange)
        {
            DeviceId = deviceId;
            MidRange = midRange;
        }
    }

    /// <summary>
    /// Device id plus the new mute bool.
    /// </summary>
    public class MuteStatusChangedArgs : BaseEventArgs
    {
        public bool MuteStatus { get; private set; }

        [JsonConstructor]
        public MuteStatusChangedArgs(string deviceId, bool muteStatus)
        {
            DeviceId = deviceId;
            MuteStatus = muteStatus;
        }
    }

    /// <summary>
    /// Carries two strings and no device id. LockStatus is text rather than a bool, so handlers
    /// compare string values.
    /// </summary>
    public class OSDEventsChangedArgs : BaseEventArgs
    {
        public string OSDEventName { get; private set; }
        public string LockStatus { get; private set; }

        [JsonConstructor]
        public OSDEventsChangedArgs(string osdEventName, string lockStatus)
        {
            OSDEventName = osdEventName;
            LockStatus = lockStatus;
        }
    }

    /// <summary>
    /// Derives from EventArgs and has no device id. The count is stored unchecked, so a negative
    /// value passes through as given.
    /// </summary>
    public class PairedDeviceCountChangedArgs : EventArgs
    {
        public int PairedDeviceCount { get; private set; }

        [JsonConstructor]
        public PairedDeviceCountChangedArgs(int pairedDeviceCount)
        {
            PairedDeviceCount = pairedDeviceCount;
        }
    }

    /// <summary>
    /// Index and NewhostName travel together with the device id.
    /// </summary>
    public class PairedHostNameChangedArgs : BaseEventArgs
    {
        public string NewhostName { get; private set; }
        public int Index { get; private set; }

        /// <summary>
        /// The constructor takes index before newhostName, but Newtonsoft matches by name, so the
        /// order of fields in the JSON doesn't matter.
        /// </summary>
        [JsonConstructor]
        public PairedHostNameChangedArgs(string deviceId, int index, string newhostName)
        {
            DeviceId = deviceId;
            NewhostName = newhostName;
            Index = index;
        }
    }

    /// <summary>
    /// Derives from EventArgs. The status is an enum from PelneVio.Common.Enums, which
    /// Newtonsoft.Json writes as a number unless a converter is configured.
    /// </summary>
    public class IOPairingStatusChangedArgs : EventArgs
    {
        public DonglePairingStatus PairingStatus { get; private set; }

        [JsonConstructor]
        public IOPairingStatusChangedArgs(DonglePairingStatus pairingStatus)
        {
            PairingStatus = pairingStatus;
        }
    }

    /// <summary>
    /// Same shape as IOPairingStatusChangedArgs, with the audio dongle enum, and likewise no device
    /// id.
    /// </summary>
    public class AudioPairingStatusChangedArgs : EventArgs
    {
        public AudioDonglePairingStatus PairingStatus { get; private set; }

        [JsonConstructor]
        public AudioPairingStatusChangedArgs(AudioDonglePairingStatus pairingStatus)
        {
            PairingStatus = pairingStatus;
        }
    }

    /// <summary>
    /// Device id plus an int stored as passed; a missing pan in JSON gives 0.
    /// </summary>
    public class PanChangedArgs : BaseEventArgs
    {
        public int Pan { get; private set; }

        [JsonConstructor]
        public PanChangedArgs(string deviceId, int pan)
        {
            DeviceId = deviceId;
            Pan = pan;
        }
    }

    /// <summary>
    /// Carries only the name of the setting that changed, not its new value.
    /// </summary>
    public class PenSettingChangedArgs : BaseEventArgs
    {
        public string PropertyName { get; private set; }

        [JsonConstructor]
        public PenSettingChangedArgs(string deviceId, string propertyName)
        {
            DeviceId = deviceId;
            PropertyName = propertyName;
        }
    }

    /// <summary>
    /// Derives from EventArgs, so it has no device id; the status is a plain string.
    /// </summary>
    public class PeripheralServiceStatusChangedArgs : EventArgs
    {
        public string ClientStatus { get; private set; }

        [JsonConstructor]
        public PeripheralServiceStatusChangedArgs(string clientStatus)
        {
            ClientStatus = clientStatus;
        }
    }
    
    /// <summary>
    /// Newtonsoft.Json writes a byte array as a base64 string and reads it back from one. The
    /// property holds the same array instance the caller passed.
    /// </summary>
    public class PortInfoCallbackSettingsChangedArgs : BaseEventArgs
    {
        public byte[] PortsInfo { get; private set; }

        [JsonConstructor]
        public PortInfoCallbackSettingsChangedArgs(string deviceId, byte[] portsInfo)
        {
            DeviceId = deviceId;
            PortsInfo = portsInfo;
        }
    }

    public class PriorityChangedArgs : BaseEventArgs
    {
        public int Priority { get; private set; }

        /// <summary>
        /// Device id plus an int stored as passed.
        /// </summary>
        [JsonConstructor]
        public PriorityChangedArgs(string deviceId, int priority)
        {
            DeviceId = deviceId;
            Priority = priority;
        }
    }

    /// <summary>
    /// Carries only an id string and no device id. The JSON field has to be profileMangerId,
    /// matching the parameter as spelled.
    /// </summary>
    public class ProfileManagerAddedArgs : BaseEventArgs
    {
        public string ProfileMangerId { get; private set; }

        [JsonConstructor]
        public ProfileManagerAddedArgs(string profileMangerId)
        {
            ProfileMangerId = profileMangerId;
        }
    }

    /// <summary>
    /// Device id plus the new rate as an int; its unit isn't fixed by this type.
    /// </summary>
    public class ReportRateChangedArgs : BaseEventArgs
    {
        public int ReportRate { get; private set; }

        [JsonConstructor]
        public ReportRateChangedArgs(string deviceId, int reportRate)
        {
            DeviceId = deviceId;
            ReportRate = reportRate;
        }
    }

    /// <summary>
    /// Values arrive as strings, so turning them into numbers is left to the handler. A null array
    /// passes through unchanged.
    /// </summary>
    public class ReportRateValuesChangedArgs : BaseEventArgs
    {
        public string[] ReportRateValues { get; private set; }

        [JsonConstructor]
        public ReportRateValuesChangedArgs(string deviceId, string[] reportRateValues)
        {
            DeviceId = deviceId;
            ReportRateValues = reportRateValues;
        }
    }

    /// <summary>
    /// Device id plus an int stored as passed.
    /// </summary>
    public class SaturationChangedArgs : BaseEventArgs
    {
        public int Saturation { get; private set; }

        [JsonConstructor]
        public SaturationChangedArgs(string deviceId, int saturation)
        {
            DeviceId = deviceId;
            Saturation = saturation;
        }
    }

    /// <summary>
    /// Device id plus the selected preset as an int index or id, stored unchecked.
    /// </summary>
    public class SelectedPresetChangedArgs : BaseEventArgs
    {
        public int SelectedPreset { get; private set; }

        [JsonConstructor]
        public SelectedPresetChangedArgs(string deviceId, int selectedPreset)
        {
            DeviceId = deviceId;
            SelectedPreset = selectedPreset;
        }
    }

    /// <summary>
    /// Device-scoped string, stored as passed, with no format check.
    /// </summary>
    public class SerialNumberChangedArgs : BaseEventArgs
    {
        public string SerialNumber { get; private set; }

        [JsonConstructor]
        public SerialNumberChangedArgs(string deviceId, string serialNumber)
        {
            DeviceId = deviceId;
            SerialNumber = serialNumber;
        }
    }

    /// <summary>
    /// Device id plus an int stored as passed.
    /// </summary>
    public class SharpnessChangedArgs : BaseEventArgs
    {
        public int Sharpness { get; private set; }

        [JsonConstructor]
        public SharpnessChangedArgs(string deviceId, int sharpness)
        {
            DeviceId = deviceId;
            Sharpness = sharpness;
        }
    }

    /// <summary>
    /// On/off state as a bool; the level is a separate type just below.
    /// </summary>
    public class SidetoneChangedArgs : BaseEventArgs
    {
        public bool Sidetone { get; private set; }

        [JsonConstructor]
        public SidetoneChangedArgs(string deviceId, bool sidetone)
        {
            DeviceId = deviceId;
            Sidetone = sidetone;
        }
    }

    /// <summary>
    /// Level as an int, independent of the on/off flag above.
    /// </summary>
    public class SidetoneLevelChangedArgs : BaseEventArgs
    {
        public int SidetoneLevel { get; private set; }

        [JsonConstructor]
        public SidetoneLevelChangedArgs(string deviceId, int sidetoneLevel)
        {
            DeviceId = deviceId;
            SidetoneLevel = sidetoneLevel;
        }
    }

    /// <summary>
    /// Takes no deviceId, so DeviceId stays unassigned.
    /// </summary>
    public class SnoozeChangedArgs : BaseEventArgs
    {
        public int Snooze { get; private set; }

        [JsonConstructor]
        public SnoozeChangedArgs(int snooze)
        {
            Snooze = snooze;
        }
    }

    /// <summary>
    /// Like Snooze, an int with no device id.
    /// </summary>
    public class SnoozeLengthChangedArgs : BaseEventArgs
    {
        public int SnoozeLength { get; private set; }

        [JsonConstructor]
        public SnoozeLengthChangedArgs(int snoozeLength)
        {
            SnoozeLength = snoozeLength;
        }
    }

    /// <summary>
    /// Serialized as a base64 string like PortsInfo; the array is kept by reference.
    /// </summary>
    public class SupportedResolutionsChangedArgs : BaseEventArgs
    {
        public byte[] SupportedResolutions { get; private set; }

        [JsonConstructor]
        public SupportedResolutionsChangedArgs(string deviceId, byte[] supportedResolutions)
        {
            DeviceId = deviceId;
            SupportedResolutions = supportedResolutions;
        }
    }

    /// <summary>
    /// Device id plus an int stored as passed.
    /// </summary>
    public class TiltChangedArgs : BaseEventArgs
    {
        public int Tilt { get; private set; }

        [JsonConstructor]
        public TiltChangedArgs(string deviceId, int tilt)
        {
            DeviceId = deviceId;
            Tilt = tilt;
        }
    }

    /// <summary>
    /// Device id plus a level int, stored unchecked.
    /// </summary>
    public class TouchScrollSensitivityLevelChangedArgs : BaseEventArgs
    {
        public int TouchScrollSensitivityLevel { get; private set; }

        [JsonConstructor]
        public TouchScrollSensitivityLevelChangedArgs(string deviceId, int touchScrollSensitivityLevel)
        {
            DeviceId = deviceId;
            TouchScrollSensitivityLevel = touchScrollSensitivityLevel;
        }
    }

    /// <summary>
    /// Same shape as MidRange: device id and an unchecked int.
    /// </summary>
    public class TrebleChangedArgs : BaseEventArgs
    {
        public int Treble { get; private set; }

        [JsonConstructor]
        public TrebleChangedArgs(string deviceId, int treble)
        {
            DeviceId = deviceId;
            Treble = treble;
        }
    }

    /// <summary>
    /// Device id plus one bool.
    /// </summary>
    public class VoiceGuidanceChangedArgs : BaseEventArgs
    {
        public bool VoiceGuidance { get; private set; }

        [JsonConstructor]
        public VoiceGuidanceChangedArgs(string deviceId, bool voiceGuidance)
        {
            DeviceId = deviceId;
            VoiceGuidance = voiceGuidance;
        }
    }

    /// <summary>
    /// Stored as an int even though the name suggests a setting, not a level; handlers read it as
    /// given.
    /// </summary>
    public class VolumeAdjustmentToneChangedArgs : BaseEventArgs
    {
        public int VolumeAdjustmentTone { get; private set; }

        [JsonConstructor]
        public VolumeAdjustmentToneChangedArgs(string deviceId, int volumeAdjustmentTone)
        {
            DeviceId = deviceId;
            VolumeAdjustmentTone = volumeAdjustmentTone;
        }
    }

    public class WALSnoozeTimeLeftInSecondsChangedArgs : BaseEventArgs
    {
        public int WALSnoozeTimeLeftInSeconds { get; private set; }

        /// <summary>
        /// The parameter name wALSnoozeTimeLeftInSeconds still matches a JSON field
        /// WALSnoozeTimeLeftInSeconds, because matching ignores case.
        /// </summary>
        [JsonConstructor]
        public WALSnoozeTimeLeftInSecondsChangedArgs(int wALSnoozeTimeLeftInSeconds)
        {
            WALSnoozeTimeLeftInSeconds = wALSnoozeTimeLeftInSeconds;
        }
    }

    public class WALTimeChangedArgs : BaseEventArgs
    {
        public int WALTime { get; private set; }

        /// <summary>
        /// Likewise walTime matches WALTime ignoring case.
        /// </summary>
        [JsonConstructor]
        public WALTimeChangedArgs(int walTime)
        {
            WALTime = walTime;
        }
    }

    /// <summary>
    /// The setter is public, so any code holding the object can overwrite IsGlobalEnabled after
    /// construction, and every holder of the same instance sees the new value.
    /// </summary>
    public class WearDetectionChangedArgs : BaseEventArgs
    {
        public bool IsGlobalEnabled { get; set; }

        [JsonConstructor]
        public WearDetectionChangedArgs(string deviceId, bool isGlobalEnabled)
        {
            DeviceId = deviceId;
            IsGlobalEnabled = isGlobalEnabled;
        }
    }

    public class IsWearDetectionPauseMusicEnabledChangedArgs : BaseEventArgs
    {
        /// <summary>
        /// The property name IsPauseMusicEnabled is shorter than the class name; JSON must use the
        /// property's name.
        /// </summary>
        public bool IsPauseMusicEnabled { get; set; }
        [JsonConstructor]
        public IsWearDetectionPauseMusicEnabledChangedArgs(string deviceId, bool isPauseMusicEnabled)
        {
            DeviceId = deviceId;
            IsPauseMusicEnabled = isPauseMusicEnabled;
        }
    }

    public class IsWearDetectionMuteMicEnabledChangedArgs : BaseEventArgs
    {
        /// <summary>
        /// Public setter, like the other wear-detection types.
        /// </summary>
        public bool IsWearDetectionMuteMicEnabled { get; set; }

        [JsonConstructor]
        public IsWearDetectionMuteMicEnabledChangedArgs(string deviceId, bool isWearDetectionMuteMicEnabled)
        {
            DeviceId = deviceId;
            IsWearDetectionMuteMicEnabled = isWearDetectionMuteMicEnabled;
        }
    }

    public class WearDetectionSensitivityChangedArgs : BaseEventArgs
    {
        /// <summary>
        /// Sensitivity is a string, not an int, so handlers compare text values.
        /// </summary>
        public string WearDetectionSensitivity { get; set; }

        [JsonConstructor]
        public WearDetectionSensitivityChangedArgs(string deviceId, string wearDetectionSensitivity)
        {
            DeviceId = deviceId;
            WearDetectionSensitivity = wearDetectionSensitivity;
        }
    }
    public class WearDetectionQuickPauseChangedArgs : BaseEventArgs
    {
        /// <summary>
        /// Also a string value with a public setter.
        /// </summary>
        public string WearDetectionQuickPause { get; set; }
        [JsonConstructor]
        public WearDetectionQuickPauseChangedArgs(string deviceId, string wearDetectionQuickPause)
        {
            DeviceId = deviceId;
            WearDetectionQuickPause = wearDetectionQuickPause;
        }
    }
    public class IsWearDetectionAnswerCallsEnabledChangedArgs : BaseEventArgs
    {
        /// <summary>
        /// Last wear-detection type; its bool is settable after construction.
        /// </summary>
        public bool IsWearDetectionAnswerCallsEnabled { get; set; }
        [JsonConstructor]
        public IsWearDetectionAnswerCallsEnabledChangedArgs(string deviceId, bool isWearDetectionAnswerCallsEnabled)
        {
            DeviceId = deviceId;
            IsWearDetectionAnswerCallsEnabled = isWearDetectionAnswerCallsEnabled;
        }
    }
    /// <summary>
    /// Unlike ProfileManagerAddedArgs, this one carries a device id and names its id ProfileId.
    /// </summary>
    public class WebcamProfileManagerAddedArgs : BaseEventArgs
    {
        public string ProfileId { get; private set; }

        [JsonConstructor]
        public WebcamProfileManagerAddedArgs(string deviceId, string profileId)
        {
            DeviceId = deviceId;
            ProfileId = profileId;
        }
    }

    /// <summary>
    /// Device id plus an int stored as passed.
    /// </summary>
    public class ZoomChangedArgs : BaseEventArgs
    {
        public int Zoom { get; private set; }

        [JsonConstructor]
        public ZoomChangedArgs(string deviceId, int zoom)
        {
            DeviceId = deviceId;
            Zoom = zoom;
        }
    }

    /// <summary>
    /// The meeting type is a raw int with no device id; nothing here maps it to names.
    /// </summary>
    public class ZoomMeetingTypeChangedArgs : BaseEventArgs
    {
        public int ZoomMeetingType { get; private set; }

        [JsonConstructor]
        public ZoomMeetingTypeChangedArgs(int zoomMeetingType)
        {
            ZoomMeetingType = zoomMeetingType;
        }
    }
}
