using DalroVan.StateMachine;
using DalroVan.StateMachine.SOLTARIX;
using DalroVan.StateMachine.SOLTARIX.States;
using DdmCommon;
using Xunit;

namespace DorreTia.Tests
{
    public class StateMachineTests
    {
        /// <summary>
        /// A context that records what the states ask of it.
        /// </summary>
        private class RecordingContext : Context
        {
            public int MonitorCount = 1;
            public bool SettingsOn = true;
            public bool ServiceMode;
            public bool ConnectSucceeds = true;
            public readonly List<string> Calls = new();

            public override bool IsSystemServiceMode => ServiceMode;
            public override bool IsLimitedSw => false;
            public override int ConnectedSupportedMonitorCount => MonitorCount;
            public override int CloseAppInterval { get; set; } = 600000;
            public override int SettingsOffCloseAppInterval { get; set; } = 600000;
            public override int WaitForDDPMisReadyInterval { get; set; } = 600000;
            public override bool IsSOLTARIXMonitorInfoGot => true;

            public override bool TryConnectSOLTARIX(string namedPipeName) { Calls.Add("connect " + namedPipeName); return ConnectSucceeds; }
            public override void DisconnectSOLTARIX() => Calls.Add("disconnect");
            public override void FetchNativeMonitorInfo() => Calls.Add("fetch native");
            public override bool TryFetchSOLTARIXMonitorInfo() { Calls.Add("fetch host"); return true; }
            public override void CloseApp() => Calls.Add("close");
            public override bool IsSettingsNetworkKVMOn() => SettingsOn;
            public override void StartNetworkKVM() => Calls.Add("start nkvm");
            public override void NotifyConnectionChanged(bool isConnected) => Calls.Add("connected " + isConnected);
            public override void NotifyDDMLaunchReady() => Calls.Add("launch ready");
            public override void NotifyMonitorInfoChanged() => Calls.Add("monitors changed");
            public override void HideApp() => Calls.Add("hide");
            public override void ShowApp() => Calls.Add("show");
        }

        [Fact]
        public void The_client_goes_from_ready_to_running_to_suspended_and_back()
        {
            var context = new RecordingContext();

            context.Handle(new Ready());
            Assert.IsType<NoSOLTARIX>(context.State);
            Assert.Contains("launch ready", context.Calls);

            context.Handle(new ConnectSOLTARIX { NamedPipeName = "host" });
            Assert.IsType<Running>(context.State);
            Assert.Contains("connect host", context.Calls);

            context.Handle(new DisconnectSOLTARIX());
            Assert.IsType<NoSOLTARIX>(context.State);
            Assert.Contains("disconnect", context.Calls);

            context.MonitorCount = 0;
            context.Handle(new ConnectedSupportedMonitorCount_Nto0());
            Assert.IsType<Suspend>(context.State);
            Assert.Contains("hide", context.Calls);

            context.MonitorCount = 1;
            context.Handle(new ConnectedSupportedMonitorCount_0toN());
            Assert.IsType<NoSOLTARIX>(context.State);
        }

        [Fact]
        public void A_failed_connect_stays_without_host_and_ready_branches_on_mode_and_settings()
        {
            var context = new RecordingContext { ConnectSucceeds = false };
            context.Handle(new Ready());
            context.Handle(new ConnectSOLTARIX { NamedPipeName = "host" });
            Assert.IsType<NoSOLTARIX>(context.State);

            var service = new RecordingContext { ServiceMode = true };
            service.Handle(new Ready());
            Assert.IsType<ServiceMode>(service.State);

            var off = new RecordingContext { SettingsOn = false };
            off.Handle(new Ready());
            Assert.IsType<SettingsNkvmOff>(off.State);
        }
    }
}
