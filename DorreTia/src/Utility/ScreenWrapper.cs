/*
 * Adapts a WinForms Screen to IScreenWrapper so that callers read bounds, working area, device
 * name, the primary flag and effective DPI through an interface. The static factories wrap every
 * screen, the primary screen, or the screen matching a rectangle, and each call builds new
 * wrappers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DorreTia.Utility {
    public class ScreenWrapper: IScreenWrapper {
        private readonly Screen _screen;

        public ScreenWrapper(Screen screen) {
            // Null is rejected here so that every property can dereference _screen without
            // checking it.
            _screen = screen ?? throw new ArgumentNullException(nameof(screen));
        }

        public int Width => _screen.Bounds.Width;

        public int Height => _screen.Bounds.Height;

        public int Left => _screen.Bounds.Left;

        public int Top => _screen.Bounds.Top;

        public Rectangle Bounds => _screen.Bounds;

        public Rectangle WorkingArea => _screen.WorkingArea;

        public string DeviceName => _screen.DeviceName;

        public bool Primary => _screen.Primary;

        public void GetDpi(out uint dpiX, out uint dpiY) {
            _screen.GetDpi(DpiType.Effective, out dpiX, out dpiY);
        }

        public static IEnumerable<IScreenWrapper> GetAllScreens() {
            // Select is lazy, so new wrappers are created each time the result is enumerated.
            return Screen.AllScreens.Select(screen => new ScreenWrapper(screen));
        }

        public static IScreenWrapper GetPrimaryScreen() {
            return new ScreenWrapper(Screen.PrimaryScreen);
        }

        public static IScreenWrapper FromRectangle(Rectangle rect) {
            return new ScreenWrapper(Screen.FromRectangle(rect));
        }
    }
}
