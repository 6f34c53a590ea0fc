/*
 * Builds a snapshot of the current user's keyboard, touchpad and Mouse Keys settings from the
 * registry and Win32 calls. GetUserSetting is the entry point: it tags the snapshot with an ID
 * made from the user's SID and a UTC timestamp, then runs the keyboard, touchpad and Mouse Keys
 * readers in that order. Registry reads go through the current-user hive, so the values belong to
 * the account running the process. Most readers turn missing or unreadable values into null, zero
 * or an empty result, but a failed Filter Keys query throws and aborts the whole snapshot.
 */
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Windows.Forms;
using PInvoke;
using Torritix.Client.Framework.Common;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;
using Torritix.TechHub.Sdk.Exceptions;
using FilterKeysSettings = Torritix.TechHub.Datatypes.FilterKeysSettings;

namespace Torritix.TechHub.Plugins;

/// <summary>
/// Holds no state besides the logger, so each GetUserSetting call reads everything again.
/// </summary>
public class UserSettingsRetriever : DebugExProperty, IUserSettingsRetriever
{
    private readonly IDtpLog _log;

    private const string Enabled = nameof(Enabled);
    private const string LeaveOnWithMouse = nameof(LeaveOnWithMouse);
    private const string Flags = nameof(Flags);

    /// <summary>
    /// The Sticky Keys and Mouse Keys paths go to Registry.GetValue, which needs the hive name as
    /// the first segment; the touchpad paths go through RegistryHelper instead.
    /// </summary>
    private const string TouchPadPath = @"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\PrecisionTouchPad";
    private const string AccessibilityPath = @"HKEY_CURRENT_USER\Control Panel\Accessibility";
    private const string StickyKeysPath = @"HKEY_CURRENT_USER\Control Panel\Accessibility\StickyKeys";
    private const string KeyboardResponsePath = @"HKEY_CURRENT_USER\Control Panel\Accessibility\Keyboard Response";
    private const string TouchPadStatusPath = @"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\PrecisionTouchPad\Status";
    private const string MouseKeysPath = @"HKEY_CURRENT_USER\Control Panel\Accessibility\MouseKeys";

    /// <summary>
    /// Value names under the PrecisionTouchPad key; TapAndDragEnabled reads the value named
    /// TapAndDrag, so here the constant name and the stored name differ.
    /// </summary>
    private const string CursorSpeed = nameof(CursorSpeed);
    private const string TapsEnabled = nameof(TapsEnabled);
    private const string TwoFingerTapEnabled = nameof(TwoFingerTapEnabled);
    private const string TapAndDragEnabled = "TapAndDrag";
    private const string RightClickZoneEnabled = nameof(RightClickZoneEnabled);
    private const string AAPThreshold = nameof(AAPThreshold);
    
    /// <summary>
    /// Masks tested against FILTERKEYS.dwFlags as filled by SystemParametersInfo; only these bits
    /// are reported.
    /// </summary>
    private const uint FKF_FILTERKEYSON = 0x00000001;       // FilterKeys is enabled
    private const uint FKF_AVAILABLE = 0x00000002;          // FilterKeys is available for use
    private const uint FKF_HOTKEYACTIVE = 0x00000004;       // FilterKeys can be activated by keyboard shortcut
    private const uint FKF_CLICKON = 0x00000040;            // Beep when key is pressed and accepted
    private const uint FKF_INDICATOR = 0x00000020;          // Show taskbar icon

    /// <summary>
    /// Masks for the Mouse Keys and Sticky Keys Flags registry values, which are parsed as decimal
    /// integers before testing.
    /// </summary>
    private const int MKF_MOUSEKEYSON = 0x00000001;         // Mouse Keys is enabled
    private const int MKF_REPLACENUMBERS = 0x00000080;      // Use numpad for mouse control
    private const int MKF_INDICATOR = 0x00000020;           // Show taskbar icon
    private const int MKF_MODIFIERS = 0x00000040;           // Slow down when Ctrl is pressed

    private const int SKF_STICKYKEYSON = 0x00000001;        // Sticky Keys is on
    private const int SKF_HOTKEYACTIVE = 0x00000004;        // Allow Sticky Keys to be activated by pressing SHIFT key 5 times
    private const int SKF_INDICATOR = 0x00000020;           // Show taskbar icon
    private const int SKF_TRISTATE = 0x00000080;            // Lock modifier key if pressed twice
    private const int SKF_AUDIBLEFEEDBACK = 0x00000040;     // Play sound when modifier key is pressed
    private const int SKF_TWOKEYSOFF = 0x00000100;          // Turn off Sticky Keys if two keys are pressed together

    public UserSettingsRetriever(IDtpLog log)
        : base(log)
    {
        _log = log;
    }

