using CommunityToolkit.Mvvm.ComponentModel;

namespace SOLTARIX.UI.Common.ViewModels;

/// <summary>
/// The application window's state that the pages share: the blur over the page while a popup
/// shows, and whether the window's close button shows.
/// </summary>
public partial class AppViewModel : ObservableObject
{
    [ObservableProperty]
    private double _blurAmount;

    [ObservableProperty]
    private bool _isShowCloseBtn = true;
}
