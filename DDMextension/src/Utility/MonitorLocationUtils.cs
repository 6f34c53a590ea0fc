/*
 * Maps WPF windows and the cursor to physical screens, and reports each screen's working-area
 * size, top-left origin, list index and DPI scale factor. For a window, its coordinates are turned
 * into device pixels through the presentation source's TransformToDevice matrix, and the screen
 * with the largest overlap is chosen. For the cursor, the first screen whose bounds contain the
 * point is chosen. Indexes returned here are positions in the list from the screen provider, and
 * GetMonitorDpi and GetScreenWorkingArea index that same list, so the provider must keep its order
 * between calls. Raw DPI values become scale factors through one lookup table.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using DorreTia;
using DorreTia.Utility;
using Point = System.Windows.Point;

namespace DDMextension.Utility
{
    public class MonitorLocationUtils : IMonitorLocationUtils
    {
        public static MonitorLocationUtils instance;
        /// <summary>
        /// Created on the first call with a PresentationSourceService, the default screen provider
        /// and the default DPI table; later calls return that same object.
        /// </summary>
        public static MonitorLocationUtils GetInstance()
        {
            if (instance == null)
            {
                instance = new MonitorLocationUtils(new PresentationSourceService());
            }
            return instance;
        }
        private readonly IPresentationSourceService _presentationSourceService;
        /// <summary>
        /// Maps raw horizontal DPI to a scale factor; each default entry is the DPI divided by 96,
        /// e.g. 144 → 1.50.
        /// </summary>
        private readonly Dictionary<int, float> _dpiMapping;
        /// <summary>
        /// Called again on every query, so screens added or removed between calls are picked up.
        /// </summary>
        private readonly Func<IEnumerable<IScreenWrapper>> _getScreens;

        /// <summary>
        /// The screen provider and the DPI table can be injected and default when null; a null
        /// presentation source service throws at once.
        /// </summary>
        public MonitorLocationUtils(IPresentationSourceService presentationSourceService, Func<IEnumerable<IScreenWrapper>>? getScreens = null, Dictionary<int, float>? dpiMapping = null)
        {
            _presentationSourceService = presentationSourceService ?? throw new ArgumentNullException(nameof(presentationSourceService));
            _getScreens = getScreens ?? (() => ScreenWrapper.GetAllScreens());
            _dpiMapping = dpiMapping ?? new Dictionary<int, float>
            {
                { 96, 1.00f },
                { 120, 1.25f },
                { 144, 1.50f },
                { 168, 1.75f },
                { 192, 2.00f },
                { 216, 2.25f },
                { 240, 2.50f },
                { 288, 3.00f },
                { 336, 3.50f }
            };
        }
        /// <summary>
        /// Returns the native GetCursorPos result as a WPF Point; CurrentMonitorWorkingArea
        /// compares it with screen bounds.
        /// </summary>
        public Point GetMousePosition()
        {
            NativeStructures.Win32Point w32Mouse = new NativeStructures.Win32Point();
            NativeMethods.GetCursorPos(ref w32Mouse);

            var MouseWorkingXY = System.Windows.Forms.Cursor.Position;

            return new Point(w32Mouse.X, w32Mouse.Y);
        }
        /// <summary>
        /// Converts the window's position and size from WPF units to device pixels: M11 scales X
        /// and width, M22 scales Y and height, and the int casts truncate. With Left 100, Width 800
        /// and M11 1.5, the rectangle starts at X 150 and is 1200 wide. Without a composition
        /// target the values pass through unscaled.
        /// </summary>
        public Rectangle GetWindowRect(IWindowWrapper win)
        {
            Rectangle tmprec;
            var presentationSource = _presentationSourceService.GetPresentationSource(win.GetVisual());
            if (presentationSource?.CompositionTarget != null)
            {
                var matrix = presentationSource.CompositionTarget.TransformToDevice;
                tmprec = new Rectangle((int)(win.Left * matrix.M11), (int)(win.Top * matrix.M22), (int)(win.Width * matrix.M11), (int)(win.Height * matrix.M22));
            }
            else
            {
                tmprec = new Rectangle((int)(win.Left), (int)(win.Top), (int)(win.Width), (int)(win.Height));
            }
            return tmprec;
        }
        /// <summary>
        /// Returns the chosen screen's working-area width and height and fills the ref outputs.
        /// monitorIdx and dpi are reset to -1 and 1.0 first, so a throw inside the try leaves those
        /// values. Monitor_boundary is not reset and keeps the caller's value until the screen's
        /// top-left corner is written.
        /// </summary>
        public Point NewMonitorWorkingAreaDPI(IWindowWrapper win, ref int monitorIdx, ref float dpi, ref Point Monitor_boundary)
        {
            monitorIdx = -1;
            dpi = 1.0f;
            Point result = new Point();
            string MoniotrDeviceName = "";
            var presentationSource = _presentationSourceService.GetPresentationSource(win.GetVisual());
            if (presentationSource?.CompositionTarget != null)
            {
                var matrix = presentationSource.CompositionTarget.TransformToDevice;
                // Same device-pixel rectangle as GetWindowRect builds.
                Rectangle tmprec = new Rectangle((int)(win.Left * matrix.M11), (int)(win.Top * matrix.M22), (int)(win.Width * matrix.M11), (int)(win.Height * matrix.M22));

                var screens = _getScreens().ToList();
                // If the window overlaps no screen this is null, so the first member access throws
                // and the catch logs it, leaving the reset outputs and a zero Point.
                var targetScreen = getbestScreen(tmprec, screens);
                try
                {
                    result.X = targetScreen.WorkingArea.Width;
                    result.Y = targetScreen.WorkingArea.Height;
                    MoniotrDeviceName = targetScreen.DeviceName;
                    uint dpix, dpiy;
                    targetScreen.GetDpi(out dpix, out dpiy);
                    // A DPI missing from the table falls back to 1.0, so the boundary and index
                    // assignments that follow still run.
                    dpi = _dpiMapping.ContainsKey((int)dpix) ? _dpiMapping[(int)dpix] : 1.0f;
                    Monitor_boundary.X = targetScreen.Bounds.Left;
                    Monitor_boundary.Y = targetScreen.Bounds.Top;
                    // The index is the screen's position in this call's list.
                    monitorIdx = screens.IndexOf(targetScreen);
                    Logger.LogLine(LogLevel.CALIBRATION, "tmprec:" + tmprec);
                    Logger.LogLine(LogLevel.CALIBRATION, "Choice Monitor:" + MoniotrDeviceName + " index:" + monitorIdx);
                }
                catch (Exception ex)
                {
                    Logger.LogLine(LogLevel.ERROR, "CurrentMonitorInfo error: " + ex.Message);
                }
            }
            // Single Monitor
            else
            {
                // Without a composition target, the first listed screen is used and its index is
                // reported as 0.
                var screens = _getScreens().ToList();
                var targetScreen = screens[0];
                try
                {
                    result.X = targetScreen.WorkingArea.Width;
                    result.Y = targetScreen.WorkingArea.Height;
                    MoniotrDeviceName = targetScreen.DeviceName;
                    uint dpix, dpiy;
                    targetScreen.GetDpi(out dpix, out dpiy);
                    dpi = _dpiMapping.ContainsKey((int)dpix) ? _dpiMapping[(int)dpix] : 1.0f;
                    Monitor_boundary.X = targetScreen.Bounds.Left;
                    Monitor_boundary.Y = targetScreen.Bounds.Top;
                    monitorIdx = 0;
                }
                catch (Exception ex)
                {
                    Logger.LogLine(LogLevel.ERROR, "CurrentMonitorInfo error: " + ex.Message);
                }
            }

            return result;
        }
        /// <summary>
        /// Picks the screen sharing the largest area with the rectangle. Example: a rectangle at X
        /// 1800, 400 wide and 300 high, overlaps a screen spanning X 0–1920 by 120×300 = 36000 and
        /// the next screen from X 1920 by 280×300 = 84000, so the second screen wins. On equal
        /// areas the earlier screen stays, because only a strictly larger area replaces it; with no
        /// overlap, null is returned.
        /// </summary>
        private IScreenWrapper getbestScreen(Rectangle tmprec, IEnumerable<IScreenWrapper> screens)
        {
            IScreenWrapper targetScreen = null;
            int maxIntersectionArea = 0;
            foreach (var screen in screens)
            {
                var intersection = Rectangle.Intersect(tmprec, screen.Bounds);
                int area = intersection.Width * intersection.Height;
                if (area > maxIntersectionArea)
                {
                    maxIntersectionArea = area;
                    targetScreen = screen;
                }
            }
            return targetScreen;
        }
        /// <summary>
        /// Finds the screen under the cursor and returns its working-area size, setting monitorIdx
        /// to that screen's list position; if no screen contains the point, a zero Point and -1
        /// come back.
        /// </summary>
        public Point CurrentMonitorWorkingArea(ref int monitorIdx)
        {
            monitorIdx = -1;
            var MouseXY = GetMousePosition();
            Point result = new Point();
            var screens = _getScreens().ToList();
            // Right and Bottom lie one past the last pixel, yet these checks include them, so a
            // point on a shared edge, such as X 1920 between screens starting at 0 and 1920,
            // matches both and the earlier listed screen wins.
            var targetScreen = screens.FirstOrDefault(screen =>
                MouseXY.X >= screen.Bounds.Left && MouseXY.X <= screen.Bounds.Right &&
                MouseXY.Y >= screen.Bounds.Top && MouseXY.Y <= screen.Bounds.Bottom);
            if (targetScreen != null)
            {
                result.X = targetScreen.WorkingArea.Width;
                result.Y = targetScreen.WorkingArea.Height;
                monitorIdx = screens.IndexOf(targetScreen);
            }
            return result;
        }
        /// <summary>
        /// Returns the scale factor for the screen at a list position, or 1.0 when the index is out
        /// of range or the lookup throws.
        /// </summary>
        public float GetMonitorDpi(int monitorIndex)
        {
            float dpi = 1.0f;
            try
            {
                var screens = _getScreens().ToList();
                if (monitorIndex >= 0 && monitorIndex < screens.Count)
                {
                    var targetScreen = screens[monitorIndex];
                    targetScreen.GetDpi(out uint dpix, out uint dpiy);
                    dpi = _dpiMapping.ContainsKey((int)dpix) ? _dpiMapping[(int)dpix] : 1.0f;
                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.ERROR, "GetMonitorDpi error: " + ex.Message);
            }
            return dpi;
        }
        /// <summary>
        /// Only dpi reaches the caller; the working-area size is computed for the log line. An
        /// out-of-range index leaves dpi at 1.0 and logs an error.
        /// </summary>
        public void GetScreenWorkingArea(int monitorIdx, ref float dpi)
        {
            dpi = 1.0f;
            Point result = new Point();
            var screens = _getScreens().ToList();
            if (monitorIdx >= 0 && monitorIdx < screens.Count)
            {
                var targetScreen = screens[monitorIdx];
                result.X = targetScreen.WorkingArea.Width;
                result.Y = targetScreen.WorkingArea.Height;
                targetScreen.GetDpi(out uint dpix, out uint dpiy);
                dpi = _dpiMapping.ContainsKey((int)dpix) ? _dpiMapping[(int)dpix] : 1.0f;
                Logger.LogLine(LogLevel.CALIBRATION, $"Monitor Index: {monitorIdx}, DPI: {dpi}, Working Area: {result}");
            }
            else
            {
                Logger.LogLine(LogLevel.ERROR, "Invalid monitor index provided.");
            }
        }
    }
}
