/*
 * Describes the machine this process runs on as a cluster client and turns that description into
 * the message, UI and saved-cluster forms. Most properties are computed on each read from the
 * system manager, the settings, the environment or PositionManager, with fallbacks when the
 * manager or settings are null. Because of that, each GetClientInfo, GetUiClientStatus or
 * GetRecentClusterClient call reflects current state. Only the client ID, the preferred endpoint
 * and the monitor window are stored, and each can be changed after construction.
 */
using SeamlessKVM.Monitor;
using System.Net;
using SeamlessKVM.Common.Proto;
using App.Kvm;
using ClusterHost;

namespace SeamlessKVM.Common
{
    public class LocalClient
    {
        private readonly ISKvmSettings _settings;
        private readonly ISKvmSystemManager _systemManager;
        public string ClientId { get; private set; }
        public string SystemClientId { get; }
        /// <summary>
        /// Read from the machine name on each access, not stored.
        /// </summary>
        public string ClientName { get => Environment.MachineName; }

        public IPEndPoint PreferredEp { get; set; }
        public string MonitorId { get => _systemManager?.MonitorId ?? string.Empty; }

        // Refactored Local client data
        public string Os { get => GetOS(); }
        public uint ProtocolMajorVersion { get => CommandFactory.PROTOCOL_MAJOR_VERSION; }
        public uint ProtocolMinorVersion { get => CommandFactory.PROTOCOL_MINOR_VERSION; }

        /// <summary>
        /// -1 stands for the input source when no system manager is present.
        /// </summary>
        public int MonitorSource { get => _systemManager?.PcInputSource ?? -1; }
        public int MonitorWindow { get; set; } = -1;

        public uint SupportMoniterCount { get => _systemManager?.SupportMoniterCount ?? 1; }
        public uint MonitorAmount { get => _systemManager?.MonitorCountAll ?? 1; } // use for monitor count info in cluster data.

        /// <summary>
        /// A feature counts as available unless the setting is exactly "disabled". A null settings
        /// object or null value also counts as available, since string.Equals(null, "disabled") is
        /// false.
        /// </summary>
        public bool autoConnectFeature { get => !string.Equals(_settings?.AutoConnectFunctionEnable, "disabled"); }
        public bool contentTransferFeature { get => !string.Equals(_settings?.ContentTransferFunctionEnable, "disabled"); }

        // autoConnect and contentTransfer telss current status when enter second cluster.
        public bool autoConnect { get => string.Equals(_settings?.AutoConnectFunctionEnable, "on"); }
        /// <summary>
        /// The current state, by contrast, is on only for the exact value "on". For example, "off"
        /// gives feature true but state false.
        /// </summary>
        public bool contentTransfer { get => string.Equals(_settings?.ContentTransferFunctionEnable, "on"); }

        /// <summary>
        /// True only with a system manager whose LimitedSW is false.
        /// </summary>
        public bool IsDdcciConnected { get => _systemManager != null && !_systemManager.LimitedSW; }
        public ClientInfo.Types.ScreenRotation ScreenRotation
        {
            get
            {
                // With no PositionManager instance or no DPI info for the selected monitor,
                // rotation defaults to Landscape.
                var dpiInfo = PositionManager.GetInstance()?.GetSelectedMonitorDpiInfos();
                if (dpiInfo == null)
                    return ClientInfo.Types.ScreenRotation.Landscape;
                else
                    return dpiInfo.rotation;
            }
        }

        private bool IsSystem = false;
        public LocalClient(string clientId, ISKvmSystemManager systemManager, ISKvmSettings settings, string systemClientId, bool issystem = false)
        {
            SystemClientId = systemClientId;
            ClientId = clientId;
            _systemManager = systemManager;
            _settings = settings;
            IsSystem = issystem;
        }

        public void setClientId(string ClientId)
        {
            this.ClientId = ClientId;
        }

