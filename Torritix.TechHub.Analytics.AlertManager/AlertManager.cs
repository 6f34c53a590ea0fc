using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Analytics.Interfaces;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.PluginInterfaces.Analytics;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Exceptions;

namespace Torritix.TechHub.Analytics.AlertManager;

/// <summary>
/// Computes alert datatypes. No plugin of this build computes an alert datatype, so every request is refused as a
/// missing dependency.
/// </summary>
[DtpPlugin("{c7be32e6-670a-4e0d-8752-c895859bbe0b}", "Alert Manager Plugin", "Computes alert datatypes")]
[DtpPublisher]
[PublishedInterface(typeof(IAlertManager))]
public sealed class AlertManager(IAgent agent) : BaseAgentPlugin(agent, "AlertManager"), IAlertManager
{
    public Task<IEnumerable<IAlertDatatypeItem>> ComputeAlertsAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId,
        DateTimeOffset fromTime, DateTimeOffset toTime, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        var metadata = DatatypeMetadataVault.Alert.GetMetadata(datatypeId)
            ?? throw new DtpException($"{datatypeId} is not a known alert datatype");
        throw new UnavailablePluginDependencyException($"No plugin computes {metadata.Name}");
    }
}
