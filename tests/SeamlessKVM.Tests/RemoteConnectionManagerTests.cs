using System.Net;
using App.Kvm;
using AuthHandlers;
using ClusterHost;
using SeamlessKVM.Common;
using SeamlessKVM.Net;
using Xunit;

namespace SeamlessKVM.Tests;

public class RemoteConnectionManagerTests
{
    /// <summary>A peer that sends nothing: a read waits until the stream is closed, then reads the end.</summary>
    private sealed class QuietStream : MemoryStream
    {
        private readonly ManualResetEventSlim _closed = new();
        public override int Read(Span<byte> buffer) { _closed.Wait(); return 0; }
        protected override void Dispose(bool disposing) { _closed.Set(); base.Dispose(disposing); }
    }

    [Fact]
    public void SendAll_still_sends_to_the_links_after_one_whose_send_fails()
    {
        var local = new LocalClient("client-A", Fake.Create<ISKvmSystemManager>(), Fake.Create<ISKvmSettings>(), "client-A");
        var core = Fake.Create<IAppController>(a => a["GetLocalClient"] = _ => local);
        var manager = new RemoteConnectionManager(core, new RemoteConnectionManager.SshStreamConnector(), new ClusterJoinHandler());
        var closed = new MemoryStream();
        closed.Dispose();
        var written = new MemoryStream();
        manager.SetConnection("client-B", new RemoteConnection(new IPEndPoint(IPAddress.Loopback, 1), new QuietStream(), closed, true));
        manager.SetConnection("client-C", new RemoteConnection(new IPEndPoint(IPAddress.Loopback, 2), new QuietStream(), written, true));

        Assert.False(manager.SendAll(CommandFactory.CreateAlive()));
        Assert.NotEmpty(written.ToArray());

        manager.RemoveAll();
    }

    [Fact]
    public void StopProcessing_returns_when_the_worker_is_waiting_for_a_task()
    {
        var manager = new RemoteConnectionManager(Fake.Create<IAppController>(), new RemoteConnectionManager.SshStreamConnector(), new ClusterJoinHandler());
        Thread.Sleep(100);

        manager.StopProcessing();
    }

    [Fact]
    public void SendAll_can_run_while_another_thread_registers_a_link()
    {
        var local = new LocalClient("client-A", Fake.Create<ISKvmSystemManager>(), Fake.Create<ISKvmSettings>(), "client-A");
        var core = Fake.Create<IAppController>(a => a["GetLocalClient"] = _ => local);
        var manager = new RemoteConnectionManager(core, new RemoteConnectionManager.SshStreamConnector(), new ClusterJoinHandler());
        manager.SetConnection("client-B", new RemoteConnection(new IPEndPoint(IPAddress.Loopback, 1), new QuietStream(), new MemoryStream(), true));

        var register = Task.Run(() =>
        {
            for (int i = 0; i < 2000; i++)
                manager.SetConnection("client-C", new RemoteConnection(new IPEndPoint(IPAddress.Loopback, 2), new QuietStream(), new MemoryStream(), true));
        });
        while (!register.IsCompleted) manager.SendAll(CommandFactory.CreateAlive());
        register.Wait();

        manager.RemoveAll();
    }
}
