/*
 * Drives a KVM status view that lays out up to four picture-by-picture windows and fills them with
 * connected clients. SetPxPLayout must run before SetClients, because it sets PBPWindow_count and
 * each window's geometry, and SetClients shows only positions below that count. SetFullClients
 * instead puts the client that matches the primary source into the first window. The same layout
 * pass refreshes the hotkey hint and the configure-screen button, whose visibility depends on
 * system-manager support and on the monitor's iMST flag. The same file also holds a toggle switch,
 * a search box that raises trimmed text, and a window that queues toast notifications on a
 * background thread.
 */
using PbpRotationHelper = DDMextension.SeamlessKVM.PbpRotationHelper;
using static SeamlessKVM.Common.SKvmStatusForUi;
using BRANOVIO._0_UX.UIComponent;
using DDMextension.SeamlessKVM;
using DDMextension.Utility;
using DorreTia;
using DorreTia.Monitor;
using DorreTia.UISetting;
using DorreTia.Utility;
using ModernWpf.SampleApp.ControlPages;
using SeamlessKVM;
using SeamlessKVM.Common;
using SeamlessKVM.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using static System.Runtime.InteropServices.JavaScript.JSType;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.StartPanel;
using Rectangle = System.Drawing.Rectangle;


namespace BRANOVIO._0_UX.UI.UIComponent.NetworkKVM
{
    /// <summary>
    /// NetworkKvmSingleDisplayLayout.xaml 的互動邏輯
    /// </summary>
    public partial class NetworkKvmSingleDisplayLayout : UserControl
    {
        /// <summary>
        /// Fixed order PxPWindow1..4; an index in this array is the render position that SetClients
        /// uses.
        /// </summary>
        private NetworkKvmPxPWindowView[] _pbpWindows;
        /// <summary>
        /// Number of windows in the current mode: 1 for Full, otherwise derived from the mode value
        /// in SetPxPLayout.
        /// </summary>
        private int PBPWindow_count = 0;
        /// <summary>
        /// Static, so every instance of this control shares the last client count that was set.
        /// </summary>
        private static int ClientCount = 0;
        private SKvmControl _skvmControl;
        private readonly spinnerContentDialog progressRingDialog = null;
        private CustomWindow window;
        private bool blockHandlers = false;
        private PbpRotationHelper _pbpRotationHelper;
        /// <summary>
        /// Divider borders that track the layout of the first windows; there are three of them, one
        /// fewer than the four windows.
        /// </summary>
        private List<Border> _pxpBorders;
        public NetworkKvmSingleDisplayLayout()
        {
            InitializeComponent();
            _pbpWindows = new NetworkKvmPxPWindowView[] { PxPWindow1, PxPWindow2, PxPWindow3, PxPWindow4 };
            _skvmControl = SKvmControl.GetInstance();
            progressRingDialog = new spinnerContentDialog();
            progressRingDialog.SetOwner(FormHandler.GetInstance()?.GetCurrentShowWindow());
            // One shared handler lets every PxP window open the same wait dialog, which gets its
            // owner window again each time it is shown.
            var showProgressRingHandler = new Action(() => progressRingDialog.ShowWaitDialog(LanguageLibrary.FindResourceString("PleaseWait"),
                    2, FormHandler.GetInstance()?.GetCurrentShowWindow()));
            PxPWindow1.SetWaitingDialog(showProgressRingHandler);
            PxPWindow2.SetWaitingDialog(showProgressRingHandler);
            PxPWindow3.SetWaitingDialog(showProgressRingHandler);
            PxPWindow4.SetWaitingDialog(showProgressRingHandler);
            // Filled after InitializeComponent because the named XAML elements are null before
            // that call.
            _pxpBorders = new List<Border>() { PxPBorder0, PxPBorder1, PxPBorder2 };
        }
        
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Gives each window its index in _pbpWindows as its Position, so PxPWindow1 is 0 and
            // PxPWindow4 is 3.
            int i = 0;
            foreach (var window in _pbpWindows)
            {
                window.Position = i;
                i++;
            }
            // 初始化pbp按鈕開關狀態
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // In design mode this step is skipped and the button keeps its XAML visibility,
                // which avoids calling the system manager at design time.
                ConfigureScreenButton.Visibility = (DDMSKvmSystemManager.GetInstance().GetPIPPBPSupported()) ? Visibility.Visible : Visibility.Collapsed;
            }

