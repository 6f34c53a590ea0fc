/*
 * Runs command-line commands one at a time on a single shared BackgroundWorker, away from the
 * thread that submits them. StartService sorts incoming commands by Ticks and drops any already
 * queued with the same command text and Ticks. It enqueues the rest, then a short-lived thread
 * starts the worker once it is idle; monitor-related events from the handler singleton also
 * restart it. The worker dequeues commands in turn. A command that is not immediate is parked in a
 * second queue until the full UI form and the KVM manager singleton are available, after which
 * both queues are merged and re-sorted by Ticks. Each command is dispatched by name, its status
 * written out, then recorded in the executed-command store or removed from the persisted CLI
 * queue, and it may end or restart the process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Reflection;
using System.ComponentModel;
using System.Windows;
using System.Diagnostics;
using System.Windows.Threading;
using DorreTia;
using DorreTia.Utility;
using DorreTia.Monitor;
using DorreTia.Communication;
using BRANOVIO._0_UX.DorreTia.Utility.MMS;
using BRANOVIO._0_UX.DorreTia.Utility;
using DorreTia.Monitor;
using DDMextension.Utility.Cli;
using DDMExtension.DDMHandler;
using DDMextension.SeamlessKVM;
using MainBackgroundStatus = DDMExtension.ClassMainBackground.MainBackgroundStatus;

namespace BRANOVIO._0_UX
{
    /// <summary>
    /// Singleton: GetInstance builds the one instance, while the worker, both locks and both queues
    /// are static and shared. The constructor attaches handlers to the static worker and the
    /// handler event, so it must run only once; a second instance would attach them a second time.
    /// </summary>
    public class CmdBackground
    {
        /// <summary>
        /// Set by the first GetInstance call and returned unchanged on every later call.
        /// </summary>
        private static CmdBackground instance = null;
        /// <summary>
        /// The one worker that runs cmdService_DoWork, so at most one command loop is active at a
        /// time. RunWorkerAsync on a busy BackgroundWorker throws InvalidOperationException, which
        /// is why starts go through the IsBusy check under startLock.
        /// </summary>
        private static readonly BackgroundWorker cmdService = new BackgroundWorker();
        /// <summary>
        /// Held only around the IsBusy check and RunWorkerAsync call in RunAsyncCmdService. Two
        /// starter threads that both see the worker idle therefore cannot both start it.
        /// </summary>
        private static readonly object startLock = new object();
        /// <summary>
        /// Guards every Enqueue, Dequeue and Clear on both queues, both in StartService and in the
        /// worker.
        /// </summary>
        private static readonly object queueLock = new object();
        /// <summary>
        /// Commands waiting to run, kept in ascending Ticks order. Only the worker thread takes
        /// from this queue, while StartService adds to it from its caller's thread, and both
        /// lock queueLock while doing so.
        /// </summary>
        private static Queue<CliCmd> qCmds { get; set; }
        /// <summary>
        /// Commands the worker dequeued but could not run yet, because the full UI form was null or
        /// the KVM manager singleton threw. The worker reads from it only when qCmds is empty. Once
        /// a deferrable command finds both conditions met, this queue is merged back into qCmds.
        /// StartService also checks it for duplicates, so a parked command is not queued a second
        /// time.
        /// </summary>
        private static Queue<CliCmd> qCmdsRequiredMonitorConnect { get; set; }
        /// <summary>
        /// Keeps the record of executed all-user commands. Restored in the constructor, appended to
        /// and stored after each such command, and asked through IsOrderNumberLargeThanQueue
        /// whether a command should be skipped.
        /// </summary>
        private DDMextension.Utility.Cli.UserExecutedHandler ueh { get; set; } = null;
        /// <summary>
        /// Created on first use by the OSD export or import branches. Both create and use it only
        /// inside lambdas run on the UI dispatcher, and the instance is reused for later commands.
        /// </summary>
        private DDMMMSUX dmsUx { get; set; } = null;
        /// <summary>
        /// Shared by the worker for monitor counts, power, waits and the final FsClose, and handed
        /// to the settings object and dmsUx so they can report through it.
        /// </summary>
        private CLI cli;

        /// <summary>
        /// The queues are created and the executed-command record restored before any handler is
        /// attached. That way the first DoWork or event callback finds non-null queues and the
        /// prior executed-command state.
        /// </summary>
        private CmdBackground()
        {
            qCmds = new Queue<CliCmd>();
            qCmdsRequiredMonitorConnect = new Queue<CliCmd>();
            
            ueh = new DDMextension.Utility.Cli.UserExecutedHandler();
            // Loads the previously stored executed commands, so IsOrderNumberLargeThanQueue
            // compares against earlier runs and not only this session.
            ueh?.Restore();
            
            cli = new CLI();
            // Both handlers are attached once here. RunWorkerCompleted runs after each DoWork pass
            // ends, including when the pass stops with commands still deferred.
            cmdService.DoWork += new DoWorkEventHandler(cmdService_DoWork);
            cmdService.RunWorkerCompleted += new RunWorkerCompletedEventHandler(cmdService_RunWorkerCompleted);
            cmdService.WorkerSupportsCancellation = true;

            // When the handler singleton is null, no event subscription is made. The worker is
            // then only started from StartService, and parked commands wait for the next
            // StartService call.
            DDMExtension.DDMHandler.DDMHandler extDdm = DDMExtension.DDMHandler.DDMHandler.GetInstance();
            if (extDdm != null)
                extDdm.RecieveEvent += new DDMExtension.DDMHandler.DDMHandler.DDMRecvDataHandler(BasicRecieveEvent);
        }

        public static CmdBackground GetInstance()
        {
            if (instance == null)
                instance = new CmdBackground();

            return instance;
        }

        /// <summary>
        /// Null or empty input returns at once without starting the worker. Any other call, even
        /// one whose commands were all duplicates, ends by triggering a start attempt.
        /// </summary>
        public void StartService(List<CliCmd> cmds)
        {
            if (cmds == null || cmds.Count == 0)
                return;

            // Sorts the caller's list in place, ascending by Ticks; for example Ticks 300, 100,
            // 200 become 100, 200, 300. List.Sort is not stable, so two commands with equal Ticks
            // may come out in either order.
            cmds.Sort((CliCmd x, CliCmd y) =>
                x.Ticks > y.Ticks ? 1 :
                x.Ticks < y.Ticks ? -1 : 0);

            // The lock covers the whole batch. The worker therefore cannot dequeue between the
            // duplicate check and the enqueue, and cannot see a half-added batch.
            lock (queueLock)
            foreach (CliCmd cmd in cmds)
            {
                // A command counts as present only when IsEquals matches its text and its Ticks
                // equal the queued one's. The same text with Ticks 100 and then 200 is enqueued
                // twice, while two submissions with Ticks 100 collapse into one.
                bool isExist = false;
                // Check the command existed in the qCmds
                foreach (CliCmd qCmd in qCmds)
                {
                    // Same Ticks (Equal or Greater) will never occur
                    if (cmd.Cmd.IsEquals(qCmd.Cmd) && cmd.Ticks == qCmd.Ticks)
                    {
                        isExist = true;
                        break;
                    }
                }

                // Check the command existed in the qCmdsRequiredMonitorConnect
                if (!isExist)
                {
                    // Check the command existed in the qCmdsRequiredMonitorConnect
                    foreach (CliCmd qCmd in qCmdsRequiredMonitorConnect)
                    {
                        // Same Ticks (Equal or Greater) will never occur
                        if (cmd.Cmd.IsEquals(qCmd.Cmd) && cmd.Ticks == qCmd.Ticks)
                        {
                            isExist = true;
                            break;
                        }
                    }
                }

                // Only enqueue the un-existed commands
                if (!isExist)
                    qCmds.Enqueue(cmd);
            }

            // Logs whether the worker was already busy; the start itself is decided later on the
            // starter thread.
            Logger.LogLine(LogLevel.Trace, string.Format("{0} {1} cmdService.IsBusy={2}",
                GetType().Name, MethodBase.GetCurrentMethod().Name, cmdService.IsBusy));

            // Started from a separate thread so StartService returns without waiting for a running
            // pass to finish.
            RunAsyncCmdService();
        }

        /// <summary>
        /// Waits off the caller's thread for the worker to become idle, then starts it. The polling
        /// step is shared by StartService and the monitor events in BasicRecieveEvent.
        /// </summary>
        private void RunAsyncCmdService()
        {
            // A thread created this way is a foreground thread by default, so it can keep the
            // process running for the length of its wait.
            Thread t = new Thread(() =>
            {
                // The loop runs while iRetry is 20 down to 0, so it allows up to 21 one-second
                // sleeps, about 21 seconds. After the last sleep iRetry is -1 and the loop exits
                // even if the worker is still busy.
                int iRetry = 20;
                if (cmdService != null)
                {
                    while (cmdService.IsBusy && iRetry >= 0)
                    {
                        Thread.Sleep(1 * 1000);
                        iRetry--;
                        Logger.LogLine(LogLevel.Trace,
                            string.Format("{0} {1} iRetry={2}", GetType().Name, "RunAsyncCmdService", iRetry));
                    }

                    // IsBusy is checked again inside the lock, because another starter thread may
                    // have started the worker after this one's wait ended. If the worker is still
                    // busy here, no start is made. Commands already queued are then taken by the
                    // running loop only if it has not yet left its while condition.
                    lock (startLock)
                    {
                        if (!cmdService.IsBusy)
                            cmdService?.RunWorkerAsync();
                    }
                }
            });
            t.Start();
        }

        /// <summary>
        /// Shows raw text with an empty title. Null or empty content shows nothing. Any exception
        /// is logged at Trace and swallowed, so a toast failure cannot break the event callback
        /// that called it.
        /// </summary>
        private void ShowToast(string content)
        {
            try
            { 
                string title = "";
                
                if (!string.IsNullOrEmpty(content))
                {
                    ToastHandler toast = ToastHandler.GetInstance();
                    toast?.ShowToast(title, content);
                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Trace,
                    string.Format("{0} {1} exception, e = {2}", GetType().Name, MethodBase.GetCurrentMethod().Name, ex.Message));
            }
        }

        /// <summary>
        /// The enum member's name is used as a resource key. A member with no resource string, or
        /// an empty one, shows nothing; otherwise the toast handler is given the enum value with
        /// the basic title. Exceptions are logged and swallowed, as in the string overload.
        /// </summary>
        private void ShowToast(ToastMsg toastMsg)
        {
            try
            {
                string title = "";
                
                string toastString = toastMsg.ToString();
                string content = LanguageLibrary.FindResourceString(toastString);
                if (!string.IsNullOrEmpty(content))
                {
                    ToastHandler toast = ToastHandler.GetInstance();
                    toast?.ShowToast(ToastTitle.Basic, toastMsg);
                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Trace,
                    string.Format("{0} {1} exception, e = {2}", GetType().Name, MethodBase.GetCurrentMethod().Name, ex.Message));
            }
        }

        /// <summary>
        /// Called by the handler singleton's event. The payload must be a Dictionary&lt;string,
        /// object&gt; whose "Job" entry is a TargetJob. Any other shape throws an invalid cast or
        /// missing-key exception, which the outer catch logs at Trace and ignores.
        /// </summary>
        private void BasicRecieveEvent(CommunityDataStruct args)
        {
            try
            {
                TargetJob job = (TargetJob)((Dictionary<string, object>)args.Value)["Job"];
                switch (job)
                {
                    // Monitor info, connection and special-notification changes all restart the
                    // worker. This gives commands parked for an unavailable UI or KVM manager
                    // another attempt.
                    case TargetJob.MonitorInfoUpdate:
                    case TargetJob.MonitorConnectionChanged:
                    case TargetJob.SpecialNotificationUpdated:
                        Logger.LogLine(LogLevel.Trace,
                            string.Format("{0} {1}, job={2}, NotifyIconHandler.status={3}", GetType().Name,
                            MethodBase.GetCurrentMethod().Name, job, NotifyIconHandler.status));
                        RunAsyncCmdService();

                        break;

                    // Only a parsed message whose inner job is ShowToast has an effect here. A
                    // message that fails to parse, and any other inner job, falls through to the
                    // break.
                    case TargetJob.FormNotification:
                        bool isParsed = MessageObject.parseMessage(args, out MessageObject msgObj);
                        if (isParsed)
                        {
                            switch (msgObj.job)
                            {
                                case TargetJob.ShowToast:
                                    // A string payload is shown as literal text, while a numeric
                                    // payload is treated as a ToastMsg value.
                                    if (msgObj.obj is string contentString)
                                    {
                                        ShowToast(contentString);
                                    }
                                    else if (msgObj.obj is IConvertible convertible)
                                    {
                                        try
                                        {
                                            // Convert.ToInt32 rounds non-integral numbers half to
                                            // even, so 2.5 becomes 2 and 3.5 becomes 4. Values
                                            // outside the int range throw OverflowException, which
                                            // the inner catch logs.
                                            int intValue = Convert.ToInt32(msgObj.obj);

                                            // A number with no named ToastMsg member is logged and
                                            // dropped. For example, with members 0 to 3, the value
                                            // 7 shows nothing.
                                            if (Enum.IsDefined(typeof(ToastMsg), intValue))
                                            {
                                                ToastMsg toastMsg = (ToastMsg)intValue;
                                                ShowToast(toastMsg);
                                            }
                                            else
                                            {
                                                Logger.LogLine(
                                                    LogLevel.Trace, 
                                                    $"Invalid ToastMsg value: {intValue}");
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger.LogLine(LogLevel.Trace,
                                                "Conversion to int failed: " + ex.Message);
                                        }
                                    }
                                    
                                    break;
                            }
                        }

                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Trace, 
                    string.Format("{0} {1} exception, e = {2}", GetType().Name, MethodBase.GetCurrentMethod().Name, ex.Message));
            }
        }

        /// <summary>
        /// Add the executed command into command list, and update the UserExecuted file.
        /// </summary>
        /// <param name="cmd">CliCmd</param>
        private void UpdateUserExecutedFile(CliCmd cmd)
        {
            ueh?.Add(cmd, cmd.OrderNumber);
            ueh?.Store();
        }

        /// <summary>
        /// Remove the executed command from queue according to the permission to access CLI Queue entry 
        /// with or without administrator privilege.
        /// </summary>
        /// <param name="cmd">CliCmd</param>
        private static void RemoveFromCliQueue(CliCmd cmd)
        {
            // Do not trigge queue file update while removing the executed command.
            NamedPipeClientServer.GetInstance()?.SetUserFileSystemWatcher(false);

            // Admin-privilege commands live in a separate store from user ones. Each branch
            // restores the whole store, removes the one entry and writes it back, so other queued
            // entries survive.
            if (cmd.IsCmdExecuteWithAdministratorPrivilege())
            {
                DDMextension.Utility.Cli.CliQueueHandlerAdmin queueHandlerAdmin = new DDMextension.Utility.Cli.CliQueueHandlerAdmin();
                queueHandlerAdmin.Restore();
                queueHandlerAdmin.Remove(cmd);
                queueHandlerAdmin.Store();
            }
            else
            {
                DDMextension.Utility.Cli.CliQueueHandlerUser queueHandlerUser = new DDMextension.Utility.Cli.CliQueueHandlerUser();
                queueHandlerUser.Restore();
                queueHandlerUser.Remove(cmd);
                queueHandlerUser.Store();
            }

            // Update queue file enabled.
            NamedPipeClientServer.GetInstance()?.SetUserFileSystemWatcher(true);
        }

        /// <summary>
        /// The parameters shadow the static queues of the same names; the statics are passed in by
        /// the only caller. Neither queue is modified here, so the caller clears and refills them
        /// afterwards.
        /// </summary>
        private List<CliCmd> Combine2QueueAndSort(
            Queue<CliCmd> qCmds, Queue<CliCmd> qCmdsRequiredMonitorConnect)
        {
            List<CliCmd> resultList = new List<CliCmd>();
            List<CliCmd> qCmdsList = new List<CliCmd>();
            List<CliCmd> qCmdsRequiredMonitorConnectList = new List<CliCmd>();

            // A null or empty queue contributes nothing, and two empty inputs return an empty
            // list.
            if (qCmds != null && qCmds.Count > 0)
            {
                // Can use ToList() only after Linq reference (using System.Linq)
                qCmdsList = qCmds.ToList();
            }

            if (qCmdsRequiredMonitorConnect != null && qCmdsRequiredMonitorConnect.Count > 0)
            {
                // Can use ToList() only after Linq reference (using System.Linq)
                qCmdsRequiredMonitorConnectList = qCmdsRequiredMonitorConnect.ToList();
            }

            resultList.AddRange(qCmdsList);
            resultList.AddRange(qCmdsRequiredMonitorConnectList);
            
            if (resultList.Count > 0)
            {
                // Uses the same ascending-Ticks comparison as StartService. Queues with Ticks [50,
                // 70] and [20, 60] give [20, 50, 60, 70], the order qCmds is then refilled in.
                resultList.Sort((CliCmd x, CliCmd y) =>
                    x.Ticks > y.Ticks ? 1 :
                    x.Ticks < y.Ticks ? -1 : 0);
            }
            
            return resultList;
        }

        /// <summary>
        /// Runs after each DoWork pass ends, whether the queues were emptied, the loop broke with
        /// commands parked, or DoWork threw.
        /// </summary>
        private void cmdService_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Logger.LogLine(LogLevel.Trace, 
                string.Format("{0} {1} IN, qCmds.Count={2}", GetType().Name, MethodBase.GetCurrentMethod().Name, qCmds.Count));

            // Only qCmds is checked, so FsClose also runs when the pass ended with commands still
            // parked in qCmdsRequiredMonitorConnect.
            if (qCmds.Count == 0)
            {
                cli.FsClose();
            }
        }

        /// <summary>
        /// One pass drains both queues in order and dispatches each command. Commands that are not
        /// immediate may be parked and the pass ended early. The pass stops at an exit, restart or
        /// empty queues.
        /// </summary>
        private void cmdService_DoWork(object sender, DoWorkEventArgs eventArgs)
        {
            string edid;
            // These locals receive out values from the read handlers and are reused across all
            // commands in the pass. Each branch prints its own value only after a successful call
            // sets it.
            string edidDecoded = null;
            int activeHours = 0;
            string displayMode = null;
            string manufacturedDate = null;
            string technologyType = null;
            string orientation = null;

            string audioProfile = null;
            string assetAttrsReport = null;
            string usbBPriority = null;
            string valueString = null;

            Logger.LogLine(LogLevel.Trace,
                string.Format("{0} {1} IN, qCmds.Count={2}, qCmdsRequiredMonitorConnect.Count={3}",
                    GetType().Name, MethodBase.GetCurrentMethod().Name, qCmds.Count, qCmdsRequiredMonitorConnect.Count));

            // The monitor list is read once per pass. Monitors that connect or disconnect during a
            // pass are not seen until the worker is started again, for example by a monitor event.
            MonitorInfo[] monitorInfos = DDMHandler.GetInstance()?.monitorInfos;
            ExtraAction eAction;
            
            // The counts are read outside queueLock. An item added by StartService after a count
            // reads zero is left for the next start attempt that StartService triggers.
            while (qCmds.Count > 0 || qCmdsRequiredMonitorConnect.Count > 0)
            {
                // CancelAsync in the action switch below sets this. After a restart action the
                // loop therefore stops before taking another command.
                if (cmdService.CancellationPending)
                    break;

                CliCmd cmd = null;
                eAction = ExtraAction.None;
                // qCmds is always drained first. A parked command is retried only once qCmds is
                // empty, which keeps new commands from waiting behind ones that cannot run yet.
                if (qCmds.Count > 0)
                {
                    try
                    {
                        // Dequeue is locked against StartService adding to the queue. On failure
                        // cmd stays null and the loop ends.
                        lock (queueLock)
                            cmd = qCmds.Dequeue();
                    }
                    catch (Exception ex)
                    {
                        Logger.LogLine(LogLevel.Trace,
                            string.Format("{0} {1} qCmds.Dequeue() exception, e = {2}", GetType().Name, 
                            MethodBase.GetCurrentMethod().Name, ex.Message));
                    }
                }
                else
                {
                    if (qCmdsRequiredMonitorConnect.Count > 0)
                    {
                        try
                        {
                            // Taken under the same lock as the main queue, because StartService
                            // reads this queue for its duplicate check.
                            lock (queueLock)
                                cmd = qCmdsRequiredMonitorConnect.Dequeue();
                        }
                        catch (Exception ex)
                        {
                            Logger.LogLine(LogLevel.Trace,
                                string.Format("{0} {1} qCmdsRequiredMonitorConnect.Dequeue() exception, e = {2}", GetType().Name,
                                    MethodBase.GetCurrentMethod().Name, ex.Message));
                        }
                    }
                }

                // A failed dequeue leaves cmd null and ends the pass rather than spinning on a
                // broken queue.
                if (cmd == null)
                    break;
                                
                // Immediate commands skip the readiness checks and the merge step entirely. Only
                // the other commands depend on the UI form and the KVM manager being available.
                if (!cmd.IsCmdExecuteImmediately())
                {
                    bool needQueue = false;
                    if (needQueue == false)
                    {
                        try
                        {
                            // A null full UI form, or an exception while reading it, marks the
                            // command for parking.
                            if (FormHandler.GetInstance().FullUIForm == null)
                            {
                                Logger.LogLine(
                                    LogLevel.Trace, 
                                    "CmdBackground cmdService_DoWork FormHandler.GetInstance().FullUIForm == null, queue command");
                                
                                needQueue = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.LogLine(
                                LogLevel.Trace, 
                                "CmdBackground cmdService_DoWork FormHandler.GetInstance().FullUIForm error " + ex.Message
                                + ", queue command");
                            
                            needQueue = true;
                        }

                        try
                        {
                            // The instance is discarded; the call only tests whether the KVM
                            // manager singleton can be obtained without throwing.
                            DDMSKvmSystemManager _ = DDMSKvmSystemManager.GetInstance();
                        }
                        catch (Exception ex)
                        {
                            Logger.LogLine(
                                LogLevel.Trace, 
                                "CmdBackground cmdService_DoWork DDMSKvmSystemManager.GetInstance() error " + ex.Message
                               + ", queue command");
                            
                            needQueue = true;
                        }
                    }

                    // If not fit command execute condition, then put it into qCmdsRequiredMonitorConnect queue
                    if (needQueue)
                    {
                        // The parked command goes to the back of the second queue. With qCmds [A,
                        // B] where A must be parked, B runs next. When qCmds is empty, A is
                        // dequeued from the second queue and checked again. If it still cannot run
                        // it is parked once more and, with qCmds empty, the pass ends until a
                        // monitor event or StartService restarts it.
                        Logger.LogLine(
                            LogLevel.Trace, 
                            "CmdBackground cmdService_DoWork queue " + cmd.Cmd + " to qCmdsRequiredMonitorConnect");
                        
                        lock (queueLock)
                            qCmdsRequiredMonitorConnect.Enqueue(cmd);

                        if (qCmds.Count > 0)
                            continue;
                        
                        break;
                    }

                    // Conditions are met but earlier commands are parked. The current command
                    // joins them, both queues are merged by Ticks, and qCmds is refilled, so the
                    // oldest command runs first. With current Ticks 80, parked [30] and qCmds
                    // [90], qCmds becomes [30, 80, 90] and the second queue is empty.
                    if (qCmdsRequiredMonitorConnect.Count > 0)
                    {
                        // If it's ready to execute commands, then the commands in qCmds and qCmdsRequiredMonitorConnect
                        // need to be combined and sorted, put them into qCmds, and clear qCmdsRequiredMonitorConnect.
                        lock (queueLock)
                        {
                            qCmdsRequiredMonitorConnect.Enqueue(cmd);

                            List<CliCmd> combinedCmdList =
                                Combine2QueueAndSort(qCmds, qCmdsRequiredMonitorConnect);

                            // The list always holds at least the command just added, so this
                            // branch is always taken and the loop restarts with the merged queue.
                            if (combinedCmdList != null && combinedCmdList.Count > 0)
                            {
                                Logger.LogLine(
                                    LogLevel.Trace, 
                                    string.Format("{0} {1} monitor connected and qCmdsRequiredMonitorConnect.Count > 0. qCmds={2}, qCmdsRequiredMonitorConnect={3}",
                                    GetType().Name, MethodBase.GetCurrentMethod().Name, qCmds.Count, qCmdsRequiredMonitorConnect.Count));

                                qCmds.Clear();
                                qCmdsRequiredMonitorConnect.Clear();
                                
                                foreach (var item in combinedCmdList)
                                {
                                    qCmds.Enqueue(item);
                                }

                                continue;
                            }
                        }
                    }
                }

                // Copies are taken only for the debug log lines below.
                string tmp_cmd = cmd.Cmd;
                int tmp_preIndex = cmd.PreIndex;
                string tmp_modelName = cmd.ModelName;
                string tmp_serviceTag = cmd.ServiceTag;
                List<string> tmp_params = cmd.Params;
                uint tmp_orderNumber = cmd.OrderNumber;
                // Computed here for logging; the same check is made again in the condition below.
                var tmp_IsOrderNumberLargeThanQueue = ueh.IsOrderNumberLargeThanQueue(cmd);
                string consoleOutputLogHeader = cmd.GetConsoleOutputComposeAll();

                Logger.LogLine(LogLevel.Debug,
                    string.Format("{0} {1}, Cmd={2}, PreIndex={3}, ModelName={4}, ServiceTag={5}, Params={6}, OrderNumber={7}",
                        GetType().Name, MethodBase.GetCurrentMethod().Name, tmp_cmd, tmp_preIndex,
                        tmp_modelName, tmp_serviceTag, string.Join(",", tmp_params), tmp_orderNumber));
                Logger.LogLine(LogLevel.Debug,
                    string.Format("{0} {1}, eAction={2}, IsOrderNumberLargeThanQueue={3}",
                        GetType().Name, MethodBase.GetCurrentMethod().Name, eAction, tmp_IsOrderNumberLargeThanQueue));

                // A command for which IsOrderNumberLargeThanQueue returns true is not run and gets
                // no status output, but it still reaches the recording or queue-removal step
                // below.
                if (eAction == ExtraAction.None && !ueh.IsOrderNumberLargeThanQueue(cmd))
                {
                    bool preIndexCondition = true;
                    CliStatusCode result = CliStatusCode.SWError;
                    
                    // A command whose PreIndex does not fit the current monitor list gets
                    // MonitorOutOfRange and is not dispatched.
                    preIndexCondition = cmd.IsPreindexLegal(monitorInfos);

                    if (!preIndexCondition)
                    {
                        CliCmdHandler.OutputStatus(cmd, CliStatusCode.MonitorOutOfRange);
                    }
                    
                    if (preIndexCondition)
                    {
                        // Dispatch is by command name through IsCmdEquals, first match wins.
                        // Branches that return a CliStatusCode usually pass it straight to
                        // OutputStatus.
                        if (cmd.IsCmdEquals("Log"))
                        {
                            result = CliCmdHandler.Log(cmd);
                            CliCmdHandler.OutputStatus(cmd, result);
                        }
                        else if (cmd.IsCmdEquals("Console"))
                        {
                            CliCmdHandler.ConsoleShow(cmd);
                        }
                        else if (cmd.IsCmdEquals("DisplayModel"))
                        {
                            // A missing or empty first parameter makes this branch do nothing.
                            string model_name = cmd?.GetNthParam(0);

                            if (!string.IsNullOrEmpty(model_name))
                            {
                                // Waits up to 600 × 500 ms, about 300 seconds, for the full UI
                                // form. It then waits up to 20 × 500 ms, about 10 seconds, for the
                                // background status to leave Processing. The worker thread blocks
                                // for that whole time.
                                int delayFormShow = 600;
                                var formHandler = FormHandler.GetInstance();
                                // wait until windowform has been initialized
                                while (formHandler?.FullUIForm == null && delayFormShow > 0)
                                {
                                    Thread.Sleep(500);
                                    Logger.LogLine(LogLevel.Trace, "Form is null, wait...");
                                    delayFormShow--;
                                }

                                // backgound check
                                delayFormShow = 20;
                                while (NotifyIconHandler.status == MainBackgroundStatus.Processing && delayFormShow > 0)
                                {
                                    Thread.Sleep(500);
                                    delayFormShow--;
                                }

                                // Either wait timing out sets the DisplayModel failure code and
                                // only logs it. Otherwise the form is shown for the named model,
                                // with a forced refresh of its list.
                                if (formHandler?.FullUIForm == null || NotifyIconHandler.status == MainBackgroundStatus.Processing)
                                {
                                    result = CliStatusCode.ExecuteDisplayModelFail;
                                    Logger.LogLine(LogLevel.Trace, "Wait timeout. DisplayModel return fail.");
                                }
                                else
                                {
                                    // close setting UI if it exist
                                    formHandler?.FullUIForm.FullUIShow(true, model_name, false, false); // force refresh ui-list
                                }
                            }
                        }
                        else if (cmd.IsCmdEquals("Connect"))
                        {
                            // Connect and Disconnect each hand the whole command to their handler
                            // and report the returned status.
                            Logger.LogLine(LogLevel.Debug, "Connect, ConnectSOLTARIX");
                            result = CliCmdHandler.ConnectSOLTARIX(cmd);
                            CliCmdHandler.OutputStatus(cmd, result);
                        }
                        else if (cmd.IsCmdEquals("Disconnect"))
                        {
                            Logger.LogLine(LogLevel.Debug, "Disconnect, DisconnectSOLTARIX");
                            result = CliCmdHandler.DisconnectSOLTARIX(cmd);
                            CliCmdHandler.OutputStatus(cmd, result);
                        }
                        else if (cmd.IsCmdEquals("ShowNKVM"))
                        {
                            Logger.LogLine(LogLevel.Debug, "ShowKVM");
                            // The window is shown only on success. Params 0, 1 and 2 must then be
                            // integers for left, top and scale ratio. int.Parse throws on a
                            // missing or non-numeric value, and nothing in DoWork catches it, so
                            // the pass ends and BackgroundWorker passes the exception to
                            // RunWorkerCompleted as e.Error.
                            result = CliCmdHandler.ShowNKVM(cmd);

                            if (result == CliStatusCode.SucceedPassNoError)
                            {
                                Logger.LogLine(LogLevel.Debug, "ShowKVMSuccess");
                                int left = int.Parse(cmd.Params[0]);
                                int top = int.Parse(cmd.Params[1]);
                                int localScaleRatio = int.Parse(cmd.Params[2]);
                                NkvmWinMgr nm = new NkvmWinMgr();
                                nm.ShowAt(left, top, localScaleRatio, DDMextension.Utility.MonitorLocationUtils.GetInstance());
                            }

                            CliCmdHandler.OutputStatus(cmd, result);
                        }
                        else if (cmd.IsCmdEquals("Inventory"))
                        {
                            result = CliCmdHandler.Inventory(cmd);
                            CliCmdHandler.OutputStatus(cmd, result);
                        }
                        else if (cmd.IsCmdEquals("SurveyOnly"))
                        {
                            // A successful survey sets the exit action. The process is killed
                            // after the command is recorded or removed below.
                            result = CliCmdHandler.SurveyOnly(cmd);
                            CliCmdHandler.OutputStatus(cmd, result);

                            if (result == CliStatusCode.SucceedPassNoError)
                            {
                                eAction = ExtraAction.DDM_Exit;
                            }
                        }
                        else if (cmd.IsCmdEquals("SaveDiagnosticReport"))
                        {
                            result = CliCmdHandler.SaveDiagnosticReport(cmd);
                            CliCmdHandler.OutputStatus(cmd, result);
                        }
                        else if (cmd.IsCmdEquals("CountMonitorsCI"))
                        {
                            // Prints the count as a plain number string, not a status code.
                            int monitor_count = cli.MonitorNumberCI();
                            CliCmdHandler.OutputStatus(cmd, monitor_count.ToString());
                        }
                        else if (cmd.IsCmdEquals("ReadAssetAttributes"))
                        {
                            // Per-monitor pattern used by most read and write branches. Each
                            // monitor matching the command's PreIndex and service tag gets its own
                            // status line. A success with a value prints the value itself, and an
                            // empty match list prints one NoMonitorFitConditions line.
                            var matchMonitorInfoList = cmd.GetMonitorInfosFitPreindexAndServicetag(monitorInfos);
                            foreach (var item in matchMonitorInfoList)
                            {
                                result = CliCmdHandler.ReadAssetAttributes(item, out assetAttrsReport);
                                if (result == CliStatusCode.SucceedPassNoError)
                                {
                                    CliCmdHandler.OutputStatus(cmd, assetAttrsReport);
                                }
                                else
                                {
                                    CliCmdHandler.OutputStatus(cmd, result);
                                }
                            }

                            if (matchMonitorInfoList.Count == 0)
                                CliCmdHandler.OutputStatus(cmd, CliStatusCode.NoMonitorFitConditions);
                        }
                        else if (cmd.IsCmdEquals("ReadEDID"))
                        {
                            var matchMonitorInfoList = cmd.GetMonitorInfosFitPreindexAndServicetag(monitorInfos);
                            foreach (var item in matchMonitorInfoList)
                            {
                                // The EDID already held in the monitor list is printed as is. No
                                // handler is called, so this branch never reports a failure status
                                // per monitor.
                                edid = item.edid;
                                
                                CliCmdHandler.OutputStatus(cmd, edid);
                            }

                            if (matchMonitorInfoList.Count == 0)
                                CliCmdHandler.OutputStatus(cmd, CliStatusCode.NoMonitorFitConditions);
                        }
                        else if (cmd.IsCmdEquals("ReadCurrentResolutionRefreshRate"))
                        {
                            var matchMonitorInfoList = cmd.GetMonitorInfosFitPreindexAndServicetag(monitorInfos);
                            foreach (var item in matchMonitorInfoList)
                            {
                                result = CliCmdHandler.ReadCurrentResolutionRefreshRate(item, cmd);
                                CliCmdHandler.OutputStatus(cmd, result);
                            }

                            if (matchMonitorInfoList.Count == 0)
                                CliCmdHandler.OutputStatus(cmd, CliStatusCode.NoMonitorFitConditions);
                        }
                        else if (cmd.IsCmdEquals("ReadAllResolutionRefreshRate"))
                        {
                            var matchMonitorInfoList = cmd.GetMonitorInfosFitPreindexAndServicetag(monitorInfos);
                            foreach (var item in matchMonitorInfoList)
                            {
                                result = CliCmdHandler.ReadAllResolutionRefreshRate(item, cmd);
                                CliCmdHandler.OutputStatus(cmd, result);
                            }

                            if (matchMonitorInfoList.Count == 0)
                                CliCmdHandler.OutputStatus(cmd, CliStatusCode.NoMonitorFitConditions);
                        }
                        else if (cmd.IsCmdEquals("WriteResolution"))
                        {
                            var matchMonitorInfoList = cmd.GetMonitorInfosFitPreindexAndServicetag(monitorInfos);
                            foreach (var item in matchMonitorInfoList)
                            {
                                // The boolean result maps to SucceedPassNoError or FailedWrite. No
                                // finer error code is available from this call.
                                bool isSucceed = MISCLibrary.WriteResolution(item, cmd.Params);
                                CliCmdHandler.OutputStatus(
                                    cmd, isSucceed ? CliStatusCode.SucceedPassNoError : CliStatusCode.FailedWrite);
                            }
                            
                            if (matchMonitorInfoList.Count == 0)
                                CliCmdHandler.OutputStatus(cmd, CliStatusCode.NoMonitorFitConditions);
                        }
                        else if (cmd.IsCmdEquals("WriteRefreshRate"))
                        {
                            var matchMonitorInfoList = cmd.GetMonitorInfosFitPreindexAndServicetag(monitorInfos);
                            foreach (var item in matchMonitorInfoList)
                            {
                                bool isSucceed = MISCLibrary.WriteRefreshRate(item, cmd.Params);
                                CliCmdHandler.OutputStatus(
                                    cmd, isSucceed ? CliStatusCode.SucceedPassNoError : CliStatusCode.FailedWrite);
                            }
                            
                            if (matchMonitorInfoList.Count == 0)
                                CliCmdHandler.OutputStatus(cmd, CliStatusCode.NoMonitorFitConditions);
                        }
                        else if (cmd.IsCmdEquals("WriteResolutionRefreshRate"))
                        {
                            var matchMonitorInfoList = cmd.GetMonitorInfosFitPreindexAndServicetag(monitorInfos);
                            foreach (var item in matchMonitorInfoList)
                            {
                                result = CliCmdHandler.WriteResolutionRefreshRate(item, cmd);
                                CliCmdHandler.OutputStatus(cmd, result);
                            }
                            
                            if (matchMonitorInfoList.Count == 0)
                                CliCmdHandler.OutputStatus(cmd, CliStatusCode.NoMonitorFitConditions);
                        }
                        else if (cmd.IsCmdEquals("ReadDecodedEDID"))
                        {
                            var matchMonitorInfoList = cmd.GetMonitorInfosFitPreindexAndServicetag(monitorInfos);
                            foreach (var item in matchMonitorInfoList)
                            {
                                result = CliCmdHandler.ReadDecodedEDID(item, out edidDecoded);

                                if (result == CliStatusCode.SucceedPassNoError)
                                {
                                    CliCmdHandler.OutputStatus(cmd, edidDecoded);
                                }
                                else
                                {
                                    CliCmdHandler.OutputStatus(cmd, result);
                                }
                            }
                            
                            if (matchMonitorInfoList.Count == 0)
                                CliCmdHandler.OutputStatus(cmd, CliStatusCode.NoMonitorFitConditions);
                        }
                        else if (cmd.IsCmdEquals("ReadMonitorActiveHours"))
                        {
                            var matchMonitorInfoList = cmd.GetMonitorInfosFitPreindexAndServicetag(monitorInfos);
                            foreach (var item in matchMonitorInfoList)
                            {
                                result = CliCmdHandler.ReadMonitorActiveHours(item, out activeHours);

                                if (result == CliStatusCode.SucceedPassNoError)
                                {
                                    CliCmdHandler.OutputStatus(cmd, activeHours.ToString());
                                }
                                else
                                {
                                    CliCmdHandler.OutputStatus(cmd, result);
                                }
                            }
                            
                            if (matchMonitorInfoList.Count == 0)
                                CliCmdHandler.OutputStatus(cmd, CliStatusCode.NoMonitorFitConditions);
                        }
                        else if (cmd.IsCmdEquals("ReadManufacturedDate"))
                        {
                            var matchMonitorInfoList = cmd.GetMonitorInfosFitPreindexAndServicetag(monitorInfos);
                            foreach (var item in matchMonitorInfoList)
                            {
                                result = CliCmdHandler.ReadManufacturedDate(item, out manufacturedDate);

                                if (result == CliStatusCode.SucceedPassNoError)
                                {
                                    CliCmdHandler.OutputStatus(cmd, manufacturedDate);
                                }
                                else
                                {
                                    CliCmdHandler.OutputStatus(cmd, result);
                                }
                            }
                            
                            if (matchMonitorInfoList.Count == 0)
                                CliCmdHandler.OutputStatus(cmd, CliStatusCode.NoMonitorFitConditions);
                        }
                        else if (cmd.IsCmdEquals("ReadTechnologyType"))
                        {
                            var matchMonitorInfoList = cmd.GetMonitorInfosFitPreindexAndServicetag(monitorInfos);
                            foreach (var item in matchMonitorInfoList)
                            {
                                result = CliCmdHandler.ReadTechnologyType(item, out technologyType);

                                if (result == CliStatusCode.SucceedPassNoError)
                                {
                                    CliCmdHandler.OutputStatus(cmd, technologyType);
                                }
                                else
                                {
                                    CliCmdHandler.OutputStatus(cmd, result);
                                }
                            }
                            
                            if (matchMonitorInfoList.Count == 0)
                                CliCmdHandler.OutputStatus(cmd, CliStatusCode.NoMonitorFitConditions);
                        }
                        else if (cmd.IsCmdEquals("PostAdminMessage"))
                        {
                            // The parameters are joined with single spaces, so ["Hello", "team"]
                            // gives "Hello team". An empty parameter list gives an empty string,
                            // which shows no toast and reports ParameterInvalid.
                            string str = string.Join(" ", cmd.Params);
                            if (!string.IsNullOrEmpty(str))
                            {
                                ToastHandler toastHandler = new ToastHandler();
                                toastHandler.ShowToast("", str);
                            }

                            CliCmdHandler.OutputStatus(cmd,
                                string.IsNullOrEmpty(str) ? CliStatusCode.ParameterInvalid : CliStatusCode.SucceedPassNoError);
                        }
                        else if (cmd.IsCmdEquals("AssetReport"))
                        {
                            result = CliCmdHandler.AssetReport(cmd);
                            CliCmdHandler.OutputStatus(cmd, result);
                        }
                        else if (cmd.IsCmdEquals("ReadSerialNumber"))
                        {
                            // All monitors in the list are read, without PreIndex or service-tag
                            // filtering. A null monitor list prints no status at all, while an
                            // empty one prints NoMonitorFitConditions.
                            if (monitorInfos != null)
                            {
                                string serialNumber = null;
                                foreach (MonitorInfo info in monitorInfos)
                                {
                                    // only support native monitor
                                    result = CliCmdHandler.ReadSerialNumber(info, out serialNumber);
                                    if (result == CliStatusCode.SucceedPassNoError)
                                    {
                                        CliCmdHandler.OutputStatus(cmd, serialNumber);
                                    }
                                    else
                                    {
                                        CliCmdHandler.OutputStatus(cmd, result);
                                    }
                                }

                                if (monitorInfos.Length == 0)
                                    CliCmdHandler.OutputStatus(cmd, CliStatusCode.NoMonitorFitConditions);
                            }
                        }
                        else if (cmd.IsCmdEquals("ReadServiceTag"))
                        {
                            if (monitorInfos != null)
                            {
                                string serviceTag = null;
                                foreach (MonitorInfo info in monitorInfos)
                                {
                                    // only support native monitor
                                    result = CliCmdHandler.ReadServiceTag(info, out serviceTag);
                                    if (result == CliStatusCode.SucceedPassNoError)
                                    {
                                        CliCmdHandler.OutputStatus(cmd, serviceTag);
                                    }
                                    else
                                    {
                                        CliCmdHandler.OutputStatus(cmd, result);
                                    }
                                }

                                if (monitorInfos.Length == 0)
                                    CliCmdHandler.OutputStatus(cmd, CliStatusCode.NoMonitorFitConditions);
                            }
                        }
                        else if (cmd.IsCmdEquals("ExportSettings"))
                        {
                            var matchMonitorInfoList = cmd.GetMonitorInfosFitPreindexAndServicetag(monitorInfos);
                            foreach (var info in matchMonitorInfoList)
                            {
                                // The parameter check runs once per matched monitor, so each
                                // monitor gets its own success path or error report.
                                result = CliCmdHandler.CheckImportExportSettingsParam(cmd);

                                if (result == CliStatusCode.SucceedPassNoError)
                                {
                                    // The export runs later on the UI dispatcher through
                                    // BeginInvoke, so the worker moves on without waiting. Its
                                    // result is reported through the export-finish event, not
                                    // here. Each iteration's lambda captures its own info, because
                                    // foreach declares a fresh variable per iteration.
                                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                        new Action(() =>
                                        {
                                            var objs = ClassApplicationSettings.GetInstance();
                                            
                                            lock (objs)
                                            {
                                                // Removing the handler before adding it keeps
                                                // exactly one subscription, however many export or
                                                // import commands have run.
                                                ApplicationSettings.OnExportFinishEvent -=
                                                    objs.OnCLIApplicationSettingsExportFinish;
                                                ApplicationSettings.OnExportFinishEvent +=
                                                    objs.OnCLIApplicationSettingsExportFinish;
                                                
                                                objs?.SetCli(cli);
                                                objs?.Export(true, cmd.GetNthParam(0), info);
                                            }
                                        }));
                                }
                                else
                                {
                                    CliCmdHandler.OutputStatus(cmd, result);
                                    // An invalid parameter reports the status and also shows the
                                    // invalid-characters message for this monitor.
                                    ApplicationSettings objs = ClassApplicationSettings.GetInstance();
                                    objs?.ShowApplicationSettingsImportExportHasInvalidCharacters(
                                        info, cmd.GetNthParam(0));
                                }
                            }
                            
                            if (matchMonitorInfoList.Count == 0)
                                CliCmdHandler.OutputStatus(cmd, CliStatusCode.NoMonitorFitConditions);
                        }
                        else if (cmd.IsCmdEquals("ImportSettings"))
                        {
                            // Unlike export, the check runs once per command and no monitor list
                            // is used. A failure passes null as the monitor to the
                            // invalid-characters message.
                            result = CliCmdHandler.CheckImportExportSettingsParam(cmd);

                            if (result == CliStatusCode.SucceedPassNoError)
                            {
                                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                    new Action(() =>
                                    {
                                        var objs = ClassApplicationSettings.GetInstance();
                                        objs?.SetCli(cli);
                                        
                                        lock (objs)
                                        {
                                            // Both the export-finish and import-status events are
                                            // re-subscribed with the remove-then-add pattern, so
                                            // repeated imports never stack duplicate handlers.
                                            ApplicationSettings.OnExportFinishEvent -=
                                                objs.OnCLIApplicationSettingsExportFinish;
                                            ApplicationSettings.OnExportFinishEvent +=
                                                objs.OnCLIApplicationSettingsExportFinish;
                                            ApplicationSettings.OnImportStatusChangeEvent -=
                                                objs.OnCLIApplicationSettingsImportStatusChange;
                                            ApplicationSettings.OnImportStatusChangeEvent +=
                                                objs.OnCLIApplicationSettingsImportStatusChange;
                                            
                                            objs?.Import(true, cmd.GetNthParam(0));
                                        }
                                    }));
                            }
                            else
                            {
                                CliCmdHandler.OutputStatus(cmd, result);
                                ApplicationSettings objs = ClassApplicationSettings.GetInstance();
                                objs?.ShowApplicationSettingsImportExportHasInvalidCharacters(
                                    null, cmd.GetNthParam(0));
                            }
                        }
                        else if (cmd.IsCmdEquals("PrimaryMonitorforSync"))
                        {
                            var matchMonitorInfoList = cmd.GetMonitorInfosFitPreindexAndServicetag(monitorInfos);
                            foreach (var item in matchMonitorInfoList)
                            {
                                result = CliCmdHandler.PrimaryMonitorforSync(item, cmd);
                                CliCmdHandler.OutputStatus(cmd, result);
                            }
                            
                            if (matchMonitorInfoList.Count == 0)
                                CliCmdHandler.OutputStatus(cmd, CliStatusCode.NoMonitorFitConditions);
                        }
                        else if (cmd.IsCmdEquals("AutoBrightnessRangeLevel"))
                        {
                            var matchMonitorInfoList = cmd.GetMonitorInfosFitPreindexAndServicetag(monitorInfos);
                            foreach (var item in matchMonitorInfoList)
                            {
                                result = CliCmdHandler.AutoBrightnessRangeLevel(item, cmd);
                                CliCmdHandler.OutputStatus(cmd, result);
                            }
                            
                            if (matchMonitorInfoList.Count == 0)
                                CliCmdHandler.OutputStatus(cmd, CliStatusCode.NoMonitorFitConditions);
                        }
                        else if (cmd.IsCmdEquals("ReadUsbCPrioritization"))
                        {
                            var matchMonitorInfoList = cmd.GetMonitorInfosFitPreindexAndServicetag(monitorInfos);
                            foreach (var item in matchMonitorInfoList)
                            {
                                result = CliCmdHandler.ReadUsbCPrioritization(item, cmd, out usbBPriority);
                                if (result == CliStatusCode.SucceedPassNoError)
                                {
                                    CliCmdHandler.OutputStatus(cmd, usbBPriority);
                                }
                                else
                                {
                                    CliCmdHandler.OutputStatus(cmd, result);
                                }
                            }
                            
                            if (matchMonitorInfoList.Count == 0)
                                CliCmdHandler.OutputStatus(cmd, CliStatusCode.NoMonitorFitConditions);
                        }
                        else if (cmd.IsCmdEquals("WriteUsbCPrioritization"))
                        {
                            var matchMonitorInfoList = cmd.GetMonitorInfosFitPreindexAndServicetag(monitorInfos);
                            foreach (var item in matchMonitorInfoList)
                            {
                                result = CliCmdHandler.WriteUsbCPrioritization(item, cmd);
                                CliCmdHandler.OutputStatus(cmd, result);
                            }
                            
                            if (matchMonitorInfoList.Count == 0)
                                CliCmdHandler.OutputStatus(cmd, CliStatusCode.NoMonitorFitConditions);
                        }
                        
                        else if (cmd.IsCmdEquals("Speaker"))
                        {
                            var matchMonitorInfoList = cmd.GetMonitorInfosFitPreindexAndServicetag(monitorInfos);
                            foreach (var item in matchMonitorInfoList)
                            {
                                result = CliCmdHandler.Speaker(item, cmd);
                                CliCmdHandler.OutputStatus(cmd, result);
                            }
                            
                            if (matchMonitorInfoList.Count == 0)
                                CliCmdHandler.OutputStatus(cmd, CliStatusCode.NoMonitorFitConditions);
                        }
                        else if (cmd.IsCmdEquals("Microphone"))
                        {
                            var matchMonitorInfoList = cmd.GetMonitorInfosFitPreindexAndServicetag(monitorInfos);
                            foreach (var item in matchMonitorInfoList)
                            {
                                result = CliCmdHandler.Microphone(item, cmd);
                                CliCmdHandler.OutputStatus(cmd, result);
                            }
                            
                            if (matchMonitorInfoList.Count == 0)
                                CliCmdHandler.OutputStatus(cmd, CliStatusCode.NoMonitorFitConditions);
                        }
                        else if (cmd.IsCmdEquals("ReadAudioProfile"))
                        {
                            var matchMonitorInfoList = cmd.GetMonitorInfosFitPreindexAndServicetag(monitorInfos);
                            foreach (var item in matchMonitorInfoList)
                            {
                                result = CliCmdHandler.ReadAudioProfile(item, out audioProfile);

                                if (result == CliStatusCode.SucceedPassNoError)
                                {
                                    CliCmdHandler.OutputStatus(cmd, audioProfile);
                                }
                                else
                                {
                                    CliCmdHandler.OutputStatus(cmd, result);
                                }
                            }
                            
                            if (matchMonitorInfoList.Count == 0)
                                CliCmdHandler.OutputStatus(cmd, CliStatusCode.NoMonitorFitConditions);
                        }
                        else if (cmd.IsCmdEquals("WriteAudioProfile"))
                        {
                            var matchMonitorInfoList = cmd.GetMonitorInfosFitPreindexAndServicetag(monitorInfos);
                            foreach (var item in matchMonitorInfoList)
                            {
                                result = CliCmdHandler.WriteAudioProfile(item, cmd);
                                CliCmdHandler.OutputStatus(cmd, result);
                            }
                            
                            if (matchMonitorInfoList.Count == 0)
                                CliCmdHandler.OutputStatus(cmd, CliStatusCode.NoMonitorFitConditions);
                        }
                        else if (cmd.IsCmdEquals("CountMonitors"))
                        {
                            // Same shape as CountMonitorsCI but uses the CLI object's other count
                            // method.
                            var monitorInfo = cli.MonitorNumber();
                            CliCmdHandler.OutputStatus(cmd, monitorInfo.ToString());
                        }
                        else if (cmd.IsCmdEquals("ReadDisplayMode"))
                        {
                            var matchMonitorInfoList = cmd.GetMonitorInfosFitPreindexAndServicetag(monitorInfos);
                            foreach (var item in matchMonitorInfoList)
                            {
                                result = CliCmdHandler.ReadDisplayMode(item, out displayMode);

                                if (result == CliStatusCode.SucceedPassNoError)
                                {
                                    CliCmdHandler.OutputStatus(cmd, displayMode);
                                }
                                else
                                {
                                    CliCmdHandler.OutputStatus(cmd, result);
                                }
                            }
                            
                            if (matchMonitorInfoList.Count == 0)
                                CliCmdHandler.OutputStatus(cmd, CliStatusCode.NoMonitorFitConditions);
                        }
                        else if (cmd.IsCmdEquals("WriteOptimalResolution"))
                        {
                            var matchMonitorInfoList = cmd.GetMonitorInfosFitPreindexAndServicetag(monitorInfos);
                            foreach (var item in matchMonitorInfoList)
                            {
                                result = CliCmdHandler.WriteOptimalResolution(item);
                                CliCmdHandler.OutputStatus(cmd, result);
                            }
                            
                            if (matchMonitorInfoList.Count == 0)
                                CliCmdHandler.OutputStatus(cmd, CliStatusCode.NoMonitorFitConditions);
                        }
                        else if (cmd.IsCmdEquals("ReadOrientation"))
                        {
                            var matchMonitorInfoList = cmd.GetMonitorInfosFitPreindexAndServicetag(monitorInfos);
                            foreach (var item in matchMonitorInfoList)
                            {
                                result = CliCmdHandler.ReadOrientation(item, out orientation);

                                if (result == CliStatusCode.SucceedPassNoError)
                                {
                                    CliCmdHandler.OutputStatus(cmd, orientation);
                                }
                                else
                                {
                                    CliCmdHandler.OutputStatus(cmd, result);
                                }
                            }
                            
                            if (matchMonitorInfoList.Count == 0)
                                CliCmdHandler.OutputStatus(cmd, CliStatusCode.NoMonitorFitConditions);
                        }
                        else if (cmd.IsCmdEquals("Rotate"))
                        {
                            var matchMonitorInfoList = cmd.GetMonitorInfosFitPreindexAndServicetag(monitorInfos);
                            foreach (var item in matchMonitorInfoList)
                            {
                                result = CliCmdHandler.Rotate(item, cmd);
                                CliCmdHandler.OutputStatus(cmd, result);
                            }
                            
                            if (matchMonitorInfoList.Count == 0)
                                CliCmdHandler.OutputStatus(cmd, CliStatusCode.NoMonitorFitConditions);
                        }
                        else if (cmd.IsCmdEquals("WriteEALayout"))
                        {
                            var matchMonitorInfoList = cmd.GetMonitorInfosFitPreindexAndServicetag(monitorInfos);
                            foreach (var item in matchMonitorInfoList)
                            {
                                result = CliCmdHandler.WriteEALayout(item, cmd);
                                CliCmdHandler.OutputStatus(cmd, result);
                            }
                            
                            if (matchMonitorInfoList.Count == 0)
                                CliCmdHandler.OutputStatus(cmd, CliStatusCode.NoMonitorFitConditions);
                        }
                        // Write Monitor Power on/off
                        else if (cmd.IsCmdEquals("WriteMonitorPower"))
                        {
                            // Param 0 is passed as is, and the boolean result maps to success or
                            // FailedWrite.
                            result = cli.WriteMonitorPower(cmd.GetNthParam(0)) ? CliStatusCode.SucceedPassNoError : CliStatusCode.FailedWrite;
                            CliCmdHandler.OutputStatus(cmd, result);
                        }
                        else if (cmd.IsCmdEquals("ForceRestart"))
                        {
                            // No status is printed here. The action switch below cancels the
                            // worker, then asks the handler to restart.
                            eAction = ExtraAction.DDM_ForceRestart;
                        }
                        else if (cmd.IsCmdEquals("Exit"))
                        {
                            // Toasts are cleared before the exit action, because the process is
                            // killed after the command is recorded.
                            ToastHandler.ClearToast();
                            eAction = ExtraAction.DDM_Exit;                           
                        }
                        else if (cmd.IsCmdEquals("DebugWrite"))
                        {
                            var matchMonitorInfoList = cmd.GetMonitorInfosFitPreindexAndServicetag(monitorInfos);
                            foreach (var item in matchMonitorInfoList)
                            {
                                result = CliCmdHandler.DebugWrite(item, cmd);
                                CliCmdHandler.OutputStatus(cmd, result);
                            }
                            
                            if (matchMonitorInfoList.Count == 0)
                                CliCmdHandler.OutputStatus(cmd, CliStatusCode.NoMonitorFitConditions);
                        }
                        else if (cmd.IsCmdEquals("DebugRead"))
                        {
                            var matchMonitorInfoList = cmd.GetMonitorInfosFitPreindexAndServicetag(monitorInfos);
                            foreach (var item in matchMonitorInfoList)
                            {
                                result = CliCmdHandler.DebugRead(item, cmd, out valueString);
                                if (result == CliStatusCode.SucceedPassNoError)
                                {
                                    CliCmdHandler.OutputStatus(cmd, valueString);
                                }
                                else
                                {
                                    CliCmdHandler.OutputStatus(cmd, result);
                                }
                            }
                            
                            if (matchMonitorInfoList.Count == 0)
                                CliCmdHandler.OutputStatus(cmd, CliStatusCode.NoMonitorFitConditions);
                        }
                        else if (cmd.IsCmdEquals("Wait"))
                        {
                            // The first parameter is whole seconds, so "5" waits 5000 ms on the
                            // worker thread and delays every later command. A non-integer or
                            // missing parameter reports ParameterInvalid. In the default unchecked
                            // context, a value above 2147483 wraps when multiplied by 1000.
                            if (cmd.Params.Count > 0)
                            {
                                int waitTimeSec = 0;
                                if (int.TryParse(cmd.GetNthParam(0), out waitTimeSec))
                                {
                                    cli.Wait(waitTimeSec * 1000);
                                    CliCmdHandler.OutputStatus(cmd, CliStatusCode.SucceedPassNoError);
                                }
                                else
                                {
                                    CliCmdHandler.OutputStatus(cmd, CliStatusCode.ParameterInvalid);
                                }
                            }
                            else
                            {
                                CliCmdHandler.OutputStatus(cmd, CliStatusCode.ParameterInvalid);
                            }
                        }
                        else if (cmd.IsCmdEquals("TestMode"))
                        {
                            result = CliCmdHandler.TestMode(cmd);
                            CliCmdHandler.OutputStatus(cmd, result);
                        }
                        else if (cmd.IsCmdEquals("Writeloglevel"))
                        {
                            result = CliCmdHandler.Writeloglevel(cmd);
                            CliCmdHandler.OutputStatus(cmd, result);
                        }
                        else if (cmd.IsCmdEquals("NoUpdate"))
                        {
                            // The result of this call and of the telemetry call is kept only in
                            // result, and neither command prints a status.
                            result = CliCmdHandler.NoUpdate(cmd);
                            // Don't output status for No Update
                        }
                        else if (cmd.IsCmdEquals("Telemetry") || cmd.IsCmdEquals("TelemetryOnOff") || cmd.IsCmdEquals("TelemetryEnableDisable"))
                        {
                            result = CliCmdHandler.Telemetry(cmd);
                            // Don't output status for Telemetry
                        }
                        else if (cmd.IsCmdEquals("ScreenNotification"))
                        {
                            result = CliCmdHandler.ScreenNotification(cmd);
                            CliCmdHandler.OutputStatus(cmd, result);
                        }
                        else if (cmd.IsCmdEquals("LockRotate"))
                        {
                            result = CliCmdHandler.LockRotate(cmd);
                            CliCmdHandler.OutputStatus(cmd, result);
                        }
                        else if (cmd.IsCmdEquals("AutoStartup"))
                        {
                            result = CliCmdHandler.AutoStartup(cmd);
                            CliCmdHandler.OutputStatus(cmd, result);
                        }
                        else if (cmd.IsCmdEquals("PowerNap"))
                        {
                            var matchMonitorInfoList = cmd.GetMonitorInfosFitPreindexAndServicetag(monitorInfos);
                            foreach (var item in matchMonitorInfoList)
                            {
                                result = CliCmdHandler.PowerNap(item, cmd);
                                CliCmdHandler.OutputStatus(cmd, result);
                            }
                            
                            if (matchMonitorInfoList.Count == 0)
                                CliCmdHandler.OutputStatus(cmd, CliStatusCode.NoMonitorFitConditions);
                        }
                        else if (cmd.IsCmdEquals("WriteAppLanguage"))
                        {
                            result = CliCmdHandler.WriteAppLanguage(cmd);
                            CliCmdHandler.OutputStatus(cmd, result);
                        }
                        else if (cmd.IsCmdEquals("Lockupdate"))
                        {
                            // Lockupdate and Unlockupdate share one handler call, differing only
                            // in the flag.
                            result = CliCmdHandler.Lockupdate(true);
                            CliCmdHandler.OutputStatus(cmd, result);
                        }
                        else if (cmd.IsCmdEquals("Unlockupdate"))
                        {
                            result = CliCmdHandler.Lockupdate(false);
                            CliCmdHandler.OutputStatus(cmd, result);
                        }
                        else if (cmd.IsCmdEquals("ExportOSD"))
                        {
                            var matchMonitorInfoList = cmd.GetMonitorInfosFitPreindexAndServicetag(monitorInfos);
                            foreach (var info in matchMonitorInfoList)
                            {
                                result = CliCmdHandler.CheckImportExportSettingsParam(cmd);

                                if (result == CliStatusCode.SucceedPassNoError)
                                {
                                    // Like ExportSettings, this runs on the UI dispatcher. The
                                    // shared dmsUx is created there on first use and locked while
                                    // its CLI flag is set. Only monitors whose bLimitedSW equals
                                    // the one type checked are exported; other matched monitors
                                    // get no output from this branch.
                                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                        new Action(() =>
                                        {
                                            if (dmsUx == null)
                                            {
                                                dmsUx = new DorreTia.Utility.MMS.DDMMMSUX(cli);
                                            }

                                            lock (dmsUx)
                                            {
                                                dmsUx.bIsCommandFromCli = true;

                                                if (info.bLimitedSW == LimitedSWType.DDMMMS)
                                                {
                                                    dmsUx.Export(info, cmd.GetNthParam(0));
                                                }
                                            }
                                        }));
                                }
                                else
                                {
                                    CliCmdHandler.OutputStatus(cmd, result);
                                    ApplicationSettings objs = ClassApplicationSettings.GetInstance();
                                    objs?.ShowApplicationSettingsImportExportHasInvalidCharacters(
                                        info, cmd.GetNthParam(0));
                                }
                            }
                            
                            if (matchMonitorInfoList.Count == 0)
                                CliCmdHandler.OutputStatus(cmd, CliStatusCode.NoMonitorFitConditions);
                        }
                        else if (cmd.IsCmdEquals("ImportOSD"))
                        {
                            result = CliCmdHandler.CheckImportExportSettingsParam(cmd);

                            if (result == CliStatusCode.SucceedPassNoError)
                            {
                                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                    new Action(() =>
                                    {
                                        // Import uses only the path parameter and no monitor, on
                                        // the same lazily created dmsUx.
                                        if (dmsUx == null)
                                        {
                                            dmsUx = new DorreTia.Utility.MMS.DDMMMSUX(cli);
                                        }

                                        lock (dmsUx)
                                        {
                                            dmsUx.bIsCommandFromCli = true;
                                            dmsUx.Import(cmd.GetNthParam(0));
                                        }
                                    }));
                            }
                            else
                            {
                                CliCmdHandler.OutputStatus(cmd, result);
                                ApplicationSettings objs = ClassApplicationSettings.GetInstance();
                                objs?.ShowApplicationSettingsImportExportHasInvalidCharacters(
                                    null, cmd.GetNthParam(0));
                            }
                        }
                        else if (cmd.IsCmdEquals("WriteImportPermission"))
                        {
                            result = CliCmdHandler.WriteImportPermission(cmd);
                            CliCmdHandler.OutputStatus(cmd, result);
                        }
                        else if (cmd.IsCmdEquals("NetworkKVMFeature"))
                        {
                            // Don't Output status for NETWORK_KVM command
                        }
                        else if (cmd.IsCmdEquals("NetworkKVM"))
                        {
                            // The status is printed first; a first parameter equal to "Off" then
                            // sets the exit action, so the process ends after this command is
                            // recorded.
                            result = CliCmdHandler.NetworkKVM(cmd);
                            CliCmdHandler.OutputStatus(cmd, result);
                            string switch_value = cmd.GetNthParam(0);
                            if (Extensions.IsEquals(switch_value, "Off"))
                            {
                                eAction = ExtraAction.DDM_Exit;
                            }
                        }
                        else if (cmd.IsCmdEquals("NetworkKVMAutoConnect"))
                        {
                            result = CliCmdHandler.NetworkKVMAutoConnect(cmd);
                            CliCmdHandler.OutputStatus(cmd, result);
                        }
                        else if (cmd.IsCmdEquals("NetworkKVMContentTransfer"))
                        {
                            result = CliCmdHandler.NetworkKVMContentTransfer(cmd);
                            CliCmdHandler.OutputStatus(cmd, result);
                        }
                        else if (cmd.IsCmdEquals("NetworkKVMIncomingPort"))
                        {
                            // Don't Output status for NETWORK_KVM command
                        }
                        else if (cmd.IsCmdEquals("NetworkKVMOutgoingPort"))
                        {
                            // Don't Output status for NETWORK_KVM command
                        }
                        else if (cmd.IsCmdEquals("NetworkKVMContentTransferPort"))
                        {
                            // Don't Output status for NETWORK_KVM command
                        }
                        else if (cmd.IsCmdEquals("NetworkKVMAccessReset"))
                        {
                            // Output result and exit DDM.
                            result = CliCmdHandler.NetworkKVMAccessReset();
                            // Always exits after reporting, whatever result the reset returned.
                            CliCmdHandler.OutputStatus(cmd, result);
                            eAction = ExtraAction.DDM_Exit;
                        }
                        else
                        {
                            // Any name not matched above is reported as CommandInvalid and then
                            // recorded or removed like any other command.
                            CliCmdHandler.OutputStatus(cmd, CliStatusCode.CommandInvalid);
                        }
                    }
                }

                // NOTE:
                // Exit DDM processing does not exit imediantely, the updates of queue and file have to be right and correct now.
                // (eAction is not none)
                
                // Queue entry may be Administrator right if the monitor ri is included.
                if (cmd.IsCmdExecuteForAllUser())
                {
                    // Every dequeued command that reaches here is either recorded for all users or
                    // removed from its CLI queue. This includes commands skipped by the PreIndex
                    // or order-number checks, so none is picked up again from the queue file.
                    UpdateUserExecutedFile(cmd);
                }
                else
                {
                    RemoveFromCliQueue(cmd);
                }

                switch (eAction)
                {
                    case ExtraAction.DDM_Exit:
                        // Kill ends this process at once. The recording and queue removal above
                        // must therefore stay before this switch, as the note above requires.
                        Process proc = Process.GetCurrentProcess();
                        try
                        {
                            proc?.Kill();
                            cmdService?.CancelAsync();
                        }
                        catch { }
                        break;
                        
                    case ExtraAction.DDM_ExitCode1:
                        try
                        {
                            // Environment.Exit ends the process with exit code 1 after normal
                            // shutdown handling.
                            Environment.Exit(1);
                            cmdService?.CancelAsync();
                        }
                        catch { }
                        break;
                        
                    case ExtraAction.DDM_ForceRestart:
                        try
                        {
                            // Cancellation is requested first, so the loop stops at its next
                            // CancellationPending check. The restart handler runs after that, and
                            // any exception from either call is swallowed.
                            cmdService?.CancelAsync();
                            CliCmdHandler.ForceRestart();
                        }
                        catch { }
                        break;
                }
                
                // A fixed 300 ms pause follows each command, so a batch of ten spends at least 3
                // seconds in pauses alone.
                System.Threading.Thread.Sleep(300);
            }

            // Logs both queue counts on leaving. A non-zero second count means commands are
            // parked, waiting for the next start attempt.
            Logger.LogLine(
                LogLevel.Trace,
                string.Format("{0} {1} OUT, qCmds.Count={2}, qCmdsRequiredMonitorConnect.Count={3}",
                    GetType().Name, MethodBase.GetCurrentMethod().Name, qCmds.Count, qCmdsRequiredMonitorConnect.Count));
        }
    }
}
