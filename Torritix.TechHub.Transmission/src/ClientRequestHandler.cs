using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.PluginInterfaces.Transmission;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.Utilities.BaseClasses;

namespace Torritix.TechHub.Transmission;

/// <summary>
/// The transmission request handler that client applications and the workflows call: a registered client's data
/// is handed to the transmission manager, and the client is subscribed to its status.
/// </summary>
[DtpPlugin("{1c7af1c7-95e9-4db4-b049-7350c2f82a2a}", "Transmission Client Request Handler Plugin", "Server-side client SDK for the transmission of telemetry")]
[DtpPublisher]
[PluginRequires(Id = "{f92f513c-78cd-46ca-88a3-8dca12e24ae0}", Version = "3.6.7.9056", AllowDynamicResolving = true)]
[PublishedInterface(typeof(IClientRequestHandler))]
public class ClientRequestHandler(IAgent agent) : BaseClientRequestHandler<ITransmissionManager>(agent, "TransmissionCRH"), IClientRequestHandler
{
    public async Task<TransmissionId> TransmitDataAsync(ClientAppId clientAppId, BaseTransmissionData data, CancellationToken ct)
    {
        await ValidateClientRegisteredAsync(clientAppId, ct).ConfigureAwait(false);
        var transmissionId = await DataManager.TransmitDataAsync(data, ct).ConfigureAwait(false);
        await DataManager.SubscribeToTransmissionUpdatesAsync(clientAppId, transmissionId, ct).ConfigureAwait(false);
        return transmissionId;
    }

    public async Task<TransmissionId> TransmitDataAsync(ClientAppId clientAppId, BaseTransmissionData data, DateTime eventCreateTime, CancellationToken ct)
    {
        await ValidateClientRegisteredAsync(clientAppId, ct).ConfigureAwait(false);
        var transmissionId = await DataManager.TransmitDataAsync(data, eventCreateTime, ct).ConfigureAwait(false);
        await DataManager.SubscribeToTransmissionUpdatesAsync(clientAppId, transmissionId, ct).ConfigureAwait(false);
        return transmissionId;
    }

    public async Task RegisterObserverAsync(ClientAppId clientAppId, IObserver<TransmissionStatus> observer, CancellationToken ct)
    {
        await ValidateClientRegisteredAsync(clientAppId, ct).ConfigureAwait(false);
        await DataManager.RegisterObserverAsync(clientAppId, observer, ct).ConfigureAwait(false);
    }

    public Task UnregisterObserverAsync(ClientAppId clientAppId, CancellationToken ct) => DataManager.UnregisterObserverAsync(clientAppId, ct);

    public async Task<TransmissionStatus> QueryCurrentTransmissionStatusAsync(ClientAppId clientAppId, TransmissionId transmissionId, CancellationToken ct)
    {
        await ValidateClientRegisteredAsync(clientAppId, ct).ConfigureAwait(false);
        return await DataManager.QueryCurrentTransmissionStatusAsync(clientAppId, transmissionId, ct).ConfigureAwait(false);
    }
}
