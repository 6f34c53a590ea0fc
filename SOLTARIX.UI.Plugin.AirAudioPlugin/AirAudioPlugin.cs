using SOLTARIX.SA.Common;
using SOLTARIX.UI.Common;
using SOLTARIX.UI.Interfaces;
using SOLTARIX.UI.Module.AirAudioAutomatedActions;
using SOLTARIX.UI.Module.AirAudioEarBudsControl;
using SOLTARIX.UI.Module.HeadsetDeviceForSL525Settings;
using SOLTARIX.UI.Plugin.Common;
using SOLTARIX.UI.Plugin.ViewModels;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.UX.WPF;

namespace SOLTARIX.UI.Plugin.AirAudioPlugin
{
    /// <summary>
    /// The earbuds' page: device settings, gesture controls and wear detection of the earbuds that
    /// the service side's device manager reports.
    /// </summary>
    [PluginAttribute("{A3D58E21-7F46-4C0B-8E19-5B2C6D4F7A90}", "AirAudioPlugin", Version = "1.0", Category = Category.Peripherals)]
    public class AirAudioPlugin : IConsolePagePlugin
    {
        private readonly ILog _log;

        private readonly IConsole _console;

        private readonly IPluginManager _pluginManager;

        private readonly DeviceFollower _follower;

        public AirAudioPlugin(IPluginManager pluginManager, IConsole console)
        {
            _pluginManager = pluginManager;
            _console = console;
            _log = console.CreateLog("AirAudio");
            _follower = new DeviceFollower(_log, () => ViewModel?.CurrentDeviceInfo?.ID, device => ViewModel.SetCurrentDevice(device), () => ViewModel.OnGoBackClicked());
        }

        internal static AirAudioViewModel ViewModel { get; private set; }

        public string HeaderText => "Earbuds";

        public Type PageType => typeof(AirAudioLaunchView);

        public void OnShown(string pluginParameter)
        {
            ViewModel ??= new AirAudioViewModel(_log, _console);
            SoltarixCommonHelper.DeviceManagerSA ??= _pluginManager.FindPluginByType<IDeviceManagerSA>();
            _follower.Start(SoltarixCommonHelper.DeviceManagerSA);
            try
            {
                ViewModel.SetCurrentDevice(DeviceLookup.Find(SoltarixCommonHelper.DeviceManagerSA, pluginParameter, "AirAudio"));
            }
            catch (Exception e)
            {
                _log?.Error(e, $"[{nameof(AirAudioPlugin)}] {nameof(OnShown)} ... failed: {e.Message}");
            }
        }

        public void OnDeactivated() => _follower.Stop();
    }

    /// <summary>
    /// The page: one side-bar entry for each module.
    /// </summary>
    public class AirAudioLaunchView : ModulePageView
    {
        public AirAudioLaunchView()
            : base(AirAudioPlugin.ViewModel)
        {
            AirAudioViewModel vm = AirAudioPlugin.ViewModel;
            vm.ModuleGroups = new List<ModuleGroup>
            {
                Group("Device settings", new HeadsetDeviceForSL525SettingsModule(vm)),
                Group("Audio settings", new HeadsetAudioForSL525SettingsModule(vm)),
                Group("Earbud controls", new AirAudioEarBudsControlModule(vm)),
                Group("Automated actions", new AirAudioAutomatedActionsModule(vm)),
            };
        }

        private static ModuleGroup Group(string name, ISoltarixModule module)
        {
            var group = new ModuleGroup { GroupName = name, GroupIconCanvas = SoltarixCommonHelper.CanvasIconCreator(VbarIcon.AudioSwitch) };
            group.AddHeader(name, module);
            return group;
        }
    }
}
