using System.Diagnostics;

namespace DorreTia.Utility
{
    /// <summary>
    /// The display manager's processes.
    /// </summary>
    public static class ProcessUtil
    {
        /// <summary>
        /// The processes of this program's name in this process's session (this one included).
        /// </summary>
        public static List<Process> GetDDMProcessesMatchCurrentSession()
        {
            using var current = Process.GetCurrentProcess();
            return Process.GetProcessesByName(current.ProcessName).Where(p => p.SessionId == current.SessionId).ToList();
        }
    }
}
