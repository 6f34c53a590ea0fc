using System.Text.Json;
using JalraRix.DPeM.Broker.Metadata.IO;
using PelneVio.Common;
using PelneVio.Common.Enums;

namespace JalraRix.DPeM.Broker
{
    /// <summary>
    /// Wraps the service's application settings object. Volatile settings are session values, global
    /// or per user; device plugin settings are stored per plugin. The global switches that clients
    /// read and set are global volatile settings named after their property, and each raises its
    /// Changed event when the service reports a new value.
    /// </summary>
    internal sealed class SettingsManager : ISettingsManager, IDisposable
    {
        private readonly Client _client;
        private readonly dynamic _comObject;
        private bool _disposed;

        public event Action<bool, string, string> VolatileSettingsChanged;
        public event Action<bool, string, string, string> DevicePluginSettingsChanged;
        public event Action<string, bool, bool> ImpersonatorSettingsChanged;
        public event Action<string, SupportedResolutionsAttrib> SupportedResolutionsAdded;
        public event Action<string, string> TelemetryEvent;

        public SettingsManager(Client client, object comObject)
        {
            _client = client;
            _comObject = comObject;
            _comObject.volatileSettingsChanged += new Action<bool, string, string>(OnVolatileSettingsChanged);
            _comObject.devicePluginSettingsChanged += new Action<bool, string, string, string>(OnDevicePluginSettingsChanged);
            _comObject.impersonatorSettingsChanged += new Action<string, bool, bool>(OnImpersonatorSettingsChanged);
            _comObject.supportedResolutionsAdded += new Action<string, byte[]>(OnSupportedResolutionsAdded);
            _comObject.telemetryEvent += new Action<string, string>(OnTelemetryEvent);
        }

        public object GetVolatileSettingBase(bool isGlobal, string key) => _comObject.getVolatileSetting(isGlobal, key);

        public T GetVolatileSetting<T>(bool isGlobal, string key, T defaultValue = default)
            => ConvertSetting(GetVolatileSettingBase(isGlobal, key), defaultValue);

        public void SetVolatileSetting(bool isGlobal, string key, object value)
        {
            Logger.LogDebug($"SetVolatileSetting {key} = {value}");
            _comObject.setVolatileSetting(isGlobal, key, value);
        }

        public object GetDevicePluginSettingBase(string pluginId, string key) => _comObject.getDevicePluginSetting(pluginId, key);

        public T GetDevicePluginSetting<T>(string pluginId, string key, T defaultValue = default)
            => ConvertSetting(GetDevicePluginSettingBase(pluginId, key), defaultValue);

        public void SetDevicePluginSetting(string pluginId, string key, object value)
        {
            Logger.LogDebug($"SetDevicePluginSetting {pluginId} {key} = {value}");
            _comObject.setDevicePluginSetting(pluginId, key, Convert.ToString(value));
        }

        public SupportedResolutionsAttrib GetSupportedResolutions(string deviceSymbolicLink)
        {
            byte[] data = _comObject.getSupportedResolutions(deviceSymbolicLink);
            return data == null ? null : Util.DeserializeJson<SupportedResolutionsAttrib>(data);
        }

        public List<AppInfo> GetAppInfoList()
        {
            byte[] data = _comObject.appInfoList;
            return data == null ? new List<AppInfo>() : Util.DeserializeJson<List<AppInfo>>(data);
        }

        public MouseButton GetSwapButtonSetting() => GetVolatileSetting(true, "MousePrimaryButton", MouseButton.Left);

        public void UpdateSwapButtonSetting(MouseButton primaryButton) => SetVolatileSetting(true, "MousePrimaryButton", primaryButton.ToString());

        public void LaunchDeviceUi(string deviceId) => _comObject.launchUi("Device", deviceId);

        public void LaunchUpdatesUi() => _comObject.launchUi("Updates", string.Empty);

        public void LaunchAddDeviceUi() => _comObject.launchUi("AddDevice", string.Empty);

