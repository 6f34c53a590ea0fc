using Torritix.TechHub.Common;
using Torritix.TechHub.Common.NonTransmissionReasons;
using Torritix.TechHub.Common.PluginInterfaces.Transmission;
using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Sdk.Common.PluginInterfaces.Orchestrator;

/// <summary>
/// One bundle of a day as the orchestrator reports it: its transmission's status, or why it was not transmitted.
/// </summary>
public record BundleTransmissionDetail(BundleType BundleType, int SchemaId, TransmissionStatus TransmissionStatus, NonTransmissionReason NonTransmissionReason);

/// <summary>
/// The bundles of one local day, under the day's bundle id.
/// </summary>
public record DailyBundleTransmissions(DateTimeOffset LocalDate, BundleId BundleId, IEnumerable<BundleTransmissionDetail> BundleDetails);
