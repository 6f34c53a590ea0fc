using Torritix.TechHub.Common;
using Torritix.TechHub.Common.PluginInterfaces.Transmission;
using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Transmission;

/// <summary>
/// The agent's transmission request handler, as client applications and the workflows call it: a registered client
/// transmits a data unit and asks how its transmissions went.
/// </summary>
public interface IClientRequestHandler
{
    Task<bool> RegisterAsync(ClientAppId clientAppId, CancellationToken ct);

    Task<TransmissionId> TransmitDataAsync(ClientAppId clientAppId, BaseTransmissionData data, CancellationToken ct);

    Task<TransmissionStatus> QueryCurrentTransmissionStatusAsync(ClientAppId clientAppId, TransmissionId transmissionId, CancellationToken ct);
}
