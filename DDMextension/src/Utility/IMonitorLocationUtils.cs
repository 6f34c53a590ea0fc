/*
 * Declares monitor geometry queries for the mouse position, per-monitor working areas and DPI, and
 * window rectangles, several of which also hand back values such as the monitor index and DPI
 * through ref parameters.
 */
using DorreTia.Utility;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using DdmCommon;
using Point = System.Windows.Point;

namespace DDMextension.Utility
{
    public interface IMonitorLocationUtils
    {
        Point GetMousePosition();

        //for mouse in other monitor with different DPI
        Point NewMonitorWorkingAreaDPI(IWindowWrapper win, ref int monitorIdx, ref float dpi, ref Point Monitor_boundary);

        Point CurrentMonitorWorkingArea(ref int monitorIdx);

        float GetMonitorDpi(int monitorIndex);

        void GetScreenWorkingArea(int monitorIdx, ref float dpi);

        Rectangle GetWindowRect(IWindowWrapper win);
    }
}
