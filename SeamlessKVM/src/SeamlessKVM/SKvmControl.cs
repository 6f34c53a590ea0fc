/*
 * Wraps one ClusterController in a process-wide object that UI code calls. The controller's events
 * are re-raised with this object as sender, and UI requests such as connect, scan, resume, cluster
 * naming, hotkeys and downloads become controller calls. Initialize must run once before
 * GetInstance, and both are serialized on one lock. Most operations first check _core.Running and,
 * when the controller is stopped, return a neutral value such as null, an empty string, false,
 * zero or SetupType.Invalid. System manager DDM online and offline events start and stop the
 * controller when network KVM is enabled in settings, and resume helper events pass straight
 * through.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using System.Net;
using System.Net.NetworkInformation;
using App.Kvm;
using AuthHandlers;
using ClusterHost;

using Serilog;
using Serilog.Events;

using SeamlessKVM.Keyboard;
using SeamlessKVM.Common;
using SeamlessKVM.FileTransfer;
using SeamlessKVM.Net;
using SeamlessKVM.Common.Proto;
using static SeamlessKVM.Common.SKvmException;
using System.Linq;
using Microsoft.Win32;
using System.Diagnostics.CodeAnalysis;
using Serilog.Core;
using System.Net.Sockets;
using Google.Protobuf.WellKnownTypes;
using static SeamlessKVM.Common.Proto.HotkeyInfo.Types;
using Serilog.Formatting.Json;


namespace SeamlessKVM
{
    /// <summary>
    /// The constructor is private, so the only instance is the one Initialize creates and
    /// GetInstance hands out.
    /// </summary>
    public class SKvmControl : ISKvmControl
    {
        /// <summary>
        /// Written only inside the _padlock lock in Initialize, and read under the same lock in
        /// GetInstance.
        /// </summary>
        private static volatile SKvmControl _instance;
        private static readonly object _padlock = new object();
        private readonly ISKvmSettings _settings;
        /// <summary>
        /// Written only by OnDDMOnline: true after a BindPortFailedException, false after a start
        /// that does not throw.
        /// </summary>
        public bool BindPortFailed { get; set; }

        /// <summary>
        /// Every public event below is raised with this object as sender, never with the
        /// controller, so subscribers see SKvmControl as the source.
        /// </summary>
        public event EventHandler<List<SkvmRecentCluster>> MultiDisplayRecentClusterUpdated;
        public event EventHandler<SKvmStatusForUi> StatusUpdated;
        public event EventHandler<SKvmStatusForUi> ClusterStatusUpdated;
        public event EventHandler<SKvmSecurityForUi> SecurityUpdated;
        public event EventHandler Started;
        public event EventHandler Stopped;
        public event EventHandler ResumeFinish;
        public event EventHandler ResumeStart;
        public event EventHandler ShowPincode;
        public event EventHandler<SKvmStatusForUi> Identify;
        public event EventHandler DisplayChanged;

        public event EventHandler<SKvmFileDownloadForUi> FileDownloading;
        public event EventHandler<SKvmFileOverwritePromptArg> FileOverwritePrompt;

        public event EventHandler<string> Notified;
        public event EventHandler<SKvmServiceStatusForUi> ServiceStatusUpdated;

        public event EventHandler<SetupType> SetupTypeChanged;
        public event EventHandler<List<HotkeyInfo>> HotkeyChanged;

        //Use,just store the value to KVM.Not sync to the hotkey value in control module.
        public event EventHandler<List<HotkeyInfo>> HotkeyChangedWithoutSyncHotkey;
        /// <summary>
        /// Relayed from the controller by an inline lambda in the constructor, like the two hotkey
        /// list events above.
        /// </summary>
        public event EventHandler<HotkeyInfo.Types.HotkeyFuncTable> HotkeyPressed;

        private readonly SKvmSystemManager _systemManager;
        private readonly ClusterController _core;

        /// <summary>
        /// A second call throws and keeps the first instance, and the constructor runs entirely
        /// inside the lock.
        /// </summary>
        public static void Initialize(ISKvmSettings settings, SKvmSystemManager systemManager)
        {
            lock (_padlock)
            {
                if (_instance != null)
                {
                    throw new InvalidOperationException("SKVM already initialized");
                }

                _instance = new SKvmControl(settings, systemManager);
            }
        }

        /// <summary>
        /// Throws until Initialize has succeeded, so callers cannot get a null instance.
        /// </summary>
        public static SKvmControl GetInstance()
        {
            lock (_padlock)
            {
                if (_instance == null)
                {
                    throw new InvalidOperationException("SKVM not initialized");
                }
                return _instance;
            }
        }

        /// <summary>
        /// Collapses bursts of SyncSingleDisplayPositions calls before _core.CheckAuthentication
        /// runs.
        /// </summary>
        private Debouncer _syncSingleDisplayPositionsDebounce = new Debouncer();
        /// <summary>
        /// The controller is built from the same settings and system manager this object keeps, and
        /// its events are wired before the system manager and ResumeHelper events.
        /// </summary>
        private SKvmControl(ISKvmSettings settings, SKvmSystemManager systemManager)
        {
            _settings = settings;
            _core = new ClusterController(settings, systemManager);

            // Register Core Events
            _core.MultiDisplayRecentClusterUpdated += this.OnMultiDisplayRecentClusterUpdated;
            _core.StatusUpdated += this.OnStatusUpdated;
            _core.ClusterStatusUpdated += this.OnClusterStatusUpdated;
            _core.SecurityUpdated += this.OnSecurityUpdated;
            _core.Started += this.OnCoreStarted;
            _core.Stopped += this.OnCoreStopped;
            _core.Identify += this.OnCoreIdentify;

            _core.FileDownloading += this.OnCoreFileDownloading;
            _core.FileOverwritePrompt += this.OnCoreFileOverwritePrompt;
            _core.Notified += this.OnCoreNotified;
            _core.ServiceStatusUpdated += this.OncoreServiceStatusUpdated;

            _core.SetupTypeChanged += this.OncoreSetupTypeChanged;
            // The inline lambdas relay hotkey events in the same way the named handlers below
            // relay the other controller events.
            _core.HotkeyChanged += (object sender, List<HotkeyInfo> hotkeyInfos) => {
                this.HotkeyChanged?.Invoke(this, hotkeyInfos);
            };
            _core.HotkeyChangedWithoutSyncHotkey += (object sender, List<HotkeyInfo> hotkeyInfos) => {
                this.HotkeyChangedWithoutSyncHotkey?.Invoke(this, hotkeyInfos);
            };
            _core.HotkeyPressed += (object sender, HotkeyInfo.Types.HotkeyFuncTable hotkeyFunc) => {
                this.HotkeyPressed?.Invoke(this, hotkeyFunc);
            };
            
            // Register System Events
            _systemManager = systemManager;
            _systemManager.DDMOnline += OnDDMOnline;
            _systemManager.DDMOffline += OnDDMOffline;
            _systemManager.DisplayChanged += this.OnDisplayChanged;

            // Subscribes to the ResumeHelper singleton, so resume start and finish reach this
            // object's subscribers as ResumeStart and ResumeFinish.
            ResumeHelper.GetInstance().ResumeFinish += OnResumeFinished;
            ResumeHelper.GetInstance().ResumeStart += OnResumeStart;
        }


        #region core Event
        /// <summary>
        /// Each handler re-raises with this as sender and the same payload, and does nothing when
        /// the public event has no subscribers.
        /// </summary>
        private void OnMultiDisplayRecentClusterUpdated(object sender, List<SkvmRecentCluster> list) => MultiDisplayRecentClusterUpdated?.Invoke(this, list);
        private void OnStatusUpdated(object sender, SKvmStatusForUi e) => StatusUpdated?.Invoke(this, e);
        private void OnClusterStatusUpdated(object sender, SKvmStatusForUi e) => ClusterStatusUpdated?.Invoke(this, e);
        private void OnSecurityUpdated(object sender, SKvmSecurityForUi e) => SecurityUpdated?.Invoke(this, e);
        private void OnCoreStarted(object sender, EventArgs e) => Started?.Invoke(this, e);
        private void OnCoreStopped(object sender, EventArgs e) => Stopped?.Invoke(this, e);
        private void OnCoreIdentify(object sender, SKvmStatusForUi e) => Identify?.Invoke(this, e);
        private void OnCoreFileDownloading(object sender, SKvmFileDownloadForUi e) => FileDownloading?.Invoke(this, e);
        private void OnCoreFileOverwritePrompt(object sender, SKvmFileOverwritePromptArg e) => FileOverwritePrompt?.Invoke(this, e);
        private void OnCoreNotified(object sender, string e) => Notified?.Invoke(this, e);
        private void OncoreServiceStatusUpdated(object sender, SKvmServiceStatusForUi e) => ServiceStatusUpdated?.Invoke(this, e);

        #endregion

        #region System Event
        /// <summary>
        /// These are public, so other code can also raise ResumeStart and ResumeFinish by calling
        /// them directly.
        /// </summary>
        public void OnResumeStart(object sender, EventArgs e) => ResumeStart?.Invoke(this, e);
        public void OnResumeFinished(object sender, EventArgs e) => ResumeFinish?.Invoke(this, e);
        #endregion 

        /// <summary>
        /// Reads the Running property, while IsOnline calls the separate _core.IsRunning() method.
        /// </summary>
        public bool IsRunning()
        {
            return _core.Running;
        }

        /// <summary>
        /// No Running check: the cluster returned by GetCluster is used directly.
        /// </summary>
        public bool IsFull()
        {
            Cluster cluster = _core.GetCluster();
            return cluster.IsFull();
        }

        public bool IsOnline()
        {
            return _core.IsRunning();
        }

        /// <summary>
        /// Goes through Leave, so nothing happens while the controller is stopped.
        /// </summary>
        public void LeaveSelf()
        {
            LocalClient client = _core.GetLocalClient();
            this.Leave(client.ClientId);
        }

        public void resetCluster()
        {
            // Reset core to start new session.
            if (!this._core.Running)
                return;
            this._core.ResumeNetwork();
        }

        /// <summary>
        /// Both SetupType.SingleDisplay and SetupType.Pbp map to SKvmSetup.SingleDisplay. For
        /// example, a Pbp cluster returns SingleDisplay, and any setup other than the three checked
        /// returns None.
        /// </summary>
        public SKvmSetup GetSetup()
        {
            if (!this._core.Running)
                return SKvmSetup.None;

            Cluster cluster = _core.GetCluster();

            if (cluster.Setup == SetupType.SingleDisplay
                || cluster.Setup == SetupType.Pbp)
                return SKvmSetup.SingleDisplay;
            else if (cluster.Setup == SetupType.MultipleDisplays)
                return SKvmSetup.MultipleDisplays;
            return SKvmSetup.None;
        }

        public string GetCurrentClusterName()
        {
            if (!this._core.Running)
                return string.Empty;
            
            Cluster cluster = _core.GetCluster();
            return cluster.ClusterName;
        }

        public bool GetCurrentAutoConnectFeature()
        {
            if (!this._core.Running)
                return false;

            return this._core.HasAutoConnectFeature();
        }

        public bool GetCurrentContentTransferFeature()
        {
            if (!this._core.Running)
                return false;

            return this._core.HasContentTransferFeature();
        }

        /// <summary>
        /// Returns at once when already running, so repeated calls are harmless. Boundaries are
        /// refreshed before the controller starts.
        /// </summary>
        public void Start()
        {
            if (this._core.Running)
                return;

            _systemManager.RefreshBoundarys();
            this._core.Start();
        }

        /// <summary>
        /// Unconditional, unlike most members here, and it is left to the controller to handle a
        /// stop while not running.
        /// </summary>
        public void Stop()
        {
            this._core.Stop();
        }

        /// <summary>
        /// Only closes the wizard, and only while running.
        /// </summary>
        public void UpdateUI()
        {
            if (this._core.Running)
                this._core.CloseWizard();
        }

        public void UpdateClusterInfo()
        {
            if (this._core.Running)
                this._core.RaiseClusterStatusUpdated();
        }

        public void SendIdentify()
        {
            if (this._core.Running)
                this._core.SendIdentify();
        }

        /// <summary>
        /// Forwards to ShowPinOnActiveClient without a Running check.
        /// </summary>
        public void SendNotify()
        {
            this._core.ShowPinOnActiveClient();
        }

        /// <summary>
        /// Callers must handle null, which means the controller is stopped.
        /// </summary>
        public SKvmStatusForUi GetStatus()
        {
            return this._core.Running ? this._core.BuildUiStatus() : null;
        }

        /// <summary>
        /// The IP dialog's form: a link the user asks for (not an automatic one) is user-active,
        /// and the invitation goes with it unless the dialog ignores it. The link always goes to
        /// the host at the address (connectHost).
        /// </summary>
        public Exception NewConnect(IPAddress ip, SKvmSetup setup, string pinCode, bool connectHost, bool isAutoConnect, bool ignoreConnectInvitation) =>
            NewConnect(ip, setup, pinCode, IsUserActive: !isAutoConnect, InviteFlag: !ignoreConnectInvitation);

        /// <summary>
        /// Returns null when stopped or when setup is None, and otherwise returns whatever
        /// StartSetup returns, where null can also mean no error. Session state is updated before
        /// StartSetup, so the setup reads the new setup type or credentials.
        /// </summary>
        public Exception NewConnect(IPAddress ip, SKvmSetup setup, 
            string pinCode = null, bool IsUserActive = false, bool InviteFlag = false, 
            bool IsResume = false, 
            string clientName = null, string clientId = null)
        {
            if (!this._core.Running)
                return null;

            if (setup == SKvmSetup.None)
                return null;

            if (setup == SKvmSetup.SingleDisplay)
            {
                // PbpLayout 0 picks SingleDisplay, and any other value, for example 2, picks Pbp.
                SetupType type = _systemManager.PbpLayout == 0
                    ? SetupType.SingleDisplay
                    : SetupType.Pbp;
                this._core.GetSessionState().ApplySetup(type);
                return this._core.StartSetup(ip, type, IsUserActive, InviteFlag, null, IsResume, 
                    false, clientId);
            }
            else if (setup == SKvmSetup.MultipleDisplays)
            {
                // A missing PIN is stored as an empty string, so the credentials call never
                // receives null.
                if (pinCode == null) pinCode = string.Empty;
                this._core.GetSessionState().ApplyKeyCredentials(SecurityControllerBase.USERNAME_MD, pinCode);
                return this._core.StartSetup(ip, SetupType.MultipleDisplays, IsUserActive, InviteFlag, null, IsResume, 
                    false, clientId);
            }

            return null;
        }

        /// <summary>
        /// Uses the same setup mapping and credential steps as NewConnect, but goes through
        /// TryConnectToIp and reports no result.
        /// </summary>
        public void Connect(IPAddress ip, SKvmSetup setup, string pinCode = null, bool IsKnowHost = true)
        {
            if (!this._core.Running)
                return;

            if (setup == SKvmSetup.None)
                return;

            if (setup == SKvmSetup.SingleDisplay)
            {
                SetupType type = _systemManager.PbpLayout == 0
                    ? SetupType.SingleDisplay
                    : SetupType.Pbp;
                this._core.GetSessionState().ApplySetup(type);
                this._core.TryConnectToIp(ip, type, false, IsKnowHost, false);
            }
            else if (setup == SKvmSetup.MultipleDisplays)
            {
                if (pinCode == null) pinCode = string.Empty;
                this._core.GetSessionState().ApplyKeyCredentials(SecurityControllerBase.USERNAME_MD, pinCode);
                this._core.TryConnectToIp(ip, SetupType.MultipleDisplays, false, IsKnowHost, false);
            }
        }

        public Exception ReConnect(IPAddress ip, SKvmSetup setup, string pinCode=null, bool IsKnowHost = true) {
            return null;
        }

        /// <summary>
        /// Returns the exception built by _core.CreateError for this client, or null while stopped.
        /// </summary>
        public Exception Reconnect (string clientId, bool IsUsterActive = false, bool inviteflag = false) {
            if (!this._core.Running) return null;

            return this._core.CreateError(clientId, IsUsterActive, inviteflag);
        }

        /// <summary>
        /// Others are notified before the client is removed, so the removal happens after the
        /// notice has gone out.
        /// </summary>
        public void Disconnect(string clientId)
        {
            if (!this._core.Running)
                return;

            _core.NotifyOthersOfDisconnect(clientId);
            _core.IsClientOnline(clientId);
            _core.RemoveClient(clientId);
        }

        /// <summary>
        /// Runs synchronously: it records the recent clusters, then calls resetCluster, which
        /// resumes the network while running.
        /// </summary>
        public void UIselectNoneAsync()
        {
            if (!this._core.Running)
                return;

            _core.UpdateRecentClusters();
            resetCluster();
        }

        /// <summary>
        /// Only records the recent clusters and does not call resetCluster.
        /// </summary>
        public void DisconnectSelf()
        {
            if (!this._core.Running)
                return;

            _core.UpdateRecentClusters();
        }

        /// <summary>
        /// The command is broadcast to remotes before the client is disconnected.
        /// </summary>
        public void Leave(string clientId)
        {
            if (!this._core.Running)
                return;

            _core.BroadcastCommandToRemotes(clientId);
            _core.DisconnectClient(clientId);
        }

        public void Swap(string clientId1, string clientId2)
        {
            if (!_core.Running)
                return;

            _core.SwapClients(clientId1, clientId2);
        }

        // not for multi monitor
        public void SwapSingleDisplayPositions(int X, int Y)
        {
            if (!_core.Running)
                return;

            _core.SwapDisplayPositions(X, Y);
        }

        /// <summary>
        /// Disconnects the local client by its own id, whereas LeaveSelf goes through Leave and
        /// broadcasts first.
        /// </summary>
        public void Dismiss()
        {
            if (!this._core.Running)
                return;

            LocalClient localClient = this._core.GetLocalClient();
            this._core.DisconnectClient(localClient.ClientId);
        }

        /// <summary>
        /// Returns null, not a Task, when stopped or for SKvmSetup.None, so awaiting callers must
        /// test for null first. Single display always scans as Pbp, whatever PbpLayout holds.
        /// </summary>
        public Task<DiscoveryReport> Scan(SKvmSetup setup, string interfaceId, DiscoveryReportHandler scanResultHandler, CancellationToken ct) {
            if (!this._core.Running)
                return null;

            if (setup == SKvmSetup.SingleDisplay)
                return _core.ScanDiscovery(SetupType.Pbp, interfaceId, scanResultHandler, ct);
            else if (setup == SKvmSetup.MultipleDisplays)
                return _core.ScanDiscovery(SetupType.MultipleDisplays, interfaceId, scanResultHandler, ct);

            return null;
        }

        /// <summary>
        /// Passes 1000 as the interval to the Debouncer, which decides when
        /// ApplySingleDisplayPositions runs.
        /// </summary>
        public void SyncSingleDisplayPositions()
        {
            if (!this._core.Running)
                return;

            _syncSingleDisplayPositionsDebounce.DebounceImmediate(1000d, ApplySingleDisplayPositions);
        }

        private void ApplySingleDisplayPositions() => _core.CheckAuthentication();

        // not for multi monitor
        public void CancelAutoConnectSingleDisplay()
        {
            _core.DoNothing();
        }

        /// <summary>
        /// These getters read settings directly and work whether or not the controller is running.
        /// </summary>
        public bool isNetworkKVMOn()
        {
            return _settings.isNetworkKVMOn;
        }

        public int getNetworkPort()
        {
            return _settings.NetworkPort;
        }

        public int getNetworkWritePort()
        {
            return _settings.NetworkWritePort;
        }

        public int getContentTransferPort()
        {
            return _settings.ContentTransferPort;
        }

        /// <summary>
        /// DDMRunning is set before any other check, so it becomes true even when network KVM is
        /// off or the controller is already running.
        /// </summary>
        public void OnDDMOnline(object sender, EventArgs e) {
            SKvmLogger.Debug("OnDDMOnline");
            _core.DDMRunning = true;

            if (isNetworkKVMOn())
            {
                // An early return here leaves BindPortFailed as it was.
                if (_core.Running) return;
                _systemManager.RefreshBoundarys();
                try
                {
                    _core.Start();
                    // Set only after Start returns without throwing, so a failed start keeps the
                    // previous flag value.
                    BindPortFailed = false;  // 成功启动 Core 之后，设置 BindPortFailed 为 false
                }
                catch (BindPortFailedException ex)
                {
                    BindPortFailed = true;
                    SKvmLogger.Error(ex, "SKvmCore.Start() BindPortFailedException " + ex.Message);
                }
                catch (Exception ex)
                {
                    // Any other start failure is logged and not rethrown, and BindPortFailed keeps
                    // its previous value.
                    SKvmLogger.Error(ex, "SKvmCore.Start() error " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Recent clusters are saved before Stop so the current group can still be resumed later.
        /// Both steps run only when network KVM is on.
        /// </summary>
        private void OnDDMOffline(object sender, EventArgs e)
        {
            SKvmLogger.Debug("OnDDMOffline");
            // Cleared regardless of the network KVM setting.
            _core.DDMRunning = false;

            if (isNetworkKVMOn())
            {
                _core.UpdateRecentClusters();
                _core.Stop();
            }
        }

        /// <summary>
        /// The DisplayChangedItem is dropped, and subscribers receive null event args.
        /// </summary>
        private void OnDisplayChanged(object sender,DisplayChangedItem e) {
            DisplayChanged?.Invoke(this,null);
        }

        /// <summary>
        /// Sets the flag only and neither starts nor stops the controller, unlike the DDM event
        /// handlers.
        /// </summary>
        public void SetDDMRunning(bool running)
        {
            SKvmLogger.Debug($"SetDDMRunning running={running}");
            this._core.DDMRunning = running;
        }

        /// <summary>
        /// Goes through the settings' RecentClusterManager rather than the controller.
        /// </summary>
        public void UpdateMultipleDisplaysRecentClusterUI()
        {
            _settings.RecentClusterManager.RecClusterUpdateUI();
        }

        public List<SkvmRecentCluster> GetRecentClusters()
        {
            return _core.GetRecentClusters();
        }

        public bool IsClusterNameExistInRecentClusters(string clusterName)
        {
            return _settings.RecentClusterManager.RecClusterIsClusterNameExist(clusterName);
        }

        /// <summary>
        /// This and the other by-id setters below forward without a Running check.
        /// </summary>
        public void SetClusterName(string clusterName, string clusterId)
        {
            _core.SetClusterNameById(clusterName, clusterId);
        }

        public void SetAutoConnectEnabled(bool enabled, string clusterId)
        {
            _core.SetAutoConnectById(enabled,clusterId);
        }

        public void SetContentTransferEnabled(bool enabled, string clusterId)
        {
            _core.SetContentTransferById(enabled, clusterId);
        }

        /// <summary>
        /// Forwards the id to _core.ShowMessage.
        /// </summary>
        public void RemoveClusterWithId(string clusterId)
        {
            _core.ShowMessage(clusterId);
        }

        /// <summary>
        /// The id is read from _core.GetCluster() without a Running check.
        /// </summary>
        public void RemoveCurrentCluster() {
            _core.ShowMessage(_core.GetCluster().ClusterId);
        }

        public void SetCurrentClusterName(string clusterName)
        {
            if (!this._core.Running)
                return;

            _core.SetClusterName(clusterName);
        }

        /// <summary>
        /// Passes the id to _core.RemoveCluster, only while running.
        /// </summary>
        public void LoadRecentClusterWithId(string recentClusterId)
        {
            if (!this._core.Running)
                return;

            _core.RemoveCluster(recentClusterId);
        }

        public string GetCurrentClusterId()
        {
            if (!this._core.Running)
                return string.Empty;

            Cluster cluster = _core.GetCluster();
            return cluster.ClusterId;
        }

        /// <summary>
        /// Being async void, it returns to the caller at the first await and gives no Task to
        /// observe. ResumeStart is raised with null sender and args, all remotes are awaited to
        /// disconnect, the cluster is loaded, and then the resume runs on the given interface.
        /// </summary>
        public async void switchClusterAsync(string ClusterId,string networkId) {
            this.ResumeStart?.Invoke(null, null);

            await this._core.DisconnectAllRemotesAsync();
            this.LoadRecentClusterWithId(ClusterId);
            try {
                var result = await this.ResumeCurrentClusterWithInterface(networkId, CancellationToken.None);
                // Runs only after the resume task completes without throwing. A failure in either
                // the resume or this call is logged by the catch below.
                this.SetPreferMonitor();
            } catch (Exception e) {
                SKvmLogger.Error(e, "switch cluster error");
            }
        }

        /// <summary>
        /// While stopped, returns a completed task holding AutoConnectResult(false, 0, 0) rather
        /// than null.
        /// </summary>
        public Task<AutoConnectResult> ResumeCurrentClusterWithInterface(string networkInterfaceId,CancellationToken ct = default)
        {
            if (!this._core.Running)
                return Task.FromResult(new AutoConnectResult(false, 0, 0));

            return _core.ResumeAutoConnect(networkInterfaceId,ct);
        }

        /// <summary>
        /// Uses the same stopped result as above. The transition defaults to SkvmOn when the caller
        /// omits it.
        /// </summary>
        public Task<AutoConnectResult> ResumeAllRecentClustersWithInterface(string networkInterfaceId,CancellationToken ct = default,Transition transition = Transition.SkvmOn)
        {
            if (!this._core.Running)
                return Task.FromResult(new AutoConnectResult(false, 0, 0));

            return _core.ConnectWithTransition(networkInterfaceId,ct,transition);
        }

        /// <summary>
        /// Calls _core.StartDiscovery with no Running check.
        /// </summary>
        public void CancelResume()
        {
            _core.StartDiscovery();
        }

        /// <summary>
        /// Calls _core.RestartListening.
        /// </summary>
        public void RenewSecurityKeys()
        {
            _core.RestartListening();
        }

        public void SetConnectPinCode(string pinCode)
        {
            _core.SetSecurityClient(pinCode);
        }

        public void ResetConnectPinCode()
        {
            _core.ResetSecurityClient();
        }

        /// <summary>
        /// No Running check. The result has one source per client in the UI status, in list order.
        /// For example, clients with sources 1 and 2 give [1, 2].
        /// </summary>
        public int[] GetInputSources()
        {
            Cluster cluster = _core.GetCluster();
            SKvmStatusForUi m_uiStatus = cluster.GetUiStatus();
            List<int> sources = new List<int>();
            foreach (SKvmStatusForUi.Client client in m_uiStatus.Clients)
            {
                sources.Add(client.MonitorSource);
            }
            return sources.ToArray();
        }

        /// <summary>
        /// This overload without an id sets the flag directly on the current cluster object.
        /// </summary>
        public void SetContentTransferEnabled(bool enabled)
        {
            _core.GetCluster().ContentTransferEnabled = enabled;
        }

        public bool GetContentTransfer()
        {
            return _core.GetCluster().ContentTransferEnabled;
        }

        /// <summary>
        /// Returns 0 while stopped.
        /// </summary>
        public int GetNextSourceInSingleDisplayFull()
        {
            if (!this._core.Running)
                return 0;

            return _core.GetNextSourceInSingleDisplay();
        }

        /// <summary>
        /// Sends the sources first and then resets the connection, with no Running check.
        /// </summary>
        public void SetMainSource(int mainSource)
        {
            this._core.SendInputSourcesFromSystem(mainSource);
            this._core.ResetConnection();
        }

        public void SetPipPbpSources(int[] pipPbpSources)
        {
            if (!this._core.Running)
                return;

            this._core.SetPbpSources(pipPbpSources);
        }

        /// <summary>
        /// Uses _core.HasClient and has no Running check, unlike IsClientExsist, which asks the
        /// cluster.
        /// </summary>
        public bool IsClientOnline(string clientId)
        {
            return this._core.HasClient(clientId);
        }

        /// <summary>
        /// The service, listening and share mouse methods below forward unconditionally.
        /// </summary>
        public void Suspend()
        {
            _core.SuspendService();
        }

        public void Resume()
        {
            _core.ResumeService();
        }

        public void StartListen()
        {
            _core.StartListeningAndDiscovery();
        }

        public void StopListen()
        {
            _core.StopListeningAndDiscovery();
        }

        public void StartServiceConnection()
        {
            _core.StartShareMouseService();
        }

        public void StopServiceConnection()
        {
            _core.StopShareMouseService();
        }

        public string GetMonitorDeviceName()
        {
            return _systemManager.DeviceName;
        }

        public void UnlockNetwork()
        {
            _core.ClearSecurityLock();
        }

        /// <summary>
        /// Ignored while stopped.
        /// </summary>
        public void CancelAllDownload()
        {
            if (this._core.Running)
                _core.CancelAllDownloadRequests();
        }

        public void UpdateServiceUI()
        {
            this._core.RaiseServiceStatus();
        }

        public void UpdatePbpMode(int pbpMode)
        {
            if (!this._core.Running)
                return;

            _core.SendDisplayCommandToAll(pbpMode);
        }
        
        /// <summary>
        /// Calls the controller's handler directly, with this as sender and null args.
        /// </summary>
        public void UpdateHybridPbp()
        {
            if (!this._core.Running)
                return;

            _core.OnSOLTARIXMonitorInfoGot(this,null);
        }

        // called from UI.
        public void OnDownloadProgressChangedFromUI(object sender, SKvmFileNotifyFromUI notify)
        {
            // Only a Canceled status acts. Every other status is ignored, and a cancel is dropped
            // while stopped.
            if (notify.Status == SKvmFileDownloadForUi.DownloadStatus.Canceled)
            {
                if (this._core.Running)
                    _core.CancelDownloadRequest(notify.RequestId, notify.Host, notify.SrcPath, notify.DestPath);
            }
        }

        /// <summary>
        /// Returns the controller's result for the registration.
        /// </summary>
        public bool RegisterLocalDDMHotkey(HotkeyInfo.Types.HotkeyFuncTable hotkeyfn, DDMHotkey hotkey)
        {
            return _core.SetLocalHotkey(hotkeyfn, hotkey);
        }

        public void UnregisterLocalDDMHHotkey(HotkeyInfo.Types.HotkeyFuncTable hotkeyfn)
        {
            _core.ClearLocalHotkey(hotkeyfn);
        }

        /// <summary>
        /// A null or empty list is ignored, so this path cannot clear the cluster hotkeys.
        /// </summary>
        public void RegisterLocalHotkeys(List<HotkeyInfo> hotkeyInfos)
        {
            if ((hotkeyInfos != null) && (hotkeyInfos.Count > 0))
            {
                _core.UpdateClusterHotkeys(hotkeyInfos);
            }
        }

        public void SetLocalHotkeyEnabled(bool enable)
        {
            _core.EnableHotkeys(enable);
        }

        /// <summary>
        /// While running, calls _core.ClearRecentClusters.
        /// </summary>
        public void SyncHotkey()
        {
            if (this._core.Running)
                _core.ClearRecentClusters();
        }

        public IDownloadServer GetDownloadServer()
        {
            return _core.GetDownloadServer();
        }

        public IDownloadManager GetDownloadManager()
        {
            return this._core.GetDownloadManager();
        }

        /// <summary>
        /// No null check on the local client, unlike GetLocalClientIP.
        /// </summary>
        public string LocalClientId()
        {
            return _core.GetLocalClient().ClientId;
        }

        /// <summary>
        /// Unlike GetSetup, this returns the raw setup, so Pbp stays Pbp. It returns Invalid when
        /// stopped or when there is no cluster.
        /// </summary>
        public SetupType GetSetupType()
        {
            if (!_core.Running)
                return SetupType.Invalid;

            Cluster cluster = this._core.GetCluster();
            if (cluster == null)
                return SetupType.Invalid;

            return cluster.Setup;
        }

        public bool IsClientExsist(string clientId)
        {
            if (!this._core.Running)
                return false;

            return this._core.GetCluster().IsClientExist(clientId);
        }

        /// <summary>
        /// Scans remote clients in the order GetRemoteClientIds gives and returns the first whose
        /// endpoint address equals ip, or an empty string. IPAddress.Equals also compares address
        /// family, so an IPv4 address does not match its IPv4-mapped IPv6 form.
        /// </summary>
        public string GetClientId(IPAddress ip)
        {
            if (!this._core.Running)
                return string.Empty;

            Cluster cluster = this._core.GetCluster();
            if (cluster == null)
                return string.Empty;

            var remoteClientIds = cluster.GetRemoteClientIds();
            foreach (var clientId in remoteClientIds)
            {
                var remoteClient = cluster.GetRemote(clientId);
                // An id that no longer resolves to a remote is skipped.
                if (remoteClient == null)
                    continue;

                if (remoteClient.Ep.Address.Equals(ip))
                {
                    return clientId;
                }
            }

            return string.Empty;
        }

        private void OncoreSetupTypeChanged(object sender, SetupType setup) 
            => SetupTypeChanged?.Invoke(this, setup);

        /// <summary>
        /// Returns the controller's own per-event handler counts.
        /// </summary>
        public Dictionary<string, List<int>> GetCoreSubscribeEventHandlerCount()
            => _core.GetEventHandlerSubscribeCounts();

        /// <summary>
        /// Raises Notified directly with this as sender, without involving the controller.
        /// </summary>
        public void RaiseNotification(string notice) => Notified?.Invoke(this,notice);


        /// <summary>
        /// While running, calls _core.TrySetupSingleDisplay.
        /// </summary>
        public void RefreshLocalClientIP()
        {
            if (this._core.Running)
                this._core.TrySetupSingleDisplay();
        }

        public void SetPreferMonitor() => _core.SavePreferMonitor();

        /// <summary>
        /// Checks the ResumeHelper static state only while running, and reports false otherwise.
        /// </summary>
        public bool IsinResume() {
            if (this._core.Running) return ResumeHelper.IsAnyResumeActive();
            else return false;
        }

        /// <summary>
        /// Returns null when there is no local client or no preferred endpoint.
        /// </summary>
        public IPAddress GetLocalClientIP() {
            return this._core.GetLocalClient()?.PreferredEp?.Address;
        }

        /// <summary>
        /// Returns _core.IsClusterOnline().
        /// </summary>
        public bool IsHybridMode() => _core.IsClusterOnline();
        public MonitorRotation GetMonitorRotation() => _core.GetMonitorRotation();

        /// <summary>
        /// Calls _core.RestartNetwork with no Running check.
        /// </summary>
        public void needResumeAgain() {
            _core.RestartNetwork();
        }

    }
}
