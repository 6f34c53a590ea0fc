namespace Torritix.TechHub.Common.NonTransmissionReasons;

/// <summary>
/// Why a scheduled transmission did not happen; one class per <see cref="NonTransmissionReasonKind"/>.
/// </summary>
public abstract class NonTransmissionReason
{
    public string Name => GetType().Name;

    public override string ToString() => Name;
}

public sealed class NoTelemetryConsent : NonTransmissionReason;

public sealed class NoUploadableData : NonTransmissionReason;

public sealed class DtpInternalError : NonTransmissionReason;

public sealed class NotAttempted : NonTransmissionReason;

public sealed class NightlyReportNotAvailable : NonTransmissionReason;
