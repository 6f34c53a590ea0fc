using DdmCommon;
using DDMextension.SeamlessKVM.StateMachines.ResumeNKVM.States;

namespace DDMextension.SeamlessKVM.StateMachines.ResumeNKVM
{
    public interface IContext
    {
        IState State { get; }
        bool IsDDMLaunched { get; }
        bool IsSkvmServiceRunning { get; }
        bool IsSkvmRunning { get; }
        bool IsSOLTARIXMonitorInfoGot { get; }
        bool IsSystemService { get; }
        bool IsServiceLaunched { get; }

        void Handle(IStateMachInput input);
        void SetState(IState nextState, IStateMachInput input);
        void SetFlag(IStateMachInput input);
        void InvokeDDMOnline();
        void StartupResumeNKVM();
        void StopSKvm();
    }
}
