/*
 * Handles the schema version of DDMNetworkAppSettings. IsNeedUpgrade returns true for any version
 * below NewestVersion (1.0), and VersionControl only stamps the passed settings with that version.
 */
using DorreTia.Utility;

namespace DorreTia.Utility
{
    public class DDMNetworkAppSettingsVersionControl
    {
        public const double NewestVersion = 1.0;

        public static bool IsNeedUpgrade(double version)
        {
            if (version >= NewestVersion)
            {
                return false;
            }
            else
                return true;
        }

        public static void VersionControl(ref DDMNetworkAppSettings appSettings)
        {
            appSettings.Version = NewestVersion;
            return;
        }
    }
}
