/*
 * Runs as an agent plugin that connects the transmission, analytics, instrumentation and
 * configuration request handlers to an Executor, then registers morning, midday, midnight and
 * startup scheduler jobs that call into that executor. Startup is signalled only when a handler
 * reports Complete, the executor's transmission and general availability checks pass, and the
 * scheduler reports a running condition; either the handler notifications or the scheduler
 * condition callbacks can be the one to raise it. Once the jobs are registered, an instrumentation
 * subscription to suspend/resume events starts a catch-up midnight run after a long enough sleep.
 * Public queries read bundle transmission records from the data manager and combine them with live
 * transmission status, either per bundle or grouped by local date. Dispose cancels the shared
 * token source and removes every subscription this class added.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;


using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Common.PluginConditions;
using Torritix.Client.Framework.Interfaces;
using Torritix.Client.Framework.Plugin.Scheduler;
using Torritix.Client.Framework.Plugin.Scheduler.Interfaces;
using Torritix.Client.Framework.Security;
using Torritix.DTM.ConfigurationManager.Interfaces;
using Torritix.DTM.Orchestration.Interfaces;
using Torritix.DTM.Workflow;
using Torritix.DTM.Workflow.Interfaces;
using Torritix.TechHub.Analytics;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.NonTransmissionReasons;
using Torritix.TechHub.Common.PluginInformation;
using Torritix.TechHub.Common.Utilities.Helpers;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Exceptions;
using Torritix.TechHub.Instrumentation;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;
using Torritix.TechHub.Sdk.Common.PluginInterfaces.ClientRequestHandler;
using Torritix.TechHub.Sdk.Common.PluginInterfaces.DataManager;
using Torritix.TechHub.Sdk.Common.DataManager;
using Torritix.TechHub.Sdk.Common.PluginInterfaces.Orchestrator;
using Torritix.TechHub.Sdk.Common.Utilities.Extensions;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Torritix.TechHub.Sdk.Exceptions;
using Torritix.TechHub.Transmission;
using Microsoft;
using NGA.Manager.Interfaces;
using TransmissionStatus = Torritix.TechHub.Common.PluginInterfaces.Transmission.TransmissionStatus;
using OrchestratorId = Torritix.TechHub.Common.PluginInformation.Orchestration.Orchestrator;
using IAnalyticsClientRequestHandler = Torritix.TechHub.Analytics.IClientRequestHandler;
using IInstrumentationClientRequestHandler = Torritix.TechHub.Instrumentation.IClientRequestHandler;
using ITransmissionClientRequestHandler = Torritix.TechHub.Transmission.IClientRequestHandler;

namespace Torritix.DTM.Orchestration;

// Registers the class as a host plugin that publishes IOrchestrator. Each PluginRequires entry
// names a plugin it depends on, and every entry except the scheduler's allows dynamic resolving.
[DtpPlugin("{f9e69511-0fdc-46b9-86b4-69993bcd314d}", Name, Description)]
[DtpPublisher]
[PublishedInterface(typeof(IOrchestrator))]
[PluginRequires(Id = "{e42712de-b325-4513-961f-46d454d00e43}", Version = "3.6.7.9056", AllowDynamicResolving = true)] // Client Instrumentation
[PluginRequires(Id = "{8328a7f0-21b0-41cd-85bf-7e019afd273d}", Version = "3.6.7.9056", AllowDynamicResolving = true)] // Client Analytics
[PluginRequires(Id = "{1c7af1c7-95e9-4db4-b049-7350c2f82a2a}", Version = "3.6.7.9056", AllowDynamicResolving = true)] // Client Transmission
[PluginRequires(Id = "{5B615E53-F9E3-4357-B08B-3A68CFC705B2}", Version = "3.6.7.9056", AllowDynamicResolving = true)] // Data Manager
[PluginRequires(Id = "{ee7a4e17-f8e0-4e69-b7c3-3ee7f245880a}", Version = "3.6.7.9056", AllowDynamicResolving = true)] // Configuration Manager
[PluginRequires(Id = "{689DA439-A15C-4DD5-BB45-5D3732EF6DC0}", Version = "3.6.7.9056", AllowDynamicResolving = true)] // Transmission Manager
[PluginRequires(Id = "{f92f513c-78cd-46ca-88a3-8dca12e24ae0}", Version = "3.6.7.9056", AllowDynamicResolving = true)] // DTP Workflow
[PluginRequires(Id = "{354F7252-4D27-47F0-9219-E83877FBE6DF}")] // Client Scheduler
[DependencyKnownTypes(
    typeof(IConfigurationRequestHandler),
    typeof(ISupportAssistTransmissionFlagsProvider),
    typeof(IAnalyticsClientRequestHandler),
    typeof(IInstrumentationClientRequestHandler),
    typeof(ITransmissionClientRequestHandler),
    typeof(ITelemetryAuditFlagsProvider)
)]
public class Orchestrator : IAgentPlugin, IOrchestrator, IInitializationNotificationSupport, IDisposableObservable, IDisposable
{
    private const string Name = "Orchestrator Plugin";
    private const string LogId = "Orchestrator";
    // Used to derive the ClientAppId below and again when querying transmission status.
    private const string DTMOrchestrator = "DTMOrchestrator";
    private const string Description = "DTM Orchestrator";
    private readonly IAgent _agent;
    private readonly IDtpLog? _log;
    private readonly DebugEx DebugEx;
    private readonly InitializationNotificationSupport _notificationSupport;
    // One token for the plugin's lifetime. It flows into initialization, the scheduler condition
    // checks and the handler semaphore waits, and Dispose cancels it.
    private readonly CancellationTokenSource _tokenSource = new CancellationTokenSource();
    // Set on every state notification from _notificationSupport, whatever the state.
    // ScheduleJobsAsync blocks on it before it registers any job.
    private ManualResetEventSlim _initializationEvent = new ManualResetEventSlim(false);
    private readonly Executor _executor;
    private readonly IDelayedTaskFactory _delayedTaskFactory;
    // Identity used for instrumentation registration, the suspend/resume subscription and
    // emergency retrieval.
    private readonly ClientAppId _defaultOrchestratorClientAppId = ApplicationContracts.ApplicationGuid(DTMOrchestrator);
    // The four handler fields start null and are each assigned at most once, by
    // InjectCRHDependency.
    private IAnalyticsClientRequestHandler? _analyticsCRH;
    private IInstrumentationClientRequestHandler? _instrumentationCRH;
    private ITransmissionClientRequestHandler? _transmissionCRH;
    private IConfigurationRequestHandler? _configurationCRH;
    private IScheduler? _scheduler;
    private ISupportAssistTransmissionFlagsProvider? _flagsProvider;
    private ITelemetryAuditFlagsProvider? _telemetryAuditFlagsProvider;
    private IDataManager? _orchestratorDataManager;
    private IWorkflowManager? _workflowManager;
    private ITransmissionManager? _transmissionManager;
    private IAssemblyResourceHelper? _assemblyResourceHelper;
    public const string SchedulerPluginId = "{354F7252-4D27-47F0-9219-E83877FBE6DF}";
    public event EventHandler<InitializationStateEventArgs>? InitializationStateNotification;
    // Subscription handle from EnsureInstrumentationSdkRegistrationAsync; Dispose disposes it.
    private IMarshalableDisposable? _suspendResumeEventObserver;
    // The last catch-up run started after resume. While it is still running, further resume events
    // are ignored.
    private Task? _suspendedResumeEventRescheduledTask;
    // Created in ScheduleJobsAsync once initialization has been notified; Dispose disposes it and
    // clears the field.
    private Scheduler? _schedulerWrapper;
    // Volatile so that a thread running InitializationStateNotificationRaised sees the value last
    // written by a condition callback on another thread.
    private volatile bool _isSchedulerRunning;

    /// <summary>
    /// This is used by Plugin-Host. Best not change the signature.
    /// </summary>
    /// <param name="agent"></param>
    public Orchestrator(IAgent agent)
        : this(agent, null)
    {
    }

    /// <param name="agent"></param>
    /// <param name="persistentStore">For testing purpose only</param>
    public Orchestrator(IAgent agent, IPersistentStore? persistentStore)
    {
        // Passed only to the midnight report executor.
        _delayedTaskFactory = new DelayedTaskFactory();

        _agent = agent;
        _log = DtpLog.Create(LogId);
        DebugEx = new DebugEx(_log);

        // Forwards state notifications from the support object to this plugin's own event and
        // releases the wait in ScheduleJobsAsync.
        _notificationSupport = new InitializationNotificationSupport(this, _log);
        _notificationSupport.InitializationStateNotification += (s, e) =>
        {
            InitializationStateNotification.SafeInvoke(s, e);
            _initializationEvent.Set();
        };

        // Both subscriptions are removed in Dispose.
        _agent.PluginManager.PluginsStarted += OnPluginsStarted;
        _agent.PluginManager.PluginsStopped += OnPluginsStopped;

        _telemetryAuditFlagsProvider = PluginProxy.Create<ITelemetryAuditFlagsProvider>(_agent);
        _orchestratorDataManager = PluginProxy.Create<IDataManager>(_agent);
        _assemblyResourceHelper = new AssemblyResourceHelper();

        _workflowManager = PluginProxy.Create<IWorkflowManager>(_agent);
        _transmissionManager = PluginProxy.Create<ITransmissionManager>(_agent);

        _flagsProvider = PluginProxy.Create<ISupportAssistTransmissionFlagsProvider>(_agent);

        // The optional persistent store replaces the default one; without it a new PersistentStore
        // sharing this log is used.
        _executor = new Executor(_log, persistentStore ?? new PersistentStore(_log),
            _telemetryAuditFlagsProvider,
            _orchestratorDataManager,
            _flagsProvider,
            PluginProxy.Create<ITelemetryConsent>(_agent));
    }

    // For each handler interface, takes the first changed plugin that implements it;
    // InjectCRHDependency ignores null and any handler already set, so repeated events never
    // subscribe twice. A newly started scheduler replaces _scheduler, and its condition watch
    // begins.
    private void OnPluginsStarted(object? s, PluginsStartedEventArgs e)
    {
        InjectCRHDependency(e.ChangedPlugins.FirstOrDefault(o => o is ITransmissionClientRequestHandler));
        InjectCRHDependency(e.ChangedPlugins.FirstOrDefault(o => o is IAnalyticsClientRequestHandler));
        InjectCRHDependency(e.ChangedPlugins.FirstOrDefault(o => o is IInstrumentationClientRequestHandler));
        InjectCRHDependency(e.ChangedPlugins.FirstOrDefault(o => o is IConfigurationRequestHandler));

        // Hook into scheduler plugin realize status
        if (e.ChangedPlugins.FirstOrDefault(o => o is IScheduler) is IScheduler scheduler)
        {
            _scheduler = scheduler;

            if (_scheduler is IFrameworkPluginConditionNotification plugin)
            {
                // Fire-and-forget; the condition checks log their own exceptions.
                _ = CheckForConditionAsync(plugin, _tokenSource.Token);
            }
        }
    }

    // Called when a request handler changes initialization state. Because the method is async
    // void, the try/catch keeps its exceptions from leaving the method.
    private async void InitializationStateNotificationRaised(object? sender, InitializationStateEventArgs e)
    {
        try
        {
            // The && short-circuits, so the transmission executor is queried only when the
            // reported state is Complete.
            var isTransmissionAvailable = e.CurrentState == InitializationState.Complete
                                          && await _executor.IsTransmissionExecutorAvailableAsync().ConfigureAwait(false);

            if (!isTransmissionAvailable)
            {
                return;
            }

            var isAvailable = await _executor.IsAvailableAsync().ConfigureAwait(false);
            // Both the executor availability and the scheduler running condition must hold before
            // startup is signalled; when the scheduler is not yet running, its running condition
            // signals it later.
            if (isAvailable && _isSchedulerRunning)
            {
                _notificationSupport.SignalInitialization();
            }
        }
        catch (Exception ex)
        {
            _log?.Error(ex, "Error in InitializationStateNotificationRaised");
        }
    }

    // Subscribes to the condition's change event and then checks once right away, so a condition
    // that was already running before the subscription is not missed. Every later change runs the
    // local check again with the same token.
    private async Task CheckForConditionAsync(IFrameworkPluginConditionNotification frameworkPluginCondition, CancellationToken ct)
    {
        if (ct.IsCancellationRequested)
        {
            return;
        }

        if (frameworkPluginCondition != null)
        {
            frameworkPluginCondition.PluginConditionChangeHandler += async (s, e) =>
            {
                await CheckForConditionAsync(ct).ConfigureAwait(false);
                return;
            };

            await CheckForConditionAsync(ct).ConfigureAwait(false);
        }

        async Task CheckForConditionAsync(CancellationToken ct)
        {
            if (ct.IsCancellationRequested)
            {
                return;
            }

            try
            {
                // Rereads the current condition rather than trusting the event arguments, so each
                // check reflects the latest state.
                var c = await frameworkPluginCondition.CurrentConditionAsync().ConfigureAwait(false);

                if (frameworkPluginCondition is IScheduler)
                {
                    // Only the scheduler's condition updates this flag; it is written from
                    // condition callbacks and read in InitializationStateNotificationRaised.
                    _isSchedulerRunning = c is PluginRunningCondition;

                    // The same executor checks as in InitializationStateNotificationRaised, but
                    // without requiring a Complete handler state, so whichever path sees all
                    // conditions hold raises the signal.
                    if (_isSchedulerRunning
                        && await _executor.IsTransmissionExecutorAvailableAsync().ConfigureAwait(false)
                        && await _executor.IsAvailableAsync().ConfigureAwait(false))
                    {
                        _notificationSupport.SignalInitialization();
                    }
                }
            }
            catch (Exception ex)
            {
                _log?.Error(ex, "Error checking for condition.");
            }
        }
    }

    // Hands the stopped-plugins event to the executor so it can drop dependencies on the stopped
    // plugins.
    private void OnPluginsStopped(object? s, PluginsStoppedEventArgs e)
    {
        _executor.Uninitialize(e);
    }

    public AgentPluginInfo GetAgentPluginInfo()
    {
        return new AgentPluginInfo
        {
            PluginName = Name,
            PluginGuid = OrchestratorId.Guid,
            PluginVersion = "3.6.7.9056",
            PluginDescription = Description,
            PluginEnabled = true,
            PluginApiVersion = "3.6.7.9056"
        };
    }

    public void OnStartPlugin()
    {
        // The scope traces entry and exit of this method only; the scheduling work runs on the
        // task started below.
        using var scope = DebugEx.TraceEntryAndExit($"{nameof(Orchestrator)}.{nameof(OnStartPlugin)}");

        // Process async stuff in a separate, concurrent thread
        Task.Run(async () => await InitializeAsync(_tokenSource.Token).ConfigureAwait(false), _tokenSource.Token);

        // Catch the RTC event. It may already have fired, in which case we must trigger the event manually
        // However it may not have fired, in which case we must also forward the event ourselves
        // Either way, OnPluginsStarted event is not guaranteed to fire in a timely fashion, so this should always be
        // done manually for any crucial startup logic.
        InjectCRHDependency(_agent.PluginManager.FindPluginByType<ITransmissionClientRequestHandler>());
        InjectCRHDependency(_agent.PluginManager.FindPluginByType<IAnalyticsClientRequestHandler>());
        InjectCRHDependency(_agent.PluginManager.FindPluginByType<IInstrumentationClientRequestHandler>());
        InjectCRHDependency(_agent.PluginManager.FindPluginByType<IConfigurationRequestHandler>());
    }

    // Stopping the plugin is the same as disposing it.
    public void OnStopPlugin()
    {
        using var scope = DebugEx.TraceEntryAndExit($"{nameof(Orchestrator)}.{nameof(OnStopPlugin)}");

        Dispose();
    }

    // Checks are independent rather than else-if, because one plugin object may implement several
    // handler interfaces. A handler is taken only while its field is still null, which also keeps
    // the event subscription to one per handler.
    private void InjectCRHDependency(object? plugin)
    {
        if (plugin == null)
        {
            return;
        }

        if (_transmissionCRH == null && plugin is ITransmissionClientRequestHandler transmissionCRH)
        {
            _transmissionCRH = transmissionCRH;
            _log?.Trace("Transmission CRH found. Injecting dependency.");

            _transmissionCRH.InitializationStateNotification += InitializationStateNotificationRaised;
            _executor.InjectDependency(_transmissionCRH);
        }

        if (_analyticsCRH == null && plugin is IAnalyticsClientRequestHandler analyticsCRH)
        {
            _analyticsCRH = analyticsCRH;
            _log?.Trace("Analytics CRH found. Injecting dependency.");
            _analyticsCRH.InitializationStateNotification += InitializationStateNotificationRaised;
            _executor.InjectDependency(_analyticsCRH);
        }

        if (_instrumentationCRH == null && plugin is IInstrumentationClientRequestHandler instrumentationCRH)
        {
            _instrumentationCRH = instrumentationCRH;
            _log?.Trace("Instrumentation CRH found. Injecting dependency.");
            _instrumentationCRH.InitializationStateNotification += InitializationStateNotificationRaised;
            _executor.InjectDependency(_instrumentationCRH);
        }

        if (_configurationCRH == null && plugin is IConfigurationRequestHandler configurationCRH)
        {
            _configurationCRH = configurationCRH;
            _log?.Trace("Configuration CRH found. Injecting dependency.");

            // The configuration handler's interface is tested separately because only some
            // implementations support initialization notifications; it is given to the executor
            // either way.
            if (_configurationCRH is IInitializationNotificationSupport initializationNotificationSupport)
            {
                initializationNotificationSupport.InitializationStateNotification += InitializationStateNotificationRaised;
            }

            _executor.InjectDependency(_configurationCRH);
        }
    }

    // Creates a token linked to the plugin's token source and starts job scheduling with it.
    private async Task InitializeAsync(CancellationToken cancellationToken)
    {
        using var cts = _tokenSource.LinkToken(cancellationToken);
        var ct = cts.Token;

        ScheduleJobsAsync(ct).ConfigureAwait(false);

        await Task.CompletedTask.ConfigureAwait(false);
    }

    // Resolves the scheduler directly when OnPluginsStarted has not supplied one and starts
    // watching its condition. It then blocks until the first initialization notification,
    // registers the four recurring jobs, and subscribes to suspend/resume events when a collection
    // executor exists. Errors after the wait are logged and rethrown.
    private async Task ScheduleJobsAsync(CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        if (_scheduler == null)
        {
            _scheduler = await _agent.PluginManager.FindPluginByTypeAsync<IScheduler>(PluginResolution.IgnoreCase).ConfigureAwait(false);
            _ = CheckForConditionAsync((IFrameworkPluginConditionNotification)_scheduler, ct).ConfigureAwait(false);
        }

        // Blocks the calling thread; if the token is cancelled first, Wait throws
        // OperationCanceledException before the try block, so nothing is logged.
        _initializationEvent.Wait(ct);

        try
        {
            _log?.Verbose("Setting up scheduler tasks");
            _schedulerWrapper = new Scheduler(_scheduler);
            _schedulerWrapper.ScheduleMorningEvent(MorningEventHandlerAsync);

            _schedulerWrapper.ScheduleMiddayEvent(MiddayEventHandlerAsync);

            _schedulerWrapper.ScheduleMidnightEvent(MidnightEventHandlerAsync);

            _schedulerWrapper.ScheduleOnStartupEvent(OnStartUpEventHandlerAsync);

            _log?.Info("Finished up scheduler tasks");
            // A new instance is built only to read the datatype id of suspend/resume events.
            var suspensionResumeItemId = new SuspendResumeEvent().Metadata.DatatypeId;
            // Without a collection executor the job registrations stay in place, but no
            // suspend/resume subscription is made.
            var isCollectionExecutorAvailable = await _executor.IsCollectionExecutorAvailableAsync().ConfigureAwait(false);
            if (!isCollectionExecutorAvailable)
            {
                _log?.Warning("We did not find instrumentation and could be susceptible for not responding to Modern Standby sleep.");
                return;
            }

            var wasSucceed = await EnsureInstrumentationSdkRegistrationAsync(suspensionResumeItemId, ct).ConfigureAwait(false);
            if (!wasSucceed)
            {
                _log?.Warning("Failed to EnsureInstrumentationSdkRegistrationAsync");
            }
        }
        catch (Exception ex)
        {
            _log?.Error(ex, "Error scheduling jobs.");
            throw;
        }
    }

    // Static, so it is shared by every Orchestrator instance in the process. With one permit, at
    // most one of the four scheduler handlers runs its executor call at a time.
    private static readonly SemaphoreSlim _schedulerHandlerSemaphore = new(1, 1);

    // Registers the orchestrator's ClientAppId with instrumentation, then subscribes to every item
    // of the suspend/resume datatype. Returns false when there is no scheduler or registration
    // fails, and true after the observer handle is stored.
    private async Task<bool> EnsureInstrumentationSdkRegistrationAsync(DatatypeId suspensionResumeItemId, CancellationToken ct)
    {
        if (_scheduler == null)
        {
            return false;
        }

        var wasSucceed = await _instrumentationCRH.RegisterAsync(_defaultOrchestratorClientAppId, ct).ConfigureAwait(false);
        if (!wasSucceed)
        {
            _log?.Warning("Failed to register the DTM Orchestrator with the Instrumentation Client SDK.");
            return false;
        }

        IMarshalableDisposable? suspendResumeObserver;
        suspendResumeObserver = await _instrumentationCRH.SubscribeToDatatypeAsync(_defaultOrchestratorClientAppId, suspensionResumeItemId,
            ItemId.All,
            new SuspendResumeEventObserver(arg =>
            {
                // Batches of any other datatype are ignored.
                if (arg.Datatype.DatatypeId != suspensionResumeItemId)
                {
                    return;
                }

                // Finds the first sleep-type event in the batch; it is used only to log a debug
                // line.
                var suspendResumeEvent = arg.Datatypes
                    .Where(dataItem => dataItem?.SerializedBlob.Deserialize<SuspendResumeEvent>() is
                    {
                        Type: SuspendResumeEventType.WillSleep or SuspendResumeEventType.Suspend or SuspendResumeEventType.ModernStandbyDisplayOff
                    })
                    .Select(dataItem => (dataItem.SerializedBlob).Deserialize<SuspendResumeEvent>()).FirstOrDefault();

                // A sleep event keeps the subscription so that the following resume events still arrive.
                if (suspendResumeEvent != null)
                {
                    _log?.Debug("Sleep event received.");
                }

                // Continues only when the first item in the batch is a resume-type event. A batch
                // that starts with a sleep event stops here even if it also holds a resume.
                if (arg.Datatypes.FirstOrDefault()?.SerializedBlob.Deserialize<SuspendResumeEvent>() is not
                    {
                        Type: SuspendResumeEventType.ResumeFromSuspend or SuspendResumeEventType.AbortedSleep or SuspendResumeEventType.SleepCanceled or SuspendResumeEventType.WillWake or SuspendResumeEventType.ModernStandbyDisplayOn
                    })
                {
                    return;
                }

                if (_suspendedResumeEventRescheduledTask is { IsCompleted: false })
                {
                    return;
                }

                // A WillWake item is required because its timestamp is the reference for how long
                // the system was away; other resume types without one stop here.
                var willWakeupItem = arg.Datatypes.FirstOrDefault(dataItem =>
                    (dataItem.Metadata.DatatypeId == suspensionResumeItemId) && (ProtobufExtension.Deserialize<SuspendResumeEvent>(dataItem.SerializedBlob!) is
                        { Type: SuspendResumeEventType.WillWake }));

                if (willWakeupItem == null)
                {
                    return;
                }

                var willWakeupEvent = willWakeupItem.SerializedBlob.Deserialize<SuspendResumeEvent>()!;
                var spentTime = (DateTime.UtcNow - willWakeupEvent.TimestampUtc);
                // spentTime runs from the WillWake timestamp to now and is compared in
                // milliseconds against Constants.OneMinute.
                if (spentTime.TotalMilliseconds < Constants.OneMinute)
                {
                    return;
                    // current weekly and monthly assessments indicate WillWake 0.11 and 0.12 seconds after 
                    // WillSleep, with the intent to waste no time entering low-powered state
                }

                _log?.Debug($"The system was sleeping for {spentTime.TotalSeconds} seconds, so we are rescheduling the preempted tasks.");
                // The catch-up goes through MidnightEventHandlerAsync, so it waits on the shared
                // semaphore and has its intended time adjusted. A resume at 14:10 local becomes
                // 14:10:30, which GetAdjustedUtcExecutionTime turns into 00:00 local of that same
                // day, expressed in UTC.
                _suspendedResumeEventRescheduledTask = Task.Run(() =>
                        {
                            _log?.Debug($"Rescheduling the Midnight event now to run immediately.");
                            MidnightEventHandlerAsync(new SchedulerInvocationDetails
                            {
                                ExecutionType = Client.Framework.Plugin.Scheduler.Interfaces.ExecutionType.Catchup,
                                IntendedExecutionTimeUTC = DateTime.UtcNow
                            });
                        }
                        , ct);
            }), ct).ConfigureAwait(false);

        _suspendResumeEventObserver = suspendResumeObserver;

        return true;
    }

    #region  Scheduler Injection

    // Scheduler callbacks are async void, so every failure is logged in the catch. The message is
    // built before the try so the error log carries the same text. The semaphore wait uses the
    // plugin token, so after Dispose a pending wait ends with a cancellation that is logged.
    private async void OnStartUpEventHandlerAsync(SchedulerInvocationDetails schedulerInvocationDetails)
    {
        var msg = $"{nameof(OnStartUpEventHandlerAsync)} " +
                  $"Invoked as {schedulerInvocationDetails.ExecutionType} with " +
                  $"intended execution time {schedulerInvocationDetails.IntendedExecutionTimeUTC.ToString("u", CultureInfo.InvariantCulture)}";
        try
        {
            using (await _schedulerHandlerSemaphore.DisposableWaitAsync(_tokenSource.Token).ConfigureAwait(false))
            {
                _log?.Info(msg);
                await _executor.OnStartExecutorAsync(schedulerInvocationDetails).ConfigureAwait(false);
            }
        }
        catch (Exception ex)
        {
            _log?.Error(ex, msg);
        }
    }

    // Same pattern as the startup handler, running the morning collection.
    private async void MorningEventHandlerAsync(SchedulerInvocationDetails schedulerInvocationDetails)
    {
        var msg = $"{nameof(MorningEventHandlerAsync)} " +
                  $"Invoked as {schedulerInvocationDetails.ExecutionType} with " +
                  $"intended execution time {schedulerInvocationDetails.IntendedExecutionTimeUTC.ToString("u", CultureInfo.InvariantCulture)}";
        try
        {
            using (await _schedulerHandlerSemaphore.DisposableWaitAsync(_tokenSource.Token).ConfigureAwait(false))
            {
                _log?.Info(msg);
                await _executor.MorningCollectionExecutorAsync(schedulerInvocationDetails).ConfigureAwait(false);
            }
        }
        catch (Exception ex)
        {
            _log?.Error(ex, msg);
        }
    }

    // Same pattern as the startup handler, running the midday collection.
    private async void MiddayEventHandlerAsync(SchedulerInvocationDetails schedulerInvocationDetails)
    {
        var msg = $"{nameof(MiddayEventHandlerAsync)} " +
                  $"Invoked as {schedulerInvocationDetails.ExecutionType} with " +
                  $"intended execution time {schedulerInvocationDetails.IntendedExecutionTimeUTC.ToString("u", CultureInfo.InvariantCulture)}";
        try
        {
            using (await _schedulerHandlerSemaphore.DisposableWaitAsync(_tokenSource.Token).ConfigureAwait(false))
            {
                _log?.Info(msg);
                await _executor.MiddayCollectionExecutorAsync(schedulerInvocationDetails).ConfigureAwait(false);
            }
        }
        catch (Exception ex)
        {
            _log?.Error(ex, msg);
        }
    }

    // Unlike the other handlers, this one rewrites the intended time to a local-midnight instant
    // before the report executor sees it.
    private async void MidnightEventHandlerAsync(SchedulerInvocationDetails schedulerInvocationDetails)
    {
        var msg = $"{nameof(MidnightEventHandlerAsync)} " +
                  $"Invoked as {schedulerInvocationDetails.ExecutionType} with " +
                  $"intended execution time {schedulerInvocationDetails.IntendedExecutionTimeUTC.ToString("u", CultureInfo.InvariantCulture)}";
        try
        {
            using (await _schedulerHandlerSemaphore.DisposableWaitAsync(_tokenSource.Token).ConfigureAwait(false))
            {
                _log?.Info(msg);
                // The mutated invocation details object is the one passed on, so the executor
                // receives the adjusted time.
                schedulerInvocationDetails.IntendedExecutionTimeUTC = GetAdjustedUtcExecutionTime(schedulerInvocationDetails.IntendedExecutionTimeUTC);
                await _executor.MidnightReportExecutorAsync(schedulerInvocationDetails, _delayedTaskFactory).ConfigureAwait(false);
            }
        }
        catch (Exception ex)
        {
            _log?.Error(ex, msg);
        }
    }

    //necessary due to bug in DCF scheduler
    //we simply estimate that our schedule was too early by no more than 30 seconds
    //as such we add 30 seconds and then return the start of that local day, in UTC
    private DateTime GetAdjustedUtcExecutionTime(DateTime intendedExecutionTimeUTC)
    {
        // Worked example: an intended time of 23:59:45 local plus 30 s is 00:00:15 of the next
        // local day, and its Date is that day's 00:00. A call at exactly 00:00:00 stays on the
        // same day and gives a zero difference, so nothing is logged. A call at 23:59:00 gives
        // 23:59:30, whose Date is the start of that same day, almost a full day earlier.
        var later = intendedExecutionTimeUTC.AddSeconds(30);

        // ToLocalTime only converts when the Kind is Utc or Unspecified; the date cut happens in
        // local time, and ToUniversalTime converts the local midnight back.
        var adjustedZeroAM = later.ToLocalTime().Date;
        var utcAdjustedZeroAM = adjustedZeroAM.ToUniversalTime();

        if (utcAdjustedZeroAM - intendedExecutionTimeUTC != TimeSpan.Zero)
        {
            _log?.Debug($"{nameof(GetAdjustedUtcExecutionTime)}  before adjustment {intendedExecutionTimeUTC}, after adjustment: {utcAdjustedZeroAM}");
            _log?.Debug($"{nameof(GetAdjustedUtcExecutionTime)}  DCF scheduler was early by : {(utcAdjustedZeroAM - intendedExecutionTimeUTC)} milliseconds");
        }

        return utcAdjustedZeroAM;
    }

    #endregion

    // Returns null instead of throwing when the query fails; GetBundleTransmissionDetailsAsync
    // turns that null into a DtpInternalError reason.
    private async Task<TransmissionStatus?> GetTransmissionStatusAsync(
        BundleTransmissionRecord bundleTransmissionRecord,
        CancellationToken ct)
    {
        TransmissionStatus? transmissionStatus = null;
        try
        {
            // Computes the same ClientAppId as _defaultOrchestratorClientAppId from the same
            // constant.
            transmissionStatus = await _transmissionCRH
                .QueryCurrentTransmissionStatusAsync(ApplicationContracts.ApplicationGuid(DTMOrchestrator),
                    bundleTransmissionRecord.TransmissionId!, ct)
                .ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            _log?.Error(ex, $"Error getting transmission status for TransmissionId: {bundleTransmissionRecord.TransmissionId}");
        }

        return transmissionStatus;
    }

    #region IPluginInterface Methods

    /// <summary>
    /// Retrieve BundleId for the given date
    /// </summary>
    /// <param name="dateTime">Date to retrieve the BundleId for</param>
    /// <param name="cancellationToken">CancellationToken</param>
    /// <returns>BundleId</returns>
    /// <exception cref="OperationCanceledException">when the given token is cancelled</exception>
    public async Task<BundleId?> RetrieveBundleIdAsync(DateTime dateTime, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();

        // A new generator is built on every call from the current instrumentation handler.
        var bundleIdGenerator = new BundleIdGenerator(_instrumentationCRH);
        return await bundleIdGenerator.RetrieveBundleIdAsync(dateTime, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Retrieve BundleTransmissionStatusItem from DataManager. The dateTime is UTC.
    /// </summary>
    /// <param name="bundleType">Bundle type</param>
    /// <param name="dateTime">Return BundleTransmissionStatusItem for which bundle</param>
    /// <param name="ct">CancellationToken</param>
    /// <returns>IEnumerable (Driver, App, OsRecovery, BIOS) of BundleTransmissionDetail</returns>
    /// <exception cref="OperationCanceledException">when the given token is cancelled</exception>
    public async Task<IEnumerable<BundleTransmissionDetail>> RetrieveBundleTransmissionStatusItemsAsync(
        BundleType bundleType,
        DateTime dateTime,
        CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        // Enum.IsDefined rejects integers cast to BundleType that match no named value.
        if (!Enum.IsDefined(typeof(BundleType), bundleType))
        {
            throw new ArgumentException("Invalid bundle type", nameof(bundleType));
        }

        // Blocks the query until startup has been signalled, or until the token is cancelled.
        await _notificationSupport.WaitForStartAsync(ct).ConfigureAwait(false);

        var bundleId = await RetrieveBundleIdAsync(dateTime, ct).ConfigureAwait(false);
        _log?.Info($"Recived Computed Bundle Id: {bundleId} for date: {dateTime} and bundle type: {bundleType}");
        return await RetrieveTransmissionStatusAsync(bundleType, bundleId!, ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Retrieve BundleTransmissionStatusItem from DataManager
    /// </summary>
    /// <param name="bundleType">Bundle type</param>
    /// <param name="bundleId">Return BundleTransmissionStatusItem for which bundleId</param>
    /// <param name="ct">CancellationToken</param>
    /// <returns>IEnumerable (Driver, App, OsRecovery, BIOS) of BundleTransmissionDetail</returns>
    /// <exception cref="OperationCanceledException">when the given token is cancelled</exception>
    public async Task<IEnumerable<BundleTransmissionDetail>> RetrieveBundleTransmissionStatusItemsAsync(
       BundleType bundleType,
       BundleId bundleId,
       CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        if (!Enum.IsDefined(typeof(BundleType), bundleType))
        {
            throw new ArgumentException("Invalid bundle type", nameof(bundleType));
        }
        ArgumentNullException.ThrowIfNull(bundleId);

        await _notificationSupport.WaitForStartAsync(ct).ConfigureAwait(false);
        return await RetrieveTransmissionStatusAsync(bundleType, bundleId, ct).ConfigureAwait(false);
    }

    // Reads the stored records for one bundle and resolves their details.
    // BundleHistoryNotFoundException is caught first and rethrown unchanged, so it is never
    // wrapped twice. Every other exception, cancellation included, is logged and wrapped in
    // BundleHistoryNotFoundException with the original as the inner exception, and the catch-all
    // must stay last.
    private async Task<IEnumerable<BundleTransmissionDetail>> RetrieveTransmissionStatusAsync(
        BundleType bundleType,
        BundleId bundleId,
        CancellationToken ct)
    {
        try
        {
            var bundleTransmissionRecords = await _orchestratorDataManager
                .RetrieveBundleTransmissionRecordsAsync(bundleType, bundleId, ct)
                .ConfigureAwait(false);
            return await GetBundleTransmissionDetailsAsync(bundleTransmissionRecords, ct).ConfigureAwait(false);
        }
        catch (BundleHistoryNotFoundException ex)
        {
            _log?.Error(ex, $"No bundle history record found for Bundle ID: {bundleId}.");
            throw;
        }
        catch (InvalidOperationException ex)
        {
            _log?.Error(ex, $"Invalid operation occurred while processing Bundle ID: {bundleId}.");
            throw new BundleHistoryNotFoundException(bundleId,
                "No transmission record was found for the specified Bundle ID due to the invalid operation.", ex);
        }
        catch (TransmissionIdNotFoundException ex)
        {
            _log?.Error(ex, $"Transmission ID not found for Bundle ID: {bundleId}.");
            throw new BundleHistoryNotFoundException(bundleId,
                "No transmission record entry found for the specified Bundle ID.", ex);
        }
        catch (Exception ex)
        {
            _log?.Error(ex, $"An unexpected error occurred while retrieving bundle history for Bundle ID: {bundleId}.");
            throw new BundleHistoryNotFoundException(bundleId,
                $"An unexpected error occurred while searching for the bundle history. Please see the logs for more details.",
                ex);
        }
    }

    // Records in the output keep the input order, and status queries run one after another. A
    // record that already has a non-transmission reason gets the mapped reason and no status
    // without any query. Otherwise the live status is used, and a failed query yields a
    // DtpInternalError reason instead.
    private async Task<IEnumerable<BundleTransmissionDetail>> GetBundleTransmissionDetailsAsync(
        IEnumerable<BundleTransmissionRecord> bundleTransmissionRecords,
        CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();

        var bundleTransmissionDetails = new List<BundleTransmissionDetail>();

        foreach (var bundleTransmissionRecord in bundleTransmissionRecords)
        {
            _log?.Info($"Retrieved BundleTransmissionRecord: {bundleTransmissionRecord}");
            if (bundleTransmissionRecord.NonTransmissionReasonKind != null)
            {
                bundleTransmissionDetails.Add(new BundleTransmissionDetail(
                    bundleTransmissionRecord.BundleType,
                    bundleTransmissionRecord.SchemaId,
                    null,
                    NonTransmissionReasonMapper.GetNonTransmissionReason(
                        bundleTransmissionRecord.NonTransmissionReasonKind.Value
                    )));
                continue;
            }

            var transmissionStatus = await GetTransmissionStatusAsync(bundleTransmissionRecord, ct).ConfigureAwait(false);
            TransmissionStatus? tranStatus = transmissionStatus as TransmissionStatus;
            NonTransmissionReason? nonTransmissionReason = transmissionStatus == null ? new DtpInternalError() : null;

            bundleTransmissionDetails.Add(new BundleTransmissionDetail(
                bundleTransmissionRecord.BundleType,
                bundleTransmissionRecord.SchemaId,
                tranStatus,
                nonTransmissionReason
            ));
        }

        return bundleTransmissionDetails;
    }

    /// <summary>
    /// Retrieve BundleTransmissionStatusItem from DataManager
    /// The DateTimeOffset time range could be local time or utc time, since we only date. Our orchestration logic
    /// run once a day. Also, TUX has no knowledge about timezone, is it local or utc
    /// </summary>
    /// <returns>DailyBundleTransmissions enumerable (Driver, App, OsRecovery, BIOS, Firmware) across all days in TimeRange</returns>
    /// <param name="timeRange">TimeRange</param>
    /// <param name="ct">CancellationToken</param>
    /// <exception cref="OperationCanceledException">when the given token is cancelled</exception>
    public async Task<IEnumerable<DailyBundleTransmissions>> RetrieveBundleTransmissionStatusItemsAsync(
        TimeRange timeRange,
        CancellationToken ct)
    {
        // Unlike the two per-bundle overloads, this one does not wait for the start signal before
        // reading records.
        ct.ThrowIfCancellationRequested();

        var dailyBundleTransmissionsResults = new List<DailyBundleTransmissions>();
        var allRecords = (await _orchestratorDataManager.RetrieveBundleTransmissionRecordsAsync(timeRange, ct)
            .ConfigureAwait(false)).ToList();

        _log?.Info($"Retrieved {allRecords.Count} bundle transmission records");

        // Groups records by the local calendar date of BundleDate. In a UTC+2 zone, records at
        // 23:30 UTC and at 01:00 UTC the next day both fall on the same local date, 01:30 and
        // 03:00.
        var recordsGroupedByDate = allRecords.GroupBy(x => x.BundleDate.ToLocalTime().Date);

        foreach (var dateGroup in recordsGroupedByDate)
        {
            _log?.Info($"Processing date group: {dateGroup.Key}, records: {dateGroup.Count()}");
            var bundleTransmissionDetails = await GetBundleTransmissionDetailsAsync(dateGroup, ct)
                .ConfigureAwait(false);

            dailyBundleTransmissionsResults.Add(new DailyBundleTransmissions(
                dateGroup.Key,
                dateGroup.FirstOrDefault()!.BundleId,
                bundleTransmissionDetails));
        }

        return dailyBundleTransmissionsResults;
    }

    // With lookbackDays of 7 the range runs from local midnight seven days ago to local midnight
    // today. The retrieval object is created only after the status lookup succeeds and is disposed
    // when the method returns.
    public async Task<IReadOnlyList<DailyBundleTransmissions>> RunEmergencyDataRetrievalAsync(int lookbackDays, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();

        var dailyBundleTrasnmission = await RetrieveBundleTransmissionStatusItemsAsync(
            new TimeRange(DateTime.Today.AddDays(-lookbackDays), DateTime.Today), ct).ConfigureAwait(false);

        using var invokeEmergencyRetrieval = await EmergencyDataRetrieval.CreateAsync(
            _defaultOrchestratorClientAppId,
            _workflowManager,
            _instrumentationCRH,
            _transmissionManager,
            _configurationCRH,
            _orchestratorDataManager,
            _assemblyResourceHelper!, _log).ConfigureAwait(false);

        return await invokeEmergencyRetrieval
            .RunEmergencyDataRetrievalAsync(dailyBundleTrasnmission, lookbackDays, ct)
            .ConfigureAwait(false);
    }

    public async ValueTask<InitializationState> GetCurrentInitializationStateAsync() =>
        await _notificationSupport.GetCurrentInitializationStateAsync().ConfigureAwait(false);

    #endregion

    #region Dispose

    public bool IsDisposed { get; private set; }

    // Runs once; later calls return early, and IsDisposed is set only when disposing is true.
    // Cancelling the token first stops pending semaphore waits and condition checks before the
    // scheduler wrapper and the scheduler are disposed and the event subscriptions are removed.
    protected virtual void Dispose(bool disposing)
    {
        if (IsDisposed)
        {
            return;
        }

        if (disposing)
        {
            _tokenSource.Cancel();
            _tokenSource.Dispose();
            _schedulerWrapper?.Dispose();
            _schedulerWrapper = null;

            (_scheduler as IDisposable)?.Dispose();

            _agent.PluginManager.PluginsStarted -= OnPluginsStarted;
            _agent.PluginManager.PluginsStopped -= OnPluginsStopped;

            if (_transmissionCRH != null)
            {
                _transmissionCRH.InitializationStateNotification -= InitializationStateNotificationRaised;
            }

            if (_analyticsCRH != null)
            {
                _analyticsCRH.InitializationStateNotification -= InitializationStateNotificationRaised;
            }

            if (_instrumentationCRH != null)
            {
                _instrumentationCRH.InitializationStateNotification -= InitializationStateNotificationRaised;
            }

            // The configuration handler is unsubscribed only when it supports notifications,
            // matching the subscription in InjectCRHDependency.
            if (_configurationCRH is IInitializationNotificationSupport configurationCRH)
            {
                configurationCRH.InitializationStateNotification -= InitializationStateNotificationRaised;
            }

            _suspendResumeEventObserver?.Dispose();
            _suspendedResumeEventRescheduledTask = null;

            // Started without awaiting, so Dispose returns before the realtime alert transmissions
            // have stopped.
            _ = _executor.StopRealtimeAlertTransmissionsAsync();

            IsDisposed = true;
        }
    }

    // Suppressing finalization is harmless even though the class has no finalizer.
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    #endregion
}
