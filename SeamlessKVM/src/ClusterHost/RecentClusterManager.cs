/*
 * Keeps a persisted list of recently used clusters in the settings source, newest first and at
 * most five entries long. Each lookup or change reads the list from settings under
 * SyncLocks.CLUSTER. Changes edit entries in that list, write the whole list back with
 * setRecentClusters and then push it to the UI through the controller's DispatchRecentClusters.
 * When an entry is replaced or removed by id, its client ids are passed to ClusterClean. A null
 * list from settings is treated as empty by every lookup.
 */
using SeamlessKVM.Common;
using SeamlessKVM.Common.Proto;
using System.Collections.Generic;
using System.Linq;
using SeamlessKVM;
using App.Kvm;


namespace ClusterHost
{
    internal class RecentClusterManager : IDisplayRecentClusterManager
    {
        // === Dependencies ===
        private ClusterController _core;
        private ISKvmSettings _settingsSource;

        /// <summary>
        /// Both dependencies are stored as given; the controller receives the ClusterClean and
        /// DispatchRecentClusters calls.
        /// </summary>
        public RecentClusterManager(ClusterController core, ISKvmSettings settingsSource)
        {
            _core = core;
            _settingsSource = settingsSource;
        }
        /// <summary>
        /// Save cluster in recent clusters
        /// </summary>
        public void RecClusterSaveCluster(Cluster cluster)
        {

            // Any exception inside is caught and only logged, so a failed save gives the caller no
            // error; the lock statement still releases the lock.
            try
            {
                lock (SyncLocks.CLUSTER)
                {
                    // Only MultipleDisplays, SingleDisplay and Pbp setups with a non-empty
                    // ClusterId are recorded; anything else returns without touching settings or
                    // the UI.
                    if ((cluster.Setup != SetupType.MultipleDisplays &&
                  cluster.Setup != SetupType.SingleDisplay &&
                  cluster.Setup != SetupType.Pbp) ||
                  string.IsNullOrEmpty(cluster.ClusterId))
                        return;

                    SKvmLogger.Debug("Save " + SKvmLogger.BuildPrivacyText(new PrivacyValue[] { new PrivacyValue(PrivacyType.ClusterID, cluster.ClusterId) }) + " to multiple displays recent clusters");
                    List<SkvmRecentCluster> recentClusters = _settingsSource.getRecentClusters();
                    if (recentClusters == null) recentClusters = new List<SkvmRecentCluster>();

                    // An existing entry with the same ClusterId is taken out so that the cluster
                    // is re-added at the front instead of appearing twice.
                    SkvmRecentCluster rc = cluster.GetRecentCluster();
                    SkvmRecentCluster found = null;
                    foreach (SkvmRecentCluster r in recentClusters)
                    {
                        if (r.ClusterId.Equals(rc.ClusterId))
                        {
                            found = r;
                            break;
                        }
                    }
                    if (found != null)
                        recentClusters.Remove(found);

                    // Trims the list to four entries before the insert so that it never holds more
                    // than five. Example: saving new F into [A,B,C,D,E] drops E and gives
                    // [F,A,B,C,D]. Saving existing C first removes it, leaving four, and gives
                    // [C,A,B,D,E].
                    while (recentClusters.Count >= 5)
                        recentClusters.RemoveAt(recentClusters.Count - 1);

                    recentClusters.Insert(0, rc);
                    _settingsSource.setRecentClusters(recentClusters);
                    // Access keys of the replaced entry's clients are cleaned, then the whole list
                    // is pushed to the UI by RecClusterUpdateUI.
                    if (found != null)
                        _core.ClusterClean(found.RecentClusterClients.ConvertAll(b => new string(b.ClientId)).ToList());

                    RecClusterUpdateUI();
                }
            }
            catch (System.Exception)
            {
                SKvmLogger.Debug("Save Cluster error");
            }
        }

        /// <summary>
        /// Get recent clusters
        /// </summary>
        public List<SkvmRecentCluster> RecClusterGetRecentCluster()
        {
            lock (SyncLocks.CLUSTER)
            {
                // Returns the list as obtained from settings, or a new empty list when settings
                // hold none.
                List<SkvmRecentCluster> recentClusters = _settingsSource.getRecentClusters();
                if (recentClusters == null)
                {
                    SKvmLogger.Debug("[UpdateUI] Recent clusters = null, return");
                    return new List<SkvmRecentCluster>();
                }
                return recentClusters;
            }
        }

