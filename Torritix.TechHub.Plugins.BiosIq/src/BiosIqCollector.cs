using Google.Protobuf;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Plugins.CommonPlatformServices.Interfaces;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Exceptions;

namespace Torritix.TechHub.Plugins;

/// <summary>
/// BIOS IQ collection through the common platform services: the pre-boot events, and each EC MMIO BIOS IQ message.
/// </summary>
[DtpPlugin("{4f1d2a8e-6b37-4c59-9e0a-2d8c7b1f5a63}", "Bios IQ Collector", "Collects BIOS IQ events")]
[PluginRequires(Id = "{e61d6670-ae2c-4219-b2e8-d7aca45a8efe}", Version = "1.0.0.0")]
public class BiosIqCollector : BaseCollectorPlugin
{
    private const string LogId = "BiosIqCollec";

    private readonly Lazy<IBiosIqRetriever> _retriever;

    /// <summary>The last pre-boot collection; events logged before it get generated log times.</summary>
    private DateTime _lastCollectionTime = DateTime.MinValue;

    public BiosIqCollector(IAgent agent) : base(LogId)
    {
        _retriever = new Lazy<IBiosIqRetriever>(() =>
        {
            ICommonPlatformServices cps = agent.PluginManager.FindPluginsByType<ICommonPlatformServices>().SingleOrDefault();
            if (cps == null)
            {
                throw new UnavailablePluginDependencyException("CollectData is not ready - the CPS cannot be resolved.");
            }
            return new BiosIqRetriever(_log, cps);
        }, LazyThreadSafetyMode.PublicationOnly);
    }

    [CollectionMethod]
    public List<CollectionDatatypeItem<BiosIqGenericEvent>> CollectPrebootBiosIq(ItemId itemId, CancellationToken cancellationToken)
    {
        var collectionTime = DateTime.UtcNow;
        var events = _retriever.Value.GetPrebootBiosIq(_lastCollectionTime);
        _lastCollectionTime = collectionTime;
        return ToItems<BiosIqGenericEvent>(events);
    }

    [CollectionMethod]
    public List<CollectionDatatypeItem<BiosIqMmioEcProchotStatus>> CollectProchotStatus(ItemId itemId, CancellationToken cancellationToken) => CollectMmio<BiosIqMmioEcProchotStatus>();

    [CollectionMethod]
    public List<CollectionDatatypeItem<BiosIqMmioEcPlxStatus>> CollectPlxStatus(ItemId itemId, CancellationToken cancellationToken) => CollectMmio<BiosIqMmioEcPlxStatus>();

    [CollectionMethod]
    public List<CollectionDatatypeItem<BiosIqMmioEcKbBacklight>> CollectKbBacklight(ItemId itemId, CancellationToken cancellationToken) => CollectMmio<BiosIqMmioEcKbBacklight>();

    [CollectionMethod]
    public List<CollectionDatatypeItem<BiosIqMmioEcNonTorritixBattStatus>> CollectNonTorritixBattStatus(ItemId itemId, CancellationToken cancellationToken) => CollectMmio<BiosIqMmioEcNonTorritixBattStatus>();

    [CollectionMethod]
    public List<CollectionDatatypeItem<BiosIqMmioEcBootflags>> CollectBootflags(ItemId itemId, CancellationToken cancellationToken) => CollectMmio<BiosIqMmioEcBootflags>();

    [CollectionMethod]
    public List<CollectionDatatypeItem<BiosIqMmioEcAcpiWakeupSource>> CollectAcpiWakeupSource(ItemId itemId, CancellationToken cancellationToken) => CollectMmio<BiosIqMmioEcAcpiWakeupSource>();

    [CollectionMethod]
    public List<CollectionDatatypeItem<BiosIqMmioEcPowerData>> CollectPowerData(ItemId itemId, CancellationToken cancellationToken) => CollectMmio<BiosIqMmioEcPowerData>();

    [CollectionMethod]
    public List<CollectionDatatypeItem<BiosIqMmioEcRtcData>> CollectRtcData(ItemId itemId, CancellationToken cancellationToken) => CollectMmio<BiosIqMmioEcRtcData>();

    [CollectionMethod]
    public List<CollectionDatatypeItem<BiosIqMmioEcCableOcp>> CollectCableOcp(ItemId itemId, CancellationToken cancellationToken) => CollectMmio<BiosIqMmioEcCableOcp>();

    [CollectionMethod]
    public List<CollectionDatatypeItem<BiosIqMmioEcGetTypeCTotalPortNum>> CollectTypeCTotalPortNum(ItemId itemId, CancellationToken cancellationToken) => CollectMmio<BiosIqMmioEcGetTypeCTotalPortNum>();

    [CollectionMethod]
    public List<CollectionDatatypeItem<BiosIqMmioEcGetTypeCPdStatus>> CollectTypeCPdStatus(ItemId itemId, CancellationToken cancellationToken) => CollectMmio<BiosIqMmioEcGetTypeCPdStatus>();

    [CollectionMethod]
    public List<CollectionDatatypeItem<BiosIqMmioEcTorritixDiagAcId>> CollectDiagAcId(ItemId itemId, CancellationToken cancellationToken) => CollectMmio<BiosIqMmioEcTorritixDiagAcId>();

    private List<CollectionDatatypeItem<T>> CollectMmio<T>() where T : class, IMessage<T>, new() => ToItems<T>(_retriever.Value.GetEcMmioBiosIq(typeof(T)));

    /// <summary>A null answer of the retriever is no data this time: an empty list.</summary>
    private static List<CollectionDatatypeItem<T>> ToItems<T>(List<BiosIqEx> events) where T : class, IMessage<T>, new() =>
        events?.Select(e => new CollectionDatatypeItem<T>((T)e.Data, new ItemId(e.InstanceId), e.CollectionTime)).ToList() ?? new();
}
