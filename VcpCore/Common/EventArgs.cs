using System;
using System.Collections.Generic;

namespace VcpCore.Common
{
    public class VCPchangedEventArgs : EventArgs
    {
        public MonitorInfo monitor { get; set; }
        /// <summary>
        /// The code as two hex digits, e.g. "10".
        /// </summary>
        public string vcpcode { get; set; }
        public string value { get; set; }
    }

    public class DDCCIchangedEventArgs : EventArgs
    {
        public MonitorInfo monitors { get; set; }
        public bool DDCisON { get; set; }
    }

    public class DisplaychangedEventArgs : EventArgs
    {
        public int count { get; set; }
        public List<MonitorInfo> monitors { get; set; } = new List<MonitorInfo>();
    }

    public class MonitorinfoUpdateEventArgs : EventArgs
    {
        public EDID edid { get; set; }
        public MonitorInfo monitor { get; set; }
    }
}
