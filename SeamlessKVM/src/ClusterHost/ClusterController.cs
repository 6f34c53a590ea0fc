/*
 * Runs one machine's side of a shared keyboard-and-mouse cluster. The constructor builds the local
 * input hooks, remote connection, discovery, security, clipboard, drag and SSH file-transfer
 * parts. Start then checks the three ports, rebuilds the Cluster, wires cluster, system-manager,
 * download and hotkey events to ClusterEventHandler or to this class's relay methods, and opens
 * the listener and discovery; Stop and RemoveInternalEvents undo the same steps. Peers' changes
 * arrive through ApplyClusterState, SetClusterState and SetClusterData, local changes leave
 * through the SendAll-based sync methods, and the recent-cluster store is saved after most of
 * them. The Cluster in _cluster is the shared state: most readers and writers hold
 * SyncLocks.CLUSTER around it, and nested calls such as the three-argument ApplyClusterState rely
 * on that lock being re-entrant.
 */
namespace ClusterHost;

using SeamlessKVM;
using SeamlessKVM.Monitor;
using SeamlessKVM.Common;
using SeamlessKVM.Keyboard;
using SeamlessKVM.Mouse;
using SeamlessKVM.Clipboard;
using SeamlessKVM.Net;
using SeamlessKVM.Net.Discovery;
using SeamlessKVM.Service;
using SeamlessKVM.DragDrop;
using SeamlessKVM.FileTransfer;
using SeamlessKVM.Timestamp;
using SeamlessKVM.Utils;
using SeamlessKVM.Common.Proto;
using System.Net;
using System.Windows.Forms;
using App.Kvm;
using AuthHandlers;
using Microsoft.DevTunnels.Ssh;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ShareMouseUtility;
using ShareMouseUtility.KVM;
using static SeamlessKVM.Common.SKvmException;
using WindowsClipboard = AuthHandlers.WindowsClipboard;

/// <summary>
/// SKVM Main class.
/// </summary>
internal class ClusterController : IAppController
{
    /// <summary>
    /// Gets a value indicating whether SKVM core is running.
    /// </summary>
    public bool Running { get; private set; } = false;

    /// <summary>
    /// Gates the UI paths: while false, BuildUiStatus returns null, so StatusUpdated and
    /// ClusterStatusUpdated are not raised and ShowMainWindow returns without raising Identify.
    /// </summary>
    public bool DDMRunning { get; set; } = false;

    /// <summary>
    /// True only after LoadSettings has seen an installer version without exactly four
    /// dot-separated parts and BinaryCheckHelper.CheckNetlatencyAnalysis returned true; nothing in
    /// this class sets it back to false.
    /// </summary>
    public bool IsCheckNetLatency => _isCheckNetLatency;

    /// <summary>
    /// Gets network port used for communication.
    /// </summary>
    public int NetworkPort => _settings?.NetworkPort ?? 5567;

    /// <summary>
    /// Gets network writing port used for communication.
    /// </summary>
    public int NetworkWritePort => _settings?.NetworkWritePort ?? 5566;

    /// <summary>
    /// Built once in the constructor and also stored on _settings.RecentClusterManager; the rest of
    /// this class reaches the store through _settings, so both references point at the same
    /// manager.
    /// </summary>
    public IDisplayRecentClusterManager RecentClusterManager { get; private set; } = null;

    /// <summary>
    /// Gets Content transfer port used for communication.
    /// </summary>
    public int ContentTransferPort => _settings?.ContentTransferPort ?? 5568;

    /// <summary>
    /// Raised by DispatchRecentClusters with the list exactly as passed in, with this controller as
    /// sender.
    /// </summary>
    public event System.EventHandler<List<SkvmRecentCluster>> MultiDisplayRecentClusterUpdated;

    /// <summary>
    /// Raised by ApplyNetworkSettings right away, but only when BuildUiStatus produced a status, so
    /// nothing fires while DDMRunning is false.
    /// </summary>
    public event System.EventHandler<SKvmStatusForUi> StatusUpdated;

    /// <summary>
    /// Raised by RaiseClusterStatusUpdated under the same null rule; ApplyClusterState and
    /// TryToUpdateHotkeys call it after they change the cluster.
    /// </summary>
    public event System.EventHandler<SKvmStatusForUi> ClusterStatusUpdated;

    /// <summary>
    /// Raised by ApplySecurity, which passes the security snapshot through unchanged.
    /// </summary>
    public event System.EventHandler<SKvmSecurityForUi> SecurityUpdated;

    /// <summary>
    /// Raised once at the end of a successful Start, after Running is true, with null event args.
    /// </summary>
    public event System.EventHandler Started;

    /// <summary>
    /// Raised by Stop after the internal events are removed and the UI task and resume helper are
    /// stopped, but before the logger shuts down.
    /// </summary>
    public event System.EventHandler Stopped;

    /// <summary>
    /// Raised by ShowMainWindow only while DDMRunning is true, and by SendIdentify after the
    /// identify command has gone to the remotes; SendIdentify passes whatever BuildUiStatus
    /// returned, which may be null.
    /// </summary>
    public event System.EventHandler<SKvmStatusForUi> Identify;

    /// <summary>
    /// Relayed from the download manager's Downloading event through HandleDownloading, for as long
    /// as the subscription made in Start is in place.
    /// </summary>
    public event System.EventHandler<SKvmFileDownloadForUi> FileDownloading;

    /// <summary>
    /// Relayed from the download manager's OverwritePrompt event through HandleOverwritePrompt; the
    /// subscription lasts from Start until RemoveInternalEvents.
    /// </summary>
    public event System.EventHandler<SKvmFileOverwritePromptArg> FileOverwritePrompt;

    /// <summary>
    /// Raised by HandleRemoteDisconnect. The text is either a resource key such as
    /// "NetworkKVMServiceStarted" or a message already filled in, such as the port-in-use text from
    /// NofityPortUsed.
    /// </summary>
    public event System.EventHandler<string> Notified;

    /// <summary>
    /// Raised by RaiseServiceStatus when the service connection returns a status, and by
    /// RaiseServiceStatusUpdated with a status supplied by the caller.
    /// </summary>
    public event System.EventHandler<SKvmServiceStatusForUi> ServiceStatusUpdated;

    public event System.EventHandler<NetworkItem> NetworkChanged;

    /// <summary>
    /// Relayed from the cluster's OnSetupTypeChanged through OnClusterSetupTypeChanged, while
    /// Start's subscription is in place.
    /// </summary>
    public event System.EventHandler<SetupType> SetupTypeChanged;

    /// <summary>
    /// Relayed from the cluster's OnHotkeyChanged through OnClusterHotkeyChanged.
    /// </summary>
    public event System.EventHandler<List<HotkeyInfo>> HotkeyChanged;

    /// <summary>
    /// this event is notified when the hotkey has changed and does not need to be synchronized.
    /// </summary>
    public event System.EventHandler<List<HotkeyInfo>> HotkeyChangedWithoutSyncHotkey;

    /// <summary>
    /// Created by StartMouseHooker on first use and again whenever the previous handle was
    /// disposed; StopMouseHooker detaches the raw move handler and closes it.
    /// </summary>
    private SeamlessKVM.Mouse.LocalRawMouseListenerHandle _localMouseRawListenerHandle;

    /// <summary>
    /// Mouse movement handler local in client.
    /// </summary>
    private readonly BoundaryBase _localMouseHandler;

    /// <summary>
    /// Mouse movement hooker local in client.
    /// </summary>
    private readonly LocalMouseHooker _localMouseHooker;

    /// <summary>
    /// Keyboard events handler local in client.
    /// </summary>
    private KeyboardInputHandler _localKeyboardHandler;

    /// <summary>
    /// Keyboard events hooker local in client.
    /// </summary>
    private LocalKeyboardHooker _localKeyboardHooker;

    /// <summary>
    /// Assign hotkeys.
    /// </summary>
    private IHotkeyHandler _hotkeyHandler;

    /// <summary>
    /// Clustor of SKVM, stores monitors' information.
    /// </summary>
    private Cluster _cluster;
    
    /// <summary>
    /// Connection manager for remote monitors connections. Shares.
    /// </summary>
    private IRemoteConnectionManager _remoteConnectionManager;

    /// <summary>
    /// Remote requests handler, handles commands from other monitors.
    /// </summary>
    private RemoteCommandHandler _remoteRequestHandler;

    /// <summary>
    /// Discovery manager, finds other monitors in network.
    /// </summary>
    private IDiscoveryManager _discoveryManager;

    /// <summary>
    /// Handles important local actions (e.g. disconnect).
    /// </summary>
    private ClusterEventHandler _internalEventsHandler = null;
    /// <summary>
    /// Translates WinForms key codes to cluster VirtualKey values for SendKeyboardCommand; keys it
    /// cannot map come back as InvalidKey and are logged instead of sent.
    /// </summary>
    private readonly KeyMapper _keyMapper = new KeyMapper();
    

    /// <summary>
    /// Network Interface Id associated with the most recent scan
    /// </summary>
    private string scanNetworkInterfaceId;

    /// <summary>
    /// The same instance is handed to the RemoteConnectionManager in the constructor; Start and
    /// OnSOLTARIXReady call SetPauseHotkey on it.
    /// </summary>
    private ClusterJoinHandler _joinHandler;

    /// <summary>
    /// Management system.
    /// </summary>
    private readonly ISKvmSystemManager _systemManager;

    /// <summary>
    /// Local settings.
    /// </summary>
    private readonly ISKvmSettings _settings;

    /// <summary>
    /// Security manager.
    /// </summary>
    private readonly AuthHandlers.SecurityManager _securityManager;

    /// <summary>
    /// SKVM core do update ui task.
    /// </summary>
    private UiUpdateTask _doUpdateUiTask;

    /// <summary>
    /// Fetching side of content transfer; the constructor wires its SFTP callbacks, and it is
    /// started on ContentTransferPort only while the cluster has content transfer enabled.
    /// </summary>
    private readonly IDownloadManager _downloadManager;

    /// <summary>
    /// Serving side of content transfer; PauseNetwork starts it only while a remote is connected
    /// and content transfer is on, SuspendService locks it, and SyncClipboard hands it the file
    /// list peers may fetch.
    /// </summary>
    private readonly IDownloadServer _downloadServer;

    /// <summary>
    /// Can be replaced through SetShareMouseServiceConnection; most calls go through "?." so a null
    /// connection is skipped, but RestartListening calls RenewKeys on it directly.
    /// </summary>
    private IShareMouseServiceConnection _shareMouseServiceConnection;

    /// <summary>
    /// Last monitor id SaveSettings acted on. It starts empty, so the first SaveSettings call with
    /// a non-empty monitor id goes ahead, and later calls do nothing until the id changes.
    /// </summary>
    private string _lastMonitor = "";

    /// <summary>
    /// The task of scanned clients.
    /// </summary>
    public Task _scantask;

    /// <summary>
    /// Drag indicator shared by the mouse boundary handler and the remote command handler; its
    /// Enable flag follows the content transfer setting and the suspend and resume calls.
    /// </summary>
    private readonly FakeDragIndicator _dragHandler;

    /// <summary>
    /// Filled by ScanCallBack from discovery reports and emptied by SetStatusText before each new
    /// scan; a concurrent bag because the scan runs on a pool thread while CreateError reads it
    /// through ScanForClients.
    /// </summary>
    private ConcurrentBag<FoundClient> _scannedClients = new ConcurrentBag<FoundClient>();

    /// <summary>
    /// Set by LoadSettings when the installer version has exactly four dot-separated parts, and
    /// copied into SKvmLogger.IsPrivacyLog at each Start.
    /// </summary>
    private bool _isPrivacyLog = false;

    /// <summary>
    /// Backing field for IsCheckNetLatency, set only by LoadSettings.
    /// </summary>
    private bool _isCheckNetLatency = false;

    /// <summary>
    /// Initializes a new instance of the <see cref="ClusterController"/> class.
    /// </summary>
    /// <param name="settings">local settings.</param>
    /// <param name="systemManager">system manager.</param>
    public ClusterController(ISKvmSettings settings, ISKvmSystemManager systemManager)
    {
        // Runs before _settings is assigned; LoadSettings reads only the parameter it is given, so
        // it only needs settings to be non-null.
        this.LoadSettings(settings);
        _settings = settings;
        _systemManager = systemManager;
        // The security manager receives this controller and is used later for host-key checks on
        // outgoing downloads, public-key checks on incoming ones and the session lock.
        _securityManager = new AuthHandlers.SecurityManager(this, _systemManager, _settings);
        _joinHandler = new ClusterJoinHandler();
        // Connection manager and join handler share one ClusterJoinHandler instance, so
        // pause-hotkey state set here is seen by the join logic.
        _remoteConnectionManager = new AuthHandlers.RemoteConnectionManager(this, new AuthHandlers.RemoteConnectionManager.SshStreamConnector(), _joinHandler);
        _downloadManager = new SshDownloadManager();
        // The callbacks are attached only when the manager is the concrete SshDownloadManager,
        // which it is because it was created on the line above; they route client, address and
        // host-key checks back into this controller.
        if (_downloadManager is SshDownloadManager ddm)
        {
            // IsValidClient rejects ids that are offline or local, GetClientIp asks the connection
            // manager for a peer's address, and IsValidAddress accepts only the addresses of
            // online remotes.
            ddm.Callback = new SshDownloadManager.SkvmCallback()
            {
                IsValidClient = this.IsValidClient,
                GetClientIp = this.GetRemoteHostIp,
                SkvmSftpClientCallback =
                {
                    IsValidAddress = this.IsValidAddress,
                    // The content server presents the host key the cluster links check at the network port.
                    IsKnownHost = (host, keyType, key) => _securityManager.SendDataPacket(host, this.NetworkPort, keyType, key),
                },
            };
        }
        // Server counterpart of the download manager; its callbacks are wired the same way on the
        // next lines.
        _downloadServer = new SshDownloadServer();
        if (_downloadServer is SshDownloadServer sds)
        {
            // Incoming SFTP connections are filtered by IsValidClientAddress, authenticated by
            // public key in Authenticate, and a bind clash on the content port reaches the UI
            // through OnPortOccupied.
            sds.Callback = new SshDownloadServer.SkvmCallback()
            {
                IsValidAddress = this.IsValidClientAddress,
                Authenticate = this.Authenticate,
                PortOccupiedNotification = this.OnPortOccupied,
            };
        }

        // The clipboard wrapper is a process-wide singleton, so it is initialized with this
        // download manager only when no instance exists yet; a later controller reuses the first
        // one.
        if (WindowsClipboard.GetInstance() == null)
            WindowsClipboard.Initialize(_downloadManager);
        // The order below matters: the drag indicator needs the download parts, the mouse handler
        // needs the drag indicator, each hooker needs its handler, and the service connection
        // needs both input handlers and the hotkey handler.
        _dragHandler = new FakeDragIndicator(this, _downloadManager, _downloadServer);
        _localMouseHandler = new BoundaryBase(this, _dragHandler, _systemManager);
        _localMouseHooker = new LocalMouseHooker(_localMouseHandler);
        _localKeyboardHandler = new KeyboardInputHandler(this);
        _hotkeyHandler = new AuthHandlers.HotkeyHandler(this);
        _localKeyboardHooker = new LocalKeyboardHooker(_localKeyboardHandler, _hotkeyHandler);
        _shareMouseServiceConnection = new AuthHandlers.ShareMouseServiceConnection(this, _localKeyboardHandler,
            _localMouseHandler, _hotkeyHandler);

        // Must be set on _settings before the Cluster is built, because ResumeNetwork calls
        // CreateClusterName, which asks _settings.RecentClusterManager whether a name is taken.
        RecentClusterManager = new ClusterHost.RecentClusterManager(this, _settings);
        _settings.RecentClusterManager = RecentClusterManager;

        // CreateLocalClient throws InvalidClusterException when either stored client id is blank,
        // which aborts construction; RegisterHotkeys is passed in as the cluster's hotkey
        // callback.
        _cluster = new Cluster(CreateLocalClient(), this.RegisterHotkeys);
        // Clears the new cluster, gives it a unique name and reapplies stored hotkeys, which needs
        // _hotkeyHandler from above.
        this.ResumeNetwork();

        // _discoveryManager may still be null here, since Start creates it when nothing has been
        // set; Start then calls ResumeHelper.UpdateDiscoveryManager with the real instance.
        ResumeHelper.CreateInstance(this, _settings, _discoveryManager, _remoteConnectionManager, NetworkPort, null);

        // Only the log folder and file prefix are set here; the logger worker itself is started in
        // Start.
        SKvmLogger.SetLogFolder(settings.LogFolder);
        SKvmLogger.SetLogFilePrefix(settings.LogFilePrefix);

        // The UI update task is a singleton created only when absent, so a second controller gets
        // the existing instance rather than one bound to itself.
        if (UiUpdateTask.GetInstance() == null)
            UiUpdateTask.CreateInstance(this, 100d);
        
        _doUpdateUiTask = UiUpdateTask.GetInstance();
    }

    /// <summary>
    /// Sets remote connection manager.
    /// </summary>
    /// <param name="connectionManager"> remote connection manager.</param>
    public void SetRemoteConnectionManager(IRemoteConnectionManager connectionManager)
    {
        // Start subscribes to the manager held at that moment and RemoveInternalEvents
        // unsubscribes from the one held later, so replace it only while stopped to keep those two
        // calls paired.
        this._remoteConnectionManager = connectionManager;
    }

    public void SetShareMouseServiceConnection(IShareMouseServiceConnection connection)
    {
        // Start, Stop and the key-renewal paths use whichever connection is stored when they run.
        this._shareMouseServiceConnection = connection;
    }

    public void SetDiscoveryManager(IDiscoveryManager discoveryManager)
    {
        // Start creates a DiscoveryManager only when this field is null, so an instance set here
        // before Start is the one that gets started.
        this._discoveryManager = discoveryManager;
    }

    public string GetResourceText(string name)
    {
        // Any lookup failure is logged and the key itself is returned, so callers such as
        // NofityPortUsed get usable text instead of an exception.
        try
        {
            return _systemManager.FindResourceString(name);
        }
        catch (Exception)
        {
            SKvmLogger.Error($"An error occurred while finding the resource string: {name}");
            return name;
        }
    }

    /// <summary>
    /// Waits for the running scan to report.
    /// </summary>
    public void ExitApplication()
    {
        // _scantask is the Task.WhenAny of the scan and a REPORT_TIMEOUT delay built in
        // SetStatusText, so this blocks for at most REPORT_TIMEOUT; with no scan or a finished one
        // it returns at once.
        if (_scantask != null && !_scantask.IsCanceled && !_scantask.IsCompleted)
        {
            TimeSpan waittime = DiscoveryConstants.REPORT_TIMEOUT;
            _scantask.Wait(waittime);
        }
    }

