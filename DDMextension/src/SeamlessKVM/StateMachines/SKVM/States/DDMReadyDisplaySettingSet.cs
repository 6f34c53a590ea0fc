/*
 * Active state with at least one supported monitor. It moves to DDMDisconnect when the supported
 * count drops to zero, and to DDMPause on console disconnect.
 */
using DdmCommon;
using DorreTia;

namespace DDMextension.SeamlessKVM.StateMachines.SKVM.States
{
    public class DDMReadyDisplaySettingSet : State
    {
        public DDMReadyDisplaySettingSet(IContext context) : base(context)
        {

        }

        public override void Handle(IStateMachInput input)
        {
            IState newState = null;// a var of newState
            switch (input)
            {
                case ChangeMonitorId _:
                    LogHandle(input);
                    // A monitor id change disconnects this machine only in single-display setups,
                    // and the state is kept.
                    if (Context.IsSingleDisplay)
                    {
                        Context.DisconnectSelf();
                    }
                    break;
                case ConnectedSupportedMonitorCount_Nto0:
                    LogHandle(input);
                    newState = new DDMDisconnect(this.Context);
                    break;
                case ConsoleDisconnect:
                    LogHandle(input);
                    newState = new DDMPause(this.Context);
                    break;
                case ConsoleConnect:
                    LogHandle(input);
                    Context.SetNetworkKVMOn();
                    Context.ReconnectAll();
                    Context.RegisterNetworkHelper();

                    // The count is rechecked after reconnecting, so a console reconnect with zero
                    // supported monitors lands in DDMDisconnect.
                    if (this.Context.NetworkKvmSupportedMonitorCount <= 0)
                        newState = new DDMDisconnect(this.Context);
                    break;
            }
            if (newState != null) this.Context.SetState(newState, input);//go to newState if got a var newState
        }

    }
}
