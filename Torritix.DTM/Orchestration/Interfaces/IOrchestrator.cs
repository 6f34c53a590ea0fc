using Torritix.Client.Framework.Common;
using Torritix.TechHub.Common;
using Torritix.TechHub.Sdk.Common.DataManager;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces.Orchestrator;

namespace Torritix.DTM.Orchestration.Interfaces;

/// <summary>
/// The orchestrator plugin as other plugins and the UI call it: the daily bundles' ids and transmission status, and
/// the emergency retrieval of the days whose bundle did not reach the server.
/// </summary>
public interface IOrchestrator : IFrameworkPlugin
{
    Task<BundleId> RetrieveBundleIdAsync(DateTime dateTime, CancellationToken cancellationToken);

    Task<IEnumerable<BundleTransmissionDetail>> RetrieveBundleTransmissionStatusItemsAsync(BundleType bundleType, DateTime dateTime, CancellationToken ct);

    Task<IEnumerable<BundleTransmissionDetail>> RetrieveBundleTransmissionStatusItemsAsync(BundleType bundleType, BundleId bundleId, CancellationToken ct);

    Task<IEnumerable<DailyBundleTransmissions>> RetrieveBundleTransmissionStatusItemsAsync(TimeRange timeRange, CancellationToken ct);

    Task<IReadOnlyList<DailyBundleTransmissions>> RunEmergencyDataRetrievalAsync(int lookbackDays, CancellationToken ct);
}
