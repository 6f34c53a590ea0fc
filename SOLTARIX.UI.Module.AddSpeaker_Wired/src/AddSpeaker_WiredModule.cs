/*
 * Supplies a right-hand view built from the given AddDeviceViewModel and tracks home-device
 * selection changes so that view-model setup runs only while the module is active. A selection
 * change made while the module is inactive is remembered in a flag and replayed on the next
 * activation.
 */
using Torritix.Client.Framework.UX.WPF.Controls;
using SOLTARIX.UI.Common.Interfaces;
using SOLTARIX.UI.Common.Models;
using SOLTARIX.UI.Interfaces;
using SOLTARIX.UI.Plugin.ViewModels;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using SOLTARIX.UI.Resources.Helper;



namespace SOLTARIX.UI.Module.AddSpeaker_Wired
{
    public class AddSpeaker_WiredModule : ISoltarixModule
    {
        /// <summary>
        /// Never assigned here, so GetLeftView returns null.
        /// </summary>
        private UserControl _leftView;
        private UserControl _rightView;
        public bool IsModuleActive { get; set; }

        public AddSpeaker_WiredModule(AddDeviceViewModel vm)
        {
            _rightView = new AddSpeaker_WiredRightView(vm);
        }

        public string ModuleName
        {
            get { return "AddSpeaker_WiredModule"; }
        }

        public UserControl GetLeftView() { return _leftView; }

        public UserControl GetRightView() { return _rightView; }

        public HomeDevice SelectedHomeDevice { get; set; }
        public IModuleOwner ModuleOwner { get; set; }

        /// <summary>
        /// Set when a selection change arrives and cleared before the setup call, so each change
        /// triggers setup once, either immediately or on activation.
        /// </summary>
        private bool isSelectChanged;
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

            // Replays a selection change that happened while the module was inactive.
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
