/*
 * Drives the KVM start page: it shows the USB and network KVM choices, marks the chosen one with a
 * border, and reports the page's state to its host through the base class's delegate. Whether
 * network KVM takes part depends on two separate settings, one saying it is enabled and one saying
 * it is disabled, and most methods check both. On load the page subscribes to KVM status changes
 * and, through init, to network changes. It builds the layout and fills in the local IP text. On
 * unload it removes both handlers. Selection clicks move the focus between the two options, and
 * the Next button sends a status update message to the host.
 */
using BRANOVIO._0_UX;
using BRANOVIO._0_UX.DorreTia.Utility;
using DorreTia;
using DorreTia.Communication;
using DorreTia.Utility;
using DorreTia.Utility.KVM;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;

namespace BRANOVIO._0_UX.ViewPage.KVM
{
    /// <summary>
    /// KVMPageMain.xaml 的互動邏輯
    /// </summary>
    public partial class KVMPageMain : KVMPageBase
    {
        /// <summary>
        /// Last local client address seen by Network_Updated; the queued UI action reads this field
        /// when it runs, not when it was queued.
        /// </summary>
        private string IPAddress;

        /// <summary>
        /// Which KVM option is highlighted; starts on Network but updateGridFocus may override it
        /// once the layout is known.
        /// </summary>
        public KVMType CurrentFocus { get; set; } = KVMType.Network;

        /// <summary>
        /// The handler is attached before InitializeComponent, so it is already in place by the
        /// time any load-time DoDelegate call is made.
        /// </summary>
        public KVMPageMain(onDelegateHandler dh)
        {
            OnDelegate += dh;
            InitializeComponent();
        }

        /// <summary>
        /// Subscriptions and the language layout are wrapped in a try block. init runs after it
        /// even when an InvalidOperationException was caught and logged; any other exception type
        /// escapes before init is reached.
        /// </summary>
        private void onLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Network KVM is used only when it is enabled and not also flagged as disabled;
                // both settings are read on every check.
                if (DDMNetworkKVMSettings.isNetworkKVMEnable())
                {
                    if (!DDMNetworkKVMSettings.isNetworkKVMDisable())
                    {
                        SeamlessKVM.SKvmControl.GetInstance().StatusUpdated += SKvm_StatusUpdated;
                        // If the KVM service is already running and online when the page appears,
                        // it reports status at once rather than waiting for the first
                        // StatusUpdated event.
                        if (SeamlessKVM.SKvmControl.GetInstance().IsRunning() && SeamlessKVM.SKvmControl.GetInstance().IsOnline())
                        {
                            DoDelegate(TargetJob.JOB_DDM_UPDATE_STATUS, 0, 1, this);
                        }
                    }
                }

                // Language codes 1, 3, 4, 9 and 5 show the Language2 block and make its two
                // hyperlinks focusable. Every other code shows Language1 and hides Language2. Only
                // the links of the visible block can take keyboard focus.
                switch (DDMUserSettings.getLanguage())
                {
                    case 1:
                    case 3:
                    case 4:
                    case 9:
                    case 5:
                        Language1.Visibility = Visibility.Collapsed;
                        Language2.Visibility = Visibility.Visible;
                        hlDDM.Focusable = hlSOLTARIX.Focusable = false;
                        hlBRANOVIO.Focusable = hlSOLTARIX2.Focusable = true;
                        break;
                    default:
                        Language2.Visibility = Visibility.Collapsed;
                        hlDDM.Focusable = hlSOLTARIX.Focusable = true;
                        hlBRANOVIO.Focusable = hlSOLTARIX2.Focusable = false;
                        break;
                }
            }
            catch (InvalidOperationException ex)
            {
                Logger.LogLine(LogLevel.ERROR, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} exception, e = {ex.Message}");
            }

