/*
 * Collects log calls from any thread into a shared concurrent queue and writes them through
 * Serilog on one background task, so callers only pay for formatting and an enqueue. `StartWorker`
 * must run first: it starts the file logger and launches `ProcessQueue`, which drains the queue
 * and picks the Serilog level from each entry's severity. `Shutdown` sets the shared stop flag,
 * which makes every logging method drop new messages, then waits briefly for the queue to empty
 * before stopping the file logger. `BuildPrivacyText` and `PrivacyValue` build log text in which
 * identifying values can be replaced by a short hash when privacy logging is on.
 */
namespace App.Kvm;

using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using SeamlessKVM;
using SeamlessKVM.Utils;

internal class SKvmLogger {
    /// <summary>
    /// File-backed sink whose folder and prefix are set through SetLogFolder and SetLogFilePrefix;
    /// it is started by StartWorker and stopped by Shutdown.
    /// </summary>
    private static readonly FileLogger _logHelper = new("SeamlessKVM");
    /// <summary>
    /// Shared between every caller thread, which only enqueue, and the ProcessQueue loop, which
    /// dequeues, so it must stay a concurrent collection.
    /// </summary>
    private static ConcurrentQueue<LogEntry> LogObjCollect = new();
    /// <summary>
    /// Once set by Shutdown, each Verbose/Debug/Info/Warning/Error/Fatal call returns without
    /// enqueuing, until StartWorker clears it again.
    /// </summary>
    private static bool IsStop = false;

    public static bool VERBOSE_KEYBOARD = false;
    public static bool VERBOSE_MOUSE = false;
    public static bool VERBOSE_SEND = false;
    public static bool VERBOSE_RECEIVE = false;
    public static bool VERBOSE_KEEPALIVE = false;
    public static bool VERBOSE_DISCOVERY = false;
    public static bool VERBOSE_CLIPBOARD = false;
    public static bool VERBOSE_DRAG = false;

    /// <summary>
    /// When true, MaskValue replaces each value passed to BuildPrivacyText with the first eight
    /// characters of its hash.
    /// </summary>
    public static bool IsPrivacyLog = false;

    public static string LogFolder => _logHelper.LogFolder;

    private SKvmLogger() { }

    public static void SetLogFolder(string folder) {
        _logHelper.LogFolder = folder;
    }

    public static void SetLogFilePrefix(string prefix) {
        _logHelper.LogFilePrefix = prefix;
    }

    /// <summary>
    /// Each call starts another ProcessQueue task, so calling it twice gives two consumers draining
    /// the same queue.
    /// </summary>
    public static void StartWorker() {
        _logHelper.Start();
        IsStop = false;
        // The loop runs on a thread-pool thread, so callers of the logging methods never block on
        // file output.
        Task.Run(() => ProcessQueue());
    }

    /// <summary>
    /// Takes one entry per pass and writes it at the matching Serilog level, with the exception
    /// attached when the entry carries one. The entry's message already holds its timestamp, level
    /// and tag from the LogEntry constructor.
    /// </summary>
    public static void ProcessQueue() {
        while (true) {
            // TryDequeue can still fail if another consumer took the entry first, in which case
            // this pass does nothing.
            if (LogObjCollect.Count > 0) {
                if (LogObjCollect.TryDequeue(out var res)) {
                    switch (res.Type) {
                        case LogSeverity.Info:
                            if (res.ExceptionObj != null)
                                Log.Information(res.ExceptionObj, res.Message);
                            else
                                Log.Information(res.Message);
                            break;
                        case LogSeverity.Warning:
                            if (res.ExceptionObj != null)
                                Log.Warning(res.ExceptionObj, res.Message);
                            else
                                Log.Warning(res.Message);
                            break;
                        case LogSeverity.Error:
                            if (res.ExceptionObj != null)
                                Log.Error(res.ExceptionObj, res.Message);
                            else
                                Log.Error(res.Message);
                            break;
                        case LogSeverity.Fatal:
                            if (res.ExceptionObj != null)
                                Log.Fatal(res.ExceptionObj, res.Message);
                            else
                                Log.Fatal(res.Message);
                            break;
                        case LogSeverity.Debug:
                            if (res.ExceptionObj != null)
                                Log.Debug(res.ExceptionObj, res.Message);
                            else
                                Log.Debug(res.Message);
                            break;
                        case LogSeverity.Verbose:
                            if (res.ExceptionObj != null)
                                Log.Verbose(res.ExceptionObj, res.Message);
                            else
                                Log.Verbose(res.Message);
                            break;
                        // A severity not listed above is dequeued and discarded without being
                        // written.
                        default:
                            break;
                    }
                }
            }
            else {
                // Sleeping 1 ms while the queue is empty keeps the loop from spinning at full CPU.
                Thread.Sleep(1);
            }
        }
    }

