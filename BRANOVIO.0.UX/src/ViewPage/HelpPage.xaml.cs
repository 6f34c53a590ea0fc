/*
 * Fills a help page with the running application's version and, for the current monitor, its model
 * name, service tag or serial number, manufacture month and year, and in some cases its firmware.
 * Page_Loaded subscribes to the handler's RecieveEvent and reads the monitor at
 * monitorInfos[iCurrMonitorIndex]. When the model allows it, Page_Loaded starts a worker thread
 * for the firmware, then runs init. Each update computes its text on the calling thread, keeps
 * "Unknow" if that fails, and posts only the control assignment to the dispatcher. Firmware can
 * also arrive later as a FirmwareResponse message, and hyperlinks open web pages or a third-party
 * license dialog.
 */
using DorreTia;
using DorreTia.Communication;
using DorreTia.Data;
using DorreTia.Monitor;
using DorreTia.Utility;
using BRANOVIO._0_UX.DorreTia.Utility;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using DDMExtension.DDMHandler;
using DDMExtension.Utility;
using BRANOVIO._0_UX.UIComponent;
using System.Reflection;
using System.Windows.Documents;
using System.Windows.Automation;

namespace BRANOVIO._0_UX.ViewPage
{
    /// <summary>
    /// HelpPage.xaml 的互動邏輯
    /// </summary>
    public partial class HelpPage : Page
    {
        public delegate void onDelegateHandler(string sTask);
        /// <summary>
        /// Static, so a host can subscribe without holding a page instance; in this class only
        /// btnClose_Click raises it, with "Close".
        /// </summary>
        public static event onDelegateHandler? onDelegate;
        /// <summary>
        /// Indexed 0 to 11 by the value MonthOfWeek returns, so index 0 is January.
        /// </summary>
        string[] months = new string[] { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December" };
        /// <summary>
        /// Assigned in Page_Loaded and read by every update method, so init must only run after it
        /// is set.
        /// </summary>
        DDMHandler hDDM;
        #region constructor
        public HelpPage()
        {
            InitializeComponent();
        }
        #endregion
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            onDelegate("Close");
        }
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The subscription lets a firmware reply that arrives as a message fill tbFW. Because
            // the handler instance keeps this page referenced, Page_Unloaded must remove it again.
            DDMHandler.GetInstance().RecieveEvent += BasicRecieveEvent;
            hDDM = DDMHandler.GetInstance();
            // With no monitor list, neither the firmware block visibility nor any text field is
            // touched, so the XAML defaults stay on screen.
            if (hDDM.monitorInfos != null)
            {
                string modelName = hDDM.monitorInfos[hDDM.iCurrMonitorIndex].name;
                // Firmware is queried only for monitors marked ModelSelfManaged whose name is not
                // in FWVersionTable.HideFWModel; every other monitor gets the block collapsed.
                if (hDDM.monitorInfos[hDDM.iCurrMonitorIndex].bLimitedSW == LimitedSWType.ModelSelfManaged && !FWVersionTable.HideFWModel.Contains(modelName))
                {
                    //New API
                    Thread thread = new(() =>
                    {
                        // getFW runs on a worker thread so Page_Loaded returns without waiting for
                        // it; the result reaches the UI through updateSoftware's dispatcher post.
                        string firmware = new DiagnosticReport().getFW(hDDM.monitorInfos[hDDM.iCurrMonitorIndex]);
                        updateSoftware(firmware);
                    });
                    thread.Start();
                    // The block is shown at once, and tbFW keeps its earlier text until the thread
                    // or a FirmwareResponse message delivers a value.
                    FWblock.Visibility = Visibility.Visible;
                }
                else
                {
                    FWblock.Visibility = Visibility.Collapsed;
                }
                init();
            }
        }
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            DDMHandler.GetInstance().RecieveEvent -= BasicRecieveEvent;
        }
        private void BasicRecieveEvent(CommunityDataStruct args)
        {
            try
            {
                // args.Value must be a Dictionary<string, object> holding a TargetJob under the
                // job key; any other shape throws and is logged by the catch below.
                TargetJob job = (TargetJob)((System.Collections.Generic.Dictionary<string, object>)args.Value)[MessageObject.Key.Job];
                switch (job)
                {
                    case TargetJob.App2WebSendFirmware:
                        // Only an App2WebSendFirmware envelope whose parsed inner job is
                        // FirmwareResponse updates the page, and its obj must then be a string.
                        if (MessageObject.parseMessage(args, out MessageObject messageObject))
                        {
                            MessageObject mObject = messageObject;
                            string firmware;
                            switch (mObject.job)
                            {
                                case TargetJob.FirmwareResponse:
                                    firmware = (string)mObject.obj;
                                    updateSoftware(firmware);
                                    break;
                                default:
                                    break;
                            }
                        }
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
        private void updateSoftware(string firmware)
        {
            // Posted to the dispatcher because this is called from the worker thread in
            // Page_Loaded and from the message handler, while WPF controls may only be changed on
            // their own UI thread.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                tbFW.Text = firmware;
            }));
        }

        #region function
        /// <summary>
        /// A step that throws inside its try logs the error and shows "Unknow" without stopping the
        /// steps after it.
        /// </summary>
        private void init()
        {
            updateSWVersion();
            updateModelName();
            updateServiceTag();
            updateManufactured();
        }
        private void updateSWVersion()
        {
            string version = "Unknow";
            try
            {
                var assembly = Assembly.GetExecutingAssembly();
                // This is the version of the assembly that holds this page, not anything read from
                // the monitor.
                version = assembly.GetName().Version.ToString();
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Error, ex.ToString());
            }
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                tbSWver.Text = version;
            }));
        }

        private void updateModelName()
        {
            string modelName = "Unknow";
            try
            {
                modelName = hDDM.monitorInfos[hDDM.iCurrMonitorIndex].name;
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Error, ex.ToString());
            }

            // Getprefix is applied even to the "Unknow" fallback, and the narrator name set below
            // is derived from the same result.
            string mName = global::DorreTia.Utility.MonitorCategoryTable.Getprefix(modelName);
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                tbModel.Text = mName;
                tbModel.SetValue(AutomationProperties.NameProperty, MISC.GetNarratorModelName(mName));
            }));
        }
        private void updateServiceTag()
        {
            string ServiceTag = "Unknow";
            try
            {
                string edid = hDDM.monitorInfos[hDDM.iCurrMonitorIndex].edid;
                // The tag is parsed from the monitor's EDID string; a failing parse leaves
                // "Unknow".
                ServiceTag = (new EDIDParser()).GetServiceTag(edid);
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Error, ex.ToString());
            }
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                tbServiceTag.Text = ServiceTag;
                // Tags longer than 7 characters get the serial-number caption and all others the
                // service-tag caption. For example, the 6-character "Unknow" and a null tag both
                // get the service-tag caption, since null?.Length > 7 is false.
                if (ServiceTag?.Length > 7)
                    tbServiceTagtitle.Text = MISCEX.getLocalizationStr("HelpSerialNumber");
                else
                    tbServiceTagtitle.Text = MISCEX.getLocalizationStr("HelpServiceTag");
            }));
        }

        private void updateManufactured()
        {
            string date = "Unknow";
            try
            {
                int[] ManufacturedDate;
                string edid = hDDM.monitorInfos[hDDM.iCurrMonitorIndex].edid;
                // Element 0 is passed to MonthOfWeek as the week and element 1 as the year, so the
                // array is read as [week, year].
                ManufacturedDate = (new EDIDParser()).GetManufacturedDate(edid);
                int month = MonthOfWeek(ManufacturedDate[0], ManufacturedDate[1]);
                if (month != -1)
                    date = months[month];
                date = date + " " + ManufacturedDate[1].ToString();
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Error, ex.ToString());
            }
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                tbManufactured.Text = date;
            }));
        }
        /// <summary>
        /// Counts 7 days per week from 1 January. For example, week 10 of 2020 is 1 Jan plus 63
        /// days, which is 4 March, Month 3, returned as index 2 for "March 2020". Week 0 goes back
        /// to late December and returns 11. If the year is invalid, DateTime throws, and the catch
        /// falls back to 0, January.
        /// </summary>
        public int MonthOfWeek(int week, int year)
        {
            try
            {
                DateTime d = new DateTime(year, 1, 1);
                d = d.AddDays(7 * (week - 1));
                return d.Month - 1;
            }
            catch { }
            return 0;
        }

        private void HyperlinkButton_Click(object sender, RoutedEventArgs e)
        {
            // The Hyperlink's Tag selects the action, and a missing or unmatched tag does nothing.
            String? sTask = ((Hyperlink)sender).Tag as String;
            switch (sTask)
            {
                case "HelpMoreClick":
                    {
                        string strHelpPath = "https://www.vendor.example/ddm";
                        MISCLibrary.OpenPathbyExplorer(strHelpPath);
                        break;
                    }
                case "TorritixLicenses":
                    {
                        string licensesPath = "https://www.vendor.example/software-license-agreements";
                        MISCLibrary.OpenPathbyExplorer(licensesPath);
                        break;
                    }
                case "ThirdPartyLicenses":
                    OpenThirdPartyLicensesPage();
                    break;
                default:
                    break;
            }
        }

        private void OpenThirdPartyLicensesPage()
        {
            try
            {
                // The try only covers queueing this call. The dialog is built and shown later on
                // the dispatcher, where ShowDialog blocks the callback until the window closes.
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    UIComponent.CustomWindow LicensesPage = (CustomWindow)MISC.InitCustomWindowForShowDialog("ThirdPartyLicensesPage");
                    // Hooked before ShowDialog, so FormHandler's NavigationWindowShow flag is
                    // cleared once the dialog is closed.
                    LicensesPage.Closed += Window_Closed;
                    LicensesPage.ShowDialog();
                }));
            }
            catch (Exception) { }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            FormHandler.GetInstance().NavigationWindowShow = false;
        }
        #endregion
    }
}