    /// <summary>
    /// Starts SeamlessKVM client.
    /// </summary>
    public void Start()
    {
        // Start can be called repeatedly; a second call while running only logs.
        if (Running)
        {
            SKvmLogger.Debug("SKVM already started");
            return;
        }

        // The privacy flag and logger worker are set up before anything else logs, and each early
        // return or failure below shuts the logger down again.
        SKvmLogger.IsPrivacyLog = _isPrivacyLog;
        SKvmLogger.StartWorker();

        // Port problems are logged inside CheckSkvmPort; nothing has been subscribed or opened
        // yet, so only the logger needs undoing.
        if (!CheckSkvmPort())
        {
            SKvmLogger.Shutdown();
            return;
        }

        // Create cluster of monitors.
        _cluster = new Cluster(CreateLocalClient(), this.RegisterHotkeys);
        // A fresh Cluster replaces the constructor's one, so a Start after Stop begins with no
        // remotes; ResumeNetwork then names it and reapplies the stored hotkeys.
        this.ResumeNetwork();

        // Handles commands from remote.
        _remoteRequestHandler = new RemoteCommandHandler(this, _cluster, _remoteConnectionManager,
            _dragHandler, _downloadManager, _downloadServer, _securityManager, _shareMouseServiceConnection, _systemManager);

        // Handles events.
        _internalEventsHandler = new ClusterEventHandler(this, _cluster, _remoteConnectionManager, _remoteRequestHandler,
            _localKeyboardHandler, _localMouseHandler, _systemManager,
            _shareMouseServiceConnection);

        // Every subscription made here must be removed in RemoveInternalEvents. Otherwise a stop
        // followed by a start adds handlers twice. The subscription count logged at the end of
        // Start makes this visible.
        _cluster.OnActiveClientChanged += _internalEventsHandler.OnActiveChanged;
        // The remaining cluster, system-manager, discovery, download and connection subscriptions
        // are each removed by a matching line in RemoveInternalEvents.
        _cluster.OnRemoteClientRemoved += _internalEventsHandler.OnRemoteClientRemoved;
        _cluster.OnArrangementChanged += _internalEventsHandler.OnArrangementChanged;
        _cluster.OnSetupTypeChanged += this.OnClusterSetupTypeChanged;
        _cluster.OnHotkeyChanged += this.OnClusterHotkeyChanged;
        _cluster.OnHotkeyChangedWithoutSyncHotkey += this.OnClusterHotkeyChangedWithoutSyncHotkey;
        _cluster.OnContentTransferEnabledChanged += this.OnContentTransferEnabledChanged;

        // System-level disconnect, display change and update-all notifications go to the internal
        // event handler created just above.
        _systemManager.Disconnect += _internalEventsHandler.OnClusterRefreshRequested;
        _systemManager.DisplayChanged += _internalEventsHandler.OnDisplayChanged;
        _systemManager.UpdateAll += _internalEventsHandler.OnUpdateAllPositions;
        _systemManager.NetworkChanged += this.OnNetworkItemChanged;
        // SOLTARIX connection, monitor-info and ready notifications are handled by this class;
        // OnSOLTARIXMonitorInfoGot can start a resume.
        _systemManager.SOLTARIXConnectChanged += this.OnSOLTARIXConnectChanged;
        _systemManager.SOLTARIXMonitorInfoGot += this.OnSOLTARIXMonitorInfoGot;
        _systemManager.SOLTARIXReady += this.OnSOLTARIXReady;

        // The report collector is only used when no discovery manager was set beforehand.
        var reportCollector = new ReportCollector();
        if (_discoveryManager == null) _discoveryManager = new AuthHandlers.DiscoveryManager(this, reportCollector);
        // Security lock changes seen by discovery go straight to the security manager.
        _discoveryManager.OnSecurityLockChanged += _securityManager.OnSecurityLockChanged;
        // Replaces the possibly null discovery manager the resume helper received in the
        // constructor.
        ResumeHelper.UpdateDiscoveryManager(_discoveryManager);

        // Any exception below tears down what was started, removes the subscriptions, shuts down
        // the logger and rethrows, leaving Running false.
        try
        {
            // Security state is refreshed before the listener opens so the first incoming
            // connection is checked against current keys.
            _securityManager.RefreshSecurityState();

            // Check content transfer
            _downloadManager.Downloading += this.HandleDownloading;
            _downloadManager.OverwritePrompt += this.HandleOverwritePrompt;
            // The download manager follows the cluster flag. PauseNetwork starts the download
            // server only when a remote is connected, so on a fresh cluster it stops it in both
            // branches.
            if (_cluster.ContentTransferEnabled)
            {
                _downloadManager.Start(ContentTransferPort);
                PauseNetwork();
                _dragHandler.Enable = true;
                WindowsClipboard.Enable = true;
            }
            else
            {
                _downloadManager.Stop();
                PauseNetwork();
                _dragHandler.Enable = false;
                WindowsClipboard.Enable = false;
            }

            // The service connection and clipboard hook start before the listener, so input and
            // clipboard events can be handled as soon as peers connect.
            _shareMouseServiceConnection?.Start();
            WindowsClipboard.GetInstance()?.StartHook();
            // With no system manager the drag-service check is off; otherwise it stays on until
            // the SOLTARIX reports ready.
            bool checkDragServiceRunning = true;
            if (_systemManager == null)
            {
                checkDragServiceRunning = false;
            }
            else
            {
                // The drag-service check is needed only until the SOLTARIX reports ready; OnSOLTARIXReady
                // later clears it.
                checkDragServiceRunning = !_systemManager.IsSOLTARIXReady;
            }

            // The pause-hotkey state in the shared join handler depends on the drag-service flag
            // computed above.
            _joinHandler.SetPauseHotkey(this, checkDragServiceRunning);

            // A failed bind raises the port-in-use notice first and then throws, which sends
            // control to the catch block below.
            if (!_remoteConnectionManager.StartListen(NetworkPort))
            {
                this.NofityPortUsed();
                throw new BindPortFailedException();
            }

            // Subscribed only after the listener is open, so connection-started events from a
            // failed Start never reach the handler.
            _remoteConnectionManager.RemoteConnectionStarted += _internalEventsHandler.OnRemoteStatusChanged;

            // Enable discovery service.
            if (!((SecurityControllerBase)_securityManager).IsSecurityLocked()) _discoveryManager.Start(NetworkPort);
            // The resume helper starts after the listener and discovery so it can reconnect
            // immediately.
            ResumeHelper.GetInstance().Start();
        }
        catch (Exception ex)
        {
            // Teardown order: stop the services first, then drop the subscriptions, then close the
            // logger, so errors during teardown are still logged.
            SKvmLogger.Error(ex, "SKVM Start error");
            this.DoStop();
            this.RemoveInternalEvents();
            SKvmLogger.Shutdown();
            throw;
        }

        // Hotkey subscriptions are made outside the try block, so a failed Start never adds them;
        // RemoveInternalEvents removes them anyway.
        if (_hotkeyHandler != null)
        {
            _hotkeyHandler.HotkeyPressed += OnHotkeyPressed;
            _hotkeyHandler.DoHotkey += OnDoHotkey;
        }

        // The UI task starts before the first delayed update is queued by CloseWizard and the
        // recent-cluster list is pushed to the UI.
        _doUpdateUiTask.Start();
        CloseWizard();
        _settings.RecentClusterManager.RecClusterUpdateUI();
       
        // Running becomes true only after every step above succeeded, which is what the early
        // return in Start and Stop checks.
        Running = true;

        // Records the three ports actually in use, which may be the defaults 5567, 5566 and 5568
        // when settings are absent.
        SKvmLogger.Info($"SKVM started with networkPort={this.NetworkPort} networkWritePort={this.NetworkWritePort} contentTransferPort={this.ContentTransferPort}");

        // Raised before the diagnostic dump below, so UI handlers run first.
        this.Started?.Invoke(this, null);
        SKvmLogger.Debug("subscribe or listener count of delegate/event handler");
        var sb = new System.Text.StringBuilder();
        // Each key becomes "Key=counts " with the counts from every source that reports that key,
        // for example "Key=1,1 "; a count above the expected one shows a subscription added twice.
        var evenHandlerCount = this.GetEventHandlerSubscribeCounts();
        foreach (var hk in evenHandlerCount)
        {
            sb.Append($"{hk.Key}={string.Join(",", hk.Value)} ");
        }

        SKvmLogger.Debug(sb.ToString());
    }

    /// <summary>
    /// Returns false, after logging, on the first rule broken; Start then shuts down the logger
    /// and does not start.
    /// </summary>
    private bool CheckSkvmPort()
    {
        // With the defaults 5567, 5566 and 5568 every rule passes: the three differ and each lies
        // in 1024 to 49151. A NetworkPort of 80 fails the second rule, and equal read and write
        // ports fail the first before any range is checked.
        string invalidPortCheckResult;
        if (this.NetworkPort == this.NetworkWritePort ||
            this.NetworkPort == this.ContentTransferPort ||
            this.NetworkWritePort == this.ContentTransferPort)
        {
            invalidPortCheckResult = $"Network Port {this.NetworkPort}, Network Write Port {this.NetworkWritePort}, and Content Transfer Port {this.ContentTransferPort} must be different";
            SKvmLogger.Error(invalidPortCheckResult);
            return false;
        }

        if (this.NetworkPort < 1024 || this.NetworkPort > 49151)
        {
            invalidPortCheckResult = $"Network port {this.NetworkPort} must be 1024 to 49151";
            SKvmLogger.Error(invalidPortCheckResult);
            return false;
        }

        if (this.NetworkWritePort < 1024 || this.NetworkWritePort > 49151)
        {
            invalidPortCheckResult = $"Network write port {this.NetworkWritePort} must be 1024 to 49151";
            SKvmLogger.Error(invalidPortCheckResult);
            return false;
        }

        if (this.ContentTransferPort < 1024 || this.ContentTransferPort > 49151)
        {
            invalidPortCheckResult = $"Content Transfer port {this.ContentTransferPort} must be 1024 to 49151";
            SKvmLogger.Error(invalidPortCheckResult);
            return false;
        }

        return true;
    }

    /// <summary>
    /// The resource text has "XXXX" replaced by the write port and "YYYY" by the network port, so
    /// the defaults give 5566 and 5567; a null resource becomes an empty message, and the result
    /// goes out through Notified.
    /// </summary>
    private void NofityPortUsed()
    {
        var noticeMessage = GetResourceText("NetworkKVMPortUsed");
        noticeMessage = noticeMessage ?? "";
        noticeMessage = noticeMessage?.Replace("XXXX", this.NetworkWritePort.ToString());
        noticeMessage = noticeMessage?.Replace("YYYY", this.NetworkPort.ToString());
        this.HandleRemoteDisconnect(noticeMessage);
    }

    /// <summary>
    /// The preferred endpoint uses the interface whose id equals the stored scan interface id, else
    /// the first available interface, always with NetworkPort. With interfaces A and B and a stored
    /// id of B, B's address is used; with no interfaces PreferredEp is left unset here.
    /// </summary>
    private SeamlessKVM.Common.LocalClient CreateLocalClient()
    {
        var myClient = new SeamlessKVM.Common.LocalClient(this.GetLocalClientId(), _systemManager, _settings, this.GetLocalSystemClientId());
        myClient.MonitorWindow = _systemManager.PbpWindow;
        var availableInterfaces = NetworkUtils.GetInstance().GetAvailableNetworks();
        // Also resets scanNetworkInterfaceId from settings, discarding any interface chosen by an
        // earlier ScanDiscovery.
        scanNetworkInterfaceId = _settings.NetworkKvmScanInterfaceId;
        if (availableInterfaces.Count > 0)
        {
            foreach (var ifc in availableInterfaces)
            {
                if (ifc.Id == scanNetworkInterfaceId)
                {
                    myClient.PreferredEp = new IPEndPoint(ifc.IpAddress, this.NetworkPort);
                    return myClient;
                }
            }
            myClient.PreferredEp = new IPEndPoint(availableInterfaces[0].IpAddress, this.NetworkPort);
        }

        return myClient;
    }

    /// <summary>
    /// A blank stored id throws InvalidClusterException, which aborts the constructor or Start that
    /// asked for the local client.
    /// </summary>
    private string GetLocalClientId()
    {
        var localId = _settings.LocalClientId;
        if (string.IsNullOrWhiteSpace(localId)) throw new InvalidClusterException();

        return localId;
    }

    /// <summary>
    /// Same rule as GetLocalClientId, for the system client id.
    /// </summary>
    private string GetLocalSystemClientId()
    {
        var localId = _settings.LocalSystemClientId;
        if (string.IsNullOrWhiteSpace(localId)) throw new InvalidClusterException();

        return localId;
    }

    /// <summary>
    /// Resets the cluster to a new local-only cluster.
    /// </summary>
    public void ResumeNetwork()
    {
        // Hotkeys are read before Clear so ApplySettingsHotkeys can keep their timestamps. The new
        // name is checked against the recent-cluster store, the preferred monitor becomes the
        // local one, and the two flags are true only when the stored value is exactly "on".
        List<HotkeyInfo> hotkeyInfos = new List<HotkeyInfo>();
        lock (SyncLocks.CLUSTER)
        {
            hotkeyInfos = _cluster.GetHotkeyInfos();
            _cluster.Clear();
            _cluster.ClusterName = this.CreateClusterName();

            _cluster.preferMonitor = _cluster.Local.MonitorId;
            _cluster.AutoConnect = string.Equals(_settings.AutoConnectFunctionEnable, "on");
            _cluster.ContentTransferEnabled = string.Equals(_settings.ContentTransferFunctionEnable, "on");
        }

        // Called outside the lock because ApplySettingsHotkeys takes the lock itself for each
        // SetHotkey and also calls into the system manager and hotkey handler.
        this.ApplySettingsHotkeys(hotkeyInfos);
    }

    /// <summary>
    /// Like ResumeNetwork but keeps the cluster name, preferred monitor and feature flags as they
    /// are.
    /// </summary>
    public void ClearCluster()
    {
        List<HotkeyInfo> hotkeyInfos = new List<HotkeyInfo>();
        lock (SyncLocks.CLUSTER)
        {
            hotkeyInfos = _cluster.GetHotkeyInfos();
            _cluster.Clear();
        }

        this.ApplySettingsHotkeys(hotkeyInfos);
    }

    /// <summary>
    /// Only the two listed functions are restored. A stored hotkey that is null, empty or contains
    /// -1 is skipped. When the rebuilt entry equals the entry read before Clear once the old
    /// timestamp is copied onto it, that timestamp is kept; otherwise it gets the current one, so
    /// only real changes look newer to peers.
    /// </summary>
    private void ApplySettingsHotkeys(List<HotkeyInfo> hotkeyInfos)
    {
        if (_settings == null) return;
        var hotkeyfns = new List<HotkeyInfo.Types.HotkeyFuncTable>()
        {
            HotkeyInfo.Types.HotkeyFuncTable.UsbkvmtoggleInputSource,
            HotkeyInfo.Types.HotkeyFuncTable.KvmrestoreMouseCursor,
        };
        foreach (var hotkeyfn in hotkeyfns)
        {
            var hotkey = _settings.GetHotkey((int)hotkeyfn);
            if (hotkey != null && hotkey.Count > 0
            && !hotkey.Contains(-1))
            {
                // Stored settings hold key codes; they are turned into a key list and then into a
                // HotkeyInfo with a fresh timestamp that the comparison below may replace.
                HotkeyFormatUtils.ToKeyList(hotkey, out var keydata);
                var timestamp = WindowsTimestamp.GetInstance().Get();
                HotkeyFormatUtils.ToHotkeyInfo(keydata, hotkeyfn, timestamp, out var hotkeyInfo);

                var remoteHotkeyInfo = hotkeyInfos.Where(x => x.HotkeyFunc == hotkeyfn).FirstOrDefault();
                if (remoteHotkeyInfo !=null)
                {
                    hotkeyInfo.Timestamp = remoteHotkeyInfo.Timestamp;

                    if (!hotkeyInfo.Equals(remoteHotkeyInfo))
                    {
                        hotkeyInfo.Timestamp = timestamp;
                    }
                }

                // Only the cluster write needs the lock; the conversion and handler registration
                // below run outside it.
                lock (SyncLocks.CLUSTER)
                {
                    _cluster.SetHotkey(hotkeyfn, hotkeyInfo);   
                }

                // The converted form is what the local hotkey handler registers, so cluster data
                // and local hooks agree.
                _systemManager.HotkeyInfoToDDMHotkey(hotkeyInfo, out int hotkeygn, out var ddmhotkey);
                _hotkeyHandler?.SetHotkey(hotkeyInfo.HotkeyFunc, ddmhotkey);
            }
        }
    }

    /// <summary>
    /// Draws "TORRITIX_" plus four random alphanumeric characters until the recent-cluster store
    /// reports the name unused; the loop keeps going as long as every name drawn is taken.
    /// </summary>
    private string CreateClusterName()
    {
        while (true)
        {
            string name = "TORRITIX_" + RandomStringGenerator.GenerateAlphanumeric(4);
            if (!_settings.RecentClusterManager.RecClusterIsClusterNameExist(name))
            {
                return name;
            }
        }
    }

    private void StartMouseHooker()
    {
        // Order: mouse hook, raw listener created or rebuilt, shown, raw move events subscribed,
        // then keyboard hook. Each call adds one RawMouseMove subscription, which StopMouseHooker
        // removes.
        _localMouseHooker.Hook();
        // The raw listener handle is made on the first start, and disposed by Close in
        // StopMouseHooker, so after a stop it must be rebuilt here before Show is called.
        if (_localMouseRawListenerHandle == null || _localMouseRawListenerHandle.IsDisposed) _localMouseRawListenerHandle = new SeamlessKVM.Mouse.LocalRawMouseListenerHandle();
        _localMouseRawListenerHandle.Show();
        _localMouseRawListenerHandle.RawMouseMove += _localMouseHandler.OnRawMouseMove;
        _localKeyboardHooker.Hook();
    }

    /// <summary>
    /// Stop SeamlessKVM client.
    /// </summary>
    public void Stop()
    {
        // Like Start, Stop can be called repeatedly; a second call only logs.
        if (!Running)
        {
            SKvmLogger.Debug("SKVM already stopped");
            return;
        }

        // Services are stopped while Running is still true; Running is cleared before the
        // subscriptions go, so handlers fired during removal see a stopped controller.
        this.DoStop();
        this.CloseWizard();

        Running = false;
        this.RemoveInternalEvents();

        // The UI task and resume helper stop before Stopped is raised, and the logger shuts down
        // last so all stop messages are written.
        _doUpdateUiTask.Stop();
        ResumeHelper.GetInstance().Stop();
        this.Stopped?.Invoke(this, null);

        SKvmLogger.Info("SKVM stopped");
        SKvmLogger.Shutdown();
    }

    private void RemoveInternalEvents()
    {
        // Removal only matches the handler instances subscribed in Start. Start creates a new
        // ClusterEventHandler each time, so this must run before the next Start replaces
        // _internalEventsHandler.
        _cluster.OnActiveClientChanged -= _internalEventsHandler.OnActiveChanged;
        _cluster.OnRemoteClientRemoved -= _internalEventsHandler.OnRemoteClientRemoved;
        _cluster.OnArrangementChanged -= _internalEventsHandler.OnArrangementChanged;
        _cluster.OnSetupTypeChanged -= this.OnClusterSetupTypeChanged;
        _cluster.OnHotkeyChanged -= this.OnClusterHotkeyChanged;
        _cluster.OnHotkeyChangedWithoutSyncHotkey -= this.OnClusterHotkeyChangedWithoutSyncHotkey;
        _cluster.OnContentTransferEnabledChanged -= this.OnContentTransferEnabledChanged;

        _systemManager.Disconnect -= _internalEventsHandler.OnClusterRefreshRequested;
        _systemManager.DisplayChanged -= _internalEventsHandler.OnDisplayChanged;
        _systemManager.UpdateAll -= _internalEventsHandler.OnUpdateAllPositions;
        _systemManager.NetworkChanged -= this.OnNetworkItemChanged;

        _systemManager.SOLTARIXConnectChanged -= this.OnSOLTARIXConnectChanged;
        _systemManager.SOLTARIXMonitorInfoGot -= this.OnSOLTARIXMonitorInfoGot;
        _systemManager.SOLTARIXReady -= this.OnSOLTARIXReady;

        // Discovery, download and connection subscriptions are undone here too, even when Start
        // failed before adding some of them.
        _discoveryManager.OnSecurityLockChanged -= _securityManager.OnSecurityLockChanged;

        _downloadManager.Downloading -= this.HandleDownloading;
        _downloadManager.OverwritePrompt -= this.HandleOverwritePrompt;
        _remoteConnectionManager.RemoteConnectionStarted -= _internalEventsHandler.OnRemoteStatusChanged;

        // Mirrors the hotkey subscriptions made at the end of a successful Start.
        if (_hotkeyHandler != null)
        {
            _hotkeyHandler.HotkeyPressed -= OnHotkeyPressed;
            _hotkeyHandler.DoHotkey -= OnDoHotkey;
        }
    }