    public static void Verbose(string message) {
        if (IsStop) return;
        LogObjCollect.Enqueue(new LogEntry(message, LogSeverity.Verbose));
    }

    public static void Verbose(Exception exception, string message) {
        if (IsStop) return;
        LogObjCollect.Enqueue(new LogEntry(message, exception, LogSeverity.Verbose));
    }

    public static void Debug(string message) {
        if (IsStop) return;
        LogObjCollect.Enqueue(new LogEntry(message, LogSeverity.Debug));
    }

    /// <summary>
    /// With privacy on, the value is reduced to at most eight leading characters of
    /// CommonUtils.SHA256Hash, so equal inputs still give equal tags in the log. With privacy off
    /// it is returned unchanged.
    /// </summary>
    private static string MaskValue(string value) {
        if (IsPrivacyLog) {
            var hash = CommonUtils.SHA256Hash(value);
            return hash.Length >= 8 ? hash.Substring(0, 8) : hash;
        }
        else
            return value;
    }

    /// <summary>
    /// Turns each PrivacyValue into a tagged, space-separated fragment and concatenates them in
    /// argument order; an empty array gives an empty string.
    /// </summary>
    public static string BuildPrivacyText(params PrivacyValue[] parameters) {
        StringBuilder result = new();

        for (var i = 0; i < parameters.Length; i++) {
            switch (parameters[i].privacyType) {
                case PrivacyType.IP:
                    // The whole stored value is masked here; a string IP built by PrivacyValue
                    // holds both its SUBNET_ and Full_IP_ parts, so both go into one tag.
                    result.Append($" IP_{MaskValue(parameters[i].value)} ");
                    break;
                case PrivacyType.FilePath:
                    // Splits on backslashes, so C:\dir\file.txt becomes the folder C:\dir and the
                    // file file.txt, giving " /FOLDER_C:\dir/FILENAME_file.txt " when privacy is
                    // off. Each part is masked separately.
                    var listPath = parameters[i].value.Split(@"\").ToList();
                    result.Append($" /FOLDER_{MaskValue(string.Join(@"\", listPath.GetRange(0, listPath.Count - 1).ToArray()))}");
                    result.Append($"/FILENAME_{MaskValue(parameters[i].value.Split(@"\").Last())} ");
                    break;
                case PrivacyType.ClientID:
                    result.Append($" CLIENT_ID_{MaskValue(parameters[i].value)} ");
                    break;
                case PrivacyType.ClusterID:
                    result.Append($" CLUSTER_ID_{MaskValue(parameters[i].value)} ");
                    break;
                case PrivacyType.ClusterName:
                    result.Append($" CLUSTER_NAME_{MaskValue(parameters[i].value)} ");
                    break;
                case PrivacyType.ServiceTag:
                    result.Append($" SERVICE_TAG_{MaskValue(parameters[i].value)} ");
                    break;
                case PrivacyType.HostName:
                    result.Append($" HOST_NAME_{MaskValue(parameters[i].value)} ");
                    break;
                case PrivacyType.IPEndPoint:
                    // Reads back the two tokens written by the PrivacyValue(IPEndPoint)
                    // constructor. A value of SUBNET_a.b.c Full_IP_a.b.c.d:port yields "
                    // SUBNET_a.b.c.0 Full_IP_a.b.c.d:port" unmasked.
                    var splitResult = parameters[i].value.Split(" ").ToList();
                    var subnet = splitResult.Find(val => val.StartsWith("SUBNET_"));
                    // An endpoint built from null stores an empty value, so neither token is found
                    // and nothing is appended for it.
                    if (!string.IsNullOrEmpty(subnet)) {
                        result.Append($" SUBNET_{MaskValue(subnet.Substring("SUBNET_".Length) + ".0")}");
                    }

                    var ip = splitResult.Find(val => val.StartsWith("Full_IP_"));
                    if (!string.IsNullOrEmpty(ip)) {
                        result.Append($" Full_IP_{MaskValue(ip.Substring("Full_IP_".Length))}");
                    }

                    break;
            }
        }

        return result.ToString();
    }

    public static void Debug(Exception exception, string message) {
        if (IsStop) return;
        LogObjCollect.Enqueue(new LogEntry(message, exception, LogSeverity.Debug));
    }

    public static void Info(string message) {
        if (IsStop) return;
        LogObjCollect.Enqueue(new LogEntry(message, LogSeverity.Info));
    }

    public static void Info(Exception exception, string message) {
        if (IsStop) return;
        LogObjCollect.Enqueue(new LogEntry(message, exception, LogSeverity.Info));
    }

    public static void Warning(string message) {
        if (IsStop) return;
        LogObjCollect.Enqueue(new LogEntry(message, LogSeverity.Warning));
    }

    public static void Warning(Exception exception, string message) {
        if (IsStop) return;
        LogObjCollect.Enqueue(new LogEntry(message, exception, LogSeverity.Warning));
    }

    public static void Error(string message) {
        if (IsStop) return;
        LogObjCollect.Enqueue(new LogEntry(message, LogSeverity.Error));
    }

    public static void Error(Exception exception, string message) {
        if (IsStop) return;
        LogObjCollect.Enqueue(new LogEntry(message, exception, LogSeverity.Error));
    }

    public static void Fatal(string message) {
        if (IsStop) return;
        LogObjCollect.Enqueue(new LogEntry(message, LogSeverity.Fatal));
    }

    public static void Fatal(Exception exception, string message) {
        if (IsStop) return;
        LogObjCollect.Enqueue(new LogEntry(message, exception, LogSeverity.Fatal));
    }

    /// <summary>
    /// After the flag is set, the method polls every millisecond until the queue is empty or more
    /// than 1000 polls have passed, whichever comes first. It then stops the file logger.
    /// </summary>
    public static void Shutdown() {
        IsStop = true;
        try {
            int i = 0;
            while (true) {
                System.Threading.Thread.Sleep(1);
                ++i;
                if (i > 1000 || LogObjCollect.Count == 0) {
                    break;
                }
            }
        }
        catch {
            // ignored
        }

        _logHelper.Stop();
    }
}

/// <summary>
/// One queued log record, fully formatted at creation, so its timestamp is the time of the logging
/// call and not the time it is written.
/// </summary>
internal struct LogEntry {
    public string Message { get; set; }
    public Exception ExceptionObj { get; set; }

