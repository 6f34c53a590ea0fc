/*
 * Wraps a COM device object as a broker-side logical device and copies its initial state into this
 * object's properties and fields. The constructor attaches handlers to the COM object's change
 * events, then reads its current values, then reads per-plugin settings from the client's settings
 * manager, and finally derives the battery status from the values read. A COMException raised in
 * the middle of this is logged and rethrown, so the constructor fails. Dispose removes the
 * settings-manager subscription that the constructor added.
 */
using System;
using System.Runtime.InteropServices;
using PelneVio.Common;

namespace JalraRix.DPeM.Broker
{
    partial class LogicalDevice : Device, ILogicalDevice3
    {
        /// <summary>
        /// Given an empty value here so it is never null; the constructor overwrites it from the
        /// COM object, which is allowed because readonly fields can be assigned in a constructor.
        /// </summary>
        readonly string _pluginId = "";
        readonly string _modelNumber = "";
        /// <summary>
        /// Unlike the two fields above, this one is not readonly, so it can be reassigned after
        /// construction.
        /// </summary>
        string[] _reportRateValues = { };

        /// <summary>
        /// Gets the thumbnail data.
        /// </summary>
        /// <value>The thumbnail data.</value>
        public byte[] ThumbnailImageRawData { get; } = { };

        /// <summary>
        /// Gets the paired host names.
        /// </summary>
        /// <value>The paired host names.</value>
        public string[] PairedHostNames { get; set; } = { };

        /// <summary>
        /// Gets the paired host name 1.
        /// </summary>
        /// <value>The name of the paired host1.</value>
        public string PairedHostName1 { get; private set; } = "" ;

        /// <summary>
        /// Gets the paired host name 2.
        /// </summary>
        /// <value>The name of the paired host2.</value>
        public string PairedHostName2 { get; private set; } = "";

        /// <summary>
        /// Gets the paired host name3.
        /// </summary>
        /// <value>The name of the paired host3.</value>
        public string PairedHostName3 { get; private set; } = "";

        /// <summary>
        /// Gets the supported DPI levels.
        /// </summary>
        /// <value>The DPI level values.</value>
        public string[] DpiLevelValues { get; } = { };

