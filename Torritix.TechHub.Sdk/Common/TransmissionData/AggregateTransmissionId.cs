using System.Security.Cryptography;
using System.Text;
using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Sdk.Common.TransmissionData;

/// <summary>
/// The id of a transmission that aggregates others: derived from the ids of its units, so the same units
/// always give the same id whatever their order.
/// </summary>
public static class AggregateTransmissionId
{
    public static TransmissionId New(IEnumerable<TransmissionId> unitIds)
    {
        var joined = string.Join("|", unitIds.Select(x => x.Value.ToUpperInvariant()).Order(StringComparer.Ordinal));
        var hash = SHA256.HashData(Encoding.UTF8.GetBytes(joined));
        return new TransmissionId(new Guid(hash.AsSpan(0, 16)).ToString("B"));
    }
}
