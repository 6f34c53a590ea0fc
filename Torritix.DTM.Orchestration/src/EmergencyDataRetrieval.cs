/*
 * Fills gaps in a look-back window of daily bundle transmissions. It cancels queued transmissions,
 * splits the supplied days into successful and incomplete ones, and runs one workflow per
 * incomplete day plus one partial-day workflow for today. Each workflow is started in
 * StartWorkflowAsync, which waits on a shared completion source; WorkflowStatusChanged and
 * FetchTransmissionDataAsync set it once the workflow reaches a final status and its transmission
 * data units are collected. The collected units go out as one aggregate transmission, bundle
 * transmission records are created or updated, and a per-day result list is returned newest first.
 * All run state lives in instance fields, so runs are serialized by a semaphore and each workflow
 * must finish before the next starts.
 */
namespace Torritix.DTM.Orchestration;

using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Torritix.Client.Framework.Security.Interfaces;
using Torritix.DTM.Common;
using Torritix.DTM.Workflow;
using Torritix.DTM.Workflow.Interfaces;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.Utilities;
using Torritix.TechHub.Common.Utilities.Extensions;
using Torritix.TechHub.Common.Utilities.Helpers;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Instrumentation;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces.Orchestrator;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Torritix.TechHub.Sdk.Exceptions;
using Torritix.TechHub.Transmission;
using Torritix.DTM.ConfigurationManager.Interfaces;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;
using Torritix.TechHub.Sdk.Common.PluginInterfaces.DataManager;
using IClientRequestHandler = Torritix.TechHub.Instrumentation.IClientRequestHandler;
using Microsoft.VisualStudio.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static Torritix.TechHub.Common.Utilities.Extensions.DateOnlyExtensions;
using TransmissionState = Torritix.TechHub.Common.PluginInterfaces.Transmission.TransmissionState;
using TransmissionStatus = Torritix.TechHub.Common.PluginInterfaces.Transmission.TransmissionStatus;

