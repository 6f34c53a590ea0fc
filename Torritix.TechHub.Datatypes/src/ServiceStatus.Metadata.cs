using System;
using Torritix.TechHub.Metadata;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Metadata;

namespace Torritix.TechHub.Datatypes
{
    /// <summary>
    /// The metadata of ServiceStatus, the service's periodic status that the battery session analysis (077) depends
    /// on; the power analyses (015) step their state estimation by its collection interval.
    /// </summary>
    public sealed partial class ServiceStatus : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata = new
        (
            new DatatypeId("{a1fb4381-764e-401e-a052-b00c1898c351}"),
            "ServiceStatus",
            CommonValues.Version1,
            CommodityType.General,
            "ServiceStatus.proto",
            DatatypeState.Release,
            CollectionTrigger.Periodic,
            Volatility.High,
            TimeSpan.FromDays(30),
            TimeSpan.FromMinutes(15)
        )
        {
            Description = "Service status"
        };

        public CollectionDatatypeMetadata Metadata => _metadata;
    }
}
