/*
 * Shows, hides and places the main menu window, doing all window work synchronously on the WPF
 * dispatcher thread. Hide and Show switch visibility and opacity together, and Hide also publishes
 * a close-UI message. ShowAt computes a target pixel rectangle from the screen working area and
 * DPI scale and updates shared FormHandler state. It then moves the menu, lays any overlay windows
 * over its bounds, and reveals the menu's content only when no overlay is visible.
 */
using BRANOVIO._0_UX;
using System;
using System.Drawing;
using System.Security.Principal;
using System.Windows;
using BRANOVIO._0_UX.UIComponent;
using DorreTia;
using Microsoft.Win32;
using ModernWpf.Controls;
using DorreTia.Utility;
using DDMextension;
using DDMextension.Utility;
using System.Windows.Forms;
using System.Runtime.InteropServices.JavaScript;
using System.Runtime.Versioning;
using BRANOVIO._0_UX.UI;
using System.Windows.Threading;
using Microsoft.Toolkit.Uwp.Notifications;

namespace BRANOVIO._0_UX
{
    public class NkvmWinMgr
    {
        /// <summary>
        /// Invoke blocks until the window is hidden, so Publish_CloseUI is sent only after the menu
        /// is gone and left at opacity 0.
        /// </summary>
        public void Hide()
        {
            // 更新UI元素
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                MainMenu menu = FormHandler.GetInstance().FullUIForm;
                if (menu != null)
                {
                    menu.ShowInTaskbar = false;
                    menu.Hide();
                    menu.Opacity = 0;
                }
            });
            ClassMessageBroker.Publish_CloseUI();

        }

        /// <summary>
        /// Undoes Hide by restoring opacity 1, and restores a minimized window to Normal; the menu
        /// still stays out of the taskbar.
        /// </summary>
        public void Show()
        {
            // 更新UI元素
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                MainMenu menu = FormHandler.GetInstance().FullUIForm;
                if (menu != null)
                {
                    menu.ShowInTaskbar = false;
                    menu.Show();
                    menu.Opacity = 1;
                    menu.WindowState = WindowState.Normal;
                }
            });
        }

        public void ShowAt(int monitorNum , int MonitorX , int MonitorY , IMonitorLocationUtils _IMonitorLocationUtils)
        {
            Logger.LogLine(LogLevel.Info, $"ShowKVMSuccess");
            int MainUI_W = UISetting.MainUIWidth;
            int MainUI_H = UISetting.MainUIHeight;
            MainMenu menu = FormHandler.GetInstance().FullUIForm;

            int taskDisplayId = 0;
           
            float dpiScale=1;
            // dpiScale starts at 1 and is filled by ref for display 0. It is then passed with the
            // monitor offset and UI size to getMonitorchanged_v2 to get the target rectangle.
            _IMonitorLocationUtils.GetScreenWorkingArea(taskDisplayId, ref dpiScale);
            (int Left, int Top , int Width , int Height) moveTo= WindowManager.getMonitorchanged_v2(new System.Windows.Point(0, 0), taskDisplayId, MonitorX, MonitorY, MainUI_W, MainUI_H, dpiScale);

            int UiLeft = moveTo.Left;
            int UiTop = moveTo.Top;
            int UiW = moveTo.Width;
            int UiH = moveTo.Height;
            System.Drawing.Rectangle moveToNew = new System.Drawing.Rectangle(UiLeft, UiTop, UiW, UiH);

            MainMenu.targetId = taskDisplayId;

            FormHandler.GetInstance().curPage = "Full";
            FormHandler.GetInstance().APPVisable = true;
            ClassMessageBroker.Publish_ChangeUILocation(0);

            // A curDPI of -1 means not yet measured, so only the first ShowAt queries the DPI and
            // copies it into UISetting.ResizedScale; later calls keep that first value.
            if (menu != null && menu.curDPI == -1)
            {
                menu.curDPI = _IMonitorLocationUtils.GetMonitorDpi(0);
                UISetting.ResizedScale = menu.curDPI;
            }
           
            // If menu is null, only the shared state set above takes effect and the window work is
            // skipped.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                if (menu == null)
                {
                    return;
                }
                // The menu stays transparent while it moves and becomes opaque again only at the
                // ShowUI step below.
                menu.Opacity = 0;
                menu.MoveThisWindow(moveToNew);
                menu.Topmost = true;

                // Each matching overlay overwrites this flag, so it reflects the last matching
                // window in the collection.
                bool isRepositionScreenVisible = false;
                if (menu.WindowState == WindowState.Minimized)
                {
                    menu.WindowState = WindowState.Normal;
                }

                WindowCollection wins = System.Windows.Application.Current.Windows;
                if (wins != null)
                {
                    double main_l = 0, main_t = 0, main_h = 0, main_w = 0;

                    main_l = menu.Left;
                    main_t = menu.Top;
                    main_h = menu.Height;
                    main_w = menu.Width;

                    foreach (System.Windows.Window w in wins)
                    {
                        // Windows are matched by exact runtime type name, so a subclass with a
                        // different name is neither aligned nor counted.
                        string windowName = w.GetType().Name;
                        if (windowName.Equals("CustomWindow"))
                        {
                            CustomWindow tempCustomWindow = (CustomWindow)w;
                            tempCustomWindow.Left = main_l;
                            tempCustomWindow.Top = main_t;
                            tempCustomWindow.Height = main_h;
                            tempCustomWindow.Width = main_w;
                            isRepositionScreenVisible = tempCustomWindow.IsVisible;
                        }
                        else if (windowName.Equals("CustomWindowRepositionScreen"))
                        {
                            CustomWindowRepositionScreen tempCustomWindow = (CustomWindowRepositionScreen)w;
                            tempCustomWindow.Left = main_l;
                            tempCustomWindow.Top = main_t;
                            tempCustomWindow.Height = main_h;
                            tempCustomWindow.Width = main_w;
                            isRepositionScreenVisible = tempCustomWindow.IsVisible;
                        }
                    }
                }

                // With an overlay visible, ShowUI is skipped and the menu keeps opacity 0 behind
                // the overlay.
                if (!isRepositionScreenVisible)
                {
                    menu.ShowUI("", 0);
                    menu.Opacity = 1;
                }

                // Topmost is held only while moving and aligning, and Resize(false) then runs
                // whether or not the content was shown.
                menu.Topmost = false;
                menu.Resize(false);

            }, System.Windows.Threading.DispatcherPriority.Normal);

        }
    }
}
