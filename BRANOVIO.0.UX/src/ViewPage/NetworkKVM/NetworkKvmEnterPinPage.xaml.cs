/*
 * Collects a six-digit PIN in six one-character text boxes and uses it to connect to IpToConnect
 * through the SKvmControl singleton. The key and text handlers keep each box to a single digit and
 * move focus forward and back. When the last empty box is filled, FinishInput joins the digits and
 * awaits ConnectIp on a worker task. It then maps the ConnectResult to either raising Connected
 * and closing the window, or a localized error message. Calling IsResume before entry switches
 * ConnectIp to the resume form of NewConnect, which carries a client name and id. While the page
 * is loaded, the parent window's owner is hidden, and it is shown again on unload.
 */
using DorreTia;
using BRANOVIO._0_UX.UI.UIComponent;
using BRANOVIO._0_UX.DorreTia.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using static BRANOVIO._0_UX.UI.Windows.ShowMsgDialog;
using System.Windows.Threading;

namespace BRANOVIO._0_UX.ViewPage.NetworkKVM
{
    /// <summary>
    /// Interaction logic for NetworkKvmEnterPinPage.xaml
    /// </summary>

    // This page handles UI for enter PIN and return PIN process for both cluster creating/joining or itself connecting device PIN._isResume When _isResume sets to false it should go Enter Pin, When _isResume sets to true it should go to Request Pin page

    public partial class NetworkKvmEnterPinPage : Page
    {

        /// <summary>
        /// Raised with null event args whenever a connect attempt yields Success. This includes an
        /// AlreadyConnectedException, which ConnectIp maps to Success.
        /// </summary>
        public event EventHandler Connected;
        /// <summary>
        /// Must be set before the sixth digit is entered; FinishInput throws ArgumentNullException
        /// when it is null.
        /// </summary>
        public System.Net.IPAddress IpToConnect { get; set; }
        /// <summary>
        /// Set only by IsResume. It picks which NewConnect argument set ConnectIp uses, both for
        /// PIN entry and for regenerating.
        /// </summary>
        private bool _isResume = false;
        /// <summary>
        /// Static, so one field is shared by every page instance; showWarning replaces it on each
        /// call.
        /// </summary>
        private static ShowMsgDialog dialog;
        private List<TextBox> _pinTextBoxSequences;
        private SeamlessKVM.SKvmControl _skvmControl;
        private Window _parentWindow;

        private string? _ClientName;
        private string? _ClientId;
        public NetworkKvmEnterPinPage(Window parentWindow)
        {
            InitializeComponent();

            // This order drives focus navigation and the order in which the digits are joined into
            // the password.
            _pinTextBoxSequences = new List<TextBox>() { Pin1TextBox, Pin2TextBox, Pin3TextBox, Pin4TextBox, Pin5TextBox, Pin6TextBox };
            _skvmControl = SeamlessKVM.SKvmControl.GetInstance();

            _parentWindow = parentWindow;
        }

        /// <summary>
        /// Must be called before the PIN is submitted. _ClientName is also inserted into the
        /// wrong-MAC error message.
        /// </summary>
        public void IsResume (string ClientName, string ClientId)
        {            
            _ClientId = ClientId;
            _ClientName = ClientName;            
            _isResume = true;
        }

