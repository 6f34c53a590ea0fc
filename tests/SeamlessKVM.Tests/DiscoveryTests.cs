using System.Net;
using System.Net.Sockets;
using App.Kvm;
using ClusterHost;
using SeamlessKVM.Common;
using Xunit;

namespace SeamlessKVM.Tests;

public class DiscoveryTests
{
    private static IAppController Peer(string clientId, string clusterName)
    {
        var local = new LocalClient(clientId, null, null, clientId);
        var cluster = new Cluster(local) { ClusterName = clusterName };
        return Fake.Create<IAppController>(a =>
        {
            a["GetLocalClient"] = _ => local;
            a["GetCluster"] = _ => cluster;
            a["IsRunning"] = _ => true;
        });
    }

    private static int FreeUdpPort()
    {
        using var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        return ((IPEndPoint)probe.Client.LocalEndPoint).Port;
    }

    private static List<DiscoveryReport.Item> Scan(string[] clientIds, uint protocolMajor, TimeSpan wait)
    {
        int portA = FreeUdpPort(), portB = FreeUdpPort();
        var epA = new IPEndPoint(IPAddress.Loopback, portA);
        var epB = new IPEndPoint(IPAddress.Loopback, portB);
        var peerB = new DiscoveryListener(Peer("client-B", "Desk"), epB, epA, new ReportCollector());
        var collector = new ReportCollector();
        var peerA = new DiscoveryListener(Peer("client-A", ""), epA, epB, collector);
        peerB.Start();
        peerA.Start();
        try
        {
            var found = new TaskCompletionSource();
            var tag = collector.CreateReport();
            collector.DicScanResultHandler[tag] = _ => found.TrySetResult();
            var ping = DiscoveryCommandFactory.GetBaseDiscoveryCommand(tag, protocolMajor, 0, clientIds.Length > 0, string.Empty, clientIds);
            peerA.Send(DiscoveryMessageCodec.Encode(ping));
            found.Task.Wait(wait);
            return collector.GetReport(tag).Items;
        }
        finally
        {
            peerA.Stop();
            peerB.Stop();
        }
    }

    [Fact]
    public void PeersFindEachOtherOnLoopback()
    {
        var major = new LocalClient("x", null, null, "x").ProtocolMajorVersion;

        var item = Assert.Single(Scan(Array.Empty<string>(), major, TimeSpan.FromSeconds(5)));

        Assert.Equal("client-B", item.ClientId);
        Assert.Equal("Desk", item.ClusterName);
        Assert.Equal(IPAddress.Loopback, item.IpAddress);
        Assert.True(item.IsOnline);
    }

    [Theory]
    [InlineData("client-C", 0u)]   // the ping asks for another client
    [InlineData("", 99u)]          // another protocol major version
    public void PeerIgnoresPingsThatDoNotMatchIt(string wantedClient, uint majorOffset)
    {
        var major = new LocalClient("x", null, null, "x").ProtocolMajorVersion + majorOffset;
        var ids = wantedClient.Length > 0 ? new[] { wantedClient } : Array.Empty<string>();

        Assert.Empty(Scan(ids, major, TimeSpan.FromSeconds(1)));
    }
}
