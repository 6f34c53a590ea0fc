using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using SOLTARIX.SA.Common;
using SOLTARIX.UI.Common;
using SOLTARIX.UI.Plugin.ViewModels;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.UX.WPF;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace SOLTARIX.UI.Plugin.PelriTo
{
    /// <summary>
    /// The keyboard and mouse page: the device, its connections (the receiver and the Bluetooth
    /// hosts, shown in a hover card) and the button that goes to the add-device page.
    /// </summary>
    [PluginAttribute("{C84A1D36-9E5B-4F27-B013-6D2E8A4C5F71}", "PelriToPlugin", Version = "1.0", Category = Category.Peripherals)]
    public class PelriToPlugin : IConsolePagePlugin
    {
        /// <summary>
        /// The add-device page plugin's id.
        /// </summary>
        internal const string AddDevicePluginId = "{6C1F3E2A-4B7D-4E58-9A60-2D8B5C7E1F34}";

        private readonly ILog _log;

        private readonly IPluginManager _pluginManager;

        private readonly DeviceFollower _follower;

        public PelriToPlugin(IPluginManager pluginManager, IConsole console)
        {
            _pluginManager = pluginManager;
            Console = console;
            _log = console.CreateLog("PelriTo");
            _follower = new DeviceFollower(_log, () => ViewModel?.CurrentDeviceInfo?.ID, device => ViewModel.SetCurrentDevice(device), () => ViewModel.OnGoBackClicked());
        }

        internal static IConsole Console { get; private set; }

        internal static PelriToViewModel ViewModel { get; private set; }

        public string HeaderText => "Keyboard and mouse";

        public Type PageType => typeof(PelriToLaunchView);

        public void OnShown(string pluginParameter)
        {
            ViewModel ??= new PelriToViewModel(_log, Console);
            SoltarixCommonHelper.DeviceManagerSA ??= _pluginManager.FindPluginByType<IDeviceManagerSA>();
            _follower.Start(SoltarixCommonHelper.DeviceManagerSA);
            try
            {
                ViewModel.SetCurrentDevice(DeviceLookup.Find(SoltarixCommonHelper.DeviceManagerSA, pluginParameter, "Mouse") ?? DeviceLookup.Find(SoltarixCommonHelper.DeviceManagerSA, pluginParameter, "Keyboard"));
            }
            catch (Exception e)
            {
                _log?.Error(e, $"[{nameof(PelriToPlugin)}] {nameof(OnShown)} ... failed: {e.Message}");
            }
        }

        public void OnDeactivated() => _follower.Stop();
    }

    /// <summary>
    /// The device's connections as the hover card shows them, from the device's values of the
    /// commodity's names (FirmwareVersion, PhysicalDeviceFirmwareVersion, PairedHostName1..3,
    /// AudioPairedHostName1..2, CurrentSlot). The receiver is plugged into this computer.
    /// </summary>
    public partial class PelriToViewModel : PeripheralViewModel
    {
        [ObservableProperty]
        private double _iO_Dongle_Width = 240;

        [ObservableProperty]
        private string _firmware_2;

        public PelriToViewModel(ILog log, IConsole console)
            : base(log, console)
        {
        }

        public Device_Peripherals CurrentDeviceInfo { get; private set; }

        public string ConnectorHoverHostname_IO => Environment.MachineName;

        public string Firmware => Property("FirmwareVersion");

        public string ConnectorHoverSlot => Property("CurrentSlot") is string slot ? $"Slot {slot}" : null;

        public string ConnectorHoverHostname_BLE1 => Property("PairedHostName1");

        public string ConnectorHoverHostname_BLE2 => Property("PairedHostName2");

        public string ConnectorHoverHostname_BLE3 => Property("PairedHostName3");

        public string HoverConnectType_BLE1 => ConnectType(ConnectorHoverHostname_BLE1);

        public string HoverConnectType_BLE2 => ConnectType(ConnectorHoverHostname_BLE2);

        public string HoverConnectType_BLE3 => ConnectType(ConnectorHoverHostname_BLE3);

        public string ConnectorHoverHostname_AudioBLE1 => Property("AudioPairedHostName1");

        public string ConnectorHoverHostname_AudioBLE2 => Property("AudioPairedHostName2");

        private static string ConnectType(string host) => string.IsNullOrEmpty(host) ? null : "Bluetooth";

        private string Property(string name) => CurrentDeviceInfo?.Properties != null && CurrentDeviceInfo.Properties.TryGetValue(name, out string value) && !string.IsNullOrEmpty(value) ? value : null;

        public void SetCurrentDevice(Device_Peripherals device)
        {
            CurrentDeviceInfo = device;
            Model = device?.Name ?? string.Empty;
            Firmware_2 = Property("PhysicalDeviceFirmwareVersion");
            OnPropertyChanged(string.Empty);
        }
    }

    /// <summary>
    /// The page: the device's name with its connections' hover card, and the add-device button.
    /// </summary>
    public class PelriToLaunchView : UserControl
    {
        public PelriToLaunchView()
        {
            DataContext = PelriToPlugin.ViewModel;
            var name = new TextBlock { FontSize = 20, Margin = new Thickness(24), ToolTip = new ToolTip { Content = new ConnectionHoverView() } };
            name.SetBinding(TextBlock.TextProperty, nameof(PeripheralViewModel.Model));
            var add = new AddDeviceButton { Content = "Add a device", Margin = new Thickness(24, 0, 24, 24), HorizontalAlignment = HorizontalAlignment.Left };
            add.Click += (sender, e) => PelriToPlugin.Console?.ShowPluginById(PelriToPlugin.AddDevicePluginId);
            var panel = new StackPanel();
            panel.Children.Add(name);
            panel.Children.Add(add);
            Content = panel;
        }
    }
}
