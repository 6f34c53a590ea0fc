/*
 * Names kinds of identifying values: paths, IDs, names, tags and network addresses.
 */
using Serilog;

namespace SeamlessKVM
{
    public enum PrivacyType
    {
        FilePath,
        FolderPath,
        ClientID,
        ClusterID,
        ClusterName,
        ServiceTag,

        IP,
        HostName,
        IPEndPoint,
    }
}
