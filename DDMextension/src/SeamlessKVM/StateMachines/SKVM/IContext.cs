using DdmCommon;
using DDMextension.SeamlessKVM.StateMachines.SKVM.States;

namespace DDMextension.SeamlessKVM.StateMachines.SKVM
{
    /// <summary>
    /// State pattern in our statemachine, or more specifically a modified version of it adopted from
    /// www.codeproject.com/Articles/152920/Using-the-State-Pattern-in-Csharp-as-a-State-Mach
    /// "An object with a state machine needs to define a context for an implementation of that state machine. 
    /// This class exposes interfaces to that the other classes in the set can use to access the members of 
    /// the context class (the class where the state machine object with its state is defined). 
    /// Additionally, this class defines the interface that concrete state objects, those that implement the 
    /// state machine, use to communicate their events."
    /// </summary>
    public interface IContext
    {
        /// <summary>
        /// In our state machine, we need to share the current state of the state machine between instances
        /// of our state machine. Each state machine instance will have an instance of this class which 
        /// will hold these states and make them accessable. Note that states (Initial, Idle, etc) are defined 
        /// in IState.
        /// </summary>
        IState State { get; }
        /// <summary>
        /// Count of monitors that take part in network sharing, kept apart from the local display
        /// count.
        /// </summary>
        int NetworkKvmSupportedMonitorCount { get; }
        /// <summary>
        /// True when this machine has only one display attached.
        /// </summary>
        bool IsSingleDisplay { get; }
        /// <summary>
        /// Set next state for this state machine
        /// </summary>
        /// <param name="nextState"></param>
        void SetState(IState nextState, IStateMachInput input);

        /// <summary>
        /// Move this state machine into the requested state.
        /// </summary>
        /// <param name="input">State machine needs input information.It had a list to record.
        /// </param>
        void Handle(IStateMachInput input);

        /// <summary>
        /// Let the Service UI to update.  
        /// </summary>
        void UpdateServiceUI();

        /// <summary>
        /// Called when receive turn network kvm on command from Service\Tray App
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "off", Justification = "Done.")]
        void SetNetworkKVMOn();

        /// <summary>
        /// Called when Service been closed caused DDM operating failed.  
        /// </summary>
        void DisconnectAll();

        /// <summary>
        /// Called when Service recovered caused DDM operating failed.  
        /// </summary>
        void ReconnectAll();

        /// <summary>
        /// Called after start/restart DDM Core  
        /// </summary>
        void RegisterNetworkHelper();

        /// <summary>
        /// Called before DDM Core stop/restart  
        /// </summary>
        void UnregisterNetworkHelper();

        /// <summary>
        /// Disconnects only this machine, unlike DisconnectAll, which drops every connection when
        /// the service fails.
        /// </summary>
        void DisconnectSelf();
    }
}
