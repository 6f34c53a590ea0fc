/*
 * Draggable, taskbar-hidden navigation window that sizes itself to UISetting.MainUIWidth x
 * MainUIHeight, shrinks to fit the primary screen working area when needed, and places itself at
 * the point checkTaskBarPosition returns. The constructor subscribes to the static MainMenu task
 * event and the message-broker UI event. Loaded marks the window shown in FormHandler and attaches
 * size and location handlers. Closed removes these handlers and trims the process working set. A
 * "SizeChanged" task widens the window by one unit so that SizeChanged runs Resize, and while the
 * full UI page is current, moving this window moves FullUIForm and other NavigationWindowTmp
 * windows with it.
 */
using BRANOVIO._0_UX.UI;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Navigation;

using DDMextension.Utility;
using DorreTia;
using DorreTia.Communication;
using DorreTia.Utility;

using ModernWpf.SampleApp.ControlPages;

using SeamlessKVM;

namespace BRANOVIO._0_UX.UIComponent
{
    public class NavigationWindowBase : NavigationWindow
    {
        public bool overlap;
        /// <summary>
        /// Static, so it is shared by every NavigationWindowBase instance; the "SizeChanged" task
        /// sets it and each SizeChanged-driven Resize clears it.
        /// </summary>
        static bool changeSize = false;
        IMonitorLocationUtils _IMonitorLocationUtils;
        /// <summary>
        /// The static MainMenu and ClassMessageBroker events keep a reference to each instance
        /// until Window_Closed removes the handlers; the location and size handlers are attached
        /// later, on Loaded.
        /// </summary>
        public NavigationWindowBase(IMonitorLocationUtils monitorLocationUtils, bool overlap_ = true)
        {
            _IMonitorLocationUtils = monitorLocationUtils;
            ShowInTaskbar = false;
            this.overlap = overlap_;

            MainMenu.onDelegate += onChhildTask;
            ClassMessageBroker.UIEvent += UIEvent;
            Loaded += Window_Loaded;
            Closed += Window_Closed;
        }

        /// <summary>
        /// The broker may raise this event off the UI thread, so the work is marshalled through the
        /// Dispatcher; only WallPaperClosed is acted on, and it closes this window.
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
            // DragMove lets the user drag the window by pressing the left button on it.
            DragMove();
        }

        public void onChhildTask(string sTask)
        {
            switch (sTask)
            {
                case "SizeChanged":
                    changeSize = true;
                    // Widening by one unit raises SizeChanged, which runs Resize to recompute the
                    // real size once Loaded has attached the handler.
                    windowSizeChanged();
                    break;
                case "TopScreen":
                    Dispatcher.Invoke(() =>
                    {
                        Show();
                        Activate();
                        // Setting Topmost on and then off raises the window above the others
                        // without leaving it pinned on top.
                        Topmost = true;
                        Topmost = false;
                        Focus();
                    });
                    break;
            }
        }

        /// <summary>
        /// NavigationWindowShow is cleared only when no NavigationWindowTmp is found among the
        /// application's windows; an exception while scanning is ignored and leaves the flag to be
        /// cleared.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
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
                        if (name.Equals("NavigationWindowTmp"))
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
            // Passing -1 for both sizes asks Windows to trim as much of the process working set as
            // it can.
            global::DorreTia.Utility.NativeMethods.SetProcessWorkingSetSize(intPtr, -1, -1);

