using System.Runtime.InteropServices;
using static DorreTia.Utility.NativeStructures;

namespace DorreTia.Utility
{
    /// <summary>
    /// The Windows calls that the UI (071) makes through the core.
    /// </summary>
    public static partial class NativeMethods
    {
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);

        [DllImport("kernel32.dll")]
        public static extern IntPtr GetCurrentProcess();

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool SetProcessWorkingSetSize(IntPtr hProcess, nint dwMinimumWorkingSetSize, nint dwMaximumWorkingSetSize);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool GetNamedPipeClientProcessId(IntPtr Pipe, ref int ClientProcessId);

        [DllImport("user32.dll")]
        public static extern DisplayConfigStructure.StatusCode DisplayConfigSetDeviceInfo(ref DISPLAYCONFIG_SET_ADVANCED_COLOR_STATE state);
    }
}
