/*
 * Service-mode active state, reached from Starting when the context is a system service. It leaves
 * only when the service stops, stopping SKVM and returning to Initial.
 */
using DdmCommon;
using DorreTia;

namespace DDMextension.SeamlessKVM.StateMachines.ResumeNKVM.States
{
    // ServiceMode state: Running in service mode
    public class ServiceMode : State
    {
        public ServiceMode(IContext context) : base(context)
        {

        }

        /// <summary>
        /// Unlike Running's entry, this one starts no resume work.
        /// </summary>
        public override void Entry(IStateMachInput input)
        {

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
            }
            if (newState != null) this.Context.SetState(newState, input);//go to newState if got a var newState
        }
    }
}
