/*
 * Runs as the entry point of a WPF process that either shows a boot notice or hosts the seamless
 * KVM logon components. OnStartup checks paths and process policy, then branches. Notice-only mode
 * shows a toast and kills the process when it finishes. Otherwise it builds the DDM access chain
 * and the system manager, then takes one of two paths. With no user logged in, only
 * SKvmLogonControlHandler runs, started and stopped on monitor and session events. With a user
 * logged in, key renewal and the logon mouse pipe start. Both paths share one
 * SKvmLogonControlHandler kept in a static field.
 */
using DDMextension.SeamlessKVM;
using DdmCommon;
using DorreTia;
using DorreTia.Utility;
using Microsoft.Win32;
using SeamlessKVM;
using ShareMouseUtility;
using ShareMouseUtility.KVM;
using ShareMouseUtility.Pipe;
using ShareMouseUtility.Security;
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using DalroVan;
using DalroVan.StateMachine.SOLTARIX;

namespace ReceiveKMEventWinLogon
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        private object startupObj = new object();
        /// <summary>
        /// The assembly version string, or empty when the assembly has none; it is passed to
        /// SystemServiceLogger.InitLogger.
        /// </summary>
        public static string version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? "";

        /// <summary>
        /// Static fields keep these objects, and the event subscriptions on them, reachable for the
        /// whole process after OnStartup returns.
        /// </summary>
        private static MouseHandler _mouseHandler;
        private static DDMSKvmSystemManager _systemManager;
        private static SKvmKeyManagement _skvmKeyManagement;
        private static MonitorInfoHelper _monitorInfoHelper;
        private static SKvmLogonControlHandler _skvmLogonControlHandler;
        private static DdmLogonNoticeHandler _ddmLogonNoticeHandler;

        /// <summary>
        /// InitializeComponent attaches this to Startup; it has no body, so all startup work is in
        /// the OnStartup override.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            ProgramDataHandler.CheckPth();
            ProgramDataHandler.CheckProgramPth();

            // Application should start from its installation path,
            BinaryCheckHelper.CheckInstallPath($@"C:\{Constant.BinaryPackageFolder}");

            // Security check: Check the authenticiy of this process, only for offical release
            if (BinaryCheckHelper.CheckOfficialRelease())
            {
                BinaryCheckHelper.CheckInstalledLibraries();
            }

            // Sets the default DLL directories for the application.
            if (!MitagationPolices.SetProcessMitagationPolicy())
            {
                // If the mitigation policy cannot be applied, nothing below is started.
                return;
            }

            // Notice-only mode is chosen from the command-line arguments and never reaches the KVM
            // setup below. It ends by killing the process, either at once or when the notice
            // finishes.
            if (StartArguments.IsNoticeOnly(Environment.GetCommandLineArgs()))
            {
                if (DDMNetworkKVMSettings.isNetowrkKVMOn())
                {
                    // The language comes from the installed UI culture, not from a user setting.
                    var lang = DdmLogonLanguageHandler.GetCurrentLanguage();
                    var notice = LanguageLibrary.GetLocalizationString("DDMBootNotice", lang);
                    writeEventLog("Show DDM Notice");
                    _ddmLogonNoticeHandler = new DdmLogonNoticeHandler(notice);
                    _ddmLogonNoticeHandler.Finished += OnDdmLogonNoticeFinished;
                    // Start returns at once because the toast is shown from a timer;
                    // OnDdmLogonNoticeFinished then ends the process.
                    _ddmLogonNoticeHandler.Start();
                    return;
                }

                // Kill self, since network kvm is off.
                Process.GetCurrentProcess().Kill();
                Environment.Exit(0);
            }

            // Default menu running(Network KVM combo disabled), startup from service(user LOGGED OFF)
            writeEventLog("Skvm(logon) on startup.");
            // The system-service flag is set before GetSystmService is read below.
            ProgramDataHandler.SetSystmService(true);

            SystemServiceLogger.InitLogger(version);
            Logger.LogLine(LogLevel.Trace, "Skvm(logon) on startup.");
            var userLoggedIn = CheckLogin();
            Logger.LogLine(LogLevel.Trace, $"Skvm(logon) checkLogin result {userLoggedIn}");
            // The host's client library, where the display manager (BRANOVIO.0.UX) loads it from.
            var commStream = new ClientCommunicationStream(new DynamicVCPSDKWrapper(FortifyUtils.BrokenAccess.Validator.SecurityPathFilter(@"C:\Program Files\Torritix\Torritix Display and Peripheral Manager\VCPSDK.dll")));
            // This helper only feeds the access object; the helper watched for plug events is a
            // separate instance created below.
            var monitorInfoHelper = new MonitorInfoHelper(new MonitorUtilities(), new DDMUserSettingsService());
            var ddmAccess = new TorlatoDdmAccess(commStream, monitorInfoHelper, ProgramDataHandler.GetSystmService());
            // The access object and its state machine refer to each other: the machine gets
            // ddmAccess in its constructor, and ddmAccess receives the machine through
            // Initialization.
            TorlatoDdmAccess.SoltarixStateMach _soltarixState = new TorlatoDdmAccess.SoltarixStateMach(ddmAccess, 10000, 300000);
            ddmAccess.Initialization(_soltarixState);

            DDMSKvmSystemManager.Initialization(ddmAccess, ProgramDataHandler.GetSystmService(), false);

            ddmAccess.Start();

            _systemManager = DDMSKvmSystemManager.GetInstance();

            // The handler is created on both paths: when logged off it is started directly, and
            // when logged in it is reached through SKvmKeyManagement.
            _skvmLogonControlHandler = new SKvmLogonControlHandler(_systemManager);

            if (!userLoggedIn)
            {
                var networkKvmOn = new DDMSKvmSettings().isNetworkKVMOn;
                Logger.LogLine(LogLevel.Trace, $"Skvm(logon) isNetworkKVMOn={networkKvmOn}");

                if (!networkKvmOn)
                {
                    writeEventLog("Skvm(logon) disabled for running");
                    App.Current.Shutdown();
                    return;
                }

                // Network KVM on
                writeEventLog("Skvm(logon) ran in network kvm mode.");
                // Only ConsoleDisconnect acts on this event; see SystemEvents_SessionSwitch.
                SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;

                _monitorInfoHelper = new MonitorInfoHelper(new MonitorUtilities(), new DDMUserSettingsService());
                _monitorInfoHelper.MonitorPlugDetected += OnMonitorInfoHelperDisplaySettingsChanged;

                // The handler starts only when at least one supported monitor is present. Later
                // plugs and unplugs start or stop it through
                // OnMonitorInfoHelperDisplaySettingsChanged.
                if (_monitorInfoHelper.GetSupportedMonitorInfo().Count > 0)
                {
                    _skvmLogonControlHandler.Start();
                }

                // Returning opens no window, so the process stays alive to handle session and
                // monitor events.
                return;
            }

            // User logged in, tray icon, etc,.
            writeEventLog("Skvm(logon) ran in default mode.");
            LogHelper.SetDdmLogFolder();
            LogHelper.InitLogger("ReceiveKMEventWinLogon");
            _skvmKeyManagement = new SKvmKeyManagement(_skvmLogonControlHandler);
            _mouseHandler = new MouseHandler(_skvmKeyManagement);
            _mouseHandler.Start(PipeNames.LOGON); // use service key.
            // Renewed is subscribed before Start because Start renews at once, raising Renewed
            // synchronously, when the saved expiry is missing or already past.
            _skvmKeyManagement.Renewed += _mouseHandler.OnKeysRenewed;
            _skvmKeyManagement.Start();
        }


        private void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            Logger.LogLine(LogLevel.Warning, $"Skvm(logon) session switch reason: + {e.Reason}");
            // Every reason is logged, but only ConsoleDisconnect acts, stopping the handler. In
            // this code only a later monitor plug event calls Start again.
            switch (e.Reason)
            {
                case SessionSwitchReason.ConsoleDisconnect:
                    _skvmLogonControlHandler?.Stop();
                    break;
            }
        }


        private void OnMonitorInfoHelperDisplaySettingsChanged(object sender, IDdmNotification e)
        {
            var monitorInfoHelper = sender as MonitorInfoHelper;
            // Only MonitorPlugDetection notifications sent by a MonitorInfoHelper are handled; any
            // other sender or notification type is ignored.
            if (monitorInfoHelper != null && e is MonitorPlugDetection)
            {
                // Start and Stop both check whether the control is running, so repeated plug
                // events do not start or stop it twice.
                if (monitorInfoHelper.GetSupportedMonitorInfo().Count > 0)
                {
                    _skvmLogonControlHandler?.Start();
                    return;
                }

                _skvmLogonControlHandler?.Stop();
            }
        }

        private void OnDdmLogonNoticeFinished(object sender, bool e)
        {
            // e is true when the toast was shown and false when every retry failed.
            writeEventLog($"Exit DDM Notice ({e})");

            // Kill self, since network kvm is off.
            Process.GetCurrentProcess().Kill();
            Environment.Exit(0);
        }

        /// <summary>
        /// Registers the event source on first use, which needs administrative rights, then writes
        /// one Information entry. Exceptions from EventLog are not caught here.
        /// </summary>
        private void writeEventLog(string msg)
        {
            string sSource = "ShareMouseService2";
            string sLog = "ReceiveKMEventWinLogon";
            if (!EventLog.SourceExists(sLog))
            {
                EventLog.CreateEventSource(sLog, sSource);
            }
            using (EventLog eventLog = new EventLog(sSource))
            {
                eventLog.Source = sLog;
                eventLog.WriteEntry(msg, EventLogEntryType.Information);
            }
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        public void InitializeComponent()
        {
            this.Startup += new StartupEventHandler(Application_Startup);
        }

        /// <summary>
        /// Application Entry Point.
        /// </summary>
        [System.STAThreadAttribute()]
        public static void Main()
        {
            // Custom entry point: WPF needs an STA thread, and InitializeComponent runs before Run
            // so the Startup handler is attached first.
            ReceiveKMEventWinLogon.App app = new ReceiveKMEventWinLogon.App();
            app.InitializeComponent();
            app.Run();
        }
    }
}
