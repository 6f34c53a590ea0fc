using JalraRix.DPeM.Broker.Metadata.IO;
using PelneVio.Common.Enums;

namespace JalraRix.DPeM.Broker
{
    public interface IProgrammableKey
    {
        int Id { get; }
        string DefaultActionGuid { get; }
        IList<string> SuggestedActionsGuidList { get; }
        int ButtonOrKeyId { get; }
        string Name { get; }
    }

    public interface IUpdateManager
    {
        bool IsAnyUpdateAvailable { get; }
        event Action<bool> IsAnyUpdateAvailableChanged;
        IReadOnlyList<IUpdateItem> AllUpdateItems { get; }
        IClient Client { get; }
        void CheckForUpdate();
        void LaunchUI();
    }

    public interface IUpdateItem
    {
        UpdateType Type { get; }
        string CurrentVersion { get; }
        string NewVersion { get; }
        string DeviceId { get; }
        int DeviceIndex { get; }
        string DeviceModelNumber { get; }
        string DeviceName { get; }
        string DevicePath { get; }
        DeviceType DeviceType { get; }
        int FrimwareUpdatePath { get; }
        string InstallPath { get; }
        int InstanceId { get; }
        int Priority { get; }
        string ServerPath { get; }
        string SupplierID { get; }
        UpdateSeverity Severity { get; }
        string SHA256 { get; }
        string Thumbprint { get; }
        string Description { get; }
    }

    public interface IRawInputManager
    {
        bool IsRecordingInProgress { get; }
        string DisplayData { get; }
        string DataOnPress { get; }
        string DataOnRelease { get; }
        event Action<bool> IsRecordingInProgressChanged;
        event Action<string> DisplayDataChanged;
        void StartKeystrokeRecording();
        void StopKeystrokeRecording();
    }

    public interface IPhysicalPenDevice : IPhysicalDevice
    {
        event Action<IPhysicalPenDevice, string, string> IsdVersionChanged;
        event Action<IPhysicalPenDevice, string, string, string, bool, bool, bool, bool, int> ActivePenInformationChanged;
        string IsdDriverVersion { get; }
        string IsdServiceVersion { get; }
        string PenId { get; }
        string AesSn { get; }
        int PairedDeviceCount { get; }
        int BatteryLevel { get; }
        bool IsPaired { get; }
        void StartPairing();
        void StopPairing();
        void UnPair(string logicalDeviceId);
    }

    public interface IPhysicalDeviceDongle : IPhysicalDevice
    {
        event Action<IPhysicalDeviceDongle, int, int, string> PairingStatusChanged;
        event Action<IPhysicalDeviceDongle, int> PairedDeviceCountChanged;
        DonglePairingStatus PairingStatus { get; }
        int MaxPairingSlots { get; }
        int PairedDeviceCount { get; }
        void StartPairing();
        void StopPairing();
        bool UnPair(string logicalDeviceId);
    }

    /// <summary>
    /// A webcam preset as the device profile hands it out: its id, whether the user made it, and
    /// its values as request arguments.
    /// </summary>
    public interface IWebcamPreset
    {
        string Id { get; }
        bool IsCustomPreset { get; }
        WebcamPresetArgs Properties { get; }
    }

    public interface IWiredAudioPreset
    {
        string Id { get; }
        string Name { get; }
        IWiredAudioPresetEQ Equalizer { get; }
    }

    public interface IWiredAudioPresetEQ
    {
        int? Bass { get; }
        int? MidRange { get; }
        int? Treble { get; }
        event Action<int> BassChanged;
        event Action<int> MidRangeChanged;
        event Action<int> TrebleChanged;
    }

    public interface ISupportedResolutions
    {
        IList<SupportedResolution> Resolutions { get; }
        Tuple<SupportedResolution, SupportedFps> CurrentSelected { get; }
        event Action<Tuple<SupportedResolution, SupportedFps>> CurrentSelectedChanged;
    }

    public enum WearDetectionSensitivity
    {
        Low = 0,
        Medium,
        High
    }

    public enum WearDetectionQuickPause
    {
        Off = 0,
        On
    }

