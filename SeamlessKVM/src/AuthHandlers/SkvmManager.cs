/*
 * Runs one KVM session around a shared Cluster. Start validates the ports, builds the cluster for
 * the local client, wires the command and event handlers to it, starts listening and discovery,
 * and queues the input hooks on the UI thread. Stop undoes these steps. Local keyboard, mouse and
 * drag input becomes cluster commands sent to the active client through the remote connection
 * manager. Changing the active client broadcasts a SetActive command carrying the current term.
 * Most cluster reads and writes happen under SyncLocks.CLUSTER, and the UI gets status through
 * StatusUpdated, built from the cluster plus which remotes have a live connection.
 */
using SeamlessKVM;
using SeamlessKVM.Common;
using SeamlessKVM.Common.Proto;
using SeamlessKVM.DragDrop;
using SeamlessKVM.Net;
using SeamlessKVM.Utils;
using ShareMouseUtility;
using ShareMouseUtility.KVM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Threading;
using static SeamlessKVM.Common.Proto.CommandKeyboard.Types;
using static SeamlessKVM.Common.Proto.CommandSetActive.Types;
using App.Kvm;
using ClusterHost;

namespace AuthHandlers
{
    /// <summary>
    /// _cluster is null until the first Start and is replaced by a new instance on each Start, so
    /// members that use it without a null check rely on Start having run.
    /// </summary>
    internal class SkvmManager : IAppController
    {
        public event EventHandler<SKvmStatusForUi> StatusUpdated;
        public event EventHandler<SKvmSecurityForUi> SecurityUpdated;
        public event EventHandler Started;
        public event EventHandler Stopped;
        public event EventHandler<SKvmStatusForUi> Identify;
        public event EventHandler<string> Notified;
        public event EventHandler<NetworkItem> NetworkChanged;
        /// <summary>
        /// Set to true only at the end of a Start that succeeded, and set back to false in Stop;
        /// most entry points use it as a guard.
        /// </summary>
        public bool Running { get; private set; } = false;
        public bool IsCheckNetLatency { get => _isCheckNetLatency; }
        public IDisplayRecentClusterManager RecentClusterManager { get; private set; } = null;

        private readonly FakeDragIndicator _dragHandler;
        private readonly KeyMapper _keyMapper = new KeyMapper();
        private readonly LocalMouseHooker _localMouseHooker;
        private readonly RawMouseBoundary _systemMouseHandler;
        private readonly LocalKeyboardHooker _localKeyboardHooker;
        private readonly KeyboardInputHandler _localKeyboardHandler;
        /// <summary>
        /// Not readonly because InstallHotkey builds a new form when the previous one has been
        /// disposed by Close.
        /// </summary>
        private InputHookForm _systemMouseKeyboardHooker;
        private readonly ShareMouseUtility.KVM.RawMouseHooker _systemRawMouseHooker = new ShareMouseUtility.KVM.RawMouseHooker();
        private Cluster _cluster;
        private SeamlessKVM.Net.IRemoteConnectionManager _remoteConnectionManager;
        private RemoteCommandHandler _remoteRequestHandler;
        private DiscoveryManager _discoveryManager;
        private ClusterEventHandler _internalEventsHandler;
        /// <summary>
        /// Written by CreateLocalClient with the id of the first available network when the cluster
        /// is created.
        /// </summary>
        private string scanNetworkInterfaceId;
        /// <summary>
        /// LoadSettings sets this flag, but Start copies it to the logger, so LoadSettings must run
        /// before Start for it to apply to that run.
        /// </summary>
        private bool _isPrivacyLog = false;
        private bool _isCheckNetLatency = false;

        private readonly SKvmSystemManager _systemManager;
        private readonly ISKvmSettings _settings;
        private readonly SshKeyAuthHandler _securityManager;

        /// <summary>
        /// Copied from settings on each Start and checked by ValidatePorts; listening, discovery
        /// and PreferredEp all use _networkPort.
        /// </summary>
        private int _networkPort;
        private int _networkWritePort;
        private int _contentTransferPort;
        public int NetworkPort { get => _networkPort; }
        public int NetworkWritePort { get => _networkWritePort; }
        public int ContentTransferPort { get => _contentTransferPort; }

        /// <summary>
        /// Builds the input chain once. The drag indicator feeds the raw mouse boundary, which the
        /// local mouse hooker drives; the keyboard handler is driven by the keyboard hooker. The
        /// hook form wraps both hookers plus the raw mouse hooker. The log folder and prefix are
        /// set here, but the log worker only starts in Start.
        /// </summary>
        public SkvmManager(ISKvmSettings settings, SKvmSystemManager systemManager)
        {
            _settings = settings;
            _systemManager = systemManager;
            _securityManager = new SshKeyAuthHandler(this, _systemManager, _settings);

            _remoteConnectionManager = new RemoteConnectionManager(this, new RemoteConnectionManager.SshStreamConnector(), new ClusterJoinHandler());

            _dragHandler = new FakeDragIndicator(this, null, null);
            // Dragging starts disabled.
            _dragHandler.Enable = false;
            _systemMouseHandler = new RawMouseBoundary(this, _dragHandler, _systemManager);
            _localMouseHooker = new LocalMouseHooker(_systemMouseHandler);
            _localKeyboardHandler = new KeyboardInputHandler(this);
            _localKeyboardHooker = new LocalKeyboardHooker(_localKeyboardHandler, null);
            _systemMouseKeyboardHooker = new InputHookForm(_localKeyboardHooker, _localMouseHooker, _systemRawMouseHooker);

            SKvmLogger.SetLogFolder(settings.LogFolder);
            SKvmLogger.SetLogFilePrefix(settings.LogFilePrefix);
        }

