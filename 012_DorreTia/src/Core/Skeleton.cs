namespace DorreTia.Utility
{
}
namespace DorreTia.Monitor
{
}
namespace DorreTia.Utility
{
    public partial class DDMCameraSettings { }
    public class DDMSettingParams { public string model { get; set; } public string serviceTag { get; set; } }
}
namespace DorreTia.UISetting
{
    public static partial class DDMKVMMenu { }
}
namespace DorreTia.Data
{
}
