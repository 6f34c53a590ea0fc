/*
 * Keeps the device's cached state in step with changes reported from the device, and sends
 * requested changes back to it. Each On...Changed handler ignores the value if it is unchanged
 * and, for most of them, if the device has been disposed. Otherwise it logs the value, stores it
 * and raises the matching event. Battery level and charging state also feed GetBatteryStatus, so a
 * change to either can raise a second, derived BatteryStatusChanged event. The Set... methods
 * write to the COM object or to plugin settings and do not touch the cached fields themselves.
 */
using PelneVio.Common;
using PelneVio.Common.Enums;
using Microsoft.CSharp.RuntimeBinder;
using System.Runtime.InteropServices;

namespace JalraRix.DPeM.Broker
{
    internal partial class LogicalDevice : Device, ILogicalDevice3
    {
        /// <summary>
        /// The equality test reads the IsDPILevelSupported property while the write goes to
        /// _isDPILevelSupported, so the two must refer to the same state for the no-change check to
        /// hold. The _disposed guard stops events from being raised after disposal.
        /// </summary>
        private void OnIsDPILevelSupportedChanged(bool newValue)
        {
            if (_disposed || IsDPILevelSupported == newValue)
                return;

            Logger.LogInformation($"Updating to {nameof(newValue)} = {newValue}");
            _isDPILevelSupported = newValue;
            IsDPILevelSupportedChanged?.Invoke(this, newValue);
        }

        /// <summary>
        /// There is no equality check here, so every call made before disposal replaces the array
        /// and raises ReportRateValuesChanged, even when the contents are the same. The array
        /// reference is stored exactly as it was passed in.
        /// </summary>
        private void OnReportRateValuesChanged(string[] newReportRateValues)
        {
            if (_disposed)
                return;

            Logger.LogInformation($"Updating to newValue = {newReportRateValues}");
            _reportRateValues = newReportRateValues;
            ReportRateValuesChanged?.Invoke(this, newReportRateValues);
        }

        private void OnIsReportRateChangePendingChanged(bool newValue)
        {
            if (_disposed || IsReportRateChangePending == newValue)
                return;

            Logger.LogInformation($"Updating to {nameof(newValue)} = {newValue}");
            _isReportRateChangePending = newValue;
            IsReportRateChangePendingChanged?.Invoke(this, newValue);
        }

        /// <summary>
        /// The value is stored through the ReportRate property, and the event is raised with the
        /// value read back from that property rather than with the argument.
        /// </summary>
        private void OnReportRateChanged(int newReportRate)
        {
            if (_disposed || ReportRate == newReportRate)
                return;

            Logger.LogInformation($"Updating to {nameof(newReportRate)} = {newReportRate}");
            ReportRate = newReportRate;
            ReportRateChanged?.Invoke(this, ReportRate);
        }

        private void OnIsReportRateSupportedChanged(bool newValue)
        {
            if (_disposed || IsReportRateSupported == newValue)
                return;

            Logger.LogInformation($"Updating to {nameof(newValue)} = {newValue}");
            _isReportRateSupported = newValue;
            IsReportRateSupportedChanged?.Invoke(this, newValue);
        }

        private void OnIsDPIValueChangePendingChanged(bool newValue)
        {
            if (_disposed || IsDPIValueChangePending == newValue)
                return;

            Logger.LogInformation($"Updating to {nameof(newValue)} = {newValue}");
            _isDPIValueChangePending = newValue;
            IsDPIValueChangePendingChanged?.Invoke(this, newValue);
        }

        /// <summary>
        /// Works the same way as the other boolean handlers: it compares against the property,
        /// stores to the backing field, then raises the event.
        /// </summary>
        private void OnIsDPILevelChangePendingChanged(bool newValue)
        {
            if (_disposed || IsDPILevelChangePending == newValue)
            {
                return;
            }

            Logger.LogInformation($"Updating to {nameof(newValue)} = {newValue}");
            _isDPILevelChangePending = newValue;
            IsDPILevelChangePendingChanged?.Invoke(this, newValue);
        }

        /// <summary>
        /// Same pattern as the other handlers, applied to the instance number; an unchanged number
        /// neither logs an update nor raises an event.
        /// </summary>
        private void OnInstanceNumberChanged(int newInstanceNumber)
        {
            if (_disposed || InstanceNumber == newInstanceNumber)
            {
                return;
            }

            Logger.LogInformation($"Updating to newValue = {newInstanceNumber}");
            _instanceNumber = newInstanceNumber;
            InstanceNumberChanged?.Invoke(this, newInstanceNumber);
        }

