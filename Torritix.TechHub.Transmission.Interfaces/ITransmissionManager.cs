using System.Security;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.PluginInterfaces.Transmission;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;

namespace Torritix.TechHub.Transmission;

/// <summary>
/// Whether data units are anonymized before transmission. The configuration manager calls the enabled mode
/// Anonymized; both names are one value.
/// </summary>
public enum TransmissionPrivacyMode
{
    Disabled = 0,
    Enabled = 1,
    Anonymized = Enabled,
}

/// <summary>
/// A proxy that the user set for the transmissions.
/// </summary>
public class NetworkProxySettings
{
    public string Host { get; set; }

    public int Port { get; set; }

    public string Username { get; set; }

    public SecureString Password { get; set; }

    public string Domain { get; set; }
}

/// <summary>
/// Queues transmission data, has it privatized and sends it through the transmitters; tells the clients how their
/// transmissions stand.
/// </summary>
public interface ITransmissionManager : IAgentPlugin, IFrameworkPlugin, IInitializationNotificationSupport, IDisposable
{
    Task<TransmissionId> TransmitDataAsync(BaseTransmissionData data, CancellationToken ct);

    Task<TransmissionId> TransmitDataAsync(BaseTransmissionData data, DateTimeOffset eventCreateTime, CancellationToken ct);

    Task RegisterObserverAsync(ClientAppId clientAppId, IObserver<TransmissionStatus> observer, CancellationToken ct = default);

    Task SubscribeToTransmissionUpdatesAsync(ClientAppId clientAppId, TransmissionId transmissionId, CancellationToken ct = default);

    Task UnsubscribeFromTransmissionUpdatesAsync(ClientAppId clientAppId, TransmissionId transmissionId, CancellationToken ct = default);

    Task UnregisterObserverAsync(ClientAppId clientAppId, CancellationToken ct = default);

    Task<IEnumerable<TransmissionStatus>> GetCurrentTransmissionStatusAsync(ClientAppId clientAppId, CancellationToken ct);

    Task<TransmissionStatus> QueryCurrentTransmissionStatusAsync(ClientAppId clientAppId, TransmissionId transmissionId, CancellationToken ct);

    Task<TransmissionStatus> CancelTransmissionAsync(ClientAppId clientAppId, TransmissionId transmissionId, CancellationToken cancellationToken);

    Task ApplyProxySettingsAsync(NetworkProxySettings proxySettings, CancellationToken ct);

    Task ResetProxySettingsAsync(CancellationToken ct);

    Task SetTransmissionPrivacyModeAsync(TransmissionPrivacyMode privacyMode, CancellationToken cancellationToken);

    Task<TransmissionPrivacyMode> GetTransmissionPrivacyModeAsync(CancellationToken ct);
}
