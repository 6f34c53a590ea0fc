/*
 * Active repositioning state. Entry requests a reposition at once, and Handle sorts inputs into
 * three groups. Monitor, setup-type or PIP/PBP mode changes return to Choosing to recheck SKVM and
 * the setup type. Disconnect, lock and suspend go to Off. Display, source or position changes
 * request another debounced reposition without leaving On.
 */
using DdmCommon;
using DorreTia;

namespace DDMextension.SeamlessKVM.StateMachines.RepositionScreens.States
{
    public class On : State
    {
        public On(IContext context) : base(context) { }

        public override void Entry(IStateMachInput input)
        {
            Logger.LogLine(LogLevel.DEBUG, $"[SKVM]RS {Name} Entry {input}");
            Context.DoRepositionScreens();
        }

        public override void Handle(IStateMachInput input)
        {
            States.IState newState = null;

            switch (input)
            {
                case ChangeMonitorId:
                case MonitorPlugDetection:
                case SkvmSetupTypeChanged:
                case PipPbpModeChanged:
                    LogHandle(input);
                    newState = new Choosing(Context);
                    break;
                case ConsoleDisconnect:
                case SessionLock:
                case Suspend:
                    LogHandle(input);
                    newState = new Off(Context);
                    break;
                // Only a report that SKVM stopped leaves On; a report that it is running is logged
                // and otherwise ignored.
                case SKVMRunningChanged inputEx:
                    LogHandle(input);
                    Logger.LogLine(LogLevel.DEBUG, $"[SKVM]RS IsRunning={inputEx.IsRunning}");
                    if (!inputEx.IsRunning) newState = new Off(Context);
                    break;
                case DisplaySettingsChanged:
                case SourcesChanged:
                case ScreenPositionsChanged:
                    LogHandle(input);
                    // Stays in On. The context debounces the request, so a burst of these inputs
                    // yields one reposition.
                    Context.DoRepositionScreens();
                    break;

                default:
                    break;
            }

            if (newState != null) Context.SetState(newState, input);
        }
    }
}
