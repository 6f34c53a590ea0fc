using DdmCommon;

namespace DalroVan.StateMachine.SOLTARIX.States
{
    /// <summary>
    /// One state of the SOLTARIX machine; the context calls Exit and Entry around every transition.
    /// </summary>
    public interface IState
    {
        IContext Context { get; }
        void Entry(IStateMachInput input);
        void Exit(IStateMachInput input);
        void Handle(IStateMachInput input);
        string Name { get; }
    }
}
