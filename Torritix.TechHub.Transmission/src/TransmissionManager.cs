/*
 * Accepts telemetry data from client plugins, applies privacy handling, audit and consent checks,
 * and schedules each data unit into a time bucket of a scheduled queue, which is mirrored in the
 * data manager's persistence. Due queue items, and Realtime items right away, are handed to the
 * transmitters chosen by the routing configuration, with immediate retries and later requeues.
 * Each state change reaches subscribed observers. Public calls first wait for the initialization
 * gate; evaluating that gate runs InitializeAsync, which initializes the transmitters, restores
 * the persisted queue and subscriptions, and starts the queue monitor. Transmission and
 * cancellation share one semaphore, and every insert into the queue goes through AddToQueue under
 * _queueSync.
 */
using System;

namespace Torritix.TechHub.Transmission
{
    using System.Collections;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using NGA.Manager.Interfaces;
    using Common;
    using Common.Attributes;
    using Common.PluginInterfaces.Instrumentation;
    using Common.PluginInterfaces.Transmission;
    using Datatypes;

    using Torritix.DTM.Common;
    using Torritix.DTM.ConfigurationManager.Interfaces;
    using Torritix.TechHub.Instrumentation.Interfaces;
    using Client.Framework.Common;
    using Client.Framework.Common.Annotations;
    using Common.PluginInformation;

    using Sdk.Common.Identifiers;
    using Sdk.Common.Utilities.Extensions;
    using Sdk.Common.PluginInterfaces.DataManager;
    using Torritix.TechHub.Metadata;
    using Client.Framework.Interfaces;
    using Exceptions;
    using Torritix.TechHub.Common.Utilities.Extensions;
    using Torritix.TechHub.Sdk.Common;
    using Torritix.TechHub.Sdk.Common.PluginInterfaces;
    using Torritix.TechHub.Sdk.Common.Utilities;
    using Torritix.TechHub.Sdk.Common.Utilities.Helpers;
    using Torritix.TechHub.Sdk.Common.Utilities.Logging;
    using Torritix.TechHub.Sdk.Exceptions;
    using Torritix.TechHub.Sdk.Metadata;
    using Google.Protobuf;
    using Microsoft.VisualStudio.Threading;
    using Microsoft.Win32;
    using Privacy = DTM.PrivacyPlugin.Interfaces.IPrivacy;

    /// <summary>
    /// Transmission Manager plugin: queues data units and hands them to the transmitters
    /// </summary>
    [DtpPlugin("{f92f513c-78cd-46ca-88a3-8dca12e24ae0}", "Transmission Manager Plugin", "Transmits DTP data")]
    [DtpPublisher]
    [PluginRequires(Id = "{d0187e3d-e664-4626-8dac-795fdbba9852}", Version = "3.6.7.9056", AllowDynamicResolving = false)]
    [PluginRequires(Id = "{a7036587-de7b-46a5-a946-647c1916408d}", Version = "3.6.7.9056", AllowDynamicResolving = true)]
    [PluginRequires(Id = "{5B615E53-F9E3-4357-B08B-3A68CFC705B2}", Version = "3.6.7.9056", AllowDynamicResolving = true)]
    [PublishedInterface(typeof(ITransmissionManager))]
    [DependencyKnownTypes(typeof(ICollectionManager), typeof(IDataManager), typeof(ITelemetryConsent), typeof(IConfigurationRequestHandler), typeof(ITelemetryAuditFlagsProvider))]
    public class TransmissionManager : DebugExProperty, ITransmissionManager
    {
        #region Constants
        /// <summary>
        /// Name and Description feed the AgentPluginInfo that GetAgentPluginInfo hands back.
        /// </summary>
        private const string Name = "Transmission Manager Plugin";
        /// <summary>
        /// Log source name that the public constructor passes to DtpLog.Create.
        /// </summary>
        private const string LogId = "TxManager";
        private const string Description = "Transmits DTP data";
        private const string TelemetryConsentPluginId = "{3B0E026C-40B7-4914-9067-42BEDCE5609F}";

        /// <summary>
        /// Configuration keys for registry settings
        /// </summary>
        private const string TransmissionConfigKey = @"SOFTWARE\Torritix\DTP.Transmission\Configuration";
        /// <summary>
        /// DWORD value under TransmissionConfigKey in HKEY_LOCAL_MACHINE. SavePrivacyMode writes 1
        /// for Enabled and 0 otherwise, and GetPrivacyModeFromRegistry reads only an int 1 as
        /// Enabled.
        /// </summary>
        private const string PrivacyModeKey = "PrivacyMode";
        #endregion

        #region Readonly
        private readonly IDtpLog _log;
        private readonly InitializationNotificationSupport _notificationSupport;
        private readonly FileSystemUtility _fileSystemUtility;
        private readonly TransmissionSettings _transmissionSettings;
        private readonly IPluginManager _pluginManager;
        private readonly ITelemetryConsent _telemetryConsent;
        private readonly IConfigurationRequestHandler _configurationRequestHandler;
        private readonly ISupportAssistTransmissionFlagsProvider _supportAssistTransmissionFlagsProvider;
        private readonly Privacy _privacy;
        private readonly ICollectionManager _collectionManager;
        private readonly IDataManager _dataManager;
        private readonly GlobalNetworkSettings _globalNetworkSettings;
        private readonly ITimeManager _timeManager;
        private readonly INetworkHelper _networkHelper;
        /// <summary>
        /// Set only at the end of a TryInitializeTransmittersAsync run that got past the datatype
        /// collection. The "Initialized" gate condition returns this flag, so the gate stays closed
        /// while no transmitter has been initialized.
        /// </summary>
        private bool _transmittersInitialized;
        /// <summary>
        /// Scheduled queue keyed by action time. Due items raise QueueItemAvailable; new inserts go
        /// through AddToQueue, and restores go straight to Enqueue.
        /// </summary>
        private IScheduledQueue<TransmissionDataUnit> _dataQueue;
        /// <summary>
        /// Set as the last step of InitializeAsync, even when starting the queue failed. It makes
        /// later InitializeAsync calls return at once and tells FindTransmitters to initialize late
        /// transmitters itself.
        /// </summary>
        private bool _initialized;
        /// <summary>
        /// Makes Dispose a no-op after its first run.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// Holds one transmitter per Transmitter key. Dictionary.Add throws on a duplicate key, so
        /// FindTransmitters keeps the first plugin registered for a key and logs the rest.
        /// </summary>
        private readonly Dictionary<Transmitter, ITransmitter> _transmitters = new Dictionary<Transmitter, ITransmitter>();
        /// <summary>
        /// Single-slot lock so TryInitializeTransmittersAsync calls from InitializeAsync and
        /// FindTransmitters never run at the same time.
        /// </summary>
        private readonly SemaphoreSlim _initSync = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Cancelled by Dispose. Public calls and transmission attempts link their tokens to it, so
        /// shutdown cancels work that is still running.
        /// </summary>
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();
        /// <summary>
        /// Makes the bucket count check and the Enqueue in AddToQueue atomic, so two concurrent
        /// inserts cannot both see a bucket below its cap and overfill it.
        /// </summary>
        private readonly object _queueSync = new object();
        /// <summary>
        /// In-memory last known state per client and transmission. NotifyClientInternalAsync writes
        /// it and GetCurrentTransmissionStatusAsync reads it. Both lock on the dictionary itself.
        /// </summary>
        private readonly Dictionary<(ClientAppId, TransmissionId), TransmissionState> _currentTransmissionState = new();
        /// <summary>
        /// Transmitters already passed to Initialize. A transmitter is added before its Initialize
        /// call, so one whose Initialize threw is not tried again.
        /// </summary>
        private readonly HashSet<ITransmitter> _initializedTransmitters = new();
        private readonly object _proxySync = new object();
        /// <summary>
        /// Taken with a zero timeout, so only one offload runs at a time and later triggers return
        /// at once.
        /// </summary>
        private readonly SemaphoreSlim _offloadSem = new(1, 1);
        /// <summary>
        /// Shared by TryTransmitAsync and CancelTransmissionAsync. Only one transmission attempt
        /// runs at a time across all transmitters, and a cancel never interleaves with an attempt's
        /// state check and retries.
        /// </summary>
        private readonly SemaphoreSlim _semaphoreTryTransmit = new(1, 1);
        /// <summary>
        /// One observer per client id; RegisterObserverAsync replaces an earlier one.
        /// </summary>
        private readonly ConcurrentDictionary<ClientAppId, IObserver<TransmissionStatus>> _observers = new();
        /// <summary>
        /// Client id this manager uses when it asks the collection manager for datatypes during
        /// transmitter initialization.
        /// </summary>
        private ClientAppId _appId = new("{11f16b1d-d979-490c-9f0b-a118d6b58017}");
        /// <summary>
        /// Client ids subscribed to each transmission id. Filled by
        /// SubscribeToTransmissionUpdatesAsync and by restoring persisted subscriptions, and
        /// emptied by UnsubscribeFromTransmissionUpdatesAsync.
        /// </summary>
        private ConcurrentDictionary<TransmissionId, ConcurrentHashSet<ClientAppId>> _subscribers = new();
        /// <summary>
        /// This client id and the next one may still transmit without telemetry consent when the
        /// flags provider reports that transmission is required; see
        /// GetConsentForTransmissionAsync.
        /// </summary>
        private readonly ClientAppId _orchestratorAppId = new("{5f540a60-11bb-4db9-9246-14bb346f1ad2}");
        private readonly ClientAppId _bradburyAppId = new("{eab89717-6c13-4cec-bcfc-1fb499ef3ca3}");
        #endregion

