/*
 * Moves settings in and out of files in three formats, each built around an integrity check. The
 * app, user and monitor settings travel as indented UTF-8 JSON followed by a 4-byte additive
 * checksum. Import accepts them only when the checksum matches and no section reports illegal
 * values. A monitor record is a fixed 144-byte block closed by a SHA-256 of its first 112 bytes.
 * Per-model lists of already imported service tags live in the user profile, one tag per line with
 * the same trailing checksum, guarded by a static lock.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using NewtonsoftJson = Newtonsoft.Json;

namespace DorreTia.Utility
{
    public class DDMSettings
    {
        /// <summary>
        /// Shared by the imported-list methods; C# locks are reentrant, so
        /// setMonitorSetttingsImported can call isMonitorSetttingsImported while already holding
        /// it.
        /// </summary>
        private static readonly object Lock = new object();
        /// <summary>
        /// File name pattern for those lists: model "X" gives "X_Imported", or "MMS_X_Imported" for
        /// MMS records.
        /// </summary>
        private static String importedList = "{0}_Imported";

        public DDMAppSettings AppSettings { get; set; }

        public DDMUserSettings UserSettings { get; set; }

        public DDMMonitorSettings MonitorSettings { get; set; }

        /// <summary>
        /// Not set by the constructor, so files written by the export below carry it as null.
        /// </summary>
        public DDMCameraSettings CameraSettings { get; set; }

        public DDMSettings(DDMAppSettings appsettings, DDMUserSettings usersettings, DDMMonitorSettings monitorsettings)
        {
            AppSettings = appsettings;
            UserSettings = usersettings;
            MonitorSettings = monitorsettings;
        }


        #region 汇出与汇入设定值
        /// <summary>
        /// Writes the JSON bytes, then the checksum of those bytes in BitConverter's byte order,
        /// and refuses a symbolic link at the path. Example: a body of just "{}" sums 123 + 125 =
        /// 248, stored as F8 00 00 00 on a little-endian machine.
        /// </summary>
        public static Boolean exportSettingstoFile(String path, DDMAppSettings appsettings, DDMUserSettings usersettings, DDMMonitorSettings monitorsettings)
        {
            try
            {
                DDMSettings ddmsettings = new DDMSettings(appsettings, usersettings, monitorsettings);
                Byte[] buffResult = Encoding.UTF8.GetBytes(NewtonsoftJson.JsonConvert.SerializeObject(ddmsettings, NewtonsoftJson.Formatting.Indented));
                UInt32 u32CheckSum = calCheckSum(buffResult, buffResult.Length);
                if (MISCLibrary.IsSymbolic(path) == false)
                {
                    using (FileStream stream = File.Create(path))
                    {
                        stream.Write(buffResult, 0, buffResult.Length);
                        stream.Write(BitConverter.GetBytes(u32CheckSum), 0, 4);
                        stream.Flush();
                        stream.Close();
                    }
                    return true;
                }
                else
                {
                    Logger.LogLine(LogLevel.Debug, "exportSettingstoFile File is a symlink");
                }
            }
            catch (Exception e) { Logger.LogLine(LogLevel.Debug, "exportSettingstoFile Exception:" + e.ToString()); }
            return false;
        }
        /// <summary>
        /// The ref outputs are assigned only on success, so on any failure the caller's values stay
        /// as they were. A file under 4 bytes, a checksum mismatch or any illegal section makes the
        /// whole import fail.
        /// </summary>
        public static Boolean getSettingsforImport(String path, ref DDMAppSettings appsettings, ref DDMUserSettings usersettings, ref DDMMonitorSettings monitorsettings)
        {
            DDMSettings ddmsetting = null;
            try
            {
                if (File.Exists(path) && MISCLibrary.IsSymbolic(path) == false)
                {
                    var fileSize = (int)new FileInfo(path).Length;
                    if (fileSize >= 4)
                    {
                        byte[] buffResult = File.ReadAllBytes(path);

                        UInt32 u32CheckSum = calCheckSum(buffResult, fileSize - 4);
                        if (u32CheckSum.Equals(BitConverter.ToUInt32(buffResult, fileSize - 4)))
                        {
                            // The JSON is decoded from every byte but the trailing checksum.
                            // Passing null to the checks makes each one test this parsed
                            // instance's own section.
                            ddmsetting = NewtonsoftJson.JsonConvert.DeserializeObject<DDMSettings>(Encoding.UTF8.GetString(buffResult, 0, buffResult.Length - 4));
                            if (ddmsetting.IsAppSettingsAnyIllegal(null) == true || ddmsetting.IsUserSettingsAnyIllegal(null) || ddmsetting.IsMonitorSettingsAnyIllegal(null))
                            {
                                return false;
                            }
                            else
                            {
                                appsettings = ddmsetting.AppSettings;
                                usersettings = ddmsetting.UserSettings;
                                monitorsettings = ddmsetting.MonitorSettings;
                                return true;
                            }
                        }
                        else
                        {
                            Logger.LogLine(LogLevel.Debug, "getSettingsforImport checksum error");
                        }
                    }
                    else Logger.LogLine(LogLevel.Debug, "getSettingsforImport file length error");
                }
                else Logger.LogLine(LogLevel.Debug, "getSettingsforImport File not exit or a symlink");
            }
            catch (Exception e) { Logger.LogLine(LogLevel.Debug, "getSettingsforImport Exception:" + e.ToString()); }
            return false;
        }

        /// <summary>
        /// The 144 zero-filled bytes hold the model in ASCII at 0–15, the service tag at 16–31 and
        /// data at 32–111 (80 bytes). The 32-byte SHA-256 of bytes 0–111 sits at 112–143. Each
        /// field must fit its slot, and shorter values are padded by the zero fill.
        /// </summary>
        public static Boolean exportMMStoFile(String path, String model, String servicetag, byte[] data)
        {
            try
            {
                if (MISCLibrary.IsSymbolic(path) == false)
                {
                    byte[] result = Enumerable.Repeat((byte)0, 144).ToArray();
                    byte[] buffResult = Encoding.ASCII.GetBytes(model);
                    Buffer.BlockCopy(buffResult, 0, result, 0, buffResult.Length);
                    buffResult = Encoding.ASCII.GetBytes(servicetag);
                    Buffer.BlockCopy(buffResult, 0, result, 16, buffResult.Length);
                    Buffer.BlockCopy(data, 0, result, 32, data.Length);
                    buffResult = GetSHA256(result, 0, 112);
                    Buffer.BlockCopy(buffResult, 0, result, 112, buffResult.Length);
                    using (FileStream stream = File.Create(path))
                    {
                        stream.Write(result, 0, result.Length);
                    }
                    return true;
                }
                else
                {
                    Logger.LogLine(LogLevel.Debug, "exportMMStoFile File is a symlink");
                }
            }
            catch (Exception e) { Logger.LogLine(LogLevel.Debug, "exportMMStoFile Exception:" + e.ToString()); }
            return false;
        }

        public static Boolean getMMSforImport(String path, ref String model, ref String servicetag, ref byte[] data)
        {
            try
            {
                if (File.Exists(path) && MISCLibrary.IsSymbolic(path) == false)
                {
                    byte[] buffResult = File.ReadAllBytes(path);
                    // Recomputes the hash over the first 112 bytes and compares it byte by byte
                    // with bytes 112–143; a file shorter than 144 bytes throws here, which is
                    // caught and returns false.
                    byte[] crcResult = GetSHA256(buffResult, 0, 112);
                    for (int i = 0; i < 32; i++)
                        if (crcResult[i] != buffResult[i + 112])
                            return false;

                    // Zero padding is trimmed from both text fields; the caller must supply a data
                    // array of at least 80 bytes, which is filled in place.
                    model = Encoding.Default.GetString(buffResult, 0, 16).Trim('\0');
                    servicetag = Encoding.Default.GetString(buffResult, 16, 16).Trim((Char)0);
                    Buffer.BlockCopy(buffResult, 32, data, 0, 80);
                    return true;
                }
                else Logger.LogLine(LogLevel.Debug, "getMMSforImport File not exit or a symlink");
            }
            catch (Exception e) { Logger.LogLine(LogLevel.Debug, "getMMSforImport Exception:" + e.ToString()); }
            return false;
        }

        /// <summary>
        /// Appends a service tag to the model's list unless it is already there. Because the
        /// checksum is a plain byte sum, appending needs no full recount: the stored sum plus the
        /// sum of the new bytes equals the sum of the longer body. Example: stored sum S plus "B\n"
        /// becomes S + 66 + 10.
        /// </summary>
        public static Boolean setMonitorSetttingsImported(String model, String servicetag, Boolean isMMS)
        {
            lock (Lock)
            {
                try
                {
                    byte[] fileContent;
                    UInt32 u32CheckSum;

                    byte[] buffResult = Encoding.UTF8.GetBytes(servicetag + "\n");
                    if (isMonitorSetttingsImported(model, servicetag, isMMS) == true)
                        return true;

                    String filePath = Path.Combine(ProgramDataHandler.UserProfilePth, String.Format(importedList, (isMMS ? "MMS_" : "") + model));
                    if (File.Exists(filePath) && MISCLibrary.IsSymbolic(filePath) == false)
                    {
                        var fileSize = (int)new FileInfo(filePath).Length;
                        fileContent = File.ReadAllBytes(filePath);
                        // The old checksum and bytes are read before File.Create truncates the
                        // file, so the old body can be written back ahead of the new line.
                        u32CheckSum = BitConverter.ToUInt32(fileContent, fileSize - 4);
                        using (FileStream stream = File.Create(filePath))
                        {
                            stream.Write(fileContent, 0, fileSize - 4);
                            stream.Write(buffResult, 0, buffResult.Length);
                            u32CheckSum += calCheckSum(buffResult, buffResult.Length);
                            stream.Write(BitConverter.GetBytes(u32CheckSum), 0, 4);
                            stream.Flush();
                            stream.Close();
                        }
                        return true;
                    }
                    else
                    {
                        Logger.LogLine(LogLevel.Debug, "setMonitorSetttingsImported checksum error");
                        // With no list yet, a new file is created holding just this tag, its
                        // newline and its checksum.
                        u32CheckSum = calCheckSum(buffResult, buffResult.Length);
                        if (MISCLibrary.IsSymbolic(filePath) == false)
                        {
                            using (FileStream stream = File.Create(filePath))
                            {
                                stream.Write(buffResult, 0, buffResult.Length);
                                stream.Write(BitConverter.GetBytes(u32CheckSum), 0, 4);
                                stream.Flush();
                                stream.Close();
                            }
                            return true;
                        }
                    }
                }
                catch (Exception e) { Logger.LogLine(LogLevel.Debug, "setMonitorSetttingsImported Exception:" + e.ToString()); }
                return false;
            }
        }

        /// <summary>
        /// Deletes the model's whole list; a missing file still returns true, since File.Delete
        /// does not fail for one.
        /// </summary>
        public static Boolean clearMonitorSetttingsImported(String model, Boolean isMMS)
        {
            lock (Lock)
            {
                try
                {
                    String filePath = Path.Combine(ProgramDataHandler.UserProfilePth, String.Format(importedList, (isMMS ? "MMS_" : "") + model));
                    if (MISCLibrary.IsSymbolic(filePath) == false)
                    {
                        File.Delete(filePath);
                        return true;
                    }
                }
                catch (Exception e) { Logger.LogLine(LogLevel.Debug, "clearMonitorSetttingsImported Exception:" + e.ToString()); }
                return false;
            }
        }

        /// <summary>
        /// True only when the file's checksum matches and some line equals the tag exactly, case
        /// included; a missing file, a bad checksum or an exception all give false.
        /// </summary>
        public static Boolean isMonitorSetttingsImported(String model, String servicetag, Boolean isMMS)
        {
            lock (Lock)
            {
                try
                {
                    String filePath = Path.Combine(ProgramDataHandler.UserProfilePth, String.Format(importedList, (isMMS ? "MMS_" : "") + model));
                    if (File.Exists(filePath) && MISCLibrary.IsSymbolic(filePath) == false)
                    {
                        var fileSize = (int)new FileInfo(filePath).Length;
                        byte[] buffResult = File.ReadAllBytes(filePath);
                        UInt32 u32CheckSum = calCheckSum(buffResult, fileSize - 4);
                        if (u32CheckSum.Equals(BitConverter.ToUInt32(buffResult, fileSize - 4)))
                        {
                            String[] file_content = Encoding.UTF8.GetString(buffResult, 0, fileSize - 4).Split("\n");
                            foreach (String file_line in file_content)
                                if (servicetag.Equals(file_line))
                                    return true;
                        }
                        else Logger.LogLine(LogLevel.Debug, "isMonitorSetttingsImported checksum error");
                    }
                }
                catch (Exception e) { Logger.LogLine(LogLevel.Debug, "isMonitorSetttingsImported Exception:" + e.ToString()); };
                return false;
            }
        }

        /// <summary>
        /// Sums bytes into a UInt32 that wraps on overflow in the default unchecked context. Only
        /// the first count bytes are added, which lets callers leave out a trailing checksum; the
        /// network user settings loader calls it too.
        /// </summary>
        public static UInt32 calCheckSum(byte[] content, int count)
        {
            UInt32 sum = 0;
            for (int i = 0; i < count; ++i)
                sum += content[i];
            return sum;
        }

        private static byte[] GetSHA256(byte[] message, int offset, int count)
        {
            using (SHA256 shaM = SHA256.Create())
            {
                return shaM.ComputeHash(message, offset, count);
            }
        }
        #endregion

        #region Check Settings Isillegal
        /// <summary>
        /// All three checks follow one pattern: a null argument means this instance's own section,
        /// and a null section counts as legal. The result is logged at Official level when illegal
        /// and at Debug otherwise.
        /// </summary>
        public Boolean IsAppSettingsAnyIllegal(DDMAppSettings appsettings = null)
        {
            Boolean result = false;
            DDMAppSettings appsettings1 = (appsettings != null ? appsettings : AppSettings);
            if (appsettings1 != null)
            {
                result = appsettings1.IsAnyIllegal();
            }

            Logger.LogLine(result ? LogLevel.Official : LogLevel.Debug, String.Format("{0} {1}, b={2}", GetType().Name, MethodBase.GetCurrentMethod().Name, result));
            return result;
        }

        public Boolean IsUserSettingsAnyIllegal(DDMUserSettings usersettings = null)
        {
            Boolean result = false;
            DDMUserSettings usersettings1 = (usersettings != null ? usersettings : UserSettings);
            if (usersettings1 != null)
            {
                result = usersettings1.IsAnyIllegal();
            }

            Logger.LogLine(result ? LogLevel.Official : LogLevel.Debug, String.Format("{0} {1}, b={2}", GetType().Name, MethodBase.GetCurrentMethod().Name, result));
            return result;
        }

        public Boolean IsMonitorSettingsAnyIllegal(DDMMonitorSettings monitorsettings = null)
        {
            Boolean result = false;
            DDMMonitorSettings monitorsettings1 = (monitorsettings != null ? monitorsettings : MonitorSettings);
            if (monitorsettings1 != null)
            {
                result = monitorsettings1.IsAnyIllegal();
            }
            Logger.LogLine(result ? LogLevel.Official : LogLevel.Debug, String.Format("{0} {1}, b={2}", GetType().Name, MethodBase.GetCurrentMethod().Name, result));
            return result;
        }
        #endregion
    }
}
