using System.Runtime.InteropServices;
using System.Windows.Forms;
using SeamlessKVM.Common.Proto;

namespace SeamlessKVM.Monitor
{
    /// <summary>
    /// Lists the monitors attached to this machine.
    /// </summary>
    public class MonitorInfo
    {
        private static readonly MonitorInfo _instance = new MonitorInfo();

        public static MonitorInfo getInstance() => _instance;

        private const int ENUM_CURRENT_SETTINGS = -1;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DEVMODE
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string dmDeviceName;
            public short dmSpecVersion, dmDriverVersion, dmSize, dmDriverExtra;
            public int dmFields, dmPositionX, dmPositionY, dmDisplayOrientation, dmDisplayFixedOutput;
            public short dmColor, dmDuplex, dmYResolution, dmTTOption, dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string dmFormName;
            public short dmLogPixels;
            public int dmBitsPerPel, dmPelsWidth, dmPelsHeight, dmDisplayFlags, dmDisplayFrequency;
            public int dmICMMethod, dmICMIntent, dmMediaType, dmDitherType, dmReserved1, dmReserved2, dmPanningWidth, dmPanningHeight;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern bool EnumDisplaySettings(string deviceName, int modeNum, ref DEVMODE devMode);

        /// <summary>One item per screen; null when the screens can't be read.</summary>
        public MonitorInfoItem[] CreateMonitorInfoArray()
        {
            try
            {
                return Screen.AllScreens.Select((screen, i) => new MonitorInfoItem(
                    i.ToString(), screen.DeviceName, 0, screen.Bounds, screen.WorkingArea, screen.Primary,
                    screen.DeviceName, false, screen.DeviceName, GetRotation(screen.DeviceName))).ToArray();
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static ClientInfo.Types.ScreenRotation GetRotation(string deviceName)
        {
            var mode = new DEVMODE { dmSize = (short)Marshal.SizeOf<DEVMODE>() };
            if (!EnumDisplaySettings(deviceName, ENUM_CURRENT_SETTINGS, ref mode))
                return ClientInfo.Types.ScreenRotation.None;
            return mode.dmDisplayOrientation switch
            {
                0 => ClientInfo.Types.ScreenRotation.Landscape,
                1 => ClientInfo.Types.ScreenRotation.Portrait,
                2 => ClientInfo.Types.ScreenRotation.LandscapeFlipped,
                3 => ClientInfo.Types.ScreenRotation.PortraitFlipped,
                _ => ClientInfo.Types.ScreenRotation.None,
            };
        }
    }

    /// <summary>
    /// gdi32 device context calls.
    /// </summary>
    internal static class DeviceCapsNative
    {
        [DllImport("gdi32.dll", CharSet = CharSet.Unicode)]
        public static extern nint CreateDC(string driver, string device, string output, nint initData);

        [DllImport("gdi32.dll")]
        public static extern int GetDeviceCaps(nint hdc, int index);
    }
}