        //
        // SKVM
        //
        public void Start()
        {
            // A second Start while running only logs and returns, so the cluster and handlers are
            // not rebuilt twice.
            if (Running)
            {
                SKvmLogger.Debug("SKVM already started");
                return;
            }

            // The privacy flag is applied before the log worker starts, so every line from this
            // run follows it.
            SKvmLogger.IsPrivacyLog = _isPrivacyLog;
            SKvmLogger.StartWorker();
            // Ports are read again on every Start, so changed settings take effect on the next
            // restart.
            _networkPort = _settings.NetworkPort;
            _networkWritePort = _settings.NetworkWritePort;
            _contentTransferPort = _settings.ContentTransferPort;

            // On invalid ports the logger worker started just above is shut down and Start
            // returns without throwing, leaving Running false.
            if (!ValidatePorts())
            {
                SKvmLogger.Shutdown();
                return;
            }

            // A fresh cluster for each Start. CreateLocalClient throws InvalidClusterException
            // when the local client id is blank, and that happens before the try block below.
            _cluster = new Cluster(CreateLocalClient(), null, true);
            // ResumeNetwork needs _cluster to exist. It clears the new cluster, names it, sets its
            // flags and loads the hotkeys.
            ResumeNetwork();
            // Both handlers take the new cluster, so they must be built after it and before the
            // subscriptions that point at them.
            _remoteRequestHandler = new RemoteCommandHandler(this, _cluster, _remoteConnectionManager, _dragHandler, null, null, _securityManager, null, _systemManager);
            _internalEventsHandler = new ClusterEventHandler(this, _cluster, _remoteConnectionManager, _remoteRequestHandler, _localKeyboardHandler, _systemMouseHandler, _systemManager, null);
            // Cluster events are attached to the new cluster instance. The four _systemManager
            // subscriptions below are removed again in StopUi, so a restart does not attach them
            // twice.
            _cluster.OnActiveClientChanged += _internalEventsHandler.OnActiveChanged;
            _cluster.OnRemoteClientRemoved += _internalEventsHandler.OnRemoteClientRemoved;
            _cluster.OnArrangementChanged += _internalEventsHandler.OnArrangementChanged;
            _systemManager.Disconnect += _internalEventsHandler.OnClusterRefreshRequested;
            _systemManager.DisplayChanged += _internalEventsHandler.OnDisplayChanged;
            _systemManager.UpdateAll += _internalEventsHandler.OnUpdateAllPositions;
            _systemManager.NetworkChanged += OnNetworkChanged;

            ReportCollector binSecurityValidator = new ReportCollector();
            _discoveryManager = new DiscoveryManager(this, binSecurityValidator);
            // Security lock changes found by discovery are passed on to the auth handler.
            _discoveryManager.OnSecurityLockChanged += _securityManager.OnSecurityLockChanged;

            // If listening fails, the false result becomes BindPortFailedException. Any exception
            // here is logged, rolled back with StopUi and a logger shutdown, then rethrown, so
            // Running stays false.
            try
            {
                _securityManager.RefreshSecurityState();
                StartUi();
                if (!_remoteConnectionManager.StartListen(_networkPort))
                    throw new SKvmException.BindPortFailedException();
                // Discovery starts only while security is not locked. StartListeningAndDiscovery
                // and RefreshUi can start it later.
                if (!_securityManager.IsSecurityLocked())
                    _discoveryManager.Start(_networkPort);
            }
            catch (Exception e)
            {
                SKvmLogger.Error(e, $"SKVM Start error");
                StopUi();
                SKvmLogger.Shutdown();
                throw;
            }
            // Pushes a fresh status to the UI before the session is marked running and Started is
            // raised.
            CloseWizard();
            Running = true;
            SKvmLogger.Info($"SKVM started with networkPort={_networkPort} networkWritePort={_networkWritePort} contentTransferPort={_contentTransferPort}");
            Started?.Invoke(this, null);
        }

        /// <summary>
        /// When the lookup throws, the key itself is returned, so callers get text to show rather
        /// than an exception.
        /// </summary>
        public string GetResourceText(string key)
        {
            try
            {
                return _systemManager.FindResourceString(key);
            }
            catch (Exception)
            {
                SKvmLogger.Error($"An error occurred while finding the resource string: {key}");
                return key;
            }
        }

        #region "Start/Stop tools"
        /// <summary>
        /// All three ports must differ and each must lie in 1024..49151. The checks run in order
        /// and only the first failure is logged. For example, 5000/5000/6000 fails the first check,
        /// and 80/5001/5002 fails the network port range.
        /// </summary>
        private bool ValidatePorts()
        {
            if (_networkPort == _networkWritePort || _networkPort == _contentTransferPort || _networkWritePort == _contentTransferPort)
            {
                SKvmLogger.Error($"Network Port {_networkPort}, Network Write Port {_networkWritePort}, and Content Transfer Port {_contentTransferPort} must be different");
                return false;
            }
            else if (_networkPort < 1024 || _networkPort > 49151)
            {
                SKvmLogger.Error($"Network port {_networkPort} must be 1024 to 49151");
                return false;
            }
            else if (_networkWritePort < 1024 || _networkWritePort > 49151)
            {
                SKvmLogger.Error($"Network write port {_networkWritePort} must be 1024 to 49151");
                return false;
            }
            else if (_contentTransferPort < 1024 || _contentTransferPort > 49151)
            {
                SKvmLogger.Error($"Content Transfer port {_contentTransferPort} must be 1024 to 49151");
                return false;
            }
            return true;
        }

        /// <summary>
        /// The client id is read twice, once for each constructor argument. PreferredEp is the
        /// first available network's address with the listen port. With no networks it stays null
        /// until OnNetworkChanged fills it in.
        /// </summary>
        private LocalClient CreateLocalClient()
        {
            var local = new LocalClient(GetClientId(), _systemManager, _settings, GetClientId(), true);
            local.MonitorWindow = _systemManager.PbpWindow;
            List<NetworkItem> networks = SeamlessKVM.Utils.NetworkUtils.GetInstance().GetAvailableNetworks();
            if (networks.Count > 0)
            {
                local.PreferredEp = new IPEndPoint(networks[0].IpAddress, _networkPort);
                scanNetworkInterfaceId = networks[0].Id;
            }
            return local;
        }

        /// <summary>
        /// Null, empty or whitespace ids throw InvalidClusterException, which stops Start.
        /// </summary>
        private string GetClientId()
        {
            string clientId = _settings.LocalSystemClientId;
            if (string.IsNullOrWhiteSpace(clientId))
                throw new SKvmException.InvalidClusterException();
            return clientId;
        }

