namespace Torritix.TechHub.Peripheral.Common;

/// <summary>
/// Assigned Action DataTransfer object class
/// </summary>
public class AssignedActionDTO
{
    /// <summary>
    /// Action id
    /// </summary>
    public int PkId { get; set; }
    /// <summary>
    /// Action udid
    /// </summary>
    public string ActionId { get; set; } = string.Empty;

    /// <summary>
    /// Command
    /// </summary>
    public string Command { get; set; } = string.Empty;
}
