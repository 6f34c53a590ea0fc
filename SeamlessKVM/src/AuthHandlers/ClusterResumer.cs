/*
 * Reconnects to, or rebuilds, a multi-display cluster by trying a list of recent clusters in
 * order, until one connects or the list runs out. StartWithSelectClusters and ResumeAllClusters
 * build the list and pass it to StartWithRecentClusters, which resets per-run state and runs
 * OnResume on a background task. For each cluster, OnResume probes members with parallel hello
 * requests, then either rejoins through an online member already reporting that cluster id
 * (TryReconnect) or invites the found members one by one (TryRecreate, RequestToNextClient).
 * Connect outcomes flow through ContinueResumeProcessAfterConnecting to SendFinishResumeManager,
 * which either returns success or recurses into OnResume for the next cluster. Cancellation
 * arrives through the Cancel flag or the token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using App.Kvm;
using ClusterHost;
using SeamlessKVM;
using SeamlessKVM.Common;
using SeamlessKVM.Common.Proto;
using static SeamlessKVM.Common.SKvmException;
using SeamlessKVM.Net;
using SeamlessKVM.Net.Discovery;

namespace AuthHandlers
{
    internal class ClusterResumer : IResumeHandler
    {
        private class ClientRecord
        {
            public string ClientId;
            public string ClusterId;
            public IPAddress IpAddress;
            public Boolean IsOnline;
            public Boolean IsSameMoniter = false;
        }

        /// <summary>
        /// Records which path started a connect attempt, so ContinueResumeProcessAfterConnecting
        /// knows what to do next: RECONNECT ends the cluster attempt after one setup, RECREATE
        /// moves on to the next pending client, and INIT there stops the run.
        /// </summary>
        private enum ResumePhase
        {
            MULTIPLE_DISPLAYS_RESUME_PHASE_INIT = 0,
            MULTIPLE_DISPLAYS_RESUME_PHASE_RECONNECT = 1,
            MULTIPLE_DISPLAYS_RESUME_PHASE_RECREATE = 2,
        }

        private IAppController _core;
        private IDiscoveryManager? _discoveryManager;
        private IRemoteConnectionManager? _remoteConnectionManager;
        private Int32 _port;
        /// <summary>
        /// Cancel sets this from another thread, while the worker task and hello tasks poll it;
        /// volatile makes each read see the latest write.
        /// </summary>
        private volatile Boolean _isCancelled;
        /// <summary>
        /// Copied from the caller's source by the two public start methods and checked at most
        /// steps, so cancellation surfaces as OperationCanceledException, which
        /// StartWithRecentClusters turns into a cancelled finish.
        /// </summary>
        private CancellationToken _ct;
        private CancellationTokenSource? _cts;
        /// <summary>
        /// The ordered cluster list of the current run; OnResume walks it by the position of
        /// _currentMdrc.
        /// </summary>
        private List<SkvmRecentCluster> _mdrcs;
        private SkvmRecentCluster? _currentMdrc;
        private String _networkInterfaceId;
        private UInt32 _retryCount;

        // == 한 주기에서 사용되는 변수들
        private List<FoundClient> _foundClients;
        /// <summary>
        /// Holds ids whose hello request produced no HelloResponse; GetClientsNeedVisit skips them,
        /// so a failed client is not asked again in the same run.
        /// </summary>
        private List<string> _helloFailedClients;
        private List<FoundClient> _pendingClients; // 맨 앞에서 하나씩 빼서 invite를 보낸다.
        private ResumePhase _phase;
        /// <summary>
        /// Set by SKvmDidConnectIp and cleared only by the per-run reset, so once true every later
        /// SendFinishResumeManager in the run reports success.
        /// </summary>
        private Boolean _connected;
        /// <summary>
        /// Guards additions to _foundClients, which come from both the worker thread and the
        /// parallel hello tasks.
        /// </summary>
        private object _helloLock = new object();
        /// <summary>
        /// Tasks from every cluster in the run accumulate here, so each WaitAll also covers
        /// earlier, already finished tasks.
        /// </summary>
        private List<Task> _helloQueue;

        public void SetdiscoveryManager(IDiscoveryManager discoveryManager)
        {
            _discoveryManager = discoveryManager;
        }

        /// <summary>
        /// Fields are set only when appController is a ClusterController; for any other controller
        /// _core stays null, and every start method dereferences it.
        /// </summary>
        public ClusterResumer(IAppController appController, ISKvmSettings settings, IDiscoveryManager discoveryManager, IRemoteConnectionManager remoteConnectionManager, int port, IResumeHandler resumeHandler = null)
        {
            ClusterController controller = appController as ClusterController;
            if (controller != null)
            {
                _core = controller;
                _discoveryManager = discoveryManager;
                _remoteConnectionManager = remoteConnectionManager;
                _port = port;
                _isCancelled = false;
                _retryCount = 1;
                _foundClients = new List<FoundClient>();
                _helloFailedClients = new List<string>();
                _phase = ResumePhase.MULTIPLE_DISPLAYS_RESUME_PHASE_INIT;
                _connected = false;
            }
        }

        /// <summary>
        /// Resumes only the recent cluster whose id matches the controller's current cluster,
        /// passing that first match to AddRecentCluster as well. With no match the list is empty,
        /// and StartWithRecentClusters ends at once with a failed result.
        /// </summary>
        public Task<SeamlessKVM.Common.AutoConnectResult> StartWithSelectClusters(string networkInterfaceId, CancellationTokenSource cts)
        {
            _cts = cts;
            _ct = cts.Token;

            // === 선정된 MDRC 추가
            String myClusterId = _core.GetCluster().ClusterId;
            List<SeamlessKVM.Common.SkvmRecentCluster> mySelectedMdrc = new List<SkvmRecentCluster>();
            foreach (var mdrc in _core.GetRecentClusters())
            {
                if (mdrc.ClusterId == myClusterId)
                {
                    mySelectedMdrc.Add(mdrc);
                    _core.AddRecentCluster(mdrc);
                    break;
                }
            }

            return StartWithRecentClusters(mySelectedMdrc, networkInterfaceId, cts);
        }

        /// <summary>
        /// Moves clusters whose preferred monitor equals monitorid to the front, keeping relative
        /// order in both groups; for example [A(m1), B(m2), C(m1)] with monitorid m1 becomes [A, C,
        /// B].
        /// </summary>
        public Task<SeamlessKVM.Common.AutoConnectResult> ResumeAllClusters(string monitorid, string networkInterfaceId, CancellationTokenSource cts)
        {
            List<SkvmRecentCluster> mdrcs = _core.GetRecentClusters();

            _cts = cts;
            _ct = cts.Token;
            // 현재 연결되어 있던 모니터와 동일한 모니터 ID를 가진 환경을 최상위 순위로 재열결을 시도한다.
            List<SkvmRecentCluster> mdrcsnewlist = new List<SkvmRecentCluster>();

            foreach (var item in mdrcs)
            {
                // A null or empty preferred monitor never matches, even when monitorid is empty.
                if (monitorid == item.ClusterPreferMonitor && false == String.IsNullOrEmpty(item.ClusterPreferMonitor))
                {
                    mdrcsnewlist.Add(item);
                }
            }
            foreach (var item in mdrcsnewlist)
            {
                mdrcs.Remove(item);
            }
            mdrcsnewlist.AddRange(mdrcs);
            mdrcs = mdrcsnewlist;
            return StartWithRecentClusters(mdrcs, networkInterfaceId, cts);
        }

        /// <summary>
        /// Clears the per-run state so each start begins in INIT with empty found and failed lists;
        /// _currentMdrc is cleared too, so each run starts at the first cluster.
        /// </summary>
        private void ResumeCommonParamReset()
        {
            _connected = false;
            _isCancelled = false;
            _retryCount = 1;
            _foundClients = new List<FoundClient>();
            _helloFailedClients = new List<string>();
            _phase = ResumePhase.MULTIPLE_DISPLAYS_RESUME_PHASE_INIT;
            _connected = false;
            _helloQueue = new List<Task>();
            _currentMdrc = null;
        }

        /// <summary>
        /// The reset runs synchronously before the task is queued, so state is back at INIT when
        /// this returns. The cancellation checks inside use _ct, which the two other start methods
        /// set from cts before calling here. If cts is already cancelled, Task.Run never starts the
        /// delegate.
        /// </summary>
        public Task<SeamlessKVM.Common.AutoConnectResult> StartWithRecentClusters(List<SeamlessKVM.Common.SkvmRecentCluster> mdrcs, string networkInterfaceId, CancellationTokenSource cts)
        {
            this.ResumeCommonParamReset();
            _networkInterfaceId = networkInterfaceId;
            return Task.Run(() =>
            {
                try
                {
                    _ct.ThrowIfCancellationRequested();
                    if (_isCancelled)
                        return CancelResume();

                    if (mdrcs.Count == 0)
                        return FinishResume();

                    _core.HandleRemoteDisconnect("NetworkKVMNotificationResume");
                    _mdrcs = mdrcs;
                    _core.ExitApplication();
                    // OnResume runs the whole search on this task and returns either a success
                    // result carrying ClusterName or a failed result without one.
                    SeamlessKVM.Common.AutoConnectResult result = OnResume();
                    // A non-blank ClusterName is the success signal; the placeholder
                    // clusternamexxx in the resource text is replaced with that name.
                    if (false == string.IsNullOrWhiteSpace(result.ClusterName))
                    {
                        try
                        {
                            String value = _core.GetResourceText("ResumeSuccess");
                            value = value?.Replace("clusternamexxx", result.ClusterName);
                            _core.HandleRemoteDisconnect(value);
                        }
                        catch
                        {
                            SKvmLogger.Error("something wrong showing resumesuccess");
                        }
                    }
                    else
                    {
                        try
                        {
                            // On failure, ResumeFail is reported and the most recent cluster is
                            // reloaded; errors in either step are only logged, so the result is
                            // still returned.
                            _core.HandleRemoteDisconnect("ResumeFail");
                            ((ClusterController)_core).LoadMostRecentCluster();
                        }
                        catch
                        {
                            SKvmLogger.Error("something wrong showing resumesuccess");
                        }
                    }
                    return result;
                }
                catch (AggregateException)
                {
                    // An AggregateException makes the task's result null rather than an
                    // AutoConnectResult.
                    return null;
                }
                catch (OperationCanceledException)
                {
                    return CancelResume();
                }
            }, cts.Token);
        }

        /// <summary>
        /// Picks the cluster after _currentMdrc. A null current cluster, as after the reset, gives
        /// index -1 + 1 = 0; with three clusters and the current one at index 2, the index becomes
        /// 3, which is past the end.
        /// </summary>
        private SeamlessKVM.Common.AutoConnectResult OnResume()
        {
            if (_isCancelled)
                return CancelResume();
            _ct.ThrowIfCancellationRequested();

            _phase = ResumePhase.MULTIPLE_DISPLAYS_RESUME_PHASE_INIT;
            int indexOfCurrentMdrc = _currentMdrc == null ? -1 : _mdrcs.IndexOf(_currentMdrc);
            indexOfCurrentMdrc++;

            if (indexOfCurrentMdrc >= _mdrcs.Count)
            {
                _retryCount++;
                indexOfCurrentMdrc = 0;
                // The reset leaves _retryCount at 1, so the first pass past the end raises it to 2
                // and the run finishes here.
                if (_retryCount > 1)
                {
                    SKvmLogger.Error("Retry count exceeds max time, stop resume");
                    Thread.Sleep(50);
                    return FinishResume();
                }

                SKvmLogger.Debug($"Resume pause {ConnectionConstants.RESUME_RETRY_INTERVAL.TotalSeconds} seconds");
                // Sleeps in one-second steps so Cancel is noticed within about a second; because
                // the bound is inclusive, an interval of N seconds gives N+1 sleeps.
                for (int i = 0; i <= ConnectionConstants.RESUME_RETRY_INTERVAL.TotalSeconds; ++i)
                {
                    Thread.Sleep(1000);
                    if (_isCancelled)
                        return CancelResume();
                }
                SKvmLogger.Debug($"Resume loop {_retryCount}");
            }

            return OnResume(_mdrcs[indexOfCurrentMdrc]);
        }

        /// <summary>
        /// Handles one cluster attempt. Each skip path calls OnResume() again, so the search
        /// proceeds by recursion and every skipped or failed cluster adds stack depth.
        /// </summary>
        private SeamlessKVM.Common.AutoConnectResult OnResume(SkvmRecentCluster currentMdrc)
        {
            if (_isCancelled)
                return CancelResume();
            _ct.ThrowIfCancellationRequested();

            // NULL 예외처리
            if (currentMdrc == null)
            {
                SKvmLogger.Error("Recent cluster is null, stop resume");
                return FinishResume();
            }


            _currentMdrc = currentMdrc;


            // A cluster listing one member or none is skipped without probing.
            if (_currentMdrc.RecentClusterClients.Count <= 1)
            {
                SKvmLogger.Error("Recent cluster is empty, skip. name=" + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClusterName, _currentMdrc.ClusterName) }));
                return OnResume();
            }

            // During resume-all, clusters with AutoConnect off are skipped; outside resume-all
            // they are still tried.
            if (!_currentMdrc.AutoConnect && ResumeHelper.GetInstance().IsResumeAll())
            {
                SKvmLogger.Info("Recent cluster auto connect is false, ski. name=$" + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClusterName, _currentMdrc.ClusterName) }));
                return OnResume();
            }

            SKvmLogger.Debug("Try resume cluster name=" + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClusterName, _currentMdrc.ClusterName) }));
            // Fills _foundClients by scanning and hello requests before the reconnect-or-recreate
            // decision.
            CheckClientsStatus();

            if (_isCancelled)
                return CancelResume();

            _ct.ThrowIfCancellationRequested();


            // The found members of this cluster are copied so invites can remove entries while
            // _foundClients stays complete for the reconnect checks.
            _pendingClients = _foundClients.Where(c => _currentMdrc.RecentClusterClients.Any(m => m.ClientId == c.ClientId)).ToList();

            // None of this cluster's members answered or appeared in a scan, so the next cluster
            // is tried.
            if (_pendingClients.Count == 0)
            {
                SKvmLogger.Error("Resume can't find any client");
                return OnResume();
            }



            SKvmLogger.Debug($"Resume found {_pendingClients.Count} clients");

            // If any online found client already reports this cluster id, the cluster still exists
            // and is rejoined; otherwise it is rebuilt by inviting members.
            if (ExistCurrentClusterInFoundClient())
            {
                return TryReconnect();
            }
            else
            {
                return TryRecreate();
            }
        }

        private List<string> GetAllClientId(SkvmRecentCluster recentCluster)
        {
            List<string> ret = new List<string>();
            foreach (SkvmRecentClusterClient c in recentCluster.RecentClusterClients)
                ret.Add(c.ClientId);
            return ret;
        }

        /// <summary>
        /// Member ids minus the local client's id; Remove drops only the first occurrence.
        /// </summary>
        private List<string> GetReconnectTargetIds(SkvmRecentCluster recentCluster)
        {
            string myClientId = _core.GetLocalClient().ClientId;
            List<string>  candidates = GetAllClientId(recentCluster);
            candidates.Remove(myClientId);

            return candidates;
        }

        /// <summary>
        /// Scans every found client in the run, including those gathered for earlier clusters; a
        /// match needs both IsOnline and an equal ClusterId.
        /// </summary>
        private bool ExistCurrentClusterInFoundClient()
        {
            string currentClusterId = _currentMdrc.ClusterId;
            foreach (FoundClient foundClient in _foundClients)
            {
                if (foundClient.IsOnline && foundClient.ClusterId.Equals(currentClusterId))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// For each member still to visit, a matching scanned client is added, and a hello task is
        /// started whatever the scan showed; the method returns once all queued tasks end. Errors
        /// are only logged, and the attempt continues with whatever was found.
        /// </summary>
        private void CheckClientsStatus()
        {
            List<SkvmRecentClusterClient> candidates = GetClientsNeedVisit();
            SKvmLogger.Debug("Resume check clients status start, clusterName=" + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClusterName, _currentMdrc.ClusterName) }));

            try
            {
                foreach (var client in candidates)
                {
                    // A fresh scan is taken for each candidate, not once per cluster.
                    var foundClients = _core.ScanForClients();
                    if (foundClients != null)
                        foreach (var item in foundClients)
                        {
                            if (client.ClientId == item.ClientId)
                            {
                                lock (_helloLock)
                                {
                                    _foundClients.Add(item);
                                }
                                break;
                            }
                        }

                    var task = Task.Run(() => RequestClientHello(client));
                    _helloQueue.Add(task);

                }
                Task.WaitAll(_helloQueue.ToArray());
            }
            catch (Exception e)
            {
                SKvmLogger.Error("Resume check clients status failed, " + e.Message);
            }

            SKvmLogger.Debug("Resume check clients status end, clusterName=" + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClusterName, _currentMdrc.ClusterName) }));
        }

        private void RequestClientHello(SkvmRecentClusterClient client)
        {
            if (_isCancelled)
                return;
            try
            {
                IPAddress? ipAddress = null;
                try
                {
                    IPHostEntry addrs = Dns.GetHostEntry(client.ClientName);
                    foreach (var addr in addrs.AddressList)
                    {
                        if (addr.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        {
                            ipAddress = addr;
                            SKvmLogger.Debug("Request client info from ip=" + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.IP, addr) }));
                        }
                    }
                }
                catch(Exception e)
                {
                    SKvmLogger.Error(e,"Request client info from dns fail");
                }

                IPEndPoint ip = null;
                if (ipAddress == null)
                {
                    // Parse throws on a malformed stored address; the outer catch then records the
                    // client as failed.
                    ip = new IPEndPoint(IPAddress.Parse(client.Ip), _port);
                }
                else
                {
                    ip = new IPEndPoint(ipAddress, _port);
                }
                SKvmLogger.Debug("Request client info from " + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(ip) }));
                BaseClusterCommand cmd = _remoteConnectionManager.GetHelloResponse(ip, SetupType.MultipleDisplays);
                lock (_helloLock)
                {
                    // Only a HelloResponse counts. The found entry takes its ids from the
                    // response, not from the stored record, and takes its address from the
                    // endpoint actually contacted.
                    if (cmd.Type == BaseClusterCommand.Types.Type.HelloResponse)
                    {
                        FoundClient foundClient = new FoundClient();
                        foundClient.ClientId = cmd.HelloResponse.ClientId;
                        foundClient.ClusterId = cmd.HelloResponse.ClusterId;
                        foundClient.IpAddress = ip.Address;
                        foundClient.IsOnline = cmd.HelloResponse.IsOnline;
                        _foundClients.Add(foundClient);
                    }
                    else
                    {
                        _helloFailedClients.Add(client.ClientId);
                    }
                }
            }
            catch (Exception e)
            {
                _helloFailedClients.Add(client.ClientId);
                SKvmLogger.Error(e, "Failed get hello response from " + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.IP, client.Ip) }));
            }
        }

        /// <summary>
        /// Returns member records, in member order, minus the local client, already found ids and
        /// failed ids; for example, members [L, A, B, C] with local L, A found and B failed give
        /// [C].
        /// </summary>
        private List<SkvmRecentClusterClient> GetClientsNeedVisit()
        {
            List<string?> candidates = GetReconnectTargetIds(_currentMdrc);

            foreach (var foundClient in _foundClients)
                candidates.Remove(foundClient.ClientId);

            candidates.RemoveAll(x => _helloFailedClients.Contains(x));

            List<SkvmRecentClusterClient> ret = new List<SkvmRecentClusterClient>();
            foreach (var client in _currentMdrc.RecentClusterClients)
                if (candidates.Contains(client.ClientId))
                    ret.Add(client);

            return ret;
        }

        /// <summary>
        /// Saves the cluster as recent, then sets up against the first online found client
        /// reporting this cluster id. Every outcome, in phase RECONNECT, goes to
        /// SendFinishResumeManager, so only one client is tried.
        /// </summary>
        private SeamlessKVM.Common.AutoConnectResult TryReconnect()
        {
            SKvmLogger.Debug("Resume try reconnect cluster");
            _phase = ResumePhase.MULTIPLE_DISPLAYS_RESUME_PHASE_RECONNECT;


            _core.AddRecentCluster(_currentMdrc);

            foreach (FoundClient client in _foundClients)
            {

                _ct.ThrowIfCancellationRequested();

                if (client.IsOnline && client.ClusterId.Equals(_currentMdrc.ClusterId))
                {
                    // When setup is already complete during resume-all, no connection is made and
                    // the attempt finishes with _connected as it is.
                    if (_core.IsSetupComplete() && ResumeHelper.GetInstance().IsResumeAll())
                    {
                        return SendFinishResumeManager();
                    }

                    IPEndPoint ip = new IPEndPoint(client.IpAddress, _port);

                    try
                    {
                        // onresume 시 incomingrequestclientstate을 초기화
                        _core.GetSessionState().ApplySetup(
                            SetupType.MultipleDisplays);

                        // StartSetup returns its failure as an exception rather than throwing it;
                        // rethrowing lets the catches below classify it. This call differs from
                        // the invite in RequestToNextClient only in its fourth argument.
                        var ex = _core.StartSetup(ip.Address, SetupType.MultipleDisplays, false, false, _cts, true, true, client.ClientId);
                        if (ex != null)
                        {
                            throw ex;
                        }
                        return SKvmDidConnectIp(ip);
                    }
                    catch (ClientNotExistException)
                    {
                        SKvmLogger.Debug("ClientNotExist Remove Cluster");
                        _core.HandleRemoteDisconnect("NetworkKVMClusterRemovedByTimestamps");
                        _core.ShowMessage(_core.GetCluster().ClusterId);
                        return SendFinishResumeManager();
                    }
                    catch (AlreadyConnectedException)
                    {
                        return SKvmDidConnectIp(ip);
                    }
                    catch (ConnectAuthFailedException)
                    {
                        SKvmLogger.Debug("ConnectAuthFailedException");
                        return SendFinishResumeManager();
                    }
                    catch (Exception)
                    {
                        return SKvmDidNotConnectIp(ip);
                    }
                }
            }
            // Reached only if no found client both is online and reports this cluster id.
            return FinishResume();
        }

        private SeamlessKVM.Common.AutoConnectResult TryRecreate()
        {
            SKvmLogger.Debug("Resume try recreate cluster");
            _phase = ResumePhase.MULTIPLE_DISPLAYS_RESUME_PHASE_RECREATE;

            try
            {
                foreach (var mdrcc in _currentMdrc.RecentClusterClients)
                {
                    _ct.ThrowIfCancellationRequested();
                    var clients = _foundClients.Where(c => c.ClientId.Equals(mdrcc.ClientId)).Where(c => !c.IpAddress.ToString().Equals(mdrcc.Ip));
                    foreach (var client in clients)
                    {
                        mdrcc.Ip = client.IpAddress.ToString();
                        SKvmLogger.Debug("Change client IP address of " + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClientID, client.ClientId) }) + " : " + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.IP, client.IpAddress) }));
                    }
                }

                _core.AddRecentCluster(_currentMdrc);
                return RequestToNextClient();
            }
            catch (OperationCanceledException e)
            {
                throw e;
            }
            catch (Exception ee)
            {
                SKvmLogger.Error("Recreate cluster exception = " + ee.Message);
                return SendFinishResumeManager();
            }
        }

        /// <summary>
        /// Invites pending clients one at a time. Each outcome, in phase RECREATE, returns here
        /// through ContinueResumeProcessAfterConnecting, so the list drains by recursion; once it
        /// is empty, SendFinishResumeManager reports success if any invite connected.
        /// </summary>
        private SeamlessKVM.Common.AutoConnectResult RequestToNextClient()
        {
            if (_pendingClients.Count == 0)
            {
                SKvmLogger.Debug("Resume invite complete");
                return SendFinishResumeManager();
            }

            if (_isCancelled)
                return CancelResume();

            _ct.ThrowIfCancellationRequested();
            // Invite next client
            FoundClient foundClient = _pendingClients[0];
            _pendingClients.Remove(foundClient);

            SKvmLogger.Debug($"Resume invite {SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.IP, foundClient.IpAddress) })}:{_port}");
            IPEndPoint ip = new IPEndPoint(foundClient.IpAddress, _port);

            try
            {
                _core.GetSessionState().ApplySetup(
                            SetupType.MultipleDisplays);
                // A client that already has a remote connection counts as connected without
                // running setup.
                if (_remoteConnectionManager.Exist(foundClient.ClientId))
                {
                    return SKvmDidConnectIp(ip);
                }
                var ex = _core.StartSetup(ip.Address, SetupType.MultipleDisplays, false, true, _cts, true, true, foundClient.ClientId);
                if (ex != null)
                {
                    throw ex;
                }
                return SKvmDidConnectIp(ip);
            }
            catch (ClientNotExistException)
            {
                SKvmLogger.Debug("ClientNotExist Remove Cluster");
                _core.HandleRemoteDisconnect("NetworkKVMClusterRemovedByTimestamps");
                _core.ShowMessage(_core.GetCluster().ClusterId);
                return SendFinishResumeManager();
            }
            catch (AlreadyConnectedException)
            {
                return SKvmDidConnectIp(ip);
            }
            catch (Exception)
            {
                return SKvmDidNotConnectIp(ip);
            }
        }

        /// <summary>
        /// Sets only the flag; the token is untouched, and the worker notices the flag at its next
        /// check and finishes through CancelResume.
        /// </summary>
        public void Cancel()
        {
            _isCancelled = true;
        }

        public SeamlessKVM.Common.AutoConnectResult SKvmDidConnectIp(IPEndPoint? ip)
        {
            _connected = true;
            return ContinueResumeProcessAfterConnecting();
        }

        public SeamlessKVM.Common.AutoConnectResult SKvmDidNotConnectIp(IPEndPoint? ip)
        {
            return ContinueResumeProcessAfterConnecting();
        }

        public void NoOperation()
        {

        }

        /// <summary>
        /// Reached after every connect attempt; with the phase still at INIT, the run stops with a
        /// failed result.
        /// </summary>
        public SeamlessKVM.Common.AutoConnectResult ContinueResumeProcessAfterConnecting()
        {
            if (_phase == ResumePhase.MULTIPLE_DISPLAYS_RESUME_PHASE_RECONNECT)
            {
                return SendFinishResumeManager();
            }
            else if (_phase == ResumePhase.MULTIPLE_DISPLAYS_RESUME_PHASE_RECREATE)
            {
                return RequestToNextClient();
            }

            SKvmLogger.Error("Resume in unknown state, stop");
            return FinishResume();
        }

        /// <summary>
        /// Success carries the current cluster's name; without a connection, the search moves on to
        /// the next cluster.
        /// </summary>
        private SeamlessKVM.Common.AutoConnectResult SendFinishResumeManager()
        {
            if (_connected)
            {
                return SucResume(_currentMdrc.ClusterName);
            }//not connect
            
            return OnResume();
        }

        private SeamlessKVM.Common.AutoConnectResult CancelResume()
        {
            SKvmLogger.Debug("Resume cancelled");
            return FinishResume();
        }

        /// <summary>
        /// Sends a Finish transition with no network or monitor and a default token, then returns a
        /// failed result.
        /// </summary>
        private SeamlessKVM.Common.AutoConnectResult FinishResume()
        {
            ResumeHelper.GetInstance().Handle(new SeamlessKVM.Net.Input(Transition.Finish, null, null, new CancellationToken()));
            return new SeamlessKVM.Common.AutoConnectResult(false, 0, 0);
        }

        /// <summary>
        /// Sends the same Finish transition as FinishResume, but returns a success result whose
        /// ClusterName StartWithRecentClusters uses as the success signal.
        /// </summary>
        private SeamlessKVM.Common.AutoConnectResult SucResume(String clusterName)
        {
            ResumeHelper.GetInstance().Handle(new SeamlessKVM.Net.Input(Transition.Finish, null, null, new CancellationToken()));
            SeamlessKVM.Common.AutoConnectResult ret = new SeamlessKVM.Common.AutoConnectResult(true, 0, 0);
            ret.ClusterName = clusterName;
            return ret;
        }
    }
}
