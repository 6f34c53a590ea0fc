// Stand-in for the host display application (its pipe end of the protocol); the real host and its
// monitor SDK cannot be had here. It keeps a monitor model in memory and answers the display
// manager's commands from it.
using DdmCommon.CommunicationStream;
using DdmCommon.JsonCommunicationStream;
using DdmCommon.VCP;
using SoltarixJsonCommon;

namespace HostDisplayApp
{
    /// <summary>
    /// One monitor as the stand-in host keeps it: identity, capability string and VCP values.
    /// </summary>
    public class HostMonitor
    {
        public SoltarixJsonCommon.Monitor Info { get; set; } = new SoltarixJsonCommon.Monitor();
        public Dictionary<int, int> Values { get; set; } = new Dictionary<int, int>();
    }

    /// <summary>
    /// Serves one client on the named pipe: network KVM announced, monitor list, current monitor,
    /// VCP get and set, and the display-feature reports.
    /// </summary>
    public class HostDisplayServer : IDisposable
    {
        private readonly DdmAccess _access;
        private readonly List<HostMonitor> _monitors;
        private readonly object _lock = new object();

        public int CurrentMonitorIndex { get; set; }

        /// <summary>
        /// The display-feature values that clients reported.
        /// </summary>
        public Dictionary<string, string> Telemetry { get; } = new Dictionary<string, string>();

        public HostDisplayServer(string pipeName, List<HostMonitor> monitors)
        {
            _monitors = monitors;
            CurrentMonitorIndex = monitors.Count > 0 ? monitors[0].Info.Index : -1;
            _access = new DdmAccess(new NamedPipeServerCommunicationStream(pipeName)) { };
            _access.CommandReceived += (s, command) =>
            {
                var response = Answer(command);
                if (response != null)
                    _access.SendResponse(response);
            };
        }

        /// <summary>
        /// Waits for a client; false when none came within the connect timeout. As the host does,
        /// it then announces network KVM (ON_NKVM, which the client does not answer): only after
        /// that does the client read the monitor list.
        /// </summary>
        public bool WaitForClient() => _access.Start() && _access.SendCommand(new ON_NKVM());

        public bool IsConnected => _access.IsConnected;

        public IDDM_RESPONSE Answer(IDDM_COMMAND command)
        {
            lock (_lock)
            {
                IDDM_RESPONSE response = command switch
                {
                    GET_CURRENT_MONITOR_INDEX => new GET_CURRENT_MONITOR_INDEX_RESPONSE { MonitorIndex = CurrentMonitorIndex, Success = CurrentMonitorIndex >= 0 },
                    GET_MONITOR_INFO => new GET_MONITOR_INFO_RESPONSE { Monitors = _monitors.Select(m => m.Info).ToList(), Success = true },
                    GET_VCP get => GetVcp(get),
                    SET_VCP set => SetVcp(set),
                    DISPLAY_FEATURES_NETWORKKVMMODE f => Record("NetworkKVMMode", f.NetworkKVMMode),
                    DISPLAY_FEATURES_KVMPCS f => Record("KVMPCs", f.KVMPCs),
                    DISPLAY_FEATURES_KVMMAXMONITORPERPCS f => Record("KVMMaxMonitorPerPCs", f.KVMMaxMonitorPerPCs),
                    DISPLAY_FEATURES_NKVMCONNECTED f => Record("NKVMConnected", f.NKVMConnected),
                    _ => null,
                };
                // A command the host does not know gets no answer; the client times out.
                if (response == null)
                    return null;
                response.cid = command.cid;
                return response;
            }
        }

        private DISPLAY_FEATURES_RESPONSE Record(string key, string value)
        {
            Telemetry[key] = value;
            return new DISPLAY_FEATURES_RESPONSE { Success = true };
        }

        private HostMonitor Find(int index) => _monitors.FirstOrDefault(m => m.Info.Index == index);

        private GET_VCP_RESPONSE GetVcp(GET_VCP command)
        {
            var monitor = Find(command.MonitorIndex);
            if (monitor == null || !new Capability(monitor.Info.CapabilityString).IsSupportedCode(command.VcpCode))
                return new GET_VCP_RESPONSE { Success = false };
            monitor.Values.TryGetValue(command.VcpCode, out var value);
            return new GET_VCP_RESPONSE { Value = value, Success = true };
        }

        private SET_VCP_RESPONSE SetVcp(SET_VCP command)
        {
            var monitor = Find(command.MonitorIndex);
            if (monitor == null || !new Capability(monitor.Info.CapabilityString).IsSupportedCode(command.VcpCode))
                return new SET_VCP_RESPONSE { Success = false };
            monitor.Values[command.VcpCode] = command.Value;
            return new SET_VCP_RESPONSE { Success = true };
        }

        public void Dispose() => _access.Stop();
    }
}
