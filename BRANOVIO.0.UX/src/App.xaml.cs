using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using DorreTia.Utility;

using System.Reflection;
using BRANOVIO._0_UX;
using System.Runtime.InteropServices;
using ModernWpf;
using MessageBox = System.Windows.MessageBox;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;



using System.Diagnostics;
using DorreTia;
using static DorreTia.Utility.DDMNetworkAppSettings;

using DalroVan;
using DalroVan.DdmSkvm;
using DorreTia.UISetting;
using DdmCommon;
using DdmCommon.Utilities;
using DdmCommon.CommunicationStream;
using DalroVan.StateMachine.SOLTARIX;
using BRANOVIO._0_UX.DorreTia.Utility;
using FortifyUtils.BrokenAccess;
using SeamlessKVM;

namespace BRANOVIO._0_UX
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        //only allow one instance of DDM /e5.x
        private static System.Threading.Mutex _mutex;
        private const string appName = "BRANOVIO.0";
        private System.Windows.Window _showPinWindow;

        private const int DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE_V2 = -4;

        [DllImport("user32.dll")]
        private static extern bool SetProcessDpiAwarenessContext(int dpiFlag);
        private PersonalizeSetting personalizeSetting { get; set; }
        string DDMVer = Assembly.GetExecutingAssembly().GetName().Version.ToString();


        public App()
        {
            bool isWin7 = System.Environment.OSVersion.Version.Major < 6;
            if (!isWin7)
            {
                try
                {
                    SetProcessDpiAwarenessContext(DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE_V2);
                }
                catch (EntryPointNotFoundException)
                { }
            }
            //check ProgramData folder.
            ProgramDataHandler.CheckPth();
            //check app signature
            global::DorreTia.Logger.InitInstallerVersionAndOfficialFlag(DDMVer);
            if(global::DorreTia.Logger.IsInstallerVersionOfficial)
            {
                string? currentDir = null;
                try
                {
                    currentDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);


                    string? installPath = (string?)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Torritix\DDPMW-NKVM", "InstallPath", null!);
                    if (!installPath.Equals(currentDir, StringComparison.OrdinalIgnoreCase))
                    {
                        global::DorreTia.Logger.LogLine(global::DorreTia.LogLevel.Warn, "InstallPath from Registry : " + installPath);
                        global::DorreTia.Logger.LogLine(global::DorreTia.LogLevel.Warn, "Launch DDM from invalid path : " + currentDir);
                        global::DorreTia.Logger.LogLine(global::DorreTia.LogLevel.Warn, "Exit DDM...");
                        MISC.ExitDDM();
                    }
                    else
                    {
                        global::DorreTia.Logger.LogLine(global::DorreTia.LogLevel.Info, "InstallPath from Registry : " + installPath);
                        global::DorreTia.Logger.LogLine(global::DorreTia.LogLevel.Info, "Launch DDM from valid path : " + currentDir);
                    }
                }
                catch (Exception ex)
                {
                    global::DorreTia.Logger.LogLine(global::DorreTia.LogLevel.Warn, $"In check DDM executaing path.  {ex}");
                    MISC.ExitDDM();
                }

                if (!string.IsNullOrEmpty(currentDir))
                {
                    DirectoryInfo dirInfo = new DirectoryInfo(currentDir);
                    FileInfo[] fileInfos = dirInfo.GetFiles("*.dll");
                    global::DorreTia.Logger.LogLine(global::DorreTia.LogLevel.Info, $"   Num of dll is {fileInfos.Length}");
                    foreach (FileInfo file in fileInfos)
                    {
                        if (!File.Exists(file.FullName))
                            throw new Exception(string.Format("{0} not found!", file.Name));

                        if (!TrustedCaValidator.IsTrusted(file.FullName))
                        {
                            throw new Exception(string.Format("{0} is not signed with trusted CA", file.FullName));
                        }
                    }
                    fileInfos = dirInfo.GetFiles("*.exe");
                    global::DorreTia.Logger.LogLine(global::DorreTia.LogLevel.Info, $"   Num of exe is {fileInfos.Length}");
                    foreach (FileInfo file in fileInfos)
                    {
                        if (!File.Exists(file.FullName))
                            throw new Exception(string.Format("{0} not found!", file.Name));

                        if (!TrustedCaValidator.IsTrusted(file.FullName))
                        {
                            throw new Exception(string.Format("{0} is not signed with trusted CA", file.FullName));
                        }
                    }
                }
            }
            else
            {
                global::DorreTia.Logger.LogLine(LogLevel.Info, $"-------------------");
                global::DorreTia.Logger.LogLine(LogLevel.Info, $"Do NOT verify signature, because the running DDM is not official release.");

            }

            //check program folder.
            ProgramDataHandler.CheckProgramPth();
            RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;

            AppContext.SetSwitch("Switch.System.Windows.Input.Stylus.EnablePointerSupport", true);

        }



        private void SystemParameters_StaticPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SystemParameters.HighContrast))
                MISC.CheckHighContrast();
        }

        public static void DisableWPFTabletSupport()
        {
            // Get a collection of the tablet devices for this window.  
            TabletDeviceCollection devices = Tablet.TabletDevices;

            if (devices.Count > 0)
            {
                // Get the Type of InputManager.  
                Type inputManagerType =
                typeof(InputManager);

                // Call the StylusLogic property on the InputManager.Current instance.  
                object stylusLogic = inputManagerType.InvokeMember("StylusLogic",
                BindingFlags.GetProperty | BindingFlags.Instance | BindingFlags.NonPublic,
                null, InputManager.Current, null);

                if (stylusLogic != null)
                {
                    //  Get the Type of the StylusLogic.  
                    Type stylusLogicType = stylusLogic.GetType();

                    // Loop until there are no more devices to remove.  
                    while (devices.Count > 0)
                    {
                        // Invoke the OnTabletRemoved method on the   
                        // StylusLogic instance for each device in the   
                        // tablet device collection.  
                        stylusLogicType.InvokeMember("OnTabletRemoved",
                        BindingFlags.InvokeMethod | BindingFlags.Instance
                        | BindingFlags.NonPublic, null, stylusLogic,
                        new object[] { (uint)0 });
                    }
                }
            }

        }

        void ApplicationStartUp(object sender, StartupEventArgs e)
        {
            Logger.LogLine(LogLevel.Info, $"{GetType().Name} ApplicationStartUp, e.Args.Length = {e.Args.Length}");

            foreach (string arg in e.Args)
            {
                Logger.LogLine(LogLevel.Info, $"{GetType().Name} ApplicationStartUp, arg = {arg}");
            }

            Logger.LogLine(LogLevel.Info, $"{GetType().Name} ApplicationStartUp, e.Args = {e.Args}");
        }

        /// <summary>
        /// https://docs.microsoft.com/en-us/dotnet/framework/wpf/app-development/exception-handling-in-wpf-applications
        ///  AppDomain.Current.UnhandledException
        ///  Dispatcher.UnhandledException +=
        ///  TaskScheduler.UnobservedTaskException +=
        /// </summary>
        private void SetupExceptionHandling()
        {
            AppDomain.CurrentDomain.UnhandledException += (s, e) =>
                LogUnhandledException((Exception)e.ExceptionObject, "AppDomain.CurrentDomain.UnhandledException");

            DispatcherUnhandledException += (s, e) =>
            {
                LogUnhandledException(e.Exception, "Application.Current.DispatcherUnhandledException");
                e.Handled = true;
            };

            TaskScheduler.UnobservedTaskException += (s, e) =>
            {
                LogUnhandledException(e.Exception, "TaskScheduler.UnobservedTaskException");
                e.SetObserved();
            };
        }

        private void LogUnhandledException(Exception exception, string source)
        {
            string message = $"Unhandled exception ({source})";
            try
            {
                System.Reflection.AssemblyName assemblyName = System.Reflection.Assembly.GetExecutingAssembly().GetName();
                message = $"Unhandled exception in {assemblyName.Name} v{assemblyName.Version}";
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Warn, "[Exception in LogUnhandledException]" + ex.ToString());
            }
            finally
            {
                Logger.LogLine(LogLevel.Warn, "[Exception in LogUnhandledException] exception: " + exception.ToString());
                Logger.LogLine(LogLevel.Warn, "[Exception in LogUnhandledException] message: " + message);
            }
        }

        private void initTheme()
        {
            try
            {
                LanguageHandler.checkLanguage();
                if (personalizeSetting.Theme == ColorTheme.Dark)
                {
                    Logger.LogLine(LogLevel.Info, "initTheme Dark. ");
                    ModernWpf.ThemeManager.Current.ApplicationTheme = ModernWpf.ApplicationTheme.Dark;
                    App.Current.Resources.MergedDictionaries[1].Source = new Uri("pack://application:,,,/UI/Theme/Dark.xaml", UriKind.RelativeOrAbsolute);
                }
                else if (personalizeSetting.Theme == ColorTheme.Light)
                {
                    Logger.LogLine(LogLevel.Info, "initTheme Light. ");
                    App.Current.Resources.MergedDictionaries[1].Source = new Uri("pack://application:,,,/UI/Theme/Light.xaml", UriKind.RelativeOrAbsolute);
                    ModernWpf.ThemeManager.Current.ApplicationTheme = ModernWpf.ApplicationTheme.Light;
                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Warn, "[initTheme] error:" + ex.ToString());
            }
        }

        private void CheckStartUp()
        {
            //boot with pc.
            SetAutoStart autoStartClass = new SetAutoStart();

            autoStartClass.SetMeAutoStart(personalizeSetting.runStartup);
        }

        private void IconClickEvent()
        {
            if (FormHandler.GetInstance().APPVisable)
            {
                if (FormHandler.GetInstance().curPage == "Full")
                {
                    Logger.LogLine(LogLevel.Info, "Click NotifyIcon to open UI");
                    ClassMessageBroker.Publish_OpenUI();
                }
                else
                {
                    Logger.LogLine(LogLevel.Info, "Click NotifyIcon to close UI");
                    ClassMessageBroker.Publish_CloseUI();
                }
            }
            else
            {
                Logger.LogLine(LogLevel.Info, "Click NotifyIcon to open UI");
                ClassMessageBroker.Publish_OpenUI();
            }
        }

        protected override async void OnStartup(StartupEventArgs e)
        {
            string[] args = e?.Args;

            bool createdNew = true;
            if (GetNetworkKvmSettings(args, out int result))
            {
                Logger.LogLine(LogLevel.Info, $"{string.Join(" ", args)}={result}");
                Environment.Exit(result);
                return;
            }
            try
            {
                _mutex = new System.Threading.Mutex(true, appName, out createdNew);

                Logger.LogLine(LogLevel.Info, string.Format("{0} {1} Mutex({2})={3}", GetType().Name, nameof(OnStartup), appName, createdNew));
            }

            catch (System.Exception ex)
            {
                Logger.LogLine(LogLevel.Error, string.Format("{0} {1} exception, e = {2}", GetType().Name, nameof(OnStartup), ex.Message));
            }

            if (!createdNew)
            {
                int runningInstanceCount = this.GetRunningInstanceCount();
                Logger.LogLine(LogLevel.Info, $"App OnStartup runningInstanceCount={runningInstanceCount}");
                if (runningInstanceCount >= 4)
                {
                    Logger.LogLine(LogLevel.Info, "App OnStartup too many running instance, exit myself");
                    Environment.Exit((int)ProcessCLIResult.TooManyDdmRunning);
                }
                ProcessCLIResult process = await CreateClient(args);
                Logger.LogLine(LogLevel.Info, $"CreateClient {string.Join(" ", args)} result={process}");
                int code = 0;
                switch (process)
                {
                    case ProcessCLIResult.DoNothing:
                        code = 0;
                        break;
                    case ProcessCLIResult.Success:
                        code = 0;
                        break;
                    case ProcessCLIResult.Redundant:
                        code = (int)ProcessCLIResult.Redundant;
                        break;
                    case ProcessCLIResult.Conflict:
                        code = (int)ProcessCLIResult.Conflict;
                        break;
                    case ProcessCLIResult.NoPermission:
                        code = (int)ProcessCLIResult.NoPermission;
                        break;
                    default:
                        code = -4;
                        break;
                }
                Environment.Exit(code);
            }
            else
            {

                Logger.InitLogger(DDMVer);
                TelemetryLogger.InitLogger(DDMVer);


                SetupExceptionHandling();
                Logger.LogLine(LogLevel.Info, "---------------------------OnStartup---------------------------------");

                ToastHandler.ClearHistoryToast();



                if (args != null)
                {
                    Logger.LogLine(LogLevel.Info, string.Format("{0} ApplicationStartUp, args.Length = {1}", GetType().Name, args.Length));

                    foreach (string currentArgs in args)
                    {
                        Logger.LogLine(LogLevel.Info, string.Format("{0} ApplicationStartUp, arg = {1}", GetType().Name, currentArgs));

                    }
                }

                bool isSupported = CheckOSBuildVersion();
                bool isLaunchedFromServiceLaunch = false;
                if (isSupported)
                {
                    string tmpcmd = "";
                    if (args != null)
                    {
                        tmpcmd = String.Join(" ", args);
                        Logger.LogLine(LogLevel.Info, string.Format("{0} ApplicationStartUp, e.Args = {1}", GetType().Name, tmpcmd));
                    }


                    for (int i = 0; i < e.Args.Length; i++)
                    {
                        if (e.Args[i].ToString().Contains("ServiceLaunch"))
                        {
                            isLaunchedFromServiceLaunch = true;
                        }
                    }
                    if (isLaunchedFromServiceLaunch)
                    {
                        if (!DDMNetworkKVMSettings.isNetowrkKVMOn())
                        {

                            Logger.LogLine(LogLevel.Info, string.Format("{0} ApplicationStartUp, exit service launch DDM", GetType().Name));

                            MISC.ExitDDM();
                        }
                    }
                    bool isOTAInstallation = false;
                    for (int i = 0; i < e.Args.Length; i++)
                    {
                        if (e.Args[i].ToString().Contains("InstallLaunch"))
                        {
                            isOTAInstallation = true;
                        }
                    }

                    try
                    {
                        SystemParameters.StaticPropertyChanged += SystemParameters_StaticPropertyChanged;
                    }
                    catch(Exception ex)
                    {
                        Logger.LogLine(LogLevel.Error, "[StaticPropertyChanged]error:" + ex.ToString());
                    }
                    //check registery.
                    RegistryHandler.init();

                    personalizeSetting = ClassPersonalizeSetting.GetInstance().GetPersonalizeSetting();
                    //only launch one form, prevent click icon twice to launch.
                    FormHandler.GetInstance();

                    Logger.LogLine(LogLevel.Info, "Main Create Server. ");
                    CreateServer(args);

                    initTheme();
                    MISC.CheckHighContrast();
                    
                    Logger.LogLine(LogLevel.Info, "IconClickEvent Finish. ");

                    FormHandler.GetInstance().CreateMainMenu();
                    DDMExtension.DDMHandler.DDMHandler.CreateWndInstance();
                    DDMExtension.DDMHandler.DDMHandler.GetInstance().RecieveEvent -= BasicRecieveEventHandler.GetInstance().BasicRecieveEvent;
                    DDMExtension.DDMHandler.DDMHandler.GetInstance().RecieveEvent += BasicRecieveEventHandler.GetInstance().BasicRecieveEvent;

                    Logger.LogLine(LogLevel.Info, "BasicUI new. ");
                    Logger.LogLine(LogLevel.Info, "APPVisable: " + FormHandler.GetInstance().APPVisable.ToString());

                    bool isVCPSDKLoaded = false;


                    if (DDMNetworkKVMSettings.isNetworkKVMEnable())
                    {
                        if (DDMNetworkKVMSettings.isNetworkKVMDisable())
                        {
                            Logger.LogLine(LogLevel.Info, $"DDMNetworkKVMSettings.isNetworkKVMDisable() == true");
                            Environment.Exit(0);
                        }
                        else
                        {
                            string VCPSDKFileLocationPath = @"C:\Program Files\Torritix\Torritix Display and Peripheral Manager\VCPSDK.dll";
                            string validatedVCPSDKFileLocation = Validator.SecurityPathFilter(VCPSDKFileLocationPath);
                            string validatedPath = Validator.SecurityPathFilter(validatedVCPSDKFileLocation);

                            ClientCommunicationStream clientCommunicationStream = new ClientCommunicationStream(new DynamicVCPSDKWrapper(""));

                            bool isOfficialVersion = Logger.IsInstallerVersionOfficial;

#if DEBUG
                            bool debugMode = true;
#else
                            bool debugMode = false;
#endif
                            if (validatedPath == null)
                            {
                                Logger.LogLine(LogLevel.Warn, $"validatedPath is null");
                                isVCPSDKLoaded = false;
                            }
                            else
                            {
                                // In debug build or installer is not official version, ignore Verify signature and load DLL directly
                                if (debugMode || !isOfficialVersion)
                                {
                                    Logger.LogLine(LogLevel.Warn, "not verify signed in debug or non-official version");
                                    isVCPSDKLoaded = true;
                                }
                                else
                                {
                                    bool isTorlatoSigned = CertValidator.VerifyTorlatoSigned(validatedPath);
                                    bool isTorritixSigned = CertValidator.VerifyTorritixSigned(validatedPath);
                                    Logger.LogLine(LogLevel.Info, $"verify signed {validatedPath} isTorlatoSigned:{isTorlatoSigned} isTorritixSigned:{isTorritixSigned}");
                                    isVCPSDKLoaded = isTorlatoSigned || isTorritixSigned;
                                }
                            }

                            if (isVCPSDKLoaded)
                            {
                                clientCommunicationStream = new ClientCommunicationStream(new DynamicVCPSDKWrapper(validatedPath));
                            }
                            var monitorInfoHelper = new DdmCommon.MonitorInfoHelper(new MonitorUtilities(), new DdmCommon.DDMUserSettingsService());
                            var torlatoDdmAccess = new DalroVan.TorlatoDdmAccess(clientCommunicationStream, monitorInfoHelper, ProgramDataHandler.GetSystmService());
                            int defaultPollingQueryInMs = 10000;
                            int maxTimeToCheckTimeoutInMs = isLaunchedFromServiceLaunch || isOTAInstallation ? 300 * 1000 : 45 * 1000;
                            var soltarixStateMach = new DalroVan.TorlatoDdmAccess.SoltarixStateMach(torlatoDdmAccess, defaultPollingQueryInMs, maxTimeToCheckTimeoutInMs);
                            torlatoDdmAccess.Initialization(soltarixStateMach);
                            DDMextension.SeamlessKVM.DDMSKvmSystemManager.Initialization(torlatoDdmAccess, ProgramDataHandler.GetSystmService(), isLaunchedFromServiceLaunch);
                            SKvmControl.Initialize(new DDMextension.SeamlessKVM.DDMSKvmSettings(), DDMextension.SeamlessKVM.DDMSKvmSystemManager.GetInstance());

                            SKvmUIControlHandler.GetInstance();

                            isVCPSDKLoaded = true;
                            if (isLaunchedFromServiceLaunch || isOTAInstallation)
                            {
                                Logger.LogLine(LogLevel.Info, $"Set cluster online notification time to default");
                                DDMUserSettings.SetOTANextCheckTime();
                            }
                            DDMextension.SeamlessKVM.DDMSKvmSystemManager.GetInstance().PostInitialization();
                            soltarixStateMach.Initialize(new DDMNetworkKVMSettingsService(), SKvmControl.GetInstance());
                            torlatoDdmAccess.Start();
                            DDMextension.SeamlessKVM.RegisterSOLTARIXHotkey.Initialize(SKvmControl.GetInstance(), DDMextension.SeamlessKVM.DDMSKvmSystemManager.GetInstance(), torlatoDdmAccess, ClassDDMHotKeySetting.GetInstance().DDMHotKeySettings, new DDMextension.SeamlessKVM.Wrappers.DDMUserSettingsWrapper());
                            Misc misc = new Misc();
                            misc.RunCliQueue();
                        }
                        DDMNetworkUserSettings.setNetworkKVMOn(isVCPSDKLoaded && DDMNetworkKVMSettings.isNetowrkKVMOn());
                    }
                    else
                    {
                        Logger.LogLine(LogLevel.Info, $"DDMNetworkKVMSettings.isNetworkKVMEnable() != true");
                    }



                }
                else
                {
                    MessageBox.Show("Windows version must be win10 1809 or above.");
                    Environment.Exit(0);
                }
            }


        }



        private void CheckRunOnceRule(IniFile MyIni, string Silent)
        {
            personalizeSetting = ClassPersonalizeSetting.GetInstance().GetPersonalizeSetting();
            try
            {
                personalizeSetting.bFirstLaunch = false;
                personalizeSetting.SaveFirstLaunch();

                CheckNotifyUpdateRule(MyIni);
                CheckTelemetryRule(MyIni, Silent);
                DDMExtension.DDMHandler.DDMHandler.GetInstance().TelemetryHandler.CheckSendOneTimePing();
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Warn, "[CheckRunOnceRule] " + ex?.ToString());
            }


        }

        private void CheckNotifyUpdateRule(IniFile MyIni)
        {

            string strNotifyUpdate = MyIni.Read("NotifyUpdate", "RunOnce");
            Logger.LogLine(LogLevel.Warn, "ini NotifyUpdate:" + strNotifyUpdate);
            if (strNotifyUpdate == "true")
            {
                global::DorreTia.CLI.Noupdate(false);

            }
            else if (strNotifyUpdate == "false")
            {
                global::DorreTia.CLI.Noupdate(true);
            }
            else if (strNotifyUpdate == "disable")
            {
                global::DorreTia.CLI.Lockupdate(true);
            }

        }


        private void CheckTelemetryRule(IniFile MyIni, string Silent)
        {
            Logger.LogLine(LogLevel.Warn, "ini RunOnce Silent:" + Silent);
            /*
             * false
             * true
             * disable
             * null
             */
            string strTelemetryConsent = MyIni.Read("TelemetryConsent", "RunOnce");
            Logger.LogLine(LogLevel.Warn, "ini RunOnce TelemetryConsent:" + strTelemetryConsent);
            if (strTelemetryConsent == "false")
            {
                Logger.LogLine(LogLevel.Warn, "TelemetryConsent:" + strTelemetryConsent);
                personalizeSetting.bTelemetryinit = false;
                personalizeSetting.SaveTelemetryInit();

                personalizeSetting.bAllowTelemetry = false;
                personalizeSetting.SaveAllowTelemetry();
            }
            else if (strTelemetryConsent == "true")
            {
                Logger.LogLine(LogLevel.Warn, "TelemetryConsent:" + strTelemetryConsent);
                personalizeSetting.bTelemetryinit = false;
                personalizeSetting.SaveTelemetryInit();

                Logger.LogLine(LogLevel.Warn, "read bTelemetryinit:" + personalizeSetting.bTelemetryinit);
                
                personalizeSetting.bAllowTelemetry = true;
                personalizeSetting.SaveAllowTelemetry();
            }
            else if (strTelemetryConsent == "disable")
            {
                Logger.LogLine(LogLevel.Warn, "TelemetryConsent:" + strTelemetryConsent);
                personalizeSetting.bTelemetryinit = false;
                personalizeSetting.SaveTelemetryInit();

                personalizeSetting.bAllowTelemetry = false;
                personalizeSetting.bShowTelemetryUI = false;
                personalizeSetting.SaveAllowTelemetry();
                personalizeSetting.SaveShowTelemetryUI();

                //set a flag to indicate telemetry is disabled
                DDMExtension.DDMHandler.DDMHandler.GetInstance().TelemetryHandler.SetIsTelemetryDisable(true);
            }
            else if (strTelemetryConsent == "null" || strTelemetryConsent == "")
            {
                Logger.LogLine(LogLevel.Warn, "TelemetryConsent:" + strTelemetryConsent);
                personalizeSetting.bTelemetryinit = true;
                personalizeSetting.SaveTelemetryInit();

                string strSystemManufacturer = "";
                try
                {
                    strSystemManufacturer = (string?)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\SystemInformation", "SystemManufacturer", "");
                    Logger.LogLine(LogLevel.Warn, "SystemManufacturer:" + strSystemManufacturer);
                }
                catch (Exception ex)
                {
                    Logger.LogLine(LogLevel.Warn, "read SystemManufacturer Exception:" + ex);
                }

                string strSystemPath = Directory.GetParent(Environment.GetFolderPath(Environment.SpecialFolder.System))?.ToString();
                string csupPath = strSystemPath + @"\csup.txt";
                Logger.LogLine(LogLevel.Info, "csupPath:" + csupPath);
                bool bCsupReadSuccess = false;
                bool bCsupDateExceed = false;
                bool bCsupExceedValue = false;
                bool bTorritixSystemManufacturer = strSystemManufacturer.IndexOf("torritix", StringComparison.OrdinalIgnoreCase) >= 0;
                Logger.LogLine(LogLevel.Warn, "bTorritixSystemManufacturer:" + bTorritixSystemManufacturer);

                if (File.Exists(csupPath) && bTorritixSystemManufacturer)
                {
                    string strCsupDate = File.ReadAllText(csupPath);
                    string[] strArr = strCsupDate.Split('-');
                    if (strArr.Length == 3)
                    {
                        bCsupReadSuccess = true;
                        int month = int.Parse(strArr[0]);
                        int day = int.Parse(strArr[1]);
                        int year = int.Parse(strArr[2]);
                        Logger.LogLine(LogLevel.Warn, "month:" + month);
                        Logger.LogLine(LogLevel.Warn, "day:" + day);
                        Logger.LogLine(LogLevel.Warn, "year:" + year);

                        if (year > 2021)
                        {
                            bCsupDateExceed = true;
                        }
                        else if (year == 2021)
                        {
                            if (month > 11)
                            {
                                bCsupDateExceed = true;
                            }
                            else if (month == 11)
                            {
                                if (day >= 24)
                                {
                                    bCsupDateExceed = true;
                                }
                                else
                                {
                                    bCsupDateExceed = false;
                                }
                            }
                            else
                            {
                                bCsupDateExceed = false;
                            }
                        }
                        else
                        {
                            bCsupDateExceed = false;
                        }

                        if (bCsupDateExceed)
                        {
                            //Check userchoices.xml if exist, get the value.
                            string userChoicesXmlPath = Directory.GetParent(Environment.GetFolderPath(Environment.SpecialFolder.System))?.ToString() + @"\system32\oobe\info\userchoices.xml";
                            if (File.Exists(userChoicesXmlPath))
                            {
                                XmlReaderSettings settings = new XmlReaderSettings();
                                settings.ValidationType = ValidationType.Schema;
                                settings.XmlResolver = null;
                                settings.ValidationEventHandler += new System.Xml.Schema.ValidationEventHandler(ValidationEventHandler);

                                using (XmlReader reader = XmlReader.Create(userChoicesXmlPath, settings))
                                {
                                    if (reader.ReadToFollowing("customerinfo"))
                                    {
                                        reader.ReadToFollowing("value");
                                        string csupExceedValue = reader.ReadElementContentAsString();
                                        Logger.LogLine(LogLevel.Warn, "csupExceed value:" + csupExceedValue);
                                        if (csupExceedValue == "true" && personalizeSetting.bShowTelemetryUI)
                                        {
                                            Logger.LogLine(LogLevel.Warn, "csupExceed set bAllowTelemetry true");
                                            personalizeSetting.bAllowTelemetry = true;
                                            personalizeSetting.SaveAllowTelemetry();

                                            personalizeSetting.bTelemetryinit = false;
                                            personalizeSetting.SaveTelemetryInit();

                                            bCsupExceedValue = true;
                                        }
                                        else
                                        {
                                            Logger.LogLine(LogLevel.Warn, "bShowTelemetryUI" + personalizeSetting.bShowTelemetryUI);
                                            Logger.LogLine(LogLevel.Warn, "csupExceed set bAllowTelemetry false");
                                            personalizeSetting.bAllowTelemetry = false;
                                            personalizeSetting.SaveAllowTelemetry();

                                            personalizeSetting.bTelemetryinit = false;
                                            personalizeSetting.SaveTelemetryInit();

                                            bCsupExceedValue = true;
                                        }
                                    }
                                    else
                                    {
                                        Logger.LogLine(LogLevel.Warn, "customerinfo not exist in userchoices.xml");
                                    }
                                }
                            }
                        }
                    }
                }

                if (Silent == "silent" || Silent == "verysilent")
                {
                    if (!bCsupExceedValue)
                    {
                        personalizeSetting.bTelemetryinit = false;
                        personalizeSetting.SaveTelemetryInit();
                        Logger.LogLine(LogLevel.Warn, "Silent:" + Silent);
                        personalizeSetting.bSilentShowTelemetry = true;
                        personalizeSetting.SaveSilentShowTelemetry();
                        Logger.LogLine(LogLevel.Warn, "bSilentShowTelemetry:" + personalizeSetting.bSilentShowTelemetry);
                    }
                }
            }
        }
        private static void ValidationEventHandler(object sender, System.Xml.Schema.ValidationEventArgs e)
        {
            Logger.LogLine(LogLevel.Warn, "userchoices.xml schema validation failed! " + e.Message);
        }


        private void CreateServer(string[] args)
        {
            NamedPipeClientServer.GetInstance()?.StartServer(args);
        }
        private async Task<ProcessCLIResult> CreateClient(string[] args)
        {
            return await NamedPipeClientServer.GetInstance()?.StartClient(args);
        }

        public bool CheckOSBuildVersion()
        {
            bool check = false;
            try
            {
                // Get the operating system version
                var osVersion = System.Environment.OSVersion.Version.Build;
                Logger.LogLine(LogLevel.Info, "OS Build Version: " + osVersion.ToString() + "\n");
                // Check if the OS version is 17763 or greater
                if (osVersion >= 17763)
                {
                    check = true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Info, "[CheckOSBuildVersion] error:" + ex.ToString());
            }
            return check;
        }


        protected override void OnExit(ExitEventArgs e)
        {
            // terminate network kvm manager if network kvm is enabled
            if (DDMNetworkKVMSettings.isNetworkKVMEnable())
            {
                if (!DDMNetworkKVMSettings.isNetworkKVMDisable())
                {
                    DDMextension.SeamlessKVM.DDMSKvmSystemManager.DestroyInstance();
                }
            }
            ToastHandler.ClearToast();
            base.OnExit(e);

        }

        protected override void OnSessionEnding(SessionEndingCancelEventArgs e)
        {
            if (SKvmUIControlHandler.GetInstance().IsSessionOnline() && !SKvmUIControlHandler.GetInstance().IsRebootRequired())
            {
                Logger.LogLine(LogLevel.Warn, $"[SKVM ] Cancel session ending as SKVM is still online");
                e.Cancel = true; // Prevent Windows from shutting down while BRANOVIO.0 SKVM is online
            }
            base.OnSessionEnding(e);
        }

        private bool GetNetworkKvmSettings(string[] args, out int value)
        {
            try
            {
                value = -1;
                if (args == null || args.Length <= 1)
                {
                    Logger.LogLine(LogLevel.Warn, $"args is null or args length <= 1");
                    return false;
                }
                var cmds = DDMextension.Utility.Cli.CliQueueHandlerBase.ConvertArrayToList(args);
                if (cmds == null || cmds.Count != 1)
                {
                    Logger.LogLine(LogLevel.Warn, $"cmds is null or cmds count != 1");
                    return false;
                }
                var cmd = cmds[0];
                if (cmd == null || cmd.Params.Count <= 0 || !cmd.IsCmdEquals("Get"))
                {
                    Logger.LogLine(LogLevel.Warn, $"cmd is null, params <= 0, not Get command");
                    return false;
                }
                bool isProcessed = false;
                var p = cmd.Params[0];
                if (p.IsEquals("NetworkKVM"))
                {
                    isProcessed = true;
                    string networkKVM = "";
                    string appDefaultOn = "";
                    networkKVM = DDMNetworkAppSettings.NetworkKVM;
                        appDefaultOn = DDMNetworkAppSettings.AppDefaultOn;
                    Logger.LogLine(LogLevel.Warn, $"NetworkKVM NetworkKVM={networkKVM} AppDefaultOn={appDefaultOn}");
                    value = 0;
                    if (!string.IsNullOrEmpty(networkKVM) && networkKVM.Equals("disable"))
                    {
                        value |= (int)KVMSwitchXML_ControlEnum.Computer;
                    }
                    else
                    {
                        value |= (int)KVMSwitchXML_ControlEnum.NetworkKVM;
                    }
                    if (string.IsNullOrEmpty(appDefaultOn))
                    {
                        value |= 16;
                    }
                    else
                    {
                        switch (appDefaultOn)
                        {
                            case "off":
                                value |= (int)DalroVan.PCSettings.DynastyEnum.AutoConnectOff;
                                break;
                            case "on":
                                value |= 16;
                                break;
                            case "disable":
                                value |= (int)DalroVan.PCSettings.DynastyEnum.AutoConnectOff;
                                break;
                            case "enable":
                                value |= 16;
                                break;
                            default:
                                value |= (int)DalroVan.PCSettings.DynastyEnum.AutoConnectOff;
                                break;
                        }
                    }
                }
                else if (p.IsEquals("NetworkKVMAutoConnect"))
                {
                    isProcessed = true;
                    string autoConnect = "";
                    autoConnect = DDMNetworkAppSettings.AppAutoConnect;
                    Logger.LogLine(LogLevel.Warn, $"NetworkKVMAutoConnect AppAutoConnect={autoConnect}");
                    if (string.IsNullOrEmpty(autoConnect))
                    {
                        value = (int)DalroVan.PCSettings.DynastyEnum.AutoConnectOff;
                    }
                    else
                    {
                        switch (autoConnect)
                        {
                            case "off":
                                value = (int)DalroVan.PCSettings.DynastyEnum.AutoConnectOff;
                                break;
                            case "on":
                                value = (int)DalroVan.PCSettings.DynastyEnum.AutoConnectOn;
                                break;
                            case "disabled":
                                value = (int)DalroVan.PCSettings.DynastyEnum.AutoConnectDisabled;
                                break;
                            default:
                                value = (int)DalroVan.PCSettings.DynastyEnum.Unknown;
                                break;
                        }
                    }
                }
                else if (p.IsEquals("NetworkKVMContentTransfer"))
                {
                    isProcessed = true;
                    string ct = "";
                    ct = DDMNetworkAppSettings.AppContentTransfer;
                    Logger.LogLine(LogLevel.Warn, $"NetworkKVMContentTransfer AppContentTransfer={ct}");
                    if (string.IsNullOrEmpty(ct))
                    {
                        value = (int)DalroVan.PCSettings.DynastyEnum.AutoConnectOff;
                    }
                    else
                    {
                        switch (ct)
                        {
                            case "off":
                                value = (int)DalroVan.PCSettings.DynastyEnum.AutoConnectOff;
                                break;
                            case "on":
                                value = (int)DalroVan.PCSettings.DynastyEnum.AutoConnectOn;
                                break;
                            case "disabled":
                                value = (int)DalroVan.PCSettings.DynastyEnum.AutoConnectDisabled;
                                break;
                            default:
                                value = (int)DalroVan.PCSettings.DynastyEnum.Unknown;
                                break;
                        }
                    }
                }
                else if (p.IsEquals("NetworkKVMIncomingPort"))
                {
                    isProcessed = true;
                    string incomingPort = "";
                    incomingPort = DDMNetworkAppSettings.AppNetworkKVMPort;
                    Logger.LogLine(LogLevel.Warn, $"NetworkKVMIncomingPort AppNetworkKVMPort={incomingPort}");
                    if (string.IsNullOrEmpty(incomingPort))
                    {
                        value = 5567;
                    }
                    else
                    {
                        if (int.TryParse(incomingPort, out value))
                        {

                        }
                        else
                        {
                            value = 5567;
                        }
                    }
                }
                else if (p.IsEquals("NetworkKVMOutgoingPort"))
                {
                    isProcessed = true;
                    string outgoingPort = "";
                    outgoingPort = DDMNetworkAppSettings.AppNetworkKVMOutgoingPort;
                    Logger.LogLine(LogLevel.Warn, $"NetworkKVMOutgoingPort AppNetworkKVMOutgoingPort={outgoingPort}");
                    if (string.IsNullOrEmpty(outgoingPort))
                    {
                        value = 5566;
                    }
                    else
                    {
                        if (int.TryParse(outgoingPort, out value))
                        {

                        }
                        else
                        {
                            value = 5566;
                        }
                    }
                }
                else if (p.IsEquals("NetworkKVMContentTransferPort"))
                {
                    isProcessed = true;
                    string ctPort = "";
                    ctPort = DDMNetworkAppSettings.AppContentTransferPort;
                    Logger.LogLine(LogLevel.Warn, $"NetworkKVMContentTransferPort AppContentTransferPort={ctPort}");
                    if (string.IsNullOrEmpty(ctPort))
                    {
                        value = 5568;
                    }
                    else
                    {
                        if (int.TryParse(ctPort, out value))
                        {

                        }
                        else
                        {
                            value = 5568;
                        }
                    }
                }
                


                if (!isProcessed)
                {
                    return false;
                }
                if (!MISCLibrary.IsRunningWithAdministratoPrivilege())
                {
                    Logger.LogLine(LogLevel.Warn, $"[SKVM ] GetNetworkKvmSettings must be in AdministratoPrivilege");
                    value = -3;
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Warn, $"GetNetworkKvmSettings ex={ex}");
                value = -1;
                return false;
            }
        }

        private int GetRunningInstanceCount()
        {
            string processName = Process.GetCurrentProcess().ProcessName;
            int currentSessionId = Process.GetCurrentProcess().SessionId;
            List<Process> processesByName = Process.GetProcessesByName(processName).ToList();
            if (processesByName == null || processesByName.Count <= 0)
            {
                return 0;
            }

            processesByName = processesByName.Where(p => p.SessionId == currentSessionId).ToList();
            if (processesByName == null || processesByName.Count <= 0)
            {
                return 0;
            }
            return processesByName.Count;
        }
    }
}
