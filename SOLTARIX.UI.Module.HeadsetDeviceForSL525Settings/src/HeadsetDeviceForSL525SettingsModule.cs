/*
 * Registers the same right-hand settings view as the audio settings module, under a different
 * module name. It uses the same deferred refresh: a device change while inactive sets
 * isSelectChanged, and OnActivated consumes it by calling InitNewViewModel once.
 */
using SOLTARIX.UI.Common;
using SOLTARIX.UI.Common.Interfaces;
using SOLTARIX.UI.Common.Models;
using SOLTARIX.UI.Interfaces;
using SOLTARIX.UI.Plugin.ViewModels;
using System.Diagnostics;
using System.Windows.Controls;

namespace SOLTARIX.UI.Module.HeadsetDeviceForSL525Settings
{
    public class HeadsetDeviceForSL525SettingsModule : ISoltarixModule
    {
        private UserControl _leftView;
        private UserControl _rightView;

        private bool isSelectChanged;

        public bool IsModuleActive { get; set; }

        /// <summary>
        /// Each module instance builds its own view, so this module and the audio settings module
        /// never share one view object, even when they are given the same view model.
        /// </summary>
        public HeadsetDeviceForSL525SettingsModule(AirAudioViewModel vm)
        {
            _rightView = new HeadsetAudioForSL525SettingsRightView(vm);
        }

        public string ModuleName
        {
            get { return "HeadsetAudioSettingsModule"; }
        }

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
            System.Diagnostics.Trace.WriteLine("HeadsetDeviceSettingsModule.OnSelectedHomeDeviceChanged");
            isSelectChanged = true;
            if (IsModuleActive)
            {
                isSelectChanged = false;
                InitNewViewModel();
            }
        }

        private void InitNewViewModel()
        {

        }

        public void OnActivated()
        {
            System.Diagnostics.Trace.WriteLine("HeadsetDeviceSettingsModule.OnActivated");
            // Consumes a change recorded while the module was inactive. With no pending change,
            // activation only writes a trace line.
            if (isSelectChanged)
            {
                isSelectChanged = false;
                InitNewViewModel();
            }
        }

        public void OnDeactivated()
        {
            System.Diagnostics.Trace.WriteLine("HeadsetDeviceSettingsModule.OnDeactivated");
        }
    }
}
