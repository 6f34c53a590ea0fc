/*
 * Base context for the resume state machine. It holds the current state and the flags that states
 * read when choosing transitions, and it routes each input to the current state. Handle and
 * SetState take the same per-instance lock; C# locks are reentrant, so a state's Handle may call
 * SetState on the same thread. Subclasses supply the actions and service-mode flags, which here
 * default to doing nothing and false.
 */
using DdmCommon;
using DorreTia;
using DDMextension.SeamlessKVM.StateMachines.ResumeNKVM.States;

namespace DDMextension.SeamlessKVM.StateMachines.ResumeNKVM
{
    public abstract class Context : IContext
    {
        protected object _lock = new object();

        public IState State { get; protected set; } = null;
        public virtual bool IsDDMLaunched { get; protected set; } = false;
        public virtual bool IsSkvmServiceRunning { get; protected set; } = false;
        public virtual bool IsSkvmRunning { get; protected set; } = false;
        public virtual bool IsSOLTARIXMonitorInfoGot { get; protected set; } = false;
        public virtual bool IsSystemService { get; }
        public virtual bool IsServiceLaunched { get; }

        public virtual void Handle(IStateMachInput input)
        {
            lock (_lock)
            {
                State?.Handle(input);
            }
        }

        /// <summary>
        /// A null next state, or one whose runtime type is exactly State, is logged and leaves
        /// State unchanged. Otherwise the old state's Exit runs with the same input before the
        /// swap, and the new state's Entry runs after it. A transition started inside Entry
        /// therefore sees the new state as current.
        /// </summary>
        public virtual void SetState(IState nextState, IStateMachInput input)
        {
            lock (_lock)
            {
                if (nextState == null || nextState.GetType() == typeof(State))
                {
                    Logger.LogLine(LogLevel.LOG_LEVEL_ERRO, "[SKVM][RNKVM] " + State.Name + " invalid next state " + nextState?.Name);
                    return;
                }

                Logger.LogLine(LogLevel.LOG_LEVEL_ERRO, $"[SKVM][RNKVM] {State?.Name} -> {nextState?.Name} input={input}");
                State?.Exit(input);
                State = nextState;
                State.Entry(input);
            }
        }

        /// <summary>
        /// Copies the payload of a recognized input into its flag; other inputs change nothing.
        /// DDMLaunchReady can only set its flag to true.
        /// </summary>
        public virtual void SetFlag(IStateMachInput input)
        {
            switch (input)
            {
                case DDMLaunchReady _:
                    IsDDMLaunched = true;
                    break;
                case SkvmServiceRunningChanged change:
                    IsSkvmServiceRunning = change.IsRunning;
                    break;
                case SoltarixMonitorInfoGot monitor:
                    IsSOLTARIXMonitorInfoGot = monitor.IsGot;
                    break;
                case SKVMRunningChanged change:
                    IsSkvmRunning = change.IsRunning;
                    break;
            }
        }

        public virtual void InvokeDDMOnline()
        {

        }

        public virtual void StartupResumeNKVM()
        {

        }

        public virtual void StopSKvm()
        {

        }
    }
}