    /// Get Windows Settings
    public WindowsUserSettings GetUserSetting()
    {
        // The SID ties the item ID to the account running the process, so the collector can tell
        // whether a requested ID means this user; the ID is the prefix followed by the SID string.
        ItemId BuildItemIdWithCurrentUser()
        {
            string currentUserSid = WindowsIdentity.GetCurrent().User!.Value;

            return new ItemId("WindowsUserSettings_" + currentUserSid);
        }

        // An exception from the Filter Keys query inside the keyboard reader escapes here, so no
        // partial snapshot is returned.
        return new WindowsUserSettings
        {
            ItemId = BuildItemIdWithCurrentUser(),
            CollectionTime = DateTimeOffset.UtcNow,
            Data = new WindowsUserSettingsInfo
            {
                KeyboardSettingsInfo = GetKeyboardSettingsInfo(),
                TouchpadSettingsInfo = GetTouchpadSettingsInfo(),
                MouseKeysSettingsInfo = GetMouseKeysSettingsInfo()
            }
        };
    }

    /// <summary>
    /// Returns true for a non-zero integer, false for zero, and null when the key is missing, the
    /// value is absent or not a DWORD, or the read throws; each null case is logged as an error.
    /// </summary>
    private bool? GetRegistryBoolValue(string keyPath, string valueName)
    {
        try
        {
            using var key = RegistryHelper.OpenRegistryKeyFromFullName(keyPath);
            if (key == null)
            {
                _log.Error($"Registry key not found: {keyPath}");
                return null;
            }

            // Registry DWORDs come back as int, so string, binary or QWORD values fail this test
            // and fall through to the log line below.
            if (key.GetValue(valueName) is int val)
            {
                return val != 0;
            }

            _log.Error($"Registry value '{valueName}' not found or not an integer at '{keyPath}'.");
        }
        catch (Exception ex)
        {
            _log.Error(ex, $"Failed to read registry value '{valueName}' from '{keyPath}'.");
        }

        return null;
    }

    /// Get keyboard setting
    private KeyboardSettings GetKeyboardSettingsInfo()
    {
        // Languages, Filter Keys and Sticky Keys come first; a Filter Keys failure throws before
        // the lock states or the region are read.
        var keyboardSetting = new KeyboardSettings();

        var languages = GetPreferredLanguagesWithLayouts();
        keyboardSetting.PreferredLanguages.AddRange(languages);

        keyboardSetting.FilterKeysSettings = GetFilterKeysSettingsInfo();
        keyboardSetting.StickyKeysSettings = GetStickyKeysSettingsInfo();
        keyboardSetting.KeyboardStatus = new KeyboardStatus();
        // The low bit of GetKeyState is the key's toggle state, so it is 1 while the lock is on
        // whether or not the key is held down.
        keyboardSetting.KeyboardStatus.NumLockState = (PInvoke.User32.GetKeyState(0x90) & 1) != 0;
        keyboardSetting.KeyboardStatus.CapsLockState = (PInvoke.User32.GetKeyState(0x14) & 1) != 0;

        string? country = GetCountryOrRegion();
        // A missing or empty region leaves CountryOrRegion at the default KeyboardSettings gives
        // it.
        if (!string.IsNullOrEmpty(country))
        {
            keyboardSetting.CountryOrRegion = country;
        }

        return keyboardSetting;
    }

    // Get a list of preferred languages and their keyboard layouts as protobuf objects
    private List<KeyboardSettings.Types.LanguagePreference> GetPreferredLanguagesWithLayouts()
    {
        // Grouping by culture name lists each culture once with all its layouts, in order of first
        // appearance; for example two en-US entries with layouts US and United Kingdom give one
        // preference holding both.
        return InputLanguage.InstalledInputLanguages
            .Cast<InputLanguage>()
            .GroupBy(lang => lang.Culture.Name)   // Culture.Name returns like "en-US"
            .Select(group =>
            {
                var languagePref = new KeyboardSettings.Types.LanguagePreference
                {
                    LanguageTag = group.Key,
                    DisplayName = group.First().Culture.DisplayName
                };

                // Add all unique keyboard layouts for this culture
                var layouts = group.Select(lang => lang.LayoutName).Distinct();
                languagePref.KeyboardLayouts.AddRange(layouts);

                return languagePref;
            })
            .ToList();
    }

    /// Get Country / Region setting
    private string? GetCountryOrRegion()
    {
        // A missing Geo key gives null through ?., and a Name value that is not a string gives
        // null through as.
        using var geoKey = Registry.CurrentUser.OpenSubKey(@"Control Panel\International\Geo");

        return geoKey?.GetValue("Name") as string;
    }
    
