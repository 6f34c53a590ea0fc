/*
 * Handles the schema version of DDMNetworkKVMSettings. IsNeedUpgrade is true only below
 * NewestVersion (1.0), and VersionControl just sets the object's Version to it;
 * DDMNetworkKVMSettings uses NewestVersion for new default objects.
 */
using DorreTia.Utility;

namespace DorreTia.Utility
{
    public class DDMNetworkKVMSettingsVersionControl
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

        public static void VersionControl(ref DDMNetworkKVMSettings networkkvmSettings)
        {
            networkkvmSettings.Version = NewestVersion;
            return;
        }
    }
}
