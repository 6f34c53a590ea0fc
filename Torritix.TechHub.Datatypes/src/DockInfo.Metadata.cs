using System;
using Torritix.TechHub.Metadata;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Metadata;

namespace Torritix.TechHub.Datatypes
{
    /// <summary>The metadata of DockInfo, which the dock collector (040) collects on start-up, insertion and resume.</summary>
    public sealed partial class DockInfo : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata = new
        (
            new DatatypeId("{4f2d9b61-83c5-4e0a-b7d2-6a1e95c3f084}"),
            "DockInfo",
            CommonValues.Version1,
            CommodityType.General,
            "DockInfo.proto",
            DatatypeState.Preliminary,
            CollectionTrigger.Event,
            Volatility.Low,
            TimeSpan.FromDays(30),
            TimeSpan.FromHours(1)
        )
        {
            Description = "A connected dock"
        };

        public CollectionDatatypeMetadata Metadata => _metadata;
    }

    /// <summary>The metadata of DockStateEvent, the dock insertions, removals and hourly reports of the dock collector (040).</summary>
    public sealed partial class DockStateEvent : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata = new
        (
            new DatatypeId("{b83e07c4-2a9f-4d16-95e1-c74f0d8a3b52}"),
            "DockStateEvent",
            CommonValues.Version1,
            CommodityType.General,
            "DockInfo.proto",
            DatatypeState.Preliminary,
            CollectionTrigger.Event,
            Volatility.Medium,
            TimeSpan.FromDays(30),
            TimeSpan.FromHours(1)
        )
        {
            Description = "A dock inserted, removed or still connected"
        };

        public CollectionDatatypeMetadata Metadata => _metadata;
    }
}
