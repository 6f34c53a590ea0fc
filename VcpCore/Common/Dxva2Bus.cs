using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;
using PInvoke;
using VcpCore.Interfaces;

namespace VcpCore.Common
{
    /// <summary>
    /// The DDC/CI bus of the monitors attached to this machine, over dxva2: the physical monitors of each
    /// display monitor, each one's EDID from its device's registry parameters, its capability string and
    /// its VCP features.
    /// </summary>
    public class Dxva2Bus : IDdcCiBus
    {
        /// <summary>
        /// EnumDisplayDevices flag: the device interface name in DeviceID, which names the monitor's device instance.
        /// </summary>
        private const uint EDD_GET_DEVICE_INTERFACE_NAME = 1;

        private readonly Dictionary<string, IntPtr> _handles = new Dictionary<string, IntPtr>();
        private readonly List<Dxva2.PhysicalMonitor[]> _physicalMonitors = new List<Dxva2.PhysicalMonitor[]>();

        /// <summary>
        /// Lists the physical monitors anew and releases those of the last listing. A monitor is named by its
        /// display (e.g. \\.\DISPLAY1); a second one on the same display by its own device name. Monitors with
        /// no EDID are left out.
        /// </summary>
        public IReadOnlyList<(string DisplayName, byte[] Edid)> EnumerateMonitors()
        {
            _physicalMonitors.ForEach(p => Dxva2.DestroyPhysicalMonitors((uint)p.Length, p));
            _physicalMonitors.Clear();
            _handles.Clear();
            var monitorHandles = new List<IntPtr>();
            User32.EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, (handle, _, _, _) =>
            {
                monitorHandles.Add(handle);
                return true;
            }, IntPtr.Zero);

            var result = new List<(string DisplayName, byte[] Edid)>();
            foreach (IntPtr monitorHandle in monitorHandles)
            {
                var info = new User32.Monitor();
                if (!User32.GetMonitorInfo(monitorHandle, info) || !Dxva2.GetNumberOfPhysicalMonitorsFromHMONITOR(monitorHandle, out uint count) || count == 0)
                {
                    continue;
                }
                var physicalMonitors = new Dxva2.PhysicalMonitor[count];
                if (!Dxva2.GetPhysicalMonitorsFromHMONITOR(monitorHandle, count, physicalMonitors))
                {
                    continue;
                }
                _physicalMonitors.Add(physicalMonitors);
                for (uint index = 0; index < count; index++)
                {
                    var device = new User32.DisplayDevice { SizeOfStruct = Marshal.SizeOf<User32.DisplayDevice>() };
                    User32.EnumDisplayDevices(info.DeviceName, index, ref device, EDD_GET_DEVICE_INTERFACE_NAME);
                    byte[] edid = ReadEdid(device.DeviceID);
                    if (edid != null)
                    {
                        string displayName = index == 0 ? info.DeviceName : device.DeviceName;
                        _handles[displayName] = physicalMonitors[index].hPhysicalMonitor;
                        result.Add((displayName, edid));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The EDID that Windows keeps for a monitor: the interface name \\?\DISPLAY#ABC1234#5&amp;1a2b&amp;0&amp;UID4352#{...}
        /// names the device instance DISPLAY\ABC1234\5&amp;1a2b&amp;0&amp;UID4352, whose Device Parameters hold it.
        /// </summary>
        private static byte[] ReadEdid(string deviceInterfaceName)
        {
            string[] parts = (deviceInterfaceName ?? string.Empty).Split('#');
            if (parts.Length < 3)
            {
                return null;
            }
            string instance = $@"DISPLAY\{parts[1]}\{parts[2]}";
            return Registry.GetValue($@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Enum\{instance}\Device Parameters", "EDID", null) as byte[];
        }

        public string GetCapabilities(string displayName)
        {
            if (!_handles.TryGetValue(displayName, out IntPtr handle) || !Dxva2.GetCapabilitiesStringLength(handle, out uint length))
            {
                return null;
            }
            var buffer = new byte[length];
            return Dxva2.CapabilitiesRequestAndCapabilitiesReply(handle, buffer, length) ? Encoding.ASCII.GetString(buffer).TrimEnd('\0') : null;
        }

        public bool GetVcpFeature(string displayName, byte code, out uint current, out uint maximum)
        {
            current = maximum = 0;
            return _handles.TryGetValue(displayName, out IntPtr handle) && Dxva2.GetVCPFeatureAndVCPFeatureReply(handle, code, IntPtr.Zero, out current, out maximum);
        }

        public bool SetVcpFeature(string displayName, byte code, uint value)
        {
            return _handles.TryGetValue(displayName, out IntPtr handle) && Dxva2.SetVCPFeature(handle, code, value);
        }
    }
}
