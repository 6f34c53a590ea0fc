/*
 * Shows a text toast through the WPF dispatcher after a one-second delay, retries on failure, then
 * reports the outcome through Finished. Start resets the retry count and arms a one-shot timer.
 * Each time the timer elapses, it tries the toast and then either re-arms the timer or raises
 * Finished with true or false.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Toolkit.Uwp.Notifications;

namespace ReceiveKMEventWinLogon
{
    internal class DdmLogonNoticeHandler
    {
        public event EventHandler<bool> Finished;
        private string _notice;
        private System.Timers.Timer _noticeTimer;
        private int _noticeRetries;

        // Keep trying 5 times if notice is not shown.
        public int ShowRetries = 5;

        public DdmLogonNoticeHandler(string message)
        {
            _notice = message;
            _noticeTimer = new System.Timers.Timer();
            // The timer is one-shot, so each retry re-arms it explicitly with Start.
            _noticeTimer.AutoReset = false;

            // Wait 1 second before sending notice.
            _noticeTimer.Interval = 1000;
            _noticeTimer.Elapsed += OnNoticeTimerElapsed;
        }

        public void Start()
        {
            _noticeRetries = 0;
            _noticeTimer.Start();
        }

        private void OnNoticeTimerElapsed(object sender, ElapsedEventArgs e)
        {
            var result = ShowNotice(_notice);
            // The count is post-incremented. With ShowRetries at 5, a failure re-arms the timer
            // while the count is 0 through 4, giving up to six attempts about a second apart
            // before Finished(false).
            if (result == false && _noticeRetries++ < ShowRetries)
            {
                _noticeTimer.Start();
                return;
            }

            // Finished is raised on the timer's thread-pool thread, not on the UI thread.
            Finished?.Invoke(this, result);
        }

        private bool ShowNotice(string msg)
        {
            bool success = true;

            // Elapsed runs on a thread-pool thread, so the toast is built and shown synchronously
            // on the application's dispatcher. Any exception thrown there marks the attempt as
            // failed.
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    // Seems weird code, but winform style notifiction does not work while logged off.
                    // Windows 8 style Toast works.
                    new ToastContentBuilder()
                        .AddText(msg)
                        .Show();
                }
                catch (Exception)
                {
                    success = false;
                }
            });

            return success;
        }
    }

}
