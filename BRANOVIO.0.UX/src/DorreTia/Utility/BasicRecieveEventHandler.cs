/*
 * Routes incoming communication messages to UI and monitor actions, based on the job each message
 * carries. Callers get one shared handler through GetInstance and pass each message to
 * BasicRecieveEvent. That method reads the "Job" entry from the message's Value dictionary and
 * switches on it. Monitor-list updates are queued onto the WPF dispatcher, while the other jobs
 * run on the calling thread. Any exception, such as a missing key or a failed cast, is logged at
 * DEBUG and swallowed, so no exception reaches the sender.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using DorreTia;
using DorreTia.Communication;
using DorreTia.Monitor;
using DorreTia.Utility;
using DorreTia.Profiles;
using SeamlessKVM;
using DorreTia.Profiles;
using System.Windows.Controls;
using System.Windows.Threading;

namespace BRANOVIO._0_UX.DorreTia.Utility
{
    class BasicRecieveEventHandler
    {
        /// <summary>
        /// Holds the single lazily created instance; because the constructor is private,
        /// GetInstance is the only way to obtain one.
        /// </summary>
        static BasicRecieveEventHandler _instance = null;

        private BasicRecieveEventHandler()
        { }

        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call.
        /// </summary>
        internal static BasicRecieveEventHandler GetInstance()
        {
            if (_instance == null)
                _instance = new BasicRecieveEventHandler();
            return _instance;
        }


        internal void BasicRecieveEvent(CommunityDataStruct args)
        {
            Logger.LogLine(LogLevel.DEBUG, $"{GetType().Name} {System.Reflection.MethodInfo.GetCurrentMethod().Name} IN");

            try
            {
                // args.Value must be a Dictionary<string, object> whose "Job" entry is a
                // TargetJob; otherwise the cast or the lookup throws and the catch block below
                // logs it.
                var job = (TargetJob)((Dictionary<string, object>)args.Value)["Job"];
                Logger.LogLine(LogLevel.DEBUG, $"{GetType().Name} {System.Reflection.MethodInfo.GetCurrentMethod().Name} job={job.ToString()}");
                switch (job)
                {
                    case TargetJob.TJ_ADD_MONITOR_LIST:
                        {
                            // BeginInvoke queues the work on the UI thread and returns at once, so
                            // this handler does not wait for it. The queued steps run in order:
                            // the settings are told a monitor connected, then all monitors are
                            // looped, then the first primary monitor is synced to the ALS
                            // monitors.
                            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                ApplicationSettings appSettings = ClassApplicationSettings.GetInstance();
                                appSettings?.NewMonitorConnected();

                                MMS.DDMMMS mms = MMS.ClassDDMMMS.GetInstance();
                                mms?.TriggerLoopAllMonitors();
                                MISCLibrary.SyncFirstPrimaryMonitorForSync2AllALSMonitors();
                            }));
                        }
                        break;
                    case TargetJob.TJ_MESSAGEBOX_TO_DRIVER:
                        {
                            // When parsing succeeds only the parsed job is logged; when it fails
                            // nothing is logged.
                            if (MessageObject.parseMessage(args, out MessageObject mo))
                            {
                                Logger.LogLine(LogLevel.DEBUG, $"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} mo.job={mo.job}");
                            }
                        }
                        break;
                    case TargetJob.TJ_EXIT_DDM:
                        {
                            // The SDK connection is closed before the application exit is
                            // requested.
                            ClassVcpEngine.SDKDisconnect();
                            MISC.ExitDDM();
                        }
                        break;
                    case TargetJob.TJ_MonitorEnableNKVM:
                        {
                            // The three entries must be boxed ints; any other boxed type makes the
                            // unboxing throw InvalidCastException, which the catch block below
                            // logs.
                            int monitorNum = (int)((Dictionary<string, object>)args.Value)["MonitorNum"];
                            int x = (int)((Dictionary<string, object>)args.Value)["MonitorX"];
                            int y = (int)((Dictionary<string, object>)args.Value)["MonitorY"];
                            var manager = new NkvmWinMgr();
                            manager.ShowAt(monitorNum, x, y, DDMextension.Utility.MonitorLocationUtils.GetInstance());
                        }
                        break;
                    case TargetJob.TJ_MonitorDisableNKVM:
                        {
                            var manager = new NkvmWinMgr();
                            manager.Hide();
                        }
                        break;
                    case TargetJob.SOLTARIXToast:
                        {
                            // ToastTitle names the title's language string; ToastMsg is filled in.
                            var values = (Dictionary<string, object>)args.Value;
                            // All three entries are cast to string, so a missing key or a
                            // non-string value throws and is only logged.
                            ToastHandler.GetInstance().ShowToast((string)values["ToastKey"], LanguageLibrary.FindResourceString((string)values["ToastTitle"]), (string)values["ToastMsg"]);
                        }
                        break;
                    case TargetJob.TJ_MonitorSwitchSinkMode:
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.DEBUG, $"{GetType().Name} {System.Reflection.MethodInfo.GetCurrentMethod().Name} exception, e = {ex.Message}");
            }
        }       
    }
}
