using SOLTARIX.UI.Common;
using SOLTARIX.UI.Module.AddEarbuds_BL;
using SOLTARIX.UI.Module.AddEarbuds_Dongle;
using SOLTARIX.UI.Module.AddSpeaker_Dongle;
using SOLTARIX.UI.Module.AddSpeaker_Wired;
using SOLTARIX.UI.Module.AddTravelHub;
using SOLTARIX.UI.Plugin.Common;
using SOLTARIX.UI.Plugin.ViewModels;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.UX.WPF;

namespace SOLTARIX.UI.Plugin.AddDevicePlugin
{
    /// <summary>
    /// The add-device page: how to connect earbuds, speakers and a travel hub.
    /// </summary>
    [PluginAttribute("{6C1F3E2A-4B7D-4E58-9A60-2D8B5C7E1F34}", "AddDevicePlugin", Version = "1.0", Category = Category.Peripherals)]
    public class AddDevicePlugin : IConsolePagePlugin
    {
        private readonly ILog _log;

        private readonly IConsole _console;

        public AddDevicePlugin(IConsole console)
        {
            _console = console;
            _log = console.CreateLog("AddDevice");
        }

        internal static AddDeviceViewModel ViewModel { get; private set; }

        public string HeaderText => "Add a device";

        public Type PageType => typeof(AddDeviceLaunchView);

        public void OnShown(string pluginParameter)
        {
            ViewModel ??= new AddDeviceViewModel(_log, _console);
        }
    }

    /// <summary>
    /// The page: one side-bar entry for each kind of device to add.
    /// </summary>
    public class AddDeviceLaunchView : ModulePageView
    {
        public AddDeviceLaunchView()
            : base(AddDevicePlugin.ViewModel)
        {
            AddDeviceViewModel vm = AddDevicePlugin.ViewModel;
            vm.ModuleGroups = new List<ModuleGroup>
            {
                Group("Earbuds (Bluetooth)", new AddEarbuds_BLModule(vm)),
                Group("Earbuds (receiver)", new AddEarbuds_DongleModule(vm)),
                Group("Speaker (wired)", new AddSpeaker_WiredModule(vm)),
                Group("Speaker (receiver)", new AddSpeaker_DongleModule(vm)),
                Group("Travel hub", new AddTravelHubModule(vm)),
            };
        }

        private static ModuleGroup Group(string name, SOLTARIX.UI.Interfaces.ISoltarixModule module)
        {
            var group = new ModuleGroup { GroupName = name, GroupIconCanvas = SoltarixCommonHelper.CanvasIconCreator(VbarIcon.PeripheralDevice) };
            group.AddHeader(name, module);
            return group;
        }
    }
}
