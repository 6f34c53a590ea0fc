/*
 * Drives a network KVM panel: it listens to the shared SKvmControl status feed, lays out up to
 * four PxP windows and three borders for the current picture-by-picture mode and monitor rotation,
 * assigns clients to those windows, and picks which PC-switching control to show. Status events
 * are moved onto the UI dispatcher, where the layout step runs first because it sets the
 * visible-window count that client placement reads. Client sources and names are cached in
 * four-slot arrays indexed by display position, and a packed copy maps dropdown rows back to
 * sources when the user picks a PC. User actions go to DDMSKvmSystemManager and then ask
 * SKvmControl to refresh. A blockHandlers flag mutes the selection handlers while the PC list is
 * refilled in code.
 */
using PbpRotationHelper = DDMextension.SeamlessKVM.PbpRotationHelper;
using DorreTia.Utility;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DDMExtension.DDMHandler;
using DorreTia.UISetting;
using DorreTia.Communication;
using BRANOVIO._0_UX.UI.UIComponent.NetworkKVM;
using SeamlessKVM.Common;
using SeamlessKVM.Utils;
using SeamlessKVM.Common.Proto;
using System.Windows.Threading;
using static BRANOVIO._0_UX.UI.UIComponent.NetworkKVM.NetworkKvmPxPWindowView;
using DDMextension.SeamlessKVM;
using SeamlessKVM;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using DorreTia;
using Windows.ApplicationModel.Core;

namespace BRANOVIO._0_UX.UI.UIComponent.KVM
{
    /// <summary>
    /// Interaction logic for expKVMUCNetwork.xaml
    /// </summary>
    public partial class expKVMUCNetwork : UserControl
    {
        /// <summary>
        /// The four PxP windows in fixed order; the array index is also the window's Position (set
        /// in onLoaded) and the display position that client data is matched against.
        /// </summary>
        private NetworkKvmPxPWindowView[] _pbpWindows;
        private SKvmControl _sKvmControl;
        public SKvmSetup SetupType;

        /// <summary>
        /// Number of leading windows that may be shown for the current mode; SetPxPLayout_exp sets
        /// it and SetClients hides any window whose position is not below it.
        /// </summary>
        private int PBPWindow_count = 0;
        /// <summary>
        /// Static, so the last PxP mode seen is shared by every instance of this control and read
        /// by initSwitchPC_NetworkKVM to choose the switching button.
        /// </summary>
        private static int PxPMode_exp = 0;
        /// <summary>
        /// Static client count from the latest status; it gates which switching control is shown
        /// and bounds the dropdown loop.
        /// </summary>
        private static int ClientCount = 0;
        private bool isNetworkKVMOn_exp;
        internal delegate object onDelegateHandler(MessageObject mo);
        internal event onDelegateHandler onDelegate;

        /// <summary>
        /// Monitor source of each client, indexed by the client's MultipleDisplaysPosition (0 to
        /// 3).
        /// </summary>
        private static int[] ClientSourceArray = new int[4];
        /// <summary>
        /// Packed copy of sources in the same order as the rows of lvPC, so a selected row index
        /// maps straight to a source without the skipped positions.
        /// </summary>
        private static int[] ClientSourceArray_lsPC = new int[4];
        private static string[] ClientNameArray = new string[4];
        /// <summary>
        /// Online flag per display position; unlike the arrays above it is per instance, and it is
        /// filled only in SetClients_Full.
        /// </summary>
        private bool[] ClientIsOnline = new bool[4];
        /// <summary>
        /// While true, both lvPC selection handlers return at once, so selection changes caused by
        /// code are not sent on as user choices.
        /// </summary>
        private bool blockHandlers = false;
        /// <summary>
        /// Display position of the client whose source is the primary one; the dropdown leaves this
        /// position out because it is already on screen.
        /// </summary>
        private int MainSourcePosition = 0;
        private PbpRotationHelper _pbpRotationHelper;
        /// <summary>
        /// Three borders styled from the same regions as the windows, one fewer than the regions a
        /// mode yields.
        /// </summary>
        private List<Border> _pxpBorders;

        public expKVMUCNetwork()
        {
            InitializeComponent();
            _pbpWindows = [PxPWindow1, PxPWindow2, PxPWindow3, PxPWindow4];
            // Takes the shared SKvmControl instance, so the status subscription made on load is on
            // an object that outlives this control.
            _sKvmControl = SKvmControl.GetInstance();
            isNetworkKVMOn_exp = DDMNetworkKVMSettings.isNetowrkKVMOn();
            // Only three borders exist, so layout loops cap their border index at this list's
            // count.
            _pxpBorders = new List<Border>
            {
                PxPBorder0, PxPBorder1, PxPBorder2
            };
        }

