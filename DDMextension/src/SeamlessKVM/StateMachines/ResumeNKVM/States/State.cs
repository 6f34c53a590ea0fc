/*
 * Base for the resume state machine's states, with the same shape as the repositioning base: the
 * shared context, a Name taken from the runtime class, and empty Entry, Exit and Handle hooks.
 */
using DdmCommon;
using DorreTia;
using SeamlessKVM;
using SeamlessKVM.Monitor;

namespace DDMextension.SeamlessKVM.StateMachines.ResumeNKVM.States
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
        /// Inputs that carry a flag have it appended to the log line: IsRunning for service-running
        /// and SKVM-running changes, and IsGot for monitor-info results. The type checks run in
        /// order, and any other input is logged with its text alone.
        /// </summary>
        protected void LogHandle(IStateMachInput input)
        {
            if (input is SkvmServiceRunningChanged serviceRunningChanged) Logger.LogLine(LogLevel.DEBUG, $"[SKVM][RNKVM] {Name} handle({input}) IsRunning={serviceRunningChanged.IsRunning}");
            else if (input is SKVMRunningChanged runningChanged) Logger.LogLine(LogLevel.DEBUG, $"[SKVM][RNKVM] {Name} handle({input}) IsRunning={runningChanged.IsRunning}");
            else if (input is SoltarixMonitorInfoGot monitorInfoGot) Logger.LogLine(LogLevel.DEBUG, $"[SKVM][RNKVM] {Name} handle({input}) IsGot={monitorInfoGot.IsGot}");
            else Logger.LogLine(LogLevel.DEBUG, $"[SKVM][RNKVM] {Name} handle({input})");
        }
    }
}
