/*
 * Bundles one adapter's item id, UTC collection time, cached static details and optional dynamic
 * readings into a single record.
 */
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Sdk.Common.Identifiers;
using System;

namespace Torritix.TechHub.Plugins
{
    public class LANDataItem
    {
        public ItemId ItemId { get; set; }

        public DateTimeOffset CollectionTime { get; set; }

        public LANStaticData StaticData { get; set; }

        public LANDynamicData DynamicData { get; set; }
    }
}
