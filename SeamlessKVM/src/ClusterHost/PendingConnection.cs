/*
 * Serves the accepting side of a cluster connection over a pair of SSH listener streams.
 * RunPendingConnection runs _ConnectProc on a task and waits: Hello commands are read from the
 * server stream and answered on the client stream until a reply is not an error, then one command
 * picks the path. Join is handled directly, Invite is answered and followed by a Join from this
 * side, StartDirect registers a RemoteConnection, and anything else gets BadProtocol. Stop closes
 * the socket and streams once per instance, also on CloseReceived.
 */
using App.Kvm;
using AuthHandlers;
using SeamlessKVM;
using SeamlessKVM.Common;
using SeamlessKVM.Common.Proto;
using SeamlessKVM.Net;
using SeamlessKVM.Net.Connect;
using SeamlessKVM.Net.Ssh;
using System.Net;
using System.Net.Sockets;

namespace ClusterHost;

internal class PendingConnection
{
    /// <summary>
    /// Shared by every instance: it guards the _count sequence and each instance's _stopped flag.
    /// </summary>
    private static readonly object _padlock = new object();
    /// <summary>
    /// Gives each instance the sequence number _no used in its log lines; as a uint in the default
    /// unchecked context it wraps to 0 after uint.MaxValue.
    /// </summary>
    private static uint _count = 0;

    public IPEndPoint RemoteEp;

    private readonly CancellationTokenSource _cts = new CancellationTokenSource();
    private Socket? _socket = null;
    private readonly IAppController _core;
    private readonly ICommandUtils _commandUtils;
    private readonly JoinHandler _joinHandler;
    private Stream? _streamServerRead = null;
    private Stream? _streamClientRead = null;
    private IPEndPoint? _localEp = null;
    /// <summary>
    /// The same objects as _streamServerRead and _streamClientRead, kept with their listener type
    /// so CloseReceived can be detached; set only by the stream constructor.
    /// </summary>
    private SshListenerStream? __streamServerRead = null;
    private SshListenerStream? __streamClientRead = null;
    private bool _stopped = false;
    public EventHandler? OnComplete;

    private readonly uint _no;

    private void _ConnectProc()
    {
        try
        {
            SKvmLogger.Info($"[{_no}]PendingConnection accept {SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(RemoteEp) })}");
            bool done = false;
            // The loop ends only when a hello reply is not an error, so the peer can retry its
            // hello on the same streams; an exception from a read leaves through the catch below.
            while (!done)
            {
                done = _helloAsync();
            }
            // The server stream, which the hellos came from, is passed as clientRead, so the
            // connect command is read from it as well.
            _joinOrInviteAsync(_streamServerRead, _streamClientRead);
            if(__streamServerRead != null)
                __streamServerRead.CloseReceived -= _closeReceived;
            if(__streamClientRead != null)
                __streamClientRead.CloseReceived -= _closeReceived;
            // On success the streams are not closed; a StartDirect hands them to the registered
            // RemoteConnection.
            OnComplete?.Invoke(this, null);
        }
        catch (Exception ex)
        {
            SKvmLogger.Error(ex, $"[{_no}]Pending connection error in task {SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(RemoteEp) })}");
            // Stop also fires OnComplete, so the end of the task is signalled on failure as well.
            Stop();
        }
    }

    /// <summary>
    /// This constructor leaves the streams, endpoints and close hooks unset; only the socket is
    /// stored, for Stop to close.
    /// </summary>
    public PendingConnection(Socket client, IAppController core, ICommandUtils commandUtils, JoinHandler joinHandler)
    {
        _socket = client;
        _core = core;
        _commandUtils = commandUtils;
        _joinHandler = joinHandler;

        lock (_padlock)
        {
            _no = _count;
            _count++;
        }
    }

    public PendingConnection(SshListenerStream clientRead, SshListenerStream serverRead, IAppController core, JoinHandler joinHandler)
    {
        _streamServerRead = serverRead;
        _streamClientRead = clientRead;
        _core = core;
        _localEp = clientRead.LocalEp;
        RemoteEp = clientRead.RemoteEp;
        _joinHandler = joinHandler;

        lock (_padlock)
        {
            _no = _count;
            _count++;
        }

        __streamServerRead = serverRead;
        __streamServerRead.CloseReceived += _closeReceived;
        __streamClientRead = clientRead;
        __streamClientRead.CloseReceived += _closeReceived;
    }

