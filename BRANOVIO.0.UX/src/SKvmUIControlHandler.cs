/*
 * Connects the network KVM engine's events to the desktop UI. A lazily created single instance
 * subscribes to the engine's start, stop, notification, identify, security and service-status
 * events in its constructor, while the download, file-overwrite, cluster, hotkey and
 * session-switch handlers are attached only between a start and a stop event. The identify,
 * file-overwrite, security and service-status handlers marshal onto the WPF dispatcher before
 * touching windows or toasts. Notifications either show at once through a shared debounce timer
 * or, when toasts cannot be shown yet, wait in a de-duplicated queue that is polled every half
 * second and cleared on session lock. Hotkey changes are checked first, then the old registrations
 * are removed and the new ones are sent to the WinForms side.
 */
using DorreTia.Communication;
using BRANOVIO._0_UX.DorreTia.Utility;
using BRANOVIO._0_UX.UI.UIComponent.NetworkKVM;
using BRANOVIO._0_UX.UIComponent;
using BRANOVIO._0_UX.ViewPage.NetworkKVM;
using DDMextension;
using DDMExtension.DDMHandler;
using DDMextension.FormUI;
using DDMextension.Utility;
using DDMExtension.Utility;
using DdmCommon;
using DorreTia;
using DorreTia.Data;
using DorreTia.UISetting;
using DorreTia.Utility;
using Microsoft.Win32;
using SeamlessKVM;
using SeamlessKVM.Common;
using SeamlessKVM.Common.Proto;
using SeamlessKVM.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Interop;
using RECT = System.Drawing.Rectangle;
using Timer = System.Timers.Timer;

namespace BRANOVIO._0_UX {
    /// <summary>
    /// Event sink for SKvmControl. _padlock guards singleton creation and the started/stopped
    /// wiring, and it is also taken around the toast calls inside debounced actions.
    /// </summary>
    class SKvmUIControlHandler : IUIControlHandler {
        private static SKvmUIControlHandler INSTANCE = null;
        private static readonly object _padlock = new object();
        /// <summary>
        /// PIN window currently on screen; it is closed before a new one opens and whenever the PIN
        /// is hidden or forbidden.
        /// </summary>
        private Window _showPinWindow = null;
        /// <summary>
        /// One timer is shared by every Debounce caller, so a recent debounced toast from any
        /// caller suppresses the actions of the others until it expires.
        /// </summary>
        private Timer _debounceTimer = null;

        /// <summary>
        /// One identify form per monitor slot, at most four. They are static so that each new
        /// identify event can close the form left by the previous one.
        /// </summary>
        public static System.Windows.Forms.Form ShowMonitorID1 = null;
        public static System.Windows.Forms.Form ShowMonitorID2 = null;
        public static System.Windows.Forms.Form ShowMonitorID3 = null;
        public static System.Windows.Forms.Form ShowMonitorID4 = null;

        /// <summary>
        /// Creates the instance on first call under _padlock, so concurrent first calls still get
        /// one object. The instance uses the shared MonitorLocationUtils.
        /// </summary>
        public static SKvmUIControlHandler GetInstance() {
            lock (_padlock) {
                if (INSTANCE == null) {
                    Logger.LogLine(LogLevel.INFO, "New SKvmUIControlHandler");
                    INSTANCE = new SKvmUIControlHandler(MonitorLocationUtils.GetInstance());
                }
                return INSTANCE;
            }
        }

        /// <summary>
        /// Whether this PC is in an online network KVM session.
        /// </summary>
        public bool IsSessionOnline() => SKvmControl.GetInstance()?.IsOnline() ?? false;

        /// <summary>
        /// Whether Windows waits for a restart to finish its updates (then the session may end).
        /// </summary>
        public bool IsRebootRequired()
        {
            // OpenSubKey returns null when the key is absent, so the key's mere presence is the
            // answer; the using declaration disposes it when the method returns.
            using var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update\RebootRequired");
            return key != null;
        }

        /// <summary>
        /// Used by ShowPinPage to read the MainMenu window's bounds and to build the PIN window.
        /// </summary>
        private DDMextension.Utility.IMonitorLocationUtils _IMonitorLocationUtils;
        /// <summary>
        /// The constructor is public, so each instance built here subscribes its own handlers to
        /// the engine; GetInstance keeps the app to one. Field initializers, including the null
        /// session-switch handler, run before this body, so the delegate created in
        /// InitializeUIComponent is kept.
        /// </summary>
        public SKvmUIControlHandler(DDMextension.Utility.IMonitorLocationUtils monitorLocationUtils) {
            InitializeUIComponent();
            _IMonitorLocationUtils = monitorLocationUtils;
        }

