using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;

namespace Torritix.DTM.Workflow.Interfaces;

/// <summary>
/// Asks for the data unit of one transmission schedule of a workflow, for the given date (else the workflow's
/// creation time).
/// </summary>
public class TransmissionScheduleRequest(
    WorkflowId workflowId,
    string scheduleName,
    ClientInformation clientInformation,
    Dictionary<string, string> customPayloadMetadata = null,
    DateTime? dateTime = null,
    TransmissionId transmissionId = null)
{
    public WorkflowId WorkflowId { get; } = workflowId;

    public string ScheduleName { get; } = scheduleName;

    public ClientInformation ClientInformation { get; } = clientInformation;

    public Dictionary<string, string> CustomPayloadMetadata { get; } = customPayloadMetadata;

    public DateTime? TargetDate { get; } = dateTime;

    public TransmissionId TransmissionId { get; } = transmissionId;
}
