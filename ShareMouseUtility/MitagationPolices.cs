using System.Runtime.InteropServices;
using Serilog;

namespace ShareMouseUtility
{
    /// <summary>
    /// Hardens the current process: no image may load from a remote share or with a low integrity label.
    /// </summary>
    public static class MitagationPolices
    {
        private const int ProcessImageLoadPolicy = 10;

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool SetProcessMitigationPolicy(int policy, ref uint flags, int size);

        /// <summary>True when the policy is set.</summary>
        public static bool SetProcessMitagationPolicy()
        {
            try
            {
                uint imageLoad = 0x3;   // NoRemoteImages | NoLowMandatoryLabelImages
                bool ok = SetProcessMitigationPolicy(ProcessImageLoadPolicy, ref imageLoad, sizeof(uint));
                if (!ok)
                    Log.Error("SetProcessMitigationPolicy failed, Win32 " + Marshal.GetLastWin32Error());
                return ok;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "SetProcessMitigationPolicy failed");
                return false;
            }
        }
    }
}
