/*
 * Hosts the KVM settings area as a WPF user control that swaps child pages inside gridContent. On
 * load it subscribes to VCP data and DDM handler events. Init then reads the KVM setting of the
 * current monitor: while that setting cannot be read it shows a wait spinner, and once it can, it
 * picks a starting page and queues it for display. Child pages call back through OnChildDelegate
 * to move between pages, to read or push shared state such as the PxP selection and the
 * input-to-USB-port map, and to ask for a UI refresh. Visual changes are queued on the application
 * dispatcher, while PageCurrent is updated at once by the caller.
 */
using BRANOVIO._0_UX.DorreTia.Utility;
using BRANOVIO._0_UX.UIComponent;
using BRANOVIO._0_UX.ViewPage.KVM;
using DDMextension.Utility;
using DDMExtension.Utility;
using DDMextension.SeamlessKVM;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Reflection;
using KVMType = DorreTia.Utility.KVM.KVMType;
using KVMPCParam = DorreTia.Utility.KVM.KVMPCParam;
using DorreTia.Utility;
using DorreTia.Data;
using ModernWpf.SampleApp.ControlPages;
using DorreTia;
using DDMExtension.DDMHandler;
using DorreTia.Communication;
using DorreTia.Monitor;
using DorreTia.UISetting;
using System.Diagnostics;
using System.Resources;
using BRANOVIO._0_UX.DorreTia.Utility;
using System.Collections.Concurrent;
using System.Threading;
using Newtonsoft.Json;
using DalroVan;
using BRANOVIO._0_UX.ViewPage.NetworkKVM;
using static DorreTia.Utility.DDMNetworkKVMSettings;

namespace BRANOVIO._0_UX.ViewPage
{
    public partial class KVMPage : UserControl
    {
        /// <summary>
        /// Grid supplied by the creator of this page. It is handed on, together with gridContent,
        /// to every NetworkKvmPage built here.
        /// </summary>
        private Grid parentFrame;
        /// <summary>
        /// Spinner dialog, created lazily by Init or InitUIComponent. It is shown while no KVM
        /// setting can be read, closed by the first Init that finds one, and also closed on a
        /// CloseChildWindow event.
        /// </summary>
        private spinnerContentDialog progressRingDialog;
        /// <summary>
        /// Child window that is closed on CloseChildWindow and before ShowKVMConfigureScreen opens
        /// a new dialog. Both places use null-aware calls, so a null value is harmless there.
        /// </summary>
        private CustomWindow window;

        /// <summary>
        /// Page that is displayed, or is about to be. Navigate sets it before queuing the visual
        /// swap. Init treats null as the signal to choose a start page.
        /// </summary>
        private UIElement PageCurrent;
        private KVMPageBase PageBlank;
        private KVMPageBase PageMain;
        private KVMPageBase PageUsb1;
        /// <summary>
        /// Pages walked one per PC during StatusPageUSB4 navigation. iPageUsb2Index indexes into
        /// this list and is kept between 0 and PC count minus 1 by the back and next steps in
        /// OnChildDelegate.
        /// </summary>
        private List<KVMPageBase> PageUsb2;
        private KVMPageBase PageUsb3;
        private KVMPageBase PageUsb4;
        private KVMPageBase PageUsb5;
        private KVMPageBase PageUsb6;
        private KVMPageBase PageUsb7;
        private KVMPageBase PageUsb8;
        private int iPageUsb2Index;

        /// <summary>
        /// Four-entry PxP input selection. A child replaces the whole array by pushing it with
        /// KVMPage_refrsh_input param1 1. KVMPage_refrsh param1 1 returns the same array reference,
        /// so a child that edits it changes this field's contents.
        /// </summary>
        private int[] inputPxP = new int[4];
        /// <summary>
        /// Returned as a boxed int for KVMPage_refrsh param1 2.
        /// </summary>
        private int PxPMode = 0;
        private int USBUpstreamAssociation = 0;
        /// <summary>
        /// Maps an input id to its USB upstream port. It is returned by reference for
        /// KVMPage_refrsh param1 4 and read by UpdateSettingsPCs to stamp each PC entry with its
        /// port.
        /// </summary>
        private Dictionary<int, USBUpstreamPort> dicInput_USBPort = new Dictionary<int, USBUpstreamPort>();

