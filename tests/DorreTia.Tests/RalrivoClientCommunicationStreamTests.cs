using System.IO.Pipes;
using System.Text;
using DalroVan;
using Xunit;

namespace DorreTia.Tests
{
    public class RalrivoClientCommunicationStreamTests
    {
        [Fact]
        public async Task A_character_split_at_the_read_boundary_reaches_the_reader_whole()
        {
            var name = "ddmtest" + Guid.NewGuid().ToString("N");
            var sent = new string('a', 2047) + "é and more";
            using var server = new NamedPipeServerStream(name, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            var client = new RalrivoClientCommunicationStream(name);
            var received = new StringBuilder();
            var whole = new TaskCompletionSource();
            client.MessageReceived += (s, m) =>
            {
                lock (received)
                {
                    received.Append(m);
                    if (received.Length >= sent.Length)
                        whole.TrySetResult();
                }
            };
            var serving = server.WaitForConnectionAsync();
            await client.ConnectAsync(10000);
            await serving;
            try
            {
                await server.WriteAsync(Encoding.UTF8.GetBytes(sent));
                Assert.True(whole.Task.Wait(10000));
            }
            finally
            {
                await client.DisconnectAsync();
            }

            Assert.Equal(sent, received.ToString());
        }
    }
}
