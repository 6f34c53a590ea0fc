/*
 * Serves files over SFTP from an SSH server, gated by a state object, a lock flag and a path
 * whitelist. The public Start, Stop, Lock and Unlock calls take _stateLock and forward to the
 * current BaseState, which is built with this object as its context. StartServer and StopServer
 * run under _serverLock and build or tear down the SshServer, its trace log and its host key,
 * while ObserveClients runs the accept loop in the background. While ServerLocked is set,
 * authentication and channel requests are ignored. Each accepted "sftp" subsystem channel gets an
 * SftpSession wired to the channel in both directions and counted in _sftpSubCount.
 */
using ShareMouseUtility;
using SeamlessKVM.Common.Proto;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using SeamlessKVM.FileTransfer.DownloadServerState;
using System.Net.NetworkInformation;
using System.Linq.Expressions;
using Microsoft.DevTunnels.Ssh;
using Microsoft.DevTunnels.Ssh.Events;
using Microsoft.DevTunnels.Ssh.Messages;
using Microsoft.DevTunnels.Ssh.Tcp;
using App.Kvm;
using ClusterHost;

namespace SeamlessKVM.FileTransfer
{
    /// <summary>
    /// SshServer SKVM download server part
    /// </summary>
    public class SshDownloadServer : IDownloadServer, DownloadServerState.IContext
    {
        /// <summary>
        /// Set in StartServer before the accept task starts, then read by ObserveClients for
        /// listening and for the port-occupied report.
        /// </summary>
        private int _port;
        /// <summary>
        /// Guards StartServer and StopServer only; state transitions use the separate _stateLock.
        /// </summary>
        private readonly object _serverLock;
        private SshServer? _server;
        private Task? _observeServerTask;
        private TraceSource? _traceSource;
        /// <summary>
        /// Number of open SFTP sessions, changed only with Interlocked and exposed through
        /// ConnectionCount.
        /// </summary>
        private int _sftpSubCount;

        /// <summary>
        /// The defaults accept every address and every authentication, and ignore port-occupied
        /// reports, until replaced.
        /// </summary>
        public class SkvmCallback
        {
            public Func<string, bool> IsValidAddress = (string _) => true;
            public Func<SshAuthenticatingEventArgs, bool> Authenticate = (SshAuthenticatingEventArgs _) => true;
            public Action<int> PortOccupiedNotification = (int _) => { };
        }

        /// <summary>
        /// Read without a null check during authentication and in ObserveClients, so it must be
        /// assigned before the server accepts clients.
        /// </summary>
        public SkvmCallback? Callback;

        private List<FileItem> _whiteListPaths;
        private readonly object _stateLock;

        public BaseState State { get; set; }
        public bool ServerStarted { get; private set; }
        /// <summary>
        /// Starts true, so a new server ignores authentication and channel requests until Unlock is
        /// called.
        /// </summary>
        public bool ServerLocked { get; set; }
        public int ConnectionCount
        {
            get => _sftpSubCount;
        }

        public SshDownloadServer()
        {
            _serverLock = new object();
            _whiteListPaths = new List<FileItem>();
            _stateLock = new object();

            State = new Init(this);
            ServerStarted = false;
            ServerLocked = true;

            _sftpSubCount = 0;
        }

        public void Start(int port)
        {
            lock (_stateLock)
            {
                // A request for a different port stops the current state first. For example,
                // running on 2222 then Start(2022) calls Stop and then Start(2022), while
                // Start(2222) only calls Start.
                if (State.Port != port)
                {
                    State.Stop();
                }
                State.Start(port);
            }
        }

        public void Stop()
        {
            lock (_stateLock)
            {
                State.Stop();
            }
        }

        public void Lock()
        {
            lock (_stateLock)
            {
                State.Lock();
            }
        }

        public void Unlock()
        {
            lock (_stateLock)
            {
                State.Unlock();
            }
        }

        public BaseClusterCommand GetResponse(ulong cId, string requestClientId, string filePath)
        {
            return null;
        }

        public void SetWhiteListPaths(List<FileItem> paths)
        {
            // A null list clears the whitelist, so nothing is allowed afterwards.
            if(paths == null)
            {
                _whiteListPaths.Clear();
            }
            else
            {
                // The paths of the latest offer replace those of the previous one.
                _whiteListPaths.Clear();
                _whiteListPaths.AddRange(paths);
            }
        }

