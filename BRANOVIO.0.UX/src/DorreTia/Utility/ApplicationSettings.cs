using static DorreTia.Utility.Securiry.FileUtils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using BRANOVIO._0_UX.UI.UIComponent;
using ModernWpf.SampleApp.ControlPages;
using DorreTia;
using DorreTia.Communication;
using DorreTia.Monitor;
using DorreTia.Utility;
using DDMExtension.Utility;
using System.Runtime.CompilerServices;
using Microsoft.Toolkit.Uwp.Notifications;
using System.Windows.Threading;
using DorreTia.Utility.Securiry;
using MainBackgroundStatus = DDMExtension.ClassMainBackground.MainBackgroundStatus;

namespace BRANOVIO._0_UX.DorreTia.Utility
{
    /// <summary>
    /// An instance holds the state of one import at a time. Because the chain passes control
    /// between worker threads, dialog callbacks and toast callbacks, every step reads and writes
    /// these instance fields rather than passing values along. Avoid starting a second import on
    /// the same instance while one is still running.
    /// </summary>
    public class ApplicationSettings
    {
        /// <summary>
        /// Raised from the export worker thread with the CLI's error text. An empty string means
        /// the export succeeded; any other text describes the failure.
        /// </summary>
        internal delegate void OnExportFinishHandler(string errorMsg);
        internal static event OnExportFinishHandler OnExportFinishEvent;
        /// <summary>
        /// Static, so every handler subscribed through any instance sees every status. Handlers run
        /// synchronously on the raising thread, which is usually a worker thread. In the calls
        /// shown here, arg1 is always 0, and arg2 carries the monitor index only for ModelNotMatch
        /// and ImportToFilesCorrupt.
        /// </summary>
        internal delegate void OnImportStatusChangeHandler(ImportStatus status, MonitorInfo info, int arg1, int arg2, string msg);
        internal static event OnImportStatusChangeHandler OnImportStatusChangeEvent;
        /// <summary>
        /// Standard file-dialog filter of the form "description|pattern", passed to both the save
        /// dialog and the open dialog.
        /// </summary>
        public const string JSON_FILE_FILTER = "JSON files (*.json)|*.json";
        /// <summary>
        /// Parsed content of the file being imported. It is null until ImportFromFile or
        /// FindMonitorModelJsonExist fills it. The apply steps test it for null and report
        /// ImportFailed rather than continue.
        /// </summary>
        private DDMSettings importedSettings = null;
        /// <summary>
        /// Queue of monitors still to be visited. Loop and FindMonitorModelJsonExist take items
        /// from its front. Once built, it is reused across Loop calls until Reset sets it back to
        /// null.
        /// </summary>
        private List<MonitorInfo> infos = null;
        /// <summary>
        /// Monitor currently being processed. Prompts, the apply steps and failure messages all
        /// take the monitor name and EDID from here.
        /// </summary>
        private MonitorInfo processInfo {  get; set; } = null;
        /// <summary>
        /// Path of the last import or export. getFilePath returns it so the CLI handlers can print
        /// it in their results.
        /// </summary>
        private string filePath = "";
        private VCPSetAndVerifyService vsvs;
        private CLI cli;
        /// <summary>
        /// Spinner shown while a chosen action runs. The dialog and status handlers close or hide
        /// it before showing their next message.
        /// </summary>
        internal spinnerContentDialog progressRingDialog;
        /// <summary>
        /// The dialog currently on screen. ShowDialog and the ease-of-use prompt hide it and
        /// replace it with a fresh CustomDialog each time.
        /// </summary>
        internal CustomDialog cd;
        /// <summary>
        /// The next two flags make application and user settings apply only once per import, even
        /// though the apply chain runs once for every matching monitor. IsSettingsChange needs both
        /// flags to be true before it offers a restart.
        /// </summary>
        private bool bIsApplicationSettingsApplied = false;
        private bool bIsUserSettingsApplied = false;
        /// <summary>
        /// Set when any monitor's import is accepted. If it stays false, IsSettingsChange reports
        /// ImportNoMonitorImported.
        /// </summary>
        private bool bIsMonitorSettngsApplied = false;
        /// <summary>
        /// When this flag or bIsTriggerFromNewMonitorConnected is true, results are shown as
        /// toasts; otherwise they are shown as in-app dialogs.
        /// </summary>
        private bool bIsCommandFromCli { get; set; } = false;
        /// <summary>
        /// Re-read from DDMUserSettings at the start of every Export, Import and
        /// NewMonitorConnected. When false, prompts are skipped, every monitor is answered yes, and
        /// failures just move on to the next monitor through Loop without any message.
        /// </summary>
        private bool isImportRequirePermission = true;
        /// <summary>
        /// True only when user profiles existed before the import and the user settings import
        /// succeeded. ShowApplicationSettingsDDMRestart reads it to add an extra line to the
        /// restart message.
        /// </summary>
        private bool showEAMMessage = false;
        private bool bIsTriggerFromNewMonitorConnected {  get; set; } = false;
        /// <summary>
        /// Every toast shown here uses this tag, so removing this tag from the toast history clears
        /// any earlier import or export toast.
        /// </summary>
        public const string NOTIFICATION_TAG = "40876500";

        /// <summary>
        /// Creates both dialogs and hooks the vsvs callback. It also creates the per-user
        /// ApplicationSettingsImport folder, which MonitorModelJsonExist and
        /// FindMonitorModelJsonExist search for "&lt;model name&gt;.json" files.
        /// </summary>
        internal ApplicationSettings()
        {
            cd = new CustomDialog();
            progressRingDialog = new spinnerContentDialog();
            // If FormHandler has no instance, the null-conditional passes null as the owner.
            progressRingDialog.SetOwner(FormHandler.GetInstance()?.GetCurrentShowWindow());
            vsvs = new VCPSetAndVerifyService();
            vsvs.onDelegate += new VCPSetAndVerifyService.onDelegateHandler(onChildDelegate);
            string progressDataDir = Path.Combine(ProgramDataHandler.UserProfilePth, "ApplicationSettingsImport");
            if (!Directory.Exists(progressDataDir))
            {
                Directory.CreateDirectory(progressDataDir);
            }
        }

        /// <summary>
        /// Clears only the per-import data and progress flags. isImportRequirePermission,
        /// showEAMMessage, bIsTriggerFromNewMonitorConnected, filePath and bIsImportRunning keep
        /// their values.
        /// </summary>
        internal void Reset()
        {
            importedSettings = null;
            infos = null;
            processInfo = null;
            bIsApplicationSettingsApplied = false;
            bIsUserSettingsApplied = false;
            bIsMonitorSettngsApplied = false;
            bIsCommandFromCli = false;
        }

        /// <summary>
        /// Records whether the request came from the CLI, which decides between toast and dialog
        /// later. It marks the run as not triggered by a new monitor, then delegates to the private
        /// overload.
        /// </summary>
        internal void Export(bool bIsCommandFromCli, String filePath = null, MonitorInfo info = null)
        {
            this.bIsCommandFromCli = bIsCommandFromCli;
            bIsTriggerFromNewMonitorConnected = false;

            Export(filePath, info);
        }

        /// <summary>
        /// Static, so import and export workers from all instances run one at a time; a second
        /// request waits until the first one's worker leaves the lock.
        /// </summary>
        private static readonly object lockImportExportThread = new object();

        /// <summary>
        /// With no path given, asks for a save location; if the dialog is not confirmed, it returns
        /// without raising any event. Paths containing invalid characters are reported as
        /// ExportHasInvalidChar, with the path as the message, before any thread starts. Otherwise
        /// the worker exports the chosen monitor, or the current one when info is null, and raises
        /// OnExportFinishEvent.
        /// </summary>
        private void Export(String filePath = null, MonitorInfo info = null)
        {
            isImportRequirePermission = DDMUserSettings.isImportRequirePermission();
            bIsImportRunning = false;
            string errorMsg = "";

            DialogResult dr = DialogResult.OK;
            if (filePath == null)
            {
                dr = MISC.CreateFileToExport(ref filePath, JSON_FILE_FILTER);
            }
            if (dr == DialogResult.OK)
            {
                if(FileUtils.IsFilePathContainsInvalidChar(filePath))
                {
                    TriggerOnImportStatusChangeEvent(ImportStatus.ExportHasInvalidChar, null, 0, 0, filePath);
                    return;
                }

                // Clears earlier toasts under NOTIFICATION_TAG before the new run. A failure here
                // is only logged and does not stop the export.
                try
                {
                    ToastNotificationManagerCompat.History.Remove(NOTIFICATION_TAG);
                }
                catch(Exception ex)
                {
                    Logger.LogLine(LogLevel.Error, String.Format("{0} {1} exception, e = {2}", this.GetType().Name, MethodInfo.GetCurrentMethod().Name, ex.Message));
                }

                // The caller returns as soon as the thread starts; the outcome is delivered only
                // through OnExportFinishEvent.
                Thread t = new Thread(() => {
                    lock(lockImportExportThread)
                    {
                        this.filePath = filePath;
                        // Defaults to the current monitor's index, and is replaced by the index of
                        // info when a specific monitor was passed.
                        int monitorIdx = ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx;

                        string modelName = "";
                        string serviceTag = "";

                        if (info == null)
                        {
                            modelName=MISC.GetCurrentModelName();
                            serviceTag = MISC.GetCurrentServiceTag();
                        }
                        else
                        {
                            monitorIdx = MISCEX.GetMonitorIndex(info);
                            modelName = info.name;
                            serviceTag = info.ServiceTag;
                        }

                        // The export needs both the model name and the service tag. If either is
                        // empty, the CLI is not called and a fixed error text is reported instead.
                        if (!String.IsNullOrEmpty(modelName) && !String.IsNullOrEmpty(serviceTag))
                        {
                            // When no CLI has been set, errorMsg becomes null, so the success
                            // branch below is skipped.
                            errorMsg = GetCli()?.ExportToFile(monitorIdx, modelName, serviceTag, filePath);
                            // On success, the model's record is cleared and this monitor's service
                            // tag is recorded. serviceTagInModelImportTxt then returns true for
                            // this monitor, so FindMonitorModelJsonExist will not offer an import
                            // back to the monitor that was exported.
                            if (errorMsg != null && errorMsg.Length == 0)
                            {
                                DDMSettings.clearMonitorSetttingsImported(modelName, false);
                                DDMSettings.setMonitorSetttingsImported(modelName, serviceTag, false);
                            }
                        }
                        else
                        {
                            errorMsg = "Unhandle modelName or serviceTag";
                        }

                        if(OnExportFinishEvent != null)
                        {
                            OnExportFinishEvent(errorMsg);
                        }
                    }
                });
                t.Start();
            }
        }

