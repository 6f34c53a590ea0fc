using System.Collections.Generic;
using System.Linq;

namespace VcpCore.Common
{
    /// <summary>
    /// Identity of one monitor, taken from its EDID block.
    /// </summary>
    public class EDID
    {
        /// <summary>
        /// The hex text of the EDID block's first 128 bytes.
        /// </summary>
        public string Edid { get; set; } = string.Empty;
        public string ManufacturerID { get; set; } = string.Empty;
        public string ModelName { get; set; } = string.Empty;
        public string SerialNumber { get; set; } = string.Empty;
        public string ServiceTag { get; set; } = string.Empty;
        public int Week { get; set; }
        public int Year { get; set; }

        public override bool Equals(object obj)
        {
            return obj is EDID other && other.Edid == Edid && other.ServiceTag == ServiceTag && other.SerialNumber == SerialNumber;
        }

        public override int GetHashCode()
        {
            return (Edid ?? string.Empty).GetHashCode();
        }
    }

    /// <summary>
    /// A monitor as the VCP core reports it: its names, EDID, firmware and parsed capabilities.
    /// </summary>
    public class MonitorInfo
    {
        public string DisplayName { get; set; } = string.Empty;
        public string AliasDeviceName { get; set; } = string.Empty;
        public string modelName { get; set; } = string.Empty;
        public string FwVersion { get; set; } = string.Empty;
        public string SupplierID { get; set; } = string.Empty;
        public string D_Ctrl { get; set; } = string.Empty;
        public string inputSource { get; set; } = string.Empty;
        public string inputCable { get; set; } = string.Empty;
        public EDID edid { get; set; } = new EDID();
        public string CapabilityString { get; set; } = string.Empty;

        /// <summary>
        /// The vcp(...) section of the capability string: code to its listed values.
        /// </summary>
        public Dictionary<string, List<string>> CapabilityDic { get; set; } = new Dictionary<string, List<string>>();

        public bool HasCapability_MonitorAudio()
        {
            return CapabilityDic.ContainsKey("62") || CapabilityDic.ContainsKey("69");
        }

        public bool IsMonitorAudioWhiteListed { get; set; }

        public bool MonitorAudio_WhiteListed()
        {
            return IsMonitorAudioWhiteListed;
        }

        public bool MonitorAudio_IsCY26()
        {
            return modelName != null && modelName.Contains("26");
        }

        /// <summary>
        /// The value list of one code in the capability string, e.g. "62" for "62(00 01)" gives "00 01".
        /// </summary>
        public string CapStringSplitBy(string code)
        {
            return CapabilityDic.TryGetValue(code, out var values) ? string.Join(" ", values) : string.Empty;
        }

        public MonitorInfo Clone()
        {
            var copy = (MonitorInfo)MemberwiseClone();
            copy.CapabilityDic = CapabilityDic.ToDictionary(p => p.Key, p => p.Value.ToList());
            return copy;
        }

        public override bool Equals(object obj)
        {
            return obj is MonitorInfo other && Equals(other.edid, edid) && other.DisplayName == DisplayName;
        }

        public override int GetHashCode()
        {
            return edid?.GetHashCode() ?? 0;
        }
    }

    /// <summary>
    /// Result of one VCP read: the value is a uint for a numeric code, a string or a list for a named function.
    /// </summary>
    public class ObjGetVCP
    {
        public bool result { get; set; }
        public object value { get; set; }
    }

    public enum Priority
    {
        DDC_CI_LOW_PRORITY,
        Low,
        Normal,
        MID_FIRST,
        High,
        required
    }

    public class InputSourceObject
    {
        public string Name { get; set; }
        public uint value { get; set; }
    }

    /// <summary>
    /// One command of a batch: set when IsSet, else read; Result and Value are filled by the run.
    /// </summary>
    public class MultiCommandArch
    {
        public MonitorInfo monitor { get; set; }
        public byte vcpcode { get; set; }
        public bool IsSet { get; set; }
        public uint SetValue { get; set; }
        public bool Result { get; set; }
        public object Value { get; set; }
    }
}
