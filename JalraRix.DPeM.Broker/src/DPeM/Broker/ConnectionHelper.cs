using System.Reflection;
using System.Runtime.InteropServices;
using PelneVio.Common;

namespace JalraRix.DPeM.Broker
{
    /// <summary>
    /// Connects to the peripheral device service's broker object. On Windows that is the COM
    /// server registered under ProgId. Where COM can't be had, or where the setting
    /// DPEM_BROKER_ASSEMBLY names an assembly, the class carrying that ProgId in that assembly (or in
    /// one already loaded) is created instead. Results are HRESULT-style codes: 0 success, 5 access
    /// denied, 1722 connection closed.
    /// </summary>
    internal static class ConnectionHelper
    {
        internal const string ProgId = "DPeM.Broker.Client";
        internal const string BrokerAssemblySetting = "DPEM_BROKER_ASSEMBLY";

        private const uint HrSuccess = 0;
        private const uint HrAccessDenied = 5;
        private const uint HrConnectionClosed = 1722;

        private static object? _comObject;

        public static uint Connect(out object? comObject)
        {
            comObject = null;
            try
            {
                _comObject ??= CreateBroker();
                comObject = _comObject;
                return comObject == null ? HrConnectionClosed : HrSuccess;
            }
            catch (UnauthorizedAccessException ex)
            {
                Logger.LogError("Connect denied: " + ex.Message);
                return HrAccessDenied;
            }
            catch (Exception ex) when (ex is COMException or TargetInvocationException or PlatformNotSupportedException or IOException)
            {
                Logger.LogError("Connect failed: " + ex.Message);
                return HrConnectionClosed;
            }
        }

        /// <summary>
        /// A connection answers while its broker still reads its API version.
        /// </summary>
        public static uint Ping()
        {
            dynamic comObject = _comObject;
            if (comObject == null)
            {
                return HrConnectionClosed;
            }
            try
            {
                int version = comObject.brokerApiVersion;
                return HrSuccess;
            }
            catch (Exception ex)
            {
                Logger.LogError("Ping failed: " + ex.Message);
                return HrConnectionClosed;
            }
        }

        public static void Disconnect()
        {
            if (_comObject != null && OperatingSystem.IsWindows() && Marshal.IsComObject(_comObject))
            {
                Marshal.ReleaseComObject(_comObject);
            }
            _comObject = null;
        }

        private static object? CreateBroker()
        {
            string assemblyPath = Environment.GetEnvironmentVariable(BrokerAssemblySetting);
            if (string.IsNullOrEmpty(assemblyPath) && OperatingSystem.IsWindows())
            {
                Type? comType = Type.GetTypeFromProgID(ProgId);
                return comType == null ? null : Activator.CreateInstance(comType);
            }
            if (!string.IsNullOrEmpty(assemblyPath))
            {
                Assembly.LoadFrom(assemblyPath);
            }
            Type? type = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(LoadableTypes)
                .FirstOrDefault(t => t.GetCustomAttribute<ProgIdAttribute>()?.Value == ProgId);
            return type == null ? null : Activator.CreateInstance(type);
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(t => t != null)!;
            }
        }
    }

    /// <summary>
    /// Runs code as the user logged on to the console. In Windows, a service takes that user's token
    /// and impersonates it; elsewhere the process already runs as that user.
    /// </summary>
    internal static class UserImpersonator
    {
        public static string GetLoggedInUserSid()
        {
            if (OperatingSystem.IsWindows())
            {
                return System.Security.Principal.WindowsIdentity.GetCurrent().User?.Value ?? string.Empty;
            }
            return Environment.UserName;
        }

        public static T RunAsLoggedOnUser<T>(Func<T> func)
        {
            if (OperatingSystem.IsWindows())
            {
                using var identity = System.Security.Principal.WindowsIdentity.GetCurrent();
                return System.Security.Principal.WindowsIdentity.RunImpersonated(identity.AccessToken, func);
            }
            return func();
        }
    }
}
