/*
 * Runs the sending side of a hello exchange over a pair of stream wrappers. Run stores the options
 * and streams, hooks both close events, writes a Hello built from the options' resume cluster id
 * and timestamp to the server stream, and reads one reply from the client stream into Response.
 * Whatever the outcome, the finally block detaches the close handlers and closes both wrappers, so
 * one call carries out a single exchange. An SSH authentication failure is logged and raised as
 * ConnectAuthFailedException; any other error is logged and rethrown unchanged.
 */
using App.Kvm;
using ClusterHost;
using SeamlessKVM.Common.Proto;
using static SeamlessKVM.Common.SKvmException;
using SeamlessKVM.Net.Connect;
using SeamlessKVM.Net.Ssh;
using System.Net;

namespace AuthHandlers;

internal class RemoteHelloHandler : RemoteEndpointInfo, IConnectionHandler
{
    private readonly IAppController _core;
    private IPEndPoint? _localEp = null;
    private IStreamWrapper? _streamClientRead = null;
    private IStreamWrapper? _streamServerRead = null;
    private RemoteConnectorOptions? _options = null;
    public BaseClusterCommand Response { get; private set; }

    public RemoteHelloHandler(IAppController core)
    {
        _core = core;
        // Response starts as an error command with id 0 and UnknownError, so a caller that reads
        // it after a failed Run sees an error rather than null.
        Response = CommandFactory.CreateErrorWithMessage(0, ErrorType.UnknownError, "", "");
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
            // The parsed HelloResult is not kept; callers read the raw reply through Response.
            _doHello(_streamClientRead.GetStream(), _streamServerRead.GetStream());
        }
        catch (Renci.SshNet.Common.SshAuthenticationException ex)
        {
            SKvmLogger.Error(ex, $"RemoteHello SshAuthenticationException {SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(_options.EndPoint) })}, throw ConnectAuthFailedException");
            throw new ConnectAuthFailedException();
        }
        catch(Exception ex)
        {
            SKvmLogger.Error(ex, $"RemoteHello secure connect remote client failed. {SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(_options.EndPoint) })}");
            throw;
        }
        finally
        {
            // Handlers are detached before Close, so closing the wrappers here does not call
            // _localChannelClosed.
            if(_streamServerRead != null)
                _streamServerRead.ChannelClosed -= _localChannelClosed;
            if(_streamClientRead != null)
                _streamClientRead.ChannelClosed -= _localChannelClosed;
            _streamClientRead?.Close();
            _streamServerRead?.Close();
        }
    }

    private HelloCommands.HelloResult _doHello(Stream? clientRead, Stream? serverRead)
    {
        SKvmLogger.Debug($"RemoteHello send Hello {serverRead}");
        MessageFramer.WriteCommand(serverRead, HelloCommands.BuildHello(_core, _options.ResumeClusterId
            , _options.ResumeClusterTimestamp));

        SKvmLogger.Debug($"RemoteHello receive Hello Response {clientRead}");
        // Response is assigned before parsing, so it holds the reply even when ParseHelloResponse
        // throws.
        this.Response = MessageFramer.ReadCommand(clientRead);
        return HelloCommands.ParseHelloResponse(this.Response);
    }

    private void _localChannelClosed(object? sender, EventArgs e)
    {
        SKvmLogger.Debug("RemoteHello received channel close event from SshNetStream");
        // Either wrapper closing shuts down both of them on background tasks, so both directions
        // end together.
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
