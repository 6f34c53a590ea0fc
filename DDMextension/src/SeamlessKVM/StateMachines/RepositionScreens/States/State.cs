/*
 * Base for the repositioning states. It holds the shared context, names each state by its runtime
 * class name for logging, and provides empty Entry, Exit and Handle hooks that subclasses override
 * as needed.
 */
using DdmCommon;
using DorreTia;
using SeamlessKVM;
using SeamlessKVM.Monitor;

namespace DDMextension.SeamlessKVM.StateMachines.RepositionScreens.States
{
    public abstract class State : IState
    {
        public IContext Context { get; private set; }
        public string Name { get { return GetType().Name; } }

        public State(IContext context)
        {
            Context = context;
        }

        public virtual void Entry(IStateMachInput input) { }
        public virtual void Exit(IStateMachInput input) { }
        public virtual void Handle(IStateMachInput input) { }
        /// <summary>
        /// Logs the handled input prefixed with this state's name.
        /// </summary>
        protected void LogHandle(IStateMachInput input)
        {
            Logger.LogLine(LogLevel.DEBUG, $"[SKVM]RS {Name} handle({input})");
        }

    }
}
