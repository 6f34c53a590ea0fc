/*
 * Runs the main full-size menu window: a list of pages on one side, a monitor combo box, and a
 * content area (ContentFrame) that holds one page at a time. Events from the DDMHandler singleton
 * arrive in FullUIRecieveEvent, and events from ClassMessageBroker arrive in UIEvent; both are
 * marshalled onto the UI thread. A typical show runs FullUIShow, then Init, which refills the
 * monitor list and queues the KVM page, then size and position are worked out, then ShowUI and
 * Load run. State is shared through the FormHandler singleton flags (curPage, APPVisable,
 * FullShow, NavigationWindowShow) and the static targetId. Resize is throttled by _isResizePending
 * and a one-shot 500 ms timer.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using ModernWpf.Controls;
using ModernWpf.SampleApp;
using ModernWpf.SampleApp.ControlPages;
using Newtonsoft.Json;
using BRANOVIO._0_UX.UI;
using DDMExtension.Utility;
using DDMextension.Utility;
using DorreTia.Utility;
using BRANOVIO._0_UX.DorreTia.Utility;
using BRANOVIO._0_UX.UIComponent;
using DDMExtension.DDMHandler;
using System.Threading;
using DorreTia;
using BRANOVIO._0_UX.ViewPage;
using DalroVan;
using BRANOVIO._0_UX.ViewPage.NetworkKVM;
using System.Windows.Threading;
using DorreTia.Communication;
using DDMextension;
using DorreTia.Monitor;
using DorreTia.UISetting;
using System.Windows.Automation;
using MainBackgroundStatus = DDMExtension.ClassMainBackground.MainBackgroundStatus;

namespace BRANOVIO._0_UX
{
    public partial class MainMenu : Window
    {
        private static object lockLogger = new Object();

        /// <summary>
        ///  monitor change event
        /// </summary>
        public static event onDelegateHandler onDelegate;
        /// <summary>
        ///  monitor change event
        /// </summary>
        public event OnMonitorChangeHandler PreviewOnMonitorChangeEvent;
        /// <summary>
        /// Parameterless handler type for PreviewOnMonitorChangeEvent, which
        /// cbMonitor_SelectionChanged raises before it publishes the new monitor index.
        /// </summary>
        public delegate void OnMonitorChangeHandler();

        /// <summary>
        /// Cached DDMHandler singleton, set again in Init. Its monitorInfos and iCurrMonitorIndex
        /// are the source of the combo box items and of the selection it keeps in step with.
        /// </summary>
        DDMExtension.DDMHandler.DDMHandler hDDM;

        /// <summary>
        /// 
        ///  MenuItems
        /// </summary>
        public List<Viewinfo_> MenuItems { get; set; }
        private string sCurTab = "EasyArrange";       
        private String sSwitchPage = "";
        

        /// <summary>
        /// Native handle, valid from the constructor on because of EnsureHandle. MoveThisWindow
        /// uses it, so the window can be moved before it has ever been shown.
        /// </summary>
        public IntPtr _hwnd = IntPtr.Zero;
        private float HH = 768;
        private float WW = 876;
        /// <summary>
        /// Set by Registry_MouseLeftButtonDown and cleared by UnRegistry_MouseLeftButtonDown. While
        /// it is true, fullUIclose and Window_Deactivated move keyboard focus back to ContentFrame.
        /// </summary>
        private Boolean bFrameFocus = false;
        private System.Windows.Media.SolidColorBrush PointOverClr = System.Windows.Media.Brushes.LightGray;

        /// <summary>
        /// One-shot timer that Resize arms for 500 ms. Its callback clears _isResizePending on a
        /// thread-pool thread, which lets the next Resize go through.
        /// </summary>
        private System.Threading.Timer _resizeTimer;
        private System.Threading.Timer _dpiChangeTimer;

        /// <summary>
        /// Injected monitor helper. FullUIShow uses it for the DPI of monitor 0 and for the working
        /// area, DPI and index of the monitor the window is on.
        /// </summary>
        private IMonitorLocationUtils _IMonitorLocationUtils;
        private static bool changeSize = false;

        [DllImport("user32.dll", SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);
        /// <summary>
        /// Takes the awareness context as a plain int. The constant below passes -4, the
        /// per-monitor v2 value.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool SetProcessDpiAwarenessContext(int dpiFlag);
        /// <summary>
        /// Used only through ResizeWindow, which changes size and leaves position, z-order and
        /// activation alone.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);
        const int DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE_V2 = -4;
        /// <summary>
        /// Standard SetWindowPos flags: NOMOVE ignores X/Y, NOZORDER ignores hWndInsertAfter, and
        /// NOACTIVATE leaves focus where it is. Combined, they make 0x0016.
        /// </summary>
        const UInt32 SWP_NOMOVE = 0x0002;
        const UInt32 SWP_NOZORDER = 0x0004;
        const UInt32 SWP_NOACTIVATE = 0x0010;

        /// <summary>
        /// -1 means not read yet. FullUIShow fills it once from monitor 0 and compares it with the
        /// DPI of the target monitor to decide whether to reposition.
        /// </summary>
        public float curDPI = -1;
        /// <summary>  PageTabIndex  status windows form may be two thread should use lock  </summary>
        

        private int selectedEAPageTabIndex = 0;
        /// <summary>
        /// Index of the monitor the last FullUIShow targeted, shared by all instances. -2 means no
        /// show has happened yet, so the first mouse-position show always repositions.
        /// </summary>
        static public float targetId = -2;

        /// <summary>
        /// Replaced with the current personalization settings on every Load.
        /// </summary>
        private PersonalizeSetting personalizeSetting = new PersonalizeSetting();

        /// <summary>
        /// Sets per-monitor v2 DPI awareness before InitializeComponent and before this window's
        /// handle is created. It then builds the menu rows, creates the handle while the window is
        /// still invisible, and subscribes to both event sources.
        /// </summary>
        public MainMenu(IMonitorLocationUtils monitorLocationUtils)
        {
            _IMonitorLocationUtils = monitorLocationUtils;

            // On OS major versions below 6 the DPI call is skipped entirely.
            if (System.Environment.OSVersion.Version.Major < 6)
            {
            }
            else
            {
                // When user32 lacks this export, the call throws EntryPointNotFoundException,
                // which is swallowed; a false return value is not checked either.
                try
                {
                    SetProcessDpiAwarenessContext(DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE_V2);
                }
                catch (EntryPointNotFoundException)
                { }

                ///  Handling DPI change will require re-design of the UI layout or resizing UI and that could take long time
            }
            // _logic is readonly and is built from the same monitor helper; Resize uses it to
            // compute the new window size.
            _logic = new WindowResizeLogic(monitorLocationUtils);
            // One menu row per page; gname is the tag SwitchPage opens the page by.
            MenuItems = new[] { "KVM", "Display", "Personalize", "VideoSwap", "HotkeyBri", "MenuLauncher", "Analytics", "Help" }
                .Select(page => new Viewinfo_ { name = LanguageLibrary.FindResourceString(page), gname = page }).ToList();
            // MenuItems is an auto-property without change notification, and it is filled before
            // the XAML is loaded here.
            InitializeComponent();

            // Initialize the timer with a callback to reset the flag.
            _resizeTimer = new System.Threading.Timer(ResetResizePending, null, Timeout.Infinite, Timeout.Infinite);
            // Both timers start disabled: with due time and period both Infinite, nothing fires
            // until Change is called.
            _dpiChangeTimer = new System.Threading.Timer(ResetDpiChangePending, null, Timeout.Infinite, Timeout.Infinite);
            this.Title = Logger.Assemblytitle + "_Full";
            // The window stays off the taskbar; it is shown and hidden only through the event
            // paths below.
            this.ShowInTaskbar = false;
            hDDM = DDMExtension.DDMHandler.DDMHandler.GetInstance();
            // The window starts fully transparent. FullUIShow sets opacity to 1, and HideUI and
            // the RefreshInfo job set it back to 0.
            this.Opacity = 0;
            WindowInteropHelper helper = new WindowInteropHelper(this);
            // EnsureHandle creates the Win32 window without showing it, so _hwnd is valid for
            // MoveThisWindow before the first Show.
            helper.EnsureHandle();
            _hwnd = helper.Handle;
            // DDM events are raised outside this class; FullUIRecieveEvent marshals its UI work
            // onto the dispatcher itself.
            DDMExtension.DDMHandler.DDMHandler.GetInstance().RecieveEvent += FullUIRecieveEvent;
            ClassMessageBroker.UIEvent += UIEvent;
            _progressRingDialog = new spinnerContentDialog();
            // If FormHandler.GetInstance() returns null, the null-conditional passes a null owner
            // to SetOwner.
            _progressRingDialog.SetOwner(FormHandler.GetInstance()?.GetCurrentShowWindow());


        }

        private ModernWpf.SampleApp.ControlPages.spinnerContentDialog _progressRingDialog;
        /// <summary>
        /// Adjusting the size and scale of UI elements dynamically is a complex task.
        /// <para/>You should use the <see langword="WindowResizeLogic"/>.<see cref="WindowResizeLogic.ApplyScaleFactorToLayout(IWindowWrapper, double)"/> instead of this function.
        /// <para/>This function may be more efficient, but it does not account for some factors like <see cref="Window.Top"/>, <see cref="Window.Left"/> and the minimum attribute.      
        /// </summary>
        private void AdjustElementSize(UIElement element, double scaleX, double scaleY)
        {
            // Only FrameworkElements are scaled. Recursion goes into Panel children and into a
            // ContentControl's content when that content is a UIElement; any other element's
            // content is not visited.
            if (element is FrameworkElement frameworkElement)
            {
                // Multiplication keeps NaN (Auto) sizes as Auto. A fixed width of 100 with scaleX
                // 1.25 becomes 125, and calling the method again compounds the change.
                frameworkElement.Width *= scaleX;
                frameworkElement.Height *= scaleY;

                // Special handling for container controls
                if (frameworkElement is Panel panel)
                {
                    foreach (UIElement childElement in panel.Children)
                    {
                        AdjustElementSize(childElement, scaleX, scaleY);
                    }
                }
                else if (frameworkElement is ContentControl contentControl)
                {
                    if (contentControl.Content is UIElement content)
                    {
                        AdjustElementSize(content, scaleX, scaleY);
                    }
                }
            }
        }

        /// <summary>
        /// Timer callback that runs 500 ms after Resize armed the timer; after it, the next Resize
        /// call is no longer skipped.
        /// </summary>
        private void ResetResizePending(object state)
        {
            _isResizePending = false;
        }

        /// <summary>
        /// Callback of _dpiChangeTimer; it only clears _isDpiChangePending.
        /// </summary>
        private void ResetDpiChangePending(object state)
        {
            _isDpiChangePending = false;
        }     

        /// <summary>
        /// Sets _isHookAdded once the window has an HwndSource. After that, later calls do nothing.
        /// </summary>
        public void MainWindow_SourceInitialized()
        {
            if (!_isHookAdded)
            {
                var source = PresentationSource.FromVisual(this) as HwndSource;
                if (source != null)
                {
                    _isHookAdded = true;
                }
            }
        }
        /// <summary>
        /// Any left press that reaches the window starts a drag move. DragMove throws
        /// InvalidOperationException when the left button is no longer down, and that exception is
        /// swallowed here.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            try
            {
                {
                    this.DragMove();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads the real native rectangle in device pixels and converts its top-left corner to WPF
        /// units with TransformFromDevice. At 150% scaling, device point (300,150) becomes Left
        /// 200, Top 100. If the window has no composition target, nothing changes.
        /// </summary>
        public void RefreshWindowPosition(Window window)
        {
            IntPtr window1Handle = new WindowInteropHelper(window).Handle;
            NativeStructures.RECT rect = default;
            NativeMethods.GetWindowRect(window1Handle, out rect);
            var source = PresentationSource.FromVisual(window);
            if (source?.CompositionTarget != null)
            {
                Matrix transformToDevice = source.CompositionTarget.TransformFromDevice;
                var matrix = transformToDevice.Transform(new Point(rect.Left, rect.Top));
                window.Left = matrix.X;
                window.Top = matrix.Y;
            }
        }
        /// <summary>
        /// Moves in two steps: first one pixel right and one narrower without repaint, then to the
        /// exact rectangle with repaint. The final call therefore always differs from the state the
        /// first call left. Example: rect (100,50,800,600) goes to (101,50,799,600), then to
        /// (100,50,800,600).
        /// </summary>
        public void MoveThisWindow(System.Drawing.Rectangle rect)
        {
            NativeMethods.MoveWindow(this._hwnd, rect.Left + 1, rect.Top, rect.Width - 1, rect.Height, false);
            NativeMethods.MoveWindow(this._hwnd, rect.Left, rect.Top, rect.Width, rect.Height, true);
        }

        /// <summary>
        /// UnLoad runs first, so onMonitorChange is subscribed at most once however often Load is
        /// called. The direct onMonitorChange call then queues the KVM page, and personalization
        /// settings are re-read last.
        /// </summary>
        public void Load(int _pageTabIndex = 0)
        {
            UnLoad();
            ClassMessageBroker.OnMonitorChangeEvent += onMonitorChange;
            this.selectedEAPageTabIndex = _pageTabIndex;
            onMonitorChange();
            DDMHandler.CreateWndInstance();
            personalizeSetting = ClassPersonalizeSetting.GetInstance().GetPersonalizeSetting();
        }

        /// <summary>
        /// Removing a handler that is not subscribed does nothing, so UnLoad is safe to call
        /// repeatedly.
        /// </summary>
        public void UnLoad()
        {
            ClassMessageBroker.OnMonitorChangeEvent -= onMonitorChange;
        }

        /// <summary>
        /// The combo refill uses a synchronous Invoke, so callers such as FullUIShow see the new
        /// items at once. The KVM page switch is only queued and runs later.
        /// </summary>
        public void Init()
        {
            hDDM = DDMExtension.DDMHandler.DDMHandler.GetInstance();
            // The monitor list is refilled at once (FullUIShow selects in it right after), one name
            // per core monitor in the core's order, with the core's current monitor selected.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                cbMonitor.Items.Clear();
                // A null monitorInfos gives an empty list. Setting SelectedIndex afterwards raises
                // cbMonitor_SelectionChanged, but that handler acts only when the index differs
                // from iCurrMonitorIndex, so this sync does not republish it.
                foreach (var info in hDDM.monitorInfos ?? [])
                    cbMonitor.Items.Add(info.name);
                cbMonitor.SelectedIndex = hDDM.iCurrMonitorIndex;
            }));
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                SwitchPage("KVM");
            }));
        }
        /// <summary>
        /// Every tick is handled as RefreshInfo, which hides the window.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, object e)
        {
            UIEvent(TargetJob.RefreshInfo);
        }
        /// <summary>
        ///  app visable status show NKVM OSD
        /// </summary>
        public void ShowUI(string SwitchPage = "", int pageTabIndex = 0)
        {
            // A tab index of 0 means "use FormHandler's current sub page" instead.
            if (pageTabIndex == 0)
                pageTabIndex = FormHandler.GetInstance().curSubPage;

            Load(pageTabIndex);
            // Show and activation are queued at Loaded priority, so they run after higher-priority
            // pending work such as layout. APPVisable is already true before they run.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                base.Show();
                MainWindow_SourceInitialized();
                this.Activate();
                // Switching Topmost on and then off raises the window to the top of the z-order
                // without leaving it topmost.
                this.Topmost = true;  // important
                this.Topmost = false; // important
                this.Focus();         // important
            }), DispatcherPriority.Loaded);

            FormHandler.GetInstance().APPVisable = true;
        }

        public void HideUI()
        {
            try
            {
                // Order: stop monitor-change handling, clear FullShow, hide, make transparent,
                // then trim the working set. Any exception is logged at Error and not rethrown.
                UnLoad();
                FormHandler.GetInstance().FullShow = false;
                this.Hide();
                this.Opacity = 0;
                ReleaseMemory();
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Error, ex.ToString());
            }
        }


        /// <summary>
        /// Runs only while the network data setting is NotAsking. If the main window is not already
        /// shown full, it is shown first at the taskbar position. The popup is awaited, and access
        /// is disabled only if the setting is Denied afterwards.
        /// </summary>
        public async void checkShowNetworkAccess()
        {
            if (DDMUserSettings.getNetworkDataAccess() == DDMUserSettings.NetworkDataAccessState.NotAsking)
            {
                if (FormHandler.GetInstance().curPage != "Full" || !FormHandler.GetInstance().APPVisable)
                {
                    this.FullUIShow(false);
                }

                MyResult res = MyResult.Nothing;
                res = await NetworkAccessHandlerUX.GetInstance().popupNetworkAccessinit();
                if (DDMUserSettings.getNetworkDataAccess() == global::DorreTia.Utility.DDMUserSettings.NetworkDataAccessState.Denied)
                {
                    NetworkAccessHandlerUX.GetInstance().DisableNetworkAccess();
                }
            }
        }

        /// <summary>UI UIEvent</summary>
        private void UIEvent(TargetJob job)
        {
            // Broker events may come from any thread, so the work is queued onto this window's
            // dispatcher. RefreshInfo hides the window, resets the FormHandler flags, republishes
            // RefreshInfo and trims memory. ShowFullUI opens the window at the mouse position.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                switch (job)
                {
                    case TargetJob.RefreshInfo:
                        FormHandler.GetInstance().APPVisable = false;
                        this.Hide();
                        Opacity = 0;
                        FormHandler.GetInstance().curPage = "Full";
                        FormHandler.GetInstance().FullShow = false;
                        ClassMessageBroker.Publish_UIShow(TargetJob.RefreshInfo);
                        this.ReleaseMemory();
                        break;

                    case TargetJob.ShowFullUI:


                        this.FullUIShow(true);





                        break;



                }
            }));
        }

        private void onMonitorChange()
        {
            // bugline - null when code test ,need avoid.       
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Each monitor change replaces the content with a newly built KVM page.
                SwitchPage("KVM");
            }));
        }

        private void FullUIRecieveEvent(CommunityDataStruct args)
        {
            try
            {
                // Payloads are dictionaries keyed by strings. A missing "Job" key or a wrong type
                // throws, and the empty catch at the end swallows it, so malformed events are
                // ignored. Jobs without a case do nothing.
                var job = (TargetJob)(args.Value["Job"]);

                switch (job)
                {
                    #region ShowFullUI

                    case TargetJob.ShowFullUI:

                        // Invoke blocks the raising thread until the show has finished on the UI
                        // thread.
                        this.Dispatcher.Invoke((Action)(() =>
                        {
                            if ((args.Value).ContainsKey("OpenTarget") == true)
                            {
                                System.Windows.Point OSDPoint = new System.Windows.Point(0, 0);
                                // Only a KVM_OSD target while no navigation window is open shows
                                // the menu. If a navigation window is open, TopScreen is raised
                                // instead. Other targets with no navigation window open do
                                // nothing.
                                if (((HotkeyFunTable)(args.Value["OpenTarget"])) == HotkeyFunTable.KVM_OSD &&
                                     FormHandler.GetInstance().NavigationWindowShow == false)
                                {
                                    // 重新拿主介面的資料
                                    FormHandler.GetInstance().CreateMainMenu();


                                    // Without the "onMousePosition" key the window opens at the
                                    // mouse's monitor; false opens it at the taskbar position.
                                    bool onMousePosition = true;
                                    if ((args.Value).ContainsKey("onMousePosition"))  //true為mouse位置 false為原始位置
                                        onMousePosition = (bool)(args.Value["onMousePosition"]);

                                    this.FullUIShow(onMousePosition);
                                }
                                else if (FormHandler.GetInstance().NavigationWindowShow == true)
                                {
                                    DDMTopScreen();
                                }
                            }
                        }));
                        break;

                    case TargetJob.refreashBackground:
                        var status = (MainBackgroundStatus)(args.Value["Status"]);
                        string str = (args.Value["Text"]).ToString();
                        break;

                    case TargetJob.SwitchBackPage:
                        break;

                    case TargetJob.TellOtherAPPSwitchBackPage:
                        break;
                    #endregion

                    #region ChangeUISize
                    case TargetJob.ShowTipsDialogUI:
                    case TargetJob.ChangeUISizeEvent:
                        // These jobs act only when the payload has "OnlyChangeUISize" or
                        // "ChangeUISize".
                        if (args.Value.ContainsKey("OnlyChangeUISize") || args.Value.ContainsKey("ChangeUISize"))
                        {
                            // A new thread waits 500 ms away from the event thread. Then, if the
                            // window is visible, it resizes on the UI thread.
                            Thread thread = new Thread(() =>
                            {
                                changeSize = true;
                                Thread.Sleep(500);
                                if (Visibility == Visibility.Visible)
                                    this.Dispatcher.Invoke(() =>
                                    {
                                        // For the tips dialog, Left/Top are first re-synced from
                                        // the native window rectangle. Resize(false) then also
                                        // stores the new ScaleFactor.
                                        if (job == TargetJob.ShowTipsDialogUI)
                                        {                                        
                                            RefreshWindowPosition(this);
                                        }
                                        Resize(false);
                                    });           

                            });
                            thread.Start();
                        }
                        break;
                    #endregion

                    #region 監聽開關
                    case TargetJob.TellOtherAPPSwitchApp:
                        // Rebuilds the monitor list and queues the KVM page, then trims the
                        // working set.
                        Init();
                        ReleaseMemory();
                        break;
                    #endregion

                    #region 變動螢幕上的切換按鈕
                    case TargetJob.TellOtherAPPNotice:
                        // The selected index must be read on the UI thread, so it is fetched with
                        // a synchronous Invoke.
                        int cbMonitorSelectedIndex = 0;
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            cbMonitorSelectedIndex = cbMonitor.SelectedIndex;
                        }));
                        
                        if (hDDM.monitorInfos != null)
                        { 
                            // Init runs only when the monitor count or the current index differs
                            // from the combo box. Example: 2 items listed while the core reports 3
                            // monitors triggers a rebuild; the same count and index leave the list
                            // and page alone.
                            if(hDDM.monitorInfos.Length != cbMonitor.Items.Count || 
                               cbMonitorSelectedIndex != hDDM.iCurrMonitorIndex)
                            {
                                Init();
                            }
                        }
                        break;
                    #endregion


                    #region NKVM傳回Ready
                    case TargetJob.NKVMSendUI:
                        {
                            // The inner message is unpacked from the payload. Only
                            // NKVMSendRepeaterStatus is handled: it focuses this window and shows
                            // the telemetry notice dialog.
                            if (MessageObject.parseMessage(args, out MessageObject msg) == true)
                            {
                                switch(msg.job)
                                {
                                    case TargetJob.NKVMSendRepeaterStatus:


                                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                                        {
                                            this.Focus();
                                            MISC.ShowNotifyUserEnableTelemetryDiaog();
                                        }));
                                        break;
                                }
                            }
                        }
                        break;
                    #endregion

                    #region change page

                    case TargetJob.ChangePageEvent:
                        SwitchPage("KVM");
                        break;


                    #endregion



                    #region Monitor change refresh UI

                    case TargetJob.RefreashUI:
                        {
                            // Ignored while the core has no monitor list yet.
                            if (DDMExtension.DDMHandler.DDMHandler.GetInstance().monitorInfos != null)
                            {
                                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                                {
                                    // The owned windows are copied to a list before any is closed,
                                    // so closing them does not change the sequence being iterated.
                                    var windowToClose = Application.Current.Windows
                                        .OfType<Window>()
                                        .Where(w => w.Owner == this)
                                        .ToList();

                                   
                                    windowToClose.ForEach(w => w.Close());
                                   
                                    FormHandler.GetInstance().curPageType = "KVM";
                                    // Reopens at the mouse position with drag-to-change disabled,
                                    // so the combo selection is not moved to the mouse's monitor.
                                    this.FullUIShow(true, "", false, true);
                                }));
                            }
                        }
                        break;
                    #endregion

                    #region NetworkSetting

                    case TargetJob.ShowNetworkKVMSettingPage:
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            // Rebuilds the main menu data before the settings page opens over it.
                            FormHandler.GetInstance().CreateMainMenu();
                            this.openNetworkKVMSettingPage();
                        }));
                        break;
                    #endregion
                }
            }
            catch (Exception)
            {
            }
        }

        
        public static System.Windows.Point GetMousePositionWindowsForms()
        {
            // WinForms screen coordinates, returned without converting to WPF device-independent
            // units.
            var point = System.Windows.Forms.Control.MousePosition;
            return new System.Windows.Point(point.X, point.Y);
        }



        ///  點選工具列上的kvm Shortcut跳出來畫面的位置
        public void FullUIShow(bool onMousePosition = true, string activeModel = "", bool onOriginalPosition = false, bool DisableDragtoChangeMo = false)
        {
            // Alias used inside the dispatcher lambdas below.
            var wn = this;
            // The DPI of monitor 0 is read only on the first call while curDPI is still -1.
            if (curDPI == -1)
            {
                curDPI = _IMonitorLocationUtils.GetMonitorDpi( 0 );
            }
            // The FormHandler flags and full opacity are set before any layout work, synchronously
            // on the UI thread.
            FormHandler.GetInstance().curPage = "Full";
            FormHandler.GetInstance().APPVisable = true;
            this.Dispatcher.Invoke(() =>
            {
                wn.Opacity = 1;
            });

            FormHandler.GetInstance().FullShow = true;
            Logger.LogLine(LogLevel.Info, "[FullUIShow] targetId=" + targetId);
            // The original-position path skips measuring and moving entirely; the window shows
            // with its current size and place.
            if (onOriginalPosition)
            {
                this.Dispatcher.Invoke(() =>
                {
                    this.ShowUI();
                });
                Logger.LogLine(LogLevel.Info, "[FullUIShow] onOriginalPosition");
            }
            else
                this.Dispatcher.Invoke(() =>
                {
                    {
                        // Set only on the mouse path when the monitor or DPI differs from the last
                        // show; it decides whether a full native move is needed.
                        bool updatePosition = false;

                        LanguageHandler.checkLanguage();
                        System.Windows.Point OSDPoint = new System.Windows.Point(0, 0);
                        // Main menu data is rebuilt, then Init refills the combo box
                        // synchronously, because the selection logic below reads cbMonitor.
                        FormHandler.GetInstance().CreateMainMenu();
                        //this用法有問題
                        wn.Init();

                        // Base size of the UI before any shrinking for a small monitor.
                        int mainWidth = BRANOVIO._0_UX.UI.UISetting.MainUIWidth;
                        int mainHeight = BRANOVIO._0_UX.UI.UISetting.MainUIHeight;

                        // Defaults used if the monitor lookups leave these values as they are:
                        // index 0, DPI scale 1.0.
                        int targetIdx = 0;
                        float scaleDpi = 1.0f;

                        System.Windows.Point monitor_WH = new System.Windows.Point(0, 0);
                        System.Windows.Point monitor_X_Y = new System.Windows.Point(0, 0);


                        if (onMousePosition)
                        {

                            // Returns the working area of the monitor the window wrapper resolves
                            // to, and writes its index, DPI scale and origin through the ref
                            // arguments.
                            var windowWrapper = new NKVMWindowWrapper(wn);

                            monitor_WH = _IMonitorLocationUtils.NewMonitorWorkingAreaDPI(windowWrapper, ref targetIdx, ref scaleDpi, ref monitor_X_Y);

                            // The position is kept only when the DPI is known and unchanged, a
                            // previous show exists, and the monitor index matches. On the first
                            // call targetId is -2, so updatePosition is always true.
                            if (wn.curDPI != -1 && wn.curDPI == scaleDpi && targetId != -2 && targetIdx == targetId)
                            {
                            }
                            else
                            {
                                updatePosition = true;   
                            }
                        }
                        else
                            monitor_WH = global::DorreTia.Utility.CalMouseLocation.PrimaryScreenWorkingArea(ref targetIdx, ref scaleDpi);
                        Logger.LogLine(LogLevel.Info, "[FullUIShow] targetId=" + targetId + " targetIdx=" + targetIdx);
                        // Remembered statically so the next FullUIShow can tell whether the
                        // monitor changed.
                        targetId = targetIdx;
                        #region switch to correct monitor model
                        var preCbMonitor = this.cbMonitor.SelectedIndex;
                        // activeModel is upper-cased and compared exactly with each monitor name.
                        // The first match is selected and published to the WinForms side; with no
                        // match, the selection stays as it was.
                        if (activeModel.Length > 0)
                        {
                            activeModel = activeModel.ToUpper();
                            for (int j = 0; j < hDDM.monitorInfos.Length; j++)
                            {
                                if (hDDM.monitorInfos[j].name == activeModel)
                                {
                                    this.cbMonitor.SelectedIndex = j;
                                    ClassMessageBroker.Publish_SetMonitorIndex2Winform(j);
                                    break;
                                }
                            }
                        }
                        else if (((preCbMonitor != targetIdx) && (targetIdx != -1)) && (DisableDragtoChangeMo == false))//esc 多顯示器不同 kvm叫出時才會跳
                        {
                            // The selection follows the target monitor only when it differs, is
                            // valid (not -1), and drag-to-change is allowed.
                            // cbMonitor_SelectionChanged then publishes it if it differs from the
                            // core's index.
                            this.cbMonitor.SelectedIndex = targetIdx;
                        }             
                        #endregion
                        #region set width height dynamic
                        // 假如顯示設定沒有改變 DPI放大100%或125%，100%
                        float UISetting = 1;
                        // Shrink rule, which never enlarges: with a 1600x900 working area, DPI 1.5
                        // and a 1200x700 base, the logical area is 1066.7x600, giving usingW
                        // 0.889, usingH 0.857, and factor 0.857. A zero width or height leaves the
                        // factor at 1.
                        float usingDPI = 1;
                        usingDPI = scaleDpi;
                        if (monitor_WH.X != 0 && monitor_WH.Y != 0)
                        {
                            if ((monitor_WH.X / (double)usingDPI) < mainWidth || (monitor_WH.Y / (double)usingDPI) < mainHeight)
                            {
                                float usingW = ((float)monitor_WH.X / usingDPI) / (float)mainWidth;
                                float usingH = ((float)monitor_WH.Y / usingDPI) / (float)mainHeight;
                                UISetting = Math.Min(usingW, usingH);
                            }
                        }

                        // max可以縮小
                        int width = Convert.ToInt32(mainWidth * UISetting);
                        // Convert.ToInt32 rounds to the nearest integer, with ties to even.
                        // Example: 1200 × 0.857 = 1028.4 becomes 1028.
                        int height = Convert.ToInt32(mainHeight * UISetting);


                        if (onMousePosition)
                        {
                            if(updatePosition)
                            {
                                // Hidden while moving. The result of CurrentMonitorInfoDPI drives
                                // the native move; CurrentMonitorInfoDPI1 then gives the values
                                // for WPF Left/Top.
                                wn.Hide();
                                #region 防止超出螢幕右下角
                                OSDPoint = CalMouseLocation.CurrentMonitorInfoDPI(width, height, scaleDpi);
                                System.Drawing.Rectangle rect = new System.Drawing.Rectangle((int)OSDPoint.X, (int)OSDPoint.Y, width, height);
                                wn.MoveThisWindow(rect);
                                OSDPoint = CalMouseLocation.CurrentMonitorInfoDPI1(width, height, scaleDpi);
                                wn.Left = OSDPoint.X;
                                wn.Top = OSDPoint.Y;
                                #endregion
                            }
                            else
                            {
                                // Same monitor and DPI as last time: only the WPF position is
                                // refreshed, with no native move.
                                OSDPoint = CalMouseLocation.CurrentMonitorInfoDPI1(width, height, scaleDpi);
                                wn.Left = OSDPoint.X;
                                wn.Top = OSDPoint.Y;
                            }
                        }
                        else
                        {
                            //因為有縮放，所以狀態列上的位置會不一致
                            OSDPoint = CalMouseLocation.checkTaskBarPosition(width, height);
                            // Taskbar path: the position from checkTaskBarPosition is used for
                            // both the native move and Left/Top.
                            wn.Hide();
                            System.Drawing.Rectangle rect = new System.Drawing.Rectangle((int)OSDPoint.X, (int)OSDPoint.Y, width, height);
                            wn.MoveThisWindow(rect);
                            wn.Left = OSDPoint.X;
                            wn.Top = OSDPoint.Y;
                        }
                        // The final size is applied in WPF units after the move.
                        wn.Width = width;
                        wn.Height = height;
                        #endregion
                        // Tells listeners which monitor the UI is now on.
                        ClassMessageBroker.Publish_ChangeUILocation(targetIdx);
                        // Already on the UI thread, so this Invoke runs ShowUI inline, and ShowUI
                        // calls Load.
                        this.Dispatcher.Invoke(() =>
                        {
                            this.ShowUI();
                        });
                   }
                });

        }
        /// <summary>
        ///  Button
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        ///    ListView_SelectionChanged
        /// </summary>
        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Blocks navigation when the current monitor's bLimitedSW is not NONE and the page is
            // not "EasyArrange", or when the item itself is limited. && binds tighter than ||, so
            // a limited item is always blocked.
            var lv = sender as ListView;
            var vinfo = (lv?.SelectedItem as Viewinfo_);
            String PageName = vinfo?.gname;
            var limitedSW = vinfo?.LimitedSW ?? false;

            if ((DDMExtension.DDMHandler.DDMHandler.GetInstance().monitorInfos[DDMExtension.DDMHandler.DDMHandler.GetInstance().iCurrMonitorIndex].bLimitedSW != LimitedSWType.NONE) && (PageName != "EasyArrange") || limitedSW == true)
            {
                e.Handled = true;
                return;
            }
            SwitchPage(PageName);
        }
        /// <summary>
        /// SwitchPage
        /// </summary>
        public void SwitchPage(string pageName)
        {
            // Every call marks a page switch in FormHandler, even when the name matches no page.
            FormHandler.GetInstance().bSwitchPage = true;
            var isSamePage = FormHandler.GetInstance().lastTabPageType == pageName ? true : false;
            System.Windows.UIElement page = null;
            //设置导航占位符的内容
            switch (pageName)
            {
                case "KVM":
                    // The KVM page receives the content panel, and it is placed directly in the
                    // panel.
                    page = new KVMPage(this.ContentFrame);
                    break;
                case "Display":
                    page = new DisplayPage();
                    break;
                case "Personalize":
                    page = new PersonalizePage();
                    break;
                // Pages are hosted in a frame, since a page's parent must be a window or a frame.
                case "VideoSwap":
                    // These pages are wrapped in a Frame before they are added to the panel.
                    page = new Frame { Content = new VideoSwapPage() };
                    break;
                case "HotkeyBri":
                    page = new Frame { Content = new HotkeyBriPage() };
                    break;
                case "MenuLauncher":
                    page = new Frame { Content = new MenuLauncherConfigPage() };
                    break;
                case "Help":
                    page = new Frame { Content = new HelpPage() };
                    break;
                // The analytics page closes its own window, so it opens in a CustomWindow.
                case "Analytics":
                    // Analytics opens as a modal window. ShowDialog blocks until it closes, and
                    // page stays null, so the current content is kept.
                    MISC.InitCustomWindowForShowDialog("AnalyticsPage").ShowDialog();
                    break;
            }
            // An unknown or null name leaves the current content. Otherwise the panel is cleared
            // first, so it holds exactly one page.
            if (page != null)
            {
                this.ContentFrame.Children.Clear();
                this.ContentFrame.Children.Add(page);
                // A full collection is forced after each swap.
                GC.Collect();
            }
        }
        /// <summary>
        /// SwitchPage
        /// </summary>
        public void SwitchPageEx(string pageName)
        {
        }

        private void cbMonitor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Acts only on a real selection that differs from the core's current monitor. This is
            // why Init setting SelectedIndex to iCurrMonitorIndex triggers nothing here.
            if (cbMonitor.SelectedIndex != -1 && hDDM.monitorInfos != null && cbMonitor.SelectedIndex != hDDM.iCurrMonitorIndex)
            {
                // The tab index is reset to 0, then listeners are told, the index is published,
                // and the new monitor's name is recorded.
                selectedEAPageTabIndex = 0;
                if (this.PreviewOnMonitorChangeEvent != null) this.PreviewOnMonitorChangeEvent();
                ClassMessageBroker.Publish_SetMonitorIndex2Winform(cbMonitor.SelectedIndex);
                ClassMonitorInfo.currentMonitorName = hDDM.monitorInfos[cbMonitor.SelectedIndex].name;

                Logger.LogLine(LogLevel.Error, "change currentMonitorName:" + ClassMonitorInfo.currentMonitorName);
            }

        }

        



        /// <summary>
        ///  Window_Closing
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing is always cancelled so this window instance survives. Hiding goes through a
            // new NkvmWinMgr.
            e.Cancel = true;
            NkvmWinMgr nkvmWinMgr = new NkvmWinMgr();
            nkvmWinMgr.Hide();
        }                      

        /// <summary>
        /// Reports hotkey focus lost to the WinForms side, returns focus to the frame if
        /// registered, resets the flags, hides through HideUI, then publishes the close.
        /// </summary>
        public void fullUIclose()
        {
            MISC.sendHotkeyFocusChanged2Winform(false);          

            if (bFrameFocus)
                this.ContentFrame.Focus();

            FormHandler.GetInstance().APPVisable = false;
            FormHandler.GetInstance().curPage = "Full";
            HideUI();

            ClassMessageBroker.Publish_CloseUI();
        }      

        /// <summary>  btnUnknow_Click  </summary>
        private void btnUnknow_Click(object sender, RoutedEventArgs e)
        {
            openHelpPage();
        }

        public void openHelpPage()
        {
            // Queued on the application dispatcher. Help opens as a modal CustomWindow only when
            // no open CustomWindow is found hosting HelpPage, and errors are logged.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                try
                {
                    // Search opened window
                    bool found = false;
                    foreach (var w in Application.Current.Windows)
                    {
                        var wnd = w.GetType().Name;
                        if (wnd.Equals("CustomWindow"))
                        {
                            var wndd = ((CustomWindow)w).PageContent.GetType().Name;
                            if (wndd.Equals("HelpPage"))
                            {
                                found = true;
                                break;
                            }
                            break;
                        }
                    }
                    // Only one instance of window can be opened
                    if (!found)
                    {
                        // The main window is shown at the taskbar position first, unless
                        // FormHandler already reports the full page.
                        if (FormHandler.GetInstance().curPage !=  "Full" )
                        {
                            this.FullUIShow(false);
                        }
                        CustomWindow window = (CustomWindow)MISC.InitCustomWindowForShowDialog("HelpPage");
                        // Closing any of these dialogs resets NavigationWindowShow.
                        window.Closed += Window_Closed;
                        window.ShowDialog();
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogLine("[openHelpPage] fail:" + ex.Message, LogLevel.Error);
                }
            }));
        }

        public void openSettingUpdatePage()
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                // Opens the settings page with argument 1, while SettingPage from btnSetting_Click
                // uses 0. The dialog is created before the main window is shown.
                CustomWindow window = (CustomWindow)MISC.InitCustomWindowForShowDialog("SettingPage", 1);
                if (FormHandler.GetInstance().curPage != "Full" )
                {
                    this.FullUIShow(false);
                }
                window.Closed += Window_Closed;
                window.ShowDialog();   
            }));
        }

        public void openNetworkKVMSettingPage()
        {
            // While scanning, every CustomWindow that is not a NetworkKvmSettingPage is closed,
            // and so is every CustomWindowRepositionScreen. If the page is already open, the scan
            // stops and TopScreen is raised instead.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                try
                {
                    // Search opened window
                    bool found = false;
                    foreach (var w in Application.Current.Windows)
                    {
                        var wnd = w.GetType().Name;
                        if (wnd.Equals("CustomWindow"))
                        {
                            var wndd = ((CustomWindow)w).UserControlContent?.GetType().Name;
                            if (!string.IsNullOrEmpty(wndd) && wndd.Equals("NetworkKvmSettingPage"))
                            {
                                found = true;
                                break;
                            }
                            // NetworkKvmSettingPage windows maybe closing but wrong on found window.
                            else
                                ((CustomWindow)w).Close();
                        }
                        else if (wnd.Equals("CustomWindowRepositionScreen")) {
                            ((CustomWindowRepositionScreen)w).Close();
                        }

                    }
                    // Only one instance of window can be opened
                    if (!found)
                    {
                        // Shows at the original position with drag-to-change disabled before the
                        // modal dialog opens.
                        this.FullUIShow(false, "",true ,true);
                        CustomWindow window = (CustomWindow)MISC.InitCustomWindowForShowDialog("NetworkKvmSettingPage");
                        // If the dialog has a logical parent, that parent's ContentPresenter
                        // content is cleared before the page is set.
                        var parent = (window as FrameworkElement)?.Parent;
                        parent?.SetValue(ContentPresenter.ContentProperty, null);
                        window.UserControlContent = new NetworkKvmSettingPage(2);
                        // Once the dialog first renders, this menu window hides itself.
                        window.ContentRendered += Window_ContentRendered;
                        window.Closed += Window_Closed;
                        window.ShowDialog();                        
                    }
                    else
                    {
                        DDMTopScreen();
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogLine("[openNetworkKVMSettingsPage] fail:" + ex.Message, LogLevel.Error);
                }
            }));
        }

        /// <summary>
        /// SystemIdle is the lowest dispatcher priority for queued work, so the hide runs after all
        /// other pending UI work.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new Action(() =>
            {
                base.Hide();
            }));
        }

        /// <summary>  btnSetting_Click  </summary>
        private void btnSetting_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                // Opens the settings page with argument 0, modal.
                CustomWindow window = (CustomWindow)MISC.InitCustomWindowForShowDialog("SettingPage", 0);
                window.Closed += Window_Closed;
                window.ShowDialog(); //自动设置窗体模式
            }));
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Shared by every dialog opened here: closing one clears NavigationWindowShow.
            FormHandler.GetInstance().NavigationWindowShow = false;
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            // keyIsDown is cleared on every deactivation.
            FormHandler.GetInstance().keyIsDown = false;
            var fgName = ClassMessageBroker.GetForeGroundApp();
            // The rest runs only when the foreground app is neither this assembly nor the other
            // listed name: focus is cleared or returned to the frame, hotkey focus is reported
            // lost, and FullShow is cleared.
            if (fgName != Logger.Assemblytitle && fgName != "SOLTARIX-NKVM")
            {
                System.Windows.Input.Keyboard.ClearFocus();

                if (bFrameFocus)
                    this.ContentFrame.Focus();

                MISC.sendHotkeyFocusChanged2Winform(false);
                FormHandler.GetInstance().FullShow = false;
            }
        }


        private void Window_Activated(object sender, EventArgs e)
        {
        }       

        /// <summary>
        /// Same shrink rule as FullUIShow; it returns a factor in (0,1]. Example: an area of
        /// 1280x720 at DPI 1.0 with a 1200x800 base gives min(1.067, 0.9) = 0.9. A zero width or
        /// height returns 1.
        /// </summary>
        public float checkUIScaleRate(System.Windows.Point Monitor_WH, float scaleDPI)
        {
            float UISetting = 1;
            int mainWidth = BRANOVIO._0_UX.UI.UISetting.MainUIWidth;
            int mainHeight = BRANOVIO._0_UX.UI.UISetting.MainUIHeight;
            // 假如顯示設定沒有改變 DPI放大100%或125%，100%
            float usingDPI = scaleDPI;
            if (Monitor_WH.X != 0 && Monitor_WH.Y != 0)
            {
                if ((Monitor_WH.X / (double)usingDPI) < mainWidth || (Monitor_WH.Y / (double)usingDPI) < mainHeight)
                {
                    float usingW = ((float)Monitor_WH.X / usingDPI) / (float)mainWidth;
                    float usingH = ((float)Monitor_WH.Y / usingDPI) / (float)mainHeight;
                    UISetting = Math.Min(usingW, usingH);
                }             
            }
            return UISetting;
        }

        public void Resize(bool Onlyresize = false)
        {
            // Throttle: after one call runs, further calls within the next 500 ms return at once,
            // until the timer callback clears the flag.
            if(_isResizePending)
            {
                return;   
            }
            Thread.Sleep(10);
            // Set the flag and start the timer.
            _isResizePending = true;
            _resizeTimer.Change(500, Timeout.Infinite);
            float UIScaleRate = 1;
            changeSize = true;

            // Send priority on the UI dispatcher runs this ahead of queued work, and the calling
            // thread waits for it.
            this.Dispatcher.Invoke(() =>
            {                   
                var windowWrapper = new NKVMWindowWrapper(this);
                float usingDPI = 1;
                int targetIdx = 0;
                // Given the current ScaleFactor, returns the new width and height, and writes the
                // DPI scale and monitor index through the refs.
                var result = _logic.CalculateNewSize(windowWrapper, UI.UISetting.ScaleFactor, ref usingDPI, ref targetIdx);
                double ww = result.Item1;
                double hh = result.Item2;
                // With Onlyresize true, the stored ResizedScale and ScaleFactor stay as they were.
                if (!Onlyresize)
                {
                    BRANOVIO._0_UX.UI.UISetting.ResizedScale = UIScaleRate;
                    BRANOVIO._0_UX.UI.UISetting.ScaleFactor = usingDPI;
                }
                Logger.LogLine(LogLevel.Info, "UIScaleRate: " + UIScaleRate.ToString() + "  , ScaleFactor:" + usingDPI.ToString());
                Logger.LogLine(LogLevel.Info, "ww:" + ww.ToString() + "  , hh:" + hh.ToString());
                // ww and hh are truncated to int and go straight to SetWindowPos, with no WPF unit
                // conversion.
                ResizeWindow(new WindowInteropHelper(this).Handle, (int)ww, (int)hh);
                //set UI resize rate
                var _ST = new System.Windows.Media.ScaleTransform((double)UIScaleRate, (double)UIScaleRate);
                // UIScaleRate is 1 here, so the transform is 1:1 and replaces any earlier
                // LayoutTransform.
                this.LayoutTransform = _ST;

                // Remembers which monitor the last resize targeted.
                global::DorreTia.Utility.DDMConfig.lasterMonitorIndex = targetIdx;
            }, DispatcherPriority.Send);
        }

        public void ResizeWindow(IntPtr hWnd, int newWidth, int newHeight)
        {
            // X/Y are ignored because of NOMOVE, and the insert-after handle because of NOZORDER;
            // only the size changes.
            SetWindowPos(hWnd, IntPtr.Zero, 0, 0, newWidth, newHeight, SWP_NOMOVE | SWP_NOZORDER | SWP_NOACTIVATE);
        }

        public void DDMTopScreen()
        {
            // Raises the static TopScreen request; it does nothing when no handler is attached.
            if (onDelegate != null) onDelegate("TopScreen");
        }

        private void FullUIwnd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Tells the WinForms side that hotkey focus is gone and puts keyboard focus on the
            // frame.
            forceHKUnfocus();           

            MISC.sendHotkeyFocusChanged2Winform(false);
            this.ContentFrame.Focus();
        }

        public void Registry_MouseLeftButtonDown()
        {
            // Each call adds one more subscription; UnRegistry removes one.
            this.MouseLeftButtonDown += FullUIwnd_MouseLeftButtonDown;
            bFrameFocus = true;
        }

        public void UnRegistry_MouseLeftButtonDown()
        {
            this.MouseLeftButtonDown -= FullUIwnd_MouseLeftButtonDown;
            bFrameFocus = false;
        }

        public void forceHKUnfocus()
        {
        }

        private void lsDDMItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Right presses on the list are swallowed in the tunnelling stage, so the list never
            // sees them.
            e.Handled = true;
        }

        private void lsDDMItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            bool limitedSW = false;
            var lv = sender as ListView;
            var vinfo = (lv?.SelectedItem as Viewinfo_);
            String PageName = vinfo?.gname;
            // The limited flag comes from the item under the pointer, while the page name comes
            // from the selected item. Marking the event handled stops the press before a blocked
            // item can be selected.
            limitedSW = (((e?.OriginalSource as FrameworkElement)?.DataContext) as Viewinfo_)?.LimitedSW ?? false;
            if ((DDMExtension.DDMHandler.DDMHandler.GetInstance().monitorInfos[DDMExtension.DDMHandler.DDMHandler.GetInstance().iCurrMonitorIndex].bLimitedSW != LimitedSWType.NONE) && (PageName != "EasyArrange") || limitedSW == true)
            {
                e.Handled = true;
                return;
            }

        }

        private void lsDDMItem_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back)
            {
                e.Handled = true;
            }
            // Alt arrives as Key.System with the real key in SystemKey, so that key is checked.
            // Backspace and either Alt key are swallowed in the list.
            var key = e.Key == System.Windows.Input.Key.System ? e.SystemKey : e.Key;
            if (key == Key.LeftAlt || key == Key.RightAlt)
            {
                e.Handled = true;
            }
        }
        private void ContentFrame_KeyDown(object sender, KeyEventArgs e)
        {
            // Stops Alt presses in the frame from reaching the window, for example for menu access
            // keys.
            var key = e.Key == System.Windows.Input.Key.System ? e.SystemKey : e.Key;
            if (key == Key.LeftAlt || key == Key.RightAlt)
            {
                e.Handled = true;
            }
        }
        private void FullUIwnd_KeyDown(object sender, KeyEventArgs e)
        {
            var key = e.Key == System.Windows.Input.Key.System ? e.SystemKey : e.Key;
            if (key == Key.LeftAlt || key == Key.RightAlt)
            {
                e.Handled = true;
            }
        }
        private void FullUIwnd_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Windows keys are stopped in the preview stage, before any child control sees them.
            if (e.Key == Key.LWin || e.Key == Key.RWin)
            {
                e.Handled = true;
            }
        }

        private void ReleaseMemory()
        {

            // SetProcessWorkingSetSize with -1 for both sizes asks Windows to trim the process
            // working set. The trimmed pages are faulted back in when used.
            var handle = NativeMethods.GetCurrentProcess();
            NativeMethods.SetProcessWorkingSetSize(handle, -1, -1);

        }

        private void FullUIwnd_LocationChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        ///   Hint
        /// </summary>
        private void TipsMainMenu_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The tooltip is assumed to be a ToolTip whose content is a TextBlock. Its text is
            // filled from Viewinfo_.TipsMainMenu only the first time, while it is empty.
            var fe = sender as FrameworkElement;
            if (fe != null)
            {
                if (string.IsNullOrEmpty(((TextBlock)((fe.ToolTip as ToolTip).Content)).Text))
                    ((TextBlock)((fe.ToolTip as ToolTip).Content)).Text = ((fe.DataContext) as Viewinfo_).TipsMainMenu;
                // IsWorkaroundEnabled starts false. When it is on, the font is set to 14 and, if
                // the tooltip is closed and the DPIs differ, scaled by current-monitor DPI over
                // primary DPI. Example: 1.5 over 1.0 gives 21. The second lookup overwrites
                // monitor_WH; only the two DPI values are used.
                if (IsWorkaroundEnabled)
                {
                    int st_targetIdx = 0;
                    float st_scaleDpi = 1.0f;
                    float st_scaleDpi1 = 1.0f;
                    System.Windows.Point monitor_WH = new System.Windows.Point(0, 0);
                    System.Windows.Point monitor_X_Y = new System.Windows.Point(0, 0);
                    monitor_WH = CalMouseLocation.CurrentMonitorWorkingAreaDPI(ref st_targetIdx, ref st_scaleDpi, ref monitor_X_Y);
                    monitor_WH = CalMouseLocation.PrimaryScreenWorkingArea(ref st_targetIdx, ref st_scaleDpi1);

                    // 在 WPF 項目中直接設定期望的字體大小
                    ((TextBlock)((fe.ToolTip as ToolTip).Content)).FontSize = expectedFontSize;

                    // 計算並設置調整後的 ToolTip 字體大小
                    if ((fe.ToolTip as ToolTip).IsOpen == false && st_scaleDpi != st_scaleDpi1)
                    {
                        double newFontSize = expectedFontSize * (double)st_scaleDpi / (double)st_scaleDpi1;
                        ((TextBlock)((fe.ToolTip as ToolTip).Content)).FontSize = newFontSize;
                    }
                }
                (fe.ToolTip as ToolTip).IsOpen = !(fe.ToolTip as ToolTip).IsOpen;
            }
        }

        /// <summary>
        /// Leaving always closes the tooltip and, under the workaround, restores the base font
        /// size.
        /// </summary>
        private void TipsMainMenu_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            FrameworkElement fe = sender as FrameworkElement;
            if (fe != null)
            {
                (fe.ToolTip as ToolTip).IsOpen = false;
                if (IsWorkaroundEnabled)
                {
                    ((TextBlock)((fe.ToolTip as ToolTip).Content)).FontSize = expectedFontSize;
                }
            }
        }


        /// <summary>
        /// Enter toggles the drop-down and keeps focus on the combo box.
        /// </summary>
        private void cbMonitor_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                if (cbMonitor.IsDropDownOpen == false)
                {
                    cbMonitor.IsDropDownOpen = true;
                    cbMonitor.Focus();
                }
                else
                {
                    cbMonitor.IsDropDownOpen = false;
                    cbMonitor.Focus();
                }


            }
        }

        /// <summary>
        /// Base tooltip font size, used by the tooltip workaround.
        /// </summary>
        private const double expectedFontSize = 14.0; // 您期望的字體大小
        public float tmpwidth = 0;
        public float tmphigh = 0;
        public float tmpleft = 0;
        public float tmptop = 0;
        /// <summary>
        /// Gates the tooltip font-size workaround and starts false.
        /// </summary>
        private bool IsWorkaroundEnabled = false;
        /// <summary>
        /// Set once by MainWindow_SourceInitialized.
        /// </summary>
        private bool _isHookAdded;
        private TimeSpan _cooldownPeriod = TimeSpan.FromSeconds(1);
        private int idxEA = -1;
        /// <summary>
        /// True from a Resize that ran until the timer callback fires 500 ms later.
        /// </summary>
        private bool _isResizePending = false;
        private bool _isDpiChangePending = false;
        /// <summary>
        /// Built in the constructor; Resize asks it for the new size.
        /// </summary>
        private readonly WindowResizeLogic _logic;

        /// <summary>
        /// Laid out in the Win32 RECT field order: left, top, right, bottom, as four ints.
        /// </summary>
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        /// <summary>
        /// Signature for onDelegate; DDMTopScreen passes "TopScreen".
        /// </summary>
        public delegate void onDelegateHandler(string sTask);
    }
}
