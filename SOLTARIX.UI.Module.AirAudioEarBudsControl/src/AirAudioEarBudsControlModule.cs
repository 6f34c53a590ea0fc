/*
 * Connects the earbud gesture-control panel to the host's module contract. The constructor builds
 * the right-hand view around the shared AirAudioViewModel, and the host then reads the views and
 * calls OnActivated and OnDeactivated. A change of selected device is handled at once when the
 * module is active. Otherwise it is recorded in a flag and handled on the next OnActivated.
 */
using System.Windows;
using System.Windows.Controls;
using SOLTARIX.UI.Common.Interfaces;
using SOLTARIX.UI.Common.Models;
using SOLTARIX.UI.Interfaces;
using SOLTARIX.UI.Plugin.ViewModels;
using SOLTARIX.UI.Resources.Helper;

namespace SOLTARIX.UI.Module.AirAudioEarBudsControl
{
    public class AirAudioEarBudsControlModule : ISoltarixModule
    {
        public bool IsModuleActive { get; set; }

        private UserControl _leftView;
        private UserControl _rightView;
        private readonly AirAudioViewModel _vm;
        /// <summary>
        /// Set by OnSelectedHomeDeviceChanged and cleared once InitNewViewModel runs, either at
        /// once when active or on the next activation.
        /// </summary>
        private bool isSelectChanged;

        public AirAudioEarBudsControlModule(AirAudioViewModel vm)
        {
            _rightView = new AirAudioEarBudsControlRightView(vm);
            _vm = vm;
        }

        public string ModuleName
        {
            get
            {
                return "KeyCustomizationModule";
            }
        }

        public UserControl GetLeftView()
        {
            return _leftView;
        }


        public UserControl GetRightView()
        {
            return _rightView;
        }

        public HomeDevice SelectedHomeDevice
        {
            get; set;
        }

        public IModuleOwner ModuleOwner
        {
            get
            {
                return null;
            }
            set
            {

            }
        }

        public void OnSelectedHomeDeviceChanged()
        {
            System.Diagnostics.Trace.WriteLine("KeyCustomization.OnSelectedHomeDeviceChanged");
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

        /// <summary>
        /// The right view re-initializes before any pending device change is handled, so it
        /// reflects the view model's current SelectedKey first.
        /// </summary>
        public void OnActivated()
        {
            ((AirAudioEarBudsControlRightView)_rightView).Initialize();
            if (isSelectChanged)
            {
                isSelectChanged = false;
                InitNewViewModel();
            }
        }

        public void OnDeactivated()
        {
        }
    }
}
