/*
 * Exposes wireless adapter information to the collector framework through two collection methods,
 * one for static details and one for dynamic readings. Both ask the retriever built in the
 * constructor for a fresh list on every call. Each record is wrapped with its own identifier and
 * timestamp. A request for all items returns every record, while a request for one identifier
 * filters by equality and throws when nothing matches. When the retriever yields no list at all,
 * either method returns an empty list, even for a specific identifier.
 */
extern alias su;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using su::Torritix.TechHub.Common.Attributes;

namespace Torritix.TechHub.Plugins
{
    [DtpPlugin(Id, Name, Description)]
    public class WLANPlugin: BaseCollectorPlugin
    {
        private const string Id = "{ca8b8fb3-6a8a-4ba9-a90e-473b1903ccbb}";
        private const string Name = "WLAN Collector Plugin";
        private const string LogId = "WLAN_COLL";
        private const string Description = "Collect the information of WLAN";
        private readonly IWLANRetriever _retriever;
        internal const string ErrorMessage = "Failure during the collection of Wireless Local Area Network information.";
        public WLANPlugin(IAgent agent) : base(LogId)
        {
            // _log comes from the base class, which is initialised with LogId, so it is ready
            // before the retriever and its WLAN client are created; one retriever lives as long as
            // the plugin and keeps its static-data cache across collections.
            _retriever = new WLANRetriever(_log);
        }

        [CollectionMethod]
        private List<CollectionDatatypeItem<WLANStaticData>> CollectWLANStaticData(ItemId itemId, CancellationToken cancellationToken)
        {
            // Static-only request: dynamic readings are not gathered, so adapters whose dynamic
            // data would fail are still returned here.
            List<WLANDataItem>? wirelessLanDataList = _retriever.GetWLANData();
            if( wirelessLanDataList is null)
            {
                return new List<CollectionDatatypeItem<WLANStaticData>>();
            }
            if (itemId.IsAll)
            {
                return wirelessLanDataList.Select(wirelessLanData => new CollectionDatatypeItem<WLANStaticData>(
                                                  wirelessLanData.StaticData, wirelessLanData.ItemId,
                                                  wirelessLanData.CollectionTime)).ToList();
            }
            // Item identifiers are built from the PnP device ID, so an identifier taken from an
            // earlier all-items result selects the same device on a later call.
            List<CollectionDatatypeItem<WLANStaticData>> result = wirelessLanDataList.Where(wirelessLanData => wirelessLanData.ItemId == itemId)
                                                                              .Select(wirelessLanData =>
                                                                                  new CollectionDatatypeItem<WLANStaticData>(
                                                                                      wirelessLanData.StaticData,
                                                                                      wirelessLanData.ItemId,
                                                                                      wirelessLanData
                                                                                          .CollectionTime))
                                                                              .ToList();

            if (!result.Any())
            {
                throw new ArgumentOutOfRangeException(nameof(itemId), $"This itemId {itemId} does not exist");
            }
            return result;
        }

        [CollectionMethod]
        private List<CollectionDatatypeItem<WLANDynamicData>> CollectWLANDynamicData(ItemId itemId, CancellationToken cancellationToken)
        {
            // Passing true makes the retriever drop any adapter whose dynamic data cannot be
            // gathered, so an identifier returned by the static method may be missing here and
            // trigger the exception below.
            List<WLANDataItem>? wirelessLanDataList = _retriever.GetWLANData(true);
            if (wirelessLanDataList is null)
            {
                return new List<CollectionDatatypeItem<WLANDynamicData>>();
            }

            if (itemId.IsAll)
            {
                return wirelessLanDataList.Select(wirelessLanData => new CollectionDatatypeItem<WLANDynamicData>(
                                                  wirelessLanData.DynamicData, wirelessLanData.ItemId,
                                                  wirelessLanData.CollectionTime)).ToList();
            }

            List<CollectionDatatypeItem<WLANDynamicData>> result = wirelessLanDataList.Where(wirelessLanData => wirelessLanData.ItemId == itemId)
                                                                               .Select(wirelessLanData =>
                                                                                   new CollectionDatatypeItem<WLANDynamicData>(
                                                                                       wirelessLanData.DynamicData,
                                                                                       wirelessLanData.ItemId,
                                                                                       wirelessLanData
                                                                                           .CollectionTime))
                                                                               .ToList();

            // Same rule as the static method: an unmatched specific identifier is an error, not an
            // empty result.
            if (!result.Any())
            {
                throw new ArgumentOutOfRangeException(nameof(itemId), $"This itemId {itemId} does not exist");
            }

            return result;
        }
    }
}