    public LogSeverity Type { get; set; }

    public LogEntry(string message, Exception exception, LogSeverity severity) {
        var level = GetLogLevelString(severity);
        // Produces text of the form MM-dd HH:mm:ss.fff [INF] [SeamlessKVM] message, using local
        // time.
        Message = $"{DateTime.Now:MM-dd HH:mm:ss.fff} [{level}] [{tagName}] {message}";
        ExceptionObj = exception;
        Type = severity;
    }

    public LogEntry(string message, LogSeverity severity) {
        var level = GetLogLevelString(severity);
        Message = $"{DateTime.Now:MM-dd HH:mm:ss.fff} [{level}] [{tagName}] {message}";
        ExceptionObj = null;
        Type = severity;
    }

    /// <summary>
    /// Gives the short level tag placed in brackets; an unlisted severity yields empty brackets.
    /// </summary>
    private static string GetLogLevelString(LogSeverity type) {
        return type switch
        {
            LogSeverity.Fatal => "FTL",
            LogSeverity.Debug => "DBG",
            LogSeverity.Error => "ERR",
            LogSeverity.Warning => "WARN",
            LogSeverity.Verbose => "VRB",
            LogSeverity.Info => "INF",
            _ => string.Empty
        };
    }

    private static string tagName = "SeamlessKVM";
}

/// <summary>
/// Carries one value for BuildPrivacyText together with the tag kind that decides how it is split
/// and masked.
/// </summary>
internal struct PrivacyValue {
    public PrivacyType privacyType { get; }

    public string value { get; }

    public PrivacyValue(IPEndPoint endPoint) {
        privacyType = PrivacyType.IPEndPoint;
        if (endPoint == null) {
            value = string.Empty;
        }
        else {
            // Takes up to three dot-separated parts as the subnet; an IPv6 endpoint has fewer and
            // all of them are used.
            var list = endPoint.ToString().Split(".").ToList();
            // Stores both tokens in one space-separated string that the IPEndPoint case of
            // BuildPrivacyText later splits apart.
            value = "SUBNET_" + string.Join(".", list.Take(3)) + " Full_IP_" + endPoint.ToString();
        }
    }

    public PrivacyValue(PrivacyType type, object data) {
        privacyType = type;
        if (data is null) {
            value = string.Empty;
        }
        else {
            // Only a string IP is split into subnet and full parts; an IP given as any other
            // object, and every other type, keeps its plain ToString text.
            if (privacyType == PrivacyType.IP && data.GetType() == typeof(string)) {
                var list = data.ToString().Split(".").ToList();
                value = "SUBNET_" + string.Join(".", list.Take(3)) + " Full_IP_" + data.ToString();
            }
            else {
                value = data.ToString();
            }
        }
    }
}
