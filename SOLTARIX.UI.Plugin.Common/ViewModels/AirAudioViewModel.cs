using System.Collections.ObjectModel;
using System.Text;
using System.Text.Json;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using SOLTARIX.SA.Common;
using SOLTARIX.UI.Common;
using SOLTARIX.UI.Common.Models;
using Torritix.Client.Framework.Common;
using Torritix.TechHub.Commodity.Peripheral;

namespace SOLTARIX.UI.Plugin.ViewModels;

/// <summary>
/// The earbuds' page: their settings, wear detection and the actions their gestures run. The
/// earbuds' properties "GestureControlAssignedAction" and "DefaultGestureControlAssignedAction"
/// hold the assigned and the supported actions (JSON lists of GestureControlAssignedAction): the
/// latter every action that each earbud's gesture can take, the first of a gesture its default; an
/// action is assigned, and the defaults restored, on the earbuds through their commodity. Their
/// settings switches show the earbuds' properties of the commodity's member names and set those members the same way.
/// </summary>
public partial class AirAudioViewModel : PeripheralViewModel
{
    private List<GestureControlAssignedAction> _assigned = new List<GestureControlAssignedAction>();

    private List<GestureControlAssignedAction> _defaults = new List<GestureControlAssignedAction>();

    private bool _isWearLockedVisible;

    private bool _wearTabStopped = true;

    [ObservableProperty]
    private string _name = string.Empty;

    [ObservableProperty]
    private string _firmwareVersion2 = string.Empty;

    [ObservableProperty]
    private bool _deviceSettingsDownloadTorritixAudioPageShow = true;

    [ObservableProperty]
    private string _selectedKey = string.Empty;

    [ObservableProperty]
    private int _selectedEarbud = -1;

    [ObservableProperty]
    private ElemItem _setting_Infos;

    [ObservableProperty]
    private bool _isResetToDefaultEnabled;

    [ObservableProperty]
    private string _keyImageFile;

    [ObservableProperty]
    private bool _settingEarbar_ROpen;

    [ObservableProperty]
    private bool _settingEarbar_LOpen;

    [ObservableProperty]
    private bool _infoPopupOpen;

    public AirAudioViewModel(ILog log, IConsole console = null)
        : base(log, console)
    {
    }

    public string RegPath => @"SOFTWARE\Torritix\SOLTARIX\AirAudio";

    public string RegKeyForQRCode => "QRCodeClosed";

    public Device_Peripherals CurrentDeviceInfo { get; private set; }

    /// <summary>
    /// The selected earbud's gestures: each with its action (Tag), its default action and, as its
    /// items (level 1), the actions it supports, the assigned one checked.
    /// </summary>
    public ObservableCollection<ElemItem> EarbudControlsActions { get; } = new ObservableCollection<ElemItem>();

    public Visibility isWearLocked
    {
        get => _isWearLockedVisible ? Visibility.Visible : Visibility.Collapsed;
        set => SetProperty(ref _isWearLockedVisible, value == Visibility.Visible);
    }

    public bool isWearTabStopped
    {
        get => _wearTabStopped;
        set => SetProperty(ref _wearTabStopped, value);
    }

    /// <summary>
    /// The switches of the earbuds' wear detection, of what it does and of their automatic power off: they show the
    /// earbuds' value and set it on the earbuds, as a gesture's action is set.
    /// </summary>
    public bool WearDetection
    {
        get => IsOn(nameof(WearDetection));
        set => Earbuds(earbuds => earbuds.WearDetection = value);
    }

    public bool IsWearDetectionPauseMusicEnabled
    {
        get => IsOn(nameof(IsWearDetectionPauseMusicEnabled));
        set => Earbuds(earbuds => earbuds.IsWearDetectionPauseMusicEnabled = value);
    }

    public bool IsWearDetectionMuteMicEnabled
    {
        get => IsOn(nameof(IsWearDetectionMuteMicEnabled));
        set => Earbuds(earbuds => earbuds.IsWearDetectionMuteMicEnabled = value);
    }