        /// <summary>
        /// Unlike most handlers, this one has no _disposed guard. Index 1 updates only when the
        /// name differs, but indexes 2 and 3 store the name and raise the event even when it is
        /// unchanged. Any other index, such as 4, produces only the first log line and changes
        /// nothing.
        /// </summary>
        private void OnPairedHostNameChanged(int index, string newhostName)
        {
            Logger.LogInformation($"Parameters: PairedHostName{index} : {newhostName}");

            if (index == 1 && PairedHostName1 != newhostName)
            {
                Logger.LogInformation("Updating PairedHostName1 to newValue = " + newhostName);
                PairedHostName1 = newhostName;
                PairedHostNameChanged?.Invoke(this, index, newhostName);
            }
            else if (index == 2)
            {
                Logger.LogInformation("Updating PairedHostName2 to newValue = " + newhostName);
                PairedHostName2 = newhostName;
                PairedHostNameChanged?.Invoke(this, index, newhostName);
            }
            else if (index == 3)
            {
                Logger.LogInformation("Updating PairedHostName3 to newValue = " + newhostName);
                PairedHostName3 = newhostName;
                PairedHostNameChanged?.Invoke(this, index, newhostName);
            }
        }

        /// <summary>
        /// This handler and the DPI handlers below compare against their backing fields directly
        /// rather than through the public properties.
        /// </summary>
        private void OnIsDPIValueSupportedChanged(bool newValue)
        {
            if (_disposed || _isDPIValueSupported == newValue)
                return;

            Logger.LogInformation($"Updating to {nameof(newValue)} = {newValue}");
            _isDPIValueSupported = newValue;
            IsDPIValueSupportedChanged?.Invoke(this, newValue);
        }

        /// <summary>
        /// BatteryLevelChanged is raised before the status is recomputed, so its subscribers may
        /// still see the old BatteryStatus. The status combines the new level with the cached
        /// ChargingStatusAndState.
        /// </summary>
        private void OnBatteryLevelChanged(int newBatteryLevel)
        {
            if (_disposed || BatteryLevel == newBatteryLevel)
                return;

            Logger.LogInformation($"Updating to {nameof(newBatteryLevel)} = {newBatteryLevel}");
            BatteryLevel = newBatteryLevel;
            BatteryLevelChanged?.Invoke(this, newBatteryLevel);
            var newBatteryLevelStatus = GetBatteryStatus(BatteryLevel, ChargingStatusAndState);

            // BatteryStatusChanged is raised only when the derived status actually moves. For
            // example, going from level 45 to 50 stays Warning, so no status event is raised.
            if (newBatteryLevelStatus != BatteryStatus)
            {
                Logger.LogInformation($"Battery status changed from {BatteryStatus} to {newBatteryLevelStatus}");
                BatteryStatus = newBatteryLevelStatus;
                BatteryStatusChanged?.Invoke(this, BatteryStatus);
            }
        }

        /// <summary>
        /// Neither backlighting handler checks _disposed, so both still update and raise events
        /// after disposal.
        /// </summary>
        private void OnBackLightingControlsChanged(int newValue)
        {
            if (BackLightingControls != newValue)
            {
                Logger.LogInformation($"Updating to {nameof(newValue)} = {newValue}");
                BackLightingControls = newValue;
                BackLightingControlsChanged?.Invoke(this, newValue);
            }
        }

        private void OnBackLightingLevelChanged(int newValue)
        {
            if (BackLightingLevel != newValue)
            {
                Logger.LogInformation($"Updating to {nameof(newValue)} = {newValue}");
                BackLightingLevel = newValue;
                BackLightingLevelChanged?.Invoke(this, newValue);
            }
        }
        /// <summary>
        /// The five DPI handlers share this shape: they ignore the value when disposed or
        /// unchanged, otherwise they store it in the field and raise the event with the incoming
        /// value.
        /// </summary>
        private void OnDPILevelChanged(int dpiLevel)
        {
            if (_disposed || _dpiLevel == dpiLevel)
                return;

            Logger.LogInformation($"Updating to newValue = {dpiLevel}");
            _dpiLevel = dpiLevel;
            DpiLevelChanged?.Invoke(this, dpiLevel);
        }

