/*
 * Displays one client tile in a row of up to four network KVM displays and lets the user reorder,
 * connect, disconnect or open display settings for it. SetClient fills the tile from a status
 * client, picks the background and icons, and records the client id in a static position table
 * shared by every tile. The arrow buttons read that table to find neighbours for SKvmControl.Swap,
 * and dragging one tile onto another calls Swap with both ids. Disconnect and reconnect run off
 * the UI thread, one at a time per tile, and route helper notifications and PIN entry back to the
 * UI dispatcher.
 */
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BRANOVIO._0_UX.DorreTia.Utility;
using BRANOVIO._0_UX.ViewPage;
using BRANOVIO._0_UX.ViewPage.NetworkKVM;
using DDMextension.SeamlessKVM;
using DorreTia.Utility;
using FortifyUtils.BrokenAccess;
using ModernWpf.Controls.Primitives;
using SeamlessKVM;
using SeamlessKVM.Common;

namespace BRANOVIO._0_UX.UI.UIComponent.NetworkKVM;

/// <summary>
///     Interaction logic for NetworkKvmMultipleDisplaysItemView.xaml
/// </summary>
public partial class NetworkKvmMultipleDisplaysItemView : Border
{
    private PopupStyleWindow EnterPinPageWindow;
    /// <summary>
    /// Static, so one dialog reference is shared by every tile; each showWarning call replaces it.
    /// </summary>
    private static ShowMsgDialog dialog;

    /// <summary>
    /// Holds the last disconnect or reconnect task; a new one starts only when this is null or
    /// completed, so a click during a running action is ignored.
    /// </summary>
    private Task ReconnectAndDisconnectTask;

    /// <summary>
    /// Slot index 0–3 taken from the client in SetClient; -1 until then, which the arrow handlers
    /// reject and no switch case matches.
    /// </summary>
    public int Position = -1;
    private string _clientId = string.Empty;
    private string _clientName = string.Empty;
    private string _clientIpAddress = string.Empty;
    private SKvmConnectHelper _connectHelper = new SKvmConnectHelper();
    /// <summary>
    /// Number of tiles in the row; MDItem_MouseEnter acts only for 2–4 and Setting_GearIcon_MD only
    /// for 1–4, so -1 leaves arrows and gear unchanged.
    /// </summary>
    public int ClientAmount = -1;
    /// <summary>
    /// When true, SetClient uses the dot images and the connect/disconnect icons instead of the
    /// monitor images and gear icons.
    /// </summary>
    public bool Expander = false;
    /// <summary>
    /// Static and shared by all tiles: each SetClient writes its client id at its position, so an
    /// arrow click on one tile can swap with the id stored in the neighbouring slot.
    /// </summary>
    private static string[] clientIdArray = new string[4];

    public NetworkKvmMultipleDisplaysItemView()
    {
        InitializeComponent();
    }

    public void SetClient(SKvmStatusForUi.Client client)
    {
        // A null client leaves the tile as it was.
        if (client == null) return;
        _clientId = client.Id;
        TitleTextBlock.Text = client.Name;
        _clientName = client.Name;
        _clientIpAddress = client.Ip;
        TitleTextBlock.Visibility = Visibility.Visible;
        DisconnectImage.Visibility = client.IsOnline ? Visibility.Collapsed : Visibility.Visible;

        if (Expander)
        {
            BackgroundImage.Source = GetBackgroundImage_Expander(client.MonitorAmount, client.IsOnline);
        }
        else
        {
            BackgroundImage.Source = GetBackgroundImage(client.MonitorAmount, client.IsOnline);
        }
        

        SelectedBorder.Visibility = client.IsLocal ? Visibility.Visible : Visibility.Collapsed;

        if (!client.IsOnline)
        {
            // Offline tiles start with both arrows hidden.
            AllArrowimgCollapsed();
        }


        // MultipleDisplaysPosition must be 0–3, or this array write throws
        // IndexOutOfRangeException before Position is set.
        clientIdArray[client.MultipleDisplaysPosition] = client.Id;
        Position = client.MultipleDisplaysPosition;

        if (Expander)
        {
            ConnectORDisconnectIconLayout_MD(Position, client.IsOnline, client.IsLocal);
        }
        else
        {
            // Only the local client's tile can show a gear here; every other tile hides both gear
            // icons.
            if (client.IsLocal) Setting_GearIcon_MD(Position);
            else
            {
                imgSettingGearTop.Visibility = Visibility.Collapsed;
                imgSettingGearBottom.Visibility = Visibility.Collapsed;
            }
        }
    }

