namespace JalraRix.DPeM.Broker.COM
{
    internal interface ILogicalDeviceWebcam
    {
        string DeviceSymbolicLink { get; }
        string ParentDevInstanceId { get; }
        bool IsESISupported { get; }
        string[] FOVValues { get; }
        int SupportedFeatures { get; }
        int CurrentFeatures { get; }
        bool IsMicEnumerationSupported { get; }
        bool IsMicEnumerationOn { get; }
        bool IsWindowsHelloSupported { get; }
        bool HasWindowsHelloPowerConstraint { get; }
        string SerialNumber { get; }
        bool IsPropertyFOVSupported { get; }
        bool IsPropertyAutoFramingSupported { get; }
        bool IsPropertyAutoFramingTransitionSupported { get; }
        bool IsPropertyAutoFramingSensitivitySupported { get; }
        bool IsPropertyAutoFramingSizeSupported { get; }
        bool IsPropertyZoomSupported { get; }
        bool IsPropertyFocusSupported { get; }
        bool IsPropertyPrioritySupported { get; }
        bool IsPropertyHDRSupported { get; }
        bool IsPropertyWhiteBalanceSupported { get; }
        bool IsPropertyBrightnessSupported { get; }
        bool IsPropertySharpnessSupported { get; }
        bool IsPropertyContrastSupported { get; }
        bool IsPropertySaturationSupported { get; }
        bool IsPropertyAntiFlickerSupported { get; }
        bool IsPropertyTiltSupported { get; }
        bool IsPropertyPanSupported { get; }
        bool IsPropertyBgBlurSupported { get; }
        int ZoomMin { get; }
        int ZoomMax { get; }
        int ZoomSteppingDelta { get; }
        int FocusMin { get; }
        int FocusMax { get; }
        int FocusSteppingDelta { get; }
        int WhiteBalanceMin { get; }
        int WhiteBalanceMax { get; }
        int WhiteBalanceSteppingDelta { get; }
        int BrightnessMin { get; }
        int BrightnessMax { get; }
        int BrightnessSteppingDelta { get; }
        int SharpnessMin { get; }
        int SharpnessMax { get; }
        int SharpnessSteppingDelta { get; }
        int ContrastMin { get; }
        int ContrastMax { get; }
        int ContrastSteppingDelta { get; }
        int SaturationMin { get; }
        int SaturationMax { get; }
        int SaturationSteppingDelta { get; }
        int TiltMin { get; }
        int TiltMax { get; }
        int TiltSteppingDelta { get; }
        int PanMin { get; }
        int PanMax { get; }
        int PanSteppingDelta { get; }
        int Priority { get; }
        bool IsFocusOn { get; }
        int Focus { get; }
        int Pan { get; }
        int Tilt { get; }
        int Zoom { get; }
        int Brightness { get; }
        int Contrast { get; }
        int AntiFlicker { get; }
        int Saturation { get; }
        int Sharpness { get; }
        bool IsAutoWhiteBalanceOn { get; }
        int AutoWhiteBalance { get; }
        bool IsAutoFramingOn { get; }
        int AutoFramingSensitivity { get; }
        int AutoFramingFrameSize { get; }
        bool IsAutoFramingTransitionOn { get; }
        int FieldOfView { get; }
        bool IsHDROn { get; }
        int BgBlur { get; }
        bool IsBgBlurOn { get; }
        event Action<bool> IsMicEnumerationOnChanged;
        event Action<string> SerialNumberChanged;
        event Action<int> PriorityChanged;
        event Action<bool> IsFocusOnChanged;
        event Action<int> FocusChanged;
        event Action<int> PanChanged;
        event Action<int> TiltChanged;
        event Action<int> ZoomChanged;
        event Action<int> BrightnessChanged;
        event Action<int> ContrastChanged;
        event Action<int> AntiFlickerChanged;
        event Action<int> SaturationChanged;
        event Action<int> SharpnessChanged;
        event Action<bool> IsAutoWhiteBalanceOnChanged;
        event Action<int> AutoWhiteBalanceChanged;
        event Action<bool> IsAutoFramingOnChanged;
        event Action<int> AutoFramingSensitivityChanged;
        event Action<int> AutoFramingFrameSizeChanged;
        event Action<bool> IsAutoFramingTransitionOnChanged;
        event Action<int> FieldOfViewChanged;
        event Action<bool> IsHDROnChanged;
        event Action<bool, int> BgBlurChanged;
        void SetIsMicEnumerationOn(bool value);
        void SetBgBlur(int value);
        void SetIsBgBlurOn(bool value);
    }

    /// <summary>
    /// Late-bound adapter over a COM webcam object: each member forwards to the camelCase member of
    /// the same name, resolved at run time.
    /// </summary>
    internal class LogicalDeviceWebcam : ILogicalDeviceWebcam
    {
        private readonly dynamic _comObject;

        public LogicalDeviceWebcam(dynamic comObject)
        {
            _comObject = comObject;
        }

