using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;

// ReSharper disable IdentifierTypo

namespace Torritix.TechHub.Common;

/// <summary>
/// Aggregates multiple transmission data units per call to a single transmission data.
/// This is used to combine multiple transmissions. One example is to aggregate multiple
/// data units in the buffer table to a single transmission to the server. Another use case
/// for this is to also normalize the differences between the transmission configuration of
/// multiple data units so that when the transmission is sent to the server, the aggregate transmission data
/// only uses one set of transmission configuration.
/// </summary>
public class AggregateTransmissionData : BaseTransmissionData
{
	/// <summary>
	/// Gets the collection of transmission units that are aggregated.
	/// </summary>
	public IEnumerable<BaseTransmissionData> TransmissionUnits { get; private init; }

	/// <summary>
	/// Primary constructor used for creating transmission data without custom metadata.
	/// The client app ids from the transmission units are merged into the client app IDs list in the custom payload metadata.
	/// </summary>
	/// <param name="clientInfo">Client information for the transmission.</param>
	/// <param name="configuration">Transmission configuration to use.</param>
	/// <param name="transmissionUnits">Transmission units to be aggregated.</param>
	public AggregateTransmissionData(ClientInformation clientInfo, BaseTransmissionConfiguration configuration,
		IEnumerable<BaseTransmissionData> transmissionUnits)
		: this(clientInfo, configuration, transmissionUnits, MergeCustomPayloadMetadata(transmissionUnits))
	{
	}

	/// <summary>
	/// Constructor with custom payload metadata.
	/// Appends the client app ids from the transmission units to the client app IDs list in the custom payload metadata.
	/// </summary>
	/// <param name="clientInfo">Client information for the transmission.</param>
	/// <param name="configuration">Transmission configuration to use.</param>
	/// <param name="transmissionUnits">Transmission units to be aggregated.</param>
	/// <param name="customPayloadMetadata">Custom payload metadata change to use.</param>
	public AggregateTransmissionData(ClientInformation clientInfo, BaseTransmissionConfiguration configuration,
		IEnumerable<BaseTransmissionData> transmissionUnits, Dictionary<string, string> customPayloadMetadata)
		: base(clientInfo, configuration, MergeCustomPayloadMetadata(transmissionUnits, customPayloadMetadata))
	{
		// This check runs after the base constructor has already merged the metadata. A null
		// sequence merges as empty and fails only here.
		if (transmissionUnits == null || !transmissionUnits.Any())
		{
			throw new ArgumentException("At least one transmission unit must be provided", nameof(transmissionUnits));
		}

		// The sequence is stored as given, not copied. A lazily evaluated sequence is enumerated
		// again by every GetCachedFiles call and every split.
		this.TransmissionUnits = transmissionUnits;
	}

	/// <summary>
	/// Aggregates the client app IDs from the transmission units and custom payload metadata.
	/// Specifically looking at the client app IDs property in the custom payload metadata.
	/// </summary>
	/// <param name="transmissionUnits">Transmission units.</param>
	/// <param name="customPayloadMetadata">Custom payload metadata.</param>
	/// <returns>A comma separated list of client app IDs.</returns>
	private static string AggregateClientAppIds(
		IEnumerable<BaseTransmissionData> transmissionUnits = null,
		Dictionary<string, string> customPayloadMetadata = null)
	{
		{
			// Ids come first from the caller's metadata, then from each unit's metadata under the
			// same key.
			var allClientAppIds = new List<string>();

			// Add client app IDs from CustomPayloadMetadata
			var existingClientAppIds = customPayloadMetadata?.GetValueOrDefault(
				TransmissionData.ClientAppIdsKey, string.Empty) ?? string.Empty;
			// RemoveEmptyEntries drops the blanks in "a,,b" and around a trailing comma. Entries
			// are not trimmed, so "a, b" yields "a" and " b" as different ids.
			allClientAppIds.AddRange(existingClientAppIds.Split(',', StringSplitOptions.RemoveEmptyEntries));

			// Add client app IDs from transmission units
			allClientAppIds.AddRange((transmissionUnits ?? [])
				.Select(tu => tu.CustomPayloadMetadata?.GetValueOrDefault(
					TransmissionData.ClientAppIdsKey, string.Empty) ?? string.Empty)
				.SelectMany(x => x.Split(',', StringSplitOptions.RemoveEmptyEntries)));

			// Deduplicate and create a comma-separated string
			var deduplicatedClientAppIds = new HashSet<string>();
			// Whitespace-only entries survive the split and are removed here.
			foreach (var clientAppId in allClientAppIds.Where(x => !string.IsNullOrWhiteSpace(x)))
			{
				deduplicatedClientAppIds.Add(clientAppId);
			}

			// For example, metadata "a,b" with units "b,c" and "" gives a, b and c once each. With
			// no ids at all the result is an empty string, which is still stored under the key.
			return string.Join(',', deduplicatedClientAppIds);
		}
	}

	/// <summary>
	/// Merges the client app IDs from the transmission units into the custom payload metadata.
	/// Specifically looks at the client app IDs property in the custom payload metadata.
	/// Any existing values will remain in the metadata.
	/// </summary>
	/// <param name="transmissionUnits">Transmission units containing the client app IDs to merge.</param>
	/// <param name="customPayloadMetadata">Custom payload metadata to which the client app IDs will be merged.</param>
	/// <returns>A dictionary containing the merged custom payload metadata.</returns>
	private static Dictionary<string, string> MergeCustomPayloadMetadata(
		IEnumerable<BaseTransmissionData> transmissionUnits = null,
		Dictionary<string, string> customPayloadMetadata = null)
	{
		// Capture what is already in the custom payload metadata
		var metadata = new Dictionary<string, string>();
		// The dictionary is copied so the caller's dictionary is not modified.
		if (customPayloadMetadata != null)
		{
			metadata = new Dictionary<string, string>(customPayloadMetadata);
		}

		// Add client app IDs
		var clientAppIds = AggregateClientAppIds(transmissionUnits, customPayloadMetadata);
		// Any existing value is overwritten. Because that value was fed into the merge, none of
		// its ids are lost. Running the merge twice, as the shorter constructor does, gives the
		// same set.
		metadata[TransmissionData.ClientAppIdsKey] = clientAppIds;

		return metadata;
	}

	/// <summary>
	/// Combines file caches from all transmission units.
	/// </summary>
	/// <returns>
	/// Distinct list of file locations required by the transmission units.
	/// </returns>
	[SuppressMessage("Design", "CA1024:Use properties where appropriate", Justification = "This returns a value, not an array")]
	public override IReadOnlyCollection<string> GetCachedFiles()
	{
		// Each child applies its own GetCachedFiles, so nested aggregates contribute recursively.
		// Paths are compared by exact string, so paths that differ only in case are both kept.
		return
			this
				.TransmissionUnits
				.SelectMany(x => x.GetCachedFiles())
				.Union(base.GetCachedFiles())
				.Distinct()
				.ToList();
	}
}