        public bool IsInWhiteListPaths(string path, out int reason)
        {
            // Left at 0 on success; set to 2 for a null, missing or unresolvable path and to 3
            // when the path exists but no entry covers it.
            reason = 0;
            if (path == null)
            {
                SKvmLogger.Debug($"IsInWhiteListPaths path=null");
                reason = 2;
                return false;
            }
            // Existence is checked before normalising, so a relative path is tested against the
            // current directory.
            if(false == (File.Exists(path) || Directory.Exists(path)))
            {
                SKvmLogger.Debug($"{SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.FilePath, path) })} not found");
                reason = 2;
                return false;
            }
            try
            {
                // Resolves "." and ".." segments, so a path such as "share/../secret" is compared
                // as its real location. Entries are compared as stored, so they must be full paths
                // in the same form.
                path = Path.GetFullPath(path);
            }
            catch(Exception e)
            {
                SKvmLogger.Error(e, $"IsInWhiteListPaths Path.GetFullPath failed. path={SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.FilePath, path) })}");
                reason = 2;
                return false;
            }
            if (path == null)
            {
                SKvmLogger.Debug($"IsInWhiteListPaths path = Path.GetFullPath(path) = null");
                reason = 2;
                return false;
            }
            foreach (var w in _whiteListPaths)
            {
                if (w == null || w.Path == null)
                {
                    SKvmLogger.Debug($"IsInWhiteListPaths w=null or w.Path=null");
                    continue;
                }
                // An exact match allows both files and directories; the default comparison is
                // case-sensitive.
                if(0 == string.Compare(path, w.Path))
                {
                    return true;
                }
                if(w.isDirectory)
                {
                    // A path shorter than the entry can't lie inside it.
                    if(path.Length < w.Path.Length)
                    {
                        continue;
                    }
                    // The trailing separator makes a prefix match stop at a directory boundary.
                    // Whitelisting C:\Data allows C:\Data\a.txt but not C:\DataX\a.txt, because
                    // "C:\Data\" isn't a prefix of the latter.
                    string dir_path = w.Path;
                    if (!Path.EndsInDirectorySeparator(dir_path))
                    {
                        dir_path = dir_path + Path.DirectorySeparatorChar;
                    }
                    // Compares only the first dir_path.Length characters. A path as long as the
                    // entry but without the separator, such as C:\Datb, fails here.
                    if(0 == string.Compare(path, 0, dir_path, 0, dir_path.Length))
                    {
                        return true;
                    }
                }
            }
            SKvmLogger.Debug($"{SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.FilePath, path) })} is not in whitelist");
            reason = 3;
            return false;
        }

        public void StartServer(int port)
        {
            lock (_serverLock)
            {
                if (ServerStarted)
                {
                    SKvmLogger.Warning("SftpSubsystem SshServer is started");
                    return;
                }
                // Any earlier whitelist is dropped, so SetWhiteListPaths has to be called after
                // the server starts.
                _whiteListPaths.Clear();
                ServerStarted = true;
                _port = port;

                _traceSource = new TraceSource("sftp_svr");

                // Library tracing goes to a separate sftp_server.log in the application log
                // folder, with timestamps.
                var listener = new TextWriterTraceListener(Path.Combine(SKvmLogger.LogFolder, "sftp_server.log"));
                listener.TraceOutputOptions = TraceOptions.DateTime;

                _traceSource.Listeners.Add(listener);
                _traceSource.Switch.Level = SourceLevels.All;

                _server = new SshServer(SshSessionConfiguration.Default, _traceSource);

                // The generated 4096-bit key is replaced by the imported parameters, so the host
                // key comes from KeyExporter rather than being generated here.
                var keyPair = new Microsoft.DevTunnels.Ssh.Algorithms.Rsa.KeyPair(4096);
                keyPair.ImportParameters(GetRsaKey());

                _server.Credentials = new Microsoft.DevTunnels.Ssh.Algorithms.IKeyPair[] { keyPair };
                _server.SessionAuthenticating += OnServerSessionAuthenticating;
                _server.ChannelRequest += OnServerChannelRequest;
                _server.ExceptionRaised += OnServerExceptionRaised;

                // The accept loop runs on the thread pool and is not awaited, so StartServer
                // returns before listening begins.
                _observeServerTask = Task.Run(ObserveClients);
            }
            
        }

        public void StopServer()
        {
            lock (_serverLock)
            {
                if (!ServerStarted)
                {
                    SKvmLogger.Warning("SftpSubsystem SshServer is stopped");
                    return;
                }
                SKvmLogger.Debug("Stop SshDownloadServer");
                try
                {
                    // Handlers are detached before disposal so events raised during shutdown don't
                    // reach this object.
                    _server.SessionAuthenticating -= OnServerSessionAuthenticating;
                    _server.ChannelRequest -= OnServerChannelRequest;
                    _server.ExceptionRaised -= OnServerExceptionRaised;
                    _server.Dispose();
                    _traceSource.Flush();
                    _traceSource.Close();
                }
                catch (Exception e)
                {
                    // A failure is only logged; the flags below are still reset so a later
                    // StartServer can proceed.
                    SKvmLogger.Error(e, "Exception in SshDownloadServer.Stop " + e.Message);
                }

                _whiteListPaths.Clear();

                ServerStarted = false;
            }
        }

