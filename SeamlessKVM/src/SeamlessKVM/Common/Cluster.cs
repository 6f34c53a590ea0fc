/*
 * Keeps the local machine's view of a KVM group: the local client, the remote clients keyed by
 * client id, a two-way map between client ids and system client ids, the join order, the display
 * arrangement, hotkeys and the active client with its term. Peer state comes in through
 * SetClusterAll, SetClusterData and SetClusterState. These drop remotes missing from the incoming
 * join order, merge or create the rest, and then set the active client. Outgoing state is built as
 * ClusterState and ClusterData protobuf messages. Id checks go through compare, so a client id and
 * its mapped system id count as the same client. Changes are announced through the public events.
 */
using App.Kvm;
using SeamlessKVM.Common.Proto;
using SeamlessKVM.Utils;
using System.Reflection;
using System.Text;

namespace SeamlessKVM.Common;

public class Cluster
{
    /// <summary>
    /// Starts at 1 and changes only through SetActive. SetClusterState ignores incoming states
    /// whose term is lower than this one.
    /// </summary>
    public ulong ActiveTerm {
        get;
        private set;
    } = 1;

    public string ClusterId {
        get;
        private set;
    } = string.Empty;

    public string ClusterName {
        get;
        set;
    } = string.Empty;

    private SetupType _setupType = SetupType.Offline;
    /// <summary>
    /// The getter turns an undefined stored value, such as one cast from an unknown integer, back
    /// into Offline. The setter ignores undefined and unchanged values, so OnSetupTypeChanged fires
    /// only on a real change.
    /// </summary>
    public SetupType Setup {
        get {
            if (!Enum.IsDefined(typeof(SetupType), _setupType)) {
                SKvmLogger.Debug($"Cluster.Setup get value invalid({_setupType}), set to {SetupType.Offline}");
                _setupType = SetupType.Offline;
            }
            return _setupType;
        }
        set {
            if (!Enum.IsDefined(typeof(SetupType), value)) {
                SKvmLogger.Debug($"Cluster.Setup set value invalid({value}), do nothing");
                return;
            }
            if (value == _setupType) {
                return;
            }
            _setupType = value;

            OnSetupTypeChanged?.Invoke(this, _setupType);
        }
    }

    public string ActiveClientId {
        get;
        private set;
    } = string.Empty;

    /// <summary>
    /// Needs both a non-blank cluster id and at least one remote, so it reads false right after
    /// InitCluster or Clear have removed every remote.
    /// </summary>
    public bool InCluster => !string.IsNullOrWhiteSpace(ClusterId) && _remotes.Count > 0;

    public long ClusterTimestamp {
        get;
        set;
    } = 0;

    /// <summary>
    /// Reads the stored preference only while every member supports the feature. When the feature
    /// is unavailable, the setter leaves _contentTransfer untouched but still raises the event with
    /// false. When it is available, the event fires even if the value did not change.
    /// </summary>
    public bool ContentTransferEnabled {
        get {
            if (ContentTransferFeature) {
                return _contentTransfer;
            }
            return false;
        }
        set {
            if (ContentTransferFeature) {
                _contentTransfer = value;
                OnContentTransferEnabledChanged?.Invoke(this, _contentTransfer);
            } else {
                OnContentTransferEnabledChanged?.Invoke(this, false);
            }
        }
    }
    private bool _contentTransfer { get; set; } = true;

    /// <summary>
    /// Gated like ContentTransferEnabled but raises no event. Writes made while the feature is
    /// unavailable are dropped, not deferred.
    /// </summary>
    public bool AutoConnect {
        get {
            if (AutoConnectFeature) {
                return _autoConnect;
            }
            return false;
        }
        set {
            if (AutoConnectFeature) {
                _autoConnect = value;
            }
        }
    }
    /// <summary>
    /// True only when the local flag and every remote's flag are set. With no remotes it equals the
    /// local flag.
    /// </summary>
    public bool AutoConnectFeature {
        get {
            if (!Local.autoConnectFeature)
                return false;
            foreach (var (_, remote) in _remotes) {
                if (!remote.autoConnectFeature)
                    return false;
            }
            return true;
        }
    }
    private bool _autoConnect { get; set; } = true;

    /// <summary>
    /// Same rule as AutoConnectFeature: the local flag ANDed with every remote's
    /// contentTransferFeature.
    /// </summary>
    public bool ContentTransferFeature {
        get {
            if (!Local.contentTransferFeature)
                return false;
            foreach (var (_, remote) in _remotes) {
                if (!remote.contentTransferFeature)
                    return false;
            }
            return true;
        }
    }

    public LocalClient Local {
        get;
        private set;
    }

    public bool isSystem {
        get;
        private set;
    } = false;

    public bool IsSingleDisplaySetupAllowed {
        get;
        set;
    } = true;


    /// <summary>
    /// Holds remotes only; the local client is never a key here. GetRemote therefore returns null
    /// for the local id.
    /// </summary>
    private readonly Dictionary<string, RemoteClient> _remotes = new();
    /// <summary>
    /// The forward map sends every known client id, local included, to its system id. The reverse
    /// map lists the client ids under each system id. addClientForMapping and
    /// removeClientForMapping keep the two in step.
    /// </summary>
    public Dictionary<string, string> ClientIdtoSystemId = new();
    public Dictionary<string, List<string>> SystemIdtoClientId = new();
    /// <summary>
    /// Both lists start with the local id. The arrangement's index is a client's MultipleDisplays
    /// position, as read by GetMultipleDisplaysPosition and changed by Swap.
    /// </summary>
    private List<string> _clientJoinedSequence = new();
    private List<string> _clientArrangement = new();
    public Dictionary<HotkeyInfo.Types.HotkeyFuncTable, HotkeyInfo> Hotkeys { get; private set; } = new();
    public string preferMonitor = null;