        public bool IsLockKeyNotificationsEnabled => GetVolatileSetting(true, nameof(IsLockKeyNotificationsEnabled), true);
        public bool IsBatteryNotificationsEnabled => GetVolatileSetting(true, nameof(IsBatteryNotificationsEnabled), true);
        public bool IsPresenceDetectionSensnorStateNotificationsEnabled => GetVolatileSetting(true, nameof(IsPresenceDetectionSensnorStateNotificationsEnabled), false);
        public bool IsMuteStatusNotificationsEnabled => GetVolatileSetting(true, nameof(IsMuteStatusNotificationsEnabled), true);
        public bool IsAnalyticsEnabled => GetVolatileSetting(true, nameof(IsAnalyticsEnabled), true);
        public bool IsQuickAccessMenuEnabled => GetVolatileSetting(true, nameof(IsQuickAccessMenuEnabled), true);
        public bool IsQuickAccessMenuOSDEnabled => GetVolatileSetting(true, nameof(IsQuickAccessMenuOSDEnabled), true);
        public bool IsZoomMeetingActive => GetVolatileSetting(true, nameof(IsZoomMeetingActive), false);
        public bool IsTeamsMeetingActive => GetVolatileSetting(true, nameof(IsTeamsMeetingActive), false);
        public bool IsZoomScreenShareActive => GetVolatileSetting(true, nameof(IsZoomScreenShareActive), false);
        public int ZoomMeetingType => GetVolatileSetting(true, nameof(ZoomMeetingType), 0);
        public bool IsCameraSensorCovered => GetVolatileSetting(true, nameof(IsCameraSensorCovered), false);
        public int SnoozeLength => GetVolatileSetting(true, nameof(SnoozeLength), 0);
        public int Snooze => GetVolatileSetting(true, nameof(Snooze), 0);
        public bool IsWALLockCountdownStarted => GetVolatileSetting(true, nameof(IsWALLockCountdownStarted), false);
        public int WALLockCountdown => GetVolatileSetting(true, nameof(WALLockCountdown), 0);
        public bool IsWakeonApproachEnable => GetVolatileSetting(true, nameof(IsWakeonApproachEnable), false);
        public bool IsWalkAwayLockEnable => GetVolatileSetting(true, nameof(IsWalkAwayLockEnable), false);
        public bool IsPrioritizeExternalWebcam => GetVolatileSetting(true, nameof(IsPrioritizeExternalWebcam), false);
        public int WALTime => GetVolatileSetting(true, nameof(WALTime), 0);
        public bool IsProximitySensorEnable => GetVolatileSetting(true, nameof(IsProximitySensorEnable), false);

        public void SetIsLockKeyNotificationsEnabled(bool value) => SetGlobal(nameof(IsLockKeyNotificationsEnabled), value);
        public void SetIsBatteryNotificationsEnabled(bool value) => SetGlobal(nameof(IsBatteryNotificationsEnabled), value);
        public void SetIsPresenceDetectionSensnorStateNotificationsEnabled(bool value) => SetGlobal(nameof(IsPresenceDetectionSensnorStateNotificationsEnabled), value);
        public void SetIsMuteStatusNotificationsEnabled(bool value) => SetGlobal(nameof(IsMuteStatusNotificationsEnabled), value);
        public void SetIsAnalyticsEnabled(bool value) => SetGlobal(nameof(IsAnalyticsEnabled), value);
        public void SetIsQuickAccessMenuEnabled(bool value) => SetGlobal(nameof(IsQuickAccessMenuEnabled), value);
        public void SetIsQuickAccessMenuOSDEnabled(bool value) => SetGlobal(nameof(IsQuickAccessMenuOSDEnabled), value);
        public void SetSnooze(int value) => SetGlobal(nameof(Snooze), value);
        public void SetIsWakeonApproachEnable(bool value) => SetGlobal(nameof(IsWakeonApproachEnable), value);
        public void SetIsWalkAwayLockEnable(bool value) => SetGlobal(nameof(IsWalkAwayLockEnable), value);
        public void SetIsPrioritizeExternalWebcam(bool value) => SetGlobal(nameof(IsPrioritizeExternalWebcam), value);
        public void SetWALTime(int value) => SetGlobal(nameof(WALTime), value);
        public void SetIsProximitySensorEnable(bool value) => SetGlobal(nameof(IsProximitySensorEnable), value);

