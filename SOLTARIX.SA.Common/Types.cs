using System.Collections.Generic;
using VcpCore.Common;

namespace SOLTARIX.SA.Common
{
    /// <summary>
    /// One level of the ambient light sensor's auto-brightness range (bits 6-7 of VCP 0x66).
    /// </summary>
    public class AutoBrightnessRangeLevel
    {
        public uint level_value { get; set; }
        public string level_name { get; set; } = string.Empty;
    }

    /// <summary>
    /// Ambient light sensor state of one monitor, kept from its VCP 0x66 value.
    /// </summary>
    public class ALSConfig
    {
        public bool result { get; set; }
        /// <summary>
        /// 0: not supported; other values: the sensor's kind as the monitor reports it.
        /// </summary>
        public int isSupportALS { get; set; }
        public uint AllValue { get; set; }
        public bool isMMSEnable { get; set; }
        public bool isPrimaryMonitorSync { get; set; }
        public bool isAutoColorTemp { get; set; }
        public bool isAutoBrightness { get; set; }
        public bool isBusy { get; set; }
        public AutoBrightnessRangeLevel AutoBrightnessRangeLevel { get; set; }
        public long BrightnessValue { get; set; }
        public long ContrastValue { get; set; }
        public string DisplayName { get; set; } = string.Empty;
        public string ModelName { get; set; } = string.Empty;
        public string serialNumber { get; set; } = string.Empty;
        public EDID Edid { get; set; } = new EDID();
        public MonitorInfo MoInfo { get; set; }
        public Dictionary<string, List<string>> CapDict { get; set; } = new Dictionary<string, List<string>>();

        /// <summary>
        /// Copies the part of source that type names into a new config with this one's identity.
        /// </summary>
        public void copyByType(ALSFeatureQueryType type, ALSConfig source, out ALSConfig result)
        {
            result = (ALSConfig)MemberwiseClone();
            switch (type)
            {
                case ALSFeatureQueryType.QUERY_CP_SUPPORTSALS:
                    result.isSupportALS = source.isSupportALS;
                    result.result = source.result;
                    break;
                case ALSFeatureQueryType.MultiMonitorSync:
                    result.isMMSEnable = source.isMMSEnable;
                    break;
                case ALSFeatureQueryType.PrimaryMonitorSync:
                    result.isPrimaryMonitorSync = source.isPrimaryMonitorSync;
                    break;
                case ALSFeatureQueryType.AutoBrightnessColorTemp:
                    result.isAutoColorTemp = source.isAutoColorTemp;
                    break;
                case ALSFeatureQueryType.AutoBrightness:
                    result.isAutoBrightness = source.isAutoBrightness;
                    break;
                case ALSFeatureQueryType.AutoBrightnessRangeLevel:
                    result.AutoBrightnessRangeLevel = source.AutoBrightnessRangeLevel;
                    break;
                default:
                    result.AllValue = source.AllValue;
                    break;
            }
        }
    }

    /// <summary>
    /// One display mode of a monitor.
    /// </summary>
    public class Properties
    {
        public int Resolutions_Width { get; set; }
        public int Resolutions_High { get; set; }
        public int Frequency { get; set; }
        public bool isCurrent { get; set; }
        public bool isRecommended { get; set; }
    }

    public class DisplaySupportedProperties
    {
        public List<Properties> Properties { get; set; } = new List<Properties>();
        public DisplayOrientation[] OSD_Orientations { get; set; } = new DisplayOrientation[0];
    }

    public class DisplayPropertiesInfo
    {
        public DisplaySupportedProperties SupportedProperties { get; set; } = new DisplaySupportedProperties();
        public DisplayOrientation CurrentOrientation { get; set; }
        public DisplayOrientation Current_OSD_Orientation { get; set; }
        public bool? Supported_OSD_Orientation { get; set; }
        public bool IsSupportedAutoRotation { get; set; }
        public bool IsEnableAutoRotation { get; set; }
        public bool isHDREnable { get; set; }
        public bool isDolbyEnable { get; set; }
        public USBCPrioritizationType USBCPrioritizationType { get; set; }
    }

    public class DisplayCurrentPropertiesInfo
    {
        public Properties CurrentProperties { get; set; }
        public DisplayOrientation CurrentOrientation { get; set; }
        public bool isHDREnable { get; set; }
        public USBCPrioritizationType USBCPrioritizationType { get; set; }
    }

