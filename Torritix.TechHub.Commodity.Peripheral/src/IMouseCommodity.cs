namespace Torritix.TechHub.Commodity.Peripheral
{
    using PelneVio.Common.Enums;
    using Newtonsoft.Json.Linq;
    using System;

    /// <summary>
    /// IMouseCommodity implements IMouse interface to get instance specific details and actions which can be performed with mouses
    /// </summary>
    [CommodityInterface("{dcbdc77b-af50-456c-9366-be56b70f433b}")]
    public interface IMouseCommodity : ICommodity
    {
        /// <summary>
        /// Gets device related items like battery level, capabilities
        /// </summary>
        string[] DeviceItems { get; }

        /// <summary>
        /// Gets device related items like battery level, capabilities
        /// </summary>
        JArray DeviceItemsEx { get; }

        /// <summary>
        /// Indicates device interface type of connected device
        /// </summary>
        DeviceInterfaceType InterfaceType { get; }

        /// <summary>
        /// Gets device name
        /// </summary>
        string DeviceName { get; }

        /// <summary>
        /// Gets devices unique id
        /// </summary>
        string DeviceId { get; }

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
        /// Gets the total number of paired host names
        /// </summary>
        int TotalNumberOfPairedHostName { get; }

        /// <summary>
        /// Indicates device supports battery and BatteryLevel property is valid or not
        /// </summary>
        bool IsBatteryLevelSupported { get; }

        /// <summary>
        /// Gets percentage value of battery level
        /// </summary>
        int BatteryLevel { get; }

        /// <summary>
        /// Gets the current firmware version of the device.
        /// </summary>
        string FirmwareVersion { get; }

        /// <summary>
        /// Gets the actual firmware version which will be executed after reboot of the device. 
        /// In case there is already a new firmware version flashed it will be led to reboot 
        /// user to load the new firmware version. showing the actual version helps user to 
        /// understand the firmware version on the device.
        /// </summary>
        string PhysicalDeviceFirmwareVersion { get; }

        /// <summary>
        /// Gets battery status information of the device
        /// </summary>
        string DeviceBatteryStatus { get; }

        /// <summary>
        /// Gets Device Type for mouse ex: usb type c mouse
        /// </summary>
        string DeviceType { get; }

        /// <summary>
        /// Gets ParentDeviceType
        /// </summary>
        string ParentDeviceType { get; }

        /// <summary>
        /// Gets host name of current pairing slot of the device.
        /// </summary>
        string PairingStatusName { get; }

        /// <summary>
        /// Gets host name of 1st Paired slots of the device.
        /// </summary>
        string PairedHostName1 { get; }

        /// <summary>
        /// Gets host name of 2nd Paired slots of the device.
        /// </summary>
        string PairedHostName2 { get; }

        /// <summary>
        /// Gets host name of 3rd Paired slots of the device.
        /// </summary>
        string PairedHostName3 { get; }

        /// <summary>
        /// Gets the maximum number of pairing slots
        /// </summary>
        int MaxPairingSlots { get; }

        /// <summary>
        /// Gets the number of devices currently paired. Nothing in this contract ties it to
        /// MaxPairingSlots or TotalNumberOfPairedHostName, so read each value on its own and do not
        /// assume it equals the count of non-empty PairedHostName1 to PairedHostName3.
        /// </summary>
        int PairedDeviceCount { get; }

        /// <summary>
        /// Gets or sets the primary button of the mouse
        /// </summary>
        string MousePrimaryButton { get; set; }

        /// <summary>
        /// Gets or sets a DPI value
        /// Range is from <see cref="DpiMin"/> to <see cref="DpiMax"/> with increments of <see cref="DpiDelta"/> between each
        /// <br></br>
        /// As with <see cref="DpiLevel"/>, allows you to adjust the accuracy of the cursor/pointer/mouse as you move the mouse
        /// often times seen in gaming mice used by gamers
        /// </summary>
        int DpiValue { get; set; }

        /// <summary>
        /// Indicates if device supports DPILevel related change requests such as <see cref="IsDPILevelChangePending"/>
        /// and <see cref="DPILevelChanged"/>
        /// </summary> 
        bool IsDPILevelSupported { get; }

        /// <summary>
        /// Indicates if device supports DPIValue related change requests such as <see cref="IsDPIValueChangePending"/>
        /// and <see cref="DPIValueChanged"/>
        /// </summary>
        bool IsDPIValueSupported { get; }

        /// <summary>
        /// Gets or sets a DPI level
        /// <br></br>
        /// Allows you to adjust the accuracy of the cursor/pointer/mouse as you move the mouse
        /// <br></br>
        /// often time seen in gaming mice used by gamers
        /// </summary>
        int DpiLevel { get; set; }

        /// <summary>
        /// Gets a value indicating the dpi minimum value
        /// </summary>
        int DpiMin { get; }

        /// <summary>
        /// Gets a value indicating the dpi maximum value
        /// </summary>
        int DpiMax { get; }

        /// <summary>
        /// Gets a value indicating the dpi delta increment/decrement value
        /// </summary>
        int DpiDelta { get; }

        /// <summary>
        /// Gets a value indicating the available DPI settings
        /// </summary>
        string[] DpiLevelValues { get; }

        /// <summary>
        /// Returns true if DPILevel setting has been set and it hasn't versified
        /// </summary>
        bool IsDPILevelChangePending { get; }

        /// <summary>
        /// Returns true if DPIValue setting has been set and it hasn't versified
        /// </summary>
        bool IsDPIValueChangePending { get; }

        /// <summary>
        /// Gets a value indicating if the device supports scroll sensitivity
        /// </summary>
        bool IsTouchScrollSensitivitySupported { get; }

        /// <summary>
        /// Gets or sets a value indicating the scroll sensitivity level
        /// </summary>
        int TouchScrollSensitivityLevel { get; set; }

        /// <summary>
        /// Unpairs this device
        /// </summary>
        bool UnPair { set; }

        /// <summary>
        /// Gets the programmable keys of the device as JSON. Each entry describes one key that can
        /// take an action, so the list can be empty on a mouse without assignable keys.
        /// </summary>
        JArray ProgrammableKeys { get; }

        /// <summary>
        /// Gets, as JSON, the actions that can be assigned to the programmable keys. Use it as the
        /// source of choices when building a payload for AssignAction.
        /// </summary>
        JArray AssignableActions { get; }

        /// <summary>
        /// Gets, as JSON, the actions currently assigned to keys. Read it again after AssignAction,
        /// AssignKeystrokeAction, AssignDialogAction, DeleteAssignedAction or
        /// DeleteAllAssignedActions to see the result.
        /// </summary>
        JArray AssignedActions { get; }

        /// <summary>
        /// Write-only command that assigns an action, passed as a byte payload. Setting it performs
        /// the assignment and there is no getter, so the current state must be read from
        /// AssignedActions.
        /// </summary>
        byte[] AssignAction { set; }

        /// <summary>
        /// Write-only command that assigns a keystroke action, passed as a byte payload. The
        /// keystrokes usually come from a recording made between StartKeystrokeRecording and
        /// StopKeystrokeRecording.
        /// </summary>
        byte[] AssignKeystrokeAction { set; }

        /// <summary>
        /// Write-only command that assigns a dialog action, passed as a byte payload. As with the
        /// other assign setters, the outcome shows up in AssignedActions.
        /// </summary>
        byte[] AssignDialogAction { set; }

        /// <summary>
        /// Gets or sets a value indicating you can delete an assigned action
        /// </summary>
        int DeleteAssignedAction { set; }

        /// <summary>
        /// Starts keystroke recording
        /// </summary>
        bool StartKeystrokeRecording { get; }

        /// <summary>
        /// Stops keystroke recording
        /// </summary>
        bool StopKeystrokeRecording { get; }

        /// <summary>
        /// Deletes all assigned actions
        /// </summary>
        bool DeleteAllAssignedActions { get; }

        /// <summary>
        /// Indicates if the device supports the report rate feature
        /// </summary>
        bool IsReportRateSupported { get; }

        /// <summary>
        /// Gets a value indicating the current report rate setting (1000 or 2000)
        /// </summary>
        int ReportRate { get; set; }

        /// <summary>
        /// Gets a value indicating the available report rate settings (Either 1000 or 2000 or both if supported)
        /// </summary>
        string[] ReportRateValues { get; }

        /// <summary>
        /// Returns true if ReportRate setting has been set and it hasn't verified
        /// </summary>
        bool IsReportRateChangePending { get; }

        /// <summary>
        /// Returns true if reading keystrokes from a device is in progress
        /// </summary>
        bool IsKeystrokeRecordingInProgress { get; }

        /// <summary>
        /// Gets the display text of the keystrokes recorded so far. It changes while recording and
        /// is announced through KeystrokeDisplayDataChanged.
        /// </summary>
        string KeystrokeDisplayData { get; }

        /// <summary>
        /// Gets, as JSON, the app specific profiles. CurrentSelectedAppSpecificProfile takes the ID
        /// of one of these entries.
        /// </summary>
        JArray AppSpecificProfiles { get; }

        /// <summary>
        /// Gets or sets the current selected app profile ID
        /// </summary>
        string CurrentSelectedAppSpecificProfile { get; set; }

        /// <summary>
        /// Indicates that the connected device exists, is not in production for the current display region but has been
        /// deprecated in development.
        /// </summary>
        bool IsNotSupportedEOLDevice { get; }

        /// <summary>
        /// Called when connected update needed for Torritix devices
        /// </summary>
        new event EventHandler<ConnectedArgs> Connected;

        /// <summary>
        /// Called when disconnected update needed for Torritix devices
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
        /// Called when battery level value changes 
        /// </summary>
        new event EventHandler<BatteryLevelChangedArgs> BatteryLevelChanged;

        /// <summary>
        /// Called when battery status value (charging,charged, etc) changes
        /// </summary>
        new event EventHandler<BatteryStatusChangedArgs> BatteryStatusChanged;

        /// <summary>
        /// Called when change paired host name.
        /// </summary>
        new event EventHandler<PairedHostNameChangedArgs> PairedHostNameChanged;

        /// <summary>
        /// Called when linked instance number
        /// </summary>
        new event EventHandler<InstanceNumberChangedArgs> InstanceNumberChanged;

        /// <summary>
        /// Called when changing the IsDPILevelSupported status
        /// </summary>
        event EventHandler<IsDPILevelSupportedChangedArgs> IsDPILevelSupportedChanged;

        /// <summary>
        /// Called when changing the IsDPIValueSupported status
        /// </summary>
        event EventHandler<IsDPIValueSupportedChangedArgs> IsDPIValueSupportedChanged;

        /// <summary>
        /// Called when the DPI value changes
        /// </summary>
        event EventHandler<DPIValueChangedArgs> DPIValueChanged;

        /// <summary>
        /// Called when the DPI level setting changes
        /// </summary>
        event EventHandler<DPILevelChangedArgs> DPILevelChanged;

        /// <summary>
        /// Called when the DPI delta changes
        /// </summary>
        event EventHandler<DpiDeltaChangedArgs> DpiDeltaChanged;

        /// <summary>
        /// Called when the DPI maximum changes
        /// </summary>
        event EventHandler<DpiMaxChangedArgs> DpiMaxChanged;

        /// <summary>
        /// Called when the DPI minimum changes
        /// </summary>
        event EventHandler<DpiMinChangedArgs> DpiMinChanged;

        /// <summary>
        /// Called when the request to change the dpi level has been initiated
        /// </summary>
        event EventHandler<IsDPILevelChangePendingChangedArgs> IsDPILevelChangePendingChanged;

        /// <summary>
        /// Called when the request to change the dpi value has been initiated
        /// </summary>
        event EventHandler<IsDPIValueChangePendingChangedArgs> IsDPIValueChangePendingChanged;

        /// <summary>
        /// Called when changing the scroll sensitivity setting
        /// </summary>
        event EventHandler<TouchScrollSensitivityLevelChangedArgs> TouchScrollSensitivityLevelChanged;

        /// <summary>
        /// Called when the IsReportRateSupported status changes. ReportRate and ReportRateValues
        /// are meaningful only while that status is true.
        /// </summary>
        event EventHandler<IsReportRateSupportedChangedArgs> IsReportRateSupportedChanged;

        /// <summary>
        /// Called when the report rate setting changes. This includes the change after a pending
        /// request is verified and IsReportRateChangePending clears.
        /// </summary>
        event EventHandler<ReportRateChangedArgs> ReportRateChanged;

        /// <summary>
        /// Called when the list of available report rate values changes. Offer only values from the
        /// current ReportRateValues when setting ReportRate.
        /// </summary>
        event EventHandler<ReportRateValuesChangedArgs> ReportRateValuesChanged;

        /// <summary>
        /// Called when IsReportRateChangePending flips, either when a ReportRate set is sent or
        /// when it is verified.
        /// </summary>
        event EventHandler<IsReportRateChangePendingChangedArgs> IsReportRateChangePendingChanged;

        /// <summary>
        /// Called when keystroke recording starts or stops, in step with
        /// IsKeystrokeRecordingInProgress.
        /// </summary>
        event EventHandler<KeystrokeRecordingStateChangedArgs> KeystrokeRecordingStateChanged;

        /// <summary>
        /// Called when KeystrokeDisplayData changes during or after recording.
        /// </summary>
        event EventHandler<KeystrokeDisplayDataChangedArgs> KeystrokeDisplayDataChanged;

        /// <summary>
        /// Called when the active app profile changes. Read CurrentSelectedAppSpecificProfile for
        /// the new ID.
        /// </summary>
        event EventHandler<ActiveAppProfileChangedArgs> ActiveAppProfileChanged;
    }
}
