/*
 * Backs a WPF page that shows and changes the current monitor's resolution with refresh rate,
 * scale factor, orientation, an always-in-extend-mode switch, a Smart HDR switch and an Advanced
 * button. Page_Loaded subscribes to the message broker, to the DDM handler's receive event and to
 * power-mode changes, then calls init, which builds the per-monitor setting object and fills each
 * control; Page_Unloaded removes those subscriptions and saves the setting. Control updates are
 * queued on the dispatcher with the control's handler detached and blockHandlers raised, so
 * filling a control never sends a command back. The HDR reads run on new threads, while user
 * changes go to the OS and the monitor through the library helpers.
 */
using DorreTia;
using DorreTia.Monitor;
using DorreTia.Utility;
using System.Windows.Controls;
using System.Windows;
using BRANOVIO._0_UX.UI.UIComponent;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using DorreTia.UISetting;
using BRANOVIO._0_UX.DorreTia.Utility;
using static DorreTia.Utility.NativeStructures;
using DorreTia.Communication;
using static DorreTia.Communication.ClassMessage;
using System.Windows.Input;
using DDMExtension.Utility;
using System.Reflection;
using System.Windows.Threading;
using ModernWpf.Controls;
using System.Diagnostics;
using static DorreTia.Logger;
using Microsoft.Toolkit.Uwp.Notifications;
using Microsoft.Win32;
using FortifyUtils;
using System.Threading;

namespace BRANOVIO._0_UX.ViewPage
{
    /// <summary>
    /// DisplayPage.xaml 的互動邏輯
    /// </summary>
    public partial class DisplayPage : UserControl
    {
        /// <summary>
        /// Dialog shared by every show of the extend-mode notice; it is created in the constructor,
        /// reused by ShowAlwaysProjectsInExtendModeDialog and hidden on unload.
        /// </summary>
        private CustomDialog? cd;

        /// <summary>
        /// 系統參數設定
        /// </summary>
        private DisplayPageSetting setting { get; set; }

        /// <summary>
        /// 檢查該頁面是否需要避免重複發送指令
        /// </summary>
        bool blockHandlers = false;

        /// <summary>
        /// DEVMODE list
        /// </summary>
        public List<DEVMODE> lsResolutionAndRefreshRate { get; private set; } = [];

        /// <summary>
        /// DisplayPage建構
        /// </summary>
        public DisplayPage()
        {
            cd = new();
            // The owner is the full UI form when the FormHandler singleton exists, otherwise null,
            // because of the ?. operator.
            cd.Owner = FormHandler.GetInstance()?.FullUIForm;
            InitializeComponent();
        }
        
        /// <summary>
        /// 該頁面Loaded事件觸發時,執行的動作
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            LogLine(LogLevel.Debug, $"{GetType().Name} {MethodBase.GetCurrentMethod()!.Name} IN");

            // Listen to vcp event
            ClassMessageBroker.Subscribe_RecvVcpData(VCPEngine_GetDataEvent);

            // Listen monitor changed
            ClassMessageBroker.OnMonitorChangeEvent += onMonitorChange;

            // Listen receive event
            DDMExtension.DDMHandler.DDMHandler.GetInstance().RecieveEvent += BasicRecieveEvent;

            // SystemEvents is static, so this handler keeps the page referenced until
            // Page_Unloaded removes it; each Loaded must be matched by an Unloaded or the handler
            // runs twice.
            SystemEvents.PowerModeChanged += PowerModeChanged;

            // init runs after every subscription is in place, so replies to the VCP request sent
            // at its end reach the handlers.
            init();
        }

