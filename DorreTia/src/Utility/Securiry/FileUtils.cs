using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using static DorreTia.Utility.Serialization;

namespace DorreTia.Utility.Securiry
{
    /// <summary>
    /// Path and file checks run before files are opened; each method logs and returns a default
    /// instead of throwing.
    /// </summary>
    public class FileUtils
    {
        private const String TAG = "FileUtils";

        /**
        * Check the length of file path is valid.
        * @param filePath the file path to check
        * @return true if file path length is valid, false otherwise
        */
        private static bool CheckFilePathLengthValid(string filePath)
        {
            bool isValid = false;

            try
            {
                if (filePath != null)
                {
                    // According to windows specification, the file path's length cannot be more than 260,
                    // include '\0' at the end of file path. When length of file path exceeds the
                    // limitation, Could not access the file properly.
                    if (filePath.Length < 260)
                    {
                        isValid = true;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Official, $"{TAG} {MethodBase.GetCurrentMethod().Name} CheckFilePathLengthValid exception, e = {e.Message}");
            }

            return isValid;
        }

        /**
        * Check the length of file path is valid and it doesn't contain invalid characters in the file path.
        * @param filePath the file path to check
        * @return true if the file contains invalid character, false otherwise
        */
        public static bool IsFilePathContainsInvalidChar(string filePath) {
            bool result = false;

            // Null, empty or over-long paths count as containing invalid characters, so callers
            // treat them as rejected.
            if (String.IsNullOrEmpty(filePath) || !CheckFilePathLengthValid(filePath)) {
                return true;
            }

            string fileName;

            try
            {
                fileName = Path.GetFileName(filePath);
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Official, $"{TAG} {MethodBase.GetCurrentMethod().Name} GetFileName exception, e = {e.Message}");
                return true;
            }

            // File names that are empty or end in a dot or backslash fall through to return true,
            // which means rejected.
            if (!String.IsNullOrEmpty(fileName) && !fileName.EndsWith(".") && !fileName.EndsWith("\\")) {
                // Check invalid character that contains in file name or file path
                if (fileName.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) < 0)
                {
                    string dirName;

                    try
                    {
                        dirName = Path.GetDirectoryName(filePath);
                    }
                    catch (Exception e)
                    {
                        Logger.LogLine(LogLevel.Official, $"{TAG} {MethodBase.GetCurrentMethod().Name} GetDirectoryName exception, e = {e.Message}");
                        return true;
                    }

                    // A bare file name has no directory part, so only the file name check applies
                    // to it.
                    if (!String.IsNullOrEmpty(dirName)) {
                        if (dirName.IndexOfAny(System.IO.Path.GetInvalidPathChars()) >= 0)
                        {
                            return true;
                        }
                    }

                    return result;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks only the first two bytes for the executable header; files shorter than that, or
        /// unreadable ones, give false.
        /// </summary>
        public static bool IfFileIsExecutable(string filePath)
        {
            try
            {
                byte[] b = new byte[2];
                using (FileStream fs = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    fs.Read(b, 0, 2);
                    fs.Close();
                }
                // A one-byte file leaves the second byte zero, so the comparison fails for it.
                return Encoding.UTF8.GetString(b) == "MZ";
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Official, $"{TAG} {MethodBase.GetCurrentMethod().Name} IfFileIsExecutable exception, e = {e.Message}");
            }

            return false;
        }

        /**
        * Check is file valid. Only if size of file is less than 2MB (IPU file) it can pass;
        * @param filePath file which you want to check
        * @return true, if the size of file is less than 2MB, otherwise false
        */
        public static bool IfFileSizeValid(string filePath) {
            try
            {
                if (File.Exists(filePath))
                {
                    FileInfo file = new FileInfo(filePath);
                    long fileSizeInBytes = file.Length;
                    Logger.LogLine(LogLevel.Official, $"{TAG} {MethodBase.GetCurrentMethod().Name} IfFileSizeValid: fileSizeInBytes: {fileSizeInBytes.ToString()}");
                    // Integer division drops the remainder, so files up to just under 2 MiB count
                    // as 0 or 1 MB and pass; exactly 2,097,152 bytes fails.
                    long fileSizeInMB = fileSizeInBytes / (1024 * 1024);
                    // file size: 2MB
                    if ((fileSizeInMB < 2) && fileSizeInBytes >= 0)
                    {
                        Logger.LogLine(LogLevel.Official, $"{TAG} {MethodBase.GetCurrentMethod().Name} IfFileSizeValid: file size is valid.");
                        return true;
                    }
                    else
                    {
                        Logger.LogLine(LogLevel.Official, $"{TAG} {MethodBase.GetCurrentMethod().Name} IfFileSizeValid: file size is invalid.");
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // 处理任何可能的异常
                Logger.LogLine(LogLevel.Official, $"{TAG} {MethodBase.GetCurrentMethod().Name} IfFileSizeValid exception, e = {ex.Message}");
            }

            // A missing file also gives false, the same as an oversized one.
            return false;
        }
    }
}
