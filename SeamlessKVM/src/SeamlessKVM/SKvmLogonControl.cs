/*
 * Holds the single application-wide instance that fronts an SkvmManager created from the supplied
 * settings and system manager. `Initialize` must succeed once before `GetInstance` can return the
 * instance. Core events and display changes from the system manager are raised again with this
 * object as the sender. Most other methods delegate to the core or the settings, and several
 * return early or give a default when the core is not running.
 */
namespace SeamlessKVM;

using System;
using AuthHandlers;
using SeamlessKVM.Common;

public class SKvmLogonControl {
    /// <summary>
    /// Taken by both Initialize and GetInstance, so creating the instance and reading it cannot
    /// interleave.
    /// </summary>
    private static readonly object _padlock = new();
    private static volatile SKvmLogonControl _instance;
    private readonly ISKvmSettings _settings;
    private readonly SKvmSystemManager _systemManager;
    private readonly SkvmManager _core;

    public event EventHandler<SKvmStatusForUi> StatusUpdated;
    public event EventHandler<SKvmSecurityForUi> SecurityUpdated;
    public event EventHandler Started;
    public event EventHandler Stopped;
    public event EventHandler DisplayChanged;
    public event EventHandler<string> Notified;

    /// <summary>
    /// A second call throws InvalidOperationException instead of replacing the existing instance.
    /// </summary>
    public static void Initialize(ISKvmSettings settings, SKvmSystemManager systemManager) {
        lock (_padlock) {
            if (_instance != null)
                throw new InvalidOperationException("SKVM already initialized");
            _instance = new SKvmLogonControl(settings, systemManager);
        }
    }

    /// <summary>
    /// Throws InvalidOperationException until Initialize has completed.
    /// </summary>
    public static SKvmLogonControl GetInstance() {
        lock (_padlock) {
            if (_instance == null)
                throw new InvalidOperationException("SKVM not initialized");
            return _instance;
        }
    }

    /// <summary>
    /// The core is created here from the same settings and system manager, and its five events are
    /// subscribed before any caller can reach the instance.
    /// </summary>
    private SKvmLogonControl(ISKvmSettings settings, SKvmSystemManager systemManager) {
        _settings = settings;
        _core = new SkvmManager(settings, systemManager);
        _core.StatusUpdated += this.OnCoreStatusUpdated;
        _core.SecurityUpdated += this.OnCoreSecurityUpdated;
        _core.Started += this.OnCoreStarted;
        _core.Stopped += this.OnCoreStopped;
        _core.Notified += this.OnCoreNotified;
        _systemManager = systemManager;
        _systemManager.DisplayChanged += this.OnDisplayChanged;
    }

    /// <summary>
    /// Handlers re-raise with this as the sender, so subscribers never see the core object.
    /// </summary>
    private void OnCoreStatusUpdated(object sender, SKvmStatusForUi e) {
        StatusUpdated?.Invoke(this, e);
    }

    private void OnCoreSecurityUpdated(object sender, SKvmSecurityForUi e) {
        SecurityUpdated?.Invoke(this, e);
    }

    private void OnCoreStarted(object sender, EventArgs e) {
        Started?.Invoke(this, e);
    }

    private void OnCoreStopped(object sender, EventArgs e) {
        Stopped?.Invoke(this, e);
    }

    public bool IsRunning() {
        return _core.Running;
    }

    /// <summary>
    /// This reads the core's cluster without the Running check that GetSetup and
    /// GetCurrentClusterId make.
    /// </summary>
    public bool IsFull() {
        Cluster cluster = _core.GetCluster();
        return cluster.IsFull();
    }

    /// <summary>
    /// This asks the core's IsRunning method, while IsRunning above reads the core's Running
    /// property.
    /// </summary>
    public bool IsOnline() {
        return _core.IsRunning();
    }

    /// <summary>
    /// Pbp is reported as SingleDisplay. Any other setup, or a stopped core, gives None.
    /// </summary>
    public SKvmSetup GetSetup() {
        if (!_core.Running) return SKvmSetup.None;
        Cluster cluster = _core.GetCluster();
        if (cluster.Setup is SeamlessKVM.Common.Proto.SetupType.SingleDisplay or SeamlessKVM.Common.Proto.SetupType.Pbp)
            return SKvmSetup.SingleDisplay;
        else if (cluster.Setup == SeamlessKVM.Common.Proto.SetupType.MultipleDisplays)
            return SKvmSetup.MultipleDisplays;
        else return SKvmSetup.None;
    }

    /// <summary>
    /// Already running means no-op; otherwise the system manager's boundaries are refreshed before
    /// the core starts.
    /// </summary>
    public void Start() {
        if (_core.Running) return;
        _systemManager.RefreshBoundarys();
        _core.Start();
    }

    public void Stop() {
        _core.Stop();
    }

    /// <summary>
    /// Does nothing when the core is stopped. Otherwise remotes are notified before the client is
    /// removed from the core.
    /// </summary>
    public void Disconnect(string clientId) {
        if (!_core.Running) return;
        _core.NotifyRemotesDisconnect(clientId);
        _core.IsClientOnline(clientId);
        _core.RemoveClient(clientId);
    }

    public void DisconnectSelf() {
        if (!_core.Running) return;
        _core.UpdateRecentClusters();
    }

    public void RenewSecurityKeys() {
        _core.ResetSecurityState();
    }

    public bool isNetworkKVMOn() {
        return _settings.isNetworkKVMOn;
    }

    public int getNetworkPort() {
        return _settings.NetworkPort;
    }

    public int getNetworkWritePort() {
        return _settings.NetworkWritePort;
    }

    public int getContentTransferPort() {
        return _settings.ContentTransferPort;
    }

    /// <summary>
    /// The DisplayChangedItem is dropped, and subscribers receive null event arguments.
    /// </summary>
    private void OnDisplayChanged(object sender, DisplayChangedItem e) {
        DisplayChanged?.Invoke(this, null);
    }

    /// <summary>
    /// An empty string means the core is not running.
    /// </summary>
    public string GetCurrentClusterId() {
        if (!_core.Running) return string.Empty;
        Cluster cluster = _core.GetCluster();
        return cluster.ClusterId;
    }

    private void OnCoreNotified(object sender, string e) {
        Notified?.Invoke(this, e);
    }

    /// <summary>
    /// This queries the core directly, whether or not it is running.
    /// </summary>
    public bool IsClientOnline(string clientId) {
        return _core.HasClient(clientId);
    }

    public void Suspend() {
        _core.SuspendSkvm();
    }

    public void Resume() {
        _core.ResumeSkvm();
    }

    public void StartListen() {
        _core.StartListeningAndDiscovery();
    }

    public void StopListen() {
        _core.StopListeningAndDiscovery();
    }
}