    public event EventHandler<Cluster>? OnActiveClientChanged;
    public event EventHandler<string>? OnRemoteClientRemoved;
    public event EventHandler<Cluster>? OnArrangementChanged;
    public event EventHandler<SetupType>? OnSetupTypeChanged;
    public event EventHandler<List<HotkeyInfo>>? OnHotkeyChanged;
    public event EventHandler<List<HotkeyInfo>>? OnHotkeyChangedWithoutSyncHotkey;
    public event EventHandler<bool>? OnContentTransferEnabledChanged;
    private Action<List<HotkeyInfo>> _tryToUpdateHotkeys = null;

    /// <summary>
    /// Seeds both lists and the id map with the local client, and takes the content-transfer and
    /// auto-connect preferences from it.
    /// </summary>
    public Cluster(LocalClient local, Action<List<HotkeyInfo>> tryToUpdateHotkeys = null, bool isSystem = false)
    {
        Local = local;
        _clientArrangement.Add(local.ClientId);
        _clientJoinedSequence.Add(local.ClientId);
        this.isSystem = isSystem;
        addClientForMapping(local.ClientId, local.SystemClientId);
        _contentTransfer = local.contentTransfer;
        _autoConnect = local.autoConnect;
        _tryToUpdateHotkeys = tryToUpdateHotkeys;
    }

    /// <summary>
    /// Renames the local client while keeping its system id. The old mapping is removed first so
    /// the reverse list does not keep the old client id.
    /// </summary>
    public void setSystemprocessClientId(string ClientId) {
        removeClientForMapping(Local.ClientId);
        Local.setClientId(ClientId);
        addClientForMapping(ClientId, Local.SystemClientId);
    }

    /// <summary>
    /// Drops every client id mapped to the local system id, makes the system id the local client id
    /// again, and resets both lists to that single id. ToList copies the list because
    /// removeClientForMapping changes the list being iterated.
    /// </summary>
    private void ClearForSystemAfterRemoveAllRemotes() {
        if (SystemIdtoClientId.ContainsKey(Local.SystemClientId)) {
            foreach (var item in SystemIdtoClientId[Local.SystemClientId].ToList()) {
                removeClientForMapping(item);
            }
        }
        Local.setClientId(Local.SystemClientId);
        addClientForMapping(Local.SystemClientId, Local.SystemClientId);

        _clientArrangement = new List<string>();
        _clientJoinedSequence = new List<string>();
        _clientArrangement.Add(Local.SystemClientId);
        _clientJoinedSequence.Add(Local.SystemClientId);
    }

    /// <summary>
    /// The forward entry is overwritten, while the reverse list is only appended to. Callers
    /// renaming a client remove the old mapping first, as setSystemprocessClientId does.
    /// </summary>
    public void addClientForMapping(string ClientId, string SystemClientId) {
        ClientIdtoSystemId[ClientId] = SystemClientId;
        if (!SystemIdtoClientId.ContainsKey(SystemClientId)) {
            SystemIdtoClientId[SystemClientId] = new List<string>();
        }
        SystemIdtoClientId[SystemClientId].Add(ClientId);
    }
    /// <summary>
    /// Unknown ids are a no-op. Once a system id's last client id goes, its reverse entry is
    /// deleted too, so getAllSystemClientIds stops listing it.
    /// </summary>
    public void removeClientForMapping(string ClientId) {
        if (ClientIdtoSystemId.ContainsKey(ClientId)) {
            SystemIdtoClientId[ClientIdtoSystemId[ClientId]].Remove(ClientId);
            if (SystemIdtoClientId[ClientIdtoSystemId[ClientId]].Count == 0) {
                SystemIdtoClientId.Remove(ClientIdtoSystemId[ClientId]);
            }
            ClientIdtoSystemId.Remove(ClientId);
        }
    }

    /// <summary>
    /// Takes the highest (major, minor) pair, comparing major first. Example: local 2.5 with
    /// remotes 2.7 and 3.0 gives 2.7, then 3.0, because the major number is greater. A later 2.9
    /// would not replace 3.0.
    /// </summary>
    public Tuple<uint, uint> GetLatestProtocolVersion()
    {
        var latestVersion = new Tuple<uint, uint>(
            Local.ProtocolMajorVersion,
            Local.ProtocolMinorVersion
        );
        foreach (var (_, remote) in _remotes) {
            bool majorVersionGreater = remote.ProtocolMajorVersion > latestVersion.Item1;
            bool sameMajorMinorVersionGreater = (remote.ProtocolMajorVersion == latestVersion.Item1) &&
                (remote.ProtocolMinorVersion > latestVersion.Item2);

            if (majorVersionGreater || sameMajorMinorVersionGreater)
                latestVersion = new Tuple<uint, uint>(remote.ProtocolMajorVersion, remote.ProtocolMinorVersion);
        }

        return latestVersion;
    }
    /// <summary>
    /// Unix seconds. A fresh stamp makes this state compare as newer in timeisnew.
    /// </summary>
    public void updateClusterTimestamp() {
        ClusterTimestamp = DateTimeOffset.Now.ToUnixTimeSeconds();
    }