        #region Event handler
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            Pin1TextBox.Focus();
            // Queued at Background priority, so the owner is hidden after higher-priority
            // dispatcher work already pending for the load.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
            {
                _parentWindow.Owner.Hide();
            }));

        }
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
            {
                _parentWindow.Owner.Show();
            }));

        }
        private void PinTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox == null)
                return;
            // Submits only when this box holds exactly one ASCII digit and no box is empty. For
            // example, typing 7 into box 6 with boxes 1 to 5 filled calls FinishInput. Clearing a
            // box gives "", which fails the match.
            if (Regex.IsMatch(textBox.Text, "^[0-9]$") && IsAllPinEntered())
                FinishInput();
        }
        private bool IsAllPinEntered()
        {
            // Only checks that every box is non-empty, not what it holds; any exception is treated
            // as "not complete".
            try
            {
                foreach (var textBox in _pinTextBoxSequences)
                {
                    if (textBox.Text.Length == 0)
                        return false;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        private async void FinishInput()
        {
            StringBuilder sb = new StringBuilder();
            foreach (var textbox in _pinTextBoxSequences)
            {
                sb.Append(textbox.Text);
            }

            string password = sb.ToString();
            ErrorPanel.Visibility = Visibility.Hidden;
            // This check runs before the boxes are disabled, so a missing address leaves them
            // enabled.
            if (IpToConnect == null) throw new ArgumentNullException("IP not set");

            // Disable PIN input while connecting
            SetPinTextBoxEnabled(false);
            // The boxes stay disabled for the whole await, so typing cannot start a second submit.
            // They are re-enabled whatever the result.
            DDMextension.SeamlessKVM.SKvmConnectHelper.ConnectResult result = await ConnectIp(IpToConnect, password, _isResume);
            SetPinTextBoxEnabled(true);

            // Success is not part of the else-if chain below. After closing, execution still
            // reaches the final two statements of this method.
            if (result == DDMextension.SeamlessKVM.SKvmConnectHelper.ConnectResult.Success)
            {
                Connected?.Invoke(this, null);
                Close();
            }

            // The current cluster is removed before the message is shown. The message text comes
            // from the ERROR_MESSAGE resource key looked up through FindResource.
            if (result == DDMextension.SeamlessKVM.SKvmConnectHelper.ConnectResult.ErrorClusterRecreated)
            {

                _skvmControl.RemoveCurrentCluster();

                string? temp;
                string? sKmvErrorMessage;
                DDMextension.SeamlessKVM.SKvmConnectHelper.ERROR_MESSAGE.TryGetValue(result, out temp);
                sKmvErrorMessage = FindResource(temp) as string;
                PinErrorMessage.Text = sKmvErrorMessage;
                ErrorPanel.Visibility = Visibility.Visible;
            }
            #region Special Handling Handling
            else if (result == DDMextension.SeamlessKVM.SKvmConnectHelper.ConnectResult.ErrorDeviceRedundancyNotInClusterList || result == DDMextension.SeamlessKVM.SKvmConnectHelper.ConnectResult.ErrorDeviceRedundancyAlreadyExistsAsleep
                || result == DDMextension.SeamlessKVM.SKvmConnectHelper.ConnectResult.ErrorDeviceRedundancyNotInClusterListFound || result == DDMextension.SeamlessKVM.SKvmConnectHelper.ConnectResult.ErrorWrongPinCode
                || result == DDMextension.SeamlessKVM.SKvmConnectHelper.ConnectResult.ErrorConnectTimeout || result == DDMextension.SeamlessKVM.SKvmConnectHelper.ConnectResult.ConnectToOfflineClient)
            #endregion
            {

                string? temp;
                string? sKmvErrorMessage;
                DDMextension.SeamlessKVM.SKvmConnectHelper.ERROR_MESSAGE.TryGetValue(result, out temp);
                sKmvErrorMessage = FindResource(temp) as string;
                PinErrorMessage.Text = sKmvErrorMessage;
                ErrorPanel.Visibility = Visibility.Visible;
            }

            // Show proper message according to result and IP, SHOW AND RETRY
            else if (result == DDMextension.SeamlessKVM.SKvmConnectHelper.ConnectResult.ErrorDeviceRedundancyAlreadyExistsAwake)
            {
                string? temp;
                string? sKmvErrorMessage;
                DDMextension.SeamlessKVM.SKvmConnectHelper.ERROR_MESSAGE.TryGetValue(result, out temp);
                sKmvErrorMessage = FindResource(temp) as string;
                temp = sKmvErrorMessage?.Replace("xxx", "<" + (IpToConnect?.ToString()) + ">");
                PinErrorMessage.Text = temp;
                ErrorPanel.Visibility = Visibility.Visible;
            }
            // SHOW AND RETRY
            else if (result == DDMextension.SeamlessKVM.SKvmConnectHelper.ConnectResult.ConnectToNonDefClusterPC)
            {
                string? temp;
                string? sKmvErrorMessage;
                DDMextension.SeamlessKVM.SKvmConnectHelper.ERROR_MESSAGE.TryGetValue(result, out temp);
                sKmvErrorMessage = FindResource(temp) as string;
                // Every occurrence of "PC" in the resource text is replaced, not just a single
                // placeholder.
                temp = sKmvErrorMessage?.Replace("PC", "<" + (IpToConnect?.ToString()) + ">");
                PinErrorMessage.Text = temp;
                ErrorPanel.Visibility = Visibility.Visible;

            }
            // SHOW AND RETRY
            else if (result == DDMextension.SeamlessKVM.SKvmConnectHelper.ConnectResult.ErrorCannotRemoveHost)
            {
                string? temp;
                string? sKmvErrorMessage;
                DDMextension.SeamlessKVM.SKvmConnectHelper.ERROR_MESSAGE.TryGetValue(result, out temp);
                sKmvErrorMessage = FindResource(temp) as string;
                // "YYY" gets the bare address without brackets, and "xxx" gets the current cluster
                // name.
                temp = sKmvErrorMessage?.Replace("YYY", IpToConnect.ToString());
                temp = temp?.Replace("xxx", _skvmControl.GetCurrentClusterName());
                PinErrorMessage.Text = temp;
                ErrorPanel.Visibility = Visibility.Visible;

            }
            // SHOW AND RETRY, 
            else if (result == DDMextension.SeamlessKVM.SKvmConnectHelper.ConnectResult.ErrorResumeConnectWithWrongMac)
            {
                // Uses a fixed resource key instead of ERROR_MESSAGE and inserts the client name
                // stored by IsResume.
                string content = FindResource("ERRConnectingToWrongClient") as string;
                string temp = content?.Replace("xxx", _ClientName);
                PinErrorMessage.Text = temp;
                ErrorPanel.Visibility = Visibility.Visible;

            }

            #region Special Handling. Similair as redundency 
            // WARN AND QUIT//ADD TO CLUSTER WARN: Device added to a new cluster, to be delepoyed. Either Host or Client error case. 
            else if (result == DDMextension.SeamlessKVM.SKvmConnectHelper.ConnectResult.DeviceRedundancyAlreadyExists)
            {
                // The Yes/No dialog is only queued here; Close at the end of this branch runs
                // first, and the dialog is then owned by the current show window. On Yes, the page
                // reconnects without a PIN in non-resume form. Success raises Connected, and the
                // awake-redundancy result opens a fresh PIN page.
                Dispatcher.BeginInvoke(new Action(async () =>
                {
                    var msgDialog = new ShowMsgDialog();
                    var msg = FindResource("NetworkKvmAddPCAlreadyInCluster") as string;
                    msgDialog.Owner = FormHandler.GetInstance()?.GetCurrentShowWindow();
                    msgDialog.SetButton("Yes", "No");
                    var res = await msgDialog.ShowDialog("", msg, false, "Yes", "No");
                    if (res != MyResult.Yes)
                    {
                        msgDialog.CloseDialog();
                        Close();
                        return;
                    }

                    // A null password with isReume false selects the non-resume NewConnect
                    // argument set.
                    var newFlag = await ConnectIp(IpToConnect, null, false);
                    if (newFlag == DDMextension.SeamlessKVM.SKvmConnectHelper.ConnectResult.Success)
                        Connected?.Invoke(this, null);
                    if (newFlag == DDMextension.SeamlessKVM.SKvmConnectHelper.ConnectResult.ErrorDeviceRedundancyAlreadyExistsAwake)
                    {

                        // Opens a separate PIN page for the same address and passes on this page's
                        // Connected handlers.
                        ConnectWithPinCode(IpToConnect, Connected);
                    }
                    Close();
                }));
                Close();
            }
            #endregion

            // Reached for every result, including Success and the queued-dialog branch, after the
            // branch above has run.
            ErrorPanel.Visibility = Visibility.Visible;
            Pin6TextBox.Focus();
        }
        private void SetPinTextBoxEnabled(bool enabled)
        {
            foreach (var textBox in _pinTextBoxSequences)
                textBox.IsEnabled = enabled;
        }

        private Task<DDMextension.SeamlessKVM.SKvmConnectHelper.ConnectResult> ConnectIp(System.Net.IPAddress address, string? password, bool isReume)
        {
            // NewConnect returns an exception rather than throwing it. Rethrowing it lets the
            // catch clauses below turn it into a ConnectResult, so the task itself never faults.
            return Task.Run(() =>
            {
                try
                {
                    if (isReume)
                    {
                        // Resume form: it passes the client name and id stored by IsResume.
                        var ret = _skvmControl.NewConnect(address, SeamlessKVM.Common.SKvmSetup.Client, password, true, false, true, _ClientName, _ClientId);
                        if (ret != null)
                        {
                            throw ret;
                        }
                    }
                    else
                    {
                        var ret = _skvmControl.NewConnect(address, SeamlessKVM.Common.SKvmSetup.Client, password, true, true, false, null, null);
                        if (ret != null)
                        {
                            throw ret;
                        }
                    }
                    return DDMextension.SeamlessKVM.SKvmConnectHelper.ConnectResult.Success;
                }
                catch (SeamlessKVM.Common.SKvmException.AlreadyConnectedException ace)
                {
                    Logger.LogLine($"[NetworkKVM] Reconnect exception=" + ace.Message);
                    return DDMextension.SeamlessKVM.SKvmConnectHelper.ConnectResult.Success;
                }
                #region MCH
                catch (SeamlessKVM.Common.SKvmException.WrongClusterException)
                    // Try to connect with wrong cluster, ex: already clustered but connecting, mch error,
                {
                    // WrongClusterException becomes DeviceRedundancyAlreadyExists, which makes
                    // FinishInput open the Yes/No reconnect dialog.
                    return DDMextension.SeamlessKVM.SKvmConnectHelper.ConnectResult.DeviceRedundancyAlreadyExists;
                }
                #endregion
                catch (Exception e)
                {
                    // Any other exception is mapped by SKvmConnectHelper.GetErrorResult. That
                    // result drives the message branches in FinishInput.
                    DDMextension.SeamlessKVM.SKvmConnectHelper.ConnectResult result = DDMextension.SeamlessKVM.SKvmConnectHelper.GetErrorResult(e);
                    string? msg = DDMextension.SeamlessKVM.SKvmConnectHelper.GetErrorMessage(e);

                    Logger.LogLine($"[NetworkKVM] Failed to connect exception=" + e.Message);
                    return result;
                }
            });
        }
        #endregion

        #region Methods
        private void Close()
        {
            Window window = Window.GetWindow(this);
            window.Close();
        }
        private void GoToNextPinTextBox(TextBox textBox)
        {
            // Does nothing for a box not in the sequence or for the last box, so focus stays on
            // box 6.
            int index = _pinTextBoxSequences.IndexOf(textBox);
            if (index == -1) return;
            if (index == _pinTextBoxSequences.Count - 1) return;

            _pinTextBoxSequences[index + 1].Focus();
        }
        private void PinTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            // Rejects any typed text that is not a single digit and clears the box, so it never
            // holds stray characters.
            if (!IsValidPinText(e.Text))
            {
                textBox.Clear();
                e.Handled = true;
            }
        }
        private bool IsValidPinText(string text)
        {
            try
            {
                Regex regex = new Regex("^\\d$");// only numbers
                return regex.IsMatch(text);
            }
            catch (Exception ex)
            {
                return false;
            }

        }
        private void PinTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            // Space is swallowed. Backspace on an empty box moves focus back without deleting from
            // the previous box.
            e.Handled = e.Key == Key.Space;
            if (e.Key == Key.Back && textBox.Text.Length == 0)
            {
                GoToPreviousPinTextBox(textBox);
                e.Handled = true;  // Ignore above event to prevent modification to another textbox
            }
            // Disable IME operation, otherwise it will casue key sequence error (Second time trigger PinTextBox_KeyDown)
            else if(e.Key == Key.ImeProcessed)
            {
                e.Handled = true;
            }
        }
        private void PinTextBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            // After a key is released, a box that no longer holds exactly one digit is cleared.
            if (!IsValidPinText(textBox.Text))
            {
                textBox.Clear();
                e.Handled = true;
            }
        }

        // This function is to handle numpad inputs cause above two PreviewKey* functions cannot be handled
        private void PinTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            // Maps both digit rows to 0 to 9; for example, NumPad7 minus NumPad0 gives 7. The
            // digit replaces the box text rather than appending to it. Setting Text raises
            // TextChanged, which can submit the PIN before focus moves on.
            bool isNumpad = e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9;
            bool isNormalNum = e.Key >= Key.D0 && e.Key <= Key.D9;
            int num = -1;
            if (isNormalNum) num = e.Key - Key.D0;
            else if (isNumpad) num = e.Key - Key.NumPad0;

            if (num >= 0)
            { 
                textBox.Text = num.ToString();
                textBox.CaretIndex = textBox.Text.Length;
                if (IsValidPinText(textBox.Text))
                    GoToNextPinTextBox(textBox);
                // Marking the key handled stops the same key from also arriving as text input and
                // adding a second character.
                e.Handled = true;
            }


        }

        private void GoToPreviousPinTextBox(TextBox textBox)
        {
            // Does nothing on the first box or on a box not in the sequence.
            int index = _pinTextBoxSequences.IndexOf(textBox);
            if (index == -1) return;
            if (index == 0) return;

            _pinTextBoxSequences[index - 1].Focus();
        }
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void PinTextBox_GotFocus(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// CanExecute is never set, so it stays false and the bound command is reported as
        /// unavailable.
        /// </summary>
        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {

            // To avoid the error showed when pasting the context
            e.Handled = true;
        }
        private async void ReGeneratePIN_Click(object sender, RoutedEventArgs e)
        {
            // Reconnects with an empty password in the current resume mode and ignores the result.
            // The cleared boxes then produce "" in TextChanged, which does not submit.
            DDMextension.SeamlessKVM.SKvmConnectHelper.ConnectResult result = await ConnectIp(IpToConnect, string.Empty, _isResume);
            foreach (var textBox in _pinTextBoxSequences)
            {
                textBox.Clear();
            }
            Pin1TextBox.Focus();
        }
        #endregion


        #region Helper function to show PIN ErrMsg
        private async void showWarning(string error)
        {
            dialog = new ShowMsgDialog();
            // A missing resource becomes an empty string. "xxx" is replaced by the current cluster
            // name, and the dialog's result is not used.
            string? content = FindResource(error) as string;
            content = content == null ? "" : content;
            content = content?.Replace("xxx", _skvmControl.GetCurrentClusterName());
            dialog.SetButton("OK", "");
            var res = await dialog.ShowDialog("", content, false, "", "OK");
        }
        #endregion

        public void ConnectWithPinCode(System.Net.IPAddress address, EventHandler? connectedHandler)
        {
            // A null address opens nothing.
            if (address == null) return;

            NetworkKvmEnterPinPage page = new NetworkKvmEnterPinPage(_parentWindow);
            page.IpToConnect = address;
            if (connectedHandler != null)
                page.Connected += connectedHandler;

            // Create dialog and show
            UI.UIComponent.PopupStyleWindow popWindow = (UI.UIComponent.PopupStyleWindow)MISC.InitPopupStyleWindowForShowDialog();
            popWindow.Content = page;
            // The popup is shown modelessly, so this method returns right away while the new page
            // handles its own PIN entry.
            popWindow.Show();
        }
    }
}
