namespace Torritix.TechHub.Plugins;

/// <summary>
/// Represents a monitor's screen resolution and display frequency.
/// </summary>
public class ScreenResolution
{
    /// <summary>
    /// Gets or sets the logical pel (aka pixel) depth of the monitor.
    /// </summary>
    public uint BitsPerPel { get; set; }

    /// <summary>
    /// Gets or sets the number of pixel columns of the monitor.
    /// </summary>
    public uint HorizontalResolution { get; set; }

    /// <summary>
    /// Gets or sets the number of pixel rows of the monitor.
    /// </summary>
    public uint VerticalResolution { get; set; }

    /// <summary>
    /// Gets or sets the current display frequency, in Hertz (Hz).
    /// </summary>
    public uint DisplayFrequency { get; set; }
}
