using DalroVan.StateMachine;
using DalroVan.StateMachine.SOLTARIX;
using DalroVan.StateMachine.SOLTARIX.States;
using DdmCommon;
using Xunit;

namespace DorreTia.Tests
{
    public class RunningStateTests
    {
        /// <summary>
        /// A context with no supported monitor and a short wait for the service's ready signal.
        /// </summary>
        private class ShortWaitContext : Context
        {
            public readonly List<string> Calls = new();

            public override bool IsSystemServiceMode => false;
            public override bool IsLimitedSw => false;
            public override int ConnectedSupportedMonitorCount => 0;
            public override int CloseAppInterval { get; set; } = 600000;
            public override int SettingsOffCloseAppInterval { get; set; } = 600000;
            public override int WaitForDDPMisReadyInterval { get; set; } = 50;
            public override bool IsSOLTARIXMonitorInfoGot => true;

            public override bool TryConnectSOLTARIX(string namedPipeName) => true;
            public override void DisconnectSOLTARIX() => Calls.Add("disconnect");
            public override void FetchNativeMonitorInfo() => Calls.Add("fetch native");
            public override bool TryFetchSOLTARIXMonitorInfo() => true;
            public override void CloseApp() { }
            public override bool IsSettingsNetworkKVMOn() => true;
            public override void StartNetworkKVM() { }
            public override void NotifyConnectionChanged(bool isConnected) => Calls.Add("connected " + isConnected);
            public override void NotifyDDMLaunchReady() { }
            public override void NotifyMonitorInfoChanged() { }
            public override void HideApp() { }
            public override void ShowApp() { }
        }

        [Fact]
        public void Leaving_running_before_the_ready_wait_ends_keeps_the_next_state()
        {
            var context = new ShortWaitContext();
            context.Handle(new Ready());
            context.Handle(new ConnectSOLTARIX { NamedPipeName = "host" });
            Assert.IsType<Running>(context.State);

            context.Handle(new DisconnectSOLTARIX());
            var calls = context.Calls.ToList();
            Thread.Sleep(500);

            Assert.IsType<NoSOLTARIX>(context.State);
            Assert.Equal(calls, context.Calls);
        }
    }
}
