/*
 * Runs as a hidden window that receives hotkeys, device, display, setting and power messages,
 * global window events, and requests over the app-to-app channel, and turns each into work on the
 * monitor controller, the background worker or outgoing messages. The constructor builds the form,
 * creates the worker in InitializeComponent, registers lid-switch notification and installs the
 * window-event hooks; OnLoad then registers USB and monitor device notification on the same
 * handle. Requests arrive through RecvFromUIEvent111 and ReceiveEvent, both subscribed to
 * MessageBroker events, and replies go back through ClassApp2AppCommunication as
 * CommunityDataStruct messages keyed by "Job". Hotkeys are handled in two stages: WndProc records
 * the hotkey id and parsed key in static fields, and either runs it at once behind a two-second
 * cooldown or starts KeyboardTimer so CheckKeyboardState runs it once every key is released.
 */
using DorreTia;
using DorreTia.Monitor;
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Linq;
using DDMExtension.Utility;
using DDMextension.Utility;
using DDMextension.BackGroundWorker;
using DDMextension.SeamlessKVM;
using DorreTia.Utility;
using DorreTia.Communication;
using FortifyUtils;
using static DorreTia.Utility.NativeStructures;
using DDMExtension;
using DDMExtension.DDMHandler;
using DDMExtension.FormUI;
using static DorreTia.Monitor.ClassMonitorControllerBase;
using DorreTia.UISetting;

namespace DDMExtension
{
    /// <summary>
    /// Form that is never shown to the user: InitializeComponent sets it invisible, off the taskbar
    /// and fully transparent, and OnLoad minimizes it. Its window handle is what the power, device
    /// and hotkey registrations deliver messages to.
    /// </summary>
    public class ApplicationStartUp : System.Windows.Forms.Form
    {
        #region Hook


        /// <summary>
        /// Kept in a static field so the delegate handed to SetWinEventHook stays referenced for as
        /// long as the three hooks exist; a delegate that is only on the stack could be collected
        /// while native code still calls it.
        /// </summary>
        private static NativeMethods.WinEventDelegate dele = null;
        /// <summary>
        /// Handles returned by SetWinEventHook in InitHooks; UnHooks releases only those that are
        /// not IntPtr.Zero, so zero also stands for a hook that failed to install.
        /// </summary>
        private IntPtr _ForegroundHook;
        private IntPtr _MoveSizeStartHook;
        private IntPtr _MoveSizeEndHook;
        private const uint WINEVENT_OUTOFCONTEXT = 0;
        private const uint WINEVENT_SKIPOWNPROCESS = 2;
        /// <summary>
        /// Screen rectangle of the app's Basic or Full window, refreshed by WinEventProc each time
        /// one of them becomes the foreground window.
        /// </summary>
        private DorreTia.Utility.NativeStructures.RECT DdmRECT;
        public static DorreTia.Utility.NativeStructures.WINDOWINFO tempInfo;
        private TimeSpan st;
        private TimeSpan ed;
        /// <summary>
        /// Created on the background thread started in OnLoad, so it stays null for a short time
        /// after the form loads.
        /// </summary>
        public static TelemetryService telemetryService;

        #endregion
        /// <summary>
        /// Function of the last accepted WM_HOTKEY, as parsed in WndProc; CheckKeyboardState reads
        /// it later when it runs the deferred hotkey.
        /// </summary>
        private static HotkeyFunTable HkType;


