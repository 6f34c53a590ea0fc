using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using Torritix.Client.Framework.Common;

namespace SOLTARIX.SA.Common.Settings
{
    /// <summary>
    /// Path checks and JSON file access of the SA plugins: only full paths without links or
    /// parent steps are used, and only well-formed JSON is written or returned.
    /// </summary>
    public static class SOLTARIXFileSecurity
    {
        public static bool ValidateFilePath(string path, out string errorText, bool mustExist, bool allowRelative)
        {
            errorText = string.Empty;
            if (string.IsNullOrWhiteSpace(path))
            {
                errorText = "path is empty";
                return false;
            }
            if (!allowRelative && !Path.IsPathFullyQualified(path))
            {
                errorText = "path is not absolute";
                return false;
            }
            if (path.Split('/', '\\').Any(p => p == ".."))
            {
                errorText = "path contains a parent step";
                return false;
            }
            if (mustExist && !File.Exists(path) && !Directory.Exists(path))
            {
                errorText = "path does not exist";
                return false;
            }
            FileSystemInfo info = Directory.Exists(path) ? new DirectoryInfo(path) : new FileInfo(path);
            if (info.Exists && info.LinkTarget != null)
            {
                errorText = "path is a link";
                return false;
            }
            return true;
        }

        public static bool CheckFold(string folder, out string message, out string fullPath)
        {
            fullPath = string.Empty;
            if (!ValidateFilePath(folder, out message, true, false) || !Directory.Exists(folder))
            {
                message = string.IsNullOrEmpty(message) ? "not a folder" : message;
                return false;
            }
            fullPath = Path.GetFullPath(folder);
            return true;
        }

        /// <summary>
        /// Gives users read and execute rights on the folder; only Windows has such rights to set.
        /// </summary>
        public static bool SetFolderPermissions_UserReadAndExecute(string folder, out string info)
        {
            info = string.Empty;
            if (!OperatingSystem.IsWindows())
            {
                return true;
            }
            try
            {
                var directory = new DirectoryInfo(folder);
                var security = directory.GetAccessControl();
                security.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(
                    new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.BuiltinUsersSid, null),
                    System.Security.AccessControl.FileSystemRights.ReadAndExecute,
                    System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit,
                    System.Security.AccessControl.PropagationFlags.None,
                    System.Security.AccessControl.AccessControlType.Allow));
                directory.SetAccessControl(security);
                return true;
            }
            catch (Exception e)
            {
                info = e.Message;
                return false;
            }
        }

        public static bool SetJsonContentFromSerializedString(string json, string path, ref string info)
        {
            try
            {
                JToken.Parse(json);
                if (!ValidateFilePath(path, out info, false, false))
                {
                    return false;
                }
                File.WriteAllText(path, json, Encoding.UTF8);
                return true;
            }
            catch (Exception e)
            {
                info = e.Message;
                return false;
            }
        }

        public static string GetSerializedJsonString(string path, ref string info)
        {
            try
            {
                if (!ValidateFilePath(path, out info, true, false))
                {
                    return string.Empty;
                }
                string json = File.ReadAllText(path, Encoding.UTF8);
                JToken.Parse(json);
                return json;
            }
            catch (Exception e)
            {
                info = e.Message;
                return string.Empty;
            }
        }

        public static bool StartProcessSafely(ILog log, ProcessStartInfo startInfo)
        {
            if (startInfo == null || !ValidateFilePath(startInfo.FileName, out string error, true, false))
            {
                log?.Error("[SOLTARIXFileSecurity] StartProcessSafely refused the file");
                return false;
            }
            try
            {
                return Process.Start(startInfo) != null;
            }
            catch (Exception e)
            {
                log?.Error(e, "[SOLTARIXFileSecurity] StartProcessSafely failed");
                return false;
            }
        }

        /// <summary>
        /// Returns the metadata when its SHA-256 is one of the trusted hashes, else an empty string.
        /// </summary>
        public static string VerifySOLTARIXMetadata(ILog log, string metadata, List<string> trustedHashes, ref string hashValue)
        {
            if (string.IsNullOrEmpty(metadata) || trustedHashes == null)
            {
                return string.Empty;
            }
            string hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(metadata)));
            if (!trustedHashes.Any(h => string.Equals(h, hash, StringComparison.OrdinalIgnoreCase)))
            {
                log?.Error("[SOLTARIXFileSecurity] metadata hash is not trusted");
                return string.Empty;
            }
            hashValue = hash;
            return metadata;
        }
    }
}
