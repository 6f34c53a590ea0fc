namespace Torritix.TechHub.Sdk.Exceptions;

/// <summary>
/// An exception as data: its type and message, handed back with a result instead of thrown.
/// </summary>
public record DtpFault(string ExceptionType, string Message);

public static class DtpFaultExtensions
{
    public static DtpFault ToDtpFault(this Exception exception) =>
        exception is null ? null : new DtpFault(exception.GetType().Name, exception.Message);
}
