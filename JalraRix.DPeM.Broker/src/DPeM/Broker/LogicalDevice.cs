/*
 * Holds the state of one logical device that belongs to a physical device: battery, DPI, touch
 * scroll sensitivity, backlighting, report rate and the primary mouse button, exposed through
 * ILogicalDevice3 with a change event for each value. In the code shown, only MousePrimaryButton
 * raises its event when its value changes. The other settable properties just store what they are
 * given, and the read-only ones expose private fields. OnUpdateMousePrimaryButton goes through the
 * property setter, so updates made that way also notify subscribers.
 */
using PelneVio.Common.Enums;
using System;

// ReSharper disable once CheckNamespace
namespace JalraRix.DPeM.Broker
{
    internal partial class LogicalDevice : Device, ILogicalDevice3
    {
        private SettingsManager _settingsManager;
        public event Action<ILogicalDevice, int> BatteryLevelChanged;
        public event Action<ILogicalDevice, int> ChargingStatusAndStateChanged;
        public event Action<ILogicalDevice, BatteryStatus> BatteryStatusChanged;

        public event Action<ILogicalDevice2, int> DpiLevelChanged;
        public event Action<ILogicalDevice3, int> DPIValueChanged;
        public event Action<ILogicalDevice3, bool> IsDPILevelSupportedChanged;
        public event Action<ILogicalDevice3, int> DpiMinChanged;
        public event Action<ILogicalDevice3, int> DpiMaxChanged;
        public event Action<ILogicalDevice3, int> DpiDeltaChanged;
        public event Action<ILogicalDevice3, int> TouchScrollSensitivityLevelChanged;
        public event Action<ILogicalDevice3, int> BackLightingControlsChanged;
        public event Action<ILogicalDevice3, int> BackLightingLevelChanged;
        public event Action<ILogicalDevice3, int, string> PairedHostNameChanged;
        public event Action<ILogicalDevice3, int> InstanceNumberChanged;
        public event Action<ILogicalDevice3, bool> IsDPIValueSupportedChanged;
        public event Action<ILogicalDevice3, bool> IsDPILevelChangePendingChanged;
        public event Action<ILogicalDevice3, bool> IsDPIValueChangePendingChanged;
        public event Action<ILogicalDevice3, bool> IsReportRateSupportedChanged;
        public event Action<ILogicalDevice3, int> ReportRateChanged;
        public event Action<ILogicalDevice3, bool> IsReportRateChangePendingChanged;
        public event Action<ILogicalDevice3, string[]> ReportRateValuesChanged;
        public event Action<ILogicalDevice3, PelneVio.Common.Enums.MouseButton> MousePrimaryButtonChanged;
        public MouseButton MousePrimaryButton
        {
            get => _mousePrimaryButton;
            set
            {
                // A change is detected by comparing the string forms of the old and new button,
                // not the enum values. The field is written and MousePrimaryButtonChanged fires
                // only when they differ, so assigning the same button twice raises the event once.
                if (_mousePrimaryButton.ToString() != value.ToString())
                {
                    _mousePrimaryButton = value;
                    MousePrimaryButtonChanged?.Invoke(this, value);
                }
            }
        }
        
        /// <summary>
        /// Applies a newly reported button through the MousePrimaryButton setter rather than the
        /// field, so subscribers are notified. When the enum values are equal the setter is not
        /// called at all.
        /// </summary>
        private void OnUpdateMousePrimaryButton(MouseButton value)
        {
            if (MousePrimaryButton != value)
            {
                MousePrimaryButton = value;
            }
        }

        /// <summary>
        /// Assigned only during construction because it is readonly, so a logical device keeps the
        /// same parent for its lifetime. It is exposed to callers only through the IPhysicalDevice
        /// interface.
        /// </summary>
        private readonly PhysicalDevice _parentPhysicalDevice;
        public IPhysicalDevice ParentPhysicalDevice => _parentPhysicalDevice;
        private int _dpiLevel;
        private int _dpiValue;
        private readonly bool _isIlluminationSupported;

        private int _touchScrollSensitivityLevel;

        /// <summary>
        /// Getter-only auto-properties like this one can be set only during construction, so the
        /// supported features are fixed for the life of the object.
        /// </summary>
        public bool IsBatteryLevelSupported { get; }
        public int BatteryLevel { get; private set; }
        
        public int ChargingStatusAndState { get; private set; }
        public BatteryStatus BatteryStatus { get; private set; }
        public bool IsCollabsKeysSupported { get; }
        public int TotalNumberOfPaiedHostName { get; }
        /// <summary>
        /// Plain storage: assigning DpiLevel raises neither DpiLevelChanged nor any other event.
        /// </summary>
        public int DpiLevel
        {
            get => _dpiLevel;
            set => _dpiLevel = value;
        }
        public int DpiValue
        {
            get => _dpiValue;
            set => _dpiValue = value;
        }
        /// <summary>
        /// Shares _dpiValue with DpiValue, so writing either property changes what both return. For
        /// example, setting DpiLevelValue to 800 makes DpiValue read 800, while DpiLevel stays
        /// unchanged.
        /// </summary>
        public int DpiLevelValue
        {
            get => _dpiValue;
            set => _dpiValue = value;
        }

        private bool _isDPIValueSupported;
        private bool _isDPILevelSupported;
        private int _dpiMin;
        private int _dpiMax;
        private int _dpiDelta;
        private int _instanceNumber;
        private bool _isDPILevelChangePending;
        private bool _isDPIValueChangePending;
        private bool _isReportRateChangePending;
        private bool _isReportRateSupported;
        /// <summary>
        /// Backing field for MousePrimaryButton, which starts at the enum's default value until
        /// something assigns it.
        /// </summary>
        private PelneVio.Common.Enums.MouseButton _mousePrimaryButton;


        /// <summary>
        /// These expression-bodied properties give read-only access to the private fields declared
        /// above, so only code inside the class can change them.
        /// </summary>
        public bool IsDPILevelSupported => _isDPILevelSupported;
        public bool IsIlluminationSupported => _isIlluminationSupported;
        public int BackLightingControls { get; set; }
        public int BackLightingLevel { get; set; }
        public int InstanceNumber => _instanceNumber;
        public int InstanceId { get; } 
        public bool IsDPIValueSupported => _isDPIValueSupported;
        public bool IsDPILevelChangePending => _isDPILevelChangePending;
        public bool IsDPIValueChangePending => _isDPIValueChangePending;
        public int DpiMin => _dpiMin;
        public int DpiMax => _dpiMax;
        public int DpiDelta => _dpiDelta;

        public bool IsTouchScrollSensitivitySupported { get; }

        public int TouchScrollSensitivityLevel
        {
            get => _touchScrollSensitivityLevel;
            set => _touchScrollSensitivityLevel = value;
        }

        public bool IsReportRateSupported => _isReportRateSupported;
        public int ReportRate { get; set; }
        public string[] ReportRateValues => _reportRateValues;
        public bool IsReportRateChangePending { get; }
        public int ColorCode { get; }
    }
}
