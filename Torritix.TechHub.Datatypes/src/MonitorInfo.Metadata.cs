using System;
using Torritix.TechHub.Metadata;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Metadata;

namespace Torritix.TechHub.Datatypes
{
    /// <summary>The metadata of MonitorInfo, the datatype of the monitor info collector (058).</summary>
    public sealed partial class MonitorInfo : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata = new
        (
            new DatatypeId("{5e0c8a47-9d21-4b6f-a3c8-0f7d64b2e915}"),
            "MonitorInfo",
            CommonValues.Version1,
            CommodityType.General,
            "MonitorInfo.proto",
            DatatypeState.Preliminary,
            CollectionTrigger.Periodic,
            Volatility.Low,
            TimeSpan.FromDays(30),
            TimeSpan.FromDays(1)
        )
        {
            Description = "Monitor information"
        };

        public CollectionDatatypeMetadata Metadata => _metadata;
    }
}
