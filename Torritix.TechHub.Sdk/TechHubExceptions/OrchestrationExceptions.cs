using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Exceptions;

namespace Torritix.TechHub.Exceptions;

/// <summary>
/// No transmission record of the bundle could be found.
/// </summary>
public class BundleHistoryNotFoundException(BundleId bundleId, string message, Exception innerException = null)
    : DtpException(message, innerException)
{
    public BundleId BundleId { get; } = bundleId;
}

/// <summary>
/// The orchestrator's executor for collection, analytics or transmission has no request handler yet.
/// </summary>
public class ExecutorNotInitializedException(string message) : DtpException(message);

/// <summary>
/// The client already follows the alerts of this datatype and item.
/// </summary>
public class ExecutorAlreadySubscribeAlertException(string message) : DtpException(message);
