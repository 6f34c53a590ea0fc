using System.Net;
using System.Net.Http.Headers;
using System.Text;
using Google.Protobuf;
using Newtonsoft.Json;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.PluginInterfaces.Transmission.Interfaces;
using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Transmission.Astra;

/// <summary>
/// Uploads each transmission data unit as one JSON bundle to the telemetry server: POST
/// <c>{server}bundles/{transmissionId}</c>. The server is the one the <c>TORRITIX_TELEMETRY_SERVER</c> setting
/// (environment) names, else the Astra agent server of the server config plugin (022). A refused or failed upload is
/// retried later; a request the server can't take is dropped.
/// </summary>
[Plugin("{6B0F8E29-3C47-4E0A-9F5C-2D8A1B7E4C31}", "Astra Transmitter Plugin", Version = "3.6.7.9056", Description = "Uploads transmission data to the telemetry server")]
[PluginRequires(Id = "c35a641a-00d6-4829-a3ca-224eb2e904ae", Version = "1.0.0")]
public class AstraTransmitter : BaseAgentPlugin, ITransmitter
{
    public const string ServerSetting = "TORRITIX_TELEMETRY_SERVER";
    private static readonly TimeSpan RetryWait = TimeSpan.FromMinutes(15);

    private readonly JsonSerializerSettings _jsonSettings = new() { Formatting = Formatting.None, NullValueHandling = NullValueHandling.Ignore };
    private NetworkSettings _networkSettings;
    private SystemEnvelope _systemEnvelope;
    private HttpClient _client;

    public AstraTransmitter(IAgent agent)
        : base(agent, "AstraTransmitter")
    {
    }

    public Transmitter TransmitterSupport => Transmitter.Astra;

    public Uri ServerUri => Environment.GetEnvironmentVariable(ServerSetting) is { Length: > 0 } server
        ? new Uri(server)
        : Agent.PluginManager.FindPluginByType<IAstraServerConfig>().GetServerUri().Item1;

    public void Initialize(SystemEnvelope systemEnvelope, NetworkSettings networkSettings)
    {
        _systemEnvelope = systemEnvelope;
        _networkSettings = networkSettings;
        _client?.Dispose();
        _client = new HttpClient(new HttpClientHandler { Proxy = networkSettings?.WebProxy, UseProxy = networkSettings?.WebProxy != null });
    }

    public Task<ITransmissionResultAction> TransmitDataAsync(TransmissionDataUnit<TransmissionData> dataUnit, CancellationToken ct)
        => UploadAsync(dataUnit.Id, dataUnit, ct);

    public Task<ITransmissionResultAction> TransmitDataAsync(TransmissionDataUnit<AggregateTransmissionData> dataUnit, CancellationToken ct)
        => UploadAsync(dataUnit.Id, dataUnit, ct);

    private async Task<ITransmissionResultAction> UploadAsync(TransmissionId id, TransmissionDataUnit dataUnit, CancellationToken ct)
    {
        if (_client == null)
        {
            return new TransmissionAction.RetryLater("The transmitter is not initialized") { MinimumWaitTime = RetryWait };
        }

        if (_networkSettings?.AllowedNetworkTraffic == NetworkTrafficRules.None)
        {
            return new TransmissionAction.RetryLater("Network traffic is not allowed") { MinimumWaitTime = RetryWait };
        }

        var bundle = new
        {
            dataUnit.Id,
            dataUnit.CreationTime,
            FormatVersion = dataUnit.FormatVersion.ToString(),
            System = _systemEnvelope?.SystemInformation is IMessage system ? JsonFormatter.Default.Format(system) : null,
            OperatingSystem = _systemEnvelope?.OperatingSystemInformation is IMessage os ? JsonFormatter.Default.Format(os) : null,
            dataUnit.Data,
        };
        using var content = new StringContent(JsonConvert.SerializeObject(bundle, _jsonSettings), Encoding.UTF8);
        content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
        try
        {
            using var response = await _client.PostAsync(new Uri(ServerUri, $"bundles/{id.Guid:D}"), content, ct).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return new TransmissionAction.Success($"Uploaded to {ServerUri} ({(int)response.StatusCode})");
            }

            string message = $"The server answered {(int)response.StatusCode} {response.ReasonPhrase}";
            Log.Warning("Upload of {0}: {1}", id, message);
            return (int)response.StatusCode >= 500 || response.StatusCode is HttpStatusCode.RequestTimeout or HttpStatusCode.TooManyRequests
                ? new TransmissionAction.RetryLater(message) { MinimumWaitTime = RetryWait }
                : new TransmissionAction.Ignore(message);
        }
        catch (HttpRequestException e)
        {
            Log.Warning(e, "Upload of {0} failed", id);
            return new TransmissionAction.RetryLater(e.Message) { MinimumWaitTime = RetryWait, RefreshProxy = true };
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _client?.Dispose();
        }
    }
}
