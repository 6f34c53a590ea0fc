using PelneVio.Common.Enums;

// The late-bound COM contracts of the peripheral device service, as the adapters beside them bind them.
namespace JalraRix.DPeM.Broker.COM
{
    internal interface IAppProfile
    {
        string Id { get; }
        string Name { get; }
        IEnumerable<object> DeviceProfiles { get; }
        event Action<string, object> DeviceProfileAdded;
    }

    internal interface IAssignedAction
    {
        string Id { get; }
        int ButtonOrKeyId { get; }
        string DataOnPress { get; }
        string DataOnRelease { get; }
        string DisplayData { get; }
    }

    internal interface IDeviceManager
    {
        event Action<string, dynamic> PhysicalDeviceAdded;
        event Action<string> PhysicalDeviceRemoved;
        event Action<bool> IsMultipleAudioDonglesConnectedChanged;
        event Action<string, uint> WiredHeadsetConnectedCountChanged;
        IEnumerable<dynamic> PhysicalDevices { get; }
        bool IsMultipleAudioDonglesConnected { get; }
        uint GetWiredHeadsetConnectedCount(string pluginId);
    }

    internal interface IDeviceProfile
    {
        string PluginId { get; }
        byte[] DefaultSettings { get; }
        byte[] CustomSettings { get; }
        void UpdateCustomSettings(byte[] customSettings);
        event Action<byte[]> CustomSettingsChanged;
        IEnumerable<object> DefaultActions { get; }
        IEnumerable<object> AssignedActions { get; }
        void AssignAction(int buttonOrKeyId, string actionId, string dataOnPress, string dataOnRelease, string displayData, string buttonOrKeyName);
        void DeleteAssignedAction(int buttonOrKeyId);
        void DeleteAllAssignedActions();
        event Action<int, object> AssignedActionAdded;
        event Action<int> AssignedActionRemoved;
    }

    internal interface ILogicalDeviceHeadset
    {
        event Action<int> AncModeChanged;
        event Action<int> AncGainChanged;
        event Action<bool> IsWearDetectionEnabledChanged;
        event Action<bool> IsWearDetectionPauseMusicEnabledChanged;
        event Action<bool> IsWearDetectionMuteMicEnabledChanged;
        event Action<int> WearDetectionSensitivityChanged;
        event Action<int> WearDetectionQuickPauseChanged;
        event Action<bool> IsWearDetectionAnswerCallsEnabledChanged;
        event Action<bool> BoomMicChanged;
        event Action<bool> IsBoomMicSupportedChanged;
        event Action<string> SerialNumberChanged;
        event Action<bool> IsConnectedChanged;
        string SerialNumberCase { get; }
        uint FirmwareVersionCase { get; }
        int BatteryLevelLeft { get; }
        int BatteryLevelRight { get; }
        int BatteryLevelCase { get; }
        int ChargingStatusAndStateLeft { get; }
        int ChargingStatusAndStateRight { get; }
        int ChargingStatusAndStateCase { get; }
        bool IsAutoPowerOffEnabled { get; }
        int AutoPowerOffInterval { get; }
        bool IsConnectedLeft { get; }
        bool IsConnectedRight { get; }
        bool IsAutoPowerOffSupported { get; }
        byte[] GetGestureControlAssignedActions();
        byte[] GetGestureControlSupportedActions();
        void SetGestureControlAssignedAction(byte[] data);
        void SetIsAutoPowerOffEnabled(bool value);
        void SetAutoPowerOffInterval(int minutes);
        bool IsGestureControlDirty { get; }
        bool IsGestureControlDirtyLeft { get; }
        bool IsGestureControlDirtyRight { get; }
        void ResetGestureControlActions();
        void ResetGestureControlActionsLeft();
        void ResetGestureControlActionsRight();
        event Action<string>? SerialNumberCaseChanged;
        event Action<uint>? FirmwareVersionCaseChanged;
        event Action<int> BatteryLevelLeftChanged;
        event Action<int> BatteryLevelRightChanged;
        event Action<Int32> BatteryLevelCaseChanged;
        event Action<Int32> ChargingStatusAndStateLeftChanged;
        bool IsWearDetectionAnswerCallsSupported { get; }
        bool IsMicNCIncomingSupported { get; }
        bool MicNoiseCancellation { get; }
        bool MicNCIncoming { get; }
        bool Sidetone { get; }
        bool BusyLight { get; }
        bool VoiceGuidance { get; }
        int SelectedPreset { get; }
        int SidetoneLevel { get; }
        bool MuteStatus { get; }
        int AncMode { get; }
        int AncGain { get; }
        bool IsWearDetectionEnabled { get; }
        bool IsWearDetectionPauseMusicEnabled { get; }
        bool IsWearDetectionMuteMicEnabled { get; }
        int WearDetectionSensitivity { get; }
        event Action<int> ChargingStatusAndStateRightChanged;
        event Action<int> ChargingStatusAndStateCaseChanged;
        event Action<bool> IsAutoPowerOffEnabledChanged;
        event Action<int> AutoPowerOffIntervalChanged;
        event Action<byte[]> GestureControlAssignedActionChanged;
        event Action<bool> IsConnectedLeftChanged;
        event Action<bool> IsConnectedRightChanged;
        event Action<bool> IsAutoPowerOffSupportedChanged;
        event Action<bool> IsGestureControlDirtyChanged;
        event Action<bool> IsGestureControlDirtyLeftChanged;
        event Action<bool> IsGestureControlDirtyRightChanged;
        int WearDetectionQuickPause { get; }
        bool IsWearDetectionAnswerCallsEnabled { get; }
        string SerialNumber { get; }
        bool IsBoomMicSupported { get; }
        bool BoomMic { get; }
        bool IsConnected { get; }
        void SetBoomMic(bool value);
        void SetMicNoiseCancellation(bool value);
        void SetSidetone(bool value);
        void SetBusyLight(bool value);
        void SetVoiceGuidance(bool value);
        void SetSelectedPreset(int value);
        void SetSidetoneLevel(int value);
        int GetBandsGain(int index);
        void SetBandsGain(int index, int value);
        void SetAncMode(int value);
        void SetAncGain(int value);
        void SetIsWearDetectionEnabled(bool value);
        void SetIsWearDetectionPauseMusicEnabled(bool value);
        void SetIsWearDetectionMuteMicEnabled(bool value);
        void SetWearDetectionSensitivity(int value);
        void SetWearDetectionQuickPause(int value);
        void SetIsWearDetectionAnswerCallsEnabled(bool value);
        void SetMicNCIncoming(bool value);
        void FactoryReset();
        event Action<int> DeviceHandleIdChanged;
        event Action<bool> IsReadyChanged;
        event Action<bool> IsDirtyChanged;
        event Action<bool> MicNoiseCancellationChanged;
        event Action<bool> MicNCIncomingChanged;
        event Action<bool> SidetoneChanged;
        event Action<bool>? BusyLightChanged;
        event Action<bool>? VoiceGuidanceChanged;
        event Action<int> SelectedPresetChanged;
        event Action<int> SidetoneLevelChanged;
        event Action<bool> MuteStatusChanged;
        event Action<int, int> BandsGainChanged;
        int DeviceHandleId { get; }
        bool IsReady { get; }
        bool IsDirty { get; }
        bool IsMicNoiseCancellationSupported { get; }
        bool IsSidetoneSupported { get; }
        bool IsBusyLightSupported { get; }
        bool IsVoiceGuidanceSupported { get; }
        bool IsPresetsSupported { get; }
        bool IsEqualizerSupported { get; }
        HeadsetConnectionType ConnectionType { get; }
        bool IsANCSupported { get; }
        bool IsWearDetectionSupported { get; }
        bool IsWearDetectionSensitivitySupported { get; }
        bool IsWearDetectionPauseMusicSupported { get; }
        bool IsWearDetectionMuteMicSupported { get; }
        bool IsWearDetectionQuickPauseSupported { get; }
    }

