namespace Torritix.DTM.Workflow.Interfaces.Workflows;

/// <summary>
/// Whether a workflow's collect action sets up the datatype's collection itself (<see cref="Configure"/>) or only
/// reads what is collected anyway.
/// </summary>
public enum TelemetryDatatypeActionMode
{
    None,
    Configure,
}

/// <summary>
/// When a workflow collects a datatype on demand: before its collection period, after it, or both.
/// </summary>
[Flags]
public enum TelemetryInstrumentationCollectOnDemandSnapshotFlags
{
    None = 0,
    Before = 1,
    After = 2,
}
