using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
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

// The hosts share the run's keys, made on first use, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SeamlessKVM.Tests;

static class TestKeys
{
    /// <summary>Each run keeps its keys as files in a folder of its own, and the machine's keys stay as they are.</summary>
    [ModuleInitializer]
    internal static void UseOwnFolder()
    {
        KeyDescriptor.FileFolder = Directory.CreateTempSubdirectory("kvm-keys").FullName;
        AppDomain.CurrentDomain.ProcessExit += (_, _) => Directory.Delete(KeyDescriptor.FileFolder, true);
    }
}

/// <summary>
/// Two cluster hosts on this machine, each with its own trust files, talking over SSH on 127.0.0.1.
/// Both use the run's keys.
/// </summary>
public class ClusterSshTests : IDisposable
{
    private sealed class Host
    {
        public readonly string ClientId;
        public readonly string UserFolder = Directory.CreateTempSubdirectory("kvm-user").FullName;
        public readonly string SystemFolder = Directory.CreateTempSubdirectory("kvm-system").FullName;
        public readonly IAppController Core;
        public readonly SecurityManager Security;
        public readonly RemoteConnectionManager Connections;
        public readonly RemoteCommandHandler Commands;
        public readonly Cluster Cluster;
        /// <summary>The requests that reach this host over its cluster links, heartbeats left out.</summary>
        public readonly BlockingCollection<BaseClusterCommand> Received = new();
        /// <summary>What the command handler hands the service's helper to inject.</summary>
        public readonly BlockingCollection<object[]> Injected = new();
        /// <summary>The PIN actions that the engine pushes to its UI.</summary>
        public readonly BlockingCollection<SKvmSecurityForUi> PinActions = new();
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
            SecurityManager security = null;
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
                a["SendClusterCommand"] = args =>
                {
                    Connections.Send((string)args[0], (BaseClusterCommand)args[1]);
                    return null;
                };
                a["ExchangeClusterCommand"] = args => Connections.SendAndWaitResponse((string)args[0], (BaseClusterCommand)args[1]);
                a["ApplySecurity"] = args =>
                {
                    var state = (SKvmSecurityForUi)args[0];
                    if (state.Action is SKvmSecurityForUi.SecurityAction.ShowPinCode or SKvmSecurityForUi.SecurityAction.HidePinCode
                        or SKvmSecurityForUi.SecurityAction.ForbidPinCode) PinActions.Add(state);
                    return null;
                };
                // As the cluster controller does: a linked client trades keys, the link's key
                // requests are answered by the command handler, keystrokes pass through it and all
                // go to the host, and the connection manager lists and starts the link.
                a["UpdateClientStatus"] = args =>
                {
                    security.SetRemoteState((string)args[0], (bool)args[2]);
                    security.SetUserLock((string)args[0], (bool)args[1]);
                    security.ApplySetup(cluster.Setup);
                    return null;
                };
                a["RegisterConnection"] = args =>
                {
                    var link = (RemoteConnection)args[1];
                    link.OnRequestReceived += (cmd, localEp, remoteEp) =>
                    {
                        if (cmd.Type is BaseClusterCommand.Types.Type.SshCopyId or BaseClusterCommand.Types.Type.SshKeyScan)
                            return Commands.HandleCommand(cmd, localEp, remoteEp);
                        if (cmd.Type == BaseClusterCommand.Types.Type.Keyboard) Commands.HandleCommand(cmd, localEp, remoteEp);
                        if (cmd.Type != BaseClusterCommand.Types.Type.Alive) Received.Add(cmd);
                        return null;
                    };
                    Connections.SetConnection((string)args[0], link);
                    return null;
                };
            });
            Security = security = new SecurityManager(Core, Fake.Create<ISKvmSystemManager>(), settings);
            Connections = new RemoteConnectionManager(Core, new RemoteConnectionManager.SshStreamConnector(), new ClusterJoinHandler());
            var service = Fake.Create<SeamlessKVM.Service.IShareMouseServiceConnection>(a => a["Send"] = args => { Injected.Add(args); return null; });
            Commands = new RemoteCommandHandler(Core, cluster, Connections, null, null, null, security, service, Fake.Create<ISKvmSystemManager>());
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

    /// <summary>B runs a cluster of the setup and listens.</summary>
    private void StartB(SetupType setup)
    {
        _b.Cluster.InitCluster(Guid.NewGuid().ToString(), "cluster", setup, new IPEndPoint(IPAddress.Loopback, _port));
        _b.Running = true;
        _a.Security.RefreshSecurityState();
        _b.Security.RefreshSecurityState();
        Assert.True(_b.Connections.StartListen(_port));
    }

    /// <summary>A joins B's running cluster over its two links to B, as a user's connect does.</summary>
    private Exception ConnectAToB(SetupType setup, bool knownHostOnly) =>
        _a.Connections.NewConnect(new IPEndPoint(IPAddress.Loopback, _port), setup, "", CancellationToken.None, IsKnowhost: knownHostOnly);

    private void JoinAToB()
    {
        _b.Trust(_a, _writePort, _port);
        StartB(SetupType.SingleDisplay);
        Assert.Null(ConnectAToB(SetupType.SingleDisplay, true));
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
        // B, the active host, hands the key to its service connection as the Windows key A.
        Assert.True(_b.Injected.TryTake(out var injected));
        Assert.Equal(65, Convert.ToInt32(injected[1]));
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
        _manager.Callback.SkvmSftpClientCallback.IsKnownHost = (host, keyType, key) => _a.Security.SendDataPacket(host, _port, keyType, key);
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

    private static SKvmSecurityForUi NextPinAction(Host host, SKvmSecurityForUi.SecurityAction action)
    {
        Assert.True(host.PinActions.TryTake(out var state, TimeSpan.FromSeconds(60)));
        Assert.Equal(action, state.Action);
        return state;
    }

    /// <summary>A, not trusted by B yet, signs in by password with no PIN; B makes one and shows it.</summary>
    private string PinThatBShows()
    {
        _a.Security.ApplyKeyCredentials(SecurityControllerBase.USERNAME_MD, string.Empty);
        Assert.IsType<ConnectAuthFailedException>(ConnectAToB(SetupType.MultipleDisplays, false));
        var pin = NextPinAction(_b, SKvmSecurityForUi.SecurityAction.ShowPinCode).PinCode;
        Assert.Matches("^[0-9]{6}$", pin);
        return pin;
    }

    /// <summary>
    /// Two fresh hosts: B shows a PIN, A signs in with it as the enter-PIN page hands it on, B hides
    /// it and the join trades their keys and host keys; then A joins again with keys alone.
    /// </summary>
    [Fact]
    public void FreshHostsPairByThePinShownThenJoinWithoutIt()
    {
        StartB(SetupType.MultipleDisplays);
        _a.Security.ApplyKeyCredentials(SecurityControllerBase.USERNAME_MD, PinThatBShows());

        Assert.Null(ConnectAToB(SetupType.MultipleDisplays, false));
        NextPinAction(_b, SKvmSecurityForUi.SecurityAction.HidePinCode);
        Assert.Contains($"[127.0.0.1]:{_port} ssh-rsa", File.ReadAllText(Path.Combine(_b.UserFolder, "known_hosts")));
        Assert.Contains($"{{{_b.ClientId}}}", File.ReadAllText(Path.Combine(_a.SystemFolder, "authorized_keys")));

        _a.Connections.RemoveAll();
        _b.Connections.RemoveAll();
        Assert.Null(ConnectAToB(SetupType.MultipleDisplays, true));
        Assert.True(_b.Connections.Exist(_a.ClientId));
    }

    /// <summary>The PinCodeAttempt-th wrong PIN forbids logins for a while, the right PIN too.</summary>
    [Fact]
    public void WrongPinsUpToTheLimitForbidLogins()
    {
        StartB(SetupType.MultipleDisplays);
        var pin = PinThatBShows();
        _a.Security.ApplyKeyCredentials(SecurityControllerBase.USERNAME_MD, ((int.Parse(pin) + 1) % 1000000).ToString("D6"));

        for (int attempt = 1; attempt < SecurityManager.PinCodeAttempt; attempt++)
            Assert.IsType<ConnectAuthFailedException>(ConnectAToB(SetupType.MultipleDisplays, false));
        Assert.Empty(_b.PinActions);
        Assert.IsType<ConnectAuthFailedException>(ConnectAToB(SetupType.MultipleDisplays, false));
        var forbid = NextPinAction(_b, SKvmSecurityForUi.SecurityAction.ForbidPinCode);
        Assert.InRange(forbid.AllowTime, DateTime.Now, DateTime.Now + SecurityManager.PinCodeForbidTime);

        _a.Security.ApplyKeyCredentials(SecurityControllerBase.USERNAME_MD, pin);
        Assert.IsType<ConnectAuthFailedException>(ConnectAToB(SetupType.MultipleDisplays, false));
        Assert.False(_b.Cluster.IsClientExist(_a.ClientId));
        Assert.Empty(_b.PinActions);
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
