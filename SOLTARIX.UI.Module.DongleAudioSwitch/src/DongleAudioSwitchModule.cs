/*
 * Plugs the dongle audio switch screen into the host as a module. The constructor builds the
 * right-hand view around the DongleViewModel it receives. The host's selection and activation
 * callbacks only write a trace line and keep a pending-selection flag.
 */
using SOLTARIX.UI.Common;
using SOLTARIX.UI.Common.Interfaces;
using SOLTARIX.UI.Common.Models;
using SOLTARIX.UI.Interfaces;
using SOLTARIX.UI.Plugin.ViewModels;
using System.Diagnostics;
using System.Windows.Controls;

namespace SOLTARIX.UI.Module.DongleAudioSwitch
{
    public class DongleAudioSwitchModule : ISoltarixModule
    {
        private UserControl _leftView;
        private UserControl _rightView;
        /// <summary>
        /// True only when the selected device changed while the module was inactive; the next
        /// OnActivated clears it.
        /// </summary>
        private bool isSelectChanged = false;
        public bool IsModuleActive { get; set; }

        /// <summary>
        /// The view model goes straight to the right view, and the module keeps no reference of its
        /// own.
        /// </summary>
        public DongleAudioSwitchModule(DongleViewModel vm)
        {
            _rightView = new DongleAudioSwitchRightView(vm);
        }
        public string ModuleName
        {
            get
            {
                return "DongleAudioSwitchModule";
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
        public HomeDevice SelectedHomeDevice { get; set; }
        public IModuleOwner ModuleOwner { get; set; }
        public void OnSelectedHomeDeviceChanged()
        {
            System.Diagnostics.Trace.WriteLine("DongleAudioSwitchModule.OnSelectedHomeDeviceChanged");
            // The flag stays set only if the change arrives while the module is inactive, because
            // an active module clears it at once below.
            isSelectChanged = true;

            if (IsModuleActive)
            {
                isSelectChanged = false;
            }
        }
        public void OnActivated()
        {
            System.Diagnostics.Trace.WriteLine("DongleAudioSwitchModule.OnActivated");
            if (isSelectChanged)
            {
                isSelectChanged = false;
            }  
        }
        public void OnDeactivated()
        {
            System.Diagnostics.Trace.WriteLine("DongleAudioSwitchModule.OnDeactivated");
        }
    }
}
