using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DdmCommon.CommunicationStream;
using DdmCommon.JSON;
using DdmCommon.JsonCommunicationStream;
using SoltarixJsonCommon;
using Xunit;

namespace DorreTia.Tests
{
    public class DdmMessageStreamTests
    {
        private class FakeStream : ICommunicationStream
        {
            public event EventHandler<bool> ConnectionChanged;
            public event EventHandler<string> MessageReceived;
            public event EventHandler<Exception> ErrorOccurred;

            public bool IsConnected { get; private set; }

            public Task ConnectAsync(int timeout)
            {
                IsConnected = true;
                ConnectionChanged?.Invoke(this, true);
                return Task.CompletedTask;
            }

            public Task DisconnectAsync()
            {
                IsConnected = false;
                return Task.CompletedTask;
            }

            public Task SendMessageAsync(string message) => Task.CompletedTask;

            public void Receive(string message) => MessageReceived?.Invoke(this, message);
        }

        private class ReadingClient : NamedPipeClientCommunicationStream
        {
            public ReadingClient(string pipeName) : base(pipeName) { }

            public Task ReadLoop => ReadMessagesTask;
        }

        [Fact]
        public void A_read_that_starts_with_the_tail_of_an_earlier_object_still_yields_the_objects_after_it()
        {
            var first = new MONITOR_PLUG_DETECTION().ToJson();
            var second = new CHANGE_MONITOR_ID { MonitorId = 2 }.ToJson();

            var objects = DdmJsonHelper.SplitJsonObjects("\"MonitorId\":1}" + first + second);

            Assert.Equal(new List<string> { first, second }, objects);
        }

        [Fact]
        public async Task An_object_of_unknown_type_in_a_batch_does_not_drop_the_messages_after_it()
        {
            var stream = new FakeStream();
            var common = new ClientServerCommon(stream);
            var events = new List<IDDM_EVENT>();
            common.DdmEventReceived += (s, e) => events.Add(e);
            await common.StartAsync(1000);

            stream.Receive("{\"type\":\"NO_SUCH_MESSAGE\",\"cid\":1}" + new CHANGE_MONITOR_ID { MonitorId = 2 }.ToJson());

            Assert.Equal(2, Assert.IsType<CHANGE_MONITOR_ID>(Assert.Single(events)).MonitorId);
        }

        [Fact]
        public async Task An_ordinary_disconnect_while_the_client_waits_for_a_message_raises_no_error()
        {
            var name = "ddmtest" + Guid.NewGuid().ToString("N");
            var server = new NamedPipeServerCommunicationStream(name);
            var client = new ReadingClient(name);
            var errors = new List<Exception>();
            client.ErrorOccurred += (s, e) => errors.Add(e);
            try
            {
                var serving = server.ConnectAsync(10000);
                await client.ConnectAsync(10000);
                await serving;
                var received = new TaskCompletionSource<string>();
                client.MessageReceived += (s, m) => received.TrySetResult(m);
                await server.SendMessageAsync("{}");
                Assert.True(received.Task.Wait(10000));
                await Task.Delay(200);

                await client.DisconnectAsync();
                Assert.True(client.ReadLoop.Wait(10000));

                Assert.Empty(errors);
            }
            finally
            {
                await server.DisconnectAsync();
            }
        }
    }
}
