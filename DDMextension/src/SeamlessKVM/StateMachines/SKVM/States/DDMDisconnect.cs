/*
 * State for when no supported monitor is connected. It moves to DDMReadyDisplaySettingSet once
 * supported monitors appear, and to DDMPause on console disconnect.
 */
using DdmCommon;
using DorreTia;


namespace DDMextension.SeamlessKVM.StateMachines.SKVM.States
{
    public class DDMDisconnect : State
    {
        public DDMDisconnect(IContext context) : base(context)
        {

        }

        public override void Handle(IStateMachInput input)
        {
            IState newState = null;// a var of newState
            switch (input)
            {
                case ConnectedSupportedMonitorCount_0toN:
                    this.LogHandle(input);
                    newState = new DDMReadyDisplaySettingSet(this.Context);
                    break;
                case ConsoleDisconnect:
                    LogHandle(input);
                    newState = new DDMPause(this.Context);
                    break;
                case ConsoleConnect:
                    // A console reconnect here turns network KVM on, reconnects and registers the
                    // helper, in the same order DDMPause's Exit uses, without changing state.
                    LogHandle(input);
                    Context.SetNetworkKVMOn();
                    Context.ReconnectAll();
                    Context.RegisterNetworkHelper();
                    break;
            }
            if (newState != null) this.Context.SetState(newState, input);//go to newState if got a var newState
        }

    }
}