        /// <summary>
        /// _started makes start and stop idempotent. Repeated start events do not subscribe twice,
        /// and a stop without a prior start never touches the null downloadProgress.
        /// </summary>
        private bool _started = false;
        private DownloadProgress downloadProgress = null;
        /// <summary>
        /// Subscribes the six always-on engine events. It creates the session-switch delegate
        /// without attaching it, and stores it so the very same delegate is added in OnSKvmStarted
        /// and removed in OnSKvmStopped. Always returns true.
        /// </summary>
        public bool InitializeUIComponent() {
            SKvmControl.GetInstance().Started += OnSKvmStarted;
            SKvmControl.GetInstance().Stopped += OnSKvmStopped;
            SKvmControl.GetInstance().Notified += SKvm_Notification;
            SKvmControl.GetInstance().Identify += OnSKvmIdentify;
            SKvmControl.GetInstance().SecurityUpdated += SKvm_SecurityUpdated;
            SKvmControl.GetInstance().ServiceStatusUpdated += SKvm_ServiceStatusUpdated;
            SKvm_SessionSwitchEventHandler = new SessionSwitchEventHandler(OnSessionSwitch);
            return true;
        }

        /// <summary>
        /// Links the progress window both ways: engine progress updates the window, and UI progress
        /// changes go back to the engine. Then it attaches the per-session handlers, including
        /// SystemEvents.SessionSwitch.
        /// </summary>
        private void OnSKvmStarted(object sender, EventArgs e) {
            lock (_padlock) {
                if (_started == true) return;

                downloadProgress = new DownloadProgress();
                // Closing is disabled here and re-enabled in OnSKvmStopped just before the window
                // is closed from outside.
                downloadProgress.CloseDisable();
                SKvmControl.GetInstance().FileDownloading += downloadProgress.Update;
                downloadProgress.DownloadProgressChanged += SeamlessKVM.SKvmControl.GetInstance().OnDownloadProgressChangedFromUI;
                SKvmControl.GetInstance().FileOverwritePrompt += SKvm_FileOverwritePrompt;
                SKvmControl.GetInstance().ClusterStatusUpdated += SKvm_ClusterStatusUpdated;
                SKvmControl.GetInstance().HotkeyChanged += SKvm_HotkeyChanged;
                SKvmControl.GetInstance().HotkeyChangedWithoutSyncHotkey += SKvm_HotkeyChangedWithoutSyncHotkey;

                SystemEvents.SessionSwitch += SKvm_SessionSwitchEventHandler;
                _started = true;
            }
        }

        /// <summary>
        /// Undoes OnSKvmStarted. The handlers that refer to downloadProgress are removed before the
        /// window is re-enabled, closed and set to null, so no late progress update reaches a
        /// closed window.
        /// </summary>
        private void OnSKvmStopped(object sender, EventArgs e) {
            lock (_padlock) {
                if (_started == false) return;

                downloadProgress.DownloadProgressChanged -= SeamlessKVM.SKvmControl.GetInstance().OnDownloadProgressChangedFromUI;
                SKvmControl.GetInstance().FileDownloading -= downloadProgress.Update;
                SKvmControl.GetInstance().FileOverwritePrompt -= SKvm_FileOverwritePrompt;

                downloadProgress.CloseEnable();
                downloadProgress.CloseFromOutside();
                downloadProgress = null;
                SKvmControl.GetInstance().ClusterStatusUpdated -= SKvm_ClusterStatusUpdated;

                SKvmControl.GetInstance().HotkeyChanged -= SKvm_HotkeyChanged;
                SKvmControl.GetInstance().HotkeyChangedWithoutSyncHotkey -= SKvm_HotkeyChangedWithoutSyncHotkey;

                SystemEvents.SessionSwitch -= SKvm_SessionSwitchEventHandler;
                _started = false;
            }
        }
        /// <summary>
        /// Shows the local client's display position on every monitor, up to four.
        /// </summary>
        private void OnSKvmIdentify(object sender, SKvmStatusForUi status) {
            List<ScreenInfo> monitor1 = new MonitorUtilities().GetAllScreenInfo();
            int monitorCnt = monitor1.Count;
            // Stays 0 when no client in the status is marked local.
            int identifymonitorid = 0;
            foreach (var client in status.Clients) {
                if (client.IsLocal == true) {
                    identifymonitorid = client.MultipleDisplaysPosition;
                    break;
                }
            }

            // Invoke blocks the engine thread until the forms exist. Each slot whose index is
            // below the monitor count has its old form closed and replaced. With three monitors,
            // slots 1 to 3 get new forms for screen indexes 0, 1 and 2, and slot 4 keeps whatever
            // it held. Monitors beyond the fourth get no form.
            Application.Current.Dispatcher.Invoke(() => {
                if (monitorCnt >= 1) {
                    if (ShowMonitorID1 != null) {
                        ShowMonitorID1.Close();
                    }
                    ShowMonitorID1 = new ShowNetworkKvmID(identifymonitorid, 0);
                    ShowMonitorID1.Visible = true;
                    ShowMonitorID1.Show();
                }
                if (monitorCnt >= 2) {
                    if (ShowMonitorID2 != null) {
                        ShowMonitorID2.Close();
                    }
                    ShowMonitorID2 = new ShowNetworkKvmID(identifymonitorid, 1);
                    ShowMonitorID2.Visible = true;
                    ShowMonitorID2.Show();
                }
                if (monitorCnt >= 3) {
                    if (ShowMonitorID3 != null) {
                        ShowMonitorID3.Close();
                    }
                    ShowMonitorID3 = new ShowNetworkKvmID(identifymonitorid, 2);
                    ShowMonitorID3.Visible = true;
                    ShowMonitorID3.Show();
                }
                if (monitorCnt >= 4) {
                    if (ShowMonitorID4 != null) {
                        ShowMonitorID4.Close();
                    }
                    ShowMonitorID4 = new ShowNetworkKvmID(identifymonitorid, 3);
                    ShowMonitorID4.Visible = true;
                    ShowMonitorID4.Show();
                }
            });
        }