    /// <summary>
    /// Programmable key ids, as the device tables and the suggested-action groups name them.
    /// </summary>
    public enum PKID
    {
        F1 = 1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        K1, K2, K3,
        M1, M2, M3, M4, M5,
        D1,
        SIDE_LEFT, SIDE_RIGHT, TOP_MIDDLE, TOP_TILT_LEFT, TOP_TILT_RIGHT
    }

    /// <summary>
    /// The service's application settings: volatile (session) settings, per-plugin device
    /// settings, and the global switches that the clients read and set.
    /// </summary>
    public interface ISettingsManager
    {
        event Action<bool, string, string> VolatileSettingsChanged;
        T GetVolatileSetting<T>(bool isGlobal, string key, T defaultValue = default);
        void SetVolatileSetting(bool isGlobal, string key, object value);
        List<AppInfo> GetAppInfoList();
        event Action<string, string> TelemetryEvent;

        bool IsLockKeyNotificationsEnabled { get; }
        bool IsBatteryNotificationsEnabled { get; }
        bool IsPresenceDetectionSensnorStateNotificationsEnabled { get; }
        bool IsMuteStatusNotificationsEnabled { get; }
        bool IsAnalyticsEnabled { get; }
        bool IsQuickAccessMenuEnabled { get; }
        bool IsQuickAccessMenuOSDEnabled { get; }
        bool IsZoomMeetingActive { get; }
        bool IsTeamsMeetingActive { get; }
        bool IsZoomScreenShareActive { get; }
        int ZoomMeetingType { get; }
        bool IsCameraSensorCovered { get; }
        int SnoozeLength { get; }
        int Snooze { get; }
        bool IsWALLockCountdownStarted { get; }
        int WALLockCountdown { get; }
        bool IsWakeonApproachEnable { get; }
        bool IsWalkAwayLockEnable { get; }
        bool IsPrioritizeExternalWebcam { get; }
        int WALTime { get; }
        bool IsProximitySensorEnable { get; }

        void SetIsLockKeyNotificationsEnabled(bool value);
        void SetIsBatteryNotificationsEnabled(bool value);
        void SetIsPresenceDetectionSensnorStateNotificationsEnabled(bool value);
        void SetIsMuteStatusNotificationsEnabled(bool value);
        void SetIsAnalyticsEnabled(bool value);
        void SetIsQuickAccessMenuEnabled(bool value);
        void SetIsQuickAccessMenuOSDEnabled(bool value);
        void SetSnooze(int value);
        void SetIsWakeonApproachEnable(bool value);
        void SetIsWalkAwayLockEnable(bool value);
        void SetIsPrioritizeExternalWebcam(bool value);
        void SetWALTime(int value);
        void SetIsProximitySensorEnable(bool value);

        event Action<bool> IsLockKeyNotificationsEnabledChanged;
        event Action<bool> IsBatteryNotificationsEnabledChanged;
        event Action<bool> IsPresenceDetectionSensnorStateNotificationsEnabledChanged;
        event Action<bool> IsMuteStatusNotificationsEnabledChanged;
        event Action<bool> IsAnalyticsEnabledChanged;
        event Action<bool> IsQuickAccessMenuEnabledChanged;
        event Action<bool> IsQuickAccessMenuOSDEnabledChanged;
        event Action<bool> IsZoomMeetingActiveChanged;
        event Action<bool> IsTeamsMeetingActiveChanged;
        event Action<bool> IsZoomScreenShareActiveChanged;
        event Action<int> ZoomMeetingTypeChanged;
        event Action<bool> IsCameraSensorCoveredChanged;
        event Action<int> SnoozeLengthChanged;
        event Action<int> SnoozeChanged;
        event Action<bool> IsWALLockCountdownStartedChanged;
        event Action<int> WALLockCountdownChanged;
        event Action<bool> IsWakeonApproachEnableChanged;
        event Action<bool> IsWalkAwayLockEnableChanged;
        event Action<bool> IsPrioritizeExternalWebcamChanged;
        event Action<int> WALTimeChanged;
        event Action<bool> IsProximitySensorEnableChanged;
        event Action<bool> CapsLockNotification;
        event Action<bool> ScrollLockNotification;
        event Action<bool> NumLockNotification;
    }
}