        /// <summary>
        /// Update recent cluster list
        /// </summary>
        public void RecClusterUpdateUI()
        {
            // Takes no lock of its own, and every caller in this class invokes it while holding
            // SyncLocks.CLUSTER. A null list is logged and nothing is dispatched.
            List<SkvmRecentCluster> recentClusters = _settingsSource.getRecentClusters();
            if (recentClusters == null)
            {
                SKvmLogger.Debug("[UpdateUI] Recent clusters = null, return");
                return;
            }

            _core.DispatchRecentClusters(recentClusters);
        }

        /// <summary>
        /// Does data base has cluster name
        /// </summary>
        public bool RecClusterIsClusterNameExist(string clusterName)
        {
            // Names are compared with string.Equals, so matching is case-sensitive; null or empty
            // names are never reported as existing.
            if (string.IsNullOrEmpty(clusterName)) return false;

            lock (SyncLocks.CLUSTER)
            {
                List<SkvmRecentCluster> recentClusters = _settingsSource.getRecentClusters();

                if (recentClusters == null)
                {
                    SKvmLogger.Debug("[IsClusterNameExist] recentClusters = null, return the cluster not exist?");
                    return false;
                }

                foreach (SkvmRecentCluster r in recentClusters)
                    if (r.ClusterName.Equals(clusterName)) return true;

            }
            return false;
        }

        /// <summary>
        /// Set cluster name
        /// </summary>
        public void RecClusterSetClusterName(string clusterName, string clusterId)
        {
            // Renames the first entry with a matching ClusterId. Unlike the auto-connect and
            // content-transfer setters, it leaves ClusterTimestamp unchanged. Settings and the UI
            // are updated only when a match was found.
            if ((clusterName == null) || string.IsNullOrEmpty(clusterName) || string.IsNullOrEmpty(clusterId)) return;
            lock (SyncLocks.CLUSTER)
            {
                List<SkvmRecentCluster> recentClusters = _settingsSource.getRecentClusters();
                if (recentClusters == null) return;
                bool setFound = false;

                foreach (SkvmRecentCluster r in recentClusters)
                {
                    if (r.ClusterId.Equals(clusterId))
                    {
                        r.ClusterName = clusterName;
                        setFound = true;
                        break;
                    }
                }
                if (setFound)
                {
                    _settingsSource.setRecentClusters(recentClusters);
                    RecClusterUpdateUI();
                }
            }
        }

        /// <summary>
        /// Set auto connect
        /// </summary>
        public void RecClusterSetAutoConnectEnabled(bool enabled, string clusterId)
        {
            // Sets AutoConnect on the first entry with this ClusterId and stamps ClusterTimestamp
            // with the current Unix time in seconds; with no match, nothing is written back.
            if (string.IsNullOrEmpty(clusterId)) return;

            lock (SyncLocks.CLUSTER)
            {

                List<SkvmRecentCluster> recentClusters = _settingsSource.getRecentClusters();
                if (recentClusters == null) return;

                bool setFound = false;

                foreach (SkvmRecentCluster r in recentClusters)
                {
                    if (r.ClusterId.Equals(clusterId))
                    {
                        r.AutoConnect = enabled;
                        setFound = true;
                        r.ClusterTimestamp = System.DateTimeOffset.Now.ToUnixTimeSeconds();
                        break;
                    }
                }
                if (setFound)
                {
                    _settingsSource.setRecentClusters(recentClusters);
                    RecClusterUpdateUI();
                }
            }
        }

        /// <summary>
        /// Set Content Transfer
        /// </summary>
        public void RecClusterSetContentTransferEnabled(bool enabled, string clusterId)
        {
            // Follows the same pattern as the auto-connect setter, for ContentTransfer, and also
            // refreshes ClusterTimestamp.
            if (string.IsNullOrEmpty(clusterId)) return;

            lock (SyncLocks.CLUSTER)
            {

                List<SkvmRecentCluster> recentClusters = _settingsSource.getRecentClusters();
                if (recentClusters == null) return;

                bool setFound = false;

                foreach (SkvmRecentCluster r in recentClusters)
                {
                    if (r.ClusterId.Equals(clusterId))
                    {
                        r.ContentTransfer = enabled;
                        setFound = true;
                        r.ClusterTimestamp = System.DateTimeOffset.Now.ToUnixTimeSeconds();
                        break;
                    }
                }
                if (setFound)
                {
                    _settingsSource.setRecentClusters(recentClusters);
                    RecClusterUpdateUI();
                }
            }
        }

