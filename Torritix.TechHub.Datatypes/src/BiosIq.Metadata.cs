using System;
using Torritix.TechHub.Metadata;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Metadata;

namespace Torritix.TechHub.Datatypes
{
    /// <summary>The metadata of the BIOS IQ datatypes that the BIOS IQ collector (038) collects.</summary>
    internal static class BiosIqMetadata
    {
        internal static CollectionDatatypeMetadata Create(string id, string name) => new
        (
            new DatatypeId(id),
            name,
            CommonValues.Version1,
            CommodityType.General,
            "BiosIq.proto",
            DatatypeState.Preliminary,
            name == nameof(BiosIqGenericEvent) ? CollectionTrigger.Periodic : CollectionTrigger.PeriodicSnapshot,
            Volatility.Low,
            TimeSpan.FromDays(30),
            TimeSpan.FromDays(1)
        );
    }

    public sealed partial class BiosIqGenericEvent : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata = BiosIqMetadata.Create("{7393c986-be01-4f20-a32f-7ddf675b8b6a}", nameof(BiosIqGenericEvent));

        public CollectionDatatypeMetadata Metadata => _metadata;
    }

    public sealed partial class BiosIqMmioEcProchotStatus : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata = BiosIqMetadata.Create("{35292482-05f9-47c9-857b-cdaeae300302}", nameof(BiosIqMmioEcProchotStatus));

        public CollectionDatatypeMetadata Metadata => _metadata;
    }

    public sealed partial class BiosIqMmioEcPlxStatus : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata = BiosIqMetadata.Create("{f311c9b5-b88f-4466-9563-0447c5e67dde}", nameof(BiosIqMmioEcPlxStatus));

        public CollectionDatatypeMetadata Metadata => _metadata;
    }

    public sealed partial class BiosIqMmioEcKbBacklight : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata = BiosIqMetadata.Create("{3b2c08f2-6ad7-46c7-be91-9bd273d0835d}", nameof(BiosIqMmioEcKbBacklight));

        public CollectionDatatypeMetadata Metadata => _metadata;
    }

    public sealed partial class BiosIqMmioEcNonTorritixBattStatus : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata = BiosIqMetadata.Create("{3027e50e-16ac-42e9-87aa-7f115d6c7174}", nameof(BiosIqMmioEcNonTorritixBattStatus));

        public CollectionDatatypeMetadata Metadata => _metadata;
    }

    public sealed partial class BiosIqMmioEcBootflags : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata = BiosIqMetadata.Create("{b84080c9-fe15-41c6-b540-d1b268191c3f}", nameof(BiosIqMmioEcBootflags));

        public CollectionDatatypeMetadata Metadata => _metadata;
    }

    public sealed partial class BiosIqMmioEcAcpiWakeupSource : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata = BiosIqMetadata.Create("{16552dc7-8609-49bf-922d-68631a146246}", nameof(BiosIqMmioEcAcpiWakeupSource));

        public CollectionDatatypeMetadata Metadata => _metadata;
    }

    public sealed partial class BiosIqMmioEcPowerData : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata = BiosIqMetadata.Create("{7e6ba88f-462f-4a79-af39-e58fa1f4446b}", nameof(BiosIqMmioEcPowerData));

        public CollectionDatatypeMetadata Metadata => _metadata;
    }

    public sealed partial class BiosIqMmioEcRtcData : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata = BiosIqMetadata.Create("{dd716b0c-c821-42f5-a87b-c3986c6fc72c}", nameof(BiosIqMmioEcRtcData));

        public CollectionDatatypeMetadata Metadata => _metadata;
    }

    public sealed partial class BiosIqMmioEcCableOcp : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata = BiosIqMetadata.Create("{e322ac7a-cd60-4171-b37d-494177323045}", nameof(BiosIqMmioEcCableOcp));

        public CollectionDatatypeMetadata Metadata => _metadata;
    }

    public sealed partial class BiosIqMmioEcGetTypeCTotalPortNum : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata = BiosIqMetadata.Create("{d8ebc309-89f6-4a14-949f-2e1489d912b5}", nameof(BiosIqMmioEcGetTypeCTotalPortNum));

        public CollectionDatatypeMetadata Metadata => _metadata;
    }

    public sealed partial class BiosIqMmioEcGetTypeCPdStatus : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata = BiosIqMetadata.Create("{0aa24be2-007f-4c3c-92ef-51606eef3833}", nameof(BiosIqMmioEcGetTypeCPdStatus));

        public CollectionDatatypeMetadata Metadata => _metadata;
    }

    public sealed partial class BiosIqMmioEcTorritixDiagAcId : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata = BiosIqMetadata.Create("{08b89683-8eb6-4e2a-8f10-a0b06adadd70}", nameof(BiosIqMmioEcTorritixDiagAcId));

        public CollectionDatatypeMetadata Metadata => _metadata;
    }
}
