/*
 * Plugs the air-audio automated-actions page into the host as a module. The constructor builds the
 * right-hand view around the shared view model, and no left view is ever assigned, so GetLeftView
 * returns null. A change of selected home device is handled at once if the module is active.
 * Otherwise it is remembered in a flag and replayed on the next OnActivated, so InitNewViewModel
 * runs once per pending change.
 */
using SOLTARIX.UI.Common;
using SOLTARIX.UI.Common.Interfaces;
using SOLTARIX.UI.Common.Models;
using SOLTARIX.UI.Interfaces;
using SOLTARIX.UI.Plugin;
using SOLTARIX.UI.Plugin.ViewModels;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace SOLTARIX.UI.Module.AirAudioAutomatedActions
{
    public class AirAudioAutomatedActionsModule : ISoltarixModule
    {
        private UserControl? _leftView;
        private UserControl? _rightView;
        public bool IsModuleActive { get; set; }

        public AirAudioAutomatedActionsModule(AirAudioViewModel vm)
        {
            _rightView = new AirAudioAutomatedActionsRightView(vm);
        }
        public string ModuleName => "AirAudioAutomatedActionsModule";

        public UserControl? GetLeftView()
        {
            return _leftView;
        }

        public UserControl GetRightView()
        {
            return _rightView;
        }

        public HomeDevice? SelectedHomeDevice { get; set; }
        public IModuleOwner? ModuleOwner { get; set; }
        /// <summary>
        /// Set on every selection change and cleared whenever InitNewViewModel runs for it, so it
        /// stays true only while a change waits for activation.
        /// </summary>
        private bool isSelectChanged = false;

        public void OnSelectedHomeDeviceChanged()
        {
            Trace.WriteLine("AirAudioAutomatedActionsModule.OnSelectedHomeDeviceChanged");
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
            Trace.WriteLine("AirAudioAutomatedActionsModule.OnActivated");
            if (isSelectChanged)
            {
                isSelectChanged = false;
                InitNewViewModel();
            }
        }

        public void OnDeactivated()
        {
            Trace.WriteLine("AirAudioAutomatedActionsModule.OnDeactivated");
        }
    }
}
