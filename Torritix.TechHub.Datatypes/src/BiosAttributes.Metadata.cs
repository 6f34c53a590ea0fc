using System;
using Torritix.TechHub.Metadata;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Metadata;

namespace Torritix.TechHub.Datatypes
{
    /// <summary>The metadata of BiosAttributes, whose id the BIOS attributes collector (009) names as its datatype.</summary>
    public sealed partial class BiosAttributes : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata = new
        (
            new DatatypeId("{c1021f83-367d-4d99-b926-7a96587d7adb}"),
            "BiosAttributes",
            CommonValues.Version1,
            CommodityType.General,
            "BiosAttributes.proto",
            DatatypeState.Preliminary,
            CollectionTrigger.PeriodicSnapshot,
            Volatility.Low,
            TimeSpan.FromDays(30),
            TimeSpan.FromDays(1)
        )
        {
            Description = "BIOS attributes"
        };

        public CollectionDatatypeMetadata Metadata => _metadata;
    }
}
