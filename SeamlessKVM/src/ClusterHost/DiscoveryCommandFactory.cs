using SeamlessKVM.Common.Proto;

namespace ClusterHost
{
    /// <summary>
    /// Builds the discovery messages: the ping a scan broadcasts and the pong a peer answers with.
    /// </summary>
    internal static class DiscoveryCommandFactory
    {
        public static BaseDiscoveryCommand GetBaseDiscoveryCommand(string tag, uint protocolMajorVersion, uint protocolMinorVersion,
            bool hasCriteria, string monitorId, IEnumerable<string> clientIds)
        {
            var ping = new CommandPing
            {
                ProtocolMajorVersion = protocolMajorVersion,
                ProtocolMinorVersion = protocolMinorVersion,
                HasCriteria = hasCriteria,
                MonitorId = monitorId ?? string.Empty,
            };
            ping.ClientIds.AddRange(clientIds ?? Enumerable.Empty<string>());
            return new BaseDiscoveryCommand { ReportTag = tag, Type = BaseDiscoveryCommand.Types.Type.Ping, Ping = ping };
        }

        /// <summary>The pong that answers the ping with the given tag.</summary>
        public static BaseDiscoveryCommand GetPongDiscoveryCommand(string tag, string clientId, string clientName, string clusterId, string clusterName,
            bool isOnline, bool isSameMonitor)
        {
            var pong = new CommandPong
            {
                ClientId = clientId ?? string.Empty,
                ClientName = clientName ?? string.Empty,
                ClusterId = clusterId ?? string.Empty,
                ClusterName = clusterName ?? string.Empty,
                IsOnline = isOnline,
                IsSameMonitor = isSameMonitor,
            };
            return new BaseDiscoveryCommand { ReportTag = tag, Type = BaseDiscoveryCommand.Types.Type.Pong, Pong = pong };
        }
    }
}
