using System.Text.Json.Serialization;


using System.Text.Json;

namespace SeamlessKVM.Common
{

    public class SkvmRecentClusterClient
    {
        public string ClientId { get; set; }
        public string ClientName { get; set; }
        public string SystemClientId { get; set; }

        public string Ip { get; set; }
        public string OS { get; set; }
        public int InputSource { get; set; }
        public int Position { get; set; }

        public int MonitorAmount{ get; set; }

        // automatic settiongs
        public bool AutoConnectFeature { get; set; } = true;
        public bool ContentTransferFeature { get; set; } = true;

        public SkvmRecentClusterClient()
        {

        }

        /// <summary>
        /// Does not set the feature flags, so they stay true.
        /// </summary>
        public SkvmRecentClusterClient(string clientid, string systemclientid, string name, string ip, string os, int input, int pos, int amount)
        {
            ClientId = clientid;
            SystemClientId = systemclientid;
            ClientName = name;
            Ip = ip;
            OS = os;
            InputSource = input;
            Position = pos;
            MonitorAmount = amount;
        }

        /// <summary>
        /// Copies only the identity fields. IP, OS, input source, position and amount keep their
        /// defaults.
        /// </summary>
        public SkvmRecentClusterClient(RemoteClient remote)
        {
            ClientId = remote.ClientId;
            ClientName = remote.ClientName;
            SystemClientId = remote.SystemClientId;
        }
    }


    // class to use Persistent Recent Cluster
    public class SkvmRecentCluster
    {
        /// <summary>
        /// A saved cluster keeps at most 4 remote clients.
        /// </summary>
        public const int maxRecentClusterClient = 4;

        // cluster ID string
        public string ClusterId { get; set; }
        // cluster name string
        public string ClusterName { get; set; }
        // autoconnected info
        public bool AutoConnect { get; set; }
        // content transfered info
        public bool ContentTransfer { get; set; }
        // Value of DateTimeOffset.Now.ToUnixTimeMilliseconds()
        public long ClusterTimestamp { get; set; }
        // Selected monitor ID
        public string ClusterPreferMonitor { get; set; }
        public List<SkvmRecentClusterClient> RecentClusterClients { get; set; }

        public SkvmRecentCluster(string id, string name, bool autoconnect, bool contenttranster, long clustertimestamp, string prefermonitor)
        {
            ClusterId = id;
            ClusterName = name;
            AutoConnect = autoconnect;
            ContentTransfer = contenttranster;
            RecentClusterClients = new List<SkvmRecentClusterClient>();
            ClusterTimestamp = clustertimestamp;
            ClusterPreferMonitor = prefermonitor;
        }

        /// <summary>
        /// Adds remotes that are not saved yet. Returns false on another cluster ID, when any
        /// remote was already saved, or once the list is full, and stops only when the list is
        /// full. So a false result can still mean some remotes were added.
        /// </summary>
        public bool UpdateFromCluster(Cluster cluster)
        {
            if (cluster.ClusterId != this.ClusterId) {
                return false;
            }

            bool result = true;
            List<string> clusterid = cluster.GetRemoteClientIds();
            foreach (string remoteClientId in clusterid) {
                // find new remote.
                bool DbHasRemoteClientInfo = false;
                foreach (SkvmRecentClusterClient remote in RecentClusterClients)
                {
                    if (remote.ClientId == remoteClientId)
                    {
                        DbHasRemoteClientInfo = true;
                        break;
                    }
                }
                if (DbHasRemoteClientInfo)
                {
                    result = false;
                    continue;
                }

                // store new remote.
                if (RecentClusterClients.Count >= maxRecentClusterClient)
                    return false;
                var remote1 = cluster.GetRemote(remoteClientId);
                // A remote with no current record is skipped without being counted.
                if (remote1 == null)
                    continue;
                RecentClusterClients.Add(new SkvmRecentClusterClient(remote1));
            }
            return result;
        }

        public override string ToString()
        {
            // Returns an empty string when there is no name, so a display never shows null.
            return ClusterName ?? "";
        }
    }
}
