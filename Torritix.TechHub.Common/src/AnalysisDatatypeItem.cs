/*
 * Two analysis item types carry an analysis's identity and type, a required time window, its input
 * quality, an optional score and the collection details it used. The generic type wraps a protobuf
 * message `T` that supplies analysis metadata, on top of `DatatypeItem<T>`. The non-generic type
 * builds on `DatatypeItem`. Unlike the alert items, `FromTime` and `ToTime` are not nullable, and
 * there are no analysis details. `Clone` copies each property, duplicates the `SerializedBlob`
 * array and shares `CollectionDetails` by reference.
 */
using Torritix.TechHub.Metadata.Interfaces;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;
using Torritix.TechHub.Sdk.Metadata;
using Google.Protobuf;
using Newtonsoft.Json;
using Torritix.TechHub.Common.PluginInterfaces.Analytics;

namespace Torritix.TechHub.Common;

/// <summary>
/// The analysis score is init-only. It is set by the four-argument constructor, by `Clone`, or by
/// Json.NET through the backing field. `InputQuality` has no initializer, so it starts at 0.
/// </summary>
public class AnalysisDatatypeItem<T> : DatatypeItem<T>, IAnalysisDatatypeItem where T : class, IMessage<T>, IMetadataProvider<IAnalysisDatatypeMetadata>, new()
{
    /// <summary>
    /// Json.NET serializes the score under the name `AnalysisScore` through this private field,
    /// while the public property is ignored. This lets deserialization restore the score despite
    /// the private init accessor.
    /// </summary>
    [JsonProperty("AnalysisScore")]
    private double? _analysisScore;
    /// <inheritdoc />
    public IEnumerable<(DatatypeId DatatypeId, CollectionInfo CollectionInfo)>? CollectionDetails { get; set; }
    /// <inheritdoc />
    public AnalysisId AnalysisId { get; set; }
    /// <inheritdoc />
    public DateTimeOffset FromTime { get; set; }
    /// <inheritdoc />
    public DateTimeOffset ToTime { get; set; }
    /// <inheritdoc />
    public AnalysisType AnalysisType { get; set; }
    /// <inheritdoc />
    public double InputQuality { get; set; }
    /// <inheritdoc />
    [JsonIgnore]
    public double? AnalysisScore { get => _analysisScore; private init => _analysisScore = value; }

    /// <inheritdoc />
    public AnalysisDatatypeItem(T value, ItemId itemId, DateTimeOffset timestamp) : this(value, itemId, timestamp, analysisScore: null) { }

    /// <inheritdoc />
    public AnalysisDatatypeItem(T value, ItemId itemId, DateTimeOffset timestamp, double? analysisScore) : base(value, itemId, timestamp)
    {
        // The three-argument constructor forwards a null score, so its items have no analysis
        // score.
        AnalysisScore = analysisScore;
    }

    /// <summary>
    /// Json.NET and `Clone` use this empty constructor and then assign members afterwards.
    /// </summary>
    [JsonConstructor]
    private AnalysisDatatypeItem() { }

    /// <inheritdoc />
    public object Clone() => new AnalysisDatatypeItem<T>
    {
        AnalysisId = AnalysisId,
        AnalysisScore = AnalysisScore,
        AnalysisType = AnalysisType,
        CollectionDetails = CollectionDetails,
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
/// A non-generic counterpart with a public parameterless primary constructor. Its `AnalysisScore`
/// is an ordinary init-only auto property, so Json.NET handles it by its own name.
/// </summary>
public class AnalysisDatatypeItem(): DatatypeItem, IAnalysisDatatypeItem
{
    /// <inheritdoc />
    public IEnumerable<(DatatypeId DatatypeId, CollectionInfo CollectionInfo)>? CollectionDetails { get; set; }
    /// <inheritdoc />
    public AnalysisId AnalysisId { get; set; }
    /// <inheritdoc />
    public DateTimeOffset FromTime { get; set; }
    /// <inheritdoc />
    public DateTimeOffset ToTime { get; set; }
    /// <inheritdoc />
    public AnalysisType AnalysisType { get; set; }
    /// <inheritdoc />
    public double InputQuality { get; set; }
    /// <inheritdoc />
    public double? AnalysisScore { get; init; }

    /// <inheritdoc />
    public object Clone() => new AnalysisDatatypeItem
    {
        AnalysisId = AnalysisId,
        AnalysisScore = AnalysisScore,
        AnalysisType = AnalysisType,
        CollectionDetails = CollectionDetails,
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
