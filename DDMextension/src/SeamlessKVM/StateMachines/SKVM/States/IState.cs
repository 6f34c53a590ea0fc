using DdmCommon;

namespace DDMextension.SeamlessKVM.StateMachines.SKVM.States
{
    /// <summary>
    /// A modified version of state machine patterns indicated at www.codeproject.com/Articles/152920/Using-the-State-Pattern-in-Csharp-as-a-State-Mach
    /// A solution to a state machine-based architecture that saves the current state based on input.
    /// A state machine object (AccessControl) holds the current state (IState).
    /// It delegates all behaviour that relies on the current state to the state machine.
    /// Note that the contract must be upheld by the context class AccessControl, because all the "share" method var that are
    /// exposed by the IContext instance in the IState will be providing all methods with a chance to implement the same pattern in the Context classes
    /// </summary>
    public interface IState
    {
        /// <summary>
        /// Allow the IState to access its associated state machine via context
        /// </summary>
        IContext Context { get; }

        /// <summary>
        /// Called when this state becomes active. Implementors should 
        /// set the content of this state.
        /// </summary>
        /// <param name="input">State machine needs input information</param>
        void Entry(IStateMachInput input);

        /// <summary>
        /// Called when this state becomes inactive.
        /// </summary>
        /// <param name="input">State machine needs input information</param>
        void Exit(IStateMachInput input);

        /// <summary>
        /// Handle the event and done the action for this state.
        /// </summary>
        /// <param name="input">Need data to drive. State machine needs input information</param>
        void Handle(IStateMachInput input);

        /// <summary>
        /// For debug, name of current state.
        /// </summary>
        string Name { get; }

    }
}
