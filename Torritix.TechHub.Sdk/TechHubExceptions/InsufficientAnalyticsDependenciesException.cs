using Torritix.TechHub.Sdk.Exceptions;

namespace Torritix.TechHub.Exceptions;

/// <summary>
/// An analysis lacks the collected data it depends on.
/// </summary>
public class InsufficientAnalyticsDependenciesException : DtpException
{
    public InsufficientAnalyticsDependenciesException(string message) : base(message) { }

    public InsufficientAnalyticsDependenciesException(string message, Exception innerException) : base(message, innerException) { }
}
