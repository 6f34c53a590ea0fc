using Torritix.TechHub.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces.Orchestrator;

namespace Torritix.DTM.Orchestration;

/// <summary>
/// A bundle of a day that did not reach the server, and why, if that is known.
/// </summary>
internal record FailedTransmissionBundleDetails(TransmissionId TransmissionId, BundleId BundleId, BundleType BundleType, NonTransmissionReasonKind? NonTransmissionReasonKind);

/// <summary>
/// The workflow that collects a missed day again, and the bundles it must make.
/// </summary>
internal record MissingDayWorkflowInfo(string WorkflowJson, List<BundleType> MissingBundleTypes);

/// <summary>
/// The days whose bundle was transmitted, and the workflows for the days whose bundle was not.
/// </summary>
internal record DailyBundleTransmissionReport(IEnumerable<DailyBundleTransmissions> SuccessfulTransmissions, Dictionary<DateOnly, MissingDayWorkflowInfo> DaysWithMissingWorkflows);
