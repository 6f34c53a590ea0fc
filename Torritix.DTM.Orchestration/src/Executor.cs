/*
 * Runs scheduled telemetry work by coordinating three inner executors: collection, analytics and
 * transmission. Each is built from a client request handler that the host injects separately. Each
 * scheduled entry point (startup, morning, midday, midnight) first registers the default
 * orchestrator client id with those executors. It then asks the action list retriever which
 * datatypes apply to that action and time, and hands them to the matching executor. The midnight
 * run chains collection, daily analyses and computed alerts, then may queue a randomly delayed
 * upload of the previous day's data, recording a non-transmission reason when nothing goes out.
 * Real-time alert uploads use one observer per datatype, kept in a semaphore-guarded dictionary.
 * Public pass-through methods throw ExecutorNotInitializedException while the executor they need
 * is null.
 */
using Torritix.Client.Framework.Agent;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Interfaces;
using Torritix.Client.Framework.Security;
using Torritix.Client.Framework.Security.Interfaces;
using Torritix.Client.Framework.Plugin.Scheduler.Interfaces;
using Torritix.DTM.Common;
using Torritix.DTM.Orchestration.Interfaces;
using Torritix.DTM.Workflow;
using Torritix.TechHub.Analytics;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.PluginInterfaces.Analytics;
using Torritix.TechHub.Common.PluginInterfaces.Instrumentation;
using Torritix.TechHub.Common.PluginInterfaces.Transmission;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Torritix.TechHub.Instrumentation;
using Torritix.TechHub.Metadata.Interfaces;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;
using Torritix.TechHub.Sdk.Common.PluginInterfaces.Orchestrator;
using Torritix.TechHub.Sdk.Common.PluginInterfaces.DataManager;
using Torritix.TechHub.Platform.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.Utilities.Extensions;
using Torritix.TechHub.Sdk.Exceptions;
using Torritix.TechHub.Exceptions;
using Torritix.TechHub.Common.Utilities;
using Torritix.TechHub.Common.Utilities.Extensions;
using Torritix.TechHub.Transmission;
using Torritix.DTM.ConfigurationManager.Interfaces;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;
using System.Runtime.ExceptionServices;
using NGA.Manager.Interfaces;
using System.Diagnostics;
namespace Torritix.DTM.Orchestration;

/// <summary>
/// Central point for accessing DTM orchestration.
/// </summary>
public class Executor : DebugExProperty
{
    private readonly object _collectionExecutorSync = new object();
    /// <summary>
    /// These three executors stay null until the matching InjectDependency overloads have run.
    /// Uninitialize sets them back to null. Every pass-through method in the regions below reads
    /// these fields through a null-conditional call, so a null executor becomes an
    /// ExecutorNotInitializedException rather than a NullReferenceException.
    /// </summary>
    private IAnalyticsExecutor _analyticsExecutor;
    private ITransmissionExecutor _transmissionExecutor;
    private ICollectionExecutor _collectionExecutor;
    /// <summary>
    /// Built by SetTransmissionExecutor only after all three handlers are present.
    /// RecordFailedBundleTransmissionAsync dereferences it directly, so recording a
    /// non-transmission reason requires that setup to have completed.
    /// </summary>
    private BundleIdGenerator _bundleIdGenerator;
    private readonly IDtpLog _log = null;
    private readonly IActionListRetriever _actionListRetriever = null;
    private readonly IPersistentStore _persistentStore = null;
    /// <summary>
    /// These handler references are kept so SetTransmissionExecutor can build the transmission
    /// executor whenever the last of the three arrives, whatever order the host injects them in.
    /// </summary>
    private Torritix.TechHub.Instrumentation.IClientRequestHandler _instrumentationCrh;
    private Torritix.TechHub.Transmission.IClientRequestHandler _transmissionCrh;
    private IConfigurationRequestHandler _configurationCrh;
    private ITelemetryAuditFlagsProvider _telemetryAuditFlagsProvider;
    private IDataManager _orchestratorDataManager;
    private readonly ISupportAssistTransmissionFlagsProvider _supportAssistTransmissionFlagsProvider;
    /// <summary>
    /// Lets callers tell a retrieval that threw (Success false, empty list, null priority) apart
    /// from one that legitimately returned no datatypes. Every caller checks Success and stops on
    /// false.
    /// </summary>
    private record ActionRetrievalResult(
        bool Success,
        IEnumerable<ActionElement> DataTypes,
        ActionPriority? Priority
    );
    /// <summary>
    /// Keyed by the CLR type resolved from a datatype id. One observer per type is shared by every
    /// client id and item id subscribed for that type. Read or write this only while holding
    /// _realtimeObserversSync.
    /// </summary>
    private readonly Dictionary<Type, IObserver<Torritix.TechHub.Common.PluginInterfaces.Analytics.IAlertDatatypeItem>> _realtimeObservers = [];
    /// <summary>
    /// A SemaphoreSlim with a count of one serves as an async mutex here, because the guarded
    /// sections await subscribe and unsubscribe calls, which a lock statement cannot contain.
    /// </summary>
    private readonly SemaphoreSlim _realtimeObserversSync = new(1, 1);

