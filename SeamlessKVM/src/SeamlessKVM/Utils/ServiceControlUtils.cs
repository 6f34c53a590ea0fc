/*
 * Wraps one Windows service, found by name, with start, stop and restart helpers that wait on its
 * status. Restart runs Stop then Start under a lock and then polls until the service reports
 * Running. A reset event lets other threads block in WaitUntilStarted until the latest Restart has
 * finished.
 */
using App.Kvm;
using System;
using System.ServiceProcess;
using System.Threading;

namespace SeamlessKVM.Utils
{
    public class ServiceControlUtils
    {
        private readonly object restartServiceLock = new object();
        private ServiceController _service = null;
        /// <summary>
        /// Cleared by Stop and set only at the end of Restart, so a Start call on its own never
        /// releases threads waiting in WaitUntilStarted.
        /// </summary>
        private ManualResetEvent startServiceDone = new ManualResetEvent(false);

        public ServiceControllerStatus Status{
            get {
                // Reads the last cached status; only Start, Stop and Restart refresh it.
                return _service.Status;
            }
        }

        public ServiceControlUtils(string name)
        {
            _service = new ServiceController(name);
        }

        public void Restart(string localIp)
        {
            // The lock keeps two Restart calls from interleaving their stop and start steps.
            lock (restartServiceLock)
            {
                Stop();
                Start();

                // The status is refreshed on each pass, so the loop sees the service reach Running.
                _service.Refresh();
                // The loop has no time limit, so Restart holds the lock for as long as the service
                // takes to report Running.
                while (_service.Status != ServiceControllerStatus.Running)
                {
                    SKvmLogger.Debug("wait service start!!");
                    Thread.Sleep(1000);
                    _service.Refresh();
                }

                startServiceDone.Set();
            }
        }

        public void Start()
        {
            try
            {
                SKvmLogger.Debug("Start service...");
                // If Running is not reached within 30 seconds WaitForStatus throws, and the catch
                // below only logs it, so Start returns either way.
                var millisec1 = TimeSpan.FromMilliseconds(30000); // 30 sec

                _service.Refresh();
                // A service already running or starting is left alone.
                if (_service.Status != ServiceControllerStatus.Running
                    && _service.Status != ServiceControllerStatus.StartPending)
                {
                    _service.Start();
                    _service.WaitForStatus(ServiceControllerStatus.Running, millisec1);
                }
            }
            catch (Exception x) 
            {
                SKvmLogger.Debug(x, "startService()");
            }
        }

        public void Stop()
        {
            // The reset comes before the try, so waiters block even when stopping fails.
            startServiceDone.Reset();
            try
            {
                SKvmLogger.Debug("Stop service...");
                var millisec1 = TimeSpan.FromMilliseconds(60000); // 60 sec
                _service.Refresh();
                if (_service.Status != ServiceControllerStatus.Stopped
                    && _service.Status != ServiceControllerStatus.StopPending)
                {
                    _service.Stop();
                    _service.WaitForStatus(ServiceControllerStatus.Stopped, millisec1);
                }
            }
            catch (Exception x)
            {
                SKvmLogger.Debug(x, "stopService()");
            }
        }

        public void WaitUntilStarted()
        {
            startServiceDone.WaitOne();
        }

        public bool Execute(int command)
        {
            try
            {
                SKvmLogger.Debug($"Service execute command: {command}");
                // Any exception from sending the command is logged and reported as false instead
                // of propagating.
                _service.ExecuteCommand(command);
            }
            catch (Exception ex)
            {
                SKvmLogger.Error(ex, "ExecuteCommand()");
                return false;
            }
            return true;
        }
    }
}
