/*
 * Tracks whether the service named by ServiceNames.SHARE_MOUSE_SERVICE is running and reports each
 * change to the UI through StatusUpdated. CheckServiceStatus queries once and, when the result is
 * not Unknown, starts a background loop that queries again every Interval seconds. Every query
 * goes through RefreshServiceStatus, which under _lock swaps in a new status object only when the
 * state differs. A Stopped state arms a one-shot timer, and if that timer runs out the loop is
 * cancelled and the status is forced to Unknown. RestartWatcher reports Stopped first and checks
 * again half a second later.
 */
using SeamlessKVM.Common;
using SeamlessKVM.Utils;
using System.ServiceProcess;
using System.Timers;
using Timer = System.Timers.Timer;

namespace App.Kvm {
    class ServiceWatcher {
        /// <summary>
        /// Poll period in seconds. The loop multiplies Interval by 1000, so the default of 10 gives
        /// a 10,000 ms delay between queries.
        /// </summary>
        private const int SERVICE_CHECK_INTERVAL_SEC = 10;
        /// <summary>
        /// How long a Stopped state may last before the watcher gives up: 600 s, set on the timer
        /// as 600,000 ms.
        /// </summary>
        private const int SERVICE_UNKNOWN_CHECK_TIME_SEC = 600;
        private CancellationTokenSource _ct;
        private Task? _task = null;
        private object _lock = new object();
        private Timer _unknownCheckTimer = new Timer();

        public int Interval { get; set; }
        public SKvmServiceStatusForUi ServiceStatus { get; private set; }

        public event EventHandler<SKvmServiceStatusForUi> StatusUpdated;

        public ServiceWatcher() {
            Interval = SERVICE_CHECK_INTERVAL_SEC;
            _ct = new CancellationTokenSource();
            // The task is created here but not started; CheckServiceStatus starts it once a query
            // has returned Running or Stopped.
            _task = GetWatchTask(_ct.Token);
            ServiceStatus = new SKvmServiceStatusForUi(SKvmServiceStatusForUi.ServiceStatus.Unknown);

            // One-shot: the timer raises Elapsed once per Start, and UpdateServiceStatus arms it
            // again on the next Stopped transition.
            _unknownCheckTimer.AutoReset = false;
            _unknownCheckTimer.Elapsed += CheckUnknownServiceStatus;
        }

        public void CheckServiceStatus() {
            try {
                RefreshServiceStatus();
                // IsTaskInProcess keeps the running loop from being started a second time. An
                // Unknown result means the service could not be queried, so no polling begins.
                if (!IsTaskInProcess() && ServiceStatus.Status != SKvmServiceStatusForUi.ServiceStatus.Unknown)
                    _task.Start();
            } catch (Exception ex) {
                SKvmLogger.Debug(ex, "Start service watcher failed");
            }
        }

        private Task GetWatchTask(CancellationToken ct) {
            return new Task(async () => {
                while (!ct.IsCancellationRequested) {
                    try {
                        // Task.Delay observes ct, so cancelling wakes the loop at once with
                        // TaskCanceledException, and the while condition then ends it.
                        await Task.Delay(Interval * 1000, ct);
                        RefreshServiceStatus();
                    } catch (TaskCanceledException) {
                        SKvmLogger.Warning("Service waitcher task exited");
                    } catch (Exception ex) {
                        SKvmLogger.Error(ex, "Service watcher task errors");
                    }
                }
            });
        }

        private void RefreshServiceStatus() {
            lock (_lock) {
                var updatedStatus = GetInnerServiceStatus();
                // Only Status is compared, so repeated identical results raise no event and leave
                // the timer alone.
                if (updatedStatus.Status != ServiceStatus.Status) {
                    ServiceStatus = updatedStatus;
                    // Handlers run while _lock is held, on the polling, timer or calling thread,
                    // and other refreshes wait until they return.
                    StatusUpdated?.Invoke(this, ServiceStatus);
                    UpdateServiceStatus(updatedStatus.Status);
                }
            }
        }

        private SKvmServiceStatusForUi GetInnerServiceStatus() {
            try {
                var service = new ServiceControlUtils(ServiceNames.SHARE_MOUSE_SERVICE);
                if (service.Status == ServiceControllerStatus.Running) {
                    return new SKvmServiceStatusForUi(SKvmServiceStatusForUi.ServiceStatus.Running);
                } else {
                    return new SKvmServiceStatusForUi(SKvmServiceStatusForUi.ServiceStatus.Stopped);
                }
            } catch (Exception ex) {
                // Any failure to open or read the service maps to Unknown, not Stopped, so it
                // never arms the timer.
                SKvmLogger.Debug(ex, "Get service status failed");
                return new SKvmServiceStatusForUi(SKvmServiceStatusForUi.ServiceStatus.Unknown);
            }
        }

        private void UpdateServiceStatus(SKvmServiceStatusForUi.ServiceStatus status) {
            if (status == SKvmServiceStatusForUi.ServiceStatus.Stopped) {
                // The Enabled check makes the ten-minute window count from the first Stopped
                // report instead of restarting on each one.
                if (!_unknownCheckTimer.Enabled) {
                    _unknownCheckTimer.Interval = SERVICE_UNKNOWN_CHECK_TIME_SEC * 1000;
                    _unknownCheckTimer.AutoReset = false;
                    _unknownCheckTimer.Start();
                }
            } else {
                // A Running or Unknown state disarms the timer.
                _unknownCheckTimer.Stop();
            }
        }

        private async void CheckUnknownServiceStatus(object? sender, ElapsedEventArgs e) {
            try {
                _ct.Cancel();
                await _task;
            } finally {
                lock (_lock) {
                    // The shared status object is changed in place, so subscribers that kept the
                    // reference also see Unknown.
                    ServiceStatus.Status = SKvmServiceStatusForUi.ServiceStatus.Unknown;
                    StatusUpdated?.Invoke(this, ServiceStatus);
                }
            }
        }

        private bool IsTaskInProcess() {
            return _task.Status == TaskStatus.Running || _task.Status == TaskStatus.WaitingForActivation || _task.Status == TaskStatus.WaitingToRun;
        }

        public async void RestartWatcher() {
            try {
                lock (_lock) {
                    // Reporting Stopped before checking again also arms the ten-minute timer
                    // through UpdateServiceStatus.
                    ServiceStatus.Status = SKvmServiceStatusForUi.ServiceStatus.Stopped;
                    StatusUpdated?.Invoke(this, ServiceStatus);
                    UpdateServiceStatus(ServiceStatus.Status);
                }
                // SERVICE_CHECK_INTERVAL_SEC * 50 gives a 500 ms pause before the fresh query.
                await Task.Delay(SERVICE_CHECK_INTERVAL_SEC * 50);
                CheckServiceStatus();
            } catch (Exception ex) {
                SKvmLogger.Debug(ex, "Restart service watcher failed");
            }
        }
    }
}