/// <summary>
/// Implements the workflow observer callback and owns two cancellation sources and a semaphore,
/// released in Dispose. Instances are built through CreateAsync so the observer is registered
/// before any run.
/// </summary>
internal class EmergencyDataRetrieval
: Torritix.TechHub.Sdk.Common.Utilities.Helpers.DebugExProperty, IWorkflowObserverActionProvider<WorkflowStatusChangeEventArgs>, System.IDisposable
{
    // The following workflow definitions are invoked when generating the DTM Firemans key file
    private const string DtmFiremansKeyFullDayWorkflow = "DTM_FiremansKey_FullDay_Workflow.json";
    /// <summary>
    /// The partial-day template is used for today only and its lookback values are left as loaded.
    /// The full-day template has both lookback keys rewritten to the target day's midnight.
    /// </summary>
    private const string DtmFiremansKeyPartialDayWorkflow = "DTM_FiremansKey_PartialDay_Workflow.json";

    // The follwing keys are used to set the workflow look back date time for the trace and inventory collections when generating the final json for a full day collection
    private const string InstrumentationWorkflowLookbackKey = "Workflow.Telemetry.Instrumentation.WorkflowLookbackFrom";
    /// <summary>
    /// These keys are dotted paths resolved with SelectToken under a "$." prefix, so each dot steps
    /// into a nested property.
    /// </summary>
    private const string AnalyticsWorkflowLookbackKey = "Workflow.Telemetry.Analytics.WorkflowLookbackFrom";
    // The following key is used to query the client configuration profile library to retrieve the SchemaId associated with the collection frequency profile, this is used to set the SchemaId for a custom collection run
    private const string CollectionSchemaIdKey = "Workflow.Telemetry.Transmission.Schedules.FK_Collections_Analyses.SchemaId";
    /// <summary>
    /// zzz appends the offset as ±hh:mm, so midnight in a +02:00 zone formats as yyyy-MM-dd
    /// 00:00:00+02:00.
    /// </summary>
    private const string WorkflowLookbackFormat = "yyyy-MM-dd HH:mm:sszzz";
    /// <summary>
    /// Metadata key that carries the bundle id into past-day schedule requests; today's request
    /// sends no metadata.
    /// </summary>
    private const string BundleIdKey = "BID";

    private readonly IAssemblyResourceHelper _assemblyResourceHelper;
    private readonly IDtpLog _dtpLog;
    /// <summary>
    /// Single-slot gate held for a whole run, since every run reuses the instance fields below.
    /// </summary>
    private readonly SemaphoreSlim _semaphoreSlim = new(1, 1);
    private bool _disposed;
    private readonly IWorkflowManager _workflowManager;
    private readonly ITransmissionManager _transmissionManager;
    private readonly IConfigurationRequestHandler _configurationCrh;
    private readonly IDataManager _dataManager;
    private readonly ClientAppId _clientAppId;
    private readonly BundleIdGenerator _bundleIdGenerator;
    private readonly WorkflowObserver _workflowObserver;
    private readonly string ProductName = "DTM Orchestrator";
    /// <summary>
    /// Read from the executing assembly's file version info; together with ProductName and the
    /// client id it forms the ClientInformation sent with workflows and transmissions.
    /// </summary>
    private readonly string ProductVersion = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).ProductVersion;
    /// <summary>
    /// Only CollectionsAndAnalysesResults has a schedule name, so indexing with any other bundle
    /// type in FetchTransmissionDataAsync throws KeyNotFoundException.
    /// </summary>
    private readonly Dictionary<BundleType, string> ScheduleNamesLookup = new()
    {
        { BundleType.CollectionsAndAnalysesResults, "FK_Collections_Analyses" }
    };

    /// <summary>
    /// Owned source whose token is used for the observer registration and linked into every run;
    /// Dispose cancels and disposes it.
    /// </summary>
    [SuppressMessage("Usage", "CA2213:Disposable fields should be disposed", Justification = "It is a cancellation task source")]
    private CancellationTokenSource _cts = new();

    /// <summary>
    /// Set as a side effect each time a workflow template is loaded, so it holds the SchemaId of
    /// the last template loaded in the current run.
    /// </summary>
    private int _collectionSchemaId;
    /// <summary>
    /// Holds one bundle type; the same list instance is stored as the value for every day in the
    /// per-day dictionaries.
    /// </summary>
    private List<BundleType> _allBundleTypes = [BundleType.CollectionsAndAnalysesResults];
    /// <summary>
    /// Per local day, the CollectionsAndAnalysesResults details that still need work. It is rebuilt
    /// from incomplete input each run, extended with days that have no record, and replaced when a
    /// past day yields no uploadable data.
    /// </summary>
    private Dictionary<System.DateOnly, List<FailedTransmissionBundleDetails>> _failedTransmissionsByDate = [];
    /// <summary>
    /// Awaited by StartWorkflowAsync for the workflow in flight, set by the observer path and
    /// cleared when that workflow ends.
    /// </summary>
    private TaskCompletionSource<bool>? _currentWorkflowCompletion;
    /// <summary>
    /// Collects result entries during a run, including failure entries added from observer
    /// callbacks; cleared at the start of each run.
    /// </summary>
    private List<DailyBundleTransmissions> _finalResultSet = [];
    /// <summary>
    /// Maps each created workflow to its day so WorkflowStatusChanged can find the date; entries
    /// are added, never removed.
    /// </summary>
    private Dictionary<WorkflowId, System.DateOnly> _workflowIdMapping = [];
    /// <summary>
    /// Days that get a workflow, each with its workflow JSON and bundle types; today is always one
    /// of them.
    /// </summary>
    private Dictionary<System.DateOnly, MissingDayWorkflowInfo> _missingDayWorkflowInfos = [];
    /// <summary>
    /// Transmission data units per day, collected from completed workflows; only days with at least
    /// one unit holding content appear.
    /// </summary>
    private Dictionary<System.DateOnly, List<TransmissionDataUnit>> _transmissionDataCollections = [];
    /// <summary>
    /// Set to the current time when today's workflow completes; it becomes today's reported
    /// LocalDate and the schedule request time.
    /// </summary>
    private DateTimeOffset _partialDayWorkflowDateTimeOffset = DateTimeOffset.Now;
    /// <summary>
    /// Replaced on every run; Dispose cancels the last one.
    /// </summary>
    private CancellationTokenSource? _linkedCts;
    private CancellationToken _linkedToken;
    /// <summary>
    /// Null between workflows, so status notifications arriving then match nothing and are ignored.
    /// </summary>
    private WorkflowId? _currentWorkflowId;
    private ClientInformation _clientInformation;
    /// <summary>
    /// Local calendar date, recomputed on each read, so a run that crosses midnight sees a new
    /// value.
    /// </summary>
    private System.DateOnly Today => System.DateOnly.FromDateTime(System.DateTime.Today);

    internal EmergencyDataRetrieval(
        ClientAppId clientAppId,
        IWorkflowManager workflowManager,
        IClientRequestHandler clientRequestHandler,
        ITransmissionManager transmissionManager,
        IConfigurationRequestHandler configurationCrh,
        IDataManager dataManager,
        IAssemblyResourceHelper assemblyResourceHelper,
        IDtpLog dtpLog)
    : base(dtpLog)
    {
        ArgumentNullException.ThrowIfNull(clientAppId);
        ArgumentNullException.ThrowIfNull(workflowManager);
        ArgumentNullException.ThrowIfNull(clientRequestHandler);
        ArgumentNullException.ThrowIfNull(dataManager);
        ArgumentNullException.ThrowIfNull(assemblyResourceHelper);
        ArgumentNullException.ThrowIfNull(dtpLog);

        _clientAppId = clientAppId;
        _workflowManager = workflowManager;
        _transmissionManager = transmissionManager;
        _configurationCrh = configurationCrh;
        _assemblyResourceHelper = assemblyResourceHelper;
        _dataManager = dataManager;
        _dtpLog = dtpLog;
        _bundleIdGenerator = new(clientRequestHandler);
        // The observer gets this instance as its action provider, which is how notifications reach
        // WorkflowStatusChanged.
        _workflowObserver = new WorkflowObserver(_clientAppId, this, _dtpLog);
        _clientInformation = new ClientInformation(clientAppId, ProductName, ProductVersion);
    }

    /// <summary>
    /// Provides a way to check if this object is not disposed.
    /// </summary>
    /// <exception cref="System.ObjectDisposedException"><see cref="EmergencyDataRetrieval"/> is disposed.</exception>
    private void ThrowIfDisposed()
    {
        if (_disposed)
        {
            throw new System.ObjectDisposedException(nameof(EmergencyDataRetrieval));
        }
    }
    /// <summary>
    /// Constructs the instance and registers its observer with the workflow manager before
    /// returning, so notifications for workflows started in later runs reach WorkflowStatusChanged.
    /// Registration uses the instance's own token, so it is not tied to any caller's cancellation.
    /// </summary>
    public static async Task<EmergencyDataRetrieval> CreateAsync(
        ClientAppId clientAppId,
        IWorkflowManager workflowManager,
        IClientRequestHandler clientRequestHandler,
        ITransmissionManager transmissionManager,
        IConfigurationRequestHandler configurationCrh,
        IDataManager dataManager,
        IAssemblyResourceHelper assemblyResourceHelper,
        IDtpLog dtpLog)
    {
        var emergencyDataRetrieval = new EmergencyDataRetrieval(clientAppId, workflowManager, clientRequestHandler, transmissionManager, configurationCrh, dataManager, assemblyResourceHelper, dtpLog);

        await workflowManager.RegisterObserverAsync(clientAppId, emergencyDataRetrieval._workflowObserver, emergencyDataRetrieval._cts.Token).ConfigureAwait(false);

        return emergencyDataRetrieval;
    }
    /// <summary>
    /// Links the caller's token with the instance token, so either cancelling the caller or
    /// disposing stops the run, then holds the semaphore for the whole run. The wait sits before
    /// the try, so a wait cancelled before the slot is taken never reaches the Release in finally.
    /// Exceptions are logged and rethrown.
    /// </summary>
    public async Task<IReadOnlyList<DailyBundleTransmissions>> RunEmergencyDataRetrievalAsync(IEnumerable<DailyBundleTransmissions> dailyBundleTransmissions, int loopbackDays, CancellationToken ct)
    {
        ArgumentException.ThrowIfNullOrEmpty(nameof(dailyBundleTransmissions));
        ThrowIfDisposed();

        // Stored in a field because WorkflowStatusChanged, which has no token parameter, passes it
        // to FetchTransmissionDataAsync.
        _linkedCts = CancellationTokenSource.CreateLinkedTokenSource(ct, _cts.Token);
        _linkedToken = _linkedCts.Token;
        await _semaphoreSlim.WaitAsync(_linkedToken).ConfigureAwait(false);

        try
        {
            // Checked again after the wait, since cancellation may arrive while queued behind
            // another run.
            _linkedToken.ThrowIfCancellationRequested();

            return await GetDailyBundleTransmissionsAsync(dailyBundleTransmissions, loopbackDays, _linkedToken).ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
            _dtpLog.Info("RunEmergencyDataRetrievalAsync - Operation was cancelled.");
            throw;
        }
        catch (Exception ex)
        {
            _dtpLog.Error(ex, "An unexpected error occurred in RunEmergencyDataRetrievalAsync");
            throw;
        }
        finally
        {
            _semaphoreSlim.Release();
        }
    }

    /// <summary>
    /// Runs the phases in order: cancel queued transmissions, classify the input and build per-day
    /// workflow info, run each day's workflow in turn, transmit whatever was collected, then build
    /// the result. The workflow phase must finish first because transmission reads the units that
    /// the workflows add.
    /// </summary>
    private async Task<IReadOnlyList<DailyBundleTransmissions>> GetDailyBundleTransmissionsAsync(IEnumerable<DailyBundleTransmissions> dailyBundleTransmissions, int loopbackDays, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();

        // Cleared so entries from a previous run do not reach this run's result or transmission.
        _finalResultSet.Clear();
        _transmissionDataCollections.Clear();

        // Pending or active transmissions from the input are cancelled before new data is
        // generated for the same days.
        await CancelPendingTransmissionsAsync(dailyBundleTransmissions, ct).ConfigureAwait(false);

        var validAndIncompletedDailyBundleTransmissions = await RetrieveValidAndMissingTransmissionsAsync(loopbackDays, dailyBundleTransmissions, ct).ConfigureAwait(false);
        _missingDayWorkflowInfos = validAndIncompletedDailyBundleTransmissions.DaysWithMissingWorkflows;

        // Days run strictly one at a time because the in-flight workflow id and completion source
        // are single fields. The token stops the loop between days and also ends the current wait.
        await Task.Run(async () =>
        {
            foreach (var (date , missingDayWorkflowInfo) in _missingDayWorkflowInfos)
            {
                ct.ThrowIfCancellationRequested();
                await StartWorkflowAsync(date, missingDayWorkflowInfo, ct).ConfigureAwait(false);
            }
        }, ct).ConfigureAwait(false);

        // When every workflow failed or produced no content, nothing is transmitted and no records
        // are written. The result still holds the failure entries added along the way.
        if (_transmissionDataCollections.Any())
        {
            await TransmitAndUpdateTransmissionDataAsync(ct).ConfigureAwait(false);
        }
        else
        {
            _dtpLog.Error("There are no TDUs created for the missing and partial day.");
        }

        return await PopulateFinalResultSetAsync(validAndIncompletedDailyBundleTransmissions, ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Replaces stored records that have the same bundle type and bundle id: each is deleted by
    /// transmission id, then the new record is created. Failures are logged and swallowed so the
    /// caller's loop moves on to the next record. A failure after some deletions leaves those
    /// deletions in place.
    /// </summary>
    private async Task CreateBundleTransmissionRecordAsync(BundleTransmissionRecord bundleTransmissionRecord, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();

        try
        {
            var existingRecords = await _dataManager.RetrieveBundleTransmissionRecordsAsync(bundleTransmissionRecord.BundleType, bundleTransmissionRecord.BundleId, ct).ConfigureAwait(false);
            foreach (var existingRecord in existingRecords)
            {
                _dtpLog.Info($"Deleting existing bundle transmission record: {existingRecord}");
                await _dataManager.DeleteBundleTransmissionRecordAsync(existingRecord.TransmissionId, ct).ConfigureAwait(false);
                _dtpLog.Info($"Successfully deleted existing bundle transmission record: {existingRecord}");
            }

            await _dataManager.CreateBundleTransmissionRecordAsync(bundleTransmissionRecord, ct).ConfigureAwait(false);
            _dtpLog.Info($"Successfully created new bundle transmission record: {bundleTransmissionRecord}");
        }
        catch (Exception ex)
        {
            _dtpLog.Error(ex, $"An unexpected error occurred while creating new bundle record for {bundleTransmissionRecord.BundleId} of type {bundleTransmissionRecord.BundleType}.");
        }
    }

    /// <summary>
    /// Changes the SchemaId of a stored record found by transmission id; failures are logged and
    /// swallowed, as in record creation.
    /// </summary>
    private async Task UpdateExistingBundleTransmissionRecordAsync(UpdateBundleTransmissionRecord updateBundleTransmissionRecord, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        try
        {
            await _dataManager.UpdateBundleTransmissionRecordAsync(updateBundleTransmissionRecord, ct).ConfigureAwait(false);
            _dtpLog.Info($"Successfully updated SchemaId for TransmissionId: {updateBundleTransmissionRecord.TransmissionId}");
        }
        catch (Exception ex)
        {
            _dtpLog.Error(ex, $"An unexpected error occurred while updating existing bundle record for date: {updateBundleTransmissionRecord}.");
        }
    }

    /// <summary>
    /// Writes records for every past day in _failedTransmissionsByDate after a successful aggregate
    /// transmission; today is skipped. A detail with a reason kind gets a new record, which keeps
    /// the kind only if it is NightlyReportNotAvailable or NoUploadableData and stores null for any
    /// other kind. A detail without a kind only has its SchemaId updated. Days with no record at
    /// all, which run no workflow, get their record here.
    /// </summary>
    private async Task ManageBundleTransmissionRecordsAsync(CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();

        foreach (var (date, details) in _failedTransmissionsByDate)
        {
            if (date == Today)
            {
                continue;
            }

            foreach (var detail in details)
            {
                if (detail.NonTransmissionReasonKind.HasValue)
                {
                    var isKnownReason = detail.NonTransmissionReasonKind is NonTransmissionReasonKind.NightlyReportNotAvailable or NonTransmissionReasonKind.NoUploadableData;
                    var bundleTransmissionRecord = new BundleTransmissionRecord(detail.TransmissionId, detail.BundleId, detail.BundleType, date.ToDateTimeOffsetUtc(), GetSchemaId(detail.BundleType), isKnownReason ? detail.NonTransmissionReasonKind : null);

                    await CreateBundleTransmissionRecordAsync(bundleTransmissionRecord, ct).ConfigureAwait(false);
                }
                else
                {
                    var updateBundleTransmissionRecord = new UpdateBundleTransmissionRecord(GetSchemaId(detail.BundleType), detail.TransmissionId);
                    await UpdateExistingBundleTransmissionRecordAsync(updateBundleTransmissionRecord, ct).ConfigureAwait(false);
                }
            }
        }
    }

    /// <summary>
    /// Collects the ids of every detail whose status is Pending or Active. The pattern match
    /// excludes null statuses, so the Id read afterward always has a status. An exception from any
    /// cancel ends this method and the run.
    /// </summary>
    private async Task CancelPendingTransmissionsAsync(IEnumerable<DailyBundleTransmissions> dailyBundleTransmissions, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();

        List<TransmissionId> pendingTransmissionList = [.. dailyBundleTransmissions.SelectMany(b => b.BundleDetails).Where(d => d.TransmissionStatus?.State is TransmissionState.Pending or TransmissionState.Active).Select(d => d.TransmissionStatus.Id)];

        foreach (var tid in pendingTransmissionList)
        {
            await _transmissionManager.CancelTransmissionAsync(_clientAppId, tid, ct).ConfigureAwait(false);
            _dtpLog.Trace($"Cancelled transmission which is pending in the queue: {tid}");
        }
    }

    /// <summary>
    /// Flattens the data of every collected unit across all days into one low-priority aggregate
    /// transmission. Records are written only after TransmitDataAsync returns.
    /// </summary>
    private async Task TransmitAndUpdateTransmissionDataAsync(CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();

        try
        {
            var transmissionData = _transmissionDataCollections.SelectMany(x => x.Value).Select(t => t.Data).ToList();

            var transmissionConfiguration = new BaseTransmissionConfiguration(Priority.Low, TransmissionOptions.DtmOrchestrator);
            AggregateTransmissionData aggregateTransmissionData = new(_clientInformation, transmissionConfiguration, transmissionData);

            var aggregateTransmissionId = await _transmissionManager.TransmitDataAsync(aggregateTransmissionData, ct).ConfigureAwait(false);

            await ManageBundleTransmissionRecordsAsync(ct).ConfigureAwait(false);
            _dtpLog.Info($"Successfully transmitted data with aggregate transmission id: {aggregateTransmissionId}");
        }
        catch (Exception ex)
        {
            // Consolidating failures for all DataPayloadBundleTypes
            foreach (var (date, _) in _transmissionDataCollections)
            {
                // Any failure, including one from record management, turns every collected day
                // into a DtpInternalError result entry.
                AddFailedTransmissionDetails(date, new Torritix.TechHub.Common.NonTransmissionReasons.DtpInternalError());
            }

            // Cleared so PopulateFinalResultSetAsync does not also report these days as
            // transmitted.
            _transmissionDataCollections.Clear();

            _dtpLog.Error(ex, "Failed to transmit data: " + ex.Message);
        }
    }

    /// <summary>
    /// Ignores bundleType and returns the SchemaId from the last workflow template loaded.
    /// </summary>
    private int GetSchemaId(BundleType bundleType)
    {
        // Supporting variances by collection profile when requested for future use
        return _collectionSchemaId;
    }

    /// <summary>
    /// Adds three groups to the failure entries already collected during the run: input days judged
    /// successful, days whose units were transmitted, and past days still marked
    /// NightlyReportNotAvailable.
    /// </summary>
    private async Task<IReadOnlyList<DailyBundleTransmissions>> PopulateFinalResultSetAsync(DailyBundleTransmissionReport dailyBundleTransmissionReport, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();

        // Add successful transmissions (Complete)
        var successfulResults = dailyBundleTransmissionReport.SuccessfulTransmissions.Select(dailyTransmission => new DailyBundleTransmissions(dailyTransmission.LocalDate, dailyTransmission.BundleId, dailyTransmission.BundleDetails.Where(b => b.BundleType == BundleType.CollectionsAndAnalysesResults)));
        _finalResultSet.AddRange(successfulResults);

        // Add the TDU values generated for the missing and incomplete transmissions, which were then successfully transmitted.
        foreach (var (date, _) in _transmissionDataCollections)
        {
            // The key is present because FetchTransmissionDataAsync read this same entry before
            // adding the day's units.
            var transmissionBundleDetails = _failedTransmissionsByDate[date];
            // Status is queried live for each transmission id rather than taken from the input.
            var details = await GetBundleDetailsAsync(transmissionBundleDetails, ct).ConfigureAwait(false);
            var result = GetDailyBundleTransmission(date, transmissionBundleDetails.FirstOrDefault()?.BundleId, details);

            _finalResultSet.Add(result);
        }

        // Add failed transmissions (Nightly report not available)
        _finalResultSet.AddRange(GetDailyBundleTransmissionDetailsForMissingBundles());

        // Newest day first. _finalResultSet is cleared at the start of each run.
        return _finalResultSet.OrderByDescending(x => x.LocalDate).ToList().AsReadOnly();
    }

    /// <summary>
    /// Yields one entry per detail still marked NightlyReportNotAvailable on a past day, such as
    /// the days added by CreateBundleIdForDatesWithNoRecordAsync, which get no workflow.
    /// </summary>
    private IEnumerable<DailyBundleTransmissions> GetDailyBundleTransmissionDetailsForMissingBundles()
    {
        return _failedTransmissionsByDate
        .Where(x => x.Key != Today)
        .SelectMany(
            x => x.Value.Where(b => b.NonTransmissionReasonKind is NonTransmissionReasonKind.NightlyReportNotAvailable),
            (x, b) => new DailyBundleTransmissions(
                x.Key.ToDateTime(TimeOnly.MinValue),
                b.BundleId,
                [new BundleTransmissionDetail(b.BundleType, GetSchemaId(b.BundleType), null, new Torritix.TechHub.Common.NonTransmissionReasons.NightlyReportNotAvailable())])).ToList();
    }

    /// <summary>
    /// Today's entry is stamped with the time its workflow completed; every other day uses local
    /// midnight.
    /// </summary>
    private DailyBundleTransmissions GetDailyBundleTransmission(System.DateOnly date, BundleId bundleId, IEnumerable<BundleTransmissionDetail> bundleDetails)
    {
        var workFlowDateTime = date == Today ? _partialDayWorkflowDateTimeOffset : date.ToDateTime(TimeOnly.MinValue);
        return new(workFlowDateTime, bundleId, bundleDetails);
    }

    /// <summary>
    /// Keeps only CollectionsAndAnalysesResults details, each with its current status and no
    /// reason.
    /// </summary>
    private async Task<IEnumerable<BundleTransmissionDetail>> GetBundleDetailsAsync(IEnumerable<FailedTransmissionBundleDetails> failedTransmissionBundles, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        var bundleDetails = new List<BundleTransmissionDetail>();
        foreach (var currentRecord in failedTransmissionBundles.Where(x => x.BundleType is BundleType.CollectionsAndAnalysesResults))
        {
            var transmissionStatus = await _transmissionManager.QueryCurrentTransmissionStatusAsync(_clientAppId, currentRecord.TransmissionId, ct).ConfigureAwait(false);
            bundleDetails.Add(new BundleTransmissionDetail(currentRecord.BundleType, GetSchemaId(currentRecord.BundleType), transmissionStatus, null));
        }

        return bundleDetails;
    }

    /// <summary>
    /// Adds a result entry for the day with a single CollectionsAndAnalysesResults detail and the
    /// given reason, or DtpInternalError when none is given. Errors are logged, not thrown, because
    /// this runs from the observer callback and from catch blocks.
    /// </summary>
    private void AddFailedTransmissionDetails(System.DateOnly date, Torritix.TechHub.Common.NonTransmissionReasons.NonTransmissionReason? nonTransmissionReason = null)
    {
        try
        {
            // We always expect 1 failed transmission per failedTransmissionsByDate, so we we will select the first one.
            var bundleId = _failedTransmissionsByDate[date].FirstOrDefault().BundleId;

            var failedEntry = GetDailyBundleTransmission(date, bundleId, [new(BundleType.CollectionsAndAnalysesResults, GetSchemaId(BundleType.CollectionsAndAnalysesResults), null, nonTransmissionReason ?? new Torritix.TechHub.Common.NonTransmissionReasons.DtpInternalError())]);
            _finalResultSet.Add(failedEntry);
        }
        catch (Exception ex)
        {
            _dtpLog.Error(ex, "Failed to add failed transmission details.");
        }
    }

    /// <summary>
    /// Creates, maps, subscribes to and starts one workflow, then waits until the observer path
    /// signals that the workflow finished and its data was handled. The completion source is
    /// created before the workflow exists, and RunContinuationsAsynchronously keeps this method's
    /// continuation off the signalling thread. Non-cancellation errors are logged and swallowed so
    /// the next day still runs; cancellation is rethrown and stops the loop.
    /// </summary>
    private async Task StartWorkflowAsync(System.DateOnly date, MissingDayWorkflowInfo missingDayWorkflowInfo, CancellationToken ct)
    {
        try
        {
            ct.ThrowIfCancellationRequested();

            // Generate TransmissionDataUnit value for a full or partial day workflow gap
            var isPartialDay = date == System.DateOnly.FromDateTime(DateTime.Now);
            _dtpLog.Trace(isPartialDay ? $"Starting workflow for partial day for : {date}" : $"Starting workflow for full day for : {date}");

            _currentWorkflowCompletion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var tempWorkflowId = await _workflowManager.CreateWorkflowAsync(_clientAppId, _clientInformation, missingDayWorkflowInfo.WorkflowJson, ct).ConfigureAwait(false);
            _currentWorkflowId = tempWorkflowId;

            // The mapping is added before the workflow starts, so any final status finds its date.
            if (!_workflowIdMapping.TryAdd(_currentWorkflowId, date))
            {
                _dtpLog.Warning($"Workflow ID {_currentWorkflowId} is already mapped.");
            }

            // The subscription is requested before the workflow starts, so status changes from its
            // run are covered.
            await _workflowManager.SubscribeForNotificationAsync(_clientAppId, _currentWorkflowId, ct).ConfigureAwait(false);
            await _workflowManager.StartWorkflowAsync(_clientAppId, _currentWorkflowId, ct).ConfigureAwait(false);

            _dtpLog.Info("Waiting for signal of workflow completion");
            // WaitAsync lets cancellation end the wait even if no final status ever arrives.
            await _currentWorkflowCompletion.Task.WaitAsync(ct).ConfigureAwait(false);

            _dtpLog.Trace(isPartialDay ? $"Finished workflow for partial day for : {date}" : $"Finished workflow for full day for : {date}");
            _dtpLog.Info($"Workflow completed for date: {date}");
        }
        catch (OperationCanceledException)
        {
            _dtpLog.Warning($"{nameof(StartWorkflowAsync)} cancelled for workflow date: {date}");
            throw;
        }
        catch (Exception ex)
        {
            _dtpLog.Error(ex, $"{nameof(StartWorkflowAsync)} encountered an unexpected error for workflow date: {date}");
        }
        finally
        {
            // Clearing both makes notifications that arrive after this point fail the id check in
            // WorkflowStatusChanged.
            _currentWorkflowCompletion = null;
            _currentWorkflowId = null;
        }
    }

    /// <summary>
    /// Loads the full-day template and sets both lookback values to the passed time in
    /// WorkflowLookbackFormat. Callers pass local midnight of the target day, which converts to a
    /// DateTimeOffset with the local offset.
    /// </summary>
    private string GetWorkflowJsonForDate(DateTimeOffset dateTimeOffset)
    {
        var workflowJson = LoadAndExtractSchemaId(DtmFiremansKeyFullDayWorkflow);

        // Adjust the workflow json for look back time
        UpdateJsonNodeValues(
            workflowJson,
            new Dictionary<string, string>
            {
                { InstrumentationWorkflowLookbackKey, dateTimeOffset.ToString(WorkflowLookbackFormat) },
                { AnalyticsWorkflowLookbackKey, dateTimeOffset.ToString(WorkflowLookbackFormat) }
            });

        return workflowJson.ToString();
    }

    /// <summary>
    /// Parses the embedded template and copies its SchemaId into _collectionSchemaId before
    /// returning it, so every template load changes the value GetSchemaId reports.
    /// </summary>
    private JObject LoadAndExtractSchemaId(string resourceName)
    {
        var content = LoadJsonFromResource(resourceName);
        var workflowJson = JObject.Parse(content);

        // Get the SchemaId value from the workflow json
        _collectionSchemaId = (int)workflowJson.SelectToken($"$.{CollectionSchemaIdKey}")!;

        return workflowJson;
    }

    /// <summary>
    /// The stream and reader are disposed when the method returns; a missing resource throws
    /// InvalidOperationException.
    /// </summary>
    private string LoadJsonFromResource(string resourceName)
    {
        using var stream = _assemblyResourceHelper.GetStream(resourceName) ?? throw new InvalidOperationException($"Resource '{resourceName}' not found");
        using StreamReader reader = new(stream);
        return reader.ReadToEnd();
    }

    private string GetPartialDayFiremanWorkflowJson()
        => LoadAndExtractSchemaId(DtmFiremansKeyPartialDayWorkflow).ToString();

    /// <summary>
    /// Each key is a dotted path from the root. A path that is not found is logged and skipped; a
    /// found token is replaced with a string value.
    /// </summary>
    private void UpdateJsonNodeValues(JObject root, Dictionary<string, string> pathValuePairs)
    {
        foreach (var (path, newValue) in pathValuePairs)
        {
            var token = root.SelectToken($"$.{path}");
            if (token == null)
            {
                _dtpLog.Error($"Path '{path}' not found. Cannot update value.");
                continue;
            }

            token.Replace(newValue);
        }
    }

    /// <summary>
    /// Classifies the input and prepares the run's per-day state: the successful days,
    /// _failedTransmissionsByDate for incomplete days and for days with no record, and workflow
    /// info for each incomplete day and today. Days in the window with no record get a bundle id
    /// and a NightlyReportNotAvailable entry but no workflow.
    /// </summary>
    private async Task<DailyBundleTransmissionReport> RetrieveValidAndMissingTransmissionsAsync(int loopbackDays, IEnumerable<DailyBundleTransmissions> availableDailyBundleTransmissions, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();

        // Generate HashSet for the target dates
        var targetDates = GetTargetDates(loopbackDays);

        // Identify and seperate the successful transmissions
        var successfulTransmissions = GetSuccessfulTransmissions(availableDailyBundleTransmissions);
        foreach (var transmission in successfulTransmissions)
        {
            _dtpLog.Trace($"There is a successful transmission exist for date : {transmission.LocalDate} with BundleId : {transmission.BundleId}");
        }

        // Identify transmissions that are not successful within the available list
        var incompleteTransmissions = GetIncompleteTransmissions(availableDailyBundleTransmissions, successfulTransmissions);

        // Keyed by the local date of each incomplete day, each holding its
        // CollectionsAndAnalysesResults details. A detail without a status gets a new transmission
        // id, and its reason, if any, becomes a reason kind. Two incomplete days on the same date
        // make ToDictionary throw ArgumentException. Today's entry is overwritten afterward.
        _failedTransmissionsByDate = incompleteTransmissions.ToDictionary(
            t => System.DateOnly.FromDateTime(t.LocalDate.Date),
            t => t.BundleDetails?.Where(item => item.BundleType == BundleType.CollectionsAndAnalysesResults)
                .Select(item => new FailedTransmissionBundleDetails(
                    item?.TransmissionStatus?.Id ?? GuidIdentifier<TransmissionId>.New(),
                    t.BundleId,
                    item.BundleType,
                    item.NonTransmissionReason is not null ? NonTransmissionReasonMapper.FromType(item.NonTransmissionReason) : null))
                .ToList());

        // Create a workflow for the failed transmissions and a workflow for unavailable dates if any.
        var missingBundleTypesPerDate = GetMissingBundleTypesPerDate(incompleteTransmissions);

        // Handle missing-days
        await CreateBundleIdForDatesWithNoRecordAsync(targetDates, availableDailyBundleTransmissions, ct).ConfigureAwait(false);

        // Building the templates here also sets _collectionSchemaId, which later SchemaId lookups
        // read.
        var daysWithMissingWorkflows = CreateDaysWithMissingWorkflows(missingBundleTypesPerDate);

        return new DailyBundleTransmissionReport(successfulTransmissions, daysWithMissingWorkflows);
    }

    /// <summary>
    /// Days 1 through loopbackDays before today, with today excluded. With loopbackDays = 3 the set
    /// holds the previous three days. Zero gives an empty set, and a negative value makes
    /// Enumerable.Range throw ArgumentOutOfRangeException.
    /// </summary>
    private HashSet<System.DateOnly> GetTargetDates(int loopbackDays)
        => Enumerable.Range(1, loopbackDays).Select(i => System.DateOnly.FromDateTime(DateTime.Today.AddDays(-i))).ToHashSet();

    /// <summary>
    /// A day counts as successful when any CollectionsAndAnalysesResults detail has a Completed
    /// status, or has no status and a NoUploadableData or NightlyReportNotAvailable reason. A day
    /// whose only detail is Active is incomplete. The list is materialized so Except compares
    /// against the same instances.
    /// </summary>
    private IEnumerable<DailyBundleTransmissions> GetSuccessfulTransmissions(IEnumerable<DailyBundleTransmissions> availableDailyBundleTransmissions)
        => availableDailyBundleTransmissions.Where(dailyTransmission =>
            dailyTransmission.BundleDetails.Any(bundleDetail =>
                bundleDetail.BundleType == BundleType.CollectionsAndAnalysesResults
                && ((bundleDetail.TransmissionStatus is not null && bundleDetail.TransmissionStatus.State == TransmissionState.Completed)
                    || (bundleDetail.TransmissionStatus is null && (bundleDetail.NonTransmissionReason is Torritix.TechHub.Common.NonTransmissionReasons.NoUploadableData or Torritix.TechHub.Common.NonTransmissionReasons.NightlyReportNotAvailable))))).ToList();

    /// <summary>
    /// Everything in the input that is not in the successful list; as a set operation, Except also
    /// drops duplicate entries.
    /// </summary>
    private IEnumerable<DailyBundleTransmissions> GetIncompleteTransmissions(IEnumerable<DailyBundleTransmissions> availableDailyBundleTransmissions, IEnumerable<DailyBundleTransmissions> successfulTransmissions)
        => [.. availableDailyBundleTransmissions.Except(successfulTransmissions)];

    /// <summary>
    /// One key per incomplete day, each pointing at the shared _allBundleTypes list.
    /// </summary>
    private Dictionary<System.DateOnly, List<BundleType>> GetMissingBundleTypesPerDate(IEnumerable<DailyBundleTransmissions> incompleteTransmissions)
    {
        var failedBundleTypesPerDate = incompleteTransmissions.GroupBy(t => System.DateOnly.FromDateTime(t.LocalDate.Date))
                                                              .ToDictionary(g => g.Key, _ => _allBundleTypes);

        // Today is always added, so a partial-day workflow runs on every call even when every past
        // day succeeded, including when an incomplete transmission is already dated today.
        failedBundleTypesPerDate[Today] = _allBundleTypes;
        return failedBundleTypesPerDate;
    }
    /// <summary>
    /// Window days with no input entry carrying a CollectionsAndAnalysesResults detail, plus today.
    /// With the previous three days as the window and entries for the first and third, the result
    /// is the second day and today. Today is appended even when the input has an entry for it.
    /// </summary>
    private IEnumerable<System.DateOnly> GetDatesWithNoRecords(HashSet<System.DateOnly> targetDates, IEnumerable<DailyBundleTransmissions> availableDailyBundleTransmissions)
        => [.. targetDates.Except(
            availableDailyBundleTransmissions
                .Where(d => d.BundleDetails.Any(b => b.BundleType == BundleType.CollectionsAndAnalysesResults))
                .Select(r => System.DateOnly.FromDateTime(r.LocalDate.Date)))
                .Concat([Today])];

    /// <summary>
    /// Each missing day gets a bundle id for its local midnight from the generator, and its
    /// _failedTransmissionsByDate entry is set. This overwrites any entry built from incomplete
    /// input, today's included.
    /// </summary>
    private async Task CreateBundleIdForDatesWithNoRecordAsync(HashSet<System.DateOnly> targetDates, IEnumerable<DailyBundleTransmissions> availableDailyBundleTransmissions, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();

        var missingDates = GetDatesWithNoRecords(targetDates, availableDailyBundleTransmissions);
        foreach (var date in missingDates)
        {
            _dtpLog.Trace($"There is no record found for the following day: {date}");

            // Generate a bundle id for the missing day.
            var bundleId = await _bundleIdGenerator.RetrieveBundleIdAsync(date.ToDateTime(TimeOnly.MinValue), _linkedToken).ConfigureAwait(false);

            // Update incomplete array to include these dates with no records.
            _failedTransmissionsByDate[date] = _allBundleTypes.Select(bundleType => new FailedTransmissionBundleDetails(GuidIdentifier<TransmissionId>.New(), bundleId, bundleType, NonTransmissionReasonKind.NightlyReportNotAvailable)).ToList();
        }
    }

    /// <summary>
    /// Today gets the partial-day template; every other day gets the full-day template with
    /// lookback at its local midnight.
    /// </summary>
    private Dictionary<System.DateOnly, MissingDayWorkflowInfo> CreateDaysWithMissingWorkflows(Dictionary<System.DateOnly, List<BundleType>> missingBundleTypesPerDate)
    => missingBundleTypesPerDate.ToDictionary(
            date => date.Key,
            date => new MissingDayWorkflowInfo(
                date.Key == System.DateOnly.FromDateTime(DateTime.Now) ? GetPartialDayFiremanWorkflowJson() : GetWorkflowJsonForDate(date.Key.ToDateTime(TimeOnly.MinValue)),
                date.Value));

    /// <summary>
    /// Completed, Failed and Canceled are final; WorkflowStatusChanged ignores any other status.
    /// </summary>
    private bool IsFinalWorkflowStatus(WorkflowStatus status)
    {
        return status is WorkflowCompletedStatus or WorkflowFailedStatus or WorkflowCanceledStatus;
    }

    /// <summary>
    /// Observer callback that acts only on a final status for the workflow being awaited. Failure,
    /// cancellation, a missing date mapping or missing workflow info each add a DtpInternalError
    /// entry and release the waiter. Completion hands off to FetchTransmissionDataAsync, which
    /// releases the waiter when it finishes.
    /// </summary>
    public void WorkflowStatusChanged(WorkflowStatusChangeEventArgs args)
    {
        if (args == null)
        {
            _dtpLog.Error($"Unexpected null value encountered for {nameof(args)}, this should not occur for the workflowid {_currentWorkflowId}");
            return;
        }

        if (_currentWorkflowId != args.WorkflowId || !IsFinalWorkflowStatus(args.WorkflowStatus))
        {
            _dtpLog.Trace($"Ignoring workflow status update for workflow ID {args.WorkflowId} with status {args.WorkflowStatus}.");
            return;
        }

        // GetValueOrDefault returns DateOnly's default for an unmapped id, which the check below
        // treats as not found.
        var date = _workflowIdMapping.GetValueOrDefault(args.WorkflowId);
        var missingDayWorkflowInfo = _missingDayWorkflowInfos.GetValueOrDefault(date);

        try
        {
            if (date == default)
            {
                _dtpLog.Warning($"Received workflowId: {_currentWorkflowId}, but failed to find date.");
                throw new InvalidOperationException("Date not found for workflow ID");
            }

            if (missingDayWorkflowInfo == null)
            {
                _dtpLog.Warning($"Failed to find workflow details for date: {date}");
                throw new InvalidOperationException("Workflow details not found for date");
            }

            // Handle Status of failes/cancelled Workflows
            if (args.WorkflowStatus is WorkflowFailedStatus or WorkflowCanceledStatus)
            {
                _dtpLog.Warning($"Workflow {args.WorkflowId} failed or canceled.");
                AddFailedTransmissionDetails(date);
                _currentWorkflowCompletion?.TrySetResult(true);
                return;
            }

            // Run the actual job of fetching the transmission data for workflows
            FetchTransmissionDataAsync(_currentWorkflowId, missingDayWorkflowInfo.MissingBundleTypes, date, _linkedToken).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            _dtpLog.Error(ex, $"Exception occurred while processing workflow {_currentWorkflowId}.");
            AddFailedTransmissionDetails(date);
            _currentWorkflowCompletion?.TrySetResult(true);
        }
    }

    // Fetch transmission data based on workflow id
    private async Task FetchTransmissionDataAsync(WorkflowId workflowId, List<BundleType> missingBundleTypes, System.DateOnly date, CancellationToken ct)
    {
        try
        {
            ct.ThrowIfCancellationRequested();

            var failedTransmissionList = _failedTransmissionsByDate[date];
            var failedBundleDetail = failedTransmissionList.FirstOrDefault();

            // Capture the time when the partial day workflow is executed in order to set the look back time.
            if (date == Today)
            {
                _partialDayWorkflowDateTimeOffset = DateTimeOffset.Now;
            }

            var workflowDateTime = date == Today ? _partialDayWorkflowDateTimeOffset : date.ToDateTimeOffsetUtc();
            // Past days send the bundle id under the BID key; today sends an empty dictionary.
            var customPayloadmetadata = Today == date ? [] : new Dictionary<string, string>
            {
                { BundleIdKey, failedBundleDetail.BundleId.ToString()! },
            };

            // Client app ids with custom configuration profiles are passed as supplemental ids; a
            // failed lookup yields an empty set.
            var supplementalClientAppIds = await GetClientsWithCustomAppConfigProfilesAsync().ConfigureAwait(false);
            foreach (var bundleType in missingBundleTypes)
            {
                _dtpLog.Trace($"Processing bundle type {bundleType} for workflow {workflowId}");

                TransmissionScheduleRequest transmissionScheduleRequest = new(
                    workflowId,
                    ScheduleNamesLookup[bundleType],
                    _clientInformation,
                    customPayloadmetadata,
                    dateTime: workflowDateTime.DateTime,
                    failedBundleDetail.TransmissionId);

                // The cast yields null when the unit is not a
                // TransmissionDataUnit<TransmissionData>, which is then handled like an empty
                // payload.
                var transmissionDataUnit = await _workflowManager.GetTduForTransmissionScheduleAsync(transmissionScheduleRequest, supplementalClientAppIds, ct) as TransmissionDataUnit<TransmissionData>;

                var payloadUnits = transmissionDataUnit?.Data?.PayloadUnits ?? [];
                // For example, two payload units with zero content items each count as no
                // uploadable data, while one item in any payload unit keeps the whole unit.
                if (!payloadUnits.Any(x => x?.Content?.Count() > 0))
                {
                    _dtpLog.Info($"No uploadable data found for workflow {workflowId} and bundle type {bundleType}");

                    if (date != Today)
                    {
                        var nullTransmissionDetails = new FailedTransmissionBundleDetails(failedBundleDetail.TransmissionId, failedBundleDetail.BundleId, failedBundleDetail.BundleType, NonTransmissionReasonKind.NoUploadableData);
                        // Replacing the list with one NoUploadableData detail makes record
                        // management create a NoUploadableData record for this day. It also keeps
                        // the day out of the NightlyReportNotAvailable result entries.
                        _failedTransmissionsByDate[date] = [nullTransmissionDetails];
                    }
                    else
                    {
                        _dtpLog.Warning($"There is no payload unit for partial day workflow {workflowId} and bundle type {bundleType}");
                    }

                    AddFailedTransmissionDetails(date, new Torritix.TechHub.Common.NonTransmissionReasons.NoUploadableData());
                }
                else
                {
                    // Add the transmission data to the list for the date
                    if (_transmissionDataCollections.TryGetValue(date, out var value))
                    {
                        value.Add(transmissionDataUnit!);
                    }
                    else
                    {
                        _transmissionDataCollections[date] = [transmissionDataUnit!];
                    }

                    _dtpLog.Trace($"Added transmission data for workflow {workflowId} and bundle type {bundleType}");
                }
            }
        }
        catch (Exception ex)
        {
            _dtpLog.Error(ex, $"Failed to fetch transmission data for workflow {workflowId}");
        }
        finally
        {
            _currentWorkflowCompletion?.TrySetResult(true);
        }
    }

    /// <summary>
    /// A null result or an exception becomes an empty set, so the caller always gets a set.
    /// </summary>
    private async Task<HashSet<ClientAppId>> GetClientsWithCustomAppConfigProfilesAsync(CancellationToken cancellationToken = default)
    {
        try
        {
            return (await _configurationCrh.GetClientsWithCustomAppConfigProfilesAsync(cancellationToken).ConfigureAwait(false)) ?? [];
        }
        catch (Exception ex)
        {
            _dtpLog.Error(ex, $"Failed to get ClientAppIds which have custom app profiles applied.");
            return [];
        }
    }

    /// <summary>
    /// Cancels the linked and owned sources before disposing them, so a run in progress sees
    /// cancellation, then disposes the semaphore. The flag makes repeat calls do nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!_disposed)
        {
            if (disposing)
            {
                _linkedCts?.Cancel();
                _linkedCts?.Dispose();
                _cts?.Cancel();
                _cts?.Dispose();
                _semaphoreSlim?.Dispose();
            }

            _disposed = true;
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
