/*
 * Keeps authentication keys current by scheduling renewal at the saved expiry time. Start reads
 * the expiry from DDMNetworkAppSettings: a future date arms a one-shot timer, while a missing or
 * past date renews at once through SKvmLogonControlHandler. After a renewal it schedules again
 * from the expiry it reads afresh. Each completed renewal raises Renewed with the current time,
 * and App passes that event to the mouse handler.
 */
using DorreTia;
using DorreTia.Utility;
using System;

namespace ReceiveKMEventWinLogon
{
    using System;
    using System.Timers;

    using ShareMouseUtility.Security;

    class SKvmKeyManagement : IKeyManagement
    {
        public event EventHandler<DateTime> Renewed;

        /// <summary>
        /// One-shot timer; each time it elapses, control goes back through StartInternal, which
        /// decides whether to renew or wait again.
        /// </summary>
        private Timer _keyExpiryTimer = new Timer();
        /// <summary>
        /// Serializes RenewKeys, which is public and can also run on the timer thread.
        /// </summary>
        private object _keyExpiryLock = new object();

        private readonly SKvmLogonControlHandler _skvmLogonControlHandler;
        public SKvmKeyManagement(SKvmLogonControlHandler skvmLogonControlHandler)
        {
            _skvmLogonControlHandler = skvmLogonControlHandler;
            _keyExpiryTimer.AutoReset = false;
            _keyExpiryTimer.Elapsed += OnKeyExpiryTimerElapsed;
        }

        public void Start()
        {
            StartInternal();
        }
        // Start
        // This method starts timer according to saved expiry time.  If expiry date is NOT valid or empty,
        // it renews keys immediately.
        //
        private void StartInternal()
        {
            DateTime nowTime = DateTime.Now;
            DateTime keyExpireTime = DDMNetworkAppSettings.AuthenticationKeyExpiryDate;
            // default means no expiry was saved. Only a date strictly later than now is waited
            // for; an equal or earlier date renews at once.
            if (keyExpireTime != default && DateTime.Compare(nowTime, keyExpireTime) < 0)
            {
                StartTimer(keyExpireTime);
            }
            else
            {
                Logger.LogLine(LogLevel.Trace, "Key expired, renew keys");
                RenewKeys();
            }
        }

        // StartTimer
        //
        // This method starts the re-new timer in the next interval to validTime.
        //
        private void StartTimer(DateTime validTime)
        {
            try
            {
                this._keyExpiryTimer.Stop();

                // GetNextInerval caps the delay at Int32.MaxValue milliseconds, and the timer
                // starts only for a positive interval.
                this._keyExpiryTimer.Interval = GetNextInerval(validTime);
                this._keyExpiryTimer.AutoReset = false;
                if (_keyExpiryTimer.Interval > 0)
                {
                    this._keyExpiryTimer.Start();
                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Trace, "Key expiry timer started failed, " + ex.Message);
            }
        }

        // GetNextInerval
        //
        // This method calculates the time spent between now datetime and valid time, which should be the next
        // interval to fire key re-newing.
        //
        private double GetNextInerval(DateTime validTime)
        {
            // Stays at MaxValue if Subtract throws OverflowException; the cap below then turns it
            // into Int32.MaxValue.
            TimeSpan distance = TimeSpan.MaxValue;

            try
            {
                distance = validTime.Subtract(DateTime.Now);
            }
            catch (OverflowException)
            {
                Logger.LogLine(LogLevel.Trace, "Interval set to TimeSpan.MaxValue");
            }

            double maxInt32 = Convert.ToDouble(Int32.MaxValue);
            // Example: an expiry two hours away gives 7,200,000 ms. One thirty days away is
            // 2,592,000,000 ms, above 2,147,483,647, so the timer fires after about 24.8 days and
            // StartInternal schedules the remaining time.
            if (distance.TotalMilliseconds < maxInt32)
            {
                return distance.TotalMilliseconds;
            }
            else
            {
                return maxInt32;
            }

        }

        private void OnKeyExpiryTimerElapsed(object sender, ElapsedEventArgs e)
        {
            Logger.LogLine(LogLevel.Trace, "Key expiry timer elasped, re-start");
            StartInternal();
        }

        //
        // Renew keys in Network KVM Server
        //
        public void RenewKeys()
        {
            lock (_keyExpiryLock)
            {

                try
                {

                    // Because the timer is stopped first, only the StartInternal call below
                    // re-arms it.
                    StopInternal();

                    _skvmLogonControlHandler.RenewSecurityKeys();

                    // Reads the expiry date again and re-arms the timer from whatever
                    // DDMNetworkAppSettings now reports.
                    StartInternal();

                    // SKvmLogonControlHandler already catches exceptions from the renewal itself,
                    // so Renewed is skipped only when stopping or rescheduling throws here.
                    Renewed?.Invoke(this, DateTime.Now);
                }
                catch (Exception ex)
                {
                    Logger.LogLine(LogLevel.Trace, "Renew keys failed, " + ex.Message);
                }
            }
        }

        public void Stop()
        {
            StopInternal();
        }

        private void StopInternal()
        {
            _keyExpiryTimer.Stop();
        }
    }


}
