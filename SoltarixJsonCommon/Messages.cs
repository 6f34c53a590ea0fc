namespace SoltarixJsonCommon
{
    // Commands, responses and events of the host protocol; each travels under its class name.

    [JsonTypeIdentifier] public partial class GET_CURRENT_MONITOR_INDEX : DDM_COMMAND { }
    [JsonTypeIdentifier] public partial class GET_MONITOR_INFO : DDM_COMMAND { }
    [JsonTypeIdentifier] public partial class GET_VCP : DDM_COMMAND 
    {
        public int MonitorIndex { get; set; }
        public int VcpCode { get; set; }
    }
    [JsonTypeIdentifier] public partial class SET_VCP : DDM_COMMAND 
    {
        public int MonitorIndex { get; set; }
        public int VcpCode { get; set; }
        public int Value { get; set; }
    }
    [JsonTypeIdentifier] public partial class ON_NKVM : DDM_COMMAND { }
    [JsonTypeIdentifier] public partial class OFF_NKVM : DDM_COMMAND { }
    [JsonTypeIdentifier] public partial class SHOW_NKVM : DDM_COMMAND 
    {
        public int MonitorNum { get; set; }
        public int MonitorX { get; set; }
        public int MonitorY { get; set; }
    }
    [JsonTypeIdentifier] public partial class SET_HOTKEY : DDM_COMMAND 
    {
        public HotkeyData Hotkey { get; set; }
    }
    [JsonTypeIdentifier] public partial class IS_HOTKEY_AVAILABLE : DDM_COMMAND 
    {
        public HotkeyData Hotkey { get; set; }
    }
    [JsonTypeIdentifier] public partial class GET_NKVM_STATUS : DDM_COMMAND { }
    [JsonTypeIdentifier] public partial class GET_NKVM_AUTO_CONNECT : DDM_COMMAND { }
    [JsonTypeIdentifier] public partial class GET_NKVM_CONTENT_TRANSFER : DDM_COMMAND { }
    [JsonTypeIdentifier] public partial class GET_NKVM_INCOMMING_PORT : DDM_COMMAND { }
    [JsonTypeIdentifier] public partial class GET_NKVM_OUTGOING_PORT : DDM_COMMAND { }
    [JsonTypeIdentifier] public partial class GET_NKVM_CONTENT_TRANSFER_PORT : DDM_COMMAND { }
    [JsonTypeIdentifier] public partial class UPDATE_SUPPORTED_MONITOR_LIST : DDM_COMMAND 
    {
        public List<string> Monitors { get; set; }
    }
    [JsonTypeIdentifier] public partial class DISPLAY_FEATURES_NETWORKKVMMODE : DDM_COMMAND 
    {
        public string NetworkKVMMode { get; set; }
    }
    [JsonTypeIdentifier] public partial class DISPLAY_FEATURES_KVMPCS : DDM_COMMAND 
    {
        public string KVMPCs { get; set; }
    }
    [JsonTypeIdentifier] public partial class DISPLAY_FEATURES_KVMMAXMONITORPERPCS : DDM_COMMAND 
    {
        public string KVMMaxMonitorPerPCs { get; set; }
    }
    [JsonTypeIdentifier] public partial class DISPLAY_FEATURES_NKVMCONNECTED : DDM_COMMAND 
    {
        public string NKVMConnected { get; set; }
    }
    [JsonTypeIdentifier] public partial class DISCONNECT : DDM_COMMAND { }

    [JsonTypeIdentifier] public partial class GET_CURRENT_MONITOR_INDEX_RESPONSE : DDM_RESPONSE 
    {
        public int MonitorIndex { get; set; } = -1;
    }
    [JsonTypeIdentifier] public partial class GET_MONITOR_INFO_RESPONSE : DDM_RESPONSE 
    {
        public List<Monitor> Monitors { get; set; }
    }
    [JsonTypeIdentifier] public partial class GET_VCP_RESPONSE : DDM_RESPONSE 
    {
        public int Value { get; set; }
        public int MaxValue { get; set; }
    }
    [JsonTypeIdentifier] public partial class SET_VCP_RESPONSE : DDM_RESPONSE { }
    [JsonTypeIdentifier] public partial class ON_NKVM_RESPONSE : DDM_RESPONSE { }
    [JsonTypeIdentifier] public partial class OFF_NKVM_RESPONSE : DDM_RESPONSE { }
    [JsonTypeIdentifier] public partial class SHOW_NKVM_RESPONSE : DDM_RESPONSE { }
    [JsonTypeIdentifier] public partial class SET_HOTKEY_RESPONSE : DDM_RESPONSE { }
    [JsonTypeIdentifier] public partial class IS_HOTKEY_AVAILABLE_RESPONSE : DDM_RESPONSE 
    {
        public bool Available { get; set; }
    }
    [JsonTypeIdentifier] public partial class GET_NKVM_STATUS_RESPONSE : DDM_RESPONSE 
    {
        public const string StatusOn = "On";
        public const string StatusOff = "Off";
        public string Status { get; set; }
    }
    [JsonTypeIdentifier] public partial class GET_NKVM_AUTO_CONNECT_RESPONSE : DDM_RESPONSE 
    {
        public bool Enable { get; set; }
    }
    [JsonTypeIdentifier] public partial class GET_NKVM_CONTENT_TRANSFER_RESPONSE : DDM_RESPONSE 
    {
        public bool Enable { get; set; }
    }
    [JsonTypeIdentifier] public partial class GET_NKVM_INCOMMING_PORT_RESPONSE : DDM_RESPONSE 
    {
        public int Port { get; set; }
    }
    [JsonTypeIdentifier] public partial class GET_NKVM_OUTGOING_PORT_RESPONSE : DDM_RESPONSE 
    {
        public int Port { get; set; }
    }
    [JsonTypeIdentifier] public partial class GET_NKVM_CONTENT_TRANSFER_PORT_RESPONSE : DDM_RESPONSE 
    {
        public int Port { get; set; }
    }
    [JsonTypeIdentifier] public partial class UPDATE_SUPPORTED_MONITOR_LIST_RESPONSE : DDM_RESPONSE { }
    [JsonTypeIdentifier] public partial class DISCONNECT_RESPONSE : DDM_RESPONSE { }
    [JsonTypeIdentifier] public partial class DISPLAY_FEATURES_RESPONSE : DDM_RESPONSE { }

    [JsonTypeIdentifier] public partial class SET_VCP_NOTIFY : DDM_EVENT 
    {
        public int MonitorIndex { get; set; }
        public int VcpCode { get; set; }
        public int Value { get; set; }
    }
    [JsonTypeIdentifier] public partial class MONITOR_PLUG_DETECTION : DDM_EVENT { }
    [JsonTypeIdentifier] public partial class CHANGE_MONITOR_ID : DDM_EVENT 
    {
        public int MonitorId { get; set; }
    }
    [JsonTypeIdentifier] public partial class CHANGE_LIMITED_SW : DDM_EVENT 
    {
        public int MonitorIndex { get; set; }
        public bool LimitedSW { get; set; }
    }

    /// <summary>
    /// A hotkey as the host application registers it.
    /// </summary>
    public class HotkeyData
    {
        public HotkeyWinform.HotkeyId Id { get; set; }
        public bool Control { get; set; }
        public bool Alt { get; set; }
        public bool Shift { get; set; }
        public int Key { get; set; }
    }
}

namespace SoltarixJsonCommon.HotkeyWinform
{
    public enum HotkeyId
    {
        HOTKEY_ID_UNKNOWN = 0,
        SWITCH_INPUT_SOURCE = 1,
        RESET_POINTER_POS = 2,
    }
}
