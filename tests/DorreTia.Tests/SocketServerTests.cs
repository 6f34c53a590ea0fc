using System.Net;
using System.Net.Sockets;
using System.Text;
using DorreTia.Communication;
using Xunit;

namespace DorreTia.Tests
{
    public class SocketServerTests
    {
        [Fact]
        public async Task A_message_sent_in_two_delayed_parts_reaches_the_handler_whole()
        {
            var server = new SocketServer();
            var received = new StringBuilder();
            server.RecvhandlerEvent += part => received.Append(part);
            server.StartServer();

            var client = Task.Run(async () =>
            {
                using var tcp = new TcpClient();
                await tcp.ConnectAsync(SocketSettings.SocketIp, Convert.ToInt32(SocketSettings.Socketport));
                var stream = tcp.GetStream();
                await stream.WriteAsync(Encoding.Default.GetBytes("first part,"));
                await Task.Delay(300);
                await stream.WriteAsync(Encoding.Default.GetBytes("second part"));
            });

            server.Listening();
            server.Recieve_data();
            await client;

            Assert.Equal("first part,second part", received.ToString());
        }

        [Fact]
        public async Task A_reply_sent_in_two_delayed_parts_reaches_the_client_whole()
        {
            // SocketServer has no stop: the listener of the server test above goes when collected.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            var listener = new TcpListener(IPAddress.Parse(SocketSettings.SocketIp), Convert.ToInt32(SocketSettings.Socketport));
            listener.Start();
            var received = new StringBuilder();
            try
            {
                var server = Task.Run(async () =>
                {
                    using var tcp = await listener.AcceptTcpClientAsync();
                    var stream = tcp.GetStream();
                    await stream.WriteAsync(Encoding.Default.GetBytes("first part,"));
                    await Task.Delay(300);
                    await stream.WriteAsync(Encoding.Default.GetBytes("second part"));
                });
                var client = new SocketClient();
                client.RecieveEvent += reply => received.Append(reply);
                client.Connect();
                client.Recieve();
                await server;
            }
            finally
            {
                listener.Stop();
            }

            Assert.Equal("first part,second part", received.ToString());
        }
    }
}
