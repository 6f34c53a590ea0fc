using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Plugins;

/// <summary>
/// Monitor information collection: every active monitor's EDID, DDC/CI and driver data. While it runs, a monitor
/// plugged in or removed, or a resume, tells the host that the monitor information changed.
/// </summary>
[DtpPlugin("{9b3e6c1a-52d7-4f08-8a4e-71c2d05f3e96}", "Monitor Info Collector", "Collects monitor information")]
public class MonitorInfoCollector : BaseCollectorPlugin
{
    private const string LogId = "MonitorInfoCol";

    private readonly IMonitorInfoRetriever _retriever;

    public MonitorInfoCollector(IAgent agent) : base(LogId)
    {
        _agent = agent;
        _retriever = new MonitorInfoRetriever(agent, _log, new VcpHelper(new VcpWrapper(_log), _log));
        _retriever.MonitorInfoChangeRaised += (_, e) =>
            OnDatatypeValueChanged(new DatatypeValueChangedArg(e.CollectionTimeUtc, new MonitorInfo().Metadata.DatatypeId, ItemId.All));
    }

    public override void OnStart() => _retriever.StartUp();

    public override void OnStop() => _retriever.CloseDown();

    [CollectionMethod]
    public List<CollectionDatatypeItem<MonitorInfo>> CollectMonitorInfo(ItemId itemId, CancellationToken cancellationToken) =>
        _retriever.GetAllMonitors()
            .Where(m => !itemId.IsSpecific || m.ItemId == itemId)
            .Select(m => new CollectionDatatypeItem<MonitorInfo>(m.Info, m.ItemId, m.CollectionTimeUtc))
            .ToList();
}
