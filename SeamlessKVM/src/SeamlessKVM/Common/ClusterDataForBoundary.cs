/*
 * Builds a snapshot of a cluster for the UI. From copies the setup, the local client's info and
 * the monitor device name, then walks the cluster's arrangement to fill an ordered list of (client
 * ID, ClientInfo, online) tuples. The list index is the position that the lookups report, so
 * GetMultipleDisplaysPosition and GetClientIdByMultipleDisplaysPosition invert each other for
 * listed IDs. Every lookup scans the list linearly and answers -1, an empty string, false or null
 * for an absent ID. Clear marks the setup Offline and empties the list but keeps Local and
 * MonitorDeviceName.
 */
using SeamlessKVM.Common.Proto;
using App.Kvm;

namespace SeamlessKVM.Common
{
    /// <summary>
    /// Used in API for UI to tell the current client relations.
    /// </summary>
    public class ClusterDataForBoundary
    {
        public SetupType Setup;
        public ClientInfo Local;
        // (Client ID, ClientInfo, Client Online?)
        public List<(string, ClientInfo, bool)> ClientsInOrder;
        public string MonitorDeviceName;

        /// <summary>
        /// An unfilled snapshot starts as Invalid with an empty list, which sets it apart from a
        /// cleared one that Clear marks Offline.
        /// </summary>
        public ClusterDataForBoundary()
        {
            Setup = SetupType.Invalid;
            Local = null;
            ClientsInOrder = new List<(string, ClientInfo, bool)>();
            MonitorDeviceName = string.Empty;
        }

        /// <summary>
        /// Return the way clients are arranged. 
        /// </summary>
        public static ClusterDataForBoundary From(Cluster cluster, string monitorDeviceName, Func<string, bool> isClientOnline)
        {
            var data = new ClusterDataForBoundary();
            data.Setup = cluster.Setup;
            data.Local = cluster.Local.GetClientInfo();
            data.MonitorDeviceName = new string(monitorDeviceName);

            foreach (var clientId in cluster.GetArrangement())
            {
                var localClientId = new string(clientId);
                ClientInfo clientInfo;
                var isOnline = false;

                // The local client is found by comparing IDs and is always marked online. A
                // remote's state comes from the callback and stays false when no callback is
                // passed.
                if (clientId == data.Local.ClientId)
                {
                    clientInfo = data.Local;
                    isOnline = true;
                }
                else
                {
                    // A remote the cluster can't return gives null, and that entry is logged and
                    // skipped, so positions count only clients with data. For example, with
                    // arrangement A, B, C and B missing, C sits at position 1.
                    clientInfo = cluster.GetRemote(clientId)?.GetClientInfo();
                    if (isClientOnline != null)
                        isOnline = isClientOnline(clientId);
                }
                if (clientInfo != null)
                    data.ClientsInOrder.Add((localClientId, clientInfo, isOnline));
                else
                    SKvmLogger.Debug(SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.ClientID, clientId)) + " has null client data");
            }

            return data;
        }

        public int GetMultipleDisplaysPosition(string clientId)
        {
            for (int i = 0; i < ClientsInOrder.Count; i++)
            {
                if (ClientsInOrder[i].Item1 == clientId)
                    return i;
            }
            return -1;
        }

        public string GetClientIdByMultipleDisplaysPosition(int position)
        {
            if (position >= 0 && position < ClientsInOrder.Count)
                return ClientsInOrder[position].Item1;
            return string.Empty;
        }

        public bool IsClientOnline(string clientId)
        {
            foreach (var c in ClientsInOrder)
            {
                if (c.Item1 == clientId)
                    return c.Item3;
            }
            return false;
        }

        public ClientInfo GetClientInfo(string clientId)
        {
            foreach (var c in ClientsInOrder)
            {
                if (c.Item1 == clientId)
                    return new ClientInfo(c.Item2);
            }
            return null;
        }

        public void Clear()
        {
            Setup = SetupType.Offline;
            ClientsInOrder.Clear();
        }

        public override string ToString()
        {
            try
            {
                var output = $"ClusterDataForBoundary setup={Setup} MonitorDeviceName={MonitorDeviceName}\n";
                // PbpPosition is the first MonitorWindows entry, or -1 when that list is empty.
                output += $"local={SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.ClientID, Local.ClientId))} PbpPosition={(Local.MonitorWindows.Count > 0 ? Local.MonitorWindows[0] : -1)}\n";
                var i = 0;
                foreach (var c in ClientsInOrder)
                {
                    var clientInfo = c.Item2;
                    if (clientInfo != null)
                        output += $"[{i}]: {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.ClientID, clientInfo.ClientId))}: PbpPosition={(clientInfo.MonitorWindows.Count > 0 ? clientInfo.MonitorWindows[0] : -1)} online={c.Item3}\n";
                    else
                        SKvmLogger.Debug($"[{i}]: null client data");
                    i++;
                }
                return output;
            }
            catch (Exception ex)
            {
                // Any exception while formatting, such as a null Local, is logged and turns the
                // result into an empty string.
                SKvmLogger.Error(ex, "Error in ClusterDataForBoundary.ToString, fix me!");
                return string.Empty;
            }
        }
    }
}