    public List<string> getAllSystemClientIds() {
        return SystemIdtoClientId.Keys.ToList();
    }
    public List<string> getAllClientIds() {
        return ClientIdtoSystemId.Keys.ToList();
    }

    public void initialClusterTimestamp() {
        ClusterTimestamp = 0;
    }

    /// <summary>
    /// Offline counts as active. Otherwise the active id must match the local client by client id
    /// or by system id.
    /// </summary>
    public bool IsActive()
    {
        if (Setup == SetupType.Offline)
            return true;
        if (isLocalClient(ActiveClientId, null))
            return true;
        return false;
    }

    public bool IsInactive()
    {
        return !IsActive();
    }

    public bool IsFull()
    {
        // local + 3 remote = 4 clients
        return _remotes.Count >= 3;
    }

    /// <summary>
    /// Equal strings match. Otherwise one id must map to the other through ClientIdtoSystemId, and
    /// only the first key found is checked. Example: with c1 mapped to s1, compare("c1","s1") and
    /// compare("s1","c1") are true. Two client ids under the same system id do not match.
    /// </summary>
    public bool compare(string Id1, string Id2) {
        if (Id1 == Id2)
            return true;
        if (ClientIdtoSystemId.ContainsKey(Id1)) {
            if (ClientIdtoSystemId[Id1] == Id2)
                return true;
        } else if (ClientIdtoSystemId.ContainsKey(Id2)) {
            if (Id1 == ClientIdtoSystemId[Id2])
                return true;
        }
        return false;
    }

