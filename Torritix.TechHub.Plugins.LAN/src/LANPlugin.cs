/*
 * Exposes two collection methods that ask the retriever for adapter records and wrap either their
 * static or their dynamic part as collection items. Both follow the same steps. A null result
 * yields an empty list, and an all-items request maps every record. A specific id is filtered by
 * equality and must match at least one record, otherwise an ArgumentOutOfRangeException is thrown.
 * The retriever is created once per plugin, so its static-data cache lasts across calls.
 */
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common;
using System.Threading;
using System;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Torritix.TechHub.Datatypes;
using Torritix.Client.Framework.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace Torritix.TechHub.Plugins
{
    [DtpPlugin(Id, Name, Description)]
    public class LANPlugin : BaseCollectorPlugin
    {
        private const string Id = "{101a51fa-9423-403e-aa09-c35030ed10ac}";
        private const string Name = "LAN Collector Plugin";
        private const string LogId = "LAN_COLL";
        private const string Description = "Collect the information of Local Area Network(LAN) ";

        private readonly ILANRetriever _retriever;
        internal const string ErrorMessage = "Failure collecting Local Area Network information.";

        public LANPlugin(IAgent agent) : base("LAN_COLL")
        {
            // One retriever per plugin instance, so static data cached on it is reused by every
            // later collection call.
            _retriever = new LANRetriever(DtpLog.Create(LogId));
        }

        [CollectionMethod]
        private List<CollectionDatatypeItem<LANStaticData>> CollectLANStaticData(ItemId itemId, CancellationToken cancellationToken)
        {
            var datalist = _retriever.GetLANData();
            if (datalist == null)
            {
                return [];
            }

            if (itemId.IsAll)
            {
                return datalist.Select(lanData => new CollectionDatatypeItem<LANStaticData>(lanData.StaticData, lanData.ItemId, lanData.CollectionTime)).ToList();
            }

            // Filtering happens after a full retrieval of every adapter; only the records with the
            // requested id are kept.
            var filteredData = datalist.Where(lanData => lanData.ItemId == itemId).Select(lanData => new CollectionDatatypeItem<LANStaticData>(lanData.StaticData, lanData.ItemId, lanData.CollectionTime)).ToList();

            // An id that names no current adapter is reported as an out-of-range argument instead
            // of an empty result.
            if (!filteredData.Any())
            {
                throw new ArgumentOutOfRangeException(nameof(itemId), $"This itemId {itemId} does not exist");
            }

            return filteredData;
        }

        [CollectionMethod]
        private List<CollectionDatatypeItem<LANDynamicData>> CollectLanDynamicData(ItemId itemId, CancellationToken cancellationToken)
        {
            // With dynamic data requested, the retriever skips adapters whose interface or
            // readings cannot be obtained, so this list can be shorter than the static one.
            var datalist = _retriever.GetLANData(getDynamicData: true);
            if (datalist == null)
            {
                return [];
            }

            if (itemId.IsAll)
            {
                return datalist.Select(lanData => new CollectionDatatypeItem<LANDynamicData>(lanData.DynamicData, lanData.ItemId, lanData.CollectionTime)).ToList();
            }

            var filteredData = datalist.Where(lanData => lanData.ItemId == itemId).Select(lanData => new CollectionDatatypeItem<LANDynamicData>(lanData.DynamicData, lanData.ItemId, lanData.CollectionTime)).ToList();

            if (!filteredData.Any())
            {
                throw new ArgumentOutOfRangeException(nameof(itemId), $"This itemId {itemId} does not exist");
            }

            return filteredData;
        }
    }
}
