/*
 * Mirrors a pen's configurable settings as cached fields and keeps them in step with a settings
 * manager through string-keyed volatile settings. The constructor reads the Bluetooth LE flag from
 * the COM object, seeds the tip, tilt, eraser, side switch, menu and launchable app values from
 * stored settings, derives the two hover-click flags from the side switch JSON, and only then
 * subscribes OnVolatileSettingsChanged; Dispose removes that subscription. Incoming keys prefixed
 * "HelperWacomISD" update the cache and raise PenSettingChanged with the property name, or raise
 * one of the key capture events. Property setters never write the cache: they send a matching
 * "AppWacomISD" key, so a getter returns the new value only after the corresponding Helper key
 * reaches the handler. GetBatteryStatus maps a battery level and a status bit field to a
 * BatteryStatus.
 */
using System;
using System.Text;
using System.Text.Json;
using PelneVio.Common;
using PelneVio.Common.Enums;

namespace JalraRix.DPeM.Broker
{
    /// <summary>
    /// Logical device representing a pen.
    /// </summary>
    internal class LogicalDevicePen : LogicalDevice, ILogicalDevicePen
    {
        /// <summary>
        /// Read once from the COM object in the constructor and readonly afterwards, so a later
        /// change on the device is not reflected here.
        /// </summary>
        private readonly bool _isBLE;
        /// <summary>
        /// Cached tip sensitivity, replaced only by OnVolatileSettingsChanged; the TipSensitivity
        /// setter compares against it but never assigns it.
        /// </summary>
        private int _tipSensitivity = 0;
        /// <summary>
        /// Raw bytes of the allowed tip values, seeded from the stored setting and later replaced
        /// by the UTF-8 bytes of the incoming string.
        /// </summary>
        private byte[] _tipSensitivityValues = Array.Empty<byte>();
        private int _tiltSensitivity = 0;
        private byte[] _tiltSensitivityValues = Array.Empty<byte>();
        /// <summary>
        /// Each eraser *Setting field pairs with a *Values field holding the allowed choices; both
        /// are refreshed from their own Helper keys.
        /// </summary>
        private byte[] _eraserSinglePressSetting = Array.Empty<byte>();
        private byte[] _eraserSinglePressValues = Array.Empty<byte>();
        private byte[] _eraserDoublePressSetting = Array.Empty<byte>();
        private byte[] _eraserDoublePressValues = Array.Empty<byte>();
        private byte[] _eraserLongPressSetting = Array.Empty<byte>();
        private byte[] _eraserLongPressValues = Array.Empty<byte>();
        /// <summary>
        /// Side switch settings are JSON bytes; GetHoverClickOption reads isHoverEnabled from them
        /// to derive the two hover flags.
        /// </summary>
        private byte[] _sideTopSwitchSinglePressSetting = Array.Empty<byte>();
        private byte[] _sideBottomSwitchSinglePressSetting = Array.Empty<byte>();
        /// <summary>
        /// A single allowed-values list serves both the top and bottom side switches.
        /// </summary>
        private byte[] _sideSwitchSinglePressValues = Array.Empty<byte>();
        private byte[] _menuSinglePressSetting = Array.Empty<byte>();
        private byte[] _menuSinglePressValues = Array.Empty<byte>();
        /// <summary>
        /// Parsed with Convert.ToBoolean in the handler, so it is refreshed from text such as
        /// "True" or "false".
        /// </summary>
        private bool _menuCenterRightClickSetting = false;
        private byte[] _launchableAppValues = Array.Empty<byte>();
        private byte[] _sideTopButtonAction = Array.Empty<byte>();
        private byte[] _sideBottomButtonAction = Array.Empty<byte>();
        private byte[] _topButtonSinglePressAction = Array.Empty<byte>();
        private byte[] _topButtonDoublePressAction = Array.Empty<byte>();
        private byte[] _topButtonLongPressAction = Array.Empty<byte>();
        private byte[] _radialMenuItem = Array.Empty<byte>();
        private byte[] _radialMenuRightClickOption = Array.Empty<byte>();
        /// <summary>
        /// Derived from _sideTopSwitchSinglePressSetting and recomputed whenever that setting is
        /// replaced; false when the JSON is empty, unparsable or lacks isHoverEnabled.
        /// </summary>
        private bool _isSideTopButtonHoverClick = false;
        private bool _isSideBottomButtonHoverClick = false;
        /// <summary>
        /// Text of the keyCaptureData JSON property; empty until a capture data key arrives, and
        /// reset to empty by StartKeyCapture.
        /// </summary>
        private string _keyCaptureData = "";
        /// <summary>
        /// Progress text stored verbatim from the incoming value, without any JSON parsing.
        /// </summary>
        private string _keyCaptureProgressData = "";

