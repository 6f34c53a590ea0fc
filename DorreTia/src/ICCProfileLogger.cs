/*
 * Appends timestamped text lines and hex dumps of byte arrays to one log file under the user
 * profile path, with every file access serialised through a single lock object. LogLine and
 * LogArray check the size first. Under 5 MB they append. Otherwise they delete the file and make
 * sure the folders exist, and the next write finds no file and starts a new one with InitLogger's
 * header through CheckFileExists. Every write and delete is skipped when MISCLibrary.IsSymbolic
 * reports the log path as symbolic.
 */
using DorreTia.Utility;
using System;
using System.IO;
using FortifyUtils.BrokenAccess;

namespace DorreTia
{
    public static class ICCProfileLogger
    {
        /// <summary>
        /// Built once by the static initialiser, so the log path is fixed from the first use of
        /// this class.
        /// </summary>
        public static string logfile = ProgramDataHandler.UserProfilePth + "\\ICCProfile.log";
        /// <summary>
        /// Limit in bytes, 5 × 1024 × 1024; a file at or above it is deleted instead of appended
        /// to.
        /// </summary>
        private const int iMaxFileSize = 5242880; //5MB
        /// <summary>
        /// Monitor locks are re-entrant, so CheckFileSize can reach LogLineHeader through
        /// CheckFileExists while it already holds this lock.
        /// </summary>
        private static Object lockLogger = new object();

        public static void InitLogger()
        {
            try
            {
                // The text ends in \n and WriteLine adds its own line break, so each header line
                // is followed by an empty line.
                LogLineHeader("Report generated " + DateTime.Now.ToString("MM-dd-yyyy HH:mm:ss") + "\n");
                LogLineHeader("****************************\n");
                
            }
            catch (Exception ex)
            {
                LogLine(ex.ToString());
            }
        }

        /// <summary>
        /// The header is written only for a missing file, so it marks the start of each file,
        /// whether first created or recreated after a size-limit delete.
        /// </summary>
        public static void CheckFileExists()
        {
            try
            {
                if (!File.Exists(logfile))
                {
                    InitLogger();
                }
            }
            catch (Exception ex)
            {
                LogLine(ex.ToString());
            }

        }
        public static void CheckPth()
        {
            try
            {
                // Both paths pass through Validator.PathFilter before use; failures only reach the
                // debug output.
                string programDataRootPath = Validator.PathFilter(ProgramDataHandler.ProgramDataRootPth);
                string userProfilePath = Validator.PathFilter(ProgramDataHandler.UserProfilePth);
                if (!Directory.Exists(programDataRootPath))
                {
                    Directory.CreateDirectory(programDataRootPath);
                }
                if (!Directory.Exists(userProfilePath))
                {
                    Directory.CreateDirectory(userProfilePath);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.ToString());
            }
        }
        /// <summary>
        /// Returns true only when the file exists after CheckFileExists and is below iMaxFileSize.
        /// Any exception returns false and sends the caller to Delete and CheckPth. One such
        /// exception is FileNotFoundException from Length, raised when the header could not be
        /// written because the folder is missing. That is how the folders get created on first use.
        /// </summary>
        private static bool CheckFileSize()
        {
            try
            {
                lock (lockLogger)
                {
                    CheckFileExists();
                    FileInfo fi = new FileInfo(logfile);
                    if (fi.Length < iMaxFileSize)
                        return true;
                    else
                        return false;
                }
            }
            catch
            {
                return false;
            }
        }

        public static void LogLine(string content)
        {
            try
            {
                // When the check fails, this call's content is not written; the file is removed,
                // and the next call starts a new file with a header.
                if (CheckFileSize())
                {
                    lock (lockLogger)
                    {
                        if (!MISCLibrary.IsSymbolic(logfile, true))
                        {
                            // FileShare.ReadWrite lets other handles use the file during the
                            // append; the lock orders only writers in this process.
                            using (FileStream fs = new FileStream(logfile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                            {
                                using (StreamWriter writer = new StreamWriter(fs))
                                {
                                    string str = DateTime.Now.ToString("MM-dd-yyyy HH:mm:ss") + " " + content;
                                    writer.WriteLine(str);
                                    writer.Close();
                                }
                            }
                        }
                    }
                }
                else
                {
                    Delete();
                    CheckPth();
                }
            }
            catch (Exception ex)
            {
                // Errors go to the debug output, since writing them to this log could fail again.
                System.Diagnostics.Debug.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// No timestamp and no size check, so header lines are added even to a file at the limit.
        /// </summary>
        public static void LogLineHeader(string content)
        {
            try
            {
                lock (lockLogger)
                {
                    if (!MISCLibrary.IsSymbolic(logfile, true))
                    {
                        using (FileStream fs = new FileStream(logfile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                        {
                            using (StreamWriter writer = new StreamWriter(fs))
                            {
                                writer.WriteLine(content);
                                writer.Close();
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Writes the title, a colon, then count bytes from index start, each as two upper-case hex
        /// digits and a space. For example, "Hdr" with bytes 0x0A and 0xFF gives "Hdr:0A FF ".
        /// start and count are not range-checked, so an index outside content lands in the catch,
        /// which reports through LogLine.
        /// </summary>
        public static void LogArray(string title, byte[] content, int start, int count)
        {
            try
            {
                if (CheckFileSize())
                {
                    lock (lockLogger)
                    {
                        if (!MISCLibrary.IsSymbolic(logfile, true))
                        {
                            using (FileStream fs = new FileStream(logfile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                            {
                                using (StreamWriter writer = new StreamWriter(fs))
                                {
                                    writer.Write(title + ":");
                                    for (int i = 0; i < count; i++)
                                    {
                                        writer.Write(content[start + i].ToString("X2") + " ");
                                    }
                                    writer.WriteLine("");
                                    writer.Close();
                                }
                            }
                        }
                    }
                }
                else
                {
                    Delete();
                    CheckPth();
                }
            }
            catch (Exception ex)
            {
                LogLine(ex.ToString());
            }
        }

        public static void LogArray(string title, byte[] content)
        {
            // content must not be null: its Length is read here, outside any try.
            LogArray(title, content, 0, content.Length);
        }

        public static void Delete()
        {
            try
            {
                lock (lockLogger)
                {
                    if (!MISCLibrary.IsSymbolic(logfile, true))
                    {
                        FileInfo fi = new FileInfo(logfile);
                        if (fi.Exists)
                            fi.Delete();
                    }

                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.ToString());
            }
        }
    }


}
