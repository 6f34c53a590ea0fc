/*
 * Registers the dongle-earbuds page with the module host. The constructor builds the right-hand
 * view around the shared add-device view model, and the host fetches the views through GetLeftView
 * and GetRightView. Selection changes and activation share one flag. Work for a new home device
 * runs at once if the module is active; otherwise it waits for the next OnActivated call.
 */
using SOLTARIX.UI.Common.Interfaces;
using SOLTARIX.UI.Common.Models;
using SOLTARIX.UI.Interfaces;
using SOLTARIX.UI.Plugin.ViewModels;
using System.Diagnostics;
using System.Windows.Controls;

namespace SOLTARIX.UI.Module.AddEarbuds_Dongle
{
    public class AddEarbuds_DongleModule : ISoltarixModule
    {
        private readonly UserControl _leftView;
        private readonly UserControl _rightView;

        public bool IsModuleActive { get; set; }

        public AddEarbuds_DongleModule(AddDeviceViewModel vm)
        {
            _rightView = new AddEarbuds_DongleRightView(vm);
        }

        public string ModuleName => "AddEarbuds_DongleModule";

        public UserControl GetLeftView()
        {
            return _leftView;
        }

        public UserControl GetRightView()
        {
            return _rightView;
        }   

        public HomeDevice SelectedHomeDevice { get; set; } = null!;

        public IModuleOwner ModuleOwner { get; set; } = null!;

        /// <summary>
        /// Set when the home device changes while the module is inactive. OnActivated reads and
        /// clears it, so the deferred reinitialisation runs once rather than on every activation.
        /// </summary>
        private bool isSelectChanged = false;   
        public void OnSelectedHomeDeviceChanged()
        {
            Trace.WriteLine($"AddEarbuds_DongleModule.OnSelectedHomeDeviceChanged");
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
            Trace.WriteLine($"AddEarbuds_DongleModule.OnActivated");
            if (isSelectChanged)
            {
                isSelectChanged=false;
                InitNewViewModel();
            }
        }       

        public void OnDeactivated()
        {
            Trace.WriteLine($"AddEarbuds_DongleModule.OnDeactivated");
        }
    }
}