        /// <summary>
        /// Raised with the name of the property whose cached value was replaced, so a listener can
        /// re-read that property by name.
        /// </summary>
        public event Action<ILogicalDevicePen, string>? PenSettingChanged;

        /// <summary>
        /// Public constructor.
        /// </summary>
        /// <param name="deviceManager">The DeviceManager object</param>
        /// <param name="physicalDevice">The PhysicalDevice object</param>
        /// <param name="comObject">The COM object of the device</param>
        public LogicalDevicePen(
            DeviceManager deviceManager,
            PhysicalDevice physicalDevice,
            object comObject) : base(deviceManager, physicalDevice, comObject)
        {
            Logger.LogDebug("Enter");

            // The COM read comes first; a COMException is logged and rethrown, so construction
            // fails before any setting is read or the handler is subscribed.
            try
            {
                _isBLE = _comObject.isBLE;
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                Logger.LogError("COM call failed: " + e.Message);
                throw;
            }

            // The concrete SettingsManager type is needed for the volatile setting calls; every
            // setter and both key capture methods repeat the same cast.
            var settingsManager = (_deviceManager.Client.SettingsManager as SettingsManager)!;

            // Initial values come from the same Helper keys the handler listens for, so the cache
            // starts at the last stored value; the int and bool reads fall back to 0 and false,
            // and each missing byte array becomes an empty array so later Length checks never see
            // null.
            _tipSensitivity = settingsManager.GetVolatileSetting<int>(false, "HelperWacomISDTipSensitivitySettingChanged", 0);
            _tipSensitivityValues = settingsManager.GetVolatileSetting<byte[]>(false, "HelperWacomISDTipSensitivityAllowedValuesChanged") ?? Array.Empty<byte>();
            _tiltSensitivity = settingsManager.GetVolatileSetting<int>(false, "HelperWacomISDTiltSensitivitySettingChanged", 0);
            _tiltSensitivityValues = settingsManager.GetVolatileSetting<byte[]>(false, "HelperWacomISDTiltSensitivityAllowedValuesChanged") ?? Array.Empty<byte>();
            _eraserSinglePressSetting = settingsManager.GetVolatileSetting<byte[]>(false, "HelperWacomISDEraserSinglePressSettingChanged") ?? Array.Empty<byte>();
            _eraserSinglePressValues = settingsManager.GetVolatileSetting<byte[]>(false, "HelperWacomISDEraserSinglePressAllowedValuesChanged") ?? Array.Empty<byte>();
            _eraserDoublePressSetting = settingsManager.GetVolatileSetting<byte[]>(false, "HelperWacomISDEraserDoublePressSettingChanged") ?? Array.Empty<byte>();
            _eraserDoublePressValues = settingsManager.GetVolatileSetting<byte[]>(false, "HelperWacomISDEraserDoublePressAllowedValuesChanged") ?? Array.Empty<byte>();
            _eraserLongPressSetting = settingsManager.GetVolatileSetting<byte[]>(false, "HelperWacomISDEraserLongPressSettingChanged") ?? Array.Empty<byte>();
            _eraserLongPressValues = settingsManager.GetVolatileSetting<byte[]>(false, "HelperWacomISDEraserLongPressAllowedValuesChanged") ?? Array.Empty<byte>();
            _sideTopSwitchSinglePressSetting = settingsManager.GetVolatileSetting<byte[]>(false, "HelperWacomISDSideTopSwitchSinglePressSettingChanged") ?? Array.Empty<byte>();
            _sideBottomSwitchSinglePressSetting = settingsManager.GetVolatileSetting<byte[]>(false, "HelperWacomISDSideBottomSwitchSinglePressSettingChanged") ?? Array.Empty<byte>();
            _sideSwitchSinglePressValues = settingsManager.GetVolatileSetting<byte[]>(false, "HelperWacomISDSideSwitchSinglePressAllowedValuesChanged") ?? Array.Empty<byte>();
            _menuSinglePressSetting = settingsManager.GetVolatileSetting<byte[]>(false, "HelperWacomISDMenuSinglePressSettingChanged") ?? Array.Empty<byte>();
            _menuSinglePressValues = settingsManager.GetVolatileSetting<byte[]>(false, "HelperWacomISDMenuSinglePressAllowedValuesChanged") ?? Array.Empty<byte>();
            // The key spelled with "ISDd" here is the same string tested in the handler, so the
            // two must stay identical.
            _menuCenterRightClickSetting = settingsManager.GetVolatileSetting<bool>(false, "HelperWacomISDdMenuCenterRightClickSettingChanged", false);
            _launchableAppValues = settingsManager.GetVolatileSetting<byte[]>(false, "HelperWacomISDLaunchableAppAllowedValuesChanged") ?? Array.Empty<byte>();

