/*
 * Routes requests from the UI to other parts of the program. Monitor selection, window show and
 * hide, hotkey registration and similar jobs are packed into CommunityDataStruct key-value
 * messages. These are sent through UI2WinformCommunication or handed straight to the local
 * DDMHandler. VCP reads and writes go through a shared queue: each VCP publish method first merges
 * its request into vcpQueue through CheckQueue, then, under the same lock, starts a background
 * worker if none is running, and that worker drains the queue in order and calls ClassUwpVcpEngine
 * for each item. Selection changes update ClassMonitorInfo and DDMHandler together and then raise
 * OnMonitorChangeEvent.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorreTia;
using DorreTia.Communication;
using DorreTia.Monitor;
using DorreTia.Utility;
using BRANOVIO._0_UX.ViewPage;
using Microsoft.Win32;

namespace BRANOVIO._0_UX
{
    public class ClassMessageBroker
    {
        /// <summary>
        /// Raised after a selection method has stored the new monitor index, and the device key
        /// where it is set.
        /// </summary>
        public delegate void OnMonitorChangeHandler();
        static public event OnMonitorChangeHandler OnMonitorChangeEvent;


        /// <summary>
        /// Raised locally with HideAllWindow or ShowMenu after Publish_CloseUI or Publish_OpenUI
        /// has sent the same job to the Winform side.
        /// </summary>
        public delegate void UIHandler(TargetJob job);
        static public event UIHandler UIEvent;

        public delegate void OnUIChangeHandler(VcpTypes type,int val,int max);
        static public event OnUIChangeHandler OnUIChangeEvent;

        public delegate void OnAppListUpdateHandler(Dictionary<string, ColorPreset> SelectedAppList);
        static public event OnAppListUpdateHandler OnAppListUpdate;

        public static void Publish_GetMonitorInfo()
        {
            {
                CommunityDataStruct sendData = new CommunityDataStruct();
                // DataPackage takes sendData by reference and runs before Send, so the MonitorInfo
                // job is packed into the message before it goes out.
                UI2WinformCommunication.GetInstance().DataPackage("Job", TargetJob.MonitorInfo, ref sendData);

                UI2WinformCommunication.GetInstance().Send(sendData);
            }
        }

        /// <summary>
        /// Guards both vcpQueue and task. Monitor locks are re-entrant, so CheckQueue and
        /// VcpDequeue can call Enqueue and DeQueue while already holding it.
        /// </summary>
        private static object locker = new object();
        private static object CheckQueueLocker = new object();
        private static List<VcpStruct> vcpQueue = new List<VcpStruct>();
        /// <summary>
        /// Used only as a running flag for the drain worker. Publishers set it under locker, and
        /// VcpDequeue clears it when it finds the queue empty or fails.
        /// </summary>
        private static Task task = null;
        /// <summary>
        /// packet must be a VcpStruct, or the cast throws; message types other than VcpCommand_Set
        /// and VcpCommand_Get fall through and queue nothing.
        /// </summary>
        public static void Publish_GetSetVcp(MessageTypes type,object packet,bool bMatrixControl=false,List<int> MatrixControlID = null)
        {
            global::DorreTia.Monitor.VcpStruct vcp;
            switch (type)
            {
                case MessageTypes.VcpCommand_Set:
                    vcp = (global::DorreTia.Monitor.VcpStruct)packet;
                    vcp.controlmode = GetSetMode.VCP_SET;
                    // if MatrixControlID is not null, it means that we will send vcp to multi monitors by themselves ResID
                    if (MatrixControlID != null)
                        vcp.MatrixControlID = new List<int>(MatrixControlID);
                    else
                        vcp.MatrixControlID = MatrixControlID;
                    vcp.bMatrixControl= bMatrixControl;
                    // The request is queued before task is checked: if the worker has already seen
                    // an empty queue and cleared task, the check below finds null and starts a new
                    // worker, so no queued item is left without one.
                    CheckQueue(vcp);
                    Logger.LogLine(LogLevel.Debug, string.Format("[Publish_GetSetVcp] VcpCommand: mode:Set, vcptype:{0}, setval:{1}", vcp.vcptype, vcp.Value));
                    // task is assigned inside the lock, so the new worker cannot clear it first,
                    // since VcpDequeue needs the same lock to set it to null.
                    lock (locker)
                    if (task == null)
                    {
                        task = Task.Factory.StartNew(new Action(() => VcpDequeue()));
                    }
                    break;
                case MessageTypes.VcpCommand_Get:
                    vcp = (global::DorreTia.Monitor.VcpStruct)packet;
                    vcp.controlmode = GetSetMode.VCP_GET;
                    CheckQueue(vcp);
                    Logger.LogLine(LogLevel.Debug, string.Format("[Publish_GetSetVcp] VcpCommand: mode:Get, vcptype:{0}", vcp.vcptype));
                    lock (locker)
                    if (task == null)
                    {
                        task = Task.Factory.StartNew(new Action(() => VcpDequeue()));
                    }
                    break;
            }

        }


        public static void Publish_SetVcp(VcpTypes vcptype_, double setval)
        {
            global::DorreTia.Monitor.VcpStruct vcp = new VcpStruct();

            vcp.controlmode = GetSetMode.VCP_SET;
            vcp.vcptype = vcptype_;
            // The int cast truncates toward zero, so a setval of 49.9 is sent as 49.
            vcp.Value = (int)setval;
            Logger.LogLine(LogLevel.Debug, string.Format("[Publish_SetVcp] mode:Set, vcptype:{0}, setval:{1}", vcptype_, setval));

            CheckQueue(vcp);
            lock (locker)
            if (task == null)
            {
                task = Task.Factory.StartNew(new Action(() => VcpDequeue()));
            }
        }
        /// <summary>
        /// SendID and retry travel with the request; CheckQueue lets a repeat with a higher retry
        /// count replace an otherwise equal queued read.
        /// </summary>
        public static void Publish_GetVcp(VcpTypes vcptype_, int SendId = 0, int Retry = 0)
        {
            global::DorreTia.Monitor.VcpStruct vcp = new VcpStruct();
            vcp.controlmode = GetSetMode.VCP_GET;
            vcp.vcptype = vcptype_;
            vcp.Value = 0;
            vcp.SendID = SendId;
            vcp.retry = Retry;
            Logger.LogLine(LogLevel.Debug, string.Format("[Publish_GetVcp] mode:Set, vcptype:{0}, SendId:{1}, retry:{2}", vcptype_, SendId, Retry));

            CheckQueue(vcp);
            lock (locker)
            if (task == null)
            {
                task = Task.Factory.StartNew(new Action(() => VcpDequeue()));
            }
        }

        /// <summary>
        /// An entry counts as a duplicate only when mode, type, value, matrix flag, SendID, monitor
        /// index and MatrixControlID all match, and the list is compared by reference, not by
        /// content. A duplicate is never appended. A matching queued entry is replaced only by a
        /// larger retry, so retry 2 overwrites a queued copy with retry 1, while a repeat with
        /// retry 0 is dropped.
        /// </summary>
        public static void CheckQueue(VcpStruct _vcp)
        {
            lock (locker)
            {
                bool exist = false;
                // Check if vcpQueue contains same item, if exist, replace newer vcp..
                for (int i = 0; i < vcpQueue.Count; i++)
                {
                    if (vcpQueue[i].controlmode == _vcp.controlmode &&
                        vcpQueue[i].vcptype == _vcp.vcptype &&
                        vcpQueue[i].Value == _vcp.Value &&
                        vcpQueue[i].MatrixControlID == _vcp.MatrixControlID &&
                        vcpQueue[i].bMatrixControl == _vcp.bMatrixControl &&
                        vcpQueue[i].SendID == _vcp.SendID &&
                        vcpQueue[i].MonitorIdx == _vcp.MonitorIdx)
                    {
                        exist = true;
                        if (vcpQueue[i].retry < _vcp.retry)
                        {
                            vcpQueue[i] = _vcp;
                        }
                    }
                }

                // vcp not exist vcpQueue, 
                if (!exist)
                {
                    Enqueue(_vcp);
                }
                else
                {
                    global::DorreTia.Logger.LogLine(global::DorreTia.LogLevel.Debug, string.Format("[vcpQueue][CheckQueue] vcp is in vcpQueue, skip.., vcp:{0}, mode:{1}, IDX:{2}", _vcp.vcptype, _vcp.controlmode, _vcp.MonitorIdx));
                }
            }
        }

        /// <summary>
        /// Removes and returns the oldest request; on an empty queue it returns a new default
        /// VcpStruct, so callers check Count first, as VcpDequeue does.
        /// </summary>
        public static VcpStruct DeQueue()
        {
            lock (locker)
            {
                VcpStruct item = new VcpStruct();
                if (vcpQueue.Count > 0)
                {
                    item = vcpQueue[0];
                    vcpQueue.RemoveAt(0);
                    global::DorreTia.Logger.LogLine(global::DorreTia.LogLevel.Debug, string.Format("[vcpQueue][DeQueue] vcp:{0}, mode:{1}, IDX:{2}", item.vcptype, item.controlmode, item.MonitorIdx));
                }
                return item;
            }
        }

        public static void Enqueue(VcpStruct _vcp)
        {
            lock (locker)
            {
                vcpQueue.Add(_vcp);
                global::DorreTia.Logger.LogLine(global::DorreTia.LogLevel.Debug, string.Format("[vcpQueue][Enqueue] vcp:{0}, mode:{1}, IDX:{2}", _vcp.vcptype, _vcp.controlmode, _vcp.MonitorIdx));
            }
        }

        /// <summary>
        /// Takes one item per pass under locker and makes the engine call outside the lock, so
        /// publishers can keep queueing while an await is pending. Items are handled one at a time
        /// in queue order. The loop ends only when it finds the queue empty, and it clears task in
        /// that same locked step.
        /// </summary>
        private async static void VcpDequeue()
        {
            try
            {
                Logger.LogLine(LogLevel.Debug, string.Format("[vcpQueue][VcpDequeue]"));
                bool exit = false;
                while (!exit)
                {
                    VcpStruct _vcp = new VcpStruct();
                    lock (locker)
                    {
                        if (vcpQueue.Count > 0)
                        {
                            exit = false;
                            _vcp = DeQueue();
                        }
                        else
                        {
                            exit = true;
                            task = null;
                        }
                    }

                    if (!exit)
                    {
                        // A MonitorIdx of -1 means the monitor selected in ClassMonitorInfo at the
                        // time the item is processed, not when it was queued.
                        int iCurrMonitorIndex = (_vcp.MonitorIdx == -1) ? ClassMonitorInfo.GetInstance().iCurrentMonitorSelectIndex : _vcp.MonitorIdx;
                        
                        switch (_vcp.controlmode)
                        {
                            case GetSetMode.VCP_SET:
                                // A matrix write needs the flag set and a non-empty ID list;
                                // otherwise the value goes to the single monitor through SetVCP.
                                if (_vcp.bMatrixControl && _vcp.MatrixControlID != null && _vcp.MatrixControlID.Count > 0)
                                {
                                    var res = await ClassUwpVcpEngine.GetInstance().SetVCPMatrixControl(_vcp.vcptype, _vcp.Value, iCurrMonitorIndex, _vcp.MatrixControlID);
                                }
                                else
                                {
                                    var res = await ClassUwpVcpEngine.GetInstance().SetVCP(_vcp.vcptype, _vcp.Value, iCurrMonitorIndex);
                                }
                                break;
                            case GetSetMode.VCP_GET:
                                var data = ClassUwpVcpEngine.GetInstance().GetVCP(_vcp, iCurrMonitorIndex, _vcp.SendID);
                                break;
                        }
                    }
                }
            }
            catch
            {
                // A failed drain clears task too, so it does not stop later requests from
                // starting a worker.
                lock (locker)
                {
                    task = null;
                }
            }
        }

        /// <summary>
        /// Both stored indices are set even for a negative MonitorIndex. The device key and the
        /// Monitor_Be_Selected message are only updated and sent for non-negative values.
        /// OnMonitorChangeEvent is raised in either case.
        /// </summary>
        public static void Publish_SetMonitorIndex2Winform(int MonitorIndex)
        {
            Logger.LogLine(LogLevel.Warning, "[Publish_SetMonitorIndex2Winform]" + MonitorIndex.ToString());
            DDMExtension.DDMHandler.DDMHandler.GetInstance().iCurrMonitorIndex = ClassMonitorInfo.GetInstance().iCurrentMonitorSelectIndex = MonitorIndex;
            if (MonitorIndex >= 0)
                DDMExtension.DDMHandler.DDMHandler.GetInstance().sCurrMonitorKey = ClassMonitorInfo.GetInstance().monitorInfos[MonitorIndex].DeviceID;


            if (MonitorIndex >= 0)
            {
                CommunityDataStruct sendData = new CommunityDataStruct();
                sendData.AddVal("Job", (byte)global::DorreTia.Communication.TargetJob.Monitor_Be_Selected);

                sendData.AddVal("MonitorID", MonitorIndex);
                UI2WinformCommunication.GetInstance().Send(sendData);
            }
            // The open pages follow the newly selected monitor.
            OnMonitorChangeEvent?.Invoke();
        }       

        /// <summary>
        /// Local-only selection: nothing is sent to the Winform side, and there is no range check
        /// before MonitorIndex is used to look up DeviceID.
        /// </summary>
        public static void Publish_SetMonitorIndex(int MonitorIndex)
        {
            DDMExtension.DDMHandler.DDMHandler.GetInstance().iCurrMonitorIndex = ClassMonitorInfo.GetInstance().iCurrentMonitorSelectIndex = MonitorIndex;
            DDMExtension.DDMHandler.DDMHandler.GetInstance().sCurrMonitorKey = ClassMonitorInfo.GetInstance().monitorInfos[MonitorIndex].DeviceID;
            OnMonitorChangeEvent?.Invoke();
        }


        public static void Publish_RefreshF2(int nowMonitorId)
        {
            // Nothing is sent when ClassMonitorInfo has no instance.
            if (ClassMonitorInfo.GetInstance() != null)
            {
                Logger.LogLine(global::DorreTia.LogLevel.Warning, string.Format("[Publish_RefreshF2]nowMonitorId:{0}", nowMonitorId));
                CommunityDataStruct sendData = new CommunityDataStruct();
                sendData.AddVal("Job", (byte)global::DorreTia.Communication.TargetJob.UpdateF2ButtonStatus);
                sendData.AddVal("nowMonitorId", nowMonitorId);
                UI2WinformCommunication.GetInstance().Send(sendData);
            }
        }

        /// <summary>
        /// These four methods only attach or detach handlers on ClassUwpVcpEngine's static events;
        /// a subscriber stays referenced until it is removed.
        /// </summary>
        public static void Subscribe_RecvVcpData(ClassUwpVcpEngine.GetDataHandler subscriber)
        {
            ClassUwpVcpEngine.GetVCPDataEvent += subscriber;
        }

        public static void Unsubscribe_RecvVcpData(ClassUwpVcpEngine.GetDataHandler subscriber)
        {
            ClassUwpVcpEngine.GetVCPDataEvent -= subscriber;
        }

        public static void Subscribe_RecvVcpDataWithID(ClassUwpVcpEngine.GetDataWidHandler subscriber)
        {
            ClassUwpVcpEngine.GetVCPDataWidEvent += subscriber;
        }

        public static void Unsubscribe_RecvVcpDataWithID(ClassUwpVcpEngine.GetDataWidHandler subscriber)
        {
            ClassUwpVcpEngine.GetVCPDataWidEvent -= subscriber;
        }


        #region UI Change 
        /// <summary>
        /// The Winform side gets HideAllWindow first, and local UIEvent subscribers are told the
        /// same job after it.
        /// </summary>
        public static void Publish_CloseUI()
        {
            Logger.LogLine(LogLevel.Debug, "Publish_CloseUI");
            Publish_UIShow(TargetJob.HideAllWindow);
            if (UIEvent != null) UIEvent(TargetJob.HideAllWindow);

        }
        public static void Publish_OpenUI()
        {
            Publish_UIShow(TargetJob.ShowMenu);
            if (UIEvent != null)
                UIEvent(TargetJob.ShowMenu);
        }
        /// <summary>
        /// The full request, with the hotkey target and placement, goes only to the local
        /// DDMHandler; the Winform side receives just the plain ShowMenu job.
        /// </summary>
        public static void TargetUIShow(global::DorreTia.Utility.HotkeyFunTable ui, bool onMousePosition)
        {
            CommunityDataStruct sendData = new CommunityDataStruct();
            sendData.AddVal("Job", (byte)TargetJob.ShowMenu);
            sendData.AddVal("OpenTarget", ui);
            sendData.AddVal("onMousePosition", onMousePosition);
            DDMExtension.DDMHandler.DDMHandler.Clinet_RecieveEvent(sendData);

            Publish_UIShow(TargetJob.ShowMenu);
        }

        public static void Publish_UIShow(TargetJob job)
        {

            CommunityDataStruct sendData = new CommunityDataStruct();
            sendData.AddVal("Job", (byte)job);
            global::DorreTia.Communication.UI2WinformCommunication.GetInstance().Send(sendData);
        }

        #endregion

        public static void Publish_RegisterHotKey(HotKeyTypes type, int inputID, int keyCode, bool isControl, bool isAlt, bool isShift)
        {
            CommunityDataStruct sendData = new CommunityDataStruct();
            sendData.AddVal("Job", (byte)TargetJob.UIRegisterHotkey);
            sendData.AddVal("type", (int)type);
            sendData.AddVal("inputID", inputID);
            sendData.AddVal("keyCode", keyCode);
            sendData.AddVal("isControl", isControl);
            sendData.AddVal("isAlt", isAlt);
            sendData.AddVal("isShift", isShift);
            global::DorreTia.Communication.UI2WinformCommunication.GetInstance().Send(sendData);
        }

        /// <summary>
        /// Reads ForeGroundApp from the Value map of the reply that Send returns, and returns an
        /// empty string when the reply lacks that key.
        /// </summary>
        public static string GetForeGroundApp()
        {
            Logger.LogLine(LogLevel.Debug, "GetForeGroundApp");
            CommunityDataStruct sendData = new CommunityDataStruct();
            sendData.AddVal("Job", (byte)TargetJob.GetForeground);
            var response = global::DorreTia.Communication.UI2WinformCommunication.GetInstance().Send(sendData);
            if (response.Value.ContainsKey("ForeGroundApp"))
                return (string)response.Value["ForeGroundApp"];
            else
                return "";
        }

        public static void Publish_ChangeUILocation(int MonitorLocationIndex)
        {
            CommunityDataStruct sendData = new CommunityDataStruct();
            sendData.AddVal("Job", (byte)TargetJob.UpdateMonitorPosition);
            sendData.AddVal("MonitorLocationIndex", MonitorLocationIndex);
            global::DorreTia.Communication.UI2WinformCommunication.GetInstance().Send(sendData);
        }

        /// <summary>
        /// The login-status result is delivered both to the local DDMHandler and to the Winform
        /// side.
        /// </summary>
        public static void Publish_ChangeNetwokAccess(MyResult res)
        {
            CommunityDataStruct sendData = new CommunityDataStruct();
            sendData.AddVal("Job", TargetJob.Change_NetworkKVM_Login_StatusMenu);
            sendData.AddVal("MyResult", res);

            DDMExtension.DDMHandler.DDMHandler.Clinet_RecieveEvent(sendData);
            UI2WinformCommunication.GetInstance().Send(sendData);
        }
    }
}
