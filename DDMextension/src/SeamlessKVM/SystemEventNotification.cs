/*
 * Turns power suspend/resume callbacks and session-switch events into ISystemEvent objects and
 * delivers them one at a time through Notification on a background task. Producers enqueue under a
 * lock and release a semaphore. The worker waits on that semaphore, dequeues under the same lock
 * and invokes the handler outside it, so handlers run in arrival order on the worker. Queued
 * suspend and resume events are coalesced so that only the newest power event is pending. Dispose
 * unhooks both sources and stops the worker.
 */
using DorreTia;
using Microsoft.Win32;
using System;
using System.Runtime.Versioning;
using DdmCommon;
using Task = System.Threading.Tasks.Task;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using DDMextension.SeamlessKVM.StateMachines.SKVM;
using DorreTia.Utility;
using DDMextension.SeamlessKVM.StateMachines;
using System.Collections.Generic;
using System.Threading;
using System.Linq;

namespace DDMextension.SeamlessKVM
{
    public class SystemEventNotification : ISystemEventNotification, IDisposable
    {
        /// <summary>
        /// Kept as a field so the callback delegate stays referenced while native code may still
        /// call it.
        /// </summary>
        PowrProf.DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS _dnsp;

        /// <summary>
        /// Replaced wholesale when power events are coalesced, so it is only read or swapped under
        /// _eventQueueLock.
        /// </summary>
        Queue<ISystemEvent> _eventQueue;
        /// <summary>
        /// Counts releases, not items: coalescing removes items without taking counts back, so the
        /// worker may wake to an empty queue.
        /// </summary>
        private SemaphoreSlim _eventQueueSemaphore;
        CancellationTokenSource _cts;
        Task _task;

        public EventHandler<ISystemEvent> Notification { get; set; }
        bool _disposed = false;
        /// <summary>
        /// Registration handle, passed to the unregister call in Dispose.
        /// </summary>
        IntPtr _powerEventHandler = IntPtr.Zero;
        private readonly object _eventQueueLock = new object();

        public SystemEventNotification()
        {
            _dnsp = new PowrProf.DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS()
            {
                Callback = OnSuspendResumeNotification,
                Context = IntPtr.Zero
            };

            uint ret = PowrProf.PowerRegisterSuspendResumeNotification(2 /*DEVICE_NOTIFY_CALLBACK*/, in _dnsp, out _powerEventHandler);
            // The result is only logged; construction continues whether or not registration
            // succeeded.
            Logger.LogLine(LogLevel.LOG_LEVEL_ERRO, $"[SKVM] PowerRegisterSuspendResumeNotification result={ret}. Zero if successful, and a nonzero value if failed.");

            SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;

            _eventQueue = new Queue<ISystemEvent>();
            _eventQueueSemaphore = new SemaphoreSlim(0);
            _cts = new CancellationTokenSource();
            // The worker starts last, after the queue, semaphore and token exist.
            _task = Task.Run(() => ProcessEventQueue());
        }

        /// <summary>
        /// Maps suspend and resume to events and always returns 0. Other broadcast types leave the
        /// event null, which AddToEventQueue drops.
        /// </summary>
        uint OnSuspendResumeNotification(IntPtr Context, uint Type, IntPtr Setting)
        {
            PowrProf.PowerBroadcastType pbt = (PowrProf.PowerBroadcastType)Type;
            Logger.LogLine(LogLevel.LOG_LEVEL_ERRO, $"[SKVM] OnSuspendResumeNotification type={pbt}");

            ISystemEvent systemEvent = null;
            switch (pbt)
            {
                case PowrProf.PowerBroadcastType.PBT_APMSUSPEND:
                    systemEvent = new Suspend();
                    break;

                case PowrProf.PowerBroadcastType.PBT_APMRESUMESUSPEND:
                    systemEvent = new DdmCommon.Resume();
                    break;

                default:
                    Logger.LogLine(LogLevel.LOG_LEVEL_ERRO, "[SKVM] Other PowerBroadcastType " + pbt.ToString());
                    break;
            }

            AddToEventQueue(systemEvent);
            return 0;
        }