        /// <summary>
        /// Remove cluster with id 
        /// </summary>
        public void RecClusterRemoveClusterWithId(string clusterId)
        {
            // Removes the first entry with this id, saves the shorter list, passes that entry's
            // client ids to ClusterClean and refreshes the UI; an unknown id changes nothing.
            if (string.IsNullOrEmpty(clusterId)) return;

            lock (SyncLocks.CLUSTER)
            {

                List<SkvmRecentCluster> recentClusters = _settingsSource.getRecentClusters();
                if (recentClusters == null) return;

                SkvmRecentCluster rcToRemove = null;
                foreach (SkvmRecentCluster r in recentClusters)
                {
                    if (r.ClusterId.Equals(clusterId))
                    {
                        rcToRemove = r;
                        break;
                    }
                }
                if (rcToRemove != null)
                {
                    recentClusters.Remove(rcToRemove);
                    _settingsSource.setRecentClusters(recentClusters);
                    _core.ClusterClean(rcToRemove.RecentClusterClients.ConvertAll(b => new string(b.ClientId)).ToList());
                    RecClusterUpdateUI();
                }
            }
        }

        /// <summary>
        /// Remove all clusters
        /// </summary>
        public void RecClusterRemoveAllClusters()
        {

            lock (SyncLocks.CLUSTER)
            {
                // Clears the list by writing an empty one, then refreshes the UI; no ClusterClean
                // call is made for the dropped entries.
                _settingsSource.setRecentClusters(new List<SkvmRecentCluster>());
                RecClusterUpdateUI();
            }
        }

        /// <summary>
        /// Is client Id exist in any recent clusters
        /// </summary>
        public bool RecClusterIsClientIdExist(string clientId)
        {
            // Searches the clients of every recent cluster and returns true on the first matching
            // client id.
            if (string.IsNullOrEmpty(clientId)) return false;

            lock (SyncLocks.CLUSTER)
            {

                List<SkvmRecentCluster> recentClusters = _settingsSource.getRecentClusters();
                if (recentClusters != null)
                    foreach (SkvmRecentCluster r in recentClusters)
                    {
                        foreach (SkvmRecentClusterClient cl in r.RecentClusterClients)
                        {
                            if (cl.ClientId.Equals(clientId)) return true;
                        }
                    }
            }

            return false;
        }
        public long RecClustergetClusterTimestamp(string clusterid)
        {
            // Returns the stored ClusterTimestamp of the first cluster with this id, or 0 when the
            // id is null or empty, the list is missing or no cluster matches.
            if (string.IsNullOrEmpty(clusterid)) return 0;
            lock (SyncLocks.CLUSTER)
            {

                List<SkvmRecentCluster> recentClusters = _settingsSource.getRecentClusters();
                if (recentClusters != null)
                    foreach (SkvmRecentCluster r in recentClusters)
                    {
                        if (r.ClusterId == clusterid)
                            return r.ClusterTimestamp;
                    }
            }

            return 0;
        }
        public bool RecClusterIsClientIdExist(string clusterid, string clientId)
        {
            // Works like the one-argument overload, but checks only the clients of clusters whose
            // ClusterId equals clusterid; a null clusterid matches none.
            if (string.IsNullOrEmpty(clientId)) return false;

            lock (SyncLocks.CLUSTER)
            {

                List<SkvmRecentCluster> recentClusters = _settingsSource.getRecentClusters();
                if (recentClusters != null)
                    foreach (SkvmRecentCluster r in recentClusters)
                    {
                        if (r.ClusterId.Equals(clusterid))
                        {
                            foreach (SkvmRecentClusterClient cl in r.RecentClusterClients)
                            {
                                if (cl.ClientId.Equals(clientId)) return true;
                            }
                        }

                    }
            }

            return false;
        }
    }
}
