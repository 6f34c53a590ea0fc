/*
 * Sends display-information telemetry, one event per connected monitor, at most about once a week.
 * The last send time persists in the current user's registry, so the schedule survives restarts.
 * DoStart compares the elapsed time with a week: it either runs the BackgroundWorker now or arms a
 * Windows Forms timer for the time left. Each completed run stores the current time and re-arms
 * the timer, which loops back into DoStart. A display-settings change forces an immediate run
 * outside that schedule.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using DorreTia;
using Microsoft.Win32;
using DorreTia.Data;
using DorreTia.Monitor;
using System.Management;
using DDMExtension.Utility;

namespace DDMextension.BackGroundWorker {
    public class TelemetryDisplayInformationService {

        /// <summary>
        /// One week in milliseconds (604,800,000), which still fits in an int and in
        /// Timer.Interval.
        /// </summary>
        private const int DEFAULT_INTERVAL = 1000 * 60 * 60 * 24 * 7;
        /// <summary>
        /// Full key name rooted at the HKEY_CURRENT_USER hive, in the form that Registry.GetValue
        /// and SetValue expect.
        /// </summary>
        private static string REGISTRY_PATH = System.IO.Path.Combine(Registry.CurrentUser.Name, "SOFTWARE\\Torritix\\DDPMW-NKVM", "TelemetryDisplayInformation");

        private BackgroundWorker bw;
        private Timer timer;
        /// <summary>
        /// Checked at each entry point (tick, completion, DoWork) so a stop request ends the cycle
        /// without re-arming the timer.
        /// </summary>
        private bool bStop;

        /// <summary>
        /// Must run before any other member is used, because bw and timer are only created here;
        /// GetInstance guarantees this.
        /// </summary>
        internal void Init() {
            bw = new BackgroundWorker();
            bw.DoWork += new DoWorkEventHandler(bw_DoWork);
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
            bw.WorkerSupportsCancellation = true;
            timer = new Timer();
            timer.Interval = DEFAULT_INTERVAL;
            timer.Tag = this.GetType().Name;
            timer.Tick += new EventHandler(TimerEventProcessor);
            this.bStop = false;
        }

        /// <summary>
        /// Returns DateTime.MinValue when the value is missing or unreadable, which makes the
        /// elapsed time huge and so counts as due.
        /// </summary>
        private DateTime GetLastCheckDateTime() {
            DateTime dt = DateTime.MinValue;
            try {
                object o = Registry.GetValue(REGISTRY_PATH, "LastCheckDateTime", null);
                if (o != null) {
                    // The value is written as a QWord from DateTime.ToBinary; any other stored
                    // kind fails this cast and is logged, leaving MinValue.
                    dt = DateTime.FromBinary((long)o);
                }
            } catch (Exception ex) {
                Logger.LogLine(LogLevel.ERROR, string.Format("{0} {1} exception, e = {2}", this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message));
            }
            return dt;
        }

        private void SetLastCheckDateTime(DateTime d) {
            try {
                Registry.SetValue(REGISTRY_PATH, "LastCheckDateTime", d.ToBinary(), RegistryValueKind.QWord);
            } catch (Exception ex) {
                Logger.LogLine(LogLevel.ERROR, string.Format("{0} {1} exception, e = {2}", this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message));
            }
        }

        /// <summary>
        /// Raised after each DoWork pass. It re-arms the timer from the previously stored time and
        /// only then records now as the new last check.
        /// </summary>
        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            if (bStop) {
                return;
            }
            DateTime lastCheckDateTime = this.GetLastCheckDateTime();
            DateTime now = DateTime.Now;
            double milliseconds = now.Subtract(lastCheckDateTime).TotalMilliseconds;
            int interval = DEFAULT_INTERVAL;
            // Example: the previous check was 2 days ago (172,800,000 ms), so the timer is set to
            // 432,000,000 ms, the 5 days left in the week.
            if (milliseconds < DEFAULT_INTERVAL) {
                interval = DEFAULT_INTERVAL - (int)milliseconds;
            }
            // Falls back to a full week if the subtraction yields a negative value.
            if (interval < 0) interval = DEFAULT_INTERVAL;
            if (timer != null) {
                timer.Interval = interval;
            }
            // The run is recorded as a check even if DoWork logged an exception or sent nothing.
            this.SetLastCheckDateTime(now);
            timer?.Start();
        }

        /// <summary>
        /// The timer is stopped first so it cannot tick again while DoStart decides whether to run
        /// now or re-arm.
        /// </summary>
        private void TimerEventProcessor(Object sender, EventArgs e) {
            timer?.Stop();
            if (bStop) {
                return;
            }
            this.DoStart();
        }

        /// <summary>
        /// Int32.MinValue marks "no override": only a positive value replaces the timer interval.
        /// The call also clears the stop flag.
        /// </summary>
        public void StartBackgroundWorker(int interval = Int32.MinValue) {
            this.bStop = false;
            if (interval > 0) timer.Interval = interval;
            // When a run is already in progress, its completion handler re-arms the timer, so
            // nothing more is needed here.
            if (this.bw.IsBusy) return;
            timer?.Stop();
            DoStart();
        }

        /// <summary>
        /// Called from StartBackgroundWorker and from timer ticks. The IsBusy check matters because
        /// RunWorkerAsync throws InvalidOperationException while the worker is running.
        /// </summary>
        private void DoStart() {
            Logger.LogLine(LogLevel.DEBUG, string.Format("{0} DoStart IN", this.GetType().Name));
            if (bw?.IsBusy == true) {
                return;
            }
            DateTime lastCheckDateTime = this.GetLastCheckDateTime();
            DateTime now = DateTime.Now;
            double milliseconds = now.Subtract(lastCheckDateTime).TotalMilliseconds;
            Logger.LogLine(LogLevel.ERROR, string.Format("{0} {1}, dtLast={2}, dtNow={3}, subtract={4}", 
                this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, 
                lastCheckDateTime.ToString(), now.ToString(), milliseconds));
            // Sends only when a week has passed since the last check; otherwise the timer is set
            // to fire when the week is up.
            if (milliseconds >= DEFAULT_INTERVAL) {
                bw?.RunWorkerAsync();
            } else if (timer != null) {
                // A negative elapsed time, meaning the stored time is in the future, resets the
                // wait to a full week rather than sending at once.
                timer.Interval = milliseconds < 0 ? DEFAULT_INTERVAL : DEFAULT_INTERVAL - (int)milliseconds;
                timer.Start();
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. Any exception ends the loop for the remaining monitors,
        /// and RunWorkerCompleted still fires afterwards.
        /// </summary>
        private void bw_DoWork(object sender, DoWorkEventArgs e) {
            if (bStop) {
                return;
            }
            try {
                MonitorInfo[] miArray = MISCEX.GetMonitorInfos();
                if (miArray == null) return;
                foreach (MonitorInfo mi in miArray) {
                    if (mi == null) {
                        continue;
                    }
                    string DisplayResolution = GetCurrentDsiplayResolution(mi);
                    string rate = GetRefreshRate(mi);
                    string ExtendedMode = GetExtendedMode(mi);
                    string text_app_size = GetText_app_size(mi);
                    string Orientation = GetOrientation(mi);
                    string ProjectionModeEntry = GetProjectionMode(mi);
                    string SmartHDR = GetSmartHDR(mi);
                    string AdapterName = GetAdapterName(mi);
                    string AdapterStrings = GetAdapterStrings(mi);
                    string MonitorName = GetMonitorName(mi);
                    string MaxDsiplayResolution = GetMaxDsiplayResolution(mi);
                    string ActiveInputSource = GetActiveInputSource(mi);
                    // Each monitor is reported as its own DisplayInformation_Status event, with
                    // every field already converted to a string.
                    MISCEX.TelemetrySend(EventTag.DisplayInformation_Status, new TelemEventData.DisplayInformation(mi) {
                        CurrentDisplayResolution = DisplayResolution,
                        RefreshRate = rate,
                        ExtendedMode = ExtendedMode,
                        Text_app_size = text_app_size,
                        Orientation = Orientation,
                        ProjectionMode = ProjectionModeEntry,
                        SmartHDR = SmartHDR,
                        AdapterName = AdapterName,
                        AdapterStrings = AdapterStrings,
                        MonitorName = MonitorName,
                        MaxDisplayResolution = MaxDsiplayResolution,
                        ActiveInputSource = ActiveInputSource
                    });
                }
            } catch (Exception ex) {
                Logger.LogLine(LogLevel.ERROR, string.Format("{0} {1} exception, e = {2}", this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message));
            }
        }

        /// <summary>
        /// This and GetRefreshRate build the same Resolution from the monitor's current mode.
        /// modeNum is -1 because the value is not a mode-list entry, and only the formatting call
        /// differs.
        /// </summary>
        private string GetCurrentDsiplayResolution(MonitorInfo info) {
            DEVMODE dv = DorreTia.Utility.MISCLibrary.GetCurrentDsiplayResolution(info);
            Resolution res = new Resolution();
            res.modeNum = -1;
            res.frequency = dv.dmDisplayFrequency;
            res.width = dv.dmPelsWidth;
            res.height = dv.dmPelsHeight;
            return res.ToResolutionString();
        }

        private string GetRefreshRate(MonitorInfo info) {
            DEVMODE dv = DorreTia.Utility.MISCLibrary.GetCurrentDsiplayResolution(info);
            Resolution res = new Resolution();
            res.modeNum = -1;
            res.frequency = dv.dmDisplayFrequency;
            res.width = dv.dmPelsWidth;
            res.height = dv.dmPelsHeight;
            return res.ToFrequencyString();
        }

        private string GetExtendedMode(MonitorInfo info) {
            string ExtendedMode = "";
            try {
                // Returns "on" or "off". The empty string means the setting could not be read.
                ExtendedMode = DorreTia.Utility.DDMMonitorSettings.getProjectInExtend(info.name, info.ServiceTag) ? "on" : "off";
            } catch (Exception ex) {
                Logger.LogLine(LogLevel.ERROR, string.Format("{0} {1} exception, e = {2}", this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message));
            }
            return ExtendedMode;
        }

        private string GetText_app_size(MonitorInfo info) {
            return DorreTia.Data.TelemEventData.GetStringScaleFactor(info);
        }

        private string GetOrientation(MonitorInfo info) {
            string Orientation = "Horizontal";
            DorreTia.Utility.DisplayConfigStructure.DisplayConfigRotation rotation = new CLI().ReadOSOrientation(info);
            // Both portrait rotations (VERTICAL and VERTICAL_180) map to "Portrait". Every other
            // value, including the flipped landscape one, stays "Horizontal".
            switch (rotation)
            {
                case DorreTia.Utility.DisplayConfigStructure.DisplayConfigRotation.VERTICAL:
                case DorreTia.Utility.DisplayConfigStructure.DisplayConfigRotation.VERTICAL_180:
                    Orientation = "Portrait";
                    break;
            }
            return Orientation;
        }

        private string GetProjectionMode(MonitorInfo info) {
            DorreTia.Utility.DisplayConfigStructure.DisplayConfigTopologyId mode = MISCEX.GetProjectionMode(info);
            // Enum.GetName returns null for a value that is not a defined member of the topology
            // enum.
            return Enum.GetName(typeof(DorreTia.Utility.DisplayConfigStructure.DisplayConfigTopologyId), mode);
        }

        private string GetSmartHDR(MonitorInfo info) {
            string SmartHDR = "";
            try {
                // Reads the monitor's current value for this control and translates it through the
                // SHDRName table. The result stays empty when the value has no entry or the read
                // fails.
                int index = info.vcpValues.GetGamingWidgetsControls(0x4f).Now;//read Gaining HDR setting: 0x4f:Smart-HDR
                if (DorreTia.Utility.GamingStructure.SHDRName.ContainsKey(index)) {
                    SmartHDR = DorreTia.Utility.GamingStructure.SHDRName[index];
                }
            } catch (Exception ex) {
                Logger.LogLine(LogLevel.ERROR, string.Format("{0} {1} exception, e = {2}", this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message));
            }
            return SmartHDR;
        }
        private string GetAdapterName(MonitorInfo info) {
            // The WMI query ignores the monitor argument, and the using block disposes the
            // searcher even when returning from inside the loop.
            using (var searcher = new ManagementObjectSearcher("select * from Win32_VideoController"))
            {
                foreach (ManagementObject obj in searcher.Get())
                {
                    // The first video controller the query returns supplies the name. An empty
                    // string is returned only when the query yields none.
                    return (string)obj["Name"];
                }
            }
            return "";
        }

        private string GetAdapterStrings(MonitorInfo info) {
            return GetAdapterName(info);
        }

        private string GetMonitorName(MonitorInfo info) {
            if (info != null) {
                // DeviceString is reported as the monitor name.
                return info.DeviceString;
            } else {
                return "";
            }
        }

        private string GetMaxDsiplayResolution(MonitorInfo info) {
            string res = DorreTia.Data.TelemEventData.GetMaxResolution(info);
            return res;
        }

        private string GetActiveInputSource(MonitorInfo info) {
            string video = "";
            CLI cli = new CLI();
            // ReadActiveInput fills the string through ref, so it stays empty if the read sets
            // nothing.
            cli.ReadActiveInput(info, ref video);
            return video;
        }

        /// <summary>
        /// Bypasses the weekly check and sends right away. The completion handler then records now
        /// as the last check, which restarts the weekly countdown.
        /// </summary>
        internal void OnDisplaySettingsChanged() {
            Logger.LogLine(LogLevel.DEBUG, string.Format("{0} OnDisplaySettingsChanged IN", this.GetType().Name));
            // Skips when a run is in progress, since RunWorkerAsync would throw on a busy worker.
            if (bw?.IsBusy == true) return;
            bw?.RunWorkerAsync();
        }
    }
}
