using Newtonsoft.Json.Linq;
using System;
using PelneVio.Common.Enums;

namespace Torritix.TechHub.Commodity.Peripheral
{
    /// <summary>
    /// This identifier string binds the keyboard contract.
    /// </summary>
    [CommodityInterface("{d89b382e-208f-4864-badb-0582d00da350}")]
    public interface IKeyboardCommodity: ICommodity
    {
        //
        // KeyboardCommodity properties Get
        //
        public string[] DeviceItems { get; }
        public JArray DeviceItemsEx { get; }
        public string DeviceName { get; }
        public string DeviceId { get; }
        public string CloudDeviceType { get; }
        public string PluginId { get; }
        public int ODMId { get; }
        /// <summary>
        /// ColorCode is an int. The contract does not say how its values map to colours.
        /// </summary>
        public int ColorCode { get; }
        public string ModelNumber { get; }
        public int InstanceNumber { get; }
        public int InstanceId { get; }
        public int TotalNumberOfPairedHostName { get; }
        public bool IsBatteryLevelSupported { get; }
        public int BatteryLevel { get; }
        public string FirmwareVersion { get; }
        /// <summary>
        /// This is reported apart from FirmwareVersion, so the two values can differ.
        /// </summary>
        public string PhysicalDeviceFirmwareVersion { get; }
        public int MaxPairingSlots { get; }
        public int PairedDeviceCount { get; }
        public string DeviceBatteryStatus { get; }
        public string DeviceType { get; }
        public string ParentDeviceType { get; }
        public string PairingStatusName { get; }
        public string PairedHostName1 { get; }
        public string PairedHostName2 { get; }
        public string PairedHostName3 { get; }
        public DeviceInterfaceType InterfaceType { get; }
        /// <summary>
        /// Both backlight members are ints with change events. Their valid ranges are not defined
        /// here.
        /// </summary>
        public int BackLightingControls { get; set; }
        public int BackLightingLevel { get; set; }
        /// <summary>
        /// Check this flag before using the IsCollaboration... settings.
        /// </summary>
        public bool IsCollabsKeysSupported { get; }
        public bool IsIlluminationSupported { get; }
        public bool IsCollaborationBlinkEffectEnable { get; set; }
        public bool IsCollaborationCameraEnable { get; set; }
        public bool IsCollaborationChatEnable { get; set; }
        public bool IsCollaborationDoubleTapEnable { get; set; }
        public bool IsCollaborationKeyEnable { get; set; }
        public bool IsCollaborationMicEnable { get; set; }
        public bool IsCollaborationScreenShareEnable { get; set; }
        public bool IsCopilotKeyPresent { get; }
        /// <summary>
        /// CTKMessage is also delivered through CollaborationMsgChanged. Read it on that event
        /// rather than polling.
        /// </summary>
        public CollaborationMsg CTKMessage { get; }
        public bool UnPair { set; }
        public JArray ProgrammableKeys { get; }
        public JArray AssignableActions { get; }
        public JArray AssignedActions { get; }
        /// <summary>
        /// The assign setters take raw bytes in a format this contract does not define. Confirm the
        /// result by reading AssignedActions.
        /// </summary>
        public byte[] AssignAction { set; }
        public byte[] AssignKeystrokeAction { set; }
        public byte[] AssignDialogAction { set; }
        /// <summary>
        /// The int passed here selects which assigned action to delete.
        /// </summary>
        public int DeleteAssignedAction { set; }
        /// <summary>
        /// These four members are get-only bools. Whatever recording or deletion they do, it
        /// happens when the property is read.
        /// </summary>
        public bool StartKeystrokeRecording { get; }
        public bool StopKeystrokeRecording { get; }
        public bool DeleteAllAssignedActions { get; }
        /// <summary>
        /// Recording state also arrives through KeystrokeRecordingStateChanged.
        /// </summary>
        public bool IsKeystrokeRecordingInProgress { get; }
        /// <summary>
        /// KeystrokeDisplayData has its own change event, so re-read it when that event fires.
        /// </summary>
        public string KeystrokeDisplayData { get; }
        //
        // To display or update the EOL Keyboard
        public bool IsNotSupportedEOLDevice { get; }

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
        /// Event occurs when BackLightingControls changes.
        /// </summary>
        event EventHandler<BackLightingControlsChangedArgs> BackLightingControlsChanged;

        /// <summary>
        /// Event occurs when BackLightingLevel changes.
        /// </summary>
        event EventHandler<BackLightingLevelChangedArgs> BackLightingLevelChanged;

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
        /// Event occurs when Collab msg detected
        /// </summary>
        event EventHandler<CollaborationMsgChangedArgs> CollaborationMsgChanged;

        /// <summary>
        /// Event occurs when IsZoomMultipleCallsDetected changes.
        /// </summary>
        event EventHandler<IsZoomMultipleCallsDetectedChangedArgs> IsZoomMultipleCallsDetectedChanged;


        /// <summary>
        /// Event occurs when CollabMultipleCallsDetected changes.
        /// </summary>
        event EventHandler<CollabMultipleCallsDetectedChangedArgs> CollabMultipleCallsDetectedChanged;

        //
        // CTKArgs
        public event EventHandler<IsCollaborationBlinkEffectEnableChangedArgs> IsCollaborationBlinkEffectEnableChanged;
        /// <summary>
        /// Each collaboration toggle has its own event, and there is no combined event for all of
        /// them.
        /// </summary>
        public event EventHandler<IsCollaborationDoubleTapEnableChangedArgs> IsCollaborationDoubleTapEnableChanged;
        public event EventHandler<IsCollaborationCameraEnableChangedArgs> IsCollaborationCameraEnableChanged;
        public event EventHandler<IsCollaborationChatEnableChangedArgs> IsCollaborationChatEnableChanged;
        public event EventHandler<IsCollaborationKeyEnableChangedArgs> IsCollaborationKeyEnableChanged;
        public event EventHandler<IsCollaborationMicEnableChangedArgs> IsCollaborationMicEnableChanged;
        public event EventHandler<IsCollaborationScreenShareEnableChangedArgs> IsCollaborationScreenShareEnableChanged;

        //
        // Programmable Keys args
        public event EventHandler<KeystrokeRecordingStateChangedArgs> KeystrokeRecordingStateChanged;
        /// <summary>
        /// This event pairs with the KeystrokeDisplayData property.
        /// </summary>
        public event EventHandler<KeystrokeDisplayDataChangedArgs> KeystrokeDisplayDataChanged;

        /// <summary>
        /// Event occurs when Keyboard trigger OSD event
        /// </summary>
        event EventHandler<OSDEventsChangedArgs> OSDEventsChanged;
    }
}
