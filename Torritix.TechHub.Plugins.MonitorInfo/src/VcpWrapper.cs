using System.Runtime.InteropServices;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using PInvoke;

namespace Torritix.TechHub.Plugins;

/// <summary>
/// VcpWrapper wraps Virtual Control Panel(VCP) related API.
/// </summary>
/// <param name="log">The log interface.</param>
public class VcpWrapper(IDtpLog log) : IVcpWrapper
{
    private readonly IDtpLog _log = log;

    /// <summary>
    /// Gets the current and maximum values of a Virtual Control Panel (VCP) feature.
    /// </summary>
    /// <param name="monitorHandle">The handle of the physical monitor.</param>
    /// <param name="vcpCode">The VCP code that represents a VCP feature.</param>
    /// <param name="vcpCodeType"><code>IntPtr.Zero</code> for <code>out uint currentValue</code>，otherwise <code>out _MC_VCP_CODE_TYPE vcpCodeType</code>.</param>
    /// <param name="currentValue">The current value of the VCP feature.</param>
    /// <param name="maxValue">The maximum value of the VCP feature.</param>
    /// <returns>Success status, <code>true</code> if function succeeds, otherwise <code>false</code>.</returns>
    public bool GetVCPFeature(nint monitorHandle, byte vcpCode, nint vcpCodeType, out uint currentValue, out uint maxValue)
    {
        // A non-zero vcpCodeType is passed straight through as the pointer that receives the code
        // type, so it must point to writable memory or be zero.
        bool success = PInvoke.Dxva2.GetVCPFeatureAndVCPFeatureReply(monitorHandle, vcpCode, vcpCodeType, out currentValue, out maxValue);

        if (!success)
        {
            // Read the error immediately after the failed call, because any later interop call
            // such as the logging can overwrite the stored last error.
            int errorCode = Marshal.GetLastPInvokeError();
            // A failure is logged and returned, never thrown, so callers must check the result
            // before using currentValue or maxValue.
            _log.Warning($"Fail to get VCP feature in {nameof(this.GetVCPFeature)}, error code={errorCode:X}");
        }

        return success;
    }

    /// <summary>
    /// Gets the number of physical monitors that are associated with a high-level monitor.
    /// </summary>
    /// <param name="monitorHandle">The handle of the high-level monitor.</param>
    /// <returns>The number of physical monitors associated with the specified high-level monitor.</returns>
    public int GetNumberOfPhysicalMonitors(nint monitorHandle)
    {
        if (!PInvoke.Dxva2.GetNumberOfPhysicalMonitorsFromHMONITOR(monitorHandle, out uint numberOfPhysicalMonitors))
        {
            int errorCode = Marshal.GetLastPInvokeError();
            _log.Warning($"Fail to get number of physical monitors in {nameof(this.GetNumberOfPhysicalMonitors)}, error code={errorCode:X}");
            // The value -1 marks failure and keeps it apart from a real count of zero. Callers
            // must test for it before casting to uint, or -1 becomes 4294967295.
            return -1;
        }

        // The cast is only safe while the count fits in an int, which is true for any realistic
        // number of physical monitors.
        return (int)numberOfPhysicalMonitors;
    }

    /// <summary>
    /// Gets an array of physical monitors associated with a high-level monitor.
    /// </summary>
    /// <param name="monitorHandle">The handle of a high-level monitor.</param>
    /// <param name="monitorCount">The size of the physicalMonitorArray.</param>
    /// <returns>A list of physical monitor.</returns>
    public List<PInvoke.Dxva2.PhysicalMonitor> GetPhysicalMonitors(nint monitorHandle, uint monitorCount)
    {
        // With a count of zero the native call would get an empty buffer, so an empty list is
        // returned instead. An empty list means "none" and null means "failed".
        if (monitorCount == 0)
        {
            return [];
        }

        // The array length must equal monitorCount, because the native call writes that many
        // entries into it.
        PInvoke.Dxva2.PhysicalMonitor[] physicalMonitors = new PInvoke.Dxva2.PhysicalMonitor[monitorCount];
        if (!PInvoke.Dxva2.GetPhysicalMonitorsFromHMONITOR(monitorHandle, monitorCount, physicalMonitors))
        {
            int errorCode = Marshal.GetLastPInvokeError();
            _log.Warning($"Fail to get physical monitors in {nameof(this.GetPhysicalMonitors)}, error code={errorCode:X}");
            // Returning null leaves nothing to release. When the call succeeds, the caller owns
            // the handles in the list and must pass them to ReleasePhysicalMonitors exactly once.
            return null;
        }

        return [.. physicalMonitors];
    }

