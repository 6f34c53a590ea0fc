/*
 * State with the SOLTARIX pipe connected. Entering on a connect starts a one-shot wait for
 * DDPMisReady, and whichever comes first decides how the connection is announced: DDPMisReady
 * fetches SOLTARIX monitor info, while the timer falls back to native info and may suspend. While
 * running, count changes, limited-software changes, resume and plug events refresh SOLTARIX info,
 * and telemetry inputs are forwarded. DisconnectSOLTARIX or a drop to zero monitors leaves the
 * state.
 */
using DdmCommon;
using DorreTia;
using SoltarixJsonCommon;

namespace DalroVan.StateMachine.SOLTARIX.States
{
    public class Running : State
    {
        /// <summary>
        /// One-shot timer bounding the wait for DDPMisReady after connecting; each Running instance
        /// has its own, since every transition builds a new state object.
        /// </summary>
        System.Timers.Timer _waitDDPMisReadyTimer;
        /// <summary>
        /// Set once DDPMisReady has been handled, so repeated DDPMisReady inputs only log; Exit
        /// clears it, and the timer path never sets it.
        /// </summary>
        bool _isDDPMisReady = false;

        public Running(IContext context) : base(context)
        {
            // Interval in milliseconds from the context; System.Timers.Timer throws for zero or
            // negative intervals, so the context must supply a positive value.
            _waitDDPMisReadyTimer = new System.Timers.Timer(Context.WaitForDDPMisReadyInterval);
            _waitDDPMisReadyTimer.Elapsed += (sender, e) =>
            {
                Logger.LogLine(LogLevel.Normal, $"[SKVM][SOLTARIX] {Name} wait DDPMisReady timer {Context.WaitForDDPMisReadyInterval}ms elapsed");
                // Runs on a thread-pool thread outside Handle's lock; only the SetState call below
                // takes the context lock.
                Context.FetchNativeMonitorInfo();
                if (Context.ConnectedSupportedMonitorCount > 0)
                {
                    Context.NotifyConnectionChanged(true);
                    Context.NotifyDDMLaunchReady();
                }
                else
                {
                    Logger.LogLine(LogLevel.Normal, "[SKVM][SOLTARIX] " + Name + " no supported monitor");
                    var next = new Suspend(Context);
                    // A new ConnectSOLTARIX is passed only as the transition input; Suspend's Entry
                    // ignores the input type.
                    Context.SetState(next, new ConnectSOLTARIX());
                }
            };
            // Fires once per Start instead of repeating.
            _waitDDPMisReadyTimer.AutoReset = false;
        }

        public override void Entry(IStateMachInput input)
        {
            Logger.LogLine(LogLevel.Normal, $"[SKVM][SOLTARIX] {Name} entry({input})");
            switch (input)
            {
                case ConnectSOLTARIX d:
                    // Stop before Start restarts the countdown at the full interval; entering on
                    // any other input, such as 0toN from Suspend, leaves the timer unstarted.
                    _waitDDPMisReadyTimer?.Stop();
                    _waitDDPMisReadyTimer?.Start();
                    break;
                case ConnectedSupportedMonitorCount_0toN m:
                    // Re-entry through Suspend's restore of the previous state refreshes SOLTARIX
                    // info at once instead of waiting for DDPMisReady.
                    Context.TryFetchSOLTARIXMonitorInfo();
                    break;
            }
        }

        public override void Exit(IStateMachInput input)
        {
            Logger.LogLine(LogLevel.Normal, $"[SKVM][SOLTARIX] {Name} exit({input})");
            // Resetting the flag and stopping the timer end the wait started in Entry once the
            // state is left.
            _isDDPMisReady = false;
            _waitDDPMisReadyTimer?.Stop();
            switch (input)
            {
                // The pipe is closed only when leaving because of DisconnectSOLTARIX; leaving for
                // Suspend keeps it open.
                case DisconnectSOLTARIX d:
                    Context.DisconnectSOLTARIX();
                    break;
            }
        }

        public override void Handle(IStateMachInput input)
        {
            IState nextState = null;
            switch (input)
            {
                case DisconnectSOLTARIX d:
                    LogHandle(input);
                    nextState = new NoSOLTARIX(Context);
                    break;
                case ChangeLimitedSw d:
                    LogHandle(input);
                    Context.TryFetchSOLTARIXMonitorInfo();
                    break;
                case ConnectedSupportedMonitorCount_Nto0 m:
                    LogHandle(input);
                    nextState = new Suspend(Context);
                    break;
                case ConnectedSupportedMonitorCount_MtoN m:
                    LogHandle(input);
                    Context.TryFetchSOLTARIXMonitorInfo();
                    break;
                case DDPMisReady r:
                    LogHandle(input);
                    // For example, on connect followed by DDPMisReady before the timer fires, the
                    // timer is stopped, SOLTARIX info is fetched and the connection is announced
                    // once; a second DDPMisReady lands here and only logs.
                    if (_isDDPMisReady)
                    {
                        Logger.LogLine(LogLevel.Normal, $"[SKVM][SOLTARIX] {Name} handle({input}), _isDDPMisReady has been ready");
                    }
                    else
                    {
                        _waitDDPMisReadyTimer?.Stop();
                        Context.TryFetchSOLTARIXMonitorInfo();
                        _isDDPMisReady = true;
                        Context.NotifyConnectionChanged(true);
                    }
                    break;
                case SendTelemetry m:
                    LogHandle(input);
                    // Each non-null field becomes its own telemetry record, so an input with two
                    // fields set produces two SendTelemetry calls, one per type.
                    if (m.NetworkKVMMode != null)
                    {
                        var t = new DISPLAY_FEATURES_NETWORKKVMMODE();
                        t.NetworkKVMMode = m.NetworkKVMMode;
                        Context.SendTelemetry(t);
                    }
                    if (m.KVMPCs != null)
                    {
                        var t = new DISPLAY_FEATURES_KVMPCS();
                        t.KVMPCs = m.KVMPCs;
                        Context.SendTelemetry(t);
                    }
                    if (m.KVMMaxMonitorPerPCs != null)
                    {
                        var t = new DISPLAY_FEATURES_KVMMAXMONITORPERPCS();
                        t.KVMMaxMonitorPerPCs = m.KVMMaxMonitorPerPCs;
                        Context.SendTelemetry(t);
                    }
                    if(m.NKVMConnected != null)
                    {
                        var t = new DISPLAY_FEATURES_NKVMCONNECTED();
                        t.NKVMConnected = m.NKVMConnected;
                        Context.SendTelemetry(t);
                    }
                    break;
                case Resume r:
                    LogHandle(input);
                    Context.TryFetchSOLTARIXMonitorInfo();
                    if (!(Context.ConnectedSupportedMonitorCount > 0))
                    {
                        nextState = new Suspend(Context);
                    }
                    break;
                case MonitorPlugDetection d:
                    LogHandle(input);
                    // Plug events fetch SOLTARIX info only until the context reports that it has
                    // been obtained.
                    if (!Context.IsSOLTARIXMonitorInfoGot) Context.TryFetchSOLTARIXMonitorInfo();
                    break;
                default:
                    break;
            }
            if (nextState != null) Context.SetState(nextState, input);
        }
    }
}
