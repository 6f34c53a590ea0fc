using Torritix.TechHub.Metadata.Interfaces;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Common.PluginInterfaces.Analytics;

/// <summary>
/// The collected sample an analysis or alert was computed from.
/// </summary>
public record CollectionInfo(CollectionId CollectionId, ItemId ItemId, DateTimeOffset Timestamp);

/// <summary>
/// The analysis an alert was computed from.
/// </summary>
public record AnalysisInfo(AnalysisId AnalysisId, ItemId ItemId, DateTimeOffset Timestamp);

public enum AnalysisType
{
    Scheduled,
    OnDemand,
}

public enum ComputedAlertType
{
    None,
    Raised,
    Cleared,
}

public enum AlertParameterType
{
    Default,
    Custom,
}

/// <summary>
/// An analysis result item.
/// </summary>
public interface IAnalysisDatatypeItem : IDatatypeItem, ICloneable
{
    IEnumerable<(DatatypeId DatatypeId, CollectionInfo CollectionInfo)> CollectionDetails { get; set; }

    AnalysisId AnalysisId { get; set; }

    DateTimeOffset FromTime { get; set; }

    DateTimeOffset ToTime { get; set; }

    AnalysisType AnalysisType { get; set; }

    double InputQuality { get; set; }

    double? AnalysisScore { get; }
}

/// <summary>
/// An alert item.
/// </summary>
public interface IAlertDatatypeItem : IDatatypeItem, ICloneable
{
    double InputQuality { get; set; }

    double? AlertScore { get; }

    AlertId AlertId { get; set; }

    AlertType AlertType { get; set; }

    ComputedAlertType ComputedAlertType { get; set; }

    AlertParameterType AlertParameterType { get; set; }

    DateTimeOffset? FromTime { get; set; }

    DateTimeOffset? ToTime { get; set; }

    IEnumerable<(DatatypeId DatatypeId, CollectionInfo CollectionInfo)> CollectionDetails { get; set; }

    IEnumerable<(DatatypeId DatatypeId, AnalysisInfo AnalysisInfo)> AnalysisDetails { get; set; }
}
