using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using System.Runtime.InteropServices;

namespace Torritix.TechHub.Common.Utilities.Helpers;
internal class ModernStandbyStateHelperImplement : IModernStandbyStateHelper
{
    public bool GetCurrentModernStandbySupportStatus(IDtpLog? log)
    {
        // A zero-length buffer asks only for the table size, which sizes the buffer for the second
        // call.
        uint acpiFadtLen = AcpiWin32API.GetSystemFirmwareTable(0x41435049u,
            0x50434146u,
            IntPtr.Zero,
            0);

        IntPtr fadtPtr = IntPtr.Zero;
        try
        {
            // If the size query returned 0, this allocates nothing useful and the read comparison
            // below decides the result.
            fadtPtr = Marshal.AllocHGlobal((int)acpiFadtLen);
            uint acpiFadtLenRead = AcpiWin32API.GetSystemFirmwareTable(0x41435049u,
            0x50434146u,
                fadtPtr,
                acpiFadtLen);
            // Any length mismatch, including a table that changed size between the two calls,
            // counts as unsupported rather than reading a partial table.
            if (acpiFadtLenRead != acpiFadtLen)
            {
                log?.Error("GetCurrentModernStandbySupportStatus - Size is not as expected").Debug($"Expected: {acpiFadtLen}, actual: {acpiFadtLenRead}");
                return false;
            }

            var fadt = (AcpiTableFADT)Marshal.PtrToStructure(fadtPtr, typeof(AcpiTableFADT))!;
            // Only this bit of the firmware table's flags field decides support.
            return (fadt.Flags & 0x00200000u) != 0;
        }
        catch (Exception ex)
        {
            log?.Error("GetCurrentModernStandbySupportStatus - Error when get system firmware table").Debug(ex);
            return false;
        }
        finally
        {
            // Runs on every path; freeing IntPtr.Zero is a no-op if allocation never happened.
            Marshal.FreeHGlobal(fadtPtr);
        }
    }
}
/// <summary>
/// Class to check if the system supports Modern Standby or not.
/// </summary>
public class ModernStandbyStateHelper
{
    /// <summary>
    /// Static and shared, so every caller uses this single implementation.
    /// </summary>
    private static IModernStandbyStateHelper _implement = new ModernStandbyStateHelperImplement();

    /// <summary>
    /// Check if the system supports Modern Standby
    /// </summary>
    /// <returns>
    /// <br>true: system supports Modern Standby</br>
    /// <br>false: system doesn't support Modern Standby or error happens</br>
    /// </returns>
    public static bool GetCurrentModernStandbySupportStatus(IDtpLog? log = null)
        => _implement.GetCurrentModernStandbySupportStatus(log);
}
