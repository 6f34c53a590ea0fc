using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Logging;

namespace Torritix.TechHub.Sdk.Common.Utilities.Logging;

public enum DtpLogLevel
{
    Trace,
    Debug,
    Info,
    Warning,
    Error,
}

/// <summary>
/// A named log. Each call returns the log, so a short message for one level can be followed by details at another:
/// <c>log.Error("failed").Debug(ex)</c>.
/// </summary>
public interface IDtpLog
{
    string Name { get; }

    /// <summary>
    /// The same log as the client framework's <see cref="ILog"/>, for framework classes that take one.
    /// </summary>
    ILog DcfLog { get; }

    IDtpLog Log(DtpLogLevel level, Exception exception, string message);

    IDtpLog Fatal(string message) => Log(DtpLogLevel.Error, null, message);
    IDtpLog Error(string message) => Log(DtpLogLevel.Error, null, message);
    IDtpLog Error(Exception exception) => Log(DtpLogLevel.Error, exception, null);
    IDtpLog Error(Exception exception, string message) => Log(DtpLogLevel.Error, exception, message);
    IDtpLog Warning(string message) => Log(DtpLogLevel.Warning, null, message);
    IDtpLog Warning(Exception exception) => Log(DtpLogLevel.Warning, exception, null);
    IDtpLog Warning(Exception exception, string message) => Log(DtpLogLevel.Warning, exception, message);
    IDtpLog Info(string message) => Log(DtpLogLevel.Info, null, message);
    IDtpLog Info(Exception exception) => Log(DtpLogLevel.Info, exception, null);
    IDtpLog Info(Exception exception, string message) => Log(DtpLogLevel.Info, exception, message);
    /// <summary>Ends a chain whose message was written at the level before: <c>log.Trace("...").Debug()</c>.</summary>
    IDtpLog Debug() => this;
    IDtpLog Debug(string message) => Log(DtpLogLevel.Debug, null, message);
    IDtpLog Debug(Exception exception) => Log(DtpLogLevel.Debug, exception, null);
    IDtpLog Debug(Exception exception, string message) => Log(DtpLogLevel.Debug, exception, message);
    IDtpLog Trace(string message) => Log(DtpLogLevel.Trace, null, message);
    IDtpLog Verbose(string message) => Trace(message);
    IDtpLog Trace(Exception exception) => Log(DtpLogLevel.Trace, exception, null);
    IDtpLog Trace(Exception exception, string message) => Log(DtpLogLevel.Trace, exception, message);
}

/// <summary>
/// The log that <see cref="Create"/> hands out: it writes through the client framework's log of the same name.
/// </summary>
public class DtpLog : IDtpLog
{
    protected DtpLog(string name)
    {
        Name = name;
        DcfLog = new FrameworkLog(name);
    }

    public string Name { get; }

    public ILog DcfLog { get; }

    public static IDtpLog Create(string name) => new DtpLog(name);

    public virtual IDtpLog Log(DtpLogLevel level, Exception exception, string message)
    {
        message ??= exception?.Message ?? string.Empty;
        switch (level)
        {
            case DtpLogLevel.Error when exception is not null: DcfLog.Error(exception, message); break;
            case DtpLogLevel.Error: DcfLog.Error(message); break;
            case DtpLogLevel.Warning when exception is not null: DcfLog.Warning(exception, message); break;
            case DtpLogLevel.Warning: DcfLog.Warning(message); break;
            case DtpLogLevel.Info: DcfLog.Info(exception is null ? message : $"{message} {exception}"); break;
            case DtpLogLevel.Debug when exception is not null: DcfLog.Debug(exception, message); break;
            case DtpLogLevel.Debug: DcfLog.Debug(message); break;
            default: DcfLog.Trace(exception is null ? message : $"{message} {exception}"); break;
        }

        return this;
    }
}

/// <summary>
/// Writes to an ordinary log, or to another one while the switch condition holds.
/// </summary>
public class SwitchableLog(IDtpLog log, IDtpLog switchedLog, Func<bool> switchCondition) : IDtpLog
{
    /// <summary>
    /// Switches while the process does not run as the local system account.
    /// </summary>
    public static bool SwitchWhenNotSystemContext()
    {
        if (!OperatingSystem.IsWindows())
        {
            return true;
        }

        using var identity = System.Security.Principal.WindowsIdentity.GetCurrent();
        return !identity.IsSystem;
    }

    public string Name => log.Name;

    public ILog DcfLog => log.DcfLog;

    public IDtpLog Log(DtpLogLevel level, Exception exception, string message)
    {
        (switchCondition() ? switchedLog : log).Log(level, exception, message);
        return this;
    }
}

/// <summary>
/// Wraps a log for a process that lacks the rights of the agent: entries are marked as coming from it.
/// </summary>
public class PrivilegedLog(IDtpLog log) : IDtpLog
{
    public string Name => log.Name;

    public ILog DcfLog => log.DcfLog;

    public IDtpLog Log(DtpLogLevel level, Exception exception, string message)
    {
        log.Log(level, exception, $"[{Environment.ProcessId}:{Environment.UserName}] {message}");
        return this;
    }
}
