/*
 * Nested data holder for the page's copy of cluster status: the cluster name and, for each client,
 * its online, local and feature support flags.
 */
using System.Collections.Generic;

namespace BRANOVIO._0_UX.ViewPage.NetworkKVM
{
    public partial class NetworkKvmSettingPage
    {
        public class SKvmStatusForSettingPage
        {
            public string ClusterName = string.Empty;
            public List<Client> Clients = new();
            public class Client
            {
                public string Id = string.Empty;
                public bool IsOnline = false;
                public bool IsLocal = false;
                /// <summary>
                /// Feature flags default to false until a status event copies in real values.
                /// </summary>
                public bool AutoConnectFeature = false;
                public bool ContentTransferFeature = false;
                public string SystemId = string.Empty;
            };
        }
    }
}