        [DllImport("User32", SetLastError = true, EntryPoint = "RegisterPowerSettingNotification", CallingConvention = CallingConvention.StdCall)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        static extern IntPtr RegisterPowerSettingNotification(IntPtr hRecipient, ref Guid PowerSettingGuid, Int32 Flags);

        [DllImport("User32", SetLastError = true, EntryPoint = "UnregisterPowerSettingNotification", CallingConvention = CallingConvention.StdCall)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        static extern bool UnregisterPowerSettingNotification(IntPtr handle);

        [DllImport("kernel32.dll", EntryPoint = "GetLastError")]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        static extern UInt32 GetLastError();
        /// <summary>
        /// Message the system sends to the handle registered in the constructor when the lid-switch
        /// setting changes; WndProc then checks for PBT_POWERSETTINGCHANGE in wParam.
        /// </summary>
        const Int32 WM_POWERBROADCAST = 0x0218;

        const Int32 DEVICE_NOTIFY_WINDOW_HANDLE = 0x00000000;
        const Int32 PBT_POWERSETTINGCHANGE = 0x8013;


        /// <summary>
        /// Power-setting GUID used twice: the constructor registers for it and WndProc compares the
        /// notification's PowerSetting against it before reading the lid state.
        /// </summary>
        static Guid GUID_LIDSWITCH_STATE_CHANGE = new Guid(0xBA3E0F4D, 0xB817, 0x4094, 0xA2, 0xD1, 0xD5, 0x63, 0x79, 0xE6, 0xA0, 0xF3);
        /// <summary>
        /// Handle returned by RegisterPowerSettingNotification; IntPtr.Zero means registration
        /// failed and the failure was logged with GetLastError.
        /// </summary>
        private IntPtr notificationHandle;
        /// <summary>
        /// Background worker created in InitializeComponent with this form as its owner; some
        /// callers use the null-conditional operator on it, while the device-change and
        /// setting-change paths in WndProc call it directly.
        /// </summary>
        public static ClassMainBackground worker = null;

        /// <summary>
        /// Used on the end of a window drag to find which monitor the dragged window now sits on.
        /// </summary>
        public IMonitorLocationUtils _IMonitorLocationUtils = MonitorLocationUtils.GetInstance();

        #region Hooks
        //handle mouse wheel
        public MouseEngine mMouseEngine = null;
        //Keyboard detect
        public DorreTia.Utility.KeyboardHook mKeyboardHook = null;
        #endregion
        /// <summary>
        /// Per-monitor DPI awareness v2 context value, passed to SetProcessDpiAwarenessContext as a
        /// pseudo handle.
        /// </summary>
        const int DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE_V2 = -4;
        //Call Native
        [DllImport("user32.dll", EntryPoint = "SetProcessDpiAwarenessContext")]
        static extern bool SetProcessDpiAwarenessContext(IntPtr dpiFlag);

        /// <summary>
        /// While true, WndProc drops WM_SETTINGCHANGE entirely, returning before even the base
        /// handler runs.
        /// </summary>
        private bool IsDisplayChange = false;
        /// <summary>
        /// Last monitor index reported by a BackToHomePage request; -1 until the first one arrives.
        /// </summary>
        private int lastDDMLocationMonitorID = -1;
        /// <summary>
        /// Title of the window taken from the last move-size event; both the start and the end of a
        /// drag overwrite it.
        /// </summary>
        private string _dragWindowName = "";
        /// <summary>
        /// Time of the last hotkey that was run directly; starting at construction time means a
        /// hotkey in the first two seconds after start-up is skipped by the cooldown check.
        /// </summary>
        private DateTime _lastHotkeyPress = DateTime.Now;
        private TimeSpan _cooldownPeriod = TimeSpan.FromSeconds(2);
        private object lockSwitch = new object();
        private int count_switch = 0;
        private static bool initCheckSpan = false;

        /// <summary>
        /// Order matters here: the hook delegate must exist before InitHooks uses it, and
        /// InitializeComponent must create the worker and the app-to-app channel before messages
        /// begin to arrive on the handle.
        /// </summary>
        public ApplicationStartUp()
        {
            mMouseEngine = new MouseEngine();
            dele = new NativeMethods.WinEventDelegate(WinEventProc);
            InitializeComponent();
            // Major version 6 or higher; on systems without the SetProcessDpiAwarenessContext
            // export the call throws EntryPointNotFoundException, which is swallowed so start-up
            // continues with the default awareness.
            if (Environment.OSVersion.Version.Major >= 6)
            {
                try
                {
                    SetProcessDpiAwarenessContext(new IntPtr(DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE_V2));
                }
                catch (EntryPointNotFoundException)
                { }
            }
            // The keyboard timer polls once a second; it is started only by WndProc when a hotkey
            // has to wait for key release, and CheckKeyboardState stops it again.
            KeyboardTimer.Tick += new EventHandler(CheckKeyboardState);
            KeyboardTimer.Interval = 1000; // in miliseconds
            // Reading this.Handle creates the window handle if it does not exist yet, so
            // lid-switch notifications are bound to this form's window.
            notificationHandle = RegisterPowerSettingNotification(this.Handle, ref GUID_LIDSWITCH_STATE_CHANGE, DEVICE_NOTIFY_WINDOW_HANDLE);
            if (notificationHandle == IntPtr.Zero)
            {
                uint err = GetLastError();
                Logger.LogLine(LogLevel.Info, $"RegisterPowerSettingNotification failed. error={err:X}");
            }
            InitHooks();
        }
       
        /// <summary>
        /// Finalizer releases the window-event hooks and keyboard and mouse hooks in case the
        /// process did not go through the AppStartUpExit path, which calls UnHooks itself.
        /// </summary>
        ~ApplicationStartUp()
        {
            UnHooks(); 
        }

        //Context Menu Events
        public void ReceiveEvent(CommunityDataStruct args)
        {
            try
            {
                var job = (TargetJob)args.Value[Convert.ToString(CommunityDataEnum.Job)];
                if (!job.Equals(TargetJob.Ping))
                    if (DorreTia.Monitor.ClassMonitorControllerBase.GetInstance().MonitorInfos == null)
                        return;
                switch (job)
                {

                    case TargetJob.ShowDDCCIOFF:
                        // Waits two seconds before checking the display-change state, so the check
                        // runs after the state change that triggered this job has had time to
                        // settle.
                        Thread.Sleep(2000);
                        // Captured before ChangetoLimitedSW runs; the toast appears only when that
                        // call returns true and no display change was in progress at this moment.
                        bool bDisplayChange = worker.IsDuringDisplayChange();
                        MonitorInfo DDCCIOFFmInfo = (MonitorInfo)(args.Value["MonitorInfo"]);                        
                        bool showToast = worker.ChangetoLimitedSW(DDCCIOFFmInfo);
                        
                        if (showToast && !bDisplayChange)
                        {
                            Logger.LogLine("APPStartup [ChangetoLimitedSW] prompt message", LogLevel.Info);
                            string prompt = DorreTia.Utility.LanguageLibrary.FindResourceString("DDCCIOFF");
                            prompt = string.Format(prompt, DDCCIOFFmInfo.name);

                            CommunityDataStruct sendDat3 = new CommunityDataStruct();
                            sendDat3.AddVal("Job", (byte)TargetJob.SOLTARIXToast);
                            sendDat3.AddVal("Convert", false);
                            // Toast key combines monitor name and device id, for example "Mon_A"
                            // and "ID1" give "Mon_A_ID1", so two monitors with the same model name
                            // still get separate keys.
                            sendDat3.AddVal("ToastKey", DDCCIOFFmInfo.name + "_" + DDCCIOFFmInfo.DeviceID);
                            sendDat3.AddVal("ToastMsg", prompt);
                            sendDat3.AddVal("ToastTitle", "DDCCIOFF");
                            ClassApp2AppCommunication.GetInstance().Send(sendDat3);
                        }                        
                        else
                        {
                            Logger.LogLine("APPStartup [ChangetoLimitedSW] Skip prompt message", LogLevel.Info);
                        }
                        break;
                    // Restores the monitor that ChangeMonitorId_Thread last stored in the
                    // registry. The stored DeviceID is compared with each monitor in order and the
                    // first match gives the index; if the value is missing or matches nothing the
                    // index stays 0. Example: stored id equal to the DeviceID at position 2
                    // selects MonitorId 2.
                    case TargetJob.RegModify_LastMonitorPnpid:
                        bool bDuringDisplayChange = worker.IsDuringDisplayChange();
                        int MonitorId = 0;
                        string Main_legacyname = "DDMSettings\\";
                        object LastPnPid = RegistryHandler.ReadRegistry(Main_legacyname, "LastUsedMonitorInfo");
                        if (LastPnPid != null)
                        {
                            for (int i = 0; i < DorreTia.Monitor.ClassMonitorControllerBase.GetInstance().MonitorInfos.Length; i++)
                            {
                                if (DorreTia.Monitor.ClassMonitorControllerBase.GetInstance().MonitorInfos[i].DeviceID.Equals(LastPnPid.ToString()))
                                {
                                    MonitorId = i;
                                    break;
                                }
                            }
                        }
                        DorreTia.Monitor.ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx = MonitorId;

                        // Tells the UI to open the basic view on the chosen monitor index.
                        CommunityDataStruct sendData1 = new CommunityDataStruct();
                        sendData1.AddVal("Job", (byte)TargetJob.OpenBasicMode);
                        sendData1.AddVal(Convert.ToString(CommunityDataEnum.MonitorId), MonitorId);
                        ClassApp2AppCommunication.GetInstance().Send(sendData1);

                        // Marks the USB auto-switch callback registration as needing to be redone
                        // for this form, when that service exists.
                        ClassAutoSwitchUSBService.GetInstance()?.InvalidateRegisterCallbackStatus(this);
                        break;

                }
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Info, "Receive from Winform error: " + e.ToString());
            }
        }
        private static readonly string SKVMFakeForm = "TorritixDisplayManager24_Full";
        /// <summary>
        /// Hooked to Application.ApplicationExit in OnLoad, so the DCM registry watcher is torn
        /// down when the message loop ends.
        /// </summary>
        private void OnApplicationExit(object sender, EventArgs e)
        {
            var dcmStatusHandler = DCMStatusHandler.GetInstance();
            dcmStatusHandler?.DeInitRegistryWatcher();
        }

        private static readonly object Lock = new object();
        /// <summary>
        /// Builds the app-to-app channel and the state the rest of the class relies on. The channel
        /// is disconnected first and then recreated, so a leftover instance is replaced rather than
        /// reused. Incoming UI requests are routed to RecvFromUIEvent111 and send requests to
        /// ReceiveEvent through MessageBroker events. The worker is created last and the monitor
        /// controller is given the start-up path and this form.
        /// </summary>
        private async void InitializeComponent()
        {
            this.Text = "SOLTARIX Network KVM";
            
            Logger.LogLine(LogLevel.Normal, "AppService Connection Start");
            
            ClassApp2AppCommunication.DisConnect();
            ClassApp2AppCommunication.CreateInstance();

            MessageBroker.RecieveRequestEvent += new MessageBroker.RecieveRequestHandler(RecvFromUIEvent111);
            MessageBroker.SendRequestEvent += new MessageBroker.SendRequestHandler(ReceiveEvent);
            bool bHaveConn = ClassApp2AppCommunication.GetInstance().OpenStatus;
              
            Logger.LogLine(LogLevel.Info, "Get SaveAppPth:");


            string logpth = DorreTia.Utility.ProgramDataHandler.UserProfilePth;

            try
            {
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Info, e.ToString());
            }



            Visible = false;
            this.ShowInTaskbar = false;
            this.Opacity = 0;

            
            worker = new ClassMainBackground(this);
            ClassMonitorControllerBase.GetInstance().AppStartupPath = RootAppPth;
            ClassMonitorControllerBase.GetInstance().form = this;
        }

        /// <summary>
        /// Hides the form before the base OnLoad shows anything, and moves slower start-up work to
        /// its own thread so the load is not held up. Failures in either part are logged;
        /// base.OnLoad still runs after a failure in the try block.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            try
            {
                Visible = false; // Hide form window.
                ShowInTaskbar = false; // Remove from taskbar.
                WindowState = FormWindowState.Minimized;

                // Ready notification, the ApplicationReady message and telemetry creation run off
                // the UI thread; an exception there is logged and does not reach the form.
                Thread thread = new Thread(() =>
                {
                    try
                    {
                        new MISCEX().showReadyInfo2Notify();
                        ClassMessage.sendMessage2WPF(TargetJob.ApplicationReady, 0, 0, null);
                        telemetryService = new TelemetryService();
                    }
                    catch (Exception excep)
                    {
                        Logger.LogLine(LogLevel.Normal, "[OnLoad] thread" + excep.ToString());
                    }
                });
                thread.Start();

                Logger.LogLine(LogLevel.Info, "reInitAllMonitor");
                ClassMonitorControllerBase.GetInstance().form = this;

                // Registering on this form's handle is what makes WM_DEVICECHANGE for USB and
                // monitor devices reach WndProc.
                DeviceNotification.RegisterUsbDeviceNotification(Handle);
                DeviceNotification.RegisterMonitorDeviceNotification(Handle);
                Application.ApplicationExit += this.OnApplicationExit;
                this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
                ClassMonitorControllerBase.GetInstance().form = this;
                ClassEASetting.RctList = new List<int>();
           
                // Form1_FormClosing cancels closes started by the user, so the hidden form
                // survives those and closes only for other reasons such as shutdown or an
                // application exit.
                this.FormClosing += Form1_FormClosing;
            }
            catch (Exception excep)
            {
                Logger.LogLine(LogLevel.Normal, "[ApplicationStartup OnLoad]" + excep.ToString());
            }
            base.OnLoad(e);
        }

