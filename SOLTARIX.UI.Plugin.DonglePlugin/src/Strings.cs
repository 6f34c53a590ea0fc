namespace SOLTARIX.UI.Plugin.DonglePlugin;

/// <summary>
/// The dongle page's texts.
/// </summary>
internal static class Strings
{
    public static string AudioDongle01 => "Paired devices";

    public static string AudioDongle02 => "Audio switch";

    public static string AudioDongle03 => "Audio switch is available when two paired devices are connected";
}