    private void DoStop()
    {
        // Cancels any running resume first so it cannot reconnect while the rest is shut down.
        this.StartDiscovery();
        WindowsClipboard.GetInstance()?.StopHook();
        // Sends the disconnect to every peer and waits for responses before the listener and
        // services are closed below.
        this.UpdateRecentClusters();
        _shareMouseServiceConnection?.Stop();
        _remoteConnectionManager.StopListen();
        _downloadManager.Stop();
        _downloadServer.Stop();
        // Keys are reset after the connections are gone, and the cluster is cleared last before
        // the cursor is shown again.
        _securityManager.ResetKeys();
        _discoveryManager.Stop();
        _cluster.Clear();
        NativeMouse.ShowMouseCursor();
    }

    /// <summary>
    /// Stop connection to remote client.
    /// </summary>
    public void UpdateRecentClusters()
    {
        // Builds a disconnect naming the local client as the one leaving, reason UserRequest, and
        // sends it to every connection, waiting for responses; StopDiscovery then cancels pending
        // connection retries.
        var stopCommand = CommandFactory.CreateDisconnect(
            _cluster.ClusterId,
            _cluster.Local.ClientId,
            SeamlessKVM.Common.Proto.CommandDisconnect.Types.DisconnectReason.UserRequest, _cluster.Local.ClientId);
        _remoteConnectionManager.SendAllandWaitResponseforDissconnect(stopCommand);
        this.StopDiscovery();
    }

    private void StopMouseHooker()
    {
        // Mouse unhooking and closing the raw listener run later on the WPF dispatcher, while the
        // keyboard is unhooked at once on the calling thread, so the keyboard can be released
        // first. Application.Current must exist.
        System.Windows.Application.Current.Dispatcher.BeginInvoke(
            System.Windows.Threading.DispatcherPriority.Normal,
            new Action(() =>
            {
                _localMouseHooker.Unhook();
                _localMouseRawListenerHandle.RawMouseMove -= _localMouseHandler.OnRawMouseMove;
                _localMouseRawListenerHandle?.Close();
            }));
        _localKeyboardHooker.Unhook();
    }

    /// <summary>
    /// Connect to remote and gather information.
    /// </summary>
    /// <param name="clientIpAddress">IP address of remote client to connect.</param>
    /// <param name="setup">Type of monitors setup.</param>
    /// <param name="invokeWindow">Main window of the client to connect.</param>
    /// <param name="isSource">Whether the ID of the monitor input is required.</param>
    /// <param name="cancellationTokenSource">Control whether the connection has been canceled.</param>
    /// <param name="isSystem">whether the monitor is in system mode and does not support DC power.</param>
    /// <param name="hasDDCCI">Whether the Monitor supports DDCCI.</param>
    /// <param name="clientId">Client id</param>
    public Exception StartSetup(
        IPAddress clientIpAddress,
        SetupType setup,
        bool invokeWindow = false,
        bool isSource = false,
        System.Threading.CancellationTokenSource cancellationTokenSource = null,
        bool isSystem = false,
        bool hasDDCCI = false,
        string clientId = "")
    {
        // Unlike TryConnectToIp, an invalid setup or an address belonging to this machine is
        // thrown, not returned.
        if (setup == SetupType.Invalid) throw new ArgumentException("Invalid setup");

        // The peer is always reached on this machine's NetworkPort.
        IPEndPoint endpoint = new IPEndPoint(clientIpAddress, NetworkPort);
        if (IsInvalidIP(endpoint))
        {
            throw new ConnectLocalhostException();
        }

        // The current cluster id and timestamp travel with the request so the peer can compare
        // clusters.
        var connectTask = _remoteConnectionManager.EnqueueNewConnectTask(
            endpoint,
            setup,
            _cluster.ClusterId,
            _cluster.ClusterTimestamp,
            invokeWindow,
            isSource,
            cancellationTokenSource,
            isSystem,
            hasDDCCI,
            clientId);

        // The delayed UI update is queued before blocking on connectTask.Result; the call returns
        // the exception the connect task yields.
        this.CloseWizard();
        return connectTask.Result;
    }

    /// <summary>
    /// Connect to remote and gather information.
    /// </summary>
    /// <param name="clientIpAddress">IP address of remote client to connect.</param>
    /// <param name="setup">Type of monitors setup.</param>
    /// <param name="invokeWindow">Main window of the client to connect.</param>
    /// <param name="isSource">Whether the ID of the monitor input is required.</param>
    /// <param name="isSystem">whether the monitor is in system mode.</param>
    public Exception TryConnectToIp(
        IPAddress clientIpAddress,
        SetupType setup,
        bool invokeWindow = false,
        bool isSource = true,
        bool isSystem = false)
    {
        // An invalid setup still throws, but a local or loopback address is returned as a
        // ConnectLocalhostException.
        if (setup == SetupType.Invalid) throw new ArgumentException("Invalid setup");

        IPEndPoint endpoint = new IPEndPoint(clientIpAddress, NetworkPort);
        if (IsInvalidIP(endpoint))
        {
            return new ConnectLocalhostException();
        }

        // Enqueued with invokeWindow true, isSource false, no cancellation source, hasDDCCI false
        // and an empty client id; only setup and isSystem come from the caller.
        var connectTask = _remoteConnectionManager.EnqueueNewConnectTask(
           endpoint,
           setup,
           _cluster.ClusterId,
           _cluster.ClusterTimestamp,
           true,
           false,
           null,
           isSystem,
           false,
           "");

        this.CloseWizard();
        return connectTask.Result;
    }

    /// <summary>
    /// Reconnect to remote client by the id
    /// </summary>
    /// <param name="clientId"> the client id need to reconnect.</param>
    /// <param name="invokeWindow"> whether invoke window.</param>
    /// <param name="isSource"> Whether the ID of the monitor input is required.</param>
    public Exception CreateError(string clientId, bool invokeWindow = false, bool isSource = false)
    {
        // Reconnects a known remote and returns the outcome as an exception or null. The local id,
        // an unknown remote or a handled failure return null; a missing cluster id or Offline
        // setup returns InvalidOperationException.
        SetupType setup = SetupType.Invalid;
        string clusterId = string.Empty;
        long clusterTimestamp = 0;
        RemoteClient client = null;
        // Setup, cluster id and timestamp are copied under the lock so the slow network steps
        // below run without holding it.
        lock (SyncLocks.CLUSTER)
        {
            if (_cluster.isLocalClient(clientId))
            {
                SKvmLogger.Warning("No need to reconnect local id, request ignored");
                return null;
            }

            if (string.IsNullOrWhiteSpace(_cluster.ClusterId) || _cluster.Setup == SetupType.Offline)
            {
                return new InvalidOperationException("Can't reconnect with no cluster data");
            }

            client = _cluster.GetRemote(clientId);
            if (client == null)
            {
                return null;
            }

            setup = _cluster.Setup;
            clusterId = _cluster.ClusterId;
            clusterTimestamp = _cluster.ClusterTimestamp;
        }

        IPAddress peerAddress = null;
        try
        {
            // Lets a running scan finish first so ScanForClients below sees its full result.
            ExitApplication();

            var clients = ScanForClients();
            if (clients.Count > 0)
            {
                // A scanned entry counts as the target when the cluster's compare says its id
                // matches; only then is DNS used.
                var testclient = clients.Find(x => this.GetCluster().compare(x.ClientId, clientId));
                if (testclient != null)
                {
                    peerAddress = testclient.IpAddress;
                }
            }

            if (peerAddress != null)
            {
                // The client name is resolved and the last IPv4 address in the list replaces the
                // scanned one, since the loop keeps overwriting peerAddress.
                IPHostEntry hostEntry = Dns.GetHostEntry(client.ClientName);
                foreach (IPAddress address in hostEntry.AddressList)
                {
                    if (address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        peerAddress = address;
                        SKvmLogger.Debug("Request client info from ip=" +
                            SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.IP, address) }));
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // DNS or scan errors are only logged; the stored endpoint is then used unchanged.
            SKvmLogger.Error(ex, "Request client info from dns fail");
        }

        IPEndPoint endpoint = null;

        if (peerAddress != null)
        {
            // The probe keeps the remote's stored port and replaces only the address.
            endpoint = new IPEndPoint(peerAddress, client.Ep.Port);
            try
            {
                // A HelloResponse to the probe proves the new address reaches the peer, so the
                // client's endpoint is switched to it.
                BaseClusterCommand clusterCommand = _remoteConnectionManager.GetHelloResponse(endpoint, SetupType.MultipleDisplays);
                if (clusterCommand.Type == BaseClusterCommand.Types.Type.HelloResponse)
                {
                    client.Ep = endpoint;
                }
            }
            catch (Exception ex)
            {
                SKvmLogger.Error(ex, "Try Dns get " + client.ClientName + " Ip fail");
            }
        }

        // The endpoint is checked again because the probe may have replaced it.
        if (IsInvalidIP(client.Ep))
        {
            return new ConnectLocalhostException();
        }

        Exception result;
        try
        {
            // The reconnect is enqueued with isSystem and hasDDCCI both true and the target client
            // id.
            var connectTask = _remoteConnectionManager.EnqueueNewConnectTask(
                client.Ep,
                setup,
                clusterId,
                clusterTimestamp,
                invokeWindow,
                isSource,
                null,
                true,
                true,
                clientId);

            // A WrongClientException means another device answered at that address; a fresh scan
            // on the last scan interface finds the target's current address for one retry.
            if (connectTask.Result is WrongClientException)
            {
                // Scan again and retry with the newly found address
                this.SetStatusText(scanNetworkInterfaceId);
                ExitApplication();
                var foundClients = ScanForClients();
                if (foundClients.Count > 0)
                {
                    var found = foundClients.Find(x => this.GetCluster().compare(x.ClientId, clientId));
                    if (found != null)
                    {
                        endpoint = new IPEndPoint(found.IpAddress, client.Ep.Port);
                        var retryTask = _remoteConnectionManager.EnqueueNewConnectTask(
                            endpoint,
                            setup,
                            clusterId,
                            clusterTimestamp,
                            invokeWindow,
                            isSource,
                            null,
                            true,
                            true,
                            clientId);
                        return retryTask.Result;
                    }

                    // A scan that does not contain the target, or that finds nobody, ends as a
                    // timeout.
                    return new ConnectTimeoutException();
                }

                return new ConnectTimeoutException();
            }

            result = connectTask.Result;
        }
        catch (ClientNotExistException)
        {
            // The peer no longer knows this client: the cluster is removed from the store, the UI
            // is told with "NetworkKVMClusterRemovedByTimestamps", and a fresh local cluster is
            // started.
            SKvmLogger.Debug("ClientNotExist Remove Cluster");
            this.ShowMessage(clusterId);
            this.HandleRemoteDisconnect("NetworkKVMClusterRemovedByTimestamps");
            this.ResumeNetwork();
            return null;
        }
        catch (TimeoutException ex)
        {
            SKvmLogger.Error(ex, "Reconnect fail");
            return null;
        }

        return result;
    }

