namespace Torritix.Client.Framework.Common;

/// <summary>
/// Log of a plugin or console; messages take string.Format arguments.
/// </summary>
public interface ILog
{
    void Trace(string message, params object[] args);

    void Debug(string message, params object[] args);

    void Debug(Exception exception, string message, params object[] args);

    void Info(string message, params object[] args);

    void Warning(string message, params object[] args);

    void Warning(Exception exception, string message, params object[] args);

    void Error(string message, params object[] args);

    void Error(Exception exception, string message, params object[] args);

    /// <summary>
    /// Writes a block of diagnostic text as it is.
    /// </summary>
    void Dump(string text);
}