        /// <summary>
        /// Plugin identity returned unchanged by GetAgentPluginInfo.
        /// </summary>
        private readonly AgentPluginInfo AgentPluginInfo = new AgentPluginInfo()
        {
            PluginName = Name,
            PluginGuid = Common.PluginInformation.Transmission.TransmissionManager.Guid,
            PluginVersion = "3.6.7.9056",
            PluginDescription = Description,
            PluginApiVersion = "3.6.7.9056",
            PluginEnabled = true
        };

        #region Constructor & Initialization
        /// <summary>
        /// Builds the default queue, file system utility, time manager and network helper, and
        /// creates the logger under LogId.
        /// </summary>
        public TransmissionManager(IAgent agent)
            : this(agent, DtpLog.Create(LogId), new ScheduledQueue<TransmissionDataUnit>(), new FileSystemUtility(), new TimeManager(), new NetworkHelper())
        {
        }

        /// <summary>
        /// Creates plugin proxies for telemetry consent and the transmission flags provider from
        /// the agent, so the same instances can be shared by GlobalNetworkSettings and this class.
        /// </summary>
        private TransmissionManager(IAgent agent, IDtpLog dtpLog, IScheduledQueue<TransmissionDataUnit> scheduledQueue, FileSystemUtility fileSystemUtility, ITimeManager timeManager, INetworkHelper networkHelper)
            : this(agent, dtpLog, scheduledQueue, fileSystemUtility, PluginProxy.Create<ITelemetryConsent>(agent, dtpLog), timeManager, networkHelper, PluginProxy.Create<ISupportAssistTransmissionFlagsProvider>(agent, dtpLog))
        {
        }

        /// <summary>
        /// Builds GlobalNetworkSettings and TransmissionSettings, each with its own
        /// ConfigurationManager and PersistentStore, and proxies for the collection, data,
        /// configuration and privacy plugins.
        /// </summary>
        private TransmissionManager(IAgent agent, IDtpLog dtpLog, IScheduledQueue<TransmissionDataUnit> scheduledQueue, FileSystemUtility fileSystemUtility, ITelemetryConsent telemetryConsent, ITimeManager timeManager, INetworkHelper networkHelper, ISupportAssistTransmissionFlagsProvider supportAssistTransmissionFlagsProvider)
            : this(dtpLog, scheduledQueue, fileSystemUtility, new GlobalNetworkSettings(networkHelper, telemetryConsent, new PersistentStore(dtpLog), dtpLog, agent, new ConfigurationManager(), supportAssistTransmissionFlagsProvider), timeManager, networkHelper,
                new TransmissionSettings(new ConfigurationManager(), new PersistentStore(dtpLog), dtpLog), telemetryConsent, PluginProxy.Create<ICollectionManager>(agent, dtpLog),
                PluginProxy.Create<IDataManager>(agent, dtpLog), PluginProxy.Create<IConfigurationRequestHandler>(agent, dtpLog), supportAssistTransmissionFlagsProvider, PluginProxy.Create<Privacy>(agent, dtpLog), agent.PluginManager)
        {
        }

        /// <summary>
        /// Constructor that takes every dependency. It only stores them and wires events; no I/O,
        /// registry access or initialization happens here.
        /// </summary>
        internal TransmissionManager(IDtpLog dtpLog, IScheduledQueue<TransmissionDataUnit> scheduledQueue, FileSystemUtility fileSystemUtility, GlobalNetworkSettings globalNetworkSettings, ITimeManager timeManager, INetworkHelper networkHelper,
            TransmissionSettings transmissionSettings, ITelemetryConsent telemetryConsent, ICollectionManager collectionManager, IDataManager dataManager, IConfigurationRequestHandler configurationRequestHandler,
            ISupportAssistTransmissionFlagsProvider supportAssistTransmissionFlagsProvider, Privacy privacy, IPluginManager pluginManager) : base(dtpLog)
        {
            _log = dtpLog;
            _telemetryConsent = telemetryConsent;
            _collectionManager = collectionManager;
            _dataManager = dataManager;
            _configurationRequestHandler = configurationRequestHandler;
            _supportAssistTransmissionFlagsProvider = supportAssistTransmissionFlagsProvider;
            _privacy = privacy;
            _timeManager = timeManager;
            _networkHelper = networkHelper;
            _globalNetworkSettings = globalNetworkSettings;
            _dataQueue = scheduledQueue;
            _fileSystemUtility = fileSystemUtility;
            _transmissionSettings = transmissionSettings;
            _pluginManager = pluginManager;

            // The gate opens only when every condition holds. A dependency that is not a
            // PluginProxy counts as ready. The "Initialized" condition is the one that actually
            // runs InitializeAsync.
            _notificationSupport = new InitializationNotificationSupport(this, _log,
                new InitializationNotificationCondition("CollectionManager is ready", () => (_collectionManager as PluginProxy)?.IsReady() ?? true),
                new InitializationNotificationCondition("DataManager is ready", () => (_dataManager as PluginProxy)?.IsReady() ?? true),
                new InitializationNotificationCondition("TelemetryConsent is ready", () => (_telemetryConsent as PluginProxy)?.IsReady() ?? true),
                new InitializationNotificationCondition("Transmitters found", () => _transmitters.Any()),
                new InitializationNotificationCondition("Initialized", () =>
                {
                    // The wait blocks the thread that evaluates the conditions until
                    // InitializeAsync finishes. After a completed run, InitializeAsync returns at
                    // once, so later evaluations cost only the flag check.
                    _log.Trace("About to call InitializeAsync().Wait()");
                    #pragma warning disable VSTHRD002
                    InitializeAsync().Wait();
                    #pragma warning restore VSTHRD002
                    _log.Trace("Successfully returned from InitializeAsync().Wait()");
                    // Returns whether transmitters were initialized, not whether InitializeAsync
                    // ran, so with no transmitter initialized this condition stays false.
                    return _transmittersInitialized;
                }),
                new InitializationNotificationCondition("DataQueue started", () => _dataQueue != null && _dataQueue.IsStarted));
            // Re-raises the helper's state changes through this plugin's own
            // InitializationStateNotification event via SafeInvoke.
            _notificationSupport.InitializationStateNotification += ((s, e) => InitializationStateNotification.SafeInvoke(s, e));

            // Every item the queue reports as due enters transmission through
            // OnQueueItemAvailableAsync.
            _dataQueue.QueueItemAvailable += OnQueueItemAvailableAsync;
            // Each time plugins start, the changed set is scanned for transmitters; this is how
            // _transmitters is filled.
            _pluginManager.PluginsStarted += (s, e) => FindTransmitters(e.ChangedPlugins.OfType<IFrameworkPlugin>().ToList());
        }

