using DalroVan;
using DdmCommon.CommunicationStream;
using DdmCommon.JsonCommunicationStream;
using HostDisplayApp;
using SoltarixJsonCommon;
using Xunit;

namespace DorreTia.Tests
{
    public class HostProtocolTests
    {
        private static List<HostMonitor> Monitors() => new()
        {
            new HostMonitor
            {
                Info = new SoltarixJsonCommon.Monitor
                {
                    Index = 1, ModelName = "Torritix X2700", SerialNumber = "SN1", ServiceTag = "TAG1", DeviceName = "DISPLAY1",
                    CapabilityString = "(prot(monitor)vcp(10 12 60(0F 11) E9(00 23)))",
                },
                Values = new Dictionary<int, int> { [0x10] = 75 },
            },
        };

        [Fact]
        public void A_long_message_crosses_the_pipe_in_one_frame()
        {
            var name = "ddmtest" + Guid.NewGuid().ToString("N");
            var server = new NamedPipeServerCommunicationStream(name);
            var client = new NamedPipeClientCommunicationStream(name);
            var received = new TaskCompletionSource<string>();
            server.MessageReceived += (s, m) => received.TrySetResult(m);

            var accept = server.ConnectAsync(5000);
            client.ConnectAsync(5000).Wait();
            accept.Wait();
            var text = new string('x', 200_000) + "é";
            client.SendMessageAsync(text).Wait();

            Assert.True(received.Task.Wait(5000));
            Assert.Equal(text, received.Task.Result);
            client.DisconnectAsync().Wait();
            server.DisconnectAsync().Wait();
        }

        [Fact]
        public void Monitors_and_vcp_values_come_from_the_stand_in_host()
        {
            var name = "ddmtest" + Guid.NewGuid().ToString("N");
            using var host = new HostDisplayServer(name, Monitors());
            var serving = Task.Run(host.WaitForClient);
            var access = new DdmAccess(new NamedPipeClientCommunicationStream(name));
            try
            {
                Assert.True(access.Start());
                Assert.True(serving.Wait(10000) && serving.Result);

                Assert.Equal(1, access.CurrentMonitorIndex);
                var monitor = Assert.Single(access.MonitorInfos);
                Assert.Equal("X2700", monitor.ModelName);
                Assert.Equal((true, 75), monitor.VCP.GetValue(0x10));
                Assert.True(monitor.VCP.SetValue(0x10, 40));
                Assert.Equal((true, 40), monitor.VCP.GetValue(0x10));
                Assert.False(monitor.VCP.SetValue(0x14, 5));

                var response = access.SendCommandAndWaitForResponse<DISPLAY_FEATURES_KVMPCS, DISPLAY_FEATURES_RESPONSE>(new DISPLAY_FEATURES_KVMPCS { KVMPCs = "2" }, 3000);
                Assert.True(response?.Success);
                Assert.Equal("2", host.Telemetry["KVMPCs"]);
            }
            finally
            {
                access.Stop();
            }
        }
    
        [Fact]
        public void The_client_over_the_host_library_reaches_the_stand_in_host()
        {
            var name = "ddmtest" + Guid.NewGuid().ToString("N");
            using var host = new HostDisplayServer(name, Monitors());
            var serving = Task.Run(host.WaitForClient);
            var library = new DynamicVCPSDKWrapper(Path.Combine(AppContext.BaseDirectory, "VCPSDK.dll"));
            var access = new DdmAccess(new ClientServerCommon(new ClientCommunicationStream(library)) { NamedPipeName = name });
            try
            {
                Assert.True(access.Start());
                Assert.True(serving.Wait(10000) && serving.Result);
                Assert.Equal(1, access.CurrentMonitorIndex);
                Assert.Equal((true, 75), Assert.Single(access.MonitorInfos).VCP.GetValue(0x10));
            }
            finally
            {
                access.Stop();
            }
        }
    }
}