        public event Action<bool> IsLockKeyNotificationsEnabledChanged;
        public event Action<bool> IsBatteryNotificationsEnabledChanged;
        public event Action<bool> IsPresenceDetectionSensnorStateNotificationsEnabledChanged;
        public event Action<bool> IsMuteStatusNotificationsEnabledChanged;
        public event Action<bool> IsAnalyticsEnabledChanged;
        public event Action<bool> IsQuickAccessMenuEnabledChanged;
        public event Action<bool> IsQuickAccessMenuOSDEnabledChanged;
        public event Action<bool> IsZoomMeetingActiveChanged;
        public event Action<bool> IsTeamsMeetingActiveChanged;
        public event Action<bool> IsZoomScreenShareActiveChanged;
        public event Action<int> ZoomMeetingTypeChanged;
        public event Action<bool> IsCameraSensorCoveredChanged;
        public event Action<int> SnoozeLengthChanged;
        public event Action<int> SnoozeChanged;
        public event Action<bool> IsWALLockCountdownStartedChanged;
        public event Action<int> WALLockCountdownChanged;
        public event Action<bool> IsWakeonApproachEnableChanged;
        public event Action<bool> IsWalkAwayLockEnableChanged;
        public event Action<bool> IsPrioritizeExternalWebcamChanged;
        public event Action<int> WALTimeChanged;
        public event Action<bool> IsProximitySensorEnableChanged;
        public event Action<bool> CapsLockNotification;
        public event Action<bool> ScrollLockNotification;
        public event Action<bool> NumLockNotification;

        private void SetGlobal(string key, object value) => SetVolatileSetting(true, key, Convert.ToString(value));

        private void OnVolatileSettingsChanged(bool isGlobal, string key, string value)
        {
            if (_disposed)
            {
                return;
            }
            VolatileSettingsChanged?.Invoke(isGlobal, key, value);
            if (!isGlobal)
            {
                return;
            }
            switch (key)
            {
                case nameof(IsLockKeyNotificationsEnabled): IsLockKeyNotificationsEnabledChanged?.Invoke(ConvertSetting(value, true)); break;
                case nameof(IsBatteryNotificationsEnabled): IsBatteryNotificationsEnabledChanged?.Invoke(ConvertSetting(value, true)); break;
                case nameof(IsPresenceDetectionSensnorStateNotificationsEnabled): IsPresenceDetectionSensnorStateNotificationsEnabledChanged?.Invoke(ConvertSetting(value, false)); break;
                case nameof(IsMuteStatusNotificationsEnabled): IsMuteStatusNotificationsEnabledChanged?.Invoke(ConvertSetting(value, true)); break;
                case nameof(IsAnalyticsEnabled): IsAnalyticsEnabledChanged?.Invoke(ConvertSetting(value, true)); break;
                case nameof(IsQuickAccessMenuEnabled): IsQuickAccessMenuEnabledChanged?.Invoke(ConvertSetting(value, true)); break;
                case nameof(IsQuickAccessMenuOSDEnabled): IsQuickAccessMenuOSDEnabledChanged?.Invoke(ConvertSetting(value, true)); break;
                case nameof(IsZoomMeetingActive): IsZoomMeetingActiveChanged?.Invoke(ConvertSetting(value, false)); break;
                case nameof(IsTeamsMeetingActive): IsTeamsMeetingActiveChanged?.Invoke(ConvertSetting(value, false)); break;
                case nameof(IsZoomScreenShareActive): IsZoomScreenShareActiveChanged?.Invoke(ConvertSetting(value, false)); break;
                case nameof(ZoomMeetingType): ZoomMeetingTypeChanged?.Invoke(ConvertSetting(value, 0)); break;
                case nameof(IsCameraSensorCovered): IsCameraSensorCoveredChanged?.Invoke(ConvertSetting(value, false)); break;
                case nameof(SnoozeLength): SnoozeLengthChanged?.Invoke(ConvertSetting(value, 0)); break;
                case nameof(Snooze): SnoozeChanged?.Invoke(ConvertSetting(value, 0)); break;
                case nameof(IsWALLockCountdownStarted): IsWALLockCountdownStartedChanged?.Invoke(ConvertSetting(value, false)); break;
                case nameof(WALLockCountdown): WALLockCountdownChanged?.Invoke(ConvertSetting(value, 0)); break;
                case nameof(IsWakeonApproachEnable): IsWakeonApproachEnableChanged?.Invoke(ConvertSetting(value, false)); break;
                case nameof(IsWalkAwayLockEnable): IsWalkAwayLockEnableChanged?.Invoke(ConvertSetting(value, false)); break;
                case nameof(IsPrioritizeExternalWebcam): IsPrioritizeExternalWebcamChanged?.Invoke(ConvertSetting(value, false)); break;
                case nameof(WALTime): WALTimeChanged?.Invoke(ConvertSetting(value, 0)); break;
                case nameof(IsProximitySensorEnable): IsProximitySensorEnableChanged?.Invoke(ConvertSetting(value, false)); break;
                case nameof(CapsLockNotification): CapsLockNotification?.Invoke(ConvertSetting(value, false)); break;
                case nameof(ScrollLockNotification): ScrollLockNotification?.Invoke(ConvertSetting(value, false)); break;
                case nameof(NumLockNotification): NumLockNotification?.Invoke(ConvertSetting(value, false)); break;
            }
        }

