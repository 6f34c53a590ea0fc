using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

namespace ShareMouseUtility
{
    /// <summary>
    /// Process helpers that also work for packaged (UWP) processes, whose main module a service can't read.
    /// </summary>
    public static class UwpUtility
    {
        private const int PROCESS_QUERY_LIMITED_INFORMATION = 0x1000;

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern nint OpenProcess(int access, bool inherit, int processId);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool QueryFullProcessImageName(nint process, int flags, StringBuilder name, ref int size);

        [DllImport("kernel32.dll")]
        private static extern bool CloseHandle(nint handle);

        /// <summary>The full path of the process's image, or empty when it can't be read.</summary>
        public static string GetProcessFilename(Process process)
        {
            if (!OperatingSystem.IsWindows())
            {
                try { return process.MainModule?.FileName ?? string.Empty; }
                catch { return string.Empty; }
            }
            nint handle = OpenProcess(PROCESS_QUERY_LIMITED_INFORMATION, false, process.Id);
            if (handle == 0)
                return string.Empty;
            try
            {
                var name = new StringBuilder(1024);
                int size = name.Capacity;
                return QueryFullProcessImageName(handle, 0, name, ref size) ? name.ToString() : string.Empty;
            }
            finally
            {
                CloseHandle(handle);
            }
        }
    }
}