        /// <summary>
        /// Opens the initialization gate once every condition holds. Exceptions are logged rather
        /// than thrown because the caller is the async void FindTransmitters.
        /// </summary>
        internal void ConditionedSignalInitialization()
        {
            try
            {
                if (_notificationSupport.InitializationConditionsMet())
                {
                    _notificationSupport.SignalInitialization();
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Failure during the Conditioned Initialization Signalization");
            }
        }

        /// <summary>
        /// Cannot initialize transmitters on Start because depending on the situation CollectionManager::CollectDatatype can take a lot of time (i.e. when calling transmitter->Initialize)
        /// </summary>
        private async Task InitializeAsync(CancellationToken ct = default)
        {
            ct.ThrowIfCancellationRequested();
            // The flag is set only as the last step below, so only a run that completed
            // short-circuits here.
            if (_initialized)
            {
                return;
            }

            // Network settings are initialized first because each transmitter receives
            // _globalNetworkSettings in its Initialize call.
            await _globalNetworkSettings.InitializeAsync(ct).ConfigureAwait(false);

            _transmissionSettings.Initialize();
            // Lets a runtime change of QueueInterval restart the queue monitor; see
            // RuntimeConfigurationChangedHandler.
            _transmissionSettings.RuntimeConfigurationChanged += RuntimeConfigurationChangedHandler;

            // Transmitters are initialized and the persisted queue restored before the monitor
            // starts, so restored items are already queued when monitoring begins.
            await TryInitializeTransmittersAsync(_cts.Token).ConfigureAwait(false);
            await TryRestoreDataQueueAsync(_cts.Token).ConfigureAwait(false);

            try
            {
                _log.Info($"Starting data queue with interval: {_transmissionSettings.QueueInterval}!");
                // CheckNetworkAsync is handed to the queue as its network check, together with the
                // interval and the time manager.
                _dataQueue.StartMonitor(_transmissionSettings.QueueInterval, CheckNetworkAsync, _timeManager);
            }
            catch (Exception e)
            {
                // A failure here is only logged. _initialized is still set afterwards, so
                // InitializeAsync does not retry starting the queue.
                _log.Fatal($"Failed to initialize configuration and start the queue: {e}");
            }

            _initialized = true;
        }

        /// <summary>
        /// Reacts only to QueueInterval: stops the queue and starts it again with the new interval.
        /// Every other setting name is ignored, and false is returned for all names.
        /// </summary>
        private bool RuntimeConfigurationChangedHandler(string name)
        {
            if (name == nameof(_transmissionSettings.QueueInterval))
            {
                _log.Info("Stopping data queue temporarily...");
                _dataQueue.Stop(_cts.Token);
                _log.Info($"Restarting data queue with interval: {_transmissionSettings.QueueInterval}!");
                _dataQueue.StartMonitor(_transmissionSettings.QueueInterval, CheckNetworkAsync, _timeManager);
            }

            return false;
        }

        /// <summary>
        /// A failed network check is treated as network available, so the transmitters decide for
        /// themselves whether they can send.
        /// </summary>
        private async Task<bool> CheckNetworkAsync()
        {
            try
            {
                // Uses the configured NetworkCheckStrategy.
                return await _networkHelper.IsNetworkAvailableAsync(_transmissionSettings.NetworkCheckStrategy);
            }
            catch (Exception e)
            {
                _log.Warning(e, "Failed to check the network. Passing the work to the transmitters");
                return true;
            }
        }

        /// <summary>
        /// Handles a due item. Any priority other than High, Realtime included, is rescheduled when
        /// the action time's hour is not an allowed upload hour. With allowed hours {2, 3} and a
        /// Normal item due at 14:00, the item is requeued from now and lands in the next 02:00 or
        /// 03:00 bucket. Errors are logged, not thrown, so the queue callback never faults.
        /// </summary>
        private async Task OnQueueItemAvailableAsync(DateTimeOffset actionTime, TransmissionDataUnit item)
        {
            try
            {
                _log.Info($"{nameof(OnQueueItemAvailableAsync)}: new tdu added for TID: {item.Id} with action time {actionTime}");

                // Hour is read from actionTime in its own offset, the same way
                // ComputeNormalPriorityBuckets tests its buckets.
                if (item.Data.Configuration.Priority != Priority.High && !_transmissionSettings.AllowedUploadHours.Contains(actionTime.Hour))
                {
                    _log.Trace($"{nameof(OnQueueItemAvailableAsync)}: Requeue Data {item.Id}");
                    await RequeueDataAsync(item, DateTimeOffset.UtcNow, _cts.Token).ConfigureAwait(false);
                    return;
                }

                _log.Trace($"{nameof(OnQueueItemAvailableAsync)}: Transmitting {item.Id}");
                await TransmitAsync(item).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _log.Warning($"Failed to transmit a data unit {item.Id}: {e}");
            }
        }

        /// <summary>
        /// Routes by client: a client listed in TransmitterRoutingConfiguration goes only to the
        /// transmitter with that key, any other client only to transmitters whose key is of type
        /// Astra. With no match the call completes without transmitting or requeueing. All matching
        /// transmitters run concurrently, although TryTransmitAsync lets only one attempt run at a
        /// time.
        /// </summary>
        private async Task TransmitAsync(TransmissionDataUnit item, CancellationToken ct = default)
        {
            ct.ThrowIfCancellationRequested();

            var taskList = _transmitters
                .Where(kvp =>
                {
                    if (_transmissionSettings.TransmitterRoutingConfiguration.TryGetValue(item.Data.ClientInfo.ClientAppId, out var expectedTransmitter))
                        return kvp.Key.Equals(expectedTransmitter);

                    return kvp.Key is Astra;
                })
                .Select(kvp => TryTransmitAsync(kvp.Value, item, _cts.Token))
                .ToList();

            await (taskList.Any() ? Task.WhenAll(taskList) : Task.CompletedTask).ConfigureAwait(false);
        }

        #endregion

        #region ITransmissionManager
        /// <summary>
        /// Returns the same AgentPluginInfo instance on every call.
        /// </summary>
        public AgentPluginInfo GetAgentPluginInfo()
        {
            return AgentPluginInfo;
        }

        public void OnStartPlugin()
        {
        }

        /// <summary>
        /// Stopping the plugin disposes it, which cancels _cts and every token linked to it.
        /// </summary>
        public void OnStopPlugin()
        {
            Dispose();
        }
        #endregion

        #region Public Members
        /// <summary>
        /// Traces the measured duration formatted as hours:minutes:seconds.milliseconds.
        /// </summary>
        private void Log(Performance p, string timedData)
        {
            _log.Trace($"{timedData} took : {p.ExecutionTimeSpan:hh\\:mm\\:ss\\.fff}");
        }

        /// <summary>
        /// Uses the time manager's current time as the event creation time.
        /// </summary>
        public async Task<TransmissionId> TransmitDataAsync(BaseTransmissionData data, CancellationToken ct)
        {
            return await TransmitDataAsync(data, _timeManager.GetCurrentTime(), ct).ConfigureAwait(false);
        }

        public async Task<TransmissionId> TransmitDataAsync(BaseTransmissionData data, DateTimeOffset eventCreateTime, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            // Links the caller's token to _cts, so Dispose also cancels this call.
            using var cts = _cts.LinkToken(ct);
            ct = cts.Token;
            // Blocks until the initialization gate opens; data is never queued before transmitters
            // and the queue are ready.
            await _notificationSupport.WaitForStartAsync(ct);

            _log.Trace("TransmitDataAsync: start queueing data...");

            // UTC now is the start of the bucket schedule, while eventCreateTime only stamps the
            // data and the data unit.
            var now = _timeManager.GetCurrentUtcTime();
            data.CreationTime = eventCreateTime;
            // The schedule is a lazy sequence, so no buckets are computed until AddToQueue takes
            // the first one with room.
            var expectedTransmissionTimes = ComputeTransmissionSchedule(data, now);
            var dataUnit = TransmissionDataUnit.Create(data, eventCreateTime);
            await SimulateIncomingDataWait(data);
            // The privacy mode is read from the registry on each call. Enabled means anonymize,
            // anything else means mask. Either way the data unit returned by the privacy plugin
            // replaces the original.
            if (await GetTransmissionPrivacyModeAsync(ct) == TransmissionPrivacyMode.Enabled)
            {
                _log.Trace("Transmission privacy mode is enabled. Anonymizing data...");
                dataUnit = await _privacy.AnonymizeAsync(dataUnit).ConfigureAwait(false);
            }
            else
            {
                _log.Trace("Transmission privacy mode is disabled. Only masking data...");
                dataUnit = await _privacy.MaskAsync(dataUnit).ConfigureAwait(false);
            }

            // The audit runs before the consent check, so data that is rejected for lack of
            // consent has still been passed to the audit transmitter.
            await TryAuditAsync(dataUnit, _cts.Token).ConfigureAwait(false);

            // PreAuthorized data skips the consent lookup. Without consent the call throws before
            // anything is queued, persisted or reported to clients.
            if (!data.Configuration.Options.HasFlag(TransmissionOptions.PreAuthorized) && !await GetConsentForTransmissionAsync(data, ct).ConfigureAwait(false))
            {
                _log.Trace($"Throwing exception as telemetry consent not provided for  TDU with TID: {dataUnit.Id}");
                throw new NoTelemetryConsentException("Transmission consent not provided.");
            }

            // Realtime data never enters the in-memory queue, so it is persisted with now as its
            // action time.
            var finalTransmissionTime = now;
            _log.Info($"{(data.Configuration.Priority != Priority.Realtime ? "" : "Not ")}Adding TID \"{dataUnit.Id}\" to local queue as the priority is {data.Configuration.Priority}");
            if (data.Configuration.Priority != Priority.Realtime)
            {
                // Any other priority takes the first scheduled bucket that is below the bucket
                // cap; that bucket's time is also what gets persisted.
                finalTransmissionTime = AddToQueue(dataUnit, expectedTransmissionTimes);
            }

            try
            {
                // A persistence failure removes the unit from the in-memory queue again, so memory
                // and storage stay aligned, and the exception goes to the caller.
                await _dataManager.PersistQueueItemAsync(finalTransmissionTime, dataUnit, ct);
            }
            catch (Exception e)
            {
                _dataQueue.RemoveWhere(d => d.Id == dataUnit.Id);
                _log.Error($"Failed to persist data queue item: {e}");
                throw;
            }

            // Reports Queued under the transmitter the client is routed to, or Astra when the
            // client has no routing entry.
            await NotifyClientAsync(dataUnit, _transmissionSettings.TransmitterRoutingConfiguration.TryGetValue(data.ClientInfo.ClientAppId, out var t) ? t : Transmitter.Astra, TransmissionState.Queued, string.Empty, ct).ConfigureAwait(false);

            if (data.Configuration.Priority == Priority.Realtime)
            {
                _log.Trace($"Transmitting TDU with TID: {dataUnit.Id} immediately as the priority is: {data.Configuration.Priority}");
                // Realtime data is sent inline, so the caller waits through the whole retry loop
                // of TryTransmitAsync.
                await TransmitAsync(dataUnit, ct).ConfigureAwait(false);
            }

            // Reaching HighWatermark starts an offload that is not awaited;
            // OffloadDataFromQueueAsync itself lets only one offload run at a time.
            if (_dataQueue.Count() >= _transmissionSettings.HighWatermark)
            {
                OffloadDataFromQueueAsync().ConfigureAwait(false);
            }

            // The id is returned as soon as the unit is queued, persisted and reported;
            // transmission may still be pending.
            return dataUnit.Id;
        }

        private static async Task SimulateIncomingDataWait(BaseTransmissionData dataUnit)
        {
            await Task.Yield();
        }


        /// <summary>
        /// Consent from the telemetry consent plugin is enough. A GetTelemetryConsentException is
        /// logged and treated like missing consent; other exceptions propagate. Only the two client
        /// ids held in _orchestratorAppId and _bradburyAppId get a second check through the flags
        /// provider.
        /// </summary>
        private async Task<bool> GetConsentForTransmissionAsync(BaseTransmissionData data, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            try
            {
                var consentResult = await _telemetryConsent.GetTelemetryConsentAsync(ct).ConfigureAwait(false);
                if (consentResult.TelemetryConsentValue)
                {
                    return true;
                }
            }
            catch (GetTelemetryConsentException consentException)
            {
                _log.Error(consentException, "Failed to get telemetry consent.");
            }
            if (data.ClientInfo.ClientAppId == _orchestratorAppId || data.ClientInfo.ClientAppId == _bradburyAppId)
            {
                if (await _supportAssistTransmissionFlagsProvider.IsTransmissionRequiredAsync(ct).ConfigureAwait(false))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// High and Realtime use every bucket from now on, while other priorities keep only buckets
        /// whose hour is allowed. Both sequences are infinite and lazy.
        /// </summary>
        private IEnumerable<DateTimeOffset> ComputeTransmissionSchedule(BaseTransmissionData data, DateTimeOffset now)
        {
            return data.Configuration.Priority is Priority.High or Priority.Realtime
                ? ComputeHighPriorityBuckets(now)
                : ComputeNormalPriorityBuckets(now);
        }

        /// <summary>
        /// Registers Observer with a unique Id which is derived from each plugins TransmissionManagerClientId.
        /// </summary>
        /// <param name="clientAppId">ClientId which subscribes for data change notifications</param>
        /// <param name="observer">Observer object which invokes the data change notifications</param>
        public async Task RegisterObserverAsync(ClientAppId clientAppId, IObserver<TransmissionStatus> observer, CancellationToken ct = default)
        {
            // A client that is already registered has its old observer removed and replaced by the
            // new one, so each client has at most one observer.
            ct.ThrowIfCancellationRequested();
            await _notificationSupport.WaitForStartAsync(ct).ConfigureAwait(false);

            // TryAdd fails only when the client already has an observer.
            if (!_observers.TryAdd(clientAppId, observer))
            {
                _log.Warning("Client is already subscribed - dropping old subscription");
                if (_observers.Remove(clientAppId, out _))
                {
                    _observers.AddOrUpdate(clientAppId, observer, (_, _) => observer);
                }
            }
        }

        /// <summary>
        /// Allows clients(Eg: TelemetryUnitManager plugins) to register to receive transmission status notifications.
        /// </summary>
        /// <param name="clientAppId">Unique Id for each client plugin</param>
        /// <param name="transmissionId">TransmissionId for which the client is interested to receive notifications</param>
        public async Task SubscribeToTransmissionUpdatesAsync(ClientAppId clientAppId, TransmissionId transmissionId, CancellationToken ct = default)
        {
            // The client needs a registered observer first; otherwise the call only logs a warning
            // and returns. The subscription is persisted before it is added in memory, so it is
            // restored after a restart.
            ct.ThrowIfCancellationRequested();
            await _notificationSupport.WaitForStartAsync(ct).ConfigureAwait(false);

            if (!_observers.TryGetValue(clientAppId, out var _))
            {
                _log.Warning($"Client {clientAppId} is not subscribed for notifications");
                return;
            }

            await _dataManager.PersistSubscriberAsync(clientAppId, transmissionId, ct).ConfigureAwait(false);

            _subscribers.GetOrAdd(transmissionId, static _ => new ConcurrentHashSet<ClientAppId>()).Add(clientAppId);
            _log.Debug($"ClientAppId {clientAppId} successfully added as a subscriber to receive transmission updates.");

            // Catch-up: if the persisted current state is later than the last state actually sent
            // to this client, it is sent now. This comparison relies on the numeric order of
            // TransmissionState values. Example: current Transmitted, last sent Queued, so
            // Transmitted is delivered immediately; with nothing sent yet, any current state is
            // delivered.
            var updatedSubscriberInfo = await _dataManager.GetCurrentNotificationStateAsync(clientAppId, transmissionId, ct).ConfigureAwait(false);
            var lastPersistedNotificationState = await _dataManager.GetNotifiedStateAsync(clientAppId, transmissionId, ct).ConfigureAwait(false);
            if (updatedSubscriberInfo.State.HasValue && (!lastPersistedNotificationState.HasValue || updatedSubscriberInfo.State.Value > lastPersistedNotificationState.Value))
            {
                // Reports the client's routed transmitter, or Astra when it has no routing entry.
                var transmitter = _transmissionSettings.TransmitterRoutingConfiguration.TryGetValue(clientAppId, out var t) ? t : Transmitter.Astra;
                await NotifyClientInternalAsync(clientAppId, new TransmissionStatus(transmissionId, transmitter, updatedSubscriberInfo.State.Value, updatedSubscriberInfo.Message), ct).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Allows clients(Eg: TelemetryUnitManager plugins) to unregister to receive transmission status notifications.
        /// </summary>
        /// <param name="clientAppId">Unique Id for each client plugin</param>
        /// <param name="ct">CancellationToken</param>
        public async Task UnsubscribeFromTransmissionUpdatesAsync(ClientAppId clientAppId, TransmissionId transmissionId, CancellationToken ct = default)
        {
            // Removes one client from one transmission, both in memory and in persistence. The
            // transmission's entry is dropped once no subscriber is left. A transmission id with
            // no subscribers is ignored.
            ct.ThrowIfCancellationRequested();
            await _notificationSupport.WaitForStartAsync(ct).ConfigureAwait(false);

            if (_subscribers.TryGetValue(transmissionId, out var receivers))
            {
                receivers.Remove(clientAppId);
                await _dataManager.RemoveSubscriberAsync(clientAppId, transmissionId, ct).ConfigureAwait(false);

                if (!receivers.Contains(clientAppId) && !receivers.Any())
                {
                    _subscribers.TryRemove(transmissionId, out _);
                }
            }
        }

        /// <summary>
        /// Unregisters the observer of a client, so that if it is disposed/removed from the system, the TransmissionManager knows it.
        /// </summary>
        /// <param name="clientAppId">Client Id provided by the client</param>
        public async Task UnregisterObserverAsync(ClientAppId clientAppId, CancellationToken ct = default)
        {
            // Unlike the other public calls, this one does not wait for initialization. It throws
            // when the client has no observer, and it leaves the client's transmission
            // subscriptions in place.
            ct.ThrowIfCancellationRequested();

            if (!_observers.ContainsKey(clientAppId))
            {
                throw new ArgumentException($"Cannot unsubscribe {clientAppId} that has not subscribed");
            }

            if (!_observers.Remove(clientAppId, out _))
            {
                throw new InvalidOperationException($"Failed to remove {clientAppId} subscription");
            }

            await Task.Yield().ConfigureAwait(false);
        }

        /// <summary>
        /// Built only from the in-memory states recorded by NotifyClientInternalAsync. The result
        /// is copied with ToList inside the lock, so callers get a snapshot rather than a live
        /// view.
        /// </summary>
        public async Task<IEnumerable<TransmissionStatus>> GetCurrentTransmissionStatusAsync(ClientAppId clientAppId, CancellationToken ct)
        {
            await _notificationSupport.WaitForStartAsync(ct).ConfigureAwait(false);

            lock (_currentTransmissionState)
            {
                return _currentTransmissionState
                    .Where(kvp => kvp.Key.Item1 == clientAppId)
                    .Select(kvp =>
                    {
                        return new TransmissionStatus(
                            kvp.Key.Item2, _transmissionSettings.TransmitterRoutingConfiguration.TryGetValue(clientAppId, out var t) ? t : Transmitter.Astra,
                            kvp.Value);
                    })
                    .ToList();
            }
        }

        /// <summary>
        /// Reads the persisted current state through the data manager. No stored state throws
        /// InvalidOperationException; a missing notification time is only logged and returned as
        /// null.
        /// </summary>
        public async Task<TransmissionStatus> QueryCurrentTransmissionStatusAsync(ClientAppId clientAppId, TransmissionId transmissionId, CancellationToken ct)
        {
            await _notificationSupport.WaitForStartAsync(ct);

            var message = String.Empty;
            DateTimeOffset? clientNotificationTime = default;
            var tuple = await _dataManager.GetCurrentNotificationStateAsync(clientAppId, transmissionId, ct).ConfigureAwait(false);
            var notificationState = tuple.State;
            message = tuple.Message;
            clientNotificationTime = tuple.NotificationTime;

            if (!notificationState.HasValue)
            {
                throw new InvalidOperationException($"Failed to get the current state for {transmissionId}");
            }

            if (!clientNotificationTime.HasValue)
            {
                _log.Warning($"Failed to get the updated time for {transmissionId}");
            }

            return new TransmissionStatus(transmissionId,
                _transmissionSettings.TransmitterRoutingConfiguration.TryGetValue(clientAppId, out var t) ? t : Transmitter.Astra,
                notificationState.Value, message, clientNotificationTime);
        }

        /// <summary>
        /// Applys proxy settings to GlobalNetworkSettings class.
        /// </summary>
        /// <param name="proxySettings">Proxy configurations</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public async Task ApplyProxySettingsAsync(NetworkProxySettings proxySettings, CancellationToken ct)
        {
            // Waits for initialization, then saves the new proxy settings through
            // GlobalNetworkSettings and applies them.
            await _notificationSupport.WaitForStartAsync(ct);
            _log.Info("ApplyProxySettingsAsync: Received new proxy settings.. updating the global network settings.");
            _globalNetworkSettings?.SaveAndUpdateProxySettings(proxySettings);
        }

        /// <summary>
        /// Resets proxy settings in GlobalNetworkSettings class.
        /// </summary>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public async Task ResetProxySettingsAsync(CancellationToken ct)
        {
            // Waits for initialization, then resets the proxy settings kept by
            // GlobalNetworkSettings.
            await _notificationSupport.WaitForStartAsync(ct);
            _log.Info("ResetProxySettingsAsync: Received request to reset proxy settings.. updating the global network settings.");
            _globalNetworkSettings?.ResetProxySettings();
        }

        /// <summary>
        /// Set the transmission privacy mode
        /// </summary>
        /// <param name="privacyMode">Privacy mode to set</param>
        public async Task SetTransmissionPrivacyModeAsync(TransmissionPrivacyMode privacyMode, CancellationToken cancellationToken)
        {
            await _notificationSupport.WaitForStartAsync(cancellationToken).ConfigureAwait(false);
            // Only Disabled and Enabled are stored; any other value is ignored without an error.
            if (IsValidPrivacyMode(privacyMode))
            {
                SavePrivacyMode(privacyMode);
            }
        }

        /// <summary>
        /// Reads the registry on every call; nothing is cached.
        /// </summary>
        public async Task<TransmissionPrivacyMode> GetTransmissionPrivacyModeAsync(CancellationToken ct)
        {
            await _notificationSupport.WaitForStartAsync(ct).ConfigureAwait(false);
            return GetPrivacyModeFromRegistry();
        }

        /// <summary>
        /// Writes 1 for Enabled and 0 otherwise. Registry errors are logged as warnings and not
        /// thrown, so the caller gets no sign that the mode was not saved.
        /// </summary>
        private void SavePrivacyMode(TransmissionPrivacyMode privacyMode)
        {
            _log?.Trace($"Privacy Mode received : {privacyMode}");
            try
            {
                // CreateSubKey opens the key when it exists and creates it otherwise, in both
                // cases writable.
                using (var key = Registry.LocalMachine.CreateSubKey(TransmissionConfigKey, true))
                {
                    key?.SetValue(PrivacyModeKey, privacyMode == TransmissionPrivacyMode.Enabled ? 1 : 0, RegistryValueKind.DWord);
                    _log?.Trace($"Privacy Mode set sucessfully in registry: {privacyMode}");
                }
            }
            catch (Exception ex)
            {
                _log?.Warning("Error occurred while saving privacy mode in registry: " + ex.Message);
            }
        }

        /// <summary>
        /// Falls back to Disabled when the key is missing, the value is not an int, or the read
        /// throws. For example, a stored DWORD 2 reads as Disabled.
        /// </summary>
        private TransmissionPrivacyMode GetPrivacyModeFromRegistry()
        {
            try
            {
                var key = Registry.LocalMachine.OpenSubKey(TransmissionConfigKey, true);
                if (key is null) return TransmissionPrivacyMode.Disabled;
                var rawValue = key.GetValue(PrivacyModeKey);
                if (rawValue is not int value) return TransmissionPrivacyMode.Disabled;

                return value == 1 ? TransmissionPrivacyMode.Enabled : TransmissionPrivacyMode.Disabled;
            }
            catch (Exception ex)
            {
                _log?.Error(ex, "Error occurred while retrieving privacy mode from registry: " + ex.Message);
            }
            return TransmissionPrivacyMode.Disabled;
        }

        private bool IsValidPrivacyMode(TransmissionPrivacyMode privacyMode)
        {
            return privacyMode == TransmissionPrivacyMode.Disabled || privacyMode == TransmissionPrivacyMode.Enabled;
        }

        /// <summary>
        /// Plugin-start handler, declared async void, so every exception has to be caught and
        /// logged here; nothing can reach the event source.
        /// </summary>
        private async void FindTransmitters(IReadOnlyCollection<IFrameworkPlugin> changedPlugins)
        {
            try
            {
                // A plugin must be both ITransmitter and IAgentPlugin; the IAgentPlugin side is
                // used to log its name when Initialize fails.
                var foundTransmitters = changedPlugins.Where(o => o is ITransmitter and IAgentPlugin);
                if (!foundTransmitters.Any())
                {
                    return;
                }

                _log.Info($"Found {foundTransmitters.Count()} transmitters");
                foreach (var transmitter in foundTransmitters.Cast<ITransmitter>())
                {
                    try
                    {
                        // Keyed by the transmitter's TransmitterSupport value; a duplicate key
                        // makes Add throw ArgumentException, which is logged.
                        _transmitters.Add(transmitter.TransmitterSupport, transmitter);
                    }
                    catch (ArgumentException e)
                    {
                        var message = $"More than one transmitter supporting {transmitter.TransmitterSupport} is not allowed";
                        _log.Error(e, message);
                    }
                }

                // Before initialization, InitializeAsync handles the transmitters. Afterwards,
                // transmitters found late are initialized here.
                if (_initialized)
                {
                    await TryInitializeTransmittersAsync(_cts.Token);
                }

                // A newly found transmitter can satisfy the "Transmitters found" condition, so the
                // gate is checked again.
                ConditionedSignalInitialization();
            }
            catch (Exception e)
            {
                _log.Error($"An exception occurred while finding transmitters: {e}");
            }
        }
        #endregion

        #region IInitializationNotificationSupport
        public event EventHandler<InitializationStateEventArgs> InitializationStateNotification;

        /// <summary>
        /// Delegates to the initialization helper.
        /// </summary>
        public ValueTask<InitializationState> GetCurrentInitializationStateAsync()
        {
            return _notificationSupport.GetCurrentInitializationStateAsync();
        }
        #endregion

        #region IDtpCollectionService
        /// <summary>
        /// Unhooks the settings handler, cancels and disposes _cts so every linked token fires,
        /// then disposes both settings objects.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            this._transmissionSettings.RuntimeConfigurationChanged -= RuntimeConfigurationChangedHandler;
            _cts.Cancel();
            _cts.Dispose();
            _transmissionSettings.Dispose();
            _globalNetworkSettings?.Dispose();
            this._disposed = true;
        }

        #endregion

        #region Internal
        /// <summary>
        /// Collects SystemInformation and OperatingSystemInfo, then passes both with the network
        /// settings to every transmitter not yet initialized.
        /// </summary>
        private async Task TryInitializeTransmittersAsync(CancellationToken ct)
        {
            // DisposableWaitAsync returns a handle that releases _initSync when this scope ends,
            // including on exceptions.
            using var _ = await _initSync.DisposableWaitAsync(ct);

            // Initialization runs once per transmitter, and only when at least one transmitter exists. If a
            // collection below throws, the flag stays false and a later call tries again.
            if (_transmitters.Values.All(_initializedTransmitters.Contains) || !_transmitters.Any() || _collectionManager is null)
            {
                // Nothing to do: every transmitter is initialized, none exists yet, or there is no
                // collection manager.
                return;
            }

            _log.Info($"Initializing {_transmitters.Count} transmitters");

            // The datatype id comes from the metadata of a fresh T instance. All items are
            // collected at the default age and the first is deserialized. No item throws
            // DtpException, which ends this run before any transmitter is touched.
            async Task<T> CollectAsync<T>() where T : class, IMessage<T>, IMetadataProvider<ICollectionDatatypeMetadata>, new()
            {
                var metadata = new T();
                var id = ((IMetadataProvider<ICollectionDatatypeMetadata>)metadata).Metadata.DatatypeId;
                var item = (await _collectionManager.CollectDatatypeUsingDefaultAgeAsync(_appId, id, ItemId.All, ct))
                    .FirstOrDefault();
                return item?.SerializedBlob.Deserialize<T>() ?? throw new DtpException($"Failed to collect {typeof(T).Name}");
            }

            var sysInfo = await CollectAsync<SystemInformation>();
            var osInfo = await CollectAsync<OperatingSystemInfo>();
            foreach (var (_, transmitter) in _transmitters)
            {
                // HashSet.Add returns false for a transmitter that is already in the set.
                if (!_initializedTransmitters.Add(transmitter))
                {
                    continue;
                }

                try
                {
                    // A failing transmitter is logged and skipped and does not stop the others.
                    transmitter.Initialize(new SystemEnvelope(sysInfo, osInfo), _globalNetworkSettings);
                }
                catch (Exception e)
                {
                    _log.Warning($"Failed to initialize {((IAgentPlugin)transmitter).GetAgentPluginInfo().PluginName}: {e}");
                }
            }

            _transmittersInitialized = true;
        }

        /// <summary>
        /// Reloads persisted queue items and subscriptions after a restart. Errors are logged, so a
        /// failure can leave only part of the queue restored.
        /// </summary>
        private async Task TryRestoreDataQueueAsync(CancellationToken ct)
        {
            if (_dataManager is null)
            {
                return;
            }

            try
            {
                var storedItems = await _dataManager.ReadPersistedQueueAsync(ct).ConfigureAwait(false);
                foreach (var storedItem in storedItems)
                {
                    _log.Debug($"Restoring {storedItem.DataUnit.Id} for expected transmission time {storedItem.ActionTime}");
                    // Restored items go to their stored action time directly, without the bucket
                    // cap check in AddToQueue.
                    _dataQueue.Enqueue(storedItem.ActionTime, storedItem.DataUnit);
                }

                // The queue is counted after the restore, so the logged number also includes any
                // item queued before it.
                _log.Info($"Successfully restored {_dataQueue.SelectMany(kvp => kvp.Value).Count()} items out of {storedItems.Count()} to the queue");

                // A null subscriber list means there is nothing to restore.
                var subscribers  = await _dataManager.GetSubscribersAsync(ct).ConfigureAwait(false);
                if (subscribers == null)
                {
                    return;
                }

                _log.Trace($"Found {subscribers.Count} subscriptions in DB!");

                foreach (var (clientAppId, transmissionId) in subscribers)
                {
                    _subscribers.GetOrAdd(transmissionId, static _ => new ConcurrentHashSet<ClientAppId>()).Add(clientAppId);
                }

            }
            catch (Exception e)
            {
                _log.Warning($"Failed to restore the persisted data queue: {e}");
            }
        }

        /// <summary>
        /// Runs one transmitter on one data unit under the shared semaphore. Success or Ignore
        /// finishes the unit. RetryImmediately waits and tries again within the capped count.
        /// RetryLater, no network, or running out of attempts requeues it. Exceptions from an
        /// attempt are logged and count as a used attempt.
        /// </summary>
        private async Task TryTransmitAsync(ITransmitter transmitter, TransmissionDataUnit tdu, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            using var cts = _cts.LinkToken(ct);
            ct = cts.Token;

            await _semaphoreTryTransmit.WaitAsync(ct).ConfigureAwait(false);
            try
            {
                try
                {
                    // A state that is already final (Transmitted, Failed or Cancelled), for
                    // example after a cancel, ends here without calling the transmitter. A
                    // TransmissionIdNotFoundException is only logged, and transmission goes ahead.
                    var currentTransmissionState = (await QueryCurrentTransmissionStatusAsync(tdu.Data.ClientInfo.ClientAppId, tdu.Id, ct).ConfigureAwait(false)).State;
                    if (IsTransmissionStateFinal(currentTransmissionState))
                    {
                        return;
                    }
                }
                catch (TransmissionIdNotFoundException e)
                {
                    _log.Warning(e, $"Transmission state not found for TransmissionId: {tdu.Id}");
                }

                var retryCount = _transmissionSettings.ImmediateMaxRetryCount;
                // Caps immediate retries at 100.
                if (retryCount > 100)
                {
                    _log.Warning($"The configuration specifies an excessively large immediate retry count of {retryCount}. Limiting to 100 retries.");
                    retryCount = 100;
                }

                var interval = _transmissionSettings.ImmediateRetryInterval;
                // Keeps all immediate retries within one queue interval. Example: interval 30 s, 5
                // retries, QueueInterval 60 s; 150 s exceeds 60 s, so the interval becomes 60 s /
                // 5 = 12 s.
                if (interval * retryCount > _transmissionSettings.QueueInterval)
                {
                    var newInterval = _transmissionSettings.QueueInterval / retryCount;
                    _log.Warning($"Configuration specifies too large an immediate retry interval that would degrade performance. Using {newInterval}");
                    interval = newInterval;
                }

                ITransmissionResultAction result = null;
                for (var i = 0; i < retryCount; ++i)
                {
                    if (result is TransmissionAction.Success or TransmissionAction.Ignore)
                    {
                        return;
                    }

                    var performance = new Performance();
                    try
                    {
                        // During the retry, we need to check network and only retry if the network is available.
                        if (!await CheckNetworkAsync().ConfigureAwait(false))
                        {
                            // Without network, the unit is requeued one QueueInterval from now.
                            // enforceRequeueCount is false, so this does not count toward
                            // MaxRetryCount. The RetryLater object only carries the wait time.
                            await RequeueDataUnitForRetryLater(transmitter, tdu,
                                new TransmissionAction.RetryLater("Transmission was not successful and will be retried later.") { MinimumWaitTime = _transmissionSettings.QueueInterval }.MinimumWaitTime,
                                "No Network Access", false, ct).ConfigureAwait(false);
                            return;
                        }

                        result = await performance.MeasureExecutionAsync(async () => await InvokeTransmitterAsync(transmitter, tdu, ct).ConfigureAwait(false)).ConfigureAwait(false);
                        _log.Debug($"Transmission result for \"{tdu.Id}\" attempt {i + 1}/{retryCount} is {result}");

                        // A null result is thrown as an exception; the catch below logs it and the
                        // loop uses up another attempt.
                        if (result == null)
                        {
                            throw new InvalidOperationException($"Transmitter supporting {transmitter.TransmitterSupport} returned null");
                        }

                        // Success reports Transmitted and Ignore reports Failed. The unit is
                        // removed from the in-memory queue first, and a failure to notify does not
                        // stop its removal from persistence.
                        if (result is TransmissionAction.Success or TransmissionAction.Ignore)
                        {
                            _log.Trace($"Removing \"{tdu.Id}\" from local data queue.");
                            _dataQueue.RemoveWhere(d => d.Id == tdu.Id);

                            try
                            {
                                await NotifyClientAsync(tdu, transmitter.TransmitterSupport, result is TransmissionAction.Success ? TransmissionState.Transmitted : TransmissionState.Failed,
                                        result.Message, ct).ConfigureAwait(false);
                            }
                            catch (Exception e)
                            {
                                _log.Warning(e, "Failed to notify client about the transmission result");
                            }

                            // Remove the Queue Item from persistence only after a successful transmission
                            try
                            {
                                await _dataManager.RemoveQueueItemAsync(tdu.Id, ct).ConfigureAwait(false);
                            }
                            catch (Exception e)
                            {
                                _log.Info(e, $"Failed to remove queue item {tdu.Id} from the database");
                            }

                            return;
                        }

                        // When the transmitter asks for it, the proxy is refreshed before the
                        // wait, so the next attempt uses the refreshed proxy.
                        if (result is TransmissionAction.RetryImmediately retryImmediately)
                        {
                            if (retryImmediately.RefreshProxy)
                            {
                                _globalNetworkSettings.RefreshProxy();
                            }

                            await Task.Delay(interval, ct).ConfigureAwait(false);
                        }
                        else if (result is TransmissionAction.RetryLater retryLater)
                        {
                            if (retryLater.RefreshProxy)
                            {
                                _globalNetworkSettings.RefreshProxy();
                            }

                            await RequeueDataUnitForRetryLater(transmitter, tdu, retryLater.MinimumWaitTime, result.Message, enforceRequeueCount: true, ct).ConfigureAwait(false);

                            return;
                        }
                        else
                        {
                            // An unknown result type is logged and handled like an immediate
                            // retry.
                            _log.Error($"An invalid result type {result.GetType().Name} came back from {transmitter.TransmitterSupport}");
                            await Task.Delay(interval, ct).ConfigureAwait(false);
                        }
                    }
                    catch (Exception e)
                    {
                        _log.Warning(e, $"An unexpected exception occurred during transmission attempt {i + 1}/{retryCount}");
                    }
                    finally
                    {
                        Log(performance, $"Transmitting Data for {tdu}");
                    }
                }

                // All immediate attempts are used up; the unit is requeued from now with no extra
                // wait, and this counts toward MaxRetryCount.
                _log.Error($"Failed to transmit data after {retryCount} immediate retries... Adding back to queue");
                await RequeueDataUnitForRetryLater(transmitter, tdu, TimeSpan.Zero, "Failed transmit after immediate retries", true, ct).ConfigureAwait(false);
            }
            finally
            {
                // Released in finally, so an early return or an exception never leaves the shared
                // semaphore held.
                _semaphoreTryTransmit.Release();
            }
        }


        /// <summary>
        /// Reschedules from now plus minimumWaitTime. With enforceRequeueCount, the count kept in
        /// the payload metadata decides whether the unit is dropped instead. Example: MaxRetryCount
        /// 3. Counts 0, 1 and 2 requeue and store 1, 2 and 3; the next call reads 3, removes the
        /// persisted item and reports Failed.
        /// </summary>
        private async Task RequeueDataUnitForRetryLater(ITransmitter transmitter, TransmissionDataUnit tdu, TimeSpan minimumWaitTime, string message, bool enforceRequeueCount, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var retryTime = _timeManager.GetCurrentUtcTime().Add(minimumWaitTime);
            if (enforceRequeueCount)
            {
                // A missing dictionary or missing key counts as 0. When the dictionary is null the
                // count cannot be stored, so every check reads 0.
                var requeueCount = int.Parse(tdu.Data.CustomPayloadMetadata?.GetValueOrDefault(CustomPayloadMetadataKeys.RequeueCountKey, "0") ?? "0");
                if (requeueCount >= _transmissionSettings.MaxRetryCount)
                {
                    message = $"Maximum retry count ({_transmissionSettings.MaxRetryCount}) reached. Data unit {tdu.Id} has been requeued {requeueCount} times and it will be dropped.";
                    _log.Warning(message);
                    await _dataManager.RemoveQueueItemAsync(tdu.Id, ct).ConfigureAwait(false);
                    try
                    {
                        await NotifyClientAsync(tdu, transmitter.TransmitterSupport, TransmissionState.Failed, message, ct).ConfigureAwait(false);
                    }
                    catch (Exception e)
                    {
                        _log.Warning(e, "Failed to notify client about the transmission result");
                    }

                    return;
                }

                if (tdu.Data.CustomPayloadMetadata != null)
                {
                    tdu.Data.CustomPayloadMetadata[CustomPayloadMetadataKeys.RequeueCountKey] = (++requeueCount).ToString();
                }
            }

            // The schedule is recomputed from retryTime, so a Normal unit also moves to its next
            // allowed hour.
            await RequeueDataAsync(tdu, retryTime, ct).ConfigureAwait(false);

            // Reports InstructedToRetryLater with the transmitter's message, or with the reason
            // given by the caller.
            await NotifyClientAsync(tdu, transmitter.TransmitterSupport, TransmissionState.InstructedToRetryLater, message, ct).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the unit to the first transmitter whose key is of type Audit and only logs the
        /// result. A missing auditor is a warning. Exceptions other than NotImplementedException
        /// reach TransmitDataAsync and fail that call.
        /// </summary>
        private async Task TryAuditAsync(TransmissionDataUnit tdu, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var audit = _transmitters.FirstOrDefault(t => t.Key is Audit).Value;
            if (audit is null)
            {
                _log.Warning("No Audit transmitter found.");
                return;
            }

            try
            {
                var result = await InvokeTransmitterAsync(audit, tdu, ct).ConfigureAwait(false);
                _log.Trace($"Telemetry Audit result: {result.Result} - {result.Message}");
            }
            catch (NotImplementedException)
            {
                _log.Warning($"Failed to audit the data unit {tdu.Id} because auditor does not support the specified transmission data ({tdu.GetType()}).");
            }
        }

        /// <summary>
        /// Calls the TransmitDataAsync overload that matches the unit's generic type. An
        /// unsupported type, or a transmitter that throws NotImplementedException, yields an Ignore
        /// result; TryTransmitAsync treats Ignore as final and reports Failed.
        /// </summary>
        private async Task<ITransmissionResultAction> InvokeTransmitterAsync(ITransmitter transmitter, TransmissionDataUnit dataUnit, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            try
            {
                switch (dataUnit)
                {
                    case TransmissionDataUnit<TransmissionData> singleDataUnit:
                        return await transmitter.TransmitDataAsync(singleDataUnit, ct).ConfigureAwait(false);

                    case TransmissionDataUnit<AggregateTransmissionData> aggregateDataUnit:
                        return await transmitter.TransmitDataAsync(aggregateDataUnit, ct).ConfigureAwait(false);

                    default:
                        _log.Error($"Invalid data unit type: {(dataUnit).GetType()}");
                        return new TransmissionAction.Ignore($"Invalid data unit type: {(dataUnit).GetType()}");
                }
            }
            catch (NotImplementedException)
            {
                _log.Warning(
                    $"Failed to transmit the data unit {dataUnit.Id} because transmitter does not support the specified transmission data ({dataUnit.GetType()}).");
                return new TransmissionAction.Ignore(
                    $"Transmitter does not support the specified transmission data ({dataUnit.GetType()}).");
            }
        }

        /// <summary>
        /// When the transmission has subscribers, each one with a registered observer is notified
        /// concurrently, and the state is persisted inside NotifyClientInternalAsync. Subscribers
        /// without an observer are skipped. With no subscribers, the state is only persisted for
        /// the client that owns the data.
        /// </summary>
        private async Task NotifyClientAsync(TransmissionDataUnit item, Transmitter transmitter, TransmissionState state, string message, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            if (_subscribers.TryGetValue(item.Id, out var clientAppIds) && clientAppIds?.Any() == true)
            {
                var tasks = new List<Task>();
                foreach (var clientAppId in clientAppIds)
                {
                    // Don't await individual notifications to speed up the operation.
                    if (_observers.TryGetValue(clientAppId, out var _))
                    {
                        tasks.Add(NotifyClientInternalAsync(clientAppId, new TransmissionStatus(item.Id, transmitter, state, message), ct));
                    }
                    else
                    {
                        _log.Trace($"{nameof(NotifyClientAsync)} Observer not found for clientId: {clientAppId}");
                    }

                }

                await Task.WhenAll(tasks).ConfigureAwait(false);
                return;
            }
            await _dataManager.PersistCurrentNotificationStateAsync(item.Data.ClientInfo.ClientAppId, new TransmissionStatus(item.Id, transmitter, state, message), ct)
                                        .ConfigureAwait(false);
        }

        /// <summary>
        /// Records the state in memory before looking for an observer, so
        /// GetCurrentTransmissionStatusAsync sees it even for a client without one. After OnNext,
        /// both the notified state, which the subscribe catch-up compares against, and the current
        /// state are persisted. A disposed remote observer is removed.
        /// </summary>
        protected virtual async Task NotifyClientInternalAsync(ClientAppId clientId, TransmissionStatus transmissionStatus, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            lock (_currentTransmissionState)
            {
                _currentTransmissionState[(clientId, transmissionStatus.Id)] = transmissionStatus.State;
            }
            if (!_observers.TryGetValue(clientId, out var observer))
            {
                return;
            }

            try
            {
                observer.OnNext(transmissionStatus);
                await _dataManager.PersistNotifiedStateAsync(clientId, transmissionStatus, ct).ConfigureAwait(false);
                await _dataManager.PersistCurrentNotificationStateAsync(clientId, transmissionStatus, ct).ConfigureAwait(false);
            }
            catch (ObjectDisposedException)
            {
                _log.Warning($"Remote Observer was disconnected by an external process. Unsubscribing it. Data unit: {transmissionStatus.Id}");
                _observers.Remove(clientId, out _);
            }
        }

        /// <summary>
        /// Recomputes the bucket schedule from startTime, takes the first bucket with room, and
        /// persists the unit again under the new action time.
        /// </summary>
        private async Task RequeueDataAsync(TransmissionDataUnit item, DateTimeOffset startTime, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var allowedTransmissionTimes = ComputeTransmissionSchedule(item.Data, startTime);
            var transmissionTime = AddToQueue(item, allowedTransmissionTimes);
            await _dataManager.RequeueItemAsync(transmissionTime, item, ct).ConfigureAwait(false);
        }

        /// <summary>
        /// Produces bucket boundaries on a grid anchored at midnight of now's date at the manager's
        /// time-zone offset, starting with the first boundary after now. Example: 15-minute
        /// buckets, now 10:07, gives bucket 40 (10:00); 10:00 is not after now, so the sequence is
        /// 10:15, 10:30 and so on. At exactly 10:00 the first value is also 10:15.
        /// </summary>
        private IEnumerable<DateTimeOffset> ComputeHighPriorityBuckets(DateTimeOffset now)
        {
            var bucketSize = _transmissionSettings.TimeSpanBucketSize;
            var midnight = now.ToDateOnly().ToLocalMidnight(_timeManager.GetTimeZoneOffset());
            // The cast truncates, so any time within a bucket maps to that bucket's start.
            var currentTimeBucket = (int)(((double)(now - midnight).Ticks / bucketSize.Ticks));
            var startTime = midnight + (currentTimeBucket * bucketSize);
            var i = startTime <= now ? 1 : 0;

            while (true)
            {
                yield return startTime.Add(bucketSize * i++);
            }
        }

        /// <summary>
        /// Filters the high-priority grid to allowed upload hours. Example: allowed hours {2},
        /// 30-minute buckets, now 10:07; the first values are 02:00 and 02:30 of the next day.
        /// </summary>
        private IEnumerable<DateTimeOffset> ComputeNormalPriorityBuckets(DateTimeOffset now)
        {
            var allowedUploadHours = _transmissionSettings.AllowedUploadHours;
            var highPriorityBuckets = ComputeHighPriorityBuckets(now);
            return highPriorityBuckets.Where(x =>
                allowedUploadHours.Contains(x.Hour));
        }

        // Data Queue Maintenance
        private DateTimeOffset AddToQueue(TransmissionDataUnit dataUnit, IEnumerable<DateTimeOffset> allowedTransmissionTimes)
        {
            // Scans the schedule for the first bucket holding fewer than BucketMaxTduCount units,
            // enqueues there and returns that time. Example: cap 2, 10:15 holds 2, 10:30 holds 1,
            // so the unit goes to 10:30.
            lock (_queueSync)
            {
                var transmissionTime = allowedTransmissionTimes.First(t => _dataQueue.CountBucket(t) < _transmissionSettings.BucketMaxTduCount);

                _dataQueue.Enqueue(transmissionTime, dataUnit);
                _log.Trace($"{nameof(AddToQueue)}: data queued successfully for transmission by {transmissionTime}: {dataUnit.Id}");

                return transmissionTime;
            }
        }

        /// <summary>
        /// Brings the queue back toward LowWatermark in two passes. The first pass sends units
        /// early, Realtime first, then High, then Normal. The second pass recounts and drops what
        /// is still over the mark, Normal first, then High, then Realtime. Dropped units stay in
        /// persistence, and no client is notified.
        /// </summary>
        private async Task OffloadDataFromQueueAsync()
        {
            // A zero timeout makes this a try-acquire: a concurrent offload returns at once
            // instead of waiting.
            if (!(await _offloadSem.WaitAsync(TimeSpan.Zero)))
            {
                return;
            }

            // Releases the semaphore however the method exits.
            using var _ = new Disposable(() => _offloadSem.Release());

            // Example: 120 queued and a LowWatermark of 80 give 40 units to offload.
            var itemsToOffload = _dataQueue.Count() - _transmissionSettings.LowWatermark;
            foreach (var i in Enumerable.Range(0, itemsToOffload))
            {
                try
                {
                    if (_cts.IsCancellationRequested)
                    {
                        break;
                    }

                    if (_dataQueue.TryPopWhere(unit => unit.Data.Configuration.Priority == Priority.Realtime, out var realTimeRecord))
                    {
                        _log.Info($"Offloading realtime priority TDU {realTimeRecord.Item2.Id}");
                        // Goes through the normal due-item handler, so a non-High unit outside the
                        // allowed hours is requeued rather than sent and the queue may not shrink.
                        await OnQueueItemAvailableAsync(realTimeRecord.Item1, realTimeRecord.Item2).ConfigureAwait(false);
                        continue;
                    }

                    if (_dataQueue.TryPopWhere(unit => unit.Data.Configuration.Priority == Priority.High, out var highPriorityRecord))
                    {
                        _log.Info($"Offloading high priority TDU {highPriorityRecord.Item2.Id}");
                        await OnQueueItemAvailableAsync(highPriorityRecord.Item1, highPriorityRecord.Item2).ConfigureAwait(false);
                        continue;
                    }

                    if (_dataQueue.TryPopWhere(unit => unit.Data.Configuration.Priority == Priority.Normal, out var normalPriorityRecord))
                    {
                        _log.Info($"Offloading low priority TDU {normalPriorityRecord.Item2.Id}");
                        await OnQueueItemAvailableAsync(normalPriorityRecord.Item1, normalPriorityRecord.Item2).ConfigureAwait(false);
                        continue;
                    }

                    break; // no more data to offload
                }
                catch (Exception e)
                {
                    _log.Warning($"Failed while offloading data at iteration {i}: {e}");
                }
            }

            // Recounted because the first pass may have requeued units instead of removing them.
            itemsToOffload = _dataQueue.Count() - _transmissionSettings.LowWatermark;
            foreach (var i in Enumerable.Range(0, itemsToOffload))
            {
                try
                {
                    if (_cts.IsCancellationRequested)
                    {
                        return;
                    }

                    // The popped unit is discarded; popping alone removes it from the in-memory
                    // queue.
                    if (_dataQueue.TryPopWhere(unit => unit.Data.Configuration.Priority == Priority.Normal, out var normalPriorityRecord))
                    {
                        _log.Info($"Dropping low priority TDU {normalPriorityRecord.Item2.Id}");
                        continue;
                    }

                    if (_dataQueue.TryPopWhere(unit => unit.Data.Configuration.Priority == Priority.High, out var highPriorityRecord))
                    {
                        _log.Info($"Dropping high priority TDU {highPriorityRecord.Item2.Id}");
                        continue;
                    }

                    if (_dataQueue.TryPopWhere(unit => unit.Data.Configuration.Priority == Priority.Realtime, out var realTimeRecord))
                    {
                        _log.Info($"Dropping realtime priority TDU {realTimeRecord.Item2.Id}");
                        continue;
                    }

                    return; // no more data to offload
                }
                catch (Exception e)
                {
                    _log.Warning($"Failed while offloading data at iteration {i}: {e}");
                }
            }
        }

        /// <summary>
        /// Only Transmitted, Failed and Cancelled are final; null and every other state allow
        /// transmission.
        /// </summary>
        private bool IsTransmissionStateFinal(TransmissionState? state) =>
            state is TransmissionState.Transmitted or TransmissionState.Failed or TransmissionState.Cancelled;
        #endregion

        /// <summary>
        /// Cancels a pending transmission under the transmission semaphore, so it cannot interleave
        /// with an attempt's state check and retries. An already final state is returned as it
        /// stands. Otherwise the unit is removed from persistence, where a failure is only logged,
        /// and from the queue, and Cancelled is reported only to the calling client.
        /// </summary>
        public async Task<TransmissionStatus> CancelTransmissionAsync(ClientAppId clientAppId, TransmissionId transmissionId, CancellationToken cancellationToken)
        {
            using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, _cts.Token);
            cancellationToken = cts.Token;
            cancellationToken.ThrowIfCancellationRequested();
            await _notificationSupport.WaitForStartAsync(cancellationToken).ConfigureAwait(false);

            await _semaphoreTryTransmit.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                TransmissionState? currentState = null;
                var tuple = await _dataManager.GetCurrentNotificationStateAsync(clientAppId, transmissionId, cancellationToken).ConfigureAwait(false);
                currentState = tuple.State;
                if (IsTransmissionStateFinal(currentState))
                {
                    // The status always names Astra as the transmitter, whatever the client's
                    // routing, and the stored message is used when there is one.
                    return new TransmissionStatus(transmissionId, Transmitter.Astra, tuple.State.Value,
                        tuple.Message ?? $"Transmission already in '{tuple.State.Value}' state.", tuple.NotificationTime);
                }

                try
                {
                    await _dataManager.RemoveQueueItemAsync(transmissionId, cancellationToken).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    _log.Warning($"Failed to remove queue item: {e}");
                }

                _dataQueue.RemoveWhere(d => d.Id == transmissionId);

                // The Cancelled status is stamped with the current UTC time and always names
                // Astra.
                var cancellationStatus = new TransmissionStatus(transmissionId, Transmitter.Astra, TransmissionState.Cancelled, "Transmission cancelled.", DateTime.UtcNow);

                await NotifyClientInternalAsync(clientAppId, cancellationStatus, cancellationToken).ConfigureAwait(false);

                return cancellationStatus;
            }
            finally
            {
                _semaphoreTryTransmit.Release();
            }
        }

        private int GetDataQueueCount()
        {
            return _dataQueue.Count();
        }

        /// <summary>
        /// Holds the payload metadata key under which RequeueDataUnitForRetryLater stores the
        /// requeue count as a decimal string.
        /// </summary>
        private struct CustomPayloadMetadataKeys
        {
            public const string RequeueCountKey = "requeue_count";
        }
    }
}
