using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using SOLTARIX.UI.Common;
using SOLTARIX.UI.Plugin.ViewModels;

namespace SOLTARIX.UI.Plugin.Common;

/// <summary>
/// A page of modules: the side bar of the view model's module groups on the left, the selected
/// group's module on the right. Selecting an entry has the view model switch the modules.
/// </summary>
public class ModulePageView : UserControl
{
    private readonly PeripheralViewModel _vm;

    public ModulePageView(PeripheralViewModel vm)
    {
        _vm = vm;
        DataContext = vm;
        var vbar = new ListBox { Width = 220, DisplayMemberPath = nameof(VbarItem.Text), ItemsSource = vm?.VbarItems };
        vbar.SelectionChanged += (sender, e) =>
        {
            _vm.VbarSelectedIndex = vbar.SelectedIndex;
            _vm.SelectVBar();
        };
        var right = new ContentControl();
        right.SetBinding(ContentProperty, new Binding(nameof(PeripheralViewModel.CurrentRightView)));
        var panel = new DockPanel();
        DockPanel.SetDock(vbar, Dock.Left);
        panel.Children.Add(vbar);
        panel.Children.Add(right);
        Content = panel;
        SizeChanged += (sender, e) =>
        {
            if (_vm is AddDeviceViewModel addDevice)
            {
                addDevice.SmallSizeWindow = ActualWidth < SoltarixCommonHelper.GetBreakPoints();
            }
        };
        Unloaded += (sender, e) =>
        {
            _vm.VbarSelectedIndex = -1;
            _vm.SelectVBar();
        };
    }
}
