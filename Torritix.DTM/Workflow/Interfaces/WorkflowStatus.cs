using Torritix.TechHub.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.DTM.Workflow.Interfaces;

/// <summary>
/// The state a workflow is in, with a message that tells why where the state needs one.
/// </summary>
public abstract class WorkflowStatus(string message = null)
{
    public string Message { get; } = message;

    public override string ToString() => string.IsNullOrEmpty(Message) ? GetType().Name : $"{GetType().Name}: {Message}";
}

/// <summary>Created and not yet started.</summary>
public sealed class WorkflowPendingStatus() : WorkflowStatus;

/// <summary>Its collections, event datatypes and realtime alerts are being set up.</summary>
public sealed class WorkflowConfiguringStatus() : WorkflowStatus;

/// <summary>Collecting.</summary>
public sealed class WorkflowRunningStatus() : WorkflowStatus;

/// <summary>Reading back the collected, analysis and alert rows of the workflow.</summary>
public sealed class WorkflowRetrieveStatus() : WorkflowStatus;

/// <summary>Transmitting its data, for the schedule named where one is.</summary>
public sealed class WorkflowTransmittingOnDatasetReadyStatus(string scheduleName = null, TransmissionScheduleTime? scheduleTime = null) : WorkflowStatus(scheduleName)
{
    public string ScheduleName { get; } = scheduleName;

    public TransmissionScheduleTime? ScheduleTime { get; } = scheduleTime;
}

public sealed class WorkflowCompletedStatus(string message = null) : WorkflowStatus(message);

public sealed class WorkflowFailedStatus(string message = null) : WorkflowStatus(message);

public sealed class WorkflowFailedTransmissionStatus(string message = null) : WorkflowStatus(message);

public sealed class WorkflowCanceledStatus(string message = null) : WorkflowStatus(message);

public sealed class WorkflowUnknownStatus(string message = null) : WorkflowStatus(message);

/// <summary>
/// A workflow's status changed; handed to the observers of the client that the workflow belongs to.
/// </summary>
public class WorkflowStatusChangeEventArgs(WorkflowId workflowId, WorkflowStatus status) : EventArgs
{
    public WorkflowId WorkflowId { get; } = workflowId;

    public WorkflowStatus WorkflowStatus { get; } = status;
}
