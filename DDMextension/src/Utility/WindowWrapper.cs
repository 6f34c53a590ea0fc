/*
 * Exposes a native window handle, given directly or taken from a WPF Window, as a WinForms
 * IWin32Window.
 */
using System;
using DorreTia.Utility;
using System.Windows.Interop;
using System.Windows.Forms;
using System.Windows;

namespace DDMextension.Utility
{
    public class WindowWrapper : System.Windows.Forms.IWin32Window
    {
        private IntPtr _hwnd;

        public WindowWrapper(IntPtr handle)
        {
            _hwnd = handle;
        }

        public WindowWrapper(Window window)
        {
            // WindowInteropHelper.Handle is IntPtr.Zero until the window's native handle exists.
            _hwnd = new WindowInteropHelper(window).Handle;
        }

        public IntPtr Handle { get => _hwnd; }
    }
}
