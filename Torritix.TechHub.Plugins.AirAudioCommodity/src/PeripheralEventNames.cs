namespace Torritix.TechHub.Plugins
{
    /// <summary>
    /// Names of the earbuds commodity's events, as clients subscribe to them.
    /// </summary>
    public static class PeripheralEventNames
    {
        public const string AncGainChanged = nameof(AncGainChanged);
        public const string AncModeChanged = nameof(AncModeChanged);
        public const string AutoPowerOffIntervalChanged = nameof(AutoPowerOffIntervalChanged);
        public const string BandsGainChanged = nameof(BandsGainChanged);
        public const string BatteryLevelCaseChanged = nameof(BatteryLevelCaseChanged);
        public const string BatteryLevelChanged = nameof(BatteryLevelChanged);
        public const string BatteryLevelLeftChanged = nameof(BatteryLevelLeftChanged);
        public const string BatteryLevelRightChanged = nameof(BatteryLevelRightChanged);
        public const string BatteryStatusCaseChanged = nameof(BatteryStatusCaseChanged);
        public const string BatteryStatusChanged = nameof(BatteryStatusChanged);
        public const string BatteryStatusLeftChanged = nameof(BatteryStatusLeftChanged);
        public const string BatteryStatusRightChanged = nameof(BatteryStatusRightChanged);
        public const string BoomMicChanged = nameof(BoomMicChanged);
        public const string Connected = nameof(Connected);
        public const string Disconnected = nameof(Disconnected);
        public const string FirmwareVersionChanged = nameof(FirmwareVersionChanged);
        public const string GestureControlAssignedActionChanged = nameof(GestureControlAssignedActionChanged);
        public const string IsAutoPowerOffEnabledChanged = nameof(IsAutoPowerOffEnabledChanged);
        public const string IsBoomMicSupportedChanged = nameof(IsBoomMicSupportedChanged);
        public const string IsWearDetectionAnswerCallsEnabledChanged = nameof(IsWearDetectionAnswerCallsEnabledChanged);
        public const string IsWearDetectionMuteMicEnabledChanged = nameof(IsWearDetectionMuteMicEnabledChanged);
        public const string IsWearDetectionPauseMusicEnabledChanged = nameof(IsWearDetectionPauseMusicEnabledChanged);
        public const string MuteStatusChanged = nameof(MuteStatusChanged);
        public const string PairedHostNameChanged = nameof(PairedHostNameChanged);
        public const string PeripheralServiceStatusChanged = nameof(PeripheralServiceStatusChanged);
        public const string SerialNumberCaseChanged = nameof(SerialNumberCaseChanged);
        public const string SerialNumberChanged = nameof(SerialNumberChanged);
        public const string SidetoneLevelChanged = nameof(SidetoneLevelChanged);
        public const string WearDetectionChanged = nameof(WearDetectionChanged);
        public const string WearDetectionQuickPauseChanged = nameof(WearDetectionQuickPauseChanged);
        public const string WearDetectionSensitivityChanged = nameof(WearDetectionSensitivityChanged);
    }
}
