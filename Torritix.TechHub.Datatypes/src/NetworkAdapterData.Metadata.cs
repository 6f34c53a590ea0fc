using System;
using Torritix.TechHub.Metadata;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Metadata;

namespace Torritix.TechHub.Datatypes
{
    /// <summary>The metadata of the LAN (062) and WLAN (060) collectors' datatypes.</summary>
    internal static class NetworkAdapterMetadata
    {
        internal static CollectionDatatypeMetadata Create(string id, string name, Volatility volatility) => new
        (
            new DatatypeId(id),
            name,
            CommonValues.Version1,
            CommodityType.General,
            "NetworkAdapterData.proto",
            DatatypeState.Preliminary,
            volatility == Volatility.Low ? CollectionTrigger.PeriodicSnapshot : CollectionTrigger.Periodic,
            volatility,
            TimeSpan.FromDays(30),
            TimeSpan.FromDays(1)
        );
    }

    public sealed partial class LANStaticData : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata = NetworkAdapterMetadata.Create("{7f567fad-8af0-4010-8459-96780742f9a5}", nameof(LANStaticData), Volatility.Low);

        public CollectionDatatypeMetadata Metadata => _metadata;
    }

    public sealed partial class LANDynamicData : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata = NetworkAdapterMetadata.Create("{665f9c03-f16c-474a-a068-eab1942c0156}", nameof(LANDynamicData), Volatility.High);

        public CollectionDatatypeMetadata Metadata => _metadata;
    }

    public sealed partial class WLANStaticData : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata = NetworkAdapterMetadata.Create("{a9af95ed-e348-4fa4-bccf-4ffc91861398}", nameof(WLANStaticData), Volatility.Low);

        public CollectionDatatypeMetadata Metadata => _metadata;
    }

    public sealed partial class WLANDynamicData : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata = NetworkAdapterMetadata.Create("{e5070543-7ef7-4016-b8cf-7492f4d7812f}", nameof(WLANDynamicData), Volatility.High);

        public CollectionDatatypeMetadata Metadata => _metadata;
    }
}