        /// <summary>
        /// Copies colour, brightness and contrast from one monitor of each matrix group to the
        /// other members, only when the display-matrix setting is on. Monitors are scanned in index
        /// order, and once a group's source has been synced all ids in its MatrixControlID are
        /// added to the found list so later members are skipped. Example: ids {0,1,2} in one group
        /// with matrix enabled: monitor 0 is read and pushed to the group, then 1 and 2 are
        /// skipped.
        /// </summary>
        private void CheckMonitorsSync()
        {
            try
            {
                bool sync = DDMUserSettings.isDisplayMatrixEnable();
                if (sync)
                {
                    MonitorInfo[] minfos = ClassMonitorControllerBase.GetInstance().MonitorInfos;
                    if (minfos != null)
                    {
                        List<int> foundSOLTARIX3x3 = new List<int> { };
                        for (int itemp = 0; itemp < minfos.Length; ++itemp)
                        {
                            // Only monitors of LimitedSWType.Instance_DDMGen3 take part, and the
                            // found list holds monitor indices, so MatrixControlID entries are
                            // treated as positions in the monitor array.
                            if (minfos[itemp].bLimitedSW == LimitedSWType.Instance_DDMGen3 && !foundSOLTARIX3x3.Contains(itemp))
                            {
                                bool isMatrix = MISCLibrary.CheckMatrixEnable(itemp, minfos[itemp].MatrixControlID);
                                if (isMatrix)
                                {
                                    // The current values read here from the source monitor are
                                    // what every other monitor in the group receives.
                                    int Brightness = minfos[itemp].GetVCPValue(VcpTypes.luminance).Now;
                                    int Contrast = minfos[itemp].GetVCPValue(VcpTypes.contrast).Now;
                                    int Color = minfos[itemp].GetVCPValue(VcpTypes.display_application).Now;
                                    int PresetMode = minfos[itemp].ColorInfos.PresetMode;
                                    bool bHDROn = minfos[itemp].ColorInfos.bHDROn;
                                    bool bSupportSHDR = minfos[itemp].ColorInfos.bSupportSHDR;
                                    VcpTypes realVcpType = VcpTypes.unknown;
                                    int realColorValue = 0;
         
                                    // Maps the E2 colour value to the VCP code and value that
                                    // actually set it on this monitor; realVcpType stays unknown
                                    // when no mapping exists, and then colour is not synced.
                                    ColorPresetModeStruct.FindE2toSetColorCode(minfos[itemp], Color, ref realVcpType, ref realColorValue);

                                    // With HDR on and SHDR supported the preset mode is synced
                                    // through sdr_ctrl_mode instead of the mapped colour code;
                                    // brightness and contrast are synced in both cases.
                                    if (bHDROn & bSupportSHDR)
                                    {
                                        MISCLibrary.SyncColor2AllMatrixMonitors(minfos, PresetMode, itemp, VcpTypes.sdr_ctrl_mode);
                                    }
                                    else if(realVcpType != VcpTypes.unknown)
                                    {
                                        MISCLibrary.SyncColor2AllMatrixMonitors(minfos, realColorValue, itemp, realVcpType);
                                    }
                                    
                                    MISCLibrary.Sync2AllMatrixMonitors(minfos, Brightness, itemp, VcpTypes.luminance);
                                    MISCLibrary.Sync2AllMatrixMonitors(minfos, Contrast, itemp, VcpTypes.contrast);
                                    List<int> IDList = new List<int>(minfos[itemp].MatrixControlID);

                                    for (var j = 0; j < IDList.Count; ++j)
                                    {
                                        var tempID = IDList[j];
                                        foundSOLTARIX3x3.Add(tempID);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception excep)
            {
                Logger.LogLine(LogLevel.Normal, "[CheckMonitorsSync]" + excep.ToString());
            }
        }

        private void hook_KeyDown(object sender, KeyEventArgs e)
        {
            int num = e.KeyValue;
        }

        private void hook_KeyUp(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Clears the controller's reference to this form before the base close logic runs;
        /// Form1_FormClosing does the same on the FormClosing event.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            ClassMonitorControllerBase.GetInstance().form = null;
            base.OnClosing(e);
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            ClassMonitorControllerBase.GetInstance().form = null;
            // Only CloseReason.UserClosing cancels; the form reference is cleared first even when
            // the close is cancelled.
            e.Cancel = e.CloseReason == CloseReason.UserClosing;
        }

        /// <summary>
        /// Asks the other app to close any running instance and open the given target, switches the
        /// channel out of background mode, and marks the app as foreground before the foreground
        /// hook reports it.
        /// </summary>
        public static void openUI(HotkeyFunTable OpenTarget)
        {
            CommunityDataStruct sendData = new CommunityDataStruct();
            sendData.AddVal("Job", (byte)TargetJob.TryToKillExistDDM);
            sendData.AddVal("OpenTarget", OpenTarget);
            ClassApp2AppCommunication.GetInstance().Send(sendData);
           
            ClassApp2AppCommunication.GetInstance().RunBackground = false;
            Logger.LogLine(LogLevel.Info, "Open Torritix Display Manager:" + DateTime.Now.ToString());
            bDDMforegroundApp = true;
            Logger.LogLine(LogLevel.Info, "[Set bDDMforegroundApp true]");
        }

        /// <summary>
        /// Sends KillDDM so the other app closes its UI; send failures are logged, not thrown.
        /// </summary>
        public void closeUI()
        {
            try
            {
                Logger.LogLine(LogLevel.Info, "Close UI");
                CommunityDataStruct sendData = new CommunityDataStruct();
                sendData.AddVal("Job", (byte)TargetJob.KillDDM);
                ClassApp2AppCommunication.GetInstance().Send(sendData);
            }
            catch (Exception excep)
            {
                Logger.LogLine(LogLevel.Normal, "[closeUI]" + excep.ToString());
            }
        }

        /// <summary>
        /// Reports the end of a search with KSMBSearchFinish; failures are logged.
        /// </summary>
        public void SearchFinish()
        {
            try
            {
                Logger.LogLine(LogLevel.Normal, "SearchFinish");
                CommunityDataStruct sendData = new CommunityDataStruct();
                sendData.AddVal("Job", (byte)TargetJob.KSMBSearchFinish);
                ClassApp2AppCommunication.GetInstance().Send(sendData);
            }
            catch (Exception excep)
            {
                Logger.LogLine(LogLevel.Normal, "[SearchFinish]" + excep.ToString());
            }
        }

        /// <summary>
        /// Returns the bare executable name of the foreground process, or "" when the name is null,
        /// empty or an exception occurs. Example: "C:\Tools\Demo.exe" splits on "\" to give
        /// "Demo.exe", which splits on ".exe" to give "Demo". A name without ".exe" comes back
        /// whole.
        /// </summary>
        private string GetActiveWindowTitle()
        {
            try
            {
                string title = DorreTia.Utility.UwpUtility.GetProcessName();
                if (title != null && title.Length > 0)
                {
                    string[] fullname = title.Split("\\");                   
                    string[] str = fullname[fullname.Length - 1].Split(".exe");
                    return str[0];
                }
                
            }
            catch (Exception excep)
            {
                Logger.LogLine(LogLevel.Normal, "[GetActiveWindowTitle]" + excep.ToString());
            }
            return "";
        }

        /// <summary>
        /// Publishes the request on MessageBroker; RecvFromUIEvent111 is attached to that broker
        /// event in InitializeComponent and fills the response passed by reference.
        /// </summary>
        public void RecvFromUIEvent(CommunityDataStruct args, ref CommunityDataStruct response)
        {
            MessageBroker.Publish_RecieveRequest(args, ref response);
        }
        bool bFirst = true;

        /// <summary>
        /// Switches the current monitor and tells the UI about it, doing nothing when the index is
        /// already current. lockDisplaySettingsChanged stays true from the start of the switch
        /// until OpenBasicMode has been sent. The DeviceID written to the registry at the end is
        /// what the RegModify_LastMonitorPnpid job in ReceiveEvent reads back.
        /// </summary>
        private void ChangeMonitorId_Thread(int MonitorId)
        {
            try
            {
                if (DorreTia.Monitor.ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx != MonitorId)
                {
                    ClassMainBackground.lockDisplaySettingsChanged = true;
                    int previousIndex = DorreTia.Monitor.ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx;
                    int previousSdkIndex = -1;
                    // An index of -1 means no monitor was selected, so there is no previous SDK
                    // index to read.
                    if (previousIndex != -1)
                        previousSdkIndex = DorreTia.Monitor.ClassMonitorControllerBase.GetInstance().MonitorInfos[previousIndex].GetsdkIndex();

                    Logger.LogLine(LogLevel.Info, $"[ChangeMonitorId] ChangeMonitorId:{MonitorId}");
                    DorreTia.Monitor.ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx = MonitorId;
                    // Tagged with the previous index, which is read before CurrentMonitorIdx is
                    // overwritten above.
                    DorreTia.Monitor.ClassMonitorControllerBase.GetInstance().SetPreviousMonitorModelTag(previousIndex);
                    // The notification form must be created on the form's UI thread, so it is
                    // marshalled with Invoke; the static ShowMsg reference is replaced with the
                    // new form.
                    this.Invoke(new MethodInvoker
                    (delegate ()
                    {
                        ShowMsg = new DDMExtension.FormUI.ShowMointor(MonitorId);
                        ShowMsg.Visible = true;
                        ShowMsg.Show();
                    }));
                    // Monitors with useSDK are reached through an SDK connection and DDC/CI is
                    // switched off; all others fall back to DDC/CI.
                    if (DorreTia.Monitor.ClassMonitorControllerBase.GetInstance().MonitorInfos[MonitorId].useSDK)
                    {
                        DorreTia.Monitor.ClassVcpEngine.SDKConnect(ref DorreTia.Monitor.ClassMonitorControllerBase.GetInstance().MonitorInfos[MonitorId], false);
                        DorreTia.Monitor.ClassMonitorControllerBase.GetInstance().useDDCCI = false;
                    }
                    else
                        DorreTia.Monitor.ClassMonitorControllerBase.GetInstance().useDDCCI = true;

                    Logger.LogLine(LogLevel.Info, $"[ChangeMonitorId_Thread] ChangeMonitorId:{MonitorId} useDDCCI: {DorreTia.Monitor.ClassMonitorControllerBase.GetInstance().useDDCCI}");

                    CommunityDataStruct sendData = new CommunityDataStruct();
                    sendData.AddVal("Job", (byte)TargetJob.OpenBasicMode);
                    sendData.AddVal(Convert.ToString(CommunityDataEnum.MonitorId), MonitorId);
                    ClassApp2AppCommunication.GetInstance().Send(sendData);
                    ClassMainBackground.lockDisplaySettingsChanged = false;

                    RegistryHandler.WriteRegistry("DDMSettings\\", "LastUsedMonitorInfo", DorreTia.Monitor.ClassMonitorControllerBase.GetInstance().MonitorInfos[MonitorId].DeviceID);
                }
            }
            catch (Exception excep)
            {
                Logger.LogLine(LogLevel.Normal, "[ChangeMonitorId_Thread]" + excep.ToString());
            }
        }
        /// <summary>
        /// Handler for MessageBroker.RecieveRequestEvent that acts on each UI request by its "Job"
        /// code and writes any reply into response. Jobs not listed fall through and do nothing;
        /// any exception, such as a missing key or a failed cast, is caught and logged.
        /// </summary>
        public void RecvFromUIEvent111(CommunityDataStruct args, ref CommunityDataStruct response)
        {
            // Created when the caller passes null so cases like GetForeGroundApp can add values
            // without checking.
            if(response == null) response = new CommunityDataStruct();  // Creat response, if not exist.
            try
            {
                var job = (TargetJob)args.Value[Convert.ToString(CommunityDataEnum.Job)];
                DDMHandler.DDMHandler ddmHandler = DDMHandler.DDMHandler.GetInstance();
                CommunityDataStruct sendData;
                String strFGApp;
                switch (job)
                {
                    case TargetJob.AppStartUpExit:
                        // Hooks are released first because Environment.Exit ends the process
                        // without further cleanup in this form.
                        UnHooks();
                        Environment.Exit(0);
                        break;
                    //openbasicUI
                    case TargetJob.OpenBasicMode:

                        break;
                    //Case Open Display Ctrl Panel
                    case TargetJob.ShowDDMFullMode:
                        
                        break;
                    case TargetJob.Ping:
                        // The Ping answer goes out as a separate message with "ANS" set to true,
                        // not through the response object.
                        sendData = new CommunityDataStruct();
                        sendData.AddVal("ANS", true);
                        ClassApp2AppCommunication.GetInstance().Send(sendData);
                        break;
                    case TargetJob.ModifyResolution:
                        {
                            string devName = (string)args.Value["devName"];
                            int modeNum = Convert.ToInt32(args.Value["modeNum"]);
                            
                            DorreTia.Utility.DisplayConfigStructure.StatusCode statusCode = DorreTia.Monitor.ClassMonitorControllerBase.GetInstance().ChangeMonitorResolution(devName, modeNum);
                            
                        }
                        break;
                    case TargetJob.ChangeDpi:
                        {
                            string devName = (string)args.Value["devName"];
                            string monitorID = (string)args.Value["monitorID"];
                            int dpiValue = Convert.ToInt32(args.Value["dpiValue"]);
                            DorreTia.Monitor.ClassMonitorControllerBase.GetInstance().ChangeMonitorDpi(devName, monitorID, dpiValue);
                        }
                        break;
                    case TargetJob.ChangeMirrorMode:
                        {
                            string topologyId = (string)args.Value["TopologyId"];
                            // The topology id arrives as an enum member name; Enum.Parse throws on
                            // an unknown name and the outer catch logs it.
                            DorreTia.Utility.DisplayConfigStructure.DisplayConfigTopologyId value = (DorreTia.Utility.DisplayConfigStructure.DisplayConfigTopologyId)Enum.Parse(typeof(DorreTia.Utility.DisplayConfigStructure.DisplayConfigTopologyId), topologyId);
                            DorreTia.Monitor.ClassMonitorControllerBase.GetInstance().ChangeProjectionMode(value);
                        }
                        break;

                    case TargetJob.CloseBasicUI:
                        // RunBackground is true while the basic UI is closed and false while it is
                        // open; openUI also sets it to false.
                        ClassApp2AppCommunication.GetInstance().RunBackground = true;
                        break;
                    case TargetJob.OpenBasicUI:
                        ClassApp2AppCommunication.GetInstance().RunBackground = false;
                        break;
                    case TargetJob.BackToHomePage:
                        lastDDMLocationMonitorID = (int)args.Value["MonitorLocationIndex"];
                        break;
                    case TargetJob.GetForeGroundApp:
                        strFGApp = GetActiveWindowTitle();
                        response.AddVal("ForeGroundApp", strFGApp);
                        break;
                    case TargetJob.ApplyMonitorInformation:
                        // The rescan runs on its own thread so the request returns at once; its
                        // exceptions are logged there because the outer catch cannot see them.
                        var ForceRescan = new Thread(
                        () =>
                        {
                            try
                            {
                                worker?.ForceRescan();
                            }
                            catch (Exception excep)
                            {
                                Logger.LogLine(LogLevel.Normal, "[DO_DisplaySettingsChanged_Thread] ForceRescan:" + excep.ToString());
                            }
                        });
                        ForceRescan.Start();
                        break;
                    case TargetJob.ResetAllSetting:

                        string Type = (string)args.Value["Type"];
                        // Reloads settings from the ini file selected by the "Type" string.
                        new DDMextension.Utility.ReadIniFile().LoadIni(Type);
                        break;
                    // Answer to the HKConflict message WndProc sends; "old", "new" and "hk" carry
                    // the same values WndProc put in. "replace" moves the key combination from the
                    // old function to the new one, and any other answer restores the new
                    // function's hotkey. Key focus is then released in both cases.
                    case TargetJob.HotkeyConflict:
                        if (args.Value["res"].ToString() == "replace")
                        {
                            Logger.LogLine(LogLevel.Info, "The Hotkey is Conflict. Change HotkeyFunc");
                            RegisterSOLTARIXHotkey.GetInstance().ChangeHotkeyFunc(
                                                            this, 
                                                            (int)args.Value["old"], 
                                                            (int)args.Value["new"],
                                                            (HotkeyWinform)args.Value["hk"]);
                        }
                        else
                        {
                            Logger.LogLine(LogLevel.Info, "The Hotkey is Conflict. Restore");
                            RegisterSOLTARIXHotkey.GetInstance().RestoreHotkeyFunc(
                                                            this, 
                                                            (int)args.Value["new"]);
                        }
                        CommunityDataStruct sendData1 = new CommunityDataStruct();
                        sendData1.AddVal("Job", (byte)TargetJob.UnSetKeyFocus);
                        ClassApp2AppCommunication.GetInstance().Send(sendData1);
                        break;
                    case TargetJob.MessageObject:
                        {
                            MessageObject recvObj = new MessageObject();
                            // parseMessage returns false when the payload is not a MessageObject,
                            // and the request is then ignored.
                            if(MessageObject.parseMessage(args, out recvObj))
                            {
                                TargetJob targetJob = recvObj.job;
                                switch (targetJob)
                                {
                                    case TargetJob.UnRegisterHotKey:
                                    case TargetJob.RegisterHotKey:
                                        
                                        {
                                            // param1 holds the hotkey function, param2 an id
                                            // echoed back to the UI, and obj the key combination
                                            // as JSON.
                                            HotkeyFunTable type = (HotkeyFunTable)Enum.ToObject(typeof(HotkeyFunTable), recvObj.param1);
                                            int HKid = recvObj.param2;
                                            HotkeyWinform k = Newtonsoft.Json.JsonConvert.DeserializeObject<HotkeyWinform>(recvObj.obj.ToString());
                                            Logger.LogLine(LogLevel.Info,
                                            $"{this.GetType().Name} RecvFromUIEvent111 RegisterHotKey, type = {type}, param2 = {HKid}, isControl = {k.isControl}, isAlt = {k.isAlt}, isShift = {k.isShift}, keyCode = {k.key}");
                                            bool bResult = false;
                                            var bShowMsg = targetJob == TargetJob.RegisterHotKey; //There is no msg while unregistering.
                                            // Registration and unregistration both go through this
                                            // call; only registration may show a message, and k is
                                            // passed by reference so the result can carry the
                                            // changed key back.
                                            bResult = RegisterSOLTARIXHotkey.GetInstance().ChangeRegisterDDMUserHotkeys(this, (int)type, ref k, bShowMsg);

                                            RegistryResult msg = new RegistryResult(k, bResult);
                                            ClassMessage.sendMessage2WPF(TargetJob.RegisterHotKeyDone, (int)type, HKid, msg);

                                            CommunityDataStruct sendData2 = new CommunityDataStruct();
                                            sendData2.AddVal("Job", (byte)TargetJob.UnSetKeyFocus);
                                            ClassApp2AppCommunication.GetInstance().Send(sendData2);
                                        }
                                        break;
                                    case TargetJob.ReloadDDCCISetting:
                                        break;
                                    case TargetJob.ReInitMonitorInfo:
                                        break;
                                    case TargetJob.ShowToastNotification:
                                        break;
                                    case TargetJob.APPInitComplete:
                                        // Waits three seconds on a separate thread after the UI
                                        // reports it has finished initializing, then starts the
                                        // worker's display-settings-changed timer.
                                        var checkMonitorHWID = new Thread(
                                                                            () =>
                                                                            {
                                                                                Thread.Sleep(3000);
                                                                                worker?.TurnOnDisplaySettingsChangedTimer();
                                                                            });
                                        checkMonitorHWID.Start();
                                        break;
                                    case TargetJob.hdrControlChanged:
                                        break;
                                    case TargetJob.HandleHotkeyFocusChanged:
                                        // param2 equal to 1 means a hotkey text box has focus; any
                                        // other value means focus was lost.
                                        bool bIsHotkeyOnFocus = recvObj.param2 == 1;
                                        // obj is converted through Int64 and int before the enum
                                        // cast so a boxed long from deserialization casts
                                        // correctly.
                                        HotkeyFunTable hotkeyType = (HotkeyFunTable)(int)Convert.ToInt64(recvObj.obj);
                                        Logger.LogLine(LogLevel.Normal,$"Handle HotkeyFocusChanged, bIsHotkeyOnFocus={bIsHotkeyOnFocus.ToString()} type={hotkeyType}");
                                        // The flag on the RegisterSOLTARIXHotkey instance, set
                                        // below, is what WndProc checks to suppress hotkeys while
                                        // a text box is capturing keys.
                                        RegisterHotkey.bIsHotkeyOnFocus = bIsHotkeyOnFocus;
                                        RegisterSOLTARIXHotkey.GetInstance().ChangeHotkeyFocus(bIsHotkeyOnFocus, hotkeyType);

                                        if(!bIsHotkeyOnFocus) Logger.LogLine(LogLevel.Normal, "bIsHotkeyOnFocus: " + bIsHotkeyOnFocus); 
                                        break;
                                    case TargetJob.UnRegisterKeys:
                                        int type_unreg = recvObj.param1;
                                        int id_unreg = recvObj.param2;
                                        RegisterSOLTARIXHotkey.GetInstance().UnRegisterHotkey(this, type_unreg, id_unreg);
                                        break;
                                    case TargetJob.RuntimeCheck:
                                    case TargetJob.RegHotKey:
                                    case TargetJob.CloseToast:
                                        break;
                                    case TargetJob.ScreenSaverPreview:
                                        PowerNap previewScreenSaver = ClassPowerNap.GetInstance();
                                        previewScreenSaver?.OpenScreenSaverSettings();
                                        break;
                                }
                            }
                        }
                        break;
                    
                }
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Info, "Receive from Winform error: " + e.ToString());
            }
        }


        /// <summary>
        /// Handles hotkey, device, display, setting and power messages, then passes every message
        /// to the base handler. Pointer-sized wParam and lParam are cut to their low 32 bits, for
        /// example 0x1_0000_0005 becomes 5. Exceptions are logged and the base handler still runs
        /// afterwards.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            try
            {

                int wParam = (int)(m.WParam.ToInt64() & 0xFFFFFFFF);
                int lParam = (int)(m.LParam.ToInt64() & 0xFFFFFFFF);
                int result = (int)(m.Result.ToInt64() & 0xFFFFFFFF);

                switch (m.Msg)
                {
                    case NativeConstants.WM_HOTKEY:
                        // While hotkeydown is true further WM_HOTKEY messages are ignored; the
                        // shown code sets it but does not reset it.
                        if (hotkeydown)
                            break;
                        hotkeydown = true;
                        // hkid and hk are static so CheckKeyboardState can run the same hotkey
                        // later from the timer.
                        hkid = wParam;
                        Logger.LogLine(LogLevel.Info, $"WM_HOTKEY WndProc IN, id = {hkid}");
                        
                        HkType = RegisterSOLTARIXHotkey.GetInstance().ParseWin32ID(hkid, ref hk);
                        Logger.LogLine(LogLevel.Info, $"WM_HOTKEY trigger HotkeyFunTable = {HkType.ToString()}");
                        
                        // While a hotkey text box has focus, hotkeys are not run; if the pressed
                        // combination belongs to a different function than the focused box, the UI
                        // is asked to resolve the conflict, and its answer arrives as the
                        // HotkeyConflict job in RecvFromUIEvent111.
                        if (RegisterSOLTARIXHotkey.GetInstance().bIsHotkeyOnFocus)
                        {
                            HotkeyFunTable CurrentFocusHKTextbox = RegisterSOLTARIXHotkey.GetInstance().CurrentFocusHKTextbox;
                            if (HkType != CurrentFocusHKTextbox)
                            {
                                //There is a conflict for the duplicate hotkeys
                                {
                                    CommunityDataStruct sendData = new CommunityDataStruct();
                                    sendData.AddVal("Job", (byte)TargetJob.HKConflict);
                                    sendData.AddVal("old", (int)HkType);
                                    sendData.AddVal("new", (int)CurrentFocusHKTextbox);
                                    sendData.AddVal("hk", hk);
                                    Logger.LogLine(LogLevel.Info, $"WM_HOTKEY send HKConflict {HkType} {CurrentFocusHKTextbox} {hk}");
                                    ClassApp2AppCommunication.GetInstance().Send(sendData);
                                }
                            }
                            Logger.LogLine(LogLevel.Info, "bIsHotkeyOnFocus is True, Return.");
                            base.WndProc(ref m);
                            return;
                        }
                        
                        
                        if (HkType == HotkeyFunTable.switchSOLTARIXHotkeyW)
                        {
                            // switchSOLTARIXHotkeyW opens the UI only when the worker has found a
                            // supported display.
                            if (worker == null) return;
                            if (worker.GetDDMStatus() != ClassMainBackground.MainBackgroundStatus.NotFound)
                            {
                                Logger.LogLine(LogLevel.Info, "Press ShortCutKey to open DDM");
                                openUI(HotkeyFunTable.switchSOLTARIXHotkeyW);
                            }
                            base.WndProc(ref m);
                            break;
                        }
                        else if(HkType != HotkeyFunTable.DDMHotkeyW && getKVMSetting().KVMMode != DorreTia.Utility.KVM.KVMType.Network)
                        {
                            if (System.DateTime.Now - _lastHotkeyPress > _cooldownPeriod)
                            {
                                Task.Run(() =>
                                {
                                    RegisterHotkey regHK = new RegisterHotkey();
                                    regHK.WndProc(hkid, HkType, hk);
                                });
                                _lastHotkeyPress = System.DateTime.Now;
                            }
                        }
                        else
                        {
                            // DDMHotkeyW, and every hotkey in Network KVM mode, wait for all keys
                            // to be released; the timer polls once a second through
                            // CheckKeyboardState.
                            KeyboardTimer.Start();
                        }
                        break;
                    case NativeConstants.WM_DEVICECHANGE:
                        switch (wParam)
                        {
                            // Arrival and removal both only start the worker's display-settings
                            // timer, so a burst of device events is left to that timer rather than
                            // handled one by one.
                            case NativeConstants.DBT_DEVICEARRIVAL:
                                Logger.LogLine(LogLevel.Normal, "DeviceNotification.DbtDeviceArrival");
                                worker.TurnOnDisplaySettingsChangedTimer();
                                break;
                            case NativeConstants.DBT_DEVICEREMOVECOMPLETE:
                                Logger.LogLine(LogLevel.Normal, "DeviceNotification.DbtDeviceRemoveComplete");
                                worker.TurnOnDisplaySettingsChangedTimer();
                                break;
                            case 0x0007: // DBT_DEVNODES_CHANGED
                                break;
                        }
                        break;
                    case 0x007E: // WM_DISPLAYCHANGE
                        {
                            // On a display change the UI is told to restart its server and resize.
                            CommunityDataStruct sendData = new CommunityDataStruct();
                            sendData.AddVal("Job", (byte)TargetJob.ReStartServer);
                            sendData.AddVal(Convert.ToString(CommunityDataEnum.ChangeUISize), true);
                            this.Invoke(new MethodInvoker
                            (delegate ()
                            {
                                ClassApp2AppCommunication.GetInstance().Send(sendData);
                            }));
                        }
                        break;
                    case NativeConstants.WM_SETTINGCHANGE:
                        if (IsDisplayChange)
                        {
                            return;
                        }

                        // Only a work-area change is acted on: monitor handles are refreshed
                        // first, then the UI is told to update for the new layout.
                        if (wParam == NativeConstants.SPI_SETWORKAREA)
                        {
                            Logger.LogLine(LogLevel.Normal, "[MouseHook] ===DisplayResolutionChanged.WM_SETTINGCHANGE===");
                            worker.MonitorHandelUpdate();

                            CommunityDataStruct sendData = new CommunityDataStruct();
                            sendData.AddVal("Job", (byte)TargetJob.UpdateUIForDisplaySettingsChanged);
                            ClassApp2AppCommunication.GetInstance().Send(sendData);

                            Logger.LogLine(LogLevel.Normal, "[MouseHook] Proceed SPI_SETWORKAREA finished");
                        }
                        break;
                    default:
                        break;
                    case WM_POWERBROADCAST:
                        // Acts only when network KVM is enabled and not disabled; the lid state is
                        // logged and nothing else changes.
                        if (m.WParam.ToInt32() == PBT_POWERSETTINGCHANGE)
                        {
                            if (DDMNetworkKVMSettings.isNetworkKVMEnable())
                            {
                                if (!DDMNetworkKVMSettings.isNetworkKVMDisable())
                                {
                                    // lParam points to a POWERBROADCAST_SETTING; only the setting
                                    // GUID and the first data byte are read.
                                    var ps = (POWERBROADCAST_SETTING)Marshal.PtrToStructure(m.LParam, typeof(POWERBROADCAST_SETTING));
                                    if (ps.PowerSetting == GUID_LIDSWITCH_STATE_CHANGE)
                                    {
                                        bool lid_open = (ps.Data != 0);
                                        Logger.LogLine(LogLevel.Info, "LIDSWITCH CHANGE. lid open:" + lid_open.ToString());
                                    }
                                }
                            }
                        }
                        break;

                } // end of switch (m.Msg)
                
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Normal, "[Appstartup WndProc] error:" + e.ToString());
            }
            
            base.WndProc(ref m);

        }
        #region Hotkey
        /// <summary>
        /// Managed view of the power-setting notification: the setting GUID, the payload length,
        /// then the first byte of the payload. Reading one byte is enough for a zero or non-zero
        /// lid state.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        internal struct POWERBROADCAST_SETTING
        {
            public Guid PowerSetting;
            public uint DataLength;
            public byte Data;
        }

        /// <summary>
        /// Set on the first accepted WM_HOTKEY; while true, WndProc ignores hotkeys.
        /// </summary>
        public bool hotkeydown = false;
        /// <summary>
        /// Static one-second poll timer started by WndProc for deferred hotkeys and stopped in
        /// CheckKeyboardState.
        /// </summary>
        private static System.Windows.Forms.Timer KeyboardTimer = new System.Windows.Forms.Timer();
        private static int hkid = 0;
        /// <summary>
        /// Number of one-second ticks since the timer was started; reset to 0 whenever the deferred
        /// hotkey runs.
        /// </summary>
        private static int tickct = 0;
        private static HotkeyWinform hk = new HotkeyWinform();

        /// <summary>
        /// Runs the deferred hotkey once no key is pressed, or after the limit if keys stay down.
        /// With all keys up on a tick, the timer stops and the hotkey runs; otherwise ticks are
        /// counted. If keys are still down on the 11th tick (tickct 11, about 11 seconds) the timer
        /// stops and the hotkey runs without a KVM mode.
        /// </summary>
        private void CheckKeyboardState(System.Object sender, EventArgs EventArgs)
        {
            tickct++;
            bool bAnyKeyPressed = DorreTia.Utility.MISCLibrary.IsAnyKeyPressed();
            Logger.LogLine(LogLevel.Info, "Check AnyKeyPressed:" + bAnyKeyPressed.ToString() + ", tick:" + tickct.ToString());
            if (bAnyKeyPressed == false)
            {
                KeyboardTimer.Stop();
                
                if (getKVMSetting() != null)
                {
                    //Hotkey to change source
                    if (HkType == HotkeyFunTable.SwitchNextSourceInput && 
                        getKVMSetting().KVMMode == DorreTia.Utility.KVM.KVMType.Network)
                    {
                        if (DDMNetworkKVMSettings.isNetworkKVMEnable())
                        {
                            if (!DDMNetworkKVMSettings.isNetworkKVMDisable())
                            {
                                Logger.LogLine(LogLevel.Info, "Press ShortCutKey. Try to toggle NetworkKVM input source");
                                int nextInput = SeamlessKVM.SKvmControl.GetInstance().GetNextSourceInSingleDisplayFull();
                                // Values of 0 or less, or values not defined in InputSelectName,
                                // are logged and no source is set.
                                if (nextInput <= 0)
                                {
                                    Logger.LogLine(LogLevel.Info, $"Invalid source({nextInput})");
                                }
                                else if (Enum.IsDefined(typeof(DdmCommon.VCP.Enums.InputSelectName), nextInput))
                                {
                                    DdmCommon.VCP.Enums.InputSelectName inputName = (DdmCommon.VCP.Enums.InputSelectName)nextInput;
                                    Logger.LogLine(LogLevel.Info, $"Press ShortCutKey to toggle NetworkKVM input source({inputName})");
                                    DDMSKvmSystemManager.GetInstance().SetMainSource(nextInput);
                                }
                                else
                                {
                                    Logger.LogLine(LogLevel.Info, $"Press ShortCutKey to toggle NetworkKVM input source. Invalid source({nextInput})");
                                }
                            }
                        }
                    }
                    else 
                    {
                        // Every other hotkey, and the next-source hotkey outside Network KVM mode,
                        // runs through RegisterHotkey with the current KVM mode.
                        RegisterHotkey regHK = new RegisterHotkey();
                        regHK.WndProc(hkid, HkType, hk, getKVMSetting().KVMMode);
                    }
                }
                else
                {
                    Logger.LogLine(LogLevel.Info, "Press ShortCutKey getKVMSetting is null");
                }
                // Reset here so the over-limit check below cannot also fire on the same tick.
                tickct = 0;
            }
            if (tickct > 10)
            {
                Logger.LogLine(LogLevel.Info, "KeyboardTimer stop. Send hotkey.");
                KeyboardTimer.Stop();
                tickct = 0;
                RegisterHotkey regHK = new RegisterHotkey();
                regHK.WndProc(hkid, HkType, hk);
            }
        }

        /// <summary>
        /// Returns null when there is no current monitor info, otherwise the KVM settings for that
        /// monitor.
        /// </summary>
        private KVMSetting getKVMSetting()
        {
            DorreTia.Monitor.MonitorInfo minfo = MISCEX.GetMonitorInfo();
            if (minfo == null) return null;
            KVMSetting ksettingtest = ClassKVMSetting.GetInstance().GetKVMSetting(minfo);
            return ksettingtest;
        }
        #endregion

        /// <summary>
        /// True while the app's own process owns the foreground; set by openUI and WinEventProc,
        /// cleared by WinEventProc when another app comes forward.
        /// </summary>
        public static Boolean bDDMforegroundApp = true;

        void KVMAPITest()
        {
        }

        void OnKVMChangeEvent(DorreTia.EventType type)
        {
            switch (type)
            {
                case EventType.Enable:
                    
                    break;
                case EventType.Disable:


                    break;
                case EventType.ChangeInputPort:

                    break;
            }
        }

        /// <summary>
        /// One specific message value shows a toast; every message, including that one, still goes
        /// to the base handler.
        /// </summary>
        protected override void DefWndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case 0x98765:
                    DorreTia.Utility.Toasts.ShowToast("postadminmessage","test1234");
                    break;
                default:
                    break;
            }
            base.DefWndProc(ref m);
        }

        /// <summary>
        /// Starts a one-shot three-second timer, disposing any earlier one first so only one is
        /// ever pending.
        /// </summary>
        public void SetTimer()
        {
            
            if (aTimer != null)
            {
                aTimer.Dispose();
                aTimer = null;
            }
            aTimer = new System.Timers.Timer(3000);
            // Hook up the Elapsed event for the timer. 
            aTimer.Elapsed += OnTimedEvent;
            aTimer.AutoReset = false;
            aTimer.Enabled = true;
        }

        /// <summary>
        /// Runs once when the timer fires and disposes it, leaving aTimer null for the next
        /// SetTimer call.
        /// </summary>
        private void OnTimedEvent(Object source, System.Timers.ElapsedEventArgs e)
        {
            aTimer.Stop();
            if (aTimer != null)
            {
                aTimer.Dispose();
                aTimer = null;
            }
        }

        /// <summary>
        /// Works out the colour-mode name for a just-set VCP value on a background thread and shows
        /// it on screen when on-screen notifications are on. Nothing happens if the index is out of
        /// range or the monitor lacks ColorInfos or ColorArray. Exceptions, including a missing key
        /// in VCPE2, are logged.
        /// </summary>
        private void CheckShowMessage(int MonitorID, VcpTypes _vcp_type, int _set_value)
        {
            Thread WaitTimmingThread = new Thread(() =>
            {
                try
                {
                    MonitorInfo[] minfos = ClassMonitorControllerBase.GetInstance().MonitorInfos;
                    if (minfos != null && minfos.Length > MonitorID)
                    {
                        string colorcode = "";
                        bool bMessage = false;
                        string activity = minfos[MonitorID].name;
                        if (minfos[MonitorID].ColorInfos == null || minfos[MonitorID].ColorArray == null)
                            return;

                        //SHDR
                        if (minfos[MonitorID].ColorInfos.bHDROn & minfos[MonitorID].ColorInfos.bSupportSHDR & _vcp_type == VcpTypes.sdr_ctrl_mode)
                        {
                            //Get SHDR color
                            bMessage = true;
                            if (ColorPresetModeStruct.VCPF4.ContainsKey(_set_value))
                            {
                                colorcode = ColorPresetModeStruct.VCPF4[_set_value];
                            }
                        }
                        else if (_vcp_type == VcpTypes.select_color_preset | _vcp_type == VcpTypes.hdr_ctrl_mode | _vcp_type == VcpTypes.hdr_metadata_mode | _vcp_type == VcpTypes.display_application)
                        {
                            List<object> ColorArray = minfos[MonitorID].ColorArray.ToList();
                            List<string> ColorString = ColorArray.Select(x => (string)x).ToList();
                            if (_vcp_type == VcpTypes.select_color_preset)
                            {
                                // Reverse lookup by value; several names can share a value, so
                                // when the first match is not one this monitor lists, the loop
                                // picks a name the monitor does list. Example: names A and B both
                                // map to 5 and the monitor lists only B, so B is used.
                                colorcode = ColorPresetModeStruct.VCP14.FirstOrDefault(x => x.Value == _set_value).Key;
                                if (!ColorString.Contains(colorcode))
                                {
                                    foreach (string tempstr in ColorPresetModeStruct.VCP14.Keys)
                                    {
                                        if (ColorString.Contains(tempstr) && (_set_value == ColorPresetModeStruct.VCP14[tempstr]))
                                        {
                                            colorcode = tempstr;
                                            break;

                                        }
                                    }
                                }
                                bMessage = true;
                            }
                            //SDRHDR 
                            else if (_vcp_type == VcpTypes.hdr_ctrl_mode)
                            {
                                // FirstOrDefault on a dictionary yields a default pair, so a value
                                // with no match gives a null name.
                                colorcode = ColorPresetModeStruct.VCPDC.FirstOrDefault(x => x.Value == _set_value).Key;
                                bMessage = true;
                            }
                            else if (_vcp_type == VcpTypes.hdr_metadata_mode)
                            {
                                colorcode = ColorPresetModeStruct.VCPF0.FirstOrDefault(x => x.Value == _set_value).Key;
                                bMessage = true;
                            }
                            else if (_vcp_type == VcpTypes.display_application)
                            {
                                colorcode = ColorPresetModeStruct.VCPE2[_set_value];
                                bMessage = true;
                            }
                            // May adjust the chosen name using the monitor's name and colour list
                            // before it is shown.
                            ColorPresetModeStruct.CheckSpecialCase(activity, ref colorcode, minfos[MonitorID].ColorArray);
                        }

                        //ShowMessgae
                        if (bMessage && DDMUserSettings.isOnScreenNotification())
                        {
                            // Form changes must run on the UI thread; any message form still open
                            // is closed before the new one replaces the static ShowMsg.
                            this.Invoke(new MethodInvoker
                            (delegate ()
                            {
                                string localizedColorCode = MISCEX.getLocalizationStr(colorcode);

                                if (ShowMsg != null) ShowMsg.Close();
                                ShowMsg = new DDMExtension.FormUI.ShowMessage(ShowType.ChangeColorMode, localizedColorCode, -1);
                                ShowMsg.Visible = true;
                                ShowMsg.Show();
                            }));
                        }

                    }
                }
                catch (Exception excep)
                {
                    DorreTia.Logger.LogLine(DorreTia.LogLevel.Info, "[CheckShowMessage] error:" + excep.ToString());
                }
            });
            WaitTimmingThread.Start();
        }

        /// <summary>
        /// Shared by the monitor-switch and colour-mode notices; each new notice replaces the
        /// reference.
        /// </summary>
        public static Form ShowMsg = null;

        private static System.Timers.Timer aTimer = null;

        
        /// <summary>
        /// Tells the UI its window was deactivated, logging the app name that caused it.
        /// </summary>
        private void CloseBasicDeactivated(string appname)
        {
            try
            {
                CommunityDataStruct sendData = new CommunityDataStruct();
                sendData.AddVal("Job", (byte)TargetJob.DeactivatedWindows);
                ClassApp2AppCommunication.GetInstance().Send(sendData);
                Logger.LogLine("CloseBasicUI App:" + appname, LogLevel.Info);
                
            }
            catch (Exception excep)
            {
                Logger.LogLine(LogLevel.Info, $"CloseBasicDeactivated failed!\n {excep}"); 
            }
        }

        

        public static Boolean UWPVisiable = true;
        #region Mouse Hook
        /// <summary>
        /// Installs three out-of-context window-event hooks, each covering a single event, for all
        /// processes and threads, all routed to WinEventProc through dele. Out-of-context callbacks
        /// are delivered to the thread that set the hook, so that thread needs a running message
        /// loop. A failed hook returns IntPtr.Zero, which is logged and later skipped by UnHooks.
        /// </summary>
        public void InitHooks()
        {
                _ForegroundHook = IntPtr.Zero;
                _MoveSizeStartHook = IntPtr.Zero;
                _MoveSizeEndHook = IntPtr.Zero;

                _ForegroundHook =
                                        NativeMethods.SetWinEventHook(
                                                        NativeConstants.EVENT_SYSTEM_FOREGROUND,
                                                        NativeConstants.EVENT_SYSTEM_FOREGROUND,
                                                        IntPtr.Zero,
                                                        dele,
                                                        0,
                                                        0,
                                                        WINEVENT_OUTOFCONTEXT | WINEVENT_SKIPOWNPROCESS);
                Logger.LogLine(LogLevel.Normal, $"[MouseHook] _ForegroundHook return value:{_ForegroundHook}");

                _MoveSizeStartHook =
                                        NativeMethods.SetWinEventHook(
                                                        NativeConstants.EVENT_SYSTEM_MOVESIZESTART,
                                                        NativeConstants.EVENT_SYSTEM_MOVESIZESTART,
                                                        IntPtr.Zero,
                                                        dele,
                                                        0,
                                                        0,
                                                        WINEVENT_OUTOFCONTEXT | WINEVENT_SKIPOWNPROCESS);
                Logger.LogLine(LogLevel.Normal, $"[MouseHook] _MoveSizeStartHook return value:{_MoveSizeStartHook}");

            // Unlike the other two hooks, this one leaves out WINEVENT_SKIPOWNPROCESS. The end of
            // a drag of this process's own "SOLTARIX Network KVM" window is then still reported, and
            // the handler below relies on that.
            _MoveSizeEndHook =
                                        NativeMethods.SetWinEventHook(
                                                        NativeConstants.EVENT_SYSTEM_MOVESIZEEND,
                                                        NativeConstants.EVENT_SYSTEM_MOVESIZEEND,
                                                        IntPtr.Zero,
                                                        dele,
                                                        0,
                                                        0,
                                                        WINEVENT_OUTOFCONTEXT);
            Logger.LogLine(LogLevel.Normal, $"[MouseHook] _MoveSizeEndHook return value:{_MoveSizeEndHook}");
        }
        /// <summary>
        /// Releases each window-event hook that was installed, then stops the keyboard hook and the
        /// mouse engine if present. Called by the finalizer and the AppStartUpExit job.
        /// </summary>
        public void UnHooks()
        {
            if (_ForegroundHook != IntPtr.Zero)
            {
                bool bResult = NativeMethods.UnhookWinEvent(_ForegroundHook);
                Logger.LogLine(LogLevel.Normal, $"[MouseHook] Unhook _ForegroundHook return value:{bResult}");
            }
            if (_MoveSizeStartHook != IntPtr.Zero)
            {
                bool bResult = NativeMethods.UnhookWinEvent(_MoveSizeStartHook);
                Logger.LogLine(LogLevel.Normal, $"[MouseHook] Unhook _MoveSizeStartHook return value:{bResult}");
            }
            if (_MoveSizeEndHook != IntPtr.Zero)
            {
                bool bResult = NativeMethods.UnhookWinEvent(_MoveSizeEndHook);
                Logger.LogLine(LogLevel.Normal, $"[MouseHook] Unhook _MoveSizeEndHook return value:{bResult}");
            }

            if (mKeyboardHook != null)
                this.mKeyboardHook.Stop();

            mMouseEngine?.UnHookAsync();
        }

        // The idea of this callback is to simply raise a C# event notifying any
        // clients attached that a new window gained foreground
        public void WinEventProc(
                        IntPtr hWinEventHook, uint eventType, IntPtr hwnd, int idObject, int idChild,
                        uint dwEventThread, uint dwmsEventTime
                        )
        {
            // Handles the three hooked events: foreground changes keep bDDMforegroundApp current,
            // and the end of a drag of this form's window tells the UI when the window has moved
            // to another monitor.
            RECT OldRect;
            switch (eventType)
            {
                case NativeConstants.EVENT_SYSTEM_FOREGROUND:
                    string title = GetActiveWindowTitle();
                    Logger.LogLine(LogLevel.Info, "[GetActiveWindowTitle]" + title);

                    // Foreground belongs to this app when the process name matches the assembly
                    // title or "SOLTARIX-NKVM". The window rectangle is kept only for the Basic or
                    // Full UI windows.
                    if (title == Logger.Assemblytitle || title == "SOLTARIX-NKVM")
                    {
                        IntPtr h = NativeMethods.GetForegroundWindow();
                        string name = ClassVcpEngine.GetWindowTitle(h);
                        if (name == Logger.Assemblytitle + "_Basic" || name == Logger.Assemblytitle + "_Full")
                        {
                            NativeMethods.GetWindowRect(h, out DdmRECT);
                        }

                        bDDMforegroundApp = true;
                        Logger.LogLine(LogLevel.Info, "[Set bDDMforegroundApp true]");
                    }
                    else if (bDDMforegroundApp == true)
                    {
                        bDDMforegroundApp = false;
                        Logger.LogLine(LogLevel.Info, "[Set bDDMforegroundApp false]");
                    }
                    break;
                case NativeConstants.EVENT_SYSTEM_MOVESIZESTART:
                    Logger.LogLine(LogLevel.Normal, "[MouseHook] EVENT_SYSTEM_MOVESIZESTART");
                    // Recorded at the start of a drag; the end handler reads the title again from
                    // its own hwnd.
                    _dragWindowName = ClassVcpEngine.GetWindowTitle(hwnd);
                    Logger.LogLine(LogLevel.Normal, $"[MouseHook] *MOVESIZESTART* Drag window name:{_dragWindowName}, handle:{hwnd}");
                    break;
                case NativeConstants.EVENT_SYSTEM_MOVESIZEEND:
                    Logger.LogLine(LogLevel.Normal, "[MouseHook] EVENT_SYSTEM_MOVESIZEEND");
                    _dragWindowName = ClassVcpEngine.GetWindowTitle(hwnd);
                    // Matches windows whose title starts with the same text InitializeComponent
                    // sets as this form's Text.
                    if (_dragWindowName.StartsWith("SOLTARIX Network KVM"))
                    {
                        int MonitorLocationIndex = 0;
                        _IMonitorLocationUtils.CurrentMonitorWorkingArea(
                            ref MonitorLocationIndex);
                        int locationData = DDMConfig.lasterMonitorIndex;
                        // The UI moves to another monitor.
                        if (MonitorLocationIndex != locationData &&
                            MonitorLocationIndex != -1)
                        {
                            CommunityDataStruct sendData = new CommunityDataStruct();
                            sendData.AddVal("Job", (byte)TargetJob.OpenBasicMode);
                            sendData.AddVal(Convert.ToString(CommunityDataEnum.ChangeUISize), true);
                            sendData.AddVal(Convert.ToString(CommunityDataEnum.MonitorId), MonitorLocationIndex);
                            this.Invoke(new MethodInvoker
                            (delegate ()
                            {
                                ClassApp2AppCommunication.GetInstance().Send(sendData);
                            }));
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Parent folder of the start-up path, for example "C:\App\bin" gives "C:\App" and
        /// AppDataimg becomes "C:\App\Resources\".
        /// </summary>
        public static readonly string RootAppPth = Path.GetDirectoryName(System.Windows.Forms.Application.StartupPath);
        public static readonly string AppDataimg = RootAppPth + "\\Resources\\";

        #endregion
    }
}