    public Exception? RunPendingConnection()
    {
        try
        {
            // _ConnectProc catches its own errors, so this catch sees failures of the task itself,
            // such as _cts being cancelled before the task starts, which makes Wait throw. The
            // exception is returned, or null when the task ran.
            var task = Task.Factory.StartNew(_ConnectProc, _cts.Token);
            task.Wait();
        }
        catch (Exception ex)
        {
            SKvmLogger.Error(ex, $"[{_no}]Pending connection error {SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(RemoteEp) })}");
            Stop();
            return ex;
        }
        return null;
    }

    private bool _helloAsync()
    {
        SKvmLogger.Debug($"[{_no}]Receive Hello {_streamServerRead}");
        BaseClusterCommand clErc = MessageFramer.ReadCommand(_streamServerRead);

        SKvmLogger.Debug($"[{_no}]Send Hello response {_streamClientRead}");
        var cmd = HelloCommands.HandleHello(clErc, _core);
        MessageFramer.WriteCommand(_streamClientRead, cmd);

        return (cmd.Type != BaseClusterCommand.Types.Type.Error);
    }

    private void _joinOrInviteAsync(Stream? clientRead, Stream? serverRead)
    {
        _core.ConnectToEndpoint(_localEp!);

        BaseClusterCommand cmd = MessageFramer.ReadCommand(clientRead);
        SKvmLogger.Debug($"[{_no}]Received connect cmd {clientRead}, cmd={cmd}");
        if (cmd.Type == BaseClusterCommand.Types.Type.Join)
        {
            _join(clientRead, serverRead, cmd.Id, cmd.Join);
        }
        else if (cmd.Type == BaseClusterCommand.Types.Type.Invite)
        {
            _invite(clientRead, serverRead, cmd.Id, cmd.Invite);
        }
        else if (cmd.Type == BaseClusterCommand.Types.Type.StartDirect)
        {
            _startDirectTunnel(cmd.Id, cmd.StartDirect);
        }
        else
        {
            _replyError(serverRead, cmd.Id, ErrorType.BadProtocol);
        }
    }

    private void _invite(Stream? clientRead, Stream? serverRead, ulong id, CommandInvite invite)
    {
        SKvmLogger.Debug($"[{_no}]Receive Invite {clientRead}");
        bool existClient = _core.HasClient(invite.ClientId);
        // The system id clash counts only when the local cluster is not a system cluster. Example:
        // an invite listing our SystemClientId but not our ClientId is refused with
        // DuplicateSystemId, while one listing both passes.
        bool sameSystemId = invite.SystemIds.Contains(_core.GetCluster().Local.SystemClientId) && !_core.GetCluster().isSystem;
        bool sameClientId = invite.ClientIds.Contains(_core.GetCluster().Local.ClientId);
        // Checks run in order: a resume in progress, then an already known inviting client, then
        // the system id clash; each sends one error reply and returns without joining.
        if(ResumeHelper.IsAnyResumeActive())
        {
            _replyError(serverRead, id, ErrorType.WrongCluster);
            return;
        }
        if (existClient)
        {
            _replyError(serverRead, id, ErrorType.AlreadyConnected);
            return;
        }
        if (sameSystemId && !sameClientId)
        {
            _replyError(serverRead, id, ErrorType.DuplicateSystemId);
            return;
        }

        _core.StartDiscovery();
        _core.StopDiscovery();

        // Success goes out before this side's Join, matching RemoteInviteHandler, which reads the
        // Invite reply and then the Join.
        BaseClusterCommand inviteSuccessCmd = CommandFactory.CreateSuccess(id);
        SKvmLogger.Debug($"[{_no}]Send Invite success {serverRead}");
        MessageFramer.WriteCommand(serverRead, inviteSuccessCmd);

        _join(clientRead, serverRead, invite.Setup);
    }

    private void _replyError(Stream? stream, ulong id, ErrorType error)
    {
        SKvmLogger.Debug($"[{_no}]Reply error {stream} error={(int)error}");
        BaseClusterCommand cmd = CommandFactory.CreateError(id, error);
        MessageFramer.WriteCommand(stream, cmd);
    }

