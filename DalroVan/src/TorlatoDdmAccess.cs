/*
 * Wraps a DdmAccess pipe client so that SOLTARIX commands, responses and notifications reach the
 * rest of the program as events, with native monitor detection as the fallback source of monitor
 * data. Start hooks the client's events, creates a queue and a worker task, and sends Ready to the
 * SOLTARIX state machine. Pipe callbacks only enqueue; ProcessQueue then hands commands to
 * ProcessCommand and notifications to ProcessNotification on one background thread. Monitor data
 * lives in _monitorInfos and _currentMonitorIndex under _lock, filled either by
 * TryFetchMonitorInfo from SOLTARIX or by FetchNativeMonitorInfo from the helper. The nested
 * SoltarixStateMach reads those fields and raises this class's events, while VcpCacheStateMach
 * keeps cached VCP values in step with set-VCP notifications and disconnects.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using DdmCommon;
using DdmCommon.CommunicationStream;
using DdmCommon.JsonCommunicationStream;
using DdmCommon.Utilities;
using DdmCommon.VCP;
using DorreTia;
using SoltarixJsonCommon;
using DalroVan.DdmSkvm;
using DalroVan.StateMachine;
using DalroVan.StateMachine.SOLTARIX;


namespace DalroVan
{
    /// <summary>
    /// Outgoing commands and responses are held back until an ON_NKVM command has been processed,
    /// and every Start or Stop clears that readiness again.
    /// </summary>
    public class TorlatoDdmAccess : IDdmAccess
    {
        public event EventHandler<Exception> ErrorOccurred;
        /// <summary>
        /// Raised after a queued pipe notification has been handled, for native plug notices, for
        /// connected-monitor count changes, and directly by SoltarixStateMach for NkvmOffNotify and
        /// DDMLaunchReady.
        /// </summary>
        public event EventHandler<IDdmNotification> DdmChanged;
        /// <summary>
        /// Raised on the worker thread for each queued command except
        /// UPDATE_SUPPORTED_MONITOR_LIST, which is answered and handled here instead.
        /// </summary>
        public event EventHandler<IDDM_COMMAND> CommandReceived;
        public event EventHandler<bool> ConnectionChanged;
        /// <summary>
        /// Raised by SoltarixStateMach after every native or SOLTARIX fetch, including a failed
        /// SOLTARIX fetch that fell back to native data.
        /// </summary>
        public event EventHandler MonitorInfoChanged;
        /// <summary>
        /// Raised only when TryFetchSOLTARIXMonitorInfo succeeds; the sender is the state machine,
        /// not this class.
        /// </summary>
        public event EventHandler SOLTARIXMonitorInfoGot;
        /// <summary>
        /// Raised once per ON_NKVM command, right after the readiness flag is set and DDPMisReady
        /// has gone through both state machines.
        /// </summary>
        public event EventHandler SOLTARIXReady;

        /// <summary>
        /// Created once in the constructor and reused across every Start and Stop; CleanupSOLTARIX
        /// stops it and removes the handlers but never replaces it.
        /// </summary>
        private DdmAccess _ddmAccess;
        private IClientServerCommon _clientServerCommon;

        /// <summary>
        /// Guards Start, Stop, TryConnectSOLTARIX and every swap of the monitor list and index;
        /// VcpCacheStateMach takes the same lock when it reads or changes them.
        /// </summary>
        private object _lock = new object();

        /// <summary>
        /// Holds the Index value of a MonitorInfo, not a position in the list; it is looked up with
        /// FirstOrDefault(m =&gt; m.Index == ...). A native fetch with no monitors sets it to -1.
        /// </summary>
        private int _currentMonitorIndex;
        /// <summary>
        /// Always replaced as a whole list by the two fetch methods, so a reader holding the old
        /// reference keeps a consistent snapshot.
        /// </summary>
        private List<MonitorInfo> _monitorInfos;
        private IMonitorInfoHelper _monitorInfoHelper;

        /// <summary>
        /// Set by Initialization; every use is null-conditional, so before that call Start and
        /// Handle simply skip the SOLTARIX machine.
        /// </summary>
        private IContext _soltarixStateMach;
        private VcpCacheStateMach _vcpCacheStateMach;
        /// <summary>
        /// Turns plug, list and count inputs into a connected-monitor count change input when the
        /// count moves; a null result means no change.
        /// </summary>
        private ConnectedSupportedMonitorCountHandler _connectedSupportedMonitorCountHandler;

        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Typed as object because both IDDM_COMMAND and IDdmNotification items share this one
        /// queue and keep their arrival order.
        /// </summary>
        private BlockingCollection<object> _queue;
        private Task _processQueueTask;

        /// <summary>
        /// Makes Start and Stop idempotent: a second Start returns true without subscribing twice,
        /// and Stop on a stopped instance does nothing.
        /// </summary>
        private bool _started = false;

        private bool _isSystemServiceMode = false;
        private bool _limitedSw = false;
        /// <summary>
        /// Gates SendCommandAndWaitForResponse and SendResponse. Only ON_NKVM sets it; Start, Stop,
        /// CleanupSOLTARIX and a DisconnectSOLTARIX input clear it.
        /// </summary>
        private bool _isSOLTARIXReady = false;
        private int _debounceMonitorPlugDetectionInterval = DebounceInterval.MonitorPlugDetectionDebounce;
        /// <summary>
        /// One-shot timer restarted by every pipe plug notice, so a burst of notices ends in a
        /// single queued MonitorPlugDetection.
        /// </summary>
        private System.Timers.Timer _debounceMonitorPlugDetectionTimer;

        #region IDdmAccess implementation
        public int CurrentMonitorIndex { get => _currentMonitorIndex; }

        /// <summary>
        /// Builds a new list on each read that holds the same MonitorInfo objects, so callers can
        /// reorder or trim it without touching _monitorInfos, but not the entries themselves.
        /// </summary>
        public List<IMonitorInfo> MonitorInfos => _monitorInfos?.Cast<IMonitorInfo>().ToList();

        /// <summary>
        /// Null when there is no client, which is why the constructor checks it before setting
        /// values.
        /// </summary>
        public Timeouts Timeouts => _ddmAccess?.Timeouts;

        /// <summary>
        /// Reports the pipe link only; a connected client may still refuse commands here until
        /// ON_NKVM has arrived.
        /// </summary>
        public bool IsConnected => _ddmAccess?.IsConnected ?? false;

        public bool IsSOLTARIXReady => _isSOLTARIXReady;

        /// <summary>
        /// True only after a full SOLTARIX fetch, including the current monitor's VCP fetch, has
        /// succeeded; any native fetch sets it back to false.
        /// </summary>
        public bool IsSOLTARIXMonitorInfoGot { get; private set; } = false;
        #endregion IDdmAccess implementation

        // add monitorInfoHelper because we need it in MonitorPlugDetected
        public TorlatoDdmAccess(ICommunicationStream communicationStream, IMonitorInfoHelper monitorInfoHelper, bool isSystemServiceMode) :
            this(new ClientServerCommon(communicationStream), monitorInfoHelper, isSystemServiceMode)
        {
        }

        /// <summary>
        /// The other constructor wraps a raw stream in a ClientServerCommon and lands here, so all
        /// set-up lives in this one body.
        /// </summary>
        public TorlatoDdmAccess(IClientServerCommon clientServerCommon, IMonitorInfoHelper monitorInfoHelper, bool isSystemServiceMode)
        {
            _clientServerCommon = clientServerCommon;
            _ddmAccess = new DdmAccess(_clientServerCommon);

            // The guard covers a client whose Timeouts property is null; then the client keeps its
            // own defaults.
            if (Timeouts != null)
            {
                // Monitor info gets the longest wait, VCP reads the next longest, and command and
                // response sends share one shorter value.
                Timeouts.GET_MONITOR_INFO_RESPONSE = 15000;
                Timeouts.GET_VCP_RESPONSE = 8000;
                Timeouts.Connect = 10000;
                Timeouts.SEND_COMMAND = 6000;
                Timeouts.SEND_RESPONSE = 6000;
            }

            _monitorInfoHelper = monitorInfoHelper;
            _isSystemServiceMode = isSystemServiceMode;

            // Starts at 0 rather than -1; the first fetch replaces it with a real Index or -1.
            _currentMonitorIndex = 0;
            _monitorInfos = new List<MonitorInfo>();
            // Both helpers are built here, not in Start, so the VCP cache and count tracking
            // survive Stop and Start cycles.
            _vcpCacheStateMach = new VcpCacheStateMach(this);
            _connectedSupportedMonitorCountHandler = new ConnectedSupportedMonitorCountHandler(_monitorInfoHelper);
        }

        #region IDdmAccess implementation
        /// <summary>
        /// Must be called before Start for the Ready input to reach the SOLTARIX machine; later
        /// calls take effect on the next Start.
        /// </summary>
        public void Initialization(IContext soltarixStateMach)
        {
            _soltarixStateMach = soltarixStateMach;
        }

        /// <summary>
        /// Runs entirely under _lock so two threads cannot both see _started as false and subscribe
        /// handlers or start workers twice.
        /// </summary>
        public bool Start()
        {
            lock (_lock)
            {
                try
                {
                    if (_started)
                    {
                        Logger.LogLine(LogLevel.Debug, "[SKVM][WDA][Start] started");
                        return true;
                    }

                    // These three subscriptions are removed again in CleanupSOLTARIX, so a Start
                    // after Stop adds each handler exactly once.
                    if (_ddmAccess != null)
                    {
                        _ddmAccess.ErrorOccurred += _ddmAccess_ErrorOccurred;
                        _ddmAccess.DdmChanged += _ddmAccess_DdmChanged;
                        _ddmAccess.CommandReceived += _ddmAccess_CommandReceived;
                    }

                    if (_monitorInfoHelper != null)
                    {
                        // Stop removes this handler, so native plug events are only routed while
                        // started.
                        _monitorInfoHelper.MonitorPlugDetected += MonitorPlugDetected;
                    }

                    // A new token, queue and worker are made on every Start, because CleanupSOLTARIX
                    // disposes the old ones and sets them to null.
                    _cancellationTokenSource = new CancellationTokenSource();
                    _queue = new BlockingCollection<object>(); ;
                    // The worker gets no token of its own; ProcessQueue reads the fields on each
                    // pass, which is how CleanupSOLTARIX ends it.
                    _processQueueTask = Task.Run(() => ProcessQueue());

                    // Created per Start with the debounce interval; AutoReset false makes each
                    // Start of the timer fire Elapsed at most once.
                    _debounceMonitorPlugDetectionTimer = new System.Timers.Timer(_debounceMonitorPlugDetectionInterval);
                    _debounceMonitorPlugDetectionTimer.AutoReset = false;
                    // Elapsed runs on a thread-pool thread, and DebounceMonitorPlugDetection only
                    // enqueues, so plug handling still happens on the worker thread.
                    _debounceMonitorPlugDetectionTimer.Elapsed += (object o, ElapsedEventArgs e) => { DebounceMonitorPlugDetection(); };
                    // The timer stays idle until the first plug notice arrives through
                    // _ddmAccess_DdmChanged.
                    _debounceMonitorPlugDetectionTimer.Stop();

                    // SOLTARIXStateMachine is never Stopped but initialized when WDA is initialized first time
                    // SOLTARIXStateMachine IDLE state should be triggered when SKVM start on, or start/restart WDA.
                    _soltarixStateMach?.Handle(new Ready());

                    _started = true;
                    // Cleared on each Start so commands wait for a fresh ON_NKVM even if the
                    // previous session had already been ready.
                    _isSOLTARIXReady = false;

                    return true;
                }
                catch (Exception ex)
                {
                    Logger.LogLine(LogLevel.Debug, "[SKVM][WDA][Start] error " + ex.Message);

                    ErrorOccurred?.Invoke(this, ex);
                    CleanupSOLTARIX();

                    _started = false;

                    return false;
                }
            }
        }

        /// <summary>
        /// Also under _lock, so Stop cannot interleave with a Start that is halfway through
        /// creating the queue and worker.
        /// </summary>
        public bool Stop()
        {
            lock (_lock)
            {
                if (!_started)
                {
                    Logger.LogLine(LogLevel.Debug, "[SKVM][WDA][Stop] stopped");
                    return true;
                }

                Logger.LogLine(LogLevel.Debug, "[SKVM][WDA][Stop] stopping");

                if (_monitorInfoHelper != null)
                {
                    _monitorInfoHelper.MonitorPlugDetected -= MonitorPlugDetected;
                }

                // Unhooks client events, stops the client and ends the worker by completing and
                // cancelling the queue.
                CleanupSOLTARIX();

                _started = false;
                _isSOLTARIXReady = false;

                return true;
            }
        }

        public TResponse SendCommandAndWaitForResponse<TCommand, TResponse>(TCommand command, int timeout)
            where TCommand : IDDM_COMMAND
            where TResponse : IDDM_RESPONSE
        {
            // Commands go out only once ON_NKVM has set _isSOLTARIXReady. Before that, callers get
            // default(TResponse), which is null for reference types.
            if (_ddmAccess != null && _ddmAccess.IsConnected && _isSOLTARIXReady)
            {
                // The caller's timeout is passed through unchanged; the Timeouts set in the
                // constructor cover other client operations.
                return _ddmAccess.SendCommandAndWaitForResponse<TCommand, TResponse>(command, timeout);
            }
            return default(TResponse);
        }

        /// <summary>
        /// Returns false without sending whenever the client is missing, disconnected or SOLTARIX
        /// is not yet ready.
        /// </summary>
        public bool SendResponse(IDDM_RESPONSE response)
        {
            if (_ddmAccess != null && _ddmAccess.IsConnected && _isSOLTARIXReady)
            {
                return _ddmAccess.SendResponse(response);
            }
            return false;
        }

        /// <summary>
        /// Entry point for all state machine inputs, from the worker thread, native plug events and
        /// the nested machines.
        /// </summary>
        public void Handle(IStateMachInput input)
        {
            try
            {
                // The flag is cleared and the client stopped before either machine sees the input,
                // so any command a machine sends while handling it returns default.
                if (input is DisconnectSOLTARIX)
                {
                    _isSOLTARIXReady = false;
                    _ddmAccess?.Stop();
                }

                // The SOLTARIX state machine gets each input first, then the VCP cache machine.
                // Exceptions from either are reported through ErrorOccurred.
                _soltarixStateMach?.Handle(input);
                _vcpCacheStateMach?.Handle(input);
            }
            catch (Exception e)
            {
                ErrorOccurred?.Invoke(this, e);
            }
        }

        public void FetchNativeMonitorInfo()
        {
            lock (_lock)
            {
                // The native list replaces the SOLTARIX list. When no helper or no monitor is present,
                // the list is empty and the index stays -1.
                _monitorInfos = _monitorInfoHelper?.GetSupportedMonitorInfo() ?? new List<MonitorInfo>();
                _currentMonitorIndex = -1;

                if (_monitorInfos.Count > 0)
                {
                    // Uses the first entry's Index, not 0. Example: native monitors with Index 2
                    // and 4 give a current index of 2.
                    _currentMonitorIndex = _monitorInfos[0].Index;
                }

                // With no SOLTARIX data, the software is always treated as limited.
                _limitedSw = true;
                IsSOLTARIXMonitorInfoGot = false;
            }
        }

        // 20250407 try to get monitor information until SOLTARIX service ready
        public bool TryFetchMonitorInfo()
        {
            // Every failure below throws FetchMonitorInfoException, so the method returns true
            // only when the list, the current index and the current monitor's VCP fetch all
            // succeed; otherwise the catch installs native data.
            try
            {
                var soltarixMonitorInfos = _ddmAccess.MonitorInfos;

                // Runs before any check, so the helper's supported list follows the SOLTARIX
                // capabilities even when this fetch later fails.
                UpdateSupportedMonitorList(soltarixMonitorInfos);

                var current = -1;

                if (soltarixMonitorInfos == null || !(soltarixMonitorInfos.Count > 0))
                {
                    current = -1;
                    Logger.LogLine(LogLevel.Debug, $"[SKVM][VCSM] no monitor infos 1");
                    throw new FetchMonitorInfoException();
                }
                else if (soltarixMonitorInfos.Count == 1)
                {
                    current = soltarixMonitorInfos[0].Index;
                    Logger.LogLine(LogLevel.Debug, $"[SKVM][VCSM] only one monitor info, use its index {current}");
                }
                else if (soltarixMonitorInfos.Count > 1)
                {
                    Logger.LogLine(LogLevel.Debug, $"[SKVM][VCSM] MonitorInfos count > 1, send GET_CURRENT_MONITOR_INDEX");
                    // Up to three reads of CurrentMonitorIndex, stopping at the first value other
                    // than -1. Example: reads of -1 then 5 stop after two tries with current 5.
                    var count = 3;
                    while (count > 0 && current == -1)
                    {
                        current = _ddmAccess.CurrentMonitorIndex;
                        Logger.LogLine(LogLevel.Debug, $"[SKVM][VCSM] retryCount={count} CurrentMonitorIndex={current}");
                        --count;
                    }

                    // Three failed reads fall back to the first entry's Index instead of failing
                    // the whole fetch.
                    if (current == -1)
                    {
                        Logger.LogLine(LogLevel.Debug, $"[SKVM][VCSM] Can't get CurrentMonitorIndex, use first item Index");
                        current = soltarixMonitorInfos[0].Index;
                    }
                }

                // MonitorInfos first, and then CurrentMonitorIndex
                // If CurrentMonitorIndex > 0 before getting MonitorInfos, we got monitor information from SOLTARIX
                // Solution: let CurrentMonitorIndex = -1 before we got MonitorInfos successfully
                if (current == -1)
                {
                    Logger.LogLine(LogLevel.Debug, $"[SKVM][VCSM] invalid CurrentMonitorIndex");
                    throw new FetchMonitorInfoException();
                }

                // Debug SOLTARIX cmd/resp version control exception
                // Ex: when changing to new WXD9572BukS.exe(v2.11.1.1) from old WXD9572BukS.exe(v2.7.1.2), 
                // "GET_CURRENT_MONITOR_INDEX" cmd will be sent using soltarix protocol v1.0 (expected using v2.0) 
                // so the return index is only 1, which not correct.
                if (soltarixMonitorInfos.FirstOrDefault(d => d.Index == current) == null)
                {
                    Logger.LogLine(LogLevel.Debug, $"[SKVM][VCSM] CurrentMonitorIndex not in SOLTARIX MonitorInfos");
                    throw new FetchMonitorInfoException();
                }

                var allMonitorInfos = new List<MonitorInfo>();
                var tmpMonitorInfos = soltarixMonitorInfos;
                // The null fallback cannot be hit here because an empty or null list has already
                // thrown; each entry is rebuilt as a MonitorInfo so its VCP can be replaced.
                foreach (var mi in tmpMonitorInfos ?? Enumerable.Empty<IMonitorInfo>())
                {
                    var clone = new MonitorInfo(mi);

                    // Limited or VCP-less monitors get a null VCP, so VCP fetches, cache updates
                    // and the same-value check all skip them.
                    if (mi.LimitedSW || mi.VCP == null)
                    {
                        clone.VCP = null;
                    }
                    else
                    {
                        IVCP newVcp = null;
                        // Models the helper marks for the new PBP mode get VcpCache_CY26_Pbp;
                        // without a helper every monitor gets a plain VcpCache.
                        if (_monitorInfoHelper?.IsNewPBPModeSupportedModel(clone.ModelName) ?? false)
                        {
                            Logger.LogLine(LogLevel.Debug, $"[SKVM][VCSM] {clone.ModelName} uses VcpCache_CY26_Pbp");
                            newVcp = new VcpCache_CY26_Pbp(mi.VCP);
                        }
                        else
                        {
                            newVcp = new VcpCache(mi.VCP);
                        }
                        clone.VCP = newVcp;
                    }

                    allMonitorInfos.Add(clone);
                }

                // Cannot be empty after the earlier count check, since every entry is added; kept
                // as a last guard before indexing by current.
                if (!(allMonitorInfos.Count > 0))
                {
                    Logger.LogLine(LogLevel.Debug, $"[SKVM][VCSM] no monitor infos 2");
                    throw new FetchMonitorInfoException();
                }

                var fetchVcpFail = false;
                var currentMonitorInfo = allMonitorInfos.FirstOrDefault(m => m.Index == current);
                if (currentMonitorInfo == null)
                {
                    Logger.LogLine(LogLevel.Debug, $"[SKVM][VCSM] CurrentMonitorIndex not in MonitorInfos");
                    throw new FetchMonitorInfoException();
                }
                Logger.LogLine(LogLevel.Debug, $"[SKVM][VCSM] CurrentMonitor: {currentMonitorInfo.ModelName} {currentMonitorInfo.SerialNumber}.{currentMonitorInfo.ServiceTag} in {currentMonitorInfo.DeviceName}");
                Logger.LogLine(LogLevel.Debug, $"[SKVM][VCSM] PipPbpModeCap:{currentMonitorInfo.Capability?.IsSupportedCode(0xE9)} PipPbpInputCab:{currentMonitorInfo.Capability?.IsSupportedCode(0xE8)}");

                // Only a VCP that is a VcpCache is fetched; a null VCP skips the fetch and leaves
                // fetchVcpFail false, so a limited current monitor still succeeds.
                var vcpCache = currentMonitorInfo.VCP as VcpCache;
                if (vcpCache != null)
                {
                    // Only the current monitor's cache is fetched here; other monitors keep an
                    // unfetched cache until they become current and UpdateVCP runs.
                    if (vcpCache.Fetch())
                    {
                        Logger.LogLine(LogLevel.Debug, $"{vcpCache}");
                    }
                    else
                    {
                        fetchVcpFail = true;
                        Logger.LogLine(LogLevel.Debug, $"[SKVM][VCSM] Fetch VCP failed");
                    }
                }

                if (fetchVcpFail)
                {
                    Logger.LogLine(LogLevel.Debug, $"[SKVM][VCSM] fetchVcpFail, not update and return");
                    throw new FetchMonitorInfoException();
                }
                Logger.LogLine(LogLevel.Debug, $"[SKVM][VCSM] updating MonitorInfos, CurrentMonitorIndex");

                // One limited monitor marks the whole software as limited. Example: three monitors
                // with one LimitedSW gives true.
                var limitedSw = allMonitorInfos.Any(m => m.LimitedSW);
                // List, index and limited flag are swapped together under _lock so
                // VcpCacheStateMach never sees the new list with the old index.
                lock (_lock)
                {
                    _monitorInfos = allMonitorInfos;
                    _currentMonitorIndex = current;
                    _limitedSw = limitedSw;
                }

                IsSOLTARIXMonitorInfoGot = true;

                return true;
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Debug, "[SKVM][WDA]TryFetchMonitorInfo error:" + e.Message);
                FetchNativeMonitorInfo();
                IsSOLTARIXMonitorInfoGot = false;
                return false;
            }
        }

        // 20250407 fix WDA Initialized error in DDMPeripheralAccessStub.LoadDDM
        // _ddmAccess could be null , and cause WDA initialized failed, then NKVM can't work even SOLTARIX service is ready.
        public bool TryConnectSOLTARIX(string namedPipeName)
        {
            // A null or already connected client is answered before taking _lock, so a connected
            // client is never restarted.
            if (_ddmAccess == null)
            {
                Logger.LogLine(LogLevel.Debug, "[SKVM][WDA][TryConnectSOLTARIX] null ddmAccess");
                return false;
            }
            else if (_ddmAccess.IsConnected)
            {
                Logger.LogLine(LogLevel.Debug, "[SKVM][WDA][TryConnectSOLTARIX] ddmAccess is connected");
                return true;
            }

            lock (_lock)
            {
                // The pipe name is set before Start so the client connects to the name given by
                // the caller.
                if (_clientServerCommon != null)
                    _clientServerCommon.NamedPipeName = namedPipeName;

                bool success = false;
                try
                {
                    // Exceptions from Start are logged and turned into false so SoltarixStateMach
                    // can retry.
                    success = _ddmAccess.Start();

                    Logger.LogLine(LogLevel.Debug, $"[SKVM][WDA]TryConnectSOLTARIX success={success}");

                    return success;
                }
                catch (Exception e)
                {
                    Logger.LogLine(LogLevel.Debug, "[SKVM][WDA]TryConnectSOLTARIX error:" + e.Message);
                    return false;
                }
            }
        }

        public void UpdateVCP()
        {
            // VCP is refreshed only while the SOLTARIX machine is in Running. In any other state, the
            // cache is left as it is.
            if (_soltarixStateMach == null || !(_soltarixStateMach.State is StateMachine.SOLTARIX.States.Running))
            {
                Logger.LogLine(LogLevel.Debug, "[SKVM][VCSM][FetchVCP] null _soltarixStateMach or _soltarixStateMach.State=" + _soltarixStateMach?.State?.Name + " is not Running");
                return;
            }

            // just get current monitor VCP cache
            var currentMonitorInfo = _monitorInfos.FirstOrDefault(m => m.Index == _currentMonitorIndex);
            if (currentMonitorInfo == null)
            {
                Logger.LogLine(LogLevel.Debug, $"[SKVM][VCSM][FetchVCP] CurrentMonitorIndex not in MonitorInfos");
                return;
            }
            Logger.LogLine(LogLevel.Debug, $"[SKVM][VCSM] CurrentMonitor: {currentMonitorInfo.ModelName} {currentMonitorInfo.SerialNumber}.{currentMonitorInfo.ServiceTag} in {currentMonitorInfo.DeviceName}");
            Logger.LogLine(LogLevel.Debug, $"[SKVM][VCSM] PipPbpModeCap:{currentMonitorInfo.Capability?.IsSupportedCode(0xE9)} PipPbpInputCab:{currentMonitorInfo.Capability?.IsSupportedCode(0xE8)}");

            // Only the current monitor's VcpCache is refreshed; a failed fetch is logged and the
            // old cached values stay.
            var vcpCache = currentMonitorInfo.VCP as VcpCache;
            if (vcpCache != null)
            {
                if (vcpCache.Fetch())
                {
                    Logger.LogLine(LogLevel.Debug, $"{vcpCache}");
                }
                else
                {
                    Logger.LogLine(LogLevel.Debug, $"[SKVM][VCSM] Fetch VCP failed");
                }
            }
        }
        #endregion IDdmAccess implementation

        #region MonitorInfoHelper event callback
        private void MonitorPlugDetected(object sender, IDdmNotification e)
        {
            // Native plug events are handled here only while SOLTARIX is not serving monitor data: no
            // service, service mode, or suspended. Otherwise plug changes arrive through the pipe.
            if (_soltarixStateMach?.State is StateMachine.SOLTARIX.States.NoSOLTARIX || _soltarixStateMach?.State is StateMachine.SOLTARIX.States.ServiceMode || _soltarixStateMach?.State is StateMachine.SOLTARIX.States.Suspend)
            {
                // The count handler sees the input first, so a count change input reaches both
                // machines before the plug input itself.
                if (e is IStateMachInput input)
                {
                    var connectedMonitorCountChanged = _connectedSupportedMonitorCountHandler?.Handle(input);
                    if (connectedMonitorCountChanged != null)
                        Handle(connectedMonitorCountChanged);

                    Handle(input);
                }
                // Subscribers get the original native notification even when it is not a state
                // machine input.
                DdmChanged?.Invoke(this, e);
            }
        }
        #endregion MonitorInfoHelper event callback

        /// <summary>
        /// Order matters: handlers are removed first so no new items arrive, then the client stops,
        /// then CompleteAdding and Cancel wake a blocked Take in ProcessQueue before the queue and
        /// token are disposed and cleared.
        /// </summary>
        private bool CleanupSOLTARIX()
        {
            _ddmAccess.CommandReceived -= _ddmAccess_CommandReceived;
            _ddmAccess.DdmChanged -= _ddmAccess_DdmChanged;
            _ddmAccess.ErrorOccurred -= _ddmAccess_ErrorOccurred;
            var result = _ddmAccess.Stop();

            _queue?.CompleteAdding();
            _cancellationTokenSource?.Cancel();

            _queue?.Dispose();
            _cancellationTokenSource?.Dispose();

            _queue = null;
            _cancellationTokenSource = null;

            _isSOLTARIXReady = false;
            // Returns the client's Stop result; the queue and token are cleared either way.
            return result;
        }

        private void _ddmAccess_ErrorOccurred(object sender, Exception e)
        {
            // Keeps the client's original sender rather than replacing it with this instance.
            ErrorOccurred?.Invoke(sender, e);
        }

        private void ProcessQueue()
        {
            // CleanupSOLTARIX sets _cancellationTokenSource to null after cancelling, so this loop
            // reads the field again on each pass instead of keeping a local copy.
            while (_cancellationTokenSource != null && !_cancellationTokenSource.IsCancellationRequested)
            {
                try
                {
                    // Take blocks until an item arrives or the token is cancelled; a cancel or a
                    // completed queue throws, the exception is logged, and the loop condition then
                    // decides whether to end.
                    var item = _queue.Take(_cancellationTokenSource.Token);

                    Logger.LogLine(LogLevel.Debug, "[SKVM][WA][ProcessQueue] " + item);
                    // Only commands and notifications are ever added, so no other item type is
                    // expected here.
                    if (item is IDDM_COMMAND)
                    {
                        ProcessCommand(item as IDDM_COMMAND);
                    }
                    else if (item is IDdmNotification)
                    {
                        ProcessNotification(item as IDdmNotification);
                    }
                }
                catch (Exception e)
                {
                    Logger.LogLine(LogLevel.Debug, "[SKVM][WA][ProcessQueue] error " + e.Message);
                }
            }
        }


        // must copy args first
        // handle message takes ~ 30 ms, but the message can be received every 10 ms
        // we need to buffer the message and use another thread to process to queue handler 
        private void _ddmAccess_DdmChanged(object sender, IDdmNotification notification)
        {
            Logger.LogLine(LogLevel.Debug, "[SKVM][WA][DdmChanged] " + notification);

            try
            {
                // Plug notices are not queued one by one; each restarts the timer. Example:
                // notices at 0, 10 and 20 ms end in one MonitorPlugDetection queued one interval
                // after the last notice.
                if (notification is MonitorPlugDetection)
                {
                    _debounceMonitorPlugDetectionTimer.Stop();
                    _debounceMonitorPlugDetectionTimer.Start();
                    return;
                }

                // Notifications are only queued here and handled on the ProcessQueue thread, so
                // this pipe callback returns before the next message comes in. Once CleanupSOLTARIX
                // has run, _queue is null, and the exception is caught and logged.
                _queue.Add(notification, _cancellationTokenSource.Token);

                return;
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Debug, "[SKVM][WA][DdmChanged] error " + e.Message);
            }
        }

        private void ProcessNotification(IDdmNotification notification)
        {
            try
            {
                Logger.LogLine(LogLevel.Debug, "[SKVM][WA][ProcessNotification] " + notification);
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Debug, "[SKVM][WA][ProcessNotification] 1 error " + e.Message);
                return;
            }

            try
            {
                // A set-VCP notice equal to the cached value is dropped entirely, with no machine
                // input and no DdmChanged. Example: cached 50 and notice 50 is skipped; notice 60
                // is handled and the cache becomes 60.
                if (notification is SetVcpNotify setVcpNotify)
                {
                    if (_vcpCacheStateMach != null)
                    {
                        _vcpCacheStateMach.IsSameVcpValue(setVcpNotify, out bool result, out bool same);
                        // When the value is not cached, result is false and the notice goes
                        // through, so an unknown value is never skipped.
                        if (result && same)
                        {
                            Logger.LogLine(LogLevel.Trace, $"[SKVM][WA][ProcessNotification] skip same VCP value");
                            return;
                        }
                    }
                }

                if (notification is IStateMachInput input)
                {
                    // The count change is handled and raised before the original input, so
                    // subscribers learn the new count before the notice that caused it.
                    var connectedMonitorCountChanged = _connectedSupportedMonitorCountHandler?.Handle(input);
                    if (connectedMonitorCountChanged != null)
                    {
                        Handle(connectedMonitorCountChanged);
                        DdmChanged?.Invoke(this, connectedMonitorCountChanged);
                    }

                    Handle(input);
                }

                // Raised for every notification that was not skipped above, whether or not it was
                // a state machine input.
                DdmChanged?.Invoke(this, notification);
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Debug, "[SKVM][WA][ProcessNotification] 0 error " + e.Message);
                ErrorOccurred?.Invoke(this, e);
            }
        }

        /// <summary>
        /// Runs on the timer thread; if cleanup has already cleared the queue or token, the add
        /// throws and only the log records it.
        /// </summary>
        private void DebounceMonitorPlugDetection()
        {
            Logger.LogLine(LogLevel.Debug, "[SKVM][WA][DebounceMonitorPlugDetection]");
            try
            {
                _queue.Add(new MonitorPlugDetection(), _cancellationTokenSource.Token);
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Debug, "[SKVM][WA][DebounceMonitorPlugDetection] error " + e.Message);
            }
        }

        // ignore payload
        private void _ddmAccess_CommandReceived(object sender, IDDM_COMMAND command)
        {
            Logger.LogLine(LogLevel.Debug, "[SKVM][WA]command received " + command.type);

            try
            {
                // Queued with the current token; once cleanup has run, the add fails and the
                // command is logged and dropped.
                _queue.Add(command, _cancellationTokenSource.Token);
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Debug, "[SKVM][WA][CommandReceived] error " + e.Message);
            }
        }

        private void ProcessCommand(IDDM_COMMAND command)
        {
            try
            {
                Logger.LogLine(LogLevel.Debug, "[SKVM][WA][ProcessCommand] " + command.type);
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Debug, "[SKVM][WA][ProcessCommand] 1 error " + e.Message);
                return;
            }

            try
            {
                bool raiseEvent = true;

                // The helper takes the peer's monitor list as given, and the reply always reports
                // success; SendResponse drops it silently when SOLTARIX is not yet ready.
                if (command is UPDATE_SUPPORTED_MONITOR_LIST updateSupportedMonitorList)
                {
                    // 20250407 Limitation: DebugTool v1.0 is not according to SOLTARIX doc v2.0.
                    // Checking monitor's support list (C6(01)) by WDA | Implementation: Use LLL.IsSupportedMonitor to filter.
                    _monitorInfoHelper.UpdateSupportedMonitorList(updateSupportedMonitorList.Monitors);

                    UPDATE_SUPPORTED_MONITOR_LIST_RESPONSE response = new UPDATE_SUPPORTED_MONITOR_LIST_RESPONSE();
                    // The command's cid is copied so the peer can match this response to its
                    // request.
                    response.cid = updateSupportedMonitorList.cid;
                    response.Success = true;
                    SendResponse(response);

                    // Wrapped as a state machine input so the count handler and both machines can
                    // handle it like any other input.
                    var tmpUpdateSupportedMonitorList = new UpdateSupportedMonitorList(updateSupportedMonitorList);
                    var connectedMonitorCountChanged = _connectedSupportedMonitorCountHandler?.Handle(tmpUpdateSupportedMonitorList);
                    if (connectedMonitorCountChanged != null)
                    {
                        Handle(connectedMonitorCountChanged);
                        DdmChanged?.Invoke(this, connectedMonitorCountChanged);
                    }

                    Handle(tmpUpdateSupportedMonitorList);

                    // This command is fully handled here, so it is not forwarded through
                    // CommandReceived.
                    raiseEvent = false;
                }
                else if (command is ON_NKVM)
                {
                    // ON_NKVM is the point where SOLTARIX is ready. From here on, commands and
                    // responses are allowed to go out.
                    _isSOLTARIXReady = true;
                    // DDPMisReady goes to both machines after the flag is set, so any command a
                    // machine sends while handling it is allowed out.
                    Handle(new DDPMisReady());
                    SOLTARIXReady?.Invoke(this, EventArgs.Empty);
                }

                if (raiseEvent)
                    CommandReceived?.Invoke(this, command);
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Debug, "[SKVM][WA][ProcessCommand] 0 error " + e.Message);
                ErrorOccurred?.Invoke(this, e);
            }
        }

        /// <summary>
        /// Update supported monitor list from SOLTARIX MonitorInfo
        /// Fetch supported monitor model's DDC-CI support readiness (CAP 6(01)) from SOLTARIX monitor's capabilities
        /// Notify monitor is supported/unsupported with CMStatusChange
        /// </summary>
        /// <param name="monitorInfos"></param>
        private void UpdateSupportedMonitorList(List<IMonitorInfo> monitorInfos)
        {
            // A null or empty list leaves the helper's supported list untouched rather than
            // clearing it.
            if (monitorInfos == null || !(monitorInfos.Count > 0))
            {
                Logger.LogLine(LogLevel.Debug, "[SKVM][WA][UpdateSupportedMonitorList] null or empty monitorInfo");
                return;
            }

            var updatedList = new List<string>();
            foreach (var monitorInfo in monitorInfos)
            {
                // Monitors without a capability set count as unsupported. Example: model A with
                // C6(01) and model B without give the list ["A"].
                if (monitorInfo.Capability != null)
                {
                    var isSupportedMonitor = monitorInfo.Capability.IsSupportedValue(0xC6, 0x01);
                    Logger.LogLine(LogLevel.Debug, $"[SKVM][WA][UpdateSupportedMonitorList] {monitorInfo.ModelName} has C6(01)?{isSupportedMonitor}");

                    if (isSupportedMonitor)
                    {
                        updatedList.Add(monitorInfo.ModelName);
                    }
                }
            }

            Logger.LogLine(LogLevel.Debug, $"[SKVM][WA][UpdateSupportedMonitorList] updatedList={string.Join(",", updatedList)}");
            // Replaces the helper's list with the models found, which may be empty; a model name
            // appears once per matching monitor.
            _monitorInfoHelper.UpdateSupportedMonitorList(updatedList);
            // Only refreshes the stored count; the result is discarded, so no count change event
            // comes from this path.
            _connectedSupportedMonitorCountHandler?.Handle(new JustUpdateConnectedMonitorCount());
        }

        /// <summary>
        /// Guide SOLTARIX is ready
        /// </summary>
        public class SoltarixStateMach : Context
        {
            /// <summary>
            /// The outer instance whose private fields this machine reads and whose events it
            /// raises.
            /// </summary>
            private TorlatoDdmAccess _torlatoDdmAccess;
            private const int _retryCount = 3;
            private Misc _misc;
            private IDDMNetworkKVMSettingsService _ddmNetworkKVMSettings;
            private SeamlessKVM.SKvmControl _skvmControl;

            private List<MonitorInfo> _previousMonitorInfo;

            /// <summary>
            /// Falls back to false when no outer instance is given.
            /// </summary>
            public override bool IsSystemServiceMode => _torlatoDdmAccess?._isSystemServiceMode ?? false;

            /// <summary>
            /// Treated as limited when there is no outer instance to ask.
            /// </summary>
            public override bool IsLimitedSw => _torlatoDdmAccess?._limitedSw ?? true;

            /// <summary>
            /// Counts every monitor in the current list, native or SOLTARIX. It is 0 when there is no
            /// adapter.
            /// </summary>
            public override int ConnectedSupportedMonitorCount => _torlatoDdmAccess?.MonitorInfos?.Count ?? 0;

            // public Implementation: get / set
            public override int CloseAppInterval { get; set; }

            public override int SettingsOffCloseAppInterval { get; set; }

            public override int WaitForDDPMisReadyInterval { get; set; }

            // 20250407 try to get monitor information until SOLTARIX service ready
            public override bool IsSOLTARIXMonitorInfoGot => _torlatoDdmAccess?.IsSOLTARIXMonitorInfoGot ?? false;

            /// <summary>
            /// Defaults used when the constructor gets a value of zero or less.
            /// </summary>
            private int _defaultCloseAppInterval = 10000;
            private int _defaultSettingsOffCloseAppInterval = 300000;

            /// <summary>
            /// Non-positive intervals fall back to the defaults. Example: closeAppInterval 0 or -5
            /// becomes 10000, while 2000 is kept.
            /// </summary>
            public SoltarixStateMach(TorlatoDdmAccess torlatoDdmAccess, int closeAppInterval = 10000, int settingsOffCloseAppInterval = 300000)
            {
                _torlatoDdmAccess = torlatoDdmAccess;
                _misc = new Misc();
                CloseAppInterval = closeAppInterval <= 0 ? _defaultCloseAppInterval : closeAppInterval;
                SettingsOffCloseAppInterval = settingsOffCloseAppInterval <= 0 ? _defaultSettingsOffCloseAppInterval : settingsOffCloseAppInterval;
                // Fixed wait for DDPMisReady; only the setter changes it later.
                WaitForDDPMisReadyInterval = 3000;
            }

            /// <summary>
            /// Optional: without it, IsSettingsNetworkKVMOn reports true and StartNetworkKVM does
            /// nothing.
            /// </summary>
            public void Initialize(IDDMNetworkKVMSettingsService ddmNetworkKVMSettings, SeamlessKVM.SKvmControl skvmControl)
            {
                _ddmNetworkKVMSettings = ddmNetworkKVMSettings;
                _skvmControl = skvmControl;
            }

            // from DDMPeripheralAccessStub.LoadDDM
            // for SOLTARIX auto-stop and re-establish NKVM connection
            public override bool TryConnectSOLTARIX(string namedPipeName)
            {
                bool success = false;
                int count = 0;
                // Up to three connect attempts, stopping at the first success. Example: fail,
                // fail, succeed makes three calls.
                while (count < _retryCount && !success)
                {
                    success = _torlatoDdmAccess.TryConnectSOLTARIX(namedPipeName);
                    Logger.LogLine(LogLevel.Debug, $"[SKVM][SOLTARIX]TryConnectSOLTARIX({namedPipeName}) success={success}. Try count={count}");
                    ++count;
                }

                // The result comes from the client's live state, not from the last attempt's
                // return value.
                return _torlatoDdmAccess._ddmAccess?.IsConnected ?? false;
            }

            /// <summary>
            /// Stops the pipe client only; unlike a DisconnectSOLTARIX input passed to the outer
            /// Handle, it leaves _isSOLTARIXReady as it was.
            /// </summary>
            public override void DisconnectSOLTARIX()
            {
                _torlatoDdmAccess._ddmAccess.Stop();
            }

            public override void FetchNativeMonitorInfo()
            {
                // The native list replaces whatever was there, and listeners are told right after.
                _torlatoDdmAccess.FetchNativeMonitorInfo();
                NotifyMonitorInfoChanged();
            }

            // 20250407 try to get monitor information until SOLTARIX service ready
            public override bool TryFetchSOLTARIXMonitorInfo()
            {
                var success = _torlatoDdmAccess.TryFetchMonitorInfo();
                // Listeners are told even on failure, because failure has already installed the
                // native list.
                NotifyMonitorInfoChanged();

                if (success)
                {
                    _torlatoDdmAccess.SOLTARIXMonitorInfoGot?.Invoke(this, EventArgs.Empty);
                }

                return success;
            }


            public override void SendTelemetry(DISPLAY_FEATURES_NETWORKKVMMODE cmd)
            {
                // The telemetry reply is ignored. It is null whenever SOLTARIX is not connected or not
                // ready.
                var resp = _torlatoDdmAccess.SendCommandAndWaitForResponse<DISPLAY_FEATURES_NETWORKKVMMODE, DISPLAY_FEATURES_RESPONSE>(cmd, 3000);
            }

            /// <summary>
            /// Like the other telemetry overloads, it waits up to 3000 for a reply it never reads.
            /// </summary>
            public override void SendTelemetry(DISPLAY_FEATURES_KVMPCS cmd)
            {
                var resp = _torlatoDdmAccess.SendCommandAndWaitForResponse<DISPLAY_FEATURES_KVMPCS, DISPLAY_FEATURES_RESPONSE>(cmd, 3000);
            }

            public override void SendTelemetry(DISPLAY_FEATURES_KVMMAXMONITORPERPCS cmd)
            {
                var resp = _torlatoDdmAccess.SendCommandAndWaitForResponse<DISPLAY_FEATURES_KVMMAXMONITORPERPCS, DISPLAY_FEATURES_RESPONSE>(cmd, 3000);
            }

            public override void SendTelemetry(DISPLAY_FEATURES_NKVMCONNECTED cmd)
            {
                var resp = _torlatoDdmAccess.SendCommandAndWaitForResponse<DISPLAY_FEATURES_NKVMCONNECTED, DISPLAY_FEATURES_RESPONSE>(cmd, 3000);
            }

            // go to ExpectedTriggerSOLTARIX in phase 1 in Running state
            public override void CloseApp()
            {
                // Tell SOLTARIX about the disconnect first, then raise NkvmOffNotify locally, whether
                // or not DISCONNECT got a reply.
                _torlatoDdmAccess?.SendCommandAndWaitForResponse<DISCONNECT, DISCONNECT_RESPONSE>(new DISCONNECT(), 3000);

                // for SEG multi-access
                // Flow 1 (Extend desktop as NKVM already On)
                if (_torlatoDdmAccess!= null && _torlatoDdmAccess.DdmChanged != null)
                {
                    // Raised with the state machine as sender, not the outer instance.
                    _torlatoDdmAccess.DdmChanged(this, new NkvmOffNotify());
                }
            }

            public override bool IsSettingsNetworkKVMOn()
            {
                // With no settings service, the setting counts as on.
                return _ddmNetworkKVMSettings?.isNetowrkKVMOn() ?? true; // ture for initialization check
            }

            public override void StartNetworkKVM()
            {
                // The control is started before it is marked as DDM-running; both calls are
                // skipped when Initialize was not called.
                _skvmControl?.Start();
                _skvmControl?.SetDDMRunning(true);
            }

            public override void NotifyConnectionChanged(bool isConnected)
            {
                // Passes the state machine's connection state straight to the outer
                // ConnectionChanged subscribers.
                _torlatoDdmAccess.ConnectionChanged?.Invoke(this, isConnected);
            }

            public override void NotifyDDMLaunchReady()
            {
                // A plain DDMLaunchReady notice, raised through the outer DdmChanged event without
                // going through the queue.
                _torlatoDdmAccess.DdmChanged?.Invoke(this, new DDMLaunchReady());
            }

            public override void NotifyMonitorInfoChanged()
            {
                // for Reload device list
                _torlatoDdmAccess.MonitorInfoChanged?.Invoke(this, EventArgs.Empty);

                // for SEG auto-paring
                var misc = new Misc();
                misc.reloadUI();
            }

            public override void HideApp()
            {
                // Runs on a pool thread so the state machine does not wait for the hide to finish.
                Task.Run(() => {
                    Misc misc = new Misc();
                    misc.HideNkvm();
                });
            }

            public override void ShowApp()
            {
                // Nlayland will auto trigger showApp
            }
        }
       
        /// <summary>
        /// Keeps each monitor's VcpCache in step with the state machine inputs, working on the
        /// outer instance's list and index under its _lock.
        /// </summary>
        private class VcpCacheStateMach
        {
            private TorlatoDdmAccess _torlatoDdmAccess;

            public VcpCacheStateMach(TorlatoDdmAccess torlatoDdmAccess)
            {
                _torlatoDdmAccess = torlatoDdmAccess;
            }

            /// <summary>
            /// Reacts to monitor-change, set-VCP and disconnect inputs; any other input is ignored.
            /// </summary>
            public void Handle(IStateMachInput input)
            {
                if (_torlatoDdmAccess == null)
                {
                    Logger.LogLine(LogLevel.Debug, $"[SKVM][VCSM][Handle] null _torlatoDdmAccess");
                    return;
                }

                switch (input)
                {
                    case ChangeMonitorId changeMonitorId:
                        // Not handled in VcpCacheStateMachine.StateMch.Handle now,
                        // just update current monitor index
                        LogHandle(input);
                        // The index is changed only when the id is in the current list.
                        UpdateCurrentMonitorIndex(changeMonitorId.MonitorId);
                        InfoLog();
                        break;
                    case SetVcpNotify setVcpNotify:
                        LogHandle(input);
                        HandleSetVcpNotify(setVcpNotify);
                        InfoLog();
                        break;
                    case DisconnectSOLTARIX disconnectSOLTARIX:
                        LogHandle(input);
                        HandleDisconnect();
                        break;
                    default:
                        break;
                }
            }

            /// <summary>
            /// Check current monitor's new VCP value is the same the cached value or not
            /// </summary>
            /// <param name="setVcpNotify"></param>
            /// <param name="result"></param>
            /// <param name="same"></param>
            public void IsSameVcpValue(SetVcpNotify setVcpNotify, out bool result, out bool same)
            {
                result = false;
                same = false;
                Logger.LogLine(LogLevel.Trace, $"[SKVM][VCSM][IsSameVcpValue] index={setVcpNotify.MonitorIndex} code=0x{setVcpNotify.VcpCode:X} value=0x{setVcpNotify.Value:X}");

                if (_torlatoDdmAccess == null)
                {
                    Logger.LogLine(LogLevel.Debug, $"[SKVM][VCSM][IsSameVcpValue] null _torlatoDdmAccess");
                    return;
                }

                // Taken under the outer lock so the list cannot be swapped by a fetch mid-lookup.
                lock (_torlatoDdmAccess._lock)
                {
                    var monitorInfos = _torlatoDdmAccess._monitorInfos;
                    if (monitorInfos == null)
                    {
                        Logger.LogLine(LogLevel.Debug, $"[SKVM][VCSM][IsSameVcpValue] null monitorInfos");
                        return;
                    }

                    try
                    {
                        var monitor = monitorInfos?.FirstOrDefault(m => m.Index == setVcpNotify.MonitorIndex);
                        if (monitor == null)
                        {
                            Logger.LogLine(LogLevel.Debug, $"[SKVM][VCSM][IsSameVcpValue] invalid monitorIndex={setVcpNotify.MonitorIndex}");
                            return;
                        }

                        if (monitor.VCP != null && monitor.VCP is VcpCache vcpCache)
                        {
                            // The code is cast to byte, so in the default unchecked context only
                            // its low 8 bits are used. Example: 0x110 looks up 0x10.
                            var isCached = vcpCache.GetCacheValue((byte)setVcpNotify.VcpCode, out int value);
                            Logger.LogLine(LogLevel.Trace, $"[SKVM][VCSM][IsSameVcpValue] vcpCache.GetCacheValue isCached={isCached} value=0x{value:X}");
                            if (isCached)
                            {
                                result = true;
                                // Both flags are set only when the code is cached; a non-VcpCache
                                // VCP leaves them false.
                                same = setVcpNotify.Value == value ? true : false;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.LogLine(LogLevel.Debug, $"[SKVM][VCSM] IsSameVcpValue error:" + e.Message);
                        return;
                    }
                }
            }

            /// <summary>
            /// Ids not in the list are ignored; errors are rethrown so the outer Handle reports
            /// them through ErrorOccurred.
            /// </summary>
            private void UpdateCurrentMonitorIndex(int monitorId)
            {
                if (_torlatoDdmAccess == null)
                {
                    Logger.LogLine(LogLevel.Debug, $"[SKVM][VCSM][UpdateCurrentMonitorIndex] null _torlatoDdmAccess");
                    return;
                }

                lock (_torlatoDdmAccess._lock)
                {
                    var monitorInfos = _torlatoDdmAccess._monitorInfos;
                    if (monitorInfos == null)
                    {
                        Logger.LogLine(LogLevel.Debug, $"[SKVM][VCSM][UpdateCurrentMonitorIndex] null monitorInfos");
                        return;
                    }

                    try
                    {
                        var has = monitorInfos.Any(m => m.Index == monitorId);
                        if (!has)
                        {
                            Logger.LogLine(LogLevel.Debug, $"[SKVM][VCSM][UpdateCurrentMonitorIndex] invalid monitorId={monitorId}");
                            return;
                        }

                        Logger.LogLine(LogLevel.Debug, $"[SKVM][VCSM][UpdateCurrentMonitorIndex] _currentMonitorIndex={monitorId}");
                        // Changes only the index; the monitor's VCP is not fetched here.
                        _torlatoDdmAccess._currentMonitorIndex = monitorId;
                    }
                    catch (Exception e)
                    {
                        Logger.LogLine(LogLevel.Debug, $"[SKVM][VCSM][UpdateCurrentMonitorIndex] error:" + e.Message);
                        throw;
                    }
                }
            }

            /// <summary>
            /// Writes the new value into the target monitor's cache so later same-value checks
            /// compare against it.
            /// </summary>
            private void HandleSetVcpNotify(SetVcpNotify setVcpNotify)
            {
                Logger.LogLine(LogLevel.Debug, $"[SKVM][VCSM][HandleSetVcpNotify] index={setVcpNotify.MonitorIndex} code=0x{setVcpNotify.VcpCode:X} value=0x{setVcpNotify.Value:X}");

                if (_torlatoDdmAccess == null)
                {
                    Logger.LogLine(LogLevel.Debug, $"[SKVM][VCSM][HandleSetVcpNotify] null _torlatoDdmAccess");
                    return;
                }

                lock (_torlatoDdmAccess._lock)
                {
                    var monitorInfos = _torlatoDdmAccess._monitorInfos;
                    if (monitorInfos == null)
                    {
                        Logger.LogLine(LogLevel.Debug, $"[SKVM][VCSM][HandleSetVcpNotify] null monitorInfos");
                        return;
                    }

                    try
                    {
                        var monitor = monitorInfos?.FirstOrDefault(m => m.Index == setVcpNotify.MonitorIndex);
                        if (monitor == null)
                        {
                            Logger.LogLine(LogLevel.Debug, $"[SKVM][VCSM][HandleSetVcpNotify] invalid monitorIndex={setVcpNotify.MonitorIndex}");
                            return;
                        }

                        if (monitor.VCP != null && monitor.VCP is VcpCache vcpCache)
                        {
                            Logger.LogLine(LogLevel.Debug, $"[SKVM][VCSM][HandleSetVcpNotify] vcpCache.UpdateCache");
                            // Uses the same byte cast as the lookup, so the lookup and the update
                            // see the same code.
                            vcpCache.UpdateCache((byte)setVcpNotify.VcpCode, setVcpNotify.Value);
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.LogLine(LogLevel.Debug, $"[SKVM][VCSM] HandleSetVcpNotify error:" + e.Message);
                        throw;
                    }
                }       
            }

            /// <summary>
            /// Logs every monitor's identity, capability flags and, for VcpCache entries, the cache
            /// contents.
            /// </summary>
            private void InfoLog()
            {
                StringBuilder sb = new StringBuilder();
                foreach (var m in _torlatoDdmAccess._monitorInfos)
                {
                    sb.AppendLine($"[SKVM][VCSM] Monitor: {m.ModelName} {m.SerialNumber}.{m.ServiceTag} in {m.DeviceName}");
                    sb.AppendLine($"[SKVM][VCSM] PipPbpModeCap:{m.Capability?.IsSupportedCode(0xE9)} PipPbpInputCab:{m.Capability?.IsSupportedCode(0xE8)}");

                    if (m.VCP != null && m.VCP is VcpCache)
                    {
                        var vcpCache = m.VCP as VcpCache;
                        sb.Append(vcpCache);
                    }
                }
                Logger.LogLine(LogLevel.Debug, sb.ToString());
            }

            private void LogHandle(IStateMachInput input)
            {
                Logger.LogLine(LogLevel.Debug, $"[SKVM][VCSM] handle({input})");
            }

            /// <summary>
            /// Marks every VcpCache as read-cache-only while SOLTARIX is gone; a later successful
            /// TryFetchMonitorInfo builds a new list with new cache objects.
            /// </summary>
            private void HandleDisconnect()
            {
                if (_torlatoDdmAccess == null)
                {
                    Logger.LogLine(LogLevel.Debug, $"[SKVM][VCSM][HandleDisconnect] null _torlatoDdmAccess");
                    return;
                }

                lock (_torlatoDdmAccess._lock)
                {
                    var monitorInfos = _torlatoDdmAccess._monitorInfos;
                    if (monitorInfos == null)
                    {
                        Logger.LogLine(LogLevel.Debug, $"[SKVM][VCSM][HandleDisconnect] null monitorInfos");
                        return;
                    }

                    try
                    {
                        foreach (var m in monitorInfos)
                        {
                            if (m.VCP != null && m.VCP is VcpCache)
                            {
                                var vcpCache = m.VCP as VcpCache;
                                Logger.LogLine(LogLevel.Debug, $"[SKVM][VCSM][HandleDisconnect] vcpCache.SetReadCacheOnly");
                                // Applied to each cached monitor, not only the current one.
                                vcpCache.SetReadCacheOnly(true);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.LogLine(LogLevel.Debug, $"[SKVM][VCSM] HandleDisconnect error:" + e.Message);
                        return;
                    }
                }               
            }
        }

    }
}
