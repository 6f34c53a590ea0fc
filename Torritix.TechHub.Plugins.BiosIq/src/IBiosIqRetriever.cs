using Google.Protobuf;

namespace Torritix.TechHub.Plugins;

/// <summary>Reads BIOS IQ events: the pre-boot ones that the platform keeps, and EC MMIO register dumps.</summary>
public interface IBiosIqRetriever
{
    /// <summary>The pre-boot events logged since the last collection; null when no source held any.</summary>
    List<BiosIqEx> GetPrebootBiosIq(DateTime lastCollectionTime);

    /// <summary>The one message of the given BIOS IQ MMIO type decoded from its register dump; null when none was read.</summary>
    List<BiosIqEx> GetEcMmioBiosIq(Type scenarioType);
}

/// <summary>One BIOS IQ message with the instance it is reported under and the time it was collected.</summary>
public class BiosIqEx
{
    public string InstanceId { get; init; }

    public DateTimeOffset CollectionTime { get; init; }

    public IMessage Data { get; init; }
}
