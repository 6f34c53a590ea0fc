/*
 * Accepts TCP connections and turns each one into an authenticated SSH server stream. Start must
 * run first: it loads the host key from the security manager and opens the socket listener.
 * AcceptSocket then blocks for one connection, sets socket options and waits for the SSH
 * handshake, and authentication requests raised during the handshake are checked against the
 * security manager. Stop closes the listener and cancels handshakes still in progress.
 */
using App.Kvm;
using ClusterHost;
using Microsoft.DevTunnels.Ssh;
using Microsoft.DevTunnels.Ssh.Algorithms;
using static Microsoft.DevTunnels.Ssh.Algorithms.Rsa;
using Microsoft.DevTunnels.Ssh.Events;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace SeamlessKVM.Net.Ssh
{
    class DevTunnelsSshListener : SshListener
    {
        private readonly SecurityControllerBase _securityManager;

        private TcpListener _listener;
        private IPAddress _localaddr;
        private int _port;
        private CancellationTokenSource _cts;
        private List<SshServerSession> _sessions;
        private SshServerCredentials _credentials;

        private readonly System.Diagnostics.TraceSource _traceSource;

        public DevTunnelsSshListener(IPAddress localaddr, int port, SecurityControllerBase securityManager, System.Diagnostics.TraceSource traceSource)
        {
            _securityManager = securityManager;
            _localaddr = localaddr;
            _port = port;

            _traceSource = traceSource;
        }

        public override void Start()
        {
            // The imported RSA parameters become the host key, so starts present the same key
            // while the security manager returns the same parameters.
            var keyPair = new KeyPair(4096);
            keyPair.ImportParameters(_securityManager.GetRsaParameters());
            _credentials = new SshServerCredentials(new IKeyPair[] { keyPair });
            _sessions = new List<SshServerSession>();
            _cts = new CancellationTokenSource();
            _listener = new TcpListener(_localaddr, _port);
            _listener.Start();
        }

        public override DevTunnelsSshStream AcceptSocket()
        {
            // Blocks the calling thread until a client connects; a call still waiting when Stop
            // runs ends with an exception.
            Socket socket = _listener.AcceptSocket();
            var ep = socket.RemoteEndPoint as IPEndPoint;
            SKvmLogger.Debug($"Accepting {SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(ep) })}");
            SocketExtensions.ConfigureSocketOptionsForSsh(socket);
            // Keep-alive is on, with a 1000 ms idle time and a 1000 ms probe interval, so a silent
            // peer is found within seconds. The control code exists on Windows only.
            if (OperatingSystem.IsWindows()) socket.IOControl(IOControlCode.KeepAliveValues, KeepAlive(1, 1000, 1000), null);
            // The stream owns the socket, so disposing it closes the socket. Result blocks until
            // the handshake ends, and a failed handshake reaches the caller wrapped in an
            // AggregateException.
            return AcceptStreamTask(new NetworkStream(socket, true)).Result;

        }

        /// <summary>
        /// Writes three 32-bit integers in machine byte order into the 12-byte layout the
        /// keep-alive control code reads: on/off at offset 0, idle time at 4 and interval at 8. On
        /// a little-endian machine, KeepAlive(1, 1000, 1000) gives 01 00 00 00 E8 03 00 00 E8 03 00
        /// 00.
        /// </summary>
        byte[] KeepAlive(int onOff, int keepAliveTime, int keepAliveInterval)
        {
            byte[] buffer = new byte[12];
            BitConverter.GetBytes(onOff).CopyTo(buffer, 0);
            BitConverter.GetBytes(keepAliveTime).CopyTo(buffer, 4);
            BitConverter.GetBytes(keepAliveInterval).CopyTo(buffer, 8);
            return buffer;
        }

        private async Task<DevTunnelsSshStream> AcceptStreamTask(NetworkStream networkStream)
        {
            // The session-lock flag is read once per connection. Handlers are attached before
            // ConnectAsync so that requests raised during the handshake are answered.
            DevTunnelsSshStream secureStream = new DevTunnelsSshStream(networkStream, _credentials, _securityManager.IsSessionLocked(), _traceSource);
            secureStream.Authenticating += OnSecureStreamAuthenticating;
            secureStream.CloseReceived += OnSecureStreamClosed;
            try
            {
                await secureStream.ConnectAsync(_cts.Token);
            }
            catch
            {
                // On a failed handshake the handlers are removed and the transport is closed
                // before the exception is rethrown unchanged.
                secureStream.Authenticating -= OnSecureStreamAuthenticating;
                secureStream.CloseReceived -= OnSecureStreamClosed;
                networkStream.Dispose();
                throw;
            }
            return secureStream;
        }

        /// <summary>
        /// Public-key sign-in and a client's query whether a key would be accepted are both checked
        /// with the key's algorithm name and its Base64 bytes; passwords go to ValidateCredentials,
        /// and any other type stays unauthorized. Only an accepted request gets an
        /// AuthenticationTask, which carries an empty ClaimsPrincipal.
        /// </summary>
        private void OnSecureStreamAuthenticating(object sender, SshAuthenticatingEventArgs e)
        {
            bool isauth = false;
            if (e.AuthenticationType == SshAuthenticationType.ClientPublicKey)
            {
                isauth = _securityManager.IsKeyAuthorized(e.Username, e.PublicKey.KeyAlgorithmName, e.PublicKey.GetPublicKeyBytes().ToBase64());

            }
            else if (e.AuthenticationType == SshAuthenticationType.ClientPassword)
            {
                isauth = _securityManager.ValidateCredentials(e.Username, e.Password);
            }
            else if (e.AuthenticationType == SshAuthenticationType.ClientPublicKeyQuery)
            {
                isauth = _securityManager.IsKeyAuthorized(e.Username, e.PublicKey.KeyAlgorithmName, e.PublicKey.GetPublicKeyBytes().ToBase64());
            }

            if (isauth)
            {
                e.AuthenticationTask = Task.FromResult(new System.Security.Claims.ClaimsPrincipal());
            }
        }

        private void OnSecureStreamClosed(object sender, EventArgs e)
        {
            DevTunnelsSshStream stream = sender as DevTunnelsSshStream;
            if (stream != null)
            {
                stream.CloseReceived -= OnSecureStreamClosed;
                stream.Authenticating -= OnSecureStreamAuthenticating;
            }
        }

        /// <summary>
        /// Stopping the TcpListener ends a blocked AcceptSocket, and cancelling the token ends
        /// handshakes still in ConnectAsync. Any failure, including a call before Start while the
        /// fields are still null, is logged and not rethrown.
        /// </summary>
        public override void Stop()
        {
            try
            {
                _listener.Stop();
                _cts.Cancel();
                foreach (var session in _sessions)
                {
                    session.CloseAsync(SshDisconnectReason.None).ConfigureAwait(false);
                    _sessions.Remove(session);
                }
            }
            catch (Exception e)
            {
                SKvmLogger.Error(e, "DevTunnelsSshListener.Stop fail");
            }
        }
    }
}
