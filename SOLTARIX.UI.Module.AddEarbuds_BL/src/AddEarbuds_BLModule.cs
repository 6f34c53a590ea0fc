/*
 * Plugs the earbud add-device screen into the host as a module. The constructor builds the
 * right-hand view around the shared AddDeviceViewModel, and the host fetches the views through
 * GetLeftView and GetRightView. The host reports changes through OnSelectedHomeDeviceChanged,
 * OnActivated and OnDeactivated. The device-change and activation handlers both clear
 * isSelectChanged before calling InitNewViewModel.
 */
using SOLTARIX.UI.Common.Interfaces;
using SOLTARIX.UI.Common.Models;
using SOLTARIX.UI.Interfaces;
using System.Diagnostics;
using System.Windows.Controls;

namespace SOLTARIX.UI.Module.AddEarbuds_BL
{
    public class AddEarbuds_BLModule : ISoltarixModule
    {
        private readonly UserControl _leftView;
        private readonly UserControl _rightView;

        private bool isSelectChanged = false;

        public bool IsModuleActive { get; set; }

        /// <summary>
        /// The view model is passed only to the right view; the module keeps no reference to it.
        /// </summary>
        public AddEarbuds_BLModule(Plugin.ViewModels.AddDeviceViewModel vm)
        {
            _rightView = new AddEarbuds_BLRightView(vm);
        }

        public string ModuleName { get { return "AddEarbuds_BLModule"; } }

        public UserControl GetLeftView()
        {
            return _leftView;
        }

        public UserControl GetRightView()
        {
            return _rightView;
        }

        public HomeDevice? SelectedHomeDevice { get; set; }

        public IModuleOwner? ModuleOwner { get; set; } = null!;

        public void OnSelectedHomeDeviceChanged()
        {
            Trace.WriteLine("AddEarbuds_BLModule.OnSelectedHomeDeviceChanged");
            // The device-change work runs only while the module is active; an inactive module just
            // logs the call.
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
            Trace.WriteLine("AddEarbuds_BLModule.OnActivated");
            // Activation re-runs InitNewViewModel only when isSelectChanged is set, and clears the
            // flag first so the work is not repeated.
            if (isSelectChanged)
            {
                isSelectChanged = false;
                InitNewViewModel();
            }
        }

        public void OnDeactivated()
        {
            Trace.WriteLine("AddEarbuds_BLModule.OnDeactivated");
        }
    }
}
