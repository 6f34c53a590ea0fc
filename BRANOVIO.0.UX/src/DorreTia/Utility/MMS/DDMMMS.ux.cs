/*
 * Moves monitor settings data between a connected monitor, a checksummed export file and a
 * per-model bin file, and reports outcomes as toasts and, for command-line callers, as console
 * text. Export and Import show a file dialog only when no path is given and send telemetry. They
 * then do the work on a new thread that takes a static lock, so only one import or export runs at
 * a time across instances. Export reads the data over the monitor connection, adds a version,
 * model name and service tag header plus a 32-byte checksum trailer, and writes the file. Import
 * checks the file's length, trailer and version, upgrades old layouts through MMSConfig, stores
 * the file under the model's bin path and then calls TriggerLoopAllMonitors.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Xml.Linq;
using DDMExtension.Utility;
using DorreTia;
using DorreTia.Data;
using static DorreTia.Data.TelemEventData;
using DorreTia.Monitor;
using DorreTia.Utility;
using DorreTia.Utility.Securiry;
using Microsoft.Toolkit.Uwp.Notifications;
using Microsoft.Win32;
using static DorreTia.Monitor.ClassVcpEngine;
using IO = System.IO;

namespace BRANOVIO._0_UX.DorreTia.Utility.MMS
{
    /// <summary>
    /// Each instance holds only the CLI link and the from-CLI flag; the state it shares with others
    /// is the static lock and the DDMMMS singleton.
    /// </summary>
    internal class DDMMMSUX
    {

        /// <summary>
        /// Holds the CLI only through a weak reference and also hands it to the DDMMMS singleton
        /// when one exists; a null cli is allowed and leaves console output off.
        /// </summary>
        internal DDMMMSUX(CLI cli = null)
        {
            this.weak_CLI = new WeakReference(cli);
            DDMMMS mms = ClassDDMMMS.GetInstance();
            if (mms != null)
            {
                mms.SetCli(cli);
            }

        }


        /// <summary>
        /// ConsoleWriteLine echoes to the console only when this is true and the CLI is still
        /// alive; toasts and logs do not depend on it.
        /// </summary>
        public bool bIsCommandFromCli { get; set; } = false;

        /// <summary>
        /// Weak, so this object does not keep the CLI alive; Target becomes null once the CLI is
        /// collected.
        /// </summary>
        private WeakReference weak_CLI;

        /// <summary>
        /// Shows an open dialog filtered to .bin files and returns its result; filePath becomes the
        /// full path on OK and an empty string otherwise, so Import proceeds only with a chosen
        /// file.
        /// </summary>
        internal System.Windows.Forms.DialogResult OpenFileToImport(ref string filePath)
        {
            var openFileDialog = new System.Windows.Forms.OpenFileDialog
            {
                Filter = MMSConfig.BIN_FILE_FILTER,
                RestoreDirectory = true,
            };

            var result = openFileDialog.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                filePath = Path.GetFullPath(openFileDialog.FileName);
            }
            else
            {
                filePath = "";
            }
            Logger.LogLine(
                LogLevel.Debug,
                string.Format("{0} OpenFile2Import, result = {1}, filePath = {2}",
                GetType().Name,
                result,
                filePath)
                );

            return result;
        }

        private void ConsoleWriteLine(string msg)
        {
            Logger.LogLine(
                    LogLevel.Debug,
                    string.Format("{0} {1}, msg = {2}",
                        GetType().Name,
                        MethodBase.GetCurrentMethod().Name,
                        msg));

            // The cast yields null once the CLI has been collected, and the check below treats
            // that like having no CLI.
            CLI cli = (CLI)weak_CLI.Target;
            if (cli is not null && bIsCommandFromCli)
            {
                cli.ConsoleWriteLine(msg);
            }
        }

        /// <summary>
        /// Without filePath a save dialog picks the target, while a given path, as from the command
        /// line, skips the dialog. The export itself runs on a background thread, and this method
        /// returns as soon as that thread starts.
        /// </summary>
        internal void Export(MonitorInfo info, string filePath = null)
        {
            DDMMMS mms = ClassDDMMMS.GetInstance();

            // Clears any earlier toast under the shared tag so that a stale result does not stay
            // beside the new one; a failure here is only logged.
            try
            {
                ToastNotificationManagerCompat.History.Remove(MMSConfig.NOTIFICATION_TAG);
            }
            catch (Exception ex)
            {
                Logger.LogLine(
                    LogLevel.Debug,
                    string.Format("{0} {1} exception, e = {2}",
                        GetType().Name,
                        MethodBase.GetCurrentMethod().Name,
                        ex.Message)
                        );
            }

            System.Windows.Forms.DialogResult result = System.Windows.Forms.DialogResult.OK;

            if (filePath is null)
            {
                result = MISC.CreateFileToExport(ref filePath, MMSConfig.BIN_FILE_FILTER);
            }

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                MISCEX.TelemetrySend(EventTag.Application_Setting, new TelemEventData.ApplicationSettings { MMS = "Export", });

                Thread uiThread = new Thread(() =>
                {
                    lock (lockImportExportThread)
                    {
                        string errorMsg = "";

                        // Checked before connecting, so this early return needs no disconnect.
                        if (FileUtils.IsFilePathContainsInvalidChar(filePath))
                        {
                            ShowImportExportHasInvalidCharacters(null);
                            return;
                        }

                        try
                        {
                            // SDKDisconnect in the finally block runs on every path out of this
                            // try, including the early returns inside it.
                            if (ClassVcpEngine.SDKConnect(ref info, true))
                            {
                                List<byte> exportData = new List<byte>();
                                errorMsg = mms.ReadMMSFromMonitor(info, ref exportData);

                                if (string.IsNullOrEmpty(errorMsg))
                                {
                                    // Returning here writes nothing and shows no message, but the
                                    // finally block still disconnects.
                                    if (MISCLibrary.IsSymbolic(filePath, true)) return;

                                    Logger.LogLine(
                                        LogLevel.Debug,
                                        string.Format("{0} {1} success, MMS level={2}, exportData.Count={3}",
                                        this.GetType().Name,
                                        MethodBase.GetCurrentMethod().Name,
                                        mms.GetLevel(),
                                        exportData.Count)
                                        );

                                    #region export to file
                                    // File layout: 4-byte version (1) + 16-byte model name +
                                    // 16-byte service tag + the monitor data + 32-byte checksum of
                                    // everything before it. With 86 data bytes this gives
                                    // 4+16+16+86+32 = 154, the version 1 length that Import
                                    // accepts.
                                    var version = BitConverter.GetBytes(1);
                                    byte[] bName = Encoding.ASCII.GetBytes(info.name);
                                    byte[] bServiceTag = Encoding.ASCII.GetBytes(new EDIDParser().GetServiceTag(info.edid));
                                    byte[] modelName = new byte[16];
                                    byte[] serviceTag = new byte[16];
                                    // Copies up to 16 ASCII bytes and zero-fills the rest. A
                                    // 3-byte name fills indexes 0 to 2 and leaves 3 to 15 as 0,
                                    // and a name longer than 16 bytes is cut at 16.
                                    for (int idx = 0; idx < modelName.Length; idx++)
                                    {
                                        if (idx < bName.Length)
                                        {
                                            modelName[idx] = bName[idx];
                                        }
                                        else
                                        {
                                            modelName[idx] = (byte)0x0;
                                        }
                                    }
                                    // Applies the same fixed 16-byte truncate-or-pad rule to the
                                    // service tag taken from the EDID.
                                    for (int idx = 0; idx < serviceTag.Length; idx++)
                                    {
                                        if (idx < bServiceTag.Length)
                                        {
                                            serviceTag[idx] = bServiceTag[idx];
                                        }
                                        else
                                        {
                                            serviceTag[idx] = (byte)0x0;
                                        }
                                    }

                                    byte[] data = new byte[version.Length + modelName.Length + serviceTag.Length + exportData.Count];
                                    Buffer.BlockCopy(
                                        version,
                                        0,
                                        data,
                                        0,
                                        version.Length
                                        );
                                    Buffer.BlockCopy(
                                        modelName,
                                        0,
                                        data,
                                        version.Length,
                                        modelName.Length
                                        );
                                    Buffer.BlockCopy(
                                        serviceTag,
                                        0,
                                        data,
                                        version.Length + modelName.Length,
                                        serviceTag.Length
                                        );
                                    Buffer.BlockCopy(
                                        exportData.ToArray(),
                                        0,
                                        data,
                                        version.Length + modelName.Length + serviceTag.Length,
                                        exportData.Count
                                        );

                                    // The checksum covers the header and the data; Import
                                    // recomputes it over all but the last 32 bytes to detect a
                                    // changed or truncated file.
                                    byte[] checksum = MISCEX.GetSHA256(data);
                                    byte[] dataToWrite = new byte[data.Length + checksum.Length];
                                    Buffer.BlockCopy(
                                        data,
                                        0,
                                        dataToWrite,
                                        0,
                                        data.Length
                                        );
                                    Buffer.BlockCopy(
                                        checksum,
                                        0,
                                        dataToWrite,
                                        data.Length,
                                        checksum.Length
                                        );


                                    File.WriteAllBytes(filePath, dataToWrite);

                                    global::DorreTia.Utility.MISCLibrary.GrantADSystemCurrentUserAccessOnly(filePath);

                                    ShowExportSuccess(info);
                                    #endregion

                                }
                                else
                                {
                                    Logger.LogLine(
                                        LogLevel.Debug,
                                        string.Format("{0} {1}, ReadMMSFromMonitor failed, errorMsg={2}",
                                        this.GetType().Name,
                                        MethodBase.GetCurrentMethod().Name,
                                        errorMsg)
                                        );
                                    // Returning here skips the generic error message below, so the
                                    // user sees only the unable-to-export message.
                                    ShowUnableToExport(info);
                                    return;
                                }
                            }
                            else
                            {
                                Logger.LogLine(LogLevel.Debug, string.Format("{0} {1}, SDKConnect failed.", this.GetType().Name, MethodBase.GetCurrentMethod().Name));
                                // errorMsg stays empty on this path, so only the connect message
                                // is shown.
                                ShowPleaseConnectMsg(info);
                            }

                        }
                        catch (Exception ex)
                        {
                            // Any thrown failure, including one from writing the file, is reported
                            // through the generic error toast after the disconnect.
                            errorMsg = ex.Message;
                        }
                        finally
                        {
                            SDKDisconnect();
                        }

                        if (!string.IsNullOrEmpty(errorMsg))
                        {
                            Logger.LogLine(LogLevel.Debug, string.Format("{0} {1} failed, errorMsg = {2}", GetType().Name, MethodBase.GetCurrentMethod().Name, errorMsg));
                            ShowImportExportUnknowError(errorMsg);
                        }
                    }
                });
                uiThread.Start();

            }
        }

        private void ShowPleaseConnectMsg(MonitorInfo info)
        {
            string langKey = "MMSExportPleaseConnect";

            ShowToastAndConsoleWrite(info, langKey);
        }

        private void ShowUnableToExport(MonitorInfo info)
        {
            string langKey = "MMSExportUnableToExport";

            ShowToastAndConsoleWrite(info, langKey);
        }

        private void ShowExportSuccess(MonitorInfo info)
        {
            string langKey = "MMSExportSuccessed";

            ShowToastAndConsoleWrite(info, langKey);
        }

        /// <summary>
        /// Shows the raw message text rather than a resource entry, in both the toast and the
        /// console.
        /// </summary>
        private void ShowImportExportUnknowError(string errorMsg)
        {
            var toastHandler = ToastHandler.GetInstance();
                toastHandler?.ShowToast(MMSConfig.NOTIFICATION_TAG, "", errorMsg);

            ConsoleWriteLine(errorMsg);
        }

        private void ShowImportExportHasInvalidCharacters(MonitorInfo info)
        {
            string langKey = "ImportExportHasInvalidCharacters";

            ShowToastAndConsoleWrite(info, langKey);
        }

        /// <summary>
        /// The toast and the console get different language versions of the same resource key. The
        /// "XXXXX" placeholder is replaced by the monitor name; with a null info the replacement
        /// value is null, which removes the placeholder, so "A XXXXX B" becomes "A  B".
        /// </summary>
        private void ShowToastAndConsoleWrite(MonitorInfo info, string key)
        {
            // toast has to show localized entry
            string errorMsg = LanguageLibrary.FindResourceString(key);
            errorMsg = errorMsg?.Replace("XXXXX", info?.name);
            var toastHandler = ToastHandler.GetInstance();
                toastHandler?.ShowToast(MMSConfig.NOTIFICATION_TAG, "", errorMsg);

            // Log can has English entry verion
            errorMsg = LanguageLibrary.GetLocalizationString(key, DDMUserSettings.Languages.ENG);
            errorMsg = errorMsg?.Replace("XXXXX", info?.name);
            ConsoleWriteLine(errorMsg);
        }

        /// <summary>
        /// Static, so exports and imports from every instance are serialized; a second request
        /// waits on its own thread until the first one finishes.
        /// </summary>
        private static readonly object lockImportExportThread = new object();

        /// <summary>
        /// Uses the same dialog-or-given-path rule as Export. On the worker thread the file must
        /// pass the path, type and size checks, have a known length, a matching checksum and a
        /// non-negative version before anything is written.
        /// </summary>
        internal void Import(string? filePath = null)
        {
            Logger.LogLine(
                    LogLevel.Debug,
                    string.Format("{0} {1} IN, filePath = {2}",
                    GetType().Name,
                    MethodBase.GetCurrentMethod().Name,
                    filePath));

            DDMMMS mms = ClassDDMMMS.GetInstance();

            var result = System.Windows.Forms.DialogResult.OK;

            if (filePath is null)
            {
                result = OpenFileToImport(ref filePath);
            }

            if (result == System.Windows.Forms.DialogResult.OK)
			{
                MISCEX.TelemetrySend(EventTag.Application_Setting, new TelemEventData.ApplicationSettings { MMS = "Import", });

                Thread uiThread = new Thread(() =>
                {
                    lock (lockImportExportThread)
                    {
                        // All three rejections show the same invalid-characters message.
                        if (FileUtils.IsFilePathContainsInvalidChar(filePath) || FileUtils.IfFileIsExecutable(filePath) || !FileUtils.IfFileSizeValid(filePath))
                        {
                            ShowImportExportHasInvalidCharacters(null);
                            return;
                        }

                        string errorMsg = "";
                        try
                        {
                            if (MISCLibrary.IsSymbolic(filePath, true)) return;

                            // input keeps the bytes as read and is what gets stored later;
                            // importedFile is a separate copy that the upgrade step may replace.
                            byte[] input = File.ReadAllBytes(filePath);
                            byte[] importedFile = new byte[input.Length];
                            input.CopyTo(importedFile, 0);

                            // Check the file length, that should be 144 or 154 for now
                            bool isFormatValid = false;

                            // Only 144 bytes (version 0) or 154 bytes (version 1) pass; any other
                            // length fails here, before the checksum is computed.
                            foreach (var validLength in MMSConfig.EXPORTED_FILE_LENGTH)
                            {
                                if (importedFile.Length == validLength)
                                {
                                    isFormatValid = true;
                                    break;
                                }
                            }
                            if (!isFormatValid)
                            {
                                ConsoleWriteLine(string.Format("ImportMMSSettings {0} = Fail, File Corrupt", filePath));
                                return;
                            }

                            // separate data and checksum
                            int byteCount = importedFile.Length - 32;
                            // The last 32 bytes are the stored checksum and the rest is hashed:
                            // 122 bytes for a 154-byte file, 112 for a 144-byte one.
                            byte[] data = new byte[byteCount];
                            Buffer.BlockCopy(
                                importedFile,
                                0,
                                data,
                                0,
                                byteCount
                                );

                            // get checksum of imported data
                            byte[] checksum1 = MISCEX.GetSHA256(data);

                            // get checksum of imported file
                            byteCount = 32;
                            byte[] checksum2 = new byte[byteCount];
                            Buffer.BlockCopy(
                                importedFile,
                                importedFile.Length - byteCount,
                                checksum2,
                                0,
                                byteCount
                                );

                            // compare checksum
                            if (!checksum1.SequenceEqual(checksum2))
                            {
                                ConsoleWriteLine(string.Format("ImportMMSSettings {0} = Fail, File Corrupt", filePath));
                                return;
                            }

                            // Get file version
                            int version = MMSConfig.GetInputFileVersion(importedFile);
                            // GetInputFileVersion returns 0 for a 144-byte file and otherwise
                            // reads the first 4 bytes, so a 154-byte file whose leading int is
                            // negative stops here.
                            if (version < 0)
                            {
                                ConsoleWriteLine(string.Format("ImportMMSSettings {0} = Fail, File Corrupt", filePath));
                                return;
                            }

                            // Upgrade Input File
                            if (version < MMSConfig.EXPORTED_FILE_VERSION)
                            {
                                // A version 0 file is rebuilt into the 154-byte version 1 layout,
                                // so the fixed offsets below hold for both versions; importedFile
                                // is replaced through the out parameter.
                                byteCount = importedFile.Length;
                                byte[] importedFileCopy = new byte[byteCount];
                                Buffer.BlockCopy(
                                    importedFile,
                                    0,
                                    importedFileCopy,
                                    0,
                                    byteCount
                                    );
                                MMSConfig.UpgradeInputFile(importedFileCopy, out importedFile, version);
                            }

                            byteCount = 16;
                            byte[] bModelName = new byte[byteCount];
                            // The model name sits at bytes 4 to 19, right after the 4-byte
                            // version.
                            Buffer.BlockCopy(
                                importedFile,
                                4,
                                bModelName,
                                0,
                                byteCount
                                );
                            // Export pads this field with zeros, and trimming trailing zeros keeps
                            // them out of the decoded name, which also keys the bin file path.
                            string modelName = Encoding.ASCII.GetString(MISCEX.TrimByteArrayEndZero(bModelName));

                            byteCount = 16;
                            byte[] bServiceTag = new byte[byteCount];
                            // The service tag occupies bytes 20 to 35.
                            Buffer.BlockCopy(
                                importedFile,
                                bModelName.Length + 4,
                                bServiceTag,
                                0,
                                byteCount
                                );
                            string serviceTag = Encoding.ASCII.GetString(MISCEX.TrimByteArrayEndZero(bServiceTag));

                            Logger.LogLine(
                                LogLevel.Debug,
                                string.Format("{0} {1}, modelName = {2}, serviceTag = {3}",
                                GetType().Name,
                                MethodBase.GetCurrentMethod().Name,
                                modelName,
                                serviceTag)
                                );

                            byteCount = 86;
                            byte[] importData = new byte[byteCount];
                            // Bytes 36 to 121 are the 86 data bytes and end where the 32-byte
                            // checksum begins in a 154-byte file; in an upgraded version 0 file
                            // the first 6 of them are zero.
                            Buffer.BlockCopy(
                                importedFile,
                                bModelName.Length + bServiceTag.Length + 4,
                                importData,
                                0,
                                byteCount
                                );

                            // Stops while the same model is already being imported, without
                            // touching its bin file.
                            if (DDMMMS.IsModelImporting(modelName))
                            {
                                ConsoleWriteLine(string.Format("ImportMMSSettings {0} = Fail, Import processing", filePath));
                                return;
                            }

                            var filePath1 = GetOSDCloneBinFilePath(modelName);

                            Logger.LogLine(
                                LogLevel.Debug,
                                string.Format("{0} {1}, filePathBin = {2}",
                                GetType().Name,
                                MethodBase.GetCurrentMethod().Name,
                                filePath1)
                                );

                            // Stores the file bytes as read rather than the upgraded copy. An
                            // empty path from GetOSDCloneBinFilePath makes this call throw, which
                            // ends in the generic error message.
                            File.WriteAllBytes(filePath1, input);

                            // Clears the model's imported flag before reporting OK; after that,
                            // when the singleton exists, its loop over all monitors is triggered.
                            DDMSettings.clearMonitorSetttingsImported(modelName, true);

                            ConsoleWriteLine(string.Format("ImportMMSSettings {0} = OK", filePath));

                            mms?.TriggerLoopAllMonitors();
                        }
                        catch (Exception ex)
                        {
                            errorMsg = ex.Message;
                        }

                        if (!string.IsNullOrEmpty(errorMsg))
                        {
                            Logger.LogLine(LogLevel.Debug, string.Format("{0} ImportV2 failed, errorMsg = {1}", GetType().Name, errorMsg));
                            ShowImportExportUnknowError(errorMsg);
                        }
                    }
                });
                uiThread.Start();
            }
        }
            /// <summary>
            /// Returns the bin path under the OSDClone folder in the user profile, creating the
            /// folder and granting access on first use. A model name that leads outside the folder
            /// gives an empty string: "a\b" resolves to the parent OSDClone\OSDClone_a, which
            /// differs from the folder. Exceptions are logged, and whatever path was built up to
            /// that point is returned.
            /// </summary>
            internal static string GetOSDCloneBinFilePath(string modelName)
            {
                string path = "";

                try
                {
                    string OSDCloneFilePath = Path.Combine(ProgramDataHandler.UserProfilePth, "OSDClone");
                    if (!IO.Directory.Exists(OSDCloneFilePath))
                    {
                        IO.Directory.CreateDirectory(OSDCloneFilePath);
                        global::DorreTia.Utility.MISCLibrary.GrantAccess(OSDCloneFilePath);
                    }

                    path = Path.Combine(OSDCloneFilePath, $"OSDClone_{modelName}.bin");

                    // Trailing separators are trimmed so the folder compares equal to what
                    // GetDirectoryName returns for the file's parent; the comparison ignores case.
                    string fullFolder = Path.GetFullPath(OSDCloneFilePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                    string fullParent = Path.GetDirectoryName(Path.GetFullPath(path));
                    if (!string.Equals(fullParent, fullFolder, StringComparison.OrdinalIgnoreCase))
                    {
                        path = "";
                    }

                }
                catch(Exception ex)
                {
                    Logger.LogLine(
                        LogLevel.Debug,
                        string.Format("{0} {1} exception, e = {2}",
                        "DDMMMSUX.cs",
                        MethodBase.GetCurrentMethod().Name,
                        ex.Message)
                        );
                }

                return path;
            }
        }
}