        /// <summary>
        /// Initializes a new instance of the <see cref="LogicalDevice"/> class.
        /// </summary>
        /// <param name="deviceManager">The device manager.</param>
        /// <param name="physicalDevice">The parent physical device.</param>
        /// <param name="comObject">The com object.</param>
        public LogicalDevice(DeviceManager deviceManager, PhysicalDevice physicalDevice, object comObject)
            : base(deviceManager, comObject)
        {
            Logger.LogDebug("Enter");
            
            _parentPhysicalDevice = physicalDevice;
            // The cast requires the client's settings manager to be the concrete SettingsManager
            // type; any other implementation makes the constructor throw InvalidCastException
            // before any handler is attached.
            _settingsManager = (SettingsManager)_deviceManager.Client.SettingsManager;

            // Handlers are attached before the initial values are read, so a change the COM object
            // raises while the constructor runs already reaches this object.
            try
            {
                _comObject.batteryLevelChanged += new Action<int>(this.OnBatteryLevelChanged);

                _comObject.dpiLevelChanged += new Action<int>(this.OnDPILevelChanged);

                _comObject.dpiValueChanged += new Action<int>(this.OnDPIValueChanged);

                _comObject.dpiMinChanged += new Action<int>(this.OnDpiMinChanged);

                _comObject.dpiMaxChanged += new Action<int>(this.OnDpiMaxChanged);

                _comObject.dpiDeltaChanged += new Action<int>(this.OnDpiDeltaChanged);

                _comObject.chargingStatusAndStateChanged += new Action<int>(this.OnChargingStatusAndStateChanged);

                _comObject.backLightingControlsChanged += new Action<int>(this.OnBackLightingControlsChanged);

                _comObject.backLightingLevelChanged += new Action<int>(this.OnBackLightingLevelChanged);

                _comObject.touchScrollSensitivityLevelChanged += new Action<int>(this.OnTouchScrollSensitivityLevelChanged);

                _comObject.isDPILevelSupportedChanged += new Action<bool>(this.OnIsDPILevelSupportedChanged);

                _comObject.pairedHostNameChanged += new Action<int, string>(this.OnPairedHostNameChanged);

                _comObject.instanceNumberChanged += new Action<int>(this.OnInstanceNumberChanged);

                _comObject.isDPIValueSupportedChanged += new Action<bool>(this.OnIsDPIValueSupportedChanged);

                _comObject.isDPILevelChangePendingChanged += new Action<bool>(this.OnIsDPILevelChangePendingChanged);

                _comObject.isDPIValueChangePendingChanged += new Action<bool>(this.OnIsDPIValueChangePendingChanged);

                _comObject.isReportRateSupportedChanged += new Action<bool>(this.OnIsReportRateSupportedChanged);

                _comObject.reportRateChanged += new Action<int>(this.OnReportRateChanged);

                _comObject.isReportRateChangePendingChanged += new Action<bool>(this.OnIsReportRateChangePendingChanged);

                _comObject.reportRateValuesChanged += new Action<string[]>(this.OnReportRateValuesChanged);

                IsBatteryLevelSupported = _comObject.isBatteryLevelSupported;
                IsCollabsKeysSupported = _comObject.isCollabsKeysSupported;

                TotalNumberOfPaiedHostName = _comObject.totalNumberOfPaiedHostName;

                // Host slots are filled by count. With a count of 0, all three names stay empty.
                // With 1, only name 2 gets host 2. With 2, name 2 gets host 2 and name 3 gets host
                // 3.
                if (TotalNumberOfPaiedHostName >= 1)
                {
                    PairedHostName2 = _comObject.getPairedHostName(2);
                }

                if (TotalNumberOfPaiedHostName >= 2)
                {
                    PairedHostName3 = _comObject.getPairedHostName(3);
                }

                // With a count of 3 or more, the names already read shift down one slot and host 4
                // fills the last one: name 1 becomes host 2, name 2 becomes host 3, and name 3
                // becomes host 4. Host 1 is never requested.
                if (TotalNumberOfPaiedHostName >= 3)
                {
                    PairedHostName1 = PairedHostName2;
                    PairedHostName2 = PairedHostName3;

                    PairedHostName3 = _comObject.getPairedHostName(4);
                }

                // From this point the constructor takes a snapshot of the COM object's current
                // values. Later changes arrive only through the handlers attached above.
                BatteryLevel = _comObject.batteryLevel;
                // _pluginId must be set here, before the settings lookups further down that use it
                // as their key.
                _pluginId = _comObject.pluginId();
                _modelNumber = _comObject.modelNumber;
                ThumbnailImageRawData = _comObject.thumbnailImageRawData;

                this._isIlluminationSupported = _comObject.isIlluminationSupported;
                BackLightingControls = _comObject.backLightingControls;
                BackLightingLevel = _comObject.backLightingLevel;

                _dpiLevel = _comObject.dpiLevel;
                _dpiValue = _comObject.dpiValue;
                DpiLevelValue = _comObject.dpiValue;

                ChargingStatusAndState = _comObject.chargingStatusAndState;

                this._isDPILevelSupported = _comObject.isDPILevelSupported;

                this._instanceNumber = _comObject.instanceNumber;
                InstanceId = _comObject.instanceId;

                this._isDPIValueSupported = _comObject.isDPIValueSupported;

                DpiLevelValues = _comObject.dpiLevelValues;

                this._isDPILevelChangePending = _comObject.isDPILevelChangePending;
                this._isDPIValueChangePending = _comObject.isDPIValueChangePending;
                IsTouchScrollSensitivitySupported = _comObject.isTouchScrollSensitivitySupported;
                _touchScrollSensitivityLevel = _comObject.touchScrollSensitivityLevel;
                this._isReportRateSupported = _comObject.isReportRateSupported;
                ReportRate = _comObject.reportRate;
                _reportRateValues = _comObject.reportRateValues;
                IsReportRateChangePending = _comObject.isReportRateChangePending;
                ColorCode = _comObject.colorCode;
                _dpiMin = _comObject.dpiMin;
                _dpiMax = _comObject.dpiMax;
                _dpiDelta = _comObject.dpiDelta;

                // The primary mouse button comes from the client settings' swap-button setting
                // rather than from the COM object.
                _mousePrimaryButton = ((SettingsManager)_deviceManager.Client.SettingsManager).GetSwapButtonSetting();

                // Subscribed before the collaboration values are read, so a settings change made
                // during the reads is not missed. Dispose removes this subscription.
                _settingsManager.DevicePluginSettingsChanged += OnDevicePluginSettingsChanged;
                // The third argument is true for every key except DoubleTap. For DoubleTap it is
                // true unless the model number read above equals "KB525C", in which case it is
                // false.
                IsCollaborationKeyEnable = _settingsManager.GetDevicePluginSetting(_pluginId, "Collaboration", true);
                IsCollaborationCameraEnable = _settingsManager.GetDevicePluginSetting(_pluginId, "Collaboration_Camera", true);
                IsCollaborationScreenShareEnable = _settingsManager.GetDevicePluginSetting(_pluginId, "Collaboration_ScreenShare", true);
                IsCollaborationChatEnable = _settingsManager.GetDevicePluginSetting(_pluginId, "Collaboration_Chat", true);
                IsCollaborationMicEnable = _settingsManager.GetDevicePluginSetting(_pluginId, "Collaboration_Mic", true);
                IsCollaborationBlinkEffectEnable = _settingsManager.GetDevicePluginSetting(_pluginId, "BlinkEffect", true);
                IsCollaborationDoubleTapEnable = _settingsManager.GetDevicePluginSetting(_pluginId, "DoubleTap", _modelNumber != "KB525C");
                IsCopilotKeyPresent = _comObject.isCopilotKeyPresent;
            }
            catch(COMException comException)
            {
                // Only COMException is handled, and it is logged and rethrown. Any other exception
                // type propagates without this log entry.
                Logger.LogError($"COM call failed: {comException.Message}");
                throw;
            }

            // Runs only when every read above succeeded. It combines the battery level and the
            // charging status that were read from the COM object.
            BatteryStatus = GetBatteryStatus(BatteryLevel, ChargingStatusAndState);

            Logger.LogDebug("Exit");
        }

        /// <summary>
        /// Detaches the handler attached to the settings manager, which outlives a removed device,
        /// so it no longer reaches this object.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The handler is removed only when disposing is true. A finalizer-driven call with
            // false leaves the subscription in place and goes straight to the base class.
            if (disposing)
            {
                _settingsManager.DevicePluginSettingsChanged -= OnDevicePluginSettingsChanged;
            }
            base.Dispose(disposing);
        }
    }
}