    private BitmapImage GetBackgroundImage(uint monitorAmount, bool isOnline)
    {
        // Offline clients and zero monitors share the base image; counts 1–3 get their own image,
        // and any count of 4 or more, e.g. 7, falls through to the four-monitor image.
        if (!isOnline || monitorAmount == 0) return new BitmapImage(new Uri("pack://application:,,,/Icon/MultipleDisplaysItem0.png"));
        else if (monitorAmount == 1) return new BitmapImage(new Uri("pack://application:,,,/Icon/Network_monitor1.png"));
        else if (monitorAmount == 2) return new BitmapImage(new Uri("pack://application:,,,/Icon/Network_monitor2.png"));
        else if (monitorAmount == 3) return new BitmapImage(new Uri("pack://application:,,,/Icon/Network_monitor3.png"));
        else return new BitmapImage(new Uri("pack://application:,,,/Icon/Network_monitor4.png"));
    }

    private BitmapImage GetBackgroundImage_Expander(uint monitorAmount, bool isOnline)
    {
        // Same mapping as GetBackgroundImage, but with the dot images used in expander mode.
        if (!isOnline || monitorAmount == 0) return new BitmapImage(new Uri("pack://application:,,,/Icon/MultipleDisplaysItem0.png"));
        else if (monitorAmount == 1) return new BitmapImage(new Uri("pack://application:,,,/Icon/Network_dot1.png"));
        else if (monitorAmount == 2) return new BitmapImage(new Uri("pack://application:,,,/Icon/Network_dot2.png"));
        else if (monitorAmount == 3) return new BitmapImage(new Uri("pack://application:,,,/Icon/Network_dot3.png"));
        else return new BitmapImage(new Uri("pack://application:,,,/Icon/Network_dot4.png"));
    }

    protected override void OnMouseDown(MouseButtonEventArgs e)
    {
        NetworkKvmDragData diNetworkKvmDragData = new NetworkKvmDragData();
        diNetworkKvmDragData.DragSource = NetworkKvmDragData.Source.MultipleDisplaysItem;
        diNetworkKvmDragData.ClientId = _clientId;

        // The format name is the drag data type's full name, the same key the drag-enter,
        // drag-over and drop handlers test for.
        DataFormat dataFormat = DataFormats.GetDataFormat(typeof(NetworkKvmDragData).FullName);
        IDataObject data = new DataObject();
        data.SetData(dataFormat.Name, diNetworkKvmDragData, false);
        // The drag starts only for a left-button press; DoDragDrop blocks until the drop finishes
        // or is cancelled.
        if(e.LeftButton == MouseButtonState.Pressed)DragDrop.DoDragDrop(this, data, DragDropEffects.Move);
    }

