namespace SeamlessKVM.Common
{
    /// <summary>
    /// Outcome of an auto-connect or resume run: whether it ran, how many peers it connected and how
    /// many it tried.
    /// </summary>
    public class AutoConnectResult
    {
        public bool Success { get; }
        public int ConnectedCount { get; }
        public int TriedCount { get; }
        /// <summary>Name of the cluster a successful resume rejoined.</summary>
        public string ClusterName { get; set; } = string.Empty;

        public AutoConnectResult(bool success, int connectedCount, int triedCount)
        {
            Success = success;
            ConnectedCount = connectedCount;
            TriedCount = triedCount;
        }
    }
}
