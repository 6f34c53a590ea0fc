/*
 * Starting state that waits for Ready and then moves to Choosing.
 */
using DdmCommon;

namespace DDMextension.SeamlessKVM.StateMachines.RepositionScreens.States
{
    public class Initial : State
    {
        public Initial(IContext context) : base(context) { }

        public override void Handle(IStateMachInput input)
        {
            States.IState newState = null;

            switch (input)
            {
                case Ready:
                    LogHandle(input);
                    newState = new Choosing(Context);
                    break;

                default:
                    break;
            }

            // Any other input passes null, which SetState logs as invalid and ignores, leaving
            // Initial in place.
            Context.SetState(newState, input);
        }
    }
}
