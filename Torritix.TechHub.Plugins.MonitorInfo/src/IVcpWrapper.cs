using PInvoke;

namespace Torritix.TechHub.Plugins;

/// <summary>
/// VcpWrapper wraps Virtual Control Panel(VCP) related API.
/// </summary>
public interface IVcpWrapper
{
    /// <summary>
    /// Gets the current and maximum values of a Virtual Control Panel (VCP) feature.
    /// </summary>
    /// <param name="monitorHandle">The handle of the physical monitor.</param>
    /// <param name="vcpCode">The VCP code that represents a VCP feature.</param>
    /// <param name="vcpCodeType"><code>IntPtr.Zero</code> for <code>out uint currentValue</code>，otherwise <code>out _MC_VCP_CODE_TYPE vcpCodeType</code>.</param>
    /// <param name="currentValue">The current value of the VCP feature.</param>
    /// <param name="maxValue">The maximum value of the VCP feature.</param>
    /// <returns>Success status, <code>true</code> if function succeeds, otherwise <code>false</code>.</returns>
    bool GetVCPFeature(nint monitorHandle, byte vcpCode, nint vcpCodeType, out uint currentValue, out uint maxValue);

    /// <summary>
    /// Gets the number of physical monitors that are associated with a high-level monitor.
    /// </summary>
    /// <param name="monitorHandle">The handle of the high-level monitor.</param>
    /// <returns>The number of physical monitors associated with the specified high-level monitor.</returns>
    int GetNumberOfPhysicalMonitors(nint monitorHandle);

    /// <summary>
    /// Gets an array of physical monitors associated with a high-level monitor.
    /// </summary>
    /// <param name="monitorHandle">The handle of a high-level monitor.</param>
    /// <param name="monitorCount">The size of the physicalMonitorArray.</param>
    /// <returns>A list of physical monitor.</returns>
    List<PInvoke.Dxva2.PhysicalMonitor> GetPhysicalMonitors(nint monitorHandle, uint monitorCount);

    /// <summary>
    /// Releases the array of physical monitors associated with a high-level monitor.
    /// </summary>
    /// <param name="physicalMonitors">The Physical Monitors information and handle.</param>
    /// <returns>Success status, <code>true</code> if function succeeds, otherwise <code>false</code>.</returns>
    bool ReleasePhysicalMonitors(List<PInvoke.Dxva2.PhysicalMonitor> physicalMonitors);

    /// <summary>
    /// Enumerates the display monitors of the desktop.
    /// </summary>
    /// <param name="deviceContextHandle">The device context, a handle to a monitor.</param>
    /// <param name="clipRect">A visible region of the device context.</param>
    /// <param name="enumDelegate">The callback function.</param>
    /// <param name="paramData">Data of the callback function.</param>
    /// <returns>Success status, <code>true</code> if function succeeds, otherwise <code>false</code>.</returns>
    bool EnumerateDisplayMonitors(nint deviceContextHandle, nint clipRect, PInvoke.User32.MonitorEnumProc enumDelegate, nint paramData);

    /// <summary>
    /// Gets information about a display monitor.
    /// </summary>
    /// <param name="monitorHandle">The handle of the display monitor of interest.</param>
    /// <returns>The information about a display monitor.</returns>
    PInvoke.User32.Monitor GetMonitorInformation(nint monitorHandle);

    /// <summary>
    /// Enumerates the display devices that are associated with a display adapter.
    /// </summary>
    /// <param name="deviceName">Null-terminated string that specifies the display adapter whose display devices are of interest.</param>
    /// <param name="modeNum">Specifies the graphics mode index.</param>
    /// <param name="displayDevice">A pointer to a DISPLAY_DEVICE structure that receives information about the display device.</param>
    /// <param name="flags">Set of bit flags that control the retrieval of device information.</param>
    /// <returns>The information about a display monitor.</returns>
    bool EnumerateDisplayDevices(string deviceName, uint modeNum, ref PInvoke.User32.DisplayDevice displayDevice, uint flags);
}
