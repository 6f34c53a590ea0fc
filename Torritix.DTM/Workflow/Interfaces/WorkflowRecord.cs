using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.DTM.Workflow.Interfaces;

/// <summary>
/// A stored workflow request: its definition (JSON), the client that asked for it and its state. The data manager
/// gives it its row id, creation time and the start of its collection and analytics periods.
/// </summary>
public record WorkflowRecord(
    WorkflowId WorkflowId,
    ClientAppId ClientAppId,
    string Json,
    long? RowId,
    WorkflowStatus Status,
    WorkflowExecutionRecord InstrumentationWorkflowRecord,
    WorkflowExecutionRecord AnalyticsWorkflowRecord,
    WorkflowId ClientWorkflowId,
    string Version,
    string ClientAppName,
    string ClientAppVersion)
{
    public DateTimeOffset? CreationTime { get; init; }
}

/// <summary>
/// The instrumentation or analytics part of a workflow's run: from when its items count.
/// </summary>
public record WorkflowExecutionRecord(DateTimeOffset StartTime);