            // Removing with newly built delegates still works, because delegate equality compares
            // target and method.
            ClassMessageBroker.UIEvent -= new ClassMessageBroker.UIHandler(UIEvent);
            MainMenu.onDelegate -= new MainMenu.onDelegateHandler(onChhildTask);
            this.LocationChanged -= new System.EventHandler(Window_LocationChanged);
            this.SizeChanged -= new System.Windows.SizeChangedEventHandler(Window_SizeChanged);
            
        }
        /// <summary>
        /// Size and location handlers are attached only after load, so size changes during initial
        /// layout do not run Resize.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            FormHandler.GetInstance().NavigationWindowShow = true;
            this.LocationChanged += new System.EventHandler(Window_LocationChanged);
            this.SizeChanged += new System.Windows.SizeChangedEventHandler(Window_SizeChanged);
        }

        private void Window_LocationChanged(object sender, EventArgs e)
        {
            // Position syncing happens only while the full UI page is current.
            bool bIsFullUi = FormHandler.GetInstance().curPage == "Full";

            if (bIsFullUi)
            {
                FormHandler.GetInstance().FullUIForm.Top = this.Top;
                FormHandler.GetInstance().FullUIForm.Left = this.Left;

                var collection = System.Windows.Application.Current.Windows;
                try
                {
                    if (collection != null)
                    {
                        foreach (var win in collection)
                        {
                            string name = win.GetType().Name;
                            if (name?.Equals("NavigationWindowTmp") == true)
                            {
                                var window = win as Window;
                                if (window?.Content != null)
                                {
                                    // EasyArrangeApplicationList pages stay where they are; every
                                    // other NavigationWindowTmp, including this one if it is one,
                                    // is moved to this window's position.
                                    if (window?.Content?.GetType().Name != "EasyArrangeApplicationList")
                                    {
                                        window.Top = this.Top;
                                        window.Left = this.Left;
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }
        }

        public void windowSizeChanged()
        {
            Width = Width + 1;
        }

        /// <summary>
        /// Runs on the UI thread through Dispatcher.Invoke. The grids come from FullUIForm when the
        /// main window is visible and from FullNavigationWindow otherwise. The index i chooses
        /// which grid must exist: the main grid after a ChangeUISize request, whose flag is
        /// consumed here, or the content grid otherwise. If that grid is null the method falls back
        /// to CalculWindowSize; otherwise it does the same fit-to-screen sizing inline.
        /// </summary>
        public void Resize()
        {
            float UIScaleRate = 1;

            Dispatcher.Invoke(new Action(() =>
            {
                System.Windows.Controls.Grid[]? uiGrd = new System.Windows.Controls.Grid[2];
                uiGrd[0] = FormHandler.GetInstance().FullNavigationWindow.MainGrid;
                uiGrd[1] = FormHandler.GetInstance().FullNavigationWindow.content_main_grid;

                int i = 0;

                if (BRANOVIO._0_UX.UI.UISetting.ChangeUISize)
                {
                    i = 0;
                    BRANOVIO._0_UX.UI.UISetting.ChangeUISize = false;
                }
                else
                {
                    i = 1;
                }

                
                if (System.Windows.Application.Current.MainWindow.Visibility == Visibility.Visible)
                {
                    uiGrd[0] = FormHandler.GetInstance().FullUIForm.MainGrid;
                    uiGrd[1] = FormHandler.GetInstance().FullUIForm.main_content_grid;
                }
                else
                {
                    uiGrd[0] = FormHandler.GetInstance().FullNavigationWindow.MainGrid;
                    uiGrd[1] = FormHandler.GetInstance().FullNavigationWindow.content_main_grid;
                }

                if (uiGrd[i] == null)
                    CalculWindowSize();
                else
                {
                    int mainUIWidth = UISetting.MainUIWidth;
                    int mainUIHeight = UISetting.MainUIHeight;
                    int currentCnt = 0;
                    // PrimaryScreenWorkingArea returns the working area and fills UIScaleRate
                    // through its ref argument.
                    Point screenWorkingArea = CalMouseLocation.PrimaryScreenWorkingArea(ref currentCnt, ref UIScaleRate);

                    float resizeScale = 1;
                    // Example with UIScaleRate 1, a 1200x800 main UI and a 1000x900 working area:
                    // 1000 < 1200, so scaleX is 0.833, scaleY is 1.125 and resizeScale is 0.833,
                    // and the window becomes 1000 x 666.7. If the UI fits, resizeScale stays 1.
                    if(screenWorkingArea.X / UIScaleRate < mainUIWidth || screenWorkingArea.Y / UIScaleRate < mainUIHeight)
                    {
                        float scaleX = (float)screenWorkingArea.X / mainUIWidth;
                        float scaleY = (float)screenWorkingArea.Y / mainUIHeight;
                        resizeScale = Math.Min(scaleX, scaleY);
                    }
                    // When no shrinking is needed, the rate is dropped to 1 and published in
                    // UISetting.Scale, so the window comes out exactly MainUIWidth x MainUIHeight.
                    if (resizeScale == 1)
                    {
                        UIScaleRate = 1;
                        UISetting.Scale = UIScaleRate;
                    }
                    this.Width = (double)(mainUIWidth * resizeScale) / UIScaleRate;
                    this.Height = (double)(mainUIHeight * resizeScale) / UIScaleRate;
                    // The truncated size goes to checkTaskBarPosition, which returns the top-left
                    // corner applied below.
                    mainUIWidth = (int)this.Width;
                    mainUIHeight = (int)this.Height;
                    Point point1 = CalMouseLocation.checkTaskBarPosition(mainUIWidth, mainUIHeight);

                    this.Left = point1.X;
                    this.Top = point1.Y;
                }
                
            }));

        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // changeSize is cleared after every resize, whether or not the resize came from a
            // "SizeChanged" task.
            Resize();
            changeSize = false;
        }

        /// <summary>
        /// Same fit-to-primary-screen sizing as the non-null branch of Resize (see the example
        /// there), but run on the calling thread.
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
