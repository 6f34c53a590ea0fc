/*
 * Wizard page that offers client software downloads and forwards its Back, Next, Finish and Cancel
 * buttons to the hosting wizard as events. At construction it asks the KVM system manager for the
 * supported PIP/PBP modes. If any mode falls in the checked range, Next is shown in place of
 * Finish. Load and unload are passed to the shared wizard base, and unloading also closes any
 * message dialog this page opened.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DDMextension.SeamlessKVM;
using DorreTia;
using DorreTia.Communication;
using DorreTia.Utility;
using SeamlessKVM;
namespace BRANOVIO._0_UX.ViewPage.NetworkKVM
{
    /// <summary>
    /// Interaction logic for NetworkKvmWizardDownload.xaml
    /// </summary>
    public partial class NetworkKvmWizardDownload : System.Windows.Controls.UserControl
    {
        private readonly NetworkKvmWizardBase _wizardBase;
        public event System.EventHandler BackClicked;
        public event System.EventHandler NextClicked;
        public event System.EventHandler FinishClicked;
        public event System.EventHandler CancelClicked;
        /// <summary>
        /// Kept as a field so UserControl_Unloaded can close a dialog that is still open when the
        /// page leaves.
        /// </summary>
        ShowMsgDialog showMsgDialog = new ShowMsgDialog();

        public NetworkKvmWizardDownload(NetworkKvmWizardBase.onDelegateHandler dh)
        {
            _wizardBase = new NetworkKvmWizardBase(dh);
            InitializeComponent();

            if (isMonitorSupportPBP2Split())
            {
                Next.Visibility = Visibility.Visible;
                Finish.Visibility = Visibility.Collapsed;
            }
            else
            {
                Next.Visibility = Visibility.Collapsed;
                Finish.Visibility = Visibility.Visible;
            }
        }

        private bool isMonitorSupportPBP2Split()
        {
            // The method call is skipped when GetInstance returns null, and a null mode list
            // counts as no split support.
            int[]? getSupportPbpModeResult = ((SeamlessKVM.SKvmSystemManager)DDMextension.SeamlessKVM.DDMSKvmSystemManager.GetInstance())?.GetPipPbpSupportMode();
            if (getSupportPbpModeResult == null)
                return false;

            foreach (int d in getSupportPbpModeResult)
            {
                // One mode code from 35 to 47 inclusive is enough. For example, modes {12, 40}
                // return true at 40, while {12, 50} return false.
                if (d >= 35 && d <= 47)
                    return true;
            }

            return false;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            _wizardBase.OnBaseLoaded(sender, e);
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            showMsgDialog.CloseDialog();
            _wizardBase.OnBaseUnloaded(sender, e);
        }

        /// <summary>
        /// Lets the wizard show or hide the single-display note; Collapsed also removes it from the
        /// layout.
        /// </summary>
        public void ShowSingleDisplayCheckItem(bool enabled)
        {
            SingleDisplayCheckItemText.Visibility = enabled ? Visibility.Visible : Visibility.Collapsed;
        }

        private async void DownloadWindowsButton_Click(object sender, RoutedEventArgs e)
        {
            string WinDDMLink = "https://www.vendor.example/support/ddm";
            // The link is opened through the helper, and the failure dialog is reached only when
            // the link string is empty.
            if (WinDDMLink.Length > 0)
            {
                MISCLibrary.OpenPathbyExplorer(WinDDMLink);
            }
            else
            {
                await showMsgDialog.ShowDialog("DownloadFail", "DownloadFailMsg", true, "", "");
            }
        }

        private async void DownloadMacButton_Click(object sender, RoutedEventArgs e)
        {
            string MacDDMLink = "https://www.vendor.example/support/soltarix";
            if (MacDDMLink.Length > 0)
            { 
                MISCLibrary.OpenPathbyExplorer(MacDDMLink);
            }
            else
            {
                await showMsgDialog.ShowDialog("DownloadFail", "DownloadFailMsg", true, "", "");
            }
        }

        private void DownloadUbuntuButton_Click(object sender, RoutedEventArgs e)
        {
            ShowNotImplementedError();
        }

        private void ShowNotImplementedError()
        {
            MessageBox.Show("Not Implemented");
        }

        /// <summary>
        /// These handlers only raise events. Navigation and closing are left to the subscribers,
        /// and nothing happens when there are none.
        /// </summary>
        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            BackClicked?.Invoke(this, e);
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            NextClicked?.Invoke(this, e);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            CancelClicked?.Invoke(this, e);
        }
        private void FinishButton_Click(object sender, RoutedEventArgs e)
        {
            FinishClicked?.Invoke(this, e);
        }
    }
}
