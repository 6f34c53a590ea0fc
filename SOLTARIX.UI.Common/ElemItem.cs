using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;

namespace SOLTARIX.UI.Common;

/// <summary>
/// An entry of a settings tree: a group (Level 0) or an action that can be checked; Tag holds the
/// action it assigns, DefaultAction the one that removing it restores.
/// </summary>
public partial class ElemItem : ObservableObject
{
    [ObservableProperty]
    private string _title;

    [ObservableProperty]
    private string _settingTitle;

    [ObservableProperty]
    private string _settingActionName;

    [ObservableProperty]
    private string _defaultSettingActionName;

    [ObservableProperty]
    private bool _isChecked;

    [ObservableProperty]
    private bool _isExpanded;

    public int Level { get; set; }

    public object Tag { get; set; }

    public object DefaultAction { get; set; }

    public ObservableCollection<ElemItem> EItems { get; } = new ObservableCollection<ElemItem>();

    public bool HasItems => EItems.Count > 0;
}
