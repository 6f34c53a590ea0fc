/*
 * Hosts the network KVM area inside a parent grid, swapping its own ContentGrid between the main
 * network KVM view and two wizard pages (download and PxP selection), or replacing the outer
 * grid's children with a new KVMPage. Wizard and main-view events are subscribed in Page_Loaded
 * and removed in Page_Unload, so the handlers run only while the page is loaded. The add-PC page
 * fetched from the main view is kept in _kvmAddPCPage, and its state decides which branch the
 * download wizard's Next and Finish take. Each completed path marks the wizard as run in both the
 * network KVM and USB KVM settings for the current monitor. When the PxP choice changes the
 * display layout, finishing is deferred until a DDM handler DisplayDetect event reports Ready.
 */
using DorreTia;
using DorreTia.Communication;
using DorreTia.Monitor;
using DorreTia.UISetting;
using DorreTia.Utility;
using BRANOVIO._0_UX.DorreTia.Utility;
using BRANOVIO._0_UX.UIComponent;
using BRANOVIO._0_UX.ViewPage.KVM;
using DDMExtension.Utility;
using DDMextension.Utility;
using DDMextension.SeamlessKVM;
using ModernWpf.SampleApp.ControlPages;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using SeamlessKVM;
using SeamlessKVM.Common;
using System.Windows.Threading;
using MainBackgroundStatus = DDMExtension.ClassMainBackground.MainBackgroundStatus;

namespace BRANOVIO._0_UX.ViewPage.NetworkKVM
{
    public partial class NetworkKvmPage : UserControl, IComponentConnector
    {
        /// <summary>
        /// Created with the page and reused for every navigation back to the main view, so its
        /// setup mode and add-PC state carry across wizard round trips.
        /// </summary>
        private readonly NetworkKvmMain _main = new NetworkKvmMain();
        private Grid _parentFrame;
        private Grid _grandParentFrame;
        private readonly NetworkKvmWizardDownload _wizardDownload;
        private readonly NetworkKvmWizardSelectPxP _wizardSelectPxP;
        /// <summary>
        /// Set by ShowDownloadWizard and ShowAddPcPage from the main view's scan. Null selects the
        /// first branch in WizardDownload_NextClicked and WizardDownload_FinishClicked.
        /// </summary>
        private NetworkKvmAddPCPage _kvmAddPCPage = null;
        /// <summary>
        /// Window hosting _kvmAddPCPage, captured in WizardDownload_NextClicked so that
        /// OnKvmAddPCPageClosing can detach its Closing handler again.
        /// </summary>
        private Window _kvmAddPCPageWindow = null;
        /// <summary>
        /// Closed, if set, before the setting window is opened in GoToKVMSettingPage.
        /// </summary>
        private CustomWindow window = null;
        private readonly spinnerContentDialog _progressRingDialog;
        private bool _canSingleAutoConnect = false;
        /// <summary>
        /// Written as Single in GoToWizardDownload and FinishWizardSingleDisplay. The branch
        /// decisions read _main.GetSetup() instead of this field.
        /// </summary>
        private SKvmSetup _setup = SKvmSetup.None;
        /// <summary>
        /// True while a single-display finish waits for the layout change caused by the PxP wizard.
        /// OnReceiveDDMHandlerEvent completes the navigation and clears it on the next Ready
        /// DisplayDetect event.
        /// </summary>
        private bool _do_Post_FinishWizardSingleDisplay = false;

        public NetworkKvmPage(Grid parentFrame, Grid grandParentFrame)
        {
            _parentFrame = parentFrame;
            _grandParentFrame = grandParentFrame;
            // Empties the parent grid before this page is built.
            _parentFrame.Children.Clear();
            // Both wizards get OnChildDelegate, so a CloseCurrentDialog message from either one
            // marks the wizard run and returns to the main view.
            _wizardDownload = new NetworkKvmWizardDownload(OnChildDelegate);
            _wizardSelectPxP = new NetworkKvmWizardSelectPxP(OnChildDelegate);

            _progressRingDialog = new spinnerContentDialog();

            InitializeComponent();
        }

