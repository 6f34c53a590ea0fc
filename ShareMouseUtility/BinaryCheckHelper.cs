using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Serilog;

namespace ShareMouseUtility
{
    /// <summary>
    /// Checks of the installed binaries against the install record in the registry.
    /// </summary>
    public static class BinaryCheckHelper
    {
        /// <summary>The installed version, or empty when none is recorded.</summary>
        public static string GetRegDisplayVersion() => ReadInstallValue("DisplayVersion");

        /// <summary>The install folder, or empty when none is recorded.</summary>
        public static string GetRegInstallPath() => ReadInstallValue("InstallLocation");

        /// <summary>
        /// Throws when this process runs from outside the recorded install folder and outside the
        /// given folder (a helper's own install folder, which the service starts it from); does
        /// nothing when no install folder is recorded.
        /// </summary>
        public static void CheckInstallPath(string allowedRoot)
        {
            var installPath = GetRegInstallPath();
            if (string.IsNullOrEmpty(installPath))
                return;
            var exePath = Process.GetCurrentProcess().MainModule?.FileName ?? string.Empty;
            if (IsUnder(exePath, installPath) || (!string.IsNullOrEmpty(allowedRoot) && IsUnder(exePath, allowedRoot)))
                return;
            throw new InvalidOperationException("Binary is not running from its install path: " + exePath);
        }

        /// <summary>True when this process's own binary carries a valid signature.</summary>
        public static bool CheckOfficialRelease()
        {
            var exePath = Process.GetCurrentProcess().MainModule?.FileName;
            return !string.IsNullOrEmpty(exePath) && BinaryVerifier.SignatureValid(exePath);
        }

        /// <summary>Throws at the first library beside this binary whose signature is not valid.</summary>
        public static void CheckInstalledLibraries()
        {
            var folder = AppContext.BaseDirectory;
            foreach (var library in Directory.GetFiles(folder, "*.dll"))
            {
                if (!BinaryVerifier.SignatureValid(library))
                    throw new InvalidOperationException("Library signature is not valid: " + library);
            }
        }

        /// <summary>True when the install record turns network latency analysis on (value 1).</summary>
        public static bool CheckNetlatencyAnalysis() => ReadInstallValue("NetLatencyAnalysis") == "1";

        private static bool IsUnder(string path, string folder)
        {
            var full = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return path.StartsWith(full, StringComparison.OrdinalIgnoreCase);
        }

        private static string ReadInstallValue(string name)
        {
            if (!OperatingSystem.IsWindows())
                return string.Empty;
            try
            {
                using var key = Registry.LocalMachine.OpenSubKey(Constant.InstallRegistryKey);
                return key?.GetValue(name)?.ToString() ?? string.Empty;
            }
            catch (Exception ex)
            {
                Log.Debug("BinaryCheckHelper: read " + name + " failed, " + ex.Message);
                return string.Empty;
            }
        }
    }
}
