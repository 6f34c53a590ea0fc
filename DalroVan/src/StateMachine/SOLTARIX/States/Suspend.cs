/*
 * State entered when supported monitors run out. Entry hides the app and starts a one-shot timer
 * that closes it after CloseAppInterval milliseconds. Two inputs cancel the close: a 0-to-N
 * monitor count change returns to a fresh instance of the previous state, and a successful
 * ConnectSOLTARIX moves to Running.
 */
using DdmCommon;
using DorreTia;
using System;
using System.Timers;

namespace DalroVan.StateMachine.SOLTARIX.States
{
    public class Suspend : State
    {
        System.Timers.Timer _closeAppTimer;

        public Suspend(IContext context) : base(context)
        {
            _closeAppTimer = new System.Timers.Timer(Context.CloseAppInterval);
            _closeAppTimer.Elapsed += (sender, e) =>
            {
                Logger.LogLine(LogLevel.Normal, $"[SKVM][SOLTARIX] {Name} close app timer {Context.CloseAppInterval}ms elapsed");
                Context.CloseApp();
            };
            _closeAppTimer.AutoReset = false;
        }

        public override void Entry(IStateMachInput input)
        {
            Logger.LogLine(LogLevel.Normal, $"[SKVM][SOLTARIX] {Name} entry({input})");
            // Stop then Start makes the countdown begin at the full interval on every entry.
            _closeAppTimer?.Stop();
            _closeAppTimer?.Start();
            Context.HideApp();
        }

        public override void Exit(IStateMachInput input)
        {
            Logger.LogLine(LogLevel.Normal, $"[SKVM][SOLTARIX] {Name} exit({input})");
            _closeAppTimer?.Stop();
        }

        public override void Handle(IStateMachInput input)
        {
            IState nextState = null;
            switch (input)
            {
                case ConnectedSupportedMonitorCount_0toN n:
                    LogHandle(input);
                    _closeAppTimer?.Stop();
                    try
                    {
                        // Rebuilds the previous state through its constructor taking IContext,
                        // which every shown state has. For example, after NoSOLTARIX went to
                        // Suspend, this builds a new NoSOLTARIX whose Entry sees the 0toN input
                        // and refetches native info. With no recorded type, nothing changes and
                        // the timer stays stopped.
                        if (Context.PreviousStateType != null) nextState = (IState)Activator.CreateInstance(Context.PreviousStateType, args: new object[] { Context });
                    }
                    catch (Exception e)
                    {
                        Logger.LogLine(LogLevel.Normal, "[SKVM][SOLTARIX] failed to create previous state: " + e.Message);
                        // On failure the close countdown restarts, so the app still closes if
                        // nothing else arrives.
                        _closeAppTimer?.Start();
                    }
                    break;
                case ConnectSOLTARIX d:
                    LogHandle(input);
                    _closeAppTimer?.Stop();
                    bool succeeded = Context.TryConnectSOLTARIX(d.NamedPipeName);
                    if (succeeded)
                    {
                        nextState = new Running(Context);
                    }
                    else
                    {
                        // A failed connect restarts the close countdown from the full interval.
                        _closeAppTimer?.Start();
                    }
                    break;
                default:
                    break;
            }
            if (nextState != null) Context.SetState(nextState, input);
        }
    }
}
