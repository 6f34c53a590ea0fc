/*
 * State used when the network KVM setting is off. Entry fetches native monitor info; with
 * supported monitors it starts a one-shot timer that closes the app after
 * SettingsOffCloseAppInterval milliseconds, and with none it moves to Suspend. A successful
 * ConnectSOLTARIX still moves to Running, which cancels the close.
 */
using DdmCommon;
using DorreTia;

namespace DalroVan.StateMachine.SOLTARIX.States
{
    public class SettingsNkvmOff : State
    {
        System.Timers.Timer _timer;
        public SettingsNkvmOff(IContext context) : base(context)
        {
            _timer = new System.Timers.Timer(Context.SettingsOffCloseAppInterval);
            _timer.Elapsed += (sender, e) =>
            {
                Logger.LogLine(LogLevel.Normal, $"[SKVM][SOLTARIX] {Name} {Context.SettingsOffCloseAppInterval}ms OnTimedEvent");
                Context.CloseApp();
            };
            _timer.AutoReset = false;
        }

        public override void Entry(IStateMachInput input)
        {
            Logger.LogLine(LogLevel.Normal, $"[SKVM][SOLTARIX] {Name} entry({input})");
            Context.FetchNativeMonitorInfo();
            if (Context.ConnectedSupportedMonitorCount > 0)
            {
                // Stop before Start restarts the countdown at the full interval.
                _timer?.Stop();
                _timer?.Start();
            }
            else
            {
                Logger.LogLine(LogLevel.Normal, "[SKVM][SOLTARIX] " + Name + " no supported monitor");
                var next = new Suspend(Context);
                // Nested transition inside this Entry; Exit then stops a timer that this path
                // never started.
                Context.SetState(next, input);
            }
        }

        public override void Exit(IStateMachInput input)
        {
            Logger.LogLine(LogLevel.Normal, $"[SKVM][SOLTARIX] {Name} exit({input})");
            _timer?.Stop();
        }

        public override void Handle(IStateMachInput input)
        {
            IState nextState = null;
            switch (input)
            {
                case ConnectSOLTARIX d:
                    LogHandle(input);
                    // The timer is paused during the connect attempt; a failure restarts it from
                    // the full interval rather than resuming the remaining time.
                    _timer?.Stop();
                    bool succeeded = Context.TryConnectSOLTARIX(d.NamedPipeName);
                    if (succeeded)
                    {
                        nextState = new Running(Context);
                    }
                    else
                    {
                        _timer?.Start();
                    }
                    break;
                default:
                    break;
            }
            if (nextState != null) Context.SetState(nextState, input);
        }
    }
}