        private static string GetOS()
        {
            // Windows 11 識別問題対策010で バージョンとビルド番号で判断
            // NETバージョンで、4,0.0.Xが返る様になったので、、、
            var version = System.Environment.OSVersion.Version.Major;
            // For example, major 10 with build 22631 on a 64-bit OS returns WIN11_64, while build
            // 19045 returns WIN10_64.
            var build = System.Environment.OSVersion.Version.Build;
            if (version == 10 && build >= 22000)
            {
                version = 11;
            }
 
            // This reflects the operating system's bitness, not the process's.
            var arch = System.Environment.Is64BitOperatingSystem ? "64" : "32";
            return $"WIN{version}_{arch}";
        }

        public ClientFlag GetClientFlag()
        {
            // System mode is set when the client was built with issystem, when the manager's
            // monitor-info flag is false, or when there is no manager.
            var flag = new ClientFlag()
            {
                IsSystemMode = IsSystem || !(_systemManager?.IsSOLTARIXMonitorInfoGot ?? false),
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
                ClientFlag = GetClientFlag(),
                IpAddress = PreferredEp != null ? PreferredEp.Address.ToString() : string.Empty,
                Os = Os,
                ProtocolMajorVersion = ProtocolMajorVersion,
                ProtocolMinorVersion = ProtocolMinorVersion,
                IsDdcciConnected = IsDdcciConnected,
                MonitorSource = MonitorSource,
                MonitorAmount = MonitorAmount,
                AutoConnectFeature = autoConnectFeature,
                ContentTransferFeature = contentTransferFeature,
                MonitorId = MonitorId,
                SupportedMonitorCount = SupportMoniterCount,
                ScreenRotation = ScreenRotation,
            };
            // MonitorWindows is filled with Add and gets one entry, the current MonitorWindow,
            // which stays -1 until set; ClusterDataForBoundary reads this entry as PbpPosition.
            clientInfo.MonitorWindows.Add(MonitorWindow);
            return clientInfo;
        }

        /// <summary>
        /// The UI form always marks this client as local and online.
        /// </summary>
        public SKvmStatusForUi.Client GetUiClientStatus()
        {
            return new SKvmStatusForUi.Client()
            {
                Id = ClientId,
                Name = ClientName,
                Ip = PreferredEp != null ? PreferredEp.Address.ToString() : string.Empty,
                Os = Os,
                MonitorSource = MonitorSource,
                MonitorAmount = MonitorAmount,
                AutoConnectFeature = autoConnectFeature,
                ContentTransferFeature = contentTransferFeature,
                IsLocal = true,
                IsOnline = true,
            };
        }

        /// <summary>
        /// MonitorAmount is cast from uint to int, and Position keeps its default of 0.
        /// </summary>
        public SkvmRecentClusterClient GetRecentClusterClient()
        {
            return new SkvmRecentClusterClient()
            {
                ClientId = ClientId,
                SystemClientId = SystemClientId,
                ClientName = ClientName,
                Ip = PreferredEp != null ? PreferredEp.Address.ToString() : string.Empty,
                OS = Os,
                InputSource = MonitorSource,
                MonitorAmount = (int)MonitorAmount,
                AutoConnectFeature = autoConnectFeature,
                ContentTransferFeature = contentTransferFeature
            };
        }

        /// <summary>
        /// MonitorSource prints as two hex digits, e.g. 15 as 0Fh, while the -1 fallback prints as
        /// FFFFFFFFh.
        /// </summary>
        public override string ToString()
        {
            return $"Local Client ID={SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.ClientID, ClientId))} ClientName={SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.HostName, ClientName))} Address={SKvmLogger.BuildPrivacyText(new PrivacyValue(PreferredEp))} \n" +
                $"MonitorId={MonitorId} ScreenRotation={ScreenRotation} Os={Os} ProtocolVer={ProtocolMajorVersion}.{ProtocolMinorVersion} \n" +
                $"MonitorSource={MonitorSource:X2}h MonitorWindow={MonitorWindow} MonitorAmount={MonitorAmount}";
        }
    }
}
