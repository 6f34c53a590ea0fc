using System;
using Torritix.TechHub.Metadata;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Metadata;

namespace Torritix.TechHub.Datatypes
{
    /// <summary>
    /// The metadata of SuspendResumeEvent, the power state changes after which the orchestrator (078) catches up on
    /// the runs the machine slept through; <see cref="TimestampUtc"/> is the event's time as a UTC date and time.
    /// </summary>
    public sealed partial class SuspendResumeEvent : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata = new
        (
            new DatatypeId("{6a0c3e58-91d4-4b7f-a2e6-3f85d10c7b94}"),
            "SuspendResumeEvent",
            CommonValues.Version1,
            CommodityType.General,
            "SuspendResumeEvent.proto",
            DatatypeState.Preliminary,
            CollectionTrigger.Event,
            Volatility.Low,
            TimeSpan.FromDays(30),
            TimeSpan.FromHours(1)
        )
        {
            Description = "A suspend or resume of the system"
        };

        public CollectionDatatypeMetadata Metadata => _metadata;

        public DateTime TimestampUtc => Timestamp?.ToDateTime() ?? default;
    }

    /// <summary>
    /// The custom software telemetry datatype, whose items the orchestrator sends without client app ids. No part of
    /// this build collects it; its id is the one that the datatype vault gives its name.
    /// </summary>
    public sealed class CustomSoftwareTelemetryEvent
    {
        public static readonly DatatypeId DatatypeId = new(nameof(CustomSoftwareTelemetryEvent));
    }
}
