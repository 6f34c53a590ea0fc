using DdmCommon;
using DDMextension.SeamlessKVM.StateMachines.RepositionScreens.States;

namespace DDMextension.SeamlessKVM.StateMachines.RepositionScreens
{
    public interface IStateMachine
    {
        void Start();
        void Stop();
        void Handle(IStateMachInput input);
    }

    public interface IContext
    {
        IState State { get; }
        bool IsSkvmRunning { get; }
        global::SeamlessKVM.Common.Proto.SetupType SkvmSetupType { get; }

        void SetState(IState nextState, IStateMachInput input);
        void DoRepositionScreens();
    }
}

namespace DDMextension.SeamlessKVM.StateMachines.RepositionScreens.States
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
