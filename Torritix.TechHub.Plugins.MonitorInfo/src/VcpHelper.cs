using Torritix.TechHub.Sdk.Common.Utilities.Logging;

namespace Torritix.TechHub.Plugins;

/// <summary>
/// Reads a monitor's identity over DDC/CI: pairs each display device with its physical monitor handle, and reads the
/// OEM id, display controller and firmware version VCP codes through the <see cref="IVcpWrapper"/>.
/// </summary>
public class VcpHelper(IVcpWrapper vcpWrapper, IDtpLog log)
{
    /// <summary>The handle value that marks "no physical monitor".</summary>
    public static readonly IntPtr InvalidHandleValue = new(-1);

    /// <summary>
    /// The physical monitors of every display monitor, keyed by the device key of the display device they stand for
    /// (the n-th physical monitor of a display monitor is its adapter's n-th monitor device). The caller releases them.
    /// </summary>
    public Dictionary<string, PInvoke.Dxva2.PhysicalMonitor> CreateDeviceIdToPhysicalMonitorDictionary()
    {
        var result = new Dictionary<string, PInvoke.Dxva2.PhysicalMonitor>(StringComparer.OrdinalIgnoreCase);
        var monitorHandles = new List<IntPtr>();
        vcpWrapper.EnumerateDisplayMonitors(IntPtr.Zero, IntPtr.Zero, (handle, _, _, _) =>
        {
            monitorHandles.Add(handle);
            return true;
        }, IntPtr.Zero);

        foreach (var monitorHandle in monitorHandles)
        {
            int count = vcpWrapper.GetNumberOfPhysicalMonitors(monitorHandle);
            if (count <= 0)
            {
                continue;
            }

            var physicalMonitors = vcpWrapper.GetPhysicalMonitors(monitorHandle, (uint)count);
            var deviceName = vcpWrapper.GetMonitorInformation(monitorHandle)?.DeviceName;
            for (int index = 0; index < physicalMonitors.Count; index++)
            {
                var displayDevice = new PInvoke.User32.DisplayDevice { SizeOfStruct = System.Runtime.InteropServices.Marshal.SizeOf<PInvoke.User32.DisplayDevice>() };
                if (deviceName != null && vcpWrapper.EnumerateDisplayDevices(deviceName, (uint)index, ref displayDevice, 0) && !string.IsNullOrEmpty(displayDevice.DeviceKey))
                {
                    result[displayDevice.DeviceKey] = physicalMonitors[index];
                }
                else
                {
                    log.Warning($"No display device for physical monitor {index} of {deviceName}; released.");
                    vcpWrapper.ReleasePhysicalMonitors([physicalMonitors[index]]);
                }
            }
        }

        return result;
    }

    public void ReleaseDeviceIdToPhysicalMonitorDictionary(Dictionary<string, PInvoke.Dxva2.PhysicalMonitor>? deviceIdToPhysicalMonitorDictionary)
    {
        if (deviceIdToPhysicalMonitorDictionary?.Count > 0)
        {
            vcpWrapper.ReleasePhysicalMonitors(deviceIdToPhysicalMonitorDictionary.Values.ToList());
        }
    }

    /// <summary>The supplier's PnP id from the OEM id code; null when the monitor does not answer it.</summary>
    public string? GetSupplier(IntPtr physicalHandle) =>
        vcpWrapper.GetVCPFeature(physicalHandle, (byte)VcpCode.OemId, IntPtr.Zero, out uint value, out _) ? EdidParser.DecodePnpId((ushort)value) : null;

    /// <summary>The display controller code (manufacturer in the low byte, type in the high byte) as hex; null when not answered.</summary>
    public string? GetDisplayController(IntPtr physicalHandle) =>
        vcpWrapper.GetVCPFeature(physicalHandle, (byte)VcpCode.ScalarIcId, IntPtr.Zero, out uint value, out _) ? $"{value & 0xFFFF:X4}" : null;

    /// <summary>The firmware version as XX.XX (version byte, then revision byte); null when not answered.</summary>
    public string? GetFirmwareVersion(IntPtr physicalHandle, string? supplier, string? displayController, string? modelName)
    {
        if (!vcpWrapper.GetVCPFeature(physicalHandle, (byte)VcpCode.FirmwareVersion, IntPtr.Zero, out uint value, out _))
        {
            log.Warning($"No firmware version from monitor {modelName} (supplier {supplier}, controller {displayController}).");
            return null;
        }

        return $"{(value >> 8) & 0xFF:X2}.{value & 0xFF:X2}";
    }
}
