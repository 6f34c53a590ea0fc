/*
 * Adapts the package's SSH server stream to SshListenerStream. Reads, writes and flushes pass
 * straight through, authentication requests are forwarded to the listener with this wrapper as
 * sender, and the remote close notice becomes a CloseReceived event.
 */
using App.Kvm;
using Microsoft.DevTunnels.Ssh;
using Microsoft.DevTunnels.Ssh.Algorithms;
using static Microsoft.DevTunnels.Ssh.Algorithms.Rsa;
using Microsoft.DevTunnels.Ssh.Events;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace SeamlessKVM.Net.Ssh
{
    class DevTunnelsSshStream : SshListenerStream
    {
        SecureStream _stream;
        public EventHandler<SshAuthenticatingEventArgs> Authenticating;
        bool _closed = false;

        public DevTunnelsSshStream(NetworkStream transportStream, SshServerCredentials serverCredentials, bool disablePasswordAuth, System.Diagnostics.TraceSource traceSource)
        {
            // Both endpoints are copied when the stream is built, so ToString and the log lines
            // can still show them after the socket is closed.
            LocalEp = transportStream.Socket.LocalEndPoint as IPEndPoint;
            RemoteEp = transportStream.Socket.RemoteEndPoint as IPEndPoint;

            // The listener refuses password sign-in through its security manager, so the package's stream
            // needs no flag for it.
            _stream = new ShellSecureStream(transportStream, serverCredentials, traceSource);

            _stream.Authenticating += OnAuthenticating;
            _stream.Closed += OnCloseReceived;
        }

        private void OnAuthenticating(object sender, SshAuthenticatingEventArgs e)
        {
            SKvmLogger.Debug($"{SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(RemoteEp) })} request authenticating type {e.AuthenticationType}");
            Authenticating?.Invoke(this, e);
        }

        /// <summary>
        /// It removes itself from Closed before raising CloseReceived, so a second close notice
        /// from the package stream is not passed on.
        /// </summary>
        private void OnCloseReceived(object sender, SshSessionClosedEventArgs e)
        {
            SKvmLogger.Debug($"Received close from {SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(RemoteEp) })}, reason {e.Reason}");
            _stream.Closed -= OnCloseReceived;
            CloseReceived?.Invoke(this, EventArgs.Empty);
        }

        public async Task ConnectAsync(CancellationToken ct)
        {
            await _stream.ConnectAsync(ct).ConfigureAwait(false);
        }

        public override void Flush()
        {
            _stream.Flush();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return _stream.Read(buffer, offset, count);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            _stream.Write(buffer, offset, count);
        }

        /// <summary>
        /// Repeated calls do nothing. CloseAsync is started but not awaited, so Close returns
        /// before the SSH session has finished closing.
        /// </summary>
        public override void Close()
        {
            if (_closed) return;

            _stream?.CloseAsync().ConfigureAwait(false);
            _closed = true;
            SKvmLogger.Debug("Stream closed (" + ToString() + ")");

        }
    }
}
