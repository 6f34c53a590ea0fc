/*
 * Asks the user for an IPv4 address and tries to open a network KVM connection to it, then turns
 * the outcome into dialog state. OkButton_Click checks the text, stores the parsed address and
 * awaits ConnectIP, which calls the shared SKvmControl on a thread-pool thread and reduces every
 * outcome to a ConnectResult. Failures show a localized message and re-enable the OK button for a
 * retry. Success, an existing host or a PIN request sets DialogResult to true, and a PIN request
 * first opens the PIN entry page through ConnectWithPinCode.
 */
using BRANOVIO._0_UX.DorreTia.Utility;
using BRANOVIO._0_UX.ViewPage.NetworkKVM;
using DDMextension.SeamlessKVM;
using DorreTia;
using DorreTia.Utility;
using ModernWpf;
using ModernWpf.Controls;
using SeamlessKVM;
using SeamlessKVM.Common;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using static DDMextension.SeamlessKVM.SKvmConnectHelper;

namespace BRANOVIO._0_UX.UI.UIComponent.NetworkKVM
{
    /// <summary>
    /// IpInputDialog.xaml 的互動邏輯
    /// </summary>
    public partial class IpInputDialog : Window
    {
        /// <summary>
        /// Shared instance from GetInstance, used only by ConnectIP off the UI thread.
        /// </summary>
        private readonly SKvmControl _skvmControl;
        /// <summary>
        /// Set by OkButton_Click once the text parses, then read when connecting and when a PIN is
        /// requested.
        /// </summary>
        private IPAddress address;
        public string IpAddress { get { return IpAddressTextBox.Text; } }
        /// <summary>
        /// Public so the caller can choose it before showing the dialog; it starts at the enum's
        /// zero value. When it equals AutoConnectAllow, an auth failure counts as an invalid
        /// address rather than a PIN request.
        /// </summary>
        public SKvmSetup _setup = 0;

        public IpInputDialog()
        {
            InitializeComponent();

            _skvmControl = SKvmControl.GetInstance();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            IpAddressTextBox.Focus();
        }

        private bool ValidateIPv4(string ipString)
        {
            if (String.IsNullOrWhiteSpace(ipString))
            {
                return false;
            }

            string[] splitValues = ipString.Split('.');
            if (splitValues.Length != 4)
            {
                return false;
            }

            byte tempForParsing;

            // All stops at the first part that fails to parse.
            return splitValues.All(r => byte.TryParse(r, out tempForParsing));
        }
        private void IPAddressChangedEventHandler(object sender, TextChangedEventArgs args)
        {

        }

        private async void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Validate IP address
            try
            {
                if (!ValidateIPv4(IpAddressTextBox.Text))
                {
                    InvalidIPAddress.Visibility = Visibility.Visible;
                    string errorMessage = LanguageLibrary.FindResourceString("CheckIPAddress");
                    if (errorMessage != null)
                    {
                        InvalidIPAddress.Text = errorMessage;
                    }
                    // Set the retry button to normal
                    SpinnerAddingPC.Visibility = Visibility.Hidden;
                    UnableConnect.Visibility = Visibility.Collapsed;

                    return;
                }
                InvalidIPAddress.Visibility = Visibility.Hidden;
                // Parse sits inside the try, so if it throws on text that passed ValidateIPv4, the
                // user sees the same invalid-address message.
                this.address = System.Net.IPAddress.Parse(IpAddressTextBox.Text);
            }
            catch (Exception)
            {
                InvalidIPAddress.Visibility = Visibility.Visible;
                string errorMessage = LanguageLibrary.FindResourceString("CheckIPAddress");
                if (errorMessage != null)
                {
                    InvalidIPAddress.Text = errorMessage;
                }
                // Set the retry button to normal
                SpinnerAddingPC.Visibility = Visibility.Hidden;
                UnableConnect.Visibility = Visibility.Collapsed;

                return;
            }

            // Show progress
            SpinnerAddingPC.Visibility = Visibility.Visible;
            UnableConnect.Visibility = Visibility.Collapsed;

            // The button is greyed and disabled so another click cannot start a second attempt
            // while this one is pending.
            btn_IPOK.Style = (Style)System.Windows.Application.Current.Resources["DimGreyRoundedButton"];
            btn_IPOK.IsEnabled = false;

