using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;

namespace Torritix.TechHub.Common;

/// <summary>
/// What every transmission carries: who asks for it, how it is sent, and metadata about its payload.
/// </summary>
[Serializable]
public abstract class BaseTransmissionData
{
    private readonly List<string> _cachedFiles = [];

    protected BaseTransmissionData(ClientInformation clientInfo, BaseTransmissionConfiguration configuration,
        Dictionary<string, string> customPayloadMetadata)
    {
        ClientInfo = clientInfo;
        Configuration = configuration;
        CustomPayloadMetadata = customPayloadMetadata != null ? new Dictionary<string, string>(customPayloadMetadata) : [];
    }

    /// <summary>
    /// The id of this data; a new one unless the data is read back.
    /// </summary>
    public TransmissionId Id { get; init; } = GuidIdentifier<TransmissionId>.New();

    /// <summary>
    /// When the data was created, where known.
    /// </summary>
    public DateTimeOffset? CreationTime { get; set; }

    public ClientInformation ClientInfo { get; }

    public virtual BaseTransmissionConfiguration Configuration { get; }

    /// <summary>
    /// Metadata sent along with the payload.
    /// </summary>
    public Dictionary<string, string> CustomPayloadMetadata { get; }

    /// <summary>
    /// Files written for this data that must stay until it is transmitted.
    /// </summary>
    public virtual IReadOnlyCollection<string> GetCachedFiles() => _cachedFiles;

    public void AddCachedFile(string path) => _cachedFiles.Add(path);
}