        private void OnDevicePluginSettingsChanged(bool isGlobal, string pluginId, string key, string value)
        {
            if (!_disposed)
            {
                DevicePluginSettingsChanged?.Invoke(isGlobal, pluginId, key, value);
            }
        }

        private void OnImpersonatorSettingsChanged(string userSid, bool isInUserContext, bool isInLockContext)
        {
            if (!_disposed)
            {
                ImpersonatorSettingsChanged?.Invoke(userSid, isInUserContext, isInLockContext);
            }
        }

        private void OnSupportedResolutionsAdded(string deviceSymbolicLink, byte[] data)
        {
            if (!_disposed)
            {
                SupportedResolutionsAdded?.Invoke(deviceSymbolicLink, Util.DeserializeJson<SupportedResolutionsAttrib>(data));
            }
        }

        private void OnTelemetryEvent(string eventTag, string eventValue)
        {
            if (!_disposed)
            {
                TelemetryEvent?.Invoke(eventTag, eventValue);
            }
        }

        /// <summary>
        /// Settings travel as text or as the service's own value; "1" and "0" stand for true and
        /// false. A missing or unreadable value gives the default.
        /// </summary>
        internal static T ConvertSetting<T>(object value, T defaultValue)
        {
            if (value == null)
            {
                return defaultValue;
            }
            if (value is T typed)
            {
                return typed;
            }
            try
            {
                var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                string text = Convert.ToString(value);
                if (type == typeof(bool) && int.TryParse(text, out int number))
                {
                    return (T)(object)(number != 0);
                }
                if (type.IsEnum)
                {
                    return (T)Enum.Parse(type, text, true);
                }
                if (type == typeof(byte[]))
                {
                    return (T)(object)Convert.FromBase64String(text);
                }
                return (T)Convert.ChangeType(text, type);
            }
            catch (Exception ex) when (ex is FormatException or InvalidCastException or ArgumentException or OverflowException)
            {
                Logger.LogWarning($"Unreadable setting value : {value}");
                return defaultValue;
            }
        }

        public void Dispose()
        {
            _disposed = true;
        }
    }

    internal static class Util
    {
        private static readonly JsonSerializerOptions _options = new() { PropertyNameCaseInsensitive = true };

        /// <summary>
        /// Reads UTF-8 JSON as the service hands it over; empty data gives a new T.
        /// </summary>
        public static T DeserializeJson<T>(byte[] data) where T : class
        {
            if (data == null || data.Length == 0)
            {
                return (T)Activator.CreateInstance(typeof(T), true) ?? throw new InvalidOperationException(typeof(T).Name);
            }
            return JsonSerializer.Deserialize<T>(data, _options);
        }

        /// <summary>
        /// True when value names a member of TEnum.
        /// </summary>
        public static bool InterpretEnum<TEnum>(int value, out TEnum result) where TEnum : struct, Enum
        {
            result = (TEnum)Enum.ToObject(typeof(TEnum), value);
            return Enum.IsDefined(typeof(TEnum), result);
        }
    }

    internal static class Config
    {
        internal static class ClassGuid
        {
            public const string AssignedAction = "6D3E3C61-3B1F-4E43-9C1B-2E0C8B6B7A11";
        }
    }
}
