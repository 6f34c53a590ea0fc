using Torritix.TechHub.Sdk.Metadata;

namespace Torritix.TechHub.Metadata.Interfaces;

/// <summary>
/// The typed parameters of an alert subscription; each alert datatype names its own type.
/// </summary>
public interface IAlertParameters
{
}

public enum AlertType
{
    FaultAlert,
    Custom,
}

/// <summary>
/// Analysis datatype metadata carries the rules of the collected data the analysis reads.
/// </summary>
public interface IAnalysisDatatypeMetadata : IDatatypeMetadata, IDependencyRules
{
}