        /// <summary>
        /// Resets the cluster to an empty one with a new name. The two flags are on only when the
        /// setting equals "on" exactly, by ordinal comparison, so "On" counts as off. The hotkeys
        /// load after the lock is released, because UpdateHotkeys takes the lock itself for each
        /// entry.
        /// </summary>
        public void ResumeNetwork()
        {
            lock (SyncLocks.CLUSTER)
            {
                _cluster.Clear();
                _cluster.ClusterName = GenerateRandomClusterName();
                _cluster.AutoConnect = string.Equals(_settings.AutoConnectFunctionEnable, "on");
                _cluster.ContentTransferEnabled = string.Equals(_settings.ContentTransferFunctionEnable, "on");
            }
            UpdateHotkeys();
        }

        /// <summary>
        /// Like ResumeNetwork but keeps the cluster name and flags.
        /// </summary>
        public void ClearCluster()
        {
            lock (SyncLocks.CLUSTER)
            {
                _cluster.Clear();
            }
            UpdateHotkeys();
        }

        /// <summary>
        /// Two hotkey functions are handled the same way. Each key list is turned into Keys, then
        /// into a HotkeyInfo stamped with the current timestamp, and set on the cluster. A null or
        /// empty list, or one that contains -1, is skipped, and that function's hotkey on the
        /// cluster is left unchanged.
        /// </summary>
        private void UpdateHotkeys()
        {
            if (_settings == null) return;

            var listHotkey = HotkeyInfo.Types.HotkeyFuncTable.UsbkvmtoggleInputSource;
            var listKey = _settings.GetHotkey((int)listHotkey);
            if (listKey != null && listKey.Count > 0 && !listKey.Contains(-1))
            {
                HotkeyFormatUtils.ToKeyList(listKey, out List<Keys> list);
                HotkeyFormatUtils.ToHotkeyInfo(list, listHotkey, SeamlessKVM.Timestamp.WindowsTimestamp.GetInstance().Get(), out HotkeyInfo info);
                lock (SyncLocks.CLUSTER)
                {
                    _cluster.SetHotkey(listHotkey, info);
                }
            }

            listHotkey = HotkeyInfo.Types.HotkeyFuncTable.KvmrestoreMouseCursor;
            listKey = _settings.GetHotkey((int)listHotkey);
            if (listKey != null && listKey.Count > 0 && !listKey.Contains(-1))
            {
                HotkeyFormatUtils.ToKeyList(listKey, out List<Keys> list);
                HotkeyFormatUtils.ToHotkeyInfo(list, listHotkey, SeamlessKVM.Timestamp.WindowsTimestamp.GetInstance().Get(), out HotkeyInfo info);
                lock (SyncLocks.CLUSTER)
                {
                    _cluster.SetHotkey(listHotkey, info);
                }
            }
        }

        private string GenerateRandomClusterName()
        {
            while (true)
            {
                string name = "TORRITIX_" + RandomStringGenerator.GenerateAlphanumeric(4);
                if (RecentClusterManager == null || !RecentClusterManager.RecClusterIsClusterNameExist(name))
                {
                    return name;
                }
                return name;
            }
        }
        #endregion
        private void StartUi()
        {
            // Hooks are installed through the WPF dispatcher because the hook form has to be
            // created and shown on the UI thread. Start does not wait for it.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(InstallHotkey));
        }

        /// <summary>
        /// Stopping when not running only logs. Otherwise the UI and network are torn down first,
        /// then the logger is shut down, and Stopped is raised last.
        /// </summary>
        public void Stop()
        {
            if (!Running)
            {
                SKvmLogger.Debug("SKVM already stopped");
                return;
            }

            StopUi();
            CloseWizard();
            Running = false;
            SKvmLogger.Info("SKVM stopped");
            SKvmLogger.Shutdown();
            Stopped?.Invoke(this, null);
        }

        /// <summary>
        /// The disconnect is sent and awaited first, while connections are still up. The hooks are
        /// then queued for removal, listening and discovery stop, keys are reset and the cluster is
        /// cleared. The cursor is shown again so the local pointer is visible after stopping.
        /// </summary>
        private void StopUi()
        {
            UpdateRecentClusters();
            UnInstallHotkey();

            _remoteConnectionManager.StopListen();
            _securityManager.ResetKeys();
            _discoveryManager.Stop();
            _cluster.Clear();

            _systemManager.Disconnect -= _internalEventsHandler.OnClusterRefreshRequested;
            _systemManager.DisplayChanged -= _internalEventsHandler.OnDisplayChanged;
            _systemManager.UpdateAll -= _internalEventsHandler.OnUpdateAllPositions;
            _systemManager.NetworkChanged -= OnNetworkChanged;

            NativeMouse.ShowMouseCursor();
        }

        /// <summary>
        /// Sends a UserRequest disconnect that names the local client to every remote and waits for
        /// the responses.
        /// </summary>
        public void UpdateRecentClusters()
        {
            BaseClusterCommand cmd = CommandFactory.CreateDisconnect(_cluster.ClusterId, _cluster.Local.ClientId, CommandDisconnect.Types.DisconnectReason.UserRequest, _cluster.Local.ClientId);
            _remoteConnectionManager.SendAllandWaitResponseforDissconnect(cmd);
        }

