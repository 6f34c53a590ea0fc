/*
 * Base for SKVM states. The context is fixed at construction, and Entry, Exit and Handle default
 * to doing nothing. Name is the runtime class name, which shows up in the transition and handle
 * logs.
 */
using DdmCommon;
using DorreTia;

namespace DDMextension.SeamlessKVM.StateMachines.SKVM.States
{
    public abstract class State : IState
    {
        public IContext Context { get; private set; }
        public string Name => GetType().Name;

        public State(IContext context)
        {
            this.Context = context;
        }

        public virtual void Entry(IStateMachInput input)
        {

        }
        public virtual void Exit(IStateMachInput input)
        {

        }
        public virtual void Handle(IStateMachInput input)
        {

        }

        protected void LogHandle(IStateMachInput input)
        {
            Logger.LogLine(LogLevel.LOG_LEVEL_ERRO, $"[SKVM]_skvmState {Name} handle({input})");
        }
    }
}
