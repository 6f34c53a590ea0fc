using System.Diagnostics;
using ShareMouseUtility;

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
            return ProcessLocator.GetAllProcessesByName(current.ProcessName, current.SessionId).ToList();
        }
    }
}
