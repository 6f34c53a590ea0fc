/*
 * Shows one network KVM client as a list item and turns clicks, drags and menu choices on it into
 * backend calls. SetNewClient copies a status snapshot into _client and the setup fields, and the
 * click, drag and context-menu handlers later read that snapshot rather than asking the backend
 * again. Connect and disconnect work runs on a background task kept in ReconnectAndDisconnectTask,
 * while warnings, prompts and the PIN page are sent back to the UI dispatcher. The static
 * WithNetwork flag is updated by the system manager's NetworkChanged event and shared by every
 * item, and it only changes how the local client is drawn on the next SetNewClient call.
 */
using DDMextension.SeamlessKVM;
using DorreTia;
using DorreTia.Monitor;
using DorreTia.Utility;
using BRANOVIO._0_UX.DorreTia.Utility;
using BRANOVIO._0_UX.UIComponent;
using BRANOVIO._0_UX.ViewPage;
using BRANOVIO._0_UX.ViewPage.NetworkKVM;
using ModernWpf.SampleApp.ControlPages;
using SeamlessKVM;
using SeamlessKVM.Common;
using SeamlessKVM.Utils;
using System;
using System.Diagnostics;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace BRANOVIO._0_UX.UI.UIComponent.NetworkKVM
{
    /// <summary>
    /// Interaction logic for NetworkKvmClientListItemView.xaml.
    /// The ClientListItemView class is a UI component to show the information of
    /// an NetworkKVM client.
    /// </summary>
    public partial class NetworkKvmClientListItemView : UserControl
    {
        private PopupStyleWindow EnterPinPageWindow;
        private static bool WithNetwork = true;
        /// <summary>
        /// Static, so each warning replaces the reference to the last dialog shown by any item.
        /// </summary>
        private static ShowMsgDialog dialog;
        
        // This is the view data from NetworkKVMStatus.getClient() for maintaining the status display.
        // PC 2x2 view uses its own Multiple-Displays position number while Full window uses its Single-Display position.
        // The ClientId is the key to track the client at the backend.
        private SKvmStatusForUi.Client _client = new SKvmStatusForUi.Client();
        private SKvmSetup _setupType = SKvmSetup.MultipleDisplays;
        private int _PxPmode = -1; // for full window mode judgement, 0 : single full mode, other : multiple mode
        public bool AllowDrag = false; // variable from NetworkKvmClientListView.SetDragEnabled()
        private DDMextension.SeamlessKVM.SKvmConnectHelper _connectHelper = new DDMextension.SeamlessKVM.SKvmConnectHelper(); // Use connect helper to handle reconnection
        /// <summary>
        /// Holds the last connect or disconnect task; a new one starts only once this is null or
        /// completed, so clicks made while an attempt is running are ignored.
        /// </summary>
        private Task ReconnectAndDisconnectTask;
        private readonly spinnerContentDialog progressRingDialog;
        public NetworkKvmClientListItemView()
        {
            InitializeComponent();
            ((SKvmSystemManager)DDMSKvmSystemManager.GetInstance()).NetworkChanged+= Network_Updated;
            progressRingDialog = new spinnerContentDialog();
            progressRingDialog.SetOwner(FormHandler.GetInstance()?.GetCurrentShowWindow());
            // The wait dialog is created once per item, owned by the window that is current at
            // construction, and closed right away; MenuSwitchPC_Click shows it later.
            progressRingDialog?.CloseDialog();

        }

        /// <summary>
        /// A null interface counts as no network; any non-null value counts as connected.
        /// </summary>
        private void Network_Updated(object sender, NetworkItem networkinterface)
        {
            if (networkinterface != null)
            {
                WithNetwork = true;
            }
            else
            {
                WithNetwork = false;
            }
        }
        

        /// <summary>
        /// Sets Switch PC visibility directly; ClientContextMenu_Opened recomputes it every time
        /// the menu opens.
        /// </summary>
        public void ShowSwitchPC(bool enabled)
        {
            MenuSwitchPC.Visibility = enabled ? Visibility.Visible : Visibility.Collapsed;
        }

        public void SetNewClient(SKvmStatusForUi.Client client, int PCNumber, int PxPmode, SKvmSetup setup)
        {

            // A null snapshot leaves _client and the current display untouched.
            if (client == null)
                return;

            Logger.LogLine(LogLevel.Debug, $"[setClient], islocal:{client.IsLocal}, isOnline:{client.IsOnline}, MultipleDisplaysPosition:{client.MultipleDisplaysPosition},setup");

            _client = client;
            _setupType = setup;
            _PxPmode = PxPmode;

            // The input name comes from the names reported for the current monitor first, then
            // from the generic default table, and is empty if the source is in neither.
            if (InputSelectStructure.GetInputSourceNameDefault(null).TryGetValue(_client.MonitorSource, out string inputName))
            {
                InputText.Text = inputName;
            }
            else
            {
                if (InputSelectStructure.InputSelectNameDefault.TryGetValue(_client.MonitorSource, out string inName))
                {
                    Logger.LogLine(LogLevel.Debug, $"[SetClient] monitor doesn't have Source port:{_client.MonitorSource:X2}h");
                    InputText.Text = inName;
                }
                else
                {
                    Logger.LogLine(LogLevel.Debug, $"[SetClient] Unknown Source:{_client.MonitorSource:X2}h");
                    InputText.Text = string.Empty;
                }
            }

            string sPC = string.Empty;
            // PCNumber is zero-based; e.g. PCNumber 1, input "HDMI1" and name "Laptop" give "PC 2
            // - HDMI1 - Laptop", and with no input name "PC 2 - Laptop".
            if (string.IsNullOrEmpty(InputText.Text))
                sPC = "PC " + (PCNumber + 1).ToString() + " - " + _client.Name;
            else
                sPC = "PC " + (PCNumber + 1).ToString() + " - " + InputText.Text + " - " + _client.Name;

            PCNameText.Text = sPC;

            PC_Tooltip.Content = PCNameText.Text;
            IPText.Text = "IP: " + _client.Ip?.Split(":")[0];
            OSText.Text = "OS: " + _client.Os;
            SelectedBorder.Visibility = _client.IsLocal ? Visibility.Visible : Visibility.Collapsed;
            contextmenu_string();
            string nonetwork = LanguageLibrary.FindResourceString("NetworkKVM_NO_Network");


            // The local client dims to half opacity and shows the no-network text only when
            // WithNetwork is false; remote clients dim when offline.
            if (_client.IsLocal)
            {
                if (WithNetwork)
                {
                    ClientStackPanel.Opacity = 1.0f;
                    PC_Tooltip.Content = PCNameText.Text;

                }
                else
                {
                    ClientStackPanel.Opacity = 0.5f;
                    PC_Tooltip.Content = nonetwork;
                    IPText.Text = "IP:-";
                }
            }
            else
            {
                ClientStackPanel.Opacity = !_client.IsOnline ? 0.5f : 1.0f;
            }
            // A remote client shows exactly one of the two status buttons, chosen by IsOnline; a
            // local client shows neither.
            OnlineButton.Visibility = !_client.IsLocal && _client.IsOnline ? Visibility.Visible : Visibility.Collapsed;
            OfflineButton.Visibility = !_client.IsLocal && !_client.IsOnline ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// A null resource lookup becomes an empty header, so a missing string leaves the menu
        /// entry blank.
        /// </summary>
        private void contextmenu_string()
        {

            string deletestr = LanguageLibrary.FindResourceString("Delete");
            deletestr = deletestr == null ? "" : deletestr;
            MenuDelete.Header = deletestr;

            string connectstr = LanguageLibrary.FindResourceString("Connect");
            connectstr = connectstr == null ? "" : connectstr;
            MenuConnect.Header = connectstr;

            string Disconnectstr = LanguageLibrary.FindResourceString("Disconnect");
            Disconnectstr = Disconnectstr == null ? "" : Disconnectstr;
            MenuDisconnect.Header = Disconnectstr;

            string switchstr = LanguageLibrary.FindResourceString("SwitchPC");
            switchstr = switchstr == null ? "" : switchstr;
            MenuSwitchPC.Header = switchstr;
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // With dragging off, no drag payload is built at all.
            if (!AllowDrag)
                return;

            NetworkKvmDragData dragData = new NetworkKvmDragData();
            dragData.DragSource = NetworkKvmDragData.Source.ClientList;
            dragData.ClientId = _client.Id;
            // Only the first single-display position is carried, so SingleDisplayPositions must
            // hold at least one entry.
            dragData.SingleDisplayPosition = _client.SingleDisplayPositions[0];
            dragData.MonitorSource = _client.MonitorSource;

            // The format name is the type's full name, so a drop target reads the payload back
            // with the same key; autoConvert false keeps it from being offered in other formats.
            DataFormat dataFormat = DataFormats.GetDataFormat(typeof(NetworkKvmDragData).FullName);
            IDataObject dataObject = new DataObject();
            dataObject.SetData(dataFormat.Name, dragData, false);
            // The drag starts only for a left-button press, and DoDragDrop does not return until
            // the drag ends.
            if (e.LeftButton == MouseButtonState.Pressed)
                DragDrop.DoDragDrop(this, dataObject, DragDropEffects.Move);

        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            // Gray while something is dragged over the item, reset to white on leave.
            Background = new SolidColorBrush(Colors.DarkGray);
        }

        protected override void OnDragLeave(DragEventArgs e)
        {
            Background = new SolidColorBrush(Colors.White);
        }

        private void OnlineButton_Click(object sender, RoutedEventArgs e)
        {

            Disconnect();
        }

        private void Disconnect()
        {
            // Without an Id there is nothing to pass to Disconnect, so the call is skipped.
            if (string.IsNullOrWhiteSpace(_client.Id))
                return;

            if (this.ReconnectAndDisconnectTask == null || this.ReconnectAndDisconnectTask.IsCompleted)
            {
                // Disconnect runs off the UI thread, and its result is not examined.
                ReconnectAndDisconnectTask = Task.Run(() => SKvmControl.GetInstance().Disconnect(_client.Id));

            }

        }
        private void OfflineButton_Click(object sender, RoutedEventArgs e)
        {
            Reconnect();
        }

        private void CenterDialog(Window dialog)
        {
            Window parent = Window.GetWindow(this);
            // Centers on the owning window; e.g. parent Left 100 and Width 800 with dialog Width
            // 400 give Left 100 + 400 - 200 = 300.
            dialog.Left = parent.Left + parent.Width / 2 - dialog.Width / 2;
            dialog.Top = parent.Top + parent.Height / 2 - dialog.Height / 2;
        }
        private async void showWarning(string error)                                                       
        {
            // error is a resource key; the dialog is built on the application dispatcher because
            // Notified can arrive from a background thread.
            await Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(async () =>
            {
                dialog = new ShowMsgDialog();
                var content = TryFindResource(error) as string;
                // These four message keys use "xxx" as the placeholder for the client name; every
                // other message has "PC" replaced instead.
                if (error == "ERRAuthenticationFailure" || error == "ERRSdpNotTheSameMonitor" || error == "ERRDifferentSetup" || error == "ERRSingleDisplayUnsupport")
                    content = content?.Replace("xxx", _client.Name);
                else
                    content = content?.Replace("PC", _client.Name);

                dialog.SetButton("OK", "");
                var res =  await dialog.ShowDialog("", content, false, "", "OK");
            }));                                             
        }       

        private void Reconnect()
        {
            if (this.ReconnectAndDisconnectTask == null || this.ReconnectAndDisconnectTask.IsCompleted)
            {
                // One reconnect attempt. A client that needs a PIN is reconnected by address; an
                // address that does not parse ends the attempt silently.
                DDMextension.SeamlessKVM.SKvmConnectHelper.ConnectResult ReconnectOrAskPin(bool joinAnyway)
                {
                    // The handler is attached only for the duration of this helper call, so
                    // warnings raised during it reach this item's showWarning.
                    _connectHelper.Notified += ReconnectNotified;
                    // joinAnyway is false on the first try and true only after the user accepts
                    // the already-in-cluster prompt.
                    DDMextension.SeamlessKVM.SKvmConnectHelper.ConnectResult ret = _connectHelper.Reconnect(_client.Id, true, joinAnyway);
                    _connectHelper.Notified -= ReconnectNotified;
                    if (ret == DDMextension.SeamlessKVM.SKvmConnectHelper.ConnectResult.PasswordRequired)
                    {
                        try
                        {
                            string[] s = _client.Ip.Split(":");
                            IPAddress ipAddress = IPAddress.Parse(s[0]);
                            ReconnectWithPinCode(ipAddress, _client.Name, _client.Id);
                        }
                        catch
                        {

                        }
                    }
                    return ret;
                }

                // Created and started separately so the field already holds the task before its
                // body runs.
                ReconnectAndDisconnectTask = new Task(() =>
                {
                    if (ReconnectOrAskPin(false) == DDMextension.SeamlessKVM.SKvmConnectHelper.ConnectResult.ErrorDeviceAlreadyInCluster)
                    {
                        // BeginInvoke returns at once, so the task completes while the prompt is
                        // still open; the retry after Yes runs on its own Task.Run.
                        this.Dispatcher.BeginInvoke(new Action(async () =>
                        {
                            var dislog2 = new ShowMsgDialog();
                            var content = FindResource("NetworkKvmAddPCAlreadyInCluster") as string;
                            dislog2.Owner = FormHandler.GetInstance()?.GetCurrentShowWindow();
                            dislog2.SetButton("Yes", "No");
                            var res = await dislog2.ShowDialog("", content, false, "Yes", "No");
                            // Any answer other than OK closes the prompt and ends the attempt
                            // without a retry.
                            if (res != MyResult.OK)
                            {
                                dislog2.CloseDialog();
                                return;
                            }
                            await Task.Run(() => ReconnectOrAskPin(true));
                        }));
                    }
                });
                ReconnectAndDisconnectTask.Start();
            }

        }

        private void ReconnectWithPinCode(IPAddress address, string ClientName, string ClientId)
        {
            if (address == null)
                return;

            _connectHelper.Notified += ReconnectNotified;
            // Connects straight to the address as a FullScreen setup, whatever _setupType is; if a
            // password is still required, the PIN page takes over.
            DDMextension.SeamlessKVM.SKvmConnectHelper.ConnectResult ret = _connectHelper.ConnectIP(address, SKvmSetup.FullScreen);
            _connectHelper.Notified -= ReconnectNotified;

            if (ret == DDMextension.SeamlessKVM.SKvmConnectHelper.ConnectResult.PasswordRequired)
                ReConnectWithPinCodestep2(address, new EventHandler((object sender, EventArgs e) => { }), ClientName, ClientId);
        }

        private void ReConnectWithPinCodestep2(IPAddress address, EventHandler connectedHandler, string ClientName, string ClientId)
        {
            // Invoke blocks the calling background thread until the PIN window has been created
            // and shown.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (address == null)
                    return;

                // Release old connection control
                this.EnterPinPageWindow?.Close();

                var newWindow = (CustomWindow)MISC.InitCustomWindowForShowDialog(nameof(DataId.NetworkKvmEnterPinPage1), -1);
                var newPage = new ViewPage.NetworkKVM.NetworkKvmEnterPinPage(newWindow);
                // The page gets the client's name and Id through IsResume and the target address
                // through IpToConnect before the window is shown.
                newPage.IsResume(ClientName, ClientId);
                newPage.IpToConnect = address;
                if (connectedHandler != null)
                    newPage.Connected += connectedHandler;

                newWindow.PageContent = newPage;
                // Show the pin page
                newWindow.Show();

            }), DispatcherPriority.Normal);
        }

        private void ReconnectNotified(object sender, string e)
        {
            // Notified can fire on a worker thread, so the warning is routed through the
            // dispatcher.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                showWarning(e);
            }), DispatcherPriority.Normal);
        }

        private void Item_MouseEnter(object sender, MouseEventArgs e)
        {

        }

        private void Item_MouseLeave(object sender, MouseEventArgs e)
        {

        }

        private void MenuConnect_Click(object sender, RoutedEventArgs e)
        {
            Reconnect();
        }

        private void MenuDisconnect_Click(object sender, RoutedEventArgs e)
        {
            Disconnect();
        }

        private void MenuDelete_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(_client.Id))
                return;

            // Runs synchronously on the UI thread, with no confirmation prompt.
            SKvmControl.GetInstance().Leave(_client.Id);

        }

        private void MenuSwitchPC_Click(object sender, RoutedEventArgs e)
        {
            // A negative MonitorSource means there is no input to switch to, so nothing happens.
            if (_client.MonitorSource < 0)
                return;
            int CurSource = ((SKvmSystemManager)DDMSKvmSystemManager.GetInstance()).PrimarySource;
            // Switching to the source that is already primary is skipped, so no wait dialog
            // appears.
            if (CurSource != _client.MonitorSource)
            {
                progressRingDialog.ShowWaitDialog(LanguageLibrary.FindResourceString("PleaseWait"), 3, FormHandler.GetInstance()?.GetCurrentShowWindow());
                // SetMainSource runs on a worker thread, and failures are only logged.
                Task.Run(() =>
                {
                    try
                    {
                        ((SKvmSystemManager)DDMSKvmSystemManager.GetInstance()).SetMainSource(_client.MonitorSource);
                    }
                    catch (Exception error)
                    {
                        Logger.LogLine(LogLevel.Debug, $"[MenuSwitchPC_Click] failed, {error}");
                    }
                });
            }
        }

        private bool isActiveInSingleDisplay()
        {
            // In single-display mode, position 0 is treated here as the active client.
            return _client.SingleDisplayPositions[0] == 0;
        }

        private bool isinSinglefull()
        {
            // _PxPmode 0 means single full mode; the initial -1 counts as multiple mode.
            return _PxPmode == 0;
        }

        private void ClientContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            if (_client != null)
            {
                // Connect shows only for offline remote clients, Disconnect only for online remote
                // ones, and Delete for any remote client.
                MenuConnect.Visibility = !_client.IsLocal && !_client.IsOnline ? Visibility.Visible : Visibility.Collapsed;
                MenuDisconnect.Visibility = !_client.IsLocal && _client.IsOnline ? Visibility.Visible : Visibility.Collapsed;
                MenuDelete.Visibility = !_client.IsLocal ? Visibility.Visible : Visibility.Collapsed;

                if (isinSinglefull())
                {
                    // Switch PC is offered only in single full mode, outside a FullScreen setup,
                    // for an online client that is not already at position 0.
                    MenuSwitchPC.Visibility = _client.IsOnline && _setupType != SKvmSetup.FullScreen && !isActiveInSingleDisplay() ? Visibility.Visible : Visibility.Collapsed;
                }
                else
                {
                    MenuSwitchPC.Visibility = Visibility.Collapsed;
                }

                // A local client gets a menu only in that same single-full, non-FullScreen,
                // not-at-position-0 case, and Connect, Disconnect and Delete stay hidden in it;
                // e.g. local, MultipleDisplays, _PxPmode 0, position 2 keeps the menu visible.
                if (_client.IsLocal)
                {
                    if (_setupType != SKvmSetup.FullScreen)
                    {
                        if (isinSinglefull() && !isActiveInSingleDisplay())
                        {
                            ClientContextMenu.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            ClientContextMenu.Visibility = Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        ClientContextMenu.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    ClientContextMenu.Visibility = Visibility.Visible;
                }
            }
        }

        private void ClientContextGrid_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Opens the menu on right-button release; ClientContextMenu_Opened then sets which
            // entries are visible.
            ClientContextMenu.IsOpen = true;
        }
    }
}
