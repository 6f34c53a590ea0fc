using Torritix.TechHub.Common.PluginInterfaces.Analytics;
using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Analytics.Interfaces;

/// <summary>
/// Computes analysis datatypes through the analyzer plugins that support them.
/// </summary>
public interface IAnalysisManager
{
    /// <summary>
    /// Runs the analyzer of the datatype on the collected items of its dependencies in the range, stores the results
    /// for the client and hands them back.
    /// </summary>
    Task<IEnumerable<IAnalysisDatatypeItem>> AnalyzeAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId,
        DateTimeOffset fromTime, DateTimeOffset toTime, CancellationToken ct);
}
