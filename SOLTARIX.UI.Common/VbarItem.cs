using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;

namespace SOLTARIX.UI.Common;

/// <summary>
/// A side-bar item made from a module group; Id is the group's index.
/// </summary>
public partial class VbarItem : ObservableObject
{
    [ObservableProperty]
    private int _id;

    [ObservableProperty]
    private string _text;

    [ObservableProperty]
    private ImageSource _icon;

    [ObservableProperty]
    private Canvas _iconCanvas;

    [ObservableProperty]
    private bool _isEnabled = true;

    [ObservableProperty]
    private bool _isSelected;

    private bool _isTooltipVisible;

    [ObservableProperty]
    private string _tooltipText;

    // Kept as a flag, so that the item's logic runs where the UI's types don't load.
    public Visibility TooltipVisibility
    {
        get => _isTooltipVisible ? Visibility.Visible : Visibility.Collapsed;
        set => SetProperty(ref _isTooltipVisible, value == Visibility.Visible);
    }
}

/// <summary>
/// The side-bar icons that CanvasIconCreator draws.
/// </summary>
public enum VbarIcon
{
    PeripheralDevice,
    AudioSwitch,
}

public enum OSThemeEnum
{
    Light,
    Dark,
}

/// <summary>
/// How a page lays out its modules.
/// </summary>
public enum UILayout
{
    TwoView,
    Tabbed,
}
