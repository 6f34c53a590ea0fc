/*
 * Drives one tile of the network KVM layout view. It shows a client's name, online state and
 * selection, and lets the user rearrange PxP windows or clients, either by drag and drop or with
 * arrow buttons. A host sets Position, getNetworkKvmPxPMode, Expander, the arrow list and the gear
 * and icon placements, then calls SetClient or SetClient_FullWindow; SetClient reads those values
 * to lay out its icons, so they must be set first. Drops and arrow clicks become swap or
 * set-source requests to the display manager, and each request is followed by the waiting callback
 * the host supplied. Connect and disconnect buttons share one background task slot, and errors
 * reported while reconnecting are shown as message dialogs on the UI thread.
 */
using static DorreTia.Utility.InputSelectStructure;
using BRANOVIO._0_UX.DorreTia.Utility;
using BRANOVIO._0_UX.ViewPage.NetworkKVM;
using DDMextension.SeamlessKVM;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Threading;
using ModernWpf.SampleApp.ControlPages;
using BRANOVIO._0_UX.ViewPage;
using BRANOVIO._0_UX.UIComponent;
using DorreTia.UISetting;
using DorreTia.Utility;
using DorreTia.Monitor;
using SeamlessKVM.Common;
using SeamlessKVM.Utils;
using DDMExtension.DDMHandler;
using DorreTia;
using SeamlessKVM;
using System.Windows.Resources;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using FortifyUtils.BrokenAccess;

namespace BRANOVIO._0_UX.UI.UIComponent.NetworkKVM
{
    /// <summary>
    /// NetworkKvmPxPWindowView.xaml 的互動邏輯
    /// </summary>
    public partial class NetworkKvmPxPWindowView : Border
    {
        /// <summary>
        /// Slot index of this tile in the display layout. It starts at -1, meaning not placed. The
        /// arrow handlers act only for values 0 to 4, and drops act only when
        /// CommonUtils.IsValidPosition accepts the value.
        /// </summary>
        public int Position = -1;
        public int FullPosition = -1;
        /// <summary>
        /// Current PxP mode. In PXP_OFF, drag and drop swaps clients. In the PBP/PIP modes listed
        /// in the switches below, drag and drop moves input sources between slots and the arrows
        /// are enabled.
        /// </summary>
        public PxPModeNames getNetworkKvmPxPMode;
        /// <summary>
        /// Client identity copied by SetClient. _clientId keys swaps, disconnects and reconnects,
        /// _clientName fills the warning and PIN dialogs, and _clientIpAddress is read as host or
        /// host:port when a PIN reconnect is needed.
        /// </summary>
        private string _clientId = string.Empty;
        private string _clientName = string.Empty;
        private string _clientIpAddress = string.Empty;

        /// <summary>
        /// When true, SetClient lays out connect/disconnect buttons instead of the settings gear.
        /// </summary>
        public bool Expander = false;
        /// <summary>
        /// Static, so the most recent warning dialog is shared by every tile instance rather than
        /// held per tile.
        /// </summary>
        static ShowMsgDialog dialog;
        private PopupStyleWindow EnterPinPageWindow;
        /// <summary>
        /// Host-supplied callback invoked right after each swap or set-source request; when null,
        /// that step is skipped.
        /// </summary>
        private System.Action _waitingDialog = null;
        /// <summary>
        /// Helper whose Notified event is subscribed only around each connect call, so errors
        /// reported during that call reach showWarning.
        /// </summary>
        private SKvmConnectHelper _connectHelper = new SKvmConnectHelper();
        private GearPosition _gearPosition;
        private ConnectDisconnectIconPosition _connectDisconnectIconPosition;
        /// <summary>
        /// Spinner shown while the PxP-off offline button resumes the cluster; its cancel button is
        /// revealed after it opens.
        /// </summary>
        private spinnerContentDialog _waitingDialog2 = new spinnerContentDialog();
        /// <summary>
        /// Arrows available for this slot. Each entry's Direct picks an arrow image and its
        /// SwappedPosition names the slot to swap with, where -1 means none.
        /// </summary>
        private List<ArrowInfo> _arrowInfos = new List<ArrowInfo>();
        /// <summary>
        /// Last started disconnect or reconnect. A new one starts only when this is null or
        /// completed, so clicks made while one is running are ignored.
        /// </summary>
        private Task ReconnectAndDisconnectTask;