        /// <summary>
        /// Loaded can fire again after Unloaded in WPF. Each subscription here is therefore
        /// mirrored in Page_Unload, which keeps every handler attached at most once.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            _wizardDownload.BackClicked += GoToWizardEntry;
            _wizardDownload.NextClicked += WizardDownload_NextClicked;
            _wizardDownload.FinishClicked += WizardDownload_FinishClicked;
            _wizardDownload.CancelClicked += GoToNetworkKvmMain;

            _wizardSelectPxP.BackClicked += GoToWizardEntry;
            _wizardSelectPxP.NextClicked += FinishWizardSingleDisplay;
            _wizardSelectPxP.CancelClicked += GoToNetworkKvmMain;

            _main.SetupWizardLinkClicked += ResetWizard;
            _main.UsbKvmModeSelected += GoToUsbKvmPage;
            _main.KVMSettingLinkClicked += GoToKVMSettingPage;

            // The DDM handler is a singleton that outlives this page, so this subscription must be
            // removed in Page_Unload or the page stays referenced and keeps reacting to events.
            DDMExtension.DDMHandler.DDMHandler.GetInstance().RecieveEvent += OnReceiveDDMHandlerEvent;
        }

        /// <summary>
        /// Finishes the download wizard along one of three branches chosen by _kvmAddPCPage: null,
        /// not all on the same monitor, or all on the same monitor. The first two switch to single
        /// display, start the service and open the add-PC view. The third closes the scanning
        /// spinner and calls connectAll after navigating. Every path marks the wizard run, turns
        /// network KVM on and runs Window_Closed.
        /// </summary>
        private void WizardDownload_FinishClicked(object sender, EventArgs e)
        {
            if (_kvmAddPCPage == null)
            {
                _main.SwitchToSingleDisplay();

                // forcibly start NKVM service if setup wizard is finished without any scan device.
                DDMSKvmSystemManager.GetInstance().TryToStartSKVM();

                _main.ShowAddPC();
                // GoToNetworkKvmMain later reads this flag to skip the wizard instead of returning
                // to the entry page.
                SetIsWizardRuned(true);
                MISCEX.SetNetworkKVMOn(true);
                Navigate(_main);
                Window_Closed(sender, e);
            }
            else if (!_kvmAddPCPage.isAllSameMoniter())
            {
                _main.SwitchToSingleDisplay();
                // forcibly start NKVM service if setup wizard is finished without any selected device.
                DDMSKvmSystemManager.GetInstance().TryToStartSKVM();

                // Passes the already-scanned page with false and no callback. ShowAddPcPage, by
                // contrast, passes true and ShowWizardDownload_NextClicked.
                _main.ShowAddPC(_kvmAddPCPage, false, null);
                SetIsWizardRuned(true);
                MISCEX.SetNetworkKVMOn(true);
                Navigate(_main);
                Window_Closed(sender, e);
            }
            else
            {
                _progressRingDialog.CloseDialog();
                _main.SwitchToSingleDisplay();
                SetIsWizardRuned(true);
                MISCEX.SetNetworkKVMOn(true);
                Navigate(_main);
                Window_Closed(sender, e);
                // connectAll runs last, after the view has already switched to the main page.
                _kvmAddPCPage.connectAll();
            }
        }

        private void Page_Unload(object sender, RoutedEventArgs e)
        {
            _wizardDownload.BackClicked -= GoToWizardEntry;
            _wizardDownload.NextClicked -= WizardDownload_NextClicked;
            _wizardDownload.FinishClicked -= WizardDownload_FinishClicked;
            _wizardDownload.CancelClicked -= GoToNetworkKvmMain;

            _wizardSelectPxP.BackClicked -= GoToWizardEntry;
            _wizardSelectPxP.NextClicked -= FinishWizardSingleDisplay;
            _wizardSelectPxP.CancelClicked -= GoToNetworkKvmMain;

            _main.SetupWizardLinkClicked -= ResetWizard;
            _main.UsbKvmModeSelected -= GoToUsbKvmPage;
            _main.KVMSettingLinkClicked -= GoToKVMSettingPage;

            DDMExtension.DDMHandler.DDMHandler.GetInstance().RecieveEvent -= OnReceiveDDMHandlerEvent;
        }