    // Get Touchpad Settings
    public TouchpadSettings GetTouchpadSettingsInfo()
    {
        // Any exception, including one from opening the key, discards the partly filled data and
        // returns an empty TouchpadSettings.
        try
        {
            var touchpadSettings = new TouchpadSettings();
            using RegistryKey? key = RegistryHelper.OpenRegistryKeyFromFullName(TouchPadPath);

            // When the key is missing the detail fields stay at their defaults and only
            // TouchpadEnabled below is still read.
            if (key != null)
            {
                // Read raw values
                touchpadSettings.CursorSpeed = ReadUIntValue(key, CursorSpeed);
                // Each flag is null when its value is absent or not a DWORD, otherwise true for
                // any non-zero number.
                touchpadSettings.TapsEnabled = ReadBoolValue(key, TapsEnabled);
                touchpadSettings.TwoFingerTapEnabled = ReadBoolValue(key, TwoFingerTapEnabled);
                touchpadSettings.TapAndDragEnabled = ReadBoolValue(key, TapAndDragEnabled);
                touchpadSettings.RightClickZoneEnabled = ReadBoolValue(key, RightClickZoneEnabled);
                touchpadSettings.LeaveTouchpadOnWithMouseConnected = ReadBoolValue(key, LeaveOnWithMouse);
                
                // AAP Threshold - Read as uint then convert to TouchpadSensitivity
                uint? aapValue = ReadUIntValue(key, AAPThreshold);
                // A missing threshold gives Unknown, the same result as an unrecognised
                // number.
                touchpadSettings.Sensitivity = aapValue.HasValue ? ToTouchpadSensitivity(aapValue.Value) : TouchpadSensitivity.Unknown;
            }
            else
            {
                _log.Info("Failed to open registry key: PrecisionTouchPad");
            }

            // GetRegistryBoolValue catches and logs its own failures and returns null, so this
            // read never reaches the catch below.
            touchpadSettings.TouchpadEnabled = GetRegistryBoolValue(TouchPadStatusPath, Enabled);

            return touchpadSettings;
        }
        catch (Exception ex)
        {
            _log.Error(ex, "Exception while reading touchpad registry settings.");
            return new TouchpadSettings();
        }
    }
    
    // Get Sticky Keys Settings
    public StickyKeysSettings GetStickyKeysSettingsInfo()
    {
        // Registry.GetValue gives the "0" default when the value is absent and null when the key
        // is absent; both, and any non-numeric text, end as 0. For example a stored "37" (0x25)
        // sets the on, hotkey and indicator bits, making IsEnabled, AllowShortcutStickyKeys and
        // ShowIconOnTaskbar true.
        var flagsValue = int.TryParse(Registry.GetValue(StickyKeysPath, Flags, "0")?.ToString(), out var parsedFlags) ? parsedFlags : 0;

        bool isEnabled = (flagsValue & SKF_STICKYKEYSON) != 0;
        bool shortcutEnabled = (flagsValue & SKF_HOTKEYACTIVE) != 0;
        bool showIcon = (flagsValue & SKF_INDICATOR) != 0;
        bool lockModifiers = (flagsValue & SKF_TRISTATE) != 0;
        bool playSound = (flagsValue & SKF_AUDIBLEFEEDBACK) != 0;
        bool turnOffIfTwoKeys = (flagsValue & SKF_TWOKEYSOFF) != 0;

        return new StickyKeysSettings
        {
            IsEnabled = isEnabled,
            AllowShortcutStickyKeys = shortcutEnabled,
            ShowIconOnTaskbar = showIcon,
            LockModifierKeysOnDoublePress = lockModifiers,
            TurnOffOnTwoKeyPress = turnOffIfTwoKeys,
            PlaySoundOnKeyPressAndRelease = playSound
        };
    }