    protected override void OnPreviewDragOver(DragEventArgs e)
    {
        string dataFormat =  typeof(NetworkKvmDragData).FullName;
        // Data in any other format is refused by setting no effect and handling the event before
        // the non-preview handlers see it.
        if (!e.Data.GetDataPresent(dataFormat))
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }
    }

    protected override void OnPreviewDragEnter(DragEventArgs e)
    {
        string dataFormat =  typeof(NetworkKvmDragData).FullName;
        if (!e.Data.GetDataPresent(dataFormat))
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }
    }

    protected override void OnDragEnter(DragEventArgs e)
    {
        // Entering, leaving and dropping all reset the background to transparent, so no highlight
        // is kept.
        Background = new SolidColorBrush(Colors.Transparent);
    }

    protected override void OnDragLeave(DragEventArgs e)
    {
        Background = new SolidColorBrush(Colors.Transparent);
    }
    protected override void OnDrop(DragEventArgs e)
    {
        Background = new SolidColorBrush(Colors.Transparent);
        string dataFormat =  typeof(NetworkKvmDragData).FullName;
        // Drops without the tile drag format do nothing.
        if (!e.Data.GetDataPresent(dataFormat)) return;
        NetworkKvmDragData networkKvmDragData = e.Data.GetData(dataFormat) as NetworkKvmDragData;
        if (networkKvmDragData != null)
            if (networkKvmDragData.DragSource == NetworkKvmDragData.Source.MultipleDisplaysItem)
            {
                // Swaps this tile's client with the dragged tile's client; only drags that started
                // on a display tile are accepted.
                SKvmControl.GetInstance().Swap(_clientId, networkKvmDragData.ClientId); 
            }
    }

    public void AllArrowimgCollapsed()
    {
        imgLeft.Visibility = Visibility.Collapsed;
        imgRight.Visibility = Visibility.Collapsed;
    }

    private void MD_imgRight_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        // Right moves the client one slot up: e.g. Position 1 swaps slots 2 and 1, while Position
        // 3 has no right neighbour and does nothing.
        if (Position > 4 || Position < 0) return;

        if (Position == 0)
        {
            SKvmControl.GetInstance().Swap(clientIdArray[1], clientIdArray[0]);
        }
        else if(Position == 1)
        {
            SKvmControl.GetInstance().Swap(clientIdArray[2], clientIdArray[1]);
        }
        else if (Position == 2)
        {
            SKvmControl.GetInstance().Swap(clientIdArray[3], clientIdArray[2]);
        }
    }

    private void MD_imgLeft_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        // Mirror of the right handler: e.g. Position 2 swaps slots 1 and 2, and Position 0 does
        // nothing.
        if (Position > 4 || Position < 0) return;

        if (Position == 1)
        {
            SKvmControl.GetInstance().Swap(clientIdArray[0], clientIdArray[1]);
        }
        else if (Position == 2)
        {
            SKvmControl.GetInstance().Swap(clientIdArray[1], clientIdArray[2]);
        }
        else if (Position == 3)
        {
            SKvmControl.GetInstance().Swap(clientIdArray[2], clientIdArray[3]);
        }
    }

    private void MDItem_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
    {
        // Arrows show only toward existing neighbours: with ClientAmount 3, Position 0 gets the
        // right arrow, 1 gets both and 2 gets the left; a single tile shows none.
        switch (ClientAmount)
        {
            case 2:
                if (Position == 0)
                {
                    imgRight.Visibility = Visibility.Visible;
                }
                else if (Position == 1)
                {
                    imgLeft.Visibility = Visibility.Visible;
                }
                break;

            case 3:
                if (Position == 0)
                {
                    imgRight.Visibility = Visibility.Visible;
                }
                else if (Position == 1)
                {
                    imgLeft.Visibility = Visibility.Visible;
                    imgRight.Visibility = Visibility.Visible;
                }
                else if (Position == 2)
                {
                    imgLeft.Visibility = Visibility.Visible;
                }               
                break;

            case 4:
                if (Position == 0)
                {
                    imgRight.Visibility = Visibility.Visible;
                }
                else if (Position == 1 || Position == 2)
                {
                    imgLeft.Visibility = Visibility.Visible;
                    imgRight.Visibility = Visibility.Visible;
                }
                else if (Position == 3)
                {
                    imgLeft.Visibility = Visibility.Visible;
                }
                break;
        }
    }
    private void MDItem_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
    {
        // Hiding both arrows on leave means they appear only while the pointer is over the tile.
        AllArrowimgCollapsed();
    }

    private void ConnectORDisconnectIconLayout_MD(int Position, bool isOnline, bool isLocal)
    {
        // Both icons start collapsed, so a local client or a position outside 0–3 ends with
        // neither shown.
        imgConnectExpander.Visibility = Visibility.Collapsed;
        imgDisConnectExpander.Visibility = Visibility.Collapsed;
        // Every position 0–3 applies the same rule: a remote client shows the connect icon when
        // online and the disconnect icon when offline.
        if (Position == 0)
        {
            if (!isLocal)
            {
                if (isOnline)
                {
                    imgConnectExpander.Visibility = Visibility.Visible;
                    imgDisConnectExpander.Visibility = Visibility.Collapsed;
                }
                else
                {
                    imgConnectExpander.Visibility = Visibility.Collapsed;
                    imgDisConnectExpander.Visibility = Visibility.Visible;
                }
            }
        }
        else if (Position == 1)
        {
            if (!isLocal)
            {
                if (isOnline)
                {
                    imgConnectExpander.Visibility = Visibility.Visible;
                    imgDisConnectExpander.Visibility = Visibility.Collapsed;
                }
                else
                {
                    imgConnectExpander.Visibility = Visibility.Collapsed;
                    imgDisConnectExpander.Visibility = Visibility.Visible;
                }
            }
        }
        else if (Position == 2)
        {
            if (!isLocal)
            {
                if (isOnline)
                {
                    imgConnectExpander.Visibility = Visibility.Visible;
                    imgDisConnectExpander.Visibility = Visibility.Collapsed;
                }
                else
                {
                    imgConnectExpander.Visibility = Visibility.Collapsed;
                    imgDisConnectExpander.Visibility = Visibility.Visible;
                }
            }
        }
        else if (Position == 3)
        {
            if (!isLocal)
            {
                if (isOnline)
                {
                    imgConnectExpander.Visibility = Visibility.Visible;
                    imgDisConnectExpander.Visibility = Visibility.Collapsed;
                }
                else
                {
                    imgConnectExpander.Visibility = Visibility.Collapsed;
                    imgDisConnectExpander.Visibility = Visibility.Visible;
                }
            }
        }
    }
    private void OnlineButton_Click(object sender, RoutedEventArgs e)
    {
        Disconnect();
    }
    private void Disconnect()
    {
        // A blank client id means no client has been set, so nothing is sent.
        if (!string.IsNullOrWhiteSpace(_clientId))
            if (ReconnectAndDisconnectTask == null || ReconnectAndDisconnectTask.IsCompleted) //避免兩次連續的動作導致卡住
            {
                // Runs on the thread pool so the UI thread does not wait for the disconnect.
                ReconnectAndDisconnectTask = Task.Run(() => SKvmControl.GetInstance().Disconnect(_clientId));
            }
     }


    private void OfflineButton_Click(object sender, RoutedEventArgs e)
    {
        Reconnect();
    }

    private async void Reconnect()
    {
        if (ReconnectAndDisconnectTask == null || ReconnectAndDisconnectTask.IsCompleted)//避免兩次連續的動作導致卡住
        {
            // The task is created here and started below, so the field already holds it while the
            // body runs; it runs on the default scheduler, off the UI thread.
            ReconnectAndDisconnectTask = new Task(() =>
            {
                // The handler is attached only for the duration of this call, so notifications
                // raised during the reconnect become warning dialogs for this tile.
                _connectHelper.Notified += ReconnectNotified;
                var result = _connectHelper.Reconnect(_clientId, true, false);
                _connectHelper.Notified -= ReconnectNotified;
                if (result == SKvmConnectHelper.ConnectResult.Need_Pincode)
                {
                    try
                    {
                        // The stored address may carry a port after a colon; only the part before
                        // it is parsed, and a parse failure is swallowed so the PIN path is
                        // skipped.
                        var list = this._clientIpAddress.Split(":");
                        var address = IPAddress.Parse(list[0]);
                        ReconnectWithPinCode(address);
                    }
                    catch {}
                }
                else if (result == SKvmConnectHelper.ConnectResult.Duplicate_Device_Name)
                {
                    // The confirmation dialog has to run on the UI thread, and the retry after it
                    // also runs there.
                    this.Dispatcher.BeginInvoke(new Action(async () =>
                    {
                        ShowMsgDialog dislog2 = new ShowMsgDialog();
                        var content = this.FindResource("NetworkKvmAddPCAlreadyInCluster") as string;
                        dislog2.Owner = FormHandler.GetInstance()?.GetCurrentShowWindow();
                        dislog2.SetButton("Yes", "No");
                        MyResult res = await dislog2.ShowDialog("", content, false, "Yes", "No");
                        // Any result other than 0 closes the dialog without retrying.
                        if (res != 0)
                        {
                            dislog2.CloseDialog();
                            return;
                        }

                        _connectHelper.Notified += ReconnectNotified;
                        // Retries with the third argument true, the only difference from the first
                        // attempt.
                        var result2 = _connectHelper.Reconnect(_clientId, true, true);
                        _connectHelper.Notified -= ReconnectNotified;
                        dislog2.CloseDialog();
                    }));
                }
            });
            ReconnectAndDisconnectTask.Start();
        }
    }

    private void ReconnectWithPinCode(IPAddress address)
    {
        if (address == null) return;
        _connectHelper.Notified += ReconnectNotified;
        // Reached from the reconnect task, so this connect also runs off the UI thread; the PIN
        // page opens only if the direct IP connect still asks for a PIN.
        var result = _connectHelper.ConnectIP(address, SKvmSetup.NetworkKvm);
        _connectHelper.Notified -= ReconnectNotified;

        if (result == SKvmConnectHelper.ConnectResult.Need_Pincode)
            ReConnectWithPinCodestep2(address, (sender, e) => { }, this._clientName, this._clientId);
    }

    private void ReConnectWithPinCodestep2(IPAddress address, EventHandler connectedHandler, string ClientName, string ClientId)
    {
        // Invoke at Send priority runs the window creation synchronously on the UI thread, since
        // the caller is a background task.
        System.Windows.Application.Current.Dispatcher.Invoke(() =>
        {
            if (address == null) return;
            // Closes any previously held PIN window before opening a new one.
            this.EnterPinPageWindow?.Close();
            var window = (BRANOVIO._0_UX.UIComponent.CustomWindow)MISC.InitCustomWindowForShowDialog("NetworkKvmEnterPinPage1", -1);
            var page = new NetworkKvmEnterPinPage(window);
            // Passes the existing client's name and id to the page before the address is set.
            page.IsResume(ClientName,ClientId);
            page.IpToConnect = address;
            if (connectedHandler != null) page.Connected += connectedHandler;
            window.PageContent = page;
            window.Show();
        },System.Windows.Threading.DispatcherPriority.Send);
    }

    private void ReconnectNotified(object sender, string e)
    {
        // The helper can raise Notified on the background task, so the warning dialog is created
        // on the UI thread.
        System.Windows.Application.Current.Dispatcher.Invoke(() =>
        {
            showWarning(e);
        },System.Windows.Threading.DispatcherPriority.Send);
    }

    private async void showWarning(string error)
    {
        dialog = new ShowMsgDialog();
        // The error string is used as a resource key; a missing key gives null, and the ?. calls
        // keep it null.
        var content = this.TryFindResource(error) as string;
        // These four keys carry an xxx placeholder for the client name; every other message has PC
        // replaced with the name instead.
        if (error == "ERRAuthenticationFailure" || error == "ERRSdpNotTheSameMonitor" || error == "ERRDifferentSetup" || error == "ERRSingleDisplayUnsupport")
            content = content?.Replace("xxx", this._clientName);
        else content = content?.Replace("PC", this._clientName);
        dialog.SetButton("OK", "");
        MyResult res = await dialog.ShowDialog("", content, false, "", "OK");
    }

    private void Setting_GearIcon_MD(int Position)
    {
        // Every listed pair of ClientAmount 1–4 and a position within it shows the bottom gear and
        // hides the top one; e.g. ClientAmount 2 with Position 3 matches no branch and leaves both
        // unchanged.
        switch (ClientAmount)
        {
            case 1:
                imgSettingGearBottom.Visibility = Visibility.Visible;
                imgSettingGearTop.Visibility = Visibility.Collapsed;
                break;

            case 2:
                if (Position == 0)
                {
                    imgSettingGearBottom.Visibility = Visibility.Visible;
                    imgSettingGearTop.Visibility = Visibility.Collapsed;
                }
                else if (Position == 1)
                {
                    imgSettingGearBottom.Visibility = Visibility.Visible;
                    imgSettingGearTop.Visibility = Visibility.Collapsed;
                }
                break;
            case 3:
                if (Position == 0)
                {
                    imgSettingGearBottom.Visibility = Visibility.Visible;
                    imgSettingGearTop.Visibility = Visibility.Collapsed;
                }
                else if (Position == 1)
                {
                    imgSettingGearBottom.Visibility = Visibility.Visible;
                    imgSettingGearTop.Visibility = Visibility.Collapsed;
                }
                else if (Position == 2)
                {
                    imgSettingGearBottom.Visibility = Visibility.Visible;
                    imgSettingGearTop.Visibility = Visibility.Collapsed;
                }
                break;
            case 4:
                if (Position == 0)
                {
                    imgSettingGearBottom.Visibility = Visibility.Visible;
                    imgSettingGearTop.Visibility = Visibility.Collapsed;
                }
                else if (Position == 1)
                {
                    imgSettingGearBottom.Visibility = Visibility.Visible;
                    imgSettingGearTop.Visibility = Visibility.Collapsed;
                }
                else if (Position == 2)
                {
                    imgSettingGearBottom.Visibility = Visibility.Visible;
                    imgSettingGearTop.Visibility = Visibility.Collapsed;
                }
                else if (Position == 3)
                {
                    imgSettingGearBottom.Visibility = Visibility.Visible;
                    imgSettingGearTop.Visibility = Visibility.Collapsed;
                }
                break;
        }
    }

    private void imgSettingGear_Click(object sender, RoutedEventArgs e)
    {
        // Opens the Windows display control panel applet through rundll32 from the system
        // directory, with the path passed through Validator.PathFilter first.
        var path = Validator.PathFilter(Path.Combine(Environment.SystemDirectory, "rundll32.exe"));
        System.Diagnostics.Process process = new System.Diagnostics.Process();
        process.StartInfo.FileName = path;
        process.StartInfo.Arguments = "shell32.dll,Control_RunDLL desk.cpl";
        process.RunProcess(true, false);
    }

    void CenterDialog(Window dialog)
    {
        // Centres the given window over the window hosting this tile, using both windows' Width
        // and Height.
        Window owner = Window.GetWindow(this);

        dialog.Left = owner.Left + ((owner.Width / 2) - (dialog.Width / 2));
        dialog.Top = owner.Top + ((owner.Height / 2) - (dialog.Height / 2));
    }
}
