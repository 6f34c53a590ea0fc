/*
 * Sends a join request to a remote peer and hands the reply to JoinHandler. Run stores the
 * options, takes the local client's preferred endpoint, hooks both wrappers' close events and
 * calls _readAndHandleRemoteReplyAsync. That method writes a Join built by
 * JoinHandler.CreateJoinCommand from the options' setup and resume cluster id, reads one reply
 * into Response and passes it to HandleJoinResponse. Failures close both wrappers and rethrow,
 * with SSH authentication failures raised as ConnectAuthFailedException; on success only the close
 * handlers are detached.
 */
using App.Kvm;
using ClusterHost;
using SeamlessKVM.Common.Proto;
using static SeamlessKVM.Common.SKvmException;
using SeamlessKVM.Net.Connect;
using SeamlessKVM.Net.Ssh;
using System.Net;

namespace AuthHandlers;

internal class RemoteJoinHandler : RemoteEndpointInfo, IConnectionHandler
{
    private readonly IAppController _core;
    private readonly JoinHandler _joinHandler;
    private IPEndPoint? _localEp = null;
    private IStreamWrapper? _streamClientRead = null;
    private IStreamWrapper? _streamServerRead = null;
    private RemoteConnectorOptions? _options = null;

    public BaseClusterCommand Response { get; private set;}

    public RemoteJoinHandler(IAppController core, JoinHandler joinHandler)
    {
        _core = core;
        _joinHandler = joinHandler;
    }

    public void Run(RemoteConnectorOptions options, IStreamWrapper clientRead, IStreamWrapper serverRead)
    {
        try
        {
            _options = options;
            // _localEp must be set before the join, since CreateJoinCommand and HandleJoinResponse
            // both receive it with the null-forgiving operator.
            _localEp = _core.GetLocalClient().PreferredEp;

            RemoteEp = options.EndPoint;

            _streamServerRead = serverRead;
            _streamServerRead.ChannelClosed += _localChannelClosed;
            _streamClientRead = clientRead;
            _streamClientRead.ChannelClosed += _localChannelClosed;

            _readAndHandleRemoteReplyAsync(_streamClientRead.GetStream(), _streamServerRead.GetStream());
        }
        catch(Renci.SshNet.Common.SshAuthenticationException ex)
        {
            SKvmLogger.Error(ex, $"RemoteJoin SshAuthenticationException {SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(_options.EndPoint) })}, throw ConnectAuthFailedException");
            _streamClientRead?.Close();
            _streamServerRead?.Close();
            throw new ConnectAuthFailedException();
        }
        catch(Exception ex)
        {
            SKvmLogger.Error(ex, $"RemoteJoin secure connect remote client failed. {SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(_options.EndPoint) })}");
            _streamClientRead?.Close();
            _streamServerRead?.Close();
            throw;
        }
        // Reached only without an exception, so on success the wrappers are not closed here.
        if (_streamClientRead != null)
            _streamClientRead.ChannelClosed -= _localChannelClosed;
        if (_streamServerRead != null)
            _streamServerRead.ChannelClosed -= _localChannelClosed;
    }

    private void _readAndHandleRemoteReplyAsync(Stream? clientRead, Stream? serverRead)
    {
        SKvmLogger.Debug($"RemoteJoin send Join {serverRead}");
        var request = _joinHandler.CreateJoinCommand(_core, _localEp!, _options.Setup, true, _options.ResumeClusterId);
        MessageFramer.WriteCommand(serverRead, request);

        SKvmLogger.Debug($"RemoteJoin receive Join Response {clientRead}");
        // Response is stored before HandleJoinResponse runs, so it holds the reply even when
        // handling throws.
        this.Response = MessageFramer.ReadCommand(clientRead);
        _joinHandler.HandleJoinResponse(this.Response, _core, _localEp!, RemoteEp, serverRead, clientRead);
    }

    private void _localChannelClosed(object? sender, EventArgs e)
    {
        SKvmLogger.Debug("RemoteJoin received channel close event from SshNetStream");
        // Either wrapper closing shuts down both of them on background tasks.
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