            init();
        }

        /// <summary>
        /// Reverses the two subscriptions from onLoaded and init, under the same
        /// enabled/not-disabled condition, so handlers on the shared singletons do not keep this
        /// page alive after it leaves the tree.
        /// </summary>
        private void onUnloaded(object sender, RoutedEventArgs e)
        {
            if (DDMNetworkKVMSettings.isNetworkKVMEnable())   
            {
                if (!DDMNetworkKVMSettings.isNetworkKVMDisable())
                {
                    SeamlessKVM.SKvmControl.GetInstance().StatusUpdated -= SKvm_StatusUpdated;
                    DDMextension.SeamlessKVM.DDMSKvmSystemManager.GetInstance().NetworkChanged -= Network_Updated;
                }
            }
        }

        /// <summary>
        /// A status change is passed on to the host only while the KVM service is online; offline
        /// updates are dropped silently.
        /// </summary>
        private void SKvm_StatusUpdated(object sender, SeamlessKVM.Common.SKvmStatusForUi status)
        {
            if (DDMNetworkKVMSettings.isNetworkKVMEnable())
            {
                if (!DDMNetworkKVMSettings.isNetworkKVMDisable())
                {
                    if (!SeamlessKVM.SKvmControl.GetInstance().IsOnline())
                        return;
                    DoDelegate(TargetJob.JOB_DDM_UPDATE_STATUS, 0, 1, this);
                }
            }
        }

        /// <summary>
        /// The order matters here. initUIComponent sets the visibilities that the IP text logic and
        /// the focus logic depend on, and the network handler is attached last, after the initial
        /// IP text is in place.
        /// </summary>
        private void init()
        {
            initSetting();
            initUIComponent();
            LocalIPAddress_textblock();
            if (DDMNetworkKVMSettings.isNetworkKVMEnable())
            {
                if (!DDMNetworkKVMSettings.isNetworkKVMDisable())
                {
                    DDMextension.SeamlessKVM.DDMSKvmSystemManager.GetInstance().NetworkChanged += Network_Updated;
                }
            }
        }

        private void initSetting()
        {
        }

        private void initUIComponent()
        {
            initSpKVMMode();
            updateGridFocus();
        }

        /// <summary>
        /// Works out which options are shown. Example: a monitor with USB upstream support and two
        /// listed upstream ports collapses the USB grid. If network KVM is then enabled but flagged
        /// disabled, the tooltip shows and Next is disabled, because neither option is usable.
        /// </summary>
        private void initSpKVMMode()
        {
            MISC m = new MISC();
            if (m.isMonitorSupportUSBUpStream() && m.parseSupportUSBUpstreamPortList().Count >= 2)
            {
                gridUSB.Visibility = Visibility.Collapsed;
            }

            // This is queued on the dispatcher, so the USB grid is disabled only after this method
            // and its caller return, not before the checks below.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(() =>
            {
                gridUSB.IsEnabled = false;
            }));
            
            if (DDMNetworkKVMSettings.isNetworkKVMEnable())
            {
                if (!DDMNetworkKVMSettings.isNetworkKVMDisable())
                {
                    // When network KVM is active, the grid is shown at full opacity with no wizard
                    // tooltip.
                    gridNetwork.Opacity = 1;
                    NetworkKVMWizard_Tooltip.Visibility = Visibility.Collapsed;
                    gridNetwork.Visibility = Visibility.Visible;
                    Setup_IPAddress.Visibility = Visibility.Visible;

                }
                else
                {
                    // When network KVM is enabled but disabled, the grid stays visible but is
                    // dimmed to half opacity, and the tooltip points to the wizard.
                    gridNetwork.Opacity = 0.5;
                    NetworkKVMWizard_Tooltip.Visibility = Visibility.Visible;
                    gridNetwork.Visibility = Visibility.Visible;
                    Setup_IPAddress.Visibility = Visibility.Visible;
                }
            }

            if (NetworkKVMWizard_Tooltip.Visibility == Visibility.Visible && gridUSB.Visibility == Visibility.Collapsed)
            {
                btnNext.IsEnabled = false;
            }
            else
            {
                btnNext.IsEnabled = true;
            }
            // The divider border appears only when both option grids are visible; nothing here
            // collapses it again.
            if (gridUSB.Visibility == Visibility.Visible && gridNetwork.Visibility == Visibility.Visible)
            {
                gridBorder.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// If only one option is visible, the focus is forced onto it. If both are visible and
        /// network KVM is flagged disabled, a Network focus shows no border at all. Example: both
        /// grids visible, disabled flag set, CurrentFocus Network, so both borders are collapsed.
        /// </summary>
        private void updateGridFocus()
        {
            if (gridUSB.Visibility == Visibility.Collapsed)
            {
                CurrentFocus = KVMType.Network;
                borderNetwork.Visibility = Visibility.Visible;
                borderUSB.Visibility = Visibility.Collapsed;
            }
            else if (gridNetwork.Visibility == Visibility.Collapsed)
            {
                CurrentFocus = KVMType.USB;
                borderNetwork.Visibility = Visibility.Collapsed;
                borderUSB.Visibility = Visibility.Visible;
            }
            else {
                if (!DDMNetworkKVMSettings.isNetworkKVMDisable())
                {
                    switch (CurrentFocus)
                    {
                        case KVMType.Network:
                            borderNetwork.Visibility = Visibility.Visible;
                            borderUSB.Visibility = Visibility.Collapsed;
                            break;
                        case KVMType.USB:
                            borderNetwork.Visibility = Visibility.Collapsed;
                            borderUSB.Visibility = Visibility.Visible;
                            break;
                    }
                }
                else {
                    switch (CurrentFocus)
                    {
                        case KVMType.Network:
                            borderNetwork.Visibility = Visibility.Collapsed;
                            borderUSB.Visibility = Visibility.Collapsed;
                            break;
                        case KVMType.USB:
                            borderNetwork.Visibility = Visibility.Collapsed;
                            borderUSB.Visibility = Visibility.Visible;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// The panel name picks the focus. When network KVM is flagged disabled, a click on
        /// spNetwork leaves CurrentFocus unchanged, so only USB can be selected. Names other than
        /// spNetwork and spUSB just refresh the borders.
        /// </summary>
        private void StackPanel_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (!DDMNetworkKVMSettings.isNetworkKVMDisable())
            {
                if (sender is StackPanel)
                {
                    StackPanel sp = sender as StackPanel;
                    switch (sp.Name)
                    {
                        case "spNetwork":
                            CurrentFocus = KVMType.Network;
                            break;
                        case "spUSB":
                            CurrentFocus = KVMType.USB;
                            break;
                    }
                    updateGridFocus();
                }
            }
            else {
                if (sender is StackPanel)
                {
                    StackPanel sp = sender as StackPanel;
                    switch (sp.Name)
                    {
                        case "spNetwork":
                            break;
                        case "spUSB":
                            CurrentFocus = KVMType.USB;
                            break;
                    }
                    updateGridFocus();
                }
            }
        }

        /// <summary>
        /// Each button sends JOB_DDM_UPDATE_STATUS with param1 0 and this page as the object. Only
        /// btnNext sets param2 to 0. Any other button name sends the message with param2 left as
        /// MessageObject sets it.
        /// </summary>
        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button btn = sender as Button;
                MessageObject msgObj = new MessageObject();
                msgObj.job = TargetJob.JOB_DDM_UPDATE_STATUS;
                msgObj.param1 = 0;
                msgObj.obj = this;
                switch (btn.Name)
                {
                    case "btnNext":
                        msgObj.param2 = 0;
                        break;
                }
                OnBaseDelegate(msgObj);
            }
        }

        /// <summary>
        /// Converts the KVM manager's current monitor info and returns its iMST flag. A failed
        /// conversion, a null result or any exception yields false. Exceptions are logged and not
        /// rethrown.
        /// </summary>
        private bool IsiMSTOn()
        {
            try
            {
                DDMextension.Utility.MonitorInfoFormatUtil tool = new DDMextension.Utility.MonitorInfoFormatUtil();
                if (!tool.ToMonitorInfo(DDMextension.SeamlessKVM.DDMSKvmSystemManager.GetInstance()?.CurrentMonitorInfo, out global::DorreTia.Monitor.MonitorInfo info))
                {
                    Logger.LogLine("[KVMPageBase] GetCurrentMonitorInfo ToMonitorInfo fail", LogLevel.ERROR);
                    return false;
                }

                if (info == null)
                    return false;
                return info.iMST;
            }
            catch (Exception ex)
            {
                TryCacheLogger.LogLine(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Fills in the IP text once at start-up. The KVMPageMainNetwork5 resource has its "xxx"
        /// placeholder replaced by the address, and KVMPageMainNetwork6 is used when no address is
        /// found. If a resource is missing the text is left as it was. Without active network KVM
        /// the IP border and text are hidden.
        /// </summary>
        private void LocalIPAddress_textblock()
        {
            if (DDMNetworkKVMSettings.isNetworkKVMEnable())
            {
                if (!DDMNetworkKVMSettings.isNetworkKVMDisable())
                {
                    string thisIP = GetLocalIPAddress();
                    if (thisIP != null)
                    {
                        string node = LanguageLibrary.FindResourceString("KVMPageMainNetwork5");
                        if (node != null)
                        {
                            node = node?.Replace("xxx", thisIP.ToString());
                            Setup_IPAddress.Text = node;
                        }
                    }
                    else
                    {
                        string node = LanguageLibrary.FindResourceString("KVMPageMainNetwork6");
                        if (node != null)
                        {
                            Setup_IPAddress.Text = node;
                        }
                    }
                }
                else
                {
                    expIPBorder.Visibility = Visibility.Collapsed;
                    Setup_IPAddress.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                expIPBorder.Visibility = Visibility.Collapsed;
                Setup_IPAddress.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Returns null when no network is available, or when the KVM control reports no local
        /// client IP; otherwise it returns that IP as text.
        /// </summary>
        public static string GetLocalIPAddress()
        {
            List<SeamlessKVM.Utils.NetworkItem> info = SeamlessKVM.Utils.NetworkUtils.GetInstance().GetAvailableNetworks();
            if (info.Count > 0)
            {
                return SeamlessKVM.SKvmControl.GetInstance().GetLocalClientIP()?.ToString();
            }
            return null;
        }

        /// <summary>
        /// A new address is shown only when the event carries an interface and the KVM control has
        /// a client IP; otherwise the no-address text is shown. Text updates go through the
        /// application dispatcher so they run on the UI thread.
        /// </summary>
        private void Network_Updated(object sender, SeamlessKVM.Utils.NetworkItem networkinterface)
        {
            var i = SeamlessKVM.SKvmControl.GetInstance().GetLocalClientIP();
            if (networkinterface is not null && i is not null)
            {
                IPAddress = i.ToString();
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(() =>
                {
                    string node = LanguageLibrary.FindResourceString("KVMPageMainNetwork5");
                    if (node != null)
                    {
                        node = node?.Replace("xxx", IPAddress);
                        Setup_IPAddress.Text = node;
                    }
                }));
            }
            else
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(() =>
                {
                    string node = LanguageLibrary.FindResourceString("KVMPageMainNetwork6");
                    if (node != null)
                    {
                        Setup_IPAddress.Text = node;
                    }
                }));
            }
        }

        /// <summary>
        /// The click is marked handled before the target is opened, so it is not routed any
        /// further. Paired link names (one from each language block) open the same target. Failures
        /// to open are logged only when they are InvalidOperationException.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            Hyperlink? hyperlink = sender as Hyperlink;
            if (hyperlink != null)
            {
                string path;
                switch (hyperlink.Name)
                {
                    case "hlDDM":
                    case "hlBRANOVIO":
                        path = @"https://www.vendor.example/support/ddm";
                        try
                        {
                            global::DorreTia.Utility.MISCLibrary.OpenPathbyExplorer(path);
                        }
                        catch (InvalidOperationException ex)
                        {
                            Logger.LogLine(LogLevel.ERROR, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} exception, e = {ex.Message}");
                        }
                        break;
                    case "hlSOLTARIX":
                    case "hlSOLTARIX2":
                        path = @"https://www.vendor.example/support/soltarix";
                        try
                        {
                            global::DorreTia.Utility.MISCLibrary.OpenPathbyExplorer(path);
                        }
                        catch (InvalidOperationException ex)
                        {
                            Logger.LogLine(LogLevel.ERROR, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} exception, e = {ex.Message}");
                        }
                        break;
                }

            }
        }
    }
}
