/*
 * Drives a page of brightness and contrast hotkey boxes whose enabled state depends on the
 * monitor's auto-brightness setting. The constructor and every unfocus call run UpdateALS, which
 * enables or disables HotkeySetting. Page_Loaded sets up labels for the current model and resets
 * the hotkey boxes. It also registers a mouse handler, the RecieveEvent subscription and an
 * application Deactivated handler, all of which Page_Unloaded removes again. ResetInitHotKeyText
 * and ClearTextboxFocus messages, panel clicks and application deactivation either reset the boxes
 * or pull focus out of them. showALSDiablog asks whether to turn auto brightness off and, on Yes,
 * does so and pushes a brightness value.
 */
using DorreTia;
using DorreTia.Communication;
using DorreTia.Monitor;
using DorreTia.UISetting;
using DorreTia.Utility;
using BRANOVIO._0_UX.DorreTia.Utility;
using DDMExtension.DDMHandler;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;

namespace BRANOVIO._0_UX.ViewPage
{
    /// <summary>
    /// HotkeyBriPage.xaml 的互動邏輯
    /// </summary>
    public partial class HotkeyBriPage : Page
    {
        public delegate void onDelegateHandler(string sTask);
        public static event onDelegateHandler? onDelegate;

        private BrightNessContrastPageSetting setting { get; set; }
        private DDMHotKeySetting hkDDM { get; set; }

        #region constructor
        public HotkeyBriPage()
        {
            InitializeComponent();
            UpdateALS();
        }
        #endregion

        #region click_event
        private void BCHKPage_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marks Windows-key presses as handled in the tunneling phase, so the page's controls
            // do not get them as ordinary key input.
            if (e.Key == Key.LWin || e.Key == Key.RWin)
            {
                e.Handled = true;
            }
        }

