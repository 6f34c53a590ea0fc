/*
 * State with no SOLTARIX pipe connected. Entry reacts to the input that led here: after Ready it
 * fetches native monitor info and either reports DDM launch ready or drops to Suspend; after
 * DisconnectSOLTARIX it reports the lost connection; after a 0-to-N count change it refetches.
 * Handle moves to Running on a successful connect and to Suspend when supported monitors go away.
 */
using DdmCommon;
using DorreTia;
using SoltarixJsonCommon;

namespace DalroVan.StateMachine.SOLTARIX.States
{
    public class NoSOLTARIX : State
    {
        public NoSOLTARIX(IContext context) : base(context)
        {
        }

        public override void Entry(IStateMachInput input)
        {
            Logger.LogLine(LogLevel.Normal, $"[SKVM][SOLTARIX] {Name} entry({input})");
            switch (input)
            {
                case Ready r:
                    Context.FetchNativeMonitorInfo();
                    // The count is read after the fetch, so it reflects fresh native info; zero
                    // sends the machine to Suspend from inside this Entry, nested in the outer
                    // SetState.
                    if (Context.ConnectedSupportedMonitorCount > 0)
                    {
                        Context.NotifyDDMLaunchReady();
                    }
                    else
                    {
                        Logger.LogLine(LogLevel.Normal, "[SKVM][SOLTARIX] " + Name + " no supported monitor");
                        var next = new Suspend(Context);
                        Context.SetState(next, input);
                    }
                    break;
                case DisconnectSOLTARIX d:
                    // Reached when Running is left on DisconnectSOLTARIX, whose Exit has already
                    // closed the pipe.
                    Context.NotifyConnectionChanged(false);
                    break;
                case ConnectedSupportedMonitorCount_0toN m:
                    Context.FetchNativeMonitorInfo();
                    break;
            }
        }

        public override void Handle(IStateMachInput input)
        {
            IState nextState = null;
            switch (input)
            {
                // A failed connect leaves the state unchanged, so a later ConnectSOLTARIX can retry.
                case ConnectSOLTARIX d:
                    LogHandle(input);
                    bool succeeded = Context.TryConnectSOLTARIX(d.NamedPipeName);
                    if (succeeded)
                    {
                        nextState = new Running(Context);
                    }
                    break;
                case ConnectedSupportedMonitorCount_Nto0 m:
                    LogHandle(input);
                    nextState = new Suspend(Context);
                    break;
                case ConnectedSupportedMonitorCount_MtoN m:
                    LogHandle(input);
                    Context.FetchNativeMonitorInfo();
                    break;
                case Resume r:
                    LogHandle(input);
                    Context.TryFetchSOLTARIXMonitorInfo();
                    // Resume refetches and then checks the count; any count of zero or less
                    // suspends, otherwise the state stays.
                    if (!(Context.ConnectedSupportedMonitorCount > 0))
                    {
                        nextState = new Suspend(Context);
                    }
                    break;
            }
            if (nextState != null) Context.SetState(nextState, input);
        }
    }
}
