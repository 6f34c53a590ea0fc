/*
 * Opens a direct, SSH-secured pair of channels to a remote client and registers them as one
 * connection with the app controller. Connect dials the write port and then the read port. It
 * sends Hello and then StartDirect, writing each request on the write-port stream and reading each
 * reply from the read-port stream. On a Success reply both streams go to a RemoteConnection. A
 * failed attempt closes both streams and is retried, up to three tries, and a ChannelClosed event
 * from either stream closes both.
 */
using System;
using App.Kvm;
using ClusterHost;
using SeamlessKVM.Common.Proto;
using static SeamlessKVM.Common.SKvmException;
using SeamlessKVM.Net;
using SeamlessKVM.Net.Ssh;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace AuthHandlers
{
    internal class DirectRemoteConnector: RemoteEndpointInfo
    {

        /// <summary>
        /// Key under which the connection is registered; Connect refuses to start when it is null,
        /// empty or whitespace.
        /// </summary>
        private readonly string _remoteClientId;
        private readonly IAppController _core;

        /// <summary>
        /// Stream on the NetworkPort connection; replies are read from it, so it is the read stream
        /// in the handshake and in RemoteConnection.
        /// </summary>
        private SshNetStream _streamClientRead;
        /// <summary>
        /// Stream on the NetworkWritePort connection; requests are written to it, so it is the
        /// write stream passed to SendHello, SendStartDirect and RemoteConnection.
        /// </summary>
        private SshNetStream _streamServerRead;

        public DirectRemoteConnector(IPEndPoint end, string remoteClientId, IAppController core) 
        {
            RemoteEp = end;
            _remoteClientId = remoteClientId;
            _core = core;
        }

        /// <summary>
        /// Never throws to the caller: the empty-ID check and anything escaping the loop are logged
        /// by the outer catch. It stops after the first successful attempt or after three failures,
        /// with retry going 3→2→1→0 and a 50 ms pause after each failure.
        /// </summary>
        public void Connect()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(_remoteClientId)) throw new ArgumentException("Remote Client ID is empty");

                // Write
                int retry = 3;
                while (retry > 0)
                {
                    try
                    {
                        retry--;

                        IPEndPoint serverEndpt = RemoteEp;
                        serverEndpt.Port = _core.NetworkWritePort;
                        SshNetClient? sshClientWrite = new SshNetClient(serverEndpt, _core.GetSessionState());

                        if (!sshClientWrite.Connect(ConnectionConstants.SSH_CONNECT_TIMEOUT, true))
                        {
                            throw new Exception($"RemoteStartDirect connect failed {sshClientWrite}");
                        }

                        SKvmLogger.Debug($"RemoteStartDirect secure connected {sshClientWrite}");

                        // The write-port connection is made first; if the read-port connect then
                        // fails, the catch also closes this stream.
                        _streamServerRead = new SshNetStream(sshClientWrite);
                        _streamServerRead.ChannelClosed += OnChannelClosed;


                        // Read
                        serverEndpt = RemoteEp;
                        serverEndpt.Port = _core.NetworkPort;
                        SshNetClient? sshClientRead = new SshNetClient(serverEndpt, _core.GetSessionState());

                        if (!sshClientRead.Connect(ConnectionConstants.SSH_CONNECT_TIMEOUT, true))
                        {
                            throw new Exception($"RemoteStartDirect connect failed {sshClientRead}");
                        }

                        SKvmLogger.Debug($"RemoteStartDirect secure connected {sshClientRead}");

                        _streamClientRead = new SshNetStream(sshClientRead);
                        _streamClientRead.ChannelClosed += OnChannelClosed;

                        // Hello must pass before StartDirect is sent; a failed Hello, an Error
                        // reply or an unknown reply throws into the catch below, which counts as a
                        // failed attempt.
                        SendHello(_streamClientRead, _streamServerRead);

                        SendStartDirect(_streamClientRead, _streamServerRead);

                        retry = 0;
                    }
                    catch (Exception ex)
                    {
                        SKvmLogger.Error(ex, "RemoteStartDirect connect remote client failed. " + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(RemoteEp) }));
                        // Both halves are closed so a failed attempt leaves no half-open pair; the
                        // null checks cover a failure before a stream was created.
                        _streamClientRead?.Close();
                        _streamServerRead?.Close();

                        Thread.Sleep(50);
                    }

                    if (_streamClientRead != null) _streamClientRead.ChannelClosed -= OnChannelClosed;
                    if (_streamServerRead != null) _streamServerRead.ChannelClosed -= OnChannelClosed;
                }
            }
            catch (Exception ex)
            {
                SKvmLogger.Error(ex, "Connect remote client failed. " + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(RemoteEp) }));
            }
        }

        /// <summary>
        /// Writes one framed Hello and blocks until one framed command is read back; the reply is
        /// only validated, with no value returned.
        /// </summary>
        private void SendHello(System.IO.Stream readStream, System.IO.Stream writeStream)
        {
            SKvmLogger.Debug($"RemoteStartDirect send Hello {writeStream}");

            MessageFramer.WriteCommand(writeStream, HelloCommands.BuildHello(_core, string.Empty, 0L));

            SKvmLogger.Debug($"RemoteStartDirect receive Hello Response {readStream}");
            BaseClusterCommand? res = MessageFramer.ReadCommand(readStream);

            // Just let Hello throw exception if failed
            HelloCommands.ParseHelloResponse(res);
        }

        private void SendStartDirect(System.IO.Stream readStream, System.IO.Stream writeStream)
        {
            string clusterId;
            string clientId;
            SetupType setup;
            string monitorId;

            // The four values are read under the shared cluster lock so they come from one
            // consistent state of the local client and cluster.
            lock (SyncLocks.CLUSTER)
            {
                clientId = _core.GetLocalClient().ClientId;
                clusterId = _core.GetCluster().ClusterId;
                setup = _core.GetCluster().Setup;
                monitorId = _core.GetLocalClient().MonitorId;
            }

            SKvmLogger.Debug($"RemoteStartDirect send Start Direct {writeStream}");
            BaseClusterCommand cmd = CommandFactory.CreateStartDirect(clusterId, clientId, setup, monitorId);
            MessageFramer.WriteCommand(writeStream, cmd);

            SKvmLogger.Debug($"RemoteStartDirect receive Start Direct Response {readStream}");
            BaseClusterCommand res = MessageFramer.ReadCommand(readStream);

            // Success registers the connection. An Error reply becomes a mapped exception, and any
            // other type throws BadProtocolException. Every throw propagates to Connect's retry
            // loop.
            if (res.Type == BaseClusterCommand.Types.Type.Success)
            {
                OnStartDirectSuccess(readStream, writeStream);
            }
            else if (res.Type == BaseClusterCommand.Types.Type.Error)
            {
                OnError(res.Error);
            }
            else
            {
                throw new BadProtocolException();
            }
        }

        private void OnStartDirectSuccess(System.IO.Stream readStream, System.IO.Stream writeStream)
        {
            RemoteConnection con = new RemoteConnection(RemoteEp, readStream, writeStream, true);
            _core.RegisterConnection(_remoteClientId, con);
            _core.UpdateClientStatus(_remoteClientId, false, false);
        }

        /// <summary>
        /// Always throws, so SendStartDirect never continues after an Error reply.
        /// </summary>
        private void OnError(CommandError e)
        {
            throw ErrorMapper.ToException(e);
        }

        /// <summary>
        /// Closing either SSH channel closes both streams, so the pair does not outlive one side;
        /// the closes run on thread-pool tasks, not on the thread raising the event.
        /// </summary>
        private void OnChannelClosed(object sender, EventArgs e)
        {
            SKvmLogger.Debug("RemoteStartDirect received channel close event from SshNetStream");
            Task.Run(ClientReadStreamClose);
            Task.Run(ClientWriteStreamClose);
        }

        void ClientReadStreamClose()
        {
            _streamClientRead?.Close();
        }

        void ClientWriteStreamClose()
        {
            _streamServerRead?.Close();
        }
    }
}
