/*
 * Waiting state of the resume machine. It records each input into the context flags, stops SKVM
 * when the service reports stopped, and moves to Starting once the start conditions hold.
 */
using DdmCommon;
using DorreTia;

namespace DDMextension.SeamlessKVM.StateMachines.ResumeNKVM.States
{
    public class Initial : State
    {
        public Initial(IContext context) : base(context)
        {

        }

        public override void Handle(IStateMachInput input)
        {
            IState newState = null;// a var of newState
            switch (input)
            {
                case DDMLaunchReady:
                    LogHandle(input);
                    this.Context.SetFlag(input);
                    break;
                case SkvmServiceRunningChanged singal:
                    LogHandle(input);
                    this.Context.SetFlag(input);

                    // The machine stays in Initial after this; the check below cannot pass while
                    // the service flag is false.
                    if (!this.Context.IsSkvmServiceRunning)
                    {
                        this.Context.StopSKvm();
                    }
                    break;
                case SoltarixMonitorInfoGot:
                    LogHandle(input);
                    this.Context.SetFlag(input);
                    break;
                case SKVMRunningChanged:
                    LogHandle(input);
                    this.Context.SetFlag(input);
                    break;
            }

            // The conditions are checked after every input, including ones the switch ignores. In
            // service mode, DDM launched plus service running suffice. Otherwise monitor info must
            // also be got: for example, launched and running with IsSOLTARIXMonitorInfoGot false
            // keeps Initial.
            bool ddm_on = this.Context.IsDDMLaunched;

            // ddm online
            if (this.Context.IsSystemService || this.Context.IsServiceLaunched)
            {
                if (ddm_on && this.Context.IsSkvmServiceRunning)
                    newState = new Starting(this.Context);
            }
            else
            {
                if (ddm_on && this.Context.IsSkvmServiceRunning && this.Context.IsSOLTARIXMonitorInfoGot)
                    newState = new Starting(this.Context);
            }
            if (newState != null) this.Context.SetState(newState, input);//go to newState if got a var newState
        }

    }
}