            // The configure screens button should be grayed out on the status page when the daisy Parts Label bit is ON on the host PC，but hotkey pbp toggle still can function
            if (ConfigureScreenButton.Visibility == Visibility.Visible && IsiMSTOn())
            {
               ConfigureScreenButton.Visibility = Visibility.Collapsed;
            }

            // The checks only hide the button, so it stays visible only when PIP/PBP is supported
            // and iMST and hybrid PBP are both off.
            if (ConfigureScreenButton.Visibility == Visibility.Visible && DDMSKvmSystemManager.GetInstance().IsHybridPBP())
            {
                ConfigureScreenButton.Visibility = Visibility.Collapsed;
            }

            // Positions are re-synced only when the control is visible.
            if (Visibility == Visibility.Visible)
                _skvmControl.SyncSingleDisplayPositions();

            // Closes any wait dialog that a window opened through the shared handler.
            progressRingDialog?.CloseDialog();
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            progressRingDialog?.CloseDialog();
        }

        /// <summary>
        /// Converts the system manager's current monitor info. It returns null both when the
        /// conversion fails and when it throws, so callers must handle null.
        /// </summary>
        private MonitorInfo GetCurrentMonitorInfo()
        {
            try
            {
                var monitorInfoFormatUtil = new MonitorInfoFormatUtil();
                MonitorInfo monitorInfo = null;
                if (!monitorInfoFormatUtil.ToMonitorInfo(DDMSKvmSystemManager.GetInstance()?.CurrentMonitorInfo, out monitorInfo))
                {
                    Logger.LogLine("[NetworkKvmMain] GetCurrentMonitorInfo ToMonitorInfo fail", LogLevel.Info);
                    return null;
                }
                return monitorInfo;
            }
            catch (Exception ex)
            {
                Logger.LogLine($"[NetworkKvmMain] GetCurrentMonitorInfo ex={ex}", LogLevel.Info);
                return null;
            }
        }

        /// <summary>
        /// A missing monitor info or any exception counts as iMST off, which leaves the configure
        /// button available.
        /// </summary>
        private bool IsiMSTOn()
        {
            try
            {
                MonitorInfo monitorInfo = GetCurrentMonitorInfo();
                if (monitorInfo == null)
                    return false;
                return monitorInfo.iMST;
            }
            catch (Exception ex)
            {
                Logger.LogLine(ex.ToString(), LogLevel.Info);
                return false;
            }
        }

        /// <summary>
        /// Sets the window count and geometry for the given mode and rotation. Every window and
        /// border is first reset to collapsed, top-left and zero margin, so no size or visibility
        /// from the previous mode carries over. Sizes come from the grid's ActualWidth and
        /// ActualHeight, which stay 0 until WPF has laid out the grid.
        /// </summary>
        public void SetPxPLayout(InputSelectStructure.PxPModeNames pxpMode, SeamlessKVM.Common.Proto.MonitorRotation rotation)
        {
            // These locals shadow the fields of the same names and point to the same objects.
            NetworkKvmPxPWindowView[] windows = _pbpWindows;
            NetworkKvmPxPWindowView PxPWindow1 = this.PxPWindow1;
            NetworkKvmPxPWindowView PxPWindow2 = this.PxPWindow2;
            NetworkKvmPxPWindowView PxPWindow3 = this.PxPWindow3;
            NetworkKvmPxPWindowView PxPWindow4 = this.PxPWindow4;

            PxPWindow1.getNetworkKvmPxPMode = pxpMode;
            PxPWindow2.getNetworkKvmPxPMode = pxpMode;
            PxPWindow3.getNetworkKvmPxPMode = pxpMode;
            PxPWindow4.getNetworkKvmPxPMode = pxpMode;
            //0x10 ~ 0x40
            if (pxpMode == InputSelectStructure.PxPModeNames.Full)
                PBPWindow_count = 1;
            else
                PBPWindow_count = (int)pxpMode >> 4;
            // Resets the alignment and margin that the earlier mode set on each window.
            foreach (var wind in windows)
            {
                wind.Visibility = Visibility.Collapsed;
                wind.HorizontalAlignment = HorizontalAlignment.Left;
                wind.VerticalAlignment = VerticalAlignment.Top;
                Thickness margin = wind.Margin;
                margin.Top = 0;
                margin.Bottom = 0;
                margin.Left = 0;
                margin.Right = 0;
                wind.Margin = margin;
            }
            AllPxPBorderCollapsed();

            // Both the rotation helper and the default branch take their sizes from these measured
            // values.
            var gridHeight = PxPWindowsGrid.ActualHeight;
            var gridWidth = PxPWindowsGrid.ActualWidth;

            switch (pxpMode)
            {
                case InputSelectStructure.PxPModeNames.Quad:
                case InputSelectStructure.PxPModeNames.H50_H50:
                case InputSelectStructure.PxPModeNames.H33_H33_H33:
                case InputSelectStructure.PxPModeNames.H25_H25_H25_H25:
                case InputSelectStructure.PxPModeNames.H40_H30_H30:
                case InputSelectStructure.PxPModeNames.H25_H50_H25:
                case InputSelectStructure.PxPModeNames.H30_H30_H40:
                case InputSelectStructure.PxPModeNames.Multitask:
                case InputSelectStructure.PxPModeNames.Full2Window:
                case InputSelectStructure.PxPModeNames.Full3Window:
                case InputSelectStructure.PxPModeNames.Full4Window:
                case InputSelectStructure.PxPModeNames.Full_RightTop:
                case InputSelectStructure.PxPModeNames.Full_RightDown:
                case InputSelectStructure.PxPModeNames.Full_LeftTop:
                case InputSelectStructure.PxPModeNames.Full_LeftDown:
                case InputSelectStructure.PxPModeNames.Full5Window4_1:
                case InputSelectStructure.PxPModeNames.Full5Window1_4_3:
                case InputSelectStructure.PxPModeNames.Full5Window1_4_1:
                case InputSelectStructure.PxPModeNames.Full5Window2:
                case InputSelectStructure.PxPModeNames.Full3window1upH2_1down:
                case InputSelectStructure.PxPModeNames.Full3window2upH2_1down:
                case InputSelectStructure.PxPModeNames.Full3window2up1down:
                case InputSelectStructure.PxPModeNames.Full2window1_2down:
                case InputSelectStructure.PxPModeNames.Full2H2_1:
                case InputSelectStructure.PxPModeNames.Full2H1_2:
                case InputSelectStructure.PxPModeNames.Full2window2_1right:
                case InputSelectStructure.PxPModeNames.Full2window1_2Right:
                    // A new helper is built on each call with the current grid size, then set up
                    // for this mode and rotation before GetBorders is read.
                    _pbpRotationHelper = new PbpRotationHelper(gridWidth, gridHeight);
                    _pbpRotationHelper.Setup(pxpMode, rotation);
                    var windowInfos = _pbpRotationHelper.GetBorders();
                    // At most four entries are applied, because only four window views exist; any
                    // further entries from the helper are ignored.
                    for (int i = 0; i < Math.Min(windowInfos.Count, 4); i++)
                    {
                        windows[i].VerticalAlignment = windowInfos[i].VerticalAlignment;
                        windows[i].HorizontalAlignment = windowInfos[i].HorizontalAlignment;
                        windows[i].Margin = windowInfos[i].Margin;
                        windows[i].Width = windowInfos[i].Width;
                        windows[i].Height = windowInfos[i].Height;
                        windows[i].Visibility = Visibility.Visible;
                        windows[i].SetArrowInfo(windowInfos[i].ArrowInfos);
                        windows[i].SetGearPosition(windowInfos[i].GearPosition);
                        windows[i].SetConnectDisconnectIconPosition(windowInfos[i].ConnectDisconnectIconPosition);
                    }

                    // Copies the geometry of windows 0..Count-2 onto the borders, up to three. For
                    // example, 4 window infos give borders 0–2, 2 give only border 0, and 1 gives
                    // none.
                    for (int i = 0; i < Math.Min(windowInfos.Count - 1, _pxpBorders.Count); i++)
                    {
                        _pxpBorders[i].VerticalAlignment = windowInfos[i].VerticalAlignment;
                        _pxpBorders[i].HorizontalAlignment = windowInfos[i].HorizontalAlignment;
                        _pxpBorders[i].Margin = windowInfos[i].Margin;
                        _pxpBorders[i].Width = windowInfos[i].Width;
                        _pxpBorders[i].Height = windowInfos[i].Height;
                        _pxpBorders[i].Visibility = Visibility.Visible;
                    }

                    break;
                // Modes not listed above fall back to one window that fills the whole grid, with
                // its arrows hidden.
                default:
                    PxPWindow1.HorizontalAlignment = HorizontalAlignment.Left;
                    PxPWindow1.Width = gridWidth;
                    PxPWindow1.Height = gridHeight;
                    PxPWindow1.Visibility = Visibility.Visible;
                    PxPWindow1.AllArrowimgCollapsed();
                    break;
            }
            // Runs after PBPWindow_count is set, because the hotkey hint is shown only in
            // single-window mode.
            initHKSwitchPC();
            initConfigureScreenButton();
        }        
        /// <summary>
        /// Hides every window, then attaches each client to each valid position in its
        /// SingleDisplayPositions. A window becomes visible only when its position is below
        /// PBPWindow_count, so a client can be bound to a window that stays hidden. If two clients
        /// claim the same position, the later client in the list overwrites the earlier one.
        /// </summary>
        public void SetClients(List<Client> clients)
        {

            foreach (var _pbpWindow in _pbpWindows)
                _pbpWindow.Visibility = Visibility.Collapsed;

            ClientCount = clients.Count;

            //Render Position fixed by DM, could be empty and could be assigned more than once.
            foreach (Client client in clients)
            {
                foreach (int position in client.SingleDisplayPositions)
                {
                    // Checked before indexing, because _pbpWindows[position] would throw for an
                    // index outside 0..3.
                    if (CommonUtils.IsValidPosition(position))
                    {
                        NetworkKvmPxPWindowView window = _pbpWindows[position];
                        window.SetClient(client);

                        if (position < PBPWindow_count)
                            window.Visibility = Visibility.Visible;
                    }
                    else
                        Logger.LogLine("[NetworkKvmSingleDisplayLayout] SetClients IsValidPosition", LogLevel.Info);
                }
            }
            // Every window's expander is reset to closed after the clients are assigned.
            PxPWindow1.Expander = false;
            PxPWindow2.Expander = false;
            PxPWindow3.Expander = false;
            PxPWindow4.Expander = false;
        }
        /// <summary>
        /// Reads PrimarySource on a worker task and then updates window 0 on the UI thread. Offline
        /// clients are skipped. Each online client whose MonitorSource equals that source is bound
        /// to window 0, so with several matches the last one wins. With no match, a blank online
        /// Client is bound so the window still shows.
        /// </summary>
        public void SetFullClients(List<Client> clients)
        {
            Task task = new Task(() =>
            {
                // 加這段是DM改用單一insrtance拿source資訊，送板子中途時SKvmSystemManager.PrimarySource會為空

                var MainSource = DDMSKvmSystemManager.GetInstance().PrimarySource;
                // 使轉換已佔有被使用者看見的視窗(子視窗)跑回UI執行緒 而不是另一條工作中的執行緒
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    bool noClient = false;
                    foreach (Client client in clients)
                    {
                        if (!client.IsOnline)
                            continue;

                        if (MainSource == client.MonitorSource)
                        {
                            // Despite its name, this flag is true when a matching client was
                            // found; when it stays false, the placeholder below is used.
                            noClient = true;
                            NetworkKvmPxPWindowView window = _pbpWindows[0];
                            window.SetClient(client);
                            window.Visibility = Visibility.Visible;
                        }
                    }

                    if (!noClient)
                    {
                        Client temp = new Client();
                        temp.IsOnline = true;
                        NetworkKvmPxPWindowView window = _pbpWindows[0];
                        window.SetClient(temp);
                        window.Visibility = Visibility.Visible;
                    }
                })
                );
            }
            );
            // The task is created cold, so it does nothing until Start is called here.
            task.Start();
        }

        void ConfigureScreenButton_Click(object sender, RoutedEventArgs e)
        {
            // Posted at Render priority so the dialog opens after the click has been processed.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(delegate
            {                
                if (window != null)
                    window.Close();

                var _window = DorreTia.Utility.MISC.InitCustomWindowForShowDialog("NetworkKvmConfigureScreenPage");
                // If the previous window is still hosted, its content is cleared before the new
                // dialog is shown.
                if (window?.Parent is DependencyObject parent) 
                {
                    // remove WindowsFormsHost(form) from CustomWindow
                    parent.SetValue(ContentPresenter.ContentProperty, null);
                }
                (_window as CustomWindow).PageContent = new ViewPage.NetworkKVM.NetworkKvmConfigureScreenPage();
                
                // ShowDialog is modal and blocks this dispatcher callback until the configure page
                // is closed.
                _window.ShowDialog();
            }));
        }

        /// <summary>
        /// Builds the keyboard-switch hint. The hint is shown only when one window is active, with
        /// the text's "Ctrl-Ctrl" replaced by the display string of the configured hotkey;
        /// otherwise it is collapsed. Nothing changes if no hotkey setting can be loaded.
        /// </summary>
        private void initHKSwitchPC()
        {
            var hotKeySetting = getHotkeySetting();
            if (hotKeySetting == null) return;

            string tooltip = LanguageLibrary.FindResourceString("KVMUCNetworkToolTip"); ;
            // A missing resource string becomes an empty string, so the hint has text it can be
            // set to.
            tooltip = tooltip == null ? "" : tooltip;
            HotkeyWinform winForm = hotKeySetting.GetHotkeyWinform(HotkeyFunTable.hhkFistYKeyboardSwitch);
            var visibility = Visibility.Collapsed;
            
            if (PBPWindow_count == 1) {
                tooltip = tooltip?.Replace("Ctrl-Ctrl", winForm.getDisplayString());
                visibility = Visibility.Visible;
            }
            
            // The UI update is posted to the dispatcher, and blockHandlers stays true while the
            // text and visibility change.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
            {
                this.blockHandlers = true;
                HKSwitchPC.Text = tooltip;
                HKSwitchPC.Visibility = visibility;
                this.blockHandlers = false;
            }));
        }
        /// <summary>
        /// Returns null when the monitor info can't be converted or when the hotkey lookup throws;
        /// the exception message is logged as a warning.
        /// </summary>
        private HotkeySetting getHotkeySetting()
        {
            try
            {
                var monitorInfoFormatUtil = new MonitorInfoFormatUtil();
                MonitorInfo monitorInfo = null;
                if (!monitorInfoFormatUtil.ToMonitorInfo(DDMSKvmSystemManager.GetInstance()?.CurrentMonitorInfo, out monitorInfo))
                {
                    Logger.LogLine("[NetworkKvmSingleDisplayLayout] ToMonitorInfo fail", LogLevel.Info);
                    return null;
                }

                return ClassHotkeySetting.GetInstance().GetHotkeySetting(monitorInfo);
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Warning, "NetworkKvmSingleDisplayLayout getHotkeySetting exception=$" + e.Message);
            }

            return null;
        }

        private void AllPxPBorderCollapsed()
        {
            foreach (var border in _pxpBorders)
                border.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Uses the same three visibility checks as Page_Loaded, so a layout change re-evaluates
        /// the button with the current support, iMST and hybrid state.
        /// </summary>
        private void initConfigureScreenButton()
        {
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                ConfigureScreenButton.Visibility = (DDMSKvmSystemManager.GetInstance().GetPIPPBPSupported()) ? Visibility.Visible : Visibility.Collapsed;
            }

            if (ConfigureScreenButton.Visibility == Visibility.Visible && IsiMSTOn())
            {
                ConfigureScreenButton.Visibility = Visibility.Collapsed;
            }

            if (ConfigureScreenButton.Visibility == Visibility.Visible && DDMSKvmSystemManager.GetInstance().IsHybridPBP())
            {
                ConfigureScreenButton.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// In high-contrast mode the grid gets a gray background instead of a transparent one.
        /// </summary>
        private void initBackgroundColor()
        {
            if (SystemParameters.HighContrast)
                MonitorGrid.Background = new SolidColorBrush(Colors.Gray);
            else
                MonitorGrid.Background = new SolidColorBrush(Colors.Transparent);
        }
    }
    public partial class NetworkKvmToggleSwitch : UserControl
    {
        public NetworkKvmToggleSwitch()
        {
            InitializeComponent();
        }

        public delegate void ClickHandler();
        public event ClickHandler OnClick;
        public event ClickHandler OffClick;

        /// <summary>
        /// When on, both enabled buttons are shown and both disabled ones hidden; when off, the
        /// reverse.
        /// </summary>
        public void SetToggle(bool isOn)
        {
            EnabledOnButton.Visibility = isOn ? Visibility.Visible : Visibility.Collapsed;
            EnabledOffButton.Visibility = isOn ? Visibility.Visible : Visibility.Collapsed;
            DisabledOnButton.Visibility = isOn ? Visibility.Collapsed : Visibility.Visible;
            DisabledOffButton.Visibility = isOn ? Visibility.Collapsed : Visibility.Visible;
        }

        private void OnButton_Click(object sender, RoutedEventArgs e)
        {
            // Raises OnClick directly, which needs at least one subscriber; the same holds for
            // OffClick below.
            OnClick();
        }

        private void OffButton_Click(object sender, RoutedEventArgs e)
        {
            OffClick();
        }
    }
    /// <summary>
    /// SearchTextBox.xaml 的互動邏輯
    /// </summary>
    public partial class SearchTextBox : UserControl
    {
        public SearchTextBox()
        {
            InitializeComponent();
        }

        public event EventHandler<string> SearchTextChanged;
        /// <summary>
        /// The hint is hidden while the box has focus.
        /// </summary>
        private void InputTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            HintPanel.Visibility = Visibility.Collapsed;
        }
        private void InputTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // On focus loss the hint comes back only if the box is empty or whitespace.
            HintPanel.Visibility = string.IsNullOrWhiteSpace(InputTextBox.Text) ? Visibility.Visible : Visibility.Collapsed;
        }
        private void InputTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Subscribers get the trimmed text, so "  abc " arrives as "abc", and whitespace-only
            // input arrives as an empty string.
            string input = this.InputTextBox.Text ?? string.Empty;
            input = input.Trim();
            this.SearchTextChanged?.Invoke(this, input);
        }
    }

    public partial class SKvmNotification : Window
    {
		/// <summary>
		/// Latest notice text. It is read when the dispatcher runs the toast, so a newer notice can
		/// replace it before it is shown.
		/// </summary>
		private string _notice;
		private bool _doShow = false;		
		/// <summary>
		/// The semaphore starts at 0 with a maximum of 1, so at most one toast is pending at a
		/// time.
		/// </summary>
		private Semaphore semaphore = new Semaphore(0, 1);
		private Thread _thread = null;
		/// <summary>
		/// Volatile, because the worker thread reads it while the Closed handler sets it on the UI
		/// thread.
		/// </summary>
		private volatile bool _closed = false;
		public SKvmNotification()
		{
			InitializeComponent();			
			// The worker loops until the window closes, waiting on the semaphore between
			// toasts.
			_thread = new Thread(ShowNotificationTask);
			// Background, so this thread does not keep the process alive after the app exits.
			_thread.IsBackground = true;
			_thread.Start();
			Closed += (s, e) =>
			{
				_closed = true;
				// Wakes the worker so it sees _closed and exits. If a release is already pending,
				// the full semaphore throws and the exception is ignored.
				try { semaphore.Release(); } catch (SemaphoreFullException) { }
			};
		}
		
		/// <summary>
		/// Each wake-up posts one toast to the UI thread and then sleeps 5 seconds, so toasts are
		/// at least five seconds apart. A notice that arrives during the sleep is queued through
		/// the pending release.
		/// </summary>
		private void ShowNotificationTask()
        {			
			while (!_closed)
            {
				semaphore.WaitOne();
				// Checked again after waking, so the release from closing does not show a toast.
				if (_closed) break;
				Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate
				{								
					new Microsoft.Toolkit.Uwp.Notifications.ToastContentBuilder()
					.AddArgument("action", "viewConversation")
					.AddText(_notice)
					.Show();
				}));
				
				Thread.Sleep(5000);
			}
        }
		/// <summary>
		/// Stores the text before releasing. When a release is already pending, the release throws
		/// and is logged, but the stored text has already been replaced, so the pending toast shows
		/// the newest notice.
		/// </summary>
		public void OnNotified(object sender, string notice)
		{
			try
			{
				_notice = notice;
				semaphore.Release();
			}
			catch (SemaphoreFullException)
			{
				Logger.LogLine(LogLevel.Info, "[SemaphoreFullException in OnNotified]: do nothing");
			}
		}
    }
}
