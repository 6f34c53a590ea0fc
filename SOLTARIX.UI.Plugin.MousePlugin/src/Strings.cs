namespace SOLTARIX.UI.Plugin.MousePlugin;

/// <summary>
/// The mouse page's texts.
/// </summary>
internal static class Strings
{
    public static string MouseDPISwitch => "DPI switch";
}
