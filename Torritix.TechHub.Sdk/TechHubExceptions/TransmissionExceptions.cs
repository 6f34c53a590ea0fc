using Torritix.TechHub.Sdk.Exceptions;

namespace Torritix.TechHub.Exceptions;

/// <summary>
/// The user did not consent to the transmission of telemetry, and nothing else allows this transmission.
/// </summary>
public class NoTelemetryConsentException(string message) : DtpException(message);

/// <summary>
/// No transmission with this id is known.
/// </summary>
public class TransmissionIdNotFoundException(string message) : DtpException(message);
