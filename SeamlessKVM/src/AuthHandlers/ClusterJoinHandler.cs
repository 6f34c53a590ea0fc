/*
 * Runs both ends of joining a cluster over an already open stream pair. CreateJoinCommand builds
 * the request that a joining client sends. HandleJoin checks that request on the receiving host
 * under SyncLocks.CLUSTER, then adds or updates the remote, registers its connection, pushes a
 * full sync to the other members and answers with a state snapshot. HandleJoinResponse applies
 * that answer on the joiner and queues connections to the other online members. Hotkeys carried in
 * the answer are applied at once or buffered while _pauseSetHotkey is set, and SetPauseHotkey
 * flushes the buffer when the pause lifts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using App.Kvm;
using ClusterHost;
using SeamlessKVM;
using SeamlessKVM.Common;
using SeamlessKVM.Common.Proto;
using SeamlessKVM.Net;
using SeamlessKVM.Net.Connect;

namespace AuthHandlers;

//远程处理
internal class ClusterJoinHandler : JoinHandler
{
    /// <summary>
    /// Starts paused, so the hotkeys from any join response that arrives before the first
    /// SetPauseHotkey(false) call are buffered in _hotkeyInfos instead of applied.
    /// </summary>
    private bool _pauseSetHotkey = true;
    /// <summary>
    /// Holds the latest hotkey list received while paused; each buffered response replaces it
    /// rather than adding to it.
    /// </summary>
    private List<HotkeyInfo> _hotkeyInfos = new List<HotkeyInfo>();

    public BaseClusterCommand CreateJoinCommand(IAppController core, IPEndPoint remoteEp, SetupType type, bool useRemoteBitmap, string clusterId)
    {
        // Everything is read under the cluster lock, so the client info, monitor id and cluster
        // timestamp come from one consistent state.
        lock (SyncLocks.CLUSTER)
        {
            var cluster = core.GetCluster();
            var local = cluster.Local;
            var clientInfo = local.GetClientInfo();
            // When remoteEp is given, its address replaces the local client's recorded address, so
            // the request reports the address on which the peer was reached.
            if (remoteEp != null && remoteEp.Address != null)
                clientInfo.IpAddress = remoteEp.Address.ToString();
            var monitorId = string.Empty;
            // A monitor id is sent only by a client that supports exactly one monitor; with 0 or 2
            // or more it stays empty.
            if (local.SupportMoniterCount == 1) monitorId = local.MonitorId;

            return CommandFactory.CreateJoinWithResume(type, monitorId, clientInfo, useRemoteBitmap, clusterId, cluster.ClusterTimestamp);
        }
    }


    public BaseClusterCommand HandleJoin(ulong messageId, CommandJoin message, IAppController core, IPEndPoint remoteEp,
        IPEndPoint remoteTcpEp, Stream streamWrite,
        Stream streamRead)
    {
        // Checks run in a fixed order and the first failing one returns an Error command; the
        // checks before the cluster init below change no state.
        lock (SyncLocks.CLUSTER)
        {
            var cluster = core.GetCluster();
            var local = core.GetLocalClient();
            var clientId = message.Client.ClientId;
            // True when the client already has a live connection; that case is rejected first,
            // with AlreadyConnected.
            var remoteClientHotkeyHandle = core.IsClientConnected(clientId);

            // Only the major version is compared, so a client that differs only in its minor
            // version is still accepted.
            var dismatchedProtocol = cluster.GetLatestProtocolVersion().Item1 != message.Client.ProtocolMajorVersion;
            var lonelyCluster = !cluster.InCluster;
            var isRunning = core.IsRunning();
            var remote_is_resume = !string.IsNullOrEmpty(message.ResumeClusterId);
            var remote_is_another_sys = cluster.getAllSystemClientIds().Contains(message.Client.SystemClientId);
            if (remoteClientHotkeyHandle) return CommandFactory.CreateError(messageId, ErrorType.AlreadyConnected);
            // A client unknown to this cluster and not in system mode is rejected when its
            // SystemClientId already belongs to a member, so one system id cannot join twice under
            // different client ids.
            if (!cluster.IsClientExist(clientId))
            {
                if (!message.Client.ClientFlag.IsSystemMode)
                {
                    if (remote_is_another_sys)
                    {
                        return CommandFactory.CreateError(messageId, ErrorType.DuplicateSystemId);
                    }
                }
            }

            if (dismatchedProtocol) return CommandFactory.CreateError(messageId, ErrorType.IncompatibleProcotol);
            // A stopped host cannot resume a cluster for someone else, so a resume request gets
            // ClientOffline.
            if (!isRunning)
            {
                if (remote_is_resume)
                {
                    return CommandFactory.CreateError(messageId, ErrorType.ClientOffline);
                }
            }

            // A stopped host that is in no cluster and gets a fresh (non-resume) join first
            // creates a cluster with a new GUID id, keeping its cluster name and taking the setup
            // type from the request.
            if (!isRunning)
                if (lonelyCluster)
                    if (!remote_is_resume)
                    {
                        var clusterId = Guid.NewGuid().ToString();
                        cluster.InitCluster(clusterId, cluster.ClusterName, message.Setup, remoteEp);
                    }

            // The address seen on the TCP connection wins over the one the client reported: a
            // client that claims one address but connects from another is stored with the
            // connection's address.
            if (remoteTcpEp != null && remoteTcpEp.Address != null && message.Client.IpAddress != remoteTcpEp.Address.ToString())
            {
                SKvmLogger.Debug(
                    $"remoteEp({SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.IP, remoteTcpEp.Address) })}) != join client ip({SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.IP, message.Client.IpAddress) })})");
                message.Client.IpAddress = remoteTcpEp.Address.ToString();
            }

            // A resume request must name this host's current cluster id, or it gets WrongCluster.
            if (remote_is_resume)
            {
                var isResumeClusterId = string.Equals(cluster.ClusterId, message.ResumeClusterId);
                var isClientExist = cluster.IsClientExist(clientId);
                if (!isResumeClusterId) return CommandFactory.CreateError(messageId, ErrorType.WrongCluster);

                // An unknown client is refused only when its resume timestamp is not newer than
                // this cluster's. With a local timestamp of 7, a resume at 5 or 7 gets
                // ClientNotExist, while a resume at 9 falls through and is added as a new remote.
                if (message.ResumeClusterTimestamp <= cluster.ClusterTimestamp && !isClientExist)
                    return CommandFactory.CreateError(messageId, ErrorType.ClientNotExist);

                // An existing remote is updated in place and clientId switches to the stored id,
                // so the connection below is registered under that id; a new remote is added only
                // if the cluster is not full.
                var remote = cluster.GetRemote(clientId);
                if (remote != null)
                {
                    remote.Set(message.Client, core.NetworkPort);
                    clientId = remote.ClientId;
                }
                else
                {
                    if (cluster.IsFull()) return CommandFactory.CreateError(messageId, ErrorType.ClusterFull);
                    var added = RemoteClient.From(message.Client, core.NetworkPort);
                    cluster.AddRemoteClient(added);
                }
            }
            else
            {
                // A non-resume join follows the same update-or-add rule, without the cluster id
                // and timestamp checks.
                var remote2 = cluster.GetRemote(clientId);
                if (remote2 != null)
                {
                    remote2.Set(message.Client, core.NetworkPort);
                    clientId = remote2.ClientId;
                }
                else
                {
                    if (cluster.IsFull()) return CommandFactory.CreateError(messageId, ErrorType.ClusterFull);
                    var remote3 = RemoteClient.From(message.Client, core.NetworkPort);
                    cluster.AddRemoteClient(remote3);
                }
            }


            // This side passes true, while ProcessJoinResponse passes false for its own
            // connection.
            var connection = new RemoteConnection(remoteTcpEp, streamWrite, streamRead, true);
            core.RegisterConnection(clientId, connection);
            core.ClearErrors();
            // The connection is registered before the broadcast. The broadcast skips the joiner,
            // which gets its state in the join response instead.
            BroadcastClusterState(core, clientId);
            cluster.SetActive(cluster.ActiveTerm, cluster.ActiveClientId);

            core.CloseWizard();

            cluster.ClearEmptyHotkeys();

            // The snapshot is taken after all the changes above, so it already includes the
            // joiner.
            ValueTuple<ClusterState, ClusterData> tM = core.GetClusterStateSnapshot();
            ClusterState state = tM.Item1;
            ClusterData data = tM.Item2;

            return CommandFactory.CreateJoinResponse(messageId, cluster.Local.ClientId, state, data);
        }
    }

    //集群内Hotkeys需要批量设置只能中断设置
    public void SetPauseHotkey(IAppController core, bool hasMoreHotkeyInfo)
    {
        // Only a change from paused to unpaused flushes the buffer. With the flag true, a call
        // with false applies and clears the buffer; a second call with false does nothing, and a
        // call with true just pauses again. If applying throws, the error is logged and not
        // rethrown, the buffer is not cleared, and the flag is still updated.
        SKvmLogger.Debug($"PauseSetHotkey: {hasMoreHotkeyInfo}");
        // 当暂停设置的状态发生变化，且变为可以设置时
        if (hasMoreHotkeyInfo != _pauseSetHotkey && !hasMoreHotkeyInfo)
        {
            try
            {
                SKvmLogger.Debug("PauseSetHotkey: Updating hotkeys after pause");
                ApplyHotkeys(core, _hotkeyInfos);
                _hotkeyInfos.Clear();
            }
            catch (Exception ex)
            {
                SKvmLogger.Error("Error in PauseSetHotkey: " + ex.Message);
            }
        }

        // 更新内部状态
        _pauseSetHotkey = hasMoreHotkeyInfo;
    }

    //发送集群状态给集群内除了clientId(新客户端)的客户端
    private static void BroadcastClusterState(IAppController core, string clientId)
    {
        // Builds one SyncFull command from a single snapshot and sends it to every remote id
        // except the one that cluster.compare matches against clientId.
        var cluster = core.GetCluster();

        (var clusterState, var data) = core.GetClusterStateSnapshot();
        var data2 = CommandFactory.CreateSyncFull(clusterState, data);
        var clientIds = cluster.GetRemoteClientIds();
        foreach (var cid in clientIds)
        {
            if (cluster.compare(cid, clientId)) continue;
            core.SendClusterCommand(cid, data2);
        }

        core.SetCluster(core.GetCluster());
    }

    public void HandleJoinResponse(BaseClusterCommand response, IAppController core, IPEndPoint remoteUdpEp, IPEndPoint remoteEp, Stream streamRead,
        Stream streamWrite)
    {
        // Anything other than a JoinResponse ends the join with an exception: an Error reply is
        // mapped by ErrorMapper, and any other type raises BadProtocolException.
        if (response.Type == BaseClusterCommand.Types.Type.JoinResponse)
            ProcessJoinResponse(response.JoinResponse, core, remoteUdpEp, remoteEp, streamRead, streamWrite);
        else if (response.Type == BaseClusterCommand.Types.Type.Error) throw ErrorMapper.ToException(response.Error);
        else throw new SKvmException.BadProtocolException();
    }

    private void ProcessJoinResponse(CommandJoinResponse message, IAppController core, IPEndPoint remoteUdpEp, IPEndPoint remoteEp, Stream streamRead,
        Stream streamWrite)
    {
        // Only the clearing of empty hotkeys runs under the cluster lock; the rest of the response
        // is applied outside it.
        lock (SyncLocks.CLUSTER)
        {
            var cluster = core.GetCluster();
            cluster.ClearEmptyHotkeys();
        }

        // This branch runs when this host's stored timestamp for the responder's cluster is newer
        // than the one in the response data and the responder is a matching member. For example, a
        // stored 12 against response data at 10 takes it, while equal timestamps go to the else
        // branch. The branch removes the stored cluster, sets the state from the message without
        // ApplyClusterState or SetSetupType, and ends with ReloadSettings.
        if (core.GetClusterTimestamp(message.ClusterId) > message.ClusterData.Timestamp &&
            core.IsClusterMatch(message.ClusterId, message.ClientId))
        {
            core.RemoveCluster(message.ClusterId);
            core.SetClusterState(message.ClusterState);
            var connection = new RemoteConnection(remoteEp, streamWrite, streamRead, false);
            core.RegisterConnection(message.ClientId, connection);
            core.UpdateClientStatus(message.ClientId, true, true);
            (var state, var data) = core.GetClusterStateSnapshot();
            var myClientId = core.GetCluster().Local.ClientId;
            // A connection is queued only for clients that are online in the response and also
            // present in the local snapshot, skipping this host and the responder. Unlike the else
            // branch, clients that are already connected are not filtered out.
            foreach (var c1 in message.ClusterState.Clients)
            foreach (var c2 in state.Clients)
                if (c1.ClientId == c2.ClientId)
                    if (c1.IsOnline && (c1.ClientId != myClientId) && (c1.ClientId != message.ClientId))
                    {
                        var connectEp = new IPEndPoint(IPAddress.Parse(c1.IpAddress), core.NetworkPort);
                        core.AddEndpointClient(connectEp, c1.ClientId);
                    }

            core.ReloadSettings();
        }
        else
        {
            // The responder's state and data are taken over wholesale here, including its setup
            // type.
            core.ApplyClusterState(message.ClusterState, message.ClusterData, remoteUdpEp);
            core.SetSetupType(message.ClusterState.Setup);
            var connection = new RemoteConnection(remoteEp, streamWrite, streamRead, false);
            core.RegisterConnection(message.ClientId, connection);
            core.UpdateClientStatus(message.ClientId, true, true);

            var myClientId = core.GetCluster().Local.ClientId;
            foreach (var client in message.ClusterState.Clients)
            {
                // Queues a connection to each other online member that is not yet connected, using
                // its reported IP with this host's NetworkPort; IPAddress.Parse throws on a
                // malformed address.
                if (client.IsOnline && (client.ClientId != myClientId) && (client.ClientId != message.ClientId))
                {
                    if (!core.IsClientConnected(client.ClientId))
                    {
                        var connectEp = new IPEndPoint(IPAddress.Parse(client.IpAddress), core.NetworkPort);
                        core.AddEndpointClient(connectEp, client.ClientId);
                    }
                }
            }
        }

        // Hotkeys are handled after both branches. The ToList copy is the list that
        // TryUpdateHotkeys may keep as its buffer.
        TryUpdateHotkeys(core, message.ClusterState.Hotkeys.ToList());
        // Only the SingleDisplay and Pbp setups trigger CheckAuthentication after joining.
        if (core.GetCluster().Setup == SetupType.SingleDisplay || core.GetCluster().Setup == SetupType.Pbp) core.CheckAuthentication();
    }

    //暂不阻塞插拔hotkey的时机， 由set_hotkey的时机来管理，而不是集群层
    private void TryUpdateHotkeys(IAppController core, List<HotkeyInfo> hotkeyInfos)
    {
        // While paused, the list is stored instead of applied and replaces any earlier buffered
        // list, so only the most recent response's hotkeys are applied when SetPauseHotkey lifts
        // the pause. A null list is logged with a count of 0 and is passed on or stored as it is.
        SKvmLogger.Debug($"TryToUpdateHotkeys: _pauseSetHotkey={_pauseSetHotkey}, hotkeyInfos.Count={hotkeyInfos?.Count ?? 0}");
        // Debug: Print each HotkeyInfo if there are any
        if (hotkeyInfos != null)
        {
            foreach (var hotkeyInfo in hotkeyInfos)
            {
                SKvmLogger.Debug("HotkeyInfo: " + hotkeyInfo.GetDisplayString());
            }
        }
        if (!_pauseSetHotkey)
        {
            ApplyHotkeys(core, hotkeyInfos);
        }
        else
        {
            _hotkeyInfos = hotkeyInfos;
        }
    }

    private void ApplyHotkeys(IAppController core, List<HotkeyInfo> hotkeyInfos)
    {
        // A null core makes this a no-op.
        if (core != null)
        {
            // Besides registering hotkeys, this sends the cluster state and then the cluster
            // hotkeys to the peers, each time it runs: StopClient and ClearRecentClusters only
            // send, and neither stops the client nor clears the recent clusters.
            core.RegisterHotkeys(hotkeyInfos);
            core.StopClient();
            core.ClearRecentClusters();
        }
    }
}
