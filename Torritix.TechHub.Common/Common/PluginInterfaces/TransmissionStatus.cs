using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Common.PluginInterfaces.Transmission;

/// <summary>
/// Where a transmission stands, as told to the client that asked for it.
/// </summary>
public record TransmissionStatus(TransmissionId Id, Transmitter Transmitter, TransmissionState State, string Message = null, DateTimeOffset? NotificationTime = null);

public enum TransmissionState
{
    Pending,
    Queued,
    Active,
    Transmitted,
    Completed,
    Failed,
    Cancelled,
    InstructedToRetryLater,
}