        /// <summary>
        /// Opens one NetworkKvmShowId window per entry in ALLScreens. MonitorHandle_info is indexed
        /// with the same counter, so it needs at least as many entries as ALLScreens, or the loop
        /// throws IndexOutOfRangeException.
        /// </summary>
        private void MonitorShowId() {
            global::DorreTia.Monitor.DEVMODE[] _ALLScreens = global::DorreTia.Monitor.ClassMonitorControllerBase.ALLScreens.ToArray();
            int m_MonitorCount = global::DorreTia.Monitor.ClassMonitorControllerBase.ALLScreens.ToArray().Length;
            global::DorreTia.Monitor.ClassMonitorControllerBase.MonitorInfoEx[] _MonitorInfo = global::DorreTia.Monitor.ClassMonitorControllerBase.GetInstance().MonitorHandle_info.ToArray();
            for (int i = 0; i < m_MonitorCount; i++) {
                int Monitor_left = _MonitorInfo[i].rcMonitor.left;
                int Monitor_right = _MonitorInfo[i].rcMonitor.right;
                int Monitor_top = _MonitorInfo[i].rcMonitor.top;
                int Monitor_bottom = _MonitorInfo[i].rcMonitor.bottom;
                NetworkKvmShowId ShowMonitorId = new NetworkKvmShowId();
                ShowMonitorId.Show();
            }
        }
        private void SKvm_FileOverwritePrompt(object sender, SeamlessKVM.Common.SKvmFileOverwritePromptArg arg) {
            // Invoke with a modal dialog keeps the engine's thread blocked until the user decides,
            // so arg.Result already holds the choice when the event raiser continues.
            Application.Current.Dispatcher.Invoke(() => // please don't use BeginInvoke here (windows will stack in wrong order when bidirectional transfering)
            {
                Logger.LogLine(LogLevel.INFO, "Start NetworkKvmFileOverwritePrompt(" + arg.DestPath + ")");
                NetworkKvmFileOverwritePrompt prompt = new NetworkKvmFileOverwritePrompt(arg);
                prompt.ShowDialog();
                arg.Result = prompt.Arg.Result;
            }, System.Windows.Threading.DispatcherPriority.Normal);
        }

