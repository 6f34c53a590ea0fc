using DalroVan;
using DalroVan.StateMachine;
using DalroVan.StateMachine.SOLTARIX.States;
using DdmCommon;
using DdmCommon.CommunicationStream;
using DdmCommon.JsonCommunicationStream;
using DDMExtension.DDMHandler;
using DorreTia.Monitor;
using HostDisplayApp;
using SoltarixJsonCommon;
using Xunit;
using MonitorInfo = DdmCommon.MonitorInfo;

namespace DorreTia.Tests
{
    [Collection("Monitor controller")]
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

        /// <summary>
        /// The machine's own monitor lookup (Windows): one supported monitor, no plug events.
        /// </summary>
        private class NativeMonitors : IMonitorInfoHelper
        {
            public List<MonitorInfo> GetSupportedMonitorInfo() => new() { new MonitorInfo("U2720Q", "SN0", "TAG0", "DISPLAY1") { Index = 0, LimitedSW = false } };
            public List<MonitorInfo> GetSupportedMonitorInfoWithResponse(GET_MONITOR_INFO_RESPONSE response, Func<SoltarixJsonCommon.Monitor, IVCP> createVcpFunc) => throw new NotSupportedException();
            public void UpdateSupportedMonitorList(List<string> monitors) { }
            public List<string> GetAllSupportedDeviceID() => new();
            public List<IntPtr> GetAllLogicalMonitorHandles() => new();
            public bool IsSupportedModel(string modelName) => true;
            public bool IsNewPBPModeSupportedModel(string modelName) => false;
            public event EventHandler<IDdmNotification> DisplaySettingsChanged { add { } remove { } }
            public event EventHandler<IDdmNotification> MonitorPlugDetected { add { } remove { } }
        }

        /// <summary>
        /// The host client over the host library, started on the machine's own monitors; the task
        /// completes when it takes the host's monitor list.
        /// </summary>
        private static (TorlatoDdmAccess, TorlatoDdmAccess.SoltarixStateMach, TaskCompletionSource) HostClient()
        {
            var library = new DynamicVCPSDKWrapper(Path.Combine(AppContext.BaseDirectory, "VCPSDK.dll"));
            var client = new TorlatoDdmAccess(new ClientCommunicationStream(library), new NativeMonitors(), false);
            // The fall-back to the native monitors waits longer than a loaded machine may take.
            var machine = new TorlatoDdmAccess.SoltarixStateMach(client) { WaitForDDPMisReadyInterval = 60000 };
            var hostMonitorsGot = new TaskCompletionSource();
            client.SOLTARIXMonitorInfoGot += (s, e) => hostMonitorsGot.TrySetResult();
            client.Initialization(machine);
            return (client, machine, hostMonitorsGot);
        }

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
        public void The_host_client_takes_the_host_monitor_list_once_the_host_announces_network_kvm()
        {
            var name = "ddmtest" + Guid.NewGuid().ToString("N");
            var monitors = Monitors();
            monitors.Add(new HostMonitor { Info = new SoltarixJsonCommon.Monitor { Index = 2, ModelName = "Torritix P2425", SerialNumber = "SN2", ServiceTag = "TAG2", DeviceName = "DISPLAY2", CapabilityString = "(vcp(10 12))" } });
            using var host = new HostDisplayServer(name, monitors) { CurrentMonitorIndex = 2 };
            var serving = Task.Run(host.WaitForClient);
            var (client, machine, hostMonitorsGot) = HostClient();
            try
            {
                Assert.True(client.Start());
                Assert.IsType<NoSOLTARIX>(machine.State);
                Assert.Equal("U2720Q", Assert.Single(client.MonitorInfos).ModelName);

                client.Handle(new ConnectSOLTARIX { NamedPipeName = name });
                Assert.True(serving.Wait(20000) && serving.Result);
                Assert.True(hostMonitorsGot.Task.Wait(30000));

                Assert.IsType<Running>(machine.State);
                Assert.True(client.IsSOLTARIXReady);
                Assert.Equal(new[] { "X2700", "P2425" }, client.MonitorInfos.Select(m => m.ModelName));
                Assert.Equal(2, client.CurrentMonitorIndex);
            }
            finally
            {
                client.Stop();
            }
        }

        [Fact]
        public void A_host_monitor_stands_in_the_core_list_with_the_host_access_and_its_vcp_goes_through_the_host()
        {
            var name = "ddmtest" + Guid.NewGuid().ToString("N");
            var monitors = Monitors();
            monitors.Add(new HostMonitor { Info = new SoltarixJsonCommon.Monitor { Index = 2, ModelName = "Torritix P2425", SerialNumber = "SN2", ServiceTag = "TAG2", DeviceName = "DISPLAY2", CapabilityString = "(vcp(10 12))", LimitedSW = true } });
            using var host = new HostDisplayServer(name, monitors);
            var serving = Task.Run(host.WaitForClient);
            var (client, _, hostMonitorsGot) = HostClient();
            try
            {
                Assert.True(client.Start());
                // DDMSKvmSystemManager, when the client's monitor list changes. The hub's
                // constructor reads the telemetry settings from the registry (Windows): the test
                // takes the hub without it.
                var hub = (DDMHandler)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(DDMHandler));
                // Before the host, 030 hands over the machine's own monitors, with no VCP: limited.
                hub.ChangeMonitorInfo(client.MonitorInfos);
                var controller = ClassMonitorControllerBase.GetInstance();
                Assert.Equal(new[] { LimitedSWType.none }, controller.MonitorInfos.Select(m => m.bLimitedSW));
                client.Handle(new ConnectSOLTARIX { NamedPipeName = name });
                Assert.True(serving.Wait(20000) && serving.Result);
                Assert.True(hostMonitorsGot.Task.Wait(30000));

                hub.ChangeMonitorInfo(client.MonitorInfos);
                Assert.Equal(new[] { LimitedSWType.FullAccess, LimitedSWType.none }, controller.MonitorInfos.Select(m => m.bLimitedSW));

                // ClassMainBackground's TargetJob.VCP handler
                int now = 0, max = 0;
                Assert.True(controller.VcpSetCmd(0, GetSetMode.Get, VcpTypes.Brightness, ref now, ref max));
                Assert.Equal(75, now);
                Assert.True(controller.VcpSetCmd(0, GetSetMode.Set, VcpTypes.Brightness, ref now, ref max, 40));
                Assert.Equal(40, monitors[0].Values[0x10]);
                Assert.True(controller.VcpSetCmd(0, GetSetMode.Get, VcpTypes.Brightness, ref now, ref max));
                Assert.Equal(40, now);
            }
            finally
            {
                client.Stop();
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
