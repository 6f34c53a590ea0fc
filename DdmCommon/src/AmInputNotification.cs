using SoltarixJsonCommon;

namespace DdmCommon
{
    // Basic notification
    public interface IDdmNotification
    {
    }


    /// <summary>
    /// State machine input
    /// </summary>
    public interface IStateMachInput
    {
    }

    /// <summary>
    /// The system waits until VCP is set to the monitor
    /// </summary>
    public class SetVcpNotify : IDdmNotification, IStateMachInput
    {
        // All monitors count is the index 
        public int MonitorIndex { get; set; }
        public int VcpCode { get; set; }
        public int Value { get; set; }

        public SetVcpNotify() { }

        public SetVcpNotify(SET_VCP_NOTIFY b)
        {
            MonitorIndex = b.MonitorIndex;
            VcpCode = b.VcpCode;
            Value = b.Value;
        }
    }

    /// <summary>
    /// System reconstruction is required due to monitor plug/unplug detection
    /// </summary>
    public class MonitorPlugDetection : IDdmNotification, IStateMachInput
    {
        public MonitorPlugDetection() { }

        /// <summary>
        /// The message carries no data; receiving it is the signal.
        /// </summary>
        public MonitorPlugDetection(MONITOR_PLUG_DETECTION b)
        {

        }
    }

    /// <summary>
    /// Change internal monitor ID request. This will result in disconnecting the currently connected monitor and connecting the monitor with the specified ID.
    /// </summary>
    public class ChangeMonitorId : IDdmNotification, IStateMachInput
    {
        public int MonitorId { get; set; }

        public ChangeMonitorId() { }

        public ChangeMonitorId(CHANGE_MONITOR_ID b)
        {
            MonitorId = b.MonitorId;
        }
    }

    /// <summary>
    /// Sets whether the monitor at MonitorIndex runs with limited software features.
    /// </summary>
    public class ChangeLimitedSw : IDdmNotification, IStateMachInput
    {
        public int MonitorIndex { get; set; }

        public bool LimitedSW { get; set; }

        public ChangeLimitedSw() { }

        public ChangeLimitedSw(CHANGE_LIMITED_SW b)
        {
            MonitorIndex = b.MonitorIndex;
            LimitedSW = b.LimitedSW;
        }
    }

    /// <summary>
    /// Subclass type encodes the transition: M to N, N to 0, or 0 to N.
    /// </summary>
    public abstract class ConnectedSupportedMonitorCountChanged : IDdmNotification, IStateMachInput
    {
        public int OldCount { get; set; }

        public int NewCount { get; set; }
    }

    public class ConnectedSupportedMonitorCount_MtoN: ConnectedSupportedMonitorCountChanged
    {
    }

    public class ConnectedSupportedMonitorCount_Nto0 : ConnectedSupportedMonitorCountChanged
    {
    }

    public class ConnectedSupportedMonitorCount_0toN : ConnectedSupportedMonitorCountChanged
    {
    }

    public class ScreenResolutionsChanged : IDdmNotification, IStateMachInput
    {
        public ScreenResolutionsChanged() { }
    }

    public class ScreenPositionsChanged : IDdmNotification, IStateMachInput
    {
        public ScreenPositionsChanged() { }
    }

    public class ScreenSettingsChanged : IDdmNotification, IStateMachInput
    {
        public ScreenSettingsChanged() { }
    }

    public class SendTelemetry : IDdmNotification, IStateMachInput
    {
        /// <summary>
        /// Fields stay null unless set, so receivers must accept null values.
        /// </summary>
        public string NetworkKVMMode { get; set; } = null;
        public string KVMPCs { get; set; } = null;
        public string KVMMaxMonitorPerPCs { get; set; } = null;
        /// <summary>
        /// Holds the connection state as text, such as Connected or Connecting.
        /// </summary>
        public string NKVMConnected { get; set; } = null;   // "Connected" "Connecting" 기타

        public SendTelemetry() {}
    }



    // Network KVM off notification
    public class NkvmOffNotify : IDdmNotification
    {
    }

    public class DDMLaunchReady : IDdmNotification, IStateMachInput
    {
        public DDMLaunchReady() { }
    }
}
