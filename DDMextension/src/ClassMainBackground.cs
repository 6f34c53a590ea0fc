/*
 * Runs the background side of the monitor-control app. A 2-second WinForms timer drives a
 * BackgroundWorker that polls the monitors over DDC/CI for changes made on the monitor itself and
 * forwards them to the UI. Each Windows display-settings event restarts a 2-second debounce timer;
 * its tick starts a thread that re-enumerates monitors through CheckReconnMonitor, then either
 * fully reloads or lightly updates the UI. Messages to the UI and other instances go through
 * ClassApp2AppCommunication, and UI requests come back through RecvFromUIEvent. The static flags
 * lockDisplaySettingsChanged, lockDDM_FWUpdating and IsRescan, plus lockUpdateMonitor, keep
 * polling, rescans and firmware-update locking from overlapping.
 */
namespace DDMExtension
{
    using System;
    using System.Diagnostics;
    using System.ComponentModel;
    using System.Drawing;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using System.Globalization;
    using System.Collections.Generic;

    using Microsoft.Win32;
    using DorreTia.Monitor;
    using DorreTia.UISetting;
    using DorreTia;
    using DorreTia.Communication;
    using DorreTia.Utility;
    using DorreTia.Data;
    using DDMextension.BackGroundWorker ; 
    using static DDMExtension.Utility.APIEX ; 
    using static DorreTia.Utility.NativeMethods ; 
    using static DDMExtension.Utility.MISCEX ; 
    using static DorreTia.Monitor.ClassVcpEngine ; 

    /// <summary>
    /// One instance is built with the startup form, but most state is static, so the timers, the
    /// worker and the flags are shared with the static handlers that use them.
    /// </summary>
    public class ClassMainBackground
    {
        /// <summary>
        /// Value passed as dwFlags to keybd_event to mark a key release instead of a press; it is
        /// copied into flag below.
        /// </summary>
        private const int KEYEVENTF_KEYUP = 2;

        /// <summary>
        /// Win32 keybd_event, resolved only from System32, synthesises one keyboard event;
        /// releaseKeyBoard uses it to let go of hotkey keys.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "keybd_event", CharSet = System.Runtime.InteropServices.CharSet.Auto, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        [System.Runtime.InteropServices.DefaultDllImportSearchPaths(System.Runtime.InteropServices.DllImportSearchPath.System32)]
        private static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);

        public static Boolean AppActive = false; //APP有Active: true. 無Active: false
        /// <summary>
        /// Runs MainService_DoWork off the UI thread; startService launches it only when it is
        /// idle, so at most one polling pass runs at a time.
        /// </summary>
        public static BackgroundWorker MainService = new BackgroundWorker();
        /// <summary>
        /// Ticks every 2000 ms (set in the constructor) and asks startService for a polling pass
        /// unless a rescan or firmware lock holds lockDisplaySettingsChanged.
        /// </summary>
        private static System.Windows.Forms.Timer myTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Ticks once a minute (60 × 1000 ms) to add one to today's screen-time counter in the
        /// registry.
        /// </summary>
        private static System.Windows.Forms.Timer Screen_Timer = new System.Windows.Forms.Timer();
        public Int32 VCPE7Value;
        public static Boolean reConnMonitor = false;
        private static Int32 sec = 2;
        private static byte[] stackCmds = null;
        /// <summary>
        /// Status values sent with ChangeDDMStatus to the UI and other instances; only Ready lets
        /// MainService_DoWork call OSDChange.
        /// </summary>
        public enum MainBackgroundStatus
        {
            Ready = 1,
            Processing = 2,
            Disconnect = 3,
            NotFound = 4,
            FWUpdating = 5
        }

        /// <summary>
        /// Starts as Processing, so no OSD polling happens until a reload with at least one
        /// monitor, or changeStatus, sets it to Ready.
        /// </summary>
        public MainBackgroundStatus status { get; private set; } = MainBackgroundStatus.Processing;
        public int Brightness = 0;
        public int BrightnessMax = 0;
        public int Contrast = 0;
        public int ContrastMax = 0;
        public int vcpVideoInput = 0;
        public int usbAssociation = 0;
        public int ColorSpace = 0;

        private DorreTia.Utility.VCPCacheHandler vcpCache = new DorreTia.Utility.VCPCacheHandler();
        private DDMextension.Utility.VCPStatusChangeHandler vcpHandler = new DDMextension.Utility.VCPStatusChangeHandler();
        /// <summary>
        /// lockUpdateMonitor serialises DisplaySettingsChanged, LockDDM, the flag change in
        /// UnLockDDM and ForceRescan, so these rescans and the firmware-update lock do not run over
        /// each other.
        /// </summary>
        private DDMExtension.Utility.RegistryWatcher rw = new DDMExtension.Utility.RegistryWatcher(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\ICM\ProfileAssociations\Display\{4d36e96e-e325-11ce-bfc1-08002be10318}"); private static object lockUpdateMonitor = new object();
        /// <summary>
        /// Held by CheckPxPModeChange and CheckPxPSourceChange respectively while each sets up its
        /// worker thread.
        /// </summary>
        private static object lockCheckPXPMode = new object() ;
        private static object lockCheckPBPSource = new object() ; 
        /// <summary>
        /// With a 300 ms step, the 3000 ms tolerance gives times = 3000 / 300 = 10 steps.
        /// </summary>
        private static Int32 GetToleranceTime = 3000; // in milliseconds
        private static Int32 interval = 300;
        private static Int32 times = GetToleranceTime / interval;

        /// <summary>
        /// Registry subkey under which the per-day screen-time counters are kept;
        /// LastUsedMonitorInfo is read and written under the same path.
        /// </summary>
        private string MKey = @"DDMSettings\";

         
        /// <summary>
        /// Last seen PIP/PBP mode per monitor DeviceID; CheckPxPModeChange compares against it and
        /// then replaces it with a fresh snapshot.
        /// </summary>
        private Dictionary<string , Int32>  PxPModeDic = new Dictionary<string, int>();
        /// <summary>
        /// Last seen source list per monitor DeviceID; CheckPxPSourceChange compares the selected
        /// monitor against it and then rebuilds it from full-access monitors only.
        /// </summary>
        private Dictionary<string, Int32[]> PxPSourceDic = new Dictionary<string, Int32[]>();
        /// <summary>
        /// False while CheckLimitedSWMonitor is probing; OSDChange and CheckReconnMonitor start a
        /// new probe only when it is true.
        /// </summary>
        private bool CheckLimitedSWFinish = true ;

        /// <summary>
        /// Counts stored after a full reconnect; preUSBct is compared with the current USB count
        /// when deciding whether the screens are unchanged.
        /// </summary>
        public static Int32 preDDCCIct = 0;
        public static Int32 preUSBct = 0;
        /// <summary>
        /// Set when CheckReconnMonitor takes the full ConnMonitor path; DisplaySettingsChanged then
        /// reloads the UI, and reInitAllMonitor and ForceRescan clear it.
        /// </summary>
        public static Boolean IsRescan = false;
        /// <summary>
        /// Set when ChangetoLimitedSW demotes a full-access monitor; the next unchanged-screens
        /// pass re-tests DDC/CI and returns Reload, and the end of DisplaySettingsChanged clears
        /// it.
        /// </summary>
        public static Boolean IsDDCCIONOFF = false;
        private static bool bStopService = false;
        /// <summary>
        /// While true, the polling tick and the worker skip OSD polling; it is held for the length
        /// of a rescan or while LockDDM runs.
        /// </summary>
        public static bool lockDisplaySettingsChanged = false;
        /// <summary>
        /// True from LockDDM until UnLockDDM; DisplaySettingsChanged does nothing and ForceRescan
        /// returns false while it is set.
        /// </summary>
        public static bool lockDDM_FWUpdating = false;
        /// <summary>
        /// Raised as soon as Windows reports a display change and lowered at the end of a completed
        /// DisplaySettingsChanged pass; read through IsDuringDisplayChange.
        /// </summary>
        public static bool bDuringSystemEventsDisplayChange = false;
        /// <summary>
        /// Debounce timer: every display-settings event restarts its 2000 ms countdown, and its
        /// tick starts the rescan thread.
        /// </summary>
        private static System.Windows.Forms.Timer DisplaySettingChangeTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// dwFlags for keybd_event, holding the key-up value so releaseKeyBoard only ever releases
        /// keys.
        /// </summary>
        private byte flag = KEYEVENTF_KEYUP;
        public Boolean Isinit = false;
        /// <summary>
        /// Whether background timers and hooks are running; CheckReconnMonitor calls
        /// StartBackgroundTimer or StopBackgroundTimer only when this flips, so neither runs twice
        /// in a row from there.
        /// </summary>
        public Boolean IsEventDelegate = false;
        /// <summary>
        /// source issues token, which the rescan checks through CheckCancel; cancelling source on a
        /// new debounce tick stops a rescan still in progress.
        /// </summary>
        private CancellationTokenSource source = new CancellationTokenSource();
        private CancellationToken token;

        /// <summary>
        /// VCP codes pulled from one monitor's change stack during an OSDChange pass; duplicates
        /// are skipped and the list is cleared after each monitor.
        /// </summary>
        private static List<byte> osdchangeVCP = new List<byte>();
        private static ApplicationStartUp mainForm;
        /// <summary>
        /// Last telemetry device snapshot; reInitAllMonitor sends a DeviceTypeConnected event when
        /// this is null or the connected set differs from it.
        /// </summary>
        private DorreTia.Data.TelemEventData.DeviceTypeConnected deviceTypeConnected = null;

        /// <summary>
        /// Thread running DisplaySettingsChanged; ConnectTimerEventProcessor checks whether it is
        /// still alive before starting another.
        /// </summary>
        private Thread thDisplaySettingChange;
        private DDMextension.BackGroundWorker.D_FileChangeService fileChangeService;
        public static MainBackgroundStatus NotifyIconStatus = MainBackgroundStatus.NotFound;
        private delegate bool StateChecker();
        /// <summary>
        /// Reports whether the polling worker is in the middle of a pass.
        /// </summary>
        private static StateChecker stillWorking = delegate { return MainService.IsBusy; };
        /// <summary>
        /// Wires the polling worker and its 2-second and one-minute timers, creates the monitor
        /// controller singleton, subscribes to UI requests and to Windows display and session
        /// events, and gives the debounce timer its handler and interval without starting it.
        /// </summary>
        public ClassMainBackground(ApplicationStartUp _mainForm)
        {

            mainForm = _mainForm;

            //Background
            MainService.DoWork += new DoWorkEventHandler(MainService_DoWork);
            MainService.RunWorkerCompleted += new RunWorkerCompletedEventHandler(MainService_RunWorkerCompleted);
            MainService.WorkerSupportsCancellation = true;
            myTimer.Tick += new EventHandler(TimerEventProcessor);
            myTimer.Interval = 2000;
            myTimer.Start();
            Screen_Timer.Tick += new EventHandler(ScreenTimerEventProcessor);
            Screen_Timer.Interval = 1000 * 60;
            Screen_Timer.Start();

            // Created here so the handlers in this class find the controller through
            // GetInstance().
            DorreTia.Monitor.ClassMonitorControllerBase.CreateInstance();


            // UI requests arrive in RecvFromUIEvent, which writes its answer into the response
            // passed by reference.
            DorreTia.MessageBroker.RecieveRequestEvent += RecvFromUIEvent;

            //Start Register DisplaySettingsChanged event
            initEvents();

            // Handler and interval only; the timer is started and restarted by
            // TurnOnDisplaySettingsChangedTimer.
            DisplaySettingChangeTimer.Tick += new EventHandler(ConnectTimerEventProcessor);
            DisplaySettingChangeTimer.Interval = 2000;
        }

        /// <summary>
        /// Stops the polling and screen-time timers and tears down hooks and the power-nap, USB
        /// auto-switch and DCM watchers. The work runs through mainForm.Invoke so the WinForms
        /// timers are touched on the UI thread; Invoke passes an exception from the delegate back
        /// here, where it is logged.
        /// </summary>
        public void StopBackgroundTimer()
        {
            try
            {
                mainForm.Invoke(new MethodInvoker(() =>
                 {
                     myTimer.Stop();
                     Screen_Timer.Stop();
                     mainForm.UnHooks();
                    DDMExtension.Utility.ClassPowerNap.UnregisterTimer();
                     DDMextension.BackGroundWorker.ClassAutoSwitchUSBService.UnregisterTimer();
                     DDMextension.Utility.DCMStatusHandler.GetInstance()?.DeInitRegistryWatcher();
                 }));
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Error, "[StopBackgroundTimer]" + ex.ToString());
            }
        }

