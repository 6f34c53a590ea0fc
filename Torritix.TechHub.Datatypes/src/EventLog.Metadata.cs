using System;
using Torritix.TechHub.Metadata;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Metadata;

namespace Torritix.TechHub.Datatypes
{
    /// <summary>The metadata of the datatypes that the event-log collector (031) reads from the Windows event logs.</summary>
    internal static class EventLogMetadata
    {
        internal static CollectionDatatypeMetadata Create(string id, string name, string protoFileName, string description) => new
        (
            new DatatypeId(id),
            name,
            CommonValues.Version1,
            CommodityType.ReliabilityAvailablilityServiceability,
            protoFileName,
            DatatypeState.Preliminary,
            CollectionTrigger.Event,
            Volatility.Medium,
            TimeSpan.FromDays(30),
            TimeSpan.FromHours(1)
        )
        {
            Description = description
        };
    }

    public sealed partial class ApplicationCrashEvent : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata =
            EventLogMetadata.Create("{a0a617d9-e0c2-4221-8686-07a52b604ec7}", "ApplicationCrashEvent", "EventLog.proto", "An application that crashed (Application Error 1000)");

        public CollectionDatatypeMetadata Metadata => _metadata;
    }

    public sealed partial class ApplicationHangEvent : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata =
            EventLogMetadata.Create("{86c2b30a-a6cc-4990-bd38-3a24bca06235}", "ApplicationHangEvent", "EventLog.proto", "An application that hung (Application Hang 1002)");

        public CollectionDatatypeMetadata Metadata => _metadata;
    }

    public sealed partial class DiagnosticPerformanceEvent : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata =
            EventLogMetadata.Create("{86277f98-ef50-44dd-8658-fca347dd414f}", "DiagnosticPerformanceEvent", "EventLog.proto", "A boot, shutdown, standby or resume that the diagnostics measured");

        public CollectionDatatypeMetadata Metadata => _metadata;
    }

    public sealed partial class UnexpectedShutdownEvent : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata =
            EventLogMetadata.Create("{892663c7-6b02-4b06-b4c4-8ba7d5918fd2}", "UnexpectedShutdownEvent", "EventLog.proto", "A reboot without a clean shutdown (Kernel-Power 41)");

        public CollectionDatatypeMetadata Metadata => _metadata;
    }

    public sealed partial class WiFiConnectEvent : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata =
            EventLogMetadata.Create("{722a25e2-7a68-4077-a8bf-801a776adf39}", "WiFiConnectEvent", "EventLog.proto", "A wireless network connected");

        public CollectionDatatypeMetadata Metadata => _metadata;
    }

    public sealed partial class WirelessSecurityEvent : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata =
            EventLogMetadata.Create("{c3ba1cf0-5da9-48f7-a7ec-9fcc4de7ac17}", "WirelessSecurityEvent", "EventLog.proto", "A wireless network's security started");

        public CollectionDatatypeMetadata Metadata => _metadata;
    }

    public sealed partial class BsodEvent : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata =
            EventLogMetadata.Create("{8a1a62a8-3199-4b81-a9fc-a6324c57cce3}", "BsodEvent", "EventLog.proto", "A bug check with what its dump file tells");

        public CollectionDatatypeMetadata Metadata => _metadata;
    }

    public sealed partial class WERBsodEvent : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata =
            EventLogMetadata.Create("{15b5a578-41a8-4ef1-8829-5225864f8e24}", "WERBsodEvent", "EventLog.proto", "A bug check that error reporting reported");

        public CollectionDatatypeMetadata Metadata => _metadata;
    }

    public sealed partial class OsBootInfo : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata =
            EventLogMetadata.Create("{e29b8019-f6d5-44d0-9b7e-bb8d6c9200ee}", "OsBootInfo", "EventLog.proto", "A start of the operating system");

        public CollectionDatatypeMetadata Metadata => _metadata;
    }

    public sealed partial class OsRestartShutdownInfo : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata =
            EventLogMetadata.Create("{ffc9cfa4-2caf-4c75-9945-9b400ad2c4ff}", "OsRestartShutdownInfo", "EventLog.proto", "A restart or shutdown of the operating system");

        public CollectionDatatypeMetadata Metadata => _metadata;
    }

    public sealed partial class BsodEventList : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata =
            EventLogMetadata.Create("{2ee973d9-a30a-4ebf-a916-ea6776b7c9e9}", "BsodEventList", "EventLog.proto", "A bug check of the System log");

        public CollectionDatatypeMetadata Metadata => _metadata;
    }

    public sealed partial class OperatingSystemUptimeInfo : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata =
            EventLogMetadata.Create("{479f9c9a-4a4f-4a02-b1f2-2f997c838104}", "OperatingSystemUptimeInfo", "OperatingSystemUptimeInfo.proto", "The boots, shutdowns, suspends and resumes of the operating system");

        public CollectionDatatypeMetadata Metadata => _metadata;
    }
}