        private void OnDPIValueChanged(int dPIVal)
        {
            if (_disposed || _dpiValue == dPIVal)
                return;

            Logger.LogInformation($"Updating to newValue = {dPIVal}");
            _dpiValue = dPIVal;
            DPIValueChanged?.Invoke(this, dPIVal);
        }

        private void OnDpiMinChanged(int dpiMin)
        {
            if (_disposed || _dpiMin == dpiMin)
                return;

            Logger.LogInformation($"Updating to newValue = {dpiMin}");
            _dpiMin = dpiMin;
            DpiMinChanged?.Invoke(this, dpiMin);
        }

        private void OnDpiMaxChanged(int dpiMax)
        {
            if (_disposed || _dpiMax == dpiMax)
                return;

            Logger.LogInformation($"Updating to newValue = {dpiMax}");
            _dpiMax = dpiMax;
            DpiMaxChanged?.Invoke(this, dpiMax);
        }

        private void OnDpiDeltaChanged(int dpiDelta)
        {
            if (_disposed || _dpiDelta == dpiDelta)
                return;

            Logger.LogInformation($"Updating to newValue = {dpiDelta}");
            _dpiDelta = dpiDelta;
            DpiDeltaChanged?.Invoke(this, dpiDelta);
        }

        /// <summary>
        /// The check reads the TouchScrollSensitivityLevel property, while the write goes to
        /// _touchScrollSensitivityLevel.
        /// </summary>
        private void OnTouchScrollSensitivityLevelChanged(int SensitivityLevel)
        {
            if (_disposed || TouchScrollSensitivityLevel == SensitivityLevel)
                return;

            Logger.LogInformation($"Updating to newValue = {SensitivityLevel}");
            _touchScrollSensitivityLevel = SensitivityLevel;
            TouchScrollSensitivityLevelChanged?.Invoke(this, SensitivityLevel);
        }

        /// <summary>
        /// This mirrors OnBatteryLevelChanged with the roles swapped: the new state is combined
        /// with the cached BatteryLevel. For example, with level 50 and a new state of 0x60, the
        /// status becomes Charging.
        /// </summary>
        private void OnChargingStatusAndStateChanged(int newChargingStatusAndState)
        {
            if (_disposed || ChargingStatusAndState == newChargingStatusAndState)
                return;

            Logger.LogInformation($"Updating to newValue = {newChargingStatusAndState}");
            ChargingStatusAndState = newChargingStatusAndState;
            ChargingStatusAndStateChanged?.Invoke(this, ChargingStatusAndState);
            var newBatteryLevelStatus = GetBatteryStatus(BatteryLevel, ChargingStatusAndState);

            if (newBatteryLevelStatus != BatteryStatus)
            {
                Logger.LogInformation($"Battery status changed from {BatteryStatus} to {newBatteryLevelStatus}");
                BatteryStatus = newBatteryLevelStatus;
                BatteryStatusChanged?.Invoke(this, BatteryStatus);
            }
        }

        /// <summary>
        /// The level is mapped by range: below 0 is Unknown, 0–9 is Bolt, 10–39 is Alert, 40–69 is
        /// Warning, and 70 or above is Full. The charging bits can then override that result. The
        /// method is virtual, so derived devices can replace the mapping, and both battery handlers
        /// go through it.
        /// </summary>
        protected virtual BatteryStatus GetBatteryStatus(int batteryLevel, int newChargingStatusAndState)
        {
            var batteryLevelStatus = batteryLevel < 0 ? BatteryStatus.BatteryStatus_Unknown :
                                    (batteryLevel >= 0 && batteryLevel <= 9 ? BatteryStatus.BatteryStatus_Bolt :
                                    (batteryLevel >= 10 && batteryLevel <= 39 ? BatteryStatus.BatteryStatus_Alert :
                                    (batteryLevel >= 40 && batteryLevel <= 69 ? BatteryStatus.BatteryStatus_Warning :
                                    BatteryStatus.BatteryStatus_Full)));

            // Both 0x20 and 0x40 must be set to give Charging. 0x20 on its own gives PluggedIn.
            // 0x40 on its own leaves the level-based status: state 0x40 at level 50 stays Warning,
            // while 0x61 at level 5 becomes Charging.
            batteryLevelStatus = (newChargingStatusAndState & 0x60) == 0x60 ? BatteryStatus.BatteryStatus_Charging :
                                    ((newChargingStatusAndState & 0x20) == 0x20 ? BatteryStatus.BatteryStatus_PluggedIn : batteryLevelStatus);

            return batteryLevelStatus;
        }

