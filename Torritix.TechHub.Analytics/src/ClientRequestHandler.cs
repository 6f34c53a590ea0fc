using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Analytics.Interfaces;
using Torritix.TechHub.Common.PluginInterfaces.Analytics;
using Torritix.TechHub.Sdk.Common.Identifiers;
using System.Runtime.CompilerServices;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;

namespace Torritix.TechHub.Analytics;

/// <summary>
/// Runs analyses and alerts for the registered clients through the analysis and alert managers.
/// </summary>
public partial class ClientRequestHandler
{
    private readonly IAnalysisManager _analysisManager;
    private readonly IAlertManager _alertManager;

    public ClientRequestHandler(IAgent agent)
        : base(agent, "AnalyticsCRH")
    {
        _analysisManager = PluginProxy.Create<IAnalysisManager>(agent, _log);
        _alertManager = PluginProxy.Create<IAlertManager>(agent, _log);
    }

    public async IAsyncEnumerable<IAnalysisDatatypeItem> RunCustomAnalysisAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId,
        DateTimeOffset fromTime, DateTimeOffset toTime, [EnumeratorCancellation] CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        await _notificationSupport.WaitForStartAsync(ct).ConfigureAwait(false);
        await ValidateClientRegisteredAsync(clientAppId, ct).ConfigureAwait(false);

        foreach (IAnalysisDatatypeItem item in await _analysisManager.AnalyzeAsync(clientAppId, datatypeId, itemId, fromTime, toTime, ct).ConfigureAwait(false))
        {
            yield return item;
        }
    }

    public async Task<IEnumerable<IAlertDatatypeItem>> RunDefaultAlertAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId,
        DateTimeOffset fromTime, DateTimeOffset toTime, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        await _notificationSupport.WaitForStartAsync(ct).ConfigureAwait(false);
        await ValidateClientRegisteredAsync(clientAppId, ct).ConfigureAwait(false);
        return await _alertManager.ComputeAlertsAsync(clientAppId, datatypeId, itemId, fromTime, toTime, ct).ConfigureAwait(false);
    }
}