        /// <summary>
        /// Marks an import as running and records the caller type before the shared path below. The
        /// other Import overload leaves bIsImportRunning unchanged.
        /// </summary>
        internal void Import(bool bIsCommandFromCli, string filePath = null)
        {
            bIsImportRunning = true;
            this.bIsCommandFromCli = bIsCommandFromCli;
            bIsTriggerFromNewMonitorConnected = false;
            Import(filePath);
        }
        
        /// <summary>
        /// With no path given, shows an open dialog; if it is not confirmed, nothing happens. The
        /// file is rejected before parsing if its path has invalid characters, if it looks
        /// executable, or if its size is invalid. All three cases report ExportHasInvalidChar, the
        /// same status that export uses.
        /// </summary>
        internal void Import(string filePath=null)
        {
            isImportRequirePermission = DDMUserSettings.isImportRequirePermission();
            bIsTriggerFromNewMonitorConnected = false;
            string errorMsg = "";
            DialogResult dr = DialogResult.OK;
            if (filePath == null)
            {
                dr = MISC.OpenFileToImport(ref filePath, JSON_FILE_FILTER);
            }
            if (dr == DialogResult.OK)
            {
                if(FileUtils.IsFilePathContainsInvalidChar(filePath)
                    || FileUtils.IfFileIsExecutable(filePath)
                    || !FileUtils.IfFileSizeValid(filePath))
                {
                    TriggerOnImportStatusChangeEvent(ImportStatus.ExportHasInvalidChar, null, 0, 0, filePath);
                    return;
                }

                try
                {
                    ToastNotificationManagerCompat.History.Remove(NOTIFICATION_TAG);
                }
                catch (Exception ex)
                {
                    Logger.LogLine(LogLevel.Error, String.Format("{0} {1} exception, e = {2}", this.GetType().Name, MethodInfo.GetCurrentMethod().Name, ex.Message));
                }

                // filePath is stored before the worker starts, so getFilePath returns this
                // import's path even while the worker is still waiting for the lock.
                this.filePath = filePath;
                Thread t = new Thread(() => {
                    lock (lockImportExportThread)
                    {
                        // Parses the file into importedSettings. A non-empty errorMsg means parsing failed, and
                        // importedSettings must not be trusted.
                        errorMsg = GetCli().ImportFromFile(filePath, ref importedSettings);

                        // Takes a snapshot of the connected monitors into infos; Loop later reuses
                        // that snapshot instead of building its own. The current monitor by index
                        // becomes the one the file is checked against.
                        MonitorInfo[] monitorInfos = ClassMonitorControllerBase.GetInstance().MonitorInfos;
                        int monitorIndex = -1;
                        MonitorInfo info = null;
                        if (monitorInfos != null)
                        {
                            this.infos = new List<MonitorInfo>(monitorInfos);
                            monitorIndex = ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx;
                            info = this.infos[monitorIndex];
                        }
                        else
                        {
                            this.infos = null;
                        }

                        // Continuing needs an empty error string, because importedSettings is only
                        // reliable after a successful parse.
                        if (errorMsg.Length == 0)
                        {
                            // The model name in the file is compared with the current monitor's
                            // name. A match, or no monitor connected at all, goes to Loop, which
                            // checks every monitor in the queue again by name. Example: no monitor
                            // connected with an empty snapshot leads Loop straight to
                            // IsSettingsChange, which reports ImportNoMonitorImported.
                            string modelName = importedSettings.MonitorSettings.Model;
                            bool anyMonitorConnected = MISCLibrary.IsAnyMonitorConnected();
                            DDMSettings.clearMonitorSetttingsImported(modelName, false);
                            string infoName = info?.name;

                            if (modelName.Equals(infoName) || !anyMonitorConnected)
                            {
                                Loop();
                            }
                            else
                            {
                                // The current monitor has a different model, so the message
                                // carries the file's model name. ShowImportModelNotMatch still
                                // calls Loop on every path, so other monitors in the queue can
                                // still match.
                                TriggerOnImportStatusChangeEvent(ImportStatus.ModelNotMatch,
                                    info, 0, monitorIndex, modelName);
                            }
                        }
                        else
                        {
                            // A parse failure is always written to the log and the CLI console,
                            // but the UI is told only when permission prompts are enabled.
                            // processInfo may still be null at this point.
                            ConsoleWriteLine(String.Format("ImportSettings {0} Failed.", filePath));
                            if (isImportRequirePermission)
                            {
                                TriggerOnImportStatusChangeEvent(ImportStatus.ImportToFilesCorrupt,
                                    processInfo, 0, monitorIndex, null);
                            }
                        }
                    }
                });
                t.Start();
            }
        }

        /// <summary>
        /// Runs the stored per-model JSON check on its own thread. It marks the run as new-monitor
        /// triggered, so results appear as toasts.
        /// </summary>
        internal void NewMonitorConnected()
        {
            isImportRequirePermission = DDMUserSettings.isImportRequirePermission();
            bIsTriggerFromNewMonitorConnected = true;
            bIsImportRunning = true;
            
            Thread t = new Thread(FindMonitorModelJsonExist);
            t.Start();

        }

        /// <summary>
        /// Reads the service tag from the monitor's EDID and asks DDMSettings whether it is already
        /// recorded for that model. An exception is logged and returns false, so the monitor is
        /// then treated as not yet imported.
        /// </summary>
        private bool serviceTagInModelImportTxt(MonitorInfo info)
        {
            bool bIsSameServiceTagInModelImportTxt = false;

            try
            {
                string modelName = info.name;
                string serviceTag = new EDIDParser().GetServiceTag(info.edid);

                bIsSameServiceTagInModelImportTxt = DDMSettings.isMonitorSetttingsImported(modelName, serviceTag, false);
            }
            catch (Exception ex)
            {
                Log(String.Format("{0} {1} exception, e = {2}", this.GetType().Name, MethodInfo.GetCurrentMethod().Name, ex.Message));
            }

            return bIsSameServiceTagInModelImportTxt;

        }

        /// <summary>
        /// Looks for "&lt;monitor name&gt;.json" in the per-user folder. For example, a monitor
        /// named M1 gives ...\ApplicationSettingsImport\M1.json. A null monitor or any exception
        /// gives false.
        /// </summary>
        private bool MonitorModelJsonExist(MonitorInfo info)
        {
            bool bIsModelJsonExist = false;

            try
            {
                if (info==null)
                    return false;
                string modelName = info.name;
                string progressDataDir = Path.Combine(ProgramDataHandler.UserProfilePth, "ApplicationSettingsImport");
                string monitorSettingsjson = Path.Combine(progressDataDir, modelName + ".json");

                bIsModelJsonExist=File.Exists(monitorSettingsjson);
            }
            catch (Exception ex)
            {
                Log(String.Format("{0} {1} exception, e = {2}", this.GetType().Name, MethodInfo.GetCurrentMethod().Name, ex.Message));
            }

            return bIsModelJsonExist;
        }

        /// <summary>
        /// Each call handles at most one monitor from infos and then returns. The walk goes on only
        /// when something calls Loop again: a user answer, the end of the apply chain, or the
        /// recursion for a non-matching model. Nothing happens if no monitor list is returned or if
        /// importedSettings is null. When infos is empty, IsSettingsChange finishes the import.
        /// </summary>
        internal void Loop()
        {
            try
            {
                MonitorInfo[] monitorInfos = MISCEX.GetMonitorInfos();
                if (monitorInfos != null && importedSettings != null)
                {
                    // infos is built here only when Import or FindMonitorModelJsonExist has not
                    // already filled it. Once the queue is drained, it stays an empty list, so
                    // every further Loop call goes to IsSettingsChange.
                    if (infos==null) infos = new List<MonitorInfo>(monitorInfos);
                    if (infos.Count == 0)
                    {
                        IsSettingsChange();
                    }
                    else
                    {
                        // Waits up to 30 checks one second apart, about 30 seconds, for the
                        // background to be Ready, for display settings to be unchanged, and for
                        // VCP access to be available. After the last check it continues whether or
                        // not these conditions are met.
                        for(int i=0; i<30; i++)
                        {
                            if ((NotifyIconHandler.status == MainBackgroundStatus.Ready &&
                            !ClassVcpEngine.GetDisplaySettingsChanged()) &&
                            ClassVcpEngine.GetVCPAviable())
                            {
                                break;
                            }

                            Thread.Sleep(1000);
                        }

                        // Takes the monitor from the front of the queue. It is removed before
                        // processing, so a failure never makes Loop visit the same monitor again.
                        processInfo = infos[0];                        
                        infos.RemoveAt(0);

                        if (processInfo != null)
                        {
                            // Only monitors whose name equals the file's Model are processed; any
                            // other monitor recurses into Loop at once, adding one stack frame for
                            // each skipped monitor.
                            if (importedSettings.MonitorSettings.Model.Equals(processInfo.name))
                            {
                                // With permission prompts off, the import goes ahead as if the
                                // user had answered yes.
                                if (!isImportRequirePermission)
                                {
                                    HasNotifiedTheSameServiceTag(true);
                                    return;
                                }

                                // Stored per model, using an empty service tag. When true, a
                                // remembered yes or no answer from
                                // isApplicationSettingsImportYesOrNo is used instead of asking.
                                bool importModelWithoutPrompt = DDMMonitorSettings.isApplicationSettingsImportDoNotPrompt(importedSettings.MonitorSettings.Model, "");

                                // For a newly connected monitor the service tag is not compared;
                                // the user is asked, or the stored answer is used.
                                if (bIsTriggerFromNewMonitorConnected) {
                                    if(importModelWithoutPrompt)
                                    {
                                        bool yesOrNo = DDMMonitorSettings.isApplicationSettingsImportYesOrNo(processInfo.name, "");
                                        HasNotifiedTheSameServiceTag(yesOrNo);
                                    }
                                    else
                                    {
                                        string msg = LanguageLibrary.FindResourceString("ApplicationSettingsANewMonitorisDetected");
                                        msg = msg + "\r\n" + LanguageLibrary.FindResourceString("ApplicationSettingsDoYouWantToImportForEaseUse");
                                        // The resource strings use "xxxx" as the placeholder for
                                        // the monitor name.
                                        msg=msg?.Replace("xxxx", processInfo.name);

                                        TriggerOnImportStatusChangeEvent(ImportStatus.ShowDoYouWantToImportForEaseUse,
                                                processInfo, 0, 0, msg);

                                    }
                                    return;
                                }
                                else
                                {
                                    // The monitor's EDID service tag is compared with the one in
                                    // the file. A match means the file came from this same
                                    // monitor, which gets its own prompt. Any other tag gets the
                                    // new-monitor prompt, or the stored answer when prompting is
                                    // off for the model.
                                    string serviceTag = new EDIDParser().GetServiceTag(processInfo.edid);
                                    string msg = "";

                                    if (serviceTag.Equals(importedSettings.MonitorSettings.ServiceTag))
                                    {
                                        if (!importModelWithoutPrompt)
                                        {
                                            msg = LanguageLibrary.FindResourceString("ApplicationSettingsTheSameMonitorIsDetected");
                                            msg=msg?.Replace("xxxx", processInfo.name);

                                            TriggerOnImportStatusChangeEvent(ImportStatus.ShowTheSameServiceTag,
                                                processInfo, 0, 0, msg);
                                        }
                                        else
                                        {
                                            HasNotifiedTheSameServiceTag(true);
                                        }
                                    }
                                    else
                                    {
                                        if (importModelWithoutPrompt)
                                        {
                                            bool yesOrNo = DDMMonitorSettings.isApplicationSettingsImportYesOrNo(processInfo.name, "");
                                            HasNotifiedTheSameServiceTag(yesOrNo);
                                            return;
                                        }

                                        msg = LanguageLibrary.FindResourceString("ApplicationSettingsANewMonitorisDetected");
                                        msg = msg + "\r\n" + LanguageLibrary.FindResourceString("ApplicationSettingsDoYouWantToImportForEaseUse");
                                        msg = msg?.Replace("xxxx", processInfo.name);

                                        TriggerOnImportStatusChangeEvent(ImportStatus.ShowDoYouWantToImportForEaseUse,
                                            processInfo, 0, 0, msg);

                                    }
                                }
                            }
                            else
                            {
                                // Skips a monitor of another model by going straight on to the
                                // next one in the queue.
                                Loop();
                            }


                        }

                    }

                }

            }
            catch (Exception ex)
            {
                // Exceptions are only logged. Nothing calls Loop again, so the walk stops here.
                Log(String.Format("{0} Loop exception, e = {1}", this.GetType().Name, ex.Message));
            }
        }

