using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Sdk.Common.Utilities.Logging;

/// <summary>
/// Log entries about one datatype, marked with its id.
/// </summary>
public static class DatatypeLogExtensions
{
    public static IDtpLog Trace(this IDtpLog log, DatatypeId datatypeId, string message) => log.Trace($"[{datatypeId}] {message}");

    public static IDtpLog Debug(this IDtpLog log, DatatypeId datatypeId, Exception exception, string message) => log.Debug(exception, $"[{datatypeId}] {message}");

    public static IDtpLog Warning(this IDtpLog log, DatatypeId datatypeId, string message) => log.Warning($"[{datatypeId}] {message}");

    public static IDtpLog Error(this IDtpLog log, DatatypeId datatypeId, string message) => log.Error($"[{datatypeId}] {message}");
}
