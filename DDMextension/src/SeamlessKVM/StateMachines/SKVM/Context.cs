/*
 * Base context for the SKVM connection state machine. It holds the current state and serializes
 * input handling and transitions under one per-instance reentrant lock. It also declares the
 * monitor queries and connection actions that states call and subclasses implement.
 */
using DdmCommon;
using DorreTia;
using DDMextension.SeamlessKVM.StateMachines.SKVM.States;

namespace DDMextension.SeamlessKVM.StateMachines.SKVM
{
    public abstract class Context : IContext
    {
        protected object _lock = new object();

        public IState State { get; protected set; } = null;

        public abstract int NetworkKvmSupportedMonitorCount { get; }
        public abstract bool IsSingleDisplay { get; }

        public abstract void UpdateServiceUI();
        public abstract void SetNetworkKVMOn();

        /// <summary>
        /// The order is the old state's Exit, then the swap, then the new state's Entry, all with
        /// the triggering input. A null or plain State target is logged and leaves the state
        /// unchanged.
        /// </summary>
        public virtual void SetState(IState nextState, IStateMachInput input)
        {
            lock (_lock)
            {
                if (nextState == null || nextState.GetType() == typeof(State))
                {
                    Logger.LogLine(LogLevel.LOG_LEVEL_ERRO, "[SKVM]_skvmState " + State.Name + " invalid next state " + nextState?.Name);
                    return;
                }

                Logger.LogLine(LogLevel.LOG_LEVEL_ERRO, $"[SKVM]_skvmState {State?.Name} -> {nextState?.Name} input={input}");
                State?.Exit(input);
                State = nextState;
                State.Entry(input);
            }
        }

        public abstract void DisconnectAll();
        public abstract void ReconnectAll();

        public abstract void RegisterNetworkHelper();
        public abstract void UnregisterNetworkHelper();
        public abstract void DisconnectSelf();

        public virtual void Handle(IStateMachInput input)
        {
            lock(_lock)
            {
                State?.Handle(input);
            }
        }
    }
}
