namespace DorreTia.Utility
{
}
namespace DorreTia.Monitor
{
}
namespace DorreTia.Utility
{
    public partial interface IWindowWrapper { }
    public partial class VCPCacheHandler { }
    public partial class KeyboardHook { }
    public partial class DDMAppSettings { }
    public partial class DDMCameraSettings { }
    public class DDMSettingParams { public string model { get; set; } public string serviceTag { get; set; } }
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
}
