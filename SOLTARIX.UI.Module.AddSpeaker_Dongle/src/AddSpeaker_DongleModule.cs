/*
 * Wraps an AddDeviceViewModel in a module that supplies a right-hand view built from that view
 * model. It also defers reacting to home-device selection changes until the module is active.
 * OnSelectedHomeDeviceChanged records a pending change in a flag and reinitialises at once only
 * when IsModuleActive is true; otherwise OnActivated picks the change up later. IsModuleActive is
 * only ever set from outside, so callers must keep it current for this hand-off to work.
 */
using SOLTARIX.UI.Common;
using SOLTARIX.UI.Common.Interfaces;
using SOLTARIX.UI.Common.Models;
using SOLTARIX.UI.Interfaces;
using SOLTARIX.UI.Plugin.ViewModels;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace SOLTARIX.UI.Module.AddSpeaker_Dongle
{
    public class AddSpeaker_DongleModule : ISoltarixModule
    {
        private readonly UserControl _leftView;
        private readonly UserControl _rightView;
        /// <summary>
        /// Pending-change flag shared by OnSelectedHomeDeviceChanged and OnActivated. Several
        /// changes made while inactive lead to a single reinitialisation on the next activation,
        /// because the flag is cleared as soon as it is consumed.
        /// </summary>
        private bool isSelectChanged;

        public bool IsModuleActive { get; set; } = false;

        public AddSpeaker_DongleModule(AddDeviceViewModel vm)
        {
            _rightView = new AddSpeaker_DongleRightView(vm);
        }
        public string ModuleName => "AddSpeaker_DongleModule";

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
            Trace.WriteLine("BrightnessModule.OnSelectedHomeDeviceChanged");
            // Set before the active check so that the change is remembered even when the module is
            // inactive.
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
            Trace.WriteLine("BrightnessModule.OnActivated");

            if (isSelectChanged)
            {
                isSelectChanged = false;
                InitNewViewModel();
            }

        }
        public void OnDeactivated()
        {
            Trace.WriteLine("BrightnessModule.OnDeactivated");
        }
    }
}
