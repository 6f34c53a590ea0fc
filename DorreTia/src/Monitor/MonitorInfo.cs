using DorreTia.Utility;

namespace DorreTia.Monitor
{
    /// <summary>
    /// One connected monitor as the display manager sees it: its names and ids, the handle of its
    /// physical monitor for DDC/CI, the capability string and its parsed map, the EDID and the
    /// cached VCP values.
    /// </summary>
    public class MonitorInfo
    {
        public string name { get; set; } = "";
        public IntPtr PhysicalMonitor { get; set; } = IntPtr.Zero;
        public string CapabilityString { get; set; } = "";
        public string edid { get; set; } = "";
        public Dictionary<string, List<string>> CapsDataMap { get; set; } = new Dictionary<string, List<string>>();
        /// <summary>
        /// Serial number and service tag joined by a dot.
        /// </summary>
        public string DeviceID { get; set; } = "";
        /// <summary>
        /// The vendor and product id from the display device id, such as DEL1234.
        /// </summary>
        public string MVID { get; set; } = "";
        public int Index { get; set; } = -1;
        public DEVMODE devmode { get; set; }
        public int sdk_Monitor_index { get; set; } = -1;
        public string deviceName { get; set; } = "";
        public string DeviceString { get; set; } = "";
        public VCPValues vcpValues { get; set; } = new VCPValues();
        public bool useSDK { get; set; }
        public bool iMST { get; set; }
        public LimitedSWType bLimitedSW { get; set; } = LimitedSWType.none;
        public int iLimitedSWRetryTimes { get; set; }
        public bool IsWindowsHDROn { get; set; }

        /// <summary>
        /// The VCP access of a monitor that the host display application reports (network KVM),
        /// which has no DDC/CI handle here; null for a monitor of this machine.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public DdmCommon.IVCP HostVCP { get; set; }

        /// <summary>
        /// HDR: the monitor lists its HDR control (VCP 0xF4) or reports smart HDR.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool IsMonitorSupportHDR => CapsDataMap.ContainsKey("F4") || ColorInfos.bSupportSHDR;

        /// <summary>
        /// USB-C prioritization: the same capability that the command line's read of it needs.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool IsMonitorSupportUsbCPrioritization => DorreTia.Utility.MISCLibrary.GetVCPEACapability(this) == VCPEACapability.NewVersion;
        public bool IsMonitorSupportAudioProfiles { get; set; }
        public List<int> MatrixControlID { get; set; }
        public object[] ColorArray { get; set; }
        public MonitorColorInfo ColorInfos { get; set; } = new MonitorColorInfo();
        public List<PIPPBPStructure> SupportPXPModes { get; set; }

        private string _serviceTag;

        /// <summary>
        /// Taken from the EDID unless it was set.
        /// </summary>
        public string ServiceTag
        {
            get => _serviceTag ?? (string.IsNullOrEmpty(edid) ? "" : new EDIDParser().GetServiceTag(edid));
            set => _serviceTag = value;
        }

        public MonitorInfo()
        {
        }

        public MonitorInfo(string name, IntPtr physicalMonitor, string capabilityString, string edid, Dictionary<string, List<string>> capsDataMap, string deviceID, string mvid, int index, DEVMODE devmode, int sdkMonitorIndex, string deviceName, VCPValues vcpValues, bool useSDK)
        {
            this.name = name;
            PhysicalMonitor = physicalMonitor;
            CapabilityString = capabilityString ?? "";
            this.edid = edid ?? "";
            CapsDataMap = capsDataMap ?? new Dictionary<string, List<string>>();
            DeviceID = deviceID;
            MVID = mvid;
            Index = index;
            this.devmode = devmode;
            sdk_Monitor_index = sdkMonitorIndex;
            this.deviceName = deviceName;
            this.vcpValues = vcpValues ?? new VCPValues();
            this.useSDK = useSDK;
        }

        public VCPValue GetVCPValue(VcpTypes type) => vcpValues.GetVCPValue(type);

        public int GetsdkIndex() => sdk_Monitor_index;

        public static DDMSettingParams GetDDMSettingParams(MonitorInfo info) => new DDMSettingParams { model = info?.name, serviceTag = info?.ServiceTag };
    }

    /// <summary>
    /// The model name and service tag under which a monitor's settings are kept.
    /// </summary>
    public class DDMSettingParams
    {
        public string model { get; set; }
        public string serviceTag { get; set; }
    }

    /// <summary>
    /// The colour state of a monitor that the pages show.
    /// </summary>
    public class MonitorColorInfo
    {
        public int PresetMode { get; set; } = -1;
        public bool bHDROn { get; set; }
        public bool bSupportSHDR { get; set; }
    }

    /// <summary>
    /// The last VCP values read from a monitor, by code.
    /// </summary>
    public class VCPValues
    {
        private readonly Dictionary<VcpTypes, VCPValue> _values = new Dictionary<VcpTypes, VCPValue>();
        private readonly object _lock = new object();

        public VCPValue GetVCPValue(byte code) => GetVCPValue((VcpTypes)code);

        public VCPValue GetVCPValue(VcpTypes type)
        {
            lock (_lock)
                return _values.TryGetValue(type, out var v) ? v : new VCPValue();
        }

        /// <summary>
        /// The gaming widgets value (0xEB); the sub-selector names the widget that was asked for
        /// when the value was read.
        /// </summary>
        public VCPValue GetGamingWidgetsControls(int subSelector) => GetVCPValue(VcpTypes.GamingWidgetsControls);

        public void SetVCPValue(VcpTypes type, int now, int max)
        {
            lock (_lock)
                _values[type] = new VCPValue(now, max);
        }
    }

    /// <summary>
    /// A VCP write waiting to be verified by reading it back.
    /// </summary>
    public class VCPItem
    {
        public MonitorInfo info;
        public VcpTypes vcp;
        public int newValue;
        public int expectedValue;
        public int bitmask;
        public int retryTried;

        public VCPItem(MonitorInfo info, VcpTypes vcp, int newValue, int expectedValue, int bitmask)
        {
            this.info = info;
            this.vcp = vcp;
            this.newValue = newValue;
            this.expectedValue = expectedValue;
            this.bitmask = bitmask;
        }
    }
}

namespace DorreTia.Monitor
{
    /// <summary>
    /// A VCP code with the value, or the values, read for the monitor-settings export.
    /// </summary>
    public class VCP
    {
        public int Code { get; set; }
        public List<int> Values { get; set; } = new List<int>();

        [Newtonsoft.Json.JsonIgnore]
        public List<int> Value => Values;

        public VCP()
        {
        }

        public VCP(int code, int value)
        {
            Code = code;
            Values.Add(value);
        }

        public VCP(int code, List<int> values)
        {
            Code = code;
            Values = values ?? new List<int>();
        }
    }
}