        /// <summary>
        /// The client's settings manager is cast to the concrete SettingsManager type, so any other
        /// implementation makes this throw InvalidCastException. Id is passed formatted with the
        /// "B" specifier, which gives the braced form for a Guid.
        /// </summary>
        public void LaunchUI()
        {
            Logger.LogInformation($"Launch UI invoked.");
            ((SettingsManager)_deviceManager.Client.SettingsManager).LaunchDeviceUi(Id.ToString("B"));
        }

        /// <summary>
        /// The check uses DpiValue, so asking for the current value makes no COM call. A successful
        /// write does not update _dpiValue here; only OnDPIValueChanged changes it.
        /// </summary>
        public void SetDPIValue(int newDPIValue)
        {
            Logger.LogDebug("Enter");

            if (DpiValue != newDPIValue)
            {
                Logger.LogInformation($"Setting DPI value to {newDPIValue}.");

                try
                {
                    _comObject.dpiValue = newDPIValue;
                }
                catch (COMException ex)
                {
                    Logger.LogError("COM call failed: " + ex.Message);
                    throw; // Re-throw the exception to be handled by the caller
                }
            }

            Logger.LogDebug("Exit");
        }

        /// <summary>
        /// Follows the same pattern as SetDPIValue, but writes dpiLevel. The cached _dpiLevel
        /// changes only through OnDPILevelChanged.
        /// </summary>
        public void SetDPILevel(int newDPILevel)
        {
            Logger.LogDebug("Enter");

            if (DpiLevel != newDPILevel)
            {
                Logger.LogInformation($"Setting DPI level to {newDPILevel}.");

                try
                {
                    _comObject.dpiLevel = newDPILevel;
                }
                catch (COMException ex)
                {
                    Logger.LogError("COM call failed: " + ex.Message);
                    throw; // Re-throw the exception to be handled by the caller
                }
            }

            Logger.LogDebug("Exit");
        }

        /// <summary>
        /// The no-change test uses the cached TouchScrollSensitivityLevel, so an out-of-date cache
        /// can suppress a real write or send a redundant one.
        /// </summary>
        public void SetTouchScrollSensitivityLevel(int newTouchScrollSensitivityLevel)
        {
            Logger.LogDebug("Enter");

            if (TouchScrollSensitivityLevel != newTouchScrollSensitivityLevel)
            {
                Logger.LogInformation($"Setting touch scroll sensitivity level to {newTouchScrollSensitivityLevel}.");

                try
                {
                    _comObject.touchScrollSensitivityLevel = newTouchScrollSensitivityLevel;
                }
                catch (COMException ex)
                {
                    Logger.LogError("COM call failed: " + ex.Message);
                    throw; // Re-throw the exception to be handled by the caller
                }
            }

            Logger.LogDebug("Exit");
        }

        /// <summary>
        /// Callers can only read these flags. The setters below write plugin settings instead of
        /// assigning these properties.
        /// </summary>
        public bool IsCollaborationKeyEnable { get; private set; }
        public bool IsCollaborationCameraEnable { get; private set; }
        public bool IsCollaborationScreenShareEnable { get; private set; }
        public bool IsCollaborationChatEnable { get; private set; }
        public bool IsCollaborationMicEnable { get; private set; }
        public bool IsCollaborationBlinkEffectEnable { get; private set; }
        public bool IsCollaborationDoubleTapEnable { get; private set; }
        public bool IsCopilotKeyPresent { get; private set; }

        /// <summary>
        /// Forwards the value to the settings manager under _pluginId without comparing or logging,
        /// so repeated calls write the same setting again. Note the setting key is "Collaboration",
        /// not the method's name.
        /// </summary>
        public void SetCollaborationKeyEnable(bool newValue)
        {
            _settingsManager.SetDevicePluginSetting(_pluginId, "Collaboration", newValue);
        }

        public void SetCollaborationCameraEnable(bool newValue)
        {
            _settingsManager.SetDevicePluginSetting(_pluginId, "Collaboration_Camera", newValue);
        }

        public void SetCollaborationScreenShareEnable(bool newValue)
        {
            _settingsManager.SetDevicePluginSetting(_pluginId, "Collaboration_ScreenShare", newValue);
        }