    public bool IsWearDetectionAnswerCallsEnabled
    {
        get => IsOn(nameof(IsWearDetectionAnswerCallsEnabled));
        set => Earbuds(earbuds => earbuds.IsWearDetectionAnswerCallsEnabled = value);
    }

    /// <summary>
    /// Quick pause on: the earbuds' WearDetectionQuickPause is On (1; Off is 0).
    /// </summary>
    public bool WearDetectionQuickPause
    {
        get => Property(nameof(WearDetectionQuickPause)) == "On";
        set => Earbuds(earbuds => earbuds.WearDetectionQuickPause = value ? 1 : 0);
    }

    public bool IsAutoPowerOffEnabled
    {
        get => IsOn(nameof(IsAutoPowerOffEnabled));
        set => Earbuds(earbuds => earbuds.IsAutoPowerOffEnabled = value);
    }

    /// <summary>
    /// Shows the earbuds: their values (the selected earbud's gestures too) are read and the modules told.
    /// </summary>
    public void SetCurrentDevice(Device_Peripherals device)
    {
        CurrentDeviceInfo = device;
        Name = device?.Name ?? string.Empty;
        Model = Property("ModelNumber") ?? Name;
        FirmwareVersion2 = Property("FirmwareVersionCase") ?? string.Empty;
        _assigned = Actions(Property("GestureControlAssignedAction"));
        _defaults = Actions(Property("DefaultGestureControlAssignedAction"));
        UpdateResetToDefault();
        RefreshEarbudControlsActions();
        SetSelectedHomeDevice(device == null ? null : new HomeDevice { ID = device.ID, Name = device.Name });
        OnPropertyChanged(nameof(WearDetection));
        OnPropertyChanged(nameof(IsWearDetectionPauseMusicEnabled));
        OnPropertyChanged(nameof(IsWearDetectionMuteMicEnabled));
        OnPropertyChanged(nameof(IsWearDetectionAnswerCallsEnabled));
        OnPropertyChanged(nameof(WearDetectionQuickPause));
        OnPropertyChanged(nameof(IsAutoPowerOffEnabled));
    }

    private string Property(string name) => CurrentDeviceInfo?.Properties != null && CurrentDeviceInfo.Properties.TryGetValue(name, out string value) ? value : null;

    private bool IsOn(string name) => bool.TryParse(Property(name), out bool on) && on;

    private List<GestureControlAssignedAction> Actions(string json)
    {
        try
        {
            return string.IsNullOrEmpty(json) ? new List<GestureControlAssignedAction>() : JsonSerializer.Deserialize<List<GestureControlAssignedAction>>(json);
        }
        catch (JsonException ex)
        {
            _log?.Error(ex, $"[AirAudioViewModel] gesture actions can't be read: {json}");
            return new List<GestureControlAssignedAction>();
        }
    }

    /// <summary>
    /// Shows the gestures of the earbud (0 left, 1 right).
    /// </summary>
    public void SetEarbudControlsActions(int earbud)
    {
        SelectedEarbud = earbud;
        RefreshEarbudControlsActions();
    }

    /// <summary>
    /// Reads the earbuds' assigned actions again and shows the earbud's gestures.
    /// </summary>
    public Task<bool> GetEarBudsSettingRefresh(int earbud)
    {
        SelectedEarbud = earbud;
        bool read = Earbuds(earbuds => _assigned = Actions(Encoding.UTF8.GetString(earbuds.GestureControlAssignedActionList ?? Array.Empty<byte>())));
        UpdateResetToDefault();
        RefreshEarbudControlsActions();
        return Task.FromResult(read);
    }

    private bool Earbuds(Action<IAirAudioCommodity> call) => OnDevice("TorritixPeripheral.AirAudio", CurrentDeviceInfo?.ID, earbuds => earbuds.DeviceItems, earbuds => earbuds.DeviceItemsEx, call);

