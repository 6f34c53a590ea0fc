using System.Drawing;
using System.Linq;
using DDMextension.Utility;
using Point = System.Windows.Point;

namespace DorreTia.Utility
{
    /// <summary>
    /// Where the UI (071) places its windows: the primary screen's working area, the working area
    /// of the screen under the cursor, and a window's top-left corner on them.
    /// </summary>
    public static partial class CalMouseLocation
    {
        private static float ScaleOf(IScreenWrapper screen)
        {
            screen.GetDpi(out uint dpiX, out _);
            return DPImapping.TryGetValue((int)dpiX, out float scale) ? scale : 1.0f;
        }

        private static IScreenWrapper PrimaryOf(List<IScreenWrapper> screens) => screens.FirstOrDefault(s => s.Primary) ?? screens.FirstOrDefault();

        private static IScreenWrapper ScreenUnderCursor(out int index, out Point mouse)
        {
            var screens = ScreenWrapper.GetAllScreens().ToList();
            mouse = MonitorLocationUtils.GetInstance().GetMousePosition();
            var point = mouse;
            var screen = screens.FirstOrDefault(s => s.Bounds.Contains((int)point.X, (int)point.Y))
                ?? PrimaryOf(screens);
            index = screen == null ? -1 : screens.IndexOf(screen);
            return screen;
        }

        /// <summary>
        /// The primary screen's working-area size, with its index and scale.
        /// </summary>
        public static Point PrimaryScreenWorkingArea(ref int targetIdx, ref float scaleDpi)
        {
            var screens = ScreenWrapper.GetAllScreens().ToList();
            var primary = PrimaryOf(screens);
            targetIdx = primary == null ? -1 : screens.IndexOf(primary);
            if (primary == null)
                return new Point(0, 0);
            scaleDpi = ScaleOf(primary);
            return new Point(primary.WorkingArea.Width, primary.WorkingArea.Height);
        }

        /// <summary>
        /// The working-area size of the screen under the cursor, with its index, scale and
        /// top-left corner.
        /// </summary>
        public static Point CurrentMonitorWorkingAreaDPI(ref int targetIdx, ref float scaleDpi, ref Point monitorXY)
        {
            var screen = ScreenUnderCursor(out targetIdx, out _);
            if (screen == null)
                return new Point(0, 0);
            scaleDpi = ScaleOf(screen);
            monitorXY = new Point(screen.WorkingArea.Left, screen.WorkingArea.Top);
            return new Point(screen.WorkingArea.Width, screen.WorkingArea.Height);
        }

        /// <summary>
        /// The top-left corner, in device pixels, of a window of the given size (in units of the
        /// scale) at the cursor, kept inside the working area of the cursor's screen.
        /// </summary>
        public static Point CurrentMonitorInfoDPI(int width, int height, float scaleDpi)
        {
            var screen = ScreenUnderCursor(out _, out var mouse);
            if (screen == null)
                return new Point(0, 0);
            Rectangle area = screen.WorkingArea;
            double w = width * scaleDpi, h = height * scaleDpi;
            double x = Math.Max(area.Left, Math.Min(mouse.X, area.Right - w));
            double y = Math.Max(area.Top, Math.Min(mouse.Y, area.Bottom - h));
            return new Point(x, y);
        }

        /// <summary>
        /// The same corner as CurrentMonitorInfoDPI in the scaled units of WPF's Left and Top.
        /// </summary>
        public static Point CurrentMonitorInfoDPI1(int width, int height, float scaleDpi)
        {
            Point p = CurrentMonitorInfoDPI(width, height, scaleDpi);
            return scaleDpi > 0 ? new Point(p.X / scaleDpi, p.Y / scaleDpi) : p;
        }

        /// <summary>
        /// The top-left corner of a window of the given size in the primary screen's corner next
        /// to the taskbar (the notification area's corner).
        /// </summary>
        public static Point checkTaskBarPosition(int width, int height)
        {
            var screens = ScreenWrapper.GetAllScreens().ToList();
            var primary = PrimaryOf(screens);
            if (primary == null)
                return new Point(0, 0);
            Rectangle area = primary.WorkingArea, bounds = primary.Bounds;
            double x = area.Right - width, y = area.Bottom - height;
            if (area.Top > bounds.Top)
                y = area.Top;
            if (area.Left > bounds.Left)
                x = area.Left;
            return new Point(x, y);
        }
    }
}
