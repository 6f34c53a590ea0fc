using CommunityToolkit.Mvvm.ComponentModel;
using Torritix.Client.Framework.Common;

namespace SOLTARIX.UI.Plugin.ViewModels;

/// <summary>
/// The add-device page: its steps stack when the window is narrower than the break point.
/// </summary>
public partial class AddDeviceViewModel : PeripheralViewModel
{
    [ObservableProperty]
    private bool _smallSizeWindow;

    public AddDeviceViewModel(ILog log, IConsole console = null)
        : base(log, console)
    {
    }
}
