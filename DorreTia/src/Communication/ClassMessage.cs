/*
 * Builds and reads the messages exchanged with the UI as key-value maps. A sender fills a
 * MessageObject with a job, two integer parameters and an optional object, serializes it, and
 * stores it under the "message" key of a CommunityDataStruct whose "Job" entry tells the receiver
 * how to read it. The struct then goes out through ClassApp2AppCommunication or
 * UI2WinformCommunication. On the receiving side, parseMessage reads only a string under "message"
 * and deserializes it as JSON into a MessageObject.
 */
using DorreTia.Utility;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Reflection;
using static DorreTia.Utility.Serialization;

namespace DorreTia.Communication
{
    /// <summary>
    /// 專門負責Message 的相關函式, 由DDM_Winform 掛上此類別, 要跳顯示given剛格式規定的格式即可
    /// </summary>
    public class ClassMessage
    {
        /// <summary>
        /// Telemetry event numbers that the UI sends on.
        /// </summary>
        public static class WPFTelemetryEventIndex
        {
            public const int TIDNetworkKVM = 1;
        }

        public enum param1Type
        {
            ShowHDREnableMessage,
            ShowNotInHDRModeMessage,
            ShowUnableToChangeColorPresetMessage,
        }

        private const String TAG = "ClassMessage";

        /// <summary>
        /// 給message obj給WPF讓他出task bar 訊息
        /// </summary>
        /// <param name="job">AppMessage</param>
        /// <param name="obj">付参米</param>
        public static void sendMessage2WPF(TargetJob job, Int32 param1, Int32 param2, Object obj)
        {
            // The debug trace sits in its own try, so a failure while formatting or logging never
            // stops the send.
            try
            {
                Logger.LogLine(LogLevel.Debug, $"{TAG} {MethodBase.GetCurrentMethod().Name}({job}, {param1}, {param2}, {obj?.GetType()?.ToString()})"); // only for DEBUG
            }
            catch { }

            MessageObject message = new MessageObject()
            {
                job = job,
                param1 = param1,
                param2 = param2,
                obj = obj
            };

            CommunityDataStruct data = new CommunityDataStruct();
            // The outer Job is always Message2WPF; the caller's job travels inside the serialized
            // message.
            data.AddVal("Job", TargetJob.Message2WPF);
            data.AddVal("message", Serialize(message));

            ClassApp2AppCommunication ipc = ClassApp2AppCommunication.GetInstance();
            // Nothing is sent while OpenStatus is false.
            if (ipc != null && ipc.OpenStatus)
            {
                try
                {
                    ipc.Send(data);
                }
                catch (Exception ex)
                {
                    Logger.LogLine(LogLevel.Official, $"{TAG} {MethodBase.GetCurrentMethod().Name} exception, e = {ex.Message}");
                }
            }
        }

        /// <summary>
        /// The UI's message to the background window: the same message object, handed to the
        /// background's request handler in this process.
        /// </summary>
        public static void sendMessage2Winform(TargetJob job, Int32 param1, Int32 param2, Object obj = null)
        {
            MessageObject message = new MessageObject()
            {
                job = job,
                param1 = param1,
                param2 = param2,
                obj = obj
            };

            CommunityDataStruct data = new CommunityDataStruct();
            // Stored as a byte rather than as the TargetJob value that sendMessage2WPF stores, so
            // a reader of the Job entry sees a different boxed type on each path.
            data.AddVal("Job", (byte)TargetJob.MessageObject);
            data.AddVal("message", Serialize(message));
            UI2WinformCommunication.GetInstance().Send(data);
        }

        /// <summary>
        /// Unlike the other senders, this one puts the telemetry object into the struct as it is,
        /// not serialized, and swallows every exception, so a failed telemetry send leaves no log
        /// entry.
        /// </summary>
        public static void sendMessage2WPF_Telemetry(Int32 TelemetryEvent, Object obj)
        {
            try
            {
                ClassApp2AppCommunication ipc = ClassApp2AppCommunication.GetInstance();
                if (ipc != null && ipc.OpenStatus)
                {
                    CommunityDataStruct data2 = new CommunityDataStruct();
                    data2.AddVal("Job", TargetJob.TelemetrySend);
                    data2.AddVal("TelemetryEvent", TelemetryEvent);
                    data2.AddVal("TelemetryObj", obj);
                    ClassApp2AppCommunication _app2AppIPC = ClassApp2AppCommunication.GetInstance();
                    if (_app2AppIPC != null)
                    {
                        var _open = ipc.OpenStatus;
                        if (_open)
                        {
                            ipc.Send(data2);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Key-value payload passed between the sides; Value can be replaced or set to null through the
    /// public field or the second constructor, and AddVal guards against that.
    /// </summary>
    public class CommunityDataStruct
    {
        public Dictionary<String, Object> Value = new Dictionary<string, object>();
        public CommunityDataStruct() {
            Value = new Dictionary<string, object>();
        }
        public CommunityDataStruct(Dictionary<String, Object> value)
        {
            Value = value;
        }

        /// <summary>
        /// Adding a key that is already present throws ArgumentException from Dictionary.Add.
        /// </summary>
        public void AddVal(String key, Object data)
        {
            if (Value == null) Value = new Dictionary<string, object>();
            Value.Add(key, data);
        }
    }

    public class MessageObject
    {
        /// <summary>
        /// Returns false and leaves mo as a default MessageObject when request is null, has no
        /// "message" entry, or holds a non-string there, or when reading throws, which includes a
        /// null Value map or malformed JSON; only a completed deserialization returns true.
        /// </summary>
        public static bool parseMessage (CommunityDataStruct request, out MessageObject mo)
        {
            bool _bool = false;
            mo = new MessageObject();
            try
            {
                if (request != null)
                {
                    object obj;
                    if (request.Value.TryGetValue("message", out obj))
                    {
                        if ((obj is String) == true)
                        {
                            String json = (obj as String);
                            mo = JsonConvert.DeserializeObject<MessageObject>(json);
                            _bool = true;

                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return _bool;
        }
        /// <summary>
        /// Set from the sender's job argument; when a JSON message omits them, param1, param2 and
        /// obj keep their defaults of 0, 0 and null.
        /// </summary>
        public TargetJob job;
        public Int32 param1 = 0;
        public Int32 param2 = 0;
        public Object obj = null;

        public const Int32 WM_HOTKEY = 0x0312;     //786
        public const Int32 WM_SYSCOMMAND = 0x0112; //274

        /// <summary>
        /// The keys of a message's entries.
        /// </summary>
        public static class Key
        {
            public const string Job = "Job";
        }
    }
}