        public string DeviceSymbolicLink => _comObject.deviceSymbolicLink;
        public string ParentDevInstanceId => _comObject.parentDevInstanceId;
        public bool IsESISupported => _comObject.isESISupported;
        public string[] FOVValues => _comObject.fOVValues;
        public int SupportedFeatures => _comObject.supportedFeatures;
        public int CurrentFeatures => _comObject.currentFeatures;
        public bool IsMicEnumerationSupported => _comObject.isMicEnumerationSupported;
        public bool IsMicEnumerationOn => _comObject.isMicEnumerationOn;
        public bool IsWindowsHelloSupported => _comObject.isWindowsHelloSupported;
        public bool HasWindowsHelloPowerConstraint => _comObject.hasWindowsHelloPowerConstraint;
        public string SerialNumber => _comObject.serialNumber;
        public bool IsPropertyFOVSupported => _comObject.isPropertyFOVSupported;
        public bool IsPropertyAutoFramingSupported => _comObject.isPropertyAutoFramingSupported;
        public bool IsPropertyAutoFramingTransitionSupported => _comObject.isPropertyAutoFramingTransitionSupported;
        public bool IsPropertyAutoFramingSensitivitySupported => _comObject.isPropertyAutoFramingSensitivitySupported;
        public bool IsPropertyAutoFramingSizeSupported => _comObject.isPropertyAutoFramingSizeSupported;
        public bool IsPropertyZoomSupported => _comObject.isPropertyZoomSupported;
        public bool IsPropertyFocusSupported => _comObject.isPropertyFocusSupported;
        public bool IsPropertyPrioritySupported => _comObject.isPropertyPrioritySupported;
        public bool IsPropertyHDRSupported => _comObject.isPropertyHDRSupported;
        public bool IsPropertyWhiteBalanceSupported => _comObject.isPropertyWhiteBalanceSupported;
        public bool IsPropertyBrightnessSupported => _comObject.isPropertyBrightnessSupported;
        public bool IsPropertySharpnessSupported => _comObject.isPropertySharpnessSupported;
        public bool IsPropertyContrastSupported => _comObject.isPropertyContrastSupported;
        public bool IsPropertySaturationSupported => _comObject.isPropertySaturationSupported;
        public bool IsPropertyAntiFlickerSupported => _comObject.isPropertyAntiFlickerSupported;
        public bool IsPropertyTiltSupported => _comObject.isPropertyTiltSupported;
        public bool IsPropertyPanSupported => _comObject.isPropertyPanSupported;
        public bool IsPropertyBgBlurSupported => _comObject.isPropertyBgBlurSupported;
        public int ZoomMin => _comObject.zoomMin;
        public int ZoomMax => _comObject.zoomMax;
        public int ZoomSteppingDelta => _comObject.zoomSteppingDelta;
        public int FocusMin => _comObject.focusMin;
        public int FocusMax => _comObject.focusMax;
        public int FocusSteppingDelta => _comObject.focusSteppingDelta;
        public int WhiteBalanceMin => _comObject.whiteBalanceMin;
        public int WhiteBalanceMax => _comObject.whiteBalanceMax;
        public int WhiteBalanceSteppingDelta => _comObject.whiteBalanceSteppingDelta;
        public int BrightnessMin => _comObject.brightnessMin;
        public int BrightnessMax => _comObject.brightnessMax;
        public int BrightnessSteppingDelta => _comObject.brightnessSteppingDelta;
        public int SharpnessMin => _comObject.sharpnessMin;
        public int SharpnessMax => _comObject.sharpnessMax;
        public int SharpnessSteppingDelta => _comObject.sharpnessSteppingDelta;
        public int ContrastMin => _comObject.contrastMin;
        public int ContrastMax => _comObject.contrastMax;
        public int ContrastSteppingDelta => _comObject.contrastSteppingDelta;
        public int SaturationMin => _comObject.saturationMin;
        public int SaturationMax => _comObject.saturationMax;
        public int SaturationSteppingDelta => _comObject.saturationSteppingDelta;
        public int TiltMin => _comObject.tiltMin;
        public int TiltMax => _comObject.tiltMax;
        public int TiltSteppingDelta => _comObject.tiltSteppingDelta;
        public int PanMin => _comObject.panMin;
        public int PanMax => _comObject.panMax;
        public int PanSteppingDelta => _comObject.panSteppingDelta;
        public int Priority => _comObject.priority;
        public bool IsFocusOn => _comObject.isFocusOn;
        public int Focus => _comObject.focus;
        public int Pan => _comObject.pan;
        public int Tilt => _comObject.tilt;
        public int Zoom => _comObject.zoom;
        public int Brightness => _comObject.brightness;
        public int Contrast => _comObject.contrast;
        public int AntiFlicker => _comObject.antiFlicker;
        public int Saturation => _comObject.saturation;
        public int Sharpness => _comObject.sharpness;
        public bool IsAutoWhiteBalanceOn => _comObject.isAutoWhiteBalanceOn;
        public int AutoWhiteBalance => _comObject.autoWhiteBalance;
        public bool IsAutoFramingOn => _comObject.isAutoFramingOn;
        public int AutoFramingSensitivity => _comObject.autoFramingSensitivity;
        public int AutoFramingFrameSize => _comObject.autoFramingFrameSize;
        public bool IsAutoFramingTransitionOn => _comObject.isAutoFramingTransitionOn;
        public int FieldOfView => _comObject.fieldOfView;
        public bool IsHDROn => _comObject.isHDROn;
        public int BgBlur => _comObject.bgBlur;
        public bool IsBgBlurOn => _comObject.isBgBlurOn;
        public event Action<bool> IsMicEnumerationOnChanged
        {
            add => _comObject.isMicEnumerationOnChanged += value;
            remove => _comObject.isMicEnumerationOnChanged -= value;
        }
        public event Action<string> SerialNumberChanged
        {
            add => _comObject.serialNumberChanged += value;
            remove => _comObject.serialNumberChanged -= value;
        }
        public event Action<int> PriorityChanged
        {
            add => _comObject.priorityChanged += value;
            remove => _comObject.priorityChanged -= value;
        }
        public event Action<bool> IsFocusOnChanged
        {
            add => _comObject.isFocusOnChanged += value;
            remove => _comObject.isFocusOnChanged -= value;
        }
        public event Action<int> FocusChanged
        {
            add => _comObject.focusChanged += value;
            remove => _comObject.focusChanged -= value;
        }
        public event Action<int> PanChanged
        {
            add => _comObject.panChanged += value;
            remove => _comObject.panChanged -= value;
        }
        public event Action<int> TiltChanged
        {
            add => _comObject.tiltChanged += value;
            remove => _comObject.tiltChanged -= value;
        }
        public event Action<int> ZoomChanged
        {
            add => _comObject.zoomChanged += value;
            remove => _comObject.zoomChanged -= value;
        }
        public event Action<int> BrightnessChanged
        {
            add => _comObject.brightnessChanged += value;
            remove => _comObject.brightnessChanged -= value;
        }
        public event Action<int> ContrastChanged
        {
            add => _comObject.contrastChanged += value;
            remove => _comObject.contrastChanged -= value;
        }
        public event Action<int> AntiFlickerChanged
        {
            add => _comObject.antiFlickerChanged += value;
            remove => _comObject.antiFlickerChanged -= value;
        }
        public event Action<int> SaturationChanged
        {
            add => _comObject.saturationChanged += value;
            remove => _comObject.saturationChanged -= value;
        }
        public event Action<int> SharpnessChanged
        {
            add => _comObject.sharpnessChanged += value;
            remove => _comObject.sharpnessChanged -= value;
        }
        public event Action<bool> IsAutoWhiteBalanceOnChanged
        {
            add => _comObject.isAutoWhiteBalanceOnChanged += value;
            remove => _comObject.isAutoWhiteBalanceOnChanged -= value;
        }
        public event Action<int> AutoWhiteBalanceChanged
        {
            add => _comObject.autoWhiteBalanceChanged += value;
            remove => _comObject.autoWhiteBalanceChanged -= value;
        }
        public event Action<bool> IsAutoFramingOnChanged
        {
            add => _comObject.isAutoFramingOnChanged += value;
            remove => _comObject.isAutoFramingOnChanged -= value;
        }
        public event Action<int> AutoFramingSensitivityChanged
        {
            add => _comObject.autoFramingSensitivityChanged += value;
            remove => _comObject.autoFramingSensitivityChanged -= value;
        }
        public event Action<int> AutoFramingFrameSizeChanged
        {
            add => _comObject.autoFramingFrameSizeChanged += value;
            remove => _comObject.autoFramingFrameSizeChanged -= value;
        }
        public event Action<bool> IsAutoFramingTransitionOnChanged
        {
            add => _comObject.isAutoFramingTransitionOnChanged += value;
            remove => _comObject.isAutoFramingTransitionOnChanged -= value;
        }
        public event Action<int> FieldOfViewChanged
        {
            add => _comObject.fieldOfViewChanged += value;
            remove => _comObject.fieldOfViewChanged -= value;
        }
        public event Action<bool> IsHDROnChanged
        {
            add => _comObject.isHDROnChanged += value;
            remove => _comObject.isHDROnChanged -= value;
        }
        public event Action<bool, int> BgBlurChanged
        {
            add => _comObject.bgBlurChanged += value;
            remove => _comObject.bgBlurChanged -= value;
        }
        public void SetIsMicEnumerationOn(bool value) { _comObject.isMicEnumerationOn = value; }
        public void SetBgBlur(int value) { _comObject.bgBlur = value; }
        public void SetIsBgBlurOn(bool value) { _comObject.isBgBlurOn = value; }
    }
}
