namespace Torritix.TechHub.Common;

/// <summary>
/// When a workflow's data is transmitted.
/// </summary>
public enum TransmissionScheduleTime
{
    Realtime,
    Midnight,
    OnWorkflowDatasetReady,
    OnDemandOnly,
}

/// <summary>
/// Why a scheduled transmission did not happen.
/// </summary>
public enum NonTransmissionReasonKind
{
    NoTelemetryConsent,
    NoUploadableData,
    DtpInternalError,
    NotAttempted,
    NightlyReportNotAvailable,
    Failed,
    WorkflowCanceled,
    /// <summary>The orchestrator's name for a day with nothing to upload.</summary>
    NoDataAvailable = NoUploadableData,
}

/// <summary>
/// The kinds of bundles that the orchestrator transmits.
/// </summary>
public enum BundleType
{
    CollectionsAndAnalysesResults,
    CollectionAnalysis,
    Alert,
    DTMStandardDaily,
    DTMDUODaily,
}
