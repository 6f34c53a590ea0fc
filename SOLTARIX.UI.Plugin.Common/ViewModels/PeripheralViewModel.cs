using System.Collections.ObjectModel;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json.Linq;
using SOLTARIX.UI.Common;
using SOLTARIX.UI.Common.Interfaces;
using SOLTARIX.UI.Common.Models;
using SOLTARIX.UI.Interfaces;
using Torritix.Client.Framework.Common;
using Torritix.TechHub.Commodity;

namespace SOLTARIX.UI.Plugin.ViewModels;

/// <summary>
/// A page's view model as the owner of its modules: the side bar made from the module groups,
/// the group selected (-1: none, the landing view), and the modules' lifecycle. Selecting a group
/// deactivates the modules shown before and activates the group's; a change of the page's device
/// is handed to every module.
/// </summary>
public abstract partial class PeripheralViewModel : ObservableObject, IPeripheralViewModel, IModuleOwner
{
    public readonly ILog _log;

    protected readonly IConsole _console;

    private List<ModuleGroup> _moduleGroups = new List<ModuleGroup>();

    private List<ISoltarixModule> _activeModules = new List<ISoltarixModule>();

    [ObservableProperty]
    private int _vbarSelectedIndex = -1;

    [ObservableProperty]
    private double _rightFrameWidthFrom;

    [ObservableProperty]
    private double _rightFrameWidthTo;

    [ObservableProperty]
    private bool _isLandingMode = true;

    [ObservableProperty]
    private object _currentRightView;

    [ObservableProperty]
    private string _model = string.Empty;

    protected PeripheralViewModel(ILog log, IConsole console)
    {
        _log = log;
        _console = console;
        GoBackClickedCommand = new RelayCommand(OnGoBackClicked);
    }

    public ICommand VbarItemClickCommand { get; set; }

    public ICommand GoBackClickedCommand { get; }

    public ObservableCollection<VbarItem> VbarItems { get; } = new ObservableCollection<VbarItem>();

    /// <summary>
    /// The headers of the selected group's modules.
    /// </summary>
    public List<string> RightViewHeaders => VbarSelectedIndex >= 0 && VbarSelectedIndex < _moduleGroups.Count ? _moduleGroups[VbarSelectedIndex].Headers : null;

    public List<ModuleGroup> ModuleGroups
    {
        get => _moduleGroups;
        set
        {
            _moduleGroups = value ?? new List<ModuleGroup>();
            foreach (ISoltarixModule module in _moduleGroups.SelectMany(group => group.Modules))
            {
                module.ModuleOwner = this;
            }
            BuildVbarItems();
            OnPropertyChanged();
        }
    }

    private void BuildVbarItems()
    {
        VbarItems.Clear();
        for (int i = 0; i < _moduleGroups.Count; i++)
        {
            VbarItems.Add(new VbarItem { Id = i, Text = _moduleGroups[i].GroupName, Icon = _moduleGroups[i].GroupIcon, IconCanvas = _moduleGroups[i].GroupIconCanvas });
        }
    }

    public void SetLadningMode(bool isLandingMode)
    {
        IsLandingMode = isLandingMode;
    }

    /// <summary>
    /// Shows the selected group: the modules shown before are deactivated, the group's modules
    /// activated, and the first one's right view shown.
    /// </summary>
    public void SelectVBar()
    {
        foreach (ISoltarixModule module in _activeModules)
        {
            module.IsModuleActive = false;
            module.OnDeactivated();
        }

        _activeModules = VbarSelectedIndex >= 0 && VbarSelectedIndex < _moduleGroups.Count ? _moduleGroups[VbarSelectedIndex].Modules.ToList() : new List<ISoltarixModule>();
        foreach (ISoltarixModule module in _activeModules)
        {
            module.IsModuleActive = true;
            module.OnActivated();
        }

        CurrentRightView = _activeModules.FirstOrDefault()?.GetRightView();
        for (int i = 0; i < VbarItems.Count; i++)
        {
            VbarItems[i].IsSelected = i == VbarSelectedIndex;
        }
        OnPropertyChanged(nameof(RightViewHeaders));
    }

    /// <summary>
    /// Hands the page's device to every module.
    /// </summary>
    protected void SetSelectedHomeDevice(HomeDevice device)
    {
        foreach (ISoltarixModule module in _moduleGroups.SelectMany(group => group.Modules))
        {
            module.SelectedHomeDevice = device;
            module.OnSelectedHomeDeviceChanged();
        }
    }

    /// <summary>
    /// Runs the call on the commodity of the device of the id (<see cref="DeviceLookup.Commodity"/>): the pages
    /// read and write their devices through it. False where the device is not found or the call fails (logged).
    /// </summary>
    internal bool OnDevice<T>(string peripheralItem, string deviceId, Func<T, string[]> items, Func<T, JArray> devices, Action<T> call)
        where T : class, ICommodity
    {
        try
        {
            T commodity = DeviceLookup.Commodity(_console, peripheralItem, deviceId, items, devices);
            if (commodity == null)
            {
                _log?.Info($"[{GetType().Name}] {peripheralItem} has no device {deviceId}");
                return false;
            }
            call(commodity);
            return true;
        }
        catch (Exception ex)
        {
            _log?.Error(ex, $"[{GetType().Name}] {peripheralItem} device {deviceId} can't be reached");
            return false;
        }
    }

    /// <summary>
    /// Leaves the page for the console's home page.
    /// </summary>
    public virtual void OnGoBackClicked()
    {
        _log?.Info($"[{GetType().Name}] OnGoBackClicked");
        _console?.ShowHomePage();
    }
}
