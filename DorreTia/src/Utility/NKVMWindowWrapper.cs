/*
 * Adapts a WPF Window to IWindowWrapper so that placement code can move it without depending on
 * the Window type. The position and size properties read and write the window directly, and
 * SetWindowPosition keeps the window inside the working area of the monitor it is on.
 */
using System;
using System.Windows;
using System.Windows.Media;
using static DorreTia.Utility.IWindowWrapper;

namespace DorreTia.Utility
{
    public class NKVMWindowWrapper : IWindowWrapper
    {
        private Window _window;

        public NKVMWindowWrapper(Window window)
        {
            _window = window ?? throw new ArgumentNullException(nameof(window));
        }

        public double Left
        {
            get => _window.Left;
            set => _window.Left = value;
        }

        public double Top
        {
            get => _window.Top;
            set => _window.Top = value;
        }

        public double Width
        {
            get => _window.Width;
            set => _window.Width = value;
        }

        public double Height
        {
            get => _window.Height;
            set => _window.Height = value;
        }

        /// <summary>
        /// Clamps the requested top-left corner to the working area of the monitor showing the
        /// window. Example: a working area of 0 to 3840 px at DpiScaleX 1.5 spans 0 to 2560 DIPs;
        /// with Width 800 the largest x is 1760, so x 2000 becomes 1760 and x -50 becomes 0.
        /// </summary>
        public void SetWindowPosition(int x, int y)
        {
            if (_window == null) throw new ArgumentNullException(nameof(_window));

            var screen = System.Windows.Forms.Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(_window).Handle);
            // WorkingArea is in physical pixels; window coordinates are device-independent units.
            var dpi = VisualTreeHelper.GetDpi(_window);
            x = (int)Math.Max(screen.WorkingArea.Left / dpi.DpiScaleX, Math.Min(x, screen.WorkingArea.Right / dpi.DpiScaleX - (int)_window.Width));
            y = (int)Math.Max(screen.WorkingArea.Top / dpi.DpiScaleY, Math.Min(y, screen.WorkingArea.Bottom / dpi.DpiScaleY - (int)_window.Height));

            _window.Left = x;
            _window.Top = y;
        }

        /// <summary>
        /// Fractional DIP coordinates are truncated toward zero.
        /// </summary>
        public (int x, int y) GetWindowPosition()
        {
            if (_window == null) throw new ArgumentNullException(nameof(_window));
            return ((int)_window.Left, (int)_window.Top);
        }

        public Visual GetVisual()
        {
            return _window;
        }
    }
}