        /// <summary>
        /// Converts the system manager's current monitor info into a MonitorInfo. A failed
        /// conversion or an exception is logged and yields null, so callers only need to test for
        /// null.
        /// </summary>
        private MonitorInfo GetCurrentMonitorInfo()
        {
            try
            {
                var converter = new MonitorInfoFormatUtil();
                if (!converter.ToMonitorInfo(
                        DDMSKvmSystemManager.GetInstance()?.CurrentMonitorInfo,
                        out MonitorInfo currentMonitorInfo))
                {
                    Logger.LogLine("[NetworkKvmPage] GetCurrentMonitorInfo ToMonitorInfo fail");
                    return null;
                }

                return currentMonitorInfo;
            }
            catch (Exception ex)
            {
                Logger.LogLine($"[NetworkKvmPage] GetCurrentMonitorInfo ex={ex}");
                return null;
            }
        }

        /// <summary>
        /// Looks up the network KVM setting for the current monitor and returns null when there is
        /// no monitor info or the lookup throws. Callers that get null return without doing
        /// anything.
        /// </summary>
        private NetworkKvmSetting GetSetting()
        {
            try
            {
                var monitorInfo = GetCurrentMonitorInfo();
                if (monitorInfo == null)
                {
                    Logger.LogLine("[NetworkKvmPage] GetSetting null info");
                    return null;
                }

                var setting = ClassNetworkKvmSetting.GetInstance().GetNetworkKvmSetting(monitorInfo);
                return setting;
            }
            catch (Exception ex)
            {
                Logger.LogLine($"[NetworkKvmPage] GetSetting ex={ex}");
                return null;
            }
        }

        /// <summary>
        /// Same pattern as GetSetting, but against the USB KVM setting store. SetIsWizardRuned also
        /// writes the network KVM completion flag into this setting.
        /// </summary>
        private KVMSetting GetUsbKvmSetting()
        {
            try
            {
                var monitorInfo = GetCurrentMonitorInfo();
                if (monitorInfo == null)
                {
                    Logger.LogLine("[NetworkKvmPage] GetUsbKvmSetting null info");
                    return null;
                }

                var setting = ClassKVMSetting.GetInstance().GetKVMSetting(monitorInfo);
                return setting;
            }
            catch (Exception ex)
            {
                Logger.LogLine($"[NetworkKvmPage] GetUsbKvmSetting ex={ex}");
                return null;
            }
        }

        /// <summary>
        /// Shows the download wizard and fetches an add-PC page from the main view with a scan.
        /// That page then steers the Next and Finish branches.
        /// </summary>
        public void ShowDownloadWizard()
        {
            Navigate(_wizardDownload);
            var kvmAddPCPage = _main.GetAddpcPageWithScan();
            _kvmAddPCPage = kvmAddPCPage;
        }

        public void ShowSelectPxPWizard()
        {
            Navigate(_wizardSelectPxP);
        }

        public void ShowNetworkKVMMainPage()
        {
            Navigate(_main);
        }

        /// <summary>
        /// Skips the wizard. It clears the USB KVM suspend flag, turns network KVM on in both
        /// settings stores, starts the service, and opens the add-PC page with a scan. The scanning
        /// spinner shown here is closed later by whichever handler continues the flow. The callback
        /// lets the add-PC page continue into the same Next logic.
        /// </summary>
        public void ShowAddPcPage()
        {
            DDMNetworkKVMSettings.setNetowrkKVMSuspendForUSBKVM(false);
            DDMNetworkKVMSettings.setNetowrkKVMOn(true);
            DDMNetworkUserSettings.setNetworkKVMOn(true);
            // forcibly start NKVM service if setup wizard is skipped
            DDMSKvmSystemManager.GetInstance().TryToStartSKVM();
            var kvmAddPCPage = _main.GetAddpcPageWithScan();
            _kvmAddPCPage = kvmAddPCPage;
            _progressRingDialog.ShowWaitDialog(LanguageLibrary.FindResourceString("NetworkKvmAddPCScanning"), 10);
            _main.ShowAddPC(_kvmAddPCPage, true, ShowWizardDownload_NextClicked);
        }

