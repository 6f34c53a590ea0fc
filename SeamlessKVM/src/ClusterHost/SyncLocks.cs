namespace ClusterHost
{
    /// <summary>
    /// Shared lock objects. Everyone who touches the cluster or processes commands must lock on the
    /// same object.
    /// </summary>
    internal class SyncLocks
    {
        private SyncLocks()
        {
        }

        /// <summary>
        /// Lock for cluster instance.
        /// </summary>
        public static readonly object CLUSTER = new object();

        /// <summary>
        /// Lock for hid process command.
        /// </summary>
        public static readonly object PROCESS_CMD = new object();
    }

}
