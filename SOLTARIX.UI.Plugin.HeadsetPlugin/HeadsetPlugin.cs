using SOLTARIX.SA.Common;
using SOLTARIX.UI.Common;
using SOLTARIX.UI.Module.HeadsetAudioSettings;
using SOLTARIX.UI.Plugin.Common;
using SOLTARIX.UI.Plugin.ViewModels;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.UX.WPF;

namespace SOLTARIX.UI.Plugin.HeadsetPlugin
{
    /// <summary>
    /// The headset page: equalizer and noise cancellation of the headset that the service side's
    /// device manager reports.
    /// </summary>
    [PluginAttribute("{5F2B9C70-1E3A-4D86-A7C4-8B0E2F6D3A15}", "HeadsetPlugin", Version = "1.0", Category = Category.Peripherals)]
    public class HeadsetPlugin : IConsolePagePlugin
    {
        private readonly ILog _log;

        private readonly IConsole _console;

        private readonly IPluginManager _pluginManager;

        private readonly DeviceFollower _follower;

        public HeadsetPlugin(IPluginManager pluginManager, IConsole console)
        {
            _pluginManager = pluginManager;
            _console = console;
            _log = console.CreateLog("Headset");
            _follower = new DeviceFollower(_log, () => ViewModel?.CurrentDeviceInfo?.ID, device => ViewModel.SetCurrentDevice(device), () => ViewModel.OnGoBackClicked());
        }

        internal static HeadsetViewModel ViewModel { get; private set; }

        public string HeaderText => "Headset";

        public Type PageType => typeof(HeadsetLaunchView);

        public void OnShown(string pluginParameter)
        {
            ViewModel ??= new HeadsetViewModel(_log, _console);
            SoltarixCommonHelper.DeviceManagerSA ??= _pluginManager.FindPluginByType<IDeviceManagerSA>();
            _follower.Start(SoltarixCommonHelper.DeviceManagerSA);
            try
            {
                ViewModel.SetCurrentDevice(DeviceLookup.Find(SoltarixCommonHelper.DeviceManagerSA, pluginParameter, "Headset"));
            }
            catch (Exception e)
            {
                _log?.Error(e, $"[{nameof(HeadsetPlugin)}] {nameof(OnShown)} ... failed: {e.Message}");
            }
        }

        public void OnDeactivated() => _follower.Stop();
    }

    /// <summary>
    /// The page: the headset's audio settings.
    /// </summary>
    public class HeadsetLaunchView : ModulePageView
    {
        public HeadsetLaunchView()
            : base(HeadsetPlugin.ViewModel)
        {
            HeadsetViewModel vm = HeadsetPlugin.ViewModel;
            var group = new ModuleGroup { GroupName = "Audio settings", GroupIconCanvas = SoltarixCommonHelper.CanvasIconCreator(VbarIcon.AudioSwitch) };
            group.AddHeader("Audio settings", new HeadsetAudioSettingsModule(vm));
            vm.ModuleGroups = new List<ModuleGroup> { group };
        }
    }
}