        private void onLoaded(object sender, RoutedEventArgs e)
        {
            // Cleared on load so a flag left set by an earlier action cannot mute the selection
            // handlers of a reused control.
            blockHandlers = false;
            init();
            // Subscribed before UpdateUI is requested, so any status that request produces reaches
            // this control.
            _sKvmControl.StatusUpdated += _sKvmControl_StatusUpdated;
            _sKvmControl.UpdateUI();

            var c = 0;
            // Positions follow array order, so PxPWindow1 gets 0 through PxPWindow4 getting 3.
            foreach (var pbpWin in _pbpWindows)
            {
                pbpWin.Position = c++;
            }
        }

        private void onUnloaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing lets the long-lived SKvmControl stop calling into, and holding a
            // reference to, an unloaded control; onLoaded subscribes again if the control is
            // loaded once more.
            _sKvmControl.StatusUpdated -= _sKvmControl_StatusUpdated;
        }

        private void _sKvmControl_StatusUpdated(object sender, SKvmStatusForUi status)
        {
            // WPF controls may only be changed on their dispatcher thread and the event's thread
            // is not assumed, so all handling is queued onto the application dispatcher.
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                // Layout must come first: it sets PBPWindow_count, which SetClients reads to
                // decide which windows become visible.
                SetPxPLayout_exp((InputSelectStructure.PxPModeNames)status.PxPMode, status.MonitorRotation);
                PxPMode_exp = status.PxPMode;
                SetupType = status.Setup;
                ClientCount = status.Clients.Count;
                // With no PxP mode, only the primary source's client is shown in window 0
                // (SetClients_Full); otherwise each client is placed at its own single-display
                // positions.
                if (status.PxPMode == (int)InputSelectStructure.PxPModeNames.None)
                {
                    SetClients_Full(status.Clients);
                }
                else
                {
                    SetClients(status.Clients);
                }
                // Refreshes the IP line on every status, because network state can change while
                // the control is open.
                LocalIPAddress_textblock();
            }, DispatcherPriority.Normal, null);
        }

        /// <summary>
        /// Packs the job and its arguments into a MessageObject and returns whatever the onDelegate
        /// subscriber returns; getSetting casts that result to KVMSetting.
        /// </summary>
        private object doDelegate(TargetJob job, int param1, int param2, object obj)
        {
            MessageObject mo = new MessageObject();
            mo.job = job;
            mo.param1 = param1;
            mo.param2 = param2;
            mo.obj = obj;
            object rtnobj = onDelegate(mo);

            return rtnobj;
        }

        /// <summary>
        /// Places the four windows and three borders for a PxP mode; each call starts by resetting
        /// every window, so nothing from the previous mode's placement is kept.
        /// </summary>
        public void SetPxPLayout_exp(InputSelectStructure.PxPModeNames pxpMode, MonitorRotation rotation)
        {
            var pbpWindows = _pbpWindows;
            var pw_1 = PxPWindow1;
            var pw_2 = PxPWindow2;
            var pw_3 = PxPWindow3;
            var pw_4 = PxPWindow4;
            // Each window is told the current mode so its own display can follow it.
            pw_1.getNetworkKvmPxPMode = pxpMode;
            pw_2.getNetworkKvmPxPMode = pxpMode;
            pw_3.getNetworkKvmPxPMode = pxpMode;
            pw_4.getNetworkKvmPxPMode = pxpMode;
            // Takes the mode's integer value shifted right by four bits as the window count; for
            // example a value of 0x21 (33) gives 2. The default branch below overrides it with 1.
            PBPWindow_count = (int)pxpMode >> 4;

            // Hides every window and pins it to the top-left with zero margin, so windows not
            // placed by the chosen mode stay hidden.
            foreach (var item in pbpWindows)
            {
                item.Visibility = System.Windows.Visibility.Hidden;
                item.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                item.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                var m = item.Margin;
                m.Top = 0;
                m.Bottom = 0;
                m.Left = 0;
                m.Right = 0;
                item.Margin = m;
            }

            AllPxPBorderCollapsed();
            // Uses the grid's rendered size, so the regions are computed for the grid's current
            // on-screen size.
            double height = PxPWindowsGrid.ActualHeight;
            double width = PxPWindowsGrid.ActualWidth;

            switch (pxpMode)
            {
                case InputSelectStructure.PxPModeNames.BYPASS:
                case InputSelectStructure.PxPModeNames.PBP2:
                case InputSelectStructure.PxPModeNames.PBP2_P2in1:
                case InputSelectStructure.PxPModeNames.PBP3:
                case InputSelectStructure.PxPModeNames.PBP4:
                case InputSelectStructure.PxPModeNames.PBP4_P2in1:
                case InputSelectStructure.PxPModeNames.PBP3_P2in1:
                case InputSelectStructure.PxPModeNames.PBP2_P3in1:
                case InputSelectStructure.PxPModeNames.PBP2_P4in1:
                case InputSelectStructure.PxPModeNames.PBP3_P3in1:
                case InputSelectStructure.PxPModeNames.PBP2_P5in1:
                case InputSelectStructure.PxPModeNames.PBP4_P3in1:
                case InputSelectStructure.PxPModeNames.PBP4_P4in1:
                case InputSelectStructure.PxPModeNames.PBP2_PCIP:
                case InputSelectStructure.PxPModeNames.PBP4_PCIP:
                case InputSelectStructure.PxPModeNames.PBP2_Torlato:
                case InputSelectStructure.PxPModeNames.PBP2_ADB:
                case InputSelectStructure.PxPModeNames.PBP2_Haste:
                {
                    // A new helper is built for every layout with the current size, then set up
                    // for the mode and rotation before its regions are read.
                    _pbpRotationHelper = new PbpRotationHelper(width, height);
                    _pbpRotationHelper.Setup(pxpMode, rotation);

                    var positionInfos = _pbpRotationHelper.GetBorders();

                    // Region i goes to window i; at most four are used because only four windows
                    // exist.
                    for (var index = 0; index < Math.Min(positionInfos.Count, 4); index++)
                    {
                        pbpWindows[index].VerticalAlignment = positionInfos[index].VerticalAlignment;
                        pbpWindows[index].HorizontalAlignment = positionInfos[index].HorizontalAlignment;
                        pbpWindows[index].Margin = positionInfos[index].Margin;
                        pbpWindows[index].Width = positionInfos[index].Width;
                        pbpWindows[index].Height = positionInfos[index].Height;
                        pbpWindows[index].Visibility = Visibility.Visible;

                        // Arrows, gear and connect icon positions also come from the region, so
                        // they follow the rotation along with the window bounds.
                        pbpWindows[index].SetArrowInfo(positionInfos[index].ArrowInfos);
                        pbpWindows[index].SetGearPosition(positionInfos[index].GearPosition);
                        pbpWindows[index].SetConnectDisconnectIconPosition(positionInfos[index].ConnectDisconnectIconPosition);
                    }

                    // Styles one border fewer than there are regions, capped at three; with one
                    // region the count is zero and no border is shown, and an empty region list
                    // gives -1 so the loop does not run.
                    for (var index = 0; index < Math.Min(positionInfos.Count - 1, _pxpBorders.Count); index++)
                    {
                        _pxpBorders[index].VerticalAlignment = positionInfos[index].VerticalAlignment;
                        _pxpBorders[index].HorizontalAlignment = positionInfos[index].HorizontalAlignment;
                        _pxpBorders[index].Margin = positionInfos[index].Margin;
                        _pxpBorders[index].Width = positionInfos[index].Width;
                        _pxpBorders[index].Height = positionInfos[index].Height;
                        _pxpBorders[index].Visibility = Visibility.Visible;
                    }
                    break;
                }
                // For this mode the first two regions go to windows 2 and 3 and the next two to
                // windows 0 and 1, so region 0 is shown by PxPWindow3 and region 2 by PxPWindow1.
                case InputSelectStructure.PxPModeNames.PBP_DC_4K_Top:
                {
                    _pbpRotationHelper = new PbpRotationHelper(width, height);
                    _pbpRotationHelper.Setup(pxpMode, rotation);

                    var positionInfos = _pbpRotationHelper.GetBorders();

                    for (var index = 0; index < Math.Min(positionInfos.Count, 4); index++)
                    {
                        if (index < 2)
                        {
                            pbpWindows[index + 2].VerticalAlignment = positionInfos[index].VerticalAlignment;
                            pbpWindows[index + 2].HorizontalAlignment = positionInfos[index].HorizontalAlignment;
                            pbpWindows[index + 2].Margin = positionInfos[index].Margin;
                            pbpWindows[index + 2].Width = positionInfos[index].Width;
                            pbpWindows[index + 2].Height = positionInfos[index].Height;
                            pbpWindows[index + 2].Visibility = Visibility.Visible;

                            pbpWindows[index + 2].SetArrowInfo(positionInfos[index].ArrowInfos);
                            pbpWindows[index + 2].SetGearPosition(positionInfos[index].GearPosition);
                            pbpWindows[index + 2].SetConnectDisconnectIconPosition(positionInfos[index].ConnectDisconnectIconPosition);
                        }
                        else
                        {
                            pbpWindows[index - 2].VerticalAlignment = positionInfos[index].VerticalAlignment;
                            pbpWindows[index - 2].HorizontalAlignment = positionInfos[index].HorizontalAlignment;
                            pbpWindows[index - 2].Margin = positionInfos[index].Margin;
                            pbpWindows[index - 2].Width = positionInfos[index].Width;
                            pbpWindows[index - 2].Height = positionInfos[index].Height;
                            pbpWindows[index - 2].Visibility = Visibility.Visible;

                            pbpWindows[index - 2].SetArrowInfo(positionInfos[index].ArrowInfos);
                            pbpWindows[index - 2].SetGearPosition(positionInfos[index].GearPosition);
                            pbpWindows[index - 2].SetConnectDisconnectIconPosition(positionInfos[index].ConnectDisconnectIconPosition);
                        }
                    }

                    // Borders are remapped too: region 0 styles border 1 and region 1 styles
                    // border 0.
                    for (var index = 0; index < Math.Min(positionInfos.Count - 1, _pxpBorders.Count); index++)
                    {
                        if (index < 1)
                        {
                            _pxpBorders[index + 1].VerticalAlignment = positionInfos[index].VerticalAlignment;
                            _pxpBorders[index + 1].HorizontalAlignment = positionInfos[index].HorizontalAlignment;
                            _pxpBorders[index + 1].Margin = positionInfos[index].Margin;
                            _pxpBorders[index + 1].Width = positionInfos[index].Width;
                            _pxpBorders[index + 1].Height = positionInfos[index].Height;
                            _pxpBorders[index + 1].Visibility = Visibility.Visible;
                        }
                        else
                        {
                            _pxpBorders[index - 1].VerticalAlignment = positionInfos[index].VerticalAlignment;
                            _pxpBorders[index - 1].HorizontalAlignment = positionInfos[index].HorizontalAlignment;
                            _pxpBorders[index - 1].Margin = positionInfos[index].Margin;
                            _pxpBorders[index - 1].Width = positionInfos[index].Width;
                            _pxpBorders[index - 1].Height = positionInfos[index].Height;
                            _pxpBorders[index - 1].Visibility = Visibility.Visible;
                        }
                    }
                    break;
                }
                // Here regions map to windows and borders in plain index order, as in the general
                // case.
                case InputSelectStructure.PxPModeNames.PBP_DC_4K_Bottom:
                {
                    _pbpRotationHelper = new PbpRotationHelper(width, height);
                    _pbpRotationHelper.Setup(pxpMode, rotation);

                    var positionInfos = _pbpRotationHelper.GetBorders();

                    for (var index = 0; index < Math.Min(positionInfos.Count, 4); index++)
                    {
                        if (index < 2)
                        {
                            pbpWindows[index].VerticalAlignment = positionInfos[index].VerticalAlignment;
                            pbpWindows[index].HorizontalAlignment = positionInfos[index].HorizontalAlignment;
                            pbpWindows[index].Margin = positionInfos[index].Margin;
                            pbpWindows[index].Width = positionInfos[index].Width;
                            pbpWindows[index].Height = positionInfos[index].Height;
                            pbpWindows[index].Visibility = Visibility.Visible;

                            pbpWindows[index].SetArrowInfo(positionInfos[index].ArrowInfos);
                            pbpWindows[index].SetGearPosition(positionInfos[index].GearPosition);
                            pbpWindows[index].SetConnectDisconnectIconPosition(positionInfos[index].ConnectDisconnectIconPosition);
                        }
                        else
                        {
                            pbpWindows[index].VerticalAlignment = positionInfos[index].VerticalAlignment;
                            pbpWindows[index].HorizontalAlignment = positionInfos[index].HorizontalAlignment;
                            pbpWindows[index].Margin = positionInfos[index].Margin;
                            pbpWindows[index].Width = positionInfos[index].Width;
                            pbpWindows[index].Height = positionInfos[index].Height;
                            pbpWindows[index].Visibility = Visibility.Visible;

                            pbpWindows[index].SetArrowInfo(positionInfos[index].ArrowInfos);
                            pbpWindows[index].SetGearPosition(positionInfos[index].GearPosition);
                            pbpWindows[index].SetConnectDisconnectIconPosition(positionInfos[index].ConnectDisconnectIconPosition);
                        }
                    }

                    for (var index = 0; index < Math.Min(positionInfos.Count - 1, _pxpBorders.Count); index++)
                    {
                        if (index < 1)
                        {
                            _pxpBorders[index].VerticalAlignment = positionInfos[index].VerticalAlignment;
                            _pxpBorders[index].HorizontalAlignment = positionInfos[index].HorizontalAlignment;
                            _pxpBorders[index].Margin = positionInfos[index].Margin;
                            _pxpBorders[index].Width = positionInfos[index].Width;
                            _pxpBorders[index].Height = positionInfos[index].Height;
                            _pxpBorders[index].Visibility = Visibility.Visible;
                        }
                        else
                        {
                            _pxpBorders[index].VerticalAlignment = positionInfos[index].VerticalAlignment;
                            _pxpBorders[index].HorizontalAlignment = positionInfos[index].HorizontalAlignment;
                            _pxpBorders[index].Margin = positionInfos[index].Margin;
                            _pxpBorders[index].Width = positionInfos[index].Width;
                            _pxpBorders[index].Height = positionInfos[index].Height;
                            _pxpBorders[index].Visibility = Visibility.Visible;
                        }
                    }
                    break;
                }
                // Any other mode, including none, shows a single window filling the grid with its
                // arrows collapsed, and the window count is forced to 1 so only position 0 can
                // become visible in SetClients.
                default:
                {
                    PBPWindow_count = 1;
                    pw_1.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    pw_1.Width = width;
                    pw_1.Height = height;
                    pw_1.Visibility = System.Windows.Visibility.Visible;
                    pw_1.AllArrowimgCollapsed();
                }
                break;
            }
        }

        /// <summary>
        /// Places clients in PxP modes: all windows are hidden first, then each window named by a
        /// client's single-display positions gets that client and becomes visible only if its
        /// position is below PBPWindow_count.
        /// </summary>
        public void SetClients(List<SKvmStatusForUi.Client> clients)
        {
            for (var test = 0; test < _pbpWindows.Length; test++)
            {
                _pbpWindows[test].Visibility = Visibility.Hidden;
            }
            ClientCount = clients.Count;
            PxPWindow1.Expander = true;
            PxPWindow2.Expander = true;
            PxPWindow3.Expander = true;
            PxPWindow4.Expander = true;

            // A client may own several single-display positions; for example with PBPWindow_count
            // 2 and positions 0 and 2, window 0 is shown and window 2 gets the client but stays
            // hidden.
            foreach (var client in clients)
            {
                foreach (var position in client.SingleDisplayPositions)
                {
                    // Positions failing CommonUtils.IsValidPosition are skipped before they index
                    // the four-slot arrays.
                    if (!CommonUtils.IsValidPosition(position))
                    {
                        continue;
                    }
                    var win = _pbpWindows[position];
                    win.SetClient(client);
                    if (position < PBPWindow_count)
                        win.Visibility = Visibility.Visible;
                }

                var multiplePos = client.MultipleDisplaysPosition;
                // A client without a valid multi-display position is not cached and does not
                // trigger a button refresh.
                if (!CommonUtils.IsValidPosition(multiplePos))
                {
                    continue;
                }

                ClientSourceArray[multiplePos] = client.MonitorSource;
                ClientNameArray[multiplePos] = client.Name;
                // The switching controls are refreshed after each cached client, so the final
                // state reflects every client in the list.
                initSwitchPC_NetworkKVM();
            }
        }

        /// <summary>
        /// Shows the client whose source is the primary one in window 0 and caches every client's
        /// source, name and online flag by position, then refreshes the switching controls once.
        /// </summary>
        public void SetClients_Full(List<SKvmStatusForUi.Client> clients)
        {
            // PrimarySource is read on a worker task, and all UI changes are queued back onto the
            // dispatcher.
            Task t = new Task(() =>
            {
                int MainSource = DDMSKvmSystemManager.GetInstance().PrimarySource;
                Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    foreach (var win in _pbpWindows)
                        win.Visibility = Visibility.Hidden;
                    ClientCount = clients.Count;
                    PxPWindow1.Expander = true;
                    PxPWindow2.Expander = true;
                    PxPWindow3.Expander = true;
                    PxPWindow4.Expander = true;

                    foreach (var client in clients)
                    {
                        // Matching is by monitor source, so window 0 always shows the primary
                        // client whatever its position, and MainSourcePosition records where it
                        // sits for the dropdown.
                        if (MainSource == client.MonitorSource)
                        {
                            var win = _pbpWindows[0];
                            win.SetClient(client);
                            win.Visibility = Visibility.Visible;
                            MainSourcePosition = client.MultipleDisplaysPosition;
                        }

                        var multiplePos = client.MultipleDisplaysPosition;
                        if (!CommonUtils.IsValidPosition(multiplePos))
                        {
                            continue;
                        }
                        ClientSourceArray[multiplePos] = client.MonitorSource;
                        ClientNameArray[multiplePos] = client.Name;
                        ClientIsOnline[multiplePos] = client.IsOnline;
                    }
                    initSwitchPC_NetworkKVM();
                });
            });
            t.Start();
        }

        /// <summary>
        /// Asks the onDelegate subscriber for the current KVMSetting through the GetKVMSetting job.
        /// </summary>
        private KVMSetting getSetting()
        {
            return (KVMSetting)doDelegate(TargetJob.GetKVMSetting, 0, 0, null);
        }

        /// <summary>
        /// Load-time setup: picks the switching control from the cached state and fills the IP
        /// line.
        /// </summary>
        private void init()
        {
            initUIComponent();
            LocalIPAddress_textblock();
        }

        private void initUIComponent()
        {
            initSwitchPC_NetworkKVM();
        }

        private void initSwitchPC()
        {
            KVMSetting setting = getSetting();

            if (setting.PCList.Count <= 2)
            {
                btnSwitchPC.Visibility = Visibility.Visible;
                btnSwapScreen.Visibility = Visibility.Hidden;
                ddBtnSwitchPC.Visibility = Visibility.Hidden;
            }
            else if (PxPMode_exp != (int)InputSelectStructure.PxPModeNames.None)
            {
                btnSwitchPC.Visibility = Visibility.Hidden;
                btnSwapScreen.Visibility = Visibility.Visible;
                ddBtnSwitchPC.Visibility = Visibility.Hidden;
            }
            else
            {
                btnSwitchPC.Visibility = Visibility.Hidden;
                btnSwapScreen.Visibility = Visibility.Hidden;
                ddBtnSwitchPC.Visibility = Visibility.Visible;
            }

            List<string> lsPC = new List<string>();

            for (int i = 0; i < setting.PCList.Count; i++)
            {
                String s = "PC " + Convert.ToString(i + 1);
                lsPC.Add(s);
            }

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)delegate()
            {
                blockHandlers = true;
                lvPC.ItemsSource = lsPC;
                lvPC.SelectedIndex = setting.iPCIndex;
                blockHandlers = false;
            });            
        }

        /// <summary>
        /// Chooses one PC-switching control from the cached client count, PxP mode and online
        /// flags. The mode checks compare its integer value with enum members, so they depend on
        /// the enum's numeric order. With network KVM off every control is hidden.
        /// </summary>
        private void initSwitchPC_NetworkKVM()
        {
            if (isNetworkKVMOn_exp)
            {
                // Counts positions marked online; the dropdown needs at least two.
                int Clienttrue = 0;
                for (int j = 0; j < ClientIsOnline.Length; j++)
                {
                    if (ClientIsOnline[j])
                        Clienttrue++;
                }

                Logger.LogLine(LogLevel.DEBUG, "[initSwitchPC_NetworkKVM] ClientCount = " + ClientCount.ToString());
                Logger.LogLine(LogLevel.DEBUG, "[initSwitchPC_NetworkKVM] PxPMode_exp = " + PxPMode_exp.ToString());


                // Two clients in no-PxP mode use the single switch button, shown only when
                // positions 0 and 1 are both online.
                if (ClientCount == 2 && PxPMode_exp == (int)InputSelectStructure.PxPModeNames.None)
                {
                    if (!ClientIsOnline[0] || !ClientIsOnline[1])
                    {
                        btnSwitchPC.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        btnSwitchPC.Visibility = Visibility.Visible;
                    }
                    
                    btnSwapScreen.Visibility = Visibility.Hidden;
                    ddBtnSwitchPC.Visibility = Visibility.Hidden;
                    expKVMNetworkPBPModeText.Visibility = Visibility.Hidden;
                }
                else if (ClientCount >= 3 && PxPMode_exp == (int)InputSelectStructure.PxPModeNames.None && Clienttrue >= 2)
                {
                    btnSwitchPC.Visibility = Visibility.Hidden;
                    btnSwapScreen.Visibility = Visibility.Hidden;
                    ddBtnSwitchPC.Visibility = Visibility.Visible;
                    expKVMNetworkPBPModeText.Visibility = Visibility.Hidden;
                }
                else if (ClientCount >= 1 && PxPMode_exp < (int)InputSelectStructure.PxPModeNames.PBP_DC_4K && PxPMode_exp != (int)InputSelectStructure.PxPModeNames.None)
                {
                    btnSwitchPC.Visibility = Visibility.Hidden;
                    btnSwapScreen.Visibility = Visibility.Visible;
                    ddBtnSwitchPC.Visibility = Visibility.Hidden;
                    expKVMNetworkPBPModeText.Visibility = Visibility.Hidden;
                }
                else if ( PxPMode_exp >= (int)InputSelectStructure.PxPModeNames.PBP_DC_4K)
                {
                    btnSwitchPC.Visibility = Visibility.Hidden;
                    btnSwapScreen.Visibility = Visibility.Hidden;
                    ddBtnSwitchPC.Visibility = Visibility.Hidden;
                    expKVMNetworkPBPModeText.Visibility = Visibility.Visible;
                }
                else
                {
                    btnSwitchPC.Visibility = Visibility.Hidden;
                    btnSwapScreen.Visibility = Visibility.Hidden;
                    ddBtnSwitchPC.Visibility = Visibility.Hidden;
                    expKVMNetworkPBPModeText.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                btnSwitchPC.Visibility = Visibility.Hidden;
                btnSwapScreen.Visibility = Visibility.Hidden;
                ddBtnSwitchPC.Visibility = Visibility.Hidden;
                expKVMNetworkPBPModeText.Visibility = Visibility.Hidden;
            }
            // The tooltip's "Ctrl-Ctrl" placeholder is replaced with the display form of the
            // SOURCE2 hotkey.
            if (btnSwitchPC.Visibility == System.Windows.Visibility.Visible)
            {
                HotkeySetting hotkeySetting = getHotkeySetting();
                // Returning here ends the whole method; the dropdown block below is not needed
                // because the branches above never show both buttons.
                if (hotkeySetting == null) return;

                var s = LanguageLibrary.FindResourceString("KVMUCNetworkToolTip") ?? "";

                HotkeyWinform winform = hotkeySetting.GetHotkeyWinform(HotkeyFunTable.SOURCE2);
                s = s?.Replace("Ctrl-Ctrl", winform.getDisplayString());
                btnSwitchPC.ToolTip = s;
            }

            // Builds the dropdown rows from positions 0 up to ClientCount - 1, leaving out the
            // main position and offline ones, and packs their sources in the same order.
            if (ddBtnSwitchPC.Visibility == System.Windows.Visibility.Visible)
            {
                List<string> lsPC = new List<string>();
                int ClientSourceArray_lsPC_Index = 0;

                // For example with 3 clients, main at 1 and all online, the rows are the names at
                // positions 0 and 2 and the packed sources are those of 0 and 2.
                for (int i = 0; i < ClientCount; i++)
                {
                    if (i == MainSourcePosition)
                        continue;

                    if(!ClientIsOnline[i])
                        continue;

                    String s = ClientNameArray[i];
                    Logger.LogLine(LogLevel.DEBUG, "sPC =" + s);
                    ClientSourceArray_lsPC[ClientSourceArray_lsPC_Index] = ClientSourceArray[i];
                    ClientSourceArray_lsPC_Index += 1;

                    lsPC.Add(s);
                }

                HotkeySetting hotkeySetting = getHotkeySetting();

                // Without a hotkey setting the dropdown keeps its earlier tooltip but its rows are
                // still refilled.
                if (hotkeySetting != null)
                {
                    var s_Connect = Application.Current.FindResource("KVMUCNetworkToolTip") as string ?? "";

                    HotkeyWinform winform = hotkeySetting.GetHotkeyWinform(HotkeyFunTable.SOURCE2);
                    s_Connect = s_Connect?.Replace("Ctrl-Ctrl", winform.getDisplayString());
                    ddBtnSwitchPC.ToolTip = s_Connect;
                }

                // Refilling ItemsSource can raise SelectionChanged, so the flag is set around it
                // to keep that from being taken as a user choice.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)delegate ()
                {
                    blockHandlers = true;
                    lvPC.ItemsSource = lsPC;
                    blockHandlers = false;
                });
            }
        }

        private void updateTbPC()
        {
            KVMSetting kvmSetting = getSetting();

            if (kvmSetting != null)
            {
                string sPC = "PC " + System.Convert.ToString(kvmSetting.iPCIndex + 1);
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)delegate ()
                {
                    blockHandlers = true;
                    blockHandlers = false;
                });
            }
        }

        /// <summary>
        /// Advances the stored PC index, writes the setting back through the SetKVMSetting job,
        /// then calls updateTbPC.
        /// </summary>
        private void btnSwitchPC_Click(object sender, RoutedEventArgs e)
        {
            KVMSetting kvmSetting = getSetting();
            kvmSetting.NextPCIndex();
            doDelegate(TargetJob.SetKVMSetting, 0, 0, kvmSetting);
            updateTbPC();
        }

        /// <summary>
        /// Stores the picked row as the PC index through the SetKVMSetting job unless the change
        /// came from code, then closes the flyout.
        /// </summary>
        private void lvPC_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (blockHandlers)
                return;

            e.Handled = true;

            if (sender is ListView)
            {
                ListView lv = sender as ListView;
                KVMSetting kvmSetting = getSetting();
                kvmSetting.SetPCIndex(lv.SelectedIndex);
                doDelegate(TargetJob.SetKVMSetting, 0, 0, kvmSetting);
                updateTbPC();
            }
            ddBtnSwitchPC.Flyout.Hide();
        }

        /// <summary>
        /// Swaps the clients at single-display positions 0 and 1 on the manager side.
        /// </summary>
        private void btnSwapScreen_Click(object sender, RoutedEventArgs e)
        {
            blockHandlers = true;
            DDMSKvmSystemManager.GetInstance().SwapSingleDisplayPositions(0, 1);
            blockHandlers = false;
        }

        /// <summary>
        /// For the two-client case: whichever of the sources cached at positions 0 and 1 differs
        /// from the current primary becomes the main source, then a UI refresh is requested.
        /// </summary>
        private void btnSwitchPC_Click_NetworkKVM(object sender, RoutedEventArgs e)
        {
            blockHandlers = true;
            int MainSource = DDMSKvmSystemManager.GetInstance().PrimarySource;
            for (int i = 0; i < 2; ++i)
            {
                if (MainSource != ClientSourceArray[i])
                {
                    int NewMainSource = ClientSourceArray[i];
                    DDMSKvmSystemManager.GetInstance().SetMainSource(NewMainSource);
                }
            }
            blockHandlers = false;
            _sKvmControl.UpdateUI();
        }

        /// <summary>
        /// Maps the picked row to a source through the packed array built in
        /// initSwitchPC_NetworkKVM, makes it the main source, closes the flyout and requests a UI
        /// refresh.
        /// </summary>
        private void lvPC_SelectionChanged_NetworkKVM(object sender, SelectionChangedEventArgs e)
        {
            if (blockHandlers)
                return;

            e.Handled = true;

            if (sender is ListView)
            {
                ListView lv = sender as ListView;
                int NewMainSource = ClientSourceArray_lsPC[lv.SelectedIndex];
                DDMSKvmSystemManager.GetInstance().SetMainSource(NewMainSource);
            }
            ddBtnSwitchPC.Flyout.Hide();

            _sKvmControl.UpdateUI();
        }

        /// <summary>
        /// Returns the hotkey setting of the current monitor, or null when there is no monitor
        /// info, the current index is negative, the entry is null, or the lookup throws (the error
        /// is logged).
        /// </summary>
        private HotkeySetting getHotkeySetting()
        {
            try
            {
                var ddmhandler = DDMExtension.DDMHandler.DDMHandler.GetInstance();

                if ((ddmhandler.monitorInfos == null || ddmhandler.monitorInfos.Length == 0) || ddmhandler.iCurrMonitorIndex < 0)
                    return null;

                var minfo = ddmhandler.monitorInfos[ddmhandler.iCurrMonitorIndex];
                if (minfo == null)
                    return null;

                HotkeySetting hotkeySetting = ClassHotkeySetting.GetInstance().GetHotkeySetting(minfo);
                return hotkeySetting;
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.ERROR, "Get getHotkeySetting failed exception=$" + ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Hides all three borders before a layout so only those placed for the new mode are shown.
        /// </summary>
        private void AllPxPBorderCollapsed()
        {
            foreach (var win in _pxpBorders)
                win.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Shows this machine's IP in the setup text when network KVM is enabled and not disabled,
        /// or a fallback text when no IP is found; if it is enabled but the disabled flag is set,
        /// nothing is changed.
        /// </summary>
        private void LocalIPAddress_textblock()
        {
            if (DDMNetworkKVMSettings.isNetworkKVMEnable())
            {
                if (!DDMNetworkKVMSettings.isNetworkKVMDisable())
                {
                    string ipAddress = GetLocalIPAddress();
                    if (ipAddress != null)
                    {
                        var s = LanguageLibrary.FindResourceString("KVMPageMainNetwork5");
                        if (s != null)
                        {
                            // The localized text holds an "xxx" placeholder that is replaced by
                            // the address.
                            s = s?.Replace("xxx", ipAddress);
                            Setup_IPAddress.Text = s;
                        }
                    }
                    else
                    {
                        var s2 = LanguageLibrary.FindResourceString("KVMPageMainNetwork6");
                        if (s2 != null)
                        {
                            Setup_IPAddress.Text = s2;
                        }
                    }
                }
            }
            else
            {
                // When network KVM is not enabled, the IP border and text are both hidden.
                expIPBorder.Visibility = System.Windows.Visibility.Hidden;
                Setup_IPAddress.Visibility = System.Windows.Visibility.Hidden;
            }
        }
        /// <summary>
        /// Returns null when no network interface is available; otherwise returns the client IP
        /// from SKvmControl as text, or null when that is null.
        /// </summary>
        public static string GetLocalIPAddress()
        {
            List<NetworkItem> interfaceList = NetworkUtils.GetInstance().GetAvailableNetworks();

            if (interfaceList.Count > 0)
            {
                var ipaddr = SKvmControl.GetInstance().GetLocalClientIP();
                return ipaddr?.ToString();
            }
            return null;
        }

    }
}