            // Attempt connection
            var result = await ConnectIP(this.address, this._setup);
            // After the await the window may already be closed; with no presentation source left,
            // the UI updates below are skipped.
            if (PresentationSource.FromVisual(this) == null) return;
            // Each failure branch below shows UnableConnect, hides the spinner and invalid-IP text
            // and restores the blue, enabled button so the user can retry.
            if (result == ConnectResult.Exceptionally)
            {
                // unable to connect
                UnableConnect.Visibility = Visibility.Visible;
                string r;
                // The message key comes from ERROR_MESSAGE by result; the text is only replaced
                // when the resource lookup returns non-null.
                ERROR_MESSAGE.TryGetValue(result, out r);
                string errorMessage = LanguageLibrary.FindResourceString(r);
                if (errorMessage != null)
                {
                    UnableConnect.Text = errorMessage;
                }
                // Set the retry button to normal
                SpinnerAddingPC.Visibility = Visibility.Hidden;
                // Set the retry button to normal
                InvalidIPAddress.Visibility = Visibility.Collapsed;
                btn_IPOK.Style = (Style)System.Windows.Application.Current.Resources["BlueRoundedButton"];

                btn_IPOK.IsEnabled = true;

            }
            else if (result == ConnectResult.RESPONSE_NO_PERMISSION || result == ConnectResult.RESPONSE_NO_PERMISSION_SAME_VERSION
                || result == ConnectResult.DDMServerVersionMismatch || result == ConnectResult.DDMClientVersionMismatch
                || result == ConnectResult.ClientReject || result == ConnectResult.ConnectionBlocked
                || result == ConnectResult.InValidIPAddress || result == ConnectResult.CurrentlyInCall)
            {
                UnableConnect.Visibility = Visibility.Visible;
                string r;
                ERROR_MESSAGE.TryGetValue(result, out r);
                string errorMessage = LanguageLibrary.FindResourceString(r);
                if (errorMessage != null)
                {
                    UnableConnect.Text = errorMessage;
                }
                // Set the retry button to normal
                SpinnerAddingPC.Visibility = Visibility.Hidden;
                // Set the retry button to normal
                InvalidIPAddress.Visibility = Visibility.Collapsed;
                btn_IPOK.Style = (Style)System.Windows.Application.Current.Resources["BlueRoundedButton"];
                btn_IPOK.IsEnabled = true;
            }
            else if (result == ConnectResult.ConnectionPinCodeRequest)
            {
                // The PIN page opens non-modally and this dialog then closes with a true result,
                // so the PIN entry goes on in the popup.
                ConnectWithPinCode(this.address, null);
                SpinnerAddingPC.Visibility = Visibility.Hidden;
                DialogResult = true;
            }
            else if (result == ConnectResult.AlreadyHost || result == ConnectResult.Successful)
            {

                // AlreadyHost counts as success, so the dialog closes just as for Successful.
                DialogResult = true;
                SpinnerAddingPC.Visibility = Visibility.Hidden;
            }
            else
            {
                // Any result not matched above gets the generic ERROR_CONNECT message rather than
                // its own.
                UnableConnect.Visibility = Visibility.Visible;
                string r;
                ERROR_MESSAGE.TryGetValue(ConnectResult.ERROR_CONNECT, out r);
                string errorMessage = LanguageLibrary.FindResourceString(r);
                if (errorMessage != null)
                {
                    UnableConnect.Text = errorMessage;
                }
                // Set the retry button to normal
                SpinnerAddingPC.Visibility = Visibility.Hidden;
                // Set the retry button to normal
                InvalidIPAddress.Visibility = Visibility.Collapsed;
                btn_IPOK.Style = (Style)System.Windows.Application.Current.Resources["BlueRoundedButton"];

                btn_IPOK.IsEnabled = true;
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// NewConnect reports failure by returning an Exception, not by throwing; a non-null one is
        /// rethrown so both cases pass through the same catch blocks. An auth failure becomes
        /// InValidIPAddress under AutoConnectAllow and ConnectionPinCodeRequest for any other
        /// setup, and every other exception is logged and mapped by GetErrorResult.
        /// </summary>
        private Task<ConnectResult> ConnectIP(IPAddress address, SKvmSetup setup)
        {
            return Task.Run(() =>
            {
                try
                {
                    Exception result = _skvmControl.NewConnect(address, setup, null,
                        connectHost: true, isAutoConnect: false, ignoreConnectInvitation: false);
                    if (result != null)
                    {
                        //unable to connect
                        throw result;
                    }

                    return ConnectResult.Successful;
                }
                catch (SKvmException.ConnectAuthFailedException e)
                {
                    if (setup == SKvmSetup.AutoConnectAllow)
                    {
                        Logger.LogLine("[NetworkKVM] Failed to connect exception=" + e.Message, LogLevel.info);
                        return ConnectResult.InValidIPAddress;
                    }
                    else
                    {
                        return ConnectResult.ConnectionPinCodeRequest;
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogLine("[NetworkKVM] Failed to connect exception=" + ex.Message, LogLevel.info);
                    return GetErrorResult(ex);
                }
            });
        }

        /// <summary>
        /// Does nothing for a null address. The page receives this dialog and the target address;
        /// connectedHandler, when given, is attached to the page's Connected event, and
        /// OkButton_Click passes null.
        /// </summary>
        public void ConnectWithPinCode(IPAddress address, EventHandler connectedHandler)
        {
            if (address == null) return;
            NetworkKvmEnterPinPage netPinPage = new NetworkKvmEnterPinPage(this);

            netPinPage.IpToConnect = address;
            if (connectedHandler != null) netPinPage.Connected += connectedHandler;
            var win = (PopupStyleWindow)MISC.InitPopupStyleWindowForShowDialog();
            win.Content = netPinPage;
            // Show returns at once, so the caller goes on while the PIN popup stays open.
            win.Show();
        }
    }
}