        /// <summary>
        /// Applies the answer for processInfo. null skips to the next monitor. false records the
        /// service tag as handled and moves on. true records the tag, marks that a monitor was
        /// imported and starts ApplyVCPs. The tag is recorded before applying, so it stays recorded
        /// even if a later apply step fails.
        /// </summary>
        internal void HasNotifiedTheSameServiceTag(bool? isYes)
        {
            if (importedSettings == null)
            {
                string msg = LanguageLibrary.FindResourceString("ApplicationSettingsImportToFails");
                msg = msg?.Replace("xxxx", processInfo.name);
                TriggerOnImportStatusChangeEvent(ImportStatus.ImportFailed,
                                processInfo, 0, 0, msg);
                return;
            }

            if (processInfo == null) Loop();

            string serviceTag = new EDIDParser().GetServiceTag(processInfo.edid);
            if (isYes == null) { Loop(); return; }

            if (isYes==false)
            {
                DDMSettings.setMonitorSetttingsImported(importedSettings.MonitorSettings.Model, serviceTag, false);
                Loop();
            }
            else if(isYes == true)
            {
                bIsMonitorSettngsApplied = true;
                DDMSettings.setMonitorSetttingsImported(importedSettings.MonitorSettings.Model, serviceTag, false);
                ApplyVCPs();
            }
        }

        /// <summary>
        /// Reached from the toast button for the clean-memory message, and goes on to the restart
        /// message.
        /// </summary>
        private void HasNotifiedApplicationSettingsImportCleanEasyMemorySettings()
        {
            ShowApplicationSettingsDDMRestart();
        }

        /// <summary>
        /// Runs on its own thread so that the waits below do not block the caller. VCPs are written
        /// only when the monitor's bLimitedSW is NOVERIFY; otherwise no VCP is written and result
        /// stays true. After a successful pass it waits 10 seconds and then continues with the
        /// settings chain.
        /// </summary>
        private void ApplyVCPs()
        {
            Thread t = new Thread(() => {
                try
                {
                    if (importedSettings == null)
                    {
                        string msg = LanguageLibrary.FindResourceString("ApplicationSettingsImportToFails");
                        msg = msg?.Replace("xxxx", processInfo.name);
                        TriggerOnImportStatusChangeEvent(ImportStatus.ImportFailed,
                                        processInfo, 0, 0, msg);
                        return;
                    }

                    if (processInfo == null) Loop();

                    List<VCP> VCPs = importedSettings.MonitorSettings.VCPs;
                    List<VCP> delayVCPs = new List<VCP>();
                    bool result = true;
                    int VCPB2Value = 0;

                    // First pass: some codes are skipped, the codes in delayVCPs are held for a
                    // second pass, and every other code is written at once. A failed write in this
                    // pass clears result. The UpstreamCtrl case never clears it, and neither does
                    // a write that throws.
                    if (processInfo.bLimitedSW == LimitedSWType.NOVERIFY)
                    {
                        foreach (VCP VCP in VCPs)
                        {
                            switch (VCP.Code)
                            {
                                case (Byte)VcpTypes.RequestResetOneVCP:
                                case (Byte)VcpTypes.orientationVCP:
                                case (Byte)VcpTypes.orientateOSDVCP:
                                case (Byte)VcpTypes.OSDRotation:
                                case (Byte)VcpTypes.TestPattern:
                                case (Byte)VcpTypes.DSCControlForE3417HandE4317H:
                                case (Byte)VcpTypes.DSCControlForE2417HandE2717H:
                                case (Byte)VcpTypes.DSCSwitchForP24V2:
                                case (Byte)VcpTypes.DSCSwitchForP27V2:
                                    break;
                                case (Byte)VcpTypes.Brightness:
                                case (Byte)VcpTypes.BrightnessContrast:
                                case (Byte)VcpTypes.ManufacturerSpecificLowBVCP:
                                    delayVCPs.Add(VCP);
                                    break;
                                // These codes are not written directly; when a VCPE2 entry is
                                // present, they are written through its mapping below instead.
                                case (Byte)VcpTypes.ColorTemperature:
                                case (Byte)VcpTypes.ColorPresetFloweVCP:
                                case (Byte)VcpTypes.HardwareHistogramVCP:
                                    break;
                                case (Byte)VcpTypes.VCPE2:
                                    // Maps the VCPE2 value to a name, then looks that name up in
                                    // the DC, F0 and 14 tables in that order; only the first table
                                    // that has it is written. A value or name with no match writes
                                    // nothing and leaves result unchanged.
                                    if (ColorPresetModeStruct.VCPE2.ContainsKey(VCP.Value[0]))
                                    {
                                        string vcpe2 = ColorPresetModeStruct.VCPE2[VCP.Value[0]];
                                        if (ColorPresetModeStruct.VCPDC.ContainsKey(vcpe2))
                                        {
                                            byte vcpDC = ColorPresetModeStruct.VCPDC[vcpe2];
                                            bool SetVcpOk = MISCEX.SetVCP(processInfo, VcpTypes.ColorPresetFloweVCP, vcpDC);
                                            if (!SetVcpOk)
                                            {
                                                Logger.LogLine(LogLevel.Error, String.Format("{0} {1} failed, vcp = {2}, value = {3}", this.GetType().Name, MethodInfo.GetCurrentMethod().Name, VcpTypes.ColorPresetFloweVCP, vcpDC));
                                            }
                                            result &= SetVcpOk;
                                        }
                                        else if (ColorPresetModeStruct.VCPF0.ContainsKey(vcpe2))
                                        {
                                            byte vcpF0 = ColorPresetModeStruct.VCPF0[vcpe2];
                                            bool SetVcpOk = MISCEX.SetVCP(processInfo, VcpTypes.HardwareHistogramVCP, vcpF0);
                                            if (!SetVcpOk)
                                            {
                                                Logger.LogLine(LogLevel.Error, String.Format("{0} {1} failed, vcp = {2}, value = {3}", this.GetType().Name, MethodInfo.GetCurrentMethod().Name, VcpTypes.HardwareHistogramVCP, vcpF0));
                                            }
                                            result &= SetVcpOk;
                                        }
                                        else if (ColorPresetModeStruct.VCP14.ContainsKey(vcpe2))
                                        {
                                            byte vcp14 = ColorPresetModeStruct.VCP14[vcpe2];
                                            bool SetVcpOk = MISCEX.SetVCP(processInfo, VcpTypes.ColorTemperature, vcp14);
                                            if (!SetVcpOk)
                                            {
                                                Logger.LogLine(LogLevel.Error, String.Format("{0} {1} failed, vcp = {2}, value = {3}", this.GetType().Name, MethodInfo.GetCurrentMethod().Name, VcpTypes.ColorTemperature, vcp14));
                                            }
                                            result &= SetVcpOk;
                                        }
                                    }
                                    break;
                                case (Byte)VcpTypes.InputSource:
                                case (Byte)VcpTypes.ManufacturerSpecificLowBV2AndforE2724HAndE2424HL:
                                    delayVCPs.Add(VCP);
                                    break;
                                // Writes four selector/value pairs in this fixed order: 0x1F then
                                // Value[0], 0x2F then Value[1], 0x3F then Value[2], 0x4F then
                                // Value[3]. Value needs at least four entries. Fewer throws, and
                                // the outer catch ends the thread. Failures here are logged only
                                // and never change result.
                                case (Byte)VcpTypes.UpstreamCtrl:
                                    {
                                        bool SetVcpOk = MISCEX.SetVCP(processInfo,VcpTypes.UpstreamCtrl, 0x1F);
                                        if (!SetVcpOk)
                                        {
                                            Logger.LogLine(LogLevel.Error, String.Format("{0} {1} failed, vcp = {2}, value = {3}", this.GetType().Name, MethodInfo.GetCurrentMethod().Name, VcpTypes.UpstreamCtrl, 0x1F));
                                        }
                                    }
                                    {
                                        bool SetVcpOk = MISCEX.SetVCP(processInfo,VcpTypes.UpstreamCtrl, VCP.Value[0]);
                                        if (!SetVcpOk)
                                        {
                                            Logger.LogLine(LogLevel.Error, String.Format("{0} {1} failed, vcp = {2}, value = {3}", this.GetType().Name, MethodInfo.GetCurrentMethod().Name, VcpTypes.UpstreamCtrl, VCP.Value[0]));
                                        }
                                    }
                                    {
                                        bool SetVcpOk = MISCEX.SetVCP(processInfo,VcpTypes.UpstreamCtrl, 0x2F);
                                        if (!SetVcpOk)
                                        {
                                            Logger.LogLine(LogLevel.Error, String.Format("{0} {1} failed, vcp = {2}, value = {3}", this.GetType().Name, MethodInfo.GetCurrentMethod().Name, VcpTypes.UpstreamCtrl, 0x2F));
                                        }
                                    }
                                    {
                                        bool SetVcpOk = MISCEX.SetVCP(processInfo,VcpTypes.UpstreamCtrl, VCP.Value[1]);
                                        if (!SetVcpOk)
                                        {
                                            Logger.LogLine(LogLevel.Error, String.Format("{0} {1} failed, vcp = {2}, value = {3}", this.GetType().Name, MethodInfo.GetCurrentMethod().Name, VcpTypes.UpstreamCtrl, VCP.Value[1]));
                                        }
                                    }
                                    {
                                        bool SetVcpOk = MISCEX.SetVCP(processInfo,VcpTypes.UpstreamCtrl, 0x3F);
                                        if (!SetVcpOk)
                                        {
                                            Logger.LogLine(LogLevel.Error, String.Format("{0} {1} failed, vcp = {2}, value = {3}", this.GetType().Name, MethodInfo.GetCurrentMethod().Name, VcpTypes.UpstreamCtrl, 0x3F));
                                        }
                                    }
                                    {
                                        bool SetVcpOk = MISCEX.SetVCP(processInfo,VcpTypes.UpstreamCtrl, VCP.Value[2]);
                                        if (!SetVcpOk)
                                        {
                                            Logger.LogLine(LogLevel.Error, String.Format("{0} {1} failed, vcp = {2}, value = {3}", this.GetType().Name, MethodInfo.GetCurrentMethod().Name, VcpTypes.UpstreamCtrl, VCP.Value[2]));
                                        }
                                    }
                                    {
                                        bool SetVcpOk = MISCEX.SetVCP(processInfo,VcpTypes.UpstreamCtrl, 0x4F);
                                        if (!SetVcpOk)
                                        {
                                            Logger.LogLine(LogLevel.Error, String.Format("{0} {1} failed, vcp = {2}, value = {3}", this.GetType().Name, MethodInfo.GetCurrentMethod().Name, VcpTypes.UpstreamCtrl, 0x4F));
                                        }
                                    }
                                    {
                                        bool SetVcpOk = MISCEX.SetVCP(processInfo,VcpTypes.UpstreamCtrl, VCP.Value[3]);
                                        if (!SetVcpOk)
                                        {
                                            Logger.LogLine(LogLevel.Error, String.Format("{0} {1} failed, vcp = {2}, value = {3}", this.GetType().Name, MethodInfo.GetCurrentMethod().Name, VcpTypes.UpstreamCtrl, VCP.Value[3]));
                                        }
                                    }
                                    break;
                                // Any other code writes Value[0] under the same code. The
                                // OsdLanguage value is kept in VCPB2Value for the Brightness check
                                // in the second pass. An exception affects only this entry; the
                                // other entries are still written.
                                default:
                                    {
                                        try
                                        {
                                            if (VCP.Code == (byte)VcpTypes.OsdLanguage)
                                            {
                                                VCPB2Value = VCP.Value[0];
                                            }
                                            VcpTypes vcp = (VcpTypes)(Byte)VCP.Code;
                                            bool SetVcpOk = MISCEX.SetVCP(processInfo, vcp, VCP.Value[0]);
                                            if (!SetVcpOk)
                                            {
                                                Logger.LogLine(LogLevel.Error, String.Format("{0} {1} failed, vcp = {2}, value = {3}", this.GetType().Name, MethodInfo.GetCurrentMethod().Name, vcp, VCP.Value[0]));
                                            }
                                            result &= SetVcpOk;
                                        }
                                        catch
                                        {

                                        }
                                        break;
                                    }
                            }
                        }
                        // Second pass, run after every first-pass write. Writes go through
                        // vsvs.VCPSet, and their outcome does not change result.
                        foreach (VCP VCP in delayVCPs)
                        {
                            try
                            {
                                switch (VCP.Code)
                                {
                                    case (Byte)VcpTypes.Brightness:
                                        // Brightness is skipped when bit 0x02 of the stored
                                        // OsdLanguage value is set. Example: 0x03 & 0x02 = 2, so
                                        // it is skipped; 0x01 & 0x02 = 0, so it is written. If no
                                        // OsdLanguage entry was seen, the value is 0 and
                                        // brightness is written.
                                        if ((VCPB2Value & 0x02) > 0)
                                        {
                                            break;
                                        }
                                        vsvs.VCPSet(processInfo, (VcpTypes)(Byte)VCP.Code, (int)VCP.Value[0]);
                                        break;
                                    case (Byte)VcpTypes.ManufacturerSpecificLowBVCP:
                                        // This code writes every entry of Value in order, not just
                                        // the first one.
                                        foreach (Int32 num in VCP.Value)
                                        {
                                            vsvs.VCPSet(processInfo, (VcpTypes)(Byte)VCP.Code, num);
                                        }
                                        break;
                                    default:
                                        vsvs.VCPSet(processInfo, (VcpTypes)(Byte)VCP.Code, VCP.Value[0]);
                                        break;
                                }
                            }
                            catch
                            {

                            }
                        }
                    }

                    // With prompts off, a failure moves straight on to the next monitor. Otherwise
                    // ImportFailed is raised, and its dialog or toast OK button calls Loop later.
                    if (!result)
                    {
                        if (!isImportRequirePermission)
                        {
                            Loop();
                            return;
                        }
                        string msg = LanguageLibrary.FindResourceString("ApplicationSettingsImportToFails");
                        msg=msg?.Replace("xxxx", processInfo.name);
                        TriggerOnImportStatusChangeEvent(ImportStatus.ImportFailed,
                                                processInfo, 0, 0, msg);
                        return;
                    }

                    // Pauses 10 seconds between the VCP writes and the application, user and
                    // monitor settings that follow.
                    Thread.Sleep(10000);
                    ApplyResolutionAndFrameRateToHost();
                }
                catch
                {

                }
            });
            t.Start();

        }

