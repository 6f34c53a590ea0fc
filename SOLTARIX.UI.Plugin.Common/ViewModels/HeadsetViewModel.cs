using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using SOLTARIX.SA.Common;
using SOLTARIX.UI.Common;
using SOLTARIX.UI.Common.Models;
using Torritix.Client.Framework.Common;
using Torritix.TechHub.Commodity.Peripheral;

namespace SOLTARIX.UI.Plugin.ViewModels;

/// <summary>
/// The headset page: the headset's equalizer bands, noise cancellation, sidetone, and what IT locked.
/// The headset's values are the device manager's properties of the same names as the headset
/// commodity's (IsPresetsSupported, Band1Gain ... Band5Gain, MicNoiseCancellation, MicNCIncoming,
/// Sidetone, SidetoneLevel).
/// </summary>
public partial class HeadsetViewModel : PeripheralViewModel
{
    public readonly HeadsetDeviceManager _deviceManager;

    public bool _isRestoreEnable;

    private bool _isAncModeLockedVisible;

    private bool _isMicCancelLockedVisible;

    private bool _ancEnabled = true;

    private bool _micTabStopped = true;

    [ObservableProperty]
    private bool _isDarkTheme;

    public HeadsetViewModel(ILog log, IConsole console = null)
        : base(log, console)
    {
        _deviceManager = new HeadsetDeviceManager(this);
    }

    /// <summary>
    /// Raised when the headset's values change.
    /// </summary>
    public event EventHandler HeadsetSettingChanged;

    public UILayout UILayout { get; set; } = UILayout.TwoView;

    public Device_Peripherals CurrentDeviceInfo { get; private set; }

    public HeadsetDeviceInfoDTP DeviceInfoDTP { get; private set; }

    public bool isAncEnabled
    {
        get => _ancEnabled;
        set => SetProperty(ref _ancEnabled, value);
    }

    public bool isMicTabStopped
    {
        get => _micTabStopped;
        set => SetProperty(ref _micTabStopped, value);
    }

    public Visibility isAncModeLocked
    {
        get => _isAncModeLockedVisible ? Visibility.Visible : Visibility.Collapsed;
        set => SetProperty(ref _isAncModeLockedVisible, value == Visibility.Visible);
    }

    public Visibility isMicCancelLocked
    {
        get => _isMicCancelLockedVisible ? Visibility.Visible : Visibility.Collapsed;
        set => SetProperty(ref _isMicCancelLockedVisible, value == Visibility.Visible);
    }

    /// <summary>
    /// The switches of the headset's settings (the slider of its sidetone level): they show the headset's
    /// value and set it on the headset, as the band gains are set.
    /// </summary>
    public bool MicNoiseCancellation
    {
        get => DeviceInfoDTP?.MicNoiseCancellation == true;
        set => _deviceManager.Set(CurrentDeviceInfo?.ID, nameof(MicNoiseCancellation), headset => headset.MicNoiseCancellation = value);
    }

    public bool MicNCIncoming
    {
        get => DeviceInfoDTP?.MicNCIncoming == true;
        set => _deviceManager.Set(CurrentDeviceInfo?.ID, nameof(MicNCIncoming), headset => headset.MicNCIncoming = value);
    }

    public bool Sidetone
    {
        get => DeviceInfoDTP?.Sidetone == true;
        set => _deviceManager.Set(CurrentDeviceInfo?.ID, nameof(Sidetone), headset => headset.Sidetone = value);
    }

    public int SidetoneLevel
    {
        get => DeviceInfoDTP?.SidetoneLevel ?? 0;
        set => _deviceManager.Set(CurrentDeviceInfo?.ID, nameof(SidetoneLevel), headset => headset.SidetoneLevel = value);
    }

