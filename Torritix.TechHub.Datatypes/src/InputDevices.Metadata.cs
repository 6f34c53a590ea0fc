using System;
using Torritix.TechHub.Metadata;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Metadata;

namespace Torritix.TechHub.Datatypes
{
    /// <summary>The metadata of the input-device datatypes that the input device analyzer (024) depends on.</summary>
    internal static class InputDevicesMetadata
    {
        internal static CollectionDatatypeMetadata Create(string id, string name, string description) => new
        (
            new DatatypeId(id),
            name,
            CommonValues.Version1,
            CommodityType.General,
            "InputDevices.proto",
            DatatypeState.Preliminary,
            CollectionTrigger.PeriodicSnapshot,
            Volatility.Low,
            TimeSpan.FromDays(30),
            TimeSpan.FromDays(1)
        )
        {
            Description = description
        };
    }

    public sealed partial class MouseData : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata = InputDevicesMetadata.Create("{2c7f4e19-b6a3-4d08-8e52-91d0a7c3f6b4}", "MouseData", "A mouse");

        public CollectionDatatypeMetadata Metadata => _metadata;
    }

    public sealed partial class TouchPadInfo : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata = InputDevicesMetadata.Create("{9a1e63d5-0f47-4b2c-a8d6-5e3b72c19f08}", "TouchPadInfo", "A touchpad");

        public CollectionDatatypeMetadata Metadata => _metadata;
    }

    public sealed partial class TouchScreenInfo : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata = InputDevicesMetadata.Create("{d4b8027f-3c91-4e6a-b5f2-7a06e8c4d193}", "TouchScreenInfo", "A touchscreen");

        public CollectionDatatypeMetadata Metadata => _metadata;
    }

    public sealed partial class CableInfo : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata = InputDevicesMetadata.Create("{61f3a9c2-8e04-4d7b-9b15-c2e7f0a4d836}", "CableInfo", "The state of an internal cable");

        public CollectionDatatypeMetadata Metadata => _metadata;
    }

    public sealed partial class DriverInfo : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata = InputDevicesMetadata.Create("{b5d02e87-4a6c-4f19-83e0-6d9c1b7a2e45}", "DriverInfo", "The driver of a device");

        public CollectionDatatypeMetadata Metadata => _metadata;
    }
}
