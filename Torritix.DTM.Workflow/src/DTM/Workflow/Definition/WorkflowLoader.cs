using System.Text.Json.Nodes;
using Torritix.DTM.Workflow.Interfaces;
using Torritix.DTM.Workflow.Interfaces.Workflows;
using Torritix.TechHub.Analytics.Common.Telemetry.Options;
using Torritix.TechHub.Common;
using Torritix.TechHub.Instrumentation;
using Torritix.TechHub.Sdk.Common.DataManager;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Torritix.TechHub.Sdk.Metadata;

namespace Torritix.DTM.Workflow.Loading;

/// <summary>
/// Reads a workflow definition from its JSON, as of the given time.
/// </summary>
public interface IWorkflowLoader
{
    Workflow Load(string workflowJson, DateTimeOffset now);
}

public interface IWorkflowLoaderFactory
{
    IWorkflowLoader Create(IDtpLog log);
}

public sealed class WorkflowLoaderFactory : IWorkflowLoaderFactory
{
    public static WorkflowLoaderFactory Instance { get; } = new();

    public IWorkflowLoader Create(IDtpLog log) => new WorkflowLoader(log);
}

/// <summary>
/// The JSON is <c>{"Workflow": {"Telemetry": {...}}}</c>: a <c>Header</c> (ClientWorkflowId, Version), and the
/// <c>Instrumentation</c>, <c>Analytics</c> and <c>Transmission</c> sections. Datatypes are named as their metadata
/// names them; times are ISO dates and durations <c>d.hh:mm:ss</c>. Items of a section count from its
/// <c>WorkflowLookbackFrom</c> (else from the load time) to the end of its <c>Duration</c>. A workflow without an
/// Analytics section runs no analytics.
/// </summary>
public class WorkflowLoader(IDtpLog log) : IWorkflowLoader
{
    public Workflow Load(string workflowJson, DateTimeOffset now)
    {
        var telemetry = JsonNode.Parse(workflowJson)?["Workflow"]?["Telemetry"]
                        ?? throw new WorkflowConfigurationException("The workflow has no Workflow.Telemetry section");
        var header = telemetry["Header"] ?? throw new WorkflowConfigurationException("The workflow has no header");
        var clientWorkflowId = (string)header["ClientWorkflowId"] ?? throw new WorkflowConfigurationException("The workflow header has no ClientWorkflowId");

        var instrumentation = telemetry["Instrumentation"];
        var analytics = telemetry["Analytics"];
        var instrumentationDuration = Span(instrumentation?["Duration"]) ?? TimeSpan.Zero;
        var analyticsDuration = analytics is null ? TimeSpan.FromTicks(-1) : Span(analytics["Duration"]) ?? TimeSpan.Zero;
        var instrumentationRange = new TimeRange(Time(instrumentation?["WorkflowLookbackFrom"]) ?? now, now + instrumentationDuration);
        var analyticsRange = new TimeRange(Time(analytics?["WorkflowLookbackFrom"]) ?? now, now + instrumentationDuration + analyticsDuration.Duration());

        var workflow = new Workflow
        {
            Telemetry = new WorkflowTelemetry
            {
                Header = new TelemetryHeader(new WorkflowId(clientWorkflowId), (string)header["Version"]),
                InstrumentationDuration = instrumentationDuration,
                AnalyticsDuration = analyticsDuration,
                Instrumentation = new TelemetryInstrumentation { Datatypes = LoadInstrumentation(instrumentation?["Datatypes"] as JsonObject, instrumentationRange) },
                Analytics = new TelemetryAnalytics
                {
                    Datatypes = new TelemetryAnalyticsDatatypes
                    {
                        Analysis = LoadAnalytics(analytics?["Datatypes"]?["Analysis"] as JsonObject, DatatypeMetadataVault.Analysis.GetMetadata, analyticsRange),
                        Alert = LoadAnalytics(analytics?["Datatypes"]?["Alert"] as JsonObject, DatatypeMetadataVault.Alert.GetMetadata, analyticsRange),
                    },
                },
                Transmission = new TelemetryTransmission { Schedules = LoadSchedules(telemetry["Transmission"]?["Schedules"] as JsonObject) },
            },
        };
        log?.Trace($"Workflow {clientWorkflowId} loaded: {workflow.Telemetry.Instrumentation.Datatypes.Count} collection, " +
                   $"{workflow.Telemetry.Analytics.Datatypes.Analysis.Count} analysis, {workflow.Telemetry.Analytics.Datatypes.Alert.Count} alert datatypes");
        return workflow;
    }

    private static Dictionary<TelemetryInstrumentationDatatypeKey, TelemetryInstrumentationDatatypeActions> LoadInstrumentation(JsonObject datatypes, TimeRange range)
    {
        var result = new Dictionary<TelemetryInstrumentationDatatypeKey, TelemetryInstrumentationDatatypeActions>();
        foreach (var (name, node) in datatypes ?? [])
        {
            var metadata = Metadata(name, DatatypeMetadataVault.Collection.GetMetadata);
            var trigger = Enum<CollectionTrigger>(node["Trigger"]) ?? metadata.CollectionTrigger;
            var collect = node["Collect"];
            var retrieve = node["Retrieve"];
            var actions = new TelemetryInstrumentationDatatypeActions
            {
                DatatypeMetadata = metadata,
                Collect = collect is null ? null : new TelemetryInstrumentationDatatypeCollectAction
                {
                    DatatypeMetadata = metadata,
                    TimeRange = range,
                    Duration = Span(collect["Duration"]),
                    ActionMode = Enum<TelemetryDatatypeActionMode>(collect["Mode"]) ?? TelemetryDatatypeActionMode.Configure,
                    CustomCollectionInterval = Span(collect["Interval"]),
                    OnDemandSnapshot = Enum<TelemetryInstrumentationCollectOnDemandSnapshotFlags>(collect["OnDemandSnapshot"]) ?? TelemetryInstrumentationCollectOnDemandSnapshotFlags.None,
                },
                Retrieve = retrieve is null ? null : new TelemetryInstrumentationDatatypeRetrieveAction
                {
                    DatatypeMetadata = metadata,
                    TimeRange = range,
                    RetrievalOption = Enum<TelemetryInstrumentationRetrievalOption>(retrieve["RetrievalOption"]) ?? TelemetryInstrumentationRetrievalOption.All,
                },
            };
            if (!result.TryAdd(new TelemetryInstrumentationDatatypeKey(metadata.DatatypeId, trigger), actions))
            {
                throw new WorkflowConfigurationException($"Datatype {name} stands twice in the workflow");
            }
        }

        return result;
    }

