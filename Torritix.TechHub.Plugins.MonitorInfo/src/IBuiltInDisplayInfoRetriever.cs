namespace Torritix.TechHub.Plugins;

/// <summary>
/// Represents a retriever which can get device info and data to update built-in display.
/// </summary>
public interface IBuiltInDisplayInfoRetriever
{
    /// <summary>
    /// Gets built-in display MMID, device info, device data, firmware version, ...
    /// </summary>
    /// <returns>built-in display information with display data.</returns>
    List<BuiltInDisplayInfoEx> GetBuiltInDisplayInfo();
}
