using DdmCommon;
using DorreTia;
using SeamlessKVM.Common.Proto;

namespace DDMextension.SeamlessKVM.StateMachines.RepositionScreens.States
{
    /// <summary>
    /// A transient state. Its Entry picks On or Off straight away and moves there.
    /// </summary>
    public class Choosing : State
    {
        public Choosing(IContext context) : base(context) { }

        public override void Entry(IStateMachInput input)
        {
            Logger.LogLine(LogLevel.DEBUG, $"[SKVM]RS {Name} Entry {input}");

            var state = GetNextState();
            // This nested SetState runs while the outer SetState still holds the context lock.
            if (state != null) Context.SetState(state, input);
        }

        private IState GetNextState()
        {
            Logger.LogLine(LogLevel.DEBUG, $"[SKVM]RS {Name} GetNextState isSkvmRunning={Context.IsSkvmRunning}, setupType={Context.SkvmSetupType}");
            // Repositioning is on only when SKVM is running with the Pbp setup. Every
            // other setup type, including unknown ones, leads to Off.
            if (!Context.IsSkvmRunning) return new Off(Context);

            switch (Context.SkvmSetupType)
            {
                case SetupType.Pbp:
                    return new On(Context);
                default:
                    return new Off(Context);
            }
        }
    }
}
