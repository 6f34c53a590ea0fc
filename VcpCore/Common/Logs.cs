using Torritix.Client.Framework.Common;

namespace VcpCore.Common
{
    /// <summary>
    /// Debug logging of the VCP core and its callers, written to the plugin's log.
    /// </summary>
    public class Logs
    {
        private readonly ILog _log;

        public Logs(ILog log)
        {
            _log = log;
        }

        public void DebugMsg(string message)
        {
            _log?.Debug(message);
        }

        public void DebugMsg(string className, string message, string methodName)
        {
            _log?.Debug($"[{className}][{methodName}] {message}");
        }
    }
}