    private static List<TelemetryAnalyticsDatatypeActions> LoadAnalytics<T>(JsonObject datatypes, Func<DatatypeId, T> metadataOf, TimeRange range)
        where T : IDatatypeMetadata
    {
        var result = new List<TelemetryAnalyticsDatatypeActions>();
        foreach (var (name, node) in datatypes ?? [])
        {
            IDatatypeMetadata metadata = Metadata(name, metadataOf);
            var retrieve = node["Retrieve"];
            result.Add(new TelemetryAnalyticsDatatypeActions
            {
                DatatypeMetadata = metadata,
                Analyze = node["Analyze"] is null ? null : new TelemetryAnalyticsDatatypeAnalyzeAction { DatatypeMetadata = metadata, TimeRange = range },
                Compute = node["Compute"] is null ? null : new TelemetryAnalyticsDatatypeComputeAction { DatatypeMetadata = metadata, TimeRange = range },
                Monitor = node["Monitor"] is not { } monitor ? null : new TelemetryAnalyticsDatatypeMonitorAction { DatatypeMetadata = metadata, TimeRange = range, Duration = Span(monitor["Duration"]) },
                Retrieve = retrieve is null ? null : new TelemetryAnalyticsDatatypeRetrieveAction
                {
                    DatatypeMetadata = metadata,
                    TimeRange = range,
                    RetrievalOption = Enum<TelemetryAnalyticsRetrievalOption>(retrieve["RetrievalOption"]) ?? TelemetryAnalyticsRetrievalOption.All,
                },
            });
        }

        return result;
    }

    private static Dictionary<string, TelemetryTransmissionSchedule> LoadSchedules(JsonObject schedules)
    {
        var result = new Dictionary<string, TelemetryTransmissionSchedule>();
        foreach (var (name, node) in schedules ?? [])
        {
            var datatypes = node["Datatypes"];
            var absolute = node["AbsoluteTimeRange"];
            result[name] = new TelemetryTransmissionSchedule
            {
                Name = name,
                ScheduleTime = Enum<TelemetryTransmissionScheduleTime>(node["ScheduleTime"]) ?? TelemetryTransmissionScheduleTime.OnWorkflowDatasetReady,
                SchemaId = (int?)node["SchemaId"] ?? 0,
                Priority = (string)node["Priority"] ?? nameof(Torritix.TechHub.Common.Priority.Normal),
                TransmissionOption = (string)node["TransmissionOption"] ?? nameof(Torritix.DTM.Common.TransmissionOptions.None),
                AppMetadata = (node["AppMetadata"] as JsonObject)?.ToDictionary(x => x.Key, x => (string)x.Value) ?? [],
                RelativeTimeRange = Span(node["RelativeTimeRange"]) is { } relative ? new RelativeTimeRange(relative) : null,
                AbsoluteTimeRange = absolute is null ? null : new AbsoluteTimeRange(Time(absolute["Start"]).Value, Time(absolute["End"]).Value),
                CollectionDatatypes = Names(datatypes?["Collection"], DatatypeMetadataVault.Collection.GetMetadata),
                AnalysisDatatypes = Names(datatypes?["Analysis"], DatatypeMetadataVault.Analysis.GetMetadata),
                AlertDatatypes = Names(datatypes?["Alert"], DatatypeMetadataVault.Alert.GetMetadata),
            };
        }

        return result;
    }

    private static List<IDatatypeMetadata> Names<T>(JsonNode names, Func<DatatypeId, T> metadataOf) where T : IDatatypeMetadata =>
        (names as JsonArray)?.Select(n => (IDatatypeMetadata)Metadata((string)n, metadataOf)).ToList() ?? [];

    private static T Metadata<T>(string name, Func<DatatypeId, T> metadataOf) where T : IDatatypeMetadata =>
        metadataOf(DatatypeMetadataVault.GetDatatypeId(name)) is { } metadata
            ? metadata
            : throw new WorkflowConfigurationException($"The workflow names the unknown datatype {name}");

    private static TimeSpan? Span(JsonNode node) => node is null ? null : TimeSpan.Parse((string)node, System.Globalization.CultureInfo.InvariantCulture);

    private static DateTimeOffset? Time(JsonNode node) => node is null ? null : DateTimeOffset.Parse((string)node, System.Globalization.CultureInfo.InvariantCulture);

    private static TEnum? Enum<TEnum>(JsonNode node) where TEnum : struct, System.Enum =>
        node is null ? null
        : System.Enum.TryParse<TEnum>((string)node, true, out var value) ? value
        : throw new WorkflowConfigurationException($"{(string)node} is no {typeof(TEnum).Name}");
}
