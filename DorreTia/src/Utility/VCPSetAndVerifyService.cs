/*
 * Queues VCP writes for monitors and applies them one at a time on a single background worker,
 * reading each value back and re-queuing any item whose read-back does not match. Callers add
 * items through the VCPSet overloads, which filter by the monitor's capability codes and start the
 * worker if it is idle. The worker drains the queue while holding the static Lock. It matches each
 * item to a currently listed monitor by name and EDID service tag, and drops an item once its
 * retryTried reaches 10. The queue, the worker and both locks are static, so every instance shares
 * them.
 */
using DorreTia.Communication;
using DorreTia.Monitor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
namespace DorreTia.Utility
{
    public class VCPSetAndVerifyService
    {
        /// <summary>
        /// The completion handler ignores the object returned by subscribers.
        /// </summary>
        public delegate object onDelegateHandler(MessageObject mo);
        public event onDelegateHandler onDelegate;
        /// <summary>
        /// bw_DoWork holds this lock for its whole drain loop, so other code that locks it waits
        /// until the queue is drained or the run is cancelled.
        /// </summary>
        public static readonly object Lock = new object();
        private static BackgroundWorker bw = null;
        private static Queue<VCPItem> q = null;
        /// <summary>
        /// Guards the enqueue, dequeue and clear calls that callers and the worker make on the
        /// shared queue.
        /// </summary>
        private static readonly object qLock = new object();
        /// <summary>
        /// Only the first instance creates the queue and the worker, so the worker's handlers stay
        /// bound to that instance. Only that instance's onDelegate subscribers hear about
        /// completion.
        /// </summary>
        public VCPSetAndVerifyService()
        {
            if (q == null)
            {
                q = new Queue<VCPItem>();
            }
            if (bw == null)
            {
                bw = new BackgroundWorker();
                bw.DoWork += bw_DoWork;
                bw.RunWorkerCompleted += bw_RunWorkerCompleted;
                bw.WorkerSupportsCancellation = true;
            }
        }
        public void Clear()
        {
            // Drops pending items only; an item the worker has already dequeued still runs.
            lock (qLock) q?.Clear();
        }
        /// <summary>
        /// Four VCP types map to a capability code, and the request is silently dropped if the
        /// monitor's CapsDataMap lacks that code. Other types skip this check. The return value is
        /// the queue length at the time of return.
        /// </summary>
        public int VCPSet(MonitorInfo info, VcpTypes vcp, int newValue, int expectedValue, int bitmask, int tryCount)
        {
            string vcpCode = "";
            switch (vcp)
            {
                case VcpTypes.InputSelect:
                    vcpCode = "60";
                    break;
                case VcpTypes.PIPPBPMode:
                    vcpCode = "E9";
                    // A PIPPBPMode value that is not a key of InputSelectStructure.PIPPBPMode is
                    // rejected before the capability check.
                    if (!InputSelectStructure.PIPPBPMode.ContainsKey(newValue))
                        return q.Count;
                    break;
                case VcpTypes.WindowPos:
                    vcpCode = "E8";
                    break;
                case VcpTypes.USBUpstreamAssociation:
                    vcpCode = "E7";
                    break;
            }

            if (vcpCode.Length > 0)
            {
                if (!info.CapsDataMap.ContainsKey(vcpCode))
                {
                    return q.Count;
                }
            }

            VCPItem vCPItem = new VCPItem(info, vcp, newValue, expectedValue, bitmask);
            // The worker keeps retrying while retryTried < 10, so tryCount is the number of
            // attempts. For example, tryCount 3 gives 7, and the item runs at 7, 8 and 9 before
            // being dropped. A tryCount of 0 gives 10, so the item is logged and discarded on
            // first dequeue.
            vCPItem.retryTried = 10 - tryCount;
            lock (qLock) q.Enqueue(vCPItem);

            // If the worker is already busy, its loop rechecks q.Count before each item and picks
            // the new item up.
            if (!bw.IsBusy)
            {
                bw.RunWorkerAsync();
            }
            return q.Count;
        }
        public int VCPSet(MonitorInfo info, VcpTypes vcp, int newValue, int expectedValue)
        {
            // The 0xFFFF mask compares the low 16 bits of the read-back value.
            return VCPSet(info, vcp, newValue, expectedValue, 0xFFFF, 10);
        }
        public int VCPSet(MonitorInfo info, VcpTypes vcp, int newValue)//Not check
        {
            // int.MinValue is the marker for no verification: the value is written once and read
            // back, but never compared or retried.
            return VCPSet(info, vcp, newValue, int.MinValue, 0xFFFF, 10);
        }
        /// <summary>
        /// Rebuilds the shared queue in its original order with every item's retryTried raised by
        /// one, then replaces q with the new queue.
        /// </summary>
        private void AllCountPlus1()
        {
            Queue<VCPItem> q2 = new Queue<VCPItem>();
            while (q.Count > 0)
            {
                VCPItem i = q.Dequeue();
                i.retryTried++;
                q2.Enqueue(i);
            }
            q = q2;
        }
        /// <summary>
        /// Runs after bw_DoWork returns, whether the queue emptied or cancellation stopped it.
        /// </summary>
        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (onDelegate != null)
            {
                MessageObject mo = new MessageObject();
                mo.job = TargetJob.RunWorkerCompleted;
                onDelegate(mo);
            }
        }
        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            Logger.LogLine(LogLevel.Official, string.Format("{0} {1} IN", GetType().Name, MethodBase.GetCurrentMethod().Name));

