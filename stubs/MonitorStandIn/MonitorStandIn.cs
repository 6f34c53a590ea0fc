// Stand-in for the monitors: the DDC/CI end of the VCP core. Monitors are devices and are not
// rebuilt; this keeps each monitor's VCP values in memory, answers reads and writes over the
// IDdcCiBus the VCP core calls, and queues each change made "on the monitor" in VCP 0x52 as MCCS
// active control does. A monitor can be plugged in while the host runs, and its DDC/CI turned off
// in its menu (it then answers nothing). Point the VCP core at it with
// VCPCORE_DDCCI_BUS="MonitorStandIn.MonitorBus, MonitorStandIn".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VcpCore.Interfaces;

namespace MonitorStandIn
{
    public class StandInMonitor
    {
        public string DisplayName { get; set; }
        public byte[] Edid { get; set; }
        public string Capabilities { get; set; }
        public Dictionary<byte, (uint Value, uint Max)> Features { get; } = new Dictionary<byte, (uint, uint)>();
        public Queue<byte> ActiveControl { get; } = new Queue<byte>();
        /// <summary>
        /// The monitor menu's DDC/CI switch.
        /// </summary>
        public bool DdcCi { get; set; } = true;
    }

    public class MonitorBus : IDdcCiBus
    {
        public List<StandInMonitor> Monitors { get; } = new List<StandInMonitor>();

        /// <summary>
        /// Two monitors with an ambient light sensor, inputs and USB upstream ports.
        /// </summary>
        public MonitorBus()
        {
            Monitors.Add(Create(@"\\.\DISPLAY1", "U2725QE", "ST0001A", 0x4100));
            Monitors.Add(Create(@"\\.\DISPLAY2", "U2725QE", "ST0002B", 0x4100));
        }

        public static StandInMonitor Create(string displayName, string model, string serviceTag, ushort productCode)
        {
            var monitor = new StandInMonitor
            {
                DisplayName = displayName,
                Edid = BuildEdid(model, serviceTag, productCode),
                Capabilities = $"(prot(monitor)type(LCD)model({model})cmds(01 02 03 07 0C E3 F3)vcp(02 04 05 08 10 12 14(01 05 06 08 0B) 16 18 1A 52 60(0F 10 11 12 1B) 62 66(00F2) 67 68 AA(00 01 02 04) C0 C8 C9 D6(01 04 05) E2 E7(00 01 02 03) E9 F1)mccs_ver(2.1))",
            };
            foreach (var (code, value, max) in new (byte, uint, uint)[]
            {
                (0x10, 75, 100), (0x12, 75, 100), (0x14, 0x05, 0x0B), (0x60, 0x0F, 0x1B), (0x62, 50, 100), (0x66, 0, 0xFF),
                (0x67, 0, 100), (0x68, 0, 100), (0xAA, 1, 4), (0xC0, 1200, 0xFFFF), (0xC8, 0x05, 0xFF), (0xC9, 0x0101, 0xFFFF),
                (0xD6, 1, 5), (0xE2, 0, 0xFF), (0xE7, 0, 0xFFFF), (0xE9, 0, 1), (0xF1, 1, 1),
            })
            {
                monitor.Features[code] = (value, max);
            }
            return monitor;
        }

        /// <summary>
        /// A 128-byte EDID base block with the model in the name descriptor and the service tag in the serial descriptor.
        /// </summary>
        public static byte[] BuildEdid(string model, string serviceTag, ushort productCode)
        {
            var edid = new byte[128];
            new byte[] { 0, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0 }.CopyTo(edid, 0);
            int id = ((('D' - 'A' + 1) & 0x1F) << 10) | ((('E' - 'A' + 1) & 0x1F) << 5) | (('L' - 'A' + 1) & 0x1F);
            edid[8] = (byte)(id >> 8);
            edid[9] = (byte)id;
            edid[10] = (byte)productCode;
            edid[11] = (byte)(productCode >> 8);
            BitConverter.GetBytes((uint)serviceTag.GetHashCode()).CopyTo(edid, 12);
            edid[16] = 10;
            edid[17] = 34;
            edid[18] = 1;
            edid[19] = 4;
            edid[21] = 60;
            edid[22] = 34;
            // 3840x2160 at 60 Hz: 533.25 MHz, 160 horizontal and 62 vertical blanking lines.
            edid[54] = 0x4D; edid[55] = 0xD0; edid[56] = 0x00; edid[57] = 0xA0; edid[58] = 0xF0;
            edid[59] = 0x70; edid[60] = 0x3E; edid[61] = 0x80;
            Descriptor(edid, 72, 0xFC, model);
            Descriptor(edid, 90, 0xFF, serviceTag);
            edid[127] = (byte)(256 - edid.Take(127).Sum(b => b) % 256);
            return edid;
        }

        private static void Descriptor(byte[] edid, int offset, byte tag, string text)
        {
            edid[offset + 3] = tag;
            var bytes = Encoding.ASCII.GetBytes((text + "\n").PadRight(13));
            Array.Copy(bytes, 0, edid, offset + 5, 13);
        }

        private StandInMonitor Get(string displayName)
        {
            lock (Monitors)
            {
                return Monitors.FirstOrDefault(m => m.DisplayName == displayName && m.DdcCi);
            }
        }

        public IReadOnlyList<(string DisplayName, byte[] Edid)> EnumerateMonitors()
        {
            lock (Monitors)
            {
                return Monitors.Select(m => (m.DisplayName, m.Edid)).ToList();
            }
        }

        /// <summary>
        /// A monitor plugged in while the host runs.
        /// </summary>
        public void Plug(StandInMonitor monitor)
        {
            lock (Monitors)
            {
                Monitors.Add(monitor);
            }
        }

        public string GetCapabilities(string displayName) => Get(displayName)?.Capabilities;

        public bool GetVcpFeature(string displayName, byte code, out uint current, out uint maximum)
        {
            current = maximum = 0;
            var monitor = Get(displayName);
            if (monitor == null)
            {
                return false;
            }
            if (code == 0x52)
            {
                current = monitor.ActiveControl.Count > 0 ? monitor.ActiveControl.Dequeue() : 0u;
                maximum = 0xFF;
                return true;
            }
            if (!monitor.Features.TryGetValue(code, out var feature))
            {
                return false;
            }
            (current, maximum) = feature;
            return true;
        }

        public bool SetVcpFeature(string displayName, byte code, uint value)
        {
            var monitor = Get(displayName);
            if (monitor == null || !monitor.Features.TryGetValue(code, out var feature) || value > feature.Max)
            {
                return false;
            }
            monitor.Features[code] = (value, feature.Max);
            return true;
        }

        /// <summary>
        /// A change made on the monitor itself (its menu or its light sensor): the value changes and
        /// the code waits in VCP 0x52 until the host reads it.
        /// </summary>
        public void ChangeOnMonitor(string displayName, byte code, uint value)
        {
            var monitor = Get(displayName);
            monitor.Features[code] = (value, monitor.Features[code].Max);
            monitor.ActiveControl.Enqueue(code);
        }
    }
}
