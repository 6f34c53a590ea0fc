using DorreTia;

using System.Runtime.InteropServices;

namespace ReceiveKMEventWinLogon
{
    // The parts of App that the logon helper's start reads: which run the arguments select, and
    // whether a user is logged on at the console.
    public partial class App
    {
        /// <summary>
        /// A user is logged on when the active console session has a user name. At the logon
        /// screen (or with no console session) the name is empty.
        /// </summary>
        private static bool CheckLogin()
        {
            try
            {
                int sessionId = WTSGetActiveConsoleSessionId();
                if (sessionId == -1)
                    return false;
                if (!WTSQuerySessionInformation(IntPtr.Zero, sessionId, WtsUserName, out IntPtr buffer, out int bytes))
                    return false;
                try
                {
                    return bytes > 2 && !string.IsNullOrWhiteSpace(Marshal.PtrToStringUni(buffer));
                }
                finally
                {
                    WTSFreeMemory(buffer);
                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Warning, "Skvm(logon) checkLogin error, " + ex.Message);
                return false;
            }
        }

        private const int WtsUserName = 5;

        [DllImport("kernel32.dll")]
        private static extern int WTSGetActiveConsoleSessionId();

        [DllImport("wtsapi32.dll", CharSet = CharSet.Unicode)]
        private static extern bool WTSQuerySessionInformation(IntPtr server, int sessionId, int infoClass, out IntPtr buffer, out int bytesReturned);

        [DllImport("wtsapi32.dll")]
        private static extern void WTSFreeMemory(IntPtr memory);
    }

    /// <summary>
    /// The start's arguments: "TRUE" as the first argument selects the boot-notice run; any other
    /// start shares the keyboard and mouse (logged off) or renews the keys (logged on).
    /// </summary>
    internal static class StartArguments
    {
        internal static bool IsNoticeOnly(string[] commandLineArgs) =>
            commandLineArgs.Length > 1 && commandLineArgs[1] == "TRUE";
    }
}