        /// <summary>
        /// Routes a notification key. Nothing is shown when personalization turns notifications off
        /// (a null setting counts as on). The toast shows immediately when ToastHandler reports it
        /// can. Otherwise the shell's notification state decides between queueing and dropping the
        /// key.
        /// </summary>
        private void SKvm_Notification(object sender, string keynotice) {
            // Handle notification
            PersonalizeSetting config = ClassPersonalizeSetting.GetInstance().GetPersonalizeSetting();
            if (config != null && !config.bNotification) {
                Logger.LogLine(LogLevel.DEBUG, $"Disabled personalize setting notification");
            }
            else if (ToastHandler.IsShowStateAviable()) {
                ShowNotification(keynotice);
            }
            else {
                QUERY_USER_NOTIFICATION_STATE state = getSHQueryUserNotificationStateIsACCEPTS();
                // Only QUNS_APP and QUNS_NOT_PRESENT queue the key. Busy, full-screen,
                // presentation, quiet-time and even accepts-notifications states drop it with a
                // debug log.
                if (state == QUERY_USER_NOTIFICATION_STATE.QUNS_APP
                  || state == QUERY_USER_NOTIFICATION_STATE.QUNS_NOT_PRESENT) {
                    EnqueueNotification(keynotice);
                }
                else {
                    Logger.LogLine(LogLevel.DEBUG, $"Not allowed user notification state, {state}");
                }
            }
        }

        /// <summary>
        /// Turns a notification key into a toast. If the key names a ToastMsg member, that value is
        /// used; otherwise the key text itself becomes the message with an empty title.
        /// </summary>
        private void ShowNotification(string keynotice) {
            string _title = "";
            string _notice = "";
            ToastMsg enumNotice;
            if (!Enum.TryParse(keynotice, out enumNotice))
                enumNotice = ToastMsg.NONE;

            // These keys are looked up as localized strings. Below, ResumeFail still maps to the
            // stopped-error toast, and a key that parsed as a ToastMsg still uses enumNotice.
            if (keynotice == "ERRContentTransferDisable" || keynotice == "ERRContentTransferDisable"
                || keynotice == "ERRClipboardSizeExceed" || keynotice == "NetworkKVMClusterRemovedByTimestamps"
                || keynotice == "ResumeFail") {
                _notice = LanguageLibrary.FindResourceString(keynotice);
            }
            else if (keynotice == "NetworkKVMServiceWait" || keynotice == "NetworkKVMServiceStarted"
                || keynotice == "NetworkKVMNotificationResume") {
                ToastHandler.GetInstance().ShowToast(ToastTitle.NORMAL, enumNotice);
                return;
            }
            else {
                _notice = keynotice;
            }
            // The toast goes through the shared 500 ms debounce. If the shared timer from an
            // earlier debounced call is still running, this toast is dropped.
            Debounce(500, () => {
                lock (_padlock) {
                    if (keynotice == "ResumeFail") {
                        ToastHandler.GetInstance().ShowToast(ToastTitle.ERROR, ToastMsg.ERRSETTINGNetworkKVMStopped);
                    }
                    else if (enumNotice != ToastMsg.NONE) {
                        ToastHandler.GetInstance().ShowToast(ToastTitle.NORMAL, enumNotice);
                    }
                    else {
                        ToastHandler.GetInstance().ShowToast(_title, _notice);
                    }
                }
            });
        }

        /// <summary>
        /// Works as a leading-edge throttle: the action is dispatched only when no timer exists,
        /// and every call restarts the timer. With 500 ms, calls at 0, 300 and 700 ms dispatch only
        /// the first action, because each restart pushes expiry to 800 and then 1200 ms. A call
        /// after 1200 ms dispatches again.
        /// </summary>
        private void Debounce(double interval, Action action) {
            lock (this) {
                if (_debounceTimer == null) {
                    _debounceTimer = new Timer(interval);
                    _debounceTimer.AutoReset = false;
                    // With AutoReset false the timer fires once. Clearing the field lets the next
                    // call's action through.
                    _debounceTimer.Elapsed += (object o, ElapsedEventArgs e) => {
                        _debounceTimer.Stop();
                        _debounceTimer.Close();
                        _debounceTimer = null;
                    };
                    // BeginInvoke returns at once, so the action runs later on the UI thread,
                    // outside this lock.
                    Application.Current.Dispatcher.BeginInvoke(action);
                }
                _debounceTimer.Stop();
                _debounceTimer.Start();
            }
        }

        /// <summary>
        /// Polls the queue every 500 ms while it holds keys. It is created by EnqueueNotification
        /// and disposed when the queue empties, the retries run out or the session locks.
        /// </summary>
        private Timer _notificationTimer = null;
        /// <summary>
        /// Counts the remaining polls in which toasts were unavailable. At 30 polls of 500 ms, a
        /// queue waits roughly 15 seconds before it is discarded.
        /// </summary>
        private int _notificationRetryCount = 0;
        /// <summary>
        /// While true, new keys are queued but the timer is not started.
        /// </summary>
        private bool _sessionLocked = false;
        /// <summary>
        /// Holds each key once, in arrival order.
        /// </summary>
        private List<string> _notificationQueue = new List<string>();
        private SessionSwitchEventHandler SKvm_SessionSwitchEventHandler = null;