    /// <summary>
    /// This is the only client id that GetClientAppIds returns. Every scheduled collection,
    /// analysis, alert and default upload runs under it.
    /// </summary>
    private readonly ClientAppId _defaultOrchestratorClientAppId = ApplicationContracts.ApplicationGuid("DTMOrchestrator");
    /// <summary>
    /// A second client identity used only by TransmitCollectionsAndAnalysesToAstraAsync. It pulls a
    /// filtered subset of historical data under this id and uploads it in separate bundles.
    /// </summary>
    private readonly ClientAppId _antaresAppId = ApplicationContracts.ApplicationGuid("Antares");
    private readonly string _antaresAppName = "Antares";
    /// <summary>
    /// Every scheduled entry point and the real-time setup take their token from this source. Once
    /// cancelled, each entry point throws at its first ThrowIfCancellationRequested check.
    /// </summary>
    private readonly CancellationTokenSource _tokenSource = new CancellationTokenSource();
    private readonly string _productName = "DTM Orchestrator";
    /// <summary>
    /// Read once at construction from the file version resource of the assembly that holds this
    /// class. It is sent with _productName as the client information on default uploads.
    /// </summary>
    private readonly string _productVersion = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).ProductVersion;
    private readonly ITelemetryConsent _telemetryConsent = null;

    // on start collection defaults to collect as needed
    private readonly TimeSpan OnStartupCollectionMaximumAge = TimeSpan.Zero;

    /// <summary>
    /// A missed Morning event intended at or after this time is dropped. TimeOnly.AddMinutes wraps
    /// around midnight. For example, if the midday event time were 12:00, the cutoff is 11:55, and
    /// a missed morning event intended for 11:56 is skipped.
    /// </summary>
    private readonly TimeOnly MorningCollectionCutoffTime = Scheduler.MiddayEventTime.AddMinutes(-5);
    /// <summary>
    /// Upper bound on how old cached data may be for a Midday collection.
    /// MiddayCollectionExecutorAsync lowers it further to the time since the last Morning run.
    /// </summary>
    private readonly TimeSpan MiddayCollectionMaximumAge = TimeSpan.FromHours(1);
    /// <summary>
    /// Passed unchanged by MidnightCollectionExecutorAsync, so midnight collection accepts data up
    /// to twelve hours old.
    /// </summary>
    private readonly TimeSpan MidnightCollectionMaximumAge = TimeSpan.FromHours(12);
    /// <summary>
    /// Set to the local time when a Morning collection starts. While it is still MinValue, the
    /// Midday calculation sees an enormous elapsed span and falls back to the one-hour cap.
    /// </summary>
    private DateTime _latestMorningCollectionTime = DateTime.MinValue;

    /// <summary>
    /// Public entry for the host. It creates the default ActionListRetriever from the same log and
    /// forwards everything else to the internal constructor.
    /// </summary>
    public Executor(IDtpLog log, IPersistentStore persistentStore, ITelemetryAuditFlagsProvider telemetryAuditFlagsProvider, IDataManager orchestratorDataManager, ISupportAssistTransmissionFlagsProvider supportAssistTransmissionFlagsProvider, ITelemetryConsent telemetryConsent)
        : this(log, new ActionListRetriever(log), persistentStore, telemetryAuditFlagsProvider, orchestratorDataManager, supportAssistTransmissionFlagsProvider, telemetryConsent)
    {
    }

    /// <summary>
    /// The internal overload lets a different action list retriever be supplied. Only the retriever
    /// and the persistent store are null-checked. The log, flag providers, data manager and consent
    /// object are stored as given, and the log is always used through null-conditional calls.
    /// </summary>
    internal Executor(IDtpLog log, IActionListRetriever actionListRetriever, IPersistentStore persistentStore, ITelemetryAuditFlagsProvider telemetryAuditFlagsProvider, IDataManager orchestratorDataManager, ISupportAssistTransmissionFlagsProvider supportAssistTransmissionFlagsProvider, ITelemetryConsent telemetryConsent) : base(log)
    {
        System.ArgumentNullException.ThrowIfNull(actionListRetriever);
        System.ArgumentNullException.ThrowIfNull(persistentStore);
        this._log = log;
        _actionListRetriever = actionListRetriever;
        _persistentStore = persistentStore;
        _telemetryAuditFlagsProvider = telemetryAuditFlagsProvider;
        _orchestratorDataManager = orchestratorDataManager;
        _supportAssistTransmissionFlagsProvider = supportAssistTransmissionFlagsProvider;
        _telemetryConsent = telemetryConsent;
    }

    /// <summary>
    /// Injects analytics cleint request handler to the Executor.
    /// If Client request handler has initialized previously, this method is ignored.
    /// </summary>
    /// <param name="analyticsCRH">Instance of Analytics Client Request Handler</param>
    /// <returns>None..</returns>
    public void InjectDependency(Torritix.TechHub.Analytics.IClientRequestHandler analyticsCRH)
    {
        // A null handler is logged and otherwise ignored, so any executor already built keeps
        // working.
        if (analyticsCRH is null)
        {
            _log?.Error($"{nameof(InjectDependency)}: analyticsCRH is null");
            return;
        }

        // Only the first non-null analytics handler builds an executor. Later calls are ignored
        // until Uninitialize clears the field, after which the next call builds a fresh one.
        if (_analyticsExecutor is null)
        {
            _analyticsExecutor = new AnalyticsExecutor(analyticsCRH, this._log);
        }
    }


    /// <summary>
    /// Injects transmission cleint request handler to the Executor.
    /// If Client request handler has initialized previously, this method is ignored.
    /// </summary>
    /// <param name="transmissionCrh">Instance of Transmission Client Request Handler</param>
    /// <returns>None.</returns>
    public void InjectDependency(Torritix.TechHub.Transmission.IClientRequestHandler transmissionCrh)
    {
        if (transmissionCrh is null)
        {
            _log?.Error($"{nameof(InjectDependency)}: transmissionCrh is null");
            return;
        }

        // The stored transmission handler is overwritten on every call. It only matters when the
        // transmission executor still has to be built: the first time all three handlers are
        // present, or after Uninitialize cleared it.
        _transmissionCrh = transmissionCrh;
        SetTransmissionExecutor();
    }

    /// <summary>
    /// Injects instrumentation cleint request handler to the Executor.
    /// If Client request handler has initialized previously, this method is ignored.
    /// </summary>
    /// <param name="instrumentationCrh">Instance of Instrumentation Client Request Handler.</param>
    /// <returns>None.</returns>
    public void InjectDependency(Torritix.TechHub.Instrumentation.IClientRequestHandler instrumentationCrh)
    {
        if (instrumentationCrh is null)
        {
            _log?.Error($"{nameof(InjectDependency)}: instrumentationCrh is null");
            return;
        }
       
        // Stored before the collection executor check because the instrumentation handler is also
        // a prerequisite for the transmission executor and is what the bundle id generator is
        // built from.
        _instrumentationCrh = instrumentationCrh;

        if (_collectionExecutor is null)
        {
            // As with analytics, the first handler wins. A later call with another handler leaves
            // the existing collection executor in place but still replaces _instrumentationCrh.
            _collectionExecutor = new CollectionExecutor(instrumentationCrh, _log);
        }

        // Instrumentation is one of three prerequisites for transmission. This call builds the
        // transmission executor if transmission and configuration handlers arrived earlier.
        SetTransmissionExecutor();
    }
   

    public void InjectDependency(IConfigurationRequestHandler configurationCrh)
    {
        if (configurationCrh is null)
        {
            _log?.Error($"{nameof(InjectDependency)}: configurationCrh is null");
            return;
        }

        // The configuration handler is the third prerequisite. Without it no transmission executor
        // or bundle id generator exists, and every transmission pass-through throws.
        _configurationCrh = configurationCrh;
        SetTransmissionExecutor();
    }

    /// <summary>
    /// Acts only once transmission, instrumentation and configuration handlers are all stored. For
    /// example, after injecting transmission and configuration, nothing happens until
    /// instrumentation arrives, and that third call builds both objects. The bundle id generator is
    /// rebuilt on each call that finds all three present. The executor itself is created only while
    /// the field is null.
    /// </summary>
    private void SetTransmissionExecutor()
    {
        if (_transmissionCrh is not null &&
            _instrumentationCrh is not null &&
            _configurationCrh is not null)
        {
            _bundleIdGenerator = new BundleIdGenerator(_instrumentationCrh);
            if (_transmissionExecutor is null)
            {
                _transmissionExecutor = new TransmissionExecutor(_transmissionCrh, _telemetryAuditFlagsProvider, _configurationCrh, _orchestratorDataManager, _bundleIdGenerator, _log, _supportAssistTransmissionFlagsProvider, _telemetryConsent);
            }
        }
    }

    /// <summary>
    /// Checks the collection executor.
    /// </summary>
    /// <returns>True if collection executor is available.</returns>
    public async Task<bool> IsCollectionExecutorAvailableAsync()
    {
        // An executor that was never built, or that was cleared, counts as unavailable without
        // making any call. Otherwise the executor reports its own availability.
        bool result = (_collectionExecutor is not null);
       
        if (result)
        {
            result = await _collectionExecutor.IsAvailableAsync().ConfigureAwait(false);
        }

        return result;
    }

    /// <summary>
    /// Checks the analytics executor.
    /// </summary>
    /// <returns>True if analytics executor is available.</returns>
    public async Task<bool> IsAnalyticsExecutorAvailableAsync()
    {
        bool result = (_analyticsExecutor is not null);
        if (result)
        {
            result = await _analyticsExecutor.IsAvailableAsync().ConfigureAwait(false);
        }

        return result;
    }

    /// <summary>
    /// Checks the transmission executor.
    /// </summary>
    /// <returns>True if transmission executor is available.</returns>
    public async Task<bool> IsTransmissionExecutorAvailableAsync()
    {
        bool result = (_transmissionExecutor is not null);

        if (result)
        {
            result = await _transmissionExecutor.IsAvailableAsync().ConfigureAwait(false);
        }

        return result;
    }

    /// <summary>
    /// Checks the collection and analytics executors.
    /// </summary>
    /// <returns>True if the collection and analytics executors are available.</returns>
    public async Task<bool> IsAvailableAsync()
    {
        // Covers collection and analytics only. Transmission readiness is checked on its own
        // through IsTransmissionExecutorAvailableAsync. The analytics check is skipped once
        // collection reports false.
        bool result = await IsCollectionExecutorAvailableAsync()
            .ConfigureAwait(false);

        if (result)
        {
            result = await IsAnalyticsExecutorAvailableAsync().
                ConfigureAwait(false);
        }

        return result;
    }
    /// <summary>
    /// Uninitializes the collection/analytics/transmission executor when the Orchestrator CRH is uninitialized.
    /// </summary>
    /// <param name="e"></param>
    public void Uninitialize(PluginsStoppedEventArgs e)
    {
        // Collection
        if (_collectionExecutor == null)
        {
            // A null collection executor is only logged here. The method still goes on to the
            // analytics and transmission checks.
            _log?.Error($"{nameof(Uninitialize)}: collection executor might uninit twice.");
        }
        else
        {
            // The executor is asked to uninitialize only if the changed plugins include an
            // instrumentation handler that still reports Initialized. Either way, the field is
            // cleared below.
            var instrumentationCrh = e.ChangedPlugins.FirstOrDefault(o => o is Torritix.TechHub.Instrumentation.IClientRequestHandler);
            if (instrumentationCrh is not null)
            {
                var instrumentationCrhState = ((IInitializationNotificationSupport)instrumentationCrh).GetCurrentInitializationStateAsync();
                if (instrumentationCrhState.Result == InitializationState.Initialized)
                {
                    ((IExecutor)_collectionExecutor).UninitializeAsync(CancellationToken.None);
                }
            }

            // Clearing the field makes later collection calls throw
            // ExecutorNotInitializedException. The next instrumentation InjectDependency call will
            // then build a new executor.
            _collectionExecutor = null;
        }

        // Analytics
        if (_analyticsExecutor == null)
        {
            _log?.Error($"{nameof(Uninitialize)}: analytics executor might uninit twice.");
        }
        else
        {
            // Same pattern as collection: look up the analytics handler among the changed plugins
            // and uninitialize the executor only while that handler reports Initialized.
            var analyticsCrh = e.ChangedPlugins.FirstOrDefault(o => o is Torritix.TechHub.Analytics.IClientRequestHandler);
            if (analyticsCrh is not null)
            {
                var analyticsCrhState = ((IInitializationNotificationSupport)analyticsCrh).GetCurrentInitializationStateAsync();
                if (analyticsCrhState.Result == InitializationState.Initialized)
                {
                    ((IExecutor)_analyticsExecutor).UninitializeAsync(CancellationToken.None);
                }
            }

            // Once this is null, AnalyticsExecutor-backed calls such as subscriptions, daily
            // analysis and registration checks throw until an analytics handler is injected again.
            _analyticsExecutor = null;
        }

        // transmission
        if (_transmissionExecutor == null)
        {
            _log?.Error($"{nameof(Uninitialize)}: transmission executor might uninit twice.");
            // Returning here changes nothing, because transmission is the last of the three
            // executors handled.
            return;
        }
        else
        {
            // After the transmission executor is cleared, the stored handlers remain. The next
            // InjectDependency call that finds all three present builds a new executor and bundle
            // id generator.
            var transmissionCrh = e.ChangedPlugins.FirstOrDefault(o => o is Torritix.TechHub.Transmission.IClientRequestHandler);
            if (transmissionCrh is not null)
            {
                var transmissionCrhState = ((IInitializationNotificationSupport)transmissionCrh).GetCurrentInitializationStateAsync();
                if (transmissionCrhState.Result == InitializationState.Initialized)
                {
                    ((IExecutor)_transmissionExecutor).UninitializeAsync(CancellationToken.None);
                }
            }

            _transmissionExecutor = null;
        }
    }
    /// <summary>
    /// Rebuilds real-time alert subscriptions from the Transmission/Realtime action list. It
    /// removes every existing subscription, then subscribes each datatype for each client id,
    /// reusing one observer per resolved type.
    /// </summary>
    public async Task SetupRealtimeAlertTransmissionsAsync()
    {
        var ct = _tokenSource.Token;

        // If the retriever throws, the method returns before unsubscribing, so any existing
        // real-time subscriptions stay active.
        var actionList = await GetActionDataTypesAsync(ActionType.Transmission, ActionTime.Realtime, ct)
            .ConfigureAwait(false);

        if (!actionList.Success)
        {
            return;
        }

        // Tearing down first means that calling this method again does not leave a second
        // subscription on top of the old one. It also means the dictionary is empty when the loop
        // below starts filling it.
        await UnsubscribedRealTimeAlertAsync()
            .ConfigureAwait(false);

        foreach (var appId in GetClientAppIds())
        {
            foreach (var dat in actionList.DataTypes)
            {
                Type type;
                try
                {
                    // A datatype id that cannot be resolved to a CLR type is logged and skipped.
                    // The remaining datatypes are still subscribed.
                    type = dat.DatatypeId.DatatypeToType();
                }
                catch (Exception ex)
                {
                    _log?.Error(ex, $"{nameof(SetupRealtimeAlertTransmissionsAsync)}: can not find DatatypeId [{dat.DatatypeId}]");
                    continue;
                }

                // The semaphore is held across the subscribe call, so the dictionary lookup, the
                // subscription and the store below happen as one step with respect to
                // UnsubscribedRealTimeAlertAsync.
                using (await _realtimeObserversSync.DisposableWaitAsync(ct))
                {
                    // Reusing an existing observer means two action entries with the same datatype
                    // but different item ids feed the same observer. A new observer receives the
                    // upload method group, the log and the shared token.
                    IObserver<Torritix.TechHub.Common.PluginInterfaces.Analytics.IAlertDatatypeItem> observers = _realtimeObservers.ContainsKey(type) ?
                        _realtimeObservers[type] :
                        new RealtimeAlertObserver(type, UploadDataToAstraAsync, _log, ct);

                    try
                    {
                        await SubscribeForDefaultAlertsAsync(appId, dat.DatatypeId, dat.ItemId, observers, ct)
                            .ConfigureAwait(false);
                    }
                    catch (ExecutorAlreadySubscribeAlertException ex)
                    {
                        // When the analytics side reports an existing subscription, the code
                        // unsubscribes that datatype and item and retries once with the same
                        // observer.
                        _log?.Error($"Re-subscribe {dat.DatatypeId} alert due to subscription failure: {ex.Message}");
                        await UnsubscribeFromAlertsAsync(appId, dat.DatatypeId, dat.ItemId, ct).ConfigureAwait(false);
                        await SubscribeForDefaultAlertsAsync(appId, dat.DatatypeId, dat.ItemId, observers, ct).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        // Any other subscription failure is logged and the datatype is skipped.
                        // Because of the continue, the observer is not stored, so a later
                        // unsubscribe pass will not try to remove it.
                        _log?.Error(ex, $"{nameof(SetupRealtimeAlertTransmissionsAsync)}: {ex.Message}");
                        continue;
                    }

                    // Stored only after a subscribe succeeded, which keeps the dictionary limited
                    // to types that actually have a live subscription.
                    _realtimeObservers[type] = observers;
                }
            }
        }
        // Runs after the loops so the status callback is registered even when every datatype was
        // skipped, provided a transmission executor exists.
        EnableTransmissionStatusLog();
    }

    private bool _isEnabledTransmissionStatusLog;
    private void EnableTransmissionStatusLog()
    {
        // The flag makes the status callback register at most once per instance. The null check
        // keeps RegisterTransmissionStateChanged from throwing, and leaves the flag unset so a
        // later call can still register.
        if (_isEnabledTransmissionStatusLog || _transmissionExecutor is null)
        {
            return;
        }

        _isEnabledTransmissionStatusLog = true;
        RegisterTransmissionStateChanged((TdlId, Transmitter, TransmissionState) =>
        {
            _log?.Info($"Real-time executor received notification for {TdlId} from {Transmitter}: {TransmissionState}");
        });
    }
    private async Task UnsubscribedRealTimeAlertAsync()
    {
        // Returns without taking the semaphore or calling the retriever when nothing has been
        // subscribed.
        if (!_realtimeObservers.Any())
        {
            return;
        }

        var ct = _tokenSource.Token;
        var actionList = await GetActionDataTypesAsync(ActionType.Transmission, ActionTime.Realtime, ct)
            .ConfigureAwait(false);

        // If the action list cannot be retrieved, the method returns before unsubscribing, and the
        // dictionary keeps its observers.
        if (!actionList.Success)
        {
            return;
        }

        foreach (var appId in GetClientAppIds())
        {
            // For each client id, every recorded type is unsubscribed with ItemId.All. This covers
            // all item ids subscribed for that datatype, whichever item ids the action list named.
            using (await _realtimeObserversSync.DisposableWaitAsync(ct))
            {
                foreach (var item in _realtimeObservers)
                {
                    try
                    {
                        await UnsubscribeFromAlertsAsync(appId, item.Key.GetDatatypeId(), ItemId.All, ct)
                            .ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        // A failed unsubscribe for one type is logged and the loop moves on to the
                        // next type.
                        _log?.Error($"{nameof(UnsubscribedRealTimeAlertAsync)}: {ex.Message}");
                        continue;
                    }
                }
            }
        }

        using (await _realtimeObserversSync.DisposableWaitAsync(ct))
        {
            // The dictionary is cleared even if some unsubscribe calls failed. A later
            // SetupRealtimeAlertTransmissionsAsync will therefore create new observers for those
            // types.
            _realtimeObservers.Clear();
        }
    }

    public async Task StopRealtimeAlertTransmissionsAsync()
    {
        // Stopping means removing every recorded subscription and emptying the observer
        // dictionary. No separate state is kept for a stopped condition.
        await UnsubscribedRealTimeAlertAsync().ConfigureAwait(false);
    }
    /// <summary>
    /// This method is to run Collection at DTM start action time.
    /// </summary>
    /// <returns></returns>
    public async Task OnStartExecutorAsync(SchedulerInvocationDetails schedulerInvocationDetails)
    {
        try
        {
            CancellationToken ct = _tokenSource.Token;
            // Placed inside the try, so a cancelled token is logged instead of reaching the
            // scheduler.
            ct.ThrowIfCancellationRequested();

            HashSet<ClientAppId> clientAppIds = GetClientAppIds();

            // As in every scheduled entry point, registration comes first, so the client id is
            // registered before the real-time subscriptions and collection below use it.
            await SubAgentsRegisterAsync(clientAppIds, ct)
                .ConfigureAwait(false);

            _log?.Trace($"{nameof(OnStartExecutorAsync)}: Calling {nameof(SetupRealtimeAlertTransmissionsAsync)}");
            await SetupRealtimeAlertTransmissionsAsync()
                .ConfigureAwait(false);

            _log?.Trace($"{nameof(OnStartExecutorAsync)}: Calling {nameof(RunCollectionAsync)} for {ActionTime.OnStartup} action time");
            // Startup collection uses the OnStartup action list with a zero maximum age.
            await RunCollectionAsync(clientAppIds, ActionTime.OnStartup, OnStartupCollectionMaximumAge, ct)
                .ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            _log?.Error(ex);
        }
    }

    /// <summary>
    /// This method is to run the Collection executor at Morning action time.
    /// </summary>
    /// <returns></returns>
    public async Task MorningCollectionExecutorAsync(SchedulerInvocationDetails schedulerInvocationDetails)
    {
        CancellationToken ct = _tokenSource.Token;
        // Unlike the startup handler, this check sits outside the try, so cancellation throws to
        // the caller.
        ct.ThrowIfCancellationRequested();

        // The scheduler supplies the intended time in UTC. Converting to local time lets it be
        // compared with the local Scheduler event times and with the local date.
        var intendedExecutionDateTime = schedulerInvocationDetails.IntendedExecutionTimeUTC.ToLocalTime();
        var intendedExecutionTimeOnly = TimeOnly.FromTimeSpan(intendedExecutionDateTime.TimeOfDay);
        var localNow = DateTime.Now;

        // This catches the case where the event execution was delayed by so much that we rolled into the next day.
        // We should not execute the Morning collection on that day.
        if (schedulerInvocationDetails.ExecutionType == ExecutionType.Missed)
        {
            // A missed Morning event is dropped if it belongs to an earlier local day, or if its
            // intended time is already at or past the cutoff just before Midday. For example, an
            // event intended for yesterday at 08:00 but delivered today is skipped.
            if (intendedExecutionDateTime.Date != localNow.Date || intendedExecutionTimeOnly >= MorningCollectionCutoffTime)
            {
                _log?.Warning($"Ignoring a missed Morning collection scheduled at {intendedExecutionDateTime}.");
                return;
            }
        }

        // An early trigger is only logged. The collection below still runs.
        if (intendedExecutionTimeOnly < Scheduler.MorningEventTime)
        {
            _log?.Warning($"The morning event was triggered at {intendedExecutionTimeOnly}, before {Scheduler.MorningEventTime}! ExecutionType is {schedulerInvocationDetails.ExecutionType}.");
        }

        try
        {
            HashSet<ClientAppId> clientAppIds = GetClientAppIds();

            await SubAgentsRegisterAsync(clientAppIds, ct)
                .ConfigureAwait(false);

            // TimeOnly subtraction measures forward around the clock and returns a TimeSpan. For
            // example, an intended time of 07:30 minus a midnight event time of 00:00 gives 7h30,
            // so data collected since that midnight event is acceptable. The clamp below keeps the
            // result at zero or more.
            var maxAge = intendedExecutionTimeOnly - Scheduler.MidnightEventTime;
            if (maxAge < TimeSpan.Zero)
            {
                maxAge = TimeSpan.Zero;
            }

            // Recorded before collecting, so even a Morning run that fails afterwards shortens the
            // next Midday run's maximum age.
            _latestMorningCollectionTime = localNow;
            _log?.Trace($"Calling {nameof(RunCollectionAsync)} for {ActionTime.Midday} action but at the Morning time ({Scheduler.MorningEventTime}) with the maximum age set to {maxAge}");
            // The Morning run uses the Midday action list but with its own maximum age.
            await RunCollectionAsync(clientAppIds, ActionTime.Midday, maxAge, ct)
                .ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            _log?.Error(ex, $"Running Morning collection scheduled at {intendedExecutionDateTime}");
        }
    }

    /// <summary>
    /// This method is to run the Collection executor at Midday action time.
    /// </summary>
    /// <returns></returns>
    public async Task MiddayCollectionExecutorAsync(SchedulerInvocationDetails schedulerInvocationDetails)
    {
        CancellationToken ct = _tokenSource.Token;
        ct.ThrowIfCancellationRequested();

        var intendedExecutionDateTime = schedulerInvocationDetails.IntendedExecutionTimeUTC.ToLocalTime();
        var localNow = DateTime.Now;

        // This catches the case where the event execution was delayed by so much that we rolled into the next day.
        // Even though we don't execute the Midday collection after the Morning collection, we still need to move on to the next
        // event and not treat this as the morning.
        // This is just a contingency.  It's probably not possible for a missed event to be scheduled for more than 24 hours ago and not
        // get filtered earlier by Framework, but just in case, ignore it here.
        if (schedulerInvocationDetails.ExecutionType == ExecutionType.Missed && intendedExecutionDateTime.Date < localNow.Date)
        {
            _log?.Warning($"Ignoring a Midday Collection that was scheduled to execute in the past, at {intendedExecutionDateTime}.");
            return;
        }

        // The intended time of day is compared only for the warning below. A same-day missed
        // Midday event still runs, because only events from an earlier local date returned above.
        var intendedExecutionTimeOnly = TimeOnly.FromTimeSpan(intendedExecutionDateTime.TimeOfDay);
        if (intendedExecutionTimeOnly < Scheduler.MiddayEventTime)
        {
            _log?.Warning($"The midday event was triggered at {intendedExecutionTimeOnly}, before {Scheduler.MiddayEventTime}! ExecutionType is {schedulerInvocationDetails.ExecutionType}.");
        }

        try
        {
            HashSet<ClientAppId> clientAppIds = GetClientAppIds();

            await SubAgentsRegisterAsync(clientAppIds, ct)
                .ConfigureAwait(false);

            // We want to collect at least once per 24 hours.  The Midday collections request for data since the last Midday, which could be
            // multiple days in background mode.
            var timeSinceLastMorning = localNow - _latestMorningCollectionTime;
            // The Midday maximum age is the time since the last Morning run, capped at one hour.
            // For example, a Morning run 40 minutes ago gives 40 minutes. One three hours ago, or
            // none yet (MinValue), gives one hour.
            var maxAge = timeSinceLastMorning <= MiddayCollectionMaximumAge ? timeSinceLastMorning : MiddayCollectionMaximumAge;
            if (maxAge < TimeSpan.Zero)
            {
                // A negative span can only arise if the local clock now reads earlier than the
                // recorded Morning time. In that case the maximum age becomes zero.
                maxAge = TimeSpan.Zero;
            }

            _log?.Trace($"{nameof(MiddayCollectionExecutorAsync)}: Calling {nameof(RunCollectionAsync)} for {ActionTime.Midday} action time with the maximum age set to {maxAge}");
            await RunCollectionAsync(clientAppIds, ActionTime.Midday, maxAge, ct)
                .ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            _log?.Error(ex, $"Running Midday collection scheduled at {intendedExecutionDateTime}");
        }
    }

    /// <summary>
    /// This method is to run the DTM Orchestrator.
    /// </summary>
    /// <returns></returns>
    public async Task MidnightReportExecutorAsync(SchedulerInvocationDetails schedulerInvocationDetails, IDelayedTaskFactory _delayedTaskFactory)
    {
        try
        {
            CancellationToken ct = _tokenSource.Token;
            ct.ThrowIfCancellationRequested();

            // Registration runs here and again inside MidnightCollectionExecutorAsync. The repeat
            // is harmless because each sub-step first checks whether the client id is already
            // registered.
            await SubAgentsRegisterAsync(GetClientAppIds(), ct)
                .ConfigureAwait(false);

            _log?.Trace($"{nameof(MidnightReportExecutorAsync)}: Calling {nameof(MidnightCollectionExecutorAsync)}");
            // Order matters: collection first, so the daily analyses and computed alerts that
            // follow work over freshly collected data for the previous day.
            await MidnightCollectionExecutorAsync(schedulerInvocationDetails, ct)
                .ConfigureAwait(false);

            _log?.Trace($"{nameof(MidnightReportExecutorAsync)}: Calling {nameof(MidnightAnalysesExecutorAsync)}");
            await MidnightAnalysesExecutorAsync(schedulerInvocationDetails, ct)
                .ConfigureAwait(false);

            _log?.Trace($"{nameof(MidnightReportExecutorAsync)}: Calling {nameof(MidnightComputedAlertsExecutorAsync)}");
            await MidnightComputedAlertsExecutorAsync(schedulerInvocationDetails, ct)
                .ConfigureAwait(false);
            // The flags provider is looked up through the agent's plugin manager at call time, not
            // through the field injected in the constructor. Upload is off when the plugin is
            // missing or reports that midnight transmission is disabled.
            var supportAssistTransmissionFlagsProviderFromManager = await AgentInstance.Current.PluginManager.FindPluginByTypeAsync<ISupportAssistTransmissionFlagsProvider>();
            bool isAutoTransmit = supportAssistTransmissionFlagsProviderFromManager is not null;
            if (isAutoTransmit)
            {
                isAutoTransmit = await supportAssistTransmissionFlagsProviderFromManager.IsMidnightTransmissionEnabledAsync(ct).ConfigureAwait(false);
            }

            if (isAutoTransmit)
            {
                var initialDelay = TimeSpan.FromMinutes(1);
                TimeSpan randomDelay;
                // A missed midnight event gets a 15-minute random delay window. A normal one gets
                // 60 minutes. Both start with the same one-minute initial delay and pass the
                // shared token.
                if (schedulerInvocationDetails.ExecutionType == ExecutionType.Missed)
                {
                    var delay = 15;
                    randomDelay = TimeSpan.FromMinutes(delay);

                    _log?.Trace($"{nameof(MidnightReportExecutorAsync)}: Calling {nameof(MidnightTransmissionExecutorAsync)}; " +
                        $"ExecutionType: : {schedulerInvocationDetails.ExecutionType}; Random Delay for {delay} minutes");
                    // The transmission is handed to the delayed task factory under the name of
                    // MidnightTransmissionExecutorAsync. This method awaits whatever task the
                    // factory returns.
                    await _delayedTaskFactory.RunWithRandomDelay(nameof(MidnightTransmissionExecutorAsync), async () =>
                     {
                         await MidnightTransmissionExecutorAsync(schedulerInvocationDetails, ct)
                             .ConfigureAwait(false);
                     }, initialDelay, randomDelay, _log, ct)
                        .ConfigureAwait(false);
                    return;
                }
                else
                {
                    var delay = 60;
                    randomDelay = TimeSpan.FromMinutes(delay);

                    _log?.Trace($"{nameof(MidnightReportExecutorAsync)}: Calling {nameof(MidnightTransmissionExecutorAsync)}; " +
                        $"ExecutionType: : {schedulerInvocationDetails.ExecutionType};  Random Delay for {delay} minutes");
                    await _delayedTaskFactory.RunWithRandomDelay(nameof(MidnightTransmissionExecutorAsync), async () =>
                     {
                         await MidnightTransmissionExecutorAsync(schedulerInvocationDetails, ct)
                             .ConfigureAwait(false);
                     }, initialDelay, randomDelay, _log, ct)
                        .ConfigureAwait(false);
                    // Both branches return right after scheduling, so the disabled-transmission
                    // log below is reached only when isAutoTransmit is false.
                    return;
                }
            }
            else
            {
                _log?.Info($"{nameof(MidnightReportExecutorAsync)}: Midnight Transmission is disabled");
            }
        }
        catch (Exception ex)
        {
            // Exceptions from any midnight step that escape the step's own handling end up here.
            // Later steps in the sequence are then skipped.
            _log?.Error(ex, $"{nameof(MidnightReportExecutorAsync)}: failed with exception {ex.Message}");
        }
    }

    private HashSet<ClientAppId> GetClientAppIds()
    {
        // A new single-element set is built on each call, so callers may keep or change their copy
        // without affecting others.
        return [_defaultOrchestratorClientAppId];
    }

    /// <summary>
    /// Registers each client id with collection and analytics, then registers only the default
    /// orchestrator id with transmission. No registration failure escapes this method, so scheduled
    /// runs go on even when an executor is missing.
    /// </summary>
    private async Task SubAgentsRegisterAsync(HashSet<ClientAppId> clientAppIds, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();

        foreach (var clientAppId in clientAppIds)
        {
            await SubAgentRegisterAsync(clientAppId, ct)
                .ConfigureAwait(false);
        }

        try
        {
            // IsClientAppIdRegisteredWithTransmission throws ExecutorNotInitializedException when
            // no transmission executor exists. The surrounding catch turns that into a logged
            // error.
            if (!IsClientAppIdRegisteredWithTransmission(_defaultOrchestratorClientAppId))
            {
                await TransmissionRegisterAsync(_defaultOrchestratorClientAppId, ct).ConfigureAwait(false);
            }
        }
        catch (Exception ex)
        {
            _log?.Error($"{nameof(SubAgentsRegisterAsync)}: {ex.Message}");
        }
    }

    /// <summary>
    /// Collection and analytics registration sit in separate try blocks, so an executor that is
    /// missing or failing on one side does not stop registration on the other.
    /// </summary>
    private async Task SubAgentRegisterAsync(ClientAppId appId, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();

        try
        {
            // The registration check comes first, so repeated scheduled runs do not register an
            // already-registered client again.
            if (!IsClientAppIdRegisteredWithCollection(appId))
            {
                await CollectionRegisterAsync(appId, ct)
                    .ConfigureAwait(false);
            }
        }
        catch (Exception ex)
        {
            _log?.Error($"{nameof(SubAgentsRegisterAsync)}: {nameof(CollectionRegisterAsync)}: {ex.Message}");
        }

        try
        {
            if (!IsClientAppIdRegisteredWithAnalytics(appId))
            {
                await AnalyticsRegisterAsync(appId, ct).ConfigureAwait(false);
            }
        }
        catch (Exception ex)
        {
            _log?.Error($"{nameof(SubAgentsRegisterAsync)}: {nameof(AnalyticsRegisterAsync)}: {ex.Message}");
        }
    }

    private async Task<ActionRetrievalResult> GetActionDataTypesAsync(ActionType action, ActionTime time, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();

        try
        {
            // The retriever returns a tuple of datatypes and an optional priority. The priority is
            // only logged here, while callers use the datatypes.
            var (DataTypes, Priority) = await _actionListRetriever.RetrieveAsync(action, time, ct)
                .ConfigureAwait(false);
            // Count() enumerates the returned sequence once just for the log message.
            _log?.Trace($"{nameof(GetActionDataTypesAsync)}({action},{time}): Retrieved {DataTypes.Count()} datatypes{(Priority.HasValue ? $", priority is [{Priority}]." : ".")}");
            return new ActionRetrievalResult(true, DataTypes, Priority);
        }
        catch (Exception ex)
        {
            _log?.Error(ex, $"Action is {action} and time is {time}");
        }

        // On failure, the caller gets an empty list with Success false, which every caller treats
        // as a reason to stop.
        return new ActionRetrievalResult(false, [], default(ActionPriority?));
    }

    private async Task RunCollectionAsync(HashSet<ClientAppId> clientAppIds, ActionTime actionTime, TimeSpan maxAge, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();

        // Collection runs off the Collection action list for the given time. Morning and Midday
        // both pass ActionTime.Midday and differ only in maxAge.
        var actionList = await GetActionDataTypesAsync(ActionType.Collection, actionTime, ct)
            .ConfigureAwait(false);

        if (!actionList.Success)
        {
            return;
        }

        // The caller supplies the client ids. One client's failure is logged with its application
        // name, or its ToString value when there is no name, and the next client is still tried.
        foreach (var appId in clientAppIds)
        {
            try
            {
                // Each action element is reduced to a (DatatypeId, ItemId) pair for the batch
                // collection call. The collected items it returns are discarded, because this path
                // only triggers collection.
                await CollectDatatypeAsync(appId, actionList.DataTypes.Select(x => (x.DatatypeId, x.ItemId)), maxAge, ct).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _log?.Error(ex, $"Running {actionTime} action for client {ApplicationContracts.ApplicationName(appId) ?? appId.ToString()} with maximum age {maxAge}");   // .ToString() is necessary here because it will call the ToString method on the appId object, which is not a string and doesn't bind to ApplicationName
            }
        }
    }

    // This "midnight" refers to actions at midnight and happens before started doing the Analyses and after the analyses we do the alerts
    public async Task MidnightCollectionExecutorAsync(SchedulerInvocationDetails schedulerInvocationDetails, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();

        try
        {
            HashSet<ClientAppId> clientAppIds = GetClientAppIds();

            await SubAgentsRegisterAsync(clientAppIds, ct)
                .ConfigureAwait(false);

            _log?.Trace($"{nameof(MidnightCollectionExecutorAsync)}: Calling {nameof(RunCollectionAsync)} for {ActionTime.Midnight} action time");
            // Midnight collection uses the Midnight action list with the fixed twelve-hour maximum
            // age.
            await RunCollectionAsync(clientAppIds, ActionTime.Midnight, MidnightCollectionMaximumAge, ct)
                .ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            // Errors are logged here rather than rethrown, so MidnightReportExecutorAsync always
            // goes on to analyses and alerts after this step.
            _log?.Error(ex, $"{nameof(MidnightCollectionExecutorAsync)}: failed with exception {ex.Message}");
        }
    }

    private async Task MidnightAnalysesExecutorAsync(SchedulerInvocationDetails schedulerInvocationDetails, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();

        var actionList = await GetActionDataTypesAsync(ActionType.Analytics, ActionTime.Midnight, ct)
            .ConfigureAwait(false);

        if (!actionList.Success)
        {
            return;
        }

        // A Midnight anlysis is for the previous we want from midnight to midnight. Subtract one day from the execution time
        var startTime = schedulerInvocationDetails.IntendedExecutionTimeUTC.ToLocalTime().AddDays(-1);
        // The cast takes the local offset because ToLocalTime yields a local DateTime. For
        // example, an intended time of 00:10 local on the 10th gives a start date of the 9th,
        // which is the day the analysis covers.
        var startDate = ((DateTimeOffset)startTime).ToDateOnly();

        HashSet<ClientAppId> clientAppIds = GetClientAppIds();
        foreach (var appId in clientAppIds)
        {
            try
            {
                _log?.Trace($"{nameof(MidnightAnalysesExecutorAsync)}: Running daily analysis for {appId} with startDate {startDate}");
                // Each client id runs the daily analysis for every datatype and item in the
                // Analytics/Midnight action list. A failure for one client id is logged and does
                // not affect the others.
                await RunDailyAnalysisAsync(appId, actionList.DataTypes.Select(x => (x.DatatypeId, x.ItemId)), startDate, ct).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _log?.Error($"{nameof(MidnightAnalysesExecutorAsync)}: {ex.Message}");
            }
        }
    }

    private async Task MidnightComputedAlertsExecutorAsync(SchedulerInvocationDetails schedulerInvocationDetails, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();

        // Computed alerts use their own ComputedAlert action list, so the datatypes alerted on can
        // differ from those analysed.
        var actionList = await GetActionDataTypesAsync(ActionType.ComputedAlert, ActionTime.Midnight, ct)
            .ConfigureAwait(false);

        if (!actionList.Success)
        {
            return;
        }

        // A midnight alert is from midnight to midnight. Subtract one day from the execution time
        var startTime = schedulerInvocationDetails.IntendedExecutionTimeUTC.ToLocalTime().AddDays(-1);
        // Same date rule as the daily analysis. For example, an intended time of 00:10 on the 10th
        // evaluates alerts for the 9th.
        var startDate = ((DateTimeOffset)startTime).ToDateOnly();

        HashSet<ClientAppId> clientAppIds = GetClientAppIds();
        foreach (var appId in clientAppIds)
        {
            try
            {
                _log?.Info($"{nameof(MidnightComputedAlertsExecutorAsync)}: Running daily alerts for {appId} with startDate {startDate}");
                // The alerts returned are not kept here. TransmitComputedAlertsToAstraAsync later
                // reads them back from history for upload.
                await RunDefaultDailyAlertAsync(appId, actionList.DataTypes.Select(x => (x.DatatypeId, x.ItemId)), startDate, ct).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _log?.Error($"{nameof(MidnightComputedAlertsExecutorAsync)}: {ex.Message}");
            }
        }
    }

    private async Task MidnightTransmissionExecutorAsync(SchedulerInvocationDetails schedulerInvocationDetails, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();

        // The upload is abandoned, with an error logged, when the transmission executor is missing
        // or reports itself unavailable.
        if (_transmissionExecutor is null || !await _transmissionExecutor.IsAvailableAsync())
        {
            _log?.Error($"{nameof(MidnightTransmissionExecutorAsync)}: The upload process has been stopped because the transmission executor is unavailable.");
            return;
        }

        // This trace callback is registered on each midnight transmission run. Its messages differ
        // from the Info-level callback that EnableTransmissionStatusLog registers for real-time
        // uploads.
        RegisterTransmissionStateChanged((TdlId, Transmitter, TransmissionState) =>
        {
            _log?.Trace($"Received notification for {TdlId} from {Transmitter}: {TransmissionState}");
        });

        // Collections and analyses go out before computed alerts. Each call handles its own
        // errors, so a failure in the first does not stop the second.
        await TransmitCollectionsAndAnalysesToAstraAsync(ActionTime.Midnight, schedulerInvocationDetails, ct)
            .ConfigureAwait(false);

        await TransmitComputedAlertsToAstraAsync(ActionTime.Midnight, schedulerInvocationDetails, ct)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Builds the previous day's bundle from the CollectionMetadata and AnalyticsMetadata action
    /// lists. It uploads the default client's data as one bundle and the filtered data for
    /// _antaresAppId as two further bundles, each in its own try.
    /// </summary>
    private async Task TransmitCollectionsAndAnalysesToAstraAsync(ActionTime time, SchedulerInvocationDetails schedulerInvocationDetails, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();

        // Grab data from the last 24 hours
        int resultSize = 0;
        // Defaults are empty sequences rather than null, so the later Any and Count calls stay
        // valid even when a retrieval step threw.
        IEnumerable<CollectionDatatypeWithItem> collectionResult = [];
        IEnumerable<AnalysisDatatypeWithItem> analysisResult = [];
        DatatypeId customSoftwareTelemetryEventId = DatatypeMetadataVault.GetDatatypeId("CustomSoftwareTelemetryEvent");
        // These two analysis datatypes, together with customSoftwareTelemetryEventId for
        // collection, are the only datatypes retrieved under _antaresAppId.
        HashSet<DatatypeId> antaresAnalysisDatatypes = new HashSet<DatatypeId> { DatatypeMetadataVault.GetDatatypeId("AIAcceleratorAnalysis"),
            DatatypeMetadataVault.GetDatatypeId("ApplicationAnalysis") };

        // Build client information for Antares
        ClientInformation antaresClientInformation = new ClientInformation(_antaresAppId, _antaresAppName,"1.0.0.0");
        IEnumerable<CollectionDatatypeWithItem> antaresCollectionResult = [];
        IEnumerable<AnalysisDatatypeWithItem> antaresAnalysisResult = [];

        // The window covers the 24 hours ending at the intended execution time. For example, an
        // intended time of 00:05 on the 10th gives a window from 00:05 on the 9th to 00:05 on the
        // 10th. fromTime also picks the bundle date.
        var toTime = schedulerInvocationDetails.IntendedExecutionTimeUTC.ToLocalTime(); // "TO" is the intended execution time
        var fromTime = toTime.AddDays(-1); // "FROM" is one day before the "TO" time

        // Collection metadata is processed before analytics metadata. Alert metadata is left to
        // TransmitComputedAlertsToAstraAsync.
        var actionTypes = new List<ActionType> { ActionType.CollectionMetadata, ActionType.AnalyticsMetadata }; // No AlertMetadata & ComputedAlertMetadata

        foreach (var action in actionTypes)
        {
            var actionList = await GetActionDataTypesAsync(action, time, ct).ConfigureAwait(false);
            if (!actionList.Success)
            {
                // If either action list fails to load, the whole method returns early. Nothing is
                // uploaded and no non-transmission record is written, even for data already
                // gathered in an earlier pass.
                return;
            }
            try
            {
                if (action == ActionType.CollectionMetadata)
                {
                    // DTM default collections
                    var collectionResultFromDefaultCollection = await RetrieveHistoricalCollectionDataAsync(_defaultOrchestratorClientAppId, actionList.DataTypes.Select(x => (x.DatatypeId, x.ItemId)), fromTime, toTime, ct).ConfigureAwait(false);
                    // Keeps only the latest run per datatype. Items are grouped by type, the
                    // newest item's CollectionId is taken, and only items with that id are kept.
                    // For example, if type A has items from a 01:00 run and a 13:00 run, only the
                    // 13:00 run's items are sent.
                    foreach (var collectionDatatype in collectionResultFromDefaultCollection.GroupBy(x => x.Type))
                    {
                        var resultLatest = collectionDatatype.OrderByDescending(x => x.DatatypeItem.Timestamp);
                        var collectionId = resultLatest.First().DatatypeItem.CollectionId;

                        // When more than 1 run happnens on the same day, the transmission only needs to transmit the latest one
                        collectionResult = collectionResult.Concat(resultLatest.Where(x => x.DatatypeItem.CollectionId == collectionId));
                    }
                    // Count() runs the lazily built Concat query. resultSize covers only
                    // default-client data, so _antaresAppId data never decides whether a failure
                    // record is written.
                    resultSize += collectionResult?.Count() ?? 0;

                    // Antares default collections
                    var antaresCollectionResultFromDefaultCollection = await RetrieveHistoricalCollectionDataAsync(_antaresAppId, actionList.DataTypes.Where(x => x.DatatypeId == customSoftwareTelemetryEventId).Select(x => (x.DatatypeId, x.ItemId)), fromTime, toTime, ct).ConfigureAwait(false);
                    // Historical data for _antaresAppId is limited to the custom software
                    // telemetry datatype from the same action list. It is not deduplicated by run
                    // and not added to resultSize.
                    antaresCollectionResult = antaresCollectionResultFromDefaultCollection;
                    // The continue skips the analytics branch, since each loop pass handles
                    // exactly one action type.
                    continue;
                }

                if (action == ActionType.AnalyticsMetadata)
                {
                    // DTM defatul analyses
                    var analysisResultFromDefaultCollection = await RetrieveHistoricalAnalysisDataAsync(_defaultOrchestratorClientAppId, actionList.DataTypes.Select(x => (x.DatatypeId, x.ItemId)), fromTime, toTime, ct).ConfigureAwait(false);
                    analysisResult = analysisResultFromDefaultCollection;
                    // Unlike collections, analysis results are sent as returned, with no
                    // latest-run filtering.
                    resultSize += analysisResult?.Count() ?? 0;

                    // antares - ai/app analyses
                    var antaresAnalysisResultFromDefaultCollection = await RetrieveHistoricalAnalysisDataAsync(_antaresAppId, actionList.DataTypes.Where(x => antaresAnalysisDatatypes.Contains(x.DatatypeId)).Select(x => (x.DatatypeId, x.ItemId)), fromTime, toTime, ct).ConfigureAwait(false);
                    // Limited to the two analysis datatypes named in antaresAnalysisDatatypes that
                    // also appear in this action list.
                    antaresAnalysisResult = antaresAnalysisResultFromDefaultCollection;
                }
            }
            catch (Exception ex)
            {
                // A failure while retrieving one action type is logged. That type's results stay
                // at their previous values (empty for this run) and the loop goes on to the next
                // action.
                _log?.Error($"{nameof(TransmitCollectionsAndAnalysesToAstraAsync)}[{action}]({fromTime}, {toTime}): Occurring exception: {ex.Message}");
            }
        }

        try
        {
            if (resultSize > 0)
            {
                // Default collections and analyses go out together in one bundle dated to the
                // window's start, under the standard bundle schema.
                await UploadDataToAstraAsync(collectionResult, analysisResult, DateOnly.FromDateTime(fromTime), (int)TransmissionExecutor.SchemaId.DTMStandardBundleId, ct)
                    .ConfigureAwait(false);
            }
            else
            {
                // When the default client has nothing to send, a record with reason
                // NoDataAvailable is written under the bundle id for fromTime.
                await RecordFailedBundleTransmissionAsync(fromTime, BundleType.CollectionAnalysis, NonTransmissionReasonKind.NoDataAvailable, ct)
                    .ConfigureAwait(false);
            }

            _log?.Trace($"{nameof(TransmitCollectionsAndAnalysesToAstraAsync)}" +
                $" Retrieved for time ({schedulerInvocationDetails.IntendedExecutionTimeUTC}): " +
                $"{(resultSize <= 0 ?
                    $"No collections and analyses data to upload at {TransmissionExecutor.SchemaId.DTMStandardBundleId} landing zone" :
                    $"Found {collectionResult.Count()} collections {analysisResult.Count()} analyses in range ({fromTime}, {toTime}), " +
                        $"Sent total ({resultSize}) data to the transmitter at {TransmissionExecutor.SchemaId.DTMStandardBundleId} landing zone.")}");
        }
        catch (NoTelemetryConsentException ex)
        {
            // The consent exception is handled separately so the bundle gets a NoTelemetryConsent
            // record. The comment below explains why other exceptions are only logged.
            _log?.Error($"Failed to upload the data because there was no consent: {ex.Message}");

            // Only record the consent status here (it will be accompanied by the above message); all other exceptions should be recorded in UploadDataToAstraAsync
            await RecordFailedBundleTransmissionAsync(fromTime, BundleType.CollectionAnalysis, NonTransmissionReasonKind.NoTelemetryConsent, ct)
                .ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            _log?.Error($"{nameof(TransmitCollectionsAndAnalysesToAstraAsync)}" +
                $" Retrieved for time ({schedulerInvocationDetails.IntendedExecutionTimeUTC}) then filtered for ({fromTime},{toTime}): " +
                $"An exception occurred while executing {nameof(UploadDataToAstraAsync)}: {ex.Message}");
        }

        //antares
        try
        {
            // The _antaresAppId collection data is uploaded on its own, with its own client
            // information, a fixed schema id and Normal priority. An empty result writes no
            // non-transmission record.
            if (antaresCollectionResult.Any())
            {
                await UploadDataToAstraAsync(antaresClientInformation, antaresCollectionResult, [], DateOnly.FromDateTime(fromTime),2200, Torritix.TechHub.Common.Priority.Normal, ct)
                    .ConfigureAwait(false);
            }
            _log?.Trace($"{nameof(TransmitCollectionsAndAnalysesToAstraAsync)}" +
                $" Retrieved for time ({schedulerInvocationDetails.IntendedExecutionTimeUTC}): " +
                $"{(!antaresCollectionResult.Any() ?
                    $"No antares collection analyses data to upload at {2200} landing zone" :
                    $"Found {antaresCollectionResult.Count()} antares collection analyses in range ({fromTime}, {toTime}), " +
                        $"Sent total ({antaresCollectionResult?.Count()}) data to the transmitter at {2200} landing zone.")}");
        }
        catch (Exception ex)
        {
            _log?.Error($"{nameof(TransmitCollectionsAndAnalysesToAstraAsync)}" +
                $" Retrieved for time ({schedulerInvocationDetails.IntendedExecutionTimeUTC}) then filtered for ({fromTime},{toTime}): " +
                $"An exception occurred while executing {nameof(UploadDataToAstraAsync)}: {ex.Message}");
        }

        try
        {
            if (antaresAnalysisResult.Any())
            {
                // The _antaresAppId analyses make a third bundle, with an empty collection list
                // and a different fixed schema id. Its failures are logged here and do not affect
                // the earlier uploads.
                await UploadDataToAstraAsync(antaresClientInformation, [], antaresAnalysisResult, DateOnly.FromDateTime(fromTime),1013, Torritix.TechHub.Common.Priority.Normal, ct)
                   .ConfigureAwait(false);
            }
            _log?.Trace($"{nameof(TransmitCollectionsAndAnalysesToAstraAsync)}" +
                $" Retrieved for time ({schedulerInvocationDetails.IntendedExecutionTimeUTC}): " +
                $"{(!antaresAnalysisResult.Any() ?
                    $"No custom analyses data to upload at {1013} landing zone" :
                    $"Found {antaresAnalysisResult.Count()} custom analyses in range ({fromTime}, {toTime}), " +
                        $"Sent total ({antaresAnalysisResult.Count()}) data to the transmitter at {1013} landing zone.")}");
        }
        catch (Exception ex)
        {
            _log?.Error($"{nameof(TransmitCollectionsAndAnalysesToAstraAsync)}" +
                $" Retrieved for time ({schedulerInvocationDetails.IntendedExecutionTimeUTC}) then filtered for ({fromTime},{toTime}): " +
                $"An exception occurred while executing {nameof(UploadDataToAstraAsync)}: {ex.Message}");
        }
    }

    private async Task TransmitComputedAlertsToAstraAsync(ActionTime time, SchedulerInvocationDetails schedulerInvocationDetails, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();

        // A failed retrieval of the ComputedAlertMetadata list returns without any failure record,
        // like the early return in the collections method.
        var actionList = await GetActionDataTypesAsync(ActionType.ComputedAlertMetadata, time, ct)
            .ConfigureAwait(false);

        if (!actionList.Success)
        {
            return;
        }

        var toTime = schedulerInvocationDetails.IntendedExecutionTimeUTC.ToLocalTime();
        // The alert window has the same 24-hour span as the collection bundle, so both bundles
        // carry the same target date.
        var fromTime = toTime.AddDays(-1);

        try
        {
            // Grab data from the last 24 hours
            var resultSize = 0;

            // Reads back the computed alerts stored for the default client within the window.
            // These are the alerts MidnightComputedAlertsExecutorAsync produced earlier in the
            // midnight run.
            var result = await RetrieveHistoricalAlertDataAsync(_defaultOrchestratorClientAppId, actionList.DataTypes.Select(x => (x.DatatypeId, x.ItemId)), fromTime, toTime, ct).ConfigureAwait(false);

            // A null result is counted as zero, which leads to the NoDataAvailable branch below.
            resultSize = result?.Count() ?? 0;

            if (resultSize > 0)
            {
                // Alerts use the alert upload overload, which applies the alerts schema and High
                // priority.
                await UploadDataToAstraAsync(result, BundleType.Alert, DateOnly.FromDateTime(fromTime), ct)
                    .ConfigureAwait(false);
            }
            else
            {
                await RecordFailedBundleTransmissionAsync(fromTime, BundleType.Alert, NonTransmissionReasonKind.NoDataAvailable, ct)
                    .ConfigureAwait(false);
            }

            _log?.Info($"{nameof(TransmitComputedAlertsToAstraAsync)}({fromTime}, {toTime}): " +
                $"{(resultSize > 0 ? $"Sent {resultSize} data to the transmitter" : "No data upload")}");
        }
        catch (NoTelemetryConsentException ex)
        {
            _log?.Error($"Failed to upload the data because there was no consent: {ex.Message}");

            // Only record the consent status here (it will be accompanied by the above message); all other exceptions should be recorded in UploadDataToAstraAsync
            await RecordFailedBundleTransmissionAsync(fromTime, BundleType.Alert, NonTransmissionReasonKind.NoTelemetryConsent, ct)
                .ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            _log?.Error($"{nameof(TransmitComputedAlertsToAstraAsync)}({fromTime}, {toTime}): Occurring exception: {ex.Message}");
        }
    }

    private async Task RecordFailedBundleTransmissionAsync(DateTime targetTime, BundleType bundleType, NonTransmissionReasonKind nonTransmissionReasonKind, CancellationToken ct)
    {
        // The bundle id comes from the generator for the target time, so the record lines up with
        // the bundle an upload for that day would have used. The generator must already exist,
        // which needs all three handlers to have been injected.
        var bundleId  = await _bundleIdGenerator.RetrieveBundleIdAsync(targetTime, ct).ConfigureAwait(false);
        // Each record gets a new GUID as its transmission id. The schema is chosen by bundle type:
        // CollectionAnalysis records the standard bundle schema, and any other type records the
        // alerts schema.
        var record = new BundleTransmissionRecord(
            new TransmissionId(Guid.NewGuid().ToString()),
            bundleId,
            bundleType,
            DateOnly.FromDateTime(targetTime).ToDateTimeOffsetUtc(),
            (int)(bundleType==BundleType.CollectionAnalysis ? TransmissionExecutor.SchemaId.DTMStandardBundleId : TransmissionExecutor.SchemaId.AlertsId),
            nonTransmissionReasonKind);

        _log?.Info($"Creating bundle record to save non transmission reason scenario. BundleId: {bundleId}, NonTransmissionReason: {nonTransmissionReasonKind}");
        await CreateBundleTransmissionRecordAsync(record, ct)
            .ConfigureAwait(false);
    }

    private async Task UploadDataToAstraAsync(IEnumerable<CollectionDatatypeWithItem> collectionData,
                                                IEnumerable<AnalysisDatatypeWithItem> analysisData,
                                                DateOnly targetDate,
                                                int? schemaId,
                                                CancellationToken cancellationToken = default)
    {
        // Convenience overload that fills in the default orchestrator client information and
        // Normal priority.
        await UploadDataToAstraAsync(new ClientInformation(_defaultOrchestratorClientAppId, _productName, _productVersion),
                                                collectionData,
                                                analysisData,
                                                targetDate,
                                                schemaId,
                                                Torritix.TechHub.Common.Priority.Normal,
                                                cancellationToken)
                                                .ConfigureAwait(false);
    }
    private async Task UploadDataToAstraAsync(ClientInformation clientInformation, IEnumerable<CollectionDatatypeWithItem> collectionData,
                                                IEnumerable<AnalysisDatatypeWithItem> analysisData,
                                                DateOnly targetDate,
                                                int? schemaId,
                                                Torritix.TechHub.Common.Priority priority,
                                                CancellationToken cancellationToken = default)
    {
        cancellationToken.ThrowIfCancellationRequested();

        // Null is handled like empty here. The upload goes ahead if either sequence has at least
        // one item, so an analysis-only or collection-only bundle is allowed.
        if (!(collectionData?.Any() == true) && !(analysisData?.Any() == true))
        {
            return;
        }

        // A null schemaId falls back to the standard bundle schema. No transmission options are
        // set.
        var tdlId = await TransmitCollectionAndAnalysisDatatypeItems(
            clientInformation,
            TransmissionExecutor.InitTDUConfiguration(schemaId ?? (int)TransmissionExecutor.SchemaId.DTMStandardBundleId, priority, Torritix.DTM.Common.TransmissionOptions.None),
            collectionData,
            analysisData,
            targetDate,
            cancellationToken)
                .ConfigureAwait(false);

        _log?.Info($"{nameof(UploadDataToAstraAsync)}[{nameof(CollectionDatatypeWithItem)} + {nameof(AnalysisDatatypeWithItem)}]" +
                        $": transmissionId = [{tdlId}]");
    }
    private async Task UploadDataToAstraAsync(IEnumerable<AlertDatatypeWithItem> data, BundleType bundleType, DateOnly targetDate, CancellationToken cancellationToken)
    {
        // A null or empty alert sequence returns before any token or configuration work.
        if (!(data?.Any() == true))
        {
            return;
        }

        // A caller passing CancellationToken.None still gets cancellation from the executor-wide
        // token source.
        var ct = cancellationToken == CancellationToken.None ? _tokenSource.Token : cancellationToken;
        // Alert bundles always use the alerts schema and High priority, whatever bundle type is
        // passed.
        var tdlId = await TransmitAlertDatatypeItems(
            new ClientInformation(_defaultOrchestratorClientAppId, _productName, _productVersion),
            TransmissionExecutor.InitTDUConfiguration(TransmissionExecutor.SchemaId.AlertsId, Torritix.TechHub.Common.Priority.High, Torritix.DTM.Common.TransmissionOptions.None),
            data,
            bundleType,
            targetDate,
            ct)
            .ConfigureAwait(false);

        _log?.Info($"{nameof(UploadDataToAstraAsync)}[{nameof(AlertDatatypeWithItem)}]: transmissionId = [{tdlId}]");
    }

    #region TransmissionExecutor

    public Task<Torritix.TechHub.Sdk.Common.Identifiers.TransmissionId> TransmitCollectionAndAnalysisDatatypeItems(ClientInformation clientInfo, TransmissionConfiguration configuration, IEnumerable<CollectionDatatypeWithItem> collectionData, IEnumerable<AnalysisDatatypeWithItem> analysisData, DateOnly targetDate, CancellationToken ct)
    {
        // Every pass-through in these regions follows one pattern. If the executor is null, the
        // null-conditional call yields null, and that null becomes
        // ExecutorNotInitializedException. Otherwise the executor's task is returned without
        // awaiting, so its exceptions surface to whoever awaits it.
        var result = _transmissionExecutor?.TransmitCollectionAndAnalysisDatatypeItems(clientInfo, configuration, collectionData, analysisData, targetDate, ct);
        if (result == null)
        {
            throw new ExecutorNotInitializedException($"{nameof(TransmitCollectionAndAnalysisDatatypeItems)}: {nameof(TransmissionExecutor)} is not initialized");
        }

        return result;
    }

    public Task<Torritix.TechHub.Sdk.Common.Identifiers.TransmissionId> TransmitAlertDatatypeItems(ClientInformation clientInfo, TransmissionConfiguration configuration, IEnumerable<AlertDatatypeWithItem> data, BundleType bundleType, DateOnly targetDate, CancellationToken ct)
    {
        // Alert transmission is delegated the same way. The bundle type passes straight through to
        // the transmission executor.
        var result = _transmissionExecutor?.TransmitAlertDatatypeItems(clientInfo, configuration, data, bundleType, targetDate, ct);
        if (result == null)
        {
            throw new ExecutorNotInitializedException($"{nameof(TransmitAlertDatatypeItems)}: {nameof(TransmissionExecutor)} is not initialized");
        }

        return result;
    }

    public Task CreateBundleTransmissionRecordAsync(BundleTransmissionRecord bundleTransmissionRecord, CancellationToken ct)
    {
        // Used by RecordFailedBundleTransmissionAsync to store non-transmission records. It throws
        // if the transmission executor was cleared, which leaves that record unwritten.
        var result = _transmissionExecutor?.CreateBundleTransmissionRecordAsync(bundleTransmissionRecord, ct);
        if (result == null)
        {
            throw new ExecutorNotInitializedException($"{nameof(CreateBundleTransmissionRecordAsync)}: {nameof(TransmissionExecutor)} is not initialized");
        }

        return result;
    }
    /// <summary>
    /// Registers the specified <paramref name="clientAppId"/> as a client of this executor.
    /// </summary>
    /// <param name="clientAppId"></param>
    /// <returns>true if registration succeeds; false if the client was already registered.</returns>
    public Task<bool> TransmissionRegisterAsync(ClientAppId clientAppId, CancellationToken ct)
    {
        // Called by SubAgentsRegisterAsync only for the default orchestrator id, after
        // IsClientAppIdRegisteredWithTransmission reported it as not registered.
        var result = _transmissionExecutor?.RegisterAsync(clientAppId, ct);
        if (result == null)
        {
            throw new ExecutorNotInitializedException($"{nameof(TransmissionRegisterAsync)}: {nameof(TransmissionExecutor)} is not initialized");
        }

        return result;
    }

    /// <summary>
    /// Unregisters a cliend from this executor.
    /// </summary>
    /// <param name="ct"></param>
    /// <returns>true if the un-registration is successful and previously registered with ClientAppId; false otherwise.</returns>
    public Task<bool> TransmissionUnregisterAsync(CancellationToken ct)
    {
        // Takes no client id, so which registration it removes is left entirely to the
        // transmission executor.
        var result = _transmissionExecutor?.UnregisterAsync(ct);
        if (result == null)
        {
            throw new ExecutorNotInitializedException($"{nameof(TransmissionUnregisterAsync)}: {nameof(TransmissionExecutor)} is not initialized");
        }

        return result;
    }

    public void RegisterTransmissionStateChanged(TransmissionNotificationCallback func)
    {
        if (_transmissionExecutor == null)
        {
            // Throws instead of returning silently, which is why EnableTransmissionStatusLog
            // checks for a null executor before calling this.
            throw new ExecutorNotInitializedException($"{nameof(RegisterTransmissionStateChanged)}: {nameof(TransmissionExecutor)} is not initialized");
        }

        _transmissionExecutor.RegisterTransmissionStateChanged(func);
    }
    public void UnregisterTransmissionStateChanged(TransmissionNotificationCallback func)
    {
        if (_transmissionExecutor == null)
        {
            throw new ExecutorNotInitializedException($"{nameof(UnregisterTransmissionStateChanged)}: {nameof(TransmissionExecutor)} is not initialized");
        }

        // The callback passed here should be the same delegate instance that was registered. The
        // lambdas registered inside this class are not stored anywhere, so this class cannot
        // remove them.
        _transmissionExecutor.UnregisterTransmissionStateChanged(func);
    }
    /// <summary>
    /// Determines if a given ClientAppId is registered with the TransmissionExecutor.
    /// </summary>
    /// <param name="clientAppId"></param>
    /// <returns>True if the ClientAppId is registered with the TransmissionExecutor; false otherwise.</returns>
    public bool IsClientAppIdRegisteredWithTransmission(ClientAppId clientAppId)
    {
        // The throw expression keeps the not-initialized failure consistent with the
        // task-returning wrappers, even though this check returns a plain bool.
        return (_transmissionExecutor ?? throw new ExecutorNotInitializedException($"{nameof(IsClientAppIdRegisteredWithTransmission)}: {nameof(TransmissionExecutor)} is not initialized"))
            .IsRegistered(clientAppId);
    }
    #endregion

    #region AnalyticsExecutor

    public Task<IEnumerable<AlertDatatypeWithItem>> RunCustomAlertAsync(ClientAppId clientAppId,
                                                                        IEnumerable<(DatatypeId DatatypeId, ItemId ItemId)> datatypeIdWithItemId,
                                                                        DateTimeOffset fromTime,
                                                                        DateTimeOffset toTime,
                                                                        IAlertParameters parameter,
                                                                        CancellationToken ct)
    {
        // Custom alerts take an explicit time range and parameters. The scheduled midnight path
        // uses RunDefaultDailyAlertAsync instead.
        var result = _analyticsExecutor?.RunCustomAlertAsync(clientAppId,
                                                            datatypeIdWithItemId,
                                                            fromTime,
                                                            toTime,
                                                            parameter,
                                                            ct);
        if (result == null)
        {
            throw new ExecutorNotInitializedException($"{nameof(RunCustomAlertAsync)}: {nameof(AnalyticsExecutor)} is not initialized");
        }

        return result;
    }

    public Task<IEnumerable<AlertDatatypeWithItem>> RunDefaultDailyAlertAsync(ClientAppId clientAppId,
                                                                    IEnumerable<(DatatypeId DatatypeId, ItemId ItemId)> datatypeIdWithItemId,
                                                                    DateOnly date,
                                                                    CancellationToken ct)
    {
        // The midnight computed-alerts step calls this with the previous day's date.
        var result = _analyticsExecutor?.RunDefaultDailyAlertAsync(clientAppId,
                                                                    datatypeIdWithItemId,
                                                                    date,
                                                                    ct);
        if (result == null)
        {
            throw new ExecutorNotInitializedException($"{nameof(RunDefaultDailyAlertAsync)}: {nameof(AnalyticsExecutor)} is not initialized");
        }

        return result;
    }

    public Task<IEnumerable<AlertDatatypeWithItem>> RetrieveHistoricalAlertDataAsync(ClientAppId clientAppId,
                                                                        IEnumerable<(DatatypeId DatatypeId, ItemId ItemId)> datatypeIdWithItemId,
                                                                        DateTimeOffset fromTime,
                                                                        DateTimeOffset toTime,
                                                                        CancellationToken ct)
    {
        // The midnight alert upload reads stored alerts through this method for its 24-hour
        // window.
        var result = _analyticsExecutor?.RetrieveHistoricalAlertDataAsync(clientAppId,
                                                                            datatypeIdWithItemId,
                                                                            fromTime,
                                                                            toTime,
                                                                            ct);
        if (result == null)
        {
            throw new ExecutorNotInitializedException($"{nameof(RetrieveHistoricalAlertDataAsync)}: {nameof(AnalyticsExecutor)} is not initialized");
        }

        return result;
    }

    public Task SubscribeForDefaultAlertsAsync(ClientAppId clientAppId,
                                            DatatypeId datatypeId,
                                            ItemId itemId,
                                            IObserver<Torritix.TechHub.Common.PluginInterfaces.Analytics.IAlertDatatypeItem> observer,
                                            CancellationToken ct)
    {
        // SetupRealtimeAlertTransmissionsAsync calls this with the shared observer for the
        // datatype's type. An ExecutorAlreadySubscribeAlertException from it triggers an
        // unsubscribe and one retry.
        var result = _analyticsExecutor?.SubscribeForDefaultAlertsAsync(clientAppId,
                                                                        datatypeId,
                                                                        itemId,
                                                                        observer,
                                                                        ct);
        if (result == null)
        {
            throw new ExecutorNotInitializedException($"{nameof(SubscribeForDefaultAlertsAsync)}: {nameof(AnalyticsExecutor)} is not initialized");
        }

        return result;
    }

    /// <summary>
    /// Unsubscribes the specified client from analytics alerts for the specified DatatypeId and ItemId.
    /// </summary>
    /// <param name="clientAppId"></param>
    /// <param name="datatypeId"></param>
    /// <param name="itemId"></param>
    /// <param name="ct"></param>
    /// <returns></returns>
    public Task UnsubscribeFromAlertsAsync(ClientAppId clientAppId,
                                            DatatypeId datatypeId,
                                            ItemId itemId,
                                            CancellationToken ct)
    {
        // The real-time teardown calls this with ItemId.All. The subscribe-retry path calls it
        // with the specific item id.
        var result = _analyticsExecutor?.UnsubscribeFromAlertsAsync(clientAppId,
                                                                    datatypeId,
                                                                    itemId,
                                                                    ct);
        if (result == null)
        {
            throw new ExecutorNotInitializedException($"{nameof(UnsubscribeFromAlertsAsync)}: {nameof(AnalyticsExecutor)} is not initialized");
        }

        return result;
    }

    #region IAnalyticsExecutor
    public Task<IEnumerable<AnalysisDatatypeWithItem>> RunDailyAnalysisAsync(ClientAppId clientAppId,
                                                                IEnumerable<(DatatypeId DatatypeId, ItemId ItemId)> dataWithItemId,
                                                                DateOnly date,
                                                                CancellationToken ct)
    {
        // Called once per client id by the midnight analysis step.
        var result = _analyticsExecutor?.RunDailyAnalysisAsync(clientAppId, dataWithItemId, date, ct);
        if (result == null)
        {
            throw new ExecutorNotInitializedException($"{nameof(RunDailyAnalysisAsync)}: {nameof(AnalyticsExecutor)} is not initialized");
        }

        return result;
    }

    public Task<IEnumerable<AnalysisDatatypeWithItem>> RetrieveHistoricalAnalysisDataAsync(ClientAppId clientAppId,
                                                                IEnumerable<(DatatypeId DatatypeId, ItemId ItemId)> dataWithItemId,
                                                                DateTimeOffset fromTime,
                                                                DateTimeOffset toTime,
                                                                CancellationToken ct)
    {
        // Supplies both the default-client and the _antaresAppId analysis results for the midnight
        // bundle upload.
        var result = _analyticsExecutor?.RetrieveHistoricalAnalysisDataAsync(clientAppId,
                                                                        dataWithItemId,
                                                                        fromTime,
                                                                        toTime,
                                                                        ct);
        if (result == null)
        {
            throw new ExecutorNotInitializedException($"{nameof(RetrieveHistoricalAnalysisDataAsync)}: {nameof(AnalyticsExecutor)} is not initialized");
        }

        return result;
    }

    /// <summary>
    /// Registers the specified <paramref name="clientAppId"/> as a client of this executor.
    /// </summary>
    /// <param name="clientAppId"></param>
    /// <returns>true if registration succeeds; false if the client was already registered.</returns>
    public Task<bool> AnalyticsRegisterAsync(ClientAppId clientAppId, CancellationToken ct)
    {
        // SubAgentRegisterAsync calls this only after IsClientAppIdRegisteredWithAnalytics
        // returned false.
        var result = _analyticsExecutor?.RegisterAsync(clientAppId, ct);
        if (result == null)
        {
            throw new ExecutorNotInitializedException($"{nameof(AnalyticsRegisterAsync)}: {nameof(AnalyticsExecutor)} is not initialized");
        }

        return result;
    }

    /// <summary>
    /// Unregisters a client from the underlying analytics component.
    /// </summary>
    /// <param name="clientAppId"></param>
    /// <returns>true if the client was registered and has been unregistered successfully, false otherwise.</returns>

    public Task<bool> AnalyticsUnregisterAsync(ClientAppId clientAppId, CancellationToken ct)
    {
        // Nothing in the scheduled paths calls this. It is exposed for callers that manage client
        // registrations themselves.
        var result = _analyticsExecutor?.UnregisterAsync(clientAppId, ct);
        if (result == null)
        {
            throw new ExecutorNotInitializedException($"{nameof(AnalyticsUnregisterAsync)}: {nameof(AnalyticsExecutor)} is not initialized");
        }

        return result;
    }
    /// <summary>
    /// Determines if a given ClientAppId is registered with the AnalyticsExecutor.
    /// </summary>
    /// <param name="clientAppId"></param>
    /// <returns>True if the ClientAppId is registered with the AnalyticsExecutor; false otherwise.</returns>
    public bool IsClientAppIdRegisteredWithAnalytics(ClientAppId clientAppId)
    {
        // Throws ExecutorNotInitializedException when analytics is missing. SubAgentRegisterAsync
        // catches it and logs it.
        return (_analyticsExecutor ?? throw new ExecutorNotInitializedException($"{nameof(IsClientAppIdRegisteredWithAnalytics)}: {nameof(AnalyticsExecutor)} is not initialized"))
            .IsRegistered(clientAppId);
    }
    #endregion
    #endregion

    #region CollectionExecutor

    public Task<IAsyncEnumerable<ICollectionDatatypeItem>> CollectDatatypeAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId, TimeSpan maximumAge, CancellationToken ct)
    {
        // Single-datatype overload. It returns a task producing an async stream of collected items
        // rather than a materialised list.
        var result = _collectionExecutor?.CollectDatatypeAsync(clientAppId, datatypeId, itemId, maximumAge, ct);
        if (result == null)
        {
            throw new ExecutorNotInitializedException($"{nameof(CollectDatatypeAsync)}: {nameof(CollectDatatypeAsync)} is not initialized");
        }

        return result;
    }

    public Task<IEnumerable<CollectionDatatypeWithItem>> CollectDatatypeAsync(ClientAppId clientAppId, IEnumerable<(DatatypeId DatatypeId, ItemId ItemId)> datatypeIdWithItemId, TimeSpan maximumAge, CancellationToken ct)
    {
        // Batch overload used by RunCollectionAsync. maximumAge is the cached-data age chosen by
        // the scheduled entry point, from zero at startup up to twelve hours at midnight.
        var result = _collectionExecutor?.CollectDatatypeAsync(clientAppId, datatypeIdWithItemId, maximumAge, ct);
        if (result == null)
        {
            throw new ExecutorNotInitializedException($"{nameof(CollectDatatypeAsync)}: {nameof(CollectDatatypeAsync)} is not initialized");
        }

        return result;
    }

    public Task<IEnumerable<CollectionDatatypeWithItem>> RetrieveHistoricalCollectionDataAsync(ClientAppId clientAppId, IEnumerable<(DatatypeId DatatypeId, ItemId ItemId)> datatypeIdWithItemId, DateTimeOffset from, DateTimeOffset to, CancellationToken ct)
    {
        // Reads stored collection data for the window. The midnight upload uses this for both the
        // default client and _antaresAppId.
        var result = _collectionExecutor?.RetrieveHistoricalCollectionDataAsync(clientAppId, datatypeIdWithItemId, from, to, ct);

        if (result == null)
        {
            throw new ExecutorNotInitializedException($"{ nameof(RetrieveHistoricalCollectionDataAsync)}: {nameof(RetrieveHistoricalCollectionDataAsync)} is not initialized");
        }

        return result;
    }

    public Task<IMarshalableDisposable> SubscribeToDatatypeAsync(ClientAppId clientAppId, DatatypeId datatypeId, ItemId itemId, IObserver<DatatypeStreamingArg> observer, CancellationToken ct)
    {
        // Returns a disposable subscription handle for a single datatype and item. The caller owns
        // it and is responsible for disposing it.
        var result = _collectionExecutor?.SubscribeToDatatypeAsync(clientAppId, datatypeId, itemId, observer, ct);
        if (result == null)
        {
            throw new ExecutorNotInitializedException($"{nameof(SubscribeToDatatypeAsync)}: {nameof(SubscribeToDatatypeAsync)} is not initialized");
        }

        return result;
    }

    /// <summary>
    /// Opens a streaming session on TDL for a set of Datatypes
    /// </summary>
    /// <param name="clientAppId"></param>
    /// <param name="typeIdAndItemId"></param>
    /// <param name="observer"></param>
    /// <param name="ct"></param>
    /// <returns></returns>
    public Task<IMarshalableDisposable> SubscribeToDatatypeAsync(ClientAppId clientAppId, IEnumerable<(DatatypeId DatatypeId, ItemId ItemId)> typeIdAndItemId, IObserver<DatatypeStreamingArg> observer, CancellationToken ct)
    {
        // Multi-datatype form of the streaming subscription. All listed pairs share the one
        // observer and the one returned handle.
        var result = _collectionExecutor?.SubscribeToDatatypeAsync(clientAppId, typeIdAndItemId, observer, ct);
        if(result == null)
        {
            throw new ExecutorNotInitializedException($"{nameof(SubscribeToDatatypeAsync)}: {nameof(SubscribeToDatatypeAsync)} is not initialized");
        }

        return result;
    }

    /// <summary>
    /// Registers a client with the underlying instrumentation component.
    /// </summary>
    /// <param name="clientAppId"></param>
    /// <returns></returns>
    public Task<bool> CollectionRegisterAsync(ClientAppId clientAppId, CancellationToken ct)
    {
        // SubAgentRegisterAsync calls this only when IsClientAppIdRegisteredWithCollection reports
        // the client id as not registered.
        var result = _collectionExecutor?.RegisterAsync(clientAppId, ct);
        if (result == null)
        {
            throw new ExecutorNotInitializedException($"{nameof(CollectionRegisterAsync)}: {nameof(CollectionExecutor)} is not initialized");
        }

        return result;
    }

    /// <summary>
    /// Unregisters a client from the underlying instrumentation component.
    /// </summary>
    /// <param name="clientAppId"></param>
    /// <returns>true if the client was registered and has been unregistered successfully, false otherwise.</returns>
    public Task<bool> CollectionUnregisterAsync(ClientAppId clientAppId, CancellationToken ct)
    {
        // Like the other unregister wrappers, it is not called from the scheduled paths in this
        // class.
        var result = _collectionExecutor?.UnregisterAsync(clientAppId, ct);
        if (result == null)
        {
            throw new ExecutorNotInitializedException($"{nameof(CollectionUnregisterAsync)}: {nameof(CollectionExecutor)} is not initialized");
        }

        return result;
    }


    /// <summary>
    /// Determines if a given ClientAppId is registered with the CollectionExecutor.
    /// </summary>
    /// <param name="clientAppId"></param>
    /// <returns>True if the ClientAppId is registered with the CollectionExecutor; false otherwise.</returns>
    public bool IsClientAppIdRegisteredWithCollection(ClientAppId clientAppId)
    {
        // Throws while no collection executor exists. Registration at the start of each scheduled
        // run depends on this check and logs the exception rather than failing the run.
        return (_collectionExecutor ?? throw new ExecutorNotInitializedException($"{nameof(IsClientAppIdRegisteredWithCollection)}: {nameof(CollectionExecutor)} is not initialized"))
            .IsRegistered(clientAppId);
    }
    #endregion
}
