/*
 * Paused state while the console session is disconnected. Entering it on ConsoleDisconnect
 * unregisters the network helper and drops all connections. Leaving it on ConsoleConnect turns
 * network KVM on, reconnects and re-registers the helper.
 */
using DdmCommon;
using DorreTia;

namespace DDMextension.SeamlessKVM.StateMachines.SKVM.States
{
    public class DDMPause : State
    {
        public DDMPause(IContext context) : base(context)
        {

        }

        public override void Entry(IStateMachInput input)
        {
            Logger.LogLine(LogLevel.LOG_LEVEL_ERRO, $"[SKVM]_skvmState {Name} entry({input})");
            switch (input)
            {
                case ConsoleDisconnect:
                    Context.UnregisterNetworkHelper();
                    Context.DisconnectAll();
                    break;
            }
        }

        /// <summary>
        /// Exit runs from SetState before the next state's Entry, so the reconnect is done before
        /// DDMReadyDisplaySettingSet or DDMDisconnect takes over.
        /// </summary>
        public override void Exit(IStateMachInput input)
        {
            Logger.LogLine(LogLevel.LOG_LEVEL_ERRO, $"[SKVM]_skvmState {Name} entry({input})");
            switch (input)
            {
                case ConsoleConnect:
                    Context.SetNetworkKVMOn();
                    Context.ReconnectAll();
                    Context.RegisterNetworkHelper();
                    break;
            }
        }

        public override void Handle(IStateMachInput input)
        {
            IState newState = null;// a var of newState
            switch (input)
            {
                case ConsoleConnect:
                    LogHandle(input);
                    // Example: with two supported monitors the next state is
                    // DDMReadyDisplaySettingSet; with zero it is DDMDisconnect.
                    if (this.Context.NetworkKvmSupportedMonitorCount > 0)
                        newState = new DDMReadyDisplaySettingSet(this.Context);
                    else
                        newState = new DDMDisconnect(this.Context);
                    break;
            }
            if (newState != null) this.Context.SetState(newState, input);//go to newState if got a var newState
        }

    }
}
