/*
 * Sends an invitation to a remote peer and then serves the join that follows it. Run hooks both
 * wrappers' close events, then _doHelloJoin writes an Invite carrying the local client id, setup,
 * monitor id and every system and client id of the local cluster, and requires a Success reply.
 * _readAndHandleRemoteReplyAsync then reads the peer's next command, which must be Join, passes it
 * to JoinHandler.HandleJoin and writes the result back. The wrappers are closed only on failure;
 * on success the close handlers are detached and the wrappers stay open.
 */
using App.Kvm;
using ClusterHost;
using SeamlessKVM;
using SeamlessKVM.Common;
using SeamlessKVM.Common.Proto;
using static SeamlessKVM.Common.SKvmException;
using SeamlessKVM.Net.Connect;
using SeamlessKVM.Net.Ssh;
using System.Net;

namespace AuthHandlers;

internal class RemoteInviteHandler : RemoteEndpointInfo, IConnectionHandler
{
    private readonly IAppController _core;
    private readonly JoinHandler _joinHandler;
    private IPEndPoint? _localEp = null;
    private IStreamWrapper? _streamClientRead = null;
    private IStreamWrapper? _streamServerRead = null;
    private RemoteConnectorOptions? _options = null;
    /// <summary>
    /// Holds the reply to the Invite; unlike RemoteHelloHandler it has no initial value until Run
    /// reaches that read.
    /// </summary>
    public BaseClusterCommand Response { get; private set;}

    public RemoteInviteHandler(IAppController core, JoinHandler joinHandler)
    {
        _core = core;
        _joinHandler = joinHandler;
    }

    public void Run(RemoteConnectorOptions options, IStreamWrapper clientRead, IStreamWrapper serverRead)
    {
        try
        {
            _options = options;
            this.RemoteEp = options.EndPoint;
            _localEp = _core.GetLocalClient().PreferredEp;
            _streamServerRead = serverRead;
            _streamServerRead.ChannelClosed += _localChannelClosed;
            _streamClientRead = clientRead;
            _streamClientRead.ChannelClosed += _localChannelClosed;
            // The order matters: the peer answers the Invite first and only then sends its Join,
            // so the join read must follow a successful invite.
            _doHelloJoin(_streamClientRead.GetStream(), _streamServerRead.GetStream());
            _readAndHandleRemoteReplyAsync(_streamClientRead.GetStream(), _streamServerRead.GetStream());
        }
        catch (Renci.SshNet.Common.SshAuthenticationException ex)
        {
            SKvmLogger.Error(ex, $"RemoteInvite SshAuthenticationException {SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(_options.EndPoint) })}, throw ConnectAuthFailedException");
            _streamClientRead?.Close();
            _streamServerRead?.Close();
            throw new ConnectAuthFailedException();
        }
        catch (ClusterFullException ex)
        {
            _streamClientRead?.Close();
            _streamServerRead?.Close();
            throw ex;
        }
        catch (DuplicateSystemIdException ex)
        {
            _streamClientRead?.Close();
            _streamServerRead?.Close();
            throw ex;
        }
        catch (Exception ex)
        {
            SKvmLogger.Error(ex, $"RemoteInvite secure connect remote client failed. {SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(_options.EndPoint) })}");
            _streamClientRead?.Close();
            _streamServerRead?.Close();
            throw;
        }
        // Reached only when no exception escaped, so the handlers are detached while the streams
        // stay open.
        if (_streamClientRead != null)
            _streamClientRead.ChannelClosed -= _localChannelClosed;
        if (_streamServerRead != null)
            _streamServerRead.ChannelClosed -= _localChannelClosed;
    }