        /// <summary>
        /// Parameterless adapter for the add-PC page callback. Sender and args are null, which
        /// Window_Closed ignores.
        /// </summary>
        public void ShowWizardDownload_NextClicked()
        {
            WizardDownload_NextClicked(null, null);
        }

        /// <summary>
        /// Restores the layout last saved for this monitor. Single display wins if both flags are
        /// set, and if neither is set the current layout is left unchanged before navigating.
        /// Without a setting it does nothing, not even navigate.
        /// </summary>
        public void SkipWizard()
        {
            var setting = GetSetting();
            if (setting == null)
            {
                return;
            }

            if (setting.IsLastSetupSingleDisplay)
                _main.SwitchToSingleDisplay();
            else if (setting.IsLastSetupMultipleDisplays)
                _main.SwitchToMultipleDisplays();

            Navigate(_main);
        }

        /// <summary>
        /// Back from either wizard replaces the outer grid's children with a fresh KVMPage rather
        /// than navigating within this page.
        /// </summary>
        private void GoToWizardEntry(object sender, EventArgs e)
        {
            NavigateToParent(new KVMPage(_grandParentFrame));
        }

        /// <summary>
        /// Cancel from either wizard. If the wizard was completed before, it returns to the main
        /// view through SkipWizard. Otherwise it leaves for the KVM entry page. Without a setting
        /// nothing happens.
        /// </summary>
        private void GoToNetworkKvmMain(object sender, EventArgs e)
        {
            var setting = GetSetting();
            if (setting == null)
            {
                return;
            }

            if (setting.IsWizardRuned)
                SkipWizard();
            else
                NavigateToParent(new KVMPage(_grandParentFrame));
        }

        private void GoToUsbKvmPage(object sender, EventArgs e)
        {
            // Opens the KVM page directly on its USB KVM view.
            NavigateToParent(new KVMPage(_grandParentFrame, KVMPageStatus.UsbKVMPage));
        }

