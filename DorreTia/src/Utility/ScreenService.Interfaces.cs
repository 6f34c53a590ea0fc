/*
 * Declares abstractions over display screens: a service that lists screens as wrappers and reports
 * resolutions, and a wrapper that exposes one screen's geometry, DPI and identity.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;

namespace DorreTia.Utility
{
    public interface IScreenService
    {
        IEnumerable<IScreenWrapper> GetAllScreens();
        Screen PrimaryScreen { get; }
        int ScreenCount { get; }
        /// <summary>
        /// Both System.Drawing and System.Windows are imported and each declares a Size, so an
        /// unqualified Size would be ambiguous.
        /// </summary>
        System.Windows.Size GetScreenResolution(IScreenWrapper screen);
        System.Windows.Size PrimaryScreenResolution { get; }
    }

    public interface IScreenWrapper
    {
        int Width { get; }
        int Height { get; }
        int Left { get; }
        int Top { get; }
        Rectangle WorkingArea { get; }
        Rectangle Bounds { get; }
        void GetDpi(out uint dpiX, out uint dpiY);
        string DeviceName { get; }
        bool Primary { get; }
    }
}
