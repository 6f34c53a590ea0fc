/*
 * Holds the SOLTARIX state machine: the current state, the type of the state before it, and the
 * operations states call to connect or disconnect the pipe, fetch monitor info, notify, and show,
 * hide or close the app. Inputs go through Handle, which forwards them to the current state under
 * a lock. States change the machine by calling SetState, which runs Exit on the old state and then
 * Entry on the new one, both with the triggering input. Subclasses supply the intervals, mode
 * flags and monitor count that the states read.
 */
using DdmCommon;
using DorreTia;
using SoltarixJsonCommon;
using System;
using DalroVan.StateMachine.SOLTARIX.States;

namespace DalroVan.StateMachine.SOLTARIX
{
    public interface IContext
    {
        IState State { get; }
        Type PreviousStateType { get; }
        bool IsSystemServiceMode { get; }
        bool IsLimitedSw { get;}
        int ConnectedSupportedMonitorCount { get; }

        int CloseAppInterval { get; set; } //closing kvm app, if it retry for connections
        int SettingsOffCloseAppInterval { get; set; } //if kvm settings is off
        int WaitForDDPMisReadyInterval { get; set; } //waiting for DDM is ready, as plus settings menu may take while to startup

        public bool IsSOLTARIXMonitorInfoGot { get; }

        void SetState(IState nextState, IStateMachInput input);
        void Handle(IStateMachInput input);

        bool TryConnectSOLTARIX(string namedPipeName);
        void DisconnectSOLTARIX();
        void FetchNativeMonitorInfo();
        bool TryFetchSOLTARIXMonitorInfo();

        void CloseApp();
        bool IsSettingsNetworkKVMOn();
        void StartNetworkKVM();
        void NotifyConnectionChanged(bool isConnected);
        void NotifyDDMLaunchReady();
        void NotifyMonitorInfoChanged();
        void HideApp();
        void ShowApp();

        /// <summary>
        /// Default bodies make these no-ops for implementers that skip them; Context redeclares
        /// them as overridable empty methods.
        /// </summary>
        public void SendTelemetry(DISPLAY_FEATURES_NETWORKKVMMODE cmd) { }
        public void SendTelemetry(DISPLAY_FEATURES_KVMPCS cmd) { }
        public void SendTelemetry(DISPLAY_FEATURES_KVMMAXMONITORPERPCS cmd) { }
        public void SendTelemetry(DISPLAY_FEATURES_NKVMCONNECTED cmd) { }
    }

    public abstract class Context : IContext
    {
        /// <summary>
        /// Guards both SetState and Handle; because C# locks are reentrant, a state can call
        /// SetState from its own Entry or Handle on the same thread without deadlocking.
        /// </summary>
        protected object _lock = new object();
        public IState State { get; protected set; }
        public Type PreviousStateType { get; protected set; }
        public abstract bool IsSystemServiceMode { get; }
        public abstract bool IsLimitedSw { get; }
        public abstract int ConnectedSupportedMonitorCount { get; }
        public abstract int CloseAppInterval { get; set; } //closing kvm app, if it retry for connections
        public abstract int SettingsOffCloseAppInterval { get; set; } //if kvm settings is off
        public abstract int WaitForDDPMisReadyInterval { get; set; } //waiting for DDM is ready, as plus settings menu may take while to startup
        public abstract bool IsSOLTARIXMonitorInfoGot { get; }

        public Context()
        {
            // Assigned directly, so Initial gets no Entry call and PreviousStateType stays null
            // until the first transition.
            State = new Initial(this);
        }

        public virtual void SetState(IState nextState, IStateMachInput input)
        {
            lock (_lock)
            {
                // Comparison is by runtime type, so asking for Suspend while already in Suspend is
                // dropped, and the running close timer is left alone.
                if (nextState == null || nextState.GetType() == State.GetType())
                {
                    Logger.LogLine(LogLevel.Normal, $"[SKVM][SOLTARIX] {State.Name} invalid next state {nextState?.Name}");
                    return;
                }
                // Only successful transitions update this; Suspend uses it to rebuild the state it
                // interrupted.
                if (State != null) PreviousStateType = State.GetType();
                Logger.LogLine(LogLevel.Normal, $"[SKVM][SOLTARIX] {State?.Name ?? ""} -> {nextState.Name} input={input}");
                State?.Exit(input);
                State = nextState;
                // Entry may itself call SetState. For example, NoSOLTARIX entered on Ready with
                // zero monitors switches to Suspend before this outer call returns, leaving
                // PreviousStateType as NoSOLTARIX.
                State.Entry(input);
            }
        }

        public virtual void Handle(IStateMachInput input)
        {
            lock (_lock)
            {
                State?.Handle(input);
            }
        }

        public abstract bool TryConnectSOLTARIX(string namedPipeName);
        public abstract void DisconnectSOLTARIX();
        public abstract void FetchNativeMonitorInfo();
        public abstract bool TryFetchSOLTARIXMonitorInfo();

        public abstract void CloseApp();
        public abstract bool IsSettingsNetworkKVMOn();
        public abstract void StartNetworkKVM();
        public abstract void NotifyConnectionChanged(bool isConnected);
        public abstract void NotifyDDMLaunchReady();
        public abstract void NotifyMonitorInfoChanged();

        public abstract void HideApp();
        public abstract void ShowApp();

        public virtual void SendTelemetry(DISPLAY_FEATURES_NETWORKKVMMODE cmd) { }
        public virtual void SendTelemetry(DISPLAY_FEATURES_KVMPCS cmd) { }
        public virtual void SendTelemetry(DISPLAY_FEATURES_KVMMAXMONITORPERPCS cmd) { }
        public virtual void SendTelemetry(DISPLAY_FEATURES_NKVMCONNECTED cmd) { }
    }
}
