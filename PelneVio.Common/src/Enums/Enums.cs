/*
 * Declares the shared enumerations for service start-up results, devices, batteries, SDK and
 * collaboration state, pairing, updates and client connection. Many of them give one value several
 * names, a long form plus shorter aliases, so both spellings convert to the same number.
 * Enum.ToString on such a value returns one of its names with no guaranteed choice, and a switch
 * cannot list two aliases of one value as separate cases. A member without an explicit value takes
 * the previous member's value plus one, so the order of declarations fixes the numbers.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PelneVio.Common.Enums;

public enum ServiceStatus
{
    /// <summary>
    /// Success is 0xFF and the error codes run consecutively from 0x100 to 0x112, mostly in pairs
    /// where the Instance code is one below the matching Start code; zero, the default of the type,
    /// has no name here.
    /// </summary>
    Sucess = 0xFF,
    ErrorSecurity = 0x100,
    ErrorDeviceManagerInstance = 0x101,
    ErrorDeviceManagerStart = 0x102,
    ErrorMetaDataManagerInstance = 0x103,
    ErrorMetaDataManagerStart = 0x104,
    ErrorPluginManagerInstance = 0x105,
    ErrorPluginManagerStart = 0x106,
    ErrorProfileManagerInstance = 0x107,
    ErrorProfileManagerStart = 0x108,
    ErrorSessionManagerInstance = 0x109,
    ErrorSessionManagerStart = 0x10A,
    ErrorDriverNotInstalled = 0x10B,
    ErrorUpdateManagerInstance = 0x10C,
    ErrorUpdateManagerStart = 0x10D,
    ErrorVirtualCompositeDeviceStart = 0x10E,
    ErrorAppSettingsManagerInstance = 0x10F,
    ErrorAppSettingsManagerStart = 0x110,
    ErrorAnalyticManagerInstance = 0x111,
    ErrorAnalyticManagerStart = 0x112
}

public enum MouseButton
{
    Left,
    Middle,
    Right,
    XButton1,
    XButton2
}

public enum DeviceInterfaceType
{
    // Unknown
    Unknown = 0,
    // Physical (hardware device)
    Physical,
    // Logical device (created by software)
    Logical,
    // Bus kinds that the broker reports for a device
    USB,
    /// <summary>
    /// Usb is an alias of USB (3), and UsbInterface continues from it as 4, then HID 5, Audio 6,
    /// Software 7 and Any 8; inserting a member above shifts all of these.
    /// </summary>
    Usb = USB,
    UsbInterface,
    HID,
    Audio,
    Software,
    Any
}

public enum DeviceNameExpander
{
    /// <summary>
    /// The Display names hold the spaced text while ToString returns the underscored member name;
    /// getting the text requires reading DisplayAttribute from the enum field through reflection.
    /// </summary>
    [Display(Name = "Mouse Settings")]
    Mouse_Settings,

    [Display(Name = "Keyboard Settings")]
    Keyboard_Settings,

    [Display(Name = "Camera Control")]
    Camera_Control,

    [Display(Name = "Wired Audio Settings")]
    Wired_Audio_Settings,

    [Display(Name = "Audio Settings")]
    Audio_Settings,

    [Display(Name = "AutoMated Actions")]
    AutoMatedActions,

    [Display(Name = "Device Settings")]
    Device_Settings,
}

public enum DeviceType
{
    // Unknown
    Unknown = 0,
    // Physical: dongle
    PhysicalDongle,
    // Physical: Bluetooth
    PhysicalBluetooth,
    // Physical: Wired
    PhysicalWired,
    // Logical: WebCam or Audio (from webcam)
    LogicalWebcam,
    // Logical: Pen
    LogicalPen,
    // Logical: from Wired Audio
    LogicalWiredAudio,
    // Logical: Mouse
    LogicalMouse,
    // Logical: KeyBoard
    LogicalKeyboard,
    // Logical: Install Pending
    LogicalInstallPending,
    // Logical: Not Supported
    LogicalNotSupported,
    // Physical: Bootloader
    PhysicalBootloader,
    // Logical: Bootloader
    LogicalBootloader,
    // Physical: Sensor
    PhysicalSensor,
    // Logical: HOD Sensor
    LogicalHODSensor,
    // Physical: WebCam
    PhysicalWebcam,
    // Physical: Pen
    PhysicalPen,
    // Physical: Wired Audio
    PhysicalWiredAudio,
    // Physical: Audio Dongle
    PhysicalAudioDongle,
    // Logical: Headset
    LogicalHeadset,
    // Physical: Bluetooth Audio
    PhysicalBluetoothAudio,
    // Physical: Bluetooth LE Audio
    PhysicalBluetoothLEAudio,
    // Physical: Wired Dock
    PhysicalWiredDock,
    // Logical: Dock
    LogicalDock,
    // Logical: AIR Audio
    LogicalAirAudio,
    // Physical: Wired Hub
    PhysicalWiredHub,
    // Logical: Hub
    LogicalHub,
    // Logical: Mouse used as a gamepad
    MiceAsGamepad,
    // Physical: Keyboard dongle
    KeyboardDongle,

    // The same kinds under the names that the broker and the plugins use
    LogicalDeviceNone = Unknown,
    Dongle = PhysicalDongle,
    Audio = PhysicalAudioDongle,
    AudioDongle = PhysicalAudioDongle,
    Pen = PhysicalPen,
    LogicalDeviceWebcam = LogicalWebcam,
    Webcam = LogicalWebcam,
    LogicalDeviceInputPen = LogicalPen,
    Tablet = LogicalPen,
    LogicalDeviceWiredAudio = LogicalWiredAudio,
    Speakers = LogicalWiredAudio,
    Mouse = LogicalMouse,
    Keyboard = LogicalKeyboard,
    // The broker wraps both input kinds as IO devices (programmable keys and buttons)
    LogicalDeviceSmartCard = LogicalKeyboard,
    /// <summary>
    /// These two names resolve to LogicalKeyboard (8) and LogicalMouse (7), so a value parsed from
    /// either compares equal to Keyboard or Mouse, not to LogicalWebcam.
    /// </summary>
    LogicalDeviceCamera = LogicalMouse,
    LogicalDeviceNotSupported = LogicalNotSupported,
    LogicalDeviceHeadset = LogicalHeadset,
    Headset = LogicalHeadset,
    LogicalDeviceDock = LogicalDock,
    DockingStation = LogicalDock,
    LogicalDeviceWirelessAudio = LogicalAirAudio,
    SoftwareAirAudioAltadOohma = LogicalAirAudio,
    LogicalDeviceUSBHub = LogicalHub,
    /// <summary>
    /// The aliases follow KeyboardDongle (28) and each repeats an existing value, so a member added
    /// here without a value would get LogicalHub + 1 = 27 and collide with MiceAsGamepad.
    /// </summary>
    RTKHUB = LogicalHub,
}

public enum BatteryStatus
{
    /// <summary>
    /// Values run 0 to 9, with the charge levels CriticalLow 2, Low 3, Medium 4 and Full 5 in
    /// rising order; NotSupported, FullyCharged and Idle have no alias.
    /// </summary>
    NotSupported = 0,
    NotAvailable,
    CriticalLow,
    Low,
    Medium,
    Full,
    Charging,
    FullyCharged,
    // Idle state
    Idle,
    // Plugged in, not charging
    Discharging,

    // The same states under the names that the broker uses
    BatteryStatus_Unknown = NotAvailable,
    BatteryStatus_Bolt = CriticalLow,
    Critical = CriticalLow,
    BatteryStatus_Alert = Low,
    BatteryStatus_Warning = Medium,
    Normal = Medium,
    BatteryStatus_Full = Full,
    BatteryStatus_Charging = Charging,
    BatteryStatus_PluggedIn = Discharging,
}

public enum HeadsetConnectionType
{
    HeadsetConnectionTypeUnknown = 0,
    HeadsetConnectionTypeWired,
    HeadsetConnectionTypeWirelessDongle,
    HeadsetConnectionTypeWirelessBLE
}

public enum SDKState
{
    SDK_STATE_NOT_SUPPORTED = 0,
    SDK_STATE_NOT_INSTALLED,
    SDK_STATE_UNSUPPORTED_VERSION,
    SDK_STATE_SERVER_OFFLINE,
    SDK_STATE_CLIENT_BLOCKED,
    SDK_STATE_CLIENT_UNPAIRED,
    SDK_STATE_CLIENT_PAIRED,
    /// <summary>
    /// The short names alias the state constants 0 to 6; only SDK_STATE_UNSUPPORTED_VERSION (2) has
    /// no short name.
    /// </summary>
    None = SDK_STATE_NOT_SUPPORTED,
    SdkMissing = SDK_STATE_NOT_INSTALLED,
    ServerOffline = SDK_STATE_SERVER_OFFLINE,
    NotAllowed = SDK_STATE_CLIENT_BLOCKED,
    NotPaired = SDK_STATE_CLIENT_UNPAIRED,
    Available = SDK_STATE_CLIENT_PAIRED
}

/// <summary>
/// Each member is a single distinct bit from 1 to 512, so states can be OR-ed, for example
/// ZoomUpToDate | ApplicationPaired = 8 | 256 = 264. None is bit 1 rather than zero, so
/// HasFlag(None) tests that bit instead of always returning true, and 0 has no name.
/// </summary>
[Flags]
public enum CollaborationMsg
{
    None = 0b00000001,
    ZoomNotInstalled = 0b00000010,
    ZoomIncompatibleVersion = 0b00000100,
    ZoomUpToDate = 0b00001000,
    TeamsNotInstalled = 0b00010000,
    TeamsNotRunning = 0b00100000,
    ApplicationBlocked = 0b01000000,
    ApplicationUnpaired = 0b10000000,
    ApplicationPaired = 0b100000000,
    Unknown = 0b1000000000,
    NoAction = None,
    ZClientMissing = ZoomNotInstalled,
    ZClientIncompatible = ZoomIncompatibleVersion,
    ZClientAvailable = ZoomUpToDate,
    TClientMissing = TeamsNotInstalled,
    TServerOffline = TeamsNotRunning,
    TClientBlocked = ApplicationBlocked,
    TClientUnpaired = ApplicationUnpaired,
    TClientPaired = ApplicationPaired
}

public enum DonglePairingStatus
{
    /// <summary>
    /// Values 0 to 4 match AudioDonglePairingStatus member for member; OldDevice (5) exists only
    /// here.
    /// </summary>
    DonglePairingStatusStopped = 0,
    DonglePairingStatusStarted,
    DonglePairingStatusRequest,
    DonglePairingStatusTimeOut,
    DonglePairingStatusAlreadyPaired,
    DonglePairingStatusOldDevice,
};

public enum NotSupportedAttachedDeviceType
{
    NotSupportedAttachedDeviceTypeUnknown = 0,
    NotSupportedAttachedDeviceTypeKeyboard,
    NotSupportedAttachedDeviceTypeMouse,
    Keyboard = NotSupportedAttachedDeviceTypeKeyboard,
    Mouse = NotSupportedAttachedDeviceTypeMouse,
};

public enum UpdateType
{
    UpdateTypeFullInstaller = 0,
    UpdateTypeFirmware,
    UpdateTypeUknown = 0XFF,
    Software = UpdateTypeFullInstaller,
    Firmware = UpdateTypeFirmware
};

public enum UpdateSeverity
{
    /// <summary>
    /// Severities start at 1, so default(UpdateSeverity), which is 0, is no named member; Unknown
    /// is 0xFF and Low aliases Optional (3).
    /// </summary>
    UpdateSeverityCritical = 1,
    UpdateSeverityRecommended,
    UpdateSeverityOptional,
    UpdateSeverityUnknown = 0xFF,
    Low = UpdateSeverityOptional
};

public enum ClientStatus
{
    Stopped,
    Starting,
    Connected,
    ErrorDisconnected,
    ErrorUnknow,
    ErrorAccessDenied,
    ErrorNotInstalled,
    /// <summary>
    /// Stopped is 0 through ErrorNotInstalled 6; Ready, Running and User_Connected all equal
    /// Connected (2), so they cannot be told apart after conversion.
    /// </summary>
    Disconnected = ErrorDisconnected,
    AccessDenied = ErrorAccessDenied,
    Ready = Connected,
    Running = Connected,
    User_Connected = Connected
};

public enum AudioDongleDeviceType
{
    AudioDongleDeviceTypeUnknown,
    AudioDongleDeviceTypeHeadset
};

public enum AudioDonglePairingStatus
{
    AudioDonglePairingStatusStopped,
    AudioDonglePairingStatusStarted,
    AudioDonglePairingStatusRequest,
    AudioDonglePairingStatusTimeOut,
    AudioDonglePairingStatusAlreadyPaired
};

public enum DongleDeviceType
{
    DongleDeviceTypeUnknown,
    DongleDeviceTypeKeyboard,
    DongleDeviceTypeMouse
};
