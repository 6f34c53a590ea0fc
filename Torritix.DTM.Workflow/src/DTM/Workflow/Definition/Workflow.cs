using Torritix.DTM.Workflow.Interfaces;
using Torritix.TechHub.Analytics.Common.Telemetry.Options;
using Torritix.TechHub.Instrumentation;
using Torritix.TechHub.Sdk.Common.DataManager;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Metadata;

namespace Torritix.DTM.Workflow;

/// <summary>
/// A workflow definition as <see cref="IWorkflowLoader"/> reads it from a client's JSON: which datatypes are
/// collected, analysed and alerted on, over which periods, and how the results are transmitted.
/// </summary>
public class Workflow
{
    public WorkflowTelemetry Telemetry { get; init; }
}

public class WorkflowTelemetry
{
    public TelemetryHeader Header { get; init; }

    public TimeSpan InstrumentationDuration { get; init; }

    /// <summary>
    /// Negative when the workflow runs no analytics.
    /// </summary>
    public TimeSpan AnalyticsDuration { get; init; }

    public TelemetryInstrumentation Instrumentation { get; init; }

    public TelemetryAnalytics Analytics { get; init; }

    public TelemetryTransmission Transmission { get; init; }
}

public record TelemetryHeader(WorkflowId ClientWorkflowId, string Version);

public class TelemetryInstrumentation
{
    public IReadOnlyDictionary<TelemetryInstrumentationDatatypeKey, TelemetryInstrumentationDatatypeActions> Datatypes { get; init; }
}

public record TelemetryInstrumentationDatatypeKey(DatatypeId DatatypeId, CollectionTrigger Trigger);

public class TelemetryAnalytics
{
    public TelemetryAnalyticsDatatypes Datatypes { get; init; }
}

public class TelemetryAnalyticsDatatypes
{
    public IReadOnlyList<TelemetryAnalyticsDatatypeActions> Analysis { get; init; }

    public IReadOnlyList<TelemetryAnalyticsDatatypeActions> Alert { get; init; }
}

public class TelemetryTransmission
{
    public IReadOnlyDictionary<string, TelemetryTransmissionSchedule> Schedules { get; init; }
}

/// <summary>
/// What a workflow does with one datatype; each action covers a time range.
/// </summary>
public abstract class TelemetryDatatypeAction
{
    public IDatatypeMetadata DatatypeMetadata { get; init; }

    public TimeRange TimeRange { get; init; }

    public TimeSpan? Duration { get; init; }
}

public class TelemetryInstrumentationDatatypeCollectAction : TelemetryDatatypeAction
{
    public Interfaces.Workflows.TelemetryDatatypeActionMode ActionMode { get; init; }

    public TimeSpan? CustomCollectionInterval { get; init; }

    public TelemetryInstrumentationCollectOnDemandSnapshotFlags OnDemandSnapshot { get; init; }
}

public class TelemetryInstrumentationDatatypeRetrieveAction : TelemetryDatatypeAction
{
    public TelemetryInstrumentationRetrievalOption RetrievalOption { get; init; }
}

public class TelemetryAnalyticsDatatypeAnalyzeAction : TelemetryDatatypeAction;

public class TelemetryAnalyticsDatatypeComputeAction : TelemetryDatatypeAction;

public class TelemetryAnalyticsDatatypeMonitorAction : TelemetryDatatypeAction;

public class TelemetryAnalyticsDatatypeRetrieveAction : TelemetryDatatypeAction
{
    public TelemetryAnalyticsRetrievalOption RetrievalOption { get; init; }
}

public class TelemetryInstrumentationDatatypeActions
{
    public IDatatypeMetadata DatatypeMetadata { get; init; }

    public TelemetryInstrumentationDatatypeCollectAction Collect { get; init; }

    public TelemetryInstrumentationDatatypeRetrieveAction Retrieve { get; init; }

    public bool HasCollectAction => Collect != null;

    public bool HasRetrieveAction => Retrieve != null;
}

public class TelemetryAnalyticsDatatypeActions
{
    public IDatatypeMetadata DatatypeMetadata { get; init; }

    public TelemetryAnalyticsDatatypeAnalyzeAction Analyze { get; init; }

    public TelemetryAnalyticsDatatypeComputeAction Compute { get; init; }

    public TelemetryAnalyticsDatatypeMonitorAction Monitor { get; init; }

    public TelemetryAnalyticsDatatypeRetrieveAction Retrieve { get; init; }

    public bool HasAnalyzeAction => Analyze != null;

    public bool HasComputeAction => Compute != null;

    public bool HasMonitorAction => Monitor != null;

    public bool HasRetrieveAction => Retrieve != null;
}

/// <summary>
/// One transmission of a workflow's results: when, under which schema, with which datatypes.
/// </summary>
public class TelemetryTransmissionSchedule
{
    public string Name { get; init; }

    public TelemetryTransmissionScheduleTime ScheduleTime { get; init; }

    public int SchemaId { get; init; }

    public string Priority { get; init; }

    public string TransmissionOption { get; init; }

    public IReadOnlyDictionary<string, string> AppMetadata { get; init; } = new Dictionary<string, string>();

    public RelativeTimeRange RelativeTimeRange { get; init; }

    public AbsoluteTimeRange AbsoluteTimeRange { get; init; }

    public IReadOnlyList<IDatatypeMetadata> CollectionDatatypes { get; init; }

    public IReadOnlyList<IDatatypeMetadata> AnalysisDatatypes { get; init; }

    public IReadOnlyList<IDatatypeMetadata> AlertDatatypes { get; init; }
}

public enum TelemetryTransmissionScheduleTime
{
    OnWorkflowDatasetReady,
    OnDemandOnly,
}
