using System.Security.Cryptography;
using System.Text;
using Torritix.TechHub.Common;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using IInstrumentationClientRequestHandler = Torritix.TechHub.Instrumentation.IClientRequestHandler;

namespace Torritix.DTM.Orchestration;

/// <summary>
/// Gives each local day of this machine its bundle id: the same id for every bundle of the day, on every call, made
/// from the machine's host name and asset tag (collected through the instrumentation request handler) and the date.
/// </summary>
public class BundleIdGenerator
{
    private static readonly ClientAppId OrchestratorAppId = ApplicationContracts.ApplicationGuid(TransmissionExecutor.OrchestratorApplicationName);
    private static readonly TimeSpan MachineInfoMaximumAge = TimeSpan.FromDays(1);
    private readonly IInstrumentationClientRequestHandler _instrumentationCrh;

    public BundleIdGenerator(IInstrumentationClientRequestHandler instrumentationCrh)
    {
        _instrumentationCrh = instrumentationCrh;
    }

    public async Task<BundleId> RetrieveBundleIdAsync(DateTime dateTime, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        ArgumentNullException.ThrowIfNull(_instrumentationCrh, "instrumentation request handler");

        var items = await _instrumentationCrh.CollectDatatypeAsync(OrchestratorAppId, new SystemInformation().Metadata.DatatypeId,
            ItemId.System, MachineInfoMaximumAge, ct).ConfigureAwait(false);
        var machine = items.Select(i => i.SerializedBlob.Deserialize<SystemInformation>()).FirstOrDefault()
            ?? throw new InvalidOperationException("The machine's system information could not be collected");

        var hash = SHA256.HashData(Encoding.UTF8.GetBytes($"{machine.Hostname}|{machine.AssetTag}|{DateOnly.FromDateTime(dateTime):yyyy-MM-dd}"));
        return new BundleId(new Guid(hash.AsSpan(0, 16)).ToString("B"));
    }
}