    internal void _doHelloJoin(Stream? clientRead, Stream? serverRead)
    {
        SKvmLogger.Debug($"RemoteInvite send Invite {serverRead}");
        LocalClient loc = _core.GetCluster().Local;
        Cluster c = _core.GetCluster();
        BaseClusterCommand req = CommandFactory.CreateInvite(loc.ClientId, _options.Setup
            , loc.MonitorId, c.getAllSystemClientIds(), c.getAllClientIds());

        MessageFramer.WriteCommand(serverRead, req);
        SKvmLogger.Debug($"RemoteInvite receive Invite response {SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.IP, clientRead) })}");
        this.Response = MessageFramer.ReadCommand(clientRead);
        // Only Success lets Run continue; Error becomes an exception through ErrorMapper in
        // _proccessInviteError, and any other command type is also turned into an exception from
        // its Error field.
        if (this.Response.Type == BaseClusterCommand.Types.Type.Success)
        {
            _processInviteSuccess(this.Response.Success);
        }
        else if (this.Response.Type == BaseClusterCommand.Types.Type.Error)
        {
            _proccessInviteError(this.Response.Error);
        }
        else
        {
            SKvmLogger.Debug($"RemoteInvite receive Invite invalid {SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.IP, clientRead) })} CmdType={Response.Type}");
            throw ErrorMapper.ToException(this.Response.Error);
        }
    }

    /// <summary>
    /// Success needs no action beyond logging; the Join that follows is read by
    /// _readAndHandleRemoteReplyAsync.
    /// </summary>
    void _processInviteSuccess(CommandSuccess success)
    {
        SKvmLogger.Debug($"RemoteInvite receive Invite Success {SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(RemoteEp) })}");
    }

    void _proccessInviteError(CommandError error)
    {
        SKvmLogger.Debug($"RemoteInvite receive Invite Error {SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(RemoteEp) })} error={error.Error}");
        throw ErrorMapper.ToException(error);
    }

    private void _readAndHandleRemoteReplyAsync(Stream? clientRead, Stream? serverRead)
    {
        BaseClusterCommand startTunCmd = MessageFramer.ReadCommand(clientRead);
        // On the accepting side, PendingConnection answers a successful Invite by sending its own
        // Join, which is the command expected here.
        if (startTunCmd.Type == BaseClusterCommand.Types.Type.Join)
        {
            SKvmLogger.Debug($"RemoteInvite receive Invite-Join {SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.IP, clientRead) })}");
            var joinUpdatedCmd = _joinHandler
                .HandleJoin(startTunCmd.Id, startTunCmd.Join, _core, _localEp!, RemoteEp, clientRead, serverRead);

            SKvmLogger.Debug($"RemoteInvite send Invite-Join response {SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.IP, serverRead) })}");
            MessageFramer.WriteCommand(serverRead, joinUpdatedCmd);

            // Only ClusterFull aborts Run with an exception; other error replies are sent to the
            // peer and Run returns normally.
            if (joinUpdatedCmd?.Type == BaseClusterCommand.Types.Type.Error)
            {
                if (joinUpdatedCmd.Error.Error == ErrorType.ClusterFull)
                {
                    throw new ClusterFullException();
                }
            }
        }
        else
        {
            // A command other than Join gets a BadProtocol error carrying its id, and Run still
            // returns without an exception.
            SKvmLogger.Debug($"RemoteInvite receive Invite-NotJoin {clientRead}");
            BaseClusterCommand errCmd = CommandFactory
                .CreateError(startTunCmd.Id, ErrorType.BadProtocol);
            SKvmLogger.Debug($"RemoteInvite send Invite-NotJoin response {serverRead}");
            MessageFramer.WriteCommand(serverRead, errCmd);
        }
    }

    private void _localChannelClosed(object? sender, EventArgs e)
    {
        SKvmLogger.Debug("RemoteInvite received channel close event from SshNetStream");
        Task.Run(_localOver);
        Task.Run(_remoteOver);
    }

    private void _localOver()
    {
        _streamClientRead?.Close();
    }

    private void _remoteOver()
    {
        _streamServerRead?.Close();
    }
}