        private void ApplyResolutionAndFrameRateToHost()
        {
            ApplyApplicationSettings();
        }

        /// <summary>
        /// Application settings are applied once per import; on later monitors the flag skips this
        /// step and goes straight to user settings. Both calls run even if the first fails, because
        /// &amp;= does not short-circuit.
        /// </summary>
        private void ApplyApplicationSettings()
        {

            bool result = true;

            if (importedSettings == null)
            {
                result = false;
            }

            // importedSettings is known to be non-null here, because result is false whenever importedSettings is null.
            if (result && !bIsApplicationSettingsApplied)
            {
                result = importSpecificAppSettings(importedSettings.AppSettings);
                result &= DDMAppSettings.importAppSettings(importedSettings.AppSettings);
            }

            // Success continues the chain. Failure ends it for this monitor, either by going
            // silently to the next monitor or by raising ImportFailed.
            if(result)
            {
                bIsApplicationSettingsApplied = true;
                ApplyUserSettings();
            }
            else
            {
                if (!isImportRequirePermission)
                {
                    Loop();
                    return;
                }
                string msg = LanguageLibrary.FindResourceString("ApplicationSettingsImportToFails");
                msg = msg?.Replace("xxxx", processInfo.name);
                TriggerOnImportStatusChangeEvent(ImportStatus.ImportFailed,
                                processInfo, 0, 0, msg);
            }
        }

        /// <summary>
        /// showEAMMessage is reset on every call, so on a later monitor, where user settings were
        /// already applied, it ends up false. On the first application it is true only when
        /// profiles existed before the import and both import calls succeeded.
        /// </summary>
        private void ApplyUserSettings()
        {

            bool result = true;

            showEAMMessage = false;

            if (importedSettings == null)
            {
                result = false;
            }

            if (result && !bIsUserSettingsApplied)
            {
                showEAMMessage = DDMUserSettings.getProfiles().Count > 0;
                result = importSpecificUserSettings(importedSettings.UserSettings);
                result &= DDMUserSettings.importUserSettings(importedSettings.UserSettings);
                showEAMMessage &= result;
            }

            if(result)
            {
                bIsUserSettingsApplied = true;
                ApplyMonitorSettings();
            }
            else
            {
                if (!isImportRequirePermission)
                {
                    Loop();
                    return;
                }
                string msg = LanguageLibrary.FindResourceString("ApplicationSettingsImportToFails");
                msg = msg?.Replace("xxxx", processInfo.name);
                TriggerOnImportStatusChangeEvent(ImportStatus.ImportFailed,
                                processInfo, 0, 0, msg);
            }
        }

        /// <summary>
        /// Always re-applied for each monitor. Failure is handled the same way as in the earlier
        /// steps, and success goes on to AddMonitorServiceTagToImportedTxt.
        /// </summary>
        private void ApplyMonitorSettings()
        {

            bool result = true;

            if (importedSettings == null)
            {
                result = false;
            }

            if (result)
            {
                // Puts the connected monitor's EDID service tag in place of the file's during
                // importMonitorSettings, then restores the file's tag. Loop compares later
                // monitors against the file's tag, so the swap must not outlast this call.
                string serviceTagInJson = importedSettings.MonitorSettings.ServiceTag;
                importedSettings.MonitorSettings.ServiceTag = new EDIDParser().GetServiceTag(processInfo.edid);
                result = DDMMonitorSettings.importMonitorSettings(importedSettings.MonitorSettings);
                importedSettings.MonitorSettings.ServiceTag = serviceTagInJson;
                result &= importSpecificMonitorSettings(processInfo, importedSettings.MonitorSettings);
                // Runs whether or not the monitor settings import succeeded.
                afterImport();
            }

            if(result)
            {
                AddMonitorServiceTagToImportedTxt();
            }
            else
            {
                if (!isImportRequirePermission)
                {
                    Loop();
                    return;
                }
                string msg = LanguageLibrary.FindResourceString("ApplicationSettingsImportToFails");
                msg = msg?.Replace("xxxx", processInfo.name);
                TriggerOnImportStatusChangeEvent(ImportStatus.ImportFailed,
                                processInfo, 0, 0, msg);
            }
        }