        /// <summary>
        /// Opens the network KVM setting page as a modal custom window. The work is queued on the
        /// application dispatcher, so this handler returns before ShowDialog blocks. If the service
        /// is not running and binding its port failed, only the Network tab is shown.
        /// </summary>
        private void GoToKVMSettingPage(object sender, EventArgs e)
        {
            var setting = GetSetting();
            if (setting == null)
            {
                return;
            }

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                window?.Close();
                var settingWindow = (CustomWindow)MISC.InitCustomWindowForShowDialog("NetworkKvmSettingPage");
                var ccp = window?.Parent;
                ccp?.SetValue(ContentPresenter.ContentProperty, null);

                var add = new NetworkKvmSettingPage();
                if (!SKvmControl.GetInstance().IsRunning() && SKvmControl.GetInstance().BindPortFailed)
                {
                    add.OnlyDisplayTab(NetworkKvmSettingPage.TabItemIndex.Network);
                }

                
                settingWindow.UserControlContent = add;
                
                // Once the dialog has rendered, _window_ContentRendered hides the full UI form.
                settingWindow.ContentRendered += _window_ContentRendered;
                settingWindow.ShowDialog();
            }));
        }

        /// <summary>
        /// Queued at SystemIdle, so the full UI form is hidden only after pending higher-priority
        /// work, including the setting window's rendering, has been processed.
        /// </summary>
        private void _window_ContentRendered(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new Action(() =>
            {
                FormHandler.GetInstance().FullUIForm.Hide();
            }));
        }

        /// <summary>
        /// Ignores its arguments. It resets the navigation-window flag and asks the service control
        /// to refresh its UI. Every completed wizard path calls it.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            FormHandler.GetInstance().NavigationWindowShow = false;
            SKvmControl.GetInstance().UpdateUI();
        }

        /// <summary>
        /// Handles a CloseCurrentDialog message from a KVMPageBase. It returns to the main view
        /// only for the network KVM setting page with param2 equal to 1, and always returns null.
        /// </summary>
        private object HotkeyPageDelegate(MessageObject mo)
        {
            object ret = null;
            switch (mo.job)
            {
                case TargetJob.CloseCurrentDialog:
                    if (mo.obj is KVMPageBase)
                    {
                        switch ((KVMPageStatus)mo.param1)
                        {
                            case KVMPageStatus.NkvmSettingPage:
                                if ((int)mo.param2 == 1)
                                {
                                    Navigate(_main);
                                }
                                break;
                        }
                    }
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Records single-display setup, so the single-display check item is shown. It then opens
        /// the download wizard and starts a scan on the add-PC page if one exists.
        /// </summary>
        private void GoToWizardDownload(object sender, EventArgs e)
        {
            _setup = SKvmSetup.Single;
            var singleVisible = _setup == SKvmSetup.Single;
            _wizardDownload.ShowSingleDisplayCheckItem(singleVisible);
            Navigate(_wizardDownload);

            if (_kvmAddPCPage != null)
            {
                _kvmAddPCPage.StartScan();
            }
        }

        /// <summary>
        /// Advances the download wizard. It hooks the add-PC window's Closing event so that closing
        /// that window continues the flow, starts the service for manual connect, and then chooses
        /// between the PxP wizard and the main view. The PxP wizard needs PxP support and iMST off;
        /// in the first two branches the main view must also not be in Multiple setup. Any
        /// exception falls back to the main view with the wizard marked run.
        /// </summary>
        private void WizardDownload_NextClicked(object sender, EventArgs e)
        {
            try
            {
                // Window.GetWindow returns null when the add-PC page is not hosted in a window,
                // and then no Closing hook is added.
                _kvmAddPCPageWindow = _kvmAddPCPage != null ? Window.GetWindow(_kvmAddPCPage) : null;
                if (_kvmAddPCPageWindow != null)
                    _kvmAddPCPageWindow.Closing += OnKvmAddPCPageClosing;

                // for manual connect
                SKvmControl.GetInstance().Start();

                if (_kvmAddPCPage == null)
                {
                    _main.SwitchToSingleDisplay();
                    _main.ShowAddPC();

                    // Example: setup Single, PxP supported and iMST off leads to the PxP wizard.
                    // The same case with iMST on leads to the main view with the wizard marked
                    // run.
                    if (_main.GetSetup() != SKvmSetup.Multiple &&
                        DDMSKvmSystemManager.GetInstance().GetPIPPBPSupported() &&
                        !IsiMSTOn())
                    {
                        Navigate(_wizardSelectPxP);
                    }
                    else
                    {
                        Navigate(_main);
                        SetIsWizardRuned(true);
                        Window_Closed(sender, e);
                    }
                }
                else if (!_kvmAddPCPage.isAllSameMoniter())
                {
                    _main.SwitchToSingleDisplay();

                    if (_main.GetSetup() != SKvmSetup.Multiple &&
                        DDMSKvmSystemManager.GetInstance().GetPIPPBPSupported() &&
                        !IsiMSTOn())
                    {
                        Navigate(_wizardSelectPxP);
                    }
                    else
                    {
                        Navigate(_main);
                        SetIsWizardRuned(true);
                        Window_Closed(sender, e);
                    }
                }
                else
                {
                    _progressRingDialog.CloseDialog();
                    _main.SwitchToSingleDisplay();

                    if (DDMSKvmSystemManager.GetInstance().GetPIPPBPSupported() &&
                        !IsiMSTOn())
                    {
                        Navigate(_wizardSelectPxP);
                    }
                    else
                    {
                        Navigate(_main);
                        SetIsWizardRuned(true);
                        Window_Closed(sender, e);
                    }

                    // In this branch connectAll runs after either navigation, so connecting starts
                    // even while the PxP wizard is shown.
                    _kvmAddPCPage.connectAll();
                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(ex.ToString());
                Navigate(_main);
                SetIsWizardRuned(true);
                Window_Closed(sender, e);
            }
        }

        /// <summary>
        /// Runs when the add-PC window closes. The handler detaches itself first, so it fires once
        /// per hook. It opens the PxP wizard when setup is Single or None, PxP is supported, iMST
        /// is off and hybrid PBP is not active. Otherwise, including Multiple setup or an
        /// exception, it shows the main view and marks the wizard run.
        /// </summary>
        private void OnKvmAddPCPageClosing(object sender, CancelEventArgs e)
        {
            Logger.LogLine(LogLevel.Error, "[OnKvmAddPCPageClosing]");
            if (_kvmAddPCPageWindow != null)
                _kvmAddPCPageWindow.Closing -= OnKvmAddPCPageClosing;
            try
            {
                _progressRingDialog.CloseDialog();
                if (_main.GetSetup() == SKvmSetup.Single &&
                    DDMSKvmSystemManager.GetInstance().GetPIPPBPSupported() &&
                    !IsiMSTOn() &&
                    !DDMSKvmSystemManager.GetInstance().IsHybridPBP())
                {
                    Navigate(_wizardSelectPxP);
                }
                else if (_main.GetSetup() == SKvmSetup.None &&
                    DDMSKvmSystemManager.GetInstance().GetPIPPBPSupported() &&
                    !IsiMSTOn() &&
                    !DDMSKvmSystemManager.GetInstance().IsHybridPBP())
                {
                    Navigate(_wizardSelectPxP);
                }
                else
                {
                    Navigate(_main);
                    SetIsWizardRuned(true);
                    Window_Closed(sender, e);
                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Error, "[fail in OnKvmAddPCPageClosing]" + ex.ToString());
                Navigate(_main);
                SetIsWizardRuned(true);
                Window_Closed(sender, e);
            }
        }

        /// <summary>
        /// Reads the iMST flag of the current monitor. Missing info or an exception counts as off,
        /// which still allows the PxP wizard.
        /// </summary>
        private bool IsiMSTOn()
        {
            try
            {
                MonitorInfo monitorinfo = GetCurrentMonitorInfo();
                if (monitorinfo == null)
                {
                    return false;
                }
                else
                {
                    return monitorinfo.iMST;
                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Handler for the PxP wizard's Next. It marks the wizard run and turns network KVM on. If
        /// the PxP choice changed, it sets the deferral flag and returns, and
        /// OnReceiveDDMHandlerEvent finishes once the display is detected Ready. Otherwise it
        /// navigates to the main view now.
        /// </summary>
        private void FinishWizardSingleDisplay(object sender, bool pxpChanged)
        {
            _setup = SKvmSetup.Single;

            SetIsWizardRuned(true);

            MISCEX.SetNetworkKVMOn(true);
            _progressRingDialog.CloseDialog();

            if (pxpChanged)
            {
                _do_Post_FinishWizardSingleDisplay = true;
                return;
            }

            _do_Post_FinishWizardSingleDisplay = false;

            Navigate(_main);
            try
            {
                // A failure to switch to single display is only logged, because the main view is
                // already showing.
                _main.SwitchToSingleDisplay();
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Error,
                    "[fail to start nkvm in single display wizard]" + ex.ToString());
            }
        }

        /// <summary>
        /// Writes the flag to the network KVM setting and, as bIsFinishNetworkKVM, to the USB KVM
        /// setting. With no network KVM setting neither one is written. A missing USB KVM setting
        /// leaves only that one unchanged.
        /// </summary>
        private void SetIsWizardRuned(bool runed)
        {
            var setting = GetSetting();
            if (setting == null)
            {
                return;
            }

            setting.IsWizardRuned = runed;

            var kvmSetting = GetUsbKvmSetting();
            if (kvmSetting != null)
            {
                kvmSetting.bIsFinishNetworkKVM = runed;
            }
        }

        /// <summary>
        /// Sets the three wizard-page flags of the USB KVM setting together, and does nothing when
        /// that setting is null.
        /// </summary>
        private void SetIsAllWizardPage(bool runed)
        {
            var kvmSetting = GetUsbKvmSetting();
            if (kvmSetting != null)
            {
                kvmSetting.bIsSetupWizardPage = runed;
                kvmSetting.bIsSelectPxPWizardPage = runed;
                kvmSetting.bIsDownloadWizardPage = runed;
            }
        }

        /// <summary>
        /// Clears the run flag, so GoToNetworkKvmMain sends the user to the KVM entry page rather
        /// than the main view, and then shows that entry page.
        /// </summary>
        private void ResetWizard(object sender, EventArgs e)
        {
            SetIsWizardRuned(false);
            NavigateToParent(new KVMPage(_grandParentFrame));
        }

        /// <summary>
        /// Multiple-display counterpart of the single finish. It marks the wizard run, shows the
        /// main view, then switches layout, starts the service and opens the add-PC view. Errors
        /// are only logged.
        /// </summary>
        private void FinishWizardMultipleDisplays()
        {
            SetIsWizardRuned(true);

            Navigate(_main);
            try
            {
                _main.SwitchToMultipleDisplays();
                SKvmControl.GetInstance().Start();
                _main.ShowAddPC();
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Error,
                    "[fail to start nkvm in multiple display wizard]" + ex.ToString());
            }
        }

        /// <summary>
        /// Dispatcher.Invoke runs synchronously on the UI thread, so callers on any thread get the
        /// page swapped before the call returns. After it runs, ContentGrid holds subPage as its
        /// only child.
        /// </summary>
        private void Navigate(UserControl subPage)
        {
            App.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() =>
                {
                    ContentGrid.Children.Clear();
                    ContentGrid.Children.Add(subPage);
                }));
        }

        /// <summary>
        /// Clears this page's own content, then replaces the outer grid's children with parentPage.
        /// </summary>
        private void NavigateToParent(UserControl parentPage)
        {
            App.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() =>
                {
                    ContentGrid.Children.Clear();
                    _grandParentFrame.Children.Clear();
                    _grandParentFrame.Children.Add(parentPage);
                }));
        }

        /// <summary>
        /// Completes a deferred single-display finish, acting only on a DisplayDetect job with
        /// status Ready while the deferral flag is set. It sends a UIShow request for the network
        /// KVM target through the DDM handler and the message broker. It then shows the main view
        /// in single display if network KVM is enabled and not disabled.
        /// </summary>
        private void OnReceiveDDMHandlerEvent(CommunityDataStruct args)
        {
            if (!_do_Post_FinishWizardSingleDisplay)
                return;

            try
            {
                // A value of the wrong type makes these casts throw. The catch logs the exception,
                // and the deferral flag stays set.
                TargetJob job = (TargetJob)args.Value["Job"];
                switch (job)
                {
                    case TargetJob.DisplayDetect:
                        MainBackgroundStatus status = (MainBackgroundStatus)args.Value["Status"];
                        if (status == MainBackgroundStatus.Ready)
                        {
                            if (_do_Post_FinishWizardSingleDisplay)
                            {
                                Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    CommunityDataStruct cds = new CommunityDataStruct();
                                    cds.AddVal("Job", (byte)TargetJob.UIShow);
                                    cds.AddVal("OpenTarget", HotkeyFunTable.NetworkKVM);
                                    cds.AddVal("onMousePosition", false);
                                    DDMExtension.DDMHandler.DDMHandler.Clinet_RecieveEvent(cds);
                                    ClassMessageBroker.Publish_UIShow(TargetJob.UIShow);

                                    if (DDMNetworkKVMSettings.isNetworkKVMEnable())
                                    {
                                        if (!DDMNetworkKVMSettings.isNetworkKVMDisable())
                                        {
                                            Navigate(_main);
                                            _main.SwitchToSingleDisplay();
                                        }
                                    }
                                }), DispatcherPriority.Normal);
                                // Cleared immediately, before the queued UI work runs, so a second
                                // Ready event cannot queue that work again.
                                _do_Post_FinishWizardSingleDisplay = false;
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(ex.ToString());
            }
        }

        /// <summary>
        /// Callback given to both wizards. A CloseCurrentDialog from a NetworkKvmWizardBase queues
        /// marking the wizard run and returning to the main view. Every message gets int.MinValue,
        /// boxed, as the result.
        /// </summary>
        private object OnChildDelegate(MessageObject mo)
        {
            object ret = int.MinValue;
            switch (mo.job)
            {
                case TargetJob.CloseCurrentDialog:
                    if (mo.obj is NetworkKvmWizardBase)
                    {
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            SetIsWizardRuned(true);
                            Navigate(_main);
                        }), DispatcherPriority.Normal);
                    }
                    break;
            }
            return ret;
        }
    }
}
