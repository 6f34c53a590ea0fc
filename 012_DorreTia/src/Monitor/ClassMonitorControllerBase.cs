using System.Runtime.InteropServices;

namespace DorreTia.Monitor
{
    public partial class ClassMonitorControllerBase
    {
        public enum ConnectStatus
        {
            Invalid = 0,
            Error,
            Reload,
            ComposeUpdateUI,
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct RectL
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        /// <summary>
        /// user32's MONITORINFOEX: a monitor's bounds, work area and GDI device name.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class MonitorInfoEx
        {
            public int cbSize = Marshal.SizeOf(typeof(MonitorInfoEx));
            public RectL rcMonitor;
            public RectL rcWork;
            public int dwFlags;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public char[] szDevice = new char[32];

            public string DeviceName => new string(szDevice).TrimEnd('\0');
            public System.Drawing.Rectangle Bounds => System.Drawing.Rectangle.FromLTRB(rcMonitor.left, rcMonitor.top, rcMonitor.right, rcMonitor.bottom);
        }
    }
}