        /// <summary>
        /// The key descriptor includes KeyDefaults.HostGuid as well as the RSA type and length
        /// defaults.
        /// </summary>
        private RSAParameters GetRsaKey()
        {
            return KeyExporter.GetKeyParameters(new KeyDescriptor(KeyDefaults.RSA_KEY_TYPE, KeyDefaults.RSA_KEY_LENGTH, KeyDefaults.HostGuid));
        }

        private void OnServerSessionAuthenticating(object? sender, SshAuthenticatingEventArgs e)
        {
            SKvmLogger.Debug($"Client {e.PublicKey?.KeyAlgorithmName ?? "password"} AuthenticationType: {e.AuthenticationType}");

            bool allow = false;
            // Returning without setting AuthenticationTask leaves the request unauthenticated, so
            // the client is refused.
            if (ServerLocked)
            {
                SKvmLogger.Debug("Server locked. Not accept new authenticating");
                return;
            }

            allow = Callback.Authenticate(e);
            if (allow)
            {
                // This non-null principal is what later makes args.IsAuthorized true for subsystem
                // requests on this session.
                e.AuthenticationTask = Task.FromResult(new ClaimsPrincipal());
            }
        }

        private void OnServerChannelRequest(object? sender, SshRequestEventArgs<ChannelRequestMessage> args)
        {
            var channel = sender as SshChannel;
            // Only requests raised by a channel are handled; others are left untouched.
            if (channel == null) return;

            if (ServerLocked)
            {
                SKvmLogger.Debug("Server locked. Not accept new channel request");
                return;
            }

            if (args.RequestType == "subsystem")
            {
                var request = args.Request.ConvertTo<CommandRequestMessage>();

                string command = request.Command;

                // Authorisation follows whether the session passed OnServerSessionAuthenticating.
                args.IsAuthorized = args.Principal != null;

                // Subsystem names other than "sftp" get their authorisation set but no session.
                if(command == "sftp")
                {
                    // The folder under the system temp path is handed to the session. If it can't
                    // be created, the error is logged and the session is still created.
                    string folder = Path.Combine(Path.GetTempPath(), "SeamlessKVM");
                    try
                    {
                        FileHelper.CreateIfNotExists(folder);
                    }
                    catch(Exception e)
                    {
                        SKvmLogger.Error(e, $"Failed to open SeamlessKVM temp folder path={SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.FilePath, folder) })}");
                    }
                    var sftpsub = new SftpSession(channel.ChannelId, folder, this);
                    Interlocked.Increment(ref _sftpSubCount);
                    SKvmLogger.Debug($"OnServerChannelRequest _sftpSubCount={_sftpSubCount}");

                    EventHandler<Microsoft.DevTunnels.Ssh.Buffer> onDataReceived = (_, ds) =>
                    {
                      // Widening the receive window by each chunk's size lets the client keep
                      // sending; without it the channel would stall once the initial window is
                      // used up.
                      channel.AdjustWindow((uint)ds.Count);
                      sftpsub.ProcessPacket(ds.ToArray());
                    };
                    EventHandler<byte[]> onOutput = (_, b) =>
                    {
                      // Each output block is sent as channel data; the send is started without
                      // awaiting it.
                      channel.SendAsync(Microsoft.DevTunnels.Ssh.Buffer.From(b), CancellationToken.None);
                    };

                    channel.DataReceived += onDataReceived;
                    sftpsub.OnOutput += onOutput;
                    // Closing detaches both handlers, disposes the session and decrements the
                    // count, keeping ConnectionCount equal to the number of open sessions.
                    channel.Closed += (_, e) =>
                    {
                      channel.DataReceived -= onDataReceived;
                      sftpsub.OnOutput -= onOutput;
                      sftpsub.Dispose();
                      Interlocked.Decrement(ref _sftpSubCount);
                      SKvmLogger.Debug($"OnServerChannelRequest channel.Closed _sftpSubCount={_sftpSubCount}");
                    };
                }
            }
        }

        private void OnServerExceptionRaised(object? sender, Exception exception)
        {
            SKvmLogger.Debug(exception, "SshServer.ExceptionRaised");
        }

        private async Task ObserveClients()
        {
            try
            {
                // Runs until the server is disposed or listening fails.
                await _server.AcceptSessionsAsync(_port);
            }
            catch (SocketException ex)
            {
                SKvmLogger.Error(ex, "SshServer.AcceptSessionsAsync SocketException");
                // A socket error, such as the port already being in use, is reported to the
                // callback, then Stop goes through the state machine under _stateLock.
                Callback.PortOccupiedNotification(_port);
                Stop();
            }
            catch (Exception ex)
            {
                // Other failures are only logged, so ServerStarted stays true until StopServer
                // runs.
                SKvmLogger.Error(ex, $"SshServer.AcceptSessionsAsync others Exception");
            }
        }
    }
}