        public NetworkKvmPxPWindowView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Refreshes the tile from a client snapshot; a null client leaves the tile unchanged.
        /// Arrow images are hidden for offline clients. Then either the connect/disconnect pair is
        /// placed (Expander) or the gear is placed for the local client only. Example: Expander
        /// false, IsLocal true and _gearPosition LeftTop shows imgSettingGearLeftBottom, while
        /// IsLocal false hides both gears.
        /// </summary>
        public void SetClient(SKvmStatusForUi.Client? client)
        {
            if (client == null)
            {
                return;
            }
            _clientId = client.Id;
            TitleTextBlock.Text = client.Name;
            _clientName = client.Name;
            _clientIpAddress = client.Ip;

            TitleTextBlock.Visibility = Visibility.Visible;
            // The offline marker and selection border follow IsOnline and IsLocal on every call,
            // so a later snapshot can clear them again.
            DisconnectImage.Visibility = client.IsOnline ? Visibility.Collapsed : Visibility.Visible;
            SelectedBorder.Visibility = client.IsLocal ? Visibility.Visible : Visibility.Collapsed;
            if (client.IsOnline == false)
            {
                AllArrowimgCollapsed();
            }
            // Expander picks the icon layout. In the non-expanded layout, only a local client can
            // show a gear.
            if (Expander == true)
            {
                ConnectORDisconnectIconLayout_PxP(Position, client.IsOnline, client.IsLocal);
            }
            else
            {
                if (client.IsLocal == true)
                {
                    Setting_GearIcon(Position);
                }
                else
                {
                    imgSettingGearLeftBottom.Visibility = Visibility.Collapsed;
                    imgSettingGearBottom.Visibility = Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// Lighter refresh for the full-window tile. It updates only the id, title and offline
        /// marker, so name and address keep whatever an earlier SetClient stored. It also shrinks
        /// the title to size 12 with a small top-left margin.
        /// </summary>
        public void SetClient_FullWindow(SKvmStatusForUi.Client? client)
        {
            if (client == null)
            {
                return;
            }
            _clientId = client.Id;
            TitleTextBlock.Text = client.Name;

            TitleTextBlock.Visibility = Visibility.Visible;
            DisconnectImage.Visibility = client.IsOnline ? Visibility.Collapsed : Visibility.Visible;

            TitleTextBlock.FontSize = 12;
            TitleTextBlock.Margin = new Thickness(2, 2, 0, 0);
        }

        public void SetWaitingDialog(System.Action callback)
        {
            _waitingDialog = callback;
        }

        /// <summary>
        /// Starts a drag carrying a NetworkKvmDragData payload. In PXP_OFF only the client id is
        /// sent, so the target's OnDrop swaps clients. In any other mode the payload is marked as
        /// coming from a PxP window and carries this slot's Position, so the target swaps slots.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            NetworkKvmDragData networkKvmDragData = new NetworkKvmDragData();
            if (getNetworkKvmPxPMode == PxPModeNames.PXP_OFF)
            {
                networkKvmDragData.ClientId = _clientId;
            }
            else
            {
                networkKvmDragData.DragSource = NetworkKvmDragData.Source.PxPWindow;
                networkKvmDragData.SingleDisplayPosition = Position;
                networkKvmDragData.ClientId = _clientId;
            }

            // The payload is stored under the type's full name. The drag-enter, drag-over and drop
            // handlers look it up by the same string, so changing the format on one side breaks
            // drops.
            string format = typeof(NetworkKvmDragData).FullName;
            DataFormat dataformat = DataFormats.GetDataFormat(format);
            DataObject dataObject = new DataObject();
            dataObject.SetData(dataformat.Name, networkKvmDragData, false);
            // The payload is built for any mouse button, but the drag starts only on a left press.
            // DoDragDrop blocks until the drop finishes.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragDrop.DoDragDrop(this, dataObject, DragDropEffects.Move);
            }
        }

        /// <summary>
        /// Rejects any drag that lacks the payload format and marks the event handled so the cursor
        /// shows no-drop. Drags that carry the format fall through to normal handling.
        /// </summary>
        protected override void OnPreviewDragOver(DragEventArgs e)
        {
            string format = typeof(NetworkKvmDragData).FullName;
            if (!e.Data.GetDataPresent(format))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Applies the same format filter when a drag first enters the tile.
        /// </summary>
        protected override void OnPreviewDragEnter(DragEventArgs e)
        {
            string format = typeof(NetworkKvmDragData).FullName;
            if (!e.Data.GetDataPresent(format))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Highlights the tile as a drop target; OnDragLeave and OnDrop restore the white
        /// background and border.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs e)
        {
            this.Background = new SolidColorBrush(Colors.DarkGray);
            this.BorderBrush = new SolidColorBrush(Colors.Red);
        }

        protected override void OnDragLeave(DragEventArgs e)
        {
            this.Background = new SolidColorBrush(Colors.White);
            this.BorderBrush = new SolidColorBrush(Colors.White);
        }

        /// <summary>
        /// Clears the highlight first, so it is reset even when the drop is ignored. In PXP_OFF the
        /// two clients are swapped by id. Otherwise, a drop from the client list assigns its
        /// monitor source to this slot, and a drop from another PxP window swaps the two slots; any
        /// other source does nothing.
        /// </summary>
        protected override void OnDrop(DragEventArgs e)
        {
            this.Background = new SolidColorBrush(Colors.White);
            this.BorderBrush = new SolidColorBrush(Colors.White);

            string format = typeof(NetworkKvmDragData).FullName;
            if (!e.Data.GetDataPresent(format))
            {
                return;
            }

            NetworkKvmDragData dragData = e.Data.GetData(format) as NetworkKvmDragData;
            if (dragData != null)
            {
                if (getNetworkKvmPxPMode == PxPModeNames.PXP_OFF)
                {
                    SKvmControl.GetInstance().Swap(_clientId, dragData.ClientId);
                }
                else
                {
                    if (dragData.DragSource == NetworkKvmDragData.Source.ClientList)
                    {
                        SetPxPSource(dragData.MonitorSource);
                    }
                    else if (dragData.DragSource == NetworkKvmDragData.Source.PxPWindow)
                    {
                        SwapPxPSource(dragData.SingleDisplayPosition);
                    }
                }
            }
        }

        /// <summary>
        /// Only requests a change when the source differs from the one already at this slot, so
        /// dropping the source already shown sends nothing and skips the waiting callback. Example:
        /// sources {3, 5, ...}, Position 1 and drag source 5 send nothing, while drag source 3
        /// calls _SetPBPosition(1, 3).
        /// </summary>
        private void SetPxPSource(int dragMonitorSource)
        {
            if (CommonUtils.IsValidPosition(Position) == false)
            {
                return;
            }
            int[] currInputSourceValues = DDMSKvmSystemManager.GetInstance().GetInputSources();
            // Position indexes the input-source array directly; the IsValidPosition check above is
            // what keeps it in range here.
            int monitorSource = currInputSourceValues[Position];
            if (monitorSource != dragMonitorSource)
            {
                _SetPBPosition(Position, dragMonitorSource);
            }
        }

        /// <summary>
        /// Both slots must pass IsValidPosition. Dropping a tile onto itself reaches _SwapPosition
        /// with equal positions and is ignored there.
        /// </summary>
        private void SwapPxPSource(int dragPosition)
        {
            if (CommonUtils.IsValidPosition(Position) == false ||
                CommonUtils.IsValidPosition(dragPosition) == false)
            {
                return;
            }
            _SwapPosition(Position, dragPosition);
        }

        /// <summary>
        /// Hides all sixteen arrow images. This runs on mouse leave, for offline clients, and in
        /// modes that show no arrows.
        /// </summary>
        public void AllArrowimgCollapsed()
        {
            imgLeft1.Visibility = Visibility.Collapsed;
            imgLeft2.Visibility = Visibility.Collapsed;
            imgLeft3.Visibility = Visibility.Collapsed;
            imgRight1.Visibility = Visibility.Collapsed;
            imgRight2.Visibility = Visibility.Collapsed;
            imgRight3.Visibility = Visibility.Collapsed;
            imgUp1.Visibility = Visibility.Collapsed;
            imgUp2.Visibility = Visibility.Collapsed;
            imgUp3.Visibility = Visibility.Collapsed;
            imgDown1.Visibility = Visibility.Collapsed;
            imgDown2.Visibility = Visibility.Collapsed;
            imgDown3.Visibility = Visibility.Collapsed;
            imgLeftUp.Visibility = Visibility.Collapsed;
            imgLeftDown.Visibility = Visibility.Collapsed;
            imgRightUp.Visibility = Visibility.Collapsed;
            imgRightDown.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Stores a copy, so later edits to the caller's list do not change the arrows. A new list
        /// takes effect on the next mouse enter or arrow click.
        /// </summary>
        public void SetArrowInfo(List<ArrowInfo> arrowInfos)
        {
            _arrowInfos = new List<ArrowInfo>(arrowInfos);
        }
        /// <summary>
        /// Gear and icon placements are read only when SetClient runs, so set them before calling
        /// it.
        /// </summary>
        public void SetGearPosition(GearPosition gearPosition)
        {
            this._gearPosition = gearPosition;
        }
        public void SetConnectDisconnectIconPosition(ConnectDisconnectIconPosition connectDisconnectIconPosition)
        {
            this._connectDisconnectIconPosition = connectDisconnectIconPosition;
        }

        /// <summary>
        /// Each arrow handler follows one pattern. It ignores slots outside 0 to 4, finds the first
        /// stored ArrowInfo for its own direction, and swaps this slot with that entry's
        /// SwappedPosition; a missing entry or a -1 target does nothing. Example: Position 1 with
        /// Right_2 mapped to 3 calls _SwapPosition(3, 1).
        /// </summary>
        private void PxP_imgRight2_Click(object sender, RoutedEventArgs e)
        {
            if (Position > 4 || Position < 0)
            {
                return;
            }

            var arrowInfo = _arrowInfos.Find(x => x.Direct == ArrowInfo.Direction.Right_2);
            if (arrowInfo == null || arrowInfo.SwappedPosition == -1)
                return;

            var PXPWindow = arrowInfo.SwappedPosition;
            _SwapPosition(PXPWindow, Position);
        }
        private void PxP_imgLeft2_Click(object sender, RoutedEventArgs e)
        {
            if (Position > 4 || Position < 0)
            {
                return;
            }

            var arrowInfo = _arrowInfos.Find(x => x.Direct == ArrowInfo.Direction.Left_2);
            if (arrowInfo == null || arrowInfo.SwappedPosition == -1)
                return;

            var PXPWindow = arrowInfo.SwappedPosition;
            _SwapPosition(PXPWindow, Position);
        }
        private void PxP_imgRight1_Click(object sender, RoutedEventArgs e)
        {
            if (Position > 4 || Position < 0)
            {
                return;
            }

            var arrowInfo = _arrowInfos.Find(x => x.Direct == ArrowInfo.Direction.Right_1);
            if (arrowInfo == null || arrowInfo.SwappedPosition == -1)
                return;

            var PXPWindow = arrowInfo.SwappedPosition;
            _SwapPosition(PXPWindow, Position);
        }

        private void PxP_imgRight3_Click(object sender, RoutedEventArgs e)
        {
            if (Position > 4 || Position < 0)
            {
                return;
            }

            var arrowInfo = _arrowInfos.Find(x => x.Direct == ArrowInfo.Direction.Right_3);
            if (arrowInfo == null || arrowInfo.SwappedPosition == -1)
                return;

            var PXPWindow = arrowInfo.SwappedPosition;
            _SwapPosition(PXPWindow, Position);
        }

        private void PxP_imgLeft1_Click(object sender, RoutedEventArgs e)
        {
            if (Position > 4 || Position < 0)
            {
                return;
            }

            var arrowInfo = _arrowInfos.Find(x => x.Direct == ArrowInfo.Direction.Left_1);
            if (arrowInfo == null || arrowInfo.SwappedPosition == -1)
                return;

            var PXPWindow = arrowInfo.SwappedPosition;
            _SwapPosition(PXPWindow, Position);
        }
        private void PxP_imgLeft3_Click(object sender, RoutedEventArgs e)
        {
            if (Position > 4 || Position < 0)
            {
                return;
            }

            var arrowInfo = _arrowInfos.Find(x => x.Direct == ArrowInfo.Direction.Left_3);
            if (arrowInfo == null || arrowInfo.SwappedPosition == -1)
                return;

            var PXPWindow = arrowInfo.SwappedPosition;
            _SwapPosition(PXPWindow, Position);
        }
        private void PxP_imgUp1_Click(object sender, RoutedEventArgs e)
        {
            if (Position > 4 || Position < 0)
            {
                return;
            }

            var arrowInfo = _arrowInfos.Find(x => x.Direct == ArrowInfo.Direction.Up_1);
            if (arrowInfo == null || arrowInfo.SwappedPosition == -1)
                return;

            var PXPWindow = arrowInfo.SwappedPosition;
            _SwapPosition(PXPWindow, Position);
        }
        private void PxP_imgUp2_Click(object sender, RoutedEventArgs e)
        {
            if (Position > 4 || Position < 0)
            {
                return;
            }

            var arrowInfo = _arrowInfos.Find(x => x.Direct == ArrowInfo.Direction.Up_2);
            if (arrowInfo == null || arrowInfo.SwappedPosition == -1)
                return;

            var PXPWindow = arrowInfo.SwappedPosition;
            _SwapPosition(PXPWindow, Position);
        }
        private void PxP_imgUp3_Click(object sender, RoutedEventArgs e)
        {
            if (Position > 4 || Position < 0)
            {
                return;
            }

            var arrowInfo = _arrowInfos.Find(x => x.Direct == ArrowInfo.Direction.Up_3);
            if (arrowInfo == null || arrowInfo.SwappedPosition == -1)
                return;

            var PXPWindow = arrowInfo.SwappedPosition;
            _SwapPosition(PXPWindow, Position);
        }
        private void PxP_imgDown1_Click(object sender, RoutedEventArgs e)
        {
            if (Position > 4 || Position < 0)
            {
                return;
            }

            var arrowInfo = _arrowInfos.Find(x => x.Direct == ArrowInfo.Direction.Down_1);
            if (arrowInfo == null || arrowInfo.SwappedPosition == -1)
                return;

            var PXPWindow = arrowInfo.SwappedPosition;
            _SwapPosition(PXPWindow, Position);
        }
        private void PxP_imgDown2_Click(object sender, RoutedEventArgs e)
        {
            if (Position > 4 || Position < 0)
            {
                return;
            }

            var arrowInfo = _arrowInfos.Find(x => x.Direct == ArrowInfo.Direction.Down_2);
            if (arrowInfo == null || arrowInfo.SwappedPosition == -1)
                return;

            var PXPWindow = arrowInfo.SwappedPosition;
            _SwapPosition(PXPWindow, Position);
        }
        private void PxP_imgDown3_Click(object sender, RoutedEventArgs e)
        {
            if (Position > 4 || Position < 0)
            {
                return;
            }


            var arrowInfo = _arrowInfos.Find(x => x.Direct == ArrowInfo.Direction.Down_3);
            if (arrowInfo == null || arrowInfo.SwappedPosition == -1)
                return;

            var PXPWindow = arrowInfo.SwappedPosition;
            _SwapPosition(PXPWindow, Position);
        }
        /// <summary>
        /// The diagonal arrows map DL, DR, UR and UL the same way as the straight ones.
        /// </summary>
        private void PxP_imgLeftDown_Click(object sender, RoutedEventArgs e)
        {
            if (Position > 4 || Position < 0)
            {
                return;
            }

            var arrowInfo = _arrowInfos.Find(x => x.Direct == ArrowInfo.Direction.DL);
            if (arrowInfo == null || arrowInfo.SwappedPosition == -1)
                return;

            var PXPWindow = arrowInfo.SwappedPosition;
            _SwapPosition(PXPWindow, Position);
        }

        private void PxP_imgRightDown_Click(object sender, RoutedEventArgs e)
        {
            if (Position > 4 || Position < 0)
            {
                return;
            }

            var arrowInfo = _arrowInfos.Find(x => x.Direct == ArrowInfo.Direction.DR);
            if (arrowInfo == null || arrowInfo.SwappedPosition == -1)
                return;

            var PXPWindow = arrowInfo.SwappedPosition;
            _SwapPosition(PXPWindow, Position);
        }

        private void PxP_imgRightUp_Click(object sender, RoutedEventArgs e)
        {
            if (Position > 4 || Position < 0)
            {
                return;
            }

            var arrowInfo = _arrowInfos.Find(x => x.Direct == ArrowInfo.Direction.UR);
            if (arrowInfo == null || arrowInfo.SwappedPosition == -1)
                return;

            var PXPWindow = arrowInfo.SwappedPosition;
            _SwapPosition(PXPWindow, Position);
        }

        private void PxP_imgLeftUp_Click(object sender, RoutedEventArgs e)
        {
            if (Position > 4 || Position < 0)
            {
                return;
            }

            var arrowInfo = _arrowInfos.Find(x => x.Direct == ArrowInfo.Direction.UL);
            if (arrowInfo == null || arrowInfo.SwappedPosition == -1)
                return;

            var PXPWindow = arrowInfo.SwappedPosition;
            _SwapPosition(PXPWindow, Position);
        }

        /// <summary>
        /// Shows arrows only in the PBP/PIP modes listed below, and only for directions that have
        /// an entry in _arrowInfos, so an empty list shows nothing. An entry with SwappedPosition
        /// -1 still shows its arrow, but clicking it does nothing. PXP_OFF and unlisted modes hide
        /// every arrow.
        /// </summary>
        private void PxPWindow_MouseEnter(object sender, MouseEventArgs e)
        {

            switch (getNetworkKvmPxPMode)
            {
                case PxPModeNames.PXP_PBP_OVER:
                case PxPModeNames.PXP_PBP_3_PIP_ODD:
                case PxPModeNames.PXP_PBP_3_PIP_EVEN:
                case PxPModeNames.PXP_PBP_LR_WAP:
                case PxPModeNames.PXP_PBP_PAR_PIP_ODD:
                case PxPModeNames.PXP_PBP_PAR_PIP_EVEN:
                case PxPModeNames.PXP_PBP_LR_WAP_LR_O:
                case PxPModeNames.PXP_PBP_LR_SAP:
                case PxPModeNames.PXP_PBP_LR_SAP_PAP:
                case PxPModeNames.PXP_PBP_LR_SAP_PBP:
                case PxPModeNames.PXP_PBP_LR_SAP_LR_O:
                case PxPModeNames.PXP_PBP_LR_SAP_LR_50:
                case PxPModeNames.PXP_PBP_LR_SAP_LR_67:
                case PxPModeNames.PXP_PBP_LR_SAP_LR_LR_O:
                case PxPModeNames.PXP_PBP_LR_SAP_ODD:
                case PxPModeNames.PXP_PBP_LR_SAP_EVEN:
                case PxPModeNames.PXP_PBP_TB_SAP:
                case PxPModeNames.PXP_PBP_TB_SAP_TB_LR_50:
                case PxPModeNames.PXP_PBP_TB_SAP_TB_67_0:
                case PxPModeNames.PXP_PBP_TB_SAP_TB_67_1:
                case PxPModeNames.PXP_PBP_LR_SAP_PIP:

                case PxPModeNames.PXP_PBP_3N:
                case PxPModeNames.PxP_PAP_LR:
                case PxPModeNames.PXP_PBP_LR_SAP_LR_O_CGK:
                    foreach (var arrowInfo in _arrowInfos)
                    {
                        switch (arrowInfo.Direct)
                        {
                            case ArrowInfo.Direction.Up_1:
                                imgUp1.Visibility = Visibility.Visible;
                                break;
                            case ArrowInfo.Direction.Up_2:
                                imgUp2.Visibility = Visibility.Visible;
                                break;
                            case ArrowInfo.Direction.Up_3:
                                imgUp3.Visibility = Visibility.Visible;
                                break;
                            case ArrowInfo.Direction.Down_1:
                                imgDown1.Visibility = Visibility.Visible;
                                break;
                            case ArrowInfo.Direction.Down_2:
                                imgDown2.Visibility = Visibility.Visible;
                                break;
                            case ArrowInfo.Direction.Down_3:
                                imgDown3.Visibility = Visibility.Visible;
                                break;
                            case ArrowInfo.Direction.Left_1:
                                imgLeft1.Visibility = Visibility.Visible;
                                break;
                            case ArrowInfo.Direction.Left_2:
                                imgLeft2.Visibility = Visibility.Visible;
                                break;
                            case ArrowInfo.Direction.Left_3:
                                imgLeft3.Visibility = Visibility.Visible;
                                break;
                            case ArrowInfo.Direction.Right_1:
                                imgRight1.Visibility = Visibility.Visible;
                                break;
                            case ArrowInfo.Direction.Right_2:
                                imgRight2.Visibility = Visibility.Visible;
                                break;
                            case ArrowInfo.Direction.Right_3:
                                imgRight3.Visibility = Visibility.Visible;
                                break;
                            case ArrowInfo.Direction.UL:
                                imgLeftUp.Visibility = Visibility.Visible;
                                break;
                            case ArrowInfo.Direction.DL:
                                imgLeftDown.Visibility = Visibility.Visible;
                                break;
                            case ArrowInfo.Direction.UR:
                                imgRightUp.Visibility = Visibility.Visible;
                                break;
                            case ArrowInfo.Direction.DR:
                                imgRightDown.Visibility = Visibility.Visible;
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                case PxPModeNames.PXP_OFF:
                default:
                    AllArrowimgCollapsed();
                    break;

            }
        }
        /// <summary>
        /// Hides both gears, then shows one according to _gearPosition alone. The value all uses
        /// the bottom gear, LeftTop uses the left-bottom gear, and any other value shows neither.
        /// Exceptions are logged rather than rethrown.
        /// </summary>
        private void Setting_GearIcon(int Position)
        {
            try
            {
                imgSettingGearLeftBottom.Visibility = Visibility.Collapsed;
                imgSettingGearBottom.Visibility = Visibility.Collapsed;
                switch (_gearPosition)
                {
                    case GearPosition.all:
                        imgSettingGearBottom.Visibility = Visibility.Visible;
                        break;
                    case GearPosition.LeftTop:
                        imgSettingGearLeftBottom.Visibility = Visibility.Visible;
                        break;
                    default:
                        imgSettingGearLeftBottom.Visibility = Visibility.Collapsed;
                        imgSettingGearBottom.Visibility = Visibility.Collapsed;
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(ex.ToString());
            }
        }
        /// <summary>
        /// Hides all eight connect/disconnect buttons, so the layout below starts with none
        /// visible.
        /// </summary>
        private void ResetConnectAndDisConnectIcon()
        {
            imgConnect_RightTop.Visibility = Visibility.Collapsed;
            imgDisConnect_RightTop.Visibility = Visibility.Collapsed;
            imgConnectL.Visibility = Visibility.Collapsed;
            imgDisConnectL.Visibility = Visibility.Collapsed;
            imgConnectR.Visibility = Visibility.Collapsed;
            imgDisConnectR.Visibility = Visibility.Collapsed;
            imgConnect_PxPOff.Visibility = Visibility.Collapsed;
            imgDisConnect_PxPOff.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Chooses which connect or disconnect button to show. In the listed PBP/PIP modes, with
        /// Expander set, a remote client gets the pair chosen by _connectDisconnectIconPosition:
        /// connect when online, disconnect when offline. Local clients and unmatched placements
        /// show none. Other modes only hide the arrows, and exceptions are logged rather than
        /// rethrown.
        /// </summary>
        private void ConnectORDisconnectIconLayout_PxP(int Position, bool isOnline, bool isLocal)
        {
            try
            {
                Button? ConnectIcon = null;
                Button? DisconnectIcon = null;

                //default Value .All positions are not visible
                ResetConnectAndDisConnectIcon();

                switch (getNetworkKvmPxPMode)
                {
                    case PxPModeNames.PXP_PBP_OVER:
                    case PxPModeNames.PXP_PBP_3_PIP_ODD:
                    case PxPModeNames.PXP_PBP_3_PIP_EVEN:
                    case PxPModeNames.PXP_PBP_LR_WAP:
                    case PxPModeNames.PXP_PBP_PAR_PIP_ODD:
                    case PxPModeNames.PXP_PBP_PAR_PIP_EVEN:
                    case PxPModeNames.PXP_PBP_LR_WAP_LR_O:
                    case PxPModeNames.PXP_PBP_LR_SAP:
                    case PxPModeNames.PXP_PBP_LR_SAP_PAP:
                    case PxPModeNames.PXP_PBP_LR_SAP_PBP:
                    case PxPModeNames.PXP_PBP_LR_SAP_LR_O:
                    case PxPModeNames.PXP_PBP_LR_SAP_LR_50:
                    case PxPModeNames.PXP_PBP_LR_SAP_LR_67:
                    case PxPModeNames.PXP_PBP_LR_SAP_LR_LR_O:
                    case PxPModeNames.PXP_PBP_LR_SAP_ODD:
                    case PxPModeNames.PXP_PBP_LR_SAP_EVEN:
                    case PxPModeNames.PXP_PBP_TB_SAP:
                    case PxPModeNames.PXP_PBP_TB_SAP_TB_LR_50:
                    case PxPModeNames.PXP_PBP_TB_SAP_TB_67_0:
                    case PxPModeNames.PXP_PBP_TB_SAP_TB_67_1:
                    case PxPModeNames.PXP_PBP_LR_SAP_PIP:

                    case PxPModeNames.PXP_PBP_3N:
                    case PxPModeNames.PxP_PAP_LR:
                    case PxPModeNames.PXP_PBP_LR_SAP_LR_O_CGK:
                        if (Expander)
                        {
                            if (isLocal == false)
                            {
                                switch (_connectDisconnectIconPosition)
                                {
                                    case ConnectDisconnectIconPosition.RightTop:
                                        ConnectIcon = imgConnect_RightTop;
                                        DisconnectIcon = imgDisConnect_RightTop;
                                        break;
                                    case ConnectDisconnectIconPosition.R:
                                        ConnectIcon = imgConnectR;
                                        DisconnectIcon = imgDisConnectR;
                                        break;
                                    case ConnectDisconnectIconPosition.L:
                                        ConnectIcon = imgConnectL;
                                        DisconnectIcon = imgDisConnectL;
                                        break;
                                }
                                if (isOnline)
                                {
                                    if (ConnectIcon != null) ConnectIcon.Visibility = Visibility.Visible;
                                    if (DisconnectIcon != null) DisconnectIcon.Visibility = Visibility.Collapsed;
                                }
                                else
                                {
                                    if (ConnectIcon != null) ConnectIcon.Visibility = Visibility.Collapsed;
                                    if (DisconnectIcon != null) DisconnectIcon.Visibility = Visibility.Visible;
                                }
                            }
                        }
                        break;

                    case PxPModeNames.PXP_OFF:
                        // Any Position below 4 qualifies, including the initial -1, so an unplaced
                        // tile still gets its icons in this mode.
                        if (Position < 4)
                        {
                            if (isLocal == false)
                            {
                                if (isOnline)
                                {
                                    imgConnect_RightTop.Visibility = Visibility.Visible;
                                    imgDisConnect_RightTop.Visibility = Visibility.Collapsed;
                                }
                                else
                                {
                                    imgConnect_RightTop.Visibility = Visibility.Collapsed;
                                    imgDisConnect_RightTop.Visibility = Visibility.Visible;
                                }
                            }
                            else
                            {
                                // For the local machine, the shown state comes from
                                // SKvmControl.IsOnline rather than from the isOnline argument.
                                if (SKvmControl.GetInstance().IsOnline())
                                {
                                    imgConnect_PxPOff.Visibility = Visibility.Visible;
                                    imgDisConnect_PxPOff.Visibility = Visibility.Collapsed;
                                }
                                else
                                {
                                    imgConnect_PxPOff.Visibility = Visibility.Collapsed;
                                    imgDisConnect_PxPOff.Visibility = Visibility.Visible;
                                }
                            }
                        }
                        break;

                    default:
                        AllArrowimgCollapsed();
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(ex.ToString());
            }
        }
        /// <summary>
        /// Pairs with PxPWindow_MouseEnter, so the arrows stay visible only while the pointer is
        /// over the tile.
        /// </summary>
        private void PxPWindow_MouseLeave(object sender, MouseEventArgs e)
        {
            AllArrowimgCollapsed();
        }
        /// <summary>
        /// Sends the swap to the display manager, then runs the waiting callback. Equal positions
        /// return early, so neither happens; for example, _SwapPosition(2, 2) does nothing.
        /// </summary>
        private void _SwapPosition(int X, int Y)
        {
            if (X == Y)
                return;
            DDMSKvmSystemManager.GetInstance().SwapSingleDisplayPositions(X, Y);
            _waitingDialog?.Invoke();
        }

        /// <summary>
        /// Asks the display manager to show input Source at slot Position, then runs the waiting
        /// callback. Its caller has already checked that the source differs.
        /// </summary>
        private void _SetPBPosition(int Position, int Source)
        {
            DDMSKvmSystemManager.GetInstance().SetSingleDisplayPosition(Position, Source);
            _waitingDialog?.Invoke();
        }
        //Cover Right-Top icon on_click command
        private void OnlineButton_Click(object sender, RoutedEventArgs e)
        {
            Disconnect();
        }

        /// <summary>
        /// Disconnects the current client on a thread-pool task. Nothing happens without a client
        /// id, or while an earlier disconnect or reconnect is still running, because both share
        /// ReconnectAndDisconnectTask.
        /// </summary>
        private void Disconnect()
        {
            if (!string.IsNullOrWhiteSpace(_clientId))
            {
                if (ReconnectAndDisconnectTask == null || ReconnectAndDisconnectTask.IsCompleted)
                {
                    ReconnectAndDisconnectTask = Task.Run(() => SKvmControl.GetInstance().Disconnect(_clientId));
                }
            }
        }

        /// <summary>
        /// Offline button: tries to bring the client back through Reconnect.
        /// </summary>
        private void OfflineButton_Click(object sender, RoutedEventArgs e)
        {
            Reconnect();
        }

        //Cover Left-Top & Right-Top icon on_click command
        private void OnlineButton_Click_PxPOff(object sender, RoutedEventArgs e)
        {
            Disconnect();
        }

        /// <summary>
        /// Resumes the stored cluster over the scan network interface. With no usable interface it
        /// logs and returns before any dialog opens. Otherwise a spinner with a cancel button stays
        /// up during the await and is closed on every path: success, null result or exception.
        /// Exceptions are swallowed without logging.
        /// </summary>
        private async void OfflineButton_Click_PxPOff(object sender, RoutedEventArgs e)
        {
            string networkId = GetScanNetworkInterface();
            if (string.IsNullOrWhiteSpace(networkId))
            {
                Logger.LogLine($"[NetworkKVM] Can't find any network, auto connect failed");
                return;
            }

            _waitingDialog2.ShowWaitDialog(LanguageLibrary.FindResourceString("AutoConnecting"));

            // The cancel button is revealed through the dispatcher at Render priority, after the
            // wait dialog has been shown.
            Application.Current.Dispatcher.Invoke(() =>
            {
                _waitingDialog2.btnCancel_SpinnerDialog.Visibility = Visibility.Visible;
            }, System.Windows.Threading.DispatcherPriority.Render);

            try
            {
                // A null result means the resume could not start; it is logged and the spinner is
                // closed before returning.
                AutoConnectResult result = await SKvmControl.GetInstance().ResumeCurrentClusterWithInterface(networkId);
                if (result == null)
                {
                    Logger.LogLine($"[NetworkKVM] Start Resume Cluster failed");
                    _waitingDialog2.CloseDialog();
                    return;
                }
                _waitingDialog2.CloseDialog();
            }
            catch (Exception)
            {
                _waitingDialog2.CloseDialog();
            }
        }

        /// <summary>
        /// Prefers the interface id saved in the current monitor's setting while that interface is
        /// still among the available networks; otherwise it falls back to the first available one.
        /// Example: saved id B with networks [A, C] returns A. With no networks available, the
        /// saved id is returned unchanged (possibly null), and the caller treats a blank result as
        /// failure.
        /// </summary>
        private string GetScanNetworkInterface()
        {
            NetworkKvmSetting networkKvmSetting = GetSetting();
            string networkInterfaceId = networkKvmSetting?.ScanInterfaceId;
            bool isNetworkInterfaceIdEmpty = string.IsNullOrWhiteSpace(networkInterfaceId);
            List<NetworkItem> networkItems = NetworkUtils.GetInstance().GetAvailableNetworks();
            NetworkItem networkItem = networkItems.FirstOrDefault(x => x.Id == networkInterfaceId);
            if (networkItem == null)
            {
                if (networkItems.Count > 0)
                {
                    networkInterfaceId = networkItems[0].Id;
                }
            }
            return networkInterfaceId;
        }
        /// <summary>
        /// Returns the network KVM setting for the monitor at DDMHandler's current index. It
        /// returns null when there are no monitors, the index is negative, or that monitor entry is
        /// null.
        /// </summary>
        private NetworkKvmSetting GetSetting()
        {
            DDMHandler handler = DDMHandler.GetInstance();
            if (handler.monitorInfos == null || handler.monitorInfos.Length == 0 || handler.iCurrMonitorIndex < 0)
            {
                return null;
            }
            MonitorInfo monitorInfo = handler.monitorInfos[handler.iCurrMonitorIndex];
            if (monitorInfo != null)
            {
                NetworkKvmSetting setting = ClassNetworkKvmSetting.GetInstance().GetNetworkKvmSetting(monitorInfo);
                return setting;
            }
            return null;
        }

        /// <summary>
        /// Reconnects the current client on a background task; it is skipped while another
        /// disconnect or reconnect is running. ERRNeedPin leads to a PIN connection at the client's
        /// address. ERRAlreadyInCluster asks the user before retrying with the third argument true.
        /// Any other result ends the task.
        /// </summary>
        private void Reconnect()
        {
            if (ReconnectAndDisconnectTask == null || ReconnectAndDisconnectTask.IsCompleted)
            {
                // Created cold and started below, so the task is stored in
                // ReconnectAndDisconnectTask before it begins running.
                ReconnectAndDisconnectTask = new Task(() =>
                {
                    // Subscribing only for the duration of the call adds one handler per attempt
                    // and removes it afterwards, so repeated reconnects do not stack duplicate
                    // warnings.
                    _connectHelper.Notified += ReconnectNotified;
                    var result = _connectHelper.Reconnect(_clientId, true, false);
                    _connectHelper.Notified -= ReconnectNotified;
                    if (result == SKvmConnectHelper.ConnectResult.ERRNeedPin)
                    {
                        try
                        {
                            // The text before the first colon is parsed as the IP, and an address
                            // without a colon is parsed whole. A value that does not parse throws,
                            // and the empty catch below drops the PIN step silently.
                            string[] ipPort = _clientIpAddress.Split(":");
                            var ipAddress = IPAddress.Parse(ipPort[0]);
                            ReconnectWithPinCode(ipAddress);
                        }
                        catch
                        {
                        }
                    }
                    else if (result == SKvmConnectHelper.ConnectResult.ERRAlreadyInCluster)
                    {
                        // The question is queued to the UI thread. BeginInvoke returns at once, so
                        // the task completes while the dialog is still open, and a new reconnect
                        // or disconnect can start meanwhile. Only a Yes answer triggers the retry.
                        Dispatcher.BeginInvoke(new System.Action(async () =>
                        {
                            ShowMsgDialog dislog2 = new ShowMsgDialog();
                            string content = FindResource("NetworkKvmAddPCAlreadyInCluster") as string;
                            dislog2.Owner = FormHandler.GetInstance()?.GetCurrentShowWindow();
                            dislog2.SetButton("Yes", "No");
                            var res = await dislog2.ShowDialog("", content, false, "Yes", "No");
                            if (res != MyResult.Yes)
                                return;
                            _connectHelper.Notified += ReconnectNotified;
                            _connectHelper.Reconnect(_clientId, true, true);
                            _connectHelper.Notified -= ReconnectNotified;
                        }));
                    }
                });
                ReconnectAndDisconnectTask.Start();
            }
        }

        /// <summary>
        /// Tries a direct IP connection with SKvmSetup.TCP_PIN first. Only if that still reports
        /// ERRNeedPin does it open the PIN entry page, passing a Connected handler that does
        /// nothing.
        /// </summary>
        private void ReconnectWithPinCode(IPAddress address)
        {
            if (address == null)
                return;
            _connectHelper.Notified += ReconnectNotified;
            var result = _connectHelper.ConnectIP(address, SKvmSetup.TCP_PIN);
            _connectHelper.Notified -= ReconnectNotified;
            if (result == SKvmConnectHelper.ConnectResult.ERRNeedPin)
                ReConnectWithPinCodestep2(address, (sender, e) =>
                {
                }, _clientName, _clientId);
        }

        /// <summary>
        /// Builds and shows the PIN entry window on the UI thread, closing EnterPinPageWindow first
        /// if it is set. The page is marked as resuming this client by name and id and targets the
        /// given address. Show is non-modal, so this returns before the PIN is entered.
        /// </summary>
        private void ReConnectWithPinCodestep2(IPAddress address, EventHandler connectedHandler, string ClientName, string ClientId)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (address == null)
                    return;
                EnterPinPageWindow?.Close();
                CustomWindow DeviceSimidWindow = (CustomWindow)MISC.InitCustomWindowForShowDialog("NetworkKvmEnterPinPage1");
                NetworkKvmEnterPinPage networkKvmEnterPinPage = new NetworkKvmEnterPinPage(DeviceSimidWindow);
                networkKvmEnterPinPage.IsResume(ClientName,ClientId);
                networkKvmEnterPinPage.IpToConnect = address;
                if (connectedHandler != null)
                    networkKvmEnterPinPage.Connected += connectedHandler;
                DeviceSimidWindow.Content = networkKvmEnterPinPage;
                DeviceSimidWindow.Show();
            }, System.Windows.Threading.DispatcherPriority.Render);
        }

        /// <summary>
        /// Marshals helper notifications to the UI thread. Invoke blocks the reporting thread until
        /// showWarning reaches its first await.
        /// </summary>
        private void ReconnectNotified(object sender, string e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                showWarning(e);
            }, System.Windows.Threading.DispatcherPriority.Render);
        }

        /// <summary>
        /// Uses the error code as the resource key for the message text. The four listed codes
        /// replace the placeholder "xxx" with the client name; every other code replaces each "PC"
        /// in the text instead. A missing resource leaves content null, and the dialog's answer is
        /// not used.
        /// </summary>
        private async void showWarning(string error)
        {
            dialog = new ShowMsgDialog();
            String content = TryFindResource(error) as string;
            if (error == "ERRAuthenticationFailure" || error == "ERRSdpNotTheSameMonitor" || error == "ERRDifferentSetup" || error == "ERRSingleDisplayUnsupport")
                content = content?.Replace("xxx", _clientName);
            else
                content = content?.Replace("PC", _clientName);
            dialog.SetButton("OK", "");
            var res = await dialog.ShowDialog("", content, false, "", "OK");
        }
        /// <summary>
        /// Opens the Windows display settings control panel by running rundll32 from the system
        /// directory with desk.cpl. The path is passed through Validator.PathFilter before use.
        /// </summary>
        private void imgSettingGear_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            string exePath = Path.Combine(Environment.SystemDirectory, "rundll32.exe");
            exePath = Validator.PathFilter(exePath);
            Process P = new Process();
            P.StartInfo.FileName = exePath;
            P.StartInfo.Arguments = "shell32.dll,Control_RunDLL desk.cpl";
            MISCLibrary.RunProcess(P, true, false);
        }

        /// <summary>
        /// Centres the dialog over the window that hosts this tile, using both windows' sizes; the
        /// tile must be inside a window for GetWindow to return one. Example: host Left 100 and
        /// Width 800 with dialog Width 200 give Left 100 + 400 - 100 = 400. Top is computed the
        /// same way from the heights.
        /// </summary>
        private void CenterDialog(Window dialog)
        {
            Window parent = Window.GetWindow(this);
            dialog.Left = parent.Left + parent.Width / 2 - dialog.Width / 2;
            dialog.Top = parent.Top + parent.Height / 2 - dialog.Height / 2;
        }
    }
}
