using System;
using Torritix.TechHub.Metadata;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Metadata;

namespace Torritix.TechHub.Datatypes
{
    /// <summary>The metadata of PeripheralInfo, the datatype of the peripheral info collector (054).</summary>
    public sealed partial class PeripheralInfo : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata = new
        (
            new DatatypeId("{8d2f41b6-7c3e-4a95-b018-e6f59a2c47d3}"),
            "PeripheralInfo",
            CommonValues.Version1,
            CommodityType.General,
            "PeripheralInfo.proto",
            DatatypeState.Preliminary,
            CollectionTrigger.PeriodicSnapshot,
            Volatility.Low,
            TimeSpan.FromDays(30),
            TimeSpan.FromDays(1)
        )
        {
            Description = "Peripheral information"
        };

        public CollectionDatatypeMetadata Metadata => _metadata;
    }
}
