/*
 * Transitional state between Initial and Running or ServiceMode. Entering it asks the context to
 * bring DDM online when SKVM is not yet running, or else moves straight on. It then waits for SKVM
 * to report running, and falls back to Initial if the service stops.
 */
using DdmCommon;
using DorreTia;

namespace DDMextension.SeamlessKVM.StateMachines.ResumeNKVM.States
{
    public class Starting : State
    {
        public Starting(IContext context) : base(context)
        {

        }

        public override void Entry(IStateMachInput input)
        {
            if (!this.Context.IsSkvmRunning)
            {
                this.Context.InvokeDDMOnline();
            }
            else
            {
                // This transition runs while SetState is still inside this Entry. The reentrant
                // lock allows it, and State is already Starting, so Starting's Exit runs before
                // the chosen state's Entry.
                IState newState = null;
                // seamless KVM is running
                if (this.Context.IsSystemService)
                    newState = new ServiceMode(this.Context);
                else
                    newState = new Running(this.Context);
                if (newState != null) this.Context.SetState(newState, input);
            }
        }

        public override void Handle(IStateMachInput input)
        {
            IState newState = null;// a var of newState
            switch (input)
            {
                case SkvmServiceRunningChanged change:
                    LogHandle(input);
                    this.Context.SetFlag(input);
                    if (!this.Context.IsSkvmServiceRunning)
                    {
                        this.Context.StopSKvm();
                        newState = new Initial(this.Context);
                    }
                    break;
                case SoltarixMonitorInfoGot:
                    LogHandle(input);
                    this.Context.SetFlag(input);
                    break;
                case SKVMRunningChanged:
                    LogHandle(input);
                    this.Context.SetFlag(input);
                    // A report of not running keeps Starting. Only true selects ServiceMode for a
                    // system service, or Running otherwise.
                    if (this.Context.IsSkvmRunning)
                    {
                        if (this.Context.IsSystemService)
                            newState = new ServiceMode(this.Context);
                        else
                            newState = new Running(this.Context);
                    }
                    break;
            }
            if (newState != null) this.Context.SetState(newState, input);//go to newState if got a var newState
        }
    }
}
