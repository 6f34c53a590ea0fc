namespace Torritix.TechHub.Commodity.Peripheral
{
    using PelneVio.Common.Enums;
    using Newtonsoft.Json.Linq;
    using System;

    /// <summary>
    /// IPenCommodity implements IPen interface to get instance specific details and actions which can be performed with styling pens
    /// </summary>
    [CommodityInterface("{E84EDDD3-70DF-4CE9-B054-949BFB642DB5}")]
    public interface IPenCommodity : ICommodity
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
        /// Gets ParentDeviceType
        /// </summary>
        string ParentDeviceType { get; }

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
        /// Gets current device firmware version
        /// </summary>
        string FirmwareVersion { get; }

        /// <summary>
        /// Gets ODMId
        /// </summary>
        int ODMId { get; }

        /// <summary>
        /// Gets InstanceNumber
        /// </summary>
        int InstanceNumber { get; }

        /// <summary>
        /// Gets InstanceId
        /// </summary>
        int InstanceId { get; }

        /// <summary>
        /// Gets device type for ex: NFC Pen
        /// </summary>
        string DeviceType { get; }

        /// <summary>
        /// Gets ModelNumber
        /// </summary>
        string ModelNumber { get; }

        /// <summary>
        /// Indicates device supports battery and BatteryLevel property is valid or not
        /// </summary>
        bool IsBatteryLevelSupported { get; }

        /// <summary>
        /// Gets percentage value of battery level
        /// </summary>
        int BatteryLevel { get; }

        /// <summary>
        /// Gets battery status information of the device
        /// </summary>
        string DeviceBatteryStatus { get; }

        /// <summary>
        /// Gets connection status from ISD service. True: if BLE connection is used.
        /// </summary>
        bool IsBLE { get; }

        /// <summary>
        /// Gets ISD stylus driver version
        /// </summary>
        string IsdDriverVersion { get; }

        /// <summary>
        /// Gets ISD stylus service version
        /// </summary>
        string IsdServiceVersion { get; }

        #region Usage Settings

        /// <summary>
        /// ISD API to get tip sensitivity value
        /// </summary>
        int TipSensitivity { get; set; }

        /// <summary>
        /// a list of valid tip sensitivity values for isd_sdk/isd_api
        /// </summary>
        byte[] TipSensitivityValues { get; }

        /// <summary>
        /// ISD API to get tilt sensitivity value
        /// </summary>
        int TiltSensitivity { get; set; }

        /// <summary>
        /// a list of valid tilt sensitivity values for isd_sdk/isd_api
        /// </summary>
        byte[] TiltSensitivityValues { get; }

        /// <summary>
        /// ISD API to get erase action for eraser single press
        /// </summary>
        byte[] EraserSinglePressSetting { get; set; }

        /// <summary>
        /// a list of valid erase action for eraser single press for isd_sdk/isd_api
        /// </summary>
        byte[] EraserSinglePressValues { get; }

        /// <summary>
        /// ISD API to get erase action for eraser double press
        /// </summary>
        byte[] EraserDoublePressSetting { get; set; }

        /// <summary>
        /// a list of valid erase action for eraser double press for isd_sdk/isd_api
        /// </summary>
        byte[] EraserDoublePressValues { get; }

        /// <summary>
        /// ISD API to get erase action for eraser long press
        /// </summary>
        byte[] EraserLongPressSetting { get; set; }

        /// <summary>
        /// a list of valid erase action for eraser long press for isd_sdk/isd_api
        /// </summary>
        byte[] EraserLongPressValues { get; }

        /// <summary>
        /// ISD API to get action for side top switch single press
        /// </summary>
        byte[] SideTopSwitchSinglePressSetting { get; set; }

        /// <summary>
        /// ISD API to get action for side bottom switch single press
        /// </summary>
        byte[] SideBottomSwitchSinglePressSetting { get; set; }

        /// <summary>
        /// a list of valid actions for side switch single press for isd_sdk/isd_api
        /// </summary>
        byte[] SideSwitchSinglePressValues { get; }

        /// <summary>
        /// ISD API to get action for menu switch single press
        /// </summary>
        byte[] MenuSinglePressSetting { get; set; }

        /// <summary>
        /// a list of valid actions for menu switch single press for isd_sdk/isd_api
        /// </summary>
        byte[] MenuSinglePressValues { get; }

        /// <summary>
        /// ISD API to get action for center menu switch when clicking right mouse button
        /// </summary>
        bool MenuCenterRightClickSetting { get; set; }

        /// <summary>
        /// a list of valid actions for center menu switch when clicking the right mouse button for isd_sdk/isd_api
        /// </summary>
        byte[] LaunchableAppValues { get; }

        /// <summary>
        /// ISD API to get pointer action for side top switch hover click
        /// </summary>
        bool IsSideTopButtonHoverClick { get; set; }

        /// <summary>
        /// ISD API to get pointer action for side bottom switch hover click
        /// </summary>
        bool IsSideBottomButtonHoverClick { get; set; }

        /// <summary>
        /// ISD API to start key capture, do not block the dispatch thread calling it
        /// </summary>
        bool StartKeyCapture { get; }

        /// <summary>
        /// ISD API to finish key capture
        /// </summary>
        bool FinishKeyCapture { get; }

        /// <summary>
        /// ISD API to put string captured key captured
        /// </summary>
        string KeyCaptureProgressData { get; }

        /// <summary>
        /// Gets captured data from ISD
        /// </summary>
        string KeyCaptureData { get; }
        #endregion

        /// <summary>
        /// Write-only command that unpairs this pen when set. There is no getter, so watch
        /// ActivePenInformationChanged to see the result.
        /// </summary>
        bool UnPair { set; }

        /// <summary>
        /// Getter that starts pairing and returns the result as a string. Reading it is an action,
        /// so do not read it just to inspect state.
        /// </summary>
        string Pair { get; }

        /// <summary>
        /// Called when connected update needed for Torritix Pen devices
        /// </summary>
        new event EventHandler<ConnectedArgs> Connected;

        /// <summary>
        /// Called when disconnected update needed for Torritix Pen devices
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
        /// Called when the currently paired pen changes
        /// </summary>
        event EventHandler<ActivePenInformationChangedArgs> ActivePenInformationChanged;

        /// <summary>
        /// Called when a pen setting is changed
        /// </summary>
        event EventHandler<PenSettingChangedArgs> PenSettingChanged;

        /// <summary>
        /// Called when key capture data is put back
        /// </summary>
        event EventHandler<KeyCaptureDataChangedArgs> KeyCaptureDataChanged;

        /// <summary>
        /// Called when key capture progress data is put back
        /// </summary>
        event EventHandler<KeyCaptureProgressDataChangedArgs> KeyCaptureProgressDataChanged;

        /// <summary>
        /// Called when key capture started successfully
        /// </summary>
        event EventHandler<KeyCaptureStartedArgs> KeyCaptureStarted;

        /// <summary>
        /// Called when key capture has finished. After this, KeyCaptureData holds the captured
        /// data, and it is the counterpart of KeyCaptureStarted.
        /// </summary>
        event EventHandler<KeyCaptureFinishedArgs> KeyCaptureFinished;

        /// <summary>
        /// Called when the isd service version changes
        /// </summary>
        event EventHandler<IsdVersionChangedArgs> IsdVersionChanged;
    }
}
