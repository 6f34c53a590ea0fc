/*
 * Idle state that does no repositioning. Inputs that may change whether repositioning applies,
 * such as monitor changes, console connect, unlock, resume and SKVM running or setup-type changes,
 * send it to Choosing to decide again.
 */
using DdmCommon;

namespace DDMextension.SeamlessKVM.StateMachines.RepositionScreens.States
{
    public class Off : State
    {
        public Off(IContext context) : base(context) { }

        public override void Handle(IStateMachInput input)
        {
            States.IState newState = null;

            switch (input)
            {
                case ChangeMonitorId:
                case MonitorPlugDetection:
                case ConsoleConnect:
                case SessionUnlock:
                case Resume:
                case SKVMRunningChanged:
                case SkvmSetupTypeChanged:
                    LogHandle(input);
                    newState = new Choosing(Context);
                    break;

                default:
                    break;
            }

            // Unlisted inputs leave the state unchanged and produce no log.
            if (newState != null) Context.SetState(newState, input);
        }
    }
}
