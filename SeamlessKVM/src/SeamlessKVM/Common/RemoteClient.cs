/*
 * Keeps a peer's reported settings and turns them back into wire, UI and recent-cluster forms.
 * From builds a new record from a received ClientInfo, and Set later refreshes that same record
 * after isthisClient confirms the incoming id. GetClientInfo, GetUiClientStatus and
 * GetRecentClusterClient read the stored fields back out, and ToString formats them for logs with
 * identifiers passed through the privacy helper. ClientId and SystemClientId are fixed at
 * construction, while every other field can change on each Set.
 */
using SeamlessKVM.Common.Proto;
using System.Net;
using App.Kvm;

namespace SeamlessKVM.Common
{
    /// <summary>
    /// The last known state of a peer. Fields keep their placeholder defaults until Set copies a
    /// received ClientInfo.
    /// </summary>
    public class RemoteClient
    {
        /// <summary>
        /// Read-only: Set never changes it and only checks the incoming id against it.
        /// </summary>
        public string ClientId { get; }
        /// <summary>
        /// Null when the constructor gets no third argument, so only ClientId can then match in
        /// isthisClient.
        /// </summary>
        public string SystemClientId { get; }
        public string ClientName { get; set; } = "Unknown";

        /// <summary>
        /// GetClientInfo, GetRecentClusterClient, GetUiClientStatus and ToString read this
        /// endpoint, so they need it to be non-null.
        /// </summary>
        public IPEndPoint Ep { get; set; }
        public string Os { get; set; } = "Unknown";
        public uint ProtocolMajorVersion { get; set; } = 0;
        public uint ProtocolMinorVersion { get; set; } = 0;

        public int MonitorSource { get; set; } = 0;
        /// <summary>
        /// -1 means no window, the same value Set inserts when a message carries an empty window
        /// list.
        /// </summary>
        public int MonitorWindow { get; set; } = -1;
        public uint MonitorAmount { get; set; } = 1; // use for monitor count info in cluster data.

        public bool autoConnectFeature { get; set; } = true;
        public bool contentTransferFeature { get; set; } = true;

        public bool isSystemMode { get; set; } = false;


        public string monitor_id { get; set; } = "Unknown";
        /// <summary>
        /// Has no initializer, so it is 0 until the first Set.
        /// </summary>
        public uint supported_monitor_count { get; set; }

        public bool IsDdcciConnected { get; set; } = true;

        /// <summary>
        /// Holds the enum's zero value until the first Set.
        /// </summary>
        public ClientInfo.Types.ScreenRotation ScreenRotation { get; set; }

        public RemoteClient(string clientId, IPEndPoint ep, string systemClientId = null)
        {
            SystemClientId = systemClientId;
            ClientId = clientId;
            Ep = ep;
        }

        /// <summary>
        /// The port comes from the caller, not from the message. The endpoint is parsed once here
        /// for the constructor and again inside Set.
        /// </summary>
        public static RemoteClient From(ClientInfo info, int port)
        {
            // IPAddress.Parse throws if IpAddress is empty or not an address.
            var ep = new IPEndPoint(IPAddress.Parse(info.IpAddress), port);
            // Passing info.ClientId as the ClientId means the id check in Set always passes for
            // this new record.
            var client = new RemoteClient(info.ClientId, ep, info.SystemClientId);
            client.Set(info, port);
            return client;
        }

        /// <summary>
        /// A client matches either by its ClientId or by its SystemClientId.
        /// </summary>
        public bool isthisClient(string CliendtId)
        {
            return (CliendtId == ClientId || CliendtId == SystemClientId);
        }

