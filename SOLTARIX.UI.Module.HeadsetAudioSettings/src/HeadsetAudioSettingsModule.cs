using System.Diagnostics;
using System.Windows.Controls;
using SOLTARIX.UI.Common.Interfaces;
using SOLTARIX.UI.Common.Models;
using SOLTARIX.UI.Interfaces;
using SOLTARIX.UI.Plugin.ViewModels;

namespace SOLTARIX.UI.Module.HeadsetAudioSettings
{
    /// <summary>
    /// Module for the headset's equalizer and noise cancellation; only the right view is built.
    /// </summary>
    public class HeadsetAudioSettingsModule : ISoltarixModule
    {
        private UserControl _leftView;
        private UserControl _rightView;
        private bool isSelectChanged;

        public bool IsModuleActive { get; set; }

        public HeadsetAudioSettingsModule(HeadsetViewModel vm)
        {
            _rightView = new HeadsetAudioSettingsRightView(vm);
        }

        public string ModuleName => "HeadsetAudioSettingsModule";

        public UserControl GetLeftView()
        {
            return _leftView;
        }

        public UserControl GetRightView()
        {
            return _rightView;
        }

        public HomeDevice SelectedHomeDevice { get; set; }

        public IModuleOwner ModuleOwner { get; set; }

        public void OnSelectedHomeDeviceChanged()
        {
            Trace.WriteLine("HeadsetAudioSettingsModule.OnSelectedHomeDeviceChanged");
            isSelectChanged = !IsModuleActive;
        }

        public void OnActivated()
        {
            Trace.WriteLine("HeadsetAudioSettingsModule.OnActivated");
            isSelectChanged = false;
        }

        public void OnDeactivated()
        {
            Trace.WriteLine("HeadsetAudioSettingsModule.OnDeactivated");
        }
    }
}
