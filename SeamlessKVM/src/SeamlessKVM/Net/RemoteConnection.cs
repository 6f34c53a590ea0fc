using App.Kvm;
using ClusterHost;
using Google.Protobuf;
using SeamlessKVM.Common.Proto;
using SeamlessKVM.Net.Connect;
using SeamlessKVM.Net.Ssh;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Timer = System.Timers.Timer;

namespace SeamlessKVM.Net {
    /// <summary>
    /// One link to a peer. A background receive loop reads incoming frames, a timer sends
    /// heartbeats and closes the link on silence, and one outstanding request at a time is matched
    /// to its reply through CorrelationId.
    /// </summary>
    public class RemoteConnection : IRemoteConnection {
        public readonly IPEndPoint RemoteEp;
        private readonly Stream _streamClientRead;
        private readonly Stream _streamServerRead;
        private bool _isClientConnection;
        /// <summary>
        /// The two streams swap roles by side: a client reads the client stream and writes the
        /// server stream, and a server does the opposite.
        /// </summary>
        private Stream _readStream {
            get => _isClientConnection ? _streamClientRead : _streamServerRead;
        }
        private Stream _writeStream {
            get => _isClientConnection ? _streamServerRead : _streamClientRead;
        }

        public delegate SeamlessKVM.Common.Proto.BaseClusterCommand RequestHandler(SeamlessKVM.Common.Proto.BaseClusterCommand cmd, IPEndPoint localEp, IPEndPoint remoteEp);
        public RequestHandler? OnRequestReceived;

        public delegate void ClosedHandler(RemoteConnection connection);
        public ClosedHandler? OnClosed;

        public string ClientId { get; set; } = String.Empty;

        public string LocalClientId { get; set; } = String.Empty;

        public bool IsDisconnect { get; set; } = true;

        public delegate void ReconnectHandler(string client);
        public ReconnectHandler? OnReconnect;

        private enum ConnectionStatus {
            INIT,
            RUNNING,
            CLOSED,
            DO_DISCONNECT
        }

        enum MoveCommandKind {
            None = 0,
            Bytes = 1,
            ProtoCmd = 2
        }
        /// <summary>
        /// Defaults to protobuf moves. Only SetMoveCommandStatus(true) switches both sending and
        /// receiving to the ASCII move form, so both peers must agree.
        /// </summary>
        MoveCommandKind MoveCommandType { get; set; } = MoveCommandKind.ProtoCmd;

        private ConnectionStatus _status = ConnectionStatus.INIT;
        private readonly object _responseLock = new();
        private readonly object _statusLock = new();
        /// <summary>
        /// Starts signalled, so a wait with no request pending returns at once.
        /// </summary>
        private readonly ManualResetEvent _waitResponseHandle = new(true);
        private ulong _waitingResponseId = 0;
        private BaseClusterCommand? _response;

        private Timer? _aliveCheckTimer;
        private Stopwatch _aliveTimeout = new Stopwatch();

        public RemoteConnection(IPEndPoint remoteEp, Stream streamClientRead, Stream streamServerRead, bool isClientConnection) {
            RemoteEp = remoteEp;
            _streamClientRead = streamClientRead;
            _streamServerRead = streamServerRead;
            _isClientConnection = isClientConnection;
        }

        private void OnClosedFrom(object? sender, EventArgs e) {
            if (sender is SshListenerStream) {
                SKvmLogger.Debug("SshListenerStream received close message from Channel");
            } else if (sender is SshNetStream) {
                SKvmLogger.Debug("SshNetStream Channel closed");
            } else {
                SKvmLogger.Debug("Should not here");
            }
        }

        private void OnTimedEventCheckAlive(object? source, ElapsedEventArgs e) {
            // Any send or receive restarts _aliveTimeout. After ALIVE_RESEND_TIME of silence a
            // heartbeat is sent, and after ALIVE_TIMEOUT the link is closed.
            if (_aliveTimeout.Elapsed >= ConnectionConstants.ALIVE_TIMEOUT) {
                SKvmLogger.Debug("Alive Timeout");

                Close();

                return;
            }
            else if (_aliveTimeout.Elapsed >= ConnectionConstants.ALIVE_RESEND_TIME) {
                if (SKvmLogger.VERBOSE_KEEPALIVE) SKvmLogger.Verbose("Alive Resend");

                Task.Run(SendAliveRequest);
            }
        }


