using System.Management;

namespace Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery.Windows
{
    /// <summary>
    /// Runs "SELECT * FROM class" in a WMI namespace of a computer and holds the result rows
    /// until disposed.
    /// </summary>
    internal sealed class WmiHelper : IDisposable
    {
        private readonly ManagementObjectSearcher _searcher;

        public WmiHelper(string wmiNamespace, string wmiClass, string computerName)
        {
            var scope = new ManagementScope($@"\\{computerName}\{wmiNamespace}");
            _searcher = new ManagementObjectSearcher(scope, new ObjectQuery($"SELECT * FROM {wmiClass}"));
            Collection = _searcher.Get();
        }

        public ManagementObjectCollection? Collection { get; }

        /// <summary>
        /// The property's value as text; empty when it is absent or null.
        /// </summary>
        public static string GetProp(ManagementBaseObject row, string name)
        {
            return row[name]?.ToString()?.Trim() ?? string.Empty;
        }

        /// <summary>
        /// A CIM_DATETIME property as a DateTime; DateTime's default when absent.
        /// </summary>
        public static DateTime GetDateTime(ManagementBaseObject row, string name)
        {
            return row[name] is string value && !string.IsNullOrEmpty(value) ? ManagementDateTimeConverter.ToDateTime(value) : new DateTime();
        }

        public void Dispose()
        {
            Collection?.Dispose();
            _searcher.Dispose();
        }
    }
}
