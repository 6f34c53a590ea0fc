namespace DorreTia
{
    public static partial class TryCacheLogger { }
    public static partial class MISCLibrary { }
    public static partial class LanguageLibrary { }
}
namespace DorreTia.Monitor
{
    public partial class MonitorInfo { }
    public enum VcpTypes { None }
    public partial class ClassMonitorInfo { }
    public partial class VCP { }
    public partial class VCPItem { }
    public partial class VCPValues { }
}
namespace DorreTia.Utility
{
    public partial class PIPPBPStructure { }
    public partial interface IWindowWrapper { }
    public partial class VCPCacheHandler { }
    public partial class KeyboardHook { }
    public partial class DDMUserSettings { }
    public partial class DDMMonitorSettings { }
    public partial class DDMAppSettings { }
    public partial class DDMCameraSettings { }
    public partial class DDMSettingParams { }
    public partial class EARect { }
}
namespace DorreTia.Utility.Hotkey
{
    public enum HotkeyFun { }
}
namespace DorreTia.Utility.KVM
{
    public enum KVMType { }
    public partial class KVMPCParam { }
}
namespace DorreTia.UISetting
{
    public static partial class DDMKVMMenu { }
}
namespace DorreTia.Profiles
{
    public partial class EVRANOAppSettings { }
    public partial class EVRANOMonitorSettings { }
}
namespace DorreTia.Data
{
    public partial class Resolution { }
}
