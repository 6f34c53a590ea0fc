using System.Windows;
using System.Windows.Controls;
using SOLTARIX.UI.Plugin.ViewModels;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.UX.WPF;

namespace SOLTARIX.UI.Plugin.MousePlugin
{
    /// <summary>
    /// The mouse page, from which the DPI switch opens.
    /// </summary>
    [PluginAttribute("{0B9E6A47-3C21-4F8D-B5E2-7A1C4D9F2E68}", "MousePlugin", Version = "1.0", Category = Category.Peripherals)]
    public class MousePlugin : IConsolePagePlugin
    {
        private readonly ILog _log;

        private readonly IConsole _console;

        public MousePlugin(IConsole console)
        {
            _console = console;
            _log = console.CreateLog("Mouse");
        }

        internal static MouseViewModel ViewModel { get; private set; }

        public string HeaderText => "Mouse";

        public Type PageType => typeof(MouseLaunchView);

        public void OnShown(string pluginParameter)
        {
            ViewModel ??= new MouseViewModel(_log, _console);
        }
    }

    /// <summary>
    /// The page: a button that opens the DPI switch over it; the switch removes itself when closed.
    /// </summary>
    public class MouseLaunchView : UserControl
    {
        public MouseLaunchView()
        {
            MouseViewModel vm = MousePlugin.ViewModel;
            DataContext = vm;
            var root = new Grid();
            var open = new Button { Content = Strings.MouseDPISwitch, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(24) };
            open.Click += (sender, e) =>
            {
                vm.IsShowingDPISwitch = true;
                root.Children.Add(new DPISwitch(vm));
            };
            root.Children.Add(open);
            Content = root;
        }
    }
}
