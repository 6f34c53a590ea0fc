/*
 * One wireless adapter record: its identifier, collection timestamp, cached static details and,
 * only when requested, dynamic readings.
 */
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Plugins
{
    public class WLANDataItem
    {
        public ItemId ItemId { get; set; }

        public DateTimeOffset CollectionTime { get; set; }

        public WLANStaticData StaticData { get; set; }

        public WLANDynamicData DynamicData { get; set; } = null!;
    }
}
