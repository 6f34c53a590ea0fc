/*
 * Runs a download server through the same four states as the manager machine, with two additions:
 * Start and Unlock clear the context's ServerLocked flag while Lock sets it, and Locked checks
 * ServerStarted before starting or stopping the server. Each transition assigns a new state object
 * to context.State, which copies context and Port from the one it replaces. Lock keeps the state
 * Locked while a background task waits for ConnectionCount to reach zero and then stops the
 * server. Start, Stop or Unlock cancel that wait and leave Locked.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using App.Kvm;

namespace SeamlessKVM.FileTransfer.DownloadServerState
{
    public abstract class BaseState
    {
        protected IContext context;

        public abstract void Start(int port);
        public abstract void Stop();
        public abstract void Lock();
        public abstract void Unlock();

        public Status Status { get; protected set; }
        /// <summary>
        /// Only states set Port; Start stores it and each new state copies it from the state it
        /// replaces.
        /// </summary>
        public int Port { get; protected set; }

        public BaseState()
        {
            context = null;
            Status = Status.Invalid;
            Port = 0;
        }

        public BaseState(BaseState prevState)
        {
            if (prevState == null) return;
            context = prevState.context;
            Port = prevState.Port;
        }
    }

    public class Init : BaseState
    {
        public Init(IContext context)
        {
            this.context = context;
            Status = Status.Init;
        }

        public override void Start(int port)
        {
            Port = port;
            // The flag is cleared before StartServer, so it already reads false once the server
            // runs.
            context.ServerLocked = false;
            context.StartServer(Port);

            var nextState = new Online(this);
            context.State = nextState;
            SKvmLogger.Debug($"DownloadServer {Status}:Start({Port}) -> {context.State.Status}");
        }

        public override void Stop()
        {
        }

        public override void Lock()
        {
        }

        public override void Unlock()
        {
        }
    }

    public class Online : BaseState
    {
        public Online(BaseState prevState)
            :base(prevState)
        {
            Status = Status.Online;
        }

        public override void Start(int port)
        {
            // Online > Start is Invalid
        }

        public override void Stop()
        {
            context.StopServer();
            var nextState = new Offline(this);
            context.State = nextState;
            SKvmLogger.Debug($"DownloadServer {Status}:Stop({Port}) -> {context.State.Status}");
        }

        public override void Lock()
        {
            var nextState = new Locked(this);
            context.State = nextState;
            // Lock is invoked after the Locked instance is context.State, so the wait belongs to
            // the current state.
            nextState.Lock();
            SKvmLogger.Debug($"DownloadServer {Status}:Lock({Port}) -> {context.State.Status}:Lock()");
        }

        public override void Unlock()
        {
            //Invalid
        }
    }

    public class Offline : BaseState 
    {
        public Offline(BaseState prevState)
            :base(prevState)
        {
            Status = Status.Offline;
        }

        public override void Start(int port)
        {
            // The new port replaces the carried one, and the flag is cleared as in Init.Start.
            Port = port;
            context.ServerLocked = false;
            context.StartServer(Port);

            var nextState = new Online(this);
            context.State = nextState;
            SKvmLogger.Debug($"DownloadServer {Status}:Start({Port}) -> {context.State.Status}");
        }

        public override void Stop()
        {
            // Invalid
        }

        public override void Lock()
        {
            // Invalid
        }

        public override void Unlock()
        {
            // Invalid
        }
    }

    public class Locked : BaseState 
    {
        /// <summary>
        /// Each Locked instance has its own source; cancelling it ends the wait started by Lock.
        /// </summary>
        private CancellationTokenSource _cts;
        public Locked(BaseState prevState)
            :base(prevState)
        {
            Status = Status.Locked;
            _cts = new CancellationTokenSource();
        }

        public override void Start(int port)
        {
            // Cancelled first so the pending wait cannot stop the server after this transition.
            if (!_cts.IsCancellationRequested)
            {
                _cts.Cancel();
            }

            context.ServerLocked = false;
            // The port argument is ignored; the server restarts on the Port carried from Online,
            // and only if the wait has already stopped it.
            if (!context.ServerStarted)
            {
                context.StartServer(Port);
            }

            var nextState = new Online(this);
            context.State = nextState;
            SKvmLogger.Debug($"DownloadServer {Status}:Start({Port}) -> {context.State.Status}");
        }

        public override void Stop()
        {
            if (!_cts.IsCancellationRequested)
            {
                _cts.Cancel();
            }
            // If the wait already stopped the server, only the state changes to Offline.
            if(context.ServerStarted)
                context.StopServer();
            var nextState = new Offline(this);
            context.State = nextState;
            SKvmLogger.Debug($"DownloadServer {Status}:Stop({Port}) -> {context.State.Status}");
        }

        public override void Lock()
        {
            // Set before the wait starts; Start and Unlock clear it again.
            context.ServerLocked = true;
            //do not wait. because file transfer pipe process need fileoperation call back
            Task.Run(async () =>
            {
                // Checks ConnectionCount every 1000 ms: with 1 open connection that closes after
                // 2.5 seconds, three delays pass before the loop breaks and the server stops.
                while(!_cts.IsCancellationRequested)
                {
                    if (context.ConnectionCount > 0)
                    {
                        // A cancel during the delay makes Task.Delay throw, ending the task before
                        // either log line below.
                        await Task.Delay(1000, _cts.Token);
                    }
                    else
                    {
                        break;
                    }
                }
                if (_cts.IsCancellationRequested)
                    SKvmLogger.Debug($"DownloadServer {Status}:Lock({Port}) is canceled");

                if (!_cts.IsCancellationRequested)
                {
                    SKvmLogger.Debug($"DownloadServer {Status}:Lock({Port}) do StopServer");
                    if(context.ServerStarted)
                        context.StopServer();
                }
            }, _cts.Token);
        }

        public override void Unlock()
        {
            if (!_cts.IsCancellationRequested)
            {
                _cts.Cancel();
            }
            context.ServerLocked = false;
            // When lock waiting connection count
            // We do not call Stop() -> No call StopServer()
            // No need StartServer()
            if(!context.ServerStarted)
                context.StartServer(Port);

            // The new Online state copies the Port kept through Locked, so a later Stop logs the
            // same port.
            var nextState = new Online(this);
            context.State = nextState;
            SKvmLogger.Debug($"{Status}:DownloadServer Unlock({Port}) -> {context.State.Status}");
        }
    }
}
