using Torritix.TechHub.Common;
using Torritix.TechHub.Common.PluginInterfaces.Transmission;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;

namespace Torritix.TechHub.Transmission;

/// <summary>
/// The agent's transmission request handler, as client applications, the workflows and the orchestrator call it: a
/// registered client transmits a data unit, asks how its transmissions went and follows their status.
/// </summary>
public interface IClientRequestHandler : IInitializationNotificationSupport
{
    Task<bool> RegisterAsync(ClientAppId clientAppId, CancellationToken ct);

    Task<bool> UnregisterAsync(ClientAppId clientAppId, CancellationToken ct);

    Task RegisterObserverAsync(ClientAppId clientAppId, IObserver<TransmissionStatus> observer, CancellationToken ct);

    Task UnregisterObserverAsync(ClientAppId clientAppId, CancellationToken ct);

    Task<TransmissionId> TransmitDataAsync(ClientAppId clientAppId, BaseTransmissionData data, CancellationToken ct);

    /// <summary>
    /// Queues the data for transmission; the event time is when the data was made.
    /// </summary>
    Task<TransmissionId> TransmitDataAsync(ClientAppId clientAppId, BaseTransmissionData data, DateTime eventCreateTime, CancellationToken ct);

    Task<TransmissionStatus> QueryCurrentTransmissionStatusAsync(ClientAppId clientAppId, TransmissionId transmissionId, CancellationToken ct);
}