    /// <summary>
    /// Shows the headset: its values are read and its modules told.
    /// </summary>
    public void SetCurrentDevice(Device_Peripherals device)
    {
        CurrentDeviceInfo = device;
        Model = device?.Name ?? string.Empty;
        DeviceInfoDTP = device == null ? null : new HeadsetDeviceInfoDTP(device.Properties);
        SetSelectedHomeDevice(device == null ? null : new HomeDevice { ID = device.ID, Name = device.Name });
        HeadsetSettingChanged?.Invoke(this, EventArgs.Empty);
        OnPropertyChanged(nameof(MicNoiseCancellation));
        OnPropertyChanged(nameof(MicNCIncoming));
        OnPropertyChanged(nameof(Sidetone));
        OnPropertyChanged(nameof(SidetoneLevel));
    }
}

/// <summary>
/// The headset's equalizer, microphone noise cancellation and sidetone as the device manager reports them.
/// </summary>
public class HeadsetDeviceInfoDTP
{
    public HeadsetDeviceInfoDTP(IReadOnlyDictionary<string, string> properties)
    {
        IsPresetsSupported = properties.TryGetValue(nameof(IsPresetsSupported), out string supported) && bool.TryParse(supported, out bool isSupported) && isSupported;
        int Gain(int band) => properties.TryGetValue($"Band{band}Gain", out string value) && int.TryParse(value, out int gain) ? gain : 0;
        bool On(string name) => properties.TryGetValue(name, out string value) && bool.TryParse(value, out bool on) && on;
        Band1Gain = Gain(1);
        Band2Gain = Gain(2);
        Band3Gain = Gain(3);
        Band4Gain = Gain(4);
        Band5Gain = Gain(5);
        MicNoiseCancellation = On(nameof(MicNoiseCancellation));
        MicNCIncoming = On(nameof(MicNCIncoming));
        Sidetone = On(nameof(Sidetone));
        SidetoneLevel = properties.TryGetValue(nameof(SidetoneLevel), out string level) && int.TryParse(level, out int sidetoneLevel) ? sidetoneLevel : 0;
    }

    public bool IsPresetsSupported { get; }

    public int Band1Gain { get; }

    public int Band2Gain { get; }

    public int Band3Gain { get; }

    public int Band4Gain { get; }

    public int Band5Gain { get; }

    public bool MicNoiseCancellation { get; }

    public bool MicNCIncoming { get; }

    public bool Sidetone { get; }

    public int SidetoneLevel { get; }
}

/// <summary>
/// Sets the headset's equalizer bands and its other settings on the headset, through its headset commodity.
/// </summary>
public class HeadsetDeviceManager
{
    private readonly HeadsetViewModel _vm;

    public HeadsetDeviceManager(HeadsetViewModel vm)
    {
        _vm = vm;
    }

    public Task SetBand1GainAsync(string deviceId, int gain) => SetBandGainAsync(deviceId, 1, headset => headset.Band1Gain = gain);

    public Task SetBand2GainAsync(string deviceId, int gain) => SetBandGainAsync(deviceId, 2, headset => headset.Band2Gain = gain);

    public Task SetBand3GainAsync(string deviceId, int gain) => SetBandGainAsync(deviceId, 3, headset => headset.Band3Gain = gain);

    public Task SetBand4GainAsync(string deviceId, int gain) => SetBandGainAsync(deviceId, 4, headset => headset.Band4Gain = gain);

    public Task SetBand5GainAsync(string deviceId, int gain) => SetBandGainAsync(deviceId, 5, headset => headset.Band5Gain = gain);

    private Task SetBandGainAsync(string deviceId, int band, Action<IHeadsetCommodity> set)
    {
        Set(deviceId, $"band {band}", set);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Sets the headset's setting of the name on the headset.
    /// </summary>
    public void Set(string deviceId, string setting, Action<IHeadsetCommodity> set)
    {
        _vm._log?.Info($"[HeadsetDeviceManager] {setting} of {deviceId}");
        _vm.OnDevice("TorritixPeripheral.Headset", deviceId, headset => headset.DeviceItems, headset => headset.DeviceItemsEx, set);
    }
}