        /// <summary>
        /// Locking discards the queue and its timer, so notifications raised before a lock are
        /// never shown after it. Unlocking restarts a timer only if one exists; after a lock, that
        /// can only be a timer EnqueueNotification created while the session was locked.
        /// </summary>
        private void OnSessionSwitch(object sender, SessionSwitchEventArgs e) {
            switch (e.Reason) {
                case SessionSwitchReason.SessionLock:
                    Logger.LogLine(LogLevel.DEBUG, $"Stop notification timer while session locked");
                    _sessionLocked = true;
                    _notificationTimer?.Stop();
                    _notificationTimer?.Close();
                    _notificationTimer = null;
                    _notificationQueue.Clear();
                    break;
                case SessionSwitchReason.SessionUnlock:
                    _sessionLocked = false;
                    if (_notificationTimer != null) {
                        Logger.LogLine(LogLevel.DEBUG, $"Start notification timer while session unlocked");
                        _notificationTimer.Stop();
                        _notificationTimer.Start();
                    }
                    break;
            }
        }

        /// <summary>
        /// Windows shell call reporting whether the user can currently receive notifications; the
        /// enum below mirrors the Windows QUERY_USER_NOTIFICATION_STATE values.
        /// </summary>
        [DllImport("shell32.dll", SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        static extern int SHQueryUserNotificationState(out QUERY_USER_NOTIFICATION_STATE pquns);
        private enum QUERY_USER_NOTIFICATION_STATE {
            QUNS_NOT_PRESENT = 1,
            QUNS_BUSY = 2,
            QUNS_RUNNING_D3D_FULL_SCREEN = 3,
            QUNS_PRESENTATION_MODE = 4,
            QUNS_ACCEPTS_NOTIFICATIONS = 5,
            QUNS_QUIET_TIME = 6,
            QUNS_APP = 7
        }

        /// <summary>
        /// Returns the shell's state. If the call throws, QUNS_NOT_PRESENT is returned, which
        /// SKvm_Notification treats as a reason to queue.
        /// </summary>
        private QUERY_USER_NOTIFICATION_STATE getSHQueryUserNotificationStateIsACCEPTS() {
            try {
                QUERY_USER_NOTIFICATION_STATE state;
                SHQueryUserNotificationState(out state);
                return state;
            }
            catch (Exception e) {
                Logger.LogLine(LogLevel.DEBUG, $"getSHQueryUserNotificationStateIsACCEPTS error:" + e.Message);
                return QUERY_USER_NOTIFICATION_STATE.QUNS_NOT_PRESENT;
            }
        }

        /// <summary>
        /// Adds a key to the queue and restarts the 500 ms wait. A key already queued is ignored
        /// and does not restart the timer. Any exception is logged and the key is lost.
        /// </summary>
        private void EnqueueNotification(string keynotice) {
            try {
                if (_notificationTimer == null) {
                    _notificationTimer = new Timer(500);
                    _notificationTimer.AutoReset = false;
                    // Each tick shows and removes the oldest key if toasts are available, and
                    // otherwise spends one retry. The timer re-arms only while keys remain and
                    // retries are left; otherwise it disposes itself and clears the queue,
                    // dropping anything still waiting.
                    _notificationTimer.Elapsed += (object o, ElapsedEventArgs e) => {
                        if (ToastHandler.IsShowStateAviable() == true) {
                            var firstNotice = _notificationQueue.FirstOrDefault();
                            if (!string.IsNullOrEmpty(firstNotice)) {
                                Logger.LogLine(LogLevel.DEBUG, $"Dequeue notification [" + firstNotice + "]");
                                ShowNotification(firstNotice);
                                _notificationQueue.RemoveAt(0);
                            }
                        }
                        else {
                            _notificationRetryCount--;
                        }

                        _notificationTimer?.Stop();
                        if (_notificationQueue.Count > 0 && _notificationRetryCount > 0) {
                            _notificationTimer?.Start();
                        }
                        else {
                            Logger.LogLine(LogLevel.DEBUG, $"Notification timer stopped");
                            _notificationTimer?.Close();
                            _notificationTimer = null;
                            _notificationQueue.Clear();
                        }
                    };
                    // Set only when a new timer is created, so keys added to a running timer share
                    // the retries that remain.
                    _notificationRetryCount = 30;
                    Logger.LogLine(LogLevel.DEBUG, $"Notification timer initialized");
                }

                if (!_notificationQueue.Contains(keynotice)) {
                    Logger.LogLine(LogLevel.DEBUG, $"Enqueue notification [" + keynotice + "]");
                    _notificationQueue.Add(keynotice);
                    // Stop then Start restarts the 500 ms interval, so a burst of new keys
                    // postpones the first poll until 500 ms after the last one.
                    _notificationTimer.Stop();
                    if (!_sessionLocked) {
                        Logger.LogLine(LogLevel.DEBUG, $"Notification timer started");
                        _notificationTimer.Start();
                    }
                }
            }
            catch (Exception ex) {
                Logger.LogLine(LogLevel.DEBUG, $"Enqueue notification " + keynotice + " failed, " + ex.Message);
            }
        }

        private void SKvm_SecurityUpdated(object sender, SKvmSecurityForUi security) {
            // Maps each security action to a UI reaction on the dispatcher without blocking the
            // engine; actions not listed do nothing.
            Application.Current.Dispatcher.BeginInvoke(new Action(delegate {
                if (security.Action == SKvmSecurityForUi.SecurityAction.ShowPIN) {
                    ShowPinPage(security.PinCode);
                }
                else if (security.Action == SKvmSecurityForUi.SecurityAction.HidePIN) {
                    HidePinPage();
                }
                else if (security.Action == SKvmSecurityForUi.SecurityAction.ForbidPIN) {
                    ForbidPinPage(security.AllowTime);
                }
                else if (security.Action == SKvmSecurityForUi.SecurityAction.UDPFlood) {
                    ForbidUDPPage(security.AllowTime);
                }
                else if (security.Action == SKvmSecurityForUi.SecurityAction.WarningKeyExpired) {
                    KeyExpiredWarningPage(security.AllowTime);
                }
                else if (security.Action == SKvmSecurityForUi.SecurityAction.KeyExpired) {
                    KeyExpiredPage(security.AllowTime);
                }
            }), System.Windows.Threading.DispatcherPriority.Normal);
        }

        /// <summary>
        /// Replaces any open PIN window. The page is stored on FormHandler before the PIN is
        /// parsed, so a non-numeric PIN leaves the page created but no window shown.
        /// </summary>
        private void ShowPinPage(string pinCodeStr) {
            // Close exist pin window
            _showPinWindow?.Close();

            // Prepare NetworkKvmShowPinPage
            FormHandler.GetInstance().NetworkKvmShowPinPage = new NetworkKvmShowPinPage();
            NetworkKvmShowPinPage page = FormHandler.GetInstance().NetworkKvmShowPinPage;
            if (int.TryParse(pinCodeStr, out int pinCode)) {
                page.SetPIN(pinCode);
            }
            else {
                Logger.LogLine("[NetworkKVM] Failed to parse security password, can't show PIN", LogLevel.INFO);
                return;
            }

            // Ensure the application DPI is the same as the monitor for current device
            float uiScale = FormHandler.GetInstance().FullUIForm.curDPI;
            // A curDPI of -1 is treated as not yet known; showing the full UI once sets it before
            // the PIN window is placed.
            if (uiScale == -1) {
                FormHandler.GetInstance().FullUIForm.FullUIShow();
                uiScale = FormHandler.GetInstance().FullUIForm.curDPI;
            }

            // Other CustomWindow and CustomWindowRepositionScreen windows are closed so the PIN
            // window is the only one of these open.
            foreach (Window w in Application.Current.Windows) {
                string typeName = w.GetType().Name;
                if (typeName.Equals("CustomWindow") || typeName.Equals("CustomWindowRepositionScreen")) {
                    w.Close();
                }
            }
            
            // Prepare CustomWindow
            var NetworkKvmShowPinWindow = new CustomWindow(_IMonitorLocationUtils);
            // Falls back to a basic-size rectangle at the origin when no MainMenu window exists.
            // Otherwise the PIN window takes the MainMenu bounds and that window as its owner.
            RECT parentRect = new RECT(0, 0, UI.UISetting.BasicUIWidth, UI.UISetting.BasicUIHeight);
            foreach (Window w in Application.Current.Windows) {
                string typeName = w.GetType().Name;
                if (typeName.Equals("MainMenu")) {
                    IWindowWrapper wrapper = new NKVMWindowWrapper(w);
                    parentRect = _IMonitorLocationUtils.GetWindowRect(wrapper);
                    NetworkKvmShowPinWindow.Owner = w;
                    break;
                }
            }
            NetworkKvmShowPinWindow.AllowsTransparency = true;
            NetworkKvmShowPinWindow.WindowStyle = WindowStyle.None;
            NetworkKvmShowPinWindow.Background = MISC.GetCustomWindowProperBackground(System.Windows.Media.Color.FromArgb(255, 40, 45, 50));
            NetworkKvmShowPinWindow.PageContent = page;
            _showPinWindow = NetworkKvmShowPinWindow;

            // NOTE: We do not use the new application DPI if user have pressed Tray > Show, since the Show event occurred before configuring the application DPI
            NetworkKvmShowPinWindow.MoveThisWindow(parentRect);
            NetworkKvmShowPinWindow.Resize();

            // Show CustomWindow
            NetworkKvmShowPinWindow.Topmost = true;
            NetworkKvmShowPinWindow.Show();

            NkvmWinMgr winMgr = new NkvmWinMgr();
            winMgr.Show();
        }

        private void HidePinPage() {
            _showPinWindow?.Close();
        }

        /// <summary>
        /// Closes the PIN window and sends the two telemetry events. The limit toast then goes
        /// through the shared debounce with a 1500 ms window, so a recently debounced toast
        /// suppresses it, and repeated forbid events within the window show only one toast.
        /// </summary>
        private void ForbidPinPage(DateTime nextTime) {
            HidePinPage();
            // Send telemetry when pin attempts exceed limit
            DDMExtension.DDMHandler.DDMHandler.GetInstance().TelemetryHandler.Send(EventTag.NetworkKVM, new TelemEventData.NetworkKVM() { Event = "ExceedPINTrial" });
            // Send telemetry when system locked (tentative solution)
            DDMExtension.DDMHandler.DDMHandler.GetInstance().TelemetryHandler.Send(EventTag.NetworkKVM, new TelemEventData.NetworkKVM() { Event = "Lock" });
            Debounce(1500, () => {
                lock (_padlock) {
                    ToastHandler.GetInstance().ShowToast(ToastTitle.ERROR, ToastMsg.NetworkKVMPINAttemptExceedLimit);
                }
            });
        }

        /// <summary>
        /// Same sequence as ForbidPinPage, with the UDP flood telemetry event and toast.
        /// </summary>
        private void ForbidUDPPage(DateTime nextTime) {
            HidePinPage();
            // Send telemetry when UDP attack
            DDMExtension.DDMHandler.DDMHandler.GetInstance().TelemetryHandler.Send(EventTag.NetworkKVM, new TelemEventData.NetworkKVM() { Event = "UDPFlood" });
            // Send telemetry when system locked (tentative solution)
            DDMExtension.DDMHandler.DDMHandler.GetInstance().TelemetryHandler.Send(EventTag.NetworkKVM, new TelemEventData.NetworkKVM() { Event = "Lock" });
            Debounce(1500, () => {
                lock (_padlock) {
                    ToastHandler.GetInstance().ShowToast(ToastTitle.ERROR, ToastMsg.NetworkKVMUDPFlood);
                }
            });
        }
        /// <summary>
        /// Fills the xxx placeholder in the localized warning with the date in day/month/year form;
        /// a missing resource gives an empty string. This runs on the UI thread via
        /// SKvm_SecurityUpdated and is not debounced.
        /// </summary>
        private void KeyExpiredWarningPage(DateTime nextTime) {
            string expiredDateWarning = LanguageLibrary.FindResourceString("NetworkKvmKeyExpiredWarning") ?? "";
            expiredDateWarning = expiredDateWarning?.Replace("xxx", nextTime.ToString("dd/MM/yyyy"));
            ToastHandler.GetInstance().ShowToast(ToastTitle.ERROR, ToastMsg.NetworkKVMKeyExpiredWarning, expiredDateWarning);
        }
        private void KeyExpiredPage(DateTime nextTime) {
            ToastHandler.GetInstance().ShowToast(ToastTitle.NORMAL, ToastMsg.NetworkKVMSecurityFinishExpiryConfig);
        }

        private void SKvm_ServiceStatusUpdated(object sender, SKvmServiceStatusForUi status) {
            // Only Connected and Locked produce toasts; other statuses are ignored.
            Application.Current.Dispatcher.BeginInvoke(new Action(delegate {
                if (status.Status == SKvmServiceStatusForUi.ServiceStatus.Connected) {
                    ToastHandler.GetInstance().ShowToast(ToastTitle.NORMAL, ToastMsg.NetworkKVMIsConnected);
                } else if (status.Status == SKvmServiceStatusForUi.ServiceStatus.Locked) {
                    ToastHandler.GetInstance().ShowToast(ToastTitle.NORMAL, ToastMsg.NetworkKVMBlocked);
                }
            }), System.Windows.Threading.DispatcherPriority.Normal);
        }

        private void SKvm_ClusterStatusUpdated(object sender, SKvmStatusForUi status) {
        }
        /// <summary>
        /// Shared by both hotkey events; withSyncHotkey only picks the TargetJob used when
        /// registering.
        /// </summary>
        private void _SKvm_HotkeyChanged(List<HotkeyInfo> hotkeyInfos, bool withSyncHotkey) {
            StringBuilder debugMessage = new StringBuilder();
            debugMessage.Append("SKvm_HotkeyChanged (");
            debugMessage.Append(
              string.Join(", ", 
              from hk in hotkeyInfos 
              select hk.GetDisplayString()
            ));
            debugMessage.Append(")");
            Logger.LogLine(LogLevel.INFO, debugMessage.ToString());

            // The whole list is validated first, so one unusable hotkey leaves every existing
            // registration untouched.
            foreach (HotkeyInfo hk in hotkeyInfos) {
                if (!HotkeyFormatUtils.IsUsableHotkey(hk)) {
                    Logger.LogLine(LogLevel.INFO, $"SKvm_HotkeyChanged {hk} is not a usable hotkey");
                    // Abort upcoming actions
                    return;
                }
            }
            // Unregister all hotkey
            try {
                // Unregisters the hotkey currently stored in DDMUserSettings for each function,
                // rebuilt as a HotkeyWinform. An exception stops the remaining unregistrations,
                // but the registration loop below still runs.
                foreach (var hk in hotkeyInfos) {
                    Logger.LogLine(LogLevel.INFO, $"SKvm_HotkeyChanged unregister {hk.HotkeyFunc}");
                    int hkFunc = (int)hk.HotkeyFunc;
                    List<int> currentHotkeyList = DDMUserSettings.getHotKey(hkFunc);
                    HotkeyWinform hkCurrent = new HotkeyWinform();
                    hkCurrent.setHotkeyBykeyList(currentHotkeyList);
                    hkCurrent.setKeyExclusiveSpecial(hkCurrent.key);
                    MISC.sendHotkeyUnregistry2Winform(hkCurrent, hkFunc);
                }
            }
            catch (Exception e) {
                Logger.LogLine(LogLevel.INFO, $"SKvm_HotkeyChanged unregister hotkey exception({e})");
            }
            // Sync hotkey
            try {
                foreach (var hk in hotkeyInfos) {
                    Logger.LogLine(LogLevel.INFO, "SKvm_HotkeyChanged register " + hk.GetDisplayString() + ")");

                    // Converts the engine's hotkey into the function id and the WinForms hotkey
                    // used for registration.
                    HotkeyFormatHelper.ToHotkeyWinform(
                      hk, out HotkeyFunTable hotkeyFunc, out HotkeyWinform hotkeyWinform);
                    hotkeyWinform.setKeyExclusiveSpecial(hotkeyWinform.key);
                    // A hotkey with no Ctrl, Alt or Shift and key code 0 is sent as key -1 with
                    // Keys.None.
                    if (hotkeyWinform.isControl == false && hotkeyWinform.isAlt == false && hotkeyWinform.isShift == false) {
                        if (hotkeyWinform.key == 0) {
                            hotkeyWinform.keyExclusiveSpecial = System.Windows.Forms.Keys.None;
                            hotkeyWinform.key = -1;
                        }
                    }
                    if (withSyncHotkey)
                        ClassMessage.sendMessage2Winform(global::DorreTia.Communication.TargetJob.SKVM, (int)hotkeyFunc, 0, hotkeyWinform);
                    else
                        ClassMessage.sendMessage2Winform(global::DorreTia.Communication.TargetJob.SKVM_WithoutSync, (int)hotkeyFunc, 0, hotkeyWinform);
                }
            }
            catch (Exception e) {
                Logger.LogLine(LogLevel.INFO, $"SKvm_HotkeyChanged register hotkey exception({e})");
            }
        }
        /// <summary>
        /// Engine event whose hotkeys are registered with sync; the handler below registers them
        /// without it.
        /// </summary>
        private void SKvm_HotkeyChanged(object sender, List<HotkeyInfo> hotkeyInfos) {
            _SKvm_HotkeyChanged(hotkeyInfos, true);
        }
        private void SKvm_HotkeyChangedWithoutSyncHotkey(object sender, List<HotkeyInfo> hotkeyInfos) {
            _SKvm_HotkeyChanged(hotkeyInfos, false);
        }
    }
}