    public class GamingDisplayPropertiesInfo
    {
        public string DisplayName { get; set; } = string.Empty;
        public DisplaySupportedProperties SupportedProperties { get; set; }
        public bool IsSupported_GameEnhancementMode { get; set; }
        public List<Gaming_GameEnhancementMode> Supported_GameEnhancementMode { get; set; } = new List<Gaming_GameEnhancementMode>();
        public Gaming_GameEnhancementMode Current_GameEnhancementMode { get; set; } = Gaming_GameEnhancementMode.NOT_SUPPORTED;
        public bool IsSupported_ResponseTime { get; set; }
        public List<Gaming_ResponseTime> Supported_ResponseTime { get; set; } = new List<Gaming_ResponseTime>();
        public Gaming_ResponseTime Current_ResponseTime { get; set; } = Gaming_ResponseTime.NOT_SUPPORTED;
        public bool IsSupported_DarkStabilizer { get; set; }
        public List<Gaming_DarkStabilizer> Supported_DarkStabilizer { get; set; } = new List<Gaming_DarkStabilizer>();
        public Gaming_DarkStabilizer Current_DarkStabilizer { get; set; } = Gaming_DarkStabilizer.NOT_SUPPORTED;
        public bool IsSupported_HDRType { get; set; }
        public List<Gaming_HDRType> Supported_HDRType { get; set; } = new List<Gaming_HDRType>();
        public Gaming_HDRType Current_HDRType { get; set; } = Gaming_HDRType.NOT_SUPPPORTED;
        public bool IsSupported_DualResolutionType { get; set; }
        public List<Gaming_DualResolutionType> Supported_DualResolutionType { get; set; } = new List<Gaming_DualResolutionType>();
        public Gaming_DualResolutionType Current_DualResolutionType { get; set; }
        public bool IsSupported_VisionEngineType { get; set; }
        public List<Gaming_VisionEngineType> Supported_VisionEngineType { get; set; } = new List<Gaming_VisionEngineType>();
        public Gaming_VisionEngineType Current_VisionEngineType { get; set; }
        public bool[] IsEnable_VisionEngineType { get; set; } = new bool[0];
    }

    /// <summary>
    /// One input of a monitor as the KVM view lists it.
    /// </summary>
    public class PCsInfo
    {
        public string InputName { get; set; } = string.Empty;
        public string InputType { get; set; } = string.Empty;
        public uint Code { get; set; }
        public string USBUpstream { get; set; } = string.Empty;
    }

    public class InputSourceObj
    {
        public string Name { get; set; } = string.Empty;
        public ushort Code { get; set; }
    }

    public class MonitorAssetReport
    {
        public string ModelName { get; set; }
        public string Manufacturer { get; set; }
        public string PlugandPlayID { get; set; }
        public string SerialNumber { get; set; }
        public string DateOfManufacture { get; set; }
        public string Age { get; set; }
        public string ScreenSize { get; set; }
        public string InputFrequency { get; set; }
        public string PhysicalOrientation { get; set; }
        public string TechnologyType { get; set; }
        public string UsageTime { get; set; }
        public string ControllerID { get; set; }
        public string FirmwareVersion { get; set; }
        public string PowerState { get; set; }
        public string OptimalResolution { get; set; }
        public string OptimalAspectRatio { get; set; }
        public string Connection { get; set; }
    }

    /// <summary>
    /// One entry of the display firmware metadata, keyed by model name.
    /// </summary>
    public class Display_Firmwares_item
    {
        public string id { get; set; }
        public string url { get; set; }
        public string fileName { get; set; }
        public string TheLastVersion { get; set; }
        public string CurrentVersion { get; set; }
        public string SHA256 { get; set; }
        public string SHA512 { get; set; }
        public string Thumbprint { get; set; }
        public string SupportedPlatform { get; set; }
        public string UpdateTime { get; set; }
        public string ServiceTag { get; set; }
        public string SerialNumber { get; set; }
        public string SupplierID { get; set; }
        public string D_Ctrl { get; set; }
        public string Connectivity { get; set; }
    }

    /// <summary>
    /// The firmware updates found for the connected monitors.
    /// </summary>
    public class DisplayUpdateHelper
    {
        public List<Display_Firmwares_item> Firmwares { get; set; } = new List<Display_Firmwares_item>();
    }

    /// <summary>
    /// An application that Easy Arrange launches into a layout cell.
    /// </summary>
    public class Bind_AddFullPage_AppCollectionData
    {
        public string AppName { get; set; }
        public string AppPath { get; set; }
        public int CellIndex { get; set; }
    }

    /// <summary>
    /// An Easy Arrange command or notification.
    /// </summary>
    public class EAArgs : System.EventArgs
    {
        public string Command { get; set; }
        public string Message { get; set; }
        public int EAId { get; set; }
    }

    /// <summary>
    /// An Easy Arrange layout: cell count, split direction and the cell sizes.
    /// </summary>
    public class SplitJson
    {
        public int EAId { get; set; }
        public int CellCount { get; set; }
        public char SplitKey { get; set; }
        public List<double> Settings { get; set; } = new List<double>();
    }

    public interface IInputSource
    {
        System.Threading.Tasks.Task<Dictionary<string, Method.InputInfo>> GetInputSourcelist(MonitorInfo monitorInfo);
    }

    public static class StringExtensions
    {
        /// <summary>
        /// "00010010" to "12": four binary digits to one hex digit.
        /// </summary>
        public static string BinaryToHex(this string binary)
        {
            return System.Convert.ToUInt64(binary, 2).ToString("X");
        }

        public static string ReverseString(this string text)
        {
            char[] chars = text.ToCharArray();
            System.Array.Reverse(chars);
            return new string(chars);
        }
    }
}
