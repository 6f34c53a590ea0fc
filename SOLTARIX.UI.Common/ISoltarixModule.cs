using System.Windows.Controls;
using SOLTARIX.UI.Common.Interfaces;
using SOLTARIX.UI.Common.Models;

namespace SOLTARIX.UI.Interfaces;

/// <summary>
/// A module of a page: its views, the device selected on the page, and the calls its owner makes
/// when the module is shown, hidden, or the selected device changes.
/// </summary>
public interface ISoltarixModule
{
    string ModuleName { get; }

    bool IsModuleActive { get; set; }

    UserControl GetLeftView();

    UserControl GetRightView();

    HomeDevice SelectedHomeDevice { get; set; }

    IModuleOwner ModuleOwner { get; set; }

    void OnSelectedHomeDeviceChanged();

    void OnActivated();

    void OnDeactivated();
}

/// <summary>
/// The view model of a peripheral page, as a page plugin registers it.
/// </summary>
public interface IPeripheralViewModel
{
}
