/*
 * Holds a snapshot of one screen: its device name, top-left position and size, either taken from a
 * Screen or given directly by the caller.
 */
using System.Drawing;
using System.Windows.Forms;
namespace DdmCommon;

/// <summary>
/// To save mointor position information.
/// </summary>
public class ScreenInfo
{
    public string DeviceName { get; set; }
    public Point Position { get; set; }
    public Size Resolution { get; set; }
    public Rectangle WorkingArea { get; }
    public Rectangle Bounds { get; }

    public ScreenInfo()
    {
    }

    public ScreenInfo(string deviceName, Point position, Size resolution)
    {
        DeviceName = deviceName;
        Position = position;
        Resolution = resolution;
    }

    /// <summary>
    /// Only this constructor sets WorkingArea and Bounds. The other two leave them as empty
    /// rectangles, because both properties are get-only.
    /// </summary>
    public ScreenInfo(Screen screen)
    {
        DeviceName = screen.DeviceName;
        Position = screen.Bounds.Location;
        Resolution = screen.Bounds.Size;
        WorkingArea = screen.WorkingArea;
        Bounds = screen.Bounds;
    }
}