        /// <summary>
        /// Leaves PageCurrent null, so the Init run from Page_Loaded chooses the start page.
        /// </summary>
        public KVMPage(Grid frame)
        {
            parentFrame = frame;
            InitializeComponent();
        }
        /// <summary>
        /// With StatusCurrent, builds the main page before the XAML is loaded and makes it current.
        /// Init then skips start-page selection, and InitUIComponent navigates straight to it. Any
        /// other status leaves PageCurrent null, as the one-argument constructor does.
        /// </summary>
        public KVMPage(Grid frame, KVMPageStatus ps)
        {
            parentFrame = frame;
            switch (ps)
            {
                case KVMPageStatus.StatusCurrent:
                    {
                        if (PageMain == null)
                        {
                            PageMain = new KVMPageMain(OnChildDelegate);
                        }

                        PageCurrent = PageMain;
                    }
                    break;
                default:
                    {
                        
                    }
                    break;
            }
            InitializeComponent();
        }

        /// <summary>
        /// Reads the iMST flag from the monitor info returned by MISCEX. A null info or any
        /// exception gives false, and the exception is logged.
        /// </summary>
        private bool IsiMSTOn()
        {
            try
            {
                MonitorInfo monitorInfo = MISCEX.GetMonitorInfo(Int32.MinValue);
                if (monitorInfo == null)
                    return false;

                bool isMST = monitorInfo.iMST;
                return isMST;
            }
            catch (Exception e)
            {
                TryCacheLogger.LogLine(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Callback given to child pages; mo.job selects the action. obj starts as a boxed
        /// Int32.MinValue and is the result for every job that assigns nothing else, including each
        /// early return.
        /// </summary>
        private object OnChildDelegate(MessageObject mo)
        {
                Logger.LogLine(LogLevel.Debug, $"{this.GetType().Name} onChildDelegate, mo.job = {mo.job}, mo.param1 = {mo.param1}, mo.param2 = {mo.param2}");

                object obj = Int32.MinValue;
                switch (mo.job)
                {
                    // Re-enables the content grid and queues navigation back to PageCurrent. It
                    // then invalidates the current page at once when that page is a KVMPageBase,
                    // so the page redraws even before the queued navigation runs.
                    case TargetJob.UpdateUI:
                        {
                            InitUIComponentWithVCPCache();
                            if (PageCurrent != null)
                            {
                                KVMPageBase page = (PageCurrent as KVMPageBase);
                                if (page == null)
                                {

                                }
                                else
                                    page.Invalidate();
                            }
                            break;
                        }

                    case TargetJob.KVMPage_JumpToPage:
                        {
                            // Jump requests are acted on only when the sender object is a
                            // KVMPageBase. param1 says which page state the request came from, and
                            // param2 gives the direction or target.
                            if (mo.obj is KVMPageBase)
                            {
                                switch ((KVMPageStatus)mo.param1)
                                {
                                    case KVMPageStatus.StatusCurrent:
                                        {
                                            switch (mo.param2)
                                            {
                                                //pagemain
                                                case 0:
                                                    {
                                                        // No readable setting means the monitor info is not
                                                        // ready. ReInit rebuilds the page from scratch, and
                                                        // the default result is returned.
                                                        KVMSetting kvmSetting = GetSetting();
                                                        if (kvmSetting == null)
                                                        {
                                                            ReInit();
                                                            return obj;
                                                        }
                                                        // The stored setting is cleared and then given the
                                                        // mode focused on the main page. The cast relies on
                                                        // PageMain having been built as a KVMPageMain, as
                                                        // both of its creation sites here do.
                                                        kvmSetting.Clear();
                                                        KVMType mode = ((KVMPageMain)PageMain).CurrentFocus;
                                                        kvmSetting.KVMMode = mode;
                                                        MISCEX.TelemetrySend(EventTag.TabVisit, new TelemEventData.DisplayFeatures() { KVMMode = mode.ToString() });
                                                        // For Network mode, the add-PC step of the network
                                                        // page opens only when the feature reports enabled
                                                        // and not disabled. In every other case the view
                                                        // stays where it is.
                                                        if (mode == KVMType.Network)
                                                        {
                                                            NetworkKvmSetting networkSettings = GetNetworkKvmSetting();
                                                            if (networkSettings == null)
                                                            {
                                                                ReInit();
                                                                return obj;
                                                            }
                                                            if (isNetworkKVMEnable() && !isNetworkKVMDisable())
                                                            {
                                                                NetworkKvmPage objNetworkKvmPage = new NetworkKvmPage(gridContent, parentFrame);
                                                                objNetworkKvmPage.ShowAddPcPage();
                                                                Navigate(objNetworkKvmPage);
                                                            }
                                                        }
                                                        break;
                                                    }

                                                // Opens the network KVM main page and marks both the
                                                // KVM setting and the network setting as having
                                                // finished the wizard.
                                                case 1:
                                                    {
                                                        {
                                                            // Dispatcher.Invoke runs the block synchronously on
                                                            // the UI thread, so the flags below are set before
                                                            // OnChildDelegate returns. If either setting cannot
                                                            // be read, the block returns after navigating and
                                                            // leaves the remaining flag unset.
                                                            Dispatcher.Invoke(
                                                            new Action(() =>
                                                            {
                                                                if (isNetworkKVMEnable() && !isNetworkKVMDisable())
                                                                {
                                                                    NetworkKvmPage objNetworkKvmPage = new NetworkKvmPage(gridContent, parentFrame);
                                                                    objNetworkKvmPage.ShowNetworkKVMMainPage();
                                                                    Navigate(objNetworkKvmPage);

                                                                    KVMSetting kvmSetting = GetSetting();
                                                                    if (kvmSetting == null)
                                                                    {
                                                                        return;
                                                                    }
                                                                    kvmSetting.bIsFinishNetworkKVM = true;
                                                                    NetworkKvmSetting networkSettings = GetNetworkKvmSetting();
                                                                    if (networkSettings == null)
                                                                    {
                                                                        return;
                                                                    }
                                                                    networkSettings.IsWizardRuned = true;
                                                                }
                                                            }));
                                                        }
                                                        break;
                                                    }

                                            }
                                            break;
                                        }
                                    // Back step from a StatusPageUSB2 page. Only param2 1 is
                                    // handled.
                                    case KVMPageStatus.StatusPageUSB2:
                                        {
                                            switch ((int)mo.param2)
                                            {
                                                case 1:
                                                    {
                                                        // Without a setting, or before network KVM has been
                                                        // finished, the user goes back to the main page.
                                                        // Otherwise the network page is rebuilt, and it
                                                        // skips the wizard if the wizard already ran.
                                                        KVMSetting kvmSetting = GetSetting();
                                                        if (kvmSetting == null || kvmSetting.bIsFinishNetworkKVM == false)
                                                        {
                                                            Navigate(PageMain);
                                                        }
                                                        else
                                                        {
                                                            NetworkKvmSetting networkSettings = GetNetworkKvmSetting();
                                                            if (networkSettings == null)
                                                            {
                                                                // If the network settings cannot be read, the
                                                                // default result is returned and no navigation
                                                                // happens.
                                                                return obj;
                                                            }
                                                            if (isNetworkKVMEnable() && !isNetworkKVMDisable())
                                                            {
                                                                NetworkKvmPage objNetworkKvmPage = new NetworkKvmPage(gridContent, parentFrame);
                                                                if (networkSettings.IsWizardRuned)
                                                                    objNetworkKvmPage.SkipWizard();
                                                                else
                                                                    objNetworkKvmPage.ShowAddPcPage();
                                                                Navigate(objNetworkKvmPage);
                                                            }
                                                        }
                                                        break;
                                                    }
                                            }
                                            break;
                                        }
                                    // Back and next steps through the per-PC pages. The PC count
                                    // from the setting bounds the walk.
                                    case KVMPageStatus.StatusPageUSB4:
                                        {
                                            KVMSetting kvmSetting = GetSetting();
                                            if (kvmSetting == null)
                                            {
                                                ReInit();
                                                return obj;
                                            }
                                            // For example, with 3 PCs and iPageUsb2Index 0,
                                            // repeated next steps go to index 1, then index 2. The
                                            // third next step sends the user to PageUsb3, because
                                            // 3 is not greater than 2 + 1.
                                            int pcCount = kvmSetting.PCList.Count;
                                            switch ((int)mo.param2)
                                            {
                                                case 1:
                                                    {
                                                        // Back from the first per-PC page goes to the main
                                                        // page when there are exactly 2 PCs, and to PageUsb1
                                                        // for any other count. From a later page it steps
                                                        // the index down by one.
                                                        if (iPageUsb2Index == 0)
                                                        {
                                                            //it is first usb2 page, back to pagemain or previouse page
                                                            if (pcCount == 2)
                                                                Navigate(PageMain);
                                                            else
                                                                Navigate(PageUsb1);
                                                        }
                                                        else
                                                        {
                                                            //back to previouse usb2 page
                                                            iPageUsb2Index--;
                                                            Navigate(PageUsb2[iPageUsb2Index]);
                                                        }
                                                        break;
                                                    }
                                                case 0:
                                                    {
                                                        if (pcCount > (iPageUsb2Index + 1))
                                                        {
                                                            //to next usb2 page
                                                            iPageUsb2Index++;
                                                            Navigate(PageUsb2[iPageUsb2Index]);
                                                        }
                                                        else
                                                        {
                                                            Navigate(PageUsb3);
                                                        }
                                                        break;
                                                    }
                                            }
                                            break;
                                        }
                                }
                            }
                            break;
                        }

                    case TargetJob.KVMPage_refrsh:
                        {
                            // Returns shared state selected by param1: 0 the KVM setting (or
                            // null), 1 the PxP array, 2 the PxP mode, 4 the port map. Any other
                            // value, such as 3, returns the default Int32.MinValue.
                            switch (mo.param1)
                            {
                                case 0://kvm mode
                                    obj = GetSetting();
                                    break;
                                case 1://quad pxp select
                                    obj = inputPxP;
                                    break;
                                case 2://quad_over_pc outputPXPMode
                                    obj = PxPMode;
                                    break;
                                case 4://input select pc upstream port
                                    obj = dicInput_USBPort;
                                    break;
                            }
                            break;
                        }

                    case TargetJob.KVMPage_refrsh_input:
                        {
                            switch (mo.param1)
                            {
                                case 0://push kvm
                                    // Copies the child's KVMSetting into the stored one through
                                    // Clone. This is skipped when no setting can be read. mo.obj
                                    // must be a KVMSetting, otherwise the cast throws out of this
                                    // method.
                                    KVMSetting kvmSetting = GetSetting();
                                    if (kvmSetting != null)
                                    {
                                        KVMSetting Obj = (KVMSetting)mo.obj;
                                        kvmSetting.Clone(Obj);
                                    }
                                    break;
                                case 1:
                                    // Replaces the array reference. A child still holding an array
                                    // from an earlier refresh keeps that older array.
                                    inputPxP = (int[])mo.obj;//push quad pxp select
                                    break;
                            }
                            break;
                        }

                    case TargetJob.MCCS_SetDone:
                        {
                            //no op
                            break;
                        }
                    case TargetJob.MCCS_GetDone:
                        {
                            //no op
                            break;
                        }
                }

                return obj;
        }

        /// <summary>
        /// Maps a PC count of 0 to 4 to its telemetry label. Any other count sends an empty string.
        /// </summary>
        private void TelemetrySendKVMPCs(int count)
        {
            string value = "";

            switch (count)
            {
                case 0:
                    value = "None";
                    break;
                case 1:
                    value = "USB_1Pc";
                    break;
                case 2:
                    value = "USB_2PC";
                    break;
                case 3:
                    value = "USB_3PC";
                    break;
                case 4:
                    value = "USB_4PC";
                    break;
            }
            MISCEX.TelemetrySend(EventTag.TabVisit, new TelemEventData.DisplayFeatures() { KVMPCs = value });
        }

        private void TelemetrySendKVMMaxMonitorPerPCs(int count)
        {
            string value = "";
            value = "USB_1Monitor";
            MISCEX.TelemetrySend(EventTag.TabVisit, new TelemEventData.DisplayFeatures() { KVMMaxMonitorPerPCs = value });
        }

        /// <summary>
        /// Labels the PxP mode by range after checking the two PIP codes first. For example, 33
        /// gives PIP-Small, 20 gives Full, 32 and 40 give 2-PBP, 50 gives 3-PBP and 70 gives 4-PBP.
        /// </summary>
        private void TelemetrySendUSBKVMMode(KVMSetting setting)
        {
            string value = "";
            if (setting.PxPMode == 33)
            {
                value = "PIP-Small";
            }
            else if (setting.PxPMode == 34)
            {
                value = "PIP-Large";
            }
            else if (setting.PxPMode < 32)
            {
                value = "Full";
            }
            else if (setting.PxPMode < 48)
            {
                value = "2-PBP";
            }
            else if (setting.PxPMode < 64)
            {
                value = "3-PBP";
            }
            else if (setting.PxPMode >= 64)
            {
                value = "4-PBP";
            }
            MISCEX.TelemetrySend(EventTag.TabVisit, new TelemEventData.DisplayFeatures() { USBKVMMode = value });
        }
        /// <summary>
        /// Loaded can fire again each time the control re-enters the visual tree, so every
        /// subscription here is paired with a removal in Page_Unloaded to avoid duplicate handlers.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            ClassMessageBroker.Subscribe_RecvVcpData(VCPEngine_GetDataEvent);
            DDMHandler.GetInstance().RecieveEvent += BasicRecieveEvent;
            Init();
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            ClassMessageBroker.Unsubscribe_RecvVcpData(VCPEngine_GetDataEvent);
            DDMHandler.GetInstance().RecieveEvent -= BasicRecieveEvent;
        }

        private void VCPEngine_GetDataEvent(VcpTypes target, int data, int max)
        {
            try
            {
                switch (target)
                {
                    case VcpTypes.InputSelect://60
                        break;
                    case VcpTypes.InputSourceA://E7
                        break;
                    case VcpTypes.InputSourceB://E8
                        break;
                    case VcpTypes.InputSourceC://E9
                        break;
                    case VcpTypes.InputSelectFlagA://E5
                        break;
                    case VcpTypes.InputSelectFlagB://E6
                        break;
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Handles DDM handler events. The payload must be a string-keyed dictionary with a "Job"
        /// entry. A missing key, a wrong type or any failure in a case is swallowed silently.
        /// </summary>
        private void BasicRecieveEvent(CommunityDataStruct args)
        {
            try
            {
                TargetJob job = (TargetJob)(((Dictionary<string, object>)args.Value)["Job"]);

                switch (job)
                {
                    // Rebuilds only once USB KVM setup has finished. Clearing PageCurrent makes
                    // Init choose the start page again instead of re-showing the old one.
                    case TargetJob.OnKVMChange:
                        {
                            KVMSetting kvmSetting = GetSetting();
                            if (kvmSetting != null&&kvmSetting.bIsFinishUSBKVM)
                            {
                                PageCurrent = null;
                                Init();
                            }
                            break;
                        }

                    // PageCurrent is left as is, so Init re-reads the setting and re-shows the
                    // current page.
                    case TargetJob.DDMOpenInfo:
                        {
                            Init();
                            break;
                        }

                    case TargetJob.ReadData:
                        {
                            // Reads the VCP code, current value and maximum from the "UpdateUI",
                            // "NOW" and "MAX" entries.
                            VcpTypes target = (VcpTypes)Convert.ToByte(((Dictionary<string, object>)args.Value)["UpdateUI"]);
                            int data = Convert.ToInt32(((Dictionary<string, object>)args.Value)["NOW"]);
                            int max = Convert.ToInt32(((Dictionary<string, object>)args.Value)["MAX"]);
                            VCPEngine_GetDataEvent(target, data, max);
                            break;
                        }

                    case TargetJob.CloseChildWindow:
                        {
#pragma warning disable CS4014
                            // Background priority is below Normal, so navigation already queued at
                            // Normal priority runs before the window and spinner close.
                            Application.Current.Dispatcher.BeginInvoke(
                                DispatcherPriority.Background,
                                new Action(() =>
                            {
                                window?.Close();
                                progressRingDialog?.CloseDialog();
                            }));
#pragma warning restore CS4014

                            break;
                        }

                    case TargetJob.VerTx:
                        {
                            // Only an IISetData message is forwarded: param1 is used as the VCP
                            // code, param2 as the value, and 0 as the maximum.
                            if (MessageObject.parseMessage(args, out MessageObject objResult))
                            {
                                switch (objResult.job)
                                {
                                    case TargetJob.IISetData:
                                        {
                                            VCPEngine_GetDataEvent((VcpTypes)(byte)objResult.param1, objResult.param2, 0);
                                        }
                                        break;
                                }
                            }
                            break;
                        }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Entry point for building the view. Page_Loaded, OnKVMChange, DDMOpenInfo and ReInit all
        /// call it. Each call either shows the spinner or picks a page and queues the UI setup.
        /// </summary>
        private void Init()
        {
            Logger.LogLine(LogLevel.Debug, $"{this.GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} IN");
            // The spinner is created once and reused across repeated Init calls.
            if (progressRingDialog == null)
            {
                progressRingDialog = new spinnerContentDialog();
                progressRingDialog.SetOwner(FormHandler.GetInstance()?.GetCurrentShowWindow());
            }

            KVMSetting kvmSetting = GetSetting();
            if (kvmSetting == null)
            {
                Logger.LogLine(LogLevel.Debug, $"KVMPage Init null setting, show spinner 20 second or until setting is not null");
                // Shows the spinner with a 20 second limit. A later Init that finds a setting
                // closes it.
                progressRingDialog?.ShowWaitDialog(LanguageLibrary.FindResourceString("PleaseWait"), 20, FormHandler.GetInstance()?.GetCurrentShowWindow());
            }
            else
            {
                Logger.LogLine(LogLevel.Debug, $"KVMPage Init setting is not null, stop spinner");
                progressRingDialog?.CloseDialog();

                bool firstConnectDDMBool = kvmSetting.bIsFinishNetworkKVM;
                bool isKVMSettingBool = kvmSetting.bIsSetupWizardPage;
                bool isKVMAdvancedSettingBool = kvmSetting.bIsDownloadWizardPage;
                bool isKVMPxPSettingBool = kvmSetting.bIsSelectPxPWizardPage;
                Logger.LogLine(LogLevel.Debug, $"{this.GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name}, bIsFinishNetworkKVM={firstConnectDDMBool}, bIsSetupWizardPage={isKVMSettingBool}, bIsDownloadWizardPage={isKVMAdvancedSettingBool}, bIsSelectPxPWizardPage={isKVMPxPSettingBool}");

                bool firstConnectDDMBool2 = kvmSetting.bIsFinishUSBKVM;
                KVMType modeType = kvmSetting.KVMMode;
                Logger.LogLine(LogLevel.Debug, $"{this.GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name}, bIsFinishUSBKVM={firstConnectDDMBool2}, mode={modeType}");

                // A start page is chosen only when none is current and network KVM has been
                // finished. Both bIsFinishUSBKVM branches handle only Network mode, in the same
                // way. For any other mode PageCurrent stays null, and InitUIComponent falls back
                // to PageMain.
                if (PageCurrent == null)
                {
                    if (firstConnectDDMBool)
                    {
                        if (firstConnectDDMBool2)
                        {
                            switch (modeType)
                            {
                                case KVMType.Network:
                                    {
                                        Logger.LogLine(LogLevel.Debug, $"{this.GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} KVMType.Network IN");
                                        if (isNetworkKVMEnable() && !isNetworkKVMDisable())
                                        {
                                            NetworkKvmPage objNetworkKvmPage = new NetworkKvmPage(gridContent, parentFrame);
                                            PageCurrent = objNetworkKvmPage;
                                            objNetworkKvmPage.SkipWizard();
                                            // Network KVM is switched on and resumed only after
                                            // its page exists and is current, and only when the
                                            // feature check passed.
                                            MISCEX.SetNetworkKVMOnAndResume();
                                        }
                                        Logger.LogLine(LogLevel.Debug, $"{this.GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} KVMType.Network OUT");
                                        break;
                                    }
                            }
                        }
                        else
                        {
                            switch (modeType)
                            {
                                case KVMType.Network:
                                    {
                                        Logger.LogLine(LogLevel.Debug, $"{this.GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} KVMType.Network 2 IN");
                                        if (isNetworkKVMEnable() && !isNetworkKVMDisable())
                                        {
                                            NetworkKvmPage objNetworkKvmPage = new NetworkKvmPage(gridContent, parentFrame);
                                            PageCurrent = objNetworkKvmPage;
                                            objNetworkKvmPage.SkipWizard();
                                            MISCEX.SetNetworkKVMOnAndResume();
                                        }
                                        Logger.LogLine(LogLevel.Debug, $"{this.GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} KVMType.Network 2 OUT");
                                        break;
                                    }
                            }
                        }
                    }
                }

                try
                {
                    Logger.LogLine(LogLevel.Debug, $"{this.GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} Task.Run IN");
                    Logger.LogLine(LogLevel.Debug, $"{this.GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} InitUIComponentWithVCPCache IN");
                    // Queues the grid enable and the navigation to PageCurrent; neither has run
                    // when Init returns.
                    InitUIComponentWithVCPCache();
                    Logger.LogLine(LogLevel.Debug, $"{this.GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} Task.Run OUT");
                }
                catch (Exception e)
                {
                    Logger.LogLine(LogLevel.Debug, $"{this.GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} exception, e = {e.Message}");
                }
            }
        }

        /// <summary>
        /// PageCurrent is cleared first so that Init picks a fresh start page. The queued grid
        /// clear is awaited, so the grid is empty before Init runs. As an async void method, it
        /// lets callers such as OnChildDelegate return before the rebuild finishes.
        /// </summary>
        private async void ReInit()
        {
            PageCurrent = null;
            await Application.Current.Dispatcher.BeginInvoke(
                DispatcherPriority.Normal,
                new Action(() =>
            {
                gridContent.Children.Clear();
            }));
            Init();
        }

        private void GetVCPValue()
        {
            Thread tdGetDataFromOSD = new Thread(() =>
            {
                MonitorInfo monitorInfo = MISCEX.GetMonitorInfo(Int32.MinValue);
            });
        }

        /// <summary>
        /// Lazily creates the spinner, blank page, main page and per-PC list on the UI thread. It
        /// then shows PageCurrent, defaulting to the main page when nothing else was chosen.
        /// </summary>
        private void InitUIComponent()
        {
#pragma warning disable CS4014
            Application.Current.Dispatcher.BeginInvoke(
               DispatcherPriority.Normal,
               new Action(() =>
           {
               if (progressRingDialog == null)
               {
                   progressRingDialog = new spinnerContentDialog();
                   progressRingDialog.SetOwner(FormHandler.GetInstance()?.GetCurrentShowWindow());
               }

               if (PageBlank == null)
               {
                   PageBlank = new KVMPageBase();
               }
               if (PageMain == null)
               {
                   PageMain = new KVMPageMain(OnChildDelegate);
               }
               if (PageUsb2 == null)
               {
                   PageUsb2 = new List<KVMPageBase>();
               }
               if (PageCurrent == null)
               {
                   PageCurrent = PageMain;
               }

               Navigate(PageCurrent);
           }));
#pragma warning restore CS4014
        }

        private void InitUIComponentWithVCPCache()
        {
            InitGridKVMPage();
            InitUIComponent();
        }

        /// <summary>
        /// Re-enables the content grid through the dispatcher, so it can be called from a non-UI
        /// thread.
        /// </summary>
        private void InitGridKVMPage()
        {
            bool enable;
            enable = true;
#pragma warning disable CS4014
            Application.Current.Dispatcher.BeginInvoke(
                   DispatcherPriority.Normal,
                   new Action(() =>
            {
                gridContent.IsEnabled = enable;
            }));
#pragma warning restore CS4014
        }

        /// <summary>
        /// Sets each PC entry's upstream port from dicInput_USBPort by input id. A PC whose id is
        /// missing throws KeyNotFoundException, which is logged. Entries before it keep their new
        /// ports, and entries after it are left unchanged.
        /// </summary>
        private void UpdateSettingsPCs()
        {
            try
            {
                KVMSetting kvmSetting = GetSetting();
                List<KVMPCParam> tmpPC = kvmSetting?.PCList;
                if (tmpPC != null)
                {
                    foreach (KVMPCParam pcParam in tmpPC)
                    {
                        int id = pcParam.inputId;
                        pcParam.usbUpStreamPort = dicInput_USBPort[id];
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Error, $"{this.GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} exception, e = {e.Message}");
            }
        }

        /// <summary>
        /// Converts the KVM system manager's current monitor info into a MonitorInfo. A failed
        /// conversion or any exception is logged and gives null.
        /// </summary>
        private MonitorInfo GetCurrentMonitorInfo()
        {
            try
            {
                MonitorInfoFormatUtil formatUtil = new MonitorInfoFormatUtil();

                MonitorInfo monitorInfo;

                if (!formatUtil.ToMonitorInfo(DDMSKvmSystemManager.GetInstance()
                               ?.CurrentMonitorInfo, out monitorInfo))
                {
		            Logger.LogLine("[KVMPage] GetCurrentMonitorInfo ToMonitorInfo fail", LogLevel.Error);
                    return null;
                }
                
                return monitorInfo;
            }
            catch (Exception e)
            {
                Logger.LogLine($"[KVMPage] GetCurrentMonitorInfo ex={e}", LogLevel.Error);
                return null;
            }
        }

        /// <summary>
        /// Resolves the KVM setting of the current monitor. It returns null instead of throwing.
        /// Callers read null as "not ready" and show the spinner, call ReInit or skip their work.
        /// </summary>
        private KVMSetting GetSetting()
        {
            try
            {
                MonitorInfo monitorInfo = GetCurrentMonitorInfo();
                if (monitorInfo == null)
                {
                    Logger.LogLine("[KVMPage] GetSetting null info", LogLevel.Error);
                    return null;
                }
                KVMSetting kvmSetting = ClassKVMSetting.GetInstance().GetKVMSetting(monitorInfo);
                return kvmSetting;
            }
            catch (Exception e)
            {
                Logger.LogLine($"[KVMPage] GetSetting ex={e}", LogLevel.Error);
                return null;
            }
        }

        /// <summary>
        /// Same lookup chain as GetSetting, for the input-select setting. Null on any failure.
        /// </summary>
        private InputSelectSetting GetInputSelectSetting()
        {
            try
            {
                MonitorInfo monitorInfo = GetCurrentMonitorInfo();
                if (monitorInfo == null)
                {
                    Logger.LogLine("[KVMPage] GetInputSelectSetting null info", LogLevel.Error);
                    return null;
                }
                InputSelectSetting inputSelectSetting = ClassInputSelect.GetInstance().GetInputSelectSetting(monitorInfo);
                return inputSelectSetting;
            }
            catch (Exception e)
            {
                Logger.LogLine($"[KVMPage] GetInputSelectSetting ex={e}", LogLevel.Error);
                return null;
            }
        }

        /// <summary>
        /// Same lookup chain as GetSetting, for the network KVM setting. Callers treat null as a
        /// reason to stop or rebuild.
        /// </summary>
        private NetworkKvmSetting GetNetworkKvmSetting()
        {
            try
            {
                MonitorInfo monitorInfo = GetCurrentMonitorInfo();
                if (monitorInfo == null)
                {
                    Logger.LogLine("[KVMPage] GetNetworkKvmSetting null info", LogLevel.Error);
                    return null;
                }
                NetworkKvmSetting networkKVMSetting = ClassNetworkKvmSetting.GetInstance().GetNetworkKvmSetting(monitorInfo);
                return networkKVMSetting;
            }
            catch (Exception e)
            {
                Logger.LogLine($"[KVMPage] GetNetworkKvmSetting ex={e}", LogLevel.Error);
                return null;
            }
        }

        /// <summary>
        /// A null target is ignored. PageCurrent is set synchronously and the grid swap is queued.
        /// The queued action reads PageCurrent when it runs, so if two Navigate calls happen before
        /// the dispatcher gets to them, both actions show the later page.
        /// </summary>
        private void Navigate(UIElement o)
        {
            Logger.LogLine(LogLevel.Debug, $"{this.GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} Navigate IN");
            if (o == null)
                return;

            Logger.LogLine(LogLevel.Debug, $"{this.GetType().Name} Navigate, o = {o.GetType().Name}");
            PageCurrent = o;
#pragma warning disable CS4014  // Because window closing & opening, program should not wait modal window closed.
            Application.Current.Dispatcher.BeginInvoke(
                DispatcherPriority.Normal,
                new Action(() =>
            {
                Logger.LogLine(LogLevel.Debug, $"{this.GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} Clear IN");
                // The grid is emptied and the blank page placed, then emptied again before the
                // target page is added. The target page ends up as the only child.
                gridContent.Children.Clear();
                gridContent.Children.Add(PageBlank);
                gridContent.Children.Clear();
                gridContent.Children.Add(PageCurrent);
                // A KVMPageBase is invalidated after it is added, so it redraws against its new
                // parent.
                if (PageCurrent is KVMPageBase)
                {
                    KVMPageBase page = (PageCurrent as KVMPageBase);
                    if (page == null)
                    {

                    }
                    else
                        page.Invalidate();
                }
                Logger.LogLine(LogLevel.Debug, $"{this.GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} Clear OUT");
            }));
#pragma warning restore CS4014
        }

        /// <summary>
        /// Closes any previous child window and builds a dialog window hosting
        /// KVMConfigureScreenPage, which is wired to OnChildDelegate. ShowDialog blocks inside the
        /// dispatcher callback until the dialog closes.
        /// </summary>
        private void ShowKVMConfigureScreen()
        {
            Application.Current.Dispatcher.BeginInvoke(
                DispatcherPriority.Normal,
                new Action(() =>
            {
                if (window != null)
                    window.Close();

                CustomWindow customWindow = (CustomWindow)DorreTia.Utility.MISC.InitCustomWindowForShowDialog("KVMConfigureScreenPage", -1);
            
                // Clears the content of the presenter that hosted the previous window, so that
                // presenter no longer holds it.
                var dpTemp = this.window?.Parent as DependencyObject;
                dpTemp?.SetValue(System.Windows.Controls.ContentPresenter.ContentProperty, null);

                customWindow.UserControlContent = new KVMConfigureScreenPage(OnChildDelegate);
                customWindow.ShowDialog();
            }));
        }
    }
}
