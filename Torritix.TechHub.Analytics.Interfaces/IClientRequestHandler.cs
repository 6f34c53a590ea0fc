using Torritix.TechHub.Common;
using Torritix.TechHub.Common.PluginInterfaces.Analytics;
using Torritix.TechHub.Sdk.Common.DataManager;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;

namespace Torritix.TechHub.Analytics;

/// <summary>
/// The agent's analytics request handler, as client applications and the workflows call it: analyses and alerts
/// are run for a registered client and their stored results read back.
/// </summary>
public partial interface IClientRequestHandler : IInitializationNotificationSupport
{
    Task<bool> RegisterAsync(ClientAppId clientAppId, CancellationToken ct);

    /// <summary>
    /// Computes the analysis datatype from the collected items of the range, stores the results and hands them back.
    /// </summary>
    IAsyncEnumerable<IAnalysisDatatypeItem> RunCustomAnalysisAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId,
        DateTimeOffset fromTime, DateTimeOffset toTime, CancellationToken ct);

    /// <summary>
    /// Computes the alert datatype over the range and hands the alerts back.
    /// </summary>
    Task<IEnumerable<IAlertDatatypeItem>> RunDefaultAlertAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId,
        DateTimeOffset fromTime, DateTimeOffset toTime, CancellationToken ct);

    IAsyncEnumerable<IAnalysisDatatypeItem> RetrieveAnalysisDataAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId,
        DateTimeOffset fromTime, DateTimeOffset toTime, CancellationToken ct);

    IAsyncEnumerable<(DatatypeId, (IAlertDatatypeItem, string))> RetrieveAlertDataAsync(ClientAppId clientAppId, ISet<DatatypeItemSelector> datatypes,
        TimeRange range, CancellationToken ct);
}