        /// <summary>
        /// Removal is queued on the WPF dispatcher like installation, so callers do not wait for
        /// the hooks to go away.
        /// </summary>
        private void UnInstallHotkey()
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(DoUnInstallHotkey));
        }

        /// <summary>
        /// Wires the connection's request and close events to the event handler before registering
        /// it. The cast means any IRemoteConnection other than RemoteConnection throws
        /// InvalidCastException. When the client is unknown, GetRemote returns null and the
        /// move-command status is not touched.
        /// </summary>
        public void RegisterConnection(string id, IRemoteConnection connection)
        {
            lock(SyncLocks.CLUSTER)
            {
                SKvmLogger.Debug($"Set remote connection clientId={SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.ClientID, id))}");
                SeamlessKVM.Net.RemoteConnection conn = (SeamlessKVM.Net.RemoteConnection)connection;
                conn.OnRequestReceived += _internalEventsHandler.ForwardRequest;
                conn.OnClosed += _internalEventsHandler.OnConnectionClosed;
                RemoteClient client = _cluster.GetRemote(id);
                if (client != null)
                {
                    // The version string is built as "major.minor" and parsed with the invariant
                    // culture. For example, 5.0 gives false, while 5.1 and 6.0 give true. A parse
                    // failure is only logged.
                    if (double.TryParse($"{client.ProtocolMajorVersion}.{client.ProtocolMinorVersion}", System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out double version))
                    {
                        conn.SetMoveCommandStatus(version >= 5.1);
                    } 
                    else
                    {
                        SKvmLogger.Warning($"Try parse version {client.ProtocolMajorVersion}.{client.ProtocolMinorVersion} failed");
                    }
                }
                _remoteConnectionManager.SetConnection(id, connection);
                CloseWizard();
            }
        }

        /// <summary>
        /// Initialises the cluster from the received state, then applies it through the overload
        /// below. C# lock is reentrant, so taking the same lock again is fine. Finally it re-sets
        /// the active client from the cluster's own term and id.
        /// </summary>
        public void ApplyClusterState(ClusterState state, ClusterData data, IPEndPoint ep)
        {
            lock(SyncLocks.CLUSTER)
            {
                _cluster.InitCluster(state.ClusterId, data.ClusterName, state.Setup, ep);
                ApplyClusterState(state, data);
                _cluster.SetActive(_cluster.ActiveTerm, _cluster.ActiveClientId);
                CloseWizard();
            }
        }

        /// <summary>
        /// Rejects state for another cluster id with WrongClusterException, and state that does not
        /// list this machine with InvalidClusterException, before anything is applied.
        /// </summary>
        public void ApplyClusterState(ClusterState state, ClusterData data)
        {
            lock (SyncLocks.CLUSTER)
            {
                if (_cluster.ClusterId != state.ClusterId)
                    throw new SKvmException.WrongClusterException();
                if (!IsLocalInfoIncluded(state))
                    throw new SKvmException.InvalidClusterException();

                _cluster.SetClusterAll(state, data, _networkPort);
            }
        }

        public void SetClusterState(ClusterState state)
        {
            lock (SyncLocks.CLUSTER)
            {
                if (_cluster.ClusterId != state.ClusterId)
                    throw new SKvmException.WrongClusterException();
                if (!IsLocalInfoIncluded(state))
                    throw new SKvmException.InvalidClusterException();

                _cluster.SetClusterState(state, _networkPort);
            }
        }

        /// <summary>
        /// Only the cluster id is checked here; data carries no client list to test for the local
        /// client.
        /// </summary>
        public void SetClusterData(ClusterData data)
        {
            lock (SyncLocks.CLUSTER)
            {
                if (_cluster.ClusterId != data.ClusterId)
                    throw new SKvmException.WrongClusterException();

                _cluster.SetClusterData(data, _networkPort);
            }
        }

        /// <summary>
        /// True when any listed client's ClientId or SystemClientId matches the local client. Both
        /// loops run to the end rather than stopping at the first match, and an empty client list
        /// gives false.
        /// </summary>
        private bool IsLocalInfoIncluded(ClusterState state)
        {
            bool found = false;
            foreach (var client in state.Clients)
                if (_cluster.isLocalClient(client.ClientId, null))
                    found = true;
            foreach (var client in state.Clients)
                if (_cluster.isLocalClient(client.SystemClientId, null))
                    found = true;
            return found;
        }

        /// <summary>
        /// Builds the current status and raises StatusUpdated. Most cluster-changing methods call
        /// it afterwards to refresh the UI.
        /// </summary>
        public void CloseWizard()
        {
            SKvmStatusForUi statusForUi = BuildUiStatus();
            if (statusForUi != null)
                StatusUpdated?.Invoke(this, statusForUi);
        }

        public void ApplyNetworkSettings()
        {
        }

        /// <summary>
        /// The status is built and Identify is raised while the cluster lock is held.
        /// </summary>
        public void ShowMainWindow()
        {
            lock (SyncLocks.CLUSTER)
            {
                SKvmLogger.Debug("Handle Identify");
                SKvmStatusForUi status = BuildUiStatus();
                Identify?.Invoke(this, status);
            }
        }

        /// <summary>
        /// Only a clipboard size overflow is turned into a Notified message with its resource key;
        /// other error types are only logged.
        /// </summary>
        public void ReportError(ErrorType type)
        {
            SKvmLogger.Debug("Handle notify error");
            if (type == ErrorType.ClipboardDataExceededMaxSize)
            {
                HandleRemoteDisconnect("ERRClipboardSizeExceed");
            }
        }

        /// <summary>
        /// With no cluster, a default status is returned. Otherwise each non-local client with a
        /// live connection is marked online, and any client not marked keeps the flag GetUiStatus
        /// gave it. Online ids are logged through the privacy formatter.
        /// </summary>
        public SKvmStatusForUi BuildUiStatus()
        {
            lock (SyncLocks.CLUSTER)
            {
                SKvmLogger.Debug("Update UI");
                SKvmStatusForUi status = new SKvmStatusForUi();
                if (_cluster != null)
                {
                    SKvmLogger.Debug(_cluster.ToString());
                    status = _cluster.GetUiStatus();
                }
                status.PxPMode = _systemManager.PbpLayout;
                List<string> onlines = new List<string>();
                foreach (var client in status.Clients)
                {
                    if (!client.IsLocal && _remoteConnectionManager.Exist(client.Id))
                    {
                        client.IsOnline = true;
                        onlines.Add(client.Id);
                    }
                }
                List<string> privacyStrings = onlines.ConvertAll(item => { return SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.ClientID, item)); });
                SKvmLogger.Debug("Online remotes = [" + string.Join(", ", privacyStrings) + "]");
                return status;
            }
        }

        /// <summary>
        /// A start-drag command goes only to the active client. A null command sends nothing.
        /// </summary>
        public void HandleDragData(DragData data)
        {
            lock (SyncLocks.CLUSTER)
            {
                BaseClusterCommand cmd = data.CreateStartDragCommand(_cluster.ClusterId);
                if (cmd != null)
                    _remoteConnectionManager.Send(_cluster.ActiveClientId, cmd);
            }
        }

        /// <summary>
        /// Keys with no KVM mapping are logged and not sent.
        /// </summary>
        public void SendKeyboardCommand(SubType subType, Keys key)
        {
            lock (SyncLocks.CLUSTER)
            {
                VirtualKey kvmKey = _keyMapper.GetVirtualKey(key);
                if (kvmKey != VirtualKey.InvalidKey)
                {
                    BaseClusterCommand cmd = CommandFactory.CreateKeyboard(_cluster.ClusterId, subType, kvmKey);
                    _remoteConnectionManager.Send(_cluster.ActiveClientId, cmd);
                }
                else
                {
                    SKvmLogger.Error($"Failed to map win key to kvm key winKey={key}");
                }
            }
        }

        /// <summary>
        /// Mouse events go as they are to whichever client is active at the moment of sending.
        /// </summary>
        public void SendMouseCommand(CommandMouse.Types.SubType type, int x, int y, int delta)
        {
            lock (SyncLocks.CLUSTER)
            {
                BaseClusterCommand cmd = CommandFactory.CreateMouse(_cluster.ClusterId, type, x, y, delta);
                _remoteConnectionManager.Send(_cluster.ActiveClientId, cmd);
            }
        }

        /// <summary>
        /// Ignored while the cluster is not active or when the target id is blank.
        /// </summary>
        public void SetPointerPosition(string newActiveId, float centerX, float centerY)
        {
            lock(SyncLocks.CLUSTER)
            {
                if (!_cluster.IsActive() || string.IsNullOrWhiteSpace(newActiveId))
                    return;

                SKvmLogger.Debug($"Change active by Mouse crossing newActiveId={SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.ClientID, newActiveId))}");
                ChangeActive(ActiveReason.MouseCrossing, newActiveId, centerX, centerY);
            }
        }

        /// <summary>
        /// A pending external clipboard change while the clipboard is disabled only raises a
        /// notice; the switch still goes ahead. An offline target, or one that is already active,
        /// is rejected, except for ChangeSource, which may re-select the current client. The
        /// command carries the current term and the local term then goes up by one; for example,
        /// term 3 is sent as 3 and becomes 4 locally.
        /// </summary>
        private void ChangeActive(ActiveReason reason, string newActiveId, float centerX, float centerY)
        {
            if (!WindowsClipboard.Enable && WindowsClipboard.HasChangedByExternalApp)
            {
                HandleRemoteDisconnect("ERRContentTransferDisable");
            }

            bool nonExistedTarget = !IsClientConnected(newActiveId);
            bool alreadyActive = _cluster.ActiveClientId == newActiveId;
            alreadyActive = (reason == ActiveReason.ChangeSource) ? false : alreadyActive;
            if (nonExistedTarget || alreadyActive)
            {
                SKvmLogger.Error("ChangeActive: target offline or target already active");
                return;
            }

            // Modifiers are released only when input moves away from this machine.
            if (!_cluster.isLocalClient(newActiveId, null))
            {
                ReleaseModifierKey();
            }

            BaseClusterCommand cmd = CommandFactory.CreateSetActive(_cluster.ClusterId, _cluster.Local.ClientId, newActiveId, reason, centerX, centerY, _cluster.ActiveTerm);
            _remoteConnectionManager.SendAll(cmd);
            _cluster.SetActive(_cluster.ActiveTerm + 1, newActiveId);
            CloseWizard();
        }

        /// <summary>
        /// Control.ModifierKeys reports combined modifier state, so the generic Control, Menu (Alt)
        /// and Shift codes are released. This keeps a modifier held during the switch from staying
        /// down locally.
        /// </summary>
        private static void ReleaseModifierKey()
        {
            bool isHeldLeftControlKey = (Control.ModifierKeys & Keys.Control) == Keys.Control;
            bool isHeldLeftAltKey = (Control.ModifierKeys & Keys.Alt) == Keys.Alt;
            bool isHeldLeftShiftKey = (Control.ModifierKeys & Keys.Shift) == Keys.Shift;
            if (isHeldLeftControlKey)
            {
                KeyboardInjector.ReleaseKey((int)Keys.ControlKey);
                SKvmLogger.Debug($"Force release control key before mouse crossing");
            }

            if (isHeldLeftAltKey)
            {
                KeyboardInjector.ReleaseKey((int)Keys.Menu);
                SKvmLogger.Debug($"Force release alt key before mouse crossing");
            }

            if (isHeldLeftShiftKey)
            {
                KeyboardInjector.ReleaseKey((int)Keys.ShiftKey);
                SKvmLogger.Debug($"Force release shift key before mouse crossing");
            }
        }

        /// <summary>
        /// Monitor 0 means the local client, and monitor n means display position n - 1; for
        /// example, monitor 2 looks up position 1. A blank result does nothing. When the local
        /// client becomes active, the cursor is moved to the centre (0.5, 0.5) in the way that fits
        /// the setup type.
        /// </summary>
        public void SwitchToSource(int monitor)
        {
            lock(SyncLocks.CLUSTER)
            {
                string newActiveId = null;
                if (monitor == 0)
                {
                    newActiveId = _cluster.Local.ClientId;
                }
                else
                {
                    newActiveId = _cluster.GetClientIdByMultipleDisplaysPosition(monitor - 1);
                }

                if (string.IsNullOrWhiteSpace(newActiveId))
                    return;

                SKvmLogger.Debug($"Change active by hotkey newActiveId={SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.ClientID, newActiveId))}");

                ChangeActive(ActiveReason.Hotkey, newActiveId, 0.5f, 0.5f);

                if (_cluster.isLocalClient(newActiveId, null))
                {
                    if (_cluster.Setup == SeamlessKVM.Common.Proto.SetupType.Pbp)
                        CursorPositioner.MoveToStartPositionSingleMonitor(0.5f, 0.5f, null);
                    else if (_cluster.Setup == SeamlessKVM.Common.Proto.SetupType.MultipleDisplays)
                        CursorPositioner.MoveToStartPositionMultipleMonitors(0.5f, 0.5f, null, false, "");
                    else if (_cluster.Setup == SeamlessKVM.Common.Proto.SetupType.SingleDisplay)
                        CursorPositioner.MoveToStartPositionSingleDisplay(GetAuthenticationKey(), _cluster, 0.5f, 0.5f, null);
                }
            }
        }

        public void SendClusterCommand(string id, BaseClusterCommand cmd)
        {
            lock (SyncLocks.CLUSTER)
            {
                _remoteConnectionManager.Send(id, cmd);
            }
        }

        /// <summary>
        /// Remote ids are copied under the lock and the sends happen outside it. One disconnect
        /// command naming exceptRemoteId goes to every other remote, asking them to drop that
        /// client.
        /// </summary>
        public void NotifyRemotesDisconnect(string exceptRemoteId)
        {
            List<string> ids = new List<string>();
            lock(SyncLocks.CLUSTER)
            {
                ids = _cluster.GetRemoteClientIds();
            }

            BaseClusterCommand cmd = CommandFactory.CreateDisconnect(_cluster.ClusterId, exceptRemoteId, CommandDisconnect.Types.DisconnectReason.UserRequest, _cluster.Local.ClientId);
            foreach (string id in ids)
            {
                if (!_cluster.compare(id, exceptRemoteId))
                {
                    SKvmLogger.Debug($"Notify {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.ClientID, id))} to ask {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.ClientID, exceptRemoteId))} to disconnect");
                    _remoteConnectionManager.Send(id, cmd);
                }
            }
        }

        /// <summary>
        /// Sends a UserRequest disconnect to the client and blocks for the reply. It returns true
        /// only for a Success response; a null or other reply gives false.
        /// </summary>
        public bool IsClientOnline(string removeClientId)
        {
            SKvmLogger.Info($"Ask {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.ClientID, removeClientId))} to disconnect");
            BaseClusterCommand disconnectCmd = CommandFactory.CreateDisconnect(_cluster.ClusterId, removeClientId, CommandDisconnect.Types.DisconnectReason.UserRequest, _cluster.Local.ClientId);
            BaseClusterCommand disconnectResponse = ExchangeClusterCommand(removeClientId, disconnectCmd);
            if (disconnectResponse != null && disconnectResponse.Type == BaseClusterCommand.Types.Type.Success)
            {
                SKvmLogger.Verbose($"Receive {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.ClientID, removeClientId))} disconnect response");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the same disconnect command as IsClientOnline without sending it.
        /// </summary>
        public BaseClusterCommand BuildClusterCommand(string id)
        {
            return CommandFactory.CreateDisconnect(_cluster.ClusterId, id, CommandDisconnect.Types.DisconnectReason.UserRequest, _cluster.Local.ClientId);
        }

        /// <summary>
        /// For the local id, the awaited disconnect is sent to all remotes. For any other id, only
        /// that connection is removed. The layout is then updated and the UI refreshed.
        /// </summary>
        public void RemoveClient(string id)
        {
            lock (SyncLocks.CLUSTER)
            {
                if (_cluster.isLocalClient(id, null))
                {
                    UpdateRecentClusters();
                }
                else
                {
                    _remoteConnectionManager.Remove(id);
                }
                ShowWizard();
                CloseWizard();
            }
        }

        /// <summary>
        /// For the local id, every remote leaves the cluster; otherwise only the given one does.
        /// CheckCluster may then reset the cluster.
        /// </summary>
        public void DisconnectClient(string id)
        {
            lock (SyncLocks.CLUSTER)
            {
                if (_cluster.isLocalClient(id, null))
                {
                    _cluster.RemoveAllRemotes();
                }
                else
                {
                    _cluster.RemoveRemote(id);
                }
                CheckCluster();
                CloseWizard();
            }
        }

        /// <summary>
        /// Once no remote is left, the cluster is reset through ResumeNetwork, which also gives it
        /// a new name.
        /// </summary>
        private void CheckCluster()
        {
            if (_cluster.GetRemoteClientIds().Count == 0)
            {
                SKvmLogger.Debug("Dismiss cluster because all remote left");
                ResumeNetwork();
            }
        }

        internal RemoteCommandHandler GetRemoteRequestHandler()
        {
            return _remoteRequestHandler;
        }

        public Cluster GetCluster()
        {
            return _cluster;
        }

        public LocalClient GetLocalClient()
        {
            return _cluster.Local;
        }

        /// <summary>
        /// These three methods each take a fresh snapshot and broadcast it: ReloadSettings sends
        /// the full state and data, StartClient only the data, and StopClient only the state.
        /// </summary>
        public void ReloadSettings()
        {
            var (state, data) = GetClusterStateSnapshot();
            BaseClusterCommand cmd = CommandFactory.CreateSyncFull(state, data);
            _remoteConnectionManager.SendAll(cmd);
        }

        public void StartClient()
        {
            var (state, data) = GetClusterStateSnapshot();
            BaseClusterCommand cmd = CommandFactory.CreateSyncData(data);
            _remoteConnectionManager.SendAll(cmd);
        }

        public void StopClient()
        {
            var (state, data) = GetClusterStateSnapshot();
            BaseClusterCommand cmd = CommandFactory.CreateSyncState(state);
            _remoteConnectionManager.SendAll(cmd);
        }

        /// <summary>
        /// True when at least one remote in the cluster has a live connection. This is independent
        /// of the Running property.
        /// </summary>
        public bool IsRunning()
        {
            lock (SyncLocks.CLUSTER)
            {
                List<string> ids = _cluster.GetRemoteClientIds();
                for (int i = 0; i < ids.Count; i++)
                    if (_remoteConnectionManager.Exist(ids[i]))
                        return true;
            }
            return false;
        }

        /// <summary>
        /// The local client always counts once it is in the cluster; a remote counts only with a
        /// live connection.
        /// </summary>
        public bool HasClient(string id)
        {
            lock (SyncLocks.CLUSTER)
            {
                var cluster = GetCluster();
                if (!cluster.IsClientExist(id))
                    return false;
                if (id.Equals(cluster.Local.ClientId))
                    return true;
                return _remoteConnectionManager.Exist(id);
            }
        }

        /// <summary>
        /// Blocks until the connection manager returns a response for this client, or null.
        /// </summary>
        public BaseClusterCommand ExchangeClusterCommand(string id, BaseClusterCommand cmd)
        {
            return _remoteConnectionManager.SendAndWaitResponse(id, cmd);
        }

        public void ForceStop()
        {
            SKvmLogger.Debug("Force Stop SKVM");
            Stop();
        }

        public void AddEndpointClient(IPEndPoint ep, string id)
        {
            _remoteConnectionManager.StartDirect(ep, id);
        }

        public bool IsClientConnected(string id)
        {
            lock (SyncLocks.CLUSTER)
            {
                if (!_cluster.IsClientExist(id))
                    return false;
                if (_cluster.isLocalClient(id, null))
                    return true;
                return _remoteConnectionManager.Exist(id);
            }
        }

        public SecurityControllerBase GetSessionState()
        {
            return _securityManager;
        }

        /// <summary>
        /// The order matters to the auth handler: remote state from the PIN first, then the user
        /// lock, then the cluster's current setup.
        /// </summary>
        public void UpdateClientStatus(string pin, bool saveCredentials, bool useCredentials)
        {
            _securityManager.SetRemoteState(pin, useCredentials);
            _securityManager.SetUserLock(pin, saveCredentials);
            _securityManager.ApplySetup(_cluster.Setup);
        }

        public void StopNetwork()
        {
        }

        public void RestartNetwork()
        {
        }

        public void ResetSecurityState()
        {
            _securityManager.ReloadKeys();
            _securityManager.PrepareKeys();
        }

        public void ApplySecurity(SKvmSecurityForUi securityForUi)
        {
            SecurityUpdated?.Invoke(this, securityForUi);
        }

        /// <summary>
        /// The time argument is not used. While running, this stops discovery, and RefreshUi starts
        /// it again on the same port.
        /// </summary>
        public void SetLastUpdated(DateTime ntpTime)
        {
            if (Running)
            {
                _discoveryManager.Stop();
            }
        }

        public void RefreshUi()
        {
            if (Running)
            {
                _discoveryManager.Start(_networkPort);
            }
        }

        /// <summary>
        /// Returns at once. The local update and the request for all remotes to send their monitor
        /// windows run as two independent tasks with no order between them.
        /// </summary>
        public void CheckAuthentication()
        {
            if (!Running) return;

            SKvmLogger.Debug("Sync single display positions");
            Task.Run(() =>
            {
                SKvmLogger.Debug("Update myself, send my position to others");
                _systemManager.Update();
            });
            Task.Run(() =>
            {
                SKvmLogger.Debug("Ask others to update themself");
                BaseClusterCommand updateCmd = CommandFactory.CreateGetMonitorWindow(_cluster.ClusterId);
                _remoteConnectionManager.SendAll(updateCmd);
            });
        }

        /// <summary>
        /// Finds the client whose monitor source equals the primary source and activates it with
        /// ChangeSource, which bypasses the already-active check. The local client is checked first
        /// and its cursor is centred. Otherwise the first remote that matches is used, and nothing
        /// happens when none matches.
        /// </summary>
        public void ResetConnection()
        {
            if (!Running) return;
            if (_cluster == null) return;
            if (_cluster.Local.MonitorSource == _systemManager.PrimarySource)
            {
                ChangeActive(ActiveReason.ChangeSource, _cluster.Local.ClientId, 0.5f, 0.5f);
                CursorPositioner.MoveToCenterPositionSingleDisplay(GetAuthenticationKey(), null);
            }
            else
            {
                lock (SyncLocks.CLUSTER)
                {
                    string remoteId = null;
                    List<string> remotes = _cluster.GetRemoteClientIds();
                    foreach (string remote in remotes)
                    {
                        RemoteClient client = _cluster.GetRemote(remote);
                        if (client == null) continue;
                        if (client.MonitorSource == _systemManager.PrimarySource)
                        {
                            remoteId = remote;
                            break;
                        }
                    }
                    if (remoteId != null)
                        ChangeActive(ActiveReason.ChangeSource, remoteId, 0.5f, 0.5f);
                }
            }
        }

        /// <summary>
        /// IsOnline is recomputed on the snapshot's clients: true for the local client, true for
        /// remotes with a live connection, false for the rest. The broadcasts above rely on this.
        /// </summary>
        public (ClusterState, ClusterData) GetClusterStateSnapshot()
        {
            var (state, data) = _cluster.GetClusterAll();
            string localId = GetLocalClient().ClientId;
            foreach (var client in state.Clients)
            {
                if (client.ClientId.Equals(localId))
                    client.IsOnline = true;
                else if (_remoteConnectionManager.Exist(client.ClientId))
                    client.IsOnline = true;
                else
                    client.IsOnline = false;
            }
            return (state, data);
        }

        private bool IsRemoteConnected(string id) => _remoteConnectionManager.Exist(id);

        /// <summary>
        /// Null networks are ignored, and so are changes while more than one remote is in the
        /// cluster. PreferredEp is replaced only when it is unset or its address text differs from
        /// the new network's; the port always stays _networkPort.
        /// </summary>
        private void OnNetworkChanged(object sender, NetworkItem network)
        {
            if (network == null)
                return;
            if (_cluster.GetRemoteClientIds().Count > 1)
                return;

            LocalClient localClient = GetLocalClient();
            if (localClient.PreferredEp == null)
            {
                localClient.PreferredEp = new IPEndPoint(network.IpAddress, _networkPort);
                CloseWizard();
            }
            else if (!localClient.PreferredEp.Address.ToString().Equals(network.IpAddress.ToString()))
            {
                localClient.PreferredEp = new IPEndPoint(network.IpAddress, _networkPort);
                CloseWizard();
            }
        }

        /// <summary>
        /// Passes a resource key, not display text, to the Notified listeners.
        /// </summary>
        public void HandleRemoteDisconnect(string key)
        {
            Notified?.Invoke(this, key);
        }

        public void SuspendSkvm()
        {
            if (!Running)
            {
                SKvmLogger.Debug("SKVM is stopped. Not necessary to suspend");
                return;
            }

            _dragHandler.Enable = false;
            WindowsClipboard.Allow = false;
        }

        public void ResumeSkvm()
        {
            if (!Running)
            {
                SKvmLogger.Debug("SKVM is stopped. Not necessary to resume");
                return;
            }

            _dragHandler.Enable = false;
            WindowsClipboard.Allow = true;
        }

        /// <summary>
        /// The null-conditional calls do nothing before Start has created the managers. Unlike
        /// Start, a false result from StartListen is ignored here, and discovery still depends on
        /// the security lock.
        /// </summary>
        public void StartListeningAndDiscovery()
        {
            _remoteConnectionManager?.StartListen(_networkPort);
            if (!_securityManager.IsSecurityLocked()) 
                _discoveryManager?.Start(_networkPort);
        }

        /// <summary>
        /// Stops in the reverse order of StartListeningAndDiscovery: discovery first, then
        /// listening.
        /// </summary>
        public void StopListeningAndDiscovery()
        {
            _discoveryManager?.Stop();
            _remoteConnectionManager?.StopListen();
        }

        public string GetAuthenticationKey()
        {
            return _systemManager.DeviceName;
        }

        public int GetConnectionCount()
        {
            return _systemManager.PbpLayout;
        }

        public int GetActiveClientCount()
        {
            return _systemManager.PbpWindow;  
        }

        public void ShowWizard()
        {
            if (_cluster != null)
                _systemMouseHandler.UpdateLayout(_cluster, _systemManager.PbpLayout);
        }

        /// <summary>
        /// Pbp and SingleDisplay are stored as setup type 1 and MultipleDisplays as 2, each also
        /// marking the wizard as run. Any other value leaves the settings unchanged.
        /// </summary>
        public void SetSetupType(SetupType setupType)
        {
            switch(setupType)
            {
                case SetupType.Pbp:
                case SetupType.SingleDisplay:
                    _settings.setNetworkWizardRuned = true;
                    _settings.setSetupType = 1;
                    break;
                case SetupType.MultipleDisplays:
                    _settings.setNetworkWizardRuned = true;
                    _settings.setSetupType = 2;
                    break;
            }
        }

        public List<SkvmRecentCluster> GetRecentClusters()
        {
            return new List<SkvmRecentCluster>();
        }

        public void ClearErrors()
        {
            // Invalid and Offline setups are left as they are. Every other setup is forced to
            // MultipleDisplays. The first read happens outside the lock.
            if (_cluster.Setup == SetupType.Invalid || _cluster.Setup == SetupType.Offline)
                return;

            lock(SyncLocks.CLUSTER)
            {
                _cluster.Setup = SetupType.MultipleDisplays;
            }
        }

        public long GetClusterTimestamp(string ip)
        {
            return 0;
        }

        public bool IsClusterMatch(string remoteId, string key)
        {
            return false;
        }

        public bool IsNetworkReady()
        {
            return false;
        }

        public bool IsClusterOnline()
        {
            return false;
        }

        public void RemoveCluster(string n)
        {
            StopDiscovery();
        }

        public void SaveSettings()
        {
            return;
        }

        public void LoadSettings(ISKvmSettings settings)
        {
            string installerVersion = settings.InstallerVersion;
            if (string.IsNullOrEmpty(installerVersion)) return;
            string[] versions = installerVersion.Split('.');
            if (versions.Length == 4)
            {
                _isPrivacyLog = true;
            }
            else
            {
                if (BinaryCheckHelper.CheckNetlatencyAnalysis())
                    _isCheckNetLatency = true;
            }
        }

        public Exception CreateError(string pin, bool isValidateTimestamp = false, bool isValidateNTPCheck = false)
        {
            return null;
        }

        public void RegisterHotkeys(List<HotkeyInfo> info)
        {
            return;
        }

        public void UnregisterHotkeys(List<HotkeyInfo> info)
        {
            return;
        }

        public void ConnectToEndpoint(IPEndPoint ep)
        {
            return;
        }

        public void ForgetClient(string id)
        {
            return;
        }

        public void SetCluster(Cluster cluster)
        {
            return;
        }

        /// <summary>
        /// Same test as IsRunning: true when any remote id has a live connection.
        /// </summary>
        public bool IsSetupComplete()
        {
            lock(SyncLocks.CLUSTER)
            {
                List<string> ids = _cluster.GetRemoteClientIds();
                return ids.Any(IsRemoteConnected);
            }
        }

        public void ClearRecentClusters()
        {
            return;
        }

        public void StartDiscovery()
        {
            return;
        }

        public void PauseNetwork()
        {
            return;
        }

        /// <summary>
        /// Cancels pending connection retries on the connection manager; RemoveCluster goes through
        /// this.
        /// </summary>
        public void StopDiscovery()
        {
            _remoteConnectionManager.cancelretry();
        }

        public void AddRecentCluster(SkvmRecentCluster cluster)
        {
            return;
        }

        public void NoOpDiscoveryStart()
        {
            return;
        }

        public Exception StartSetup(IPAddress ip, SetupType type, bool isValidateTimestamp = false, bool isValidateNTPCheck = false, CancellationTokenSource tokenSource = null, bool isSetHotkey = false, bool isAutoConnect = false, string strClusterName = "")
        {
            return null;
        }

        public void ShowMessage(string clientId)
        {
            return;
        }

        public List<FoundClient> ScanForClients()
        {
            return new List<FoundClient>();
        }

        public void SetStatusText(string ip)
        {
            return;
        }

        public void ExitApplication()
        {
            return;
        }

        /// <summary>
        /// Runs on the UI thread through the dispatcher. A form closed by an earlier stop is
        /// disposed, so a new one is built over the same hookers before being shown. The raw mouse
        /// handler is attached each time and removed again in DoUnInstallHotkey.
        /// </summary>
        private void InstallHotkey()
        {
            if (_systemMouseKeyboardHooker.IsDisposed)
            {
                _systemMouseKeyboardHooker = new InputHookForm(_localKeyboardHooker, _localMouseHooker, _systemRawMouseHooker);
            }
            _systemMouseKeyboardHooker.Show();
            _systemRawMouseHooker.RawMouseMove += _systemMouseHandler.HandleRawMouseMove;
        }

        /// <summary>
        /// The raw mouse handler is detached before the form closes. Closing a shown form disposes
        /// it, which is why InstallHotkey checks IsDisposed.
        /// </summary>
        private void DoUnInstallHotkey()
        {
            _systemRawMouseHooker.RawMouseMove -= _systemMouseHandler.HandleRawMouseMove;
            if (_systemMouseKeyboardHooker != null)
            {
                _systemMouseKeyboardHooker.Close();
            }
        }
    }
}