        readonly HotkeyWinform hk = new HotkeyWinform();
        bool blockHandlers = false;
        /// <summary>
        /// Disables HotkeySetting only when all three hold: the monitor supports ALS, bit 0x02 of
        /// the current AutoBrightness VCP value is set, and none of hotkey slots 15 to 18 holds a
        /// key. Every other case, including a null info, enables it. For example, Now = 0x03 gives
        /// 0x03 &amp; 0x02 = 2, so the slots are checked, while Now = 0x01 gives 0 and leaves the
        /// setting enabled.
        /// </summary>
        private void UpdateALS()
        {
            var info = DDMExtension.Utility.MISCEX.GetMonitorInfo(int.MinValue);
            bool isHotkeyState = true;
            if (info != null && global::DorreTia.Utility.MISCLibrary.IsALSSupport(info))
            {
                if ((info.vcpValues.GetVCPValue((byte)VcpTypes.AutoBrightness).Now & 0x02) > 0)
                {
                    HotkeyWinform hk = new HotkeyWinform();
                    hk.setHotkeyBykeyList(global::DorreTia.Utility.DDMUserSettings.getHotKey(15));
                    // Slots are tried in the order 15, 16, 17, 18, and the first one that yields a
                    // key other than -1 ends the search.
                    if (hk.key == -1) { hk.setHotkeyBykeyList(global::DorreTia.Utility.DDMUserSettings.getHotKey(16)); }
                    if (hk.key == -1) { hk.setHotkeyBykeyList(global::DorreTia.Utility.DDMUserSettings.getHotKey(17)); }
                    if (hk.key == -1) { hk.setHotkeyBykeyList(global::DorreTia.Utility.DDMUserSettings.getHotKey(18)); }
                    if (hk.key == -1)
                    {
                        isHotkeyState = false;
                    }
                }
            }
            // The control is set on the dispatcher because unfocusTB can run on the message thread.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                HotkeySetting.IsEnabled = isHotkeyState;
            }));
        }

        private void btnBCClose_Click(object sender, RoutedEventArgs e)
        {
            CommunityDataStruct args = new CommunityDataStruct();
            // The back message is queued before Close; closing the host window then unloads this
            // page and runs Page_Unloaded.
            args.AddVal(MessageObject.Key.Job, (Byte)(TargetJob.App2WebHotkeyPageBack));
            ClassApp2AppCommunication.GetInstance().Send(args);

            Window window = Window.GetWindow(this);
            window.Close();
        }

        #endregion

        #region function
        private void initHotkeyText()
        {
            // Posted to the dispatcher because a ResetInitHotKeyText message can reach this
            // through BasicRecieveEvent rather than from a UI event.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                hkBrightness1.InitText(HotkeyFunTable.NULL, false);
                hkBrightness2.InitText(HotkeyFunTable.NULL, false);
                hkContrast1.InitText(HotkeyFunTable.NULL, false);
                hkContrast2.InitText(HotkeyFunTable.NULL, false);
            }));
        }

        private void BasicRecieveEvent(CommunityDataStruct args)
        {
            try
            {
                // args.Value must be a Dictionary<string, object> with a TargetJob under the job
                // key; any other shape throws and is logged below.
                TargetJob job = (TargetJob)((System.Collections.Generic.Dictionary<string, object>)args.Value)[MessageObject.Key.Job];
                switch (job)
                {
                    case TargetJob.ResetInitHotKeyText:
                        initHotkeyText();
                        break;
                    case TargetJob.ClearTextboxFocus:
                        unfocusTB();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Error, string.Format("{0} BasicRecieveEvent exception, e = {1}", this.GetType().Name, ex.ToString()));
            }
        }

        private void Panel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            unfocusTB();
        }
        /// <summary>
        /// Re-evaluates the ALS-based enable state, then moves keyboard focus to the close button,
        /// which takes it out of any hotkey box. This runs on panel clicks, on application
        /// deactivation and on ClearTextboxFocus messages.
        /// </summary>
        public void unfocusTB()
        {
            UpdateALS();
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                btnBCClose.Focus();
            }));
        }
        #endregion

        /// <summary>
        /// Declared async void, so callers cannot await it or observe its exceptions; failures are
        /// caught here and logged at Info level. value is the brightness passed on after auto
        /// brightness is switched off.
        /// </summary>
        public async void showALSDiablog(int value)
        {
            try
            {
                UI.UIComponent.CustomDialog cd = new UI.UIComponent.CustomDialog();
                // Awaiting the dispatcher operation makes the owner, text and buttons set before
                // ShowAsync runs.
                await Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    MISC.ClosePreviousPopup();
                    cd.Owner = FormHandler.GetInstance()?.GetCurrentShowWindow();
                    cd.SetContent(global::DorreTia.Utility.LanguageLibrary.FindResourceString("DoYouWishToDisableAutoBrightness"));
                    cd.SetButton(0, global::DorreTia.Utility.LanguageLibrary.FindResourceString("No"));
                    cd.SetButton(1, global::DorreTia.Utility.LanguageLibrary.FindResourceString("Yes"));
                    cd.SetDefault(0);
                    cd.Parent?.SetValue(ContentPresenter.ContentProperty, null);
                }));
                Logger.LogLine(LogLevel.Info, "[HotkeyBriPage.showALSDiablog] DoYouWishToDisableAutoBrightness ShowAsync");
                await cd.ShowAsync();
                bool bIsYes = false;
                // Only actionIndex 1, the "Yes" button, goes on; any other value, such as 0 for
                // the default "No", leaves auto brightness unchanged.
                switch (cd.actionIndex)
                {
                    case 1:
                        bIsYes = true;
                        break;
                    default:
                        bIsYes = false;
                        break;
                }
                if (bIsYes)
                {
                    var info = DDMExtension.Utility.MISCEX.GetMonitorInfo(int.MinValue);
                    // Auto brightness is switched off first. The one-second Thread.Sleep then
                    // blocks whichever thread runs this continuation before
                    // SyncBrightness2AllALSMonitors receives info and value.
                    global::DorreTia.CLI.SetAutoBrightness(info, false, false);
                    Thread.Sleep(1000);
                    global::DorreTia.Utility.MISCLibrary.SyncBrightness2AllALSMonitors(info, value);
                }
            }
            catch (System.Exception ex)
            {
                Logger.LogLine(LogLevel.Info, "[showALSDiablog]" + ex.ToString());
            }
        }
        private void initSetting()
        {
            DDMHandler Dchandler = DDMExtension.DDMHandler.DDMHandler.GetInstance();
            // Models accepted by IsUPSeries get luminance narrator names and BCHotKey5/6 label
            // text, and have the third and fourth labels and both contrast boxes hidden. Hidden
            // keeps their layout space, unlike Collapsed. All other models keep the XAML label
            // text and show every label and box.
            if (global::DorreTia.Utility.MonitorCategoryTable.IsUPSeries(Dchandler.monitorInfos[Dchandler.iCurrMonitorIndex].name))
            {
                string HKBriLightText = global::DorreTia.Utility.LanguageLibrary.FindResourceString("IncreasingLuminance");
                string HKBriDarkText = global::DorreTia.Utility.LanguageLibrary.FindResourceString("DecreasingLuminance");
                HKBL1.Text = global::DorreTia.Utility.LanguageLibrary.FindResourceString("BCHotKey5");
                HKBL2.Text = global::DorreTia.Utility.LanguageLibrary.FindResourceString("BCHotKey6");
                AutomationProperties.SetName(HKBL1, HKBriLightText);
                AutomationProperties.SetName(HKBL2, HKBriDarkText);
                HKBL3.Visibility = Visibility.Hidden;
                HKBL4.Visibility = Visibility.Hidden;

                AutomationProperties.SetName(hkBrightness1, HKBriLightText);
                AutomationProperties.SetName(hkBrightness2, HKBriDarkText);
                hkContrast1.Visibility = Visibility.Hidden;
                hkContrast2.Visibility = Visibility.Hidden;
            }
            else
            {
                string HKBriLightText = global::DorreTia.Utility.LanguageLibrary.FindResourceString("IncreasingBrightness");
                string HKBriDarkText = global::DorreTia.Utility.LanguageLibrary.FindResourceString("DecreasingBrightness");
                AutomationProperties.SetName(HKBL1, HKBriLightText);
                AutomationProperties.SetName(HKBL2, HKBriDarkText);
                HKBL3.Visibility = Visibility.Visible;
                HKBL4.Visibility = Visibility.Visible;

                AutomationProperties.SetName(hkBrightness1, HKBriLightText);
                AutomationProperties.SetName(hkBrightness2, HKBriDarkText);
                hkContrast1.Visibility = Visibility.Visible;
                hkContrast2.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Page_Loaded calls this before adding the event subscriptions, so labels and boxes are
        /// already set up when the first message is handled.
        /// </summary>
        private void init()
        {
            initSetting();
            initUIComponent();
        }
        private void initUIComponent()
        {
            initHotkeyText();
        }
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // Reverses each of Page_Loaded's three registrations. If one were left, its source
            // would keep this page referenced and keep calling it after unload.
            FormHandler.GetInstance().FullUIForm.UnRegistry_MouseLeftButtonDown();
            DDMHandler.GetInstance().RecieveEvent -= BasicRecieveEvent;
            Application.Current.Deactivated -= Application_Deactivated;
        }
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            FormHandler.GetInstance().FullUIForm.Registry_MouseLeftButtonDown();
            init();
            DDMHandler.GetInstance().RecieveEvent += BasicRecieveEvent;
            // Deactivation of the whole application, such as switching to another program, clears
            // box focus through unfocusTB.
            Application.Current.Deactivated += Application_Deactivated;
        }
        private void Application_Deactivated(object? sender, EventArgs e)
        {
            //Application is unfocus
            unfocusTB();
        }
        private void Window_Closed(object? sender, EventArgs e)
        {
            FormHandler.GetInstance().NavigationWindowShow = false;
        }
    }
}
