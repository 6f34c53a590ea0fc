namespace Torritix.TechHub.Common.PluginInformation;

/// <summary>
/// The ids of the telemetry pipeline's plugins, as their [DtpPlugin] attributes give them.
/// </summary>
public static class Transmission
{
    public static class TransmissionManager
    {
        public static readonly Guid Guid = new("{f92f513c-78cd-46ca-88a3-8dca12e24ae0}");
    }

    public static class PrivacyPlugin
    {
        public static readonly Guid Guid = new("{d0187e3d-e664-4626-8dac-795fdbba9852}");
    }
}

public static class Configuration
{
    public static class Manager
    {
        public static readonly Guid Guid = new("{5B615E53-F9E3-4357-B08B-3A68CFC705B2}");
    }
}

public static class Workflow
{
    public static class Manager
    {
        public static readonly Guid Guid = new("{689DA439-A15C-4DD5-BB45-5D3732EF6DC0}");
    }
}

public static class Orchestration
{
    public static class Orchestrator
    {
        public static readonly Guid Guid = new("{f9e69511-0fdc-46b9-86b4-69993bcd314d}");
    }
}
