using Torritix.TechHub.Common.PluginInterfaces.Transmission;

namespace Torritix.TechHub.Common;

/// <summary>
/// A workflow status can have mulitple collection statuses.
/// They will be resolved before reporting the status to the UI.
/// </summary>
public record WorkflowTransmissionStatus(
	string scheduleName,
	TransmissionScheduleTime scheduleTime,
	TransmissionStatus transmissionStatus,
	NonTransmissionReasonKind? nonTransmissionReason);
