/*
 * Base class for SOLTARIX states: it holds the owning context, takes the state name from the
 * runtime type, and gives empty Entry, Exit and Handle so each state overrides only what it needs.
 */
using DdmCommon;
using DorreTia;

namespace DalroVan.StateMachine.SOLTARIX.States
{
    public class State : IState
    {
        public IContext Context { get; private set; }
        /// <summary>
        /// The class name, such as "Suspend", used in every state log line and in SetState's
        /// messages.
        /// </summary>
        public string Name { get => GetType().Name; }
        public State(IContext context)
        {
            Context = context;
        }
        public virtual void Entry(IStateMachInput input) { }
        public virtual void Exit(IStateMachInput input) { }
        public virtual void Handle(IStateMachInput input) { }

        protected void LogHandle(IStateMachInput input)
        {
            // The as-cast yields null for other input types, and null matches no type pattern, so
            // control falls through to the ChangeLimitedSw check and then the generic line.
            switch (input as ConnectSOLTARIX)
            {
                case ConnectSOLTARIX d:
                    Logger.LogLine(LogLevel.Normal, $"[SKVM][SOLTARIX] {Name} handle({d} {d?.NamedPipeName})");
                    break;
                default:
                    switch (input as ChangeLimitedSw)
                    {
                        case ChangeLimitedSw s:
                            Logger.LogLine(LogLevel.Normal, $"[SKVM][SOLTARIX] {Name} handle({s} index={s.MonitorIndex} limitedSw={s.LimitedSW}");
                            break;
                        default:
                            Logger.LogLine(LogLevel.Normal, $"[SKVM][SOLTARIX] {Name} handle({input})");
                            break;
                    }
                    break;
            }

        }
    }
}