    /// <summary>
    /// Set remote connection.
    /// </summary>
    /// <param name="id">Remote client's ID.</param>
    /// <param name="conn">Remote connection.</param>
    public void RegisterConnection(string id, IRemoteConnection conn)
    {
        // Only RemoteConnection instances get the request and close handlers and are registered;
        // any other implementation returns before SetConnection.
        lock (SyncLocks.CLUSTER)
        {
            SKvmLogger.Debug("Set remote connection clientId=" +
                SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClientID, id) }));
            if (!(conn is RemoteConnection remoteconn)) return;

            remoteconn.OnRequestReceived += _internalEventsHandler.ForwardRequest;
            remoteconn.OnClosed += _internalEventsHandler.OnConnectionClosed;

            var client = _cluster.GetRemote(id);
            if (client != null)
            {
                double version;
                // The protocol version is read as a decimal with the invariant culture: "5.1" and
                // "5.2" enable move commands, "5.0" does not, and "5.10" parses as 5.1 and also
                // enables them.
                if (double.TryParse($"{client.ProtocolMajorVersion}.{client.ProtocolMinorVersion}", System.Globalization.CultureInfo.InvariantCulture, out version))
                {
                    remoteconn.SetMoveCommandStatus(version >= 5.1);
                }
                else
                {
                    SKvmLogger.Warning($"Try parse version {client.ProtocolMajorVersion}.{client.ProtocolMinorVersion} failed");
                }
            }

            // Registered last, after the handlers are attached, so no request arrives on a
            // connection without a handler.
            _remoteConnectionManager.SetConnection(id, conn);
        }

        // Called outside the lock, because it raises a UI event.
        this.NotifyClusterOnlineIfNecessary();
        CloseWizard();
    }

    /// <summary>
    /// Shows the service-started notice only once per stored settings: an unset (default) timestamp
    /// means never shown, and the time is stored before the notice is raised.
    /// </summary>
    private void NotifyClusterOnlineIfNecessary()
    {
        var invotedTime = _settings.ClusterOnlineNotificationTime;
        if (invotedTime != default(DateTime))
        {
            SKvmLogger.Debug($"Skip notify cluster online notification, invoked time {invotedTime}");
            return;
        }

        _settings.ClusterOnlineNotificationTime = DateTime.Now;
        this.HandleRemoteDisconnect("NetworkKVMServiceStarted");
    }

    /// <summary>
    /// Add new cluster setup data.
    /// </summary>
    /// <param name="state">Cluster state.</param>
    /// <param name="data">Cluster setup data.</param>
    /// <param name="preferred">Preferred local endpoint.</param>
    public void ApplyClusterState(ClusterState state, ClusterData data, System.Net.IPEndPoint preferred)
    {
        // A differing cluster id means switching clusters, so the cluster is reinitialized first;
        // the two-argument overload then checks the id again and that the local client is listed.
        lock (SyncLocks.CLUSTER)
        {
            if (_cluster.ClusterId != state.ClusterId)
            {
                _cluster.InitCluster(state.ClusterId, data.ClusterName, state.Setup, preferred);
            }
            ApplyClusterState(state, data);
            // Re-applies the current active term and client after the new state is loaded.
            _cluster.SetActive(_cluster.ActiveTerm, _cluster.ActiveClientId);
            // The cluster is saved, a delayed UI update queued and ClusterStatusUpdated raised,
            // all still under the lock.
            _settings.RecentClusterManager.RecClusterSaveCluster(_cluster);
            CloseWizard();
            RaiseClusterStatusUpdated();
        }
    }


    /// <summary>
    /// Add new cluster setup data.
    /// </summary>
    /// <param name="state">Cluster state.</param>
    /// <param name="data">Cluster setup data.</param>
    public void ApplyClusterState(ClusterState state, ClusterData data)
    {
        // Throws WrongClusterException for a different cluster and InvalidClusterException when
        // the state does not list this machine; nothing is changed or saved in either case.
        lock (SyncLocks.CLUSTER)
        {
            if (_cluster.ClusterId != state.ClusterId) throw new WrongClusterException();
            if (!this.CheckLocalClientInCluster(state)) throw new InvalidClusterException();
            _cluster.SetClusterAll(state, data, NetworkPort);
            _settings.RecentClusterManager.RecClusterSaveCluster(_cluster);
        }
    }

    /// <summary>
    /// Add new cluster data.
    /// </summary>
    /// <param name="data">Cluster data.</param>
    public void SetClusterData(ClusterData data)
    {
        // Only the cluster id is checked here; data carries no client list to check the local
        // client against.
        lock (SyncLocks.CLUSTER)
        {
            if (_cluster.ClusterId != data.ClusterId) throw new WrongClusterException();
            _cluster.SetClusterData(data, NetworkPort);
            _settings.RecentClusterManager.RecClusterSaveCluster(_cluster);
        }
    }

    /// <summary>
    /// Add new cluster state.
    /// </summary>
    /// <param name="state">Cluster state.</param>
    public void SetClusterState(ClusterState state)
    {
        // Same checks as ApplyClusterState before only the state half is applied and saved.
        lock (SyncLocks.CLUSTER)
        {
            if (_cluster.ClusterId != state.ClusterId) throw new WrongClusterException();
            if (!this.CheckLocalClientInCluster(state)) throw new InvalidClusterException();
            _cluster.SetClusterState(state, NetworkPort);
            _settings.RecentClusterManager.RecClusterSaveCluster(_cluster);
        }
    }

    /// <summary>
    /// True when any listed client is the local one; an empty client list gives false, which makes
    /// the callers throw.
    /// </summary>
    private bool CheckLocalClientInCluster(ClusterState state)
    {
        bool result = false;
        foreach (var c in state.Clients)
            if (_cluster.isLocalClient(c.ClientId))
                result = true;
        return result;
    }

    /// <summary>
    /// Update UI stuff with delay.
    /// </summary>
    public void CloseWizard()
    {
        // Does not touch the UI itself; it queues a delayed update with the UI task, and is a
        // no-op before that task exists.
        _doUpdateUiTask?.RegisterTask();
    }

    /// <summary>
    /// Update ui now
    /// </summary>
    public void ApplyNetworkSettings()
    {
        // Immediate counterpart of CloseWizard, raising StatusUpdated.
        var uiStatus = this.BuildUiStatus();
        if (uiStatus != null) StatusUpdated?.Invoke(this, uiStatus);
    }

    public void RaiseClusterStatusUpdated()
    {
        var uiStatus = this.BuildUiStatus();
        if (uiStatus != null) ClusterStatusUpdated?.Invoke(this, uiStatus);
    }

    /// <summary>
    /// Handles identification locally.
    /// </summary>
    public void ShowMainWindow()
    {
        // Builds and raises the status under the cluster lock, so the UI sees a consistent
        // snapshot.
        lock (SyncLocks.CLUSTER)
        {
            if (!DDMRunning) return;

            SKvmLogger.Debug("Handle Identify");
            var uiStatus = this.BuildUiStatus();
            Identify?.Invoke(this, uiStatus);
        }
    }

    /// <summary>
    /// Handles notify error locally.
    /// </summary>
    /// <param name="errorType">error type.</param>
    public void ReportError(ErrorType errorType)
    {
        // Only ClipboardDataExceededMaxSize reaches the UI, as "ERRClipboardSizeExceed"; other
        // error types are only logged.
        SKvmLogger.Debug("Handle notify error");
        if (errorType == ErrorType.ClipboardDataExceededMaxSize)
        {
            this.HandleRemoteDisconnect("ERRClipboardSizeExceed");
        }
    }

    /// <summary>
    /// Send indentify commands to all remote monitors.
    /// </summary>
    public void SendIdentify()
    {
        SKvmLogger.Debug("send identify");

        var identificationCommand = CommandFactory.CreateIdentify();

        // Sent to every remote id the cluster lists, whether or not it is connected right now.
        var remoteIds = _cluster.GetRemoteClientIds();
        foreach (var id in remoteIds)
            _remoteConnectionManager.Send(id, identificationCommand);

        var uiStatus = this.BuildUiStatus();

        Identify?.Invoke(this, uiStatus);
    }

    /// <summary>
    /// Update and get SKVM UI status.
    /// </summary>
    /// <returns>SKVM UI status.</returns>
    public SKvmStatusForUi BuildUiStatus()
    {
        // Returns null while DDMRunning is false. Otherwise it starts from the cluster's own
        // status, marks each non-local entry online when a connection exists for it, and adds the
        // PBP layout and the combined rotation.
        lock (SyncLocks.CLUSTER)
        {
            if (!DDMRunning) return null;

            SKvmLogger.Debug("Update UI");
            var status = new SKvmStatusForUi();
            if (_cluster != null)
            {
                SKvmLogger.Debug(_cluster.ToString());
                status = _cluster.GetUiStatus();
            }

            status.PxPMode = _systemManager.PbpLayout;

            // Update remote online status
            var onlineRemotes = new List<string>();
            foreach (var item in status.Clients)
            {
                if (!item.IsLocal && _remoteConnectionManager.Exist(item.Id))
                {
                    item.IsOnline = true;
                    onlineRemotes.Add(item.Id);
                }
            }

            status.MonitorRotation = this.GetMonitorRotation();
            var omr = onlineRemotes.ConvertAll((input) =>
                SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClientID, input) }));
            SKvmLogger.Debug("Online remotes = [" + string.Join(", ", omr) + "]");
            SKvmLogger.Debug($"MonitorRotation={status.MonitorRotation}");
            return status;
        }
    }

    /// <summary>
    /// Handles start drag.
    /// </summary>
    /// <param name="dragData">Drag data to send to remote.</param>
    public void HandleDragData(DragData dragData)
    {
        // A null start-drag command is not sent; otherwise it goes only to the active client.
        lock (SyncLocks.CLUSTER)
        {
            BaseClusterCommand dragcmd = dragData.CreateStartDragCommand(_cluster.ClusterId);
            if (dragcmd != null)
                _remoteConnectionManager.Send(_cluster.ActiveClientId, dragcmd);
        }
    }

    /// <summary>
    /// Send keyboard event to remote monitor.
    /// </summary>
    /// <param name="type">Key pressed action.</param>
    /// <param name="key">Key event data.</param>
    public void SendKeyboardCommand(CommandKeyboard.Types.SubType type, Keys key)
    {
        lock (SyncLocks.CLUSTER)
        {
            // Unmappable keys are logged and dropped rather than sent as an invalid key.
            VirtualKey virtualKey = _keyMapper.GetVirtualKey(key);
            if (virtualKey != VirtualKey.InvalidKey)
            {
                BaseClusterCommand cmd = CommandFactory.CreateKeyboard(_cluster.ClusterId, type, virtualKey);
                _remoteConnectionManager.Send(_cluster.ActiveClientId, cmd);
            }
            else
            {
                SKvmLogger.Error($"Failed to map win key to kvm key winKey={key}");
            }
        }
    }

    /// <summary>
    /// send mouse event to remote monitor.
    /// </summary>
    /// <param name="type">Moise action.</param>
    /// <param name="deltax">Mouse movement in x axis.</param>
    /// <param name="deltay">Mouse movement in y axis.</param>
    /// <param name="wheels">Wheel movement in y axis.</param>
    public void SendMouseCommand(CommandMouse.Types.SubType type, int deltax, int deltay,
        int wheels)
    {
        lock (SyncLocks.CLUSTER)
        {
            // Deltas and wheel values pass through unchanged to the active client.
            BaseClusterCommand cmd = CommandFactory.CreateMouse(_cluster.ClusterId, type, deltax, deltay, wheels);
            _remoteConnectionManager.Send(_cluster.ActiveClientId, cmd);
        }
    }

    /// <summary>
    /// Handles mouse crossing the boundary to other monitor.
    /// </summary>
    /// <param name="newActiveId">New active monitor's ID.</param>
    /// <param name="hitRatioX">Cross ratio in x axis (0,1).</param>
    /// <param name="hitRatioY">Cross ratio in y axis (0,1).</param>
    public void SetPointerPosition(string newActiveId, float hitRatioX, float hitRatioY)
    {
        lock (SyncLocks.CLUSTER)
        {
            // Ignored when the cluster is not active or no target is named.
            if (!_cluster.IsActive() || string.IsNullOrWhiteSpace(newActiveId)) return;

            SKvmLogger.Debug("Change active by Mouse crossing newActiveId=" +
                SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClientID, newActiveId) }));
            this.ChangeActive(CommandSetActive.Types.ActiveReason.MouseCrossing, newActiveId, hitRatioX, hitRatioY);
        }
    }

    /// <summary>
    /// Switches the active client and tells the peers. An offline target, or one that is already
    /// active, is refused, except that ChangeSource re-sends even when the target is already
    /// active. With term 7 a successful send activates the target at term 8; if the send fails and
    /// the target is remote, control goes back to the local client at term 8.
    /// </summary>
    private void ChangeActive(CommandSetActive.Types.ActiveReason reason, string newActiveClientId, float hitRatioX, float hitRatioY)
    {
        // A clipboard change made while content transfer is off cannot follow the pointer, so the
        // user is told with "ERRContentTransferDisable".
        if (!WindowsClipboard.Enable && WindowsClipboard.HasChangedByExternalApp)
        {
            this.HandleRemoteDisconnect("ERRContentTransferDisable");
        }

        var isTargetClientIdOffline = !this.IsClientConnected(newActiveClientId);
        var isTargetDeviceAlreadyActive = _cluster.ActiveClientId == newActiveClientId;
        isTargetDeviceAlreadyActive = reason == CommandSetActive.Types.ActiveReason.ChangeSource ? false : isTargetDeviceAlreadyActive;

        if (isTargetClientIdOffline | isTargetDeviceAlreadyActive)
        {
            SKvmLogger.Error("ChangeActive: target offline or target already active");
            return;
        }

        // if target KVM is a remote device, local device release control/alt/shift
        if (!_cluster.isLocalClient(newActiveClientId))
        {
            // Modifiers still held locally are released before input goes to a remote machine.
            this.ForceKvmReleaseControlAltShiftKey();
        }

        // Send command
        BaseClusterCommand changeActiveCmd = CommandFactory.CreateSetActive(_cluster.ClusterId, _cluster.Local.ClientId,
            newActiveClientId, reason, hitRatioX, hitRatioY, _cluster.ActiveTerm);

        // SendAll reports failure for the whole broadcast; a failure with a local target falls to
        // the else branch and still activates the local client.
        if (!_remoteConnectionManager.SendAll(changeActiveCmd) && newActiveClientId != _cluster.Local.ClientId)
        {
            // if send failed, revert back global active client id to local client id forcedly
            _cluster.SetActive(_cluster.ActiveTerm + 1, _cluster.Local.ClientId);
        }
        else
        {
            if (!_cluster.isLocalClient(newActiveClientId))
            {
                if (_cluster.ContentTransferEnabled)
                {
                    if (System.Windows.Application.Current != null)
                    {
                        // The clipboard is read on the WPF dispatcher when an application object
                        // exists, and on this thread otherwise.
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(
                            System.Windows.Threading.DispatcherPriority.Normal,
                            new Action(() => this.SyncClipboard(newActiveClientId)));
                    }
                    else
                        this.SyncClipboard(newActiveClientId);
                }
            }

            _cluster.SetActive(_cluster.ActiveTerm + 1, newActiveClientId);
        }
    }

    private void ForceKvmReleaseControlAltShiftKey()
    {
        // Control.ModifierKeys gives the current modifier state; each held modifier is released
        // through the injector with the key codes the log lines name as control, alt and shift.
        var ctrlKeyPressed = (Control.ModifierKeys & Keys.Control) == Keys.Control;
        var altKeyPressed = (Control.ModifierKeys & Keys.Alt) == Keys.Alt;
        var shiftKeyPressed = (Control.ModifierKeys & Keys.Shift) == Keys.Shift;
        if (ctrlKeyPressed)
        {
            KeyboardInjector.ReleaseKey(17);
            SKvmLogger.Debug("Force release control key before mouse crossing");
        }

        if (altKeyPressed)
        {
            KeyboardInjector.ReleaseKey(18);
            SKvmLogger.Debug("Force release alt key before mouse crossing");
        }

        if (shiftKeyPressed)
        {
            KeyboardInjector.ReleaseKey(16);
            SKvmLogger.Debug("Force release shift key before mouse crossing");
        }
    }

    /// <summary>
    /// Handles hotkey press event.
    /// </summary>
    /// <param name="hotkeyPressed">Pressed hotkey.</param>
    public void SwitchToSource(int hotkeyPressed)
    {
        // Hotkey 0 means the local machine, any other value n means position n-1 in the
        // multiple-displays arrangement, so hotkey 1 selects position 0; an empty result stops
        // here.
        string newActiveId = null;
        lock (SyncLocks.CLUSTER)
        {
            if (hotkeyPressed == 0)
            {
                newActiveId = _cluster.Local.ClientId;
            }
            else
            {
                newActiveId = _cluster.GetClientIdByMultipleDisplaysPosition(hotkeyPressed - 1);
            }
        }

        if (string.IsNullOrWhiteSpace(newActiveId)) return;
        SKvmLogger.Debug("Change active by hotkey newActiveId=" +
            SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClientID, newActiveId) }));

        lock (SyncLocks.CLUSTER)
        {
            // The lock is taken three separate times so the cursor and display calls below run
            // without holding it.
            this.ChangeActive(CommandSetActive.Types.ActiveReason.Hotkey, newActiveId, 0.5f, 0.5f);
        }

        bool isLocalClient = false;
        int pbpWindow = 0;
        lock (SyncLocks.CLUSTER)
        {
            isLocalClient = _cluster.isLocalClient(newActiveId);
            pbpWindow = _cluster.Local.MonitorWindow;
        }

        if (isLocalClient)
        {
            // Only when no PBP layout is active and the local window is not 0 may the primary
            // source be changed, and only when the selected monitor is the primary one.
            if (_systemManager.PbpLayout == 0 && pbpWindow != 0)
            {
                // 检查是否为主屏
                var dpiInfos = PositionManager.GetInstance().GetDpiInfos();
                // Without monitor info the method returns early, which also skips the cursor move
                // below.
                if (dpiInfos == null || dpiInfos.Count <= 0)
                {
                    SKvmLogger.Debug($"ChangeActiveByHotkey null dpiInfos");
                    return;
                }

                var primary = dpiInfos.FirstOrDefault(x => x.primary);
                if (primary == null)
                {
                    SKvmLogger.Debug($"ChangeActiveByHotkey no primary, use dpiInfos[0]");
                    primary = dpiInfos[0];
                }

                // 获取当前屏幕
                var now = PositionManager.GetInstance().GetSelectedMonitorDpiInfos();
                if (now == null)
                {
                    SKvmLogger.Debug($"ChangeActiveByHotkey no selected, use dpiInfos[0]");
                    now = dpiInfos[0];
                }

                if (primary.deviceName == now.deviceName)
                {
                    _systemManager.SetMainSource(_cluster.Local.MonitorSource);
                }
            }

            // The cursor is placed at the centre of the primary monitor and made visible again.
            CursorPositioner.MoveToStartPositionPrimaryMonitor(0.5f, 0.5f, _shareMouseServiceConnection);
            NativeMouse.ShowMouseCursor();
        }
    }

    /// <summary>
    /// Sends the local clipboard to peers when content transfer allows it and another app changed
    /// it. The external-change flag is cleared on the skip, oversize and send paths.
    /// </summary>
    private void SyncClipboard(string targetClientId)
    {
        if (!WindowsClipboard.Enable || !WindowsClipboard.HasChangedByExternalApp)
        {
            SKvmLogger.Debug($"SyncClipboard: WindowsClipboard.Enable={WindowsClipboard.Enable} WindowsClipboard.HasChangedByExternalApp={WindowsClipboard.HasChangedByExternalApp} do nothing");
            WindowsClipboard.HasChangedByExternalApp = false;
            return;
        }

        var data = ClipboardData.From(WindowsClipboard.Instance, _cluster.Local.ClientId);
        if (data != null)
        {
            var command = data.CreateSyncClipboardCommand(_cluster.Local.ClientId);
            if (command != null)
            {
                SKvmLogger.Debug($"BaseClusterCommand.SyncClipboard.Content size={command.SyncClipboard.Content.CalculateSize()}");
                // A serialized content size above 26214400 bytes is not sent; only the target
                // client gets a ClipboardDataExceededMaxSize error, which its ReportError turns
                // into a notice.
                if (command.SyncClipboard.Content.CalculateSize() > 26214400)
                {
                    BaseClusterCommand cmd = CommandFactory.CreateNotifyError(
                        _cluster.ClusterId,
                        _cluster.Local.ClientId,
                        ErrorType.ClipboardDataExceededMaxSize);
                    _remoteConnectionManager.Send(targetClientId, cmd);
                    WindowsClipboard.HasChangedByExternalApp = false;
                    return;
                }
                else
                {
                    SKvmLogger.Debug("Update clipboard to other nodes");
                    // A clipboard that fits goes to every connection, not only the target.
                    _remoteConnectionManager.SendAll(command);
                    WindowsClipboard.HasChangedByExternalApp = false;
                    if (command.SyncClipboard != null
                        && command.SyncClipboard.Content != null
                        && command.SyncClipboard.Content.Files != null)
                    {
                        // Each shared file or folder is handed to the download server, so peers
                        // can fetch the paths just announced.
                        List<FileItem> whiteList = new List<FileItem>();
                        foreach (var item in command.SyncClipboard.Content.Files)
                        {
                            FileItem file = new FileItem();
                            file.Path = item.SourcePath;
                            file.Name = item.Name;
                            file.isDirectory = item.IsDirectory;
                            whiteList.Add(file);
                        }
                        _downloadServer.SetWhiteListPaths(whiteList);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Send command to remote client.
    /// </summary>
    /// <param name="clientId">Remote client's id.</param>
    /// <param name="cmd">Command to send.</param>
    public void SendClusterCommand(string clientId, BaseClusterCommand cmd)
    {
        lock (SyncLocks.CLUSTER)
        {
            _remoteConnectionManager.Send(clientId, cmd);
        }
    }

    /// <summary>
    /// Asks every monitor in cluster to disconnect and removes it.
    /// </summary>
    public async Task DisconnectAllRemotesAsync()
    {
        // The id list is read without the lock; one task per remote tells the others, asks the
        // remote itself to leave, ignoring the answer, and removes its connection, all in
        // parallel.
        List<Task> tasks = new();

        // Should tell everyone, even the computer which is offline for wake up.
        foreach (var clientId in _cluster.GetRemoteClientIds())
        {
            var task = Task.Run(() =>
            {
                this.NotifyOthersOfDisconnect(clientId);
                this.IsClientOnline(clientId);
                this.RemoveClient(clientId);
            });
            tasks.Add(task);
        }

        // Wait for all the tasks to finish before proceeding
        await Task.WhenAll(tasks);
    }

    /// <summary>
    /// Tells the other monitors that a monitor will be asked to disconnect.
    /// </summary>
    /// <param name="clientId">Monitor which will disconnect.</param>
    public void NotifyOthersOfDisconnect(string clientId)
    {
        // Every other remote gets a disconnect naming clientId as the leaver; the target itself is
        // skipped, and IsClientOnline asks it directly.
        List<string> remoteIds = new List<string>();
        lock (SyncLocks.CLUSTER)
        {
            remoteIds = _cluster.GetRemoteClientIds();
        }

        var leaveClusterCmd = CommandFactory.CreateDisconnect(
            _cluster.ClusterId,
            clientId,
            SeamlessKVM.Common.Proto.CommandDisconnect.Types.DisconnectReason.UserRequest, _cluster.Local.ClientId);
        foreach (var id in remoteIds)
        {
            if (id != clientId)
            {
                SKvmLogger.Debug($"Notify {SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClientID, id) })} to ask {SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClientID, clientId) })} to disconnect");
                _remoteConnectionManager.Send(id, leaveClusterCmd);
            }
        }
    }

    /// <summary>
    /// Send request to ask monitor to disconnect from cluster.
    /// </summary>
    /// <param name="clientId">Target monitor's ID.</param>
    /// <returns>Whether remote client accept.</returns>
    public bool IsClientOnline(string clientId)
    {
        // Sends the disconnect to the target and waits; only a Success reply counts as accepted,
        // and a null reply or any other type returns false.
        SKvmLogger.Info("Ask " + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClientID, clientId) }) + " to disconnect");

        var leaveClusterCmd = CommandFactory.CreateDisconnect(
            _cluster.ClusterId,
            clientId,
            SeamlessKVM.Common.Proto.CommandDisconnect.Types.DisconnectReason.UserRequest, _cluster.Local.ClientId);

        var responseCmd = this.ExchangeClusterCommand(clientId, leaveClusterCmd);

        if (responseCmd != null && responseCmd.Type == BaseClusterCommand.Types.Type.Success)
        {
            SKvmLogger.Verbose("Receive " + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClientID, clientId) }) + " disconnect response");
            return true;
        }

        return false;
    }

    /// <summary>
    /// Creates the disconnect command for a monitor.
    /// </summary>
    /// <param name="clientId">Target monitor's ID.</param>
    /// <returns>Disconnect command.</returns>
    public BaseClusterCommand BuildClusterCommand(string clientId)
    {
        // Builds the same command NotifyOthersOfDisconnect and IsClientOnline send, without
        // sending it.
        return CommandFactory.CreateDisconnect(
            _cluster.ClusterId,
            clientId,
            SeamlessKVM.Common.Proto.CommandDisconnect.Types.DisconnectReason.UserRequest, _cluster.Local.ClientId);
    }

    /// <summary>
    /// Disconnect in client.
    /// </summary>
    /// <param name="clientId">client id to disconnect.</param>
    public void RemoveClient(string clientId)
    {
        // Removing the local client disconnects from every peer through UpdateRecentClusters;
        // removing a remote only drops its connection. The mouse boundaries are refreshed either
        // way.
        lock (SyncLocks.CLUSTER)
        {
            if (_cluster.isLocalClient(clientId))
            {
                this.UpdateRecentClusters();
            }
            else
            {
                _remoteConnectionManager.Remove(clientId);
            }

            this.ShowWizard();
            this.CloseWizard();
        }
    }

    /// <summary>
    /// Send device removed command to clients in cluster.
    /// </summary>
    /// <param name="clientId">client id which will be removed from cluster</param>
    public void BroadcastCommandToRemotes(string clientId)
    {
        // Sends a Leave naming clientId to every remote id in the cluster, including clientId
        // itself when it is a remote.
        lock (SyncLocks.CLUSTER)
        {
            var cleanDeviceCommand = CommandFactory.CreateLeave(_cluster.ClusterId, clientId);

            foreach (var id in _cluster.GetRemoteClientIds())
                _remoteConnectionManager.Send(id, cleanDeviceCommand);
        }
    }

    /// <summary>
    /// Remove offline client from cluster.
    /// </summary>
    /// <param name="clientId">REmote client's data.</param>
    public void DisconnectClient(string clientId)
    {
        // Removing the local client clears all remotes and resets the cluster timestamp; removing
        // a remote drops it and advances the timestamp. UpdateOrRemoveCluster then saves the
        // cluster or dissolves it.
        lock (SyncLocks.CLUSTER)
        {
            if (_cluster.isLocalClient(clientId))
            {
                _cluster.RemoveAllRemotes();
                _cluster.initialClusterTimestamp();
            }
            else
            {
                _cluster.RemoveRemote(clientId);
                _cluster.updateClusterTimestamp();
            }

            this.UpdateOrRemoveCluster();
            this.CloseWizard();
        }
    }

    private void UpdateOrRemoveCluster()
    {
        // With no remotes left the recent entry is deleted and a fresh local cluster replaces this
        // one; otherwise the shrunken cluster is saved.
        if (_cluster.GetRemoteClientIds().Count == 0)
        {
            SKvmLogger.Debug("Dismiss cluster because all remote left");
            _settings.RecentClusterManager.RecClusterRemoveClusterWithId(_cluster.ClusterId);
            this.ResumeNetwork();
        }
        else
        {
            _settings.RecentClusterManager.RecClusterSaveCluster(_cluster);
        }
    }

    /// <summary>
    /// Gets Remote request handler.
    /// </summary>
    /// <returns>Remote request handler.</returns>
    internal RemoteCommandHandler GetRemoteRequestHandler()
    {
        // Null until the first Start creates the handler.
        return _remoteRequestHandler;
    }

    /// <summary>
    /// Gets cluster.
    /// </summary>
    /// <returns>Cluster of monitors.</returns>
    public Cluster GetCluster()
    {
        return _cluster;
    }

    /// <summary>
    /// Gets local machine.
    /// </summary>
    /// <returns>Local monitor.</returns>
    public LocalClient GetLocalClient()
    {
        return _cluster?.Local;
    }

    /// <summary>
    /// Change 2 client position.
    /// </summary>
    /// <param name="clientId1">client id 1.</param>
    /// <param name="clientId2">client id 2.</param>
    public void SwapClients(string clientId1, string clientId2)
    {
        // The same id twice, or an id not in the cluster, changes nothing; otherwise the swap
        // advances the timestamp and StartClient sends the new data to every connection.
        if (clientId1 == clientId2) return;

        lock (SyncLocks.CLUSTER)
        {
            if (!_cluster.IsClientExist(clientId1) || !_cluster.IsClientExist(clientId2)) return;
            SKvmLogger.Debug("Swap client id1=" + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClientID, clientId1) }) +
                " id2=" + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClientID, clientId2) }));
            _cluster.Swap(clientId1, clientId2);
            _cluster.updateClusterTimestamp();

            StartClient();
            CloseWizard();
        }
    }

    public void SwapDisplayPositions(int position1, int position2)
    {
        if (position1 == position2) return;

        // Both positions must be 0 to 3: 0 and 3 pass, 2 and 4 are rejected, and equal positions
        // return earlier.
        if (!(position1 >= 0 && 3 >= position1) ||
            (position2 < 0 || 3 < position2))
        {
            SKvmLogger.Debug($"Incorrect positions: X={position1} Y={position2}");
            return;
        }

        SKvmLogger.Debug($"Swap positions: {position1} <-> {position2}");

        _cluster.SwapSingleDisplayClientPositions(position1, position2);

        // After the cluster swap, the sources the system manager now reports are what goes to the
        // peers.
        var updatedSources = _systemManager.GetInputSources();
        var changePositionCmd = CommandFactory.CreateUpdatePbpPositions(_cluster.ClusterId, updatedSources);

        _remoteConnectionManager.SendAll(changePositionCmd);
    }

    /// <summary>
    /// Notify other clients the cluster info.
    /// </summary>
    public void ReloadSettings()
    {
        // Full sync: state with fresh online flags plus data, sent to every connection and then
        // saved.
        var (state, data) = this.GetClusterStateSnapshot();
        var clusterCmd = CommandFactory.CreateSyncFull(state, data);
        _remoteConnectionManager.SendAll(clusterCmd);
        _settings.RecentClusterManager.RecClusterSaveCluster(_cluster);
    }

    /// <summary>
    /// notify state only.
    /// </summary>
    public void StopClient()
    {
        // Sends only the state half, with online flags recomputed, and does not save.
        var clusterStateCmd = CommandFactory.CreateSyncState(this.GetClusterStateWithOnline());
        _remoteConnectionManager.SendAll(clusterStateCmd);
    }

    /// <summary>
    /// notify data only.
    /// </summary> 
    public void StartClient()
    {
        // Sends only the data half to every connection and saves the cluster.
        var (state, data) = this.GetClusterStateSnapshot();
        var clusterDataCmd = CommandFactory.CreateSyncData(data);
        _remoteConnectionManager.SendAll(clusterDataCmd);
        _settings.RecentClusterManager.RecClusterSaveCluster(_cluster);
    }

    /// <summary>
    /// Scans for other monitors in network and waits till findings are reported back or call was interrupted.
    /// </summary>
    /// <param name="setup">Type of monitors setup to connect to.</param>
    /// <param name="interfaceId">Network interface to scan.</param>
    /// <param name="reportHandler">Handler for discovery report.</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <returns>Task that represents the discovery.</returns>
    public Task<DiscoveryReport> ScanDiscovery(SetupType setup, string interfaceId, DiscoveryReportHandler reportHandler, CancellationToken cancellationToken)
    {
        // Returns null, not a task, when no network is available or the interface has no address,
        // so callers must check before awaiting.
        SKvmLogger.Debug($"Discovery scan setup={setup} interfaceId={interfaceId}");
        if (NetworkUtils.GetInstance().GetAvailableNetworks().Count == 0)
        {
            SKvmLogger.Debug("No network available, return null result");
            return null;
        }

        var localClient = this.GetLocalClient();

        // The interface id is kept even when its address is missing, so later code uses this
        // interface.
        scanNetworkInterfaceId = interfaceId;
        var interfaceIpAddress = NetworkUtils.GetInstance().GetIPAddressFromNetworkInterface(scanNetworkInterfaceId);

        // IpAddress may be null when network speed is to slow or interface down
        if (interfaceIpAddress != null)
        {
            // While any remote is connected the local preferred endpoint is left alone, so a scan
            // cannot move an active cluster to another address.
            if (!this.IsSetupComplete())
            {
                localClient.PreferredEp = new IPEndPoint(interfaceIpAddress, NetworkPort);
            }
        }
        else
        {
            return null;
        }

        return _discoveryManager.ScanAll(interfaceId, reportHandler, cancellationToken);
    }

    public void StopDiscovery()
    {
        // Only cancels pending connection retries in the connection manager; discovery itself is
        // stopped elsewhere.
        _remoteConnectionManager.cancelretry();
    }

    public bool IsRunning()
    {
        // True when at least one listed remote has an open connection.
        lock (SyncLocks.CLUSTER)
        {
            var remoteIds = _cluster.GetRemoteClientIds();
            foreach (var id in remoteIds)
            {
                if (_remoteConnectionManager.Exist(id)) return true;
            }
        }

        return false;
    }

    public bool HasClient(string clientId)
    {
        // The local client always counts as present; a remote counts only when it is listed and
        // connected.
        lock (SyncLocks.CLUSTER)
        {
            Cluster c = this.GetCluster();
            if (!c.IsClientExist(clientId)) return false;
            if (clientId.Equals(c.Local.ClientId))
                return true;
            return _remoteConnectionManager.Exist(clientId);
        }
    }

    /// <summary>
    /// Checks whether any remote monitor is connected.
    /// </summary>
    public bool IsSetupComplete()
    {
        // True when any listed remote has an open connection.
        lock (SyncLocks.CLUSTER)
        {
            var remoteIds = _cluster.GetRemoteClientIds();
            return remoteIds.Any(x => _remoteConnectionManager.Exist(x));
        }
    }

    public BaseClusterCommand ExchangeClusterCommand(string target, BaseClusterCommand cmd)
    {
        // Blocks until the target answers; IsClientOnline treats a null result as no answer.
        return _remoteConnectionManager.SendAndWaitResponse(target, cmd);
    }

    public void ForceStop()
    {
        SKvmLogger.Debug("Force Stop SKVM");
        this.Stop();
    }

    public void AddEndpointClient(IPEndPoint ip, string clientID)
    {
        // Opens a direct connection to the given endpoint for the named client.
        _remoteConnectionManager.StartDirect(ip, clientID);
    }


    public bool IsClientConnected(string clientId)
    {
        // Same rules as HasClient: the local client is always connected, a remote only with an
        // open connection.
        lock (SyncLocks.CLUSTER)
        {
            if (!_cluster.IsClientExist(clientId)) return false;
            if (_cluster.isLocalClient(clientId)) return true;
            return _remoteConnectionManager.Exist(clientId);
        }
    }

    public SecurityControllerBase GetSessionState()
    {
        return _securityManager;
    }

    public void UpdateClientStatus(string client, bool isRemote, bool isPair)
    {
        // Sets pairing state and user lock for one client, then re-applies the security setup for
        // the cluster's current setup type.
        _securityManager.SetRemoteState(client, isPair);
        _securityManager.SetUserLock(client, isRemote);
        _securityManager.ApplySetup(_cluster.Setup);
    }

    /// <summary>
    /// try stop the Port binding while resume from sleep mode
    /// </summary>
    public void RestartListening()
    {
        // The listener is closed, keys rebuilt and the service keys renewed with the stored expiry
        // before listening again; a failed bind here only shows the port notice.
        _remoteConnectionManager.StopListen();
        _securityManager.ReinitializeKeys();
        _securityManager.ReloadKeys();
        _securityManager.PrepareKeys();
        _shareMouseServiceConnection.RenewKeys(_settings.AuthenticationKeyExpiryDate);
        if (!_remoteConnectionManager.StartListen(NetworkPort)) this.NofityPortUsed();
    }

    /// <summary>
    /// for share mouse service connection restoring all clusters authenticated keys
    /// </summary>
    public void RenewKeysToOnlineClients()
    {
        // Online remotes are collected under the lock; their pairing state and user lock are then
        // cleared outside it.
        List<string> remoteClientKeysToUpdate = new List<string>();
        lock (SyncLocks.CLUSTER)
        {
            foreach (var item in _cluster.GetRemoteClientIds())
            {
                if (this.HasClient(item))
                {
                    remoteClientKeysToUpdate.Add(item);
                }
            }
        }

        if (!(remoteClientKeysToUpdate.Count > 0))
        {
            return;
        }

        SKvmLogger.Debug("Update renewed keys to clients: " + string.Join(", ", remoteClientKeysToUpdate));
        foreach (var item in remoteClientKeysToUpdate)
        {
            _securityManager.SetRemoteState(item, false);
            _securityManager.SetUserLock(item, false);
        }
    }

    public void ApplySecurity(SKvmSecurityForUi security)
    {
        SecurityUpdated?.Invoke(this, security);
    }

    /// <summary>
    /// try stop the discovery while locked
    /// </summary>
    public void SetLastUpdated(DateTime locktiem)
    {
        // Stops discovery only while running; the lock time is not used.
        if (Running)
        {
            _discoveryManager.Stop();
        }
    }

    /// <summary>
    /// try start the discovery while unlocked
    /// </summary>
    public void RefreshUi()
    {
        // Restarts discovery while running; unlike Start, the security lock is not checked here.
        if (Running)
        {
            _discoveryManager.Start(NetworkPort);
        }
    }

    public void ClearSecurityLock()
    {
        _securityManager.ClearSecurityLock();
    }

    public void SetSecurityClient(string verify)
    {
        _securityManager.ApplyPairResponse(verify);
    }

    public void ResetSecurityClient()
    {
        // An empty verify string goes to the same path as SetSecurityClient.
        _securityManager.ApplyPairResponse(string.Empty);
    }

    /// <summary>
    /// Two independent background tasks: one updates this machine through the system manager, the
    /// other asks every connection for its monitor window; neither waits for the other.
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
            var command = CommandFactory.CreateGetMonitorWindow(_cluster.ClusterId);
            _remoteConnectionManager.SendAll(command);
        });
    }

    public void QuickSyncSingleDisplayPositions()
    {
        // Runs only while started with at least one remote connected, then does a full sync and
        // queues a UI update.
        if (!Running || !this.IsSetupComplete()) return;
        SKvmLogger.Debug("Quick sync single display positions");
        lock (SyncLocks.CLUSTER)
        {
            this.ReloadSettings();
            CloseWizard();
        }
    }

    public void DoNothing()
    {
    }

    public void ResetConnection()
    {
        // Activates whichever client shows on the system's primary source. The local client is
        // checked first and, when chosen, the cursor is centred; otherwise the first remote in id
        // order with that source is activated, and nothing happens when none matches.
        if (!Running) return;
        if (_cluster == null) return;

        if (_cluster.Local.MonitorSource == _systemManager.PrimarySource)
        {
            SKvmLogger.Debug("Change active to primary input newActiveId=" +
                SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClientID, _cluster.Local.ClientId) }));
            // This branch calls ChangeActive without taking the cluster lock.
            this.ChangeActive(CommandSetActive.Types.ActiveReason.ChangeSource, _cluster.Local.ClientId, 0.5f, 0.5f);
            CursorPositioner.MoveToCenterPositionSingleDisplay(this.GetAuthenticationKey(), _shareMouseServiceConnection);
        }
        else
        {
            lock (SyncLocks.CLUSTER)
            {
                string activeclient = null;
                var remoteids = _cluster.GetRemoteClientIds();
                foreach (var item in remoteids)
                {
                    var remote = _cluster.GetRemote(item);
                    if (remote == null)
                    {
                        continue;
                    }

                    if (remote.MonitorSource == _systemManager.PrimarySource)
                    {
                        activeclient = item;
                        break;
                    }
                }

                if (activeclient != null)
                {
                    SKvmLogger.Debug("Change active to primary input newActiveId=" +
                        SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClientID, activeclient) }));
                    this.ChangeActive(CommandSetActive.Types.ActiveReason.ChangeSource, activeclient, 0.5f, 0.5f);
                }
            }
        }
    }

    /// <summary>
    /// The local position comes from the current PBP window; each remote gets the first PBP
    /// position of its source, or -1 when the system reports none.
    /// </summary>
    private void DoUpdateSingleDisplayPositions()
    {
        lock (SyncLocks.CLUSTER)
        {
            if (_cluster == null) return;
            SKvmLogger.Debug($"Update local client position to {_systemManager.PbpWindow}");
            _cluster.UpdateSingleDisplayLocalClientPosition(_systemManager.PbpWindow);
            var remoteIds = _cluster.GetRemoteClientIds();
            foreach (var id in remoteIds)
            {
                var remote = _cluster.GetRemote(id);
                if (remote == null)
                {
                    continue;
                }

                var pbppositions = _systemManager.GetPBPPosition(remote.MonitorSource);
                var pos = pbppositions.Length != 0 ? pbppositions[0] : -1;
                _cluster.UpdateSingleDisplayClientPosition(id, pos);
            }
        }
    }

    /// <summary>
    /// An empty name is ignored. The current cluster is renamed, its timestamp advanced and its
    /// data broadcast; any other id is renamed only in the recent-cluster store.
    /// </summary>
    public void SetClusterNameById(string newName, string clusteriId)
    {
        if (string.IsNullOrEmpty(newName)) return;

        lock (SyncLocks.CLUSTER)
        {
            bool isCurrentCluster = _cluster.ClusterId.Equals(clusteriId);
            if (isCurrentCluster)
            {
                _cluster.ClusterName = newName;
                _cluster.updateClusterTimestamp();
                this.StartClient();
                CloseWizard();
            }
            else
            {
                _settings.RecentClusterManager.RecClusterSetClusterName(newName, clusteriId);
            }
        }
    }

    /// <summary>
    /// For the current cluster the flag also goes out to peers; the recent-cluster store is updated
    /// in every case.
    /// </summary>
    public void SetAutoConnectById(bool newAutoConnect, string clusteriId)
    {
        if (string.IsNullOrEmpty(clusteriId)) return;

        lock (SyncLocks.CLUSTER)
        {
            bool isCurrentCluster = _cluster.ClusterId.Equals(clusteriId);
            if (isCurrentCluster)
            {
                _cluster.AutoConnect = newAutoConnect;
                _cluster.updateClusterTimestamp();
                this.StartClient();
            }

            _settings.RecentClusterManager.RecClusterSetAutoConnectEnabled(newAutoConnect, clusteriId);
        }
    }

    /// <summary>
    /// Same pattern as SetAutoConnectById, for the content transfer flag.
    /// </summary>
    public void SetContentTransferById(bool newContentTransfer, string clusteriId)
    {
        if (string.IsNullOrEmpty(clusteriId)) return;

        lock (SyncLocks.CLUSTER)
        {
            bool isCurrentCluster = _cluster.ClusterId.Equals(clusteriId);
            if (isCurrentCluster)
            {
                _cluster.ContentTransferEnabled = newContentTransfer;
                _cluster.updateClusterTimestamp();
                this.StartClient();
            }

            _settings.RecentClusterManager.RecClusterSetContentTransferEnabled(newContentTransfer, clusteriId);
        }
    }

    /// <summary>
    /// Removes the cluster with the id, leaving it first when it is the current one.
    /// </summary>
    /// <param name="clusteriId">cluster id.</param>
    public void ShowMessage(string clusteriId)
    {
        // When the id is the current cluster, the others are told the local client left and the
        // cluster is dissolved locally; the id is then deleted from the recent-cluster store.
        if (string.IsNullOrEmpty(clusteriId)) return;

        lock (SyncLocks.CLUSTER)
        {
            bool isCurrentCluster = _cluster.ClusterId.Equals(clusteriId);
            if (isCurrentCluster) this.StopClusterWithLocalInDpm();
            _settings.RecentClusterManager.RecClusterRemoveClusterWithId(clusteriId);
        }
    }

    /// <summary>
    /// Sends Leave naming the local client, then DisconnectClient clears all remotes, so
    /// UpdateOrRemoveCluster dissolves the cluster and starts a fresh local one.
    /// </summary>
    private void StopClusterWithLocalInDpm()
    {
        var client = this.GetLocalClient();
        this.BroadcastCommandToRemotes(client.ClientId);
        this.DisconnectClient(client.ClientId);
    }

    public void SetCluster(SeamlessKVM.Common.Cluster lastcluster)
    {
        // Only writes the given cluster to the recent store; the live cluster is not changed.
        _settings.RecentClusterManager.RecClusterSaveCluster(lastcluster);
    }

    /// <summary>
    /// Clearing every recent cluster also rebuilds the security keys.
    /// </summary>
    public void ClearAllRecentClusters()
    {
        _settings.RecentClusterManager.RecClusterRemoveAllClusters();
        _securityManager.ReinitializeKeys();
    }

    /// <summary>
    /// Access keys are removed only for ids no recent cluster still lists: with "a" and "b" where
    /// only "a" is in a recent cluster, only "b" is cleaned.
    /// </summary>
    public void ClusterClean(List<string> pairIds)
    {
        if (pairIds == null || pairIds.Count == 0) return;
        List<string> ids = new List<string>();
        foreach (var item in pairIds)
        {
            var recents = _settings.RecentClusterManager.RecClusterIsClientIdExist(item);
            if (!recents)
            {
                ids.Add(item);
            }
        }

        _securityManager.CleanAccessKeys(ids);
    }

    /// <summary>
    /// The name is trimmed, so "  Office  " becomes "Office". Empty or whitespace throws
    /// EmptyClusterNameException, more than 20 characters throws TooLongClusterNameException, a
    /// name equal to the current one changes nothing, and a taken name throws
    /// DuplicateClusterNameException.
    /// </summary>
    public void SetClusterName(string newName)
    {
        string tempName = string.Empty;
        if (newName.Length > 0) tempName = newName.Trim();
        if (string.IsNullOrEmpty(tempName))
        {
            SKvmLogger.Error("Stop set current cluster name, reason: empty cluster name");
            throw new EmptyClusterNameException();
        }

        if (tempName.Length > 20)
        {
            SKvmLogger.Error("Stop set current cluster name, reason: too long cluster name " +
                SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClusterName, tempName) }));
            throw new TooLongClusterNameException();
        }

        lock (SyncLocks.CLUSTER)
        {
            if (tempName.Equals(_cluster.ClusterName)) return;
            var result = _settings.RecentClusterManager.RecClusterIsClusterNameExist(newName);
            if (result)
            {
                SKvmLogger.Error("Stop set current cluster name, reason: duplicate cluster name " +
                    SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClusterName, newName) }));
                throw new DuplicateClusterNameException();
            }

            // With a cluster id the rename is broadcast through SetClusterNameById; without one
            // only the local name changes.
            if (_cluster.ClusterId.Length > 0) SetClusterNameById(tempName, _cluster.ClusterId);
            else
            {
                _cluster.ClusterName = tempName;
                CloseWizard();
            }
        }
    }

    public void LoadMostRecentCluster()
    {
        // Loads the first entry of the recent list when there is one.
        var loadClusters = _settings.RecentClusterManager.RecClusterGetRecentCluster();
        if (loadClusters.Count > 0)
        {
            this.AddRecentCluster(loadClusters[0]);
        }
    }

    /// <summary>
    /// Load the specific cluster
    /// </summary>
    /// <param name="clusterId">the new cluster id <see cref="string"/>.</param>
    public void RemoveCluster(string clusterId)
    {
        // Loads the recent cluster with this id. The current cluster's id is logged and ignored;
        // an id not in the store throws.
        if (_cluster.ClusterId.Equals(clusterId))
        {
            SKvmLogger.Error("Load recent cluster failed because it is same cluster, id=" +
                SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClusterID, clusterId) }));
            return;
        }

        SkvmRecentCluster recentCluster = null;
        foreach (var item in _settings.RecentClusterManager.RecClusterGetRecentCluster())
        {
            if (item.ClusterId.Equals(clusterId))
            {
                recentCluster = item;
                break;
            }
        }

        if (recentCluster == null)
        {
            SKvmLogger.Error("Load recent cluster failed because can't find target recent cluster, id=" +
                SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClusterID, clusterId) }));
            throw new Exception($"Can't find the recent cluster {clusterId}");
        }

        this.AddRecentCluster(recentCluster);
    }

    /// <summary>
    /// Load the specific cluster
    /// </summary>
    /// <param name="recentCluste">the recent cluster object <see cref="SkvmRecentCluster"/>.</param>
    public void AddRecentCluster(SkvmRecentCluster recentCluste)
    {
        // A null entry, or one that does not list this machine, throws before anything changes.
        if (recentCluste == null)
        {
            SKvmLogger.Error("Load recent cluster failed because recent cluster is null");
            throw new Exception("The recent cluster is empty");
        }

        SkvmRecentClusterClient localClient = null;
        foreach (var item in recentCluste.RecentClusterClients)
        {
            if (item.ClientId.Equals(_cluster.Local.ClientId))
            {
                localClient = item;
                break;
            }
        }

        if (localClient == null)
        {
            SKvmLogger.Error("Load recent cluster failed because can't find local client, id=" +
                SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClusterID, recentCluste.ClusterId) }));
            throw new Exception("The recent cluster can't find local client");
        }

        // The stored entry is turned into a SingleDisplay state and data pair before the lock is
        // taken.
        var (clusterState, data) = this.AdapterCluster(recentCluste);

        lock (SyncLocks.CLUSTER)
        {
            // The current local address with NetworkPort becomes the preferred endpoint, since the
            // stored address may be out of date.
            IPAddress localIp = _cluster.Local.PreferredEp.Address;
            SKvmLogger.Debug("Load recent cluster id=" + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClusterID, recentCluste.ClusterId) }));
            SKvmLogger.Debug("Recent cluster local client ip=" + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.IP, localClient.Ip) }));
            SKvmLogger.Debug("mew local client ip=" + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.IP, localIp) }));
            this.StopDiscovery();
            // Retries are cancelled first; the id differs from the current one, so
            // ApplyClusterState reinitializes the cluster before applying the state.
            this.ApplyClusterState(clusterState, data, new IPEndPoint(localIp, NetworkPort));
            _cluster.preferMonitor = recentCluste.ClusterPreferMonitor;
        }

        // After applying, the live id must equal the loaded one, or loading is reported as failed.
        if (!_cluster.ClusterId.Equals(clusterState.ClusterId))
        {
            SKvmLogger.Error("Load recent cluster failed when set cluster, id=" +
                SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClusterID, recentCluste.ClusterId) }));
            throw new Exception("Failed to set cluster");
        }
    }

    /// <summary>
    /// Always builds a SingleDisplay state with the local client active at term 1. Clients are
    /// ordered by stored position, and both join order and arrangement follow it: positions 2, 0, 1
    /// for C, A, B give A, B, C.
    /// </summary>
    private (ClusterState, ClusterData) AdapterCluster(SkvmRecentCluster recentCluste)
    {
        ClusterState clusterState = new ClusterState();
        ClusterData clusterData = new ClusterData();
        clusterState.ClusterId = recentCluste.ClusterId;
        clusterData.ClusterId = recentCluste.ClusterId;
        clusterState.Setup = SetupType.SingleDisplay;
        clusterData.ClusterName = recentCluste.ClusterName;
        clusterState.ActiveClientId = _cluster.Local.ClientId;
        clusterState.ActiveTerm = 1;
        clusterData.ContentTransferEnabled = recentCluste.ContentTransfer;
        clusterState.IsSingleDisplaySetupAllowed = true;
        clusterData.AutoConnect = recentCluste.AutoConnect;
        clusterData.Timestamp = recentCluste.ClusterTimestamp;

        var sortClients = from SkvmRecentClusterClient s in recentCluste.RecentClusterClients
                          orderby s.Position ascending
                          select s;

        foreach (var item in sortClients)
        {
            ClientInfo clientInfo = new ClientInfo();
            clientInfo.ClientId = item.ClientId;
            clientInfo.SystemClientId = item.SystemClientId;
            clientInfo.ClientName = item.ClientName;
            clientInfo.IpAddress = item.Ip;
            clientInfo.Os = item.OS;
            clientInfo.MonitorSource = item.InputSource;
            clientInfo.MonitorAmount = (uint)item.MonitorAmount;
            clientInfo.AutoConnectFeature = item.AutoConnectFeature;
            clientInfo.ContentTransferFeature = item.ContentTransferFeature;
            clusterState.Clients.Add(clientInfo);
            clusterData.ClientJoinedSequence.Add(clientInfo.ClientId);
            clusterData.ClientArrangement.Add(clientInfo.ClientId);
        }

        return (clusterState, clusterData);
    }

    public Task<AutoConnectResult> ResumeAutoConnect(string interfaceId, CancellationToken cancellationToken)
    {
        // With no remotes there is nothing to resume, so a finished result of (false, 0, 0) is
        // returned without involving the resume helper.
        if (_cluster.GetRemoteClientIds().Count == 0)
        {
            SKvmLogger.Debug("No remote client exist, stop resume");
            return Task.FromResult(new AutoConnectResult(false, 0, 0));
        }

        // Sets resumeflag so that OnSOLTARIXMonitorInfoGot does not start a second resume at the same
        // time.
        this.StopNetwork();
        // The helper gets the current discovery manager, since it may have been replaced since
        // Start.
        ResumeHelper.UpdateDiscoveryManager(_discoveryManager);
        return ResumeHelper.GetInstance().Handle(new Input(Transition.UserSelect, interfaceId, _cluster.Local.MonitorId, cancellationToken));
    }

    public Task<AutoConnectResult> ConnectWithTransition(string interfaceId, CancellationToken cancellationToken, Transition type = Transition.SkvmOn)
    {
        // Sets resumeflag like ResumeAutoConnect; SkvmOn is used unless the caller passes another
        // transition.
        this.StopNetwork();
        ResumeHelper.UpdateDiscoveryManager(_discoveryManager);

        return ResumeHelper.GetInstance().Handle(new Input(
            type,
            interfaceId,
            _cluster.Local.MonitorId,
            cancellationToken));
    }

    /// <summary>
    /// Cancels the running resume.
    /// </summary>
    public void StartDiscovery()
    {
        // DoStop calls this first so no resume reconnects during shutdown.
        ResumeHelper.GetInstance().CancelResume();
    }

    public (ClusterState, ClusterData) GetClusterStateSnapshot()
    {
        // Online flags are set on the returned state: the local client is always online, a remote
        // only when it has a connection.
        var clusterAll = _cluster.GetClusterAll();
        var state = clusterAll.Item1;
        var data = clusterAll.Item2;
        string localid = this.GetLocalClient().ClientId;
        foreach (var client in state.Clients)
        {
            if (client.ClientId.Equals(localid))
                client.IsOnline = true;
            else if (_remoteConnectionManager.Exist(client.ClientId))
                client.IsOnline = true;
            else
                client.IsOnline = false;
        }

        return (state, data);
    }

    public ClusterState GetClusterStateWithOnline()
    {
        // State-only counterpart of GetClusterStateSnapshot, with the same online rule.
        var state = _cluster.GetClusterState();
        string localid = this.GetLocalClient().ClientId;
        foreach (var client in state.Clients)
        {
            if (client.ClientId.Equals(localid))
                client.IsOnline = true;
            else if (_remoteConnectionManager.Exist(client.ClientId))
                client.IsOnline = true;
            else
                client.IsOnline = false;
        }

        return state;
    }

    public ClusterData GetClusterDataWithOnline()
    {
        // Recomputes online flags on the state but returns only the data half.
        var clusterAll = _cluster.GetClusterAll();
        var state = clusterAll.Item1;
        var data = clusterAll.Item2;
        string localid = this.GetLocalClient().ClientId;
        foreach (var client in state.Clients)
        {
            if (client.ClientId.Equals(localid))
                client.IsOnline = true;
            else if (_remoteConnectionManager.Exist(client.ClientId))
                client.IsOnline = true;
            else
                client.IsOnline = false;
        }

        return data;
    }

    public void DispatchRecentClusters(List<SkvmRecentCluster> clusters)
    {
        // Forwards the list to the UI through MultiDisplayRecentClusterUpdated.
        this.MultiDisplayRecentClusterUpdated?.Invoke(this, clusters);
    }

    public void UpdateSystemManager()
    {
        _systemManager.Update();
    }

    private void HandleDownloading(object sender, SKvmFileDownloadForUi e)
    {
        // Re-raised with this controller as sender so the UI only needs to subscribe here.
        FileDownloading?.Invoke(this, e);
    }

    private void HandleOverwritePrompt(object sender, SKvmFileOverwritePromptArg e)
    {
        // Same relay for overwrite prompts.
        FileOverwritePrompt?.Invoke(this, e);
    }

    /// <summary>
    /// The local endpoint follows network changes only while no remote is connected. A new address
    /// sets PreferredEp and starts a scan on that interface; in every case a UI update is queued.
    /// </summary>
    private void OnNetworkItemChanged(object sender, NetworkItem e)
    {
        if (e != null && !this.IsRunning())
        {
            LocalClient localClient = this.GetLocalClient();
            if (localClient.PreferredEp == null || !string.Equals(localClient.PreferredEp.Address.ToString(), e.IpAddress.ToString()))
            {
                localClient.PreferredEp = new IPEndPoint(e.IpAddress, NetworkPort);
                CloseWizard();
                this.SetStatusText(e.Id);
            }
            else
            {
                CloseWizard();
            }
        }
        else
        {
            CloseWizard();
        }
    }

    /// <summary>
    /// Starts a scan on the network interface.
    /// </summary>
    /// <param name="interfaceid">network interface id.</param>
    public void SetStatusText(string interfaceid)
    {
        // Clears the previous results, then scans only while running. The scan task feeds
        // ScanCallBack both from discovery and with the final report, and _scantask finishes when
        // the scan or a REPORT_TIMEOUT delay does, whichever comes first.
        _scannedClients.Clear();

        if (Running)
        {
            var CancellationTokenSource = new System.Threading.CancellationTokenSource();

            Action callback = () =>
            {
                SKvmLogger.Debug("Network changed, start scan");
                DiscoveryReportHandler scanCallback = ScanCallBack;
                Task<DiscoveryReport> taskAll = this.ScanDiscovery(SetupType.SingleDisplay, interfaceid, scanCallback, CancellationTokenSource.Token);
                DiscoveryReport result = taskAll.Result;
                this.ScanCallBack(result);
            };

            Task t1 = Task.Run(callback);
            Task t2 = Task.Delay(DiscoveryConstants.REPORT_TIMEOUT, CancellationTokenSource.Token);
            _scantask = Task.WhenAny(t1, t2);
        }
    }

    /// <summary>
    /// Same branches as in Start: the download manager follows the flag, PauseNetwork decides the
    /// server, and drag and clipboard sharing are switched together.
    /// </summary>
    private void OnContentTransferEnabledChanged(object sender, bool e)
    {
        if (e)
        {
            _downloadManager.Start(ContentTransferPort);
            PauseNetwork();
            _dragHandler.Enable = true;
            WindowsClipboard.Enable = true;
        }
        else
        {
            _downloadManager.Stop();
            PauseNetwork();
            _dragHandler.Enable = false;
            WindowsClipboard.Enable = false;
        }
    }

    /// <summary>
    /// Notifies the text to the UI.
    /// </summary>
    /// <param name="text">text to notify.</param>
    public void HandleRemoteDisconnect(string text)
    {
        // Despite the parameter name this only raises Notified; no connection is touched.
        this.Notified?.Invoke(this, text);
    }

    public void StopNetwork()
    {
        // While set, OnSOLTARIXMonitorInfoGot does not start its own resume; only RestartNetwork
        // clears it.
        resumeflag = true;
    }

    public void RestartNetwork()
    {
        resumeflag = false;
    }

    /// <summary>
    /// Set by StopNetwork, cleared by RestartNetwork, read by OnSOLTARIXMonitorInfoGot.
    /// </summary>
    public bool resumeflag = false;

    /// <summary>
    /// Returns the next input source, or a code: 0 when not running, -1 with no cluster, -2 when
    /// the setup is neither SingleDisplay nor Pbp, -21 for limited software, -3 when a PBP layout
    /// is active, -4 with no online remote, and -5 when no next client is found.
    /// </summary>
    public int GetNextSourceInSingleDisplay()
    {
        if (!Running)
        {
            SKvmLogger.Debug("GetNextSourceInSingleDisplayFull: SKVM is not running");
            return 0;
        }

        lock (SyncLocks.CLUSTER)
        {
            if (_cluster == null)
            {
                SKvmLogger.Debug("GetNextSourceInSingleDisplayFull: null cluster");
                return -1;
            }

            if (_cluster.Setup != SetupType.SingleDisplay && _cluster.Setup != SetupType.Pbp)
            {
                SKvmLogger.Debug($"GetNextSourceInSingleDisplayFull: unsuported SetupType({_cluster.Setup})");
                return -2;
            }
        }

        if (_systemManager.LimitedSW)
        {
            SKvmLogger.Debug("GetNextSourceInSingleDisplayFull: limited SW");
            return -21;
        }

        if (_systemManager.PbpLayout != 0)
        {
            SKvmLogger.Debug($"GetNextSourceInSingleDisplayFull: unsuported pbp mode({_systemManager.PbpLayout})");
            return -3;
        }

        var count = 0;
        var remotes = _cluster.GetRemoteClientIds();
        foreach (var remote in remotes)
        {
            if (this.HasClient(remote))
                count++;
        }

        if (count <= 0)
        {
            SKvmLogger.Debug($"GetNextSourceInSingleDisplayFull: ({count})<=0");
            return -4;
        }

        // find main monitor client
        var main = string.Empty;
        if (_cluster.Local.MonitorSource == _systemManager.PrimarySource)
        {
            main = _cluster.Local.ClientId;
        }
        else
        {
            var remotesids = _cluster.GetRemoteClientIds();
            foreach (var remotesid in remotesids)
            {
                var remote = _cluster.GetRemote(remotesid);
                if (this.HasClient(remotesid) &&
                    remote != null &&
                    remote.MonitorSource == _systemManager.PrimarySource)
                {
                    main = remote.ClientId;
                    break;
                }
            }
        }

        // can't find it, consider is local
        if (string.IsNullOrEmpty(main)) main = _cluster.Local.ClientId;

        // get next monitor
        var arrange = _cluster.GetArrangement();
        var index = arrange.IndexOf(main);
        var nextsource = -1;
        // A main client missing from the arrangement falls back to the local source.
        if (index == -1)
        {
            nextsource = _cluster.Local.MonitorSource;
        }
        else
        {
            nextsource = -1;
            // Walks the arrangement circularly from the entry after main. With L, R1, R2 and R1 as
            // main, an online R2 is picked; with R2 offline the walk reaches L and returns the
            // local source.
            for (var i = 0; i < arrange.Count; ++i)
            {
                index = ++index % arrange.Count;
                if (arrange[index] == _cluster.Local.ClientId)
                {
                    nextsource = _cluster.Local.MonitorSource;
                    break;
                }

                if (this.HasClient(arrange[index]))
                {
                    var remote = _cluster.GetRemote(arrange[index]);
                    if (remote != null)
                    {
                        nextsource = remote.MonitorSource;
                        break;
                    }
                }
            }

            if (nextsource < 0)
            {
                SKvmLogger.Debug("GetNextSourceInSingleDisplayFull: can't find next source");
                return -5;
            }
        }

        return nextsource;
    }

    /// <summary>
    /// Pushes the sources the system manager reports into the cluster and to every connection.
    /// </summary>
    public void SendInputSourcesFromSystem(int nextsource)
    {
        var updatedSources = _systemManager.GetInputSources();
        _cluster.SetSingleDisplayPositions(updatedSources);
        var cmd = CommandFactory.CreateUpdatePbpPositions(_cluster.ClusterId, updatedSources);

        _remoteConnectionManager.SendAll(cmd);
    }

    /// <summary>
    /// Arrays shorter than four entries are ignored; otherwise the system manager's sources are
    /// stored and broadcast, as in SendInputSourcesFromSystem.
    /// </summary>
    public void SetPbpSources(int[] pipPbpSources)
    {
        if (pipPbpSources == null || pipPbpSources.Length < 4)
        {
            SKvmLogger.Debug("pipPbpSources is null or length < 4");
            return;
        }

        var updatedSources = _systemManager.GetInputSources();
        _cluster.SetSingleDisplayPositions(updatedSources);
        var cmd = CommandFactory.CreateUpdatePbpPositions(_cluster.ClusterId, updatedSources);

        _remoteConnectionManager.SendAll(cmd);
    }

    /// <summary>
    /// Locks the download server, disables drag and clipboard sharing and locks the security
    /// session; does nothing while stopped.
    /// </summary>
    public void SuspendService()
    {
        if (!Running)
        {
            SKvmLogger.Debug("SKVM is stopped. Not necessary to suspend");
            return;
        }

        SKvmLogger.Debug("SKVM suspend");

        _downloadServer.Lock();
        _dragHandler.Enable = false;
        WindowsClipboard.Allow = false;
        ((SecurityControllerBase)_securityManager).LockSession();
    }

    /// <summary>
    /// Reverses SuspendService; the download server is unlocked only while a remote is connected
    /// and content transfer is on.
    /// </summary>
    public void ResumeService()
    {
        if (!Running)
        {
            SKvmLogger.Debug("SKVM is stopped. Not necessary to resume");
            return;
        }

        SKvmLogger.Debug("SKVM resume");

        this.UnlockDownloadServer();
        _dragHandler.Enable = true;
        WindowsClipboard.Allow = true;
        ((SecurityControllerBase)_securityManager).UnlockSession();
    }

    /// <summary>
    /// Tries to bind up to 15 times with START_LISTEN_RETRY_WAIT between tries: 15 failures mean 14
    /// waits, then the port notice and a BindPortFailedException.
    /// </summary>
    public void StartListeningAndDiscovery()
    {
        if (_remoteConnectionManager != null)
        {
            int x = 15;
            bool success = false;
            while (!success)
            {
                success = _remoteConnectionManager.StartListen(NetworkPort);
                x--;
                if (success)
                {
                    break;
                }

                if (x > 0)
                    Task.Delay(ConnectionConstants.START_LISTEN_RETRY_WAIT).Wait();
                else
                {
                    NofityPortUsed();
                    throw new BindPortFailedException();
                }
            }
        }

        // Discovery starts only when the session is not security-locked.
        if (!((SecurityControllerBase)_securityManager).IsSecurityLocked()) _discoveryManager?.Start(NetworkPort);
    }

    public void StopListeningAndDiscovery()
    {
        // Discovery is stopped before the listener closes.
        _discoveryManager?.Stop();
        _remoteConnectionManager?.StopListen();
    }

    public void StartShareMouseService()
    {
        _shareMouseServiceConnection?.Start();
    }

    public void StopShareMouseService()
    {
        _shareMouseServiceConnection?.Stop();
    }

    /// <summary>
    /// Gets the local device name.
    /// </summary>
    public string GetAuthenticationKey()
    {
        return _systemManager.DeviceName;
    }

    /// <summary>
    /// Gets the PBP layout.
    /// </summary>
    public int GetConnectionCount()
    {
        return _systemManager.PbpLayout;
    }

    /// <summary>
    /// Gets the PBP window.
    /// </summary>
    public int GetActiveClientCount()
    {
        return _systemManager.PbpWindow;
    }

    /// <summary>
    /// Updates the mouse handler sources.
    /// </summary>
    public void ShowWizard()
    {
        // Skipped while there is no cluster; otherwise the mouse boundaries are rebuilt for the
        // cluster and the current PBP layout.
        if (_cluster != null) _localMouseHandler.UpdateSource(_cluster, _systemManager.PbpLayout);
    }

    /// <summary>
    /// Update multi-display setup type
    /// </summary>
    /// <param name="type">the new type of multi-display setup type.</param>
    public void SetSetupType(SetupType type)
    {
        // SingleDisplay and Pbp store 1, MultipleDisplays stores 2, each marking the wizard as
        // run; other setup types leave settings unchanged.
        switch (type)
        {
            case SetupType.SingleDisplay:
            case SetupType.Pbp:
                {
                    _settings.setNetworkWizardRuned = true;
                    _settings.setSetupType = 1;
                    break;
                }

            case SetupType.MultipleDisplays:
                {
                    _settings.setNetworkWizardRuned = true;
                    _settings.setSetupType = 2;
                    break;
                }
        }
    }

    public void CancelAllDownloadRequests()
    {
        _downloadManager.CancelAllRequests();
    }

    public void CancelDownloadRequest(uint downloadid, string targetHost, string path, string name)
    {
        _downloadManager.CancelRequest(downloadid, targetHost, path, name);
    }

    public void RaiseServiceStatus()
    {
        // Nothing is raised when there is no service connection or it returns no status.
        var status = _shareMouseServiceConnection?.GetStatus();
        if (status != null) ServiceStatusUpdated?.Invoke(this, status);
    }

    public void RaiseServiceStatusUpdated(SKvmServiceStatusForUi status)
    {
        ServiceStatusUpdated?.Invoke(this, status);
    }

    public void SendDisplayCommandToAll(int screenIdentifier)
    {
        // The setup type is re-evaluated by ClearErrors before the PBP mode command goes to every
        // connection.
        var command = CommandFactory.CreateUpdatePbpMode(_cluster.ClusterId, screenIdentifier);
        ClearErrors();
        _remoteConnectionManager.SendAll(command);
    }

    public void ShowPinOnActiveClient()
    {
        // Sends the "other_client_show_pin" notice, with no parameters, only to the active client.
        var command = CommandFactory.CreateNotify(_cluster.ClusterId, "other_client_show_pin", _cluster.Local.ClientId, new Dictionary<string, string>());
        _remoteConnectionManager.Send(_cluster.ActiveClientId, command);
    }

    public bool HasAutoConnectFeature()
    {
        // True when the local client or any online remote has the auto-connect feature; offline
        // remotes are skipped.
        lock (SyncLocks.CLUSTER)
        {
            LocalClient localClient = _cluster.Local;
            if (localClient.autoConnectFeature) return true;
            foreach (var clientId in this.GetCluster().GetRemoteClientIds())
            {
                if (!this.HasClient(clientId)) continue;
                RemoteClient client = this.GetCluster().GetRemote(clientId);
                if (client != null && client.autoConnectFeature) return true;
            }
        }

        return false;
    }

    public bool HasContentTransferFeature()
    {
        // Same rule as HasAutoConnectFeature, for content transfer.
        lock (SyncLocks.CLUSTER)
        {
            LocalClient localClient = _cluster.Local;
            if (localClient.contentTransferFeature) return true;
            foreach (var clientId in this.GetCluster().GetRemoteClientIds())
            {
                if (!this.HasClient(clientId)) continue;
                RemoteClient client = this.GetCluster().GetRemote(clientId);
                if (client != null && client.contentTransferFeature) return true;
            }
        }

        return false;
    }

    public IDownloadServer GetDownloadServer()
    {
        return _downloadServer;
    }

    public IDownloadManager GetDownloadManager()
    {
        return _downloadManager;
    }

    public void OnSOLTARIXMonitorInfoGot(object sender, EventArgs e)
    {
        // Updates the local position from the PBP window (0 without a system manager),
        // re-evaluates the setup type, sends state to peers and queues a UI update; unless
        // resumeflag is set, a SkvmOn resume starts on the last scan interface without being
        // awaited.
        SKvmLogger.Debug("ddpminfogot");
        _cluster.UpdateSingleDisplayLocalClientPosition(_systemManager?.PbpWindow ?? 0);
        this.ClearErrors();
        this.StopClient();
        this.CloseWizard();
        if (!resumeflag)
        {
            this.ConnectWithTransition(scanNetworkInterfaceId, default(CancellationToken), Transition.SkvmOn);
        }
    }

    public void OnSOLTARIXConnectChanged(object sender, bool e)
    {
        // Only logged; connection changes have no other effect here.
        SKvmLogger.Debug($"ddpmconnectChange:{e}");
    }

    public void OnSOLTARIXReady(object sender, EventArgs e)
    {
        SKvmLogger.Debug("OnSOLTARIXReady");
        // Once the SOLTARIX is ready the drag-service check set up in Start is no longer needed.
        _joinHandler.SetPauseHotkey(this, false);
    }

    /// <summary>
    /// Updates the cluster setup type from the state of the local and the online remote monitors.
    /// </summary>
    public void ClearErrors()
    {
        // Chooses SingleDisplay, Pbp, MultipleDisplays or Offline from the local and online remote
        // monitors. Invalid or Offline setups and a local monitor count of 0 leave it unchanged.
        lock (SyncLocks.CLUSTER)
        {
            if (_cluster.Setup == SetupType.Invalid || _cluster.Setup == SetupType.Offline)
            {
                SKvmLogger.Debug($"updateClusterSetupType _cluster.Setup={_cluster.Setup}");
                return;
            }

            var local = _cluster.Local;
            if (local.SupportMoniterCount == 0)
            {
                SKvmLogger.Debug($"updateClusterSetupType local.SupportMoniterCount={local.SupportMoniterCount}");
                return;
            }

            // Each flag starts from the local client and only gets worse in the loop over online
            // remotes: more than one supported monitor, no DDC/CI, system mode, or a different
            // rotation.
            bool allOneSupportedMonitor = local.SupportMoniterCount <= 1;
            bool hasNoDdcci = false;
            bool allSameRotation = true;
            bool allDisplayInPbp = this.AllDisplayInPbp();
            bool isSoltarixConnected = _systemManager.IsSOLTARIXMonitorInfoGot;
            // System mode is assumed while SOLTARIX monitor info has not been received.
            bool hasSystemMode = _cluster.isSystem || !isSoltarixConnected;
            bool localNoDdcci = isSoltarixConnected && !local.IsDdcciConnected;
            bool isHybridPbp = this.IsClusterOnline();
            if (!local.IsDdcciConnected)
            {
                SKvmLogger.Debug($"LocalisDDCCIConnect:{local.IsDdcciConnected}");
                SKvmLogger.Debug(SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClientID, local.ClientId) }) + "," + local.ClientName);
                hasNoDdcci = true;
            }

            SKvmLogger.Debug($"IsiMSTOn:{this.IsNetworkReady()}");
            var remoteIds = _cluster.GetRemoteClientIds();
            bool hasOnlineRemote = false;
            foreach (var id in remoteIds)
            {
                if (!_remoteConnectionManager.Exist(id)) continue;

                hasOnlineRemote = true;
                var remote = _cluster.GetRemote(id);
                if (remote == null)
                {
                    continue;
                }

                if (remote.supported_monitor_count > 1)
                {
                    SKvmLogger.Debug($"RemoteSupportMonitorCount:{remote.supported_monitor_count}");
                    SKvmLogger.Debug(SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClientID, remote.ClientId) }) + "," + remote.ClientName);
                    allOneSupportedMonitor = false;
                }

                if (!remote.IsDdcciConnected)
                {
                    SKvmLogger.Debug($"RemoteIsDDCCIConnected:{remote.IsDdcciConnected}");
                    SKvmLogger.Debug(SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClientID, remote.ClientId) }) + "," + remote.ClientName);
                    hasNoDdcci = true;
                }

                if (remote.isSystemMode)
                {
                    SKvmLogger.Debug($"RemoteIsSystemMode:{remote.isSystemMode}");
                    hasSystemMode = true;
                }

                // A remote rotation of None is treated as Landscape before comparing with the
                // local rotation.
                var remoteRotation = remote.ScreenRotation == ClientInfo.Types.ScreenRotation.None ? ClientInfo.Types.ScreenRotation.Landscape : remote.ScreenRotation;
                if (local.ScreenRotation != remoteRotation)
                {
                    SKvmLogger.Debug($"RemoteNotSameRotation remote{remote.ScreenRotation},local{local.ScreenRotation}");
                    SKvmLogger.Debug(SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClientID, remote.ClientId) }) + "," + remote.ClientName);
                    allSameRotation = false;
                }
            }

            // With no remote online, single display is allowed again and the local endpoint moves
            // to the scan interface; a client not in a cluster becomes Offline and stops here.
            if (!hasOnlineRemote)
            {
                SKvmLogger.Debug("Reset SingleDisplaySetupAllowed");
                _cluster.IsSingleDisplaySetupAllowed = true;
                this.TrySetupSingleDisplay();
                if (!_cluster.InCluster)
                {
                    _cluster.Setup = SetupType.Offline;
                    return;
                }
            }
            else if (!(this.IsAllSameMonitor() && allOneSupportedMonitor) || this.IsNetworkReady() || localNoDdcci)
            {
                SKvmLogger.Debug("NotAllowSingleDisplaySetup");
                _cluster.IsSingleDisplaySetupAllowed = false;
            }

            // Single display needs every check to pass. With PbpLayout 0 the result is
            // SingleDisplay; with a layout and all displays in PBP windows it is Pbp, unless
            // hybrid PBP is on without IsClusterOnline, which gives MultipleDisplays.
            if (isSoltarixConnected && this.IsAllSameMonitor() && allOneSupportedMonitor && !hasSystemMode && !this.IsNetworkReady() && !hasNoDdcci && allSameRotation && _cluster.IsSingleDisplaySetupAllowed)
            {
                if (_systemManager.PbpLayout == 0)
                {
                    SKvmLogger.Debug("Cluster setup: " + _cluster.Setup.ToString() + " -> single");
                    _cluster.Setup = SetupType.SingleDisplay;
                }
                else if (allDisplayInPbp)
                {
                    if (_systemManager.IsHybridPBP() && !this.IsClusterOnline())
                    {
                        SKvmLogger.Debug("Monitor in hybrid pbp but SKVMCore not in hybrid pbp : setup " + _cluster.Setup.ToString() + "  -> multi ");
                        _cluster.Setup = SetupType.MultipleDisplays;
                    }
                    else
                    {
                        SKvmLogger.Debug("Cluster setup: " + _cluster.Setup.ToString() + "  -> pbp");
                        _cluster.Setup = SetupType.Pbp;
                    }
                }
                else
                {
                    SKvmLogger.Debug("Cluster setup: " + _cluster.Setup.ToString() + "  -> multi pbp not show");
                    _cluster.Setup = SetupType.MultipleDisplays;
                }
            }
            else
            {
                SKvmLogger.Debug($"Cluster setup: {_cluster.Setup.ToString()} -> multi isSOLTARIXConnected{isSoltarixConnected} IsAllSameMonitor={this.IsAllSameMonitor()},allOneSupportedMonitor={allOneSupportedMonitor},hasSystemMode={hasSystemMode},IsiMSTOn={this.IsNetworkReady()},hasNoDDCCI={hasNoDdcci},allSameRotation={allSameRotation}");
                // Any failed check gives MultipleDisplays, and the log line records which ones
                // failed.
                _cluster.Setup = SetupType.MultipleDisplays;
            }
        }
    }

    /// <summary>
    /// Resumes the recent cluster preferring the current monitor when the monitor changed.
    /// </summary>
    public void SaveSettings()
    {
        // Acts only when the local monitor id changed since the last call. When some other recent
        // cluster prefers this monitor the local cluster is reset and a MonitorChanged resume
        // starts; when no recent cluster prefers it and the machine is not in a cluster, this
        // monitor becomes the current cluster's preference.
        if (_lastMonitor == _cluster.Local.MonitorId)
        {
            return;
        }

        _lastMonitor = _cluster.Local.MonitorId;
        var clusters = _settings.RecentClusterManager.RecClusterGetRecentCluster();
        var onClusters = new List<SkvmRecentCluster>();
        foreach (var cluster in clusters)
        {
            if (_cluster.Local.MonitorId == cluster.ClusterPreferMonitor)
            {
                // If the current cluster already prefers this monitor, nothing more is done.
                if (cluster.ClusterId == _cluster.ClusterId)
                {
                    return;
                }

                onClusters.Add(cluster);
            }
        }

        if (onClusters.Count > 0)
        {
            this.ResumeNetwork();
            SKvmLogger.Debug("Resume PreferMonitor");
            this.ConnectWithTransition(scanNetworkInterfaceId, default(CancellationToken), Transition.MonitorChanged);
        }
        else if (!_cluster.InCluster)
        {
            this.SavePreferMonitor();
        }
    }

    public List<SkvmRecentCluster> GetRecentClusters()
    {
        return _settings.RecentClusterManager.RecClusterGetRecentCluster();
    }

    public long GetClusterTimestamp(string clusterId)
    {
        // Returns the timestamp the recent-cluster store holds for that cluster.
        return _settings.RecentClusterManager.RecClustergetClusterTimestamp(clusterId);
    }

    public bool IsClusterMatch(string clientid, string clusterId)
    {
        // Asks the recent-cluster store whether that client belongs to that cluster.
        return _settings.RecentClusterManager.RecClusterIsClientIdExist(clientid, clusterId);
    }

    private void OnClusterSetupTypeChanged(object sender, SetupType e)
    {
        SetupTypeChanged?.Invoke(this, e);
    }

    private void OnClusterHotkeyChanged(object sender, List<HotkeyInfo> e)
    {
        HotkeyChanged?.Invoke(this, e);
    }

    private void OnClusterHotkeyChangedWithoutSyncHotkey(object sender, List<HotkeyInfo> e)
    {
        HotkeyChangedWithoutSyncHotkey?.Invoke(this, e);
    }

    /// <summary>
    /// Merges subscription counts from the cluster, system manager, discovery manager and download
    /// manager; sources that are null or return null are skipped, and a key reported by several
    /// sources gets one count per source in that order.
    /// </summary>
    public Dictionary<string, List<int>> GetEventHandlerSubscribeCounts()
    {
        var dic = new Dictionary<string, List<int>>();

        var evenHandlerCounts = new Dictionary<string, int>[]
        {
           _cluster?.GetEventHandlersSubscribeCount(),
           _systemManager?.GetEventHandlersSubscribeCount(),
           _discoveryManager?.GetEventHandlersSubscribeCount(),
           _downloadManager?.GetEventHandlersSubscribeCount()
        };
        foreach (var evenHandlerCount in evenHandlerCounts)
        {
            if (evenHandlerCount == null) continue;
            foreach (var item in evenHandlerCount)
            {
                try
                {
                    if (dic.ContainsKey(item.Key))
                    {
                        dic[item.Key].Add(item.Value);
                    }
                    else
                    {
                        var key = new string(item.Key);
                        List<int> lst = new List<int>() { item.Value };
                        dic.Add(key, lst);
                    }
                }
                catch (Exception ex)
                {
                    // An error on one entry is logged and the rest still counted, since this only
                    // feeds a debug line.
                    SKvmLogger.Error(ex, $"SKvmCore.GetSubscribedEventHandlerCount");
                }
            }
        }

        return dic;
    }

    /// <summary>
    /// Check if all displays are in same monitor.
    /// </summary>
    /// <returns>whether all displays are in same monitor.</returns>
    private bool IsAllSameMonitor()
    {
        // Compares the monitor id of each online remote with the local one; offline remotes are
        // ignored, so with none online the result is true.
        if (_cluster.Setup == SetupType.Invalid)
        {
            SKvmLogger.Debug("SKvmCore.IsAllSameMonitor: Invalid");
            return false;
        }

        if (_cluster == null || _cluster.Local == null)
        {
            SKvmLogger.Debug("SKvmCore.IsAllSameMonitor: Cluster or Local is null");
            return false;
        }

        var monitorId = _cluster.Local.MonitorId;
        var remotes = _cluster.GetRemoteClientIds();
        foreach (var remote in remotes)
        {
            if (!this.HasClient(remote)) continue;
            var remoteClient = _cluster.GetRemote(remote);
            if (remoteClient != null && remoteClient.monitor_id != monitorId)
            {
                SKvmLogger.Debug("SKvmCore.IsAllSameMonitor: Remote monitor " + remoteClient.monitor_id + " is not same as local " + monitorId);
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Check if the iMST(MST in intel monitor) function is enabled.
    /// </summary>
    /// <returns>whether the iMST function is enabled.</returns>
    public bool IsNetworkReady()
    {
        // Hybrid PBP makes this false whatever the MST state.
        if (_systemManager.IsHybridPBP())
        {
            SKvmLogger.Debug("SKvmCore.IsiMSTOn: Hybrid PBP is enabled, returning false");
            return false;
        }

        return _systemManager.IsMstOn();
    }

    /// <summary>
    /// Check if current system is hybrid PBP mode
    /// </summary>
    /// <returns> is in hybrid PBP mode.</returns>
    public bool IsClusterOnline()
    {
        // True only with hybrid PBP on, all online clients on the same monitor, all in valid PBP
        // windows and PbpLayout equal to 65; the failure log prints the layout in hex.
        if (_systemManager.IsHybridPBP() && this.IsAllSameMonitor() && this.AllDisplayInPbp() && _systemManager.PbpLayout == 65)
        {
            SKvmLogger.Debug("SKvmCore.IsHybridPBP: Hybrid PBP mode is enabled");
            return true;
        }
        else
        {
            SKvmLogger.Debug($"SKvmCore.IsHybridPBP: Hybrid PBP mode is not enabled, _systemManager.IsHybridPBP()={_systemManager.IsHybridPBP()}, IsAllSameMonitor()={IsAllSameMonitor()}, AllDisplayInPbp()={AllDisplayInPbp()}, PbpLayout=0x{_systemManager.PbpLayout:X}");
            return false;
        }
    }

    public void LoadSettings(ISKvmSettings settings)
    {
        var installerVersion = settings.InstallerVersion;
        if (string.IsNullOrEmpty(installerVersion)) return;
        if (!installerVersion.Split('.').Length.Equals(4))
        {
            if (BinaryCheckHelper.CheckNetlatencyAnalysis())
                _isCheckNetLatency = true;
        }
        else
            _isPrivacyLog = true;
    }

    /// <summary>
    /// Try to update hotkeys
    /// </summary>
    /// <param name="hotkeyInfos">the new type of hotkey infos.</param>
    /// <param name="notifyKvm">whether to notify the kvm.</param>
    private void TryToUpdateHotkeys(List<HotkeyInfo> hotkeyInfos, bool notifyKvm)
    {
        // Drops hotkeys taken by other applications, lets the cluster merge the rest and report
        // whether anything changed, registers each returned hotkey locally, raises
        // ClusterStatusUpdated, and broadcasts the cluster hotkeys on a background task when
        // changed.
        if (hotkeyInfos == null) return;

        var hotkeys = new StringBuilder();
        hotkeys.Append("SKvmCore.TryToUpdateHotkeys: hotkeyInfos:");
        hotkeys.Append(string.Join(", ", hotkeyInfos.Select(x => x.GetDisplayString())));

        SKvmLogger.Debug(hotkeys.ToString());

        // Skip occuppied hotkeys on other applications
        hotkeyInfos = _systemManager.SkipOcuppiedHotkeys(hotkeyInfos);

        var changed = false;
        hotkeyInfos = _cluster.TryToUpdateHotkeys(hotkeyInfos, out changed, notifyKvm);
        foreach (var info in hotkeyInfos)
        {
            _systemManager.HotkeyInfoToDDMHotkey(info, out var fn, out var ddmhotkey);
            HotkeyInfo.Types.HotkeyFuncTable hotkeyfunc = (HotkeyInfo.Types.HotkeyFuncTable)fn;

            SKvmLogger.Debug($"SKvmCore.TryToUpdateHotkeys set local hotkey: {hotkeyfunc}: {ddmhotkey}");
            _hotkeyHandler?.SetHotkey(hotkeyfunc, ddmhotkey);
        }

        this.RaiseClusterStatusUpdated();

        if (changed)
        {
            Task.Run(() => this.ClearRecentClusters());
        }
    }

    /// <summary> Try to update hotkeys
    /// </summary>
    /// <param name="hotkeyInfos">the new type of hotkey infos.</param>
    public void RegisterHotkeys(List<HotkeyInfo> hotkeyInfos)
    {
        // Passed to the Cluster constructor as its callback; runs the update with notifyKvm true.
        this.TryToUpdateHotkeys(hotkeyInfos, true);
    }

    public void UnregisterHotkeys(List<HotkeyInfo> hotkeyInfos)
    {
        // The same update path with notifyKvm false.
        this.TryToUpdateHotkeys(hotkeyInfos, false);
    }

    #region check net latency
    /// <summary>
    /// Ignores a missing address or the one already preferred; otherwise PreferredEp changes at
    /// once and the system manager is told of the matching network item on a background task, where
    /// errors are only logged.
    /// </summary>
    public void ConnectToEndpoint(IPEndPoint ip)
    {
        if (ip == null || ip.Address == null) return;
        if (ip.Address.Equals(_cluster.Local.PreferredEp.Address)) return;
        SKvmLogger.Debug("SKvmCore.CheckNetworkChanged " + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(_cluster.Local.PreferredEp) }) +
            " -> " + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(ip) }));
        _cluster.Local.PreferredEp = new IPEndPoint(ip.Address, NetworkPort);
        Task.Run(() =>
        {
            try
            {
                var networkInfo = NetworkUtils.GetInstance().GetNetworkItemFromIP(ip.Address);
                _systemManager.NetworkIsChanged(networkInfo);
            }
            catch (Exception ex)
            {
                SKvmLogger.Error(ex, $"SKvmCore.CheckNetworkChanged {SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(_cluster.Local.PreferredEp) })} -> {SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(ip) })} exception {ex}");
            }
        });
    }

    /// <summary>
    /// Check whether the IP endpoint points to this machine.
    /// </summary>
    /// <param name="ip">IP Endpoint to check.</param>
    /// <returns>true for invalid.</returns>
    private bool IsInvalidIP(IPEndPoint ip)
    { 
        // Treats as invalid the IPv4 loopback address, the local preferred address and any address
        // of a local interface; a null endpoint or address counts as valid.
        var invalid = false;
        if (ip == null || ip.Address == null) return invalid;
        var address = ip.Address;
        if (address.Equals(IPAddress.Loopback))
        {
            SKvmLogger.Debug("SKvmCore.InvalidIP " + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(ip) }) + " is loopback ip");
            return true;
        }

        if (address.Equals(_cluster.Local.PreferredEp.Address))
        {
            SKvmLogger.Debug("SKvmCore.InvalidIP " + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(ip) }) + " is duplicate to local client");
            return true;
        }

        var nets = NetworkUtils.GetInstance().GetAvailableNetworks();
        if (nets == null) return false;
        foreach (var net in nets)
        {
            if (net == null || net.IpAddress == null) continue;
            if (address.Equals(net.IpAddress))
            {
                SKvmLogger.Debug("SKvmCore.InvalidIP " + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(ip) }) + " is duplicate to one interface of localhost");
                return true;
            }
        }

        return invalid;
    }
    #endregion

    /// <summary>
    /// Set device IP address to the interface network associated with the scan report
    /// </summary>
    /// <returns>false when the address already belongs to the scanned interface.</returns>
    public bool TrySetupSingleDisplay()
    {
        // Otherwise the endpoint moves to the scan interface's address, or to the first available
        // interface when that one is missing; the result is true even when no interface is
        // available.
        var loc = _cluster.Local;
        var locitem = NetworkUtils.GetInstance().GetNetworkItemFromIP(loc?.PreferredEp?.Address);
        if (locitem != null)
            if (locitem.Id == scanNetworkInterfaceId) return false;
        var avalabaleitems = NetworkUtils.GetInstance().GetAvailableNetworks();
        if (avalabaleitems.Count > 0)
        {
            foreach (var avalabaleitem in avalabaleitems)
            {
                if (avalabaleitem.Id == scanNetworkInterfaceId)
                {
                    var networkinfo = new IPEndPoint(avalabaleitem.IpAddress, NetworkPort);
                    this.ConnectToEndpoint(networkinfo);
                    return true;
                }
            }
            var networkItem = new IPEndPoint(avalabaleitems[0].IpAddress, NetworkPort);
            this.ConnectToEndpoint(networkItem);
        }

        return true;
    }

    /// <summary>
    /// Update LastMonitor Informatiom
    /// </summary>
    public void SavePreferMonitor()
    {
        // Records the current local monitor as preferred on the live cluster and saves it.
        lock (SyncLocks.CLUSTER)
        {
            _cluster.preferMonitor = this.GetLocalClient().MonitorId;
            _settings.RecentClusterManager.RecClusterSaveCluster(_cluster);
        }
    }

    public void ForgetClient(string targetClientId)
    {
        // Sends the clipboard to a remote target when content transfer is on, using the same
        // dispatcher rule as ChangeActive; the local client is ignored.
        if (!_cluster.isLocalClient(targetClientId))
        {
            if (_cluster.ContentTransferEnabled)
            {
                if (System.Windows.Application.Current != null)
                {
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(
                        System.Windows.Threading.DispatcherPriority.Normal,
                        new Action(() => this.SyncClipboard(targetClientId)));
                }
                else
                    this.SyncClipboard(targetClientId);
            }
        }
    }

    /// <summary>
    /// Update Monitor Rotation state
    /// </summary>
    /// <returns>MonitorRotation</returns>      
    public MonitorRotation GetMonitorRotation()
    {
        // Any online remote with a different rotation gives None; otherwise the shared rotation is
        // mapped, with Landscape giving Rotate0, Portrait Rotate270, LandscapeFlipped Rotate180
        // and PortraitFlipped Rotate90.
        var localRotation = _cluster.Local.ScreenRotation;
        var remoteids = _cluster.GetRemoteClientIds();
        foreach (var remoteid in remoteids)
        {
            if (!_remoteConnectionManager.Exist(remoteid))
            {
                continue;
            }
            var remote = _cluster.GetRemote(remoteid);
            if (remote == null)
            {
                continue;
            }

            if (remote.ScreenRotation != localRotation)
            {
                return MonitorRotation.None;
            }
        }
        switch (localRotation)
        {
            case ClientInfo.Types.ScreenRotation.None:
                return MonitorRotation.None;
            case ClientInfo.Types.ScreenRotation.Landscape:
                return MonitorRotation.Rotate0;
            case ClientInfo.Types.ScreenRotation.Portrait:
                return MonitorRotation.Rotate270;
            case ClientInfo.Types.ScreenRotation.LandscapeFlipped:
                return MonitorRotation.Rotate180;
            case ClientInfo.Types.ScreenRotation.PortraitFlipped:
                return MonitorRotation.Rotate90;
            default:
                return MonitorRotation.None;
        }
    }

    /// <summary>
    /// Check if local and online remote monitors are all in a valid PBP window.
    /// </summary>
    /// <returns>whether all monitors are in a PBP window.</returns>
    private bool AllDisplayInPbp()
    {
        // Window indexes must lie from 0 to PbpLayoutCount minus 1: with a count of 2, windows 0
        // and 1 pass while -1 or 2 fail; offline remotes are skipped.
        if (_cluster.Local.MonitorWindow < 0 || _cluster.Local.MonitorWindow >= _systemManager.PbpLayoutCount) return false;
        var remotes = _cluster.GetRemoteClientIds();
        foreach (var remote in remotes)
        {
            if (!this.HasClient(remote)) continue;
            var remoteClient = _cluster.GetRemote(remote);
            if (remoteClient == null)
            {
                continue;
            }

            if (remoteClient.MonitorWindow < 0 || remoteClient.MonitorWindow >= _systemManager.PbpLayoutCount)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Starts or stops the download server depending on connections and content transfer.
    /// </summary>
    public void PauseNetwork()
    {
        // The download server runs only while a remote is connected and content transfer is on; in
        // every other case it is stopped.
        if (this.IsRunning() && _cluster.ContentTransferEnabled)
        {
            _downloadServer.Start(ContentTransferPort);
        }
        else
        {
            _downloadServer.Stop();
        }
    }


    public void UnlockDownloadServer()
    {
        // Unlocks only under the same conditions PauseNetwork uses to start the server.
        if (this.IsRunning() && _cluster.ContentTransferEnabled)
        {
            _downloadServer.Unlock();
        }
    }

    public void ReservedNoOp()
    {
    }

    private void ScanCallBack(DiscoveryReport report)
    {
        // A null or empty report leaves the previous list untouched; otherwise the list is
        // replaced with one entry per reported client.
        if (report?.Items == null || report.Items.Count == 0) return;
        _scannedClients.Clear();
        foreach (var item in report.Items)
        {
            FoundClient client = new FoundClient();
            client.ClientId = item.ClientId;
            client.ClusterId = item.ClusterId;
            client.IpAddress = item.IpAddress;
            client.IsOnline = item.IsOnline;
            client.IsSameMoniter = item.IsSameMoniter;
            _scannedClients.Add(client);
        }
    }

    public List<FoundClient> ScanForClients()
    {
        // Returns a copy, so callers can search it while a scan refills the bag.
        return _scannedClients.ToList();
    }

    #region Hotkey
    /// <summary>
    /// Relayed from the hotkey handler through OnHotkeyPressed once Start has subscribed.
    /// </summary>
    public event EventHandler<HotkeyInfo.Types.HotkeyFuncTable> HotkeyPressed;

    /// <summary>
    /// Set hotkey handler.
    /// </summary>
    /// <param name="handler">Hotkey handler.</param>
    public void SetHotkeyHandler(IHotkeyHandler handler)
    {
        // The keyboard hooker is re-pointed too; Start's event subscriptions stay on whichever
        // handler was set at that time.
        _hotkeyHandler = handler;
        _localKeyboardHooker.SetHotkeyHandler(_hotkeyHandler);
    }

    /// <summary>
    /// set local hot key and update cluster for notifying the other client
    /// </summary>
    /// <param name="fn">the function of hot key</param>
    /// <param name="keydata">the binding key of hot key</param>
    /// <returns>whether the hotkey was set</returns>
    public bool SetLocalHotkey(HotkeyInfo.Types.HotkeyFuncTable fn, DDMHotkey keydata)
    {
        // Keys.None clears the hotkey; any other key uses the handler's result, or true when there
        // is no handler. On success the cluster record is updated with a fresh timestamp.
        bool isSuccessful = false;
        if (keydata.key == Keys.None)
        {
            _hotkeyHandler?.ClearHotkey(fn);
            isSuccessful = true;
            SKvmLogger.Debug($"SetLocalHotKey by ClearHotkey: {fn}: {keydata}. success={isSuccessful}");
        }
        else
        {
            isSuccessful = _hotkeyHandler?.SetHotkey(fn, keydata) ?? true;
            SKvmLogger.Debug($"SetLocalHotKey: {fn}: {keydata}. success={isSuccessful}");
        }

        if (isSuccessful)
        {
            HotkeyFormatUtils.ToHotkeyInfo(keydata, fn, WindowsTimestamp.GetInstance().Get(), out var hotkeyinfo);
            _cluster.SetHotkey(fn, hotkeyinfo);
        }

        return isSuccessful;
    }

    /// <summary>
    /// clear local hot key
    /// </summary>
    /// <param name="fn">the function of hot key</param>
    public void ClearLocalHotkey(HotkeyInfo.Types.HotkeyFuncTable fn)
    {
        SKvmLogger.Debug($"ClearLocalHotkey: {fn}");
        // Only the local registration is cleared; the cluster's hotkey table is left as it is.
        _hotkeyHandler?.ClearHotkey(fn);
    }

    /// <summary>
    /// set local hot key and update cluster for notifying the other client
    /// </summary>
    /// <param name="hotkeyInfos"> the new binding key of DDM hot key</param>
    public void UpdateClusterHotkeys(List<HotkeyInfo> hotkeyInfos)
    {
        // A new function gets the current timestamp and is stored. A known one borrows the stored
        // timestamp so the comparison ignores time, and gets a fresh one only when it really
        // differs. Every entry is registered locally, and any change is broadcast at once; the
        // caller's HotkeyInfo objects get their timestamps changed.
        if (hotkeyInfos == null || !(hotkeyInfos.Count > 0)) { return; }

        int modify = 0;
        foreach (var hotkeyInfo in hotkeyInfos)
        {
            var hotkeyfunc = hotkeyInfo.HotkeyFunc;
            _systemManager.HotkeyInfoToDDMHotkey(hotkeyInfo, out var fn, out var ddmhotkey);

            if (!_cluster.Hotkeys.ContainsKey(hotkeyfunc))
            {
                hotkeyInfo.Timestamp =
                WindowsTimestamp.GetInstance().Get();

                _cluster.SetHotkey(hotkeyfunc, hotkeyInfo);
                modify++;
                _hotkeyHandler?.SetHotkey(hotkeyfunc, ddmhotkey);
            }
            else
            {
                hotkeyInfo.Timestamp = _cluster.Hotkeys[hotkeyfunc].Timestamp;

                if (!hotkeyInfo.Equals(_cluster.Hotkeys[hotkeyfunc]))
                {
                    hotkeyInfo.Timestamp = WindowsTimestamp.GetInstance().Get();
                    _cluster.SetHotkey(hotkeyfunc, hotkeyInfo);
                    modify++;
                    _hotkeyHandler?.SetHotkey(hotkeyfunc, ddmhotkey);
                }
                else
                {
                    _hotkeyHandler?.SetHotkey(hotkeyfunc, ddmhotkey);
                }
            }
        }

        if (modify > 0)
        {
            ClearRecentClusters();
        }
    }

    /// <summary>
    /// Sends the cluster hotkeys to all remote monitors.
    /// </summary>
    public void ClearRecentClusters()
    {
        // Sends every hotkey in the cluster table to every listed remote id in one SyncHotkey
        // command.
        HotkeyInfo[] hotkeyInfos = null;
        hotkeyInfos = _cluster.Hotkeys.Values.ToArray();
        if (hotkeyInfos == null) return;

        var logHotkeys = new StringBuilder();
        logHotkeys.Append("SyncHotkey: ");
        logHotkeys.Append(string.Join(", ", hotkeyInfos.Select(x => x.GetDisplayString())));

        SKvmLogger.Debug(logHotkeys.ToString());

        var cmd = CommandFactory.CreateSyncHotkey(_cluster.ClusterId, _cluster.Local.ClientId, hotkeyInfos);

        var remoteIds = _cluster.GetRemoteClientIds();
        foreach (var remoteId in remoteIds) _remoteConnectionManager.Send(remoteId, cmd);
    }

    public void EnableHotkeys(bool enable)
    {
        // Nothing happens when no hotkey handler is set.
        if (_hotkeyHandler != null) _hotkeyHandler.Enable = enable;
    }

    private void OnHotkeyPressed(object sender, HotkeyInfo.Types.HotkeyFuncTable e)
    {
        SKvmLogger.Debug($"OnHotkeyPressed func={e}");
        HotkeyPressed?.Invoke(this, e);
    }

    private void OnDoHotkey(object sender, HotkeyInfo.Types.HotkeyFuncTable e)
    {
        SKvmLogger.Debug($"OnDoHotkey func={e}");

        // Restoring the cursor switches to the local client; toggling the input source moves the
        // main source to the next one, and negative codes from GetNextSourceInSingleDisplay are
        // only logged.
        switch (e)
        {
            case HotkeyInfo.Types.HotkeyFuncTable.KvmrestoreMouseCursor:
                this.SwitchToSource(0);
                break;

            case HotkeyInfo.Types.HotkeyFuncTable.UsbkvmtoggleInputSource:

                var nextsource = this.GetNextSourceInSingleDisplay();
                if (nextsource < 0)
                {
                    SKvmLogger.Debug($"OnHotkeyPressed invalid nextSource={nextsource}");
                    break;
                }

                SKvmLogger.Debug($"OnHotkeyPressed change main source to nextSource={nextsource}");
                _systemManager.SetMainSource(nextsource);
                break;
        }
    }
    #endregion
    #region FileTransfer
    private bool IsValidClient(string client)
    {
        // A download request is accepted only from a client that is present and connected and is
        // not this machine.
        if (!this.HasClient(client))
        {
            SKvmLogger.Warning("Requests: " + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClientID, client) }) + " is not online");
            return false;
        }

        string localClientId;
        lock (SyncLocks.CLUSTER)
        {
            localClientId = this.GetLocalClient().ClientId;
        }

        if (localClientId == client)
        {
            SKvmLogger.Warning("Requests: Same client, stop download request");
            return false;
        }

        return true;
    }

    private string GetRemoteHostIp(string clientid)
    {
        // The connection manager supplies the remote host address of that client's connection.
        return _remoteConnectionManager.getRemotehostip(clientid);
    }

    private bool IsValidAddress(string address)
    {
        // Accepts an address only when it equals, as text, the endpoint address of an online
        // remote.
        lock (SyncLocks.CLUSTER)
        {
            foreach (var clientId in this.GetCluster().GetRemoteClientIds())
            {
                if (!this.HasClient(clientId)) continue;
                RemoteClient client = this.GetCluster().GetRemote(clientId);
                if (address == client?.Ep.Address.ToString()) return true;
            }
        }

        return false;
    }

    private bool IsValidClientAddress(string address)
    {
        // Same check as IsValidAddress, used by the download server for incoming connections.
        lock (SyncLocks.CLUSTER)
        {
            foreach (var clientId in this.GetCluster().GetRemoteClientIds())
            {
                if (!this.HasClient(clientId)) continue;
                RemoteClient client = this.GetCluster().GetRemote(clientId);
                if (address == client?.Ep.Address.ToString()) return true;
            }
        }

        return false;
    }

    private bool Authenticate(Microsoft.DevTunnels.Ssh.Events.SshAuthenticatingEventArgs e)
    {
        // Public-key authentication and public-key queries are both checked against the security
        // manager with user name, key algorithm and Base64 key bytes; any other authentication
        // type fails.
        var success = false;
        if (e.AuthenticationType == Microsoft.DevTunnels.Ssh.Events.SshAuthenticationType.ClientPublicKey)
        {
            success = _securityManager.IsKeyAuthorizedForClient(e.Username, e.PublicKey.KeyAlgorithmName,
                e.PublicKey.GetPublicKeyBytes().ToBase64());
        }
        else if (e.AuthenticationType ==
                 Microsoft.DevTunnels.Ssh.Events.SshAuthenticationType.ClientPublicKeyQuery)
        {
            success = _securityManager.IsKeyAuthorizedForClient(e.Username, e.PublicKey.KeyAlgorithmName,
                e.PublicKey.GetPublicKeyBytes().ToBase64());
        }

        return success;
    }

    private void OnPortOccupied(int port)
    {
        // Removes "XXXX" and the character after it, plus one more when that next one is a space:
        // "XXXX, YYYY" loses "XXXX, " and becomes the occupied port. An empty resource text
        // produces no notice.
        SKvmLogger.Debug($"Port({port}) is occupied");
        var noticeMessage = GetResourceText("NetworkKVMPortUsed");
        if (!string.IsNullOrEmpty(noticeMessage))
        {
            int i = noticeMessage.IndexOf("XXXX", StringComparison.Ordinal);
            if (i >= 0)
            {
                int length = 5;
                if (noticeMessage[i + length] == ' ') length++;
                noticeMessage = noticeMessage.Remove(i, length);
            }

            noticeMessage = noticeMessage.Replace("YYYY", port.ToString());
            this.HandleRemoteDisconnect(noticeMessage);
        }
    }
    #endregion
}
