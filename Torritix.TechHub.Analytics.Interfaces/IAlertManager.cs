using Torritix.TechHub.Common.PluginInterfaces.Analytics;
using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Analytics.Interfaces;

/// <summary>
/// Computes alert datatypes.
/// </summary>
public interface IAlertManager
{
    Task<IEnumerable<IAlertDatatypeItem>> ComputeAlertsAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId,
        DateTimeOffset fromTime, DateTimeOffset toTime, CancellationToken ct);
}
