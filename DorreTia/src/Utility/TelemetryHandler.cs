/*
 * Sends telemetry events to a web service and reports each result through RaiseReceivedMesg. Send
 * queues one worker thread per call, and a static lock makes the sends run one at a time. Each
 * worker maps the tag to an event kind: the one-time ping goes out whatever the opt-in; other tags
 * go out only if the opt-in was on when Send was called. For complex objects, the worker first
 * waits on their private ready flag. DoSendEvent builds the event from a lazily made device
 * profile, renews the endpoint token when it has expired, and posts the request. Two flags gate
 * the public switches: _IsEnabled is the opt-in, and _IsTelemetryDisable blocks TelemetryOn,
 * TelemetryOff and TelemetryDisable. The ping-sent flag and the last heartbeat date are kept in
 * the registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.NetworkInformation;
using System.Threading;
using System.Security.Cryptography;

using DorreTia;
using DorreTia.Data;
using Platinum_DirectApi_Sample.Helper;
using static DorreTia.Communication.ClassMessage;
using System.Security.Principal;
using System.Runtime.InteropServices;
using DDMextension.BackGroundWorker;
using Newtonsoft.Json;


namespace DorreTia.Utility
{
    public class TelemetryHandler
    {
        /// <summary>
        /// The user's opt-in, first taken from DDMUserSettings. Send reads it on the calling
        /// thread, and the worker threads may clear it after an OFF metric.
        /// </summary>
        private bool _IsEnabled;
        /// <summary>
        /// Set from the negated bShowTelemetryUI setting. TelemetryEnable ignores it and clears it.
        /// </summary>
        private bool _IsTelemetryDisable;

        /// <summary>
        /// Event Data received arguments
        /// </summary>
        public class ReceivedEventArgs : EventArgs
        {
            /// <summary>
            /// True whenever DoSendEvent finished without an exception, even if validation skipped
            /// the request and no response came back.
            /// </summary>
            public bool Successful { get; set; }
            public Platinum_DirectApi_Sample.Event EventPayload { get; set; }
            /// <summary>
            /// Holds the server's response text, the exception text, or a local notice such as the
            /// disabled or invalid screen-time message.
            /// </summary>
            public string ResultMesg { get; set; }
            /// <summary>
            /// Set only when a screen-time metric is dropped because its value is empty.
            /// </summary>
            public bool OtherStatus { get; set; }
        }

        // Delegate
        public delegate void ReceivedMesgEventHandler(object sender, ReceivedEventArgs e);

        // Declare event
        public event ReceivedMesgEventHandler RaiseReceivedMesg;

        private Platinum_DirectApi_Sample.Profile _deviceProfile;
        /// <summary>
        /// Static, so every instance shares it; the constructor overwrites the key entries. It is
        /// also passed whole to RequestHelper for each token and send call.
        /// </summary>
        private static readonly Dictionary<string, string> PlatinumCommInfo = new Dictionary<string, string>() {
                    { "WebSvcBaseUrl", "https://telemetry-qa.example/" },
                    { "DirectApiKey", "" },
                    { "EncApiSecretKey", "" },    // used for signing the hmac message only
                    { "AppVersion", Logger.version }
                };
        /// <summary>
        /// The token data returned by RequestHelper.GetToken. "ApiUrl" gives the post target,
        /// "ExpirationUTC" drives renewal, and GenRequest forwards every other entry. It is null
        /// until the first send.
        /// </summary>
        private Dictionary<string, string> endPoint;
        /// <summary>
        /// In DoSendEvent, the value selects the RequestHelper action name and how the event is
        /// checked before posting.
        /// </summary>
        private enum EventType : byte
        {
            Undefined = 0,
            HB,
            OTP,
            Log,        //no use     
            Metric,
            Complex
        };

        private const string PATH_DDMSettingsRegistry = "DDMSettings\\";
        private const string StringIsSentOTP = "IsSentOTP";
        /// <summary>
        /// Written after each saved heartbeat, as today's local date in the form given by
        /// TelemetryService.ConvertTo_enUS_Format.
        /// </summary>
        private const string StringLastCheckHBDate = "LastCheckHBDate";

        private DorreTia.UISetting.PersonalizeSetting personalizeSetting
        {
            get; set;
        }

        /// <summary>
        /// On the first access it builds the profile from the current API key. If that fails, the
        /// field stays null and the build is tried again on the next access.
        /// </summary>
        private Platinum_DirectApi_Sample.Profile DeviceProfile
        {
            get
            {
                if (_deviceProfile is null)
                {
                    try
                    {
                        _deviceProfile = ProfileHelper.GenerateProfile(PlatinumCommInfo["DirectApiKey"],
                                                                            PlatinumCommInfo["AppVersion"],
                                                                            ProgramDataHandler.UserProfilePth);
                        DorreTia.Logger.LogLine(LogLevel.Sys, "[Telemetry] Successfully Generate Profile. ");
                    }
                    catch (Exception ex)
                    {
                        DorreTia.Logger.LogLine(LogLevel.Sys, $"[Telemetry] Generate Profile fail. \n {ex}");
                    }
                }

                return _deviceProfile;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        private bool _IsSentOTP = false;
        public TelemetryHandler()
        {
            _IsEnabled = DDMUserSettings.isAllowTelemetry();

            // Given a value first so that the log lines in the catch have something to print if
            // ReadRegistry itself throws.
            Object isSentOTPObj = "-1";
            try
            {
                isSentOTPObj = RegistryHandler.ReadRegistry(PATH_DDMSettingsRegistry, StringIsSentOTP, false.ToString());
                // Convert.ToBoolean accepts only "True" or "False" in any case. Any other text,
                // such as "yes", throws; the catch then rewrites the registry value to "False".
                _IsSentOTP = Convert.ToBoolean(isSentOTPObj);
            }
            catch
            {
                //Record invalid value from registry.
                Logger.LogLine(LogLevel.Sys, $"[Telemetry] Get invalid {StringIsSentOTP} value '{isSentOTPObj.ToString()}' from registry ");

                //Override from invalid value to false.
                RegistryHandler.WriteRegistry(PATH_DDMSettingsRegistry, StringIsSentOTP, false.ToString());
                Logger.LogLine(LogLevel.Sys, $"[Telemetry] Override {StringIsSentOTP} from invalid value '{isSentOTPObj.ToString()}' to  '{false.ToString()}'");
            }

            personalizeSetting = DorreTia.UISetting.ClassPersonalizeSetting.GetInstance().GetPersonalizeSetting();
            _IsTelemetryDisable = !personalizeSetting.bShowTelemetryUI;

            // Set before any send can run, since DeviceProfile reads DirectApiKey on its first
            // access.
            PlatinumCommInfo["DirectApiKey"] = "<API_KEY>";
            PlatinumCommInfo["EncApiSecretKey"] = "<SECRET_KEY>";

            Logger.LogLine(LogLevel.Sys, "[Telemetry] Get API key and secret key success.");
        }

        /// <summary>
        /// Send HTTP POST request for Telemetry
        /// </summary>
        public void Send(EventTag _tag, object _eValue = null)
        {               
            // Each call starts a new thread and returns at once. Exceptions thrown inside never
            // reach the caller. The opt-in is taken as it is at the time of the call.
            bool isEnabled = _IsEnabled;
            new Thread(() =>
            {
                // The lock object is static, so sends from all instances run one at a time;
                // threads waiting on it may go in any order.
                lock (lockSend)
                {
                    // With no network the event is dropped without a report; RaiseReceivedMesg is
                    // not raised.
                    if (!NetworkAccessHandler.CheckNetworkAvailable())
                        return;

                    // The one-time ping is sent whatever the opt-in is, then the worker returns.
                    if (_tag == EventTag.app_one_time_ping)
                    {
                        DoSendEvent(EventType.OTP, _tag.ToString());
                        return;
                    }

                    if (isEnabled)
                    {
                        switch (_tag)
                        {
                            case EventTag.app_one_time_ping:
                                DoSendEvent(EventType.OTP, _tag.ToString(), null);
                                break;

                            case EventTag.app_heart_beat:
                                DoSendEvent(EventType.HB, _tag.ToString(), null);
                                break;
                            case EventTag.app_telemetry:
                            case EventTag.UserAgeConsent:
                            case EventTag.DeviceScreenTime:
                                // The value is sent in its ToString form; a null value throws
                                // here, and the thread ends without a report.
                                DoSendEvent(EventType.Metric, _tag.ToString(), _eValue.ToString());
                                break;
                            case EventTag.MonitorEvent:
                            case EventTag.InstalledApplication:
                            case EventTag.GraphicsEvent:
                            case EventTag.WindowsUserSystemSettings:
                            case EventTag.MonitorSettings:
                            case EventTag.FwVersion:
                            case EventTag.MSTConfigWithCountEvent:
                            case EventTag.DCMStatus:
                            case EventTag.NvidiaStatus:
                            case EventTag.AMDGraphicsStatus:
                            case EventTag.PowerPlanCFGs:
                            case EventTag.PowerSupplier:
                            case EventTag.OLEDCareSetting:
                            case EventTag.CEC_InputSourceSetting:
                                // notice for status ready 
                                bool isDataReady = false;
                                bool isDataValid = true;
                                // The wait holds lockSend, so every other queued send waits as
                                // well. A type without an isDataReady field counts as ready at
                                // once.
                                Type dataType = _eValue.GetType();
                                System.Reflection.FieldInfo dataReadyField = dataType.GetField("isDataReady",
                                       System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                                if (dataReadyField != null)
                                {
                                    isDataReady = (bool)dataReadyField.GetValue(_eValue);
                                    while (!isDataReady)
                                    {
                                        // Polls every 50 ms, with no time limit, until the
                                        // producer sets the flag.
                                        Thread.Sleep(50);
                                        isDataReady = (bool)dataReadyField.GetValue(_eValue);
                                    }
                                }                            
                                // check data is valid
                                dataReadyField = dataType.GetField("isDataValid",
                                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                                // A type without an isDataValid field is treated as valid.
                                if (dataReadyField != null)
                                {
                                    isDataValid = (bool)dataReadyField.GetValue(_eValue);
                                }
                                if (!isDataValid) {
                                    break; // give up this send
                                }
                                // Serializing with nulls dropped and then parsing back without a
                                // target type gives a JSON tree, so the event carries no null
                                // members.
                                string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(
                                    _eValue,
                                    Newtonsoft.Json.Formatting.None,
                                    new Newtonsoft.Json.JsonSerializerSettings
                                    {
                                        NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore
                                    }
                                );
                                DoSendEvent(EventType.Complex, _tag.ToString(), Newtonsoft.Json.JsonConvert.DeserializeObject(jsonString));
                                break;
                        }
                    }
                    else
                    {
                        // Telemetry disable
                        RaiseReceivedMesg?.Invoke(this, new ReceivedEventArgs() { EventPayload = new Platinum_DirectApi_Sample.Event() {EventTag =  _tag.ToString()  },
                                        ResultMesg = "Telemetry is DISABLED !"});
                    }
                }
            }).Start();
        }

        public void TelemetryOn(bool isFromCLI = false)
        {           
            if (GetIsTelemetryDisable())
                return;

            // Set before Send, which captures the opt-in at call time, so that the ON metric
            // itself goes out.
            _IsEnabled = true;
            Send(EventTag.app_telemetry, TelemEventData.AppTelemetry.ON);

            if (isFromCLI)
            {
                // The CLI path also makes the telemetry UI visible, saves both settings and tells
                // the WPF side to reload.
                personalizeSetting.bAllowTelemetry = true;
                personalizeSetting.bShowTelemetryUI = true;
                UpdateSettingFromCLI();
            }            
        }

        /// <summary>
        /// The OFF metric is sent with the opt-in as it was at the call; _IsEnabled is then
        /// cleared.
        /// </summary>
        public void TelemetryOff(bool isFromCLI = false)
        {
            if (GetIsTelemetryDisable())
                return;

            Send(EventTag.app_telemetry, TelemEventData.AppTelemetry.OFF);
            _IsEnabled = false;

            if (isFromCLI)
            {
                // Only the opt-in is saved here; the UI flag keeps its value.
                personalizeSetting.bAllowTelemetry = false;
                UpdateSettingFromCLI();
            }
        }

        public void CheckSendOneTimePing()
        {
            // Send returns at once, so the catch sees only failures to start the thread. Until a
            // ping returns "Event Saved", each call queues another ping.
            if (_IsSentOTP == false)
            {
                try
                {
                    Send(EventTag.app_one_time_ping, null);
                }
                catch (Exception ex)
                {
                    TelemetryLogger.LogLine($" CheckSendOneTimePing(): {ex.ToString()}");
                }
            }
        }

        public void TelemetryDisable()
        {
            if (GetIsTelemetryDisable())
                return;

            // If the opt-in was already off, the OFF metric is not posted; listeners get the
            // disabled notice instead.
            Send(EventTag.app_telemetry, TelemEventData.AppTelemetry.OFF);
            _IsEnabled = false;

            personalizeSetting.bAllowTelemetry = false;
            personalizeSetting.bShowTelemetryUI = false;
            UpdateSettingFromCLI();

            // Set last, so the gate check at the top of this method did not block the steps above.
            _IsTelemetryDisable = true;
        }
        public void TelemetryEnable()
        {
            // Unlike TelemetryOn, this does not check _IsTelemetryDisable, so it works even while
            // telemetry is disabled.
            _IsEnabled = true;
            Send(EventTag.app_telemetry, TelemEventData.AppTelemetry.ON);

            personalizeSetting.bAllowTelemetry = true;
            personalizeSetting.bShowTelemetryUI = true;
            UpdateSettingFromCLI();

            _IsTelemetryDisable = false;
        }

        public bool GetIsEnabled()
        {
            return _IsEnabled;
        }

        public bool GetIsTelemetryDisable()
        {
            return _IsTelemetryDisable;
        }

        public void SetIsTelemetryDisable(bool value)
        {
            _IsTelemetryDisable = value;
        }

        private void UpdateSettingFromCLI()
        {
            personalizeSetting.SaveAllowTelemetry();
            personalizeSetting.SaveShowTelemetryUI();            

            // Lets the WPF side reload the saved configuration.
            DorreTia.Communication.ClassMessage.sendMessage2WPF(DorreTia.Communication.TargetJob.UpdateConfigurationFromCLI, 0, 0, null);
        }

        private void DoSendEvent(EventType _eventType, string eTag = "", object eValue = null)
        {
            ReceivedEventArgs data = new ReceivedEventArgs();
            // With no profile the method returns before the try, so RaiseReceivedMesg is not
            // raised for this event.
            if (DeviceProfile is null)
            {
                DorreTia.Logger.LogLine(LogLevel.Sys, "[Telemetry] Stop sending Telemetry.");
                return;
            }

            // Each event gets a new unique id and the current UTC time.
            Platinum_DirectApi_Sample.Event telemEvent = new Platinum_DirectApi_Sample.Event(DeviceProfile)
            {
                EventUniqueId = Guid.NewGuid(),
                EventCreatedUtc = DateTime.UtcNow,
                EventTag = eTag,
            };
            data.EventPayload = telemEvent;

            try
            {                
                string httpResponse = "";
                // Passes the field by reference, so a renewed token is kept for later sends.
                GetEndPoint(ref endPoint);
                switch (_eventType)
                {                    
                    case EventType.HB:

                        if (!telemEvent.ValidateGenericEventSchema())
                            break;

                        httpResponse = RequestHelper.SendMessage(telemEvent.SerialNumber, endPoint["ApiUrl"], GenRequest(telemEvent), "LogHeartBeat", PlatinumCommInfo);

                        // Only a reply that contains "Event Saved" updates the stored heartbeat
                        // date.
                        if (httpResponse.Contains("Event Saved"))
                        {
                            DateTime date = DateTime.Today;   // Get current Date ( CHECK DEVICE LOCAL TIME)
                            string value = TelemetryService.ConvertTo_enUS_Format(date);
                            RegistryHandler.WriteRegistry(PATH_DDMSettingsRegistry, StringLastCheckHBDate, value);
                            TelemetryLogger.LogLine($" DoEvent(): CheckSendHeartBeat: Update {StringLastCheckHBDate} to '{value}'.");
                        }

                        break;
                    case EventType.OTP:

                        if (!telemEvent.ValidateGenericEventSchema())
                            break;

                        httpResponse = RequestHelper.SendMessage(telemEvent.SerialNumber, endPoint["ApiUrl"], GenRequest(telemEvent), "LogOneTimePing", PlatinumCommInfo);

                        // Once saved, the flag is set in memory and in the registry, so
                        // CheckSendOneTimePing skips the ping from then on, across restarts too.
                        if (httpResponse.Contains("Event Saved"))
                        {
                            _IsSentOTP = true;
                            RegistryHandler.WriteRegistry(PATH_DDMSettingsRegistry, StringIsSentOTP, _IsSentOTP.ToString());
                            TelemetryLogger.LogLine($" DoSendEvent(): SendOneTimePing: Update {StringIsSentOTP} to '{_IsSentOTP.ToString()}'");
                        }

                        break;

                    case EventType.Log:

                        if (!telemEvent.ValidateGenericEventSchema() || string.IsNullOrEmpty(telemEvent.EventTag))                   
                            break;

                        httpResponse = RequestHelper.SendMessage(telemEvent.SerialNumber, endPoint["ApiUrl"], GenRequest(telemEvent), "LogEvent", PlatinumCommInfo);
                        break;

                    case EventType.Metric:

                        telemEvent.EventValue = eValue;

                        // A null value throws at ToString; the catch then reports the failure with
                        // Successful false.
                        if (telemEvent.ValidateGenericEventSchema() && !String.IsNullOrEmpty(telemEvent.EventValue.ToString())
                            && !string.IsNullOrEmpty(telemEvent.EventTag))
                        {
                            httpResponse = RequestHelper.SendMessage(telemEvent.SerialNumber, endPoint["ApiUrl"], GenRequest(telemEvent), "LogMetricEvent", PlatinumCommInfo);
                        }
                        else if (eTag == EventTag.DeviceScreenTime.ToString() && string.IsNullOrEmpty(telemEvent.EventValue.ToString()))
                        {
                            data.OtherStatus = true;
                            httpResponse = "Do not send. Because DDM got value of Screen Time is invalid. (Null or Empty)";
                        }

                        // An OFF metric clears the opt-in again on the worker thread, after
                        // TelemetryOff has already cleared it.
                        if (eTag == EventTag.app_telemetry.ToString() && eValue.ToString() == TelemEventData.AppTelemetry.OFF.ToString())
                            _IsEnabled = false;
                        break;
                   
		        case EventType.Complex:
                        telemEvent.EventValue = eValue;

                        if (telemEvent.ValidateGenericEventSchema() && !String.IsNullOrEmpty(telemEvent.EventValue.ToString())
                            && !string.IsNullOrEmpty(telemEvent.EventTag))
                        {                           
                            WriteLogWhenDisplayModelNameContainsNone(eTag, eValue);
                            httpResponse = RequestHelper.SendMessage(telemEvent.SerialNumber, endPoint["ApiUrl"], GenRequest(telemEvent), "LogComplexEvent", PlatinumCommInfo);
                        }
                        break;
                    default: break;
                }
                // Also reached when validation skipped the request; ResultMesg is then empty.
                data.Successful = true;
                data.ResultMesg = httpResponse;
            }
            catch (Exception e)
            {
                data.Successful = false;
                data.ResultMesg = e.ToString();
            }
            finally
            {                
                // Runs on the worker thread while lockSend is held, so handlers that need the UI
                // thread must marshal to it.
                RaiseReceivedMesg?.Invoke(this, data);                
            }
        }

        private Dictionary<string, string> GenRequest(Platinum_DirectApi_Sample.Event _event)
        {
            string eventJson = JsonConvert.SerializeObject(_event, Formatting.None,
                            new JsonSerializerSettings
                            {
                                NullValueHandling = NullValueHandling.Ignore
                            });

            // Copies every token entry except ApiUrl and then adds EventJson. For example, a token
            // holding ApiUrl, ExpirationUTC and one other key gives ExpirationUTC, that key and
            // EventJson.
            var parametersWithouApiUrl = endPoint.Keys
                            .Where(key => key != "ApiUrl")
                            .ToDictionary(key => key, key => endPoint[key]);

            parametersWithouApiUrl.Add("EventJson", eventJson);

            return parametersWithouApiUrl;
        }

        private void GetEndPoint(ref Dictionary<string, string> _endPoint)
        {
            DateTime dateExpirationUTC = DateTime.MaxValue;
            string nonce = HmacGenerator.MakeRandomString();

            if (!(_endPoint is null))
            {
                // The expiry must be in the exact form MM/dd/yyyy HH:mm:ss. Any other form throws,
                // and DoSendEvent reports the send as failed.
                dateExpirationUTC = DateTime.ParseExact(_endPoint["ExpirationUTC"].Trim(), "MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None);
            }

            // A new token is fetched only when none exists or the stored one has expired; the
            // nonce is made on every call but used only here.
            if (_endPoint is null || dateExpirationUTC < DateTime.UtcNow)
                _endPoint = RequestHelper.GetToken(nonce, DeviceProfile.SerialNumber, DeviceProfile.GeoId, PlatinumCommInfo);
        }

        private void WriteLogWhenDisplayModelNameContainsNone(string eTag = "", object eValue = null)
        {
            if (String.IsNullOrEmpty(eValue.ToString()))
                return;
            // The check is a plain text search for the member name DisplayModelname in the value's
            // string form.
            if (eValue.ToString().Contains(nameof(TelemEventData.MonitorSettings.DisplayModelname)))
            {
                string content = eValue.ToString();
                var dataDict = JsonConvert.DeserializeObject<Dictionary<string, string>>(content);
                foreach (KeyValuePair<string, string> item in dataDict)
                {
                    // Logs only the first entry whose value contains "None" or "Unknown", then
                    // stops.
                    if (item.Value.Contains("None") || item.Value.Contains("Unknown"))
                    {
                        Logger.LogLine(LogLevel.Sys, $"[Telemetry] eTag: {eTag}.  {item.Key}: {item.Value}.");
                        break;
                    }
                }
            }               
        }

        /// <summary>
        ///  Decrypt
        /// </summary>
        private static string DecryptString(Byte[] encryptData)
        {
            string DecryptDataStr = "";
            byte[] origData;

            Utility.Securiry.RSAUtil rsaUtil = Utility.Securiry.RSAUtil.GetInstance();
            // Null or empty input, or a failed decryption, returns an empty string.
            if (encryptData != null && encryptData.Length != 0)
            {
                try
                {                    
                    rsaUtil.Decrypt(true, encryptData, out origData);
                    DecryptDataStr = Encoding.UTF8.GetString(origData);
                }
                catch (Exception ex)
                {
                    Logger.LogLine(LogLevel.Sys, "[DecryptString] error:" + ex.Message);
                }
            }
            return DecryptDataStr;
        }

        /// <summary>
        /// Static, so it is shared by every TelemetryHandler instance and serializes all their
        /// worker threads.
        /// </summary>
        private static object lockSend = new object();
    }
}