        /// <summary>
        /// Maps the four handled session switch reasons to events; any other reason yields null and
        /// is dropped.
        /// </summary>
        private void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            Logger.LogLine(LogLevel.LOG_LEVEL_ERRO, "[SKVM] SystemEvents_SessionSwitch " + e.Reason.ToString());
            ISystemEvent systemEvent = null;
            switch (e.Reason)
            {
                case SessionSwitchReason.SessionLock:
                    systemEvent = new SessionLock();
                    break;
                case SessionSwitchReason.SessionUnlock:
                    systemEvent = new SessionUnlock();
                    break;
                case SessionSwitchReason.ConsoleDisconnect:
                    systemEvent = new ConsoleDisconnect();
                    break;
                case SessionSwitchReason.ConsoleConnect:
                    systemEvent = new ConsoleConnect();
                    break;
                default:
                    Logger.LogLine(LogLevel.LOG_LEVEL_ERRO, "[SKVM] Other SessionSwitchReason " + e.Reason.ToString());
                    break;
            }

            AddToEventQueue(systemEvent);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs the cleanup once. Cancelling the token ends the worker: a pending Wait throws
        /// OperationCanceledException, which is logged, and then the loop condition fails. Events
        /// arriving afterwards are dropped by AddToEventQueue's cancellation check.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    uint ret = PowrProf.PowerUnregisterSuspendResumeNotification(_powerEventHandler);
                    Logger.LogLine(LogLevel.LOG_LEVEL_ERRO, $"[SKVM] PowerUnregisterSuspendResumeNotification result={ret}");
                    SystemEvents.SessionSwitch -= SystemEvents_SessionSwitch;
                    _cts?.Cancel();
                    _eventQueue?.Clear();
                    _eventQueueSemaphore?.Release();
                }

                _disposed = true;
            }
        }

        private void AddToEventQueue(ISystemEvent systemEvent)
        {
            if (_eventQueue == null || systemEvent == null)
                return;

            if (_cts == null || _cts.IsCancellationRequested)
                return;

            int count = 0;
            lock (_eventQueueLock)
            {
                // Example: the queue [Suspend, SessionLock, Resume] plus a new Suspend becomes
                // [SessionLock, Suspend] with count 2, and the other events keep their order.
                if (systemEvent is Suspend || systemEvent is DdmCommon.Resume)
                {
                    var result = new Queue<ISystemEvent>(_eventQueue.Where(e => e is not Suspend && e is not DdmCommon.Resume));
                    count = _eventQueue.Count - result.Count;
                    _eventQueue = result;
                }

                _eventQueue.Enqueue(systemEvent);
                // Each enqueue gets one release, so every item can wake the worker once.
                _eventQueueSemaphore?.Release();
            }

            Logger.LogLine(LogLevel.LOG_LEVEL_INFO, $"[SKVM] AddToEventQueue: {systemEvent}");

            if (count > 0)
            {
                Logger.LogLine(LogLevel.LOG_LEVEL_INFO, $"[SKVM] AddToEventQueue removed {count} existing Suspend or Resume events");
            }
        }

        private void ProcessEventQueue()
        {
            while (_cts != null && !_cts.IsCancellationRequested)
            {
                try
                {
                    _eventQueueSemaphore?.Wait(_cts.Token);
                    ISystemEvent systemEvent = null;
                    lock (_eventQueueLock)
                    {
                        // The queue can be empty after coalescing or after Dispose's Clear, and a
                        // null event is then skipped.
                        if (_eventQueue != null && _eventQueue.Count > 0)
                            systemEvent = _eventQueue.Dequeue();
                    }

                    if (systemEvent != null)
                    {
                        Logger.LogLine(LogLevel.LOG_LEVEL_INFO, $"[SKVM] ProcessEventQueue: {systemEvent}");
                        // Invoked outside the lock so a slow handler doesn't block producers. A
                        // handler exception is logged, and the loop goes on to the next event.
                        Notification?.Invoke(this, systemEvent);
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogLine(LogLevel.LOG_LEVEL_ERRO, "[SKVM] ProcessEventQueue exception: " + ex.Message);
                }
            }
        }
    }
}
