/*
 * Builds VCP get and set requests for a monitor and sends them as CommunityDataStruct messages
 * through the shared UI2WinformCommunication instance, each keyed by Job, VCPTYPE, GETSET and
 * MonitorID. No request is sent for a negative monitor index. Get requests read NOW and MAX from
 * the reply and pass them to two static events, one plain and one tagged with a send ID and the
 * monitor index. None of the async methods awaits anything, so each body, including its Send, runs
 * on the caller's thread and the returned task is already complete when the caller gets it.
 */
using System;
using System.Collections.Generic;
using DorreTia;
using DorreTia.Monitor;
using DorreTia.Communication;
using System.Windows;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Automation.Provider;

namespace BRANOVIO._0_UX
{
    public class ClassUwpVcpEngine
    {
        /// <summary>
        /// Holds the shared instance, created by GetInstance on the first call and never cleared
        /// here.
        /// </summary>
        static ClassUwpVcpEngine INSTANCE;
           

        public delegate void GetDataHandler(VcpTypes target, int data, int max);
        public static event GetDataHandler GetVCPDataEvent;

        /// <summary>
        /// GetVCP fills SendID with the caller's send ID and targetMoID with the monitor index the
        /// request was sent to.
        /// </summary>
        public delegate void GetDataWidHandler(VcpTypes target, int data, int max, int SendID = 0, int targetMoID = -1);
        public static event GetDataWidHandler GetVCPDataWidEvent;

        public ClassUwpVcpEngine()
        {
            
        }
        /// <summary>
        /// Creates the shared instance on first use.
        /// </summary>
        public static ClassUwpVcpEngine GetInstance()
        {

            if (INSTANCE == null)
            {
                INSTANCE = new ClassUwpVcpEngine();

            }

            return INSTANCE;
        }

        #region SetVCP

        /// <summary>
        /// Returns true as soon as the request is sent, not when the monitor applies it. A negative
        /// index sends nothing and returns false. The value is truncated to int.
        /// </summary>
        public async Task<bool> SetVCP(VcpTypes vcptype, double setval, int currMoniIdx)
        {

            bool val = false;

            Logger.LogLine(LogLevel.Debug, string.Format("[SetVCP] currMoniIdx:{0}, vcptype:{1}, SetVal:{2}",currMoniIdx, vcptype, setval));
            if (currMoniIdx >= 0)
            {

                CommunityDataStruct sendData = new CommunityDataStruct();
                UI2WinformCommunication.GetInstance().DataPackage("Job", (byte)TargetJob.VCP, ref sendData);
                UI2WinformCommunication.GetInstance().DataPackage("VCPTYPE", (byte)vcptype, ref sendData);
                UI2WinformCommunication.GetInstance().DataPackage("GETSET", (byte)GetSetMode.VCP_SET, ref sendData);
                UI2WinformCommunication.GetInstance().DataPackage("MonitorID", currMoniIdx, ref sendData);
                UI2WinformCommunication.GetInstance().DataPackage("SetVal", (int)setval, ref sendData);

                UI2WinformCommunication.GetInstance().Send(sendData);
                val = true;
            }

            return val;
        }

        public async Task<bool> SetVCPMatrixControl(VcpTypes vcptype, double setval, int currMoniIdx, List<int> MatrixControlID)
        {

            bool val = false;

            Logger.LogLine(LogLevel.Debug, string.Format("[SetVCPMatrixControl] currMoniIdx:{0}, vcptype:{1}, SetVal:{2}",currMoniIdx, vcptype, setval));
            if (currMoniIdx >= 0)
            {

                CommunityDataStruct sendData = new CommunityDataStruct();
                sendData.AddVal("Job", (byte)TargetJob.VCP);
                sendData.AddVal("VCPTYPE", (byte)vcptype);
                sendData.AddVal("GETSET", (byte)GetSetMode.VCP_SET);
                sendData.AddVal("MonitorID", currMoniIdx);
                sendData.AddVal("SetVal", (int)setval);
                // The broker calls this only when its matrix flag is set and the ID list holds at
                // least one ID. MonitorID still carries the resolved monitor index.
                sendData.AddVal("MatrixControl", MatrixControlID);
                // Asks the service to resend the value twice.
                sendData.AddVal("Retry", 2);                    // resend 2 times.

                UI2WinformCommunication.GetInstance().Send(sendData);
                val = true;
            }

            return val;
        }

