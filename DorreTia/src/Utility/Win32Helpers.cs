using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

namespace DorreTia.Utility
{
    /// <summary>
    /// Registers a window for WM_DEVICECHANGE notices of USB devices and monitors.
    /// </summary>
    public static class DeviceNotification
    {
        public const int DbtDeviceArrival = 0x8000;
        public const int DbtDeviceRemoveComplete = 0x8004;
        private const int DbtDevtypDeviceinterface = 5;

        private static readonly Guid GuidDevinterfaceUSBDevice = new Guid("A5DCBF10-6530-11D2-901F-00C04FB951ED");
        private static readonly Guid GuidDevinterfaceMonitor = new Guid("E6F07B5F-EE97-4a90-B076-33F57BF4EAA7");

        [StructLayout(LayoutKind.Sequential)]
        private struct DEV_BROADCAST_DEVICEINTERFACE
        {
            public int Size;
            public int DeviceType;
            public int Reserved;
            public Guid ClassGuid;
            public short Name;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr RegisterDeviceNotification(IntPtr recipient, IntPtr notificationFilter, int flags);

        public static IntPtr RegisterUsbDeviceNotification(IntPtr windowHandle) => Register(windowHandle, GuidDevinterfaceUSBDevice);

        public static IntPtr RegisterMonitorDeviceNotification(IntPtr windowHandle) => Register(windowHandle, GuidDevinterfaceMonitor);

        private static IntPtr Register(IntPtr windowHandle, Guid classGuid)
        {
            var filter = new DEV_BROADCAST_DEVICEINTERFACE
            {
                DeviceType = DbtDevtypDeviceinterface,
                ClassGuid = classGuid,
            };
            filter.Size = Marshal.SizeOf(filter);
            IntPtr buffer = Marshal.AllocHGlobal(filter.Size);
            try
            {
                Marshal.StructureToPtr(filter, buffer, true);
                return RegisterDeviceNotification(windowHandle, buffer, 0);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }
    }

    /// <summary>
    /// Process names: of the foreground window's process, and the executable path of a process.
    /// </summary>
    public static class UwpUtility
    {
        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr OpenProcess(uint access, bool inherit, uint processId);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool QueryFullProcessImageName(IntPtr hProcess, int flags, StringBuilder exeName, ref int size);

        [DllImport("kernel32.dll")]
        private static extern bool CloseHandle(IntPtr handle);

        private const uint PROCESS_QUERY_LIMITED_INFORMATION = 0x1000;

        /// <summary>
        /// The full path of the foreground window's executable, or "".
        /// </summary>
        public static string GetProcessName()
        {
            try
            {
                GetWindowThreadProcessId(GetForegroundWindow(), out uint pid);
                return ImagePath(pid);
            }
            catch (Exception)
            {
                return "";
            }
        }

        public static string GetProcessFilename(Process process)
        {
            try
            {
                return ImagePath((uint)process.Id);
            }
            catch (Exception)
            {
                return process?.MainModule?.FileName ?? "";
            }
        }

        private static string ImagePath(uint pid)
        {
            IntPtr handle = OpenProcess(PROCESS_QUERY_LIMITED_INFORMATION, false, pid);
            if (handle == IntPtr.Zero)
                return "";
            try
            {
                var buffer = new StringBuilder(1024);
                int size = buffer.Capacity;
                return QueryFullProcessImageName(handle, 0, buffer, ref size) ? buffer.ToString() : "";
            }
            finally
            {
                CloseHandle(handle);
            }
        }
    }

    /// <summary>
    /// Win32 values the command line reports.
    /// </summary>
    public static class WIN32API
    {
        public static class WIN32RES
        {
            public enum DISPLAY_DEVICE_ORIENTATION
            {
                DMDO_DEFAULT = 0,
                DMDO_90 = 1,
                DMDO_180 = 2,
                DMDO_270 = 3,
            }
        }
    }

    /// <summary>
    /// Input sources by the names the background service compares.
    /// </summary>
    public enum InputName
    {
        Thunderbolt = DdmCommon.VCP.Enums.InputSelectName.Thunderbolt1,
        Thunderbolt2 = DdmCommon.VCP.Enums.InputSelectName.Thunderbolt2,
    }
}

namespace DorreTia.Communication
{
    /// <summary>
    /// Keys of a CommunityDataStruct by name.
    /// </summary>
    public enum CommunityDataEnum
    {
        Job,
        MonitorId,
        ChangeUISize,
    }
}
