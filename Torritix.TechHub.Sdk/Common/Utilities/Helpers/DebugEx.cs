using System.Runtime.CompilerServices;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;

namespace Torritix.TechHub.Sdk.Common.Utilities.Helpers;

/// <summary>
/// Logs the entry into a scope and, when the returned object is disposed, its exit with the time spent.
/// </summary>
public class DebugEx(IDtpLog log)
{
    public IDisposable TraceEntryAndExit([CallerMemberName] string name = "") => new Scope(log, DtpLogLevel.Trace, name);

    public IDisposable DebugEntryAndExit([CallerMemberName] string name = "") => new Scope(log, DtpLogLevel.Debug, name);

    private sealed class Scope : IDisposable
    {
        private readonly IDtpLog _log;
        private readonly DtpLogLevel _level;
        private readonly string _name;
        private readonly long _start = System.Diagnostics.Stopwatch.GetTimestamp();

        public Scope(IDtpLog log, DtpLogLevel level, string name)
        {
            (_log, _level, _name) = (log, level, name);
            _log?.Log(_level, null, $"{_name} IN");
        }

        public void Dispose() =>
            _log?.Log(_level, null, $"{_name} OUT ({System.Diagnostics.Stopwatch.GetElapsedTime(_start).TotalMilliseconds:F0} ms)");
    }
}

/// <summary>
/// Base of the classes that trace their methods through a <see cref="Helpers.DebugEx"/> on their log.
/// </summary>
public abstract class DebugExProperty
{
    protected DebugExProperty(IDtpLog log) => DebugEx = new DebugEx(log);

    protected DebugEx DebugEx { get; }
}