        void PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            // Only StatusChange refreshes the HDR switch; Resume and Suspend are ignored.
            if (e.Mode == PowerModes.StatusChange) 
                initSmartHDR();
        }

        /// <summary>
        /// 該頁面Unloaded事件觸發時,執行的動作
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            LogLine(LogLevel.Debug, $"{GetType().Name} {MethodBase.GetCurrentMethod()!.Name} IN");

            // Hides a dialog still open from this page so it does not stay on screen after the
            // page goes.
            cd?.Hide();

            SystemEvents.PowerModeChanged -= PowerModeChanged;

            // Stop listen vcp and mcei event
            ClassMessageBroker.Unsubscribe_RecvVcpData(VCPEngine_GetDataEvent);
            // Each removal mirrors a subscription in Page_Loaded; if one were left out, a reloaded
            // page would receive the event twice.
            ClassMessageBroker.OnMonitorChangeEvent -= onMonitorChange;

            // Stop listen receive event
            DDMExtension.DDMHandler.DDMHandler.GetInstance().RecieveEvent -= BasicRecieveEvent;

            // setting is null when init returned early or initSetting threw, hence the null check
            // before saving.
            setting?.SavePreference();
        }

        /// <summary>
        /// Attached to the Closed event of the advanced window in ShowAdvancedPage; it clears the
        /// navigation-window flag on the FormHandler singleton when that singleton exists.
        /// </summary>
        void Window_Closed(object? sender, EventArgs e)
        {
            if (FormHandler.GetInstance() is FormHandler fh)
            {
                fh.NavigationWindowShow = false;
            }
        }

        #region Widgets Engine

        /// <summary>
        /// UI 初始化
        /// </summary>
        private void init()
        {
            // Without monitor info, nothing is filled, no VCP request is sent and setting stays
            // null.
            if (!MISCEX.CheckIsMonitorInfoExist())
            {
                LogLine(LogLevel.Exception, $"{GetType().Name} init, IsDDMHandlerLegal = false");
                return;
            }

            // An exception in initSetting or initUIComponent is only logged; getVCPValue below
            // still runs.
            try
            {
                // Init UI setting
                initSetting();

                // Init UI compoenet
                initUIComponent();
            }
            catch (Exception ex)
            {
                LogLine(LogLevel.Exception, $"{GetType().Name} init exception, e = {ex}");
            }

            // Send message to get value from android/monitor            
            getVCPValue();
        }

        /// <summary>
        /// 初始化設定參數
        /// </summary>
        private void initSetting()
        {
            MonitorInfo? monitorInfo;
            var hDDM = DDMExtension.DDMHandler.DDMHandler.GetInstance();
            // The setting object is chosen for the monitor at the handler's current index, so it
            // follows whichever monitor is selected when the page loads.
            monitorInfo = hDDM.monitorInfos[hDDM.iCurrMonitorIndex];
            setting = ClassDisplayPageSetting.GetInstance().GetDisplayPageSetting(monitorInfo);
        }

        /// <summary>
        /// 初始化UI元件
        /// </summary>
        private void initUIComponent()
        {
            // Each step queues its own dispatcher update. This method is also called again from
            // BasicRecieveEvent for UpdateDisplayPage and HLWHotkey, so the controls can be
            // rebuilt while the page is shown.
            InitResolutionAndRefreshRate();
            initScaleFactor();
            initOrientation();
            initAlwaysInExtendMode();
            initSmartHDR();
            InitBtnAdvanced();
        }
  
        /// <summary>
        /// Init Resolution
        /// </summary>
        private void InitResolutionAndRefreshRate()
        {
            var monitorInfo = MISCEX.GetMonitorInfo();
            // The active display mode, read here, decides which list entry is preselected.
            var currDisplayInfo = MISCLibrary.GetCurrentDsiplayResolution(monitorInfo);

            // 取得某monitor的解析度及更新率組合
            var lsResolutionAndRefreshRate = MISCLibrary.GetResolutionAndRefreshRates(monitorInfo);

            // 組成dictionary以顯示在界面上
            var dicResolutionAndRefreshRate = new Dictionary<Resolution, string>();
            // Stays null when no listed mode matches; the combo box then shows no selection.
            Resolution? currentResolution = null;
            foreach (var item in lsResolutionAndRefreshRate)
            {
                dicResolutionAndRefreshRate[item] = item.ResolutionAndRefreshRateString;
                // A match needs width, height, frequency and flags all equal; for example,
                // 2560x1440 at 144 with the same flags selects that entry. If several entries
                // match, the last one wins.
                if (item.dm.dmPelsWidth == currDisplayInfo.dmPelsWidth &&
                    item.dm.dmPelsHeight == currDisplayInfo.dmPelsHeight &&
                    item.dm.dmDisplayFrequency == currDisplayInfo.dmDisplayFrequency &&
                    item.dm.dmDisplayFlags == currDisplayInfo.dmDisplayFlags)
                {
                    currentResolution = item;
                }
            }

            // Queued on the application dispatcher, so the combo box is changed on the UI thread
            // whichever thread calls this method.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
            {
                blockHandlers = true;
                // The handler is detached before ItemsSource and SelectedValue change; otherwise
                // the selection raised here would call ChangeMonitorResolution with the mode
                // already in use.
                cbResolutionAndRefreshRate.SelectionChanged -= cbResolutionAndRefreshRate_SelectionChanged;
                cbResolutionAndRefreshRate.ItemsSource = dicResolutionAndRefreshRate;
                // With Key as the value path, SelectedValue is the Resolution key of the
                // dictionary pair, and the Value string is what is shown.
                cbResolutionAndRefreshRate.SelectedValuePath = "Key";
                cbResolutionAndRefreshRate.DisplayMemberPath = "Value";
                cbResolutionAndRefreshRate.SelectedValue = currentResolution;
                cbResolutionAndRefreshRate.SelectionChanged += cbResolutionAndRefreshRate_SelectionChanged;
                blockHandlers = false;
            }));
        }

        private void initScaleFactor()
        {
            var monitorInfo = MISCEX.GetMonitorInfo();
            if (monitorInfo != null)
            {
                DPIScalingInfo dpiScalingInfo = new DPIScalingInfo();
                // When the DPI query fails, the scale list is left as it was.
                var bRet = MISCLibrary.GetDPIScalingInfo(monitorInfo, out dpiScalingInfo);
                if (bRet)
                {
                    var dicScaleFactor = new Dictionary<ScaleSelectedItem, string>();
                    ScaleSelectedItem? selectedItem = null;
                    foreach (var dpiValItem in DpiVals)
                    {
                        // The bounds are inclusive: with a range of 100 to 175, an entry of 200 is
                        // skipped and 175 is kept.
                        if (dpiValItem < dpiScalingInfo.mininum || dpiValItem > dpiScalingInfo.maximum) continue;

                        var item = new ScaleSelectedItem() { dsi = dpiScalingInfo, dpiPercent = dpiValItem };
                        dicScaleFactor[item] = item.ToScaleString;
                        // Only an entry equal to the current percent is preselected; if the
                        // current percent is not among DpiVals, nothing is selected.
                        if (dpiValItem == dpiScalingInfo.current)
                            selectedItem = item;
                    }

                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
                    {
                        blockHandlers = true;
                        cbScale.SelectionChanged -= cbScale_SelectionChanged;
                        cbScale.ItemsSource = dicScaleFactor;
                        cbScale.SelectedValuePath = "Key";
                        cbScale.DisplayMemberPath = "Value";
                        cbScale.SelectedValue = selectedItem;
                        cbScale.SelectionChanged += cbScale_SelectionChanged;
                        blockHandlers = false;
                    }));
                }
            }
        }

        /// <summary>
        /// Init Orientation
        /// </summary>
        private void initOrientation()
        {
            var monitorInfo = MISCEX.GetMonitorInfo();
            if (monitorInfo != null)
            {
                // Get Orientation from OS
                var OSOrientation = new CLI().ReadOSOrientation(monitorInfo);

                // 組成dictionary以顯示在界面上
                var orientation = new CLI().ReadOSOrientation(monitorInfo);
                // Keyed by the rotation value itself, so SelectedValue below can be set straight
                // to the rotation read from the OS.
                var dicOrientation = new Dictionary<DisplayConfigStructure.DisplayConfigRotation, string>();
                // One entry per value in Orientations, each labelled by OrientationSelectedItem.
                foreach (var item in Orientations)
                {
                    var selectedItem = new OrientationSelectedItem();
                    selectedItem.Orientation = item;
                    dicOrientation[selectedItem.Orientation] = selectedItem.ToOrientationString;
                }

                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
                {
                    blockHandlers = true;
                    cbOrientation.SelectionChanged -= cbOrientation_SelectionChanged;
                    cbOrientation.ItemsSource = dicOrientation;
                    cbOrientation.SelectedValuePath = "Key";
                    cbOrientation.DisplayMemberPath = "Value";
                    // Selects the entry whose key equals the rotation read from the OS; with no
                    // matching key nothing is selected.
                    cbOrientation.SelectedValue = orientation;
                    cbOrientation.SelectionChanged += cbOrientation_SelectionChanged;
                    blockHandlers = false;
                }));
            }
        }

        private void initAlwaysInExtendMode()
        {
            // setting is read inside the dispatched action; when it is null the switch keeps its
            // current state.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
            {
                blockHandlers = true;
                tsAlwaysInExtendMode.Toggled -= ts_Toggled;
                if (setting != null)
                    tsAlwaysInExtendMode.IsOn = setting.displayAlwaysInExtendMode;
                tsAlwaysInExtendMode.Toggled += ts_Toggled;
                blockHandlers = false;
            }));
        }

        void initSmartHDR()
        {
            // CheckMonitorSmartHDR runs on a new thread, so its HDR queries run off the caller's
            // thread; it reaches the controls only through the dispatcher.
            Thread t = new Thread(CheckMonitorSmartHDR);
            t.Start();
        }

        private void UpdateSmartHDR(int data)
        {
            // A value of 78 disables the switch; every other value enables it.
            var bIsEnable = data == 78 ? false : true;

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
            {
                // The handler is detached around the change, as in the other updates.
                tsSmartHDR.Toggled -= ts_Toggled;
                tsSmartHDR.IsEnabled = bIsEnable;
                tsSmartHDR.Toggled += ts_Toggled;
            }));
        }

        void getVCPValue()
        {
            // CheckMonitorVCP runs on a new thread; its result reaches the UI through
            // UpdateSmartHDR.
            Thread t = new Thread(CheckMonitorVCP);
            t.Start();
        }

        void InitBtnAdvanced()
        {
            var monitorInfo = MISCEX.GetMonitorInfo();
            if (monitorInfo == null) return;

            // The Advanced button is shown only when the monitor reports USB-C prioritization
            // support, otherwise collapsed; with no monitor info it is left as it is.
            var showBtnAdvanced = monitorInfo.IsMonitorSupportUsbCPrioritization ? Visibility.Visible : Visibility.Collapsed;

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
            {
                blockHandlers = true;
                btnAdvanced.Visibility = showBtnAdvanced;
                blockHandlers = false;
            }));
        }

        /// <summary>
        /// 讀取螢幕與系統的HDR狀態並更新UI
        /// </summary>
        private void CheckMonitorSmartHDR()
        {
            var monitorInfo = MISCEX.GetMonitorInfo();
            if (monitorInfo == null) return;

            DISPLAYCONFIG_GET_ADVANCED_COLOR_INFO colorInfo = default;
            var isMonitorSupportHDR = monitorInfo.IsMonitorSupportHDR;
            var monitorHDRStatus = MISCLibrary.GetMonitorHDRStatus(monitorInfo);
            // isEnabled starts from the monitor's own HDR status and is then refined by the
            // Windows advanced color info.
            var isEnabled = monitorHDRStatus;
            var isOn = false;
            var isFullScreen = IsPxPFullScreen();

            LogLine(LogLevel.Debug, $"{GetType().Name} {MethodBase.GetCurrentMethod()!.Name} IsMonitorSupportHDR={isMonitorSupportHDR}, MonitorHDRStatus={monitorHDRStatus}, IsEnabled={isEnabled}, IsOn={isOn}, IsFullScreen={isFullScreen}");

            // With monitor HDR on, Windows decides: when advanced color is supported, the switch
            // is enabled unless force-disabled and shows advancedColorEnabled. When it is
            // unsupported or the query fails, the switch stays enabled and off.
            if (isEnabled)
            {
                if (MISCLibrary.GetWindowsHDRStatus(monitorInfo, out colorInfo))
                {
                    LogLine(LogLevel.Debug, $"{GetType().Name} {MethodBase.GetCurrentMethod()!.Name} advancedColorSupported={colorInfo.advancedColorSupported}, advancedColorForceDisabled={colorInfo.advancedColorForceDisabled}, advancedColorEnabled={colorInfo.advancedColorEnabled}");
                    if (colorInfo.advancedColorSupported)
                    {
                        isEnabled = !colorInfo.advancedColorForceDisabled;
                        isOn = colorInfo.advancedColorEnabled;
                    }
                }
                else
                {
                    LogLine(LogLevel.Debug, $"{GetType().Name} {MethodBase.GetCurrentMethod()!.Name} GetWindowsHDRStatus=false");
                }
            }
            else
            {
                // With monitor HDR off, the switch is enabled and shown as off.
                isEnabled = true;
                isOn = false;
            }

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
            {
                // Detaching ts_Toggled keeps the IsOn assignment below from calling SetHDRStatus
                // with the value just read.
                tsSmartHDR.Toggled -= ts_Toggled;
                // The whole group is visible only when the monitor supports HDR.
                gridSmartHDR.Visibility = isMonitorSupportHDR ? Visibility.Visible : Visibility.Collapsed;
                // When PxP is not full screen, the group is disabled whatever isEnabled is; for
                // example, isFullScreen false and isEnabled true gives a disabled group.
                gridSmartHDR.IsEnabled = isFullScreen ? isEnabled : false;
                tsSmartHDR.IsOn = isOn;
                tsSmartHDR.Toggled += ts_Toggled;
            }));
        }

        /// <summary>
        /// 向螢幕查詢Smart HDR的VCP值
        /// </summary>
        private void CheckMonitorVCP()
        {
            var monitorInfo = MISCEX.GetMonitorInfo();
            if (monitorInfo == null) return;

            // Runs only when the monitor's capabilities map has the key "F4".
            if (monitorInfo.CapsDataMap.TryGetValue("F4", out _))
            {
                // Writes 0x4f to this VCP code and then reads it back; UpdateSmartHDR runs only
                // when both calls succeed.
                if (CLI.SetVCP(monitorInfo, VcpTypes.TARGET_LM_4K2K_SMART_HDR_TWO, 0x4f))
                {
                    var data = 0;
                    var max = 0;
                    if (CLI.GetVCP(monitorInfo, VcpTypes.TARGET_LM_4K2K_SMART_HDR_TWO, ref data, ref max))
                    {
                        UpdateSmartHDR(data);
                    }
                }
            }
        }
        #endregion

        #region Event Handler
        /// <summary>
        /// Basic recieve event, 用來接收ddmhandler丟到主介面的事件
        /// </summary>
        /// <param name="args"></param>
        private void BasicRecieveEvent(CommunityDataStruct args)
        {
            try
            {
                // args.Value must be a string-keyed dictionary with a Job entry; a failed cast or
                // a missing key is caught and logged below.
                switch ((TargetJob)((Dictionary<string, object>)args.Value)["Job"])
                {
                    case TargetJob.GetVCPMax:
                        {
                            // GetVCPMax carries the VCP code in UpdateUI, with the NOW and MAX
                            // values, and is forwarded as if it came from the broker.
                            var target = (VcpTypes)Convert.ToByte(((Dictionary<string, object>)args.Value)["UpdateUI"]);
                            var data = Convert.ToInt32(((Dictionary<string, object>)args.Value)["NOW"]);
                            var max = Convert.ToInt32(((Dictionary<string, object>)args.Value)["MAX"]);
                            VCPEngine_GetDataEvent(target, data, max);
                            break;
                        }
                    // Both jobs rebuild every control from the current OS and monitor state.
                    case TargetJob.UpdateDisplayPage:
                    case TargetJob.HLWHotkey:
                        initUIComponent();
                        break;
                    case TargetJob.ChangeResultion:
                        if (MessageObject.parseMessage(args, out MessageObject msgObj))
                        {
                        }
                        break;
                    // Other jobs are ignored by this page.
                    default:
                        break;
                }

            }
            catch (Exception ex)
            {
                LogLine(LogLevel.Exception, $"{GetType().Name} BasicRecieveEvent exception, e = {ex}");
            }
        }

        /// <summary>
        /// Monitor change's event handler
        /// </summary>
        private void onMonitorChange()
        {

        }

        /// <summary>
        /// Recieve data from ClassMessageBroker
        /// </summary>
        /// <param name="target"></param>
        /// <param name="data"></param>
        /// <param name="max"></param>
        private void VCPEngine_GetDataEvent(VcpTypes target, int data, int max)
        {
            // Called from the broker and from BasicRecieveEvent, possibly off the UI thread;
            // UpdateSmartHDR moves the UI change onto the dispatcher.
            var monitorInfo = MISCEX.GetMonitorInfo();
            if (monitorInfo == null) return;

            try
            {                               
                switch (target)
                {
                    case VcpTypes.TARGET_LM_4K2K_SMART_HDR_TWO:
                        // The incoming data and max are overwritten by a fresh write of 0x4f and a
                        // read-back, the same sequence as CheckMonitorVCP.
                        if (CLI.SetVCP(monitorInfo, VcpTypes.TARGET_LM_4K2K_SMART_HDR_TWO, 0x4f))
                            if (CLI.GetVCP(monitorInfo, VcpTypes.TARGET_LM_4K2K_SMART_HDR_TWO, ref data, ref max))
                            {
                                UpdateSmartHDR(data);
                            }
                        break;
                    default:
                        break;
                }

            }
            catch (Exception ex)
            {
                string strLog = $"{GetType().Name} VCPEngine_GetDataEvent exception, e = {ex}";
                LogLine(LogLevel.Exception, strLog);
            }

            return;
        }
        
        /// <summary>
        /// 解析度、更新率下拉式選單的 Event handler
        /// </summary>
        private void cbResolutionAndRefreshRate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // blockHandlers stays raised during the change, so a SelectionChanged raised by the
            // mode switch returns at once.
            if (blockHandlers || sender == null) return;
            blockHandlers = true;

            ComboBox? cb = sender as ComboBox;
            var r = cb?.SelectedValue as Resolution;
            if (r != null)
            {
                var monitorInfo = MISCEX.GetMonitorInfo();
                if (monitorInfo != null)
                {
                    // The mode number of the chosen Resolution is applied to the monitor's device
                    // name.
                    MISCLibrary.ChangeMonitorResolution(monitorInfo.deviceName, r.modeNum);
                }
            }         

            blockHandlers = false;
        }

        /// <summary>
        /// Scale factor變更的event handler
        /// </summary>
        private void cbScale_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (blockHandlers) return;

            ComboBox? cb = sender as ComboBox;
            if (cb != null)
            {
                var monitorInfo = MISCEX.GetMonitorInfo();
                if (monitorInfo != null)
                {
                    var selectedItem = cb.SelectedValue as ScaleSelectedItem;
                    if (selectedItem != null)
                    {
                        // Only the percent of the chosen item is passed; the item's range info is
                        // not used here.
                        MISCEX.SetDPIScaling(monitorInfo, selectedItem.dpiPercent);
                    }
                }
            }
        }

        /// <summary>
        /// Orientation變更的event handler
        /// </summary>
        private void cbOrientation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (blockHandlers) return;

            ComboBox? cb = sender as ComboBox;
            if (cb != null)
            {
                var monitorInfo = MISCEX.GetMonitorInfo();
                if (monitorInfo != null)
                {
                    var selectedItem = (DisplayConfigStructure.DisplayConfigRotation)cb.SelectedValue;
                    // The lock-rotate setting is turned off on the handler singleton, when there
                    // is one, before the rotation is applied.
                    LockRotateHandler.GetInstance()?.SetLockRotateAfterImport(false);
                    var intrType = new CLI();
                    // The same rotation value, cast through uint to int, goes to both RotateScreen
                    // and RotateOSD.
                    intrType?.RotateScreen(monitorInfo, (int)(uint)selectedItem);
                    intrType?.RotateOSD(monitorInfo, (int)(uint)selectedItem);
                }
            }
        }

        private void ts_Toggled(object sender, RoutedEventArgs e)
        {
            if (blockHandlers) return;
            // Marked handled before any check so the event does not travel further up the tree.
            e.Handled = true;

            // If sender is not ToggleSwitch type so directly return
            if (sender is not ToggleSwitch)
                return;

            ToggleSwitch ts = sender as ToggleSwitch;

            string name = ts.Name;
            bool isOn = ts.IsOn;

            // Cases are matched by control Name, so they must equal the names given to the
            // switches.
            switch (name)
            {
                case "tsAlwaysInExtendMode":
                    {
                        ShowAlwaysProjectsInExtendModeDialog(isOn);
                        break;
                    }
                case "tsSmartHDR":
                    {
                        // On the thread pool: set the Windows HDR state, then read the picture
                        // palette VCP. A value from 64 to 79 inclusive is stored as the preset
                        // mode and a notification is shown; for example, 70 is stored and 63 is
                        // skipped.
                        _ = Task.Run(() =>
                        {
                            MonitorInfo monitorInfo = MISCEX.GetMonitorInfo();
                            MISCLibrary.SetHDRStatus(monitorInfo, isOn);

                            var iPresetMode = 0;
                            var iMax = 0;
                            var it = ClassMonitorControllerBase.GetInstance().GetCurrMonitorInfo();
                            MISCEX.GetVCP(it, VcpTypes.TARGET_VCP_PICTURE_PALETTE, ref iPresetMode, ref iMax);
                            if (iPresetMode > 63 && iPresetMode <= 79)
                            {
                                ClassMonitorControllerBase.GetInstance().GetCurrMonitorInfo().ColorInfos.PresetMode = iPresetMode;
                                new MISCEX().showReadyInfo2Notify();
                            }
                        });

                        // Runs right after the task is queued, without waiting for the HDR change
                        // to finish.
                        ClassMessageBroker.Publish_CloseUI(); // Close OSD, hard code! monitor side needs to regist vcp setting
                        break;
                    }
                default:
                    break;
            }
        }

        private async void link_Click(object sender, RoutedEventArgs e)
        {
            if (blockHandlers) return;
            // blockHandlers stays raised across the await, so every handler on this page returns
            // until the Settings app launch completes.
            blockHandlers = true;

            if (sender is HyperlinkButton hyperLink)
            {
                // The ms-settings:display URI opens the Windows display settings page.
                var uri = new Uri("ms-settings:display");
                bool launched = await Windows.System.Launcher.LaunchUriAsync(uri);
            }

            blockHandlers = false;
        }

        private async void ShowAlwaysProjectsInExtendModeDialog(bool isOn)
        {
            // The notice is shown only when the switch is turned on; turning it off skips straight
            // to saving and sending.
            if (isOn)
            {
                // Any earlier popup is closed first, then the shared dialog is hidden before its
                // content is replaced and shown again.
                DorreTia.Utility.MISC.ClosePreviousPopup();

                try
                {
                    cd!.Hide();
                    cd.SetContent(LanguageLibrary.FindResourceString("DisplayAlwaysInExtendModeNotification"));
                    cd.SetButton(0, LanguageLibrary.FindResourceString("OK"));
                    cd.SetDefault(0);
                    LogLine(LogLevel.Debug, $"[ShowAlwaysProjectsInExtendModeDialog] ShowAsync");
                    // The await holds the save and send below until the dialog closes.
                    await cd.ShowAsync();
                }
                catch (Exception ex)
                {
                    LogLine(LogLevel.Debug, $"[ShowAlwaysProjectsInExtendModeDialog]{ex}");
                }
            }

            var hDDM = DDMExtension.DDMHandler.DDMHandler.GetInstance();
            var iCurrMonitorIndex = hDDM.iCurrMonitorIndex;

            // The value is held in setting and written out by SavePreference on unload; the
            // message carries the current monitor index, 0 and the new state.
            setting.displayAlwaysInExtendMode = isOn;
            sendMessage2Winform(TargetJob.AlwaysProjectsInExtendMode, iCurrMonitorIndex, 0, isOn);
        }

        private void cb_KeyDown(object sender, KeyEventArgs e)
        {
            if (sender is ComboBox)
            {
                ComboBox? cb = sender as ComboBox;
                // Enter toggles the drop-down and returns focus to the combo box.
                if (e.Key == Key.Enter)
                {
                    cb!.IsDropDownOpen = !cb.IsDropDownOpen;
                    cb.Focus();
                }
            }
        }

        #endregion

        #region Other
        private void OnManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Handling this stops WPF's default window bounce when a touch scroll reaches its end.
            e.Handled = true;
        }

        private bool IsPxPFullScreen()
        {
            // Defaults to full screen when there is no monitor info or the monitor has no PxP
            // support.
            var IsFullScreen = true;

            var it = MISCEX.GetMonitorInfo();
            if (it is not null)
            {
                if (MISCLibrary.isMonitorSupportPxP(it))
                {
                    var iPxP = it.vcpValues.GetVCPValue(VcpTypes.TARGET_VCP_9BIT_PARAMETER).Now;
                    // Below 32 counts as full screen: a value of 0 gives true, 32 gives false.
                    IsFullScreen = iPxP < 32;
                }
            }

            return IsFullScreen;
        }
        #endregion

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (blockHandlers) return;
            e.Handled = true;
            Button? b = sender as Button;
            if (b != null)
            {
                // Buttons are matched by name; only btnAdvanced has an action.
                switch (b.Name)
                {
                    case nameof(btnAdvanced):
                        ShowAdvancedPage();
                        break;
                }
            }
        }

        void ShowAdvancedPage()
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
            {
                var formHandler = FormHandler.GetInstance();
                if (formHandler != null)
                {
                    // The full UI form is shown first when it is not the current page, so it can
                    // own the dialog.
                    if (!formHandler.curPage.Equals("Full", StringComparison.OrdinalIgnoreCase))
                    {
                        formHandler.FullUIForm.FullUIShow();
                    }
                }

                // The advanced window is created by name with -1, owned by the full UI form, and
                // shown modally; its Closed handler clears the navigation flag.
                var cw = (UIComponent.CustomWindow)DorreTia.Utility.MISC.InitCustomWindowForShowDialog("DisplayAdvancedPage", -1);
                cw.Owner = formHandler.FullUIForm;
                cw.Closed += Window_Closed;
                cw.ShowDialog();
            }));
        }
    }
}
