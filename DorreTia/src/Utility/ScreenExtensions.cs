/*
 * Adds a GetDpi extension to WinForms Screen that reads a monitor's DPI through native calls. It
 * finds the monitor handle from a point just inside the screen, then asks Shcore for that
 * monitor's DPI of the requested type.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DorreTia.Utility {
    public static class ScreenExtensions {
        /// <summary>
        /// The DefaultDllImportSearchPaths attribute limits where the runtime looks for User32.dll
        /// to the System32 folder; the same applies to Shcore.dll below.
        /// </summary>
        [DllImport("User32.dll")]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        private static extern nint MonitorFromPoint([In] System.Drawing.Point pt, [In] uint dwFlags);

        [DllImport("Shcore.dll")]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        private static extern nint GetDpiForMonitor([In] nint hmonitor, [In] DpiType dpiType, out uint dpiX, out uint dpiY);

        public static void GetDpi(this Screen screen, DpiType dpiType, out uint dpiX, out uint dpiY) {
            // The point is one pixel inside the top-left corner. Flag 2 makes MonitorFromPoint
            // return the nearest monitor if the point is on none.
            var pnt = new Point(screen.Bounds.Left + 1, screen.Bounds.Top + 1);
            var mon = MonitorFromPoint(pnt, 2/*MONITOR_DEFAULTTONEAREST*/);
            // The result of GetDpiForMonitor is discarded, so dpiX and dpiY are whatever the call
            // wrote to them.
            GetDpiForMonitor(mon, dpiType, out dpiX, out dpiY);
        }
    }
}