        public void Set(ClientInfo state, int port)
        {
            // Refuses state that belongs to another client, so one record cannot be overwritten
            // with a peer's data.
            if (!isthisClient(state.ClientId))
                throw new ArgumentException("Client ID not same");
            // Changes the caller's message: an empty window list gets a -1 entry added.
            if (state.MonitorWindows.Count == 0)
                state.MonitorWindows.Add(-1);
            // A new endpoint is built from the reported address. This throws if the address cannot
            // be parsed.
            Ep = new IPEndPoint(IPAddress.Parse(state.IpAddress), port);
            ClientName = state.ClientName;
            Os = state.Os;
            ProtocolMajorVersion = state.ProtocolMajorVersion;
            ProtocolMinorVersion = state.ProtocolMinorVersion;
            IsDdcciConnected = state.IsDdcciConnected;
            MonitorSource = state.MonitorSource;
            // Only the first window is kept. Example: windows [3, 5] give MonitorWindow 3.
            MonitorWindow = state.MonitorWindows.Count > 0 ? state.MonitorWindows[0] : -1;
            MonitorAmount = state.MonitorAmount;
            autoConnectFeature = state.AutoConnectFeature;
            contentTransferFeature = state.ContentTransferFeature;
            monitor_id = state.MonitorId;
            supported_monitor_count = state.SupportedMonitorCount;
            ScreenRotation = state.ScreenRotation;
            // A missing flag resets system mode to false instead of keeping the old value.
            if (state.ClientFlag != null)
                isSystemMode = state.ClientFlag.IsSystemMode;
            else
            {
                isSystemMode = false;
            }
        }

        /// <summary>
        /// Only IsSystemMode is carried over, taken from the value that the last Set stored.
        /// </summary>
        public ClientFlag GetClientFlag()
        {
            var flag = new ClientFlag()
            {
                IsSystemMode = isSystemMode,
            };
            return flag;
        }
        public ClientInfo GetClientInfo()
        {
            var clientInfo = new ClientInfo()
            {
                ClientId = ClientId,
                ClientName = ClientName,
                SystemClientId = SystemClientId,
                IpAddress = Ep.Address.ToString(),
                Os = Os,
                ProtocolMajorVersion = ProtocolMajorVersion,
                ProtocolMinorVersion = ProtocolMinorVersion,
                IsDdcciConnected = IsDdcciConnected,
                MonitorSource = MonitorSource,
                MonitorAmount = MonitorAmount,
                AutoConnectFeature = autoConnectFeature,
                ContentTransferFeature = contentTransferFeature,
                ClientFlag = GetClientFlag(),
                MonitorId = monitor_id,
                SupportedMonitorCount = supported_monitor_count,
                ScreenRotation = ScreenRotation,
            };
            // Exactly one window entry is sent, the stored first window, so a message with several
            // windows comes back out with one.
            clientInfo.MonitorWindows.Add(MonitorWindow);
            return clientInfo;
        }

        public SKvmStatusForUi.Client GetUiClientStatus()
        {
            return new SKvmStatusForUi.Client()
            {
                Id = ClientId,
                Name = ClientName,
                Ip = Ep.ToString(),
                Os = Os,
                MonitorSource = MonitorSource,
                MonitorAmount = MonitorAmount,
                AutoConnectFeature = autoConnectFeature,
                ContentTransferFeature = contentTransferFeature,
                IsLocal = false,
            };
        }

        /// <summary>
        /// Position is not set and stays 0. MonitorAmount is cast from uint to int.
        /// </summary>
        public SkvmRecentClusterClient GetRecentClusterClient()
        {
            return new SkvmRecentClusterClient()
            {
                ClientId = ClientId,
                ClientName = ClientName,
                SystemClientId = SystemClientId,
                Ip = Ep.Address.ToString(),
                OS = Os,
                InputSource = MonitorSource,
                MonitorAmount = (int)MonitorAmount,
                AutoConnectFeature = autoConnectFeature,
                ContentTransferFeature = contentTransferFeature
            };
        }

        public override string ToString()
        {
            // MonitorSource is printed as two hex digits with an h suffix. Example: 17 is shown as
            // "11h".
            return $"Remote Client ID={SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.ClientID, ClientId))} ClientName={SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.HostName, ClientName))} SystemClientId = {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.ClientID, SystemClientId))} Address={SKvmLogger.BuildPrivacyText(new PrivacyValue(Ep))} \n" +
                $"Os={Os} ProtocolVer={ProtocolMajorVersion}.{ProtocolMinorVersion} IsDdcciConnected={IsDdcciConnected}\n" +
                $"MonitorSource={MonitorSource:X2}h MonitorWindow={MonitorWindow} MonitorAmount={MonitorAmount} ScreenRotation={ScreenRotation}";
        }
    }
}
