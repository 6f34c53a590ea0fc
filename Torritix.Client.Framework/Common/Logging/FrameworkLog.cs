namespace Torritix.Client.Framework.Common.Logging;

/// <summary>
/// The framework's log: one line per message on standard output, "time level [id] message".
/// </summary>
public class FrameworkLog : ILog
{
    private static readonly object Sync = new object();

    public FrameworkLog(string logId)
    {
        LogId = logId;
    }

    public string LogId { get; }

    public void Trace(string message, params object[] args) => Write("TRACE", null, message, args);

    public void Debug(string message, params object[] args) => Write("DEBUG", null, message, args);

    public void Debug(Exception exception, string message, params object[] args) => Write("DEBUG", exception, message, args);

    public void Info(string message, params object[] args) => Write("INFO", null, message, args);

    public void Warning(string message, params object[] args) => Write("WARN", null, message, args);

    public void Warning(Exception exception, string message, params object[] args) => Write("WARN", exception, message, args);

    public void Error(string message, params object[] args) => Write("ERROR", null, message, args);

    public void Error(Exception exception, string message, params object[] args) => Write("ERROR", exception, message, args);

    public void Dump(string text) => Write("DUMP", null, text, null);

    private void Write(string level, Exception exception, string message, object[] args)
    {
        string text = args is { Length: > 0 } ? string.Format(message, args) : message;
        if (exception != null)
        {
            text += " " + exception;
        }

        lock (Sync)
        {
            Console.Out.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {level} [{LogId}] {text}");
        }
    }
}
