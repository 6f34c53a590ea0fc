/*
 * Finds and prepares the folders the program stores data in, and keeps them in public static path
 * fields that other code reads. CheckPth chooses the per-user profile folder and reads the install
 * path from HKLM. By default that folder is under LOCALAPPDATA; when the process runs as SYSTEM it
 * is a GUID-named folder under CommonApplicationData; if creation fails it is the temp folder.
 * CheckProgramPth moves the shared root under a GUID taken from the uninstall key and removes an
 * older profile folder. Until those two run, the fields hold their initializer values. Copy,
 * CopyAll and DeleteFolder are directory helpers, and the service flag is only stored here for
 * callers.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Security.AccessControl;
using System.Security.Principal;
using DorreTia;
using DorreTia.UISetting;
using System.Data;
using FortifyUtils.BrokenAccess;

namespace DorreTia.Utility
{
    public class ProgramDataHandler
    {
        /// <summary>
        /// Shared root under CommonApplicationData; CheckProgramPth replaces it with a
        /// GUID-qualified path when the uninstall key holds a GUID.
        /// </summary>
        public static string ProgramDataRootPth =Validator.SecurityPathFilter(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "DDPMW-NKVM"));
        /// <summary>
        /// Per-user subfolder of the shared root; CheckProgramPth recomputes it together with the
        /// root so the two stay consistent.
        /// </summary>
        public static string UserprofilePth_Old = Validator.SecurityPathFilter(Path.Combine(ProgramDataRootPth, Environment.UserName));
        /// <summary>
        /// Folder under the user profile; CheckProgramPth deletes it whenever it exists.
        /// </summary>
        public static string UserprofilePth_Old2 = Validator.SecurityPathFilter(Path.Combine(Environment.GetEnvironmentVariable("USERPROFILE"), "DDPMW-NKVM"));
        /// <summary>
        /// Default profile folder; CheckPth may redirect it to a SYSTEM-specific folder or to the
        /// temp folder.
        /// </summary>
        public static string UserProfilePth = Path.Combine(Validator.SecurityPathFilter(Environment.GetEnvironmentVariable("LOCALAPPDATA")), "DDPMW-NKVM");
        /// <summary>
        /// Empty until CheckPth fills it from the registry or the built-in default.
        /// </summary>
        public static string InstallPath = "";
        private static bool SystmService = false;


        public static void CheckPth()
        {
            try
            {
                bool runningAsSystem = false;
                string profileRoot = "";
                try
                {
                    System.Security.Principal.WindowsIdentity identity = System.Security.Principal.WindowsIdentity.GetCurrent();

                    runningAsSystem = string.Equals(identity.Name, @"NT AUTHORITY\SYSTEM", StringComparison.OrdinalIgnoreCase);
                    // 如果當前用戶是 SYSTEM帳戶，則設置特定的Profile聲明
                    if (runningAsSystem)
                    {
                        string registryKeyPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\DDPMW-NKVM";
                        // Registry.GetValue gives null when the key or value is absent, which is
                        // treated here as no GUID stored yet.
                        string systemGUID = (string)Registry.GetValue(registryKeyPath, "SystemGUID", null);

                        if (systemGUID == null)
                        {
                            // The new GUID is written back so every later SYSTEM run reuses the
                            // same folder instead of creating another.
                            Guid guid = Guid.NewGuid();
                            systemGUID = "{" + guid.ToString() + "}";
                            Registry.SetValue(registryKeyPath, "SystemGUID", systemGUID, RegistryValueKind.String);
                        }
                        systemGUID = Validator.SecurityPathFilter(systemGUID);
                        // profileRoot is the GUID folder directly under CommonApplicationData, and
                        // the profile folder sits inside it.
                        profileRoot = Validator.SecurityPathFilter(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), systemGUID));
                        UserProfilePth = Validator.SecurityPathFilter(Path.Combine(profileRoot, "DDPMW-NKVM"));
                    }
                }
                catch (Exception ex)
                {
                    // Rewrapped with a prefix; the outer catch turns it into a message box, so
                    // CheckPth never throws to its caller.
                    throw new Exception(string.Format("System context run error. " + ex.Message));
                }

                string UserProfilePth_Filter = Validator.SecurityPathFilter(UserProfilePth);
                string UserregistryKeyPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\Torritix\DDPMW-NKVM";
                // The registry reset and folder creation below run only when the profile folder is
                // missing; an existing folder is used as is.
                if (!Directory.Exists(UserProfilePth_Filter))
                {
                    RegistryHandler.DeleteDDMRootRegistry();
                    try
                    {

                        // If the preferred location cannot be created, the system temp folder is
                        // tried, and only when both fail is an exception raised.
                        if (!CreateFolder(UserProfilePth))
                        {
                            string tempPath = Path.GetTempPath(); // 獲取系統臨時目錄路徑
                            UserProfilePth = Path.Combine(Validator.SecurityPathFilter(tempPath), "DDPMW-NKVM");
                            if (!CreateFolder(UserProfilePth))
                            {
                                throw new Exception(string.Format("UserProfilePth directory create fail."));
                            }
                        }

                        // profileRoot stays empty for normal users, so the permission change
                        // applies only to the GUID folder made in the SYSTEM branch.
                        if (runningAsSystem && profileRoot.Length > 0 && Directory.Exists(profileRoot))
                        { // 執行 Grant FullControl Permission
                            MISCLibrary.GrantADSystemAccessOnly(profileRoot);
                        }

                        // The result of creating the color subfolder is not checked.
                        if (Directory.Exists(UserProfilePth))
                            CreateFolder(UserProfilePth + "\\color");
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(string.Format("UserProfilePth directory create fail. {0}", ex.Message));
                    }
                }

                UserProfilePth = Validator.SecurityPathFilter(UserProfilePth);

                string InstallPath_Filter = Validator.SecurityPathFilter(@"C:\Program Files\Torritix\Torritix Display and Peripheral Manager\Plugins\NKVM");
                // Falls back to the fixed Program Files path when the registry value is missing.
                InstallPath = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Torritix\DDPMW-NKVM", "InstallPath", null);
                if (InstallPath == null) InstallPath = InstallPath_Filter;

            }
            catch (Exception ex)
            {
                MessageBox.Show("exception:" + ex.ToString());
            }

        }
        static bool CreateFolder(string path)
        {
            // Returns true only when the directory exists afterwards; CreateDirectory does nothing
            // for an existing folder, so that case also returns true, and any exception gives
            // false.
            try
            {
                Directory.CreateDirectory(path);
                if (Directory.Exists(path))
                {
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }


        public static void CheckProgramPth()
        {
            try
            {
                string registryPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\DDPMW-NKVM";

                // Three outcomes: a missing key leaves the paths untouched, a key with a GUID
                // rebuilds the root under C:\ProgramData\<GUID>, and a key without a GUID ends the
                // process.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(registryPath))
                {
                    if (key != null)
                    {
                        // 讀取GUID的值
                        object value = key.GetValue("GUID");
                        // 檢查是否獲得了值
                        if (value != null)
                        {
                            // 構建ProgramDataRootPth
                            ProgramDataRootPth = string.Format(@"C:\ProgramData\{0}\{1}", value, "DDPMW-NKVM");
                            ProgramDataRootPth = Validator.SecurityPathFilter(ProgramDataRootPth);
                            UserprofilePth_Old = Validator.SecurityPathFilter(Path.Combine(ProgramDataRootPth, Environment.UserName));
                            Logger.LogLine(LogLevel.Official, "Set ProgramDataRootPth.");
                            Logger.LogLine(LogLevel.Debug, "Set ProgramDataRootPth." + ProgramDataRootPth);
                        }
                        else
                        {
                            Logger.LogLine(LogLevel.Official, "ProgramData GUID not found. exist DDM");
                            // Exit code 0 ends the whole process here, not only this method.
                            Environment.Exit(0);
                        }
                    }
                }


                // Runs whatever the registry outcome was, as long as the process did not exit
                // above.
                if (Directory.Exists(UserprofilePth_Old2))
                {
                    DeleteFolder(UserprofilePth_Old2);
                }
            }
            catch (Exception e)
            {
                // Failures are only logged at Debug level, so callers continue with whatever paths
                // were already set.
                Logger.LogLine("CheckProgramPth: " + e.ToString(), LogLevel.Debug);
            }
        }

        public static void Copy(string sourceDirectory, string targetDirectory)
        {
            string sourceDirectory_Filter = Validator.SecurityPathFilter(sourceDirectory);
            string targetDirectory_Filter = Validator.SecurityPathFilter(targetDirectory);
            DirectoryInfo diSource = new DirectoryInfo(sourceDirectory_Filter);
            DirectoryInfo diTarget = new DirectoryInfo(targetDirectory_Filter);
            // Both paths are filtered before the recursive copy starts.
            CopyAll(diSource, diTarget);
        }

        public static void CopyAll(DirectoryInfo source, DirectoryInfo target)
        {
            // Any exception stops the copy where it happened and is swallowed, so a caller cannot
            // tell a complete copy from a partial one.
            try
            {
                // The target is created first, which does nothing if it exists, and copied files
                // overwrite existing ones.
                Directory.CreateDirectory(target.FullName);

                foreach (FileInfo fi in source.GetFiles())
                {
                    fi.CopyTo(Path.Combine(target.FullName, fi.Name), true);
                }

                foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
                {
                    // Reparse-point subdirectories are not followed; they are removed from the
                    // source through DeleteFolder instead, so a copy can change its source tree.
                    if (!IsSymbolic(diSourceSubDir.FullName))
                    {
                        DirectoryInfo nextTargetSubDir = target.CreateSubdirectory(diSourceSubDir.Name);
                        CopyAll(diSourceSubDir, nextTargetSubDir);
                    }
                    else
                    {
                        DeleteFolder(diSourceSubDir.FullName);
                    }
                }
            }
            catch (Exception e)
            {
            }
        }

        public static void DeleteFolder(string path)
        {
            string path_Filter = Validator.SecurityPathFilter(path);
            // Missing folders are ignored and delete errors are swallowed, so the folder may still
            // exist afterwards.
            if (Directory.Exists(path_Filter))
            {
                try
                {
                    Directory.Delete(path_Filter, true);
                }
                catch
                {
                }
            }
        }

        private static bool IsSymbolic(string path)
        {
            // FileInfo also reads the attributes of a directory path, and the ReparsePoint flag
            // covers symbolic links and junctions.
            FileInfo pathInfo = new FileInfo(path);
            return pathInfo.Attributes.HasFlag(FileAttributes.ReparsePoint);
        }

        public static void SetSystmService(bool bSystmService)
        {
            // Only stores the flag; within this class it is read back only by GetSystmService.
            SystmService = bSystmService;
        }

        public static bool GetSystmService()
        {
            return SystmService;
        }
    }
}