        public void SetCollaborationChatEnable(bool newValue)
        {
            _settingsManager.SetDevicePluginSetting(_pluginId, "Collaboration_Chat", newValue);
        }

        public void SetCollaborationMicEnable(bool newValue)
        {
            _settingsManager.SetDevicePluginSetting(_pluginId, "Collaboration_Mic", newValue);
        }

        /// <summary>
        /// The key here is "BlinkEffect", with no "Collaboration_" prefix, unlike the camera,
        /// screen-share, chat and mic keys above.
        /// </summary>
        public void SetCollaborationBlinkEffectEnable(bool newValue)
        {
            _settingsManager.SetDevicePluginSetting(_pluginId, "BlinkEffect", newValue);
        }

        /// <summary>
        /// The key here is "DoubleTap", again without the "Collaboration_" prefix.
        /// </summary>
        public void SetCollaborationDoubleTapEnable(bool newValue)
        {
            _settingsManager.SetDevicePluginSetting(_pluginId, "DoubleTap", newValue);
        }

        /// <summary>
        /// Each event is typed Action&lt;ILogicalDevice3, bool&gt; and passes the sending device
        /// with the new flag value.
        /// </summary>
        public event System.Action<ILogicalDevice3, bool> IsCollaborationKeyEnableChanged;
        public event System.Action<ILogicalDevice3, bool> IsCollaborationCameraEnableChanged;
        public event System.Action<ILogicalDevice3, bool> IsCollaborationScreenShareEnableChanged;
        public event System.Action<ILogicalDevice3, bool> IsCollaborationChatEnableChanged;
        public event System.Action<ILogicalDevice3, bool> IsCollaborationMicEnableChanged;
        public event System.Action<ILogicalDevice3, bool> IsCollaborationBlinkEffectEnableChanged;
        public event System.Action<ILogicalDevice3, bool> IsCollaborationDoubleTapEnableChanged;

        /// <summary>
        /// Logs the requested value on entry even when it matches the current one and no write
        /// follows. The cached BackLightingLevel changes only through OnBackLightingLevelChanged.
        /// </summary>
        public void SetBackLightingLevel(int newValue)
        {
            Logger.LogDebug($"Enter, {nameof(newValue)} = {newValue}");

            if (BackLightingLevel != newValue)
            {
                Logger.LogInformation($"Setting back lighting level to {newValue}.");

                try
                {
                    _comObject.backLightingLevel = newValue;
                }
                catch (COMException ex)
                {
                    Logger.LogError("COM call failed: " + ex.Message);
                    throw; // Re-throw the exception to be handled by the caller
                }
            }

            Logger.LogDebug("Exit");
        }

        /// <summary>
        /// Same flow as SetBackLightingLevel, writing backLightingControls and leaving
        /// BackLightingControls for OnBackLightingControlsChanged to update.
        /// </summary>
        public void SetBackLightingControls(int newValue)
        {
            Logger.LogDebug($"Enter, {nameof(newValue)} = {newValue}");

            if (BackLightingControls != newValue)
            {
                Logger.LogInformation($"Setting back lighting controls to {newValue}.");

                try
                {
                    _comObject.backLightingControls = newValue;
                }
                catch (COMException ex)
                {
                    Logger.LogError("COM call failed: " + ex.Message);
                    throw; // Re-throw the exception to be handled by the caller
                }
            }

            Logger.LogDebug("Exit");
        }

        /// <summary>
        /// Has no equality check and no logging. It relies on the same cast to SettingsManager as
        /// LaunchUI and throws if that cast fails.
        /// </summary>
        public void SetPrimaryMouseButton(MouseButton newMouseButton)
        {
            ((SettingsManager)_deviceManager.Client.SettingsManager).UpdateSwapButtonSetting(newMouseButton);
        }

        /// <summary>
        /// An equal rate skips the COM write. The cached ReportRate is updated later by
        /// OnReportRateChanged, not here.
        /// </summary>
        public void SetReportRate(int newValue)
        {
            Logger.LogDebug($"Enter, {nameof(newValue)} = {newValue}");

            if (ReportRate != newValue)
            {
                Logger.LogInformation($"Setting ReportRate to {newValue}.");

                try
                {
                    _comObject.reportRate = newValue;
                }
                catch (COMException ex)
                {
                    Logger.LogError("COM call failed: " + ex.Message);
                    throw; // Re-throw the exception to be handled by the caller
                }
            }

            Logger.LogDebug("Exit");
        }
    }
}
