using Torritix.DTM.Common;
using Torritix.TechHub.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Sdk.Common.PluginInterfaces;

/// <summary>
/// The application that asks for a transmission.
/// </summary>
public record ClientInformation(ClientAppId ClientAppId, string ClientName, string ClientVersion);

/// <summary>
/// How sensitive transmitted data is; a higher value is more sensitive.
/// </summary>
public enum DataClassificationId
{
    None = 0,
    Pseudo = 1,
    Commercial = 2,
    Confidential = 3,
}

/// <summary>
/// How a transmission is sent: its priority and options.
/// </summary>
public class BaseTransmissionConfiguration(Priority priority, TransmissionOptions options)
{
    public Priority Priority { get; } = priority;

    public TransmissionOptions Options { get; } = options;
}

/// <summary>
/// The configuration of a single transmission: the schema its payload follows, its classification and signer.
/// </summary>
public class TransmissionConfiguration(int schemaId, string schemaVersion, DataClassificationId dataClassificationId,
    Priority priority, string thumbprint, TransmissionOptions options) : BaseTransmissionConfiguration(priority, options)
{
    public int SchemaId { get; } = schemaId;

    public string SchemaVersion { get; } = schemaVersion;

    public DataClassificationId DataClassificationId { get; } = dataClassificationId;

    public string Thumbprint { get; } = thumbprint;

    /// <summary>
    /// A configuration whose thumbprint is the signing certificate's hash, written in hexadecimal.
    /// </summary>
    public TransmissionConfiguration(int schemaId, int schemaVersion, DataClassificationId dataClassificationId, Priority priority,
        byte[] thumbprint, TransmissionOptions options)
        : this(schemaId, schemaVersion.ToString(System.Globalization.CultureInfo.InvariantCulture), dataClassificationId, priority,
            thumbprint == null ? null : Convert.ToHexString(thumbprint), options)
    {
    }
}

/// <summary>
/// The items of one datatype in a transmission, with the outcome of their collection.
/// </summary>
public class PayloadUnit(DatatypeId datatypeId, IEnumerable<IDatatypeItem> content,
    DataClassificationId dataClassificationId = DataClassificationId.None, ClientAppId[] clientAppIds = null)
{
    public DatatypeId DatatypeId { get; } = datatypeId;

    public IEnumerable<IDatatypeItem> Content { get; } = content;

    public DataClassificationId DataClassificationId { get; } = dataClassificationId;

    public ClientAppId[] ClientAppIds { get; } = clientAppIds;

    public PayloadStatus Status { get; init; }

    /// <summary>
    /// Whether the unit's content could be collected.
    /// </summary>
    public abstract record PayloadStatus;

    public sealed record Success : PayloadStatus;

    public sealed record Failure(string Reason = null) : PayloadStatus;
}
