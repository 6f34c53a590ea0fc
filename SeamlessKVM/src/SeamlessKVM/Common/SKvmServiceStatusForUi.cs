namespace SeamlessKVM.Common
{
    /// <summary>
    /// State of the network KVM service as shown to the UI.
    /// </summary>
    public class SKvmServiceStatusForUi
    {
        public enum ServiceStatus
        {
            Unknown,
            UNKNOWN = Unknown,
            Running,
            RUNNING = Running,
            Stopped,
            STOPPED = Stopped,
            Valid,
            Connected,
            Locked,
        }

        public ServiceStatus Status { get; set; }

        public SKvmServiceStatusForUi(ServiceStatus status)
        {
            Status = status;
        }
    }
}
