/*
 * Implements the ISoltarixModule contract for adding a travel hub. The constructor that takes an
 * AddDeviceViewModel builds the right-hand view, and the host fetches the views through
 * GetLeftView and GetRightView. A change of selected device sets a pending flag. If the module is
 * active, the flag is cleared and InitNewViewModel runs at once; otherwise the work waits until
 * OnActivated.
 */
using System.Windows;
using System.Windows.Controls;
using SOLTARIX.UI.Common.Interfaces;
using SOLTARIX.UI.Common.Models;
using SOLTARIX.UI.Interfaces;
using SOLTARIX.UI.Plugin.ViewModels;
using System.Diagnostics;

namespace SOLTARIX.UI.Module.AddTravelHub
{
    public class AddTravelHubModule : ISoltarixModule
    {
        private UserControl _leftView;
        private UserControl _rightView;

        public bool IsModuleActive { get; set; }

        public AddTravelHubModule()
        {
        }

        public AddTravelHubModule(AddDeviceViewModel vm)
        {
           _rightView = new AddTravelHubRightView(vm);         
        }

        public string ModuleName
        {
            get
            {
                return "AddDockModule";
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


        /// <summary>
        /// Always set on a selection change, then cleared just before InitNewViewModel runs, so it
        /// stays true only while the module is inactive.
        /// </summary>
        private bool isSelectChanged = false;
        public void OnSelectedHomeDeviceChanged()
        {
            Trace.WriteLine("BrightnessModule.OnSelectedHomeDeviceChanged");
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
            // However many selection changes happened while the module was inactive,
            // InitNewViewModel runs only once here.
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