    // Get Filter Keys Settings
    public FilterKeysSettings GetFilterKeysSettingsInfo()
    {
        // cbSize must hold the structure size before the call, since SystemParametersInfo checks
        // it against the buffer it fills through ref.
        var filterKeys = new User32.FILTERKEYS
        {
            cbSize = (uint)Marshal.SizeOf(typeof(User32.FILTERKEYS))
        };

        // On failure the Win32 error code is read at once, before any other call can replace it,
        // and thrown in a plain Exception.
        if (!User32.SystemParametersInfo(User32.SPI.SPI_GETFILTERKEYS, filterKeys.cbSize, ref filterKeys, 0))
        {
            int errorCode = Marshal.GetLastPInvokeError();
            throw new Exception($"Failed to get filter keys settings. Error code: {errorCode}");
        }

        // A clear availability bit makes the method throw DtpException rather than report the
        // feature as off.
        if ((filterKeys.dwFlags & FKF_AVAILABLE) == 0)
        {
            throw new DtpException("The FilterKeys feature is not available");
        }

        // Each sub-option counts as enabled when its time is non-zero, and milliseconds are
        // divided by 1000.0 to give seconds; for example iWaitMSec 1000 gives Slow Keys on with
        // 1.0, and iDelayMSec 0 with iRepeatMSec 500 gives Repeat Keys on with delay 0 and rate
        // 0.5.
        return new FilterKeysSettings
        {
            IsEnabled = (filterKeys.dwFlags & FKF_FILTERKEYSON) != 0,
            KeyboardShortcut = (filterKeys.dwFlags & FKF_HOTKEYACTIVE) != 0,
            ShowIconOnTaskbar = (filterKeys.dwFlags & FKF_INDICATOR) != 0,
            BeepOnKeyPress = (filterKeys.dwFlags & FKF_CLICKON) != 0,
            SlowKeys = new SlowKeysOptions
            {
                IsEnabled = filterKeys.iWaitMSec != 0,
                AcceptanceDelaySeconds = filterKeys.iWaitMSec / 1000.0
            },
            BounceKeys = new BounceKeysOptions
            {
                IsEnabled = filterKeys.iBounceMSec != 0,
                DelaySeconds = filterKeys.iBounceMSec / 1000.0
            },
            RepeatKeys = new RepeatKeysOptions
            {
                IsEnabled = filterKeys.iDelayMSec > 0 || filterKeys.iRepeatMSec != 0,
                DelaySeconds = filterKeys.iDelayMSec / 1000.0,
                RateSeconds = filterKeys.iRepeatMSec / 1000.0
            }
        };
    }

    // Get Mouse Keys Settings
    public MouseKeysSettings GetMouseKeysSettingsInfo()
    {
        bool isEnabled = false;
        bool useNumLockOn = false;
        bool showTaskbarIcon = false;
        bool holdCtrlToSlowDown = false;
        int mouseSpeed = 0;
        int mouseAcceleration = 0;

        // Same parsing as Sticky Keys: an absent key, absent value or non-numeric text gives 0,
        // which makes every option false except OnlyUseWhenNumLockOn.
        var flagsValue = int.TryParse(Registry.GetValue(MouseKeysPath, Flags, "0")?.ToString(), out var parsedFlags) ? parsedFlags : 0;
        
        isEnabled = (flagsValue & MKF_MOUSEKEYSON) != 0;
        // Inverted test: the option is true when the REPLACENUMBERS bit is clear, so flags "1"
        // give both IsEnabled and OnlyUseWhenNumLockOn true.
        useNumLockOn = (flagsValue & MKF_REPLACENUMBERS) == 0;
        showTaskbarIcon = (flagsValue & MKF_INDICATOR) != 0;
        holdCtrlToSlowDown = (flagsValue & MKF_MODIFIERS) != 0;
        
        // Both values use the same fallback to 0 and are stored unscaled as speed and
        // acceleration.
        mouseSpeed = int.TryParse(Registry.GetValue(MouseKeysPath, "MaximumSpeed", "0")?.ToString(), out var parsedSpeed) ? parsedSpeed : 0;

        mouseAcceleration = int.TryParse(Registry.GetValue(MouseKeysPath, "TimeToMaximumSpeed", "0")?.ToString(), out var parsedAcceleration) ? parsedAcceleration : 0;

        return new MouseKeysSettings
        {
            IsEnabled = isEnabled,
            OnlyUseWhenNumLockOn = useNumLockOn,
            ShowIconOnTaskbar = showTaskbarIcon,
            HoldCtrlSpeedShiftSlow = holdCtrlToSlowDown,
            MouseKeysSpeed = (uint)mouseSpeed,
            MouseKeysAcceleration = (uint)mouseAcceleration
        };
    }


    /// <summary>
    /// Only a value stored as a DWORD gives a number; absent or other-typed values give null.
    /// </summary>
    private static uint? ReadUIntValue(RegistryKey key, string name)
    {
        var value = key.GetValue(name);
        return value is int i ? (uint?)i : null;
    }

    /// <summary>
    /// Same DWORD test as ReadUIntValue, with any non-zero number meaning true.
    /// </summary>
    private static bool? ReadBoolValue(RegistryKey key, string name)
    {
        var value = key.GetValue(name);
        return value is int i ? i != 0 : null;
    }


    /// Converts a raw uint (from registry) into TouchpadSensitivity enum
    private TouchpadSensitivity ToTouchpadSensitivity(uint sensitivity)
    {
        // The raw number must match a defined enum member; any other value is logged and mapped to
        // Unknown.
        if (Enum.IsDefined(typeof(TouchpadSensitivity), (int)sensitivity))
        {
            return (TouchpadSensitivity)(int)sensitivity;
        }

        _log.Warning($"Unknown touchpad sensitivity value: {sensitivity}");
        return TouchpadSensitivity.Unknown;
    }
}