    /// <summary>
    /// Both ids from an incoming ClientInfo are tried, so a message that names the local client
    /// only by its system id is still recognised.
    /// </summary>
    public bool isLocalClient(string inputid1, string inputid2 = null) {
        if (compare(inputid1,Local.ClientId)) {
            return true;
        }
        if (inputid2 != null) {
            if (compare(inputid2, Local.ClientId)) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Accepts either a client id or a system id. The local client counts because it is in the map.
    /// </summary>
    public bool IsClientExist(string clientId)
    {
        if (clientId == null)
            return false;
        if (ClientIdtoSystemId.ContainsKey(clientId))
            return true;
        if (SystemIdtoClientId.ContainsKey(clientId))
            return true;
        return false;
    }

    public List<string> GetRemoteClientIds()
    {
        var clientIds = new List<string>();
        foreach (var clientId in _remotes.Keys)
            clientIds.Add(clientId);
        return clientIds;
    }

    /// <summary>
    /// Tries the argument as a client id first. It then treats it as a system id and returns the
    /// remote for the first client id listed under it. The local client yields null because its
    /// client id is not in _remotes.
    /// </summary>
    public RemoteClient? GetRemote(string clientId)
    {
        if (_remotes.TryGetValue(clientId, out var value))
            return value;
        else if (IsClientExist(clientId)) {
            SystemIdtoClientId.TryGetValue(clientId, out List<string> temvalue);
            if (temvalue != null && temvalue.Count > 0) {
                _remotes.TryGetValue(temvalue[0], out value);
                return value;
            } else
                return null;
        }
        else
            return null;
    }

    /// <summary>
    /// The setup argument is only validated; Setup always becomes SingleDisplay. RemoveAllRemotes
    /// runs before SetActive because, on a system instance, it resets Local.ClientId, which
    /// SetActive then records with term 1.
    /// </summary>
    public void InitCluster(string clusterId, string clusterName, SetupType setup, System.Net.IPEndPoint preferredLocalEp)
    {
        // Invalid and Offline are rejected because a new group needs a real layout mode.
        if (string.IsNullOrWhiteSpace(clusterId)
            || setup == SetupType.Invalid || setup == SetupType.Offline
            || preferredLocalEp == null)
            throw new ArgumentException();

        ClusterId = clusterId;
        ClusterName = clusterName;
        this.Setup = SetupType.SingleDisplay;

        Local.PreferredEp = preferredLocalEp;

        IsSingleDisplaySetupAllowed = true;

        RemoveAllRemotes();
        initialClusterTimestamp();
        SetActive(1, Local.ClientId);
    }

    /// <summary>
    /// The duplicate check covers known client ids and system ids, the local ones included. The new
    /// id goes to the end of both lists, and the timestamp is refreshed.
    /// </summary>
    public void AddRemoteClient(RemoteClient newClient)
    {
        if (IsClientExist(newClient.ClientId))
            throw new SKvmException.DuplicateClientException();

        _remotes.Add(newClient.ClientId, newClient);
        addClientForMapping(newClient.ClientId, newClient.SystemClientId);

        _clientJoinedSequence.Add(newClient.ClientId);
        _clientArrangement.Add(newClient.ClientId);

        updateClusterTimestamp();
    }

    /// <summary>
    /// Clients lists the local client first, then the remotes in dictionary order. Hotkeys are
    /// added as the stored objects here, while GetClusterState adds copies.
    /// </summary>
    public (ClusterState, ClusterData) GetClusterAll() {
        var pbClusterState = new ClusterState() {
            ClusterId = ClusterId,
            Setup = Setup,
            ActiveClientId = ActiveClientId,
            ActiveTerm = ActiveTerm,
            IsSingleDisplaySetupAllowed = IsSingleDisplaySetupAllowed
        };

        var pbClusterData = new ClusterData() {
            ClusterId = ClusterId,
            ClusterName = ClusterName,
            ContentTransferEnabled = ContentTransferEnabled,
            AutoConnect = AutoConnect,
            Timestamp = ClusterTimestamp,
        };

        var localClientInfo = Local.GetClientInfo();
        pbClusterState.Clients.Add(localClientInfo);
        pbClusterState.Clients.AddRange(_remotes.Values.Select(i => i.GetClientInfo()));

        pbClusterData.ClientJoinedSequence.Add(_clientJoinedSequence);
        pbClusterData.ClientArrangement.AddRange(_clientArrangement);

        foreach (var hotkeyInfo in Hotkeys?.Values ?? Enumerable.Empty<HotkeyInfo>())
            pbClusterState.Hotkeys.Add(hotkeyInfo);
        return (pbClusterState, pbClusterData);
    }

    /// <summary>
    /// Same data message as the second part of GetClusterAll, without the client state.
    /// </summary>
    public ClusterData GetClusterData() {
        var pbClusterData = new ClusterData() {
            ClusterId = ClusterId,
            ClusterName = ClusterName,
            ContentTransferEnabled = ContentTransferEnabled,
            AutoConnect = AutoConnect,
            Timestamp = ClusterTimestamp,
        };
        var localClientInfo = Local.GetClientInfo();
        pbClusterData.ClientJoinedSequence.Add(_clientJoinedSequence);
        pbClusterData.ClientArrangement.AddRange(_clientArrangement);
        return pbClusterData;
    }

    public ClusterState GetClusterState() {
        var pbClusterState = new ClusterState() {
            ClusterId = ClusterId,
            Setup = Setup,
            ActiveClientId = ActiveClientId,
            ActiveTerm = ActiveTerm,
            IsSingleDisplaySetupAllowed = IsSingleDisplaySetupAllowed
        };
        var localClientInfo = Local.GetClientInfo();
        pbClusterState.Clients.Add(localClientInfo);
        pbClusterState.Clients.AddRange(_remotes.Values.Select(i => i.GetClientInfo()));
        foreach (var hotkeyInfo in Hotkeys?.Values ?? Enumerable.Empty<HotkeyInfo>())
            pbClusterState.Hotkeys.Add(new HotkeyInfo(hotkeyInfo));
        return pbClusterState;
    }


    public List<string> GetJoinedSequence()
    {
        return new List<string>(_clientJoinedSequence);
    }

    /// <summary>
    /// Ties count as new. Example: with ClusterTimestamp 100, an incoming 100 gives true and 99
    /// gives false.
    /// </summary>
    public bool timeisnew(long newtime) {
        if (newtime >= ClusterTimestamp) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Replaces the scalar fields, removes remotes absent from the incoming join order, then merges
    /// each incoming client. It then applies the feature preferences and both lists, and finally
    /// sets the active client with no term check.
    /// </summary>
    public void SetClusterAll(ClusterState newClusterState,ClusterData newClusterdata, int port)
    {
        ClusterId = newClusterState.ClusterId;
        Setup = newClusterState.Setup;
        ClusterName = newClusterdata.ClusterName;
        ClusterTimestamp = newClusterdata.Timestamp;
        // Once false locally, this stays false against an incoming true. Only
        // SingleDisplaySetupAllowed, InitCluster or Clear set it back.
        if (IsSingleDisplaySetupAllowed)
            IsSingleDisplaySetupAllowed = newClusterState.IsSingleDisplaySetupAllowed;

        RemoveRemoteClientsAfterTimeChanged(newClusterdata);

        foreach (var client in newClusterState.Clients) {
            if (isLocalClient(client.ClientId, client.SystemClientId)){
                // The local client still uses its system id as its client id, so it adopts the id
                // the group knows it by.
                if (Local.ClientId == Local.SystemClientId)
                {
                    setSystemprocessClientId(client.ClientId);
                }
                // In the Pbp layout the local window comes from the first incoming MonitorWindows
                // entry.
                if (Setup == SetupType.Pbp)
                {
                    if (client.MonitorWindows != null && client.MonitorWindows.Count > 0)
                        Local.MonitorWindow = client.MonitorWindows[0];
                }
                continue;
            }
            // A known id that resolves to no remote falls through and gets a new RemoteClient.
            if (IsClientExist(client.ClientId) && GetRemote(client.ClientId) != null) {
                RemoteClient remoteClient = GetRemote(client.ClientId);
                remoteClient?.Set(client, port);
                continue;
            }
                
            // New remotes are not appended to the lists here, because both lists are replaced from
            // newClusterdata below.
            var newRemoteClient = RemoteClient.From(client, port);
            _remotes.Add(newRemoteClient.ClientId, newRemoteClient);
            addClientForMapping(newRemoteClient.ClientId, newRemoteClient.SystemClientId);
        }
        // Set after the remotes are merged, because the feature gates read the remotes' flags.
        ContentTransferEnabled = newClusterdata.ContentTransferEnabled;
        AutoConnect = newClusterdata.AutoConnect;
        _clientJoinedSequence = new List<string>(newClusterdata.ClientJoinedSequence);
        _clientArrangement = new List<string>(newClusterdata.ClientArrangement);
        SetActive(newClusterState.ActiveTerm, newClusterState.ActiveClientId);

    }
    /// <summary>
    /// Replaces fields and both lists, then only removes remotes that are missing from the join
    /// order. Unknown clients are not added. RemoveRemote also strips the removed ids from the new
    /// arrangement.
    /// </summary>
    public void SetClusterData(ClusterData newClusterdata, int port) {
        ClusterId = newClusterdata.ClusterId;
        ClusterName = newClusterdata.ClusterName;
        ContentTransferEnabled = newClusterdata.ContentTransferEnabled;
        AutoConnect = newClusterdata.AutoConnect;
        ClusterTimestamp = newClusterdata.Timestamp;
        _clientJoinedSequence = new List<string>(newClusterdata.ClientJoinedSequence);
        _clientArrangement = new List<string>(newClusterdata.ClientArrangement);
        RemoveRemoteClientsAfterTimeChanged(newClusterdata);
    }
    /// <summary>
    /// Updates only remotes that already exist, and adds or removes none. Setup and client updates
    /// are applied even when the term check below rejects the active client.
    /// </summary>
    public void SetClusterState(ClusterState newClusterState, int port) {
        ClusterId = newClusterState.ClusterId;
        Setup = newClusterState.Setup;
        if (IsSingleDisplaySetupAllowed)
            IsSingleDisplaySetupAllowed = newClusterState.IsSingleDisplaySetupAllowed;

        foreach (var client in newClusterState.Clients) {
            if (isLocalClient(client.ClientId, client.SystemClientId))
            {
                if (Local.ClientId == Local.SystemClientId)
                {
                    setSystemprocessClientId(client.ClientId);
                }
                if (Setup == SetupType.Pbp)
                {
                    if (client.MonitorWindows != null && client.MonitorWindows.Count > 0)
                        Local.MonitorWindow = client.MonitorWindows[0];
                }
                continue;
            }
                
            // Ids not already known are skipped.
            if (IsClientExist(client.ClientId)) {
                RemoteClient remoteClient = GetRemote(client.ClientId);
                remoteClient?.Set(client, port);
                continue;
            }

        }
        // Equal terms pass. Example: current term 5 with incoming 4 is logged and ignored, while
        // incoming 5 re-runs SetActive and raises the event again.
        if (newClusterState.ActiveTerm < ActiveTerm) {
            SKvmLogger.Debug($"New cluster ActiveTerm {newClusterState.ActiveTerm} is less than current {ActiveTerm}, ignored");
            return;
        }
        SetActive(newClusterState.ActiveTerm, newClusterState.ActiveClientId);
    }

    /// <summary>
    /// Removes the current remotes minus the incoming join order. Example: remotes A, B, C with
    /// sequence [L, A, C] removes only B. The id list is a copy, so RemoveRemote can change
    /// _remotes during the loop.
    /// </summary>
    private void RemoveRemoteClientsAfterTimeChanged(ClusterData b) {
        List<string> clientId = GetRemoteClientIds();
        foreach (var item in b.ClientJoinedSequence) {
            clientId.Remove(item);
        }
        foreach (var item in clientId) {
            RemoveRemote(item);
        }
    }
    /// <summary>
    /// Only a remote's client id works here; a system id or the local id is a no-op with no event.
    /// </summary>
    public void RemoveRemote(string clientId)
    {
        if (_remotes.Remove(clientId)) {
            // Remove from ClientIdtoSystemId and SystemIdtoClientId
            removeClientForMapping(clientId);
            _clientJoinedSequence.Remove(clientId);
            _clientArrangement.Remove(clientId);
            OnRemoteClientRemoved?.Invoke(this, clientId);
        }
    }

    /// <summary>
    /// On a system instance, also resets the local identity and both lists to the system id.
    /// </summary>
    public void RemoveAllRemotes()
    {
        foreach (var clientId in _remotes.Keys) {
            RemoveRemote(clientId);
        }
        if (isSystem) {
            ClearForSystemAfterRemoveAllRemotes();
        }
    }

    /// <summary>
    /// The UI hotkey map is keyed by key code, and Dictionary.Add throws if two hotkeys give the
    /// same key code.
    /// </summary>
    public SKvmStatusForUi GetUiStatus() {
        var status = new SKvmStatusForUi();
        status.ClusterName = ClusterName;
        status.Setup = CastSetupType(Setup);
        status.ActiveClientId = ActiveClientId;
        var localClientUi = Local.GetUiClientStatus();
        populateInputSourcesAndPosition(localClientUi);
        status.Clients.Add(localClientUi);

        foreach (var remote in _remotes.Values) {
            var remoteClientUi = remote.GetUiClientStatus();
            populateInputSourcesAndPosition(remoteClientUi);
            status.Clients.Add(remoteClientUi);
        }

        status.Hotkeys = new Dictionary<int, List<int>>();
        foreach (var (hotkeyFunc, hotkeyInfo) in Hotkeys) {
            HotkeyFormatUtils.ToKeyList(hotkeyInfo, out int keyCode, out List<int> modifiers);
            status.Hotkeys.Add(keyCode, modifiers);
        }
        return status;
    }

    private void populateInputSourcesAndPosition(SKvmStatusForUi.Client Client) {
        Client.SingleDisplayPositions = populateSingleDisplayPosition(Client.Id);
        Client.MultipleDisplaysPosition = GetMultipleDisplaysPosition(Client.Id);
    }

    /// <summary>
    /// Always returns one element, which GetSingleDisplayRecentCluster indexes at [0]. A remote on
    /// a different monitor from the local one, or an unknown id, gets -1. Otherwise the client's
    /// own window is used.
    /// </summary>
    private List<int> populateSingleDisplayPosition(string clientId) {
        if (isLocalClient(clientId,null)) {
            return new List<int>() { Local.MonitorWindow };
        }
        var remote = GetRemote(clientId);
        if (remote != null && remote.monitor_id != Local.MonitorId) {
            return new List<int>() { -1 };
        }
        return remote == null ? new List<int>() { -1 } : new List<int>() { remote.MonitorWindow };
    }

    /// <summary>
    /// If the id is not in the arrangement but is a system id, the first client id under it is
    /// looked up instead. Example: arrangement [c1, c2] with s2 mapped to [c2] gives 1. Failures
    /// and misses give -1.
    /// </summary>
    public int GetMultipleDisplaysPosition(string clientId)
    {
        int position = _clientArrangement.IndexOf(clientId);
        if (position == -1) {
            if (IsClientExist(clientId)) {
                try {
                    if(SystemIdtoClientId.ContainsKey(clientId) && SystemIdtoClientId[clientId] != null && SystemIdtoClientId[clientId].Count > 0)
                        position = _clientArrangement.IndexOf(SystemIdtoClientId[clientId][0]);
                } catch (Exception e) {
                    SKvmLogger.Error(e, $"GetMultipleDisplaysPosition failed");
                    position = -1;
                }
            }
        }
        return position >= 0 ? position: -1;
    }

    /// <summary>
    /// Pbp is shown to the UI as SingleDisplay, and Offline or Invalid map to None.
    /// </summary>
    private static SKvmSetup CastSetupType(SetupType setup)
    {
        switch (setup) {
            case SetupType.SingleDisplay:
            case SetupType.Pbp:
                return SKvmSetup.SingleDisplay;
            case SetupType.MultipleDisplays:
                return SKvmSetup.MultipleDisplays;
            default:
                return SKvmSetup.None;
        }
    }

    /// <summary>
    /// No term comparison happens here, and the event fires even when nothing changed. Callers such
    /// as SetClusterState do the term check.
    /// </summary>
    public void SetActive(ulong newTerm, string newClientId)
    {
        ActiveTerm = newTerm;
        ActiveClientId = newClientId;
        OnActiveClientChanged?.Invoke(this, this);
    }

    /// <summary>
    /// Both ids must be exact arrangement entries, so system ids are not resolved. Example: [L, A,
    /// B] with Swap(L, B) becomes [B, A, L].
    /// </summary>
    public void Swap(string clientId1, string clientId2)
    {
        int index1 = _clientArrangement.IndexOf(clientId1);
        int index2 = _clientArrangement.IndexOf(clientId2);
        if (index1 < 0 || index2 < 0)
            return;

        ListSwapper.Swap(_clientArrangement, index1, index2);
        OnArrangementChanged?.Invoke(this, this);
    }

    public List<string> GetArrangement()
    {
        return new List<string>(_clientArrangement);
    }

    /// <summary>
    /// Returns null for a position outside the arrangement.
    /// </summary>
    public string GetClientIdByMultipleDisplaysPosition(int position) {
        if (0 <= position && position < _clientArrangement.Count)
            return _clientArrangement[position];
        return null;
    }

    /// <summary>
    /// Records the stored preferMonitor, with each client's position taken from the arrangement.
    /// </summary>
    public SkvmRecentCluster GetRecentCluster() {
        SkvmRecentCluster recentCluster = new SkvmRecentCluster(ClusterId, ClusterName, AutoConnect, ContentTransferEnabled, ClusterTimestamp, preferMonitor);
        List<SkvmRecentClusterClient> recentClusterClients = new List<SkvmRecentClusterClient>();
        SkvmRecentClusterClient localRecentClusterClient = Local.GetRecentClusterClient();
        localRecentClusterClient.Position = GetMultipleDisplaysPosition(Local.ClientId);
        recentClusterClients.Add(localRecentClusterClient);
        foreach (var item in _remotes.Values) {
            SkvmRecentClusterClient recentClusterClient = item.GetRecentClusterClient();
            recentClusterClient.Position = GetMultipleDisplaysPosition(item.ClientId);
            recentClusterClients.Add(recentClusterClient);
        }
        recentCluster.RecentClusterClients = recentClusterClients;
        return recentCluster;
    }
    /// <summary>
    /// Records the local MonitorId instead of preferMonitor, with each client's single-display
    /// window as its position.
    /// </summary>
    public SkvmRecentCluster GetSingleDisplayRecentCluster() {
        SkvmRecentCluster recentCluster = new SkvmRecentCluster(ClusterId, ClusterName, AutoConnect, ContentTransferEnabled, ClusterTimestamp, Local.MonitorId);
        List<SkvmRecentClusterClient> recentClusterClients = new List<SkvmRecentClusterClient>();
        SkvmRecentClusterClient localRecentClusterClient = Local.GetRecentClusterClient();
        localRecentClusterClient.Position = populateSingleDisplayPosition(Local.ClientId)[0];
        recentClusterClients.Add(localRecentClusterClient);
        foreach (var item in _remotes.Values) {
            SkvmRecentClusterClient recentClusterClient = item.GetRecentClusterClient();
            recentClusterClient.Position = populateSingleDisplayPosition(item.ClientId)[0];
            recentClusterClients.Add(recentClusterClient);
        }
        recentCluster.RecentClusterClients = recentClusterClients;
        return recentCluster;
    }

    /// <summary>
    /// The active index comes from the join order and is -1 when the active id is not listed. Ids
    /// and names go through BuildPrivacyText before being written.
    /// </summary>
    public override string ToString()
    {
        int monitorSource = -1, monitorInput = -1;
        int activeIndex = _clientJoinedSequence.IndexOf(ActiveClientId);
        if (isLocalClient(ActiveClientId, null)) {
            monitorSource = Local.MonitorSource;
            monitorInput = Local.MonitorWindow;
        }
        else {
            var remote = GetRemote(ActiveClientId);
            if (remote != null) {
                monitorSource = remote.MonitorSource;
                monitorInput = remote.MonitorWindow;
            }
        }


        var ret = new StringBuilder();
        ret.AppendLine($"Cluster ID={SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClusterID, ClusterId) })} Name={SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClusterName, ClusterName) })} Setup={Setup}");
        ret.AppendLine($"ActiveClientId={SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClientID, ActiveClientId) })}({monitorSource}, {monitorInput}, {activeIndex}) ActiveTerm={ActiveTerm}");
        var joinedSequence = _clientJoinedSequence.ConvertAll(i => SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClientID, i) }));
        ret.AppendLine($"JoinedSequence=[{string.Join(", ", joinedSequence)}]");
        var arrangement = _clientArrangement.ConvertAll(i => SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClientID, i) }));
        ret.AppendLine($"Arrangement=[{string.Join(", ", arrangement)}]");
        ret.AppendLine(Local.ToString());
        foreach (var remote in _remotes.Values)
            ret.AppendLine(remote.ToString());
        ret.Append("Hotkeys=[");
        ret.Append(string.Join(", ", Hotkeys.Select(i => i.Value.GetDisplayString())));
        ret.AppendLine("]");
        return ret.ToString();
    }

    /// <summary>
    /// Setup becomes Offline before SetActive, so OnActiveClientChanged handlers already see an
    /// offline group.
    /// </summary>
    public void Clear()
    {
        ClusterId = string.Empty;
        ClusterName = string.Empty;
        Setup = SetupType.Offline;
        SetActive(1, string.Empty);
        RemoveAllRemotes();
        initialClusterTimestamp();
        Hotkeys.Clear();
        IsSingleDisplaySetupAllowed = true;
    }

    public void UpdateSingleDisplayLocalClientPosition(int position)
    {
        Local.MonitorWindow = position;
    }

    /// <summary>
    /// A local id sets the local window. A remote found by GetRemote gets the new window, and ids
    /// matching neither are ignored.
    /// </summary>
    public void UpdateSingleDisplayClientPosition(string clientId, int position)
    {
        if (isLocalClient(clientId, null)) {
            UpdateSingleDisplayLocalClientPosition(position);
            return;
        }

        var remote = GetRemote(clientId);
        if (remote != null) {
            _remotes[clientId].MonitorWindow = position;
        }
    }

    /// <summary>
    /// Both occupants are looked up before either moves. Example: local at 0 and A at 2, swapped
    /// with (0, 2), gives local 2 and A 0. An empty window yields string.Empty, so only the other
    /// client moves.
    /// </summary>
    public void SwapSingleDisplayClientPositions(int X, int Y)
    {
        string XId = GetClientIdBySingleDisplayPosition(X);
        string YId = GetClientIdBySingleDisplayPosition(Y);
        UpdateSingleDisplayClientPosition(XId, Y);
        UpdateSingleDisplayClientPosition(YId, X);

    }

    /// <summary>
    /// The local client is checked first and the first match wins. string.Empty means no client
    /// holds the window.
    /// </summary>
    public string GetClientIdBySingleDisplayPosition(int position)
    {
        if (Local.MonitorWindow == position)
            return Local.ClientId;

        foreach (var (clientId, remote) in _remotes) {
            if (remote.MonitorWindow == position)
                return clientId;
        }
        return string.Empty;
    }

    /// <summary>
    /// Four slots indexed by window. Unfilled slots stay 0, windows outside 0 to 3 are skipped, and
    /// a later remote overwrites an earlier one on the same window.
    /// </summary>
    public int[] GetSingleDisplayClientInputSources()
    {
        int[] inputSources = new int[4];
        int pos = Local.MonitorWindow;
        if (0 <= pos && pos < 4)
            inputSources[pos] = Local.MonitorSource;
        foreach (var (clientId, remote) in _remotes) {
            pos = remote.MonitorWindow;
            if (0 <= pos && pos < 4)
                inputSources[pos] = remote.MonitorSource;
        }
        return inputSources;
    }

    /// <summary>
    /// The reverse of GetSingleDisplayClientInputSources: each window is the first index holding
    /// that client's source. Example: [5, 0, 7, 0] with local source 7 gives window 2. A missing
    /// source, or an index of 4 or more, gives -1.
    /// </summary>
    public void SetSingleDisplayPositions(int[] inputSources)
    {
        int pos = Array.IndexOf(inputSources, Local.MonitorSource);
        if (0 <= pos && pos < 4)
            Local.MonitorWindow = pos;
        else 
            Local.MonitorWindow = -1;
        foreach (var (clientId, remote) in _remotes) {
            pos = Array.IndexOf(inputSources, remote.MonitorSource);
            if (0 <= pos && pos < 4)
                remote.MonitorWindow = pos;
            else
                remote.MonitorWindow = -1;
        }
    }

    /// <summary>
    /// The caller's object is stamped with hotkeyFunc. A new function stores that same object,
    /// while an existing one is replaced by a clone.
    /// </summary>
    public void SetHotkey(HotkeyInfo.Types.HotkeyFuncTable hotkeyFunc, HotkeyInfo hotkeyInfo)
    {
        if (hotkeyFunc == HotkeyInfo.Types.HotkeyFuncTable.None)
            return;
        if (hotkeyInfo == null)
            return;

        hotkeyInfo.HotkeyFunc = hotkeyFunc;
        if (Hotkeys.ContainsKey(hotkeyFunc)) {
            Hotkeys[hotkeyFunc] = hotkeyInfo.Clone();
        }
        else {
            Hotkeys.Add(hotkeyFunc, hotkeyInfo);
        }
    }
    /// <summary>
    /// Merges incoming hotkeys by function. A new function is added. An equal entry is skipped. An
    /// older timestamp keeps the stored entry and sets needReSyncHotkey so the caller can push it
    /// back. Otherwise the stored timestamp is updated first. The second Equals then catches
    /// entries that differed only in Timestamp, which update silently. Only real changes are
    /// returned as clones and sent to the event chosen by withSyncHotkey.
    /// </summary>
    public List<HotkeyInfo> TryToUpdateHotkeys(List<HotkeyInfo> hotkeyInfos, out bool needReSyncHotkey, bool withSyncHotkey)
    {
        needReSyncHotkey = false;

        List<HotkeyInfo> updatedHotkeysForCallback = new List<HotkeyInfo>();

        if (hotkeyInfos == null)
            return updatedHotkeysForCallback;

        var _sb = new StringBuilder();
        _sb.Append("Cluster.TryToUpdateHotkeys current:");
        _sb.Append(string.Join(", ", Hotkeys.Select(i => i.Value.GetDisplayString())));
        SKvmLogger.Debug(_sb.ToString());
        _sb.Clear();
        _sb.Append("Cluster.TryToUpdateHotkeys update:");
        _sb.Append(string.Join(", ", hotkeyInfos.Select(i => i.GetDisplayString())));
        SKvmLogger.Debug(_sb.ToString());

        foreach (var hotkey in hotkeyInfos) {
            HotkeyInfo.Types.HotkeyFuncTable hotkeyFuncTable = hotkey.HotkeyFunc;
            if (hotkeyFuncTable == HotkeyInfo.Types.HotkeyFuncTable.None) {
                continue;
            }
            if (!Hotkeys.ContainsKey(hotkeyFuncTable)) {
                SetHotkey(hotkeyFuncTable, hotkey);
                updatedHotkeysForCallback.Add(hotkey.Clone());
            }
            else {
                if (hotkey.Equals(Hotkeys[hotkeyFuncTable])) {
                    continue;
                }
                else {
                    if (hotkey.Timestamp < Hotkeys[hotkeyFuncTable].Timestamp) {
                        SKvmLogger.Debug($"TryToUpdateHotkeys need re sync hotkey");
                        needReSyncHotkey = true;
                        continue;
                    }

                    SKvmLogger.Debug($"TryToUpdateHotkeys update " + hotkey.GetDisplayString());
                    Hotkeys[hotkeyFuncTable].Timestamp = hotkey.Timestamp;

                    if (hotkey.Equals(Hotkeys[hotkeyFuncTable])) {
                        continue;
                    }
                    SetHotkey(hotkeyFuncTable, hotkey);
                    updatedHotkeysForCallback.Add(hotkey.Clone());
                }
            }
        }
        if (updatedHotkeysForCallback.Count > 0) {
            if (withSyncHotkey)
                OnHotkeyChanged?.Invoke(this, updatedHotkeysForCallback);
            else
                OnHotkeyChangedWithoutSyncHotkey?.Invoke(this, updatedHotkeysForCallback);
        }
        return updatedHotkeysForCallback;
    }

    public void SingleDisplaySetupAllowed()
    {
        IsSingleDisplaySetupAllowed = true;
    }

    /// <summary>
    /// For each public event, reads the private instance field named after it and counts its
    /// invocation list. An event with no subscribers counts 0, and failures are logged and skipped.
    /// </summary>
    public Dictionary<string, int> GetEventHandlersSubscribeCount()
    {
        var result = new Dictionary<string, int>();
        EventInfo[] events = this.GetType().GetEvents();
        foreach (EventInfo eventInfo in events) {
            try {
                if (eventInfo == null) {
                    continue;
                }
                var fieldInfo = GetEventFieldInfo(eventInfo);
                if (fieldInfo == null) {
                    continue;
                }
                var eventDelegate = (Delegate)fieldInfo.GetValue(this);
                result.Add(eventInfo.Name, eventDelegate != null ? eventDelegate.GetInvocationList().Length : 0);
            } catch (Exception e) {
                SKvmLogger.Error(e, "list EventHandler failed");
            }
        }
        return result;
    }

    /// <summary>
    /// Keys are collected first and removed after the loop, so the dictionary is not changed while
    /// it is being enumerated.
    /// </summary>
    public void ClearEmptyHotkeys()
    {
        List<HotkeyInfo.Types.HotkeyFuncTable> toRemove = new List<HotkeyInfo.Types.HotkeyFuncTable>();
        foreach (var p in Hotkeys) {
            if (HotkeyFormatUtils.IsEmpty(p.Value)) {
                toRemove.Add(p.Key);
            }
        }
        foreach (var key in toRemove)
            Hotkeys.Remove(key);
    }

    /// <summary>
    /// Returns clones, so callers cannot alter the stored hotkeys.
    /// </summary>
    public List<HotkeyInfo> GetHotkeyInfos()
    {
        var result = new List<HotkeyInfo>();
        foreach (var p in Hotkeys)
            result.Add(p.Value.Clone());
        return result;
    }

    private FieldInfo? GetEventFieldInfo(EventInfo eventInfo)
    {
        return this.GetType().GetField(eventInfo.Name, BindingFlags.Instance | BindingFlags.GetField | BindingFlags.NonPublic);
    }
}
