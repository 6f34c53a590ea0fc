using System.Collections.Generic;

namespace Torritix.TechHub.Plugins.CommonPlatformServices.Interfaces;

/// <summary>The common platform services plugin's surface, as its collectors call it.</summary>
public interface ICommonPlatformServices
{
	/// <summary>The BIOS attributes of the given kind.</summary>
	List<T> EnumerateAttributes<T>() where T : IBiosAttribute;

	/// <summary>The sources that hold pre-boot BIOS IQ events.</summary>
	List<IPrebootBiosIqSource> EnumeratePrebootBiosIqSources();

	/// <summary>BIOS telemetry offloaded to the EFI system partition; null where not available.</summary>
	IEspBiosTelemetry EspBiosTelemetry { get; }

	/// <summary>The EC MMIO register dump of one BIOS IQ type and data id.</summary>
	byte[] GetMmioBiosIqEvents(byte typeId, byte dataId);
}

/// <summary>A store of pre-boot BIOS IQ events, each one a JSON text.</summary>
public interface IPrebootBiosIqSource
{
	IEnumerable<string> GetEventsJson();

	void DeleteAllRecords();
}

/// <summary>Reads the BIOS telemetry records offloaded to the EFI system partition.</summary>
public interface IEspBiosTelemetry
{
	Dictionary<string, EspOffloadedTelemetry> FetchOffloadRecordsFromEsp(string cacheDirectory, string registryKey, string deleteAfterReadingValueName);
}

/// <summary>The records of one offloaded telemetry file.</summary>
public class EspOffloadedTelemetry
{
	public List<string> Records { get; set; } = new();
}
