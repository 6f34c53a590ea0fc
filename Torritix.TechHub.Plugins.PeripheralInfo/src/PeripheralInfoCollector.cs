using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Plugins;

/// <summary>Peripheral information collection: the machine's peripherals by kind, each tagged with how it is attached.</summary>
[DtpPlugin("{3f6a9d24-81c7-4e5b-9a02-d4b7e16c58f1}", "Peripheral Info Collector", "Collects peripheral information")]
public class PeripheralInfoCollector : BaseCollectorPlugin
{
    private const string LogId = "PeripheralCol";

    /// <summary>Created on first collection; it reads the machine's device list once, when created.</summary>
    private readonly Lazy<IPeripheralRetriever> _retriever;

    public PeripheralInfoCollector(IAgent agent) : base(LogId)
    {
        _agent = agent;
        _retriever = new Lazy<IPeripheralRetriever>(() => new PeripheralRetriever(_log));
    }

    [CollectionMethod]
    public List<CollectionDatatypeItem<PeripheralInfo>> CollectPeripheralInfo(ItemId itemId, CancellationToken cancellationToken) =>
        _retriever.Value.GetAllPeripheralData()
            .Select(p => new CollectionDatatypeItem<PeripheralInfo>(p.Data, p.ItemId, p.CollectionTime))
            .ToList();
}