        public void SetMoveCommandStatus(bool isNewVersion) {
            if (isNewVersion) MoveCommandType = MoveCommandKind.Bytes;
        }

        public void Start() {
            // Start may be called only once; the link cannot be restarted after it is closed.
            if (_status != ConnectionStatus.INIT) throw new InvalidOperationException();

            SKvmLogger.Debug("Start connection " + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(RemoteEp) }));

            _status = ConnectionStatus.RUNNING;
            Task.Run(ReceiveLoop);

            _aliveCheckTimer = new System.Timers.Timer();
            _aliveCheckTimer.Elapsed += OnTimedEventCheckAlive;
            _aliveCheckTimer.AutoReset = true;
            _aliveCheckTimer.Interval = ConnectionConstants.ALIVE_CHECK_INTERVAL.TotalMilliseconds;
            _aliveCheckTimer.Start();
            _aliveTimeout.Restart();

            IsDisconnect = false;
        }

        public bool Send(BaseClusterCommand cmd) {
            if (_status != ConnectionStatus.RUNNING) {
                SKvmLogger.Verbose($"Connection not running, send is cancelled {_writeStream}");
                return false;
            }

            if (cmd == null) {
                SKvmLogger.Error("Send: no command");
                return false;
            }

            try {
                if (cmd.Type == BaseClusterCommand.Types.Type.Disconnect
                    && cmd.Disconnect != null
                    && cmd.Disconnect.DisconnectClientId == ClientId) {
                    IsDisconnect = true;
                }
                
                if (SKvmLogger.VERBOSE_SEND) SKvmLogger.Verbose($"Send command,{_writeStream} id={cmd.Id} cid={cmd.CorrelationId} type={cmd.Type}");
                // A write failure closes the whole connection instead of being retried.
                MessageFramer.WriteCommandWithMouseOption(_writeStream, cmd, MoveCommandType == MoveCommandKind.Bytes);
                _aliveTimeout.Restart();
            } catch (Exception e) {
                SKvmLogger.Error(e, $"Send command error {_writeStream} type={cmd.Type}, {e.Message}");

                Close();

                return false;
            }

            return true;
        }

        public BaseClusterCommand? SendAndWaitResponse(BaseClusterCommand cmd) {
            if (_status != ConnectionStatus.RUNNING) {
                SKvmLogger.Verbose($"Connection not running, send is cancelled {_writeStream}");
                return null;
            }

            if (cmd == null) {
                SKvmLogger.Error("SendAndWaitResponse: no command");
                return null;
            }

            try {
                if (cmd != null && cmd.Type == BaseClusterCommand.Types.Type.Disconnect
                    && cmd.Disconnect != null
                    && (cmd.Disconnect.DisconnectClientId == ClientId || cmd.Disconnect.DisconnectClientId == LocalClientId)) {
                    IsDisconnect = true;
                }

                if (SKvmLogger.VERBOSE_SEND) SKvmLogger.Verbose($"SendAndWaitResponse command, {_writeStream} id={cmd.Id} cid={cmd.CorrelationId} type={cmd.Type}");
                // The waiter is armed before writing, so a reply that arrives before
                // WaitResponse() is called is still caught.
                WaitResponse(cmd);
                // Uses the plain framing even in Bytes mode, so requests that wait for a reply
                // always go out as protobuf.
                MessageFramer.WriteCommand(_writeStream, cmd);
                return WaitResponse();
            } catch (Exception e) {
                SKvmLogger.Error(e, $"SendAndWaitResponse command error {_writeStream} type={cmd.Type}, {e.Message}");

                Close();

                return null;
            }
        }

        private void WaitResponse(BaseClusterCommand cmd) {
            if (SKvmLogger.VERBOSE_SEND) SKvmLogger.Verbose($"Wait response,{SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(RemoteEp) })} id={cmd.Id}");

            lock (_responseLock) {
                _waitingResponseId = cmd.Id;
                _waitResponseHandle.Reset();
                _response = null;
            }
        }

        private BaseClusterCommand? WaitResponse() {
            // Waits at most 3 seconds. On timeout it returns null, or a reply that landed just
            // after the wait ended.
            _waitResponseHandle.WaitOne(TimeSpan.FromSeconds(3));

            lock (_responseLock) {
                return _response;
            }
        }

        private void ProcessReceive(BaseClusterCommand? cmd) {
            try {
                if (cmd != null && cmd.Type == BaseClusterCommand.Types.Type.Disconnect
                    && cmd.Disconnect != null
                    && (cmd.Disconnect.DisconnectClientId == ClientId || cmd.Disconnect.DisconnectClientId == LocalClientId)) {
                    IsDisconnect = true;
                }
                _aliveTimeout.Restart();

                // A nonzero CorrelationId marks a reply. Zero marks a request, which goes to
                // OnRequestReceived, and any answer is written back straight away.
                if (cmd.CorrelationId != 0) {
                    if (SKvmLogger.VERBOSE_RECEIVE) SKvmLogger.Verbose($"Receive response, ip={_readStream} id={cmd.Id} cid={cmd.CorrelationId} type={cmd.Type}");

                    ReceiveResponse(cmd);
                } else {
                    if (SKvmLogger.VERBOSE_RECEIVE) SKvmLogger.Verbose($"Receive request, ip={_readStream} id={cmd.Id} cid={cmd.CorrelationId} type={cmd.Type}");

                    var resp = OnRequestReceived?.Invoke(cmd, null, RemoteEp);
                    if (resp != null) MessageFramer.WriteCommand(_writeStream, resp);
                }
            } catch (Exception e) {
                SKvmLogger.Error(e, $"Receive command error {_readStream}, {e.Message}");

                Close();
            }
        }

        private void ReceiveLoop() {
            SKvmLogger.Debug($"Receive loop start,{_readStream}");

            MessageFramer.CommandHandler handler = ProcessReceive;

            //for irregular data input (e.g. TCP stream cut)
            int pendingLength = -1;
            List<byte> cmdByteStore = new List<byte>();

            // DO_DISCONNECT keeps the loop reading, so in-flight traffic is still handled after
            // DoDisconnect. Only CLOSED ends the loop.
            while (_status == ConnectionStatus.RUNNING || _status == ConnectionStatus.DO_DISCONNECT) {
                try {
                    MessageFramer.ReadAndDispatch(_readStream, handler, ref cmdByteStore, ref pendingLength, MoveCommandType == MoveCommandKind.Bytes);
                } catch (Exception e) {
                    SKvmLogger.Error(e, $"Receive command error {_readStream}, {e.ToString()}");

                    Close();

                    break;
                }
            }

            Close();

            SKvmLogger.Debug($"Receive loop end,{_readStream}");
        }

        private void ReceiveResponse(BaseClusterCommand cmd) {
            lock (_responseLock) {
                // A reply whose id does not match the single pending request is dropped.
                if (cmd.CorrelationId == _waitingResponseId) {
                    _waitResponseHandle.Set();
                    _response = cmd;
                }
            }
        }

        public void Close() {
            // The status check and update are done under the lock, so concurrent callers (timer,
            // receive loop, send failure) run the teardown only once.
            lock (_statusLock) {
                if (_status == ConnectionStatus.CLOSED) {
                    SKvmLogger.Debug("connection is closing or closed " + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(RemoteEp) }));
                    return;
                } else {
                    _status = ConnectionStatus.CLOSED;
                }
            }

            SKvmLogger.Debug("Closing connection " + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(RemoteEp) }));

            // The request handler is detached first, so requests still being dispatched do not
            // reach the owner once closing has begun.
            OnRequestReceived = null;

            _aliveCheckTimer.Close();
            _aliveTimeout.Stop();

            _streamClientRead.Close();
            _streamServerRead.Close();

            OnClosed?.Invoke(this);

            OnClosed = null;
            SKvmLogger.Debug("Closed connection " + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(RemoteEp) }));
        }

        public void DoDisconnect() {
            lock (_statusLock) {
                if (_status == ConnectionStatus.CLOSED) {
                    SKvmLogger.Debug("connection is closing or closed " + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(RemoteEp) }));
                    return;
                } else {
                    IsDisconnect = true;
                    // Only marks the link. The streams stay open until Close runs.
                    _status = ConnectionStatus.DO_DISCONNECT;
                }
            }
        }

        public bool IsClose() {
            return _status == ConnectionStatus.CLOSED;
        }

        private bool SendAliveRequest() => Send(CommandFactory.CreateAlive());

    }
}