        /// <summary>
        /// Collects the IDs of every custom layout and profile in the imported user settings and
        /// hands both lists to DDMMonitorSettings.sortoutLayoutMRUAndProfiles.
        /// </summary>
        private void afterImport()
        {
            //sort out LayoutMRU and Profiles

            List<int> IdOfCustLayouts = new List<int>();

            foreach(CustLayout cl in importedSettings.UserSettings.CustLayouts)
            {
                IdOfCustLayouts.Add(cl.ID);
            }

            List<int> IdOfProfiles = new List<int>();

            foreach(EAProfile ep in importedSettings.UserSettings.Profiles)
            {
                IdOfProfiles.Add(ep.ID);
            }

            DDMMonitorSettings.sortoutLayoutMRUAndProfiles(IdOfCustLayouts, IdOfProfiles);
        }

        /// <summary>
        /// Records the monitor's EDID service tag under its name. On success it asks the UI to
        /// close and continues with Loop. When prompts are on and not turned off for the model, it
        /// first stores "&lt;series&gt;_&lt;name&gt;_&lt;service tag&gt;" as the last imported
        /// monitor, for example "S_M1_T1".
        /// </summary>
        private void AddMonitorServiceTagToImportedTxt()
        {
            bool result= true;

            if (importedSettings == null)
            {
                result= false;
            }

            if(result)
            {
                result = DDMSettings.setMonitorSetttingsImported(processInfo.name,
                    new EDIDParser().GetServiceTag(processInfo.edid), false);
            }

            if (result)
            {
                ClassMessageBroker.Publish_CloseUI();

                bool importModelWithoutPrompt = DDMMonitorSettings.isApplicationSettingsImportDoNotPrompt(importedSettings.MonitorSettings.Model, "");

                // The non-short-circuit | evaluates both operands but gives the same result as ||.
                if (!isImportRequirePermission | importModelWithoutPrompt)
                {
                    Loop();
                    return;
                }

                string layoutName = MISCLibrary.ClassifyModelSeries(processInfo);
                DDMUserSettings.setLastImportedMonitor(layoutName + "_" + processInfo.name+ "_"+ processInfo.ServiceTag);

                string msg = LanguageLibrary.FindResourceString("ApplicationSettingsMonitorSettingsHaveBeenAppliedToSuccessfully");
                msg=msg?.Replace("xxx", processInfo.name);
                // ShowApplicationSettingsImport1Success only calls Loop, so both branches move on
                // to the next monitor.
                ShowApplicationSettingsImport1Success(msg, processInfo);
            }
            else
            {
                if (!isImportRequirePermission)
                {
                    Loop();
                    return;
                }
                string msg = LanguageLibrary.FindResourceString("ApplicationSettingsImportToFails");
                msg = msg?.Replace("xxxx", processInfo.name);
                TriggerOnImportStatusChangeEvent(ImportStatus.ImportFailed,
                                processInfo, 0, 0, msg);
            }
        }

        /// <summary>
        /// Runs when the monitor queue is empty. If both application and user settings were
        /// applied, it restarts at once when prompts are off or not wanted for the model; otherwise
        /// it shows the restart message and returns without reporting a status. Otherwise it
        /// reports ImportNoMonitorImported, or ImportSucessed with an empty message, and clears the
        /// running flag.
        /// </summary>
        private void IsSettingsChange()
        {
            if(bIsApplicationSettingsApplied && bIsUserSettingsApplied)
            {
                // importedSettings is non-null here, because Loop only reaches this call after
                // checking it.
                bool importModelWithoutPrompt = DDMMonitorSettings.isApplicationSettingsImportDoNotPrompt(importedSettings.MonitorSettings.Model, "");

                if (!isImportRequirePermission | importModelWithoutPrompt)
                {
                    RestartDDM();
                }
                else
                {
                    ShowApplicationSettingsDDMRestart(processInfo);
                    return;
                }
            }

            if (!bIsMonitorSettngsApplied)
            {
                TriggerOnImportStatusChangeEvent(ImportStatus.ImportNoMonitorImported,
                                processInfo, 0, 0, null);
            }
            else
            {
                if(isImportRequirePermission)
                {
                    TriggerOnImportStatusChangeEvent(ImportStatus.ImportSucessed,
                                processInfo, 0, 0, "");
                }
            }

            bIsImportRunning = false;
        }

        /// <summary>
        /// Set by Import with the caller flag and by NewMonitorConnected. Cleared by Export, by
        /// IsSettingsChange, and by FindMonitorModelJsonExist when no stored file applies.
        /// </summary>
        private bool bIsImportRunning { get; set; } = false;

        public void RestartDDM()
        {
            // Set an environment variable to indicate that the application should restart
            Environment.SetEnvironmentVariable("DDM_RESTART", "1");
            // The variable is set in this process's environment before ForceRestart is called.
            DDMextension.Utility.Cli.CliCmdHandler.ForceRestart();
        }


        /// <summary>
        /// Returns true and changes nothing, so DDMAppSettings.importAppSettings alone decides the
        /// result.
        /// </summary>
        private bool importSpecificAppSettings(DDMAppSettings das)
        {
            bool result = true;

            return result;
        }

        /// <summary>
        /// Empties Profiles in the imported user settings, then gives every hotkey with function
        /// 0x13 the keys currently stored for 0x13. That hotkey therefore keeps its present binding
        /// instead of the file's, and the method returns true.
        /// </summary>
        private bool importSpecificUserSettings(DDMUserSettings dus)
        {
            dus.Profiles.Clear();

            List<int> VCPE4 = new List<int>();
            VCPE4 = DDMUserSettings.getHotKey(0x13);
            foreach (Hotkey hotkey in dus.Hotkeys)
            {
                if (hotkey.Function == 0x13)
                {
                    hotkey.Keys = VCPE4;
                }
            }

            bool result = true;
            return result;
        }

        /// <summary>
        /// Only files with settings Version 1.2 or higher carry display settings; older files
        /// return true at once. After an 8-second wait it applies scale, screen and OSD rotation,
        /// resolution and refresh rate, and starts HDR on a separate task. result is then forced to
        /// true, so only an exception makes this step fail.
        /// </summary>
        private bool importSpecificMonitorSettings(MonitorInfo info, DDMMonitorSettings dms)
        {
            bool result = true;

            try
            {
                if (dms.Version >= 1.2)
                {
                    Thread.Sleep(8000);
                    CLI cli = new CLI();
                    result &= MISCLibrary.SetDisplayConfigSourceDpiScale(info, dms.Display.scale);
                    DisplayConfigStructure.DisplayConfigRotation orientation = dms.Display.orientation;
                    result &= cli.RotateScreen(info, (int)orientation);
                    result &= cli.RotateOSD(info, (int)orientation);
                    result &= MISCLibrary.WriteResolution(info, dms.Display.devmode.dmPelsWidth, dms.Display.devmode.dmPelsHeight);
                    result &= MISCLibrary.WriteRefreshRate(info, dms.Display.devmode.dmDisplayFrequency);
                    _ = Task.Run(() => {
                        // The HDR task runs on its own and uses the monitor that GetMonitorInfo
                        // returns for Int32.MinValue, not the info parameter.
                        MonitorInfo info = MISCEX.GetMonitorInfo(Int32.MinValue);
                        MISCLibrary.SetHDRStatus(info, dms.Display.SmartHDR);
                    });
                    result = true;
                }
            }
            catch (Exception ex)
            {
                result = false;
                Logger.LogLine(LogLevel.Error, String.Format("{0} {1} exception, e = {2}", this.GetType().Name, MethodInfo.GetCurrentMethod().Name, ex.Message));
            }

            return result;

        }

        internal string getFilePath()
        {
            return filePath;
        }

        /// <summary>
        /// Callback from vsvs. It logs RunWorkerCompleted and returns a boxed Int32.MinValue for
        /// every message.
        /// </summary>
        private object onChildDelegate(MessageObject mo)
        {
            object result = Int32.MinValue;
            switch (mo.job)
            {
                case TargetJob.RunWorkerCompleted:
                    Logger.LogLine(LogLevel.Error, String.Format("{0} {1}, RunWorkerCompleted", this.GetType().Name, MethodInfo.GetCurrentMethod().Name));
                    break;
                default:
                    break;
            }
            return result;

        }

        /// <summary>
        /// Returns false and does nothing when no handler is subscribed. Otherwise it runs the
        /// handlers synchronously on the calling thread.
        /// </summary>
        private bool TriggerOnImportStatusChangeEvent(ImportStatus status, MonitorInfo info, int arg1, int arg2, string msg)
        {
            bool raised = false;
            if (OnImportStatusChangeEvent != null)
            {
                OnImportStatusChangeEvent(status, info, arg1, arg2, msg);
                raised= true;
            }
            return raised;
        }

        private static void Log(string msg)
        {
           Logger.LogLine(LogLevel.Error, msg);
        }

        /// <summary>
        /// Brings up the main UI when it is hidden, so that a dialog can be seen.
        /// </summary>
        private void BringoutUI()
        {
            FormHandler wsHandler = FormHandler.GetInstance();
            if (wsHandler != null)
            {
                {
                    if (!wsHandler.APPVisable)
                    {
                        ClassMessageBroker.TargetUIShow(HotkeyFunTable.Action1, true);
                    }
                }
            }
        }

        /// <summary>
        /// Unsubscribes itself first; ShowToast subscribes it again for each toast, so each click
        /// is handled once. The "action" argument selects the follow-up: failure toasts continue
        /// with Loop, yes and no buttons feed HasNotifiedTheSameServiceTag, the restart button
        /// calls RestartDDM, and plain result toasts do nothing.
        /// </summary>
        private void OnToastActivated(ToastNotificationActivatedEventArgsCompat toastArgs)
        {
            ToastNotificationManagerCompat.OnActivated -= OnToastActivated;
            var args = ToastArguments.Parse(toastArgs.Argument);
            if (args.Count > 0)
            {
                ToastMsg action = (ToastMsg)args.GetInt("action");
                switch(action)
                {
                    case ToastMsg.ModelNotMatch:
                    case ToastMsg.ApplicationSettingsImportFileCorrupted:
                    case ToastMsg.ApplicationSettingsImportToxxxxFailed:
                        Loop();
                        break;
                    case ToastMsg.ApplicationSettingsExportSuccessed:
                    case ToastMsg.ApplicationSettingsExportFailed:
                    case ToastMsg.ApplicationSettingsImportSuccessed:
                    case ToastMsg.ApplicationSettingsImportFailed:
                        break;                        
                    case ToastMsg.ApplicationSettingsDDMRestart:
                        RestartDDM();
                        break;
                    case ToastMsg.ShowDoYouWantToImportForEaseUse_Yes:
                        HasNotifiedTheSameServiceTag(true);
                        break;
                    case ToastMsg.ShowDoYouWantToImportForEaseUse_No:
                        HasNotifiedTheSameServiceTag(false);
                        break;
                    case ToastMsg.ShowTheSameServiceTag_Yes:
                        HasNotifiedTheSameServiceTag(true);
                        break;
                    case ToastMsg.ShowTheSameServiceTag_No:
                        HasNotifiedTheSameServiceTag(false);
                        break;
                    case ToastMsg.ApplicationSettingsImportCleanEasyMemorySettings:
                        HasNotifiedApplicationSettingsImportCleanEasyMemorySettings();
                        break;
                }
            }
        }

