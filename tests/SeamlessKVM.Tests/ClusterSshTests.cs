using System.Net;
using System.Net.Sockets;
using App.Kvm;
using AuthHandlers;
using ClusterHost;
using SeamlessKVM.Net.Ssh;
using Microsoft.DevTunnels.Ssh.Algorithms;
using SeamlessKVM.Common;
using Xunit;
using static SeamlessKVM.Common.SKvmException;

// The hosts share the machine's keys, which ClusterSshTests makes afresh, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SeamlessKVM.Tests;

/// <summary>
/// Two cluster hosts on this machine, each with its own trust files, talking over SSH on 127.0.0.1.
/// Both use the machine's keys, made afresh for each test.
/// </summary>
public class ClusterSshTests : IDisposable
{
    private sealed class Host
    {
        public readonly string ClientId;
        public readonly string UserFolder = Directory.CreateTempSubdirectory("kvm-user").FullName;
        public readonly string SystemFolder = Directory.CreateTempSubdirectory("kvm-system").FullName;
        public readonly IAppController Core;
        public readonly SshKeyAuthHandler Security;
        public readonly RemoteConnectionManager Connections;

        public Host(string clientId, int port, int writePort)
        {
            ClientId = clientId;
            var settings = Fake.Create<ISKvmSettings>(a =>
            {
                a["AuthenticationUserFolder"] = _ => UserFolder;
                a["AuthenticationSystemFolder"] = _ => SystemFolder;
                a["LocalClientId"] = _ => clientId;
            });
            var local = new LocalClient(clientId, null, settings, clientId) { PreferredEp = new IPEndPoint(IPAddress.Loopback, port) };
            var cluster = new Cluster(local);
            SshKeyAuthHandler security = null;
            Core = Fake.Create<IAppController>(a =>
            {
                a["NetworkPort"] = _ => port;
                a["NetworkWritePort"] = _ => writePort;
                a["GetLocalClient"] = _ => local;
                a["GetCluster"] = _ => cluster;
                a["GetSessionState"] = _ => security;
            });
            Security = security = new SshKeyAuthHandler(Core, Fake.Create<ISKvmSystemManager>(), settings);
            Connections = new RemoteConnectionManager(Core, new RemoteConnectionManager.SshStreamConnector(), new ClusterJoinHandler());
        }

        /// <summary>
        /// The other host's key becomes authorized here, and this host's key known there at one
        /// port: the known hosts keep one endpoint per key.
        /// </summary>
        public void Trust(Host other, int port)
        {
            var host = KeyExporter.GetPublicKey(KeyDefaults.MachineLevelKeyParameters[0]);
            var identity = KeyExporter.GetPublicKey(KeyDefaults.MachineLevelKeyParameters[1]);
            File.AppendAllText(Path.Combine(SystemFolder, "authorized_keys"), $"ssh-rsa {identity} {{{other.ClientId}}}\n");
            File.AppendAllText(Path.Combine(other.UserFolder, "known_hosts"), $"[127.0.0.1]:{port} ssh-rsa {host} {{{ClientId}}}\n");
        }
    }

    private readonly int _port = FreeTcpPort(), _writePort = FreeTcpPort();
    private readonly Host _a, _b;

    public ClusterSshTests()
    {
        KeyExporter.DeleteKeys(KeyDefaults.MachineLevelKeyParameters);
        _a = new Host("client-A", _port, _writePort);
        _b = new Host("client-B", _port, _writePort);
    }

    public void Dispose()
    {
        _b.Connections.StopListen();
        foreach (var host in new[] { _a, _b })
        {
            Directory.Delete(host.UserFolder, true);
            Directory.Delete(host.SystemFolder, true);
        }
    }

    private static int FreeTcpPort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>A signs in at B's listener and opens a link, as it does for each of its two links to B.</summary>
    private Stream LinkFromAToB()
    {
        _a.Security.RefreshSecurityState();
        _b.Security.RefreshSecurityState();
        Assert.True(_b.Connections.StartListen(_port));
        var client = new SshNetClient(new IPEndPoint(IPAddress.Loopback, _writePort), _a.Security);
        Assert.True(client.Connect(TimeSpan.FromSeconds(30), true));
        return new SshNetStream(client);
    }

    [Fact]
    public void TrustedHostsOpenALinkOverSsh()
    {
        _b.Trust(_a, _writePort);

        using var link = LinkFromAToB();

        Assert.Null(Record.Exception(() => MessageFramer.WriteCommand(link, HelloCommands.BuildHello(_a.Core, "", 0))));
    }

    [Theory]
    [InlineData(false, true)]   // B does not know A's key
    [InlineData(true, false)]   // A does not know B's host key
    public void UntrustedKeyIsRefused(bool keyAuthorized, bool hostKnown)
    {
        _b.Trust(_a, _writePort);
        if (!keyAuthorized) File.Delete(Path.Combine(_b.SystemFolder, "authorized_keys"));
        if (!hostKnown) File.Delete(Path.Combine(_a.UserFolder, "known_hosts"));

        Assert.Throws<ConnectAuthFailedException>(() => LinkFromAToB());
    }
}
