/*
 * Two alert item types carry an alert's identity, its type, its score, an optional time window,
 * its input quality and the collection and analysis details it came from. The generic type wraps a
 * protobuf message `T` whose metadata provider is alert metadata, on top of `DatatypeItem<T>`. The
 * non-generic type builds on `DatatypeItem` and has the same alert fields but no typed message. In
 * both, `Clone` builds a new instance from every listed property and gives it its own copy of
 * `SerializedBlob`. The two detail sequences are assigned by reference, so a clone shares them
 * with the source.
 */
using Torritix.TechHub.Common.PluginInterfaces.Analytics;
using Torritix.TechHub.Metadata.Interfaces;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;
using Torritix.TechHub.Sdk.Metadata;
using Google.Protobuf;
using Newtonsoft.Json;

namespace Torritix.TechHub.Common;

/// <summary>
/// `T` must be a protobuf message with a public parameterless constructor and must supply alert
/// metadata. The score can only be set while the object is being built: through the four-argument
/// constructor, `Clone`'s initializer, or Json.NET writing the backing field.
/// </summary>
public class AlertDatatypeItem<T> : DatatypeItem<T>, IAlertDatatypeItem where T : class, IMessage<T>, IMetadataProvider<IAlertDatatypeMetadata>, new()
{
    /// <summary>
    /// Json.NET reads and writes the score through this private field under the name `AlertScore`.
    /// The public property is `[JsonIgnore]`, so the value appears once in JSON, and
    /// deserialization can set it even though the property has only a private init accessor.
    /// </summary>
    [JsonProperty("AlertScore")]
    private double? _alertScore;

    /// <inheritdoc />
    public double InputQuality { get; set; } = 0;

    /// <inheritdoc />
    [JsonIgnore]
    public double? AlertScore { get => _alertScore; private init => _alertScore = value; }

    /// <inheritdoc />
    public AlertId AlertId { get; set; }

    /// <inheritdoc />
    public Metadata.Interfaces.AlertType AlertType { get; set; }

    /// <inheritdoc />
    public ComputedAlertType ComputedAlertType { get; set; }

    /// <inheritdoc />
    public AlertParameterType AlertParameterType { get; set; }

    /// <inheritdoc />
    public DateTimeOffset? FromTime { get; set; }

    /// <inheritdoc />
    public DateTimeOffset? ToTime { get; set; }

    /// <inheritdoc />
    public IEnumerable<(DatatypeId DatatypeId, CollectionInfo CollectionInfo)>? CollectionDetails { get; set; }

    /// <inheritdoc />
    public IEnumerable<(DatatypeId DatatypeId, AnalysisInfo AnalysisInfo)>? AnalysisDetails { get; set; }

    /// <inheritdoc />
    public AlertDatatypeItem(T value, ItemId itemId, DateTimeOffset timestamp) : this(value, itemId, timestamp, alertScore: null) {}

    /// <inheritdoc />
    public AlertDatatypeItem(T value, ItemId itemId, DateTimeOffset timestamp, double? alertScore) : base(value, itemId, timestamp)
    {
        // Calling the private init accessor from inside the constructor is allowed. The
        // three-argument constructor passes null here, so its items have no score.
        AlertScore = alertScore;
    }

    /// <summary>
    /// Json.NET uses this constructor to create an empty instance before filling in properties and
    /// the annotated field. `Clone` also uses it, through its object initializer.
    /// </summary>
    [JsonConstructor]
    private AlertDatatypeItem() { }

    /// <inheritdoc />
    public object Clone() => new AlertDatatypeItem<T>
    {
        AlertId = AlertId,
        AlertScore = AlertScore,
        AlertType = AlertType,
        ComputedAlertType = ComputedAlertType,
        AlertParameterType = AlertParameterType,
        CollectionDetails = CollectionDetails,
        AnalysisDetails = AnalysisDetails,
        FromTime = FromTime,
        ToTime = ToTime,
        InputQuality = InputQuality,
        ItemId = ItemId,
        PluginId = PluginId,
        PluginVersion = PluginVersion,
        SerializedBlob = (byte[])SerializedBlob.Clone(),
        Timestamp = Timestamp
    };
}

/// <summary>
/// Uses an empty primary constructor, so it can be created with no arguments. Here `AlertScore` is
/// a plain init-only auto property with no field mapping, so Json.NET handles it directly under its
/// own name.
/// </summary>
public class AlertDatatypeItem(): DatatypeItem, IAlertDatatypeItem
{
    /// <inheritdoc />
    public double InputQuality { get; set; } = 0;

    /// <inheritdoc />
    public double? AlertScore { get; init; }

    /// <inheritdoc />
    public AlertId AlertId { get; set; }

    /// <inheritdoc />
    public Metadata.Interfaces.AlertType AlertType { get; set; }

    /// <inheritdoc />
    public ComputedAlertType ComputedAlertType { get; set; }

    /// <inheritdoc />
    public AlertParameterType AlertParameterType { get; set; }

    /// <inheritdoc />
    public DateTimeOffset? FromTime { get; set; }

    /// <inheritdoc />
    public DateTimeOffset? ToTime { get; set; }

    /// <inheritdoc />
    public IEnumerable<(DatatypeId DatatypeId, CollectionInfo CollectionInfo)>? CollectionDetails { get; set; }

    /// <inheritdoc />
    public IEnumerable<(DatatypeId DatatypeId, AnalysisInfo AnalysisInfo)>? AnalysisDetails { get; set; }

    /// <inheritdoc />
    public object Clone() => new AlertDatatypeItem
    {
        AlertId = AlertId,
        AlertScore = AlertScore,
        AlertType = AlertType,
        ComputedAlertType = ComputedAlertType,
        AlertParameterType = AlertParameterType,
        CollectionDetails = CollectionDetails,
        AnalysisDetails = AnalysisDetails,
        FromTime = FromTime,
        ToTime = ToTime,
        InputQuality = InputQuality,
        ItemId = ItemId,
        PluginId = PluginId,
        PluginVersion = PluginVersion,
        SerializedBlob = (byte[])SerializedBlob.Clone(),
        Timestamp = Timestamp
    };
}
