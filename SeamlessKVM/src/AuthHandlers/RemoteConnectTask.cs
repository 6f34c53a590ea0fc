/*
 * Runs the client side of the hello exchange on a pair of streams. StartWithStream writes one
 * Hello command to the second stream, reads one reply from the first and keeps it in Response. An
 * SSH authentication failure is mapped to ConnectAuthFailedException.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using App.Kvm;
using ClusterHost;
using SeamlessKVM.Common;
using SeamlessKVM.Common.Proto;
using SeamlessKVM.Net;
using SeamlessKVM.Net.Connect;
using SeamlessKVM.Net.Ssh;

namespace AuthHandlers;

internal class RemoteConnectTask : IRemoteConnectTask
{
    public delegate void ConnectorOptionsHandler(RemoteConnectorOptions p0);

    private readonly IAppController _core;
    private IStreamWrapper _streamClientRead;
    private IStreamWrapper _streamServerRead;

    public RemoteConnectTask(IAppController core)
    {
        _core = core;
        // Response starts as an UnknownError command with id 0, so it is never null, even before
        // an exchange or after a failed one.
        Response = CommandFactory.CreateErrorWithMessage(0, ErrorType.UnknownError, "", "");
    }

    public BaseClusterCommand Response { get; private set; }

    //  agent --> CommandHello  服务端
    private HelloCommands.HelloResult SendHello(Stream read, Stream write, string clusterId = "", long clusterTimeStamp = 0L)
    {
        SKvmLogger.Debug($"RemoteHello send Hello {write}");
        MessageFramer.WriteCommand(write, HelloCommands.BuildHello(_core, clusterId, clusterTimeStamp));
        SKvmLogger.Debug($"RemoteHello receive Hello Response {read}");
        // The raw reply is stored before it is parsed, so Response holds the server's Error
        // command even when ParseHelloResponse throws for it.
        Response = MessageFramer.ReadCommand(read);
        return HelloCommands.ParseHelloResponse(Response);
    }


    // 处理关闭连接的逻辑 客户端情况
    private void OnChannelClosed(object sender, EventArgs e)
    {
        SKvmLogger.Debug("RemoteHello received channel close event from SshNetStream");
        Task.Run(CloseClientRead);
        Task.Run(CloseServerRead);
    }

    public void StartWithStream(Stream streamClientRead, Stream streamServerRead, string clusterId = "",
        long ClusterTimeStamp = 0L)
    {
        try
        {
            // The parsed HelloResult is discarded, so callers read Response. The first stream is
            // read from and the second is written to.
            SendHello(streamClientRead, streamServerRead, clusterId, ClusterTimeStamp);
        }
        catch (Renci.SshNet.Common.SshAuthenticationException)
        {
            throw new SKvmException.ConnectAuthFailedException();
        }
        catch (Exception ex)
        {
            throw ex;
        }
        finally
        {
            // The finally block runs on success and on failure alike, detaching OnChannelClosed
            // and closing whichever wrappers are set.
            if (_streamServerRead != null) _streamServerRead.ChannelClosed -= OnChannelClosed;
            if (_streamClientRead != null) _streamClientRead.ChannelClosed -= OnChannelClosed;
            _streamClientRead?.Close();
            _streamServerRead?.Close();
        }
    }

    //关闭读流量
    private void CloseClientRead()
    {
        _streamClientRead?.Close();
    }

    //关闭读流量
    private void CloseServerRead()
    {
        _streamServerRead?.Close();
    }
}
