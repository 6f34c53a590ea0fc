using SeamlessKVM.Common.Proto;

namespace SeamlessKVM.Common
{
    /// <summary>
    /// The cluster as the UI shows it: its name, setup, active client, hotkeys and one entry per client.
    /// </summary>
    public class SKvmStatusForUi
    {
        public class Client
        {
            public string Id { get; set; } = string.Empty;
            public string Name { get; set; } = string.Empty;
            public string Ip { get; set; } = string.Empty;
            public string Os { get; set; } = string.Empty;
            public int MonitorSource { get; set; }
            public uint MonitorAmount { get; set; }
            public bool AutoConnectFeature { get; set; }
            public bool ContentTransferFeature { get; set; }
            public bool IsLocal { get; set; }
            public bool IsOnline { get; set; }
            public List<int> SingleDisplayPositions { get; set; } = new List<int>();
            public int MultipleDisplaysPosition { get; set; } = -1;
        }

        public string ClusterName { get; set; } = string.Empty;
        public SKvmSetup Setup { get; set; }
        public string ActiveClientId { get; set; } = string.Empty;
        public List<Client> Clients { get; set; } = new List<Client>();
        /// <summary>Key code to its modifier key codes, one entry per hotkey.</summary>
        public Dictionary<int, List<int>> Hotkeys { get; set; } = new Dictionary<int, List<int>>();
        public int PxPMode { get; set; }
        public MonitorRotation MonitorRotation { get; set; }
    }
}
