/*
 * Normal-mode active state: entering it starts the resume work. It reacts only to the service
 * stopping, by stopping SKVM and returning to Initial, and ignores every other input.
 */
using DdmCommon;
using DorreTia;


namespace DDMextension.SeamlessKVM.StateMachines.ResumeNKVM.States
{
    // Running state: Running in user mode

    public class Running : State
    {
        public Running(IContext context) : base(context)
        {

        }

        public override void Entry(IStateMachInput input)
        {
            Context.StartupResumeNKVM();
        }

        public override void Handle(IStateMachInput input)
        {
            IState newState = null;// a var of newState
            switch (input)
            {
                case SkvmServiceRunningChanged change:
                    LogHandle(input);
                    this.Context.SetFlag(input);
                    // StopSKvm runs before the transition, so Initial is entered with SKVM already
                    // stopped.
                    if (!this.Context.IsSkvmServiceRunning)
                    {
                        this.Context.StopSKvm();
                        newState = new Initial(this.Context);
                    }
                    break;
            }
            if (newState != null) this.Context.SetState(newState, input);//go to newState if got a var newState
        }
    }
}