        /// <summary>
        /// Reverse of StopBackgroundTimer, also on the UI thread; hooks are removed before
        /// InitHooks so they are reinstalled from a clean state. Errors are caught inside the
        /// delegate.
        /// </summary>
        public void StartBackgroundTimer()
        {
            mainForm.Invoke(new MethodInvoker(() =>
            {
                try
                {
                    myTimer.Start();
                    Screen_Timer.Start();
                    mainForm.UnHooks();
                    mainForm.InitHooks();
                    DDMextension.BackGroundWorker.ClassAutoSwitchUSBService.RegisterTimer();
                    DDMextension.Utility.DCMStatusHandler.GetInstance()?.InitRegistryWatcher();
                    HotkeySetting hotkeySetting = null;
                    // The power-nap timer is registered once if any monitor has bit 0 set in its
                    // stored power-nap value; the loop stops at the first such monitor. E.g.
                    // stored values 0 and 3 register it on the second monitor, since 3 & 1 = 1.
                    for (int monitorIdx = 0; monitorIdx < ClassMonitorControllerBase.GetInstance().MonitorInfos.Length; monitorIdx++)
                    {
                        hotkeySetting = DorreTia.UISetting.ClassInputSelect.GetInstance().GetInputSelectSetting(ClassMonitorControllerBase.GetInstance().MonitorInfos[monitorIdx]).hotkeySetting;
                        if ((DDMMonitorSettings.getPowerNap(hotkeySetting.dsp.model, hotkeySetting.dsp.serviceTag) & 1) > 0)
                        {
                            DDMExtension.Utility.ClassPowerNap.RegisterTimer();
                            break;
                        }
                    }
                }
                catch(Exception ex)
                {
                    Logger.LogLine(LogLevel.Error, "[StartBackgroundTimer]" + ex.ToString());
                }
            }));

        }

        /// <summary>
        /// Records the status locally before broadcasting it with the text; a null text throws at
        /// ToString, which is logged, leaving the local status changed but nothing sent.
        /// </summary>
        public void changeStatus(MainBackgroundStatus curstatus, string text)
        {
            try
            {
                SetDDMStatus(curstatus);
                CommunityDataStruct data = new CommunityDataStruct();
                data.AddVal( "Job" , (Byte)TargetJob.ChangeDDMStatus );
                data.AddVal( "Status" , curstatus ) ; 
                data.AddVal("Text" , text.ToString());

                // Broadcast to the UI and other instances in one package holding Job, Status and
                // Text.
                ClassApp2AppCommunication.GetInstance().Send(data);
            }
            catch(Exception ex)
            {
                Logger.LogLine(LogLevel.Error, "[changeStatus]" + ex.ToString());
            }
        }

        public void SetDDMStatus(MainBackgroundStatus curstatus)
        {
            status = curstatus;
            Logger.LogLine("[MainBackgorund SetDDMStatus]" + status.ToString(), LogLevel.Debug);
        }

        public MainBackgroundStatus GetDDMStatus()
        {
            return status;
        }

        public Boolean IsDuringDisplayChange()
        {
            Logger.LogLine("[IsDuringDisplayChange]" + bDuringSystemEventsDisplayChange.ToString(), LogLevel.Debug);
            return bDuringSystemEventsDisplayChange;

        }

        /// <summary>
        /// Polling tick: skipped while a rescan or firmware lock holds lockDisplaySettingsChanged.
        /// </summary>
        private void TimerEventProcessor(Object sender, EventArgs EventArgs)
        {
            if (!lockDisplaySettingsChanged) this.startService();

        }

        /// <summary>
        /// Adds one minute to today's counter when the controller has a monitor list; the value
        /// name is the en-US short date string, so it does not depend on the user's locale, and a
        /// missing value reads as 0.
        /// </summary>
        private void ScreenTimerEventProcessor(Object sender, EventArgs EventArgs)
        {
            if (ClassMonitorControllerBase.GetInstance().MonitorInfos != null)
            {
                try
                {
                    DateTime curDateTime = System.DateTime.Today;
                    string today = curDateTime.ToString("d", CultureInfo.GetCultureInfo("en-US"));
                    int time = (int)RegistryHandler.ReadRegistry(MKey, today, 0);
                    RegistryHandler.WriteRegistry(MKey, today, time + 1);
                    // Telemetry refreshes its screen-time figures only when the service exists;
                    // any failure in this tick is logged at debug level.
                    if (ApplicationStartUp.telemetryService != null)
                    {
                        ApplicationStartUp.telemetryService.UpdateTelemetryScreenTimeInfo();
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogLine(LogLevel.Debug, $"[Telemetry] ScreenTimer 1 minute event : {ex}");
                }
            }
        }

        /// <summary>
        /// AppActive is reset on every call. A pass starts only when the worker is idle, so ticks
        /// landing during a pass, including its 6-second sleep, are dropped rather than queued.
        /// </summary>
        public void startService()
        {
            AppActive = false;
            if (MainService.IsBusy)
            {
                return;
            }
            else
            {
                MainService.RunWorkerAsync();
                bStopService = false;
            }
        }

        /// <summary>
        /// Requests cancellation of the worker and marks bStopService; startService clears the mark
        /// when it launches the next pass.
        /// </summary>
        public void stopService()
        {
            MainService.WorkerSupportsCancellation = true;
            MainService.CancelAsync();
            bStopService = true;
        }

        /// <summary>
        /// Re-enumerates displays through the controller; CheckReconnMonitor compares the
        /// controller's lists read before and after this call.
        /// </summary>
        public void initialMonitor()
        {
            ClassMonitorControllerBase.GetInstance().initialMonitor();
        }

        /// <summary>
        /// Rebuilds the UI's view of all monitors: refreshes scale factors and telemetry EA data,
        /// packs the monitor list, selected index, resolutions, hotkey and DDM settings and config
        /// into one ReloadUI message, then sends ReloadUI_Fiinsh as a separate message after it.
        /// With no monitors only Job and MonitorCt 0 go out and the status is left as it was.
        /// </summary>
        public void reInitAllMonitor()
        {
            try
            {
                // Clears the rescan mark, since this reload is what the mark asked for.
                IsRescan = false;
                int iMonitorCt = 0;
                if (ClassMonitorControllerBase.GetInstance().MonitorInfos != null)
                    iMonitorCt = ClassMonitorControllerBase.GetInstance().MonitorInfos.Length;
                this.GetScaleFactor();
                try
                {
                    if ((ClassMonitorControllerBase.GetInstance().MonitorInfos != null) &&
                        (ClassMonitorControllerBase.GetInstance().MonitorInfos.Length != 0))
                    {
                        // EA telemetry entries are refreshed per index with model name, service
                        // tag and the stored active layout for that monitor's virtual desktop; a
                        // failure here is logged without stopping the reload.
                        TelemetryEAInfo.Initial();
                        if (ClassEASetting.TelemetryEAInfos.Count > 0)
                        {
                            for (int monitorId = 0; monitorId < ClassEASetting.TelemetryEAInfos.Count; monitorId++)
                            {
                                MonitorInfo monitor = DDMExtension.Utility.MISCEX.GetMonitorInfo(monitorId);
                                ClassEASetting.TelemetryEAInfos[monitorId].ModelName = ClassEASetting.getSpecificModelName(monitorId);
                                ClassEASetting.TelemetryEAInfos[monitorId].ServiceTag = ClassEASetting.getSpecificServiceTag(monitorId);
                                ClassEASetting.TelemetryEAInfos[monitorId].preActiveLayout = DDMMonitorSettings.getActiveLayout(ClassEASetting.getSpecificModelName(monitorId), ClassEASetting.getSpecificServiceTag(monitorId), ClassEASetting.getVirtualDesktopID(monitor.iMST, monitorId));
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    Logger.LogLine(LogLevel.Error, "[reInitAllMonitor] Init EA telemetry objects error. " + ex.ToString());
                }
                byte Job = (byte)DorreTia.Communication.TargetJob.ReloadUI;
                CommunityDataStruct cds = new CommunityDataStruct();
                // Job and count go first; the remaining entries are added only when at least one
                // monitor exists.
                ClassApp2AppCommunication.GetInstance().DataPackage("Job", Job, ref cds);
                ClassApp2AppCommunication.GetInstance().DataPackage("MonitorCt", iMonitorCt, ref cds);
                if (iMonitorCt > 0)
                {
                    try
                    {
                        // If the selected monitor is not full access, selection moves to the first
                        // full-access monitor, e.g. index 0 limited and index 2 full access gives
                        // 2; with none full access the index stays. Any exception, such as a
                        // selected index past the array, resets it to 0.
                        if ((ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx >= 0) &&
                            !(ClassMonitorControllerBase.GetInstance().MonitorInfos[ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx].bLimitedSW == LimitedSWType.fullaccess))
                        {
                            for (int index = 0; index < ClassMonitorControllerBase.GetInstance().MonitorInfos.Length; index++)
                            {
                                if (ClassMonitorControllerBase.GetInstance().MonitorInfos[index].bLimitedSW == LimitedSWType.fullaccess)
                                {
                                    Logger.LogLine(String.Format("default to the full access monitor, change CurrentMonitorIdx {0} to {1}", ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx.ToString(), index.ToString()), LogLevel.Debug);
                                    ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx = index;
                                    break;
                                }
                            }
                        }
                    }
                    catch
                    {
                        Logger.LogLine(LogLevel.Error, "default to the full access monitor, Fail, set to 0");
                        ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx = 0;
                    }
                    // Each entry is packed under the key name the receiving side looks up.
                    KeyValuePair<string, object> MonitorInfos = new KeyValuePair<string, object>("MonitorInfos", ClassMonitorControllerBase.GetInstance().MonitorInfos);
                    ClassApp2AppCommunication.GetInstance().DataPackage(MonitorInfos, ref cds);

                    KeyValuePair<string, object> iCurrentMonitorSelectIndex = new KeyValuePair<string, object>("iCurrentMonitorSelectIndex", ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx);
                    ClassApp2AppCommunication.GetInstance().DataPackage(iCurrentMonitorSelectIndex, ref cds);

                    KeyValuePair<string, object> Monitor_Resolutions = new KeyValuePair<string, object>("Monitor_Resolutions", ClassMonitorControllerBase.GetInstance().Monitor_Resolutions);
                    ClassApp2AppCommunication.GetInstance().DataPackage(Monitor_Resolutions, ref cds);

                    KeyValuePair<string, object> HotkeySettings = new KeyValuePair<string, object>("HotkeySettings", ClassHotkeySetting.GetInstance().HotkeySettings);
                    ClassApp2AppCommunication.GetInstance().DataPackage(HotkeySettings, ref cds);

                    KeyValuePair<string, object> ddmConfig = new KeyValuePair<string, object>("ddmConfig", ClassMonitorControllerBase.GetInstance().ddmConfig);
                    ClassApp2AppCommunication.GetInstance().DataPackage(ddmConfig, ref cds);

                    KeyValuePair<string, object> hkDDMSettings = new KeyValuePair<string, object>("hkDDMSettings", ClassDDMHotKeySetting.GetInstance().DDMHotKeySettings);
                    ClassApp2AppCommunication.GetInstance().DataPackage(hkDDMSettings, ref cds);

                    // Ready lets the worker start OSD polling on its next pass.
                    SetDDMStatus(MainBackgroundStatus.Ready);

                    MonitorInfo[] snList = ClassMonitorControllerBase.GetInstance().MonitorInfos;
                    // Telemetry is sent only when there is no earlier snapshot or the joined
                    // connection types, model names, service tags or monitor count string differ
                    // from it.
                    if (deviceTypeConnected == null || GetConnectedType(snList) != deviceTypeConnected.ConnectedType ||
                        GetDisplayAllModelName(snList) != deviceTypeConnected.DisplayModelname ||
                        GetAllDisplayServiceTag(snList) != deviceTypeConnected.DisplayServiceTag ||
                        iMonitorCt.ToString() != deviceTypeConnected.VideoPortInUsed)
                    {
                        deviceTypeConnected = new DorreTia.Data.TelemEventData.DeviceTypeConnected();

                        DDMExtension.DDMHandler.DDMHandler.GetInstance().TelemetryHandler.Send(EventTag.EventTag_DeviceTypeConnected, deviceTypeConnected);
                    }

                }
                // Sent whether or not monitors were found, so the UI also learns a count of 0.
                ClassApp2AppCommunication.GetInstance().Send(cds);

                // Tray info is refreshed before the finish message goes out.
                new DDMExtension.Utility.MISCEX().showReadyInfo2Notify();
                Logger.LogLine(LogLevel.Error, "Send MonitorInfo arry to UI Finish.");

                // A fresh package carries only the finish job, sent after the data package.
                cds = new CommunityDataStruct();
                Job = (byte)DorreTia.Communication.TargetJob.ReloadUI_Fiinsh;
                ClassApp2AppCommunication.GetInstance().DataPackage("Job", Job, ref cds);
                ClassApp2AppCommunication.GetInstance().Send(cds);
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Error, "[reInitAllMonitor]" + ex.ToString());
            }
        }

        /// <summary>
        /// Lighter refresh than reInitAllMonitor: sends the monitor list, selected index,
        /// resolutions and hotkeys under UpdateMonitorInfos, without reselecting a full-access
        /// monitor, without telemetry and without a finish message.
        /// </summary>
        public void UpdateMonitorInfos()
        {
            try
            {
                int iMonitorCt = 0;
                if (ClassMonitorControllerBase.GetInstance().MonitorInfos != null)
                    iMonitorCt = ClassMonitorControllerBase.GetInstance().MonitorInfos.Length;
                this.GetScaleFactor();

                byte Job = (byte)DorreTia.Communication.TargetJob.UpdateMonitorInfos;
                CommunityDataStruct cds = new CommunityDataStruct();
                ClassApp2AppCommunication.GetInstance().DataPackage("Job", Job, ref cds);
                ClassApp2AppCommunication.GetInstance().DataPackage("MonitorCt", iMonitorCt, ref cds);
                // With no monitors the message still goes out with MonitorCt 0, and the status is
                // not changed.
                if (iMonitorCt > 0)
                {
                    KeyValuePair<string, object> MonitorInfos = new KeyValuePair<string, object>("MonitorInfos", ClassMonitorControllerBase.GetInstance().MonitorInfos);
                    ClassApp2AppCommunication.GetInstance().DataPackage(MonitorInfos, ref cds);

                    KeyValuePair<string, object> iCurrentMonitorSelectIndex = new KeyValuePair<string, object>("iCurrentMonitorSelectIndex", ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx);
                    ClassApp2AppCommunication.GetInstance().DataPackage(iCurrentMonitorSelectIndex, ref cds);

                    KeyValuePair<string, object> Monitor_Resolutions = new KeyValuePair<string, object>("Monitor_Resolutions", ClassMonitorControllerBase.GetInstance().Monitor_Resolutions);
                    ClassApp2AppCommunication.GetInstance().DataPackage(Monitor_Resolutions, ref cds);

                    KeyValuePair<string, object> HotkeySettings = new KeyValuePair<string, object>("HotkeySettings", ClassHotkeySetting.GetInstance().HotkeySettings);
                    ClassApp2AppCommunication.GetInstance().DataPackage(HotkeySettings, ref cds);

                    SetDDMStatus(MainBackgroundStatus.Ready);

                }
                Logger.LogLine(LogLevel.Error, "Send UpdateMonitoInfo Event.");
                ClassApp2AppCommunication.GetInstance().Send(cds);
                new DDMExtension.Utility.MISCEX().showReadyInfo2Notify();
                Logger.LogLine(LogLevel.Error, "UpdateMonitorInfos to UI Finish.");
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Error, "[UpdateMonitorInfos]" + ex.ToString());
            }
        }




        /// <summary>
        /// Joins the connection types reported by TelemetryGetDataAPI with ", "; any exception
        /// yields an empty string.
        /// </summary>
        public string GetConnectedType(MonitorInfo[] mo)
        {
            try
            {
                DDMextension.Utility.TelemetryGetDataAPI GetData = new DDMextension.Utility.TelemetryGetDataAPI();
                return string.Join(", ", GetData.GetConnectedType().ToArray());
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Error, "[GetConnectedType]" + ex.ToString());
            }

            return "";
        }

        /// <summary>
        /// Joins each monitor's name with ", " in array order, e.g. two monitors give "A, B"; a
        /// null array gives an empty string.
        /// </summary>
        public string GetDisplayAllModelName(MonitorInfo[] mo)
        {
            try
            {
                List<string> lstDisplayModel = new List<string>();
                if (mo != null)
                    for (int i = 0; i < mo.Length; i++)
                    {
                        lstDisplayModel.Add(mo[i].name);
                    }
                return string.Join(", ", lstDisplayModel.ToArray());
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Error, "[GetDisplayAllModelName]" + ex.ToString());
            }

            return "";
        }

