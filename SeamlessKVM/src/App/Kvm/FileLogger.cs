/*
 * Sets up Serilog file logging for a tagged component. LogFolder and LogFilePrefix must be set
 * before Start, which creates the folder, sends Serilog's own diagnostics to a separate self log
 * and replaces the global Log.Logger. Stop flushes and closes that global logger and turns self
 * logging off.
 */
using ShareMouseUtility;
using System;
using System.IO;
using Serilog;
using Serilog.Core;
using Serilog.Debugging;
using Serilog.Events;

namespace App.Kvm
{
    internal class FileLogger
    {
        private readonly string _tagName;
        private TextWriter _selfLogWriter;
        /// <summary>
        /// Created at Information, but the constructor lowers it to Debug, so Debug and above are
        /// written unless MinimumLevel is changed later.
        /// </summary>
        private readonly LoggingLevelSwitch _levelSwitch = new LoggingLevelSwitch(LogEventLevel.Information);

        public string LogFolder { get; set; } = string.Empty;
        public string LogFilePrefix { get; set; } = string.Empty;

        public FileLogger(string tagName)
        {
            _tagName = tagName;
            _levelSwitch.MinimumLevel = LogEventLevel.Debug;
        }

        public void Start()
        {
            if (string.IsNullOrWhiteSpace(LogFolder) || string.IsNullOrWhiteSpace(LogFilePrefix))
                throw new InvalidOperationException("Log folder or prefix not set");

            string folder = LogFolder;
            FileHelper.CreateDirectory(folder);

            EnableSelfLogging(folder);
            ConfigureLogger(folder);

            Log.Information("Logger started tag=" + _tagName + " level=" + System.Enum.GetName(typeof(LogEventLevel), _levelSwitch.MinimumLevel));
        }

        private void EnableSelfLogging(string folder)
        {
            // The writer is opened once and reused on later Start calls.
            if (_selfLogWriter == null)
            {
                _selfLogWriter = File.AppendText($"{folder}{Path.DirectorySeparatorChar}{LogFilePrefix}self.log");
            }
            SelfLog.Enable(_selfLogWriter);
        }

        private void ConfigureLogger(string folder)
        {
            var logFile = $"{folder}{Path.DirectorySeparatorChar}{LogFilePrefix}.log";
            // Each line holds only the rendered message and any exception, with no timestamp or
            // level.
            var logTemplate = "{Message:lj}{NewLine}{Exception}";

            // Writes go through a background queue. The daily rolling sink adds the date to the
            // file name and keeps at most seven files and seven days. The Verbose floor leaves
            // filtering to the level switch.
            Log.Logger = new LoggerConfiguration()
                .MinimumLevel.ControlledBy(_levelSwitch)
                .WriteTo.Async(x => x.File(
                    logFile,
                    outputTemplate: logTemplate,
                    restrictedToMinimumLevel: LogEventLevel.Verbose,
                    rollingInterval: RollingInterval.Day,
                    fileSizeLimitBytes: 1_000_000_000, // 1gb
                    retainedFileCountLimit: 7,
                    retainedFileTimeLimit: TimeSpan.FromDays(7)))
                .CreateLogger();
        }

        public void Stop()
        {
            Log.Information("Logger stopped tag=" + _tagName);
            Log.CloseAndFlush();
            SelfLog.Disable();
        }
    }
}