    /// <summary>
    /// Releases the array of physical monitors associated with a high-level monitor.
    /// </summary>
    /// <param name="physicalMonitors">The Physical Monitors information and handle.</param>
    /// <returns>Success status, <code>true</code> if function succeeds, otherwise <code>false</code>.</returns>
    public bool ReleasePhysicalMonitors(List<PInvoke.Dxva2.PhysicalMonitor> physicalMonitors)
    {
        // A null or empty list holds no handles, so it counts as released. This lets callers pass
        // the result of GetPhysicalMonitors through without checking it first.
        if (physicalMonitors == null || physicalMonitors.Count == 0)
        {
            return true;
        }

        PInvoke.Dxva2.PhysicalMonitor[] physicalMonitorsArray = physicalMonitors.ToArray();
        // The count passed is the list's own count, so a list that was trimmed or merged after it
        // was fetched releases exactly the handles it still holds. Unlike the other methods, a
        // failure here is not logged.
        return PInvoke.Dxva2.DestroyPhysicalMonitors((uint)physicalMonitors.Count, physicalMonitorsArray);
    }

    /// <summary>
    /// Enumerates the display monitors of the desktop.
    /// </summary>
    /// <param name="deviceContextHandle">The device context, a handle to a monitor.</param>
    /// <param name="clipRect">A visible region of the device context.</param>
    /// <param name="enumDelegate">The callback function.</param>
    /// <param name="paramData">Data of the callback function.</param>
    /// <returns>Success status, <code>true</code> if function succeeds, otherwise <code>false</code>.</returns>
    public bool EnumerateDisplayMonitors(nint deviceContextHandle, nint clipRect, PInvoke.User32.MonitorEnumProc enumDelegate, nint paramData)
    {
        // The delegate is called back synchronously during this call. The caller must keep it
        // referenced until the call returns, or it can be collected while native code still uses
        // it.
        bool success = PInvoke.User32.EnumDisplayMonitors(deviceContextHandle, clipRect, enumDelegate, paramData);
        if (!success)
        {
            int errorCode = Marshal.GetLastPInvokeError();
            _log.Warning($"Fail to enumerate display monitors in {nameof(this.EnumerateDisplayMonitors)}, error code={errorCode:X}");
        }

        return success;
    }

    /// <summary>
    /// Gets information about a display monitor.
    /// </summary>
    /// <param name="monitorHandle">The handle of the display monitor of interest.</param>
    /// <returns>The information about a display monitor. Return null if function fails.</returns>
    public PInvoke.User32.Monitor GetMonitorInformation(nint monitorHandle)
    {
        PInvoke.User32.Monitor monitorInfo = new PInvoke.User32.Monitor();
        // Each call fills a new structure, so no state is shared between calls.
        if (!PInvoke.User32.GetMonitorInfo(monitorHandle, monitorInfo))
        {
            int errorCode = Marshal.GetLastPInvokeError();
            _log.Warning($"Fail to get monitor information in {nameof(this.GetMonitorInformation)}, error code={errorCode:X}");
            return null;
        }

        return monitorInfo;
    }

    /// <summary>
    /// Enumerates the display devices that are associated with a display adapter.
    /// </summary>
    /// <param name="deviceName">Null-terminated string that specifies the display adapter whose display devices are of interest.</param>
    /// <param name="modeNum">Specifies the graphics mode index.</param>
    /// <param name="displayDevice">A pointer to a DISPLAY_DEVICE structure that receives information about the display device.</param>
    /// <param name="flags">Set of bit flags that control the retrieval of device information.</param>
    /// <returns>The information about a display monitor.</returns>
    public bool EnumerateDisplayDevices(string deviceName, uint modeNum, ref PInvoke.User32.DisplayDevice displayDevice, uint flags)
    {
        // Returning false here also marks the end of enumeration when modeNum passes the last
        // device, so a loop ending this way logs a warning even though nothing went wrong.
        bool success = PInvoke.User32.EnumDisplayDevices(deviceName, modeNum, ref displayDevice, flags);

        if (!success)
        {
            int errorCode = Marshal.GetLastPInvokeError();
            _log.Warning($"Fail to enumerate display devices in {nameof(this.EnumerateDisplayDevices)}, error code={errorCode:X}");
        }

        return success;
    }
}
