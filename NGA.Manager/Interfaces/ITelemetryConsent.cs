namespace NGA.Manager.Interfaces;

/// <summary>
/// Whether the user consented to the transmission of telemetry.
/// </summary>
public interface ITelemetryConsent
{
    /// <summary>
    /// Raised when the consent is given or withdrawn.
    /// </summary>
    event EventHandler TelemetryConsentChanged;

    /// <exception cref="GetTelemetryConsentException">The consent could not be read.</exception>
    Task<TelemetryConsentResult> GetTelemetryConsentAsync(CancellationToken ct = default);
}

/// <summary>
/// The answer of <see cref="ITelemetryConsent.GetTelemetryConsentAsync"/>.
/// </summary>
public class TelemetryConsentResult
{
    public TelemetryConsentResult(bool telemetryConsentValue)
    {
        TelemetryConsentValue = telemetryConsentValue;
    }

    public bool TelemetryConsentValue { get; }
}

/// <summary>
/// The telemetry consent could not be read.
/// </summary>
public class GetTelemetryConsentException : Exception
{
    public GetTelemetryConsentException(string message, Exception innerException = null) : base(message, innerException) { }
}
