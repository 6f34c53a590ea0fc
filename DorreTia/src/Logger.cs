using System.IO;
using System.Reflection;

namespace DorreTia
{
    /// <summary>
    /// The display manager's log: one line a call, written to a file under the user's profile
    /// folder when the line's level reaches the current level.
    /// </summary>
    public static class Logger
    {
        private static readonly object _lock = new object();
        private static LogLevel _level = LogLevel.Release;

        public static string LogFolder { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DorreTia", "Logs");
        public static string LogFileName { get; set; } = "DDM.log";

        public static string version => Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? "";
        public static string Assemblytitle => Assembly.GetEntryAssembly()?.GetCustomAttribute<AssemblyTitleAttribute>()?.Title ?? Assembly.GetEntryAssembly()?.GetName().Name ?? "DDM";
        public static string InstallerVersion => version;

        public static void SetLogLevel(LogLevel level) => _level = level;

        /// <summary>
        /// Whether the running build is a released one: its version was stamped (not the
        /// default 0.0.0.0 or 1.0.0.0); a released build runs from its install path only.
        /// </summary>
        public static bool IsInstallerVersionOfficial { get; private set; }

        public static void InitInstallerVersionAndOfficialFlag(string version) =>
            IsInstallerVersionOfficial = Version.TryParse(version, out var v) && v != new Version(0, 0, 0, 0) && v != new Version(1, 0, 0, 0);

        /// <summary>Opens the log with a line naming the program's version.</summary>
        public static void InitLogger(string version) => Write(LogFileName, _level, LogLevel.Official, $"{Assemblytitle} {version} log started");

        public static void LogLine(LogLevel level, string message) => Write(LogFileName, _level, level, message);

        public static void LogLine(string message) => LogLine(LogLevel.Official, message);

        public static void LogLine(string message, LogLevel level) => LogLine(level, message);

        internal static void Write(string fileName, LogLevel current, LogLevel level, string message)
        {
            if (level < current)
                return;
            try
            {
                lock (_lock)
                {
                    Directory.CreateDirectory(LogFolder);
                    File.AppendAllText(Path.Combine(LogFolder, fileName), $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {message}{Environment.NewLine}");
                }
            }
            catch (Exception)
            {
                // A log that cannot be written never stops the caller.
            }
        }
    }

    /// <summary>
    /// The telemetry log, kept apart from the main log.
    /// </summary>
    public static class TelemetryLogger
    {
        private static LogLevel _level = LogLevel.Release;

        public static void SetLogLevel(LogLevel level) => _level = level;

        public static void LogLine(LogLevel level, string message) => Logger.Write("Telemetry.log", _level, level, message);

        public static void LogLine(string message) => LogLine(LogLevel.Official, message);

        public static void InitLogger(string version) => LogLine(LogLevel.Official, $"{Logger.Assemblytitle} {version} telemetry log started");
    }

    /// <summary>
    /// The log of a run as a system service (no user profile): the main log is moved to the
    /// program data folder.
    /// </summary>
    public static class SystemServiceLogger
    {
        public static void InitLogger(string version)
        {
            Logger.LogFolder = Path.Combine(DorreTia.Utility.ProgramDataHandler.ProgramDataRootPth, "Logs");
            Logger.LogFileName = "SystemService.log";
            Logger.InitLogger(version);
        }
    }
}
