/*
 * Code-behind for a WPF settings page with three tabs for the network KVM feature: hotkeys, a list
 * of recent clusters, and network ports with authentication key controls. On load it subscribes to
 * DDMHandler, application deactivation, SKvmControl cluster events and hotkey control events, and
 * it removes the same subscriptions on unload. Cluster status events are copied into _statusdata,
 * which UpdateList reads to decide the per-row feature flags before it rebuilds ManageClusterList
 * from the control's recent clusters. Inline cluster renaming is tracked by _editingRowModel,
 * _hasRowEditing and two static validation flags, and the close button won't close while either
 * flag is set. The port text boxes update the current port fields and change flags, which the
 * close button validates, confirms, saves and applies by restarting SKVM.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using BRANOVIO._0_UX.UI.UIComponent;
using BRANOVIO._0_UX.UI.UIComponent.NetworkKVM;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Controls;
using DorreTia.UISetting;
using DorreTia;
using System.Windows.Media.Animation;
using BRANOVIO._0_UX.DorreTia.Utility;
using DDMExtension.DDMHandler;
using DDMExtension.Utility;
using DDMextension;
using DDMextension.SeamlessKVM;
using Microsoft.VisualBasic;
using System.Threading;
using System.Windows.Threading;
using DorreTia.Communication;
using DorreTia.Monitor;
using System.Threading.Tasks;
using DorreTia.Utility;
using BRANOVIO._0_UX.DorreTia;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.ComponentModel;
using ModernWpf.SampleApp.ControlPages;
using System.Windows.Documents;
using static DorreTia.Utility.LanguageLibrary;
using System.Reflection;
using ModernWpf.SampleApp;
using SeamlessKVM;

namespace BRANOVIO._0_UX.ViewPage.NetworkKVM
{
    public partial class NetworkKvmSettingPage : UserControl
    {

        #region hotkey
        /// <summary>
        /// Set to true while init methods change controls from code, so cb_onCheckChanged ignores
        /// the check events those changes raise; each posted block clears it again at its end.
        /// </summary>
        bool blockHandlers = false;
        HotkeyWinform hk = new HotkeyWinform();
        private CustomDialog cd;
        /// <summary>
        /// Row whose name is being edited, or null. It is paired with _hasRowEditing so that only
        /// one row edits at a time, and it is reset when the list is rebuilt from a recent-cluster
        /// event or when the edited row is removed.
        /// </summary>
        private NetworkKvmManageClusterViewModel _editingRowModel;
        /// <summary>
        /// Latest copy of the cluster status from SKvm_ClusterStatusUpdated; UpdateList reads its
        /// cluster name and clients to work out the feature flags for the current cluster row.
        /// </summary>
        private readonly NetworkKvmSettingPage.SKvmStatusForSettingPage _statusdata = new ();
        #endregion


        #region Network
        #region private
        private SKvmYesNoDialog skvmYesNoDialog = new SKvmYesNoDialog();
        SeamlessKVM.SKvmControl _skvmControl;
        bool _hasRowEditing = false;
        BrushConverter bc = new BrushConverter();
        /// <summary>
        /// These four flags start true and are only cleared by GetClusterFeature: the local pair
        /// from the local client, the remote pair from online remote clients.
        /// </summary>
        bool _localcanAutoConnect = true;
        bool _localcanContentTransfer = true;
        bool _remotecanAutoConnect = true;
        bool _remotecanContentTransfer = true;

        /// <summary>
        /// Current values typed in the three port boxes, parsed by the TextChanged handlers; an
        /// empty box yields 0. btnClose_Click validates and saves these.
        /// </summary>
        int NetworkKVMOutgoingPort = 5566;
        int NetworkKVMIncomingPort = 5567;
        int ContentTransferPort = 5568;
        /// <summary>
        /// True when the matching port differs from its baseline in the init fields; btnClose_Click
        /// only asks to apply ports if at least one of these is set.
        /// </summary>
        bool flagOutgoingPort = false;
        bool flagIncomingPort = false;
        bool flagContentTransferPort = false;
        /// <summary>
        /// True while the Network tab is selected; it switches btnClose_Click between port
        /// validation and a plain close.
        /// </summary>
        bool tabItemNetwork_flag = false;
        /// <summary>
        /// Baselines for the change flags, replaced in the constructor by the ports that
        /// SKvmControl reports when the page is built.
        /// </summary>
        int initNetworkKVMOutgoingPort = 5566;
        int initNetworkKVMIncomingPort = 5567;
        int initContentTransferPort = 5568;
        private static ShowMsgDialog dialog;
        NetworkKVMspinnerContentDialog _waitingHotkeyDialog = new NetworkKVMspinnerContentDialog();
        #endregion

        #region public
        /// <summary>
        /// Static, so it is shared by every instance of the page. initAutoSwitchUSB and
        /// initNetworkHotkeySwitchPC change visibility when it is USB_KVM_WIZARD, and onUnloaded
        /// resets it to IDLE.
        /// </summary>
        public static DDMExtension.Utility.PageCallByOther pageCallByOther;
        /// <summary>
        /// Static validation flags set by TryApplyName; while either is true, btnClose_Click shows
        /// the matching warning instead of closing.
        /// </summary>
        public static bool IsNullOrWhiteSpace;
        public static bool IsDuplicateClusterName;
        #endregion
        #endregion

        #region Tab pages index
        /// <summary>
        /// Values match the tab order in tabKVMSettings, so a value cast to int serves directly as
        /// SelectedIndex; None marks no tab.
        /// </summary>
        public enum TabItemIndex
        {
            None = -1,
            HotKey = 0,
            ManageCluster = 1,
            Network = 2
        };
        #endregion


        #region Call when clicking 'HotKey' Icon of NetworkKVM widget
        /// <summary>
        /// The requested tab is only applied for 1 (ManageCluster) or 2 (Network); 0, negatives or
        /// larger values keep the tab control's own initial selection.
        /// </summary>
        public NetworkKvmSettingPage(int displayTabItemIndex = 0)
        {
            cd = new CustomDialog();
            cd.Owner = FormHandler.GetInstance()?.GetCurrentShowWindow();
            InitializeComponent();
            _skvmControl = SeamlessKVM.SKvmControl.GetInstance(); 
            // The ports read here are the baselines that the TextChanged handlers compare against
            // to set the change flags.
            initNetworkKVMOutgoingPort = _skvmControl.getNetworkWritePort();
            initNetworkKVMIncomingPort = _skvmControl.getNetworkPort();
            initContentTransferPort = _skvmControl.getContentTransferPort();
            if (displayTabItemIndex > 0 && displayTabItemIndex <= (int)TabItemIndex.Network)
            {
                tabKVMSettings.SelectedIndex = displayTabItemIndex;
            }


            // The wait dialog shown during hotkey registration gets the current window as its
            // owner, and its cancel button is hidden so the wait can't be dismissed from it.
            _waitingHotkeyDialog.SetOwner(FormHandler.GetInstance()?.GetCurrentShowWindow());
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => {
                _waitingHotkeyDialog.btnCancel_NetworkKVMSpinnerDialog.Visibility = Visibility.Hidden;
            }));
        }
        #endregion


        #region Display one tab item
        #region OnlyDisplayTab
        /// <summary>
        /// Leaves only one tab usable: all three are disabled, then the requested one is enabled
        /// and selected. For example, ManageCluster enables tabItemManageCluster and sets
        /// SelectedIndex to 1.
        /// </summary>
        public void OnlyDisplayTab(TabItemIndex tabItemIndex)
        {
            // Rejects values outside the enum, such as a cast from 7, as well as None. Each case
            // logs an error and leaves every tab as it was.
            if (!Enum.IsDefined(typeof(TabItemIndex), tabItemIndex))
            {
                Logger.LogLine(LogLevel.ERROR, $"OnlyDisplayTab invalid parameter:{tabItemIndex}");
                return;
            }

            if (tabItemIndex == TabItemIndex.None)
            {
                Logger.LogLine(LogLevel.ERROR, $"OnlyDisplayTab {tabItemIndex}");
                return;
            }

            tabItemHotKey.IsEnabled = false;
            tabItemManageCluster.IsEnabled = false;
            tabItemNetwork.IsEnabled = false;

            switch (tabItemIndex)
            {
                case TabItemIndex.HotKey:
                    tabItemHotKey.IsEnabled = true;
                    tabKVMSettings.SelectedIndex = 0; 
                    break;

                case TabItemIndex.ManageCluster:
                    tabItemManageCluster.IsEnabled = true;
                    tabKVMSettings.SelectedIndex = 1;
                    break;

                case TabItemIndex.Network:
                    tabItemNetwork.IsEnabled = true;
                    tabKVMSettings.SelectedIndex = 2;
                    break;
            }
            return;
        }
        #endregion
        #endregion


        #region Interface event
        /// <summary>
        /// Subscribes to every event the page listens to; onUnloaded removes each of these, so the
        /// two methods must keep the same set. init runs before UpdateList, so the hotkey controls
        /// are set up before the cluster list is built.
        /// </summary>
        private void onLoaded(object sender, RoutedEventArgs e)
        {
            blockHandlers = false;

            DDMHandler.GetInstance().RecieveEvent += BasicRecieveEvent;
            FormHandler.GetInstance().FullUIForm.Registry_MouseLeftButtonDown();

            init();
            unfocusTB();
            Application.Current.Deactivated += new EventHandler(Application_Deactivated);
            _skvmControl.ClusterStatusUpdated += SKvm_ClusterStatusUpdated;
            _skvmControl.MultiDisplayRecentClusterUpdated += SKvm_RecentClusterUpdated;

            AddHotkeyDelegate();
            UpdateList();
        }

        private void Application_Deactivated(object sender, EventArgs e)
        {
            unfocusTB();
        }

        private void onUnloaded(object sender, RoutedEventArgs e)
        {
            // Tells the hotkey side that focus left the hotkey boxes before the page goes away,
            // then clears pageCallByOther and the hotkey delegates.
            MISC.sendHotkeyFocusChanged2Winform(false,HotkeyFunTable.MaxValue);
            skvmYesNoDialog?.Close();
            pageCallByOther = PageCallByOther.IDLE;
            DelHotkeyDelegate();

            DDMHandler.GetInstance().RecieveEvent -= BasicRecieveEvent;
            FormHandler.GetInstance().FullUIForm.UnRegistry_MouseLeftButtonDown();
            _skvmControl.MultiDisplayRecentClusterUpdated -= SKvm_RecentClusterUpdated;
            _skvmControl.ClusterStatusUpdated -= SKvm_ClusterStatusUpdated;
            Application.Current.Deactivated -= new EventHandler(Application_Deactivated);
            // Asks the control to refresh its UI after all subscriptions are removed.
            _skvmControl.UpdateUI();
        }
        /// <summary>
        /// Copies the status into _statusdata with a fresh client list each time, so an old list is
        /// never mixed with new clients; SystemId isn't copied and stays empty.
        /// </summary>
        private void SKvm_ClusterStatusUpdated(object sender, SeamlessKVM.Common.SKvmStatusForUi status)
        {
            _statusdata.ClusterName = status.ClusterName;
            _statusdata.Clients = new();
            foreach (var client in status.Clients)
            {
                var cli = new NetworkKvmSettingPage.SKvmStatusForSettingPage.Client
                {
                    Id = client.Id,
                    IsOnline = client.IsOnline,
                    IsLocal = client.IsLocal,
                    AutoConnectFeature = client.AutoConnectFeature,
                    ContentTransferFeature = client.ContentTransferFeature,
                };
                _statusdata.Clients.Add(cli);
            }
        }
        /// <summary>
        /// Returns early when no network KVM setting is available for the current monitor. Any edit
        /// in progress is dropped and the validation flags are cleared, because the list is rebuilt
        /// and the edited row model is replaced.
        /// </summary>
        private void SKvm_RecentClusterUpdated(object sender, List<SeamlessKVM.Common.SkvmRecentCluster> mdrecentclusters)
        {
            var setting = GetNetworkKvmSetting();
            if (setting == null)
            {
                return;
            }
            List<global::DorreTia.Utility.RecentCluster> recentClusters = new();
            foreach (var rc in mdrecentclusters)
            {
                var recentCluster = new global::DorreTia.Utility.RecentCluster(rc.ClusterId, rc.ClusterName, rc.AutoConnect, rc.ContentTransfer, rc.ClusterTimestamp, rc.ClusterPreferMonitor);

                foreach (var rcc in rc.RecentClusterClients)
                {
                    var recentClusterClient = new global::DorreTia.Utility.RecentClusterClient(rcc.ClientId, rcc.SystemClientId, rcc.ClientName, rcc.Ip, rcc.OS, rcc.InputSource, rcc.Position, rcc.MonitorAmount, rcc.AutoConnectFeature, rcc.ContentTransferFeature);
                    recentCluster.RecentClusterClients.Add(recentClusterClient);
                }
                recentClusters.Add(recentCluster);
            }
            _editingRowModel = null;
            _hasRowEditing = false;
            IsDuplicateClusterName = false;
            IsNullOrWhiteSpace = false;
            // UpdateList sets control properties, so it is posted to the page's dispatcher rather
            // than run inline.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                UpdateList();
            }));
        }
        /// <summary>
        /// Folds client feature support into the page flags. For the local client it also enables
        /// or disables the column header grids through the dispatcher; for remote clients only
        /// online ones count, so an offline remote client never clears a flag.
        /// </summary>
        public void GetClusterFeature(List<NetworkKvmSettingPage.SKvmStatusForSettingPage.Client> clients)
        {
            foreach (var c in clients)
            {
                if (c.IsLocal)
                {
                    if(c.AutoConnectFeature == false)
                    {
                        _localcanAutoConnect = false;
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            gridAutoConnectHeader.IsEnabled = false;
                        }));
                    }
                    else
                    {
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            gridAutoConnectHeader.IsEnabled = true;
                        }));
                    }
                    if(c.ContentTransferFeature == false) 
                    {
                        _localcanContentTransfer = false;
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            gridAllowContentTransferHeader.IsEnabled = false;
                        }));
                    }
                    else
                    {
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            gridAllowContentTransferHeader.IsEnabled = true;
                        }));
                    }
                         
                }
                else
                {
                    if (c.IsOnline)
                    {
                        if (c.AutoConnectFeature == false)
                        {
                            _remotecanAutoConnect = false;
                        }
                        if (c.ContentTransferFeature == false)
                        {
                            _remotecanContentTransfer = false;
                        }
                    }
                }
            }
        }

        #region UpdateList
        /// <summary>
        /// Rebuilds the whole cluster list from SKvmControl's recent clusters and replaces
        /// ItemsSource each time. Feature flags are refreshed from _statusdata first, so a status
        /// event must have arrived before the current cluster can be recognised by name.
        /// </summary>
        private void UpdateList()
        {
            var setting = GetNetworkKvmSetting();
            if (setting == null)
            {
                return;
            }
            _skvmControl.UpdateClusterInfo();
            int row = 0;
            var ManageClusterRowData = new List<NetworkKvmManageClusterViewModel>();

            GetClusterFeature(_statusdata.Clients);

            var recentClusters = _skvmControl.GetRecentClusters();
            foreach (var recentcluster in recentClusters)
            {
                bool autoConnectFeature, contentTransferFeature;
                // Names are compared with ordinal, case-sensitive equality. Example: the local
                // client supports auto-connect but one online remote client doesn't, so the
                // current cluster row gets AutoConnectFeature false and the other rows get true.
                if (string.Equals(recentcluster.ClusterName, _statusdata.ClusterName))
                {
                    //current cluster, if all cluster client don't have the feature then cluster don't have the feature 
                    autoConnectFeature = _localcanAutoConnect && _remotecanAutoConnect;
                    contentTransferFeature = _localcanContentTransfer && _remotecanContentTransfer;
                }
                else
                {
                    autoConnectFeature = _localcanAutoConnect;
                    contentTransferFeature = _localcanContentTransfer;
                }
                NetworkKvmManageClusterViewModel data = new NetworkKvmManageClusterViewModel
                {
                    ClusterId = recentcluster.ClusterId,
                    ClusterName = recentcluster.ClusterName,
                    AutoConnect = recentcluster.AutoConnect,
                    AllowContentCluster = recentcluster.ContentTransfer,
                    AutoConnectFeature = autoConnectFeature,
                    AllowContentClusterFeature = contentTransferFeature
                };

                // Example: three clusters give rows 0, 1 and 2 with backgrounds transparent, dark,
                // transparent; in high contrast mode the dark row uses the system window brush
                // instead.
                if (row % 2 == 1) // count from 0  even data_number is bgcolor = transparent
                {
                    if (SystemParameters.HighContrast) data.BackgroundColor = SystemColors.WindowBrush;
                    else data.BackgroundColor = (Brush)bc.ConvertFrom("#282D32");
                }
                else
                {

                    data.BackgroundColor = Brushes.Transparent;
                }
                ManageClusterRowData.Add(data);

                // Only the first row is marked IsTop; every row has ShowIconButton set true.
                if (row == 0)
                {
                    data.IsTop = true;
                }
                data.ShowIconButton = true;
                row++;
            }


            ManageClusterList.ItemsSource = ManageClusterRowData;
        }

      

        #endregion UpdateList
         #endregion
        #region basic
        /// <summary>
        /// args.Value must be a dictionary holding a TargetJob under "Job"; any other shape throws
        /// inside the try and is only logged. Only two jobs are acted on and the rest are ignored.
        /// </summary>
        private void BasicRecieveEvent(CommunityDataStruct args)
        {
            try
            {
                TargetJob job = ((TargetJob)((Dictionary<string, Object>)args.Value)["Job"]);
                switch(job)
                {
                    case TargetJob.WINFORM_REQUEST_UPDATE_UISETTING:
                        initHotkeyText();
                    break;

                    case TargetJob.WINFORM_HOTKEY_FOCUS_CHANGED:
                    {
                        unfocusTB();
                    }
                    break;

                    default:
                    break;
                }
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.ERROR, (string.Format("{0} BasicRecieveEvent exception, e = {1}", this.GetType().Name, e.ToString())));
            }
        }

        /// <summary>
        /// Posts a focus move to btnClose, which takes keyboard focus off whichever input had it.
        /// It is used on deactivation, on panel clicks and when the hotkey focus-change job
        /// arrives.
        /// </summary>
        public void unfocusTB()
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                btnClose.Focus();
            }));
        }
        /// <summary>
        /// Exceptions from setting up the components are logged so that loading continues.
        /// </summary>
        private void init()
        {
            try
            {
                initUIComponent();
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.ERROR, (string.Format("{0} init exception, e = {1}", this.GetType().Name, e.ToString())));
            }
        }
        private void initUIComponent()
        {
            initSwitchPC_NetworkKVM();
            initHotkeyText();
        }
        /// <summary>
        /// Posted to the application dispatcher, so it can be called from BasicRecieveEvent as well
        /// as during load.
        /// </summary>
        private void initHotkeyText()
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                hkSwitchPC.InitText(HotkeyFunTable.MaxValue);
                hkSwitchUSB.InitText(HotkeyFunTable.MaxValue);
                hkTogglePIPPosition.InitText(HotkeyFunTable.MaxValue);
                RestoreMouseCursorHK.InitText(HotkeyFunTable.MaxValue);
            }));
        }
        /// <summary>
        /// Reads the setting and status off the dispatcher, then applies them in a posted block
        /// wrapped in blockHandlers. hkSwitchPC is enabled only when NetworkKVMSetupType is 1,
        /// pxpMode is below 32 and LimitedSW is false; any other combination greys the label with
        /// #666666 and disables the control. RestoreMouseCursorHK is enabled in every case.
        /// </summary>
        private void initSwitchPC_NetworkKVM()
        {
            var setting = GetNetworkKvmSetting();
            if (setting == null)
            {
                return;
            }
            var state = _skvmControl.GetStatus();
            if (state == null)
            {
                return;
            }
            var pxpMode = state.PxPMode;
            bool limitedSW = DDMSKvmSystemManager.GetInstance().LimitedSW;
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => {
                blockHandlers = true;

                // hotkey switch pc when PxPMode is off and no limited switch.
       
                if (setting.NetworkKVMSetupType == 1
                    && pxpMode < 32 && !limitedSW)
                {
                    if (SystemParameters.HighContrast) NetworkSwitchPC.Foreground = SystemColors.WindowTextBrush;
                    else NetworkSwitchPC.Foreground = Brushes.White;
                    hkSwitchPC.IsEnabled = true;
                }
                else
                {
                    NetworkSwitchPC.Foreground = (Brush)bc.ConvertFrom("#666666");
                    hkSwitchPC.IsEnabled = false;
                }

                RestoreMouseCursorHK.IsEnabled = true;
                
                blockHandlers = false;
            }));
        }

        /// <summary>
        /// Decides whether the auto switch USB row shows and whether its checkbox is usable,
        /// reading the monitor state before posting to the dispatcher.
        /// </summary>
        private void initAutoSwitchUSB()
        {
            var montorInfo = GetCurrentMonitorInfo();
            if (montorInfo == null)
            {
                return;
            }
            var kvmSetting = GetKVMSetting();
            if (kvmSetting == null)
            {
                return;
            }
            bool bIsAutoSwitchUSB = kvmSetting.hotkeySetting.isAutoSwitchUSB;
            bool bIsNetworkKVM = DDMNetworkKVMSettings.isNetowrkKVMOn();
            bool bIsFinishUSBKVM = kvmSetting.bIsFinishUSBKVM;
            bool bIsFinishNetworkKVM = kvmSetting.bIsFinishNetworkKVM;
            MISC misc = new MISC();
            bool bIsSupportPBP2Split = misc.isMonitorSupportPBP2Split();
            // Only the low byte of the VCP value is kept. Example: a Now of 0x0125 gives 0x25,
            // which is 37.
            int currentMode = montorInfo.GetVCPValue((VcpTypes)DDMVCPCommand.DDMVCP_PIP_SELECT).Now & 0xff;

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => {
                blockHandlers = true;
                bool enable = true;

                // enable starts true. If network KVM is on and its wizard is finished, the row
                // shows only when the page is called from the USB KVM wizard; a finished USB KVM
                // wizard then hides it again unless the caller is that wizard. Example: with both
                // wizards finished and caller IDLE, the row is collapsed.
                if (bIsNetworkKVM)
                {
                    if (bIsFinishNetworkKVM == false)
                    { // network was on but wizard wasn't finish.
                        enable = true;
                    }
                    else
                    {
                        if (pageCallByOther == PageCallByOther.USB_KVM_WIZARD)
                        {
                            enable = true;
                        }
                        else
                        {
                            enable = false;
                        }
                    }
                }
                if (bIsFinishUSBKVM == true)
                {
                    if (pageCallByOther != PageCallByOther.USB_KVM_WIZARD)
                    {
                        enable = false;
                    }
                }

                // visibility
                gridAutoSwitchUSB.Visibility = enable ? Visibility.Visible : Visibility.Collapsed;

                // The checkbox is usable only for modes 35 to 47 inclusive and then shows the
                // saved preference; outside that range it is also unchecked. With mode 37 from the
                // example above, it is enabled.
                if (currentMode >= 48 || currentMode < 35)
                {
                    cbAutoSwitchUSB.IsEnabled = false;
                    cbAutoSwitchUSB.IsChecked = false;
                }
                else
                {
                    cbAutoSwitchUSB.IsEnabled = true;
                    cbAutoSwitchUSB.IsChecked = bIsAutoSwitchUSB;
                }

                blockHandlers = false;
            }));
        }

        /// <summary>
        /// The toggle PIP position row is visible only when the monitor supports PIP position, the
        /// USB wizard has run for this model and service tag, PbpLayout is 32 or more, and network
        /// KVM is off.
        /// </summary>
        private void initTogglePIPPosition()
        {
            var setting = GetKVMSetting();
            if (setting == null)
            {
                return;
            }
            MISC misc = new MISC();
            bool bIsPIPPositonSupported = misc.isMonitorSupportPIPPosision();
            bool bisUSBWizardRuned = DDMMonitorSettings.isUSBWizardRuned(
                setting.dsp.model, setting.dsp.serviceTag);
            int pxpMode = DDMSKvmSystemManager.GetInstance().PbpLayout;
            bool bIsNetworkKVM = DDMNetworkKVMSettings.isNetowrkKVMOn();

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => {
                blockHandlers = true;
                gridTogglePIPPosition.Visibility =
                    (bIsPIPPositonSupported && bisUSBWizardRuned && pxpMode >= 32
                    && !bIsNetworkKVM) ?
                    Visibility.Visible : Visibility.Collapsed;
                blockHandlers = false;
            }));
        }

        /// <summary>
        /// Hides the network switch PC hotkey row when the page is opened by the USB KVM wizard;
        /// every other caller leaves it visible.
        /// </summary>
        private void initNetworkHotkeySwitchPC()
        {

            Visibility visiable = Visibility.Visible;
            #region by usbkvm pages
            switch(pageCallByOther)
            {
                case PageCallByOther.USB_KVM_WIZARD:
                    visiable = Visibility.Collapsed; 
                break;
            }
            #endregion

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => {
                blockHandlers = true;
                gridNetworkHotkeySwitchPC.Visibility = visiable;
                blockHandlers = false;
            }));
        }
        #endregion

      
        private void link_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Captures the dispatcher of the calling thread, sleeps msec on a task, then posts fn back
        /// to that dispatcher. fn therefore runs on the caller's UI thread after at least msec
        /// milliseconds, without blocking it.
        /// </summary>
        public void DelayCall(int msec, Action fn)
        {
            Dispatcher dsptch = Dispatcher.CurrentDispatcher;

            new Task(new Action(() =>
                {
                    Thread.Sleep(msec);
                    dsptch.BeginInvoke(fn);
                })).Start();
        }

        /// <summary>
        /// Checks run in order: pending name errors first, then the port checks, but only while the
        /// Network tab is selected. Unchanged ports, or any other tab, close the window directly.
        /// </summary>
        private async void btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (IsNullOrWhiteSpace)
            {
                showWarning("NetworkKvmManageClusterEmptyNameError");
                return;
            }
            if (IsDuplicateClusterName)
            {
                showWarning("NetworkKvmManageClusterDuplicateNameError");
                return;
            }

            if (tabItemNetwork_flag)
            {
                if (!(flagOutgoingPort || flagIncomingPort || flagContentTransferPort))
                {
                    Window.GetWindow(this).Close();
                    _skvmControl.UpdateUI();
                    return;
                }
                // Example: outgoing 5566, incoming 5566 and content 5568 fail here with
                // AllPortMustDifferent before any range check runs.
                if (CheckPortDuplicate(NetworkKVMOutgoingPort, NetworkKVMIncomingPort, ContentTransferPort))
                {
                    showWarning("AllPortMustDifferent");
                    return;
                }
                // An emptied box holds 0 and is judged here like a typed value.
                if (!DDMNetworkKVMSettings.CheckNetworkKVMPortValid(NetworkKVMOutgoingPort))
                {
                    showWarning("PortMustBetween1024to49151");
                    return;
                }
                if (!DDMNetworkKVMSettings.CheckNetworkKVMPortValid(NetworkKVMIncomingPort))
                {
                    showWarning("PortMustBetween1024to49151");
                    return;
                }
                if (!DDMNetworkKVMSettings.CheckNetworkKVMPortValid(ContentTransferPort))
                {
                    showWarning("PortMustBetween1024to49151");
                    return;
                }
                ShowMsgDialog dialog = new ShowMsgDialog();
                dialog.SetButton("OK", "Cancel");
#pragma warning disable CS8600 // Converting null literal or possible null value to non-nullable type.

                string content = FindResource("NetworkKVMPortChangeConfirm") as string;
#pragma warning restore CS8600 // Converting null literal or possible null value to non-nullable type.

                // Yes saves all three ports as strings, closes the window and stops SKVM, then 500
                // ms later restarts it and resumes recent clusters on the preferred network. No
                // closes without saving; any other result leaves the page open.
                MyResult res = await dialog.ShowDialog("", content, false, "OK", "Cancel");
                if (res == MyResult.Yes)
                {
                    DDMNetworkUserSettings.setUserNetworkKVMOutgoingPort(NetworkKVMOutgoingPort.ToString());
                    DDMNetworkUserSettings.setUserNetworkKVMPort(NetworkKVMIncomingPort.ToString());
                    DDMNetworkUserSettings.setUserContentTransferPort(ContentTransferPort.ToString());
                    Window.GetWindow(this).Close();
                    _skvmControl.Stop();
                    // DelayCall posts back to this thread's dispatcher, so the restart runs on the
                    // UI thread after Stop has returned.
                    DelayCall(500, new Action(() =>
                    {
                        DDMSKvmSystemManager.GetInstance().TryToStartSKVM();
                        _skvmControl.ResumeAllRecentClustersWithInterface(SKvmUiUtils.GetPreferredNetwork());
                    }));
                    _skvmControl.UpdateUI();
                }
                else if (res == MyResult.No)
                {
                    Window.GetWindow(this).Close();
                    _skvmControl.UpdateUI();
                }
            }
            else
            {
                Window.GetWindow(this).Close();
                _skvmControl.UpdateUI();
            }
        }

        /// <summary>
        /// Ignored while blockHandlers is set, so values written by init code aren't saved back as
        /// user choices; a null IsChecked is saved as false.
        /// </summary>
        private void cb_onCheckChanged(object sender, RoutedEventArgs e)
        {
            if (blockHandlers) return;

            e.Handled = true;
            if (sender is CheckBox)
            {
                var cb = sender as CheckBox;
                var IsChecked = cb.IsChecked == true ? true : false;
                var setting = GetKVMSetting();
                if (setting == null)
                {
                    return;
                }
                setting.hotkeySetting.SavePreferenceIsAutoSwitchUSB(IsChecked);
            }
        }
        /// <summary>
        /// Returns null, after logging, both when the monitor info can't be built and on any
        /// exception; callers treat null as nothing to do.
        /// </summary>
        private NetworkKvmSetting? GetNetworkKvmSetting()
        {
            try
            {
                var montorInfo = GetCurrentMonitorInfo();
                if (montorInfo == null)
                {
                    Logger.LogLine("[NetworkKvmSettingPage] GetKVMSetting null info");
                    return null;
                }
                return ClassNetworkKvmSetting.GetInstance().GetNetworkKvmSetting(montorInfo);
            }
            catch (Exception e)
            {

                Logger.LogLine($"[NetworkKvmSettingPage] GetNetworkKvmSetting ex={e}");
                return null;
            }
        }

        /// <summary>
        /// Converts DDMSKvmSystemManager's current monitor info; a failed conversion or an
        /// exception gives null.
        /// </summary>
        private MonitorInfo? GetCurrentMonitorInfo()
        {
            try
            {
                DDMextension.Utility.MonitorInfoFormatUtil util = new DDMextension.Utility.MonitorInfoFormatUtil();
                if (!util.ToMonitorInfo(DDMSKvmSystemManager.GetInstance()?.CurrentMonitorInfo, out var montorInfo))
                {
                    Logger.LogLine("[NetworkKvmSettingPage] GetCurrentMonitorInfo ToMonitorInfo fail");
                    return null;
                }
                return montorInfo;
            }
            catch (Exception e)
            {

                Logger.LogLine($"[NetworkKvmSettingPage] GetCurrentMonitorInfo ex={e}");
                return null;
            }
        }

        /// <summary>
        /// Same pattern as GetNetworkKvmSetting, but for the KVM setting store.
        /// </summary>
        private KVMSetting? GetKVMSetting()
        {
            try
            {
                var montorInfo = GetCurrentMonitorInfo();
                if (montorInfo == null)
                {
                    Logger.LogLine("[NetworkKvmSettingPage] GetKVMSetting null info");
                    return null;
                }
                return ClassKVMSetting.GetInstance().GetKVMSetting(montorInfo);
            }
            catch (Exception e)
            {

                Logger.LogLine($"[NetworkKvmSettingPage] GetKVMSetting ex={e}");
                return null;
            }
        }

        /// <summary>
        /// Clicking the tip image toggles its tooltip open or closed; leaving the image closes the
        /// tooltip.
        /// </summary>
        private void TipsImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is FrameworkElement fe)
            {
                ((ToolTip)fe.ToolTip).IsOpen = !((ToolTip)fe.ToolTip).IsOpen;
            }
        }
        private void TipsImage_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is FrameworkElement fe)
            {
                ((ToolTip)fe.ToolTip).IsOpen = false;
            }
        }

        /// <summary>
        /// Shows or collapses all three port tooltips together.
        /// </summary>
        private void ShowPortMessage(bool Enable)
        {
            if (Enable)
            {
                OutgoingPortToolTip.Visibility = Visibility.Visible;
                IncomingPortToolTip.Visibility = Visibility.Visible;
                ContentTransferToolTip.Visibility = Visibility.Visible;
            }
            else
            {
                OutgoingPortToolTip.Visibility = Visibility.Collapsed;
                IncomingPortToolTip.Visibility = Visibility.Collapsed;
                ContentTransferToolTip.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Each time the Network tab is selected, the boxes are refilled from SKvmControl. Setting
        /// Text raises the TextChanged handlers, which recompute the change flags against the
        /// baselines. When the app has its own port setting, the boxes are disabled and greyed and
        /// the tooltips are shown.
        /// </summary>
        private void tabKVMSettings_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tab = tabKVMSettings.SelectedItem as TabItem;
            if (tab != null && tab.Name == "tabItemNetwork")
            {
                OutgoingPortTB.Text = _skvmControl.getNetworkWritePort().ToString();
                IncomingPortTB.Text = _skvmControl.getNetworkPort().ToString();
                ContentTransferTB.Text = _skvmControl.getContentTransferPort().ToString();
                tabItemNetwork_flag = true;

                if (DDMNetworkAppSettings.HasAppPortSetting())
                {
                    OutgoingPortTB.IsEnabled = false;
                    OutgoingPortTB.Background = new SolidColorBrush(Colors.DarkGray);
                    IncomingPortTB.IsEnabled = false;
                    IncomingPortTB.Background = new SolidColorBrush(Colors.DarkGray);
                    ContentTransferTB.IsEnabled = false;
                    ContentTransferTB.Background = new SolidColorBrush(Colors.DarkGray);
                    ShowPortMessage(true);
                }
                else
                {
                    OutgoingPortTB.IsEnabled = true;
                    OutgoingPortTB.Background = new SolidColorBrush(Colors.White);
                    IncomingPortTB.IsEnabled = true;
                    IncomingPortTB.Background = new SolidColorBrush(Colors.White);
                    ContentTransferTB.IsEnabled = true;
                    ContentTransferTB.Background = new SolidColorBrush(Colors.White);
                    ShowPortMessage(false);
                }
                UpdateNetworkKvmUnlock();
                UpdateNetworkKvmKeyDescription();
            }
            else if (tab != null && tab.Name == "tabItemManageCluster")
            {
                tabItemNetwork_flag = false;
            }
            else if (tab != null && tab.Name == "tabItemHotKey")
            {
                tabItemNetwork_flag = false;
            }
        }

        /// <summary>
        /// Unlock is enabled only when an accept-pin time exists and is still in the future; a
        /// default value or a past time leaves it disabled.
        /// </summary>
        private void UpdateNetworkKvmUnlock()
        {
            btnUnlock_NetworkKVM.IsEnabled = false;
            var setting = GetNetworkKvmSetting();
            if (setting != null)
            {
                DateTime dateTime = setting.getMultiDisplaysAcceptPinTime();
                if (dateTime != default && DateTime.Compare(DateTime.Now, dateTime) < 0)
                {
                    btnUnlock_NetworkKVM.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Replaces the xxx placeholder in the resource text with the key expiry date as
        /// day/month/year. A default date or a missing resource leaves the text block unchanged.
        /// </summary>
        private void UpdateNetworkKvmKeyDescription()
        {
            var setting = GetNetworkKvmSetting();
            if (setting != null)
            {
                DateTime dateTime = setting.getAuthenticationKeyExpiryDate();
                string? description1 = LanguageLibrary.FindResourceString("KVMSettingNetworkKeyDescription1");
                if (dateTime != default && description1 != null)
                {
                    description1 = description1.Replace("xxx", dateTime.ToString("dd/MM/yyyy"));
                    KeyDescription1.Text = description1;
                }
            }
        }

        /// <summary>
        /// Returns true when any two of the three ports are equal, checking each pair once.
        /// </summary>
        private bool CheckPortDuplicate(int port1, int port2, int port3)
        {
            if (port1 == port2 || port1 == port3)
            {
                return true;
            }
            if (port2 == port3)
            {
                return true;
            }
            return false;
        }

    


        /// <summary>
        /// When the typed text contains no digit, clears the whole box and drops the input.
        /// </summary>
        private void NetworkPortTB_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                if (!IsValidPortNumber(e.Text))
                {
                    textBox.Clear();
                    e.Handled = true;
                }
            }
        }
        /// <summary>
        /// Regex.IsMatch finds a match anywhere in the text, so this returns true for any text
        /// containing at least one digit and false for empty text.
        /// </summary>
        private bool IsValidPortNumber(string text)
        {
            string pattern = @"[0-9]+";
            Regex regex = new Regex(pattern);
            try
            {
                return regex.IsMatch(text);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Empty text counts as 0. Text that int.Parse can't read, such as a value beyond int
        /// range, throws; the exception is logged and the previous port and flag stay as they were.
        /// The flag is compared with the baseline, so typing a port back to its original value
        /// clears it again.
        /// </summary>
        private void OutgoingPortChangedEventHandler(object sender, TextChangedEventArgs args)
        {
            var tb = sender as TextBox;
            if (tb == null)
                return;

            try
            {
                if (tb.Text != "")
                {
                    NetworkKVMOutgoingPort = int.Parse(tb.Text);
                }
                else
                {
                    NetworkKVMOutgoingPort = 0;
                }
                if (initNetworkKVMOutgoingPort != NetworkKVMOutgoingPort)
                {
                    flagOutgoingPort = true;
                }
                else
                {
                    flagOutgoingPort = false;
                }
            }
            catch (Exception e)
            {
                Logger.LogLine(e.ToString(), LogLevel.ERROR);
            }
        }
        /// <summary>
        /// Same logic as the outgoing handler, for the incoming port and its flag.
        /// </summary>
        private void IncomingPortChangedEventHandler(object sender, TextChangedEventArgs args)
        {
            var tb = sender as TextBox;
            if (tb == null)
                return;

            try
            {
                if (tb.Text != "")
                {
                    NetworkKVMIncomingPort = int.Parse(tb.Text);
                }
                else
                {
                    NetworkKVMIncomingPort = 0;
                }
                if (initNetworkKVMIncomingPort != NetworkKVMIncomingPort)
                {
                    flagIncomingPort = true;
                }
                else
                {
                    flagIncomingPort = false;
                }
            }
            catch (Exception e)
            {
                Logger.LogLine(e.ToString(), LogLevel.ERROR);
            }
        }
        /// <summary>
        /// Same logic as the outgoing handler, for the content transfer port and its flag.
        /// </summary>
        private void ContentTransferChangedEventHandler(object sender, TextChangedEventArgs args)
        {
            var tb = sender as TextBox;
            if (tb == null)
                return;

            try
            {
                if (tb.Text != "")
                {
                    ContentTransferPort = int.Parse(tb.Text);
                }
                else
                {
                    ContentTransferPort = 0;
                }
                if (initContentTransferPort != ContentTransferPort)
                {
                    flagContentTransferPort = true;
                }
                else
                {
                    flagContentTransferPort = false;
                }
            }
            catch (Exception e)
            {
                Logger.LogLine(e.ToString(), LogLevel.ERROR);
            }
        }

        /// <summary>
        /// Lets through top-row and numpad digits, Delete, Backspace, Tab and the left and right
        /// arrows. Every other key is swallowed, and Enter also moves focus to btnClose.
        /// </summary>
        private void NetworkPortTB_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                bool isNumSpace = e.Key >= Key.D0 && e.Key <= Key.D9;
                bool isNumSpaceSW = e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9;
                bool isKeySpace = e.Key == Key.Delete || e.Key == Key.Back || e.Key == Key.Tab;
                bool isKeyArrow = e.Key == Key.Left || e.Key == Key.Right;
                if (!(isNumSpace || isNumSpaceSW || isKeySpace || isKeyArrow))
                {
                    if(e.Key == Key.Enter)
                    {
                        btnClose.Focus();
                    }
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// After each key release the text is rechecked, and a box with no digit is cleared.
        /// </summary>
        private void NetworkPortTB_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                if (!IsValidPortNumber(textBox.Text))
                {
                    textBox.Clear();
                    e.Handled = true;
                }
            }
        }

        private void NetworkPortTB_IsKeyboardFocusedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Chooses the port by the text box name: Outgoing, Incoming or ContentTransfer. No match
        /// leaves the port at 0 and the box untouched, and any exception is swallowed.
        /// </summary>
        private void RestoreNetworkPortTB(TextBox textBox)
        {
            try
            {
                int port = 0;
                if (textBox.Name.Contains("Outgoing"))
                    port = _skvmControl.getNetworkWritePort();
                else if (textBox.Name.Contains("Incoming"))
                    port = _skvmControl.getNetworkPort();
                else if (textBox.Name.Contains("ContentTransfer"))
                    port = _skvmControl.getContentTransferPort();
                if (port != 0)
                {
                    textBox.Clear();
                    textBox.Text = port.ToString();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Marks the bound command as unavailable and handled, so it can't run on the element it is
        /// bound to.
        /// </summary>
        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            e.Handled = true;
        }
        /// <summary>
        /// Centres the dialog over this page's window and keeps it on top. Example: owner Left 100
        /// and Width 800 with a dialog Width of 400 gives Left 100 + 400 - 200 = 300.
        /// </summary>
        private void CenterDialog(Window dialog)
        {
            Window owner = Window.GetWindow(this);
            dialog.Left = owner.Left + (owner.Width / 2) - (dialog.Width / 2);
            dialog.Top = owner.Top + (owner.Height / 2) - (dialog.Height / 2);
            dialog.Topmost = true;
        }
        /// <summary>
        /// Asks for confirmation first, and a false result cancels. If the removed row was being
        /// edited, the edit state and validation flags are cleared so that btnClose isn't blocked
        /// by a row that no longer exists.
        /// </summary>
        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new SKvmYesNoDialog();

#pragma warning disable CS8600 // Converting null literal or possible null value to non-nullable type.
            dlg.Description = FindResource("NetworkKvmManageDeleteClusterMessage") as string;
#pragma warning restore CS8600 // Converting null literal or possible null value to non-nullable type.
            CenterDialog(dlg);
            var result = dlg.ShowDialog();
            if (result == false)
            {
                return;
            }

            if (GetViewModel(sender).IsEditing)
            {
                _editingRowModel = null;
                _hasRowEditing = false;
                IsDuplicateClusterName = false;
                IsNullOrWhiteSpace = false;
            }

            _skvmControl.RemoveClusterWithId(GetViewModel(sender).ClusterId);
        }

        private void NameColumn_MouseEnter(object sender, MouseEventArgs e)
        {
            if (GetViewModel(sender) != null)
                GetViewModel(sender).ShowIconButton = true;
        }
        /// <summary>
        /// Returns the row model from the element's DataContext, or null when the sender isn't a
        /// FrameworkElement or the context is another type.
        /// </summary>
        private static NetworkKvmManageClusterViewModel GetViewModel(object view)
        {
            var element = view as FrameworkElement;
            var model = element?.DataContext as NetworkKvmManageClusterViewModel;
            return model;
        }

        private void NameColumn_MouseLeave(object sender, MouseEventArgs e)
        {
            if (GetViewModel(sender) != null)
                GetViewModel(sender).ShowIconButton = true;
        }

        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            TryStartEditName(sender);
        }

        /// <summary>
        /// Commits any edit in progress on another row before starting one here. If that commit
        /// fails validation the edit stays active, so TryStartEditName does nothing and the failing
        /// row stays in edit mode.
        /// </summary>
        private void NameLabel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_editingRowModel != null)
                TryApplyName(_editingRowModel);
            TryStartEditName(sender);
        }

        /// <summary>
        /// Only one row may edit at a time; requests are ignored while _hasRowEditing is set.
        /// </summary>
        private void TryStartEditName(object sender)
        {
            if (!_hasRowEditing)
                StartEditName(GetViewModel(sender));
        }

        /// <summary>
        /// Seeds the edit text with the current name and records the row as the active edit, so
        /// that a click elsewhere can finish it.
        /// </summary>
        private void StartEditName(NetworkKvmManageClusterViewModel model)
        {
            if (model == null)
                return;

            // show the textbox
            model.EditingClusterName = model.ClusterName;
            model.IsEditing = true;

            // mark as active edit so we can finish when another row is clicked
            _hasRowEditing = true;
            _editingRowModel = model;

        }

        /// <summary>
        /// Enter tries to commit the name; Escape discards it without validation.
        /// </summary>
        private void NameTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            var model = GetViewModel(sender);
            if (model == null)
                return;
            if (e.Key == Key.Enter)
            {
                TryApplyName(model);
            }
            else if (e.Key == Key.Escape)
            {
                StopEditName(model);
            }
        }

        /// <summary>
        /// Keeps the model's edit text in step with the box, so TryApplyName validates what was
        /// typed.
        /// </summary>
        private void NameTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
         
            if (sender is TextBox textbox)
            {
                GetViewModel(sender).EditingClusterName =  textbox.Text;
            }
        }

        /// <summary>
        /// Checks the name against every recent cluster except the one with the same id. The
        /// comparison is ordinal and case-sensitive, so "Office" and "office" don't clash. Returns
        /// false when no network KVM setting is found.
        /// </summary>
        private bool duplicateClusterNameFound(NetworkKvmManageClusterViewModel model, string EditingClusterName)
        {
         
            var setting = GetNetworkKvmSetting();
            if (setting == null)
            {
                return false;
            }
            var recentClusters = _skvmControl.GetRecentClusters();
            foreach (var cluster in recentClusters)
            {
                if (!String.Equals(model.ClusterId, cluster.ClusterId)
                    && String.Equals(EditingClusterName, cluster.ClusterName))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sends the new content transfer choice for this row's cluster straight to SKvmControl; a
        /// null IsChecked is sent as false.
        /// </summary>
        private void checkAllowContenTransfer_onCheckChanged(object sender, RoutedEventArgs e)
        {
            var model = GetViewModel(sender);
            if (model == null)
                return;

            if (sender is CheckBox)
            {
                var cb = sender as CheckBox;
                var IsChecked = cb.IsChecked == true ? true : false;

                _skvmControl.SetContentTransferEnabled(IsChecked, model.ClusterId);
            }
        }

        /// <summary>
        /// Sends the new auto-connect choice for this row's cluster to SKvmControl in the same way.
        /// </summary>
        private void checkAutoConnect_onCheckChanged(object sender, RoutedEventArgs e)
        {
            var model = GetViewModel(sender);
            if (model == null)
                return;

            if (sender is CheckBox)
            {
                var cb = sender as CheckBox;
                var IsChecked = cb.IsChecked == true ? true : false;

                _skvmControl.SetAutoConnectEnabled(IsChecked, model.ClusterId);
            }
        }

        /// <summary>
        /// Validation runs in order: blank name, then unchanged name, then duplicate. A blank or
        /// duplicate name leaves the row editing with an error and sets the matching static flag,
        /// which blocks btnClose. Only a new, unique name is written to the model and sent to
        /// SKvmControl with the cluster id. Example: renaming "A" to "B" while another cluster is
        /// named "B" sets IsDuplicateClusterName.
        /// </summary>
        private void TryApplyName(NetworkKvmManageClusterViewModel model)
        {
            if (model == null)
                return;

            if (!model.IsEditing)
                return;

            if (String.IsNullOrWhiteSpace(model.EditingClusterName))
            {
                model.Error = FindResource("NetworkKvmManageClusterEmptyNameError") as string;
                IsDuplicateClusterName = false;
                IsNullOrWhiteSpace = true;
                return;

            }
            if (model.EditingClusterName == model.ClusterName)
            {
                StopEditName(model);
                IsNullOrWhiteSpace = false;
                IsDuplicateClusterName = false;
                return;
            }
            if (duplicateClusterNameFound(model, model.EditingClusterName))
            {
                model.Error = FindResource("NetworkKvmManageClusterDuplicateNameError") as string;
                IsNullOrWhiteSpace = false;
                IsDuplicateClusterName = true;
                return;
            }
            model.ClusterName = model.EditingClusterName;
            StopEditName(model);
            _skvmControl.SetClusterName(model.ClusterName, model.ClusterId);
            IsNullOrWhiteSpace = false;
            IsDuplicateClusterName = false;
        }

        /// <summary>
        /// Clears the error and leaves edit mode. The page-wide edit marker is cleared only when
        /// this model is the active one, so stopping another row keeps the current edit.
        /// </summary>
        private void StopEditName(NetworkKvmManageClusterViewModel model)
        {
            if (model == null)
                return;
            // hide the textbox
            model.Error = String.Empty;
            model.IsEditing = false;

            // mark as no active edit operation
            if (_editingRowModel == model)
            {
                _editingRowModel = null;
                _hasRowEditing = false;
            }
        }

        /// <summary>
        /// Losing focus commits the edit the same way Enter does.
        /// </summary>
        private void NameTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (GetViewModel(sender) != null)
            TryApplyName(GetViewModel(sender));
        }



        /// <summary>
        /// After unlocking, the button state is rechecked and an Unlock telemetry event is sent.
        /// </summary>
        private void btnUnlock_NetworkKVM_Click(object sender, RoutedEventArgs e)
        {
            _skvmControl.UnlockNetwork();
            UpdateNetworkKvmUnlock();
            DDMHandler.GetInstance().TelemetryHandler.Send(global::DorreTia.Data.EventTag.OtherSetting, 
                new global::DorreTia.Data.TelemEventData.NetworkKVM()
                {
                    Event = "Unlock"
                });
        }

        /// <summary>
        /// Asks for confirmation with No styled as the default button. On Yes, the renew button is
        /// disabled while the keys are renewed, then the expiry text is refreshed.
        /// </summary>
        private async void btnRenew_NetworkKVM_Click(object sender, RoutedEventArgs e)
        {
            ShowMsgDialog dialog = new ShowMsgDialog();
            string title = "KVMSettingNetworkKeyDescription3";
            string content = "KVMSettingNetworkKeyDescription2";
            dialog.SetButton("Yes", "No");
            dialog.btnYes.Style = (Style)FindResource("NotDefaultButtonStyle");
            dialog.btnNo.Style = (Style)FindResource("DefaultButtonStyle");
            var res = await dialog.ShowDialog(title, content, true, "", "");
            if (res == MyResult.Yes)
            {
                btnRenew_AuthenticationKeys.IsEnabled = false;
                RenewNetworkKVMAccess();
                UpdateNetworkKvmKeyDescription();
                btnRenew_AuthenticationKeys.IsEnabled = true;
            }
        }

        /// <summary>
        /// Disconnects this client before renewing the security keys. A failure in either step is
        /// logged and the telemetry event isn't sent.
        /// </summary>
        private void RenewNetworkKVMAccess()
        {
            try
            {
                _skvmControl.DisconnectSelf();
                _skvmControl.RenewSecurityKeys();
                DDMHandler.GetInstance().TelemetryHandler.Send(global::DorreTia.Data.EventTag.OtherSetting, 
                    new global::DorreTia.Data.TelemEventData.NetworkKVM(){Event = "Renew"});
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.ERROR, $"Renew NetworkKVM Access failed, {e.Message}");
            }
        }

        /// <summary>
        /// Marking the event handled stops WPF's default boundary feedback, which otherwise moves
        /// the window when a touch scroll reaches its end.
        /// </summary>
        private void OnManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Looks up the message by resource key and shows it with a single OK button; the dialog is
        /// stored in the static field, replacing any earlier one.
        /// </summary>
        private async void showWarning(string error)
        {
            dialog = new ShowMsgDialog();
            string content = FindResource(error) as string;
            dialog.SetButton("OK", "");
            await dialog.ShowDialog("", content, false, "", "OK");
        }
        private void Panel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            unfocusTB();
        }


        /// <summary>
        /// Hooks the wait dialog to hotkey registration on the two hotkey controls;
        /// DelHotkeyDelegate removes the same four handlers on unload.
        /// </summary>
        private void AddHotkeyDelegate()
        {
            hkSwitchPC.BeginRegisterHotKey += BeginWaitingHotkeyDialog;
            hkSwitchPC.EndRegisterHotKey += EndWaitingHotkeyDialog;
            RestoreMouseCursorHK.BeginRegisterHotKey += BeginWaitingHotkeyDialog;
            RestoreMouseCursorHK.EndRegisterHotKey += EndWaitingHotkeyDialog;

        }

        private void DelHotkeyDelegate()
        {
            hkSwitchPC.BeginRegisterHotKey -= BeginWaitingHotkeyDialog;
            hkSwitchPC.EndRegisterHotKey -= EndWaitingHotkeyDialog;
            RestoreMouseCursorHK.BeginRegisterHotKey -= BeginWaitingHotkeyDialog;
            RestoreMouseCursorHK.EndRegisterHotKey -= EndWaitingHotkeyDialog;

        }
        /// <summary>
        /// Posts the wait dialog with the PleaseWait resource text.
        /// </summary>
        private void BeginWaitingHotkeyDialog(object sender, EventArgs args)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                _waitingHotkeyDialog?.ShowWaitDialog(
                    Application.Current.FindResource("PleaseWait") as string,
                    3, null);
            }));
        }

        private void EndWaitingHotkeyDialog(object sender, EventArgs args)
        {

        }
    }
}