    internal interface ILogicalDeviceHub
    {
        event Action<byte[]> PortInfoCallbackSettingsChanged;
        event Action<byte[]> ErrorCallbackSettingsChanged;
        event Action<int> USBDeviceCountChanged;
        int USBDeviceCount { get; }
        byte[] GetData();
        byte[] GetCount();
        byte[] GetPPID();
        byte[] GetHubType();
        byte[] GetAPILibVersion();
        byte[] GetPKGFWVersion();
        byte[] GetMode();
        byte[] GetServiceTag();
        byte[] GetSerialNumber();
        byte[] GetMacAddress();
        byte[] GetBoardID();
        byte[] GetMonitorCount();
        byte[] GetUSBDeviceCount();
        byte[] SetReboot();
        byte[] GetPortsInfo();
        byte[] GetPower();
        byte[] GetError();
        byte[] GetMarketingName();
    }

    internal interface ILogicalDevicePen
    {
    }

    internal interface ILogicalWiredAudio
    {
        bool MuteStatus { get; }
        event Action<bool> MuteStatusChanged;
    }

    internal interface IPhysicalDevice
    {
        event Action<string, object>? LogicalDeviceAdded;
        event Action<string>? LogicalDeviceRemoved;
        IEnumerable<object> LogicalDevices { get; }
    }

    internal interface ILogicalDeviceDock
    {
        byte[] GetMonitorCount();
        byte[] GetDockData();
        byte[] GetDockInfo();
        byte[] GetDockType();
        byte[] GetDockPower();
        byte[] GetDockMode();
        byte[] GetDockServiceTag();
        byte[] GetDockPackageFwVersion();
        byte[] GetDockFwUpdateStatus();
        byte[] GetDockTBTConnectionStatus();
        byte[] SetDockServiceTag(string serviceTag);
        byte[] SetDockPackageFwVersion(byte[] data);
        byte[] SetDockUodActions();
        byte[] SetDockPassiveDisconnectRegister();
        byte[] SetDockReadyToUpdate();
        byte[] UnlockDevice(int devicePosition);
        byte[] LockDevice(int devicePosition);
        byte[] SetWifiProfile(byte[] data);
        byte[] SetWifiCertificate(byte[] data);
        byte[] GetDockPublicKey();
        byte[] GetDockNonce();
        byte[] GetSessionDetails();
        byte[] GetDockRemoteMgmtState();
        byte[] GetDockWifiStatus();
        byte[] GetRmaLogs();
        byte[] GetSalomonDockCount();
        byte[] GetK2DockCount();
        byte[] SetRemoteMgmtFullConfig(byte[] config);
        byte[] SetWmsNonce(byte[] nonce);
        byte[] IsFwUpdateInProgress();
    }

    internal interface IProfileManager
    {
        byte[] ActionsMetaData { get; }
        IEnumerable<object> AppProfiles { get; }
        event Action<string, object> AppProfileCreated;
        void SyncAppProfilesDefault(string profileId, string pluginId);
        void SaveProfile(string profileId, string pluginId);
    }

    internal interface IDefaultAction
    {
        string Id { get; }
        int ButtonOrKeyId { get; }
    }

}