        /// <summary>
        /// An empty errorMsg means success; the ImportSucessed status from IsSettingsChange carries
        /// an empty string. A toast is used for CLI or new-monitor runs, with the monitor name as
        /// its title. Otherwise an OK dialog shows only the message, so the error title set above
        /// is not displayed there.
        /// </summary>
        internal void ShowApplicationSettingsImportResult(MonitorInfo info, string errorMsg)
        {
            if (!isImportRequirePermission) return;

            String title = "";
            String msg = "";
            if (errorMsg.Length == 0)
            {
                msg = LanguageLibrary.FindResourceString("ApplicationSettingsImportSuccessed");
            }
            else
            {
                title = LanguageLibrary.FindResourceString("Error");
                msg = LanguageLibrary.FindResourceString("ApplicationSettingsImportFailed");
            }
            if (bIsCommandFromCli || bIsTriggerFromNewMonitorConnected)
            {
                // In test mode the title also carries the service tag. Example: name M1 and tag T1
                // give "M1 T1".
                string serviceTagInfo = (ClassMonitorControllerBase.GetInstance()?.ddmConfig.bTestMode ?? false) ? " " + info?.ServiceTag : "";
                title = info?.name + serviceTagInfo;
                var button = new ToastButtonEx
                {
                    content = LanguageLibrary.FindResourceString("OK"),
                    toastMsg = (errorMsg.Length == 0) ? ToastMsg.ApplicationSettingsImportSuccessed : ToastMsg.ApplicationSettingsImportFailed
                };

                ShowToast(ApplicationSettings.NOTIFICATION_TAG, title, msg, button, null);
            }
            else
            {
                string btn0 = LanguageLibrary.FindResourceString("OK");
                ShowDialog(null, msg, btn0, null, null, null, 0);
            }
        }

        /// <summary>
        /// Every path ends in Loop, so other monitors are still tried. The toast path calls Loop at
        /// once, the dialog path calls it after OK, and with prompts off it is called directly.
        /// </summary>
        internal void ShowImportModelNotMatch(MonitorInfo info, string modelName)
        {
            if (isImportRequirePermission)
            {
                string msg = LanguageLibrary.FindResourceString("ApplicationSettingsModelNotMatch");
                msg=msg?.Replace("xxxx", modelName);
                if (bIsCommandFromCli || bIsTriggerFromNewMonitorConnected)
                {
                    string serviceTagInfo = (ClassMonitorControllerBase.GetInstance()?.ddmConfig.bTestMode ?? false) ? " " + info?.ServiceTag : "";
                    string title = info?.name + serviceTagInfo;
                    var button = new ToastButtonEx
                    {
                        content = System.Windows.Application.Current.FindResource("OK") as string,
                        toastMsg = ToastMsg.ModelNotMatch
                    };

                    ShowToast(ApplicationSettings.NOTIFICATION_TAG, title, msg, button, null);
                    Loop();
                }
                else
                {
                    string btn0 = LanguageLibrary.FindResourceString("OK");
                    ShowDialog(null, msg, btn0, () => Loop(), null, null, 0);
                }
            }
            else
            {
                Loop();
            }
        }

        /// <summary>
        /// Asks whether to apply the file to the monitor it came from. The toast's yes and no
        /// buttons come back through OnToastActivated, and the dialog buttons call
        /// HasNotifiedTheSameServiceTag on a new thread.
        /// </summary>
        internal void ShowApplicationSettingsImportTheSameServiceTag(MonitorInfo info, string msg)
        {
            if (!isImportRequirePermission) HasNotifiedTheSameServiceTag(true);
            if (info == null) info = processInfo;
            var content = msg?.Replace("xxxx", info.name);

            string title = "";

            if (bIsCommandFromCli || bIsTriggerFromNewMonitorConnected)
            {
                string serviceTagInfo = (ClassMonitorControllerBase.GetInstance()?.ddmConfig.bTestMode ?? false) ? " " + info?.ServiceTag : "";
                title = info?.name + serviceTagInfo;
                var button1 = new ToastButtonEx
                {
                    content = LanguageLibrary.FindResourceString("Yes"),
                    toastMsg = ToastMsg.ShowTheSameServiceTag_Yes
                };

                var button2 = new ToastButtonEx
                {
                    content = LanguageLibrary.FindResourceString("No"),
                    toastMsg = ToastMsg.ShowTheSameServiceTag_No
                };

                ShowToast(ApplicationSettings.NOTIFICATION_TAG, title, content, button1, button2);
            }
            else
            {
                string btn0 = LanguageLibrary.FindResourceString("Yes");
                string btn1 = LanguageLibrary.FindResourceString("No");
                ShowDialog(null, content, btn0, () => HasNotifiedTheSameServiceTag(true), btn1, () => HasNotifiedTheSameServiceTag(false), 0);
            }
        }

        /// <summary>
        /// Asks whether to import for a newly detected monitor, using a toast for CLI and
        /// new-monitor runs or a custom dialog otherwise. On the dialog, No is index 0 and Yes is
        /// index 1, which is the default. The chosen answer is stored by monitor name, so later
        /// runs with prompting off can reuse it through isApplicationSettingsImportYesOrNo.
        /// </summary>
        private void ShowApplicationSettingsImportDoYouWantToImportForEaseOfUse(string msg, MonitorInfo infoIn = null)
        {
            if (!isImportRequirePermission) HasNotifiedTheSameServiceTag(true);
            MonitorInfo info = (infoIn != null) ? infoIn : processInfo;
            var content = msg?.Replace("xxxx", info.name);
            string title = "";
            string name = info.name;
            if (bIsCommandFromCli || bIsTriggerFromNewMonitorConnected)
            {
                string serviceTagInfo = (ClassMonitorControllerBase.GetInstance()?.ddmConfig.bTestMode ?? false) ? " " + info?.ServiceTag : "";
                title = info?.name + serviceTagInfo;
                var button1 = new ToastButtonEx
                {
                    content = LanguageLibrary.FindResourceString("Yes"),
                    toastMsg=ToastMsg.ShowDoYouWantToImportForEaseUse_Yes
                };

                var button2 = new ToastButtonEx
                {
                    content = LanguageLibrary.FindResourceString("No"),
                    toastMsg = ToastMsg.ShowDoYouWantToImportForEaseUse_No
                };

                ShowToast(ApplicationSettings.NOTIFICATION_TAG, title, content, button1, button2);
            }
            else
            {
                // Runs on the UI thread: hides and detaches any previous spinner and dialog before
                // showing the new dialog. The answer is processed on a separate thread, so the
                // dispatcher is not blocked by the apply chain.
                App.Current.Dispatcher.BeginInvoke(async () =>
                {
                    BringoutUI();
                    if (progressRingDialog != null)
                    {
                        progressRingDialog.Hide();
                        FrameworkElement fe = progressRingDialog as FrameworkElement;
                        DependencyObject obj = fe.Parent;
                        obj?.SetValue(ContentPresenter.ContentProperty, null);
                    }

                    if (cd != null)
                    {
                        cd.Hide();
                        FrameworkElement fe = cd as FrameworkElement;
                        DependencyObject obj = fe.Parent;
                        obj?.SetValue(ContentPresenter.ContentProperty, null);
                    }

                    cd = new CustomDialog();
                    cd.Owner = FormHandler.GetInstance()?.GetCurrentShowWindow();
                    cd.SetContent(content);
                    cd.SetButton(0, LanguageLibrary.FindResourceString("No"));
                    cd.SetButton(1, LanguageLibrary.FindResourceString("Yes"));
                    cd.SetButtonCloseVisibility(Visibility.Visible);
                    cd.SetDefault(1); // right as default

                    FrameworkElement newDialogElement = cd as FrameworkElement;
                    DependencyObject newDialogParent = newDialogElement.Parent;
                    newDialogParent?.SetValue(ContentPresenter.ContentProperty, null);

                    BringoutUI();
                    MISC.ClosePreviousPopup();

                    await cd.ShowWaitDialog();

                    // Closing the dialog any other way than with its two buttons leaves isYes
                    // null, which skips this monitor without storing an answer.
                    bool? isYes = null;
                    switch (cd.actionIndex)
                    {
                        case 1:
                            isYes = true;
                            break;
                        case 0:
                            isYes = false;
                            break;
                        default:
                            break;
                    }

                    switch (cd.actionIndex)
                    {
                        case 0:
                        case 1:
                            // The cast cannot fail here, because isYes is always set for action
                            // indexes 0 and 1.
                            DDMMonitorSettings.setApplicationSettingsImportYesOrNo(name, "", (bool)isYes);
                            break;
                    }


                    if (cd.actionIndex == 1)
                    {
                        progressRingDialog.ShowWaitDialog(LanguageLibrary.FindResourceString("PleaseWait"), 0, FormHandler.GetInstance()?.GetCurrentShowWindow());
                    }
                    Thread t = new Thread(() => {
                        HasNotifiedTheSameServiceTag(isYes);
                    });
                    t.Start();
                });

                return;
            }
        }

        /// <summary>
        /// Shows the failure for one monitor. The toast OK comes back as
        /// ApplicationSettingsImportToxxxxFailed, which calls Loop, and the dialog OK calls Loop on
        /// a new thread, so the import goes on to the next monitor.
        /// </summary>
        internal void ShowApplicationSettingsImportToxxxxFails(MonitorInfo info, string msg)
        {
            if (!isImportRequirePermission) Loop();
            if (info == null) info = processInfo;

            var content = msg?.Replace("xxxx", info.name);

            string title = "";
            if (bIsCommandFromCli || bIsTriggerFromNewMonitorConnected)
            {
                string serviceTagInfo = (ClassMonitorControllerBase.GetInstance()?.ddmConfig.bTestMode ?? false) ? " " + info?.ServiceTag : "";
                title = info?.name + serviceTagInfo;
                var button1 = new ToastButtonEx
                {
                    content = LanguageLibrary.FindResourceString("OK"),
                    toastMsg = ToastMsg.ApplicationSettingsImportToxxxxFailed
                };

                ShowToast(ApplicationSettings.NOTIFICATION_TAG, title, content, button1, null);
            }
            else
            {
                string btn0 = LanguageLibrary.FindResourceString("OK");
                ShowDialog(null, content, btn0, () => Loop(), null, null, 0);
            }
        }