        /// <summary>
        /// Takes the second dot-separated part of each DeviceID, e.g. "x.ABC.y" gives "ABC". A
        /// DeviceID with no dot throws IndexOutOfRange, caught per monitor, and "None" is added so
        /// positions still line up with the model-name list.
        /// </summary>
        public string GetAllDisplayServiceTag(MonitorInfo[] mo)
        {
            try
            {
                List<string> lstDisplayServiceTag = new List<string>();
                if (mo != null)
                    for (int i = 0; i < mo.Length; i++)
                    {
                        try
                        {
                            string[] ParseSplitResult = mo[i].DeviceID.Split(@".", StringSplitOptions.None);
                            string sn = ParseSplitResult[1];
                            lstDisplayServiceTag.Add(sn);
                        }
                        catch
                        {
                            lstDisplayServiceTag.Add("None");
                        }
                    }

                return string.Join(", ", lstDisplayServiceTag.ToArray());
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Error, "[GetAllDisplayServiceTag]" + ex.ToString());
            }

            return "";
        }

        /// <summary>
        /// Forwards a VCP change to vcpHandler; max is 0 when the caller has none.
        /// </summary>
        public void OnVcpStatusChange(int monitorIndex, TargetJob job, VcpTypes vcptype, Int32 val, Int32 max = 0)
        {
            vcpHandler?.OnVcpStatusChange(monitorIndex, job, vcptype, val, max);
        }

        /// <summary>
        /// Broadcasts the new HDR state; CheckHDRMode calls it when the selected monitor's Windows
        /// HDR state flips.
        /// </summary>
        public void OnHDRModeChange(Boolean Enable)
        {
            CommunityDataStruct data = new CommunityDataStruct();
            data.AddVal("Job", (byte)DorreTia.Communication.TargetJob.OnHDRModeChange);
            data.AddVal("HDREnable", Enable);
            ClassApp2AppCommunication.GetInstance().Send(data);
        }

        /// <summary>
        /// Sends key-up events for the hotkey's Alt, Shift and Control flags and its key so none
        /// stays logically pressed; a key of -1 means no main key, and any failure is swallowed.
        /// </summary>
        private void releaseKeyBoard(HotkeyWinform hk)
        {
            try
            {
                if (hk.isAlt) keybd_event((byte)VK_MENU, 0, flag, 0); //釋放key
                if (hk.isShift) keybd_event((byte)VK_SHIFT, 0, flag, 0); //釋放key
                if (hk.isControl) keybd_event((byte)VK_CONTROL, 0, flag, 0); //釋放key
                if (hk.key != -1) keybd_event((byte)hk.key, 0, flag, 0); //釋放key
            }
            catch { }
        }

        /// <summary>
        /// Probes DDC/CI on a monitor that is not full access, passing the rescan token. On success
        /// it refreshes KVM model support, runs a full reInitAllMonitor and tells the UI the reload
        /// finished. Returns true only on a successful connection; failures and exceptions return
        /// false.
        /// </summary>
        public Boolean CheckLimitedSWMonitor(MonitorInfo mo, int idx)
        {
            try
            {
                Boolean isSuccess = false;
                // Held false for the whole probe so OSDChange and CheckReconnMonitor do not start
                // a second one; it is set back to true even when the connect throws.
                CheckLimitedSWFinish = false;
                try
                {
                    isSuccess = ClassMonitorControllerBase.GetInstance().ConnDDCCIWithSpecifyMonitor(token, mo, idx);
                    if (isSuccess)
                    {
                        Logger.LogLine(String.Format("[CheckLimitedSWMonitor] mo:{0}, check connection success, turn to full access.", idx), LogLevel.Debug);
                        KvmAPI.IsNetworkKVMSupportModelChange();
                        reInitAllMonitor();
                        ClassMessage.sendMessage2WPF(TargetJob.ReLoadUIFinish, 0, 0, null);
                    }
                    else
                        Logger.LogLine(String.Format("[CheckLimitedSWMonitor] mo:{0}, check connection fail.", idx), LogLevel.Debug);
                }
                catch (Exception ex)
                {
                    Logger.LogLine(String.Format("[CheckLimitedSWMonitor] exception:{0}", ex.ToString()), LogLevel.Debug);
                }

                CheckLimitedSWFinish = true;
                if (isSuccess) return true;
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Error, "[CheckLimitedSWMonitor]" + ex.ToString());
            }
            return false;
        }

        /// <summary>
        /// Re-enumerates monitors and decides how much to redo. Unchanged screens only get fresh
        /// physical handles, limited-monitor probes, an HDR check and a handle update; otherwise
        /// the SDK is disconnected, the UI closed and ConnMonitor run from scratch. Returns Reload
        /// when the UI needs a full reload, ComposeUpdateUI for a lighter update, and Invalid as
        /// soon as CheckCancel sees a cancelled token; an exception is logged and returns
        /// ComposeUpdateUI.
        /// </summary>
        public ClassMonitorControllerBase.ConnectStatus CheckReconnMonitor(Boolean forceRescan = false)
        {
            try
            {
                Logger.LogLine(LogLevel.Error, "Start CheckReconnMonitor");
                int cddciidx = 0, cusbidx = 0, pddciidx = 0, pusbidx = 0;
                // Remembers the selected monitor by DeviceID, since indexes can shift after
                // re-enumeration; it is restored near the end.
                int curMonitorIdx = ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx;
                String curMonitorDeviceID = "";
                MonitorInfo[] curMonitorInfos = ClassMonitorControllerBase.GetInstance().MonitorInfos;
                if (curMonitorInfos != null && curMonitorIdx < curMonitorInfos.Length)
                {
                    curMonitorDeviceID = curMonitorInfos[curMonitorIdx].DeviceID;
                }

                //check Monitors Status
                int preAllScreensCt = (int)ClassMonitorControllerBase.GetInstance().MonitorCount;
                // Device IDs are copied into preID before initialMonitor runs, so they can be
                // compared with the list read after it.
                List<NativeStructures.DISPLAY_DEVICE> preMonitorsDevice = ClassMonitorControllerBase.GetInstance().DeviceList;
                List<String> preID = new List<String>();

                for (int i = 0; i < preMonitorsDevice.Count; i++)
                {
                    preID.Add(preMonitorsDevice[i].DeviceID);
                }

                List<IntPtr> preIntPtr = ClassMonitorControllerBase.GetInstance().monitorList;
                // Re-enumerates displays; everything read from the controller after this describes
                // the new state.
                initialMonitor();

                int curAllScreensCt = (int)ClassMonitorControllerBase.GetInstance().MonitorCount;
                List<NativeStructures.DISPLAY_DEVICE> curMonitorsDevice = ClassMonitorControllerBase.GetInstance().DeviceList;
                List<String> curID = new List<String>();
                for (int i = 0; i < curMonitorsDevice.Count; i++)
                {
                    curID.Add(curMonitorsDevice[i].DeviceID);
                }

                List<IntPtr> curIntPtr = ClassMonitorControllerBase.GetInstance().monitorList;

                if (CheckCancel("CheckCancel1"))
                    return ClassMonitorControllerBase.ConnectStatus.Invalid;

                Logger.LogLine(LogLevel.Debug, "pass CheckCancel1");

                // Screens count as the same only if the counts match, the device IDs match
                // position by position, and every device in CurMonitorsDevice appears in the new
                // ID list; e.g. old [A, B] against new [B, A] counts as different.
                Boolean isScreensSame = true;
                Logger.LogLine(LogLevel.Debug, "preAllScreensCt:" + preAllScreensCt + "  curAllScreensCt:" + curAllScreensCt);
                if (preAllScreensCt == curAllScreensCt)
                {
                    Logger.LogLine(LogLevel.Debug, "curID:" + curID.Count + "  preID:" + preID.Count);
                    if (curID.Count != preID.Count) 
                    {
                        isScreensSame = false;
                    }

                    if (isScreensSame)
                    {
                        for (int i = 0; i < preID.Count; i++)
                        {
                            Logger.LogLine(string.Format("preID{0}: {1}", i, preID[i]), LogLevel.Debug);
                            Logger.LogLine(string.Format("curID{0}: {1}", i, curID[i]), LogLevel.Debug);
                            if (curID[i] != preID[i])
                            {
                                isScreensSame = false;
                                i = preID.Count;
                            }
                        }

                    }

                    Logger.LogLine(LogLevel.Debug, "preID & cur same:" + isScreensSame);
                    if (isScreensSame)
                    {
                        // Even with matching ID lists, a known monitor device missing from the new
                        // list marks the screens as changed.
                        List<NativeStructures.DISPLAY_DEVICE> monitorsDevice = ClassMonitorControllerBase.GetInstance().CurMonitorsDevice;
                        Logger.LogLine(string.Format("monitorsDevice ct: {0}", monitorsDevice.Count), LogLevel.Debug);
                        for (int i = 0; i < monitorsDevice.Count; i++)
                        {
                            bool bsamedevice = false;
                            for (int j = 0; j < curID.Count; j++)
                            {
                                if (monitorsDevice[i].DeviceID == curID[j])
                                {
                                    bsamedevice = true;
                                    break ;
                                }
                            }

                            if (!bsamedevice)
                            {
                                isScreensSame = false;
                                break;
                            }
                        }
                        Logger.LogLine(LogLevel.Error, string.Format("DISPLAY_DEVICE not match.")); 
                    }
                }

                CommunityDataStruct cds = new CommunityDataStruct();

                // usbCt is fixed at 0, so the USB part of the test below passes only while
                // preUSBct is 0, and a full reconnect stores 0 into it.
                int usbCt = 0;
                cusbidx = usbCt;
                Logger.LogLine(LogLevel.Error, string.Format("preScreensCt:{0}, curAllScreensCt:{1}, same:{2}", preAllScreensCt, curAllScreensCt, isScreensSame));

                Logger.LogLine(LogLevel.Error, string.Format("isUSBPassthroughFirst:{0} preUSBct:{1}, currUSPct:{2}", ClassVcpEngine.isUSBPassthroughFirst, preUSBct, cusbidx));

                Logger.LogLine(LogLevel.Error, string.Format("IsRescan:{0}, forceRescan:{1}", IsRescan, forceRescan));
                Boolean IsUpdateInfo = false ;
                if (CheckCancel("CheckCancel2"))
                    return ClassMonitorControllerBase.ConnectStatus.Invalid;
                Logger.LogLine(LogLevel.Debug, "pass CheckCancel2");
                // Light path: no pending or forced rescan, same screen count, same devices and
                // same USB count.
                if (!IsRescan && !forceRescan && preAllScreensCt == curAllScreensCt && isScreensSame != false && preUSBct == cusbidx)
                {
                    if (CheckCancel("update IntPrt"))
                        return ClassMonitorControllerBase.ConnectStatus.Invalid;
                    Logger.LogLine(LogLevel.Error, "update IntPrt");

                    List<NativeStructures.DISPLAY_DEVICE> monitorsDevice = ClassMonitorControllerBase.GetInstance().CurMonitorsDevice;
                    Logger.LogLine(LogLevel.Error, "monitorsDevice[i].LEN:" + monitorsDevice.Count);
                    Logger.LogLine(LogLevel.Error, "curID[i].LEN:" + curID.Count);
                    for (int i = 0; i < monitorsDevice.Count; i++)
                    {
                        Logger.LogLine(LogLevel.Error, "monitorsDevice[i].DeviceID:" + monitorsDevice[i].DeviceID);
                    }
                    for (int i = 0; i < curID.Count; i++)
                    {
                        Logger.LogLine(LogLevel.Error, "curID[i]:" + curID[i]);
                    }
                    // fill MonitorInfo IntPtr
                    // Because DDCCI is on or off, curID.Count maybe < monitorsDevice.Count
                    for (int i = 0; i < monitorsDevice.Count; i++)
                    {
                        for (int j = 0; j < curID.Count; j++)
                        {
                            if (monitorsDevice[i].DeviceID == curID[j])
                            {
                                // MonitorInfos[i] is paired with monitorsDevice[i] by index, and
                                // its new handle comes from the position of the same DeviceID in
                                // the new list; setting j to curID.Count ends the search after the
                                // first match.
                                ClassMonitorControllerBase.GetInstance().MonitorInfos[i].PhysicalMonitor = curIntPtr[j];

                                Logger.LogLine(LogLevel.Error, "ClassMonitorControllerBase.GetInstance().MonitorInfos[i].bLimitedSW:" + ClassMonitorControllerBase.GetInstance().MonitorInfos[i].bLimitedSW);
                                Logger.LogLine(LogLevel.Error, "IsDDCCIONOFF:" + IsDDCCIONOFF);

                                // After a DDC/CI on/off change, a monitor left at none is
                                // re-tested by reading brightness with 3 retries; a successful
                                // read promotes it to full access, a failed one keeps none.
                                if (ClassMonitorControllerBase.GetInstance().MonitorInfos[i].bLimitedSW == LimitedSWType.none && IsDDCCIONOFF)
                                {
                                    int iGetVal = 0;
                                    int curVal = 0;
                                    bool vret = GetVCPwithHMonitor(ClassMonitorControllerBase.GetInstance().MonitorInfos[i].PhysicalMonitor, VcpTypes.brightness, ref iGetVal, ref curVal, 3);
                                    ClassMonitorControllerBase.GetInstance().MonitorInfos[i].bLimitedSW =
                                        vret ? LimitedSWType.fullaccess : LimitedSWType.none ;
                                }

                                j = curID.Count;
                            }
                        }
                    }
                    // Forces the Reload result so the UI picks up the changed access levels.
                    if (IsDDCCIONOFF)
                    {
                        IsUpdateInfo = true;
                    }

                    MonitorInfo[] monitorInfos = ClassMonitorControllerBase.GetInstance().MonitorInfos;
                    if (monitorInfos != null)
                    {
                        int nMon = monitorInfos.Length;
                        for (int index = 0; index < nMon; index++)
                        {
                            // Each limited monitor not driven through the SDK is probed again,
                            // unless a probe is already running or isMMSOn is set.
                            if ((monitorInfos[index].bLimitedSW == LimitedSWType.vcpinputselect
                                 || monitorInfos[index].bLimitedSW == LimitedSWType.none) &&
                                !monitorInfos[index].useSDK && CheckLimitedSWFinish
                                && !ClassVcpEngine.isMMSOn)
                            {
                                Logger.LogLine(String.Format("update IntPrt: mo:{0}, CheckLimitedSWMonitor",
                                    index), LogLevel.Debug);
                                CheckLimitedSWMonitor(monitorInfos[index], index);
                            }
                        }
                    }
                    // The HDR check reacts only to the selected monitor's transition, though it
                    // refreshes every monitor's HDR flag.
                    CheckHDRMode(ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx);
                    MonitorHandelUpdate();
                }

                else
                {
                    // Heavy path: the SDK link is dropped and the UI closed before ConnMonitor.
                    // IsRescan is set so DisplaySettingsChanged still reloads the UI even if an
                    // exception later turns the result into ComposeUpdateUI.
                    Logger.LogLine(LogLevel.Error, "[CheckReconnMonitor] Monitor Not Same. Do ConnMonitor.");
                    ClassVcpEngine.SDKDisconnect();
                    mainForm.closeUI();
                    changeStatus(MainBackgroundStatus.Processing, "Processing");
                    if (CheckCancel("CheckCancel3"))
                        return ClassMonitorControllerBase.ConnectStatus.Invalid;
                    Logger.LogLine(LogLevel.Debug, "pass CheckCancel3");
                    IsRescan = true;
                    // Connects with the rescan token; a cancel during the connect or an Invalid
                    // result ends the pass with Invalid.
                    ClassMonitorControllerBase.ConnectStatus connectStatus = ClassMonitorControllerBase.GetInstance().ConnMonitor(token);

                    if (CheckCancel("ConnMonitor") || connectStatus == ClassMonitorControllerBase.ConnectStatus.Invalid)
                        return ClassMonitorControllerBase.ConnectStatus.Invalid;

                    Logger.LogLine(LogLevel.Error, "ConnMonitor Done.");
                    // Records the counts this connection was made with for the next sameness test;
                    // both are 0 here.
                    preDDCCIct = cddciidx;
                    preUSBct = cusbidx;

                    // Error means no supported monitor: hotkeys are dropped, status becomes
                    // NotFound, other instances get ComposeDisconnect, and the background timers
                    // stop if they were running.
                    if (connectStatus == ClassMonitorControllerBase.ConnectStatus.Error)
                    {
                        //取消註冊hotkey
                        DDMextension.SeamlessKVM.RegisterSOLTARIXHotkey.GetInstance().UnRegisterAllDDMHotkeys(mainForm);
                        SetDDMStatus(MainBackgroundStatus.NotFound);
                        //通知其他DDM Instance 未偵測到支援之螢幕
                        CommunityDataStruct cClose = new CommunityDataStruct();
                        cClose.AddVal("Job", (byte)DorreTia.Communication.TargetJob.ComposeDisconnect);
                        cClose.AddVal("Conn", false); //disconnect

                        ClassApp2AppCommunication.GetInstance().Send(cClose);
                        if (IsEventDelegate)
                        {
                            IsEventDelegate = false;
                            StopBackgroundTimer();
                        }
                    }
                    else
                    {
                        //取消註冊hotkey
                        DDMextension.SeamlessKVM.RegisterSOLTARIXHotkey.GetInstance().UnRegisterAllDDMHotkeys(mainForm);
                        //註冊DDMhotkeys
                        DDMextension.SeamlessKVM.RegisterSOLTARIXHotkey.GetInstance().RegisterDDMHotkeys(mainForm);

                        if (!Isinit)
                        {
                            Isinit = true;
                        }

                        // Timers and hooks start only on the first successful connection after a
                        // stop, tracked by IsEventDelegate.
                        if (!IsEventDelegate)
                        {
                            IsEventDelegate = true;
                            StartBackgroundTimer();

                        }
                    }
                    if (CheckCancel("CheckCancel4") || connectStatus == ClassMonitorControllerBase.ConnectStatus.Invalid)
                        return ClassMonitorControllerBase.ConnectStatus.Invalid;

                    Logger.LogLine(LogLevel.Debug, "pass CheckCancel4");
                    if (CheckCancel("CheckCancel5"))
                        return ClassMonitorControllerBase.ConnectStatus.Invalid;
                    Logger.LogLine(LogLevel.Debug, "pass CheckCancel5");

                    // Every heavy pass that gets this far reports Reload, including the Error
                    // case.
                    IsUpdateInfo = true;
                    mainForm.SearchFinish();

                    bool hasLastUsedMonitor = false;
                    string monitorkey = @"DDMSettings\";
                    // LastUsedMonitorInfo is set to the first monitor's DeviceID when it is
                    // missing or names a monitor no longer connected; an existing match is left
                    // unchanged.
                    object lastUsedMonitorSN = RegistryHandler.ReadRegistry(monitorkey, "LastUsedMonitorInfo");
                    if (ClassMonitorControllerBase.GetInstance().MonitorInfos != null)
                    {
                        if (lastUsedMonitorSN == null)
                        {
                            Logger.LogLine(LogLevel.Debug, "[Registry] 'LastUsedMonitorInfo' key value is null. Set value:" + ClassMonitorControllerBase.GetInstance().MonitorInfos[0].DeviceID);
                            RegistryHandler.WriteRegistry(monitorkey, "LastUsedMonitorInfo", ClassMonitorControllerBase.GetInstance().MonitorInfos[0].DeviceID);
                        }
                        else 
                        {
                            foreach (var monitor in ClassMonitorControllerBase.GetInstance().MonitorInfos)
                            {
                                if (monitor.DeviceID.Equals(lastUsedMonitorSN.ToString()))
                                {
                                    hasLastUsedMonitor = true;
                                    Logger.LogLine(LogLevel.Debug, "[Registry] Last used monitor is existent. Restore 'LastUsedMonitorInfo' key value. Set value:" + monitor.DeviceID);
                                    break;
                                }
                            }

                            if (!hasLastUsedMonitor) 
                            {
                                Logger.LogLine(LogLevel.Debug, "[Registry] Last used monitor is nonexistent. Update 'LastUsedMonitorInfo' key value. Set value:" + ClassMonitorControllerBase.GetInstance().MonitorInfos[0].DeviceID);
                                RegistryHandler.WriteRegistry(monitorkey, "LastUsedMonitorInfo", ClassMonitorControllerBase.GetInstance().MonitorInfos[0].DeviceID);
                            }
                        }
            
                    }
                    KvmAPI.IsNetworkKVMSupportModelChange();
                }

                if (CheckCancel("CheckCancel6"))
                    return ClassMonitorControllerBase.ConnectStatus.Invalid;

                Logger.LogLine(LogLevel.Debug, "pass CheckCancel6");

                DDMExtension.Utility.MISCEX TWIYQSwitchHelper = new DDMExtension.Utility.MISCEX();
                // Checks extend mode for all monitors against the hotkey settings; both arguments
                // may be null when the singletons are missing.
                TWIYQSwitchHelper.checkAndSetExtendModeAll(ClassMonitorControllerBase.GetInstance()?.MonitorInfos, ClassHotkeySetting.GetInstance()?.HotkeySettings);

                DDMextension.BackGroundWorker.ClassAutoSwitchUSBService.GetInstance()?.InvalidateRegisterCallbackStatus( mainForm ) ; 

                MonitorInfo[] monitorInfosarry = ClassMonitorControllerBase.GetInstance().MonitorInfos;
                // Restores the selection by DeviceID; if the remembered monitor is gone the index
                // falls back to 0, e.g. a remembered DeviceID absent from [A, B] gives 0. With no
                // remembered ID the index is 0 as well.
                if (curMonitorDeviceID.Length > 0 && monitorInfosarry != null)
                {
                    Int32 CurrentMonitorIdx = 0;
                    for (int i = 0; i < monitorInfosarry.Length; i++)
                    {
                        if (monitorInfosarry[i].DeviceID == curMonitorDeviceID)
                        {
                            CurrentMonitorIdx = i;
                            i = monitorInfosarry.Length;
                        }
                    }

                    if (CurrentMonitorIdx != curMonitorIdx)
                    {
                        ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx = CurrentMonitorIdx;
                    }
                }
                else if (monitorInfosarry != null)
                {
                    ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx = 0;
                }

                if (CheckCancel("CheckCancel7"))
                    return ClassMonitorControllerBase.ConnectStatus.Invalid;
                Logger.LogLine(LogLevel.Debug, "pass CheckCancel7");

                int tmpCurrentMonitorIdx = ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx;

                // set useSDK
                if (!IsUpdateInfo && ClassMonitorControllerBase.GetInstance().MonitorInfos != null && ClassMonitorControllerBase.GetInstance().MonitorInfos[tmpCurrentMonitorIdx].useSDK)
                {
                    // Reached only when IsUpdateInfo stayed false, so only on the light path
                    // without a DDC/CI on/off change.
                    Boolean returnStatus = ClassVcpEngine.SDKConnect(ref ClassMonitorControllerBase.GetInstance().MonitorInfos[tmpCurrentMonitorIdx], false);
                    Logger.LogLine(LogLevel.Error, "TorritixMonitorSDK ConnectMonitorExStatus:" + returnStatus);
                }

                if (CheckCancel("CheckCancel8"))
                    return ClassMonitorControllerBase.ConnectStatus.Invalid;

                Logger.LogLine(LogLevel.Debug, "pass CheckCancel8");

                //Initial PxP Data
                CheckPxPSourceChange(ClassMonitorControllerBase.GetInstance()?.MonitorInfos);

                Int32 iReVal = 0;
                Int32 iMax = 0;
                ClassMonitorControllerBase.GetInstance().VcpSetCmd(tmpCurrentMonitorIdx, GetSetMode.Get, VcpTypes.inputSelect_E8, ref iReVal, ref iMax, 0, 0, true);
                ClassMonitorControllerBase.GetInstance().VcpSetCmd(tmpCurrentMonitorIdx, GetSetMode.Get, VcpTypes.PIP_BPIPMode, ref iReVal, ref iMax, 0, 0, true);
                GetScaleFactor();

                mainForm.SearchFinish();

                if (CheckCancel("Check done"))
                    return ClassMonitorControllerBase.ConnectStatus.Invalid;
                Logger.LogLine(LogLevel.Error, "Check done");

                // IsUpdateInfo is true after a heavy pass or after a DDC/CI on/off change on the
                // light path.
                if (IsUpdateInfo)
                    return ClassMonitorControllerBase.ConnectStatus.Reload;
                else
                    return ClassMonitorControllerBase.ConnectStatus.ComposeUpdateUI;
            }
            catch (System.Exception ex)
            {
                Logger.LogLine(LogLevel.Error, ex.ToString());
                return ClassMonitorControllerBase.ConnectStatus.ComposeUpdateUI;
            }
        }

        /// <summary>
        /// One polling pass: OSDChange runs only when no rescan holds the lock and the status is
        /// Ready. When RunBackground is set the pass then sleeps 6 s, keeping the worker busy so
        /// the 2-second ticks skip until it ends. Exceptions are swallowed so the pass always
        /// completes.
        /// </summary>
        private void MainService_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                int iMonitorCt = (int)ClassMonitorControllerBase.GetInstance().MonitorCount;
                if (!lockDisplaySettingsChanged)
                {
                    if (GetDDMStatus() == MainBackgroundStatus.Ready)
                    {
                        OSDChange();
                    }
                }
                if ((ClassApp2AppCommunication.GetInstance() != null) &&
                    ClassApp2AppCommunication.GetInstance().RunBackground)
                {
                    Thread.Sleep(6000);
                }
            }
            catch
            {
                // ignored
            }
        }

        private void MainService_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

        }

        /// <summary>
        /// Polls the monitors for changes made on the monitor itself. Each full-access monitor's
        /// new-control-value code is read; while that reads 2 the next code is pulled from the
        /// change stack into osdchangeVCP, 1 is written back and the value re-read, and each
        /// collected code then goes to GetChangeInfo. Limited monitors with retries left get a
        /// DDC/CI probe instead. PowerNap is notified at the end.
        /// </summary>
        public void OSDChange()
        {
            try
            {
                Boolean InvokeMethod = false;
                int iMonitorCt = 0;
                int iReVal = 0;
                int iMax = 0;
                int iSetVal = 0;
                int tryTimes = 1;
                MonitorInfo[] monitorInfos = ClassMonitorControllerBase.GetInstance().MonitorInfos;
                if (monitorInfos != null)
                {
                    // DCM status is refreshed once per pass, before the per-monitor loop.
                    DDMextension.Utility.DCMStatusHandler.GetInstance()?.InvalidateDCMStatus() ; 
                    iMonitorCt = monitorInfos.Length;
                    int curMonitorIdx = ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx;
                    for (int monitorIndex = 0; monitorIndex < iMonitorCt; monitorIndex++)
                    {
                        //Check DDCCI Control
                        if (monitorInfos[monitorIndex].bLimitedSW == LimitedSWType.fullaccess)
                        {
                            // tryTimes 1 allows two reads (at 1, then 0) before giving up,
                            // stopping early once the value is 1 or 2.
                            tryTimes = 1;
                            while (iReVal != 2 && iReVal != 1 && tryTimes >= 0)
                            {
                                InvokeMethod = ClassMonitorControllerBase.GetInstance().VcpSetCmd(monitorIndex, GetSetMode.Get, VcpTypes.newControlValue, ref iReVal, ref iMax, 0, 1, false);
                                tryTimes--;
                            }
                        }
                        else if (((monitorInfos[monitorIndex].bLimitedSW == LimitedSWType.vcpinputselect
                            || monitorInfos[monitorIndex].bLimitedSW == LimitedSWType.none)
                            && (monitorInfos[monitorIndex].iLimitedSWRetryTimes > 0) 
                            && !monitorInfos[monitorIndex].useSDK && CheckLimitedSWFinish)
                            && !ClassVcpEngine.isMMSOn)
                        {
                            Logger.LogLine(String.Format("mo:{0}, iLimitedSWRetryTimes:{1}, CheckLimitedSWMonitor",
                                monitorIndex, monitorInfos[monitorIndex].iLimitedSWRetryTimes), LogLevel.Debug);
                            // Each probe spends one retry, so a monitor that keeps failing is
                            // probed from here at most iLimitedSWRetryTimes more times.
                            monitorInfos[monitorIndex].iLimitedSWRetryTimes--;
                            CheckLimitedSWMonitor(monitorInfos[monitorIndex], monitorIndex);
                        }

                        // Draining loop: it ends when the re-read value is no longer 2 or a stack
                        // read fails. InvokeMethod holds the result of the last new-control-value
                        // read.
                        while (iReVal == 2 && InvokeMethod)
                        {
                            Boolean ret = ClassMonitorControllerBase.GetInstance().VcpSetCmd(monitorIndex, GetSetMode.Get, VcpTypes.StackingCommands, ref iReVal, ref iMax, 0, 0, true);
                            if (ret == false)
                            {
                                Logger.LogLine(LogLevel.Debug, "[OSDChange] ReadStack fail");
                                break;
                            }
                            else
                            {
                                // A code read twice in one drain is handled once.
                                if (!osdchangeVCP.Contains((byte)iReVal))
                                    osdchangeVCP.Add((byte)iReVal);
                                ClassMonitorControllerBase.GetInstance().VcpSetCmd(monitorIndex, GetSetMode.Set, VcpTypes.newControlValue, ref iSetVal, ref iMax, 1, 0, true);
                                ClassMonitorControllerBase.GetInstance().VcpSetCmd(monitorIndex, GetSetMode.Get, VcpTypes.newControlValue, ref iReVal, ref iMax, 0, 0, true);
                            }
                        }

                        foreach (byte vcp in osdchangeVCP)
                        {
                            GetChangeInfo(monitorIndex, vcp, monitorInfos[monitorIndex]);
                        }
                        osdchangeVCP.Clear();

                        // Reset so the next monitor's read loop starts from 0 instead of stopping
                        // at the previous monitor's 1 or 2.
                        iReVal = 0;
                    }

                }

                Boolean enableMimic = true;

                DDMExtension.Utility.PowerNap powerNap = DDMExtension.Utility.ClassPowerNap.GetInstance() ; 
                powerNap?.onOSDChange();
            }
            catch
            {
                // ignored
            }

        }


        /// <summary>
        /// Demotes each monitor matching info by name and DeviceID from full access to none and
        /// marks a DDC/CI on/off change; since that mark is set with every demotion, any demotion
        /// triggers reInitAllMonitor. Returns whether anything was demoted; a null info or no
        /// monitor list returns false.
        /// </summary>
        public Boolean ChangetoLimitedSW(MonitorInfo info)
        {
            Boolean isChange = false;
            try
            {
                MonitorInfo[] monitors = ClassMonitorControllerBase.GetInstance().MonitorInfos;
                if (monitors != null && info != null)
                {
                    int nMon = monitors.Length;
                    for (int i = 0; i < nMon; i++)
                    {
                        if (info.name == monitors[i].name && info.DeviceID == monitors[i].DeviceID
                            && ClassMonitorControllerBase.GetInstance().MonitorInfos[i].bLimitedSW == LimitedSWType.fullaccess)
                        {
                            Logger.LogLine(LogLevel.Error, "MonitorInfos_ddcciSuccess=>Fail DO_DisplaySettingsChanged_Thread");
                            ClassMonitorControllerBase.GetInstance().MonitorInfos[i].bLimitedSW = LimitedSWType.none;
                            IsDDCCIONOFF = true;
                            isChange = true;
                        }
                    }
                    if (isChange && (IsRescan || IsDDCCIONOFF))
                    {
                        reInitAllMonitor();
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Error, "[ChangetoLimitedSW] exception:" + ex.ToString());
            }
            return isChange; 
        }

        /// <summary>
        /// Handles one changed VCP code: some codes trigger side actions or are remapped, then the
        /// code is read back and, if the read succeeds, reported through OnVcpStatusChange with
        /// UpdateComposeUI. The 100 ms pause comes before any read, and exceptions are swallowed.
        /// </summary>
        private void GetChangeInfo(Int32 monitorIndex, byte vcp, MonitorInfo mo)
        {
            try
            {
                Thread.Sleep(100);
                Int32 iReVal = 0, iMax = 0;
                int curMonitorIdx = ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx;
                switch ((VcpTypes)vcp)
                {
                    case VcpTypes.inputSelect:
                        if (ClassMonitorControllerBase.GetInstance().MonitorInfos[monitorIndex].iMST)
                        {
                            iReVal = 0;
                            iMax = 0;
                            ClassMonitorControllerBase.GetInstance().VcpSetCmd(monitorIndex, GetSetMode.Get, VcpTypes.inputSelect, ref iReVal, ref iMax, 0, 0, true);
                            // Only the low byte of the input value is compared; the listed values
                            // send nothing, any other value tells the UI to refresh video-input
                            // status.
                            switch (iReVal & 0xFF)
                            {
                                case 15:
                                case 19:
                                case 23:
                                case 25:
                                case 26:
                                case 27:
                                case 28:
                                case 29:
                                case 30:
                                    break;
                                default:
                                    //表示候選沒有你
                                    ClassMessage.sendMessage2WPF(TargetJob.updateVideoInputStatus, 0, 0, null);
                                    break;
                            }
                        }
                        break;

                    case VcpTypes.rotation:
                        // A rotation is reported as a manual adjustment and passed to the OSD
                        // rotation handler.
                        MISCLibrary.SendAdjustedByManualEvent(monitorIndex);
                        DDMExtension.Utility.MISCEX niHaoMa = new DDMExtension.Utility.MISCEX() ; 
                        niHaoMa.onOSDRotated( monitorIndex ); 
                        break;
                    case VcpTypes.PIP_BPIPMode_Ext:
                    case VcpTypes.displayMode:
                    case VcpTypes.PPCombination:
                        // These codes are treated as HDMISignalIndex from here on: the read-back
                        // and the preset update below use that code instead.
                        vcp = (byte)VcpTypes.HDMISignalIndex;
                        break;
                    case VcpTypes.OSDRotate:
                        DDMExtension.Utility.MISCEX THANK_YOU_GIVE_YOU_A_PIG = new DDMExtension.Utility.MISCEX() ; 
                        THANK_YOU_GIVE_YOU_A_PIG.onOSDRotated( monitorIndex ); 
                        break;
                    case VcpTypes.DYAC:
                        iReVal = 0;
                        iMax = 0;
                        // Writes 79 to DYAC and reads it back; a result above 63 and at most 79 is
                        // stored as the monitor's preset mode.
                        DDMExtension.Utility.MISCEX.SetVCP( mo , VcpTypes.DYAC , 79 ) ; 
                        DDMExtension.Utility.MISCEX.GetVCP ( mo , VcpTypes.DYAC , ref iReVal, ref iMax ) ; 
                        if( iReVal <= 79 && iReVal > 63 )
                        {
                            ClassMonitorControllerBase.GetInstance().MonitorInfos[monitorIndex].ColorInfos.PresetMode = iReVal;
                        }
                        break;
                }

                // Only a rotation on the selected monitor asks the UI to reload monitor info.
                if ( monitorIndex == curMonitorIdx )
                {
                    switch ( ( VcpTypes )vcp )
                    {
                        case VcpTypes.rotation:
                                CommunityDataStruct cdataRotate = new CommunityDataStruct();
                                cdataRotate.AddVal("Job" , (byte)DorreTia.Communication.TargetJob.UpdateMonitorInfoEvent);
                                ClassApp2AppCommunication.GetInstance().Send( cdataRotate );
                                break;
                    }
                }


                // Read-back with 3 retries; iReVal and iMax from it feed the preset check and the
                // change report below.
                Boolean status = ClassMonitorControllerBase.GetInstance().VcpSetCmd(monitorIndex, GetSetMode.Get, (VcpTypes)vcp, ref iReVal, ref iMax, 0, 3, true);
                
                if (ClassMonitorControllerBase.GetInstance().MonitorInfos == null)
                    return;

                switch ((VcpTypes)vcp)
                {
                    case VcpTypes.brightness:
                    case VcpTypes.contrast:
                        // A max of 0 is treated as an incomplete read: after 500 ms one more read
                        // with one retry replaces the values.
                        if (iMax == 0)
                        {
                            //Delay 500ms then update
                            Thread.Sleep(500);
                            status = ClassMonitorControllerBase.GetInstance().VcpSetCmd(monitorIndex, GetSetMode.Get, (VcpTypes)vcp, ref iReVal, ref iMax, 0, 1, true);
                            Logger.LogLine(LogLevel.Error , string.Format($"[ReTry] OSDChange GetChangeInfo(): MonitorIdx:{monitorIndex}, MonitorName:{ClassMonitorControllerBase.GetInstance().GetCurrMonitorName()}, " +
                                           $"VcpCode: {(VcpTypes)vcp}, Val: {iReVal}, Max:{iMax}"));
                        }
                        break;
                }

                // PresetMode follows HDMISignalIndex unless the monitor both supports SHDR and has
                // HDR on, or follows DYAC when its value is above 63 and at most 79; the tray info
                // is refreshed afterwards.
                if (((VcpTypes)vcp == VcpTypes.HDMISignalIndex && !(mo.ColorInfos.bSupportSHDR && mo.ColorInfos.bHDROn)) || ((VcpTypes)vcp == VcpTypes.DYAC && iReVal <= 79 && iReVal > 63))
                {
                    mo.ColorInfos.PresetMode = iReVal;
                    DDMExtension.Utility.MISCEX TheOSDChangedIHateThanks = new DDMExtension.Utility.MISCEX();
                    TheOSDChangedIHateThanks.showReadyInfo2Notify();
                }


                //InvokeMethod.
                if (status)
                {
                    OnVcpStatusChange(monitorIndex, TargetJob.UpdateComposeUI, (VcpTypes)vcp, iReVal, iMax);
                    Logger.LogLine(LogLevel.Error , string.Format($"OSDChange InvokeMethod(): VcpCode: {vcp}, Val: {iReVal}, Max:{iMax}"));
                }
                else
                {
                    Logger.LogLine(LogLevel.Error, string.Format($"OSDChange InvokeMethod() get VCP fail. VcpCode: {vcp}, Val: {iReVal}, Max:{iMax}"));
                }
            }
            catch
            {
                // ignored
            }

        }

        /// <summary>
        /// Snapshots the PIP/PBP mode of each full-access monitor from its cached VCP values on a
        /// new thread, publishes OsdChange when the selected monitor's mode differs from the
        /// previous snapshot, and replaces PxPModeDic with the new snapshot. Monitors seen for the
        /// first time only seed the snapshot.
        /// </summary>
        private void CheckPxPModeChange(MonitorInfo[] infos)
        {
            lock (lockCheckPXPMode)
            {
                Logger.LogLine(LogLevel.Debug, "CheckPxPModeChange");
                Dictionary<string, Int32> newPxPModes = new Dictionary<string, Int32>();
                Int32 pxpMode = -1;
                Int32 data2 = -1;

                Thread PxPModeThread = new Thread(() =>
                {
                    try
                    {
                        if (infos == null || infos.Length == 0)
                            return;
                        int iCurrentMonitorSelectIndex = ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx;
                        // A selected index outside infos throws here; the catch logs it and the
                        // snapshot stays as it was.
                        string sCurrentMonitorSelectDeviceId = infos[iCurrentMonitorSelectIndex].DeviceID;
                        for (Int32 monitorIndex = 0; monitorIndex < infos.Length; monitorIndex++)
                            {
                                if (infos[monitorIndex].bLimitedSW == LimitedSWType.fullaccess)
                                {
                                    Logger.LogLine(LogLevel.Debug, "VCP GET PIPPBPMode");
                                    pxpMode = infos[monitorIndex].vcpValues.GetVCPValue(VcpTypes.PIP_BPIPMode).Now;
                                    Logger.LogLine(LogLevel.Debug, "GET Finish");

                                    if (newPxPModes.ContainsKey(infos[monitorIndex].DeviceID))
                                        newPxPModes[infos[monitorIndex].DeviceID] = pxpMode;
                                    else
                                        newPxPModes.Add(infos[monitorIndex].DeviceID, pxpMode);

                                    if (PxPModeDic.ContainsKey(infos[monitorIndex].DeviceID))
                                    {
                                        if (PxPModeDic[infos[monitorIndex].DeviceID] != pxpMode)
                                        {
                                            //Only update CurrentMonitor
                                            if (sCurrentMonitorSelectDeviceId == infos[monitorIndex].DeviceID)
                                            {
                                                Logger.LogLine(LogLevel.Debug, "KvmAPI.Publish_OnChange");
                                                KvmAPI.Publish_OnChange(DorreTia.EventType.OsdChange);
                                            }
                                        }
                                    }


                                }
                            }


                        // The snapshot keeps only monitors that were full access in this pass.
                        PxPModeDic.Clear();
                        foreach (var info in newPxPModes.Keys)
                        {
                            PxPModeDic.Add(info, newPxPModes[info]);
                        }

                    }
                    catch (Exception ex)
                    {
                        Logger.LogLine(LogLevel.Debug, "[CheckPxPModeChange] " + ex.ToString());
                    }
                });
                PxPModeThread.Start();
            }
        }

        /// <summary>
        /// Compares the selected monitor's source list with the previous snapshot on a new thread,
        /// publishing KVM or sub-source change events, then rebuilds the snapshot from the
        /// full-access monitors, so a first call only seeds it. Nothing happens when
        /// KvmAPI.IsLimitedSWExist() is true or there are no monitors.
        /// </summary>
        private void CheckPxPSourceChange(MonitorInfo[] infos)
        {
            lock (lockCheckPBPSource)
            {
                //Only check Main Input, cause sometimes Power off message miss -> timeout
                //E9 not always correct, cause DDCCI minics..
                bool onlyCheckMainInput = false;
                // Without an E9 capability only index 0 is compared, so sub-source changes are
                // never published.
                if (!KvmAPI.GetCap().ContainsKey("E9"))
                {
                    onlyCheckMainInput = true;
                }
                Dictionary<string, Int32[]> newPxPSource = new Dictionary<string, Int32[]>();
                Int32 data1 = -1;
                Int32 data2 = -1;
                Thread PxPSourceThread = new Thread(() =>
                {
                    try
                    {
                        if (KvmAPI.IsLimitedSWExist() || infos == null || infos.Length == 0)
                            return;
                        int iCurrentMonitorSelectIndex = ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx;
                        string sCurrentMonitorSelectDeviceId = infos[iCurrentMonitorSelectIndex].DeviceID;

                        for (Int32 monitorIndex = 0; monitorIndex < infos.Length; monitorIndex++)
                        {
                            if (infos[monitorIndex].bLimitedSW == LimitedSWType.fullaccess)
                            {
                                // Every full-access monitor's sources are read, though only the
                                // selected one is compared.
                                Int32[] newSource = KvmAPI.GetAllSource(monitorIndex); //call GetSetMode(Get...

                                if (PxPSourceDic.ContainsKey(infos[monitorIndex].DeviceID))
                                {
                                    if (sCurrentMonitorSelectDeviceId == infos[monitorIndex].DeviceID)
                                    {
                                        // A change at index 0 publishes KVMEvents and comparison
                                        // goes on; a change at a later index publishes
                                        // SubSourceChange and stops. E.g. old {1, 2} and new {1,
                                        // 3} publish SubSourceChange; old {1, 2} and new {4, 2}
                                        // publish KVMEvents only.
                                        for (int i = 0; i < PxPSourceDic[sCurrentMonitorSelectDeviceId].Length; i++)
                                        {
                                            if (onlyCheckMainInput && i > 0)
                                            {
                                                break;
                                            }

                                            if (PxPSourceDic[sCurrentMonitorSelectDeviceId][i] != newSource[i])
                                            {
                                                if (i == 0)
                                                    KvmAPI.Publish_OnChange(DorreTia.EventType.KVMEvents);
                                                else
                                                {
                                                    KvmAPI.Publish_OnChange(DorreTia.EventType.SubSourceChange);
                                                    break;
                                                }

                                            }
                                        }
                                    }

                                }

                                if (newPxPSource.ContainsKey(infos[monitorIndex].DeviceID))
                                {
                                    newPxPSource[infos[monitorIndex].DeviceID] = newSource;
                                }
                                else
                                {
                                    newPxPSource.Add(infos[monitorIndex].DeviceID, newSource);
                                }
                            }
                        }

                        // Replaces the snapshot, so monitors that left full access drop out of it.
                        PxPSourceDic.Clear();
                        foreach (var info in newPxPSource.Keys)
                        {
                            if (newPxPSource.ContainsKey(info))
                            {
                                PxPSourceDic.Add(info, newPxPSource[info]);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogLine(LogLevel.Debug, "[CheckPxPSourceChange] " + ex.ToString());
                    }
                });
                PxPSourceThread.Start();
            }
        }

        /// <summary>
        /// Refreshes every monitor's HDR flag from Windows. For nowMonitorId only, a flip reads the
        /// color preset, broadcasts the new HDR state, then reads the preset source:
        /// HDMISignalIndex when SHDR is unsupported or HDR is off, else up to three rounds of
        /// writing 79 to DYAC and reading it back until the value is in
        /// ColorPresetModeStruct.VCPF4. If the last read succeeded the value becomes PresetMode. An
        /// index at or past the monitor count skips everything.
        /// </summary>
        private void CheckHDRMode(int nowMonitorId)
        {
            try
            {
                if (ClassMonitorControllerBase.GetInstance().MonitorInfos == null)
                    return;
                MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance().MonitorInfos;

                Logger.LogLine(LogLevel.Error, "[CheckHDRMode] Monitor Ct:" + ClassMonitorControllerBase.GetInstance().MonitorInfos.Length);

                if (infos != null && infos.Length > nowMonitorId)
                {

                    for (int iMonitorIdx = 0; iMonitorIdx < ClassMonitorControllerBase.GetInstance().MonitorInfos.Length; iMonitorIdx++)
                    {
                        Int32 iReVal = 0;
                        Int32 iMax = 0;
                        // The cached flag is taken before it is overwritten, so the comparison
                        // below sees the change.
                        Boolean preHDRMode = ClassMonitorControllerBase.GetInstance().MonitorInfos[iMonitorIdx].ColorInfos.bHDROn;
                        Boolean nowHDRMode = MISCLibrary.IsWindowsHDROn(infos[iMonitorIdx]);
                        infos[iMonitorIdx].IsWindowsHDROn = nowHDRMode;
                        Logger.LogLine(LogLevel.Error, "[CheckHDRMode]IsWindowsHDROn:" + nowHDRMode);
                        ClassMonitorControllerBase.GetInstance().MonitorInfos[iMonitorIdx].ColorInfos.bHDROn = nowHDRMode;
                        if (iMonitorIdx == nowMonitorId && nowHDRMode != preHDRMode)
                        {
                            Logger.LogLine(LogLevel.Error, "[CheckHDRMode]nowMonitorId:" + nowMonitorId + " OnHDRModeChange.");
                            Boolean isChanged = false;
                            isChanged = ClassMonitorControllerBase.GetInstance().VcpSetCmd(nowMonitorId, GetSetMode.Get, VcpTypes.ColorPresetMode, ref iReVal, ref iMax, 0, 3, true);
                            this.OnHDRModeChange(nowHDRMode);
                            isChanged = false;

                            // bHDROn was already updated above, so this tests the new HDR state.
                            if (!ClassMonitorControllerBase.GetInstance().MonitorInfos[iMonitorIdx].ColorInfos.bSupportSHDR || !ClassMonitorControllerBase.GetInstance().MonitorInfos[iMonitorIdx].ColorInfos.bHDROn)
                            {
                                isChanged = ClassMonitorControllerBase.GetInstance().VcpSetCmd(nowMonitorId, GetSetMode.Get, VcpTypes.HDMISignalIndex, ref iReVal, ref iMax, 0, 3, true);
                                Logger.LogLine(LogLevel.Error, "[CheckHDRMode] Get E2:" + isChanged + ", " + iReVal);
                            }
                            else
                            {
                                int ct = 3;
                                Boolean isValid = false;
                                // ct 3 gives at most three write-and-read rounds; isChanged ends
                                // up holding the last read's result.
                                while (ct > 0 && isValid == false)
                                {
                                    isChanged = SetVCPwithHMonitor(infos[nowMonitorId].PhysicalMonitor, VcpTypes.DYAC, 79, 3);
                                    isChanged = ClassMonitorControllerBase.GetInstance().VcpSetCmd(nowMonitorId, GetSetMode.Get, VcpTypes.DYAC, ref iReVal, ref iMax, 0, 3, true);
                                    if (ColorPresetModeStruct.VCPF4.ContainsKey(iReVal)) isValid = true;
                                    Logger.LogLine(LogLevel.Error, "[CheckHDRMode] Get F4:" + isChanged + ", " + iReVal + ", vaild:" + isValid);
                                    ct--;
                                }
                            }

                            if (isChanged)
                            {
                                ClassMonitorControllerBase.GetInstance().MonitorInfos[nowMonitorId].ColorInfos.PresetMode = iReVal;
                                DDMExtension.Utility.MISCEX GetTogetherHappilyAndIHateThanksGoingToSleep = new DDMExtension.Utility.MISCEX();
                                GetTogetherHappilyAndIHateThanksGoingToSleep.showReadyInfo2Notify();
                            }
                        }
                    }
                }


            }
            catch (System.Exception ex)
            {
                Logger.LogLine(LogLevel.Error, "[CheckHDRMode]" + ex.ToString());
            }
        }

        public void MonitorHandelUpdate()
        {
            ClassMonitorControllerBase.GetInstance().MonitorHandelUpdate();
        }

        /// <summary>
        /// Dispatcher for UI requests keyed by Job; a null response is replaced so answers can be
        /// added. A missing key or failed parse ends in the outer catch, leaving the response
        /// empty.
        /// </summary>
        public void RecvFromUIEvent(CommunityDataStruct args, ref CommunityDataStruct response)
        {
            if (response == null)
                response = new CommunityDataStruct();
            try
            {
                DorreTia.Communication.TargetJob Target = (DorreTia.Communication.TargetJob)args.Value["Job"];
                switch (Target)
                {
                    case DorreTia.Communication.TargetJob.VcpStatusChangeRequest:
                        int monitorId = int.Parse(args.Value["MonitorID"].ToString());
                        int iReVal = 0;
                        int iMax = 0;
                        VcpTypes vcptype = (VcpTypes)byte.Parse(args.Value["VCPTYPE"].ToString());
                        GetSetMode getset = (GetSetMode)byte.Parse(args.Value["GETSET"].ToString());
                        int set = 0;
                        if (args.Value.ContainsKey("SetVal")) set = Convert.ToInt32(args.Value["SetVal"].ToString());
                        // For a set of PIP_BPIPMode to any value other than 1 or 2, the UI is
                        // closed after 100 ms unless both the current mode and the requested value
                        // are Thunderbolt inputs; only a read is made here.
                        if (getset == GetSetMode.Set)
                        {
                            if ((int)vcptype == ((int)VcpTypes.PIP_BPIPMode) && set != 1 && set != 2)
                            {
                                Thread.Sleep(100);
                                ClassMonitorControllerBase.GetInstance().VcpSetCmd(monitorId, GetSetMode.Get, VcpTypes.PIP_BPIPMode, ref iReVal, ref iMax, 0, 0, true);
                                if (!((iReVal == (int)InputName.Thunderbolt || iReVal == (int)InputName.Thunderbolt2) &&
                                    (set == (int)InputName.Thunderbolt || set == (int)InputName.Thunderbolt2)))
                                {
                                    mainForm.closeUI();
                                }
                            }
                        }
                        break;
                    case DorreTia.Communication.TargetJob.VCP:
                        {
                            // The UI's get or set of one VCP code (ClassUwpVcpEngine); a set with
                            // MatrixControl goes to each listed monitor too. The answer carries NOW,
                            // MAX and IsSuccess.
                            var values = args.Value;
                            VcpTypes vcp = (VcpTypes)Convert.ToByte(values["VCPTYPE"]);
                            GetSetMode mode = (GetSetMode)Convert.ToByte(values["GETSET"]);
                            int setVal = values.ContainsKey("SetVal") ? Convert.ToInt32(values["SetVal"]) : 0;
                            int retry = values.ContainsKey("Retry") ? Convert.ToInt32(values["Retry"]) : 3;
                            int now = setVal, max = 0;
                            // The main monitor comes first; Union drops IDs already listed, e.g.
                            // MonitorID 0 with MatrixControl [0, 2] gives [0, 2].
                            var monitors = new List<int> { Convert.ToInt32(values["MonitorID"]) };
                            if (values.TryGetValue("MatrixControl", out var matrix) && matrix is List<int> ids)
                                monitors = monitors.Union(ids).ToList();
                            bool success = true;
                            // now and max are shared across the calls, so the reply carries the
                            // last monitor's values; success is true only if every call succeeded.
                            foreach (int monitor in monitors)
                                success &= ClassMonitorControllerBase.GetInstance().VcpSetCmd(monitor, mode, vcp, ref now, ref max, setVal, retry);
                            response.AddVal("NOW", now);
                            response.AddVal("MAX", max);
                            response.AddVal("IsSuccess", success);
                        }
                        break;
                    case DorreTia.Communication.TargetJob.ReloadUI:
                        // ReloadUI is ignored while no monitor list exists.
                        if (ClassMonitorControllerBase.GetInstance().MonitorInfos != null)
                        {
                            reInitAllMonitor();
                            Logger.LogLine(LogLevel.Error, "GetMonitorInfo reloadUI:");
                        }
                        break;
                    case DorreTia.Communication.TargetJob.OnHDRModeChange:
                        try
                        {
                            // A missing or unparsable nowMonitorId is logged by the inner catch
                            // and the request ends there.
                            int iTestMonitorId = int.Parse(args.Value["nowMonitorId"].ToString());
                            CheckHDRMode(iTestMonitorId);
                        }
                        catch (System.Exception ex)
                        {
                            Logger.LogLine(LogLevel.Error, string.Format("[OnHDRModeChange] {0}", ex.ToString()));
                        }
                        break;

                }
            }
            catch (System.Exception ex)
            {
                Logger.LogLine(LogLevel.Error, "[RecvFromUIEvent] " + ex.ToString());
            }

        }        
        
        #region Handle display settings event
    

        /// <summary>
        /// Subscribes to Windows display-settings changes and, when a main form exists, routes
        /// session switches to PowerNap; a failure is logged so construction still completes.
        /// </summary>
        private void initEvents()
        {
            try
            {

                SystemEvents.DisplaySettingsChanged += new EventHandler(SystemEvents_DisplaySettingsChanged);

                DDMextension.Utility.PowerStatusNotification.GetInstance() ; //初始預設註冊睡眠啟動通知
                if ( mainForm != null )
                {
                    DDMExtension.Utility.PowerNap powerNap = DDMExtension.Utility.ClassPowerNap.GetInstance();
                    SystemEvents.SessionSwitch += powerNap.SessionSwitch;
                }
            }
            catch (System.Exception ex)
            {
                Logger.LogLine(LogLevel.Error, "[initEvents]" + ex.ToString());
            }
        }

        /// <summary>
        /// Unsubscribing with a new delegate instance works because delegates compare equal by
        /// target and method.
        /// </summary>
        private void deInitEvents()
        {
            SystemEvents.DisplaySettingsChanged -= new EventHandler(SystemEvents_DisplaySettingsChanged);
            if ( mainForm != null )
            {
                DDMExtension.Utility.PowerNap powerNap = DDMExtension.Utility.ClassPowerNap.GetInstance();
                SystemEvents.SessionSwitch -= powerNap.SessionSwitch;
            }
        }

        /// <summary>
        /// Tells other instances a display change began, then arms or restarts the debounce timer;
        /// the rescan itself runs later from the timer's tick.
        /// </summary>
        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            Logger.LogLine(LogLevel.Debug, "SystemEvents_DisplaySettingsChanged");

            try
            {
                CommunityDataStruct data = new CommunityDataStruct();
                ClassApp2AppCommunication.GetInstance().DataPackage("Job", (byte)DorreTia.Communication.TargetJob.SystemEventsDisplayChange, ref data);
                ClassApp2AppCommunication.GetInstance().Send(data);


                TurnOnDisplaySettingsChangedTimer();
            }
            catch (System.Exception ex)
            {
                Logger.LogLine(LogLevel.Debug, "[SystemEvents_DisplaySettingsChanged] " + ex.ToString());
            }
        }

        /// <summary>
        /// Marks a display change in progress and turns VCP access off, then starts the 2000 ms
        /// debounce timer, or restarts it if already running, through mainForm.Invoke so the
        /// WinForms timer is driven from the UI thread. E.g. events at 0 ms and 1500 ms give a
        /// single tick near 3500 ms.
        /// </summary>
        public void TurnOnDisplaySettingsChangedTimer()
        {
            try
            {
                Logger.LogLine(LogLevel.Debug, "TurnOnDisplaySettingsChangedTimer");
                bDuringSystemEventsDisplayChange = true;
                DorreTia.Monitor.ClassVcpEngine.SetVCPAviable(false);
                Logger.LogLine(LogLevel.Error, "DisplaySettingChangeTimer.Enabled:" + DisplaySettingChangeTimer.Enabled);
                if (!DisplaySettingChangeTimer.Enabled)
                {
                    Logger.LogLine(LogLevel.Error, "DisplaySettingChangeTimer start");
                    mainForm.Invoke(new MethodInvoker(() => { if (DisplaySettingChangeTimer.Interval > 0 && DisplaySettingChangeTimer.Interval < Int32.MaxValue) DisplaySettingChangeTimer.Start(); }));
                }
                else
                {
                    Logger.LogLine(LogLevel.Error, "DisplaySettingChangeTimer Restart");
                    mainForm.Invoke(new MethodInvoker(() =>
                    {
                        // Stop then Start resets the countdown to the full interval.
                        if (DisplaySettingChangeTimer.Interval > 0 && DisplaySettingChangeTimer.Interval < int.MaxValue)
                        {
                            DisplaySettingChangeTimer.Stop();
                            DisplaySettingChangeTimer.Start();
                        }
                    }));
                }
            }
            catch (System.Exception ex)
            {
                Logger.LogLine(LogLevel.Error, "[TurnOnDisplaySettingsChangedTimer]" + ex.ToString());
            }
        }

        /// <summary>
        /// Debounce tick: the timer is stopped so it fires once per burst of events, a
        /// still-running rescan thread is cancelled through source, and a new
        /// DisplaySettingsChanged thread is started with a token from the current source.
        /// </summary>
        private void ConnectTimerEventProcessor(Object sender, EventArgs EventArgs)
        {
            try
            {
                Logger.LogLine(LogLevel.Error, "ConnectTimerEventProcessor tick");
                DisplaySettingChangeTimer.Stop();
                if (thDisplaySettingChange != null && thDisplaySettingChange.IsAlive)
                {
                    try
                    {
                        if (source != null)
                        {
                            Logger.LogLine(LogLevel.Debug, "-------------------------thDisplaySettingChange Cancel()");
                            // Cancels the running rescan's token; its next CheckCancel returns
                            // true and CheckReconnMonitor returns Invalid.
                            source.Cancel();
                            Thread.Sleep(500);


                            while (thDisplaySettingChange.IsAlive)
                            {
                                thDisplaySettingChange = new Thread(DisplaySettingsChanged);
                                Logger.LogLine(LogLevel.Debug, "thDisplaySettingChange.IsAlive");
                                Thread.Sleep(500);
                            }


                            if (!thDisplaySettingChange.IsAlive)
                            {
                                Logger.LogLine(LogLevel.Debug, "------------------------- thDisplaySettingChange Not IsAlive");
                                Logger.LogLine(LogLevel.Debug, "------------------------- Not IsAlive Source = new CancellationTokenSource();");
                                // A new source is required because a cancelled source stays
                                // cancelled.
                                source = new CancellationTokenSource();
                                Logger.LogLine(LogLevel.Debug, "new Thread DisplaySettingsChanged");
                                token = source.Token;
                                var task = Task.Run(() =>
                                {
                                    thDisplaySettingChange = new Thread(DisplaySettingsChanged);
                                    thDisplaySettingChange.Start();
                                }, token);
                            }
                        }
                    }
                    catch (ThreadAbortException ex)
                    {
                        Logger.LogLine(LogLevel.Debug, ex.ToString());
                    }
                }
                else
                {
                    Logger.LogLine(LogLevel.Debug, "new Thread DisplaySettingsChanged");
                    // token is refreshed from source before each new thread so CheckCancel watches
                    // the current source.
                    token = source.Token;
                    var task = Task.Run(() =>
                    {
                        thDisplaySettingChange = new Thread(DisplaySettingsChanged);
                        thDisplaySettingChange.Start();
                    }, token);
                }
            }
            catch (System.Exception ex)
            {
                Logger.LogLine(LogLevel.Error, "[ConnectTimerEventProcessor]" + ex.ToString());
            }
        }

        /// <summary>
        /// Rescan on its own thread, under lockUpdateMonitor: it pauses polling, flags the VCP
        /// engine, runs CheckReconnMonitor, then does a full reload for Reload or a pending
        /// IsRescan, or a lighter UpdateMonitorInfos for ComposeUpdateUI, and clears the change
        /// flags. Nothing is done while a firmware update holds the DDM lock.
        /// </summary>
        public void DisplaySettingsChanged()
        {
            lock (lockUpdateMonitor)
            {
                try
                {
                    // lock DDM during FWUpdate
                    if (lockDDM_FWUpdating)
                    {
                        Logger.LogLine(LogLevel.Error, "FW Updating...Disable DisplaySettingsChanged.");
                    }
                    else
                    {
                        Logger.LogLine(LogLevel.Debug, "lockDisplaySettingsChanged = true");
                        lockDisplaySettingsChanged = true;
                        // The VCP engine is told a display change is in progress only for the
                        // length of CheckReconnMonitor.
                        ClassVcpEngine.SetDisplaySettingsChanged(true);

                        ClassMonitorControllerBase.ConnectStatus bhotPlugEvent = CheckReconnMonitor();
                        ClassVcpEngine.SetDisplaySettingsChanged(false);
                        if (CheckCancel("bhotPlugEvent"))
                            return;
                        // An Invalid result never reloads, even with IsRescan set.
                        if (bhotPlugEvent == ClassMonitorControllerBase.ConnectStatus.Reload || (IsRescan && bhotPlugEvent != ClassMonitorControllerBase.ConnectStatus.Invalid))
                        {
                            Logger.LogLine(LogLevel.Error, "IsReloadUI:" + IsRescan);
                            IsRescan = false;
                            Logger.LogLine(LogLevel.Error, "hotPlugEvent");
                            reInitAllMonitor();
                            ClassMessage.sendMessage2WPF(TargetJob.ReLoadUIFinish, 0, 0, null);
                            // Reconnect while hot Plug Event
                            DDMextension.BackGroundWorker.TelemetryDisplayInformationService service = DDMextension.BackGroundWorker.ClassTelemetryDisplayInformationService.GetInstance() ; 
                            service?.OnDisplaySettingsChanged();
                        }
                        else
                        {
                            if (bhotPlugEvent == ClassMonitorControllerBase.ConnectStatus.ComposeUpdateUI)
                            {
                                Logger.LogLine(LogLevel.Error, "UpdateMonitorInfo");
                                // The controller refreshes its own monitor info before the lighter
                                // update is sent to the UI.
                                ClassMonitorControllerBase.GetInstance().UpdateMonitorInfo();
                                UpdateMonitorInfos();
                                ClassMessage.sendMessage2WPF(TargetJob.UpdateMonitorInfoEvent, 0, 0, null);
                            }
                        }
                        Logger.LogLine(LogLevel.Error, "lockDisplaySettingsChanged = false");
                        lockDisplaySettingsChanged = false;
                        bStopService = false;
                        IsDDCCIONOFF = false;
                        bDuringSystemEventsDisplayChange = false;

                    }
                }
                catch (System.Exception ex)
                {
                    Logger.LogLine(LogLevel.Error, "[DisplaySettingsChanged]" + ex.ToString());
                }

            }
        }
        #endregion

        #region DDM LockUnlock
        /// <summary>
        /// Prepares for a firmware update: pauses polling, closes the UI, sets NotFound and tells
        /// other instances the model and CLI flag, clears the monitor list and reloads the UI from
        /// it, then sets lockDDM_FWUpdating so display changes and ForceRescan are ignored until
        /// UnLockDDM. Returns true even if a step threw.
        /// </summary>
        public Boolean LockDDM(string FWUpdateModel, Boolean bCLIFWUpdate)
        {
            lock (lockUpdateMonitor)
            {
                try
                {
                    Logger.LogLine(LogLevel.Error, "lockDisplaySettingsChanged = true");
                    lockDisplaySettingsChanged = true;
                    mainForm.closeUI();


                    SetDDMStatus(MainBackgroundStatus.NotFound);
                    //通知其他DDM Instance 未偵測到支援之螢幕(防止user透過cmd趁DDM被Lock期間透過縮寫開啟其他DDM Instance)
                    CommunityDataStruct cdata = new CommunityDataStruct();
                    cdata.AddVal("Job", (byte)DorreTia.Communication.TargetJob.LockDDM);
                    cdata.AddVal("Model", FWUpdateModel);
                    cdata.AddVal("CLI", bCLIFWUpdate);
                    ClassApp2AppCommunication.GetInstance().Send(cdata);


                    ClassMonitorControllerBase.GetInstance().ClearMonitorInfo();
                    IsRescan = false;
                    Logger.LogLine(LogLevel.Error, "DisableDDM");
                    reInitAllMonitor();
                    lockDisplaySettingsChanged = false;
                    bStopService = false;
                    // Set last, after the reload, so that reload is not blocked by it.
                    lockDDM_FWUpdating = true;
                }
                catch (System.Exception ex)
                {
                    Logger.LogLine(LogLevel.Error, "[LockDDM]" + ex.ToString());
                }
            }
            return true;
        }

        /// <summary>
        /// Clears the firmware lock under lockUpdateMonitor, then rescans from scratch; returns
        /// false only if that throws.
        /// </summary>
        public Boolean UnLockDDM()
        {
            try
            {
                lock (lockUpdateMonitor)
                {
                    lockDDM_FWUpdating = false;
                }
                Logger.LogLine(LogLevel.Error, "[UnLockDDM]");
                ForceRescan();
                return true;
            }
            catch (System.Exception ex)
            {
                Logger.LogLine(LogLevel.Error, "[UnLockDDM]" + ex.ToString());
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Runs a full reconnect whether or not the screens changed and then always reloads the UI;
        /// refused while the firmware lock is set. The rescan runs on the caller's thread under
        /// lockUpdateMonitor, so it waits for any DisplaySettingsChanged pass already holding the
        /// lock.
        /// </summary>
        public Boolean ForceRescan()
        {
            if (lockDDM_FWUpdating)
            {
                Logger.LogLine(LogLevel.Error, "FW Updating...Force Rescan fail.");
                return false;
            }
            else
            {
                lock (lockUpdateMonitor)
                {
                    Logger.LogLine(LogLevel.Error, "lockDisplaySettingsChanged = true");
                    lockDisplaySettingsChanged = true;
                    ClassVcpEngine.SetDisplaySettingsChanged(true);
                    // forceRescan true sends CheckReconnMonitor down the full ConnMonitor path;
                    // its result is not needed because the reload below always runs.
                    CheckReconnMonitor(true);
                    ClassVcpEngine.SetDisplaySettingsChanged(false);

                    IsRescan = false;
                    Logger.LogLine(LogLevel.Error, "hotPlugEvent");

                    reInitAllMonitor();
                    Logger.LogLine(LogLevel.Error, "lockDisplaySettingsChanged = false");
                    lockDisplaySettingsChanged = false;
                    bStopService = false;
                }

                return true;
            }

        }


        /// <summary>
        /// Checks the current rescan token and logs slog when it is cancelled; a fresh source is
        /// created then, from which ConnectTimerEventProcessor takes the next token.
        /// </summary>
        public bool CheckCancel(string slog)
        {
            if (token.IsCancellationRequested)
            {
                Logger.LogLine(LogLevel.Debug, slog + ":cancel searching");
                source = new CancellationTokenSource();
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Gives each known resolution a scale of current pixel width over the screen's reported
        /// width times the system DPI scale, rounded to two places, e.g. 3840 / 2560 × (144 / 96) =
        /// 2.25. Monitors_ScaleFactor is cleared and refilled with the system DPI scale for each
        /// screen name. Errors are logged, keeping what was set so far.
        /// </summary>
        private void GetScaleFactor()
        {
            try
            {
                Screen[] screens = Screen.AllScreens;

                List<DorreTia.Monitor.MonitorResolutions> Monitor_Resolutions = ClassMonitorControllerBase.GetInstance().Monitor_Resolutions;
                Dictionary<string, float> Scale_all = ClassMonitorControllerBase.GetInstance().Monitors_ScaleFactor;
                Scale_all.Clear();
                float dpiX, dpiY;
                // DPI of the desktop device context (window handle zero); dividing by 96 turns it
                // into a scale, e.g. 144 gives 1.5.
                using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
                {
                    dpiX = graphics.DpiX;
                    dpiY = graphics.DpiY;
                }
                decimal winScale = new decimal(dpiX / 96f);
                foreach (var resolution in Monitor_Resolutions)
                {
                    foreach (var screen in screens)
                    {
                        DorreTia.Monitor.DEVMODE dm = new DorreTia.Monitor.DEVMODE();
                        dm.dmSize = (short)System.Runtime.InteropServices.Marshal.SizeOf(typeof(DorreTia.Monitor.DEVMODE));
                        // Reads the screen's current mode so dmPelsWidth is the real pixel width
                        // rather than the reported bounds.
                        EnumDisplaySettings(screen.DeviceName, NativeConstants.ENUM_CURRENT_SETTINGS, ref dm);
                        decimal scale = Math.Round(decimal.Multiply(decimal.Divide(dm.dmPelsWidth, screen.Bounds.Width), winScale), 2);
                        if (screen.DeviceName.Equals(resolution.devName))
                        {
                            resolution.ScaleFactor = scale;
                        }
                        // Each screen name is added once, though the outer loop visits every
                        // screen for each resolution.
                        if (!Scale_all.ContainsKey(screen.DeviceName))
                        {
                            Scale_all.Add(screen.DeviceName, (float)winScale);
                        }
                    }
                }
                ClassMonitorControllerBase.GetInstance().Monitors_ScaleFactor = Scale_all;
            }
            catch (System.Exception ex)
            {
                Logger.LogLine(LogLevel.Error, "[GetScaleFactor]" + ex.ToString());
            }
        }
    }
}
