/*
 * Start state of the SKVM machine: it waits for DDM to be ready, then picks its first real state
 * from the supported monitor count.
 */
using DdmCommon;
using DorreTia;

namespace DDMextension.SeamlessKVM.StateMachines.SKVM.States
{
    public class Initial : State
    {
        public Initial(IContext context) : base(context)
        {

        }

        public override void Handle(IStateMachInput input)
        {
            IState newState = null;// a var of newState
            switch (input)
            {
                case DDMLaunchReady:
                    LogHandle(input);
                    int count = Context.NetworkKvmSupportedMonitorCount;
                    Logger.LogLine(LogLevel.LOG_LEVEL_ERRO, $"[SKVM]_skvmState NetworkKvmSupportedMonitorCount={count})");
                    if (count > 0)
                        newState = new DDMReadyDisplaySettingSet(this.Context);
                    else
                        newState = new DDMDisconnect(this.Context);
                    // This runs before the transition, so the service UI is updated while Initial
                    // is still the current state.
                    this.Context.UpdateServiceUI();
                    break;
            }
            if (newState != null) this.Context.SetState(newState, input);//go to newState if got a var newState
        }

    }
}
