namespace SOLTARIX.UI.Module.DonglePairedDevices
{
    using System.Diagnostics;
    using System.Windows.Controls;

    using SOLTARIX.UI.Common.Models;
    using SOLTARIX.UI.Interfaces;
    using SOLTARIX.UI.Plugin.ViewModels;

    /// <summary>
    /// Module for the receiver's paired devices; only the right-hand view is built, so the left
    /// view is always null.
    /// </summary>
    public class DonglePairedDevicesModule : ISoltarixModule
    {
        private UserControl _leftView;
        private UserControl _rightView;
        private bool isSelectChanged;

        public bool IsModuleActive { get; set; }

        public DonglePairedDevicesModule(DongleViewModel vm)
        {
            // The view model is passed to the right view only; the module keeps no reference to
            // it.
            _rightView = new DonglePairedDevicesRightView(vm);
        }

        public string ModuleName => "DonglePairedDevicesModule";

        public UserControl GetLeftView()
        {
            return _leftView;
        }

        public UserControl GetRightView()
        {
            return _rightView;
        }

        #region ISoltarixModule interface methods

        /// <summary>
        /// Get/Set the selected home devices by the user in the left grid view
        /// </summary>
        public HomeDevice SelectedHomeDevice { get; set; }
        
        /// <summary>
        /// Gets and sets the module owner
        /// </summary>
        public SOLTARIX.UI.Common.Interfaces.IModuleOwner ModuleOwner { get; set; }
        
        /// <summary>
        /// Gets notified when the selected home device is changed in the left grid view
        /// </summary>
        public void OnSelectedHomeDeviceChanged()
        {
            Trace.WriteLine("DonglePairedDevicesModule.OnSelectedHomeDeviceChanged");

            // Records that a selection change arrived while the module was hidden, so activation
            // can see it.
            isSelectChanged = true;

            // When the module is already visible the change needs no deferral, so the flag is
            // cleared at once.
            if (IsModuleActive)
            {
                isSelectChanged = false;
            }
        }

        /// <summary>
        /// Gets notified when the module is activated (become visible)
        /// </summary>
        public void OnActivated()
        {
            Trace.WriteLine("DonglePairedDevicesModule.OnActivated");

            // Clears a selection change that arrived while the module was inactive; no other work
            // is done with it yet.
            if (isSelectChanged)
            {
                isSelectChanged = false;
            }
        }

        /// <summary>
        /// Gets notified when the module is deactivated (become invisible)
        /// </summary>
        public void OnDeactivated()
        {
            Trace.WriteLine("DonglePairedDevicesModule.OnDeactivated");
        }

        #endregion ISoltarixModule interface methods
    }
}
