using System.Collections.Concurrent;
using Torritix.TechHub.Common;
using Torritix.TechHub.Sdk.Common.DataManager;
using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.DataManager;

public partial class DataManager
{
    private readonly ConcurrentDictionary<TransmissionId, BundleTransmissionRecord> _bundleRecords = new();

    public Task CreateBundleTransmissionRecordAsync(BundleTransmissionRecord record, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        Keep("BundleRecord", _bundleRecords, record.TransmissionId, record);
        return Task.CompletedTask;
    }

    public Task UpdateBundleTransmissionRecordAsync(UpdateBundleTransmissionRecord update, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        if (!_bundleRecords.TryGetValue(update.TransmissionId, out var record))
        {
            throw new InvalidOperationException($"No bundle transmission record {update.TransmissionId}");
        }

        Keep("BundleRecord", _bundleRecords, update.TransmissionId, record with { SchemaId = update.SchemaId });
        return Task.CompletedTask;
    }

    public Task DeleteBundleTransmissionRecordAsync(TransmissionId transmissionId, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        Drop("BundleRecord", _bundleRecords, transmissionId);
        return Task.CompletedTask;
    }

    public Task<IEnumerable<BundleTransmissionRecord>> RetrieveBundleTransmissionRecordsAsync(BundleType bundleType, BundleId bundleId, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        return Task.FromResult<IEnumerable<BundleTransmissionRecord>>(
            _bundleRecords.Values.Where(r => r.BundleType == bundleType && r.BundleId == bundleId).ToList());
    }

    public Task<IEnumerable<BundleTransmissionRecord>> RetrieveBundleTransmissionRecordsAsync(TimeRange timeRange, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        return Task.FromResult<IEnumerable<BundleTransmissionRecord>>(
            _bundleRecords.Values.Where(r => r.BundleDate >= timeRange.Start && r.BundleDate <= timeRange.End).OrderBy(r => r.BundleDate).ToList());
    }
}
