/*
 * Wizard step that applies the picture-in-picture or picture-by-picture layout the user picked and
 * reports whether anything changed. The list selection is stored in a field. Next turns network
 * KVM on, then applies either hybrid PBP or the selected numbered mode through the KVM system
 * manager. Each apply writes only when the current value differs. If a setting changed, the host
 * window closes before NextClicked carries true; otherwise NextClicked carries false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DDMextension.SeamlessKVM;
using DorreTia;
using DorreTia.Communication;
using DorreTia.Utility;

namespace BRANOVIO._0_UX.ViewPage.NetworkKVM
{
    /// <summary>
    /// Interaction logic for NetworkKvmWizardSelectPxP.xaml
    /// </summary>
    public partial class NetworkKvmWizardSelectPxP : System.Windows.Controls.UserControl
    {
        private readonly NetworkKvmWizardBase _wizardBase;

        public event EventHandler BackClicked;
        public event EventHandler<bool> NextClicked;
        public event EventHandler CancelClicked;

        /// <summary>
        /// Last item from the list's selection event. NextButton_Click reads its type and mode, so
        /// a selection is expected before Next.
        /// </summary>
        private PIPPBPStructure _selectedPxPStructure;

        public NetworkKvmWizardSelectPxP(NetworkKvmWizardBase.onDelegateHandler dh)
        {
            _wizardBase = new NetworkKvmWizardBase(dh);
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            _wizardBase.OnBaseUnloaded(sender, e);
        }

        private void PxPListView_SelectionChanged(object sender, PIPPBPStructure e)
        {
            _selectedPxPStructure = e;
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            BackClicked?.Invoke(this, e);
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            bool hasPxPSettingChanged = false;
            // Network KVM is switched on before the layout is applied, whether or not the layout
            // then changes.
            DDMNetworkKVMSettings.setNetowrkKVMOn(true);

            // A HybridPBPStructure takes the hybrid path; any other structure is applied by its
            // mode number.
            if (_selectedPxPStructure is HybridPBPStructure)
            {
                hasPxPSettingChanged = ApplyHybridPBP();
            }
            else
            {
                hasPxPSettingChanged = ApplyPxPMode(_selectedPxPStructure.mode);
            }

            // The window closes first and NextClicked is raised afterward, so subscribers receive
            // the flag after the window is gone.
            if (hasPxPSettingChanged == true)
                Close();

            NextClicked?.Invoke(this, hasPxPSettingChanged);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            CancelClicked?.Invoke(this, e);
        }

        private bool ApplyHybridPBP()
        {
            bool hasPbPSettingsChanged = false;
            // Returns true only when hybrid PBP was off and is turned on here. If it is already
            // on, nothing is written.
            bool isPipProcess = ((SeamlessKVM.SKvmSystemManager)DDMextension.SeamlessKVM.DDMSKvmSystemManager.GetInstance()).IsHybridPBP();
            if(isPipProcess == false)
            {
                ((SeamlessKVM.SKvmSystemManager)DDMextension.SeamlessKVM.DDMSKvmSystemManager.GetInstance()).SetHybridPBP(true);
                hasPbPSettingsChanged = true;
            }

            return hasPbPSettingsChanged;
        }

        private bool ApplyPxPMode(int pxpMode)
        {
            bool hasPbPMode = false;

            // Compares the requested mode with the current layout. For example, current 3 and
            // requested 3 returns false with no write, while requested 5 sets the mode and returns
            // true.
            int oldPbPMode = ((SeamlessKVM.SKvmSystemManager)DDMextension.SeamlessKVM.DDMSKvmSystemManager.GetInstance()).PbpLayout;
            if (oldPbPMode != pxpMode)
            {
                ((SeamlessKVM.SKvmSystemManager)DDMextension.SeamlessKVM.DDMSKvmSystemManager.GetInstance()).SetPipPbpMode(pxpMode);
                hasPbPMode = true;
            }

            return hasPbPMode;
        }

        private void Close()
        {
            var window = Window.GetWindow(this);
            window.Close();
        }
    }
}
