/*
 * Provides static logging wrappers that write through a Microsoft.Extensions.Logging logger whose
 * file output and minimum level come from per-user registry values under HKEY_USERS. Initialize
 * reads the settings (Windows only) and then builds the logger; before it runs, _logger is null
 * and every Log call does nothing. When file logging is enabled the factory gets a
 * FileLoggerProvider, whose FileLogger writes to a ring of four files numbered 00 to 03, moving to
 * the next number and clearing it once the current file passes 4 MB. Otherwise no provider is
 * registered and messages are dropped.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.IO;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Win32;

namespace PelneVio.Common;

public class Logger
{
    private static ILogger? _logger;
    private static string? _logDir;
    private static string? _logFilePath;
    private static bool _fileLogEnabled;
    private static bool _debugEnabled;
    private static bool _warningEnabled;
    private static bool _criticalEnabled;
    private static bool _fatalEnabled;
    private static bool _infoEnabled;

    public static void Initialize(string userSid)
    {
        // The settings live in the Windows registry; where there is none, the defaults stand (no file log).
        if (OperatingSystem.IsWindows())
            LoadSettings(userSid);
        // Runs on every platform; without LoadSettings, _fileLogEnabled stays false, so the logger
        // gets no providers. Calling Initialize again replaces _logger.
        ConfigureLogger();
    }

    private static void LoadSettings(string userSid)
    {
        _logDir = GetLogDirectory(userSid);
        
        string settingsRegPath = $@"{userSid}\Software\Torritix\Torritix Peripheral Manager\DPeMSDK\Settings\Log";

        // Only the exact string "true" enables a flag; "True", or a DWORD 1, which ToString turns
        // into "1", leaves it false, as does a missing key or value.
        _fileLogEnabled    = GetRegistryValue(settingsRegPath, "FileLogEnabled", "false") == "true";
        _debugEnabled      = GetRegistryValue(settingsRegPath, "DebugEnabled", "false") == "true";
        _warningEnabled    = GetRegistryValue(settingsRegPath, "WarningEnabled", "false") == "true";
        _criticalEnabled   = GetRegistryValue(settingsRegPath, "CriticalEnabled", "false") == "true";
        _fatalEnabled      = GetRegistryValue(settingsRegPath, "FatalEnabled", "false") == "true";
        _infoEnabled       = GetRegistryValue(settingsRegPath, "InfoEnabled", "false") == "true";

        // Always names file 00; FileLogger keeps only the directory part and picks the file number
        // itself.
        _logFilePath = Path.Combine(_logDir, "DPeMSDK.00.log");
    }

    private static string GetLogDirectory(string userSid)
    {
        string settingsRegPath = $@"{userSid}\Software\Torritix\Torritix Peripheral Manager\DPeMSDK\Settings\Log";
        string regKey = @"LogDirectory";
        // Built from the AppData entry in the user's Shell Folders key; if that key or value is
        // missing, Registry.GetValue gives null, which interpolates as empty, so the path starts
        // with a backslash.
        string uesrLogDir = $@"{Registry.GetValue($@"HKEY_USERS\{userSid}\Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", null)}\Dell\Torritix Peripheral Manager\DPeMSDK\Log";
        
        // Only honour the user's configured directory when not running with administrator rights
        if (!IsRunningInSystemContext())
        {
            // Try to retrieve the path from the user's log settings
            using RegistryKey? key = Registry.Users.OpenSubKey(settingsRegPath);
            if (key != null)
            {
                object value = key.GetValue(regKey);
                if (value != null)
                    return value.ToString() ?? string.Empty;
            }
        }
        
        return uesrLogDir; // fallback
    }

    // Function to check if we're running with administrator rights
    private static bool IsRunningInSystemContext()
    {
        // Get the Windows identity
        WindowsIdentity currentIdentity = WindowsIdentity.GetCurrent();
        
        // Check if the identity is in the administrator role
        return new WindowsPrincipal(currentIdentity).IsInRole(WindowsBuiltInRole.Administrator);
    }

    /// <summary>
    /// Opens the key under HKEY_USERS anew on each call and converts any stored type with ToString;
    /// a missing key or value yields defaultValue.
    /// </summary>
    private static string GetRegistryValue(string registryPath, string valueName, string defaultValue)
    {
        using RegistryKey? key = Registry.Users.OpenSubKey(registryPath);
        if (key != null)
        {
            object value = key.GetValue(valueName);
            if (value != null)
                return value.ToString() ?? string.Empty;
        }
        return defaultValue;
    }

    private static void ConfigureLogger()
    {
        // _fileLogEnabled is only true after LoadSettings, which also sets _logDir, so the
        // directory checked and created here is the one resolved from the registry.
        if (_fileLogEnabled && !Directory.Exists(_logDir))
            Directory.CreateDirectory(_logDir ?? string.Empty);

        using ILoggerFactory factory = LoggerFactory.Create(builder =>
        {
            // Removing the default providers means that, with file logging off, the logger has
            // none and every message is discarded.
            builder.ClearProviders();

            if (_fileLogEnabled)
            {
                builder.AddProvider(new FileLoggerProvider(_logFilePath ?? string.Empty));
                // The most verbose enabled flag wins, in the order Debug, Information, Warning,
                // Critical, then Fatal, which maps to LogLevel.Error; for example WarningEnabled
                // and CriticalEnabled alone give Warning. With none set the level is None, so the
                // file provider is registered but receives nothing.
                builder.SetMinimumLevel(_debugEnabled ? LogLevel.Debug : _infoEnabled ? LogLevel.Information
                                        : _warningEnabled ? LogLevel.Warning : _criticalEnabled ? LogLevel.Critical
                                        : _fatalEnabled ? LogLevel.Error : LogLevel.None);

            }
        });

        _logger = factory.CreateLogger<Logger>();
    }

    public static void LogDebug(  string message,
                                [CallerFilePath] string callerFilePath = "",
                                [CallerMemberName] string memberName = "")
    {
        // Caller file and member are filled in by the compiler at the call site; the file name is
        // padded to 32 and the member to 40 characters but never cut, and the thread id prints as
        // four hex digits, so thread 26 becomes 001A. The message is passed as an argument, not as
        // the template, so braces inside it are not read as placeholders.
        _logger?.LogDebug("[{FileName}] [{MemberName}] tid:{ThreadId} -> {Message}",
            Path.GetFileNameWithoutExtension(callerFilePath).PadRight(32),
            memberName.PadRight(40),
            Environment.CurrentManagedThreadId.ToString("X4"),
            message);
    }

    public static void LogInformation( string message,
                                        [CallerFilePath] string callerFilePath = "",
                                        [CallerMemberName] string memberName = "")
    {
        _logger?.LogInformation("[{FileName}] [{MemberName}] tid:{ThreadId} -> {Message}",
            Path.GetFileNameWithoutExtension(callerFilePath).PadRight(32),
            memberName.PadRight(40),
            Environment.CurrentManagedThreadId.ToString("X4"),
            message);
    }

    public static void LogWarning( string message,
                                        [CallerFilePath] string callerFilePath = "",
                                        [CallerMemberName] string memberName = "")
    {
        _logger?.LogWarning("[{FileName}] [{MemberName}] tid:{ThreadId} -> {Message}",
            Path.GetFileNameWithoutExtension(callerFilePath).PadRight(32),
            memberName.PadRight(40),
            Environment.CurrentManagedThreadId.ToString("X4"),
            message);
    }

    public static void LogError( string message,
                                 [CallerFilePath] string callerFilePath = "",
                                 [CallerMemberName] string memberName = "")
    {
        // None of these wrappers logs at Critical, so when Critical is the chosen minimum level
        // even LogError output is filtered out.
        _logger?.LogError("[{FileName}] [{MemberName}] tid:{ThreadId} -> {Message}",
            Path.GetFileNameWithoutExtension(callerFilePath).PadRight(32),
            memberName.PadRight(40),
            Environment.CurrentManagedThreadId.ToString("X4"),
            message);
    }
}

/// <summary>
/// Writes formatted entries for one category to the numbered log files, holding one open writer at
/// a time and serialising writes, rotation and reopening on _fileLock.
/// </summary>
public class FileLogger : ILogger
{
    private readonly string _categoryName;
    private StreamWriter? _logFileWriter;
    private readonly string? _logDirectory;
    /// <summary>
    /// Rotation starts once the file is larger than 4,194,304 bytes; a file of exactly that size is
    /// kept.
    /// </summary>
    private const long MaxLogFileSize = 4 * 1024 * 1024;  // 4 MB
    private const int MaxLogFiles = 4;
    private int _currentLogFileIndex;
    /// <summary>
    /// Log, RotateLogFiles and InitializeLogFile each lock it; Monitor locks are re-entrant, so the
    /// nested locks from Log into the other two do not block. The lock belongs to this instance, so
    /// separate FileLogger objects are not serialised against each other.
    /// </summary>
    private readonly object _fileLock = new();


    public bool IsEnabled(LogLevel logLevel)
    {
        // Accepts Debug and above and rejects Trace; the factory's minimum level filters before
        // this check.
        return logLevel >= LogLevel.Debug; // Define the log levels that are enabled
    }

    public IDisposable? BeginScope<TState>(TState state)
    {
        return null;
    }

    public FileLogger(string categoryName, string logFilePath)
    {
        _categoryName = categoryName;
        // Only the directory is kept; the file to open is the one with the most recent write time
        // among the ring.
        _logDirectory = Path.GetDirectoryName(logFilePath);
        _currentLogFileIndex = GetMostRecentLogFileIndex();
        InitializeLogFile();
        
    }
    
    public void Log<TState>(
        LogLevel logLevel,
        EventId eventId,
        TState state,
        Exception exception,
        Func<TState, Exception, string> formatter)
    {
        lock (_fileLock)
        {            
            try
            {
                if (!IsEnabled(logLevel))
                {
                    return;
                }

                // Check if file writer is available
                if (_logFileWriter == null)
                {
                    // Reopens the current file when an earlier open or rotation failed and left
                    // the writer null.
                    InitializeLogFile();                   
                }

                // Format the log message
                string message = formatter(state, exception);
                string logMessage = $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] [{logLevel,-16}] {message}";

                // Write to the current log file
                _logFileWriter?.WriteLine(logMessage);
                // Flushing before the size check makes the length read from disk include the line
                // just written.
                _logFileWriter?.Flush();

                // Check if the current log file has exceeded the max size
                // Apply rotation logic after filling the logfile
                string currentLogFile = Path.Combine(_logDirectory, $"DPeMSDK.{_currentLogFileIndex:00}.log");
                FileInfo currentFileInfo = new FileInfo(currentLogFile);
                // FileInfo reads the size from disk by path; if the file cannot be found, Length
                // throws and the catch below swallows it.
                if (currentFileInfo.Length > MaxLogFileSize)
                {
                    RotateLogFiles();
                }

            }
            catch (Exception)
            {
                // Logging errors are ignored
            }
        }
    }

    private void RotateLogFiles()
    {
        lock (_fileLock)
        {
            try
            {
                // Close and dispose of the old file writer if it's open.
                _logFileWriter?.Close();
                _logFileWriter?.Dispose();
                _logFileWriter = null;

                // Increment index for the next log file
                _currentLogFileIndex = (_currentLogFileIndex + 1) % MaxLogFiles;

                // Create new log file for rotation
                string newLogPath = Path.Combine(_logDirectory, $"DPeMSDK.{_currentLogFileIndex:00}.log");
                if (File.Exists(newLogPath))
                {
                    File.Delete(newLogPath);  // Delete the old log file
                }

                //Create a new FileStream and attach it to the StreamWriter
                FileStream fileStream = new FileStream(newLogPath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                _logFileWriter = new StreamWriter(fileStream) { AutoFlush = true };
            }
            catch (Exception)
            {
                // Rotation errors are ignored
            }
        }
    }

    private void InitializeLogFile()
    {
        lock (_fileLock)
        {
            try
            {
                // The size is taken before opening, so an oversized file already on disk is
                // detected.
                string logFilePath = Path.Combine(_logDirectory, $"DPeMSDK.{_currentLogFileIndex:00}.log");

                // Check if the log file exists
                long existingFileSize = File.Exists(logFilePath) ? new FileInfo(logFilePath).Length : 0;

                // Create a new FileStream and attach it to the StreamWriter
                FileStream fileStream = new FileStream(logFilePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                // For example, if file 00 already holds 5 MB when this runs, the writer opens it
                // and then immediately rotates to 01, clearing that file.
                _logFileWriter = new StreamWriter(fileStream) { AutoFlush = true };

                // Rotate if the existing file size exceeds the maximum
                if (existingFileSize > MaxLogFileSize)
                {
                    // Apply rotation logic after filling the logfile
                    RotateLogFiles();
                }
            }
            catch (Exception)
            {
                // File open errors are ignored
            }
        }
    }

    private int GetMostRecentLogFileIndex()
    {
        // With no log files present the index stays 0; ties in write time keep the lower number
        // because the comparison is strict.
        int mostRecentIndex = 0;
        long mostRecentWriteTime = 0;

        // Iterate through log files and compare LastWriteTime
        for (int i = 0; i < MaxLogFiles; i++)
        {
            string logFilePath = Path.Combine(_logDirectory, $"DPeMSDK.{i:00}.log");
            if (File.Exists(logFilePath))
            {
                long writeTime = File.GetLastWriteTime(logFilePath).Ticks;
                if (writeTime > mostRecentWriteTime)
                {
                    mostRecentWriteTime = writeTime;
                    mostRecentIndex = i;
                }
            }
        }

        return mostRecentIndex;
    }
}

/// <summary>
/// Each CreateLogger call builds a new FileLogger with its own writer and lock; the provider keeps
/// only the path.
/// </summary>
public class FileLoggerProvider(string logFilePath) : ILoggerProvider
{
    private readonly string _logFilePath = logFilePath;

    public ILogger CreateLogger(string categoryName)
    {
        return new FileLogger(categoryName, _logFilePath);
    }

    public void Dispose()
    {
        // Nothing to clean up
    }
}
