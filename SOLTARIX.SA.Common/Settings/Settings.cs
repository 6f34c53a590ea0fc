using System;
using System.Collections.Generic;
using System.IO;
using Torritix.Client.Framework.Common;

namespace SOLTARIX.SA.Common.Settings
{
    public static class GlobalDefinitions
    {
        /// <summary>
        /// Folder of the SA plugins' resource files.
        /// </summary>
        public static string ResourcePath { get; set; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "Torritix", "Torritix Display and Peripheral Manager", "Resources");
    }

    /// <summary>
    /// Settings of one monitor, kept per model by the settings manager.
    /// </summary>
    public class SOLTARIXMonitorSettings
    {
        public string Model { get; set; } = string.Empty;
        public string ServiceTag { get; set; } = string.Empty;
        public bool IsEnableAutoRotation { get; set; }
    }

    /// <summary>
    /// Which settings IT has locked for the user.
    /// </summary>
    public class LockSettings
    {
        public bool Lock_Audio_ancMode { get; set; }
        public bool Lock_Audio_micNoiseCancellation { get; set; }
        public bool Lock_Audio_wearDetection { get; set; }
    }

    /// <summary>
    /// The application's configuration file.
    /// </summary>
    public class SOLTARIXSettings
    {
        public LockSettings LockSettings { get; set; } = new LockSettings();
    }

    public static class WTSFunction
    {
        /// <summary>
        /// The local application data folder of the given user, or of the current one when user is null.
        /// </summary>
        public static string CheckUserLocalAppDataPath(string user, ILog log)
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            if (!string.IsNullOrEmpty(user))
            {
                path = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(path)) ?? string.Empty) ?? string.Empty, user, "AppData", "Local");
            }
            log?.Debug("[WTSFunction] local app data folder resolved");
            return path;
        }
    }

    /// <summary>
    /// The hashes of display metadata that this build trusts without the settings manager's list.
    /// </summary>
    public static class InfoHash
    {
        public static readonly string[] Info_Hash = Array.Empty<string>();
    }

    public static class Download
    {
        /// <summary>
        /// The download server; the SOLTARIX_DOWNLOAD_SERVER setting points it elsewhere.
        /// </summary>
        public static string GetTestServerURL()
        {
            return Environment.GetEnvironmentVariable("SOLTARIX_DOWNLOAD_SERVER") ?? "https://downloads.torritix.example";
        }
    }

    public static class SettingsAccess
    {
        /// <summary>
        /// The application's version and name.
        /// </summary>
        public static (string, string) QueryAppAccessInfo()
        {
            var name = System.Reflection.Assembly.GetEntryAssembly()?.GetName();
            return (name?.Version?.ToString() ?? "1.0.0", name?.Name ?? string.Empty);
        }
    }
}
