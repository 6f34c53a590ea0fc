namespace ShareMouseUtility
{
    /// <summary>
    /// Names shared by the service, its helper processes and the pipes between them.
    /// </summary>
    public static class Constant
    {
        /// <summary>Folder under C:\ that holds the helper binaries the service starts.</summary>
        public const string BinaryPackageFolder = "ShareMouseService";

        /// <summary>Uninstall key of the display manager, read for its version and install folder.</summary>
        public const string InstallRegistryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\DDM";

        /// <summary>Folder under ProgramData where the helper processes write their logs.</summary>
        public const string LogFolderName = "DDM\\Logs";
    }
}