    private void _join(Stream? clientRead, Stream? serverRead, SetupType setup)
    {
        SKvmLogger.Debug($"[{_no}]Send Join {SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.IP, serverRead) })}");
        var joinCmd = _joinHandler.CreateJoinCommand(_core, _localEp!, setup, true, string.Empty);
        MessageFramer.WriteCommand(serverRead, joinCmd);

        SKvmLogger.Debug($"[{_no}]Receive Join response {clientRead}");
        BaseClusterCommand cmd = MessageFramer.ReadCommand(clientRead);

        SKvmLogger.Debug($"[{_no}]JoinHandler.HandleResponse");
        _joinHandler.HandleJoinResponse(cmd, _core, _localEp!, RemoteEp, clientRead, serverRead);
    }

    private void _join(Stream? clientRead, Stream? serverRead, ulong id, CommandJoin join)
    {
        SKvmLogger.Debug($"[{_no}]Receive Join {SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.IP, clientRead) })}");

        BaseClusterCommand cmd = _joinHandler.HandleJoin(id, join, _core, _localEp!, RemoteEp, serverRead, clientRead);

        SKvmLogger.Debug($"[{_no}]Send Join response {serverRead}");
        MessageFramer.WriteCommand(serverRead, cmd);
    }

    private void _startDirectTunnel(ulong id, CommandStartDirect startDirect)
    {
        SKvmLogger.Debug($"[{_no}]Receive Start Direct {_streamServerRead}");
        BaseClusterCommand cmd;
        // The checks and RegisterConnection run under SyncLocks.CLUSTER, so the state they test is
        // not changed by other holders of that lock in between; the reply is written after the
        // lock is released.
        lock (SyncLocks.CLUSTER)
        {
            Cluster c = _core.GetCluster();
            // The local client's own id never counts as existing, so a StartDirect naming it is
            // refused with ClientNotExist like an unknown id; a cluster id mismatch is reported
            // first.
            bool existClient = c.Local.ClientId != startDirect.ClientId && c.IsClientExist(startDirect.ClientId);
            if (c.ClusterId != startDirect.ClusterId)
            {
                cmd = CommandFactory.CreateError(id, ErrorType.WrongCluster);
            }
            else if (!existClient)
            {
                cmd = CommandFactory.CreateError(id, ErrorType.ClientNotExist);
            }
            else if (_core.IsClientConnected(startDirect.ClientId))
            {
                cmd = CommandFactory.CreateError(id, ErrorType.AlreadyConnected);
            }
            else
            {
                c.ClearEmptyHotkeys();

                // The pending connection's own streams become the registered connection's streams.
                RemoteConnection conn = new RemoteConnection(
                    RemoteEp,
                    _streamClientRead!, _streamServerRead!, false);

                _core.RegisterConnection(startDirect.ClientId, conn);
                cmd = CommandFactory.CreateSuccess(id);
            }
        }

        SKvmLogger.Debug($"[{_no}]Send Start Direct response {_streamClientRead}");
        MessageFramer.WriteCommand(_streamClientRead, cmd);
    }

    public void Stop()
    {
        // The static lock makes the test-and-set of _stopped atomic, so a close event and a
        // failing task calling together run the shutdown once.
        lock (_padlock)
        {
            if(_stopped)
            {
                SKvmLogger.Debug($"[{_no}] is stopping or stopped");
                return;
            }
            _stopped = true;
        }


        SKvmLogger.Debug($"[{_no}]Stopping");
        if (__streamServerRead != null)
            __streamServerRead.CloseReceived -= _closeReceived;
        if (__streamClientRead != null)
            __streamClientRead.CloseReceived -= _closeReceived;

        if (!_cts.IsCancellationRequested)
            _cts.Cancel();
        _socket?.Close();
        // Each Close is guarded on its own, so a failure on the first stream still lets the second
        // close and OnComplete fire.
        try
        {
            _streamServerRead?.Close();
        }
        catch (Exception ex)
        {
            SKvmLogger.Error(ex, $"[{_no}]Stop: close _streamServerRead failed");
        }
        try
        {
            _streamClientRead?.Close();
        }
        catch (Exception ex)
        {
            SKvmLogger.Error(ex, $"[{_no}]Stop: close _streamClientRead failed");
        }

        OnComplete?.Invoke(this, null);
        SKvmLogger.Debug($"[{_no}]Stopped");
    }

    private void _closeReceived(object? sender, EventArgs e)
    {
        SKvmLogger.Debug($"[{_no}]Received close event from stream");

        // Cancelling here keeps a task that has not started yet from running; Stop then does the
        // rest and returns early if already stopped.
        if (!_cts.IsCancellationRequested)
            _cts.Cancel();
        Stop();
    }
}