            // Hover flags are computed only after both side switch settings are loaded, because
            // they are parsed from those bytes.
            _isSideTopButtonHoverClick = GetHoverClickOption(_sideTopSwitchSinglePressSetting);
            _isSideBottomButtonHoverClick = GetHoverClickOption(_sideBottomSwitchSinglePressSetting);

            Logger.LogInformation($"Hover click options for top/bottom: {_isSideTopButtonHoverClick} {_isSideBottomButtonHoverClick}");

            // Subscribing last means the handler cannot run before every cached field has been
            // seeded.
            settingsManager.VolatileSettingsChanged += OnVolatileSettingsChanged;

            Logger.LogDebug("Exit");
        }

        /// <summary>
        /// Detaches the handler attached to the settings manager, which outlives a removed device,
        /// so it no longer reaches this object.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The handler is removed only on explicit disposal, and before base.Dispose runs.
            if (disposing)
            {
                (_deviceManager.Client.SettingsManager as SettingsManager)!.VolatileSettingsChanged -= OnVolatileSettingsChanged;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Dispatches one changed volatile setting by key; a key matching no branch is only logged.
        /// Integer and boolean values are parsed with Convert, byte settings take the UTF-8 bytes
        /// of the string, and each branch stores the new value before raising its event, so a
        /// listener that reads the property inside the event sees the new value.
        /// </summary>
        private void OnVolatileSettingsChanged(bool isGlobal, string key, string value)
        {
            Logger.LogInformation($"Enter parameters: {isGlobal}, {key}, {value}");

            // Leaves all state alone once disposed, covering a notification that is delivered
            // while or after Dispose runs.
            if (_disposed)
            {
                return;
            }

            if (key is "HelperWacomISDTipSensitivitySettingChanged")
            {
                // For example "5" becomes 5; the event is raised only when this differs from the
                // cache, so a repeated "5" raises nothing.
                int newValue = Convert.ToInt32(value);
                if (newValue != _tipSensitivity)
                {
                    _tipSensitivity = newValue;
                    PenSettingChanged?.Invoke(this, nameof(TipSensitivity));
                }
            }
            else if (key is "HelperWacomISDTipSensitivityAllowedValuesChanged")
            {
                // The string is kept as its UTF-8 bytes, the same form the getter hands out; for
                // example "[1,2]" becomes five bytes.
                var newValue = System.Text.Encoding.UTF8.GetBytes(value);
                if (newValue != _tipSensitivityValues)
                {
                    _tipSensitivityValues = newValue;
                    PenSettingChanged?.Invoke(this, nameof(TipSensitivityValues));
                }
            }
            else if (key is "HelperWacomISDTiltSensitivitySettingChanged")
            {
                int newValue = Convert.ToInt32(value);
                if (newValue != _tiltSensitivity)
                {
                    _tiltSensitivity = newValue;
                    PenSettingChanged?.Invoke(this, nameof(TiltSensitivity));
                }
            }
            else if (key is "HelperWacomISDTiltSensitivityAllowedValuesChanged")
            {
                var newValue = System.Text.Encoding.UTF8.GetBytes(value);
                if (newValue != _tiltSensitivityValues)
                {
                    _tiltSensitivityValues = newValue;
                    PenSettingChanged?.Invoke(this, nameof(TiltSensitivityValues));
                }
            }
            else if (key is "HelperWacomISDEraserSinglePressSettingChanged")
            {
                var newValue = System.Text.Encoding.UTF8.GetBytes(value);
                if (newValue != _eraserSinglePressSetting)
                {
                    _eraserSinglePressSetting = newValue;
                    PenSettingChanged?.Invoke(this, nameof(EraserSinglePressSetting));
                }
            }
            else if (key is "HelperWacomISDEraserSinglePressAllowedValuesChanged")
            {
                var newValue = System.Text.Encoding.UTF8.GetBytes(value);
                if (newValue != _eraserSinglePressValues)
                {
                    _eraserSinglePressValues = newValue;
                    PenSettingChanged?.Invoke(this, nameof(EraserSinglePressValues));
                }
            }
            else if (key is "HelperWacomISDEraserDoublePressSettingChanged")
            {
                var newValue = System.Text.Encoding.UTF8.GetBytes(value);
                if (newValue != _eraserDoublePressSetting)
                {
                    _eraserDoublePressSetting = newValue;
                    PenSettingChanged?.Invoke(this, nameof(EraserDoublePressSetting));
                }
            }
            else if (key is "HelperWacomISDEraserDoublePressAllowedValuesChanged")
            {
                var newValue = System.Text.Encoding.UTF8.GetBytes(value);
                if (newValue != _eraserDoublePressValues)
                {
                    _eraserDoublePressValues = newValue;
                    PenSettingChanged?.Invoke(this, nameof(EraserDoublePressValues));
                }
            }
            else if (key is "HelperWacomISDEraserLongPressSettingChanged")
            {
                var newValue = System.Text.Encoding.UTF8.GetBytes(value);
                if (newValue != _eraserLongPressSetting)
                {
                    _eraserLongPressSetting = newValue;
                    PenSettingChanged?.Invoke(this, nameof(EraserLongPressSetting));
                }
            }
            else if (key is "HelperWacomISDEraserLongPressAllowedValuesChanged")
            {
                var newValue = System.Text.Encoding.UTF8.GetBytes(value);
                if (newValue != _eraserLongPressValues)
                {
                    _eraserLongPressValues = newValue;
                    PenSettingChanged?.Invoke(this, nameof(EraserLongPressValues));
                }
            }
            else if (key is "HelperWacomISDSideTopSwitchSinglePressSettingChanged")
            {
                var newValue = System.Text.Encoding.UTF8.GetBytes(value);
                if (newValue != _sideTopSwitchSinglePressSetting)
                {
                    // The setting event is raised first; then the hover flag is re-derived from
                    // the new JSON and gets its own event only if it flipped, so one key can
                    // produce two notifications.
                    _sideTopSwitchSinglePressSetting = newValue;
                    PenSettingChanged?.Invoke(this, nameof(SideTopSwitchSinglePressSetting));

                    var isHoverClick = GetHoverClickOption(_sideTopSwitchSinglePressSetting);
                    if (_isSideTopButtonHoverClick != isHoverClick)
                    {
                        _isSideTopButtonHoverClick = isHoverClick;
                        PenSettingChanged?.Invoke(this, nameof(IsSideTopButtonHoverClick));
                    }
                }
            }
            else if (key is "HelperWacomISDSideBottomSwitchSinglePressSettingChanged")
            {
                var newValue = System.Text.Encoding.UTF8.GetBytes(value);
                if (newValue != _sideBottomSwitchSinglePressSetting)
                {
                    // Same two-step order as the top switch: setting event first, hover flag event
                    // only when isHoverEnabled changes.
                    _sideBottomSwitchSinglePressSetting = newValue;
                    PenSettingChanged?.Invoke(this, nameof(SideBottomSwitchSinglePressSetting));

                    var isHoverClick = GetHoverClickOption(_sideBottomSwitchSinglePressSetting);
                    if (_isSideBottomButtonHoverClick != isHoverClick)
                    {
                        _isSideBottomButtonHoverClick = isHoverClick;
                        PenSettingChanged?.Invoke(this, nameof(IsSideBottomButtonHoverClick));
                    }
                }
            }
            else if (key is "HelperWacomISDSideSwitchSinglePressAllowedValuesChanged")
            {
                var newValue = System.Text.Encoding.UTF8.GetBytes(value);
                if (newValue != _sideSwitchSinglePressValues)
                {
                    _sideSwitchSinglePressValues = newValue;
                    PenSettingChanged?.Invoke(this, nameof(SideSwitchSinglePressValues));
                }
            }
            else if (key is "HelperWacomISDMenuSinglePressSettingChanged")
            {
                var newValue = System.Text.Encoding.UTF8.GetBytes(value);
                if (newValue != _menuSinglePressSetting)
                {
                    _menuSinglePressSetting = newValue;
                    PenSettingChanged?.Invoke(this, nameof(MenuSinglePressSetting));
                }
            }
            else if (key is "HelperWacomISDMenuSinglePressAllowedValuesChanged")
            {
                var newValue = System.Text.Encoding.UTF8.GetBytes(value);
                if (newValue != _menuSinglePressValues)
                {
                    _menuSinglePressValues = newValue;
                    PenSettingChanged?.Invoke(this, nameof(MenuSinglePressValues));
                }
            }
            else if (key is "HelperWacomISDdMenuCenterRightClickSettingChanged")
            {
                // Convert.ToBoolean accepts "True" or "false" in any letter case.
                var newValue = Convert.ToBoolean(value);
                if (newValue != _menuCenterRightClickSetting)
                {
                    _menuCenterRightClickSetting = newValue;
                    PenSettingChanged?.Invoke(this, nameof(MenuCenterRightClickSetting));
                }
            }
            else if (key is "HelperWacomISDLaunchableAppAllowedValuesChanged")
            {
                var newValue = System.Text.Encoding.UTF8.GetBytes(value);
                if (newValue != _launchableAppValues)
                {
                    _launchableAppValues = newValue;
                    PenSettingChanged?.Invoke(this, nameof(LaunchableAppValues));
                }
            }
            else if (key is "HelperWacomISDKeyCaptureStarted")
            {
                // Start and finish keys carry no value that is used; they only forward to the key
                // capture events.
                KeyCaptureStarted?.Invoke(this);
            }
            else if (key is "HelperWacomISDKeyCaptureDataChanged")
            {
                // The value is JSON; only its keyCaptureData property is kept, and an empty or
                // unparsable payload yields "". The result is compared as a string, so identical
                // text raises no event.
                var newValue = GetKeyCaptureData(System.Text.Encoding.UTF8.GetBytes(value));
                if (_keyCaptureData != newValue)
                {
                    _keyCaptureData = newValue;
                    KeyCaptureDataChanged?.Invoke(this, _keyCaptureData);
                }
            }
            else if (key is "HelperWacomISDKeyCaptureProgressSettingChanged")
            {
                // Progress text is compared and stored as received, with no decoding.
                if (_keyCaptureProgressData != value)
                {
                    _keyCaptureProgressData = value;
                    KeyCaptureProgressDataChanged?.Invoke(this, _keyCaptureProgressData);
                }
            }
            else if (key is "HelperWacomISDKeyCaptureFinished")
            {
                KeyCaptureFinished?.Invoke(this);
            }

            Logger.LogInformation("Exit");
        }

        /// <summary>
        /// Gets a Bool flag identifying if the pen is Bluetooth LE.
        /// </summary>
        public bool IsBLE
        {
            get
            {
                return _isBLE;
            }
        }

        /// <summary>
        /// Sets and gets the current Pen Sensitivity.
        /// </summary>
        public int TipSensitivity
        {
            // Sends the new value as text under the App key and leaves _tipSensitivity unchanged;
            // for example setting 3 while the cache holds 5 sends "3", and the getter keeps
            // returning 5 until the Helper key delivers 3. Nothing is sent after disposal or when
            // the value equals the cache.
            set
            {
                if (!_disposed)
                {
                    if (_tipSensitivity != value)
                    {
                        var settingsManager = (_deviceManager.Client.SettingsManager as SettingsManager)!;
                        settingsManager.SetVolatileSetting(
                            false,
                            "AppWacomISDTipSensitivitySettingChanged", Convert.ToString(value));
                    }
                }
            }

            get
            {
                return _tipSensitivity;
            }
        }

        /// <summary>
        /// Gets the Tip Sensitivity supported values.
        /// 
        /// Bytes array received from Services with all the values in mapNameValuePairs (can cast only the
        /// values, not names).  If interested in name as well, then array need to be prepared in Services.
        /// </summary>
        public byte[] TipSensitivityValues
        {
            // Returns the cached array itself, so callers see whatever array the handler last
            // stored.
            get
            {
                return _tipSensitivityValues;
            }
        }

        /// <summary>
        /// Sets and gets the current Pen Sensitivity.
        /// </summary>
        public int TiltSensitivity
        {
            // Works like TipSensitivity with its own App key; the cache changes only when
            // HelperWacomISDTiltSensitivitySettingChanged arrives.
            set
            {
                if (!_disposed)
                {
                    if (_tiltSensitivity != value)
                    {
                        var settingsManager = (_deviceManager.Client.SettingsManager as SettingsManager)!;
                        settingsManager.SetVolatileSetting(
                            false,
                            "AppWacomISDTiltSensitivitySettingChanged", Convert.ToString(value));
                    }
                }
            }

            get
            {
                return _tiltSensitivity;
            }
        }

        /// <summary>
        /// Gets the pen Sensitivity supported values.
        /// </summary>
        public byte[] TiltSensitivityValues
        {
            get
            {
                return _tiltSensitivityValues;
            }
        }

        /// <summary>
        /// Sets and gets the Eraser Single Press Setting.
        /// </summary>
        public byte[] EraserSinglePressSetting
        {
            // The bytes are decoded as UTF-8 text and sent under
            // AppWacomISDAssigneActionTopSinglePress; the cached value changes only when
            // HelperWacomISDEraserSinglePressSettingChanged reaches the handler.
            set
            {
                if (!_disposed)
                {
                    if (_eraserSinglePressSetting != value)
                    {
                        var settingsManager = (_deviceManager.Client.SettingsManager as SettingsManager)!;
                        settingsManager.SetVolatileSetting(
                            false,
                            "AppWacomISDAssigneActionTopSinglePress",
                            System.Text.Encoding.UTF8.GetString(value));
                    }
                }
            }

            get
            {
                return _eraserSinglePressSetting;
            }
        }

        /// <summary>
        /// Gets the Eraser Single Press supported values.
        /// </summary>
        public byte[] EraserSinglePressValues
        {
            get
            {
                return _eraserSinglePressValues;
            }
        }

        /// <summary>
        /// Sets and gets the Eraser Double Press Setting.
        /// </summary>
        public byte[] EraserDoublePressSetting
        {
            // Sends under AppWacomISDAssigneActionTopDoublePress; the cache follows
            // HelperWacomISDEraserDoublePressSettingChanged.
            set
            {
                if (!_disposed)
                {
                    if (_eraserDoublePressSetting != value)
                    {
                        var settingsManager = (_deviceManager.Client.SettingsManager as SettingsManager)!;
                        settingsManager.SetVolatileSetting(
                            false,
                            "AppWacomISDAssigneActionTopDoublePress",
                            System.Text.Encoding.UTF8.GetString(value));
                    }
                }
            }

            get
            {
                return _eraserDoublePressSetting;
            }
        }

        /// <summary>
        /// Gets the Eraser Double Press supported values.
        /// </summary>
        public byte[] EraserDoublePressValues
        {
            get
            {
                return _eraserDoublePressValues;
            }
        }
        
        /// <summary>
        /// Sets and gets the Eraser Long Press Setting.
        /// </summary>
        public byte[] EraserLongPressSetting
        {
            // Sends under AppWacomISDAssigneActionTopLongPress; the cache follows
            // HelperWacomISDEraserLongPressSettingChanged.
            set
            {
                if (!_disposed)
                {
                    if (_eraserLongPressSetting != value)
                    {
                        var settingsManager = (_deviceManager.Client.SettingsManager as SettingsManager)!;
                        settingsManager.SetVolatileSetting(
                            false,
                            "AppWacomISDAssigneActionTopLongPress",
                            System.Text.Encoding.UTF8.GetString(value));
                    }
                }
            }

            get
            {
                return _eraserLongPressSetting;
            }
        }

        /// <summary>
        /// Gets the Eraser Long Press supported values.
        /// </summary>
        public byte[] EraserLongPressValues
        {
            get
            {
                return _eraserLongPressValues;
            }
        }        

        /// <summary>
        /// Sets and Gets Side Top Switch Single Press Setting.
        /// </summary>
        public byte[] SideTopSwitchSinglePressSetting
        {
            // Sends the JSON text under AppWacomISDAssigneActionSideTopSinglePress; the hover flag
            // is recomputed only once the matching Helper key brings the new setting back.
            set
            {
                if (!_disposed)
                {
                    if (_sideTopSwitchSinglePressSetting != value)
                    {
                        var settingsManager = (_deviceManager.Client.SettingsManager as SettingsManager)!;
                        settingsManager.SetVolatileSetting(
                            false,
                            "AppWacomISDAssigneActionSideTopSinglePress",
                            System.Text.Encoding.UTF8.GetString(value));
                    }
                }
            }

            get
            {
                return _sideTopSwitchSinglePressSetting;
            }
        }

        /// <summary>
        /// Sets and Gets Side Bottom Switch Single Press Setting.
        /// </summary>
        public byte[] SideBottomSwitchSinglePressSetting
        {
            // Sends under AppWacomISDAssigneActionSideBottomSinglePress; the bottom hover flag
            // follows only when the Helper key arrives.
            set
            {
                if (!_disposed)
                {
                    if (_sideBottomSwitchSinglePressSetting != value)
                    {
                        var settingsManager = (_deviceManager.Client.SettingsManager as SettingsManager)!;
                        settingsManager.SetVolatileSetting(
                            false,
                            "AppWacomISDAssigneActionSideBottomSinglePress",
                            System.Text.Encoding.UTF8.GetString(value));
                    }
                }
            }

            get
            {
                return _sideBottomSwitchSinglePressSetting;
            }
        }

        /// <summary>
        /// Gets the value for both Side Switch Single Press control.
        /// </summary>
        public byte[] SideSwitchSinglePressValues
        {
            // Serves both the top and bottom side switch settings.
            get
            {
                return _sideSwitchSinglePressValues;
            }
        }

        /// <summary>
        /// Sets and gets the Menu Single Press Setting.
        /// </summary>
        public byte[] MenuSinglePressSetting
        {
            // Sends under AppWacomISDUpdateMenuItem; the cache follows
            // HelperWacomISDMenuSinglePressSettingChanged.
            set
            {
                if (!_disposed)
                {
                    if (_menuSinglePressSetting != value)
                    {
                        var settingsManager = (_deviceManager.Client.SettingsManager as SettingsManager)!;
                        settingsManager.SetVolatileSetting(
                            false,
                            "AppWacomISDUpdateMenuItem",
                            System.Text.Encoding.UTF8.GetString(value));
                    }
                }
            }

            get
            {
                return _menuSinglePressSetting;
            }
        }

        /// <summary>
        /// Gets the Menu Single Press supported values.
        /// </summary>
        public byte[] MenuSinglePressValues
        {
            get
            {
                return _menuSinglePressValues;
            }
        }

        /// <summary>
        /// Sets and gets the Menu Center Right Click Setting.
        /// </summary>
        public bool MenuCenterRightClickSetting
        {
            // Convert.ToString sends the bool as "True" or "False", and the handler parses the
            // returned Helper value the same way.
            set
            {
                if (!_disposed)
                {
                    if (_menuCenterRightClickSetting != value)
                    {
                        var settingsManager = (_deviceManager.Client.SettingsManager as SettingsManager)!;
                        settingsManager.SetVolatileSetting(
                            false,
                            "AppWacomISDSetMenuCenterRightClick", Convert.ToString(value));
                    }
                }
            }

            get
            {
                return _menuCenterRightClickSetting;
            }
        }

        /// <summary>
        /// Gets the Launchable App supported values.
        /// </summary>
        public byte[] LaunchableAppValues
        {
            get
            {
                return _launchableAppValues;
            }
        }

        /// <summary>
        /// Gets or sets the Side Top Button boolean setting for On Hover Click.
        /// </summary>
        public bool IsSideTopButtonHoverClick
        {
            get
            {
                return _isSideTopButtonHoverClick;
            }
            // Writes a separate hover key instead of editing the side switch JSON; the cached flag
            // changes only when a new side top switch setting arrives whose isHoverEnabled
            // differs.
            set
            {
                if (!_disposed)
                {
                    if (_isSideTopButtonHoverClick != value)
                    {
                        var settingsManager = (_deviceManager.Client.SettingsManager as SettingsManager)!;
                        settingsManager.SetVolatileSetting(
                            false,
                            "AppWacomISDSideTopSwitchHoverSettingChanged", Convert.ToString(value));
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the Side Bottom Button boolean setting for On Hover Click.
        /// </summary>
        public bool IsSideBottomButtonHoverClick
        {
            get
            {
                return _isSideBottomButtonHoverClick;
            }
            // Mirrors the top button: a separate hover key is sent, and the cached flag follows
            // the bottom switch setting JSON.
            set
            {
                if (!_disposed)
                {
                    if (_isSideBottomButtonHoverClick != value)
                    {
                        var settingsManager = (_deviceManager.Client.SettingsManager as SettingsManager)!;
                        settingsManager.SetVolatileSetting(
                            false,
                            "AppWacomISDSideBottomSwitchHoverSettingChanged", Convert.ToString(value));
                    }
                }
            }
        }

        /// <summary>
        /// Gets the captured key sequence (as text string).
        /// </summary>
        public string KeyCaptureData
        {
            // Holds the text taken from the keyCaptureData JSON property, not the raw payload.
            get
            {
                return _keyCaptureData;
            }
        }

        /// <summary>
        /// Gets the captured key sequence progress (as text string).
        /// </summary>
        public string KeyCaptureProgressData
        {
            get
            {
                return _keyCaptureProgressData;
            }
        }

        /// <summary>
        /// Event raised when the key capture data changed.
        /// </summary>
        public event Action<ILogicalDevicePen, string>? KeyCaptureDataChanged;

        /// <summary>
        /// Event raised when the key capture progress setting changed.
        /// </summary>
        public event Action<ILogicalDevicePen, string>? KeyCaptureProgressDataChanged;

        /// <summary>
        /// Starts key capture session.
        /// </summary>
        public void StartKeyCapture()
        {
            // Clears stale results first, raising an event only for a field that was non-empty, so
            // listeners see empty text before the new session starts.
            if (_keyCaptureData != "")
            {
                _keyCaptureData = "";
                KeyCaptureDataChanged?.Invoke(this, _keyCaptureData);
            }

            if (_keyCaptureProgressData != "")
            {
                _keyCaptureProgressData = "";
                KeyCaptureProgressDataChanged?.Invoke(this, _keyCaptureProgressData);
            }

            // A new GUID's 16 bytes are sent as the value, so each start request differs from the
            // one before.
            var settingsManager = (_deviceManager.Client.SettingsManager as SettingsManager)!;
            settingsManager.SetVolatileSetting(
                false,
                "AppWacomISDStartKeyCapture",  Guid.NewGuid().ToByteArray()) ;
        }

        /// <summary>
        /// Finish key capture session.
        /// </summary>
		public void FinishKeyCapture()
        {
            // Sends a fresh GUID under the finish key the same way; it leaves the captured data
            // and progress text in place.
            var settingsManager = (_deviceManager.Client.SettingsManager as SettingsManager)!;
            settingsManager.SetVolatileSetting(
                false,
                "AppWacomISDFinishKeyCapture", Guid.NewGuid().ToByteArray());
        }

        /// <summary>
        /// Event raised when the key capture started.
        /// </summary>
        public event Action<ILogicalDevicePen>? KeyCaptureStarted;

        /// <summary>
        /// Event raised when the key capture finished.
        /// </summary>
        public event Action<ILogicalDevicePen>? KeyCaptureFinished;

        /// <summary>
        /// Gets BatteryStatus.
        /// </summary>
         protected override BatteryStatus GetBatteryStatus(int batteryLevel, int newChargingStatusAndState)
        {
            BatteryStatus batteryStatus;

            // Level bands: below 0 NotAvailable, 0 to 6 Critical, 7 to 39 Low, 40 to 79 Normal, 80
            // and above Full; for example 6 gives Critical and 7 gives Low.
            if (batteryLevel < 0)
            {
                batteryStatus = BatteryStatus.NotAvailable;
            }
            else if (batteryLevel >= 0 && batteryLevel <= 6)
            {
                batteryStatus = BatteryStatus.Critical;
            }
            else if (batteryLevel >= 7 && batteryLevel <= 39)
            {
                batteryStatus = BatteryStatus.Low;
            }
            else if (batteryLevel >= 40 && batteryLevel <= 79)
            {
                batteryStatus = BatteryStatus.Normal;
            }
            else
            {
                batteryStatus = BatteryStatus.Full;
            }

            // 256 is for idle battery case
            if ((256 & newChargingStatusAndState) == 256)
            {
                Logger.LogInformation("Idle battery case for Pen");
                // Tested first, so bit 256 overrides both the level band and the charging bits;
                // for example 352 (256 + 96) gives Idle.
                batteryStatus = BatteryStatus.Idle;
            }
            else if ((96 & newChargingStatusAndState) == 96)
            {
                // Mask 96 needs both the 64 and 32 bits; with only 32 set the next branch gives
                // Discharging, and with only 64 set no flag branch matches, so level 50 with 96
                // gives Charging, with 32 Discharging and with 64 stays Normal.
                batteryStatus = BatteryStatus.Charging;                
            }
            else if ((32 & newChargingStatusAndState) == 32)
            {
                batteryStatus = BatteryStatus.Discharging;
            }

            return batteryStatus;
        }

        /// <summary>
        /// Gets Hover click option from json string.
        /// </summary>
        private static bool GetHoverClickOption(byte[] jsonData)
        {
            // Empty input means hover is off, with no parse attempted.
            if (jsonData.Length == 0)
            {
                Logger.LogWarning("Json parameter is empty");
                return false;
            }

            try
            {
                using var document = JsonDocument.Parse(jsonData); // not going to get parsing exception with valid json formatted string
                JsonElement root = document.RootElement;

                // A root that is not an object, or one without isHoverEnabled, also means hover is
                // off.
                if (root.ValueKind != JsonValueKind.Object ||
                    !root.TryGetProperty("isHoverEnabled", out var isHoverEnabledProperty))
                {
                    Logger.LogWarning("Json has no isHoverEnabled property");
                    return false;
                }
                // The element's text goes through Convert.ToBoolean, so a JSON true or the string
                // "true" both give true.
                return Convert.ToBoolean(isHoverEnabledProperty.ToString());
            }
            catch (JsonException e)
            {
                // Malformed JSON is logged and treated as hover off.
                Logger.LogWarning($"Failed to parse json: {e.Message}");
                return false;
            }
        }

        /// <summary>
        /// Gets key capture data from json string.
        /// </summary>
        private static string GetKeyCaptureData(byte[] jsonData)
        {
            // An empty payload gives empty capture text without parsing.
            if (jsonData.Length == 0)
            {
                Logger.LogWarning("Json parameter is empty");
                return "";
            }

            try
            {
                using var document = JsonDocument.Parse(jsonData); // not going to get parsing exception with valid json formatted string
                JsonElement root = document.RootElement;

                // ToString on a JSON string element returns its text without the surrounding
                // quotes.
                var keyCaptureDataProperty = root.GetProperty("keyCaptureData");
                return keyCaptureDataProperty.ToString();
            }
            catch (JsonException e)
            {
                // Malformed JSON is logged and gives empty capture text, which the handler then
                // compares against the cache like any other value.
                Logger.LogWarning($"Failed to parse json: {e.Message}");
                return "";
            }
        }
    }
}
