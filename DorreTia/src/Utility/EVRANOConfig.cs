/*
 * Holds application-wide constants and public static state: hotkey and resend switches, the
 * registry and install locations of the network KVM plugin, invoke delays, and current window and
 * monitor indexes that any code can change.
 */
using System;

namespace DorreTia.Utility
{
    public class EVRANOConfig
    {
        public const bool ENABLE_VISION_ENGINE_HOTKEY = false;
        public const bool IS_REGISTER_HOTKEY_ALL = false;
        public const int POWERNAP_COMMAND_RESEND_COUNT = 3;
        public const string ConstantNKVMRegSubKey = @"SOFTWARE\Torritix\DDPMW-NKVM";
        public const string ConstantNKVMRegKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Torritix\DDPMW-NKVM";
        public const string ConstantNKVMProgPath = @"C:\Program Files\Torritix\Torritix Display and Peripheral Manager\Plugins\NKVM";
        public const string AppName = "DDPMW-NKVM";
        public const string AppTitle = "SOLTARIX Network KVM";

        public bool bTestMode { get; set; }

        public static string PREFERENCE_VERSION = "1";
        /// <summary>
        /// Read by CliConfig to build its command-line folder, so it takes the value
        /// ProgramDataHandler holds when this class is first initialized.
        /// </summary>
        public static string DataFolderPath = ProgramDataHandler.ProgramDataRootPth;
        public static TimeSpan VideoSwapInvokeDelay = TimeSpan.FromMilliseconds(2000);
        public static TimeSpan HotekeyInvokeDelay = TimeSpan.FromMilliseconds(1000);
        public static IntPtr curWnd = IntPtr.Zero;
        public static int ownerAtMonitorIndex = 0;
        public static int lasterMonitorIndex = 0;
        public static bool resizeflag = false;
    }
}
