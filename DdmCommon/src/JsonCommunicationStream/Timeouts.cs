namespace DdmCommon.JsonCommunicationStream
{
    /// <summary>
    /// Timeout settings in milliseconds; each command's total budget is its send time plus its
    /// response time.
    /// </summary>
    public class Timeouts
    {
        /// ms
        public int Connect { get; set; } = 3000;
        public int Disconnect { get; set; } = 3000;
        public int SEND_COMMAND { get; set; } = 1000;
        /// <summary>
        /// really SEND_RESPONSE, but this is OS to KVM, No timeout.
        /// </summary>
        public int SEND_RESPONSE { get; set; } = 1000;
        /// <summary>
        /// KVM to OS
        /// </summary>
        public int GET_CURRENT_MONITOR_INDEX_RESPONSE { get; set; } = 1000;
        /// <summary>
        /// Total wait for this request, e.g. 1000 + 1000 = 2000 ms with the defaults.
        /// </summary>
        public int GET_CURRENT_MONITOR_INDEX { get => SEND_COMMAND + GET_CURRENT_MONITOR_INDEX_RESPONSE; }
        /// <summary>
        /// KVM to OS
        /// </summary>
        public int GET_MONITOR_INFO_RESPONSE { get; set; } = 1000;
        public int GET_MONITOR_INFO { get => SEND_COMMAND + GET_MONITOR_INFO_RESPONSE; }
        /// <summary>
        /// KVM to OS
        /// </summary>
        public int SET_VCP_RESPONSE { get; set; } = 3000;
        /// <summary>
        /// Defaults give 1000 + 3000 = 4000 ms, the longest of the command budgets.
        /// </summary>
        public int SET_VCP {
            get => SEND_COMMAND + SET_VCP_RESPONSE;
        }
        /// <summary>
        /// KVM to OS
        /// </summary>
        public int GET_VCP_RESPONSE { get; set; } = 1000;
        public int GET_VCP { get => SEND_COMMAND + GET_VCP_RESPONSE; }
    }
}