    private void RefreshEarbudControlsActions()
    {
        EarbudControlsActions.Clear();
        foreach (GestureControlAssignedAction action in _assigned.Where(a => a.Earbud == SelectedEarbud))
        {
            GestureControlAssignedAction standard = Default(action);
            var gesture = new ElemItem
            {
                Title = action.Gesture,
                SettingTitle = action.Gesture,
                SettingActionName = action.Action,
                DefaultSettingActionName = standard?.Action,
                Tag = action,
                DefaultAction = standard,
            };
            foreach (GestureControlAssignedAction supported in Supported(action))
            {
                gesture.EItems.Add(new ElemItem
                {
                    Level = 1,
                    SettingTitle = action.Gesture,
                    SettingActionName = supported.Action,
                    DefaultSettingActionName = standard.Action,
                    Tag = supported,
                    DefaultAction = standard,
                    IsChecked = supported.Action == action.Action,
                });
            }
            EarbudControlsActions.Add(gesture);
        }
    }

    private IEnumerable<GestureControlAssignedAction> Supported(GestureControlAssignedAction action) => _defaults.Where(d => d.Earbud == action.Earbud && d.Gesture == action.Gesture);

    private GestureControlAssignedAction Default(GestureControlAssignedAction action) => Supported(action).FirstOrDefault();

    /// <summary>
    /// Marks the gestures that run their default action.
    /// </summary>
    public void SetDefualChecked(int earbud)
    {
        foreach (ElemItem item in EarbudControlsActions)
        {
            item.IsChecked = item.DefaultAction is GestureControlAssignedAction standard && standard.Action == item.SettingActionName;
        }
    }

    /// <summary>
    /// Assigns the action to its earbud's gesture on the earbuds (the action's JSON, UTF-8).
    /// </summary>
    public bool SetAirAudioGestureControlAssignedActionAsync(GestureControlAssignedAction action)
    {
        return action != null && Earbuds(earbuds => earbuds.GestureControlAssignedAction = JsonSerializer.SerializeToUtf8Bytes(action));
    }

    public void UpdateResetToDefault()
    {
        IsResetToDefaultEnabled = _assigned.Any(a => Default(a) is GestureControlAssignedAction standard && standard.Action != a.Action);
    }

    /// <summary>
    /// Gives the selected earbud's gestures (0 left, 1 right) their default actions.
    /// </summary>
    public void RestoreActionToDefault(bool isRestore)
    {
        if (isRestore)
        {
            Earbuds(earbuds =>
            {
                if (SelectedEarbud == 0)
                {
                    earbuds.ResetGestureControlActionsLeft = true;
                }
                else
                {
                    earbuds.ResetGestureControlActionsRight = true;
                }
            });
            GetEarBudsSettingRefresh(SelectedEarbud);
        }
    }

    /// <summary>
    /// Gives every gesture its default action.
    /// </summary>
    public void RestoreToDefault(bool isRestore)
    {
        if (isRestore)
        {
            Earbuds(earbuds => earbuds.ResetGestureControlActions = true);
            GetEarBudsSettingRefresh(SelectedEarbud);
        }
    }

    /// <summary>
    /// The image of the earbud's key: plain, hovered or selected.
    /// </summary>
    public void RefreshKeyImageFile(string key, bool isHover, bool isSelected)
    {
        KeyImageFile = string.IsNullOrEmpty(key) ? null : $"{key.Replace(" ", string.Empty)}{(isSelected ? "_Selected" : isHover ? "_Hover" : string.Empty)}.png";
    }

    public void CloseOtherPopup()
    {
        SettingEarbar_ROpen = false;
        SettingEarbar_LOpen = false;
        InfoPopupOpen = false;
    }

    public void ClosePop()
    {
        SettingEarbar_ROpen = false;
        SettingEarbar_LOpen = false;
    }

    public void UpdatePopupUI()
    {
        OnPropertyChanged(nameof(Setting_Infos));
    }

    /// <summary>
    /// Whether typed text may go into the search box: letters, digits and spaces.
    /// </summary>
    public bool CheckChar(string text) => !string.IsNullOrEmpty(text) && text.All(c => char.IsLetterOrDigit(c) || c == ' ');
}

/// <summary>
/// The action a gesture of an earbud (0 left, 1 right) runs.
/// </summary>
public class GestureControlAssignedAction
{
    public int Earbud { get; set; }

    public string Gesture { get; set; }

    public string Action { get; set; }
}
