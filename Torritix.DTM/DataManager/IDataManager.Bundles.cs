using Torritix.TechHub.Common;
using Torritix.TechHub.Sdk.Common.DataManager;
using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Sdk.Common.PluginInterfaces.DataManager;

/// <summary>
/// The orchestrator's records of the daily bundles it transmitted, or of why it did not.
/// </summary>
public partial interface IDataManager
{
    Task CreateBundleTransmissionRecordAsync(BundleTransmissionRecord record, CancellationToken ct);

    Task UpdateBundleTransmissionRecordAsync(UpdateBundleTransmissionRecord update, CancellationToken ct);

    Task DeleteBundleTransmissionRecordAsync(TransmissionId transmissionId, CancellationToken ct);

    Task<IEnumerable<BundleTransmissionRecord>> RetrieveBundleTransmissionRecordsAsync(BundleType bundleType, BundleId bundleId, CancellationToken ct);

    /// <summary>
    /// The records whose bundle date lies in the range.
    /// </summary>
    Task<IEnumerable<BundleTransmissionRecord>> RetrieveBundleTransmissionRecordsAsync(TimeRange timeRange, CancellationToken ct);
}
