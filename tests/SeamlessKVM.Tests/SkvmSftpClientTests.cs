using System.Net;
using System.Net.Sockets;
using SeamlessKVM.FileTransfer;
using Xunit;

namespace SeamlessKVM.Tests;

public class SkvmSftpClientTests
{
    /// <summary>A content server that would let the client in, but whose host key the client was not told it knows, is refused.</summary>
    [Fact]
    public void ServerWithAnUnknownHostKeyIsRefused()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var server = new SshDownloadServer { Callback = new SshDownloadServer.SkvmCallback() };
        server.Start(port);
        try
        {
            Assert.True(SpinWait.SpinUntil(() =>
            {
                try { using var tcp = new TcpClient("127.0.0.1", port); return true; }
                catch (SocketException) { return false; }
            }, TimeSpan.FromSeconds(30)));

            var client = new SkvmSftpClient(new SkvmSftpClient.SkvmCallback(), "127.0.0.1", port, "SeamlessKvm", 1, new List<(string, string)>());
            Assert.False(client.Connect());
        }
        finally
        {
            server.Stop();
        }
    }
}
