/*
 * Lets the user pick a PxP structure from a list and applies it through the KVM system manager
 * singleton. Page_Loaded fetches that manager and queues hiding of the main UI form, the list's
 * selection event stores the chosen structure, and the OK button applies it and then closes the
 * hosting window.
 */
#nullable disable

using DorreTia;
using BRANOVIO._0_UX.DorreTia.Utility;
using System;
using System.Windows;
using System.Windows.Controls;
using BRANOVIO._0_UX.UI.UIComponent;

namespace BRANOVIO._0_UX.ViewPage.NetworkKVM {
    /// <summary>
    /// Interaction logic for NetworkKvmConfigureScreenPage.xaml
    /// </summary>
    public partial class NetworkKvmConfigureScreenPage : Page
    {
        private SeamlessKVM.ISKvmSystemManager _systemManager;
        private global::DorreTia.Utility.PIPPBPStructure _selectedPxPStructure;
        public NetworkKvmConfigureScreenPage()
        {
            InitializeComponent();
        }
        #region Event handlers
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            _systemManager = DDMextension.SeamlessKVM.DDMSKvmSystemManager.GetInstance();
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
            {
                FormHandler.GetInstance().FullUIForm.Hide();
            }));

        }
        private void PxPListView_SelectionChanged(object sender, global::DorreTia.Utility.PIPPBPStructure e)
        {
            _selectedPxPStructure = e;
        }

        /// <summary>
        /// A hybrid structure only switches hybrid PBP on; any other structure goes through
        /// ApplyPxPMode with its numeric mode. The window closes in both cases.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Change current pxp mode
            if (_selectedPxPStructure is global::DorreTia.Utility.HybridPBPStructure)
                _systemManager.SetHybridPBP(true);
            else
                ApplyPxPMode(_selectedPxPStructure.mode);
            Close();
        }
        #endregion
        private void ApplyPxPMode(int pxpMode)
        {
            int currentMode = _systemManager.PbpLayout;
            // The mode is re-sent when the number differs from the current layout, or when hybrid
            // PBP is on even if the number matches. For example, if the layout is already 2 and
            // hybrid is off, picking mode 2 sends nothing.
            if (currentMode != pxpMode || _systemManager.IsHybridPBP())
            {
                ((SeamlessKVM.SKvmSystemManager)DDMextension.SeamlessKVM.DDMSKvmSystemManager.GetInstance()).SetPipPbpMode(pxpMode);
            }
        }

        private void Close()
        {
            Window window = Window.GetWindow(this);
            window.Close();
        }
    }
}
