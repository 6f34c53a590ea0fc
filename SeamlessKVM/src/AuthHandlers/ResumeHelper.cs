/*
 * Runs a state machine that decides when to reconnect to remembered clusters after power, monitor,
 * network or user events. A single instance built by CreateInstance takes requests through Handle,
 * which holds the lock and passes them to the current ResumeState. States replace themselves
 * through SwitchState and often call Handle again with the transition rewritten to ResumeAll or
 * ResumeSelect; the lock allows this because it is reentrant on the same thread. The static
 * _resumehandler does the actual work and returns a task, and ResumeStart and ResumeFinish tell
 * listeners when that work begins or ends.
 */
using App.Kvm;
using ClusterHost;
using SeamlessKVM;
using SeamlessKVM.Common;
using SeamlessKVM.Net;
using SeamlessKVM.Net.Discovery;
using System;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace AuthHandlers
{
    internal class ResumeHelper : ResumeHelperBase
    {
        /// <summary>
        /// Stages the states report: INIT until the first request, ON while idle, RESUMEALL or
        /// RESUMESELECT while a handler run may be in progress, and OFF after Stop.
        /// </summary>
        public enum ResumeStage
        {
            INIT,
            RESUMEALL,
            RESUMESELECT,
            STOPPING,
            ON,
            OFF
        }


        private readonly ISKvmSettings _settings;

        /// <summary>
        /// Static so the nested states and UpdateDiscoveryManager can reach it; each construction
        /// overwrites it, and states copy it when they are built.
        /// </summary>
        public static IResumeHandler _resumehandler;
        public IAppController _core;
        public string _MonitorId { get; set; } = null;
        public string _Network { get; set; } = null;

        /// <summary>
        /// Starts as a token that can't be cancelled; SwitchState replaces it only when it is given
        /// an input.
        /// </summary>
        public CancellationToken _CancelTokenOutSide = new CancellationToken();

        /// <summary>
        /// Raised when a handler call returns a task; ResumeFinish follows when a run ends through
        /// setup being complete, a null task, a Finish transition or CancelResume.
        /// </summary>
        public event EventHandler ResumeStart;
        public event EventHandler ResumeFinish;

        public void OnResumeStart()
        {
            ResumeStart?.Invoke(this, new EventArgs());
        }

        public void OnResumeFinish()
        {
            ResumeFinish?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Passed to the handler for the current run; ResumeAllState and ResumeSelectState store a
        /// new source here before each handler call, because a source stays cancelled once
        /// cancelled.
        /// </summary>
        public CancellationTokenSource CancellationTokenSourceinside { get; set; }
        /// <summary>
        /// Does nothing until a helper has been constructed, since _resumehandler is still null
        /// then.
        /// </summary>
        public static void UpdateDiscoveryManager(IDiscoveryManager discoveryManager)
        {
            _resumehandler?.SetdiscoveryManager(discoveryManager);
        }
        /// <summary>
        /// False when no instance exists or it was destroyed.
        /// </summary>
        public static bool IsAnyResumeActive()
        {
            if (instance == null) return false;
            return instance.IsResumeActive();
        }
        /// <summary>
        /// True only in RESUMEALL and RESUMESELECT; CancelResume relies on this to do nothing when
        /// no run is in progress.
        /// </summary>
        public bool IsResumeActive()
        {
            ResumeStage currState = _currentState.GetStage();
            return (currState == ResumeStage.RESUMESELECT || currState == ResumeStage.RESUMEALL);
        }
        public bool IsResumeAll()
        {
            ResumeStage currState = _currentState.GetStage();
            return (currState == ResumeStage.RESUMEALL);
        }



        /// <summary>
        /// Uses a ClusterResumer built from the given services unless a handler is injected. The
        /// monitor id is read from the local client now, while _Network stays null until a
        /// ResumeAllState records one. Start runs last so the InitState receives the source created
        /// just before it.
        /// </summary>
        private ResumeHelper(IAppController core, ISKvmSettings settings, IDiscoveryManager discoveryManager, IRemoteConnectionManager connectionManager, int screenNum,
            IResumeHandler resultHandle = null)
        {
            _core = core;
            if (resultHandle == null)
            {
                _resumehandler = new ClusterResumer(core, settings, discoveryManager, connectionManager, screenNum, null);
            }
            else
            {
                _resumehandler = resultHandle;
            }

            _MonitorId = core.GetLocalClient().MonitorId;
            _settings = settings;
            CancellationTokenSourceinside = new CancellationTokenSource();
            Start();
        }

        private static object instanceLock = new object();
        private static ResumeHelper instance = null;

        /// <summary>
        /// Only the first call builds the helper; later calls, even with other arguments, are
        /// ignored until DestroyInstance clears it.
        /// </summary>
        public static void CreateInstance(IAppController core, ISKvmSettings settings, IDiscoveryManager discoveryManager, IRemoteConnectionManager connectionManager, int screenNum, IResumeHandler resultHandle = null)
        {
            lock (instanceLock)
            {
                if (instance == null)
                {
                    instance = new ResumeHelper(core, settings, discoveryManager, connectionManager, screenNum, resultHandle);
                }
            }
        }
        /// <summary>
        /// Stops the helper before dropping it, so any reference still held elsewhere sees OFF and
        /// its Handle returns null.
        /// </summary>
        public static void DestroyInstance()
        {
            lock (instanceLock)
            {
                instance?.Stop();
                instance = null;
            }
        }
        /// <summary>
        /// Reads the field without taking instanceLock and may return null.
        /// </summary>
        public static ResumeHelper GetInstance()
        {
            return instance;
        }
        /// <summary>
        /// Repeated calls while running do nothing; each start begins again in INIT with the
        /// current monitor id, network and source.
        /// </summary>
        public override void Start()
        {
            lock (_lock)
            {
                if (_isRunning) return;
                _currentState = new InitState(_resumehandler, _MonitorId, _Network, CancellationTokenSourceinside);
                _isRunning = true;
                SKvmLogger.Debug("[ResumeHelper] start");
            }
        }

        /// <summary>
        /// OffState gets no previous state, so it carries no handler, ids or source.
        /// </summary>
        public override void Stop()
        {
            lock (_lock)
            {
                if (!_isRunning) return;
                _currentState = new OffState(null);
                _isRunning = false;
                SKvmLogger.Debug("[ResumeHelper] stop");
            }
        }

        /// <summary>
        /// Acts only during a run: it cancels the handler's token, returns to ON and raises
        /// ResumeFinish. In any other stage it does nothing.
        /// </summary>
        public void CancelResume()
        {

            if (IsResumeActive())
            {
                SKvmLogger.Debug("[ResumeHelper] Resumecancel");
                CancellationTokenSourceinside.Cancel();
                instance.SwitchState(new OnState(_currentState), null);
                instance.OnResumeFinish();
            }

        }
        /// <summary>
        /// Cancels the running handler without changing state or raising events; the states call it
        /// just before they start a replacement run.
        /// </summary>
        public void CancelResumeInner()
        {
            SKvmLogger.Debug("[ResumeHelper] Resumecancel Inner");
            CancellationTokenSourceinside.Cancel();
        }
        /// <summary>
        /// Returns null when stopped, when the request is not an Input, or when Process throws; the
        /// exception is logged, not rethrown. Only synchronous throws are caught here, so a failure
        /// inside the returned task reaches whoever awaits it.
        /// </summary>
        public override Task<AutoConnectResult> Handle(IAutoConnectRequest input)
        {
            Input i = input as Input;
            lock (_lock)
            {
                if (!_isRunning) { SKvmLogger.Debug("[ResumeHelper]not running"); return null; }
                if (i == null) { SKvmLogger.Debug("[ResumeHelper] not valid input"); return null; }
                try
                {

                    Task<AutoConnectResult> r = _currentState.Process(i);
                    // Set after Process returns, so with nested calls the innermost call sets it
                    // first and each outer call writes the same value again.
                    _timestamp = i.Timestamp;
                    SKvmLogger.Debug($"[ResumeHelper]Resume Transation {i.transition}, resume {r}");
                    return r;
                }
                catch (Exception e)
                {
                    SKvmLogger.Error(e, "[ResumeHelper]ResumeHelper.Handle " + e.Message);
                }
                return null;
            }
        }

        /// <summary>
        /// Calls through a ResumeHelper reference reach this method rather than the base one; it
        /// replaces the state and calls Enter, but does not call Exit, check _isRunning or take
        /// _lock.
        /// </summary>
        public void SwitchState(ResumeState newState, Input input = null)
        {
            _currentState = newState;
            _currentState.Enter(input);
            if (input != null) { _CancelTokenOutSide = input.CancelTokenOutSide; }
        }

        /// <summary>
        /// Each local is true when the stored value equals the input's, so the result is true
        /// unless both match. Example: stored monitor A and network N1 with input A and N2 gives
        /// true &amp;&amp; false, so the result is true.
        /// </summary>
        public bool IsInfoChanged(Input input)
        {
            bool ismonitorchange = _MonitorId == input.MonitorId;
            bool isnetworkchange = _Network == input.Network;
            bool ischange = !(ismonitorchange && isnetworkchange);
            SKvmLogger.Debug($"[ResumeHelper] isinfochange {ischange}");
            return ischange;
        }


        #region Resume State

        /// <summary>
        /// The state Start sets; it takes the handler from the static field, not from its argument.
        /// </summary>
        internal class InitState : ResumeState
        {
            public InitState(IResumeHandler resumeHandler, string MonitorId, string Network, CancellationTokenSource cts) : base(null)
            {
                _CancellationTokenSourceinside = cts;
                _resumehandler = ResumeHelper._resumehandler;
                _MonitorId = MonitorId;
                _Network = Network;
            }

            public override ResumeStage GetStage()
            {
                return ResumeStage.INIT;
            }

            public void SwitchToOn()
            {
                if (ResumeHelper.instance != null)
                {
                    ResumeState ns = new OnState(this);
                    ResumeHelper.instance.SwitchState(ns);
                }
            }

            /// <summary>
            /// Any request moves to ON and is handled again there, so a first PowerStateResume
            /// passes through INIT, ON and then RESUMEALL within one call.
            /// </summary>
            public override Task<AutoConnectResult> Process(Input input)
            {
                ResumeState newRState = null;
                Input param = input;

                newRState = new OnState(this);
                ResumeHelper.instance.SwitchState(newRState);

                return ResumeHelper.instance.Handle(param);
            }
        }

        internal class OffState : ResumeState
        {
            public OffState(ResumeState prevstate) : base(prevstate)
            {
            }

            public override ResumeStage GetStage()
            {
                return ResumeStage.OFF;
            }

            public void Reset()
            {

            }

            /// <summary>
            /// SkvmOn moves to ON without handling the request further; every other transition is
            /// ignored, and the result is null in each case.
            /// </summary>
            public override Task<AutoConnectResult> Process(Input input)
            {
                ResumeState newRState = null;
                Input param = input;
                Task<AutoConnectResult> ret = null;

                if (param == null) { SKvmLogger.Debug("[ResumeHelper] not valid input"); return null; }

                switch (param.transition)
                {
                    case Transition.SkvmOn:
                        newRState = new OnState(this);
                        ResumeHelper.instance.SwitchState(newRState);

                        break;
                    case Transition.PowerStateResume:
                        break;
                    case Transition.MonitorChanged:
                    case Transition.NetworkChange:
                        break;

                    case Transition.UserSelect:
                        break;
                    case Transition.Finish:
                        break;
                }

                return null;
            }
        }

        internal class OnState : ResumeState
        {
            public OnState(ResumeState prevstate) : base(prevstate)
            {

            }

            public void Reset()
            {

            }
            public override ResumeStage GetStage()
            {
                return ResumeStage.ON;
            }
            /// <summary>
            /// Trigger events start a run over all clusters unless the AutoConnectFunctionEnable
            /// setting equals "disabled" in an exact, case-sensitive match; UserSelect starts a
            /// selected run. The request is rewritten and passed back through Handle so the new
            /// state does the work. Other transitions are logged and return null.
            /// </summary>
            public override Task<AutoConnectResult> Process(Input input)
            {
                SKvmLogger.Error($"[ResumeHelper]ResumeOnState.Handle + ,{input.transition}");
                ResumeState newRState = null;
                Input param = input;

                if (param == null) { SKvmLogger.Debug("[ResumeHelper] not valid input"); return null; }

                switch (param.transition)
                {
                    case Transition.SkvmOn:
                    case Transition.PowerStateResume:
                    case Transition.MonitorChanged:
                    case Transition.NetworkChange:

                        if (ResumeHelper.instance._settings.AutoConnectFunctionEnable.Equals("disabled"))
                        {
                            SKvmLogger.Debug("[ResumeHelper] AutoConnect disabled");
                            return null;
                        };
                        // The ResumeAllState constructor stores this request's monitor id and
                        // network on the helper, which IsInfoChanged later compares against.
                        newRState = new ResumeAllState(this, param);
                        param.transition = Transition.ResumeAll;
                        ResumeHelper.instance.SwitchState(newRState);
                        return ResumeHelper.instance.Handle(param);

                    case Transition.UserSelect:

                        newRState = new ResumeSelectState(this, param);
                        ResumeHelper.instance.SwitchState(newRState);
                        param.transition = Transition.ResumeSelect;
                        return ResumeHelper.instance.Handle(param);
                }
                SKvmLogger.Error($"[ResumeHelper]ResumeOnState.Handle invalid transition");
                return null;

            }
        }

        /// <summary>
        /// Keeps the task from its own handler call in result, so a repeated trigger with unchanged
        /// info gets the same task back.
        /// </summary>
        internal class ResumeAllState : ResumeState
        {
            private Task<AutoConnectResult> result = null;
            public ResumeAllState(ResumeState prevstate, Input param) : base(prevstate)
            {
                if (param != null)
                {
                    ResumeHelper.instance._MonitorId = param.MonitorId;
                    ResumeHelper.instance._Network = param.Network;
                }

            }

            public override ResumeStage GetStage()
            {
                return ResumeStage.RESUMEALL;
            }


            public override void Enter(Input input)
            {

            }

            public override Task<AutoConnectResult> Process(Input input)
            {
                SKvmLogger.Debug($"[ResumeHelper]ResumeAllState.Handle + ,{input.transition}");
                ResumeState newRState = null;
                Input param = input;

                if (param == null) { SKvmLogger.Debug("[ResumeHelper] not valid input"); return null; }

                switch (param.transition)
                {
                    case Transition.SkvmOn:
                    case Transition.PowerStateResume:
                    case Transition.MonitorChanged:
                    case Transition.NetworkChange:

                        // Only a changed monitor or network restarts the run: the current work is
                        // cancelled and a new ResumeAllState stores the new values. With unchanged
                        // info the switch breaks and the existing result is returned.
                        if (ResumeHelper.instance.IsInfoChanged(param))
                        {
                            ResumeHelper.instance.CancelResumeInner();

                            newRState = new ResumeAllState(this, param);
                            ResumeHelper.instance.SwitchState(newRState);
                            param.transition = Transition.ResumeAll;
                            return ResumeHelper.instance.Handle(param);
                        }
                        break;




                    // A user choice overrides a run in progress, which is cancelled before the
                    // selected run starts.
                    case Transition.UserSelect:

                        ResumeHelper.instance.CancelResumeInner();

                        newRState = new ResumeSelectState(this, param);
                        ResumeHelper.instance.SwitchState(newRState);
                        param.transition = Transition.ResumeSelect;
                        return ResumeHelper.instance.Handle(param);

                    case Transition.ResumeAll:
                        // When setup is already complete no reconnect starts; the state goes back
                        // to ON and ResumeFinish is raised with no ResumeStart before it.
                        if (ResumeHelper.instance._core.IsSetupComplete())
                        {
                            newRState = new OnState(this);
                            ResumeHelper.instance.SwitchState(newRState);
                            ResumeHelper.instance.OnResumeFinish();
                            return null;

                        }

                        ResumeHelper.instance.CancellationTokenSourceinside = new CancellationTokenSource();

                        // A null task means nothing was started, so the state returns to ON at
                        // once; otherwise ResumeStart is raised and the caller gets the task.
                        result = _resumehandler.ResumeAllClusters(param.MonitorId, param.Network, ResumeHelper.instance.CancellationTokenSourceinside);
                        if (result == null)
                        {
                            newRState = new OnState(this);
                            ResumeHelper.instance.SwitchState(newRState);
                            ResumeHelper.instance.OnResumeFinish();
                        }
                        else ResumeHelper.instance.OnResumeStart();
                        return result;
                    // After the switch to ON this falls through to the log line and returns this
                    // state's stored task, which may be null.
                    case Transition.Finish:
                        newRState = new OnState(this);
                        ResumeHelper.instance.SwitchState(newRState);
                        ResumeHelper.instance.OnResumeFinish();

                        break;


                }
                SKvmLogger.Error($"[ResumeHelper]ResumeAllState.Handle {input.transition} return result?");
                return result;
            }
        }

        internal class ResumeSelectState : ResumeState
        {

            public ResumeSelectState(ResumeState prevstate, Input param = null) : base(prevstate)
            {

            }
            public override ResumeStage GetStage()
            {
                return ResumeStage.RESUMESELECT;
            }


            /// <summary>
            /// SkvmOn and PowerStateResume are ignored during a selected run; monitor and network
            /// changes reach the fallback and also return null.
            /// </summary>
            public override Task<AutoConnectResult> Process(Input input)
            {
                SKvmLogger.Debug($"[ResumeHelper]ResumeSelectState.Handle +{input.transition}");
                ResumeState newRState = null;
                Input param = input;

                if (param == null) { SKvmLogger.Debug("[ResumeHelper] not valid input"); return null; }

                switch (param.transition)
                {
                    case Transition.SkvmOn:
                    case Transition.PowerStateResume:
                        break;

                    case Transition.UserSelect:
                        ResumeHelper.instance.CancelResumeInner();

                        param.transition = Transition.ResumeSelect;
                        newRState = new ResumeSelectState(this, param);
                        ResumeHelper.instance.SwitchState(newRState);

                        return ResumeHelper.instance.Handle(param);


                    // ResumeFinish is raised before the switch, so a handler that calls
                    // IsResumeActive still sees RESUMESELECT and gets true.
                    case Transition.Finish:
                        newRState = new OnState(this);
                        ResumeHelper.instance.OnResumeFinish();

                        ResumeHelper.instance.SwitchState(newRState);

                        return null;

                    case Transition.ResumeSelect:


                        // Only the network is passed to the handler here, not the monitor id.
                        ResumeHelper.instance.CancellationTokenSourceinside = new CancellationTokenSource();

                        Task<AutoConnectResult> task = _resumehandler.StartWithSelectClusters(param.Network, ResumeHelper.instance.CancellationTokenSourceinside);

                        if (task == null)
                        {
                            newRState = new OnState(this);

                            ResumeHelper.instance.SwitchState(newRState);

                            ResumeHelper.instance.OnResumeFinish();
                        }
                        else ResumeHelper.instance.OnResumeStart();
                        return task;

                }
                SKvmLogger.Error($"[ResumeHelper]ResumeSelectState.Handle invalid transition");
                return null;
            }
        }


        #endregion
    }

}
