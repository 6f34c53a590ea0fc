using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using Torritix.Client.Framework.Common;

namespace SOLTARIX.UI.Plugin.ViewModels;

/// <summary>
/// The mouse page: its DPI presets and the slots that show them, in ascending or descending order,
/// followed by the empty slots a new preset can go to.
/// </summary>
public partial class MouseViewModel : PeripheralViewModel
{
    /// <summary>
    /// How many presets the DPI switch holds.
    /// </summary>
    public const int DPIButtonSlotCount = 5;

    [ObservableProperty]
    private double _currentValue;

    [ObservableProperty]
    private bool _saveDPISwitchFlag;

    [ObservableProperty]
    private bool _isShowingDPISwitch;

    private bool _isAscending = true;

    public MouseViewModel(ILog log, IConsole console = null)
        : base(log, console)
    {
    }

    public ObservableCollection<PresetData> PresetList { get; } = new ObservableCollection<PresetData>();

    public ObservableCollection<DPIButtonSlot> DPIButtonSlots { get; } = new ObservableCollection<DPIButtonSlot>();

    /// <summary>
    /// The order of the presets; changing it orders them again.
    /// </summary>
    public bool IsAscending
    {
        get => _isAscending;
        set
        {
            if (SetProperty(ref _isAscending, value))
            {
                UpdateAscendingDescending();
            }
        }
    }

    /// <summary>
    /// Orders the presets and fills the slots: the presets first, then empty slots, all enabled.
    /// </summary>
    public void UpdateAscendingDescending()
    {
        List<PresetData> ordered = IsAscending ? PresetList.OrderBy(p => p.PresetValue).ToList() : PresetList.OrderByDescending(p => p.PresetValue).ToList();
        for (int i = 0; i < ordered.Count; i++)
        {
            PresetList.Move(PresetList.IndexOf(ordered[i]), i);
        }

        DPIButtonSlots.Clear();
        for (int i = 0; i < Math.Max(DPIButtonSlotCount, ordered.Count); i++)
        {
            DPIButtonSlots.Add(i < ordered.Count ? new DPIButtonSlot { Value = ordered[i].PresetValue } : new DPIButtonSlot { IsEmpty = true });
        }
    }

    /// <summary>
    /// A DPI preset.
    /// </summary>
    public class PresetData
    {
        public PresetData(double presetValue)
        {
            PresetValue = presetValue;
        }

        public double PresetValue { get; }
    }

    /// <summary>
    /// A slot of the DPI switch: a preset's value, or empty.
    /// </summary>
    public partial class DPIButtonSlot : ObservableObject
    {
        [ObservableProperty]
        private double _value;

        [ObservableProperty]
        private bool _isEmpty;

        [ObservableProperty]
        private bool _isEnabled = true;
    }
}
