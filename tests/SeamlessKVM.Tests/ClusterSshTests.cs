using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using App.Kvm;
using AuthHandlers;
using ClusterHost;
using SeamlessKVM.Net.Ssh;
using Microsoft.DevTunnels.Ssh.Algorithms;
using SeamlessKVM.Common;
using SeamlessKVM.Common.Proto;
using SeamlessKVM.FileTransfer;
using SeamlessKVM.Net;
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
        public readonly Cluster Cluster;
        /// <summary>The requests that reach this host over its cluster links, heartbeats left out.</summary>
        public readonly BlockingCollection<BaseClusterCommand> Received = new();
        public bool Running;

        public Host(string clientId, int port, int writePort)
        {
            ClientId = clientId;
            var settings = Fake.Create<ISKvmSettings>(a =>
            {
                a["AuthenticationUserFolder"] = _ => UserFolder;
                a["AuthenticationSystemFolder"] = _ => SystemFolder;
                a["LocalClientId"] = _ => clientId;
            });
            var local = new LocalClient(clientId, Fake.Create<ISKvmSystemManager>(), settings, clientId) { PreferredEp = new IPEndPoint(IPAddress.Loopback, port) };
            var cluster = Cluster = new Cluster(local);
            SshKeyAuthHandler security = null;
            Core = Fake.Create<IAppController>(a =>
            {
                a["NetworkPort"] = _ => port;
                a["NetworkWritePort"] = _ => writePort;
                a["GetLocalClient"] = _ => local;
                a["GetCluster"] = _ => cluster;
                a["GetSessionState"] = _ => security;
                a["IsRunning"] = _ => Running;
                a["GetClusterStateSnapshot"] = _ => cluster.GetClusterAll();
                a["HasClient"] = args => Connections.Exist((string)args[0]);
                // As the cluster controller does: the link's requests go to the host, and the
                // connection manager lists and starts the link.
                a["RegisterConnection"] = args =>
                {
                    var link = (RemoteConnection)args[1];
                    link.OnRequestReceived += (cmd, _, _) =>
                    {
                        if (cmd.Type != BaseClusterCommand.Types.Type.Alive) Received.Add(cmd);
                        return null;
                    };
                    Connections.SetConnection((string)args[0], link);
                    return null;
                };
            });
            Security = security = new SshKeyAuthHandler(Core, Fake.Create<ISKvmSystemManager>(), settings);
            Connections = new RemoteConnectionManager(Core, new RemoteConnectionManager.SshStreamConnector(), new ClusterJoinHandler());
        }

        /// <summary>
        /// The other host's key becomes authorized here, and this host's key known there at both
        /// ports, one for each link.
        /// </summary>
        public void Trust(Host other, params int[] ports)
        {
            var host = KeyExporter.GetPublicKey(KeyDefaults.MachineLevelKeyParameters[0]);
            var identity = KeyExporter.GetPublicKey(KeyDefaults.MachineLevelKeyParameters[1]);
            File.AppendAllText(Path.Combine(SystemFolder, "authorized_keys"), $"ssh-rsa {identity} {{{other.ClientId}}}\n");
            foreach (var port in ports)
                File.AppendAllText(Path.Combine(other.UserFolder, "known_hosts"), $"[127.0.0.1]:{port} ssh-rsa {host} {{{ClientId}}}\n");
        }
    }

    private readonly int _port = FreeTcpPort(), _writePort = FreeTcpPort(), _contentPort = FreeTcpPort();
    private SshDownloadServer _server;
    private SshDownloadManager _manager;
    private readonly Host _a, _b;

    public ClusterSshTests()
    {
        KeyExporter.DeleteKeys(KeyDefaults.MachineLevelKeyParameters);
        _a = new Host("client-A", _port, _writePort);
        _b = new Host("client-B", _port, _writePort);
    }

    public void Dispose()
    {
        _a.Connections.RemoveAll();
        _b.Connections.RemoveAll();
        _b.Connections.StopListen();
        _server?.Stop();
        _manager?.Stop();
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

    /// <summary>A joins B's running cluster over its two links to B, as a user's connect does.</summary>
    private void JoinAToB()
    {
        _b.Trust(_a, _writePort, _port);
        _b.Cluster.InitCluster(Guid.NewGuid().ToString(), "cluster", SetupType.SingleDisplay, new IPEndPoint(IPAddress.Loopback, _port));
        _b.Running = true;
        _a.Security.RefreshSecurityState();
        _b.Security.RefreshSecurityState();
        Assert.True(_b.Connections.StartListen(_port));

        Assert.Null(_a.Connections.NewConnect(new IPEndPoint(IPAddress.Loopback, _port), SetupType.SingleDisplay, "", CancellationToken.None, IsKnowhost: true));
    }

    private static BaseClusterCommand Next(Host host)
    {
        Assert.True(host.Received.TryTake(out var cmd, TimeSpan.FromSeconds(60)));
        return cmd;
    }

    [Fact]
    public void TrustedHostJoinsARunningClusterAndTheyExchangeCommands()
    {
        JoinAToB();

        Assert.True(_b.Cluster.IsClientExist(_a.ClientId));
        Assert.True(_a.Connections.Exist(_b.ClientId) && _b.Connections.Exist(_a.ClientId));
        _a.Connections.Send(_b.ClientId, CommandFactory.CreateKeyboard(_b.Cluster.ClusterId, CommandKeyboard.Types.SubType.Keydown, VirtualKey.AnsiA));
        Assert.Equal(VirtualKey.AnsiA, Next(_b).Keyboard.VkCode);
        _b.Connections.Send(_a.ClientId, CommandFactory.CreateLeave(_b.Cluster.ClusterId, _b.ClientId));
        Assert.Equal(_b.ClientId, Next(_a).Leave.LeaveClientId);
    }

    /// <summary>
    /// B offers a file on its download server; A, a member of B's cluster, asks its download
    /// manager for it, which fetches it over SFTP, signed in with the machine's key.
    /// </summary>
    [Fact]
    public void ClusterMemberFetchesAnOfferedFileOverSftp()
    {
        JoinAToB();
        var offered = Path.Combine(_b.UserFolder, "offered.txt");
        File.WriteAllText(offered, "shared over sftp");
        _server = new SshDownloadServer
        {
            Callback = new SshDownloadServer.SkvmCallback
            {
                Authenticate = e => _b.Security.IsKeyAuthorizedForClient(e.Username, e.PublicKey.KeyAlgorithmName, e.PublicKey.GetPublicKeyBytes().ToBase64()),
            },
        };
        _server.Start(_contentPort);
        _server.SetWhiteListPaths(new List<FileItem> { FileItem.GetByPath(offered) });
        _manager = new SshDownloadManager();
        _manager.Callback.IsValidClient = _a.Connections.Exist;
        _manager.Callback.GetClientIp = _a.Connections.getRemotehostip;
        _manager.Start(_contentPort);

        Assert.NotEqual(0u, _manager.Request(_b.ClientId, new List<string> { offered }, _a.UserFolder));

        var fetched = Path.Combine(_a.UserFolder, "offered.txt");
        var deadline = DateTime.UtcNow.AddSeconds(60);
        string text = null;
        while (text != "shared over sftp" && DateTime.UtcNow < deadline)
        {
            Thread.Sleep(100);
            try { text = File.ReadAllText(fetched); } catch (IOException) { }
        }
        Assert.Equal("shared over sftp", text);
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
