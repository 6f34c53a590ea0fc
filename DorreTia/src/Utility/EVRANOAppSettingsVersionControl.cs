/*
 * Versions below 1.0 count as outdated, and upgrading only stamps the newest version onto the
 * settings.
 */
using DorreTia.Profiles;
using System;

namespace DorreTia.Utility
{
    public class EVRANOAppSettingsVersionControl
    {
        public const double NewestVersion = 1.0;

        public static bool IsNeedUpgrade(double version) => version < NewestVersion;

        public static void VersionControl(ref EVRANOAppSettings appSettings) => appSettings.Version = NewestVersion;

    }
}
