/*
 * Declares the contracts the KVM app is built around. They cover severity levels for logging and
 * an app controller that exposes cluster state, input forwarding, network control, security, setup
 * wizard and UI calls. They also cover a hotkey control that raises change and press events, a
 * settings source for IDs, ports, folders and feature switches, and a recent-cluster store. Only
 * signatures appear here, so the implementers define call order, threading and failure behaviour.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using ClusterHost;
using SeamlessKVM;
using SeamlessKVM.Common;
using SeamlessKVM.Common.Proto;
using SeamlessKVM.DragDrop;
using SeamlessKVM.Keyboard;
using SeamlessKVM.Net;

namespace App.Kvm
{
    /// <summary>
    /// Members take implicit values 0 to 5 in declared order, so the numbers do not rank severity:
    /// Error is 1, Info is 3 and Verbose is 5. Inserting a member shifts every later value.
    /// </summary>
    internal enum LogSeverity
    {
        Debug,
        Error,
        Fatal,
        Info,
        Warning,
        Verbose,
    }

    internal interface IAppController
    {
        Cluster GetCluster();
        LocalClient GetLocalClient();
        void HandleDragData(DragData dragData);
        void SendKeyboardCommand(CommandKeyboard.Types.SubType subType, Keys key);
        void SendMouseCommand(CommandMouse.Types.SubType subType, int x, int y, int wheelDelta);
        void SetPointerPosition(string clientId, float x, float y);
        void SwitchToSource(int source);
        void SendClusterCommand(string clientId, BaseClusterCommand command);
        /// <summary>
        /// Unlike SendClusterCommand, this returns a BaseClusterCommand, so the caller gets a
        /// command back from the same call to one client.
        /// </summary>
        BaseClusterCommand ExchangeClusterCommand(string clientId, BaseClusterCommand command);
        void RemoveClient(string clientId);
        void DisconnectClient(string clientId);
        void ForceStop();
        void HandleRemoteDisconnect(string clientId);
        List<FoundClient> ScanForClients();
        /// <summary>
        /// These are the same three port names that ISKvmSettings exposes, offered here read-only.
        /// </summary>
        int NetworkPort { get; }
        int NetworkWritePort { get; }
        int ContentTransferPort { get; }
        void StopNetwork();
        void RestartNetwork();
        void RegisterConnection(string clientId, IRemoteConnection connection);
        void AddEndpointClient(IPEndPoint endPoint, string clientId);
        bool IsClientOnline(string clientId);
        void ApplyClusterState(ClusterState state, ClusterData data, IPEndPoint endPoint);
        void ApplyClusterState(ClusterState state, ClusterData data);
        void SetClusterState(ClusterState state);
        void SetClusterData(ClusterData data);
        void SetSetupType(SetupType setupType);
        (ClusterState, ClusterData) GetClusterStateSnapshot();
        bool IsClientConnected(string clientId);
        bool IsRunning();
        bool HasClient(string clientId);
        bool IsNetworkReady();
        bool IsClusterOnline();
        void ResetConnection();
        void ReloadSettings();
        void StopClient();
        void StartClient();
        void ClearCluster();
        SecurityControllerBase GetSessionState();
        void UpdateClientStatus(string clientId, bool online, bool connected);
        void SetLastUpdated(DateTime time);
        void RefreshUi();
        void ApplySecurity(SKvmSecurityForUi security);
        void CheckAuthentication();
        string GetAuthenticationKey();
        int GetConnectionCount();
        int GetActiveClientCount();
        void ShowWizard();
        void CloseWizard();
        void ApplyNetworkSettings();
        void ShowMainWindow();
        void ReportError(ErrorType error);
        void ClearErrors();
        void SetCluster(Cluster cluster);
        long GetClusterTimestamp(string clusterId);
        bool IsClusterMatch(string clusterId, string otherId);
        void RemoveCluster(string clusterId);
        void SaveSettings();
        void LoadSettings(ISKvmSettings settings);
        /// <summary>
        /// Builds and returns an Exception instead of throwing it, so the caller chooses whether to
        /// throw. Both flags default to false.
        /// </summary>
        Exception CreateError(string message, bool option1 = false, bool option2 = false);
        void RegisterHotkeys(List<HotkeyInfo> hotkeys);
        void UnregisterHotkeys(List<HotkeyInfo> hotkeys);
        void ConnectToEndpoint(IPEndPoint endPoint);
        void ForgetClient(string clientId);
        List<SkvmRecentCluster> GetRecentClusters();
        void ClearRecentClusters();
        void UpdateRecentClusters();
        void StartDiscovery();
        void StopDiscovery();
        void PauseNetwork();
        void ResumeNetwork();
        BaseClusterCommand BuildClusterCommand(string clientId);
        void AddRecentCluster(SkvmRecentCluster recentCluster);
        bool IsSetupComplete();
        /// <summary>
        /// Returns an Exception value rather than declaring a throw. Everything after the address
        /// and setup type is optional: the flags default to false and the cancellation source to
        /// null.
        /// </summary>
        Exception StartSetup(IPAddress address, SetupType setupType, bool option1 = false, bool option2 = false, CancellationTokenSource cancellation = null, bool option3 = false, bool option4 = false, string text = "");
        void ShowMessage(string message);
        string GetResourceText(string key);
        void SetStatusText(string text);
        void ExitApplication();
    }
}

namespace SeamlessKVM
{
    /// <summary>
    /// HotkeyChanged carries the full hotkey list, while HotkeyPressed carries the function-table
    /// entry that fired. RegisterLocalDDMHotkey reports its outcome as a bool.
    /// </summary>
    public interface ISKvmControl
    {
        event EventHandler<List<HotkeyInfo>> HotkeyChanged;
        event EventHandler<HotkeyInfo.Types.HotkeyFuncTable> HotkeyPressed;

        bool RegisterLocalDDMHotkey(HotkeyInfo.Types.HotkeyFuncTable hotkeyfn, DDMHotkey hotkey);
        void UnregisterLocalDDMHHotkey(HotkeyInfo.Types.HotkeyFuncTable hotkeyfn);
        void SetLocalHotkeyEnabled(bool enable);
        void SyncHotkey();
    }

    /// <summary>
    /// Mostly read-only settings. setNetworkWizardRuned and setSetupType are set-only, so their
    /// values cannot be read back through this interface.
    /// </summary>
    public interface ISKvmSettings
    {
        string LocalClientId { get; }
        string LocalSystemClientId { get; }
        string LogFolder{ get; }
        string LogFilePrefix { get; }
        string InstallerVersion { get; }

        bool isNetworkKVMOn { get; }

        List<SkvmRecentCluster> getRecentClusters();
        bool setRecentClusters(List<SkvmRecentCluster> _recentClusters);
        bool setNetworkWizardRuned { set; }

        /// <summary>
        /// Takes an int, while IAppController.SetSetupType takes a SetupType value.
        /// </summary>
        int setSetupType { set; }

        IDisplayRecentClusterManager RecentClusterManager { get; set; }

        DateTime SecurityLockFeatureTime { get; set; }
        DateTime AuthenticationKeyExpiryDate { get; set; }

        string AuthenticationUserFolder { get; }
        string AuthenticationSystemFolder { get; }

        int NetworkPort { get; }
        int NetworkWritePort { get; }
        int ContentTransferPort { get; }

        /// <summary>
        /// These feature switches are typed as string, not bool, so callers must parse them.
        /// </summary>
        string AutoConnectFunctionEnable { get; }
        string ContentTransferFunctionEnable { get; }
        
        string NetworkKvmScanInterfaceId { get; }
        List<int> GetHotkey(int function);
        DateTime ClusterOnlineNotificationTime { get; set; }
    }
}

namespace SeamlessKVM
{
    /// <summary>
    /// Recent-cluster store addressed by cluster ID, with per-cluster setters for auto-connect,
    /// content transfer and name. RecClusterGetRecentCluster returns the saved list.
    /// </summary>
    public interface IDisplayRecentClusterManager
    {
        void RecClusterSaveCluster(Cluster cluster);
        void RecClusterRemoveClusterWithId(string clusterId);

        bool RecClusterIsClusterNameExist(string clusterName);

        long RecClustergetClusterTimestamp(string clusterid);
        bool RecClusterIsClientIdExist(string clientId);
        bool RecClusterIsClientIdExist(string clusterid, string clientId);

        void RecClusterRemoveAllClusters();

        void RecClusterSetAutoConnectEnabled(bool enabled, string clusterId);
        void RecClusterSetContentTransferEnabled(bool enabled, string clusterId);

        void RecClusterSetClusterName(string clusterName, string clusterId);
        void RecClusterUpdateUI();

        List<SkvmRecentCluster> RecClusterGetRecentCluster();
    }
}