        /// <summary>
        /// Ignores both arguments and only continues with the next monitor.
        /// </summary>
        internal void ShowApplicationSettingsImport1Success(string msg, MonitorInfo infoIn = null)
        {
            Loop();

        }

        /// <summary>
        /// When prompting is on and not turned off for the model, shows the clean-memory message;
        /// the toast comes back through OnToastActivated and the dialog OK leads to the restart
        /// message. Otherwise it goes straight to the restart message.
        /// </summary>
        private void ShowApplicationSettingsImportCleanEasyMemorySettings(MonitorInfo info = null)
        {
            // importedSettings must be non-null here.
            bool importModelWithoutPrompt = DDMMonitorSettings.isApplicationSettingsImportDoNotPrompt(importedSettings.MonitorSettings.Model, "");

            if (isImportRequirePermission && !importModelWithoutPrompt)
            {
                if (info == null) info = processInfo;
                string msg = LanguageLibrary.FindResourceString("ApplicationSettingsImportCleanEasyMemorySettings");
                msg= msg?.Replace("xxxx", info?.name);

                if (bIsCommandFromCli || bIsTriggerFromNewMonitorConnected)
                {
                    string serviceTagInfo = (ClassMonitorControllerBase.GetInstance()?.ddmConfig.bTestMode ?? false) ? " " + info?.ServiceTag : "";
                    string title = info?.name + serviceTagInfo;
                    var button1 = new ToastButtonEx
                    {
                        content = LanguageLibrary.FindResourceString("OK"),
                        toastMsg = ToastMsg.ApplicationSettingsImportCleanEasyMemorySettings
                    };

                    ShowToast(ApplicationSettings.NOTIFICATION_TAG, title, msg, button1, null);
                }
                else
                {
                    string btn0 = LanguageLibrary.FindResourceString("OK");
                    ShowDialog(null, msg, btn0, () => ShowApplicationSettingsDDMRestart(info), null, null, 0);
                }
            }
            else
            {
                ShowApplicationSettingsDDMRestart(info);
            }
        }

        /// <summary>
        /// Builds the message from the success line, an optional clean-memory line when
        /// showEAMMessage is set, and the restart line, joined by "\r\n". "xxx" is then replaced
        /// with the file's model name. The program restarts at once when prompts are off or not
        /// wanted; otherwise its OK button restarts it.
        /// </summary>
        private void ShowApplicationSettingsDDMRestart(MonitorInfo infoIn = null)
        {
            ConsoleWriteLine(String.Format("ImportSettings {0} Ok.", filePath));
            MonitorInfo info = (infoIn != null) ? infoIn : processInfo;

            string msg = LanguageLibrary.FindResourceString("ApplicationSettingsMonitorSettingsHaveBeenAppliedToSuccessfully");
            string cleanEM = showEAMMessage ? LanguageLibrary.FindResourceString("ApplicationSettingsImportCleanEasyMemorySettings") : "";
            string restart = LanguageLibrary.FindResourceString("ApplicationSettingsDDMRestart");

            string content = msg + (String.IsNullOrEmpty(cleanEM) ? "" : "\r\n" + cleanEM) + "\r\n" + restart;
            content = content.Replace("xxx", importedSettings.MonitorSettings.Model);

            string title = "";

            bool importModelWithoutPrompt = DDMMonitorSettings.isApplicationSettingsImportDoNotPrompt(importedSettings.MonitorSettings.Model, "");

            if (!isImportRequirePermission | importModelWithoutPrompt)
            {
                RestartDDM();
            }
            else
            {
                if (bIsCommandFromCli || bIsTriggerFromNewMonitorConnected)
                {
                    string serviceTagInfo = (ClassMonitorControllerBase.GetInstance()?.ddmConfig.bTestMode ?? false) ? " " + info?.ServiceTag : "";
                    title = importedSettings.MonitorSettings.Model + serviceTagInfo;
                    var button1 = new ToastButtonEx
                    {
                        content = LanguageLibrary.FindResourceString("OK"),
                        toastMsg = ToastMsg.ApplicationSettingsDDMRestart
                    };

                    ShowToast(ApplicationSettings.NOTIFICATION_TAG, title, content, button1, null);
                }
                else
                {
                    string btn0 = LanguageLibrary.FindResourceString("OK");
                    ShowDialog(null, content, btn0, () => RestartDDM(), null, null, 0);
                }
            }
        }

        /// <summary>
        /// Tells the user the import file could not be parsed. It does nothing when prompts are
        /// off, and the OK button has no follow-up.
        /// </summary>
        private void ShowApplicationSettingsFileCorrupt(MonitorInfo info = null) 
        {
            if (!isImportRequirePermission) return;
            if (info == null) info = processInfo;
            string msg = LanguageLibrary.FindResourceString("ApplicationSettingsImportFailed");
            var content = msg?.Replace("xxxx", info?.name);

            string title = "";
            if (bIsCommandFromCli || bIsTriggerFromNewMonitorConnected)
            {
                string serviceTagInfo = (ClassMonitorControllerBase.GetInstance()?.ddmConfig.bTestMode ?? false) ? " " + info?.ServiceTag : "";
                title = info?.name + serviceTagInfo;
                var button = new ToastButtonEx
                {
                    content = System.Windows.Application.Current.FindResource("OK") as string,
                    toastMsg = ToastMsg.ApplicationSettingsImportFailed
                };

                ShowToast(ApplicationSettings.NOTIFICATION_TAG, title, content, button, null);
            }
            else
            {
                string btn0 = LanguageLibrary.FindResourceString("OK");
                ShowDialog(null, content, btn0, null, null, null, 0);
            }
        }

        /// <summary>
        /// Writes the message to the log and to the CLI before the permission check, so CLI runs
        /// see it even with prompts off.
        /// </summary>
        internal void ShowApplicationSettingsImportExportHasInvalidCharacters(MonitorInfo info, string filePath)
        {
            if (info == null) info = processInfo;
            var content = LanguageLibrary.FindResourceString("ImportExportHasInvalidCharacters")?.Replace("xxxx", info?.name);
            string title = "";

            ConsoleWriteLine(content);
            if (!isImportRequirePermission) return;

            if (bIsCommandFromCli || bIsTriggerFromNewMonitorConnected)
            {
                string serviceTagInfo = (ClassMonitorControllerBase.GetInstance()?.ddmConfig.bTestMode ?? false) ? " " + info?.ServiceTag : "";
                title = info?.name + serviceTagInfo;
                var button = new ToastButtonEx
                {
                    content = System.Windows.Application.Current.FindResource("OK") as string,
                    toastMsg = ToastMsg.ApplicationSettingsImportFailed
                };

                ShowToast(ApplicationSettings.NOTIFICATION_TAG, title, content, button, null);
            }
            else
            {
                string btn0 = LanguageLibrary.FindResourceString("OK");
                ShowDialog(null, content, btn0, null, null, null, 0);
            }
        }

        /// <summary>
        /// A null or empty errorMsg counts as success. The toast button is built for both paths but
        /// used only when a toast is shown.
        /// </summary>
        internal void ShowApplicationSettingsExportResult(string errorMsg)
        {
            if (!isImportRequirePermission) return;

            String title = "";
            String msg = "";
            bool bIsErrorMsgEmpty = String.IsNullOrEmpty(errorMsg);
            if (bIsErrorMsgEmpty)
            {
                msg = LanguageLibrary.FindResourceString("ApplicationSettingsExportSuccessed");
            }
            else
            {
                title = LanguageLibrary.FindResourceString("Error");
                msg = LanguageLibrary.FindResourceString("ApplicationSettingsExportFailed");
            }

            var button = new ToastButtonEx
            {
                content = System.Windows.Application.Current.FindResource("OK") as string,
                toastMsg = bIsErrorMsgEmpty ? ToastMsg.ApplicationSettingsExportSuccessed : ToastMsg.ApplicationSettingsExportFailed
            };



            if (bIsCommandFromCli || bIsTriggerFromNewMonitorConnected)
            {
                ShowToast(ApplicationSettings.NOTIFICATION_TAG, title, msg, button, null);
            }
            else
            {
                string btn0 = LanguageLibrary.FindResourceString("OK");
                ShowDialog(null, msg, btn0, null, null, null, 0);
            }
        }

        /// <summary>
        /// Sends the message both to the log, at Error level, and to the CLI console when a CLI is
        /// set.
        /// </summary>
        private void ConsoleWriteLine(string msg)
        {
            Logger.LogLine(LogLevel.Error, String.Format("{0} {1}, msg = {2}", this.GetType().Name, MethodInfo.GetCurrentMethod().Name, msg));
            GetCli()?.ConsoleWriteLine(msg, LogLevel.Info, false);
        }

        /// <summary>
        /// Import calls GetCli without a null check, so SetCli must run before Import. Export and
        /// the logging helpers tolerate a missing CLI.
        /// </summary>
        internal void SetCli(CLI cli)
        {
            this.cli = cli;
        }

        internal CLI GetCli()
        {
            return cli;
        }

        /// <summary>
        /// Handler for OnExportFinishEvent, which is raised on the export worker thread. It moves
        /// to the dispatcher before touching the spinner or showing the result.
        /// </summary>
        internal async void OnApplicationSettingsExportFinish(string errorMsg)
        {
            await System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, () => {
                progressRingDialog.CloseDialog();
                ShowApplicationSettingsExportResult(errorMsg);
            });
        }

        /// <summary>
        /// CLI handler for the export result: prints Ok for an empty errorMsg and Failed otherwise,
        /// together with the stored file path.
        /// </summary>
        internal void OnCLIApplicationSettingsExportFinish(string errorMsg)
        {
            string filePath = getFilePath();
            CLI cli = GetCli();
            if (errorMsg.Length == 0)
            {
                cli?.ConsoleWriteLine("ExportSettings " + filePath + " = Ok.", LogLevel.Info, false);
            }
            else
            {
                cli?.ConsoleWriteLine("ExportSettings " + filePath + " = Failed.", LogLevel.Info, false);
            }
        }