            lock (Lock)
            {
                if (q != null)
                {
                    while (q.Count > 0)
                    {
                        // Checked before each item; on cancellation the remaining items stay
                        // queued for the next run.
                        if (bw.CancellationPending)
                        {
                            Logger.LogLine(LogLevel.Official, string.Format("{0} {1} CancellationPending", GetType().Name, MethodBase.GetCurrentMethod().Name));
                            return;
                        }
                        VCPItem i;
                        lock (qLock)
                        {
                            // Rechecked under qLock because Clear can empty the queue between the
                            // loop test and the dequeue.
                            if (q.Count == 0) break;
                            i = q.Dequeue();
                        }
                        // Items with no monitor or with retryTried of 10 or more are logged here
                        // and dropped.
                        if (i.info != null && i.retryTried < 10)
                        {
                            bool verifyFailed = false;
                            // The monitor list is fetched again for each item, so the item's
                            // stored MonitorInfo is matched against the current list by identity
                            // rather than used directly.
                            MonitorInfo[] infos = ClassMonitorControllerBase.GetInstance()?.MonitorInfos;
                            if (infos != null && infos.Length > 0)
                            {
                                string serviceTag = (new EDIDParser()).GetServiceTag(i.info.edid);
                                bool findTarget = false;
                                foreach (MonitorInfo info in infos)
                                {
                                    if (info != null )
                                    {
                                        string getServiceTag = (new EDIDParser()).GetServiceTag(info.edid);
                                        Logger.LogLine(LogLevel.Official, string.Format("{0} {1} info, name = {2}, SetviceTag = {3}, MVID={4}",
                                                  GetType().Name, MethodBase.GetCurrentMethod().Name,
                                                  info.name, getServiceTag, info.MVID));
                                        // Both name and service tag must match; the first match is
                                        // used and the loop breaks after it.
                                        if (info.name.Equals(i.info.name) && getServiceTag.Equals(serviceTag))
                                        {
                                            findTarget = true;
                                            int now = 0;
                                            int maximum = 0;
                                            CLI.GetVCP(info, i.vcp, ref now, ref maximum);
                                            // When the value is already correct, the write is
                                            // skipped. This pre-check compares without the
                                            // bitmask. For example, with mask 0x00FF, expected
                                            // 0x11 and a read of 0x0211, the pre-check fails;
                                            // after the write, 0x0211 & 0xFF gives 0x11 and
                                            // passes.
                                            if (i.expectedValue != int.MinValue && now == i.expectedValue)
                                            {
                                                Logger.LogLine(LogLevel.Official, string.Format("{0} {1} now == i.expectedValue, vcp = {2}",
                                                       GetType().Name, MethodBase.GetCurrentMethod().Name, i.vcp));
                                            }
                                            else
                                            {
                                                CLI.SetVCP(info, i.vcp, i.newValue);//set
                                                CLI.GetVCP(info, i.vcp, ref now, ref maximum);//get
                                                // Without an expected value, one write counts as
                                                // done.
                                                if (i.expectedValue != int.MinValue)
                                                {
                                                    if ((now & i.bitmask) == i.expectedValue)
                                                    {
                                                        switch (i.vcp)
                                                        {
                                                            // After a verified Rotate write, RotateScreen is
                                                            // also called with the expected value.
                                                            case VcpTypes.Rotate://set rotate need set twice
                                                                new CLI().RotateScreen(info, i.expectedValue);
                                                                break;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // A mismatch goes to the back of the queue, so other
                                                        // items run before the retry. The 500 ms wait here
                                                        // replaces the general pause below through
                                                        // verifyFailed.
                                                        i.retryTried++;//err
                                                        lock (qLock) q.Enqueue(i);
                                                        Logger.LogLine(LogLevel.Warn, string.Format("{0} {1}, set and get VCP not same, vcp = {2}, retryCount = {3}, now = {4}, i.expectedValue = {5}, i.bitmask=0x{6}",
                                                          GetType().Name, MethodBase.GetCurrentMethod().Name,
                                                          i.vcp, i.retryTried, now, i.expectedValue, i.bitmask.ToString("X4")));
                                                        Thread.Sleep(500);//set and get fail, wait 500ms
                                                        verifyFailed = true;
                                                    }
                                                }
                                            }
                                            break;
                                        }
                                    }
                                }
                                // When the monitor is missing, the item is requeued. It waits 1000
                                // ms here plus the 500 ms general pause.
                                if (!findTarget)
                                {
                                    i.retryTried++;//final
                                    lock (qLock) q.Enqueue(i);
                                    Logger.LogLine(LogLevel.Official, string.Format("{0} {1} can't find monitor, Name = {2}, SetviceTag = {3}, MVID={4}",
                                                  GetType().Name, MethodBase.GetCurrentMethod().Name,
                                                  i.info.name,serviceTag, i.info.MVID));
                                    Thread.Sleep(1000);
                                }
                                
                            }
                            else
                            {
                                // Only the current item's count is raised before requeueing it.
                                Logger.LogLine(LogLevel.Official, string.Format("{0} {1} infos error, all count +1, sleep 1000ms",
                                             GetType().Name, MethodBase.GetCurrentMethod().Name));
                                i.retryTried++;//error
                                lock (qLock) q.Enqueue(i);
                                Thread.Sleep(1000);//infos == null, wait 1000ms
                            }
                            // Paces the device with 500 ms between processed items, except after a
                            // verification failure, which has already waited.
                            if (!verifyFailed)
                            {
                                Logger.LogLine(LogLevel.Official, string.Format("{0} {1} sleep 500ms, q.Count={2}",
                                         GetType().Name, MethodBase.GetCurrentMethod().Name, q.Count));
                                Thread.Sleep(500);
                            }
                        }
                        else
                        {
                            Logger.LogLine(LogLevel.Official, string.Format("{0} {1} i error, info = {2}, i.retryCount = {3}",
                                            GetType().Name, MethodBase.GetCurrentMethod().Name, i.info, i.retryTried));
                        }
                    }
                }
            }
        }
        public bool IsBusy()
        {
            // Returns false when no worker has been created yet.
            return bw?.IsBusy == true;
        }
    }
}
