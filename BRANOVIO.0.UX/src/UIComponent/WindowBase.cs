/*
 * Base window that switches the process to per-monitor v2 DPI awareness and resizes itself when
 * DDM events report a location or UI-size change. The constructor subscribes to
 * MainMenu.onDelegate, ClassMessageBroker.UIEvent and the DDM receive event, and Window_Closed
 * removes all three. Resize hands measurement to WindowResizeLogic, applies the result with
 * SetWindowPos, and stores the scale and monitor index in shared settings. A flag cleared by a
 * timer lets Resize accept at most one call per 500 ms. When the window closes while owned by
 * MainMenu, it moves the menu onto its own rectangle and shows an NkvmWinMgr.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;

using DDMextension.Utility;
using DorreTia;
using DorreTia.Communication;
using DorreTia.Utility;
using BRANOVIO._0_UX.UI;

using ModernWpf.SampleApp.ControlPages;

using SeamlessKVM;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Collections.Generic;

namespace BRANOVIO._0_UX.UIComponent
{
    public class WindowBase : Window
    {
        /// <summary>
        /// One-shot timer that clears _isResizePending 500 ms after Resize accepts a call.
        /// </summary>
        private System.Threading.Timer _resizeTimer;
        private System.Threading.Timer _dpiChangeTimer;
        /// <summary>
        /// Set on the UI thread and cleared from the timer's thread-pool callback.
        /// </summary>
        private bool _isResizePending = false;
        private bool _isDpiChangePending = false;
        private bool _isHookAdded = false;

        const int DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE_V2 = -4;  // -4

        [DllImport("user32.dll")]
        static extern bool SetProcessDpiAwarenessContext(int dpiFlag);  // int 타입 사용

        /// <summary>
        /// Spinner dialog owned by whichever window FormHandler reports as currently shown; the
        /// null-conditional lets a missing handler pass null as owner.
        /// </summary>
        ModernWpf.SampleApp.ControlPages.spinnerContentDialog _progressRingDialog;

        IMonitorLocationUtils _IMonitorLocationUtils;
        public WindowBase(IMonitorLocationUtils iMonitorLocationUtils)
        {
            // SetProcessDpiAwarenessContext exists only on newer Windows 10 builds; where the
            // entry point is missing, the exception is swallowed and the process keeps its current
            // DPI mode.
            if (Environment.OSVersion.Version.Major >= 6)
            {
                try
                {
                    SetProcessDpiAwarenessContext(DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE_V2);
                }
                catch (EntryPointNotFoundException)
                { }
            }

            _IMonitorLocationUtils = iMonitorLocationUtils;
            _logic = new WindowResizeLogic(_IMonitorLocationUtils);

            MainMenu.onDelegate += onChhildTask;
            ClassMessageBroker.UIEvent += UIEvent;

            // Window_Closed removes this DDM handler along with the MainMenu and broker handlers.
            DDMExtension.DDMHandler.DDMHandler.GetInstance().RecieveEvent += BasicRecieveEvent;

            this.Closing += WindowBase_Closing;
            this.Closed += Window_Closed;

            // 인스턴스 생성 후 타이머를 설정
            _resizeTimer = new System.Threading.Timer(ResetResizePending, null, Timeout.Infinite, Timeout.Infinite);
            // Both timers start dormant, with Timeout.Infinite as due time and period, and fire
            // only after Change is called.
            _dpiChangeTimer = new System.Threading.Timer(ResetDpiChangePending, null, Timeout.Infinite, Timeout.Infinite);

            _progressRingDialog = new spinnerContentDialog();
            _progressRingDialog.SetOwner(FormHandler.GetInstance()?.GetCurrentShowWindow());

            _IMonitorLocationUtils = iMonitorLocationUtils;
        }

        private void ResetDpiChangePending(object state)
        {
            _isDpiChangePending = false;
        }

        private void ResetResizePending(object state)
        {
            _isResizePending = false;
        }

        private void MainWindow_SourceInitialized()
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


        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            return IntPtr.Zero;
        }


        /// <summary>
        /// Skipped entirely for a window tagged ScheduleSettingsPage. When the owner is MainMenu,
        /// the menu is moved onto this window's rectangle and resized, the monitor now holding it
        /// is stored in ownerAtMonitorIndex, and an NkvmWinMgr is shown. With any other owner only
        /// this window's position is refreshed, and a null owner is just logged.
        /// </summary>
        void WindowBase_Closing(object sender, CancelEventArgs e)
        {
            if (Tag != null)
                if (Tag.ToString().Equals("ScheduleSettingsPage"))
                    return;

            if (Owner != null)
            {
                // Left and Top are synced with the native rectangle before that rectangle is read
                // and handed to the menu.
                RefreshWindowPosition(this);

                string ownerType = Owner.GetType().Name;
                if (ownerType != null && ownerType.Equals("MainMenu"))
                {
                    MainMenu mainMenu = (MainMenu)Owner;
                    int index = 0;
                    int wallWindowIdx = 0;
                    float UIScaleRate = 1;
                    float curDPI = FormHandler.GetInstance().FullUIForm.curDPI;
                    int lasterMonitorIndex = -1;
                    int currIndex = global::DorreTia.Utility.EVRANOConfig.ownerAtMonitorIndex;

                    System.Drawing.Rectangle ownerRect;
                    Point location = new Point(0, 0);


                    IWindowWrapper windowWrapper = new global::DorreTia.Utility.NKVMWindowWrapper(this);
                    ownerRect = _IMonitorLocationUtils.GetWindowRect(windowWrapper);

                    mainMenu.MoveThisWindow(ownerRect);
                    mainMenu.Resize();

                    index = 0;
                    // index is reset to 0, then CurrentMonitorWorkingArea writes the monitor index
                    // back through its ref argument.
                    _IMonitorLocationUtils.CurrentMonitorWorkingArea(ref index); 

                    global::DorreTia.Utility.EVRANOConfig.ownerAtMonitorIndex = index;

                    NkvmWinMgr winMgr = new NkvmWinMgr();
                    winMgr.Show();
                    
                }

            }
            else
            {
                global::DorreTia.Logger.LogLine(LogLevel.Warning, $"[WindowBase] Owner is null");
            }
        }
        /// <summary>
        /// EnsureHandle creates the native window if needed so MoveWindow has a handle. The first
        /// call, shifted one pixel right, one pixel narrower and without repaint, makes the second
        /// call a real change of position and size, and the second call then repaints at the exact
        /// rectangle.
        /// </summary>
        public void MoveThisWindow(System.Drawing.Rectangle rect)
        {
            WindowInteropHelper wih = new WindowInteropHelper(this);
            wih.EnsureHandle();
            IntPtr hWnd = wih.Handle;

            global::DorreTia.Utility.NativeMethods.MoveWindow(hWnd, rect.Left + 1, rect.Top, rect.Width - 1, rect.Height, false);
            global::DorreTia.Utility.NativeMethods.MoveWindow(hWnd, rect.Left, rect.Top, rect.Width, rect.Height, true);
        }

        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }
        
        const uint SWP_NOZORDER = 0x0004;
        const uint SWP_NOACTIVATE = 0x0010;
        const uint SWP_NOMOVE = 0x0002;
        
        [DllImport("user32.dll", SetLastError = true)]
        [DefaultDllImportSearchPathsAttribute(DllImportSearchPath.System32)]
        static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);

        [DllImport("user32.dll", SetLastError = true)]
        static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        /// <summary>
        /// GetWindowRect gives physical pixels, and TransformFromDevice turns the corner into
        /// device-independent units before it is written to Left and Top. Example: at 150% scaling
        /// a native left of 300 becomes 200. Without a presentation source or composition target,
        /// nothing changes.
        /// </summary>
        public void RefreshWindowPosition(Window window)
        {
            var handle = new WindowInteropHelper(window).Handle;

            global::DorreTia.Utility.NativeStructures.RECT rect = default;
            global::DorreTia.Utility.NativeMethods.GetWindowRect(handle, out rect);
            
            var source = PresentationSource.FromVisual(window);
            if (source?.CompositionTarget != null)
            {
                var matrix = source.CompositionTarget.TransformFromDevice;
                Point topLeft = matrix.Transform(new Point(rect.Left, rect.Top));

                // 레이아웃 갱신
                window.Left = topLeft.X;
                window.Top = topLeft.Y;
                
            }
        }

        /// <summary>
        /// Runs synchronously on the UI thread. args.Value must be a Dictionary&lt;string,
        /// object&gt; holding a TargetJob under "Job", or the casts throw. Only LocationChanged and
        /// RequestUIState carrying an OnlyChangeUISize or ChangeUISize key lead to a resize.
        /// </summary>
        private void BasicRecieveEvent(CommunityDataStruct args)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                TargetJob enJob = (TargetJob)((Dictionary<string, object>)args.Value)["Job"];
                switch (enJob)
                {
                    case TargetJob.LocationChanged:
                    case TargetJob.RequestUIState:
                        if (((Dictionary<string, object>)args.Value).ContainsKey("OnlyChangeUISize") 
                            || ((Dictionary<string, object>)args.Value).ContainsKey("ChangeUISize"))
                        {
                            var handle = new WindowInteropHelper(this);
                            // Makes sure a native handle exists, since Resize passes it to
                            // SetWindowPos.
                            handle.EnsureHandle();
                            Logger.LogLine(LogLevel.Info, $"{GetType().Name}, Resize from {((Dictionary<string, object>)args.Value).ToString()}");
                            // A location change also resyncs Left and Top and resets
                            // ownerAtMonitorIndex to -1 before resizing.
                            if (enJob == TargetJob.LocationChanged)
                            {
                                RefreshWindowPosition(this);
                                global::DorreTia.Utility.EVRANOConfig.ownerAtMonitorIndex = -1; // Owner 위치 초기화
                            }
                            Resize();
                        }
                        break;
                }
            }));
        }

        /// <summary>
        /// Broker events are marshalled to the UI thread; only WallPaperClosed closes the window.
        /// </summary>
        void UIEvent(TargetJob job)
        {
            Dispatcher.Invoke(() =>
            {
                switch (job)
                {
                    case TargetJob.WallPaperClosed:
                        Close();
                        break;
                    default:
                        break;
                }
            });
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            DragMove();
        }

        public void onChhildTask(string sTask)
        {
            // "SizeChanged" is accepted but does nothing here; "TopScreen" brings the window
            // forward by toggling Topmost on and then off.
            switch (sTask)
            {
                case "SizeChanged":
                    break;
                case "TopScreen":
                    Dispatcher.Invoke(() =>
                    {
                        Show();
                        Activate();
                        Topmost = true;
                        Topmost = false;
                        Focus();
                    });
                    break;
            }
        }


        /// <summary>
        /// NavigationWindowShow is cleared only when no CustomWindow remains among the
        /// application's windows, and a failure while scanning also leaves the flag to be cleared.
        /// The method then trims the working set and removes the handlers added by the constructor
        /// and by Window_Loaded.
        /// </summary>
        void Window_Closed(object sender, EventArgs e)
        {
            bool isContainPage = false;
            try
            {
                var collection = System.Windows.Application.Current.Windows;
                if (collection != null)
                {
                    foreach (var win in collection)
                    {
                        string name = win.GetType().Name;
                        if (name.Equals("CustomWindow"))
                        {
                            isContainPage = true;
                        }
                    }
                }
            }
            catch
            { }

            if (!isContainPage)
                FormHandler.GetInstance().NavigationWindowShow = false;
            IntPtr intPtr;
            intPtr = global::DorreTia.Utility.NativeMethods.GetCurrentProcess();
            global::DorreTia.Utility.NativeMethods.SetProcessWorkingSetSize(intPtr, -1, -1);

            ClassMessageBroker.UIEvent -= new ClassMessageBroker.UIHandler(UIEvent);
            MainMenu.onDelegate -= new MainMenu.onDelegateHandler(onChhildTask);
            DDMExtension.DDMHandler.DDMHandler.GetInstance().RecieveEvent -= BasicRecieveEvent;

            this.LocationChanged -= new System.EventHandler(WindowBase_LocationChanged);
        }



        /// <summary>
        /// Marks the navigation window shown, attaches the location handler that Window_Closed
        /// detaches, and then calls MainWindow_SourceInitialized.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            FormHandler.GetInstance().NavigationWindowShow = true;
            this.LocationChanged += WindowBase_LocationChanged;
            MainWindow_SourceInitialized();
        }

        private void WindowBase_LocationChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// curDPI is fixed at 1. The result is the smaller of the monitor-to-UI width and height
        /// ratios when the monitor is smaller in either direction, and 1 otherwise or when either
        /// monitor dimension is 0. Example: a 1600x900 monitor against a 1920x1080 UI gives
        /// min(0.833, 0.833) = 0.833, so the result never exceeds 1.
        /// </summary>
        public float checkUIScaleRate(Point Monitor_WH)
        {
            float UIScaleRate = 1f;
            float curDPI = 1.0f;
            int mainUIWidth = BRANOVIO._0_UX.UI.UISetting.MainUIWidth;
            int mainUIHeight = BRANOVIO._0_UX.UI.UISetting.MainUIHeight;

            float zDPI = curDPI;
            
            if ((Monitor_WH.X != 0 && Monitor_WH.Y != 0) 
                && (Monitor_WH.X / curDPI < mainUIWidth || Monitor_WH.Y / curDPI < mainUIHeight))
            {
                float scaleX = ((float)Monitor_WH.X) / curDPI / mainUIWidth;
                float scaleY = ((float)Monitor_WH.Y) / curDPI / mainUIHeight;
                UIScaleRate = Math.Min(scaleX, scaleY); // 스케일 비율이 최소인 값으로 결정해서, 최대화로 꽉 채우는 UI를 보여줄 수 있음.
            }

            return UIScaleRate;
        }

        private readonly WindowResizeLogic _logic;

        /// <summary>
        /// Throttled: a call made while _isResizePending is set is dropped, not queued, and
        /// _resizeTimer clears the flag 500 ms after the accepted call. The work runs on the UI
        /// thread at Send priority.
        /// </summary>
        public void Resize(bool isInit = false)
        {
            if (_isResizePending)
            {
                return; // 이미 실행 중이면 반환
            }

            _isResizePending = true;

            _resizeTimer.Change(500, Timeout.Infinite);

            float resizeScale_ = 1;           
            

            Dispatcher.Invoke(new Action(() =>
            {
                if (FormHandler.GetInstance().FullUIForm != null)
                {
                    float UIScaleRate = 1;

                    float resizeScale = 1;
                    int changedIndex = 0;

                    Point location = new Point(0, 0);

                    // isInit measures the full UI form rather than this window; CalculateNewSize
                    // then returns the target size and fills resizeScale and changedIndex through
                    // ref.
                    IWindowWrapper windowWrapper;
                    if (isInit)
                    {
                        windowWrapper = new NKVMWindowWrapper(FormHandler.GetInstance().FullUIForm);
                    }
                    else
                    {
                        windowWrapper = new NKVMWindowWrapper(this);
                    }

                    (double newWidth, double newHeight) ret = _logic.CalculateNewSize(
                        windowWrapper,
                        UI.UISetting.ScaleFactor, ref resizeScale, ref changedIndex);

                    (double width, double height) = ret;


                    float resizeW = (float)width;
                    float resizeH = (float)height;

                    Logger.LogLine(LogLevel.Warning, $"UIScaleRate:{UIScaleRate.ToString()}  , ScaleFactor:{resizeScale.ToString()}");

                    // The size is truncated to whole numbers and applied with SetWindowPos, which
                    // keeps the current position, z-order and activation.
                    ResizeWindow(
                        new WindowInteropHelper(this).Handle,
                        (int)width, (int)height
                        );

                    // UIScaleRate is not changed in this block, so ResizedScale is stored as 1,
                    // while ScaleFactor and lasterMonitorIndex take the values CalculateNewSize
                    // produced.
                    UI.UISetting.ResizedScale = UIScaleRate;
                    UI.UISetting.ScaleFactor = resizeScale;
                    global::DorreTia.Utility.EVRANOConfig.lasterMonitorIndex = changedIndex;
                }
                else
                {
                    // Without a FullUIForm, the window is sized from the primary screen working
                    // area instead.
                    CalculWindowSize();
                }

                this.UpdateLayout();

                
            }), DispatcherPriority.Send);
        }

        /// <summary>
        /// SWP_NOMOVE makes the 0,0 position arguments ignored, and SWP_NOZORDER and SWP_NOACTIVATE
        /// leave stacking order and activation unchanged.
        /// </summary>
        public void ResizeWindow(IntPtr hWnd, int newWidth, int newHeight)
        {
            SetWindowPos(hWnd, IntPtr.Zero, 0, 0, newWidth, newHeight,
                SWP_NOZORDER | SWP_NOMOVE | SWP_NOACTIVATE);            
        }

        /// <summary>
        /// Fits MainUIWidth x MainUIHeight into the primary working area and places the window
        /// through checkTaskBarPosition. Example with UIScaleRate 1.25, a 1920x1080 UI and a
        /// 1920x1040 working area: 1920 / 1.25 = 1536 &lt; 1920, so scaleX is 1.0, scaleY is 0.963
        /// and resizeScale is 0.963, and the window becomes about 1479 x 832. When nothing needs
        /// shrinking, the rate is reset to 1 and stored in UISetting.Scale.
        /// </summary>
        private void CalculWindowSize()
        {
            int mainUIWidth = UISetting.MainUIWidth;
            int mainUIHeight = UISetting.MainUIHeight;
            int currentCnt = 0;
            float UIScaleRate = 1;
            Point screenWorkingArea = CalMouseLocation.PrimaryScreenWorkingArea(ref currentCnt, ref UIScaleRate);

            float resizeScale = 1;
            if (screenWorkingArea.X / UIScaleRate < mainUIWidth || screenWorkingArea.Y / UIScaleRate < mainUIHeight)
            {
                float scaleX = (float)screenWorkingArea.X / mainUIWidth;
                float scaleY = (float)screenWorkingArea.Y / mainUIHeight;
                resizeScale = Math.Min(scaleX, scaleY);
            }

            if (resizeScale == 1)
            {
                UIScaleRate = 1;
                UISetting.Scale = UIScaleRate;
            }

            this.Width = (double)(mainUIWidth * resizeScale) / UIScaleRate;
            this.Height = (double)(mainUIHeight * resizeScale) / UIScaleRate;

            mainUIWidth = (int)this.Width;
            mainUIHeight = (int)this.Height;

            Point point1 = CalMouseLocation.checkTaskBarPosition(mainUIWidth, mainUIHeight);

            this.Left = point1.X;
            this.Top = point1.Y;

        }
    }
}