        /// <summary>
        /// Returns the current value from the reply, or -1 when the index is negative or the reply
        /// has no NOW entry.
        /// </summary>
        public async Task<int> GetVCP(VcpStruct target, int currMoniIdx, int SendID = -1)
        {
            Logger.LogLine(LogLevel.Debug, string.Format("[GetVCP] currMoniIdx:{0}, vcptype:{1}",currMoniIdx, target.vcptype));
            

            if (currMoniIdx >= 0)
            {
                CommunityDataStruct sendData = new CommunityDataStruct();
                sendData.AddVal("Job", (byte)TargetJob.VCP);
                sendData.AddVal("VCPTYPE", (byte)target.vcptype);
                sendData.AddVal("GETSET", (byte)GetSetMode.VCP_GET);
                sendData.AddVal("MonitorID", currMoniIdx);
                sendData.AddVal("SendID", SendID);
                // The retry count stored on the queued request is forwarded unchanged, so the
                // service sees the count the broker kept when it merged duplicate requests.
                sendData.AddVal("Retry", target.retry);

                CommunityDataStruct response = UI2WinformCommunication.GetInstance().Send(sendData);
                // Stays -1 when the reply has no NOW entry, and then neither event fires.
                int val = -1;

                if (response.Value.ContainsKey("NOW"))
                {
                    val = Convert.ToInt32(response.Value["NOW"]);
                    // MAX is read only once NOW has been found. For example, a reply with NOW 50
                    // and MAX 100 returns 50 and gives the events data 50 and max 100.
                    int max = Convert.ToInt32(response.Value["MAX"]);

                    bool IsSuccess = true;
                    // A reply without IsSuccess is treated as successful.
                    if (response.Value.ContainsKey("IsSuccess"))
                    {
                        IsSuccess = (bool)response.Value["IsSuccess"];
                    }

                    // Exceptions thrown by subscribers are swallowed, so the value is still
                    // returned to the caller.
                    try
                    {
                        // When IsSuccess is false, the value is still returned to the caller, but
                        // neither event fires.
                        if (IsSuccess)
                        {
                            GetVCPDataEvent?.Invoke(target.vcptype, val, max);
                            // A SendID of -1 means the caller wants no ID-tagged event.
                            if (SendID != -1 && GetVCPDataWidEvent != null)
                                GetVCPDataWidEvent(target.vcptype, val, max, SendID, currMoniIdx);
                        }
                    }
                    catch
                    {
                    }
                }
                return val;
            }

            return -1;
        }
        #endregion

        /// <summary>
        /// Tells the service which monitor is selected. Unlike the broker's
        /// Publish_SetMonitorIndex2Winform, it changes no local selection state and raises no
        /// event. A negative index sends nothing.
        /// </summary>
        public void ChangeMonitorId(int currMoniIdx)
        {
            Logger.LogLine(LogLevel.Debug, string.Format("[ChangeMonitorId] currMoniIdx:{0}", currMoniIdx));
            if (currMoniIdx >= 0)
            {
                CommunityDataStruct sendData = new CommunityDataStruct();
                UI2WinformCommunication.GetInstance().DataPackage("Job", (byte)TargetJob.Monitor_Be_Selected, ref sendData);
                UI2WinformCommunication.GetInstance().DataPackage("MonitorID", currMoniIdx, ref sendData);
                UI2WinformCommunication.GetInstance().Send(sendData);
            }
        }
    }
}
