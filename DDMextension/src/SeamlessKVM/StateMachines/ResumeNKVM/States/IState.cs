using DdmCommon;

namespace DDMextension.SeamlessKVM.StateMachines.ResumeNKVM.States
{
    public interface IState
    {
        IContext Context { get; }

        void Entry(IStateMachInput input);

        void Exit(IStateMachInput input);

        void Handle(IStateMachInput input);

        string Name { get; }
    }
}
