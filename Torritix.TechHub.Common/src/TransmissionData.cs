using System;
using System.Collections.Generic;
using System.Linq;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;
using Newtonsoft.Json;

// ReSharper disable IdentifierTypo

namespace Torritix.TechHub.Common;

/// <summary>
/// Represents data to be transmitted, including client information, required payload units, and configuration.
/// </summary>
[Serializable]
public class TransmissionData : BaseTransmissionData
{
	/// <summary>
	/// Key to use for the client app ids in the custom payload metadata.
	/// </summary>
	public const string ClientAppIdsKey = "ClientAppIds";

	/// <inheritdoc />
	public override TransmissionConfiguration Configuration => (TransmissionConfiguration)base.Configuration;

	/// <summary>
	/// Gets the collection of payload units required for transmission.
	/// </summary>
	public IEnumerable<PayloadUnit> PayloadUnits { get; private init; }

	/// <summary>
	/// Gets the collection of custom metadata of the app that creates this transmission.
	/// </summary>
	/// <remarks>
	/// Note that this dictionary is not encrypted and must not contain any sensitive data.
	/// </remarks>
	public Dictionary<string, string> CustomApplicationMetadata { get; private init; }

	/// <summary>
	/// All payload units must be the valid version and must not contain null values in any fields.
	/// </summary>
	/// <param name="clientInfo">Client information for the transmission.</param>
	/// <param name="configuration">Transmission configuration to use.</param>
	/// <param name="payloadUnits">Payload units to be transmitted.</param>
	/// <param name="customPayloadMetadata">Optional custom payload metadata.</param>
	/// <param name="customApplicationMetadata">Optional custom application metadata.</param>
	/// <exception cref="InvalidOperationException">
	/// Thrown when a payload unit has no status.
	/// </exception>
	/// <remarks>
	/// Payload units will be combined by data classification with the highest data classification value used.
	/// For example, in a scenario containing two payload units where one has a data classification
	/// of 'commercial' and the other with 'confidential', the data classification of the payload unit
	/// will be confidential.
	///
	/// Since data classification represents the sensitivity level of the data, users must ensure they understand how
	/// they are pulling their data from multiple different sources and interpret any implicitly computed
	/// data classification override(s).
	/// </remarks>
	[JsonConstructor]
	public TransmissionData(ClientInformation clientInfo, TransmissionConfiguration configuration,
		IEnumerable<PayloadUnit> payloadUnits, Dictionary<string, string> customPayloadMetadata,
		Dictionary<string, string> customApplicationMetadata)
		: base(clientInfo, ComputedConfiguration(configuration, payloadUnits), customPayloadMetadata)
	{
		// The null-status check runs after the base constructor and before any copy is made, so
		// one unit without a status aborts the whole construction.
		foreach (PayloadUnit pu in payloadUnits.Where(x => x.Status == null))
		{
			throw new InvalidOperationException($"{nameof(PayloadUnit)} for {pu.DatatypeId} must not be null");
		}

		List<PayloadUnit> payloadUnitCopies = [];

		foreach (var payload in payloadUnits)
		{
			// The constructing client's own app id is always added to every unit. For example,
			// unit ids ["a","b"] with client "b" give ["a","b"], and null ids with client "c" give
			// ["c"].
			var clientAppIds = (payload.ClientAppIds ?? []).Union([clientInfo.ClientAppId])
				.Distinct()
				.ToArray();
			// A unit classified as None takes the classification of the configuration argument as
			// passed in, not the computed maximum given to the base constructor.
			payloadUnitCopies.Add(new PayloadUnit(payload.DatatypeId, payload.Content,
				payload.DataClassificationId != DataClassificationId.None
					? payload.DataClassificationId
					: configuration.DataClassificationId,
				clientAppIds)
			{
				Status = payload.Status // Retain the original status
			});
		}

		// Create new collections to ensure immutability and thread-safety
		PayloadUnits = payloadUnitCopies.ToArray();
		// The dictionary is copied so later changes to the caller's dictionary do not reach this
		// instance. Null becomes an empty dictionary.
		CustomApplicationMetadata = customApplicationMetadata != null
			? new Dictionary<string, string>(customApplicationMetadata)
			: [];

		// Create a payload metadata entry: client app ids this transmission is of interest to.
		CustomPayloadMetadata[ClientAppIdsKey] = string.Join(",", PayloadUnits.SelectMany(x => x.ClientAppIds).Distinct());
	}

	/// <summary>
	/// Primary constructor used for creating transmission data without custom metadata.
	/// </summary>
	/// <param name="clientInfo">Client information for the transmission.</param>
	/// <param name="configuration">Transmission configuration to use.</param>
	/// <param name="payloadUnits">Payload units to be transmitted.</param>
	public TransmissionData(ClientInformation clientInfo, TransmissionConfiguration configuration,
		IEnumerable<PayloadUnit> payloadUnits)
		: this(clientInfo, configuration, payloadUnits, null, null)
	{
	}

	/// <summary>
	/// Constructor with custom payload metadata.
	/// </summary>
	/// <param name="clientInfo">Client information for the transmission.</param>
	/// <param name="configuration">Transmission configuration to use.</param>
	/// <param name="payloadUnits">Payload units to be transmitted.</param>
	/// <param name="customPayloadMetadata">Custom payload metadata change to use.</param>
	public TransmissionData(ClientInformation clientInfo, TransmissionConfiguration configuration,
		IEnumerable<PayloadUnit> payloadUnits, Dictionary<string, string> customPayloadMetadata)
		: this(clientInfo, configuration, payloadUnits, customPayloadMetadata, null)
	{
	}

	/// <summary>
	/// Computes an updated transmission configuration thats data classification is the maximum
	/// of all data classifications + the data classification of the configuration.
	/// </summary>
	/// <param name="configuration">Provided transmission configuration.</param>
	/// <param name="payloadUnits">Provided payload units.</param>
	/// <returns>The configuration with the computed data classification.</returns>
	private static TransmissionConfiguration ComputedConfiguration(TransmissionConfiguration configuration,
		IEnumerable<PayloadUnit> payloadUnits)
	{
		// With null or no units, the configuration is returned as the same instance, unchanged and
		// possibly null.
		if (payloadUnits == null || !payloadUnits.Any())
		{
			return configuration;
		}

		// This relies on DataClassificationId comparing by sensitivity. The values used are the
		// units' own, read before None is replaced in the constructor.
		var pdc = payloadUnits.Max(x => x.DataClassificationId);
		// A null configuration counts as None here.
		var tdc = (configuration?.DataClassificationId) ?? DataClassificationId.None;
		// For example, units at Commercial and Confidential with a configuration at Commercial
		// give Confidential. A configuration above every unit keeps its own level.
		var newTdc = pdc > tdc ? pdc : tdc;

		// A new configuration is built, so the caller's instance is never changed. Every field
		// except the classification is carried over.
		return new TransmissionConfiguration(configuration.SchemaId, configuration.SchemaVersion, newTdc,
			configuration.Priority, configuration.Thumbprint, configuration.Options);
	}
}