        /// <summary>
        /// UI handler for OnImportStatusChangeEvent. Each status closes the spinner on the
        /// dispatcher and shows its matching message. ImportSucessed1 asks the UI to close first,
        /// on the calling thread, and ImportNoMonitorImported only closes the spinner.
        /// </summary>
        internal async void OnApplicationSettingsImportStatusChange(ImportStatus status, MonitorInfo info, int arg1, int arg2, string msg)
        {
            switch (status)
            {
                case ImportStatus.ImportSucessed:                    
                    await System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, () => {
                        progressRingDialog.CloseDialog();
                        ShowApplicationSettingsImportResult(info, msg);
                    });
                    
                    break;
                case ImportStatus.ModelNotMatch:
                    await System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, () => {
                        progressRingDialog.CloseDialog();
                        ShowImportModelNotMatch(info, msg);
                    });
                    break;
                case ImportStatus.ShowTheSameServiceTag:
                    await System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, () => {
                        progressRingDialog.CloseDialog();
                        ShowApplicationSettingsImportTheSameServiceTag(info, msg);
                    });
                    break;
                case ImportStatus.ShowDoYouWantToImportForEaseUse:
                    await System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, () => {
                        progressRingDialog.CloseDialog();
                        ShowApplicationSettingsImportDoYouWantToImportForEaseOfUse(msg);
                    });
                    break;
                case ImportStatus.ImportFailed:
                    await System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, () => {
                        progressRingDialog.CloseDialog();
                        ShowApplicationSettingsImportToxxxxFails(info, msg);
                    });
                    break;
                case ImportStatus.ImportSucessed1:
                    ClassMessageBroker.Publish_CloseUI();
                    
                    await System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, () => {
                        progressRingDialog.CloseDialog();
                        ShowApplicationSettingsImport1Success(msg);
                    });
                    break;
                case ImportStatus.ImportNoMonitorImported:
                    await System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, () => {
                        progressRingDialog.CloseDialog();
                    });
                    break;
                case ImportStatus.ImportToFilesCorrupt:
                    await System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, () => {
                        progressRingDialog.CloseDialog();
                        ShowApplicationSettingsFileCorrupt(info);
                    });
                    break;
                case ImportStatus.ExportHasInvalidChar:
                    await System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, () => {
                        progressRingDialog.CloseDialog();
                        ShowApplicationSettingsImportExportHasInvalidCharacters(info,msg);
                    });
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Unsubscribes itself before reading the status, so it handles exactly one status per
        /// subscription. Only ImportFailed, ImportSucessed and ImportNoMonitorImported print a
        /// line; any other status is consumed without output.
        /// </summary>
        internal void OnCLIApplicationSettingsImportStatusChange(ImportStatus status, MonitorInfo info, int arg1, int arg2, string msg)
        {
            ApplicationSettings.OnImportStatusChangeEvent -= OnCLIApplicationSettingsImportStatusChange;
            string filePath = getFilePath();
            CLI cli = GetCli();

            switch (status)
            {
                case ImportStatus.ImportFailed:
                    cli?.ConsoleWriteLine("ImportSettings " + filePath + " = Failed.", LogLevel.Info, false);
                    break;
                case ImportStatus.ImportSucessed:
                    // An empty message means success; IsSettingsChange raises ImportSucessed with
                    // "".
                    if (msg.Length == 0)
                    {
                        cli?.ConsoleWriteLine("ImportSettings " + filePath + " = Ok.", LogLevel.Info, false);
                    }
                    else
                    {
                        cli?.ConsoleWriteLine("ImportSettings " + filePath + " = Failed.", LogLevel.Info, false);
                    }
                    break;
                case ImportStatus.ImportNoMonitorImported:
                    cli?.ConsoleWriteLine("ImportSettings " + filePath + " = Failed. No monitor imported.", LogLevel.Info, false);
                    break;
                default:
                    break;
            }
        }

        public bool IsImportRunning()
        {
            return bIsImportRunning;
        }

        /// <summary>
        /// Queues the dialog on the dispatcher and returns at once. After hiding and detaching the
        /// previous spinner and dialog, it builds a new CustomDialog, setting only the non-empty
        /// title, content and buttons. Once the user chooses, it shows the spinner if either button
        /// has an action and runs the chosen button's action on a new thread.
        /// </summary>
        private void  ShowDialog(String title, String content, String btn0, System.Action action0, String btn1, System.Action action1, int setBtnDefault)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(async () =>
            {
                BringoutUI();
                if (progressRingDialog != null)
                {
                    progressRingDialog.Hide();
                    FrameworkElement fe = progressRingDialog as FrameworkElement;
                    DependencyObject obj = fe.Parent;
                    obj?.SetValue(ContentPresenter.ContentProperty, null);
                }

                if (cd != null)
                {
                    cd.Hide();
                    FrameworkElement fe = cd as FrameworkElement;
                    DependencyObject obj = fe.Parent;
                    obj?.SetValue(ContentPresenter.ContentProperty, null);
                }

                cd = new CustomDialog();
                cd.Owner = FormHandler.GetInstance()?.GetCurrentShowWindow();

                if (!String.IsNullOrEmpty(title))
                {
                    cd.SetTitle(title);
                }

                if (!String.IsNullOrEmpty(content))
                {
                    cd.SetContent(content);
                }

                if (!String.IsNullOrEmpty(btn0))
                {
                    cd.SetButton(0, btn0);
                }

                if (!String.IsNullOrEmpty(btn1))
                {
                    cd.SetButton(1, btn1);
                }

                cd.SetDefault(setBtnDefault);

                FrameworkElement newDialogElement = cd as FrameworkElement;
                DependencyObject newDialogParent = newDialogElement.Parent;
                newDialogParent?.SetValue(ContentPresenter.ContentProperty, null);

                BringoutUI();
                
                MISC.ClosePreviousPopup();

                await cd.ShowWaitDialog();

                // The spinner is shown even when the chosen button has no action, as long as the
                // other button has one.
                if (action0 != null || action1 != null)
                {
                    progressRingDialog.ShowWaitDialog(LanguageLibrary.FindResourceString("PleaseWait"), 0, FormHandler.GetInstance()?.GetCurrentShowWindow());
                }

                switch (cd.actionIndex)
                {
                    case 0:
                        if (!String.IsNullOrEmpty(btn0) && action0 != null)
                        {
                            Thread t = new Thread(() => {
                                action0();
                            });
                            t.Start();
                        }
                        break;
                    case 1:
                        if (!String.IsNullOrEmpty(btn1) && action1 != null)
                        {
                            Thread t = new Thread(() => {
                                action1();
                            });
                            t.Start();
                            
                        }
                        break;
                }
            });
        }
        /// <summary>
        /// Logs every toast request at Error level. When the process was not started by a toast
        /// activation, it removes and then re-adds OnToastActivated so that only one subscription
        /// exists, and queues the toast on the dispatcher. Otherwise it only logs.
        /// </summary>
        private void ShowToast(string tag, string title, string content, ToastButtonEx tbe1, ToastButtonEx tbe2)
        {
            Logger.LogLine(LogLevel.Error, String.Format("{0} {1}, tag={2}, title={3}, content={4}, tbe1.toastMsg={5}, tbe2.toastMsg={6}", this.GetType().Name, MethodInfo.GetCurrentMethod().Name, tag, title, content, tbe1?.toastMsg, tbe2?.toastMsg));

            if (!ToastNotificationManagerCompat.WasCurrentProcessToastActivated())
            {
                ToastNotificationManagerCompat.OnActivated -= OnToastActivated;
                ToastNotificationManagerCompat.OnActivated += OnToastActivated;

                System.Windows.Application.Current.Dispatcher.BeginInvoke(() => {
                    ToastHandler.GetInstance()?.ShowToast(tag, title, content, tbe1, tbe2);
                });
            }
            else
            {
                Logger.LogLine(LogLevel.Error, String.Format("{0} {1} ToastNotificationManagerCompat.WasCurrentProcessToastActivated() return false", this.GetType().Name, MethodInfo.GetCurrentMethod().Name));
            }

            
        }

        /// <summary>
        /// Takes monitors from the front of a fresh queue until one has a stored
        /// "&lt;name&gt;.json" that loads and a service tag not yet recorded. That file becomes
        /// importedSettings, and the user is asked or a stored answer is used before it returns.
        /// Monitors after it stay in infos for the Loop calls that follow. If no monitor qualifies,
        /// the running flag is cleared.
        /// </summary>
        private void FindMonitorModelJsonExist()
        {

            MonitorInfo[] monitorInfos = MISCEX.GetMonitorInfos();
            if (monitorInfos != null)
            {
                this.infos = new List<MonitorInfo>(monitorInfos);
                if (this.infos != null && this.infos.Count > 0)
                {
                    while (this.infos.Count > 0)
                    {
                        processInfo = this.infos[0];
                        this.infos.RemoveAt(0);
                        if (MonitorModelJsonExist(processInfo))
                        {
                            DDMAppSettings das = null;
                            DDMUserSettings dus = null;
                            DDMMonitorSettings dms = null;
                
                            string progressDataDir = Path.Combine(ProgramDataHandler.UserProfilePth, "ApplicationSettingsImport");
                            string monitorSettingsjson = Path.Combine(progressDataDir, processInfo.name + ".json");
                            if (DDMSettings.getSettingsforImport(monitorSettingsjson, ref das, ref dus, ref dms))
                            {
                                string serviceTag = new EDIDParser().GetServiceTag(processInfo.edid);

                                if (!serviceTagInModelImportTxt(processInfo))
                                {
                                    importedSettings = new DDMSettings(das, dus, dms);
                                    bool importModelWithoutPrompt = DDMMonitorSettings.isApplicationSettingsImportDoNotPrompt(importedSettings.MonitorSettings.Model, "");
                                    // With prompts on, a stored answer is used when prompting is
                                    // off for the model, and otherwise the user is asked. With
                                    // prompts off, the import goes ahead as yes.
                                    if (isImportRequirePermission)
                                    {
                                        if (importModelWithoutPrompt)
                                        {
                                            bool yesOrNo = DDMMonitorSettings.isApplicationSettingsImportYesOrNo(processInfo.name, "");
                                            HasNotifiedTheSameServiceTag(yesOrNo);

                                        }
                                        else
                                        {
                                            string msg = LanguageLibrary.FindResourceString("ApplicationSettingsANewMonitorisDetected");
                                            msg = msg + "\r\n" + LanguageLibrary.FindResourceString("ApplicationSettingsDoYouWantToImportForEaseUse");
                                            msg= msg?.Replace("xxxx", processInfo.name);

                                            ShowApplicationSettingsImportDoYouWantToImportForEaseOfUse(msg, processInfo);
                                        }
                                    }
                                    else
                                    {
                                        HasNotifiedTheSameServiceTag(true);
                                    }
                                    return;
                                }
                            }

                        }
                    }
                    bIsImportRunning = false;
                }
            }
        }


    }
}
