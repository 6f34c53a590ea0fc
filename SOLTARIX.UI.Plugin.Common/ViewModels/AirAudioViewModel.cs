using System.Collections.ObjectModel;
using System.Text.Json;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using SOLTARIX.SA.Common;
using SOLTARIX.UI.Common;
using SOLTARIX.UI.Common.Models;
using Torritix.Client.Framework.Common;

namespace SOLTARIX.UI.Plugin.ViewModels;

/// <summary>
/// The earbuds' page: their settings, wear detection and the actions their gestures run. The
/// earbuds' properties "GestureControlAssignedAction" and "DefaultGestureControlAssignedAction"
/// hold the assigned and the default actions (JSON lists of GestureControlAssignedAction).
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
    /// The selected earbud's gestures: each with its action (Tag) and its default action.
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
    /// Shows the earbuds: their values are read and the modules told.
    /// </summary>
    public void SetCurrentDevice(Device_Peripherals device)
    {
        CurrentDeviceInfo = device;
        Name = device?.Name ?? string.Empty;
        Model = Property("ModelNumber") ?? Name;
        FirmwareVersion2 = Property("FirmwareVersionCase") ?? string.Empty;
        _assigned = Actions("GestureControlAssignedAction");
        _defaults = Actions("DefaultGestureControlAssignedAction");
        UpdateResetToDefault();
        SetSelectedHomeDevice(device == null ? null : new HomeDevice { ID = device.ID, Name = device.Name });
    }

    private string Property(string name) => CurrentDeviceInfo?.Properties != null && CurrentDeviceInfo.Properties.TryGetValue(name, out string value) ? value : null;

    private List<GestureControlAssignedAction> Actions(string property)
    {
        string json = Property(property);
        try
        {
            return string.IsNullOrEmpty(json) ? new List<GestureControlAssignedAction>() : JsonSerializer.Deserialize<List<GestureControlAssignedAction>>(json);
        }
        catch (JsonException ex)
        {
            _log?.Error(ex, $"[AirAudioViewModel] {property} can't be read");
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

    public Task<bool> GetEarBudsSettingRefresh(int earbud)
    {
        SelectedEarbud = earbud;
        RefreshEarbudControlsActions();
        return Task.FromResult(true);
    }

    private void RefreshEarbudControlsActions()
    {
        EarbudControlsActions.Clear();
        foreach (GestureControlAssignedAction action in _assigned.Where(a => a.Earbud == SelectedEarbud))
        {
            GestureControlAssignedAction standard = Default(action);
            EarbudControlsActions.Add(new ElemItem
            {
                Title = action.Gesture,
                SettingTitle = action.Gesture,
                SettingActionName = action.Action,
                DefaultSettingActionName = standard?.Action,
                Tag = action,
                DefaultAction = standard,
            });
        }
    }

    private GestureControlAssignedAction Default(GestureControlAssignedAction action) => _defaults.FirstOrDefault(d => d.Earbud == action.Earbud && d.Gesture == action.Gesture);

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
    /// Assigns the action to its earbud's gesture; the earbuds' values take it.
    /// </summary>
    public bool SetAirAudioGestureControlAssignedActionAsync(GestureControlAssignedAction action)
    {
        if (action == null || CurrentDeviceInfo == null)
        {
            return false;
        }
        _assigned.RemoveAll(a => a.Earbud == action.Earbud && a.Gesture == action.Gesture);
        _assigned.Add(new GestureControlAssignedAction { Earbud = action.Earbud, Gesture = action.Gesture, Action = action.Action });
        CurrentDeviceInfo.Properties["GestureControlAssignedAction"] = JsonSerializer.Serialize(_assigned);
        UpdateResetToDefault();
        return true;
    }

    public void UpdateResetToDefault()
    {
        IsResetToDefaultEnabled = _assigned.Any(a => Default(a) is GestureControlAssignedAction standard && standard.Action != a.Action);
    }

    /// <summary>
    /// Gives the selected earbud's gestures their default actions.
    /// </summary>
    public void RestoreActionToDefault(bool isRestore)
    {
        if (isRestore)
        {
            Restore(_defaults.Where(d => d.Earbud == SelectedEarbud));
        }
    }

    /// <summary>
    /// Gives every gesture its default action.
    /// </summary>
    public void RestoreToDefault(bool isRestore)
    {
        if (isRestore)
        {
            Restore(_defaults);
        }
    }

    private void Restore(IEnumerable<GestureControlAssignedAction> defaults)
    {
        foreach (GestureControlAssignedAction standard in defaults.ToList())
        {
            SetAirAudioGestureControlAssignedActionAsync(standard);
        }
        RefreshEarbudControlsActions();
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
