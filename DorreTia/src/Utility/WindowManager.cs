/*
 * Computes where application windows go on a chosen monitor, and every method falls back to the
 * first screen when given an unknown monitor index. SetWindowPositionOnMonitor clamps through the
 * injected screen service, so SetScreenService must be called first. The two static helpers read
 * Screen.AllScreens directly, scale the app size by DPI, and return the position and size instead
 * of applying them.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

namespace DorreTia.Utility
{
    public class WindowManager : IWindowManager
    {
        private IScreenService _screenService;

        public void SetScreenService(IScreenService screenService)
        {
            _screenService = screenService ?? throw new ArgumentNullException(nameof(screenService));
        }

        public void SetWindowPositionOnMonitor(IWindowWrapper window, int monitorIndex, int x, int y)
        {
            if (window == null) throw new ArgumentNullException(nameof(window));

            // 获取指定显示器的屏幕信息
            var screens = _screenService.GetAllScreens().ToArray();
            if (monitorIndex < 0 || monitorIndex >= screens.Length)
            {
                // 显示器索引无效，使用默认显示器
                monitorIndex = 0;
            }

            // Each coordinate is clamped so the window fits on the screen; a window larger than
            // the screen is pinned to the left or top edge, because Math.Max is applied last.
            var screen = screens[monitorIndex];

            // 确保窗口位置在屏幕边界内
            x = Math.Max(screen.Left, Math.Min(x, screen.Left + screen.Width - (int)window.Width));
            y = Math.Max(screen.Top, Math.Min(y, screen.Top + screen.Height - (int)window.Height));

            // 设置窗口位置
            window.SetWindowPosition(x, y);
        }

        /// <summary>
        /// x and y are offsets inside the working area, and only the right and bottom edges are
        /// clamped. Example: for a working area of 1920 to 3840 with x 100, appw 800 and dpi 1.25,
        /// appw becomes 1000 and x = min(2020, 2840) = 2020.
        /// </summary>
        public static (int x, int y, int appw, int apph) getMonitorchanged(int monitornum, int x, int y, int appw, int apph, float dpi)
        {
            if (monitornum < 0 || monitornum >= Screen.AllScreens.Length)
            {
                monitornum = 0;
            }

            Screen screen = Screen.AllScreens[monitornum];
            appw = (int)(appw * dpi);
            apph = (int)(apph * dpi);

            x = Math.Min(screen.WorkingArea.Left + x, screen.WorkingArea.Right - appw);
            y = Math.Min(screen.WorkingArea.Top + y, screen.WorkingArea.Bottom - apph);

            return (x, y, appw, apph);
        }

        public static (int x, int y, int appw, int apph) getMonitorchanged_v2(Point Monitor_WH, int monitornum, int x, int y, int appW, int appH, float scaleDPI)
        {
            float scaleRatio = 1.0f;
            float dpi = scaleDPI;
            // When the monitor size divided by the DPI scale is smaller than the app in either
            // direction, the app shrinks by the smaller of the two ratios. Example: 1920x1080 at
            // 1.5 is 1280x720; a 1400x800 app gives ratios 0.91 and 0.9, so the ratio is 0.9 and
            // the real size is 1890x1080.
            if (Monitor_WH.X != 0 &&
                Monitor_WH.Y != 0 &&
                (Monitor_WH.X / dpi < appW || Monitor_WH.Y / dpi < appH))
            {
                float scaleRatioH = (float)Monitor_WH.X / dpi / appW;
                float scaleRatioW = (float)Monitor_WH.Y / dpi / appH;
                scaleRatio = Math.Min(scaleRatioH, scaleRatioW);
            }

            int realAppW = Convert.ToInt32(appW * scaleRatio * scaleDPI);
            int realAppH = Convert.ToInt32(appH * scaleRatio * scaleDPI);

            if (monitornum < 0 || monitornum >= Screen.AllScreens.Length)
            {
                monitornum = 0;
            }

            Screen screen = Screen.AllScreens[monitornum];
            x = Math.Min(screen.WorkingArea.Left + x, screen.WorkingArea.Right - realAppW);
            y = Math.Min(screen.WorkingArea.Top + y, screen.WorkingArea.Bottom - realAppH);

            return (x, y, realAppW, realAppH);
        }
    }
}
