using System;
using Torritix.TechHub.Metadata;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Metadata;

namespace Torritix.TechHub.Datatypes
{
    /// <summary>The metadata of FreefallSensorReading, the falls that the freefall collector (069) reports.</summary>
    public sealed partial class FreefallSensorReading : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata = new
        (
            new DatatypeId("{3b7e5a90-c1d4-4f28-8e6a-95d2f0b4c713}"),
            "FreefallSensorReading",
            CommonValues.Version1,
            CommodityType.General,
            "FreefallSensor.proto",
            DatatypeState.Preliminary,
            CollectionTrigger.Event,
            Volatility.High,
            TimeSpan.FromDays(30),
            TimeSpan.FromHours(1)
        )
        {
            Description = "A fall of the device: starting, ongoing or ended, with its duration"
        };

        public CollectionDatatypeMetadata Metadata => _metadata;
    }

    /// <summary>The metadata of FreefallSensorInfo, the freefall sensor's configuration, read when a fall starts.</summary>
    public sealed partial class FreefallSensorInfo : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata = new
        (
            new DatatypeId("{d60c2e47-8a15-4b93-a7f0-1e4c9b58d2a6}"),
            "FreefallSensorInfo",
            CommonValues.Version1,
            CommodityType.General,
            "FreefallSensor.proto",
            DatatypeState.Preliminary,
            CollectionTrigger.Event,
            Volatility.Low,
            TimeSpan.FromDays(30),
            TimeSpan.FromHours(1)
        )
        {
            Description = "The freefall sensor and its configuration"
        };

        public CollectionDatatypeMetadata Metadata => _metadata;
    }
}
