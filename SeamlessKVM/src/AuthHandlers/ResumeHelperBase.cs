/*
 * Provides the building blocks of the resume state machine. ResumeState carries the handler,
 * monitor id, network and cancellation source from each state to the next. ResumeHelperBase keeps
 * the lock, the running flag, the last request timestamp and the current state for the derived
 * helper.
 */
using App.Kvm;
using ClusterHost;
using SeamlessKVM;
using SeamlessKVM.Common;
using SeamlessKVM.Net;
using System;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace AuthHandlers
{
    internal abstract class ResumeState : IStateBase
    {
        public IResumeHandler _resumehandler;
        public string _MonitorId;
        public string _Network;
        public CancellationTokenSource _CancellationTokenSourceinside;
        /// <summary>
        /// The first state is built with null and fills these fields itself; later states copy the
        /// previous state's values but take the handler from the static field. GetStage is called
        /// here before the derived constructor body runs, which works because every override
        /// returns a constant.
        /// </summary>
        public ResumeState(ResumeState prevstate)
        {
            SKvmLogger.Debug($"Resume State{this.GetStage()}");

            if (prevstate == null) return;
            _CancellationTokenSourceinside = prevstate._CancellationTokenSourceinside;
            _resumehandler = ResumeHelper._resumehandler;
            _MonitorId = prevstate._MonitorId;
            _Network = prevstate._Network;

        }

        public abstract ResumeHelper.ResumeStage GetStage();


        public virtual void Enter(Input input = null)
        {

        }

        public virtual void Exit(Input input)
        {

        }

        public virtual Task<AutoConnectResult> Process(Input input)
        {
            return null;
        }
    }

    internal abstract class ResumeHelperBase : IResumeService, IAutoConnectService
    {
        protected object _lock;
        protected bool _isRunning;
        protected long _timestamp;
        protected ResumeState _currentState;
        public bool IsRunning => _isRunning;

        public long Timestamp => _timestamp;

        public ResumeHelperBase()
        {
            _lock = new object();
            _isRunning = false;
            // Holds the creation time in Unix seconds until Handle stores a request's timestamp.
            _timestamp = DateTimeOffset.Now.ToUnixTimeSeconds();
        }

        public abstract void Start();

        public abstract void Stop();

        /// <summary>
        /// Ignored when stopped or when given null; otherwise the old state's Exit runs before the
        /// new state's Enter, both under _lock.
        /// </summary>
        public virtual void SwitchState(ResumeState newState, Input input)
        {
            lock (_lock)
            {
                if (!_isRunning) return;
                if (newState != null)
                {
                    SKvmLogger.Error($"Retry count exceeds max time, stop resume");
                    _currentState.Exit(input);
                    _currentState = newState;
                    _currentState.Enter(input);
                }
            }
        }

        public abstract Task<AutoConnectResult> Handle(IAutoConnectRequest input);
    }
}
