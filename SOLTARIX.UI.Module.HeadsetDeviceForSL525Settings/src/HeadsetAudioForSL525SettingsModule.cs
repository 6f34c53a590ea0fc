/*
 * Plugs a settings page into the host's module system. The constructor builds the right-hand view
 * around a shared AirAudioViewModel, and the host reads it through GetRightView. A device
 * selection change made while the module is inactive is deferred and replayed once on the next
 * activation. OnSelectedHomeDeviceChanged and OnActivated share the isSelectChanged flag for this.
 */
using SOLTARIX.UI.Common;
using SOLTARIX.UI.Common.Interfaces;
using SOLTARIX.UI.Common.Models;
using SOLTARIX.UI.Interfaces;
using SOLTARIX.UI.Plugin.ViewModels;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows;
using SOLTARIX.SA.Common.Settings;

namespace SOLTARIX.UI.Module.HeadsetDeviceForSL525Settings
{
    public class HeadsetAudioForSL525SettingsModule : ISoltarixModule
    {
        private UserControl _leftView;
        private UserControl _rightView;

        /// <summary>
        /// Set when the selected device changes and cleared just before InitNewViewModel runs, so
        /// that call happens at most once per pending change.
        /// </summary>
        private bool isSelectChanged;

        public bool IsModuleActive { get; set; }

        public HeadsetAudioForSL525SettingsModule(AirAudioViewModel vm)
        {
            _rightView = new HeadsetAudioForSL525SettingsRightView(vm);
        }

        public string ModuleName
        {
            get { return "HeadsetDeviceForSL525Settings"; }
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
            System.Diagnostics.Trace.WriteLine("HeadsetAudioForSL525SettingsModule.OnSelectedHomeDeviceChanged");
            isSelectChanged = true;
            // An active module refreshes at once; otherwise the flag stays set for OnActivated.
            // For example, two changes while inactive lead to a single refresh on activation.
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
            System.Diagnostics.Trace.WriteLine("HeadsetAudioForSL525SettingsModule.OnActivated");
            if (isSelectChanged)
            {
                isSelectChanged = false;
                InitNewViewModel();
            }
        }

        public void OnDeactivated()
        {
            System.Diagnostics.Trace.WriteLine("HeadsetAudioForSL525SettingsModule.OnDeactivated");
        }
    }
}
