/*
 * Holds one shared sender object through which outgoing messages leave this process. GetInstance
 * and CreateInstance both create it lazily, and DisConnect drops it so that the next call builds a
 * fresh one. DataPackage fills a CommunityDataStruct entry by entry, and Send hands the finished
 * struct to MessageBroker. OpenStatus gates both filling and sending.
 */
using DorreTia;
using DorreTia.Communication;
using System;
using System.Collections.Generic;

namespace DorreTia.Communication
{ //發送端數據吞吐掛載類別
    public class ClassApp2AppCommunication
    {
        /// <summary>
        /// Shared by every static accessor; null until the first CreateInstance or GetInstance call
        /// and again after DisConnect.
        /// </summary>
        private static ClassApp2AppCommunication INSTANCE;
        public delegate void RecvHandler(String responseKey, Object data);
        public event RecvHandler RecvEvent;

        public delegate void RecvFromUIHandler(CommunityDataStruct args);
        public event RecvFromUIHandler RecvFromUWPEvent;

        public delegate void ServiceClosedHandler();
        public event ServiceClosedHandler ServiceClosedEvent;

        public bool OpenStatus { get; private set; } = true;
        public Boolean RunBackground { get; set; } = true;
        public ClassApp2AppCommunication()
        {
        }

        public static ClassApp2AppCommunication CreateInstance()
        {
            if (INSTANCE == null)
            {
                Logger.LogLine(LogLevel.Debug, "Create ClassApp2AppCommunication Instance");
                INSTANCE = new ClassApp2AppCommunication();
            }
            return INSTANCE;
        }

        /// <summary>
        /// Always returns null; handlers subscribed to the old object's events are not attached to
        /// the instance a later GetInstance creates.
        /// </summary>
        public static ClassApp2AppCommunication DisConnect()
        {
            INSTANCE = null;


            return INSTANCE;
        }

        //給定發送的對象
        public static ClassApp2AppCommunication GetInstance()
        {
            if (INSTANCE == null)
            {
                Logger.LogLine(LogLevel.Debug, "Create ClassApp2AppCommunication Instance");
                INSTANCE = new ClassApp2AppCommunication();
            }

            return INSTANCE;
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException when the key is already present, so each key can
        /// be packaged only once per struct.
        /// </summary>
        public void DataPackage(string key, Object val, ref CommunityDataStruct SendData)
        {
            if (!OpenStatus) return;
            if (SendData.Value == null) SendData.Value = new Dictionary<string, object>();
            SendData.Value.Add(key, val);
        }
        public void DataPackage(KeyValuePair<string, Object> kvp, ref CommunityDataStruct SendData)
        {
            if (!OpenStatus) return;
            if (SendData.Value == null) SendData.Value = new Dictionary<string, object>();
            SendData.Value.Add(kvp.Key, kvp.Value);
        }

        /// <summary>
        /// Any exception from publishing is logged at Debug level and not rethrown, so a caller
        /// cannot tell a failed send from a sent one.
        /// </summary>
        public void Send(CommunityDataStruct SendData)
        {
            if (!OpenStatus) return;
            try
            {
                MessageBroker.Publish_SendRequest(SendData);
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Debug, "Send Exception:" + ex.ToString());
            }
        }
        public static Boolean IS_DDM_CLI_MODE { get; set; } = false;
    }
}
