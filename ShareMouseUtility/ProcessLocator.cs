using System.Diagnostics;
using System.Linq;

namespace ShareMouseUtility
{
    /// <summary>
    /// Finds processes by name within one Windows session.
    /// </summary>
    public static class ProcessLocator
    {
        public static Process[] GetAllProcessesByName(string processName, int sessionId)
        {
            return Process.GetProcessesByName(processName).Where(p => p.SessionId == sessionId).ToArray();
        }

        public static bool GetProcessId(string processName, int sessionId, out int processId)
        {
            var process = GetAllProcessesByName(processName, sessionId).FirstOrDefault();
            processId = process?.Id ?? 0;
            return process != null;
        }
    }
}
