namespace Torritix.TechHub.Plugins;

/// <summary>
/// VCP constants defined in the MCCS Virtual Control Panel Codes.
/// </summary>
public enum VcpCode : byte
{
    /// <summary>
    /// Scalar IC ID - Identifies the display controller.
    /// </summary>
    ScalarIcId = 0xC8,

    /// <summary>
    /// Firmware Version - Used to get the firmware version in the format XX.XX.
    /// </summary>
    FirmwareVersion = 0xC9,

    /// <summary>
    /// OEM ID Code - Used to get the PnP OEM ID number encoded in the same way as in the EDID.
    /// </summary>
    OemId = 0xFD,
}
