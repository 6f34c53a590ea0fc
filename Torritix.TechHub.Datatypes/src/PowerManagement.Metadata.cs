using System;
using Torritix.TechHub.Metadata;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Metadata;

namespace Torritix.TechHub.Datatypes
{
    /// <summary>The metadata of the lid, power plan and power source datatypes that the power management analyzer (015) reads.</summary>
    internal static class PowerManagementMetadata
    {
        internal static CollectionDatatypeMetadata Create(string id, string name, string protoFileName, CollectionTrigger trigger,
            Volatility volatility, string description) => new
        (
            new DatatypeId(id),
            name,
            CommonValues.Version1,
            CommodityType.General,
            protoFileName,
            DatatypeState.Preliminary,
            trigger,
            volatility,
            TimeSpan.FromDays(30),
            TimeSpan.FromHours(1)
        )
        {
            Description = description
        };
    }

    public sealed partial class LidState : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata = PowerManagementMetadata.Create(
            "{b84021b7-2298-4ad0-bc4f-2870b785c9db}", "LidState", "LidState.proto", CollectionTrigger.Periodic, Volatility.Medium, "The lid's state, open or closed");

        public CollectionDatatypeMetadata Metadata => _metadata;
    }

    public sealed partial class LidStateChangeEvent : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata = PowerManagementMetadata.Create(
            "{4ba2481a-b1c4-47d4-bfdf-5c59a17f69cb}", "LidStateChangeEvent", "LidState.proto", CollectionTrigger.Event, Volatility.Medium, "The lid opened or closed");

        public CollectionDatatypeMetadata Metadata => _metadata;
    }

    public sealed partial class EffectivePowerModeEvent : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata = PowerManagementMetadata.Create(
            "{a41ec8fb-512a-4ae8-9f84-e759c3338f2c}", "EffectivePowerModeEvent", "PowerPlan.proto", CollectionTrigger.Event, Volatility.Medium, "The effective power mode changed");

        public CollectionDatatypeMetadata Metadata => _metadata;
    }

    public sealed partial class PowerPlan : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata = PowerManagementMetadata.Create(
            "{63488a92-b794-4c1e-9a61-e809065ab8e1}", "PowerPlan", "PowerPlan.proto", CollectionTrigger.Periodic, Volatility.Low, "A power plan and whether it is active");

        public CollectionDatatypeMetadata Metadata => _metadata;
    }

    public sealed partial class PowerSource : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata = PowerManagementMetadata.Create(
            "{43fa4441-e704-493c-922f-4f68f867cd68}", "PowerSource", "PowerSource.proto", CollectionTrigger.Periodic, Volatility.Medium, "The power source, AC or battery");

        public CollectionDatatypeMetadata Metadata => _metadata;
    }

    public sealed partial class PowerSourceChangeEvent : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata = PowerManagementMetadata.Create(
            "{530218df-92c7-48d5-9260-29a818c06c30}", "PowerSourceChangeEvent", "PowerSourceChangeEvent.proto", CollectionTrigger.Event, Volatility.Medium, "The power source changed");

        public CollectionDatatypeMetadata Metadata => _metadata;
    }
}
