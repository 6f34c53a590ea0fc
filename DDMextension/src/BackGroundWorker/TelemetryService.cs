/*
 * Collects usage telemetry, sends it through a shared TelemetryHandler and keeps its pending state
 * in the current user's registry. The constructor first hooks up the result logger and starts an
 * hourly timer. It then restores the screen-time and heartbeat dates, loads the per-day
 * screen-time records into a date-keyed dictionary and sends the ones from earlier days. Each
 * timer tick runs the OTP, heartbeat and screen-time checks in that order, while
 * UpdateTelemetryScreenTimeInfo adds one minute per call to today's record for each connected
 * display. A separate blocking loop watches a registry key for multi-string values, queues them
 * under a lock and hands them to a task that turns them into firmware-update events.
 */
using DorreTia;
using DorreTia.Data;
using static DorreTia.Data.TelemEventData;
using DorreTia.Monitor;
using DorreTia.Utility;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using Newtonsoft.Json;
using Platinum_DirectApi_Sample;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;

namespace DDMextension.BackGroundWorker
{
    public class TelemetryService
    {
        #region --- Fields ---
        /// <summary>
        /// Bit flags carrying the values of the Win32 REG_NOTIFY_CHANGE_* constants;
        /// MonitorRegistry ORs all four into the filter it passes to RegNotifyChangeKeyValue, so
        /// name, attribute, value and security changes all wake the watcher.
        /// </summary>
        [Flags]
        public enum NotifyFilter : UInt32
        {
            REG_NOTIFY_CHANGE_NAME = 0x00000001,
            REG_NOTIFY_CHANGE_ATTRIBUTES = 0x00000002,
            REG_NOTIFY_CHANGE_LAST_SET = 0x00000004,
            REG_NOTIFY_CHANGE_SECURITY = 0x00000008
        }
        /// <summary>
        /// Predefined root handle for the native registry API; the value is larger than
        /// int.MaxValue, so it is cast inside unchecked to fit the IntPtr constructor.
        /// </summary>
        private static readonly IntPtr HKEY_CURRENT_USER = new IntPtr(unchecked((int)0x80000001));
        /// <summary>
        /// MonitorRegistry opens this subkey twice, through the native handle and through
        /// Registry.CurrentUser, so both opens depend on this one path.
        /// </summary>
        private static readonly String KeyPath = @"SOFTWARE\Torritix\DDPMW-NKVM\DDM1.5Excluded\";
        /// <summary>
        /// A regular string literal, so this is two characters, a backslash and a zero, not a null
        /// character; MonitorRegistry joins multi-string parts with it and SendMonitorFWUpdateTelem
        /// splits on it, so payload parts must not contain this pair.
        /// </summary>
        private static readonly string separator = "\\0";
        /// <summary>
        /// Static, so each constructed instance overwrites this reference with its own timer.
        /// </summary>
        private static System.Timers.Timer hourTimer;
        private const string PATH_DDMSettingsRegistry = @"DDMSettings\";
        private const string StringLastCheckHBDate = "LastCheckHBDate";
        private const string StringLastCheckScreenTimeDate = "LastCheckScreenTimeDate";
        private const string ScreenTimeInfoRegistryPath = @"TelemetryScreenTimeInfo\";//[DDMSettings\TelemetryScreenTimeInfo]
        private DateTime _LastCheckHBDate;
        // LastCheckHBDate is read from the registry; setting it calls CheckSendHeartBeat
        private DateTime LastCheckHBDate
        {
            get
            {
                // Reads the registry on every access; with no stored value the fallback is one
                // month before today in en-US short form, which CheckSendHeartBeat sees as a
                // different month and so sends a heartbeat.
                _LastCheckHBDate = Convert.ToDateTime(RegistryHandler.ReadRegistry(PATH_DDMSettingsRegistry, StringLastCheckHBDate, ConvertTo_enUS_Format(DateTime.Today.AddMonths(-1))), CultureInfo.GetCultureInfo("en-US"));
                return _LastCheckHBDate;
            }
            set
            {
                _LastCheckHBDate = value;
                // Assigning the date immediately runs the heartbeat check, which is how the
                // constructor triggers a heartbeat at start-up.
                CheckSendHeartBeat();
            }
        }
        /// <summary>
        /// Shared handler taken from the DDMHandler singleton; every event is sent through it, and
        /// its RaiseReceivedMesg results are logged by Telemetry_RaiseReceivedMesg.
        /// </summary>
        public readonly TelemetryHandler Telemetry;
        private DateTime _LastCheckScreenTime;
        public DateTime LastCheckScreenTime
        {
            get
            {
                return _LastCheckScreenTime;
            }
            set
            {
                // Only a change of calendar day is stored: assigning another time on the same day
                // keeps the old value, including its time part.
                if (_LastCheckScreenTime.Date != value.Date)
                {
                    _LastCheckScreenTime = value;
                }
            }
        }
        /// <summary>
        /// Screen-time records keyed by midnight of the day they describe; each key mirrors a
        /// registry value under ScreenTimeInfoRegistryPath whose name is that date in en-US short
        /// form and whose data is the record's JSON.
        /// </summary>
        Dictionary<DateTime, ScreenTimeInfo> TelemetryScreenTimeInfo = new Dictionary<DateTime, ScreenTimeInfo>();
        /// <summary>
        /// Manual-reset, so once signaled it stays signaled for both the loop check and WaitAny in
        /// MonitorRegistry.
        /// </summary>
        private ManualResetEvent eventTerminate = new ManualResetEvent(false);
        /// <summary>
        /// Queue of joined multi-string payloads, filled by MonitorRegistry and drained by
        /// SendMonitorFWUpdateTelem on another thread; every access goes through valueListLock.
        /// </summary>
        List<String> valueList = new List<String>();
        private readonly object valueListLock = new object();
        #endregion ------------------------------------- End of Fields ------------------------------------
        #region --- Method --
        public TelemetryService()
        {
            Telemetry = DDMExtension.DDMHandler.DDMHandler.GetInstance().TelemetryHandler;
            // Subscribed before the start-up work below, so the results of sends triggered there
            // can reach the logger.
            Telemetry.RaiseReceivedMesg += Telemetry_RaiseReceivedMesg;

            int telemInterval = 3600;
            // 3600 seconds times 1000 gives the one-hour interval in milliseconds; Elapsed is
            // raised on a thread-pool thread, not on the constructing thread.
            hourTimer = new System.Timers.Timer(telemInterval * 1000);
            hourTimer.Enabled = true;
            hourTimer.Elapsed += new ElapsedEventHandler(HourTimer_Tick);
            hourTimer.Start();

            object thisValue = "-1";
            try
            {
                // A missing value defaults to today's en-US date.
                thisValue = RegistryHandler.ReadRegistry(PATH_DDMSettingsRegistry, StringLastCheckScreenTimeDate, ConvertTo_enUS_Format(DateTime.Today));
                // The object overload swallows parse errors and returns default DateTime, so an
                // unparsable stored string lands here as that default instead of reaching the
                // catch.
                LastCheckScreenTime = ConvertTo_enUS_Format(thisValue);
            }
            catch
            {
                Logger.LogLine(LogLevel.ERROR, "[Telemetry] Get invalid LastCheckScreenTime value '" + thisValue.ToString() + "' from registry ");
                RegistryHandler.WriteRegistry(PATH_DDMSettingsRegistry, StringLastCheckScreenTimeDate, ConvertTo_enUS_Format(DateTime.Today));
                Logger.LogLine(LogLevel.ERROR, $"[Telemetry] Override LastCheckScreenTime from invalid value '{thisValue.ToString()}' to  '{ConvertTo_enUS_Format(DateTime.Today)}'");
            }

            thisValue = "-1";
            try
            {
                thisValue = RegistryHandler.ReadRegistry(PATH_DDMSettingsRegistry, StringLastCheckHBDate, ConvertTo_enUS_Format(DateTime.Today.AddMonths(-1)));
                // Assigning through the property setter runs CheckSendHeartBeat at once, during
                // construction.
                LastCheckHBDate = ConvertTo_enUS_Format(thisValue);    
            }
            catch
            {
                Logger.LogLine(LogLevel.ERROR, "[Telemetry] Get invalid LastCheckHBDate value '" + thisValue.ToString() + "' from registry.");
                RegistryHandler.WriteRegistry(PATH_DDMSettingsRegistry, StringLastCheckHBDate, ConvertTo_enUS_Format(DateTime.Today));
                Logger.LogLine(LogLevel.ERROR, $"[Telemetry] Override LastCheckHBDate from invalid value '{thisValue.ToString()}' to '{ConvertTo_enUS_Format(DateTime.Today.AddMonths(-1))}'.");
            }

            thisValue = "-1";
            try
            {
                // Loading creates today's record if it is missing; CheckSendScreenTime then sends
                // and deletes records from earlier days on a background task.
                LoadTelemetryScreenTimeInfo();
                CheckSendScreenTime();
            }
            catch
            {
                Logger.LogLine(LogLevel.ERROR, "[Telemetry] Get invalid ScreenTimeInfo value '" + thisValue.ToString() + "' from registry.");
            }
            
        }

        private void Telemetry_RaiseReceivedMesg(object sender, TelemetryHandler.ReceivedEventArgs e)
        {
            if (e.Successful)
            {
                if (!e.OtherStatus)
                {
                    // The ,-14 alignment left-aligns the tag plus its period in a 14-character
                    // column; this branch casts the payload to Profile to read GeoId, so it relies
                    // on the payload being that type.
                    TelemetryLogger.LogLine($"TelemetryService: {e.EventPayload.EventTag + ".",-14} Server return: {e.ResultMesg}");

                    TelemetryLogger.LogLine(" Sent event GeoID: " + ((Profile)e.EventPayload).GeoId);
                    TelemetryLogger.LogLine(" Sent event data: " + e.EventPayload.EventValue);
                }
                else
                {
                    TelemetryLogger.LogLine($"TelemetryService: {e.EventPayload.EventTag + ".",-14}");
                    TelemetryLogger.LogLine(" " + e.ResultMesg);
                }
            }
        }

        /// <summary>
        /// Produces the en-US short date (month/day/year) used both for registry value names and
        /// for stored date values, so every reader must parse with the same culture.
        /// </summary>
        public static string ConvertTo_enUS_Format(DateTime dateTime)
        {
            return dateTime.ToString("d", CultureInfo.GetCultureInfo("en-US"));
        }
        /// <summary>
        /// Parses with en-US rules to match the string overload; any failure returns default
        /// DateTime (MinValue), which DeleteOlderScreenTimeRecords checks for explicitly.
        /// </summary>
        public static DateTime ConvertTo_enUS_Format(object dateString)
        {
            try
            {
                return Convert.ToDateTime(dateString, new CultureInfo("en-US"));
            }
            catch(Exception)
            {
                return new DateTime();
            }
        }

        private void CheckSendScreenTime()
        {
            // Runs on a thread-pool task so sending does not hold up the constructor or the timer
            // thread; exceptions are caught and logged inside the task.
            Task.Factory.StartNew(() =>
            {//將需要等待的工作放入Task
                    try
                    {
                        foreach (var ScreenTimeInfo in TelemetryScreenTimeInfo)
                        {
                            // Only days strictly before today are sent; today's record stays
                            // because UpdateTelemetryScreenTimeInfo is still adding to it.
                            if (ScreenTimeInfo.Key.Date < DateTime.Today.Date)
                            {
                                Telemetry.Send(EventTag.ScreenTime, ScreenTimeInfo.Value);
                                // After sending, the day is removed from both the dictionary and
                                // the registry, so a later load does not pick it up again.
                                TelemetryScreenTimeInfo.Remove(ScreenTimeInfo.Key);
                                RegistryHandler.DeleteRegistry(ScreenTimeInfoRegistryPath, ConvertTo_enUS_Format(ScreenTimeInfo.Key.Date));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        TelemetryLogger.LogLine(" CheckSendScreenTime(): " + ex.Message);
                    }
            });
        }
        private void DeleteOlderScreenTimeRecords()
        {
            // Enumerates value names directly under the settings key and treats each name that
            // parses as a date as a record.
            var valueNames = RegistryHandler.GetAllValueNames(PATH_DDMSettingsRegistry);

            if (valueNames == null || valueNames.Length == 0)
            {
                return; // No registry values to process
            }

            // Calculate the date 7 days ago from today
            DateTime today = DateTime.Now;
            // The round trip through the en-US string drops the time of day, so the cutoff is
            // midnight seven days ago; at 15:30 the cutoff is midnight a week earlier, and a
            // record named exactly that day is kept because the test below is strictly less than.
            DateTime weekAgoDate = ConvertTo_enUS_Format((object)ConvertTo_enUS_Format(today.AddDays(-7)));

            foreach (var name in valueNames)
            {
                try
                {
                    // Convert the registry value name to DateTime
                    DateTime registryDate = ConvertTo_enUS_Format(name);

                    // Delete records older than the calculated date
                    if (registryDate != default(DateTime) && registryDate < weekAgoDate)
                    {
                        // Names that do not parse yield default DateTime and fail the check above,
                        // so non-date values such as LastCheckHBDate are left alone.
                        RegistryHandler.DeleteRegistry(PATH_DDMSettingsRegistry, name);
                        TelemetryLogger.LogLine($" DeleteOlderScreenTimeRecords(): Delete key '{name}'");
                    }
                }
                catch (Exception ex)
                {
                    TelemetryLogger.LogLine($" DeleteOlderScreenTimeRecords(): {ex}");
                }
            }
        }
        private bool IsScreenTimeInfoValid(ScreenTimeInfo sti)
        {
            // A record counts as valid when all four list strings are non-null; empty strings
            // still pass.
            return sti.ScreenTime is not null && sti.ActiveTotal is not null && sti.DisplayModelname is not null && sti.DisplayServiceTag is not null;
        }
        private void InitTelemetryScreenTimeInfo()
        {
            try
            {
                var RegValueNames = RegistryHandler.GetAllValueNames(ScreenTimeInfoRegistryPath);
                var todayDate = DateTime.Today;

                // A null name list means the key has no values yet, which is handled the same as
                // today's value being absent.
                if (RegValueNames is null || !RegValueNames.Contains(ConvertTo_enUS_Format(todayDate)))
                {
                    ScreenTimeInfo screenTimeInfo = new ScreenTimeInfo();
                    // Blocks until the new object's private isDataReady field turns true, so the
                    // serialized lists hold gathered data rather than the initial state.
                    WaitInstanceFieldReady(ref screenTimeInfo, "isDataReady", true);
                    string jsonData = JsonConvert.SerializeObject(screenTimeInfo);
                    // The record is written even after this log line, so an invalid record can
                    // reach the registry; CheckTelemetryScreenTimeInfo later detects and rebuilds
                    // it.
                    if (!IsScreenTimeInfoValid(screenTimeInfo)) Logger.LogLine(LogLevel.ERROR, " InitTelemetryScreenTimeInfo(): Invalid ScreenTimeInfo data:" + JsonConvert.SerializeObject(screenTimeInfo));

                    // The value name is today's en-US date, the same string
                    // LoadTelemetryScreenTimeInfo parses back into the dictionary key.
                    RegistryHandler.WriteRegistry(ScreenTimeInfoRegistryPath, ConvertTo_enUS_Format(todayDate), jsonData);
                }
            }
            catch (Exception ex)
            {
                TelemetryLogger.LogLine(" InitTelemetryScreenTimeInfo(): " + ex.Message);
            }

        }

        private void LoadTelemetryScreenTimeInfo()
        {
            try
            {
                // Called first so today's record exists in the registry before the names are read.
                InitTelemetryScreenTimeInfo();

                var RegValueNames = RegistryHandler.GetAllValueNames(ScreenTimeInfoRegistryPath);

                RegValueNames = RegistryHandler.GetAllValueNames(ScreenTimeInfoRegistryPath);

                foreach (var name in RegValueNames)
                {
                    // Dates already in the dictionary are skipped, so in-memory updates are not
                    // replaced by registry data; a name that fails to parse maps to default
                    // DateTime.
                    if (TelemetryScreenTimeInfo.ContainsKey(ConvertTo_enUS_Format(name)))
                    {
                        continue;
                    }

                    object value = RegistryHandler.ReadRegistry(ScreenTimeInfoRegistryPath, name);
                    // Read with System.Text.Json while the writers use Newtonsoft, so
                    // ScreenTimeInfo has to round-trip between the two serializers.
                    ScreenTimeInfo sti = System.Text.Json.JsonSerializer.Deserialize<ScreenTimeInfo>(value.ToString());
                    // Deserialized records are marked ready because their data comes from storage
                    // rather than fresh collection.
                    sti.Set_isDataReady(true);
                    TelemetryScreenTimeInfo.Add(ConvertTo_enUS_Format(name), sti);
                }
            }
            catch (Exception ex)
            {
                // One bad value aborts the loop, so the names after it are not loaded on this
                // pass; the exception is only logged.
                TelemetryLogger.LogLine($" LoadTelemetryScreenTimeInfo(): {ex}");
            }
        }

        private bool CheckTelemetryScreenTimeInfo(DateTime dtToday)
        {
            // If today's record is missing, the records are loaded again so a record for today
            // is created before the lookup.
            if (!TelemetryScreenTimeInfo.ContainsKey(dtToday.Date)) LoadTelemetryScreenTimeInfo();
            // If the reload still leaves no entry for today, the indexer throws
            // KeyNotFoundException, which the catch in UpdateTelemetryScreenTimeInfo logs.
            if (!IsScreenTimeInfoValid(TelemetryScreenTimeInfo[dtToday.Date]))
            {
                Logger.LogLine(LogLevel.ERROR, " UpdateTelemetryScreenTimeInfo: Invalid ScreenTimeInfo data:" + JsonConvert.SerializeObject(TelemetryScreenTimeInfo[dtToday.Date]));
                // Removing the stored value and the dictionary entry makes the reload below build
                // a fresh record for today through InitTelemetryScreenTimeInfo.
                RegistryHandler.DeleteRegistry(ScreenTimeInfoRegistryPath, ConvertTo_enUS_Format(dtToday));
                if (TelemetryScreenTimeInfo.ContainsKey(dtToday.Date)) TelemetryScreenTimeInfo.Remove(dtToday.Date);
                LoadTelemetryScreenTimeInfo();
                return IsScreenTimeInfoValid(TelemetryScreenTimeInfo[dtToday.Date]);
            }
            return true;
        }
        /// <summary>
        /// Adds one minute of screen time per call to today's record for each connected display,
        /// matched by service tag, and writes the record back to the registry.
        /// </summary>
        public void UpdateTelemetryScreenTimeInfo()
        {
            try
            {
                var mon = ClassMonitorControllerBase.GetInstance().MonitorInfos;
                var dtToday = DateTime.Today;

                if(!CheckTelemetryScreenTimeInfo(dtToday))
                {
                    Logger.LogLine(LogLevel.ERROR, " UpdateTelemetryScreenTimeInfo(): Invalid ScreenTimeInfo data:" + JsonConvert.SerializeObject(TelemetryScreenTimeInfo[dtToday.Date]));
                    return;
                }

                // The four strings are parallel ", "-separated lists in which position k describes
                // the same display: screen time in hours as doubles, active hours as integers. A
                // parse error throws and ends the update through the catch.
                var ScreenTimeList = TelemetryScreenTimeInfo[dtToday.Date].ScreenTime
                    .Split(new[] { ", " }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(entry => double.Parse(entry.Trim()))
                    .ToArray();
                var ActiveHoursList = TelemetryScreenTimeInfo[dtToday.Date].ActiveTotal
                    .Split(new[] { ", " }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(entry => int.Parse(entry.Trim()))
                    .ToArray();
                var ModelNameArray = TelemetryScreenTimeInfo[dtToday.Date].DisplayModelname
                    .Split(", ", StringSplitOptions.RemoveEmptyEntries)
                    .Select(entry => entry.Trim())
                    .ToArray();
                var ServiceTagArray = TelemetryScreenTimeInfo[dtToday.Date].DisplayServiceTag
                    .Split(", ", StringSplitOptions.RemoveEmptyEntries)
                    .Select(entry => entry.Trim())
                    .ToArray();

                // i is the monitor's position in MonitorInfos and is what ReadMonitorActiveHours
                // receives, while indexOf is the display's position in the stored lists.
                foreach (var (value, i) in mon.Select((value, i) => (value, i)))
                {
                    int indexOf = Array.IndexOf(ServiceTagArray, value.ServiceTag);
                    if (indexOf > -1)
                    {
                        // Screen time is held in hours. For example, 0.15 h is 9 minutes; adding
                        // 1/60 gives about 0.1667 h, or 10 minutes, and 9/10 differs from 10/10.
                        // So active hours are re-read once each time a ten-minute mark is crossed.
                        int beforeUpdateMin = Convert.ToInt32(ScreenTimeList[indexOf] * 60);
                        ScreenTimeList[indexOf] = ScreenTimeList[indexOf] + (1.0 / 60.0); //Check Only
                        int afterUpdateMin = Convert.ToInt32(ScreenTimeList[indexOf] * 60);
                        if ((beforeUpdateMin / 10) != (afterUpdateMin / 10))
                        {
                            int activeHours = 0;
                            new CLI().ReadMonitorActiveHours(i, ref activeHours);
                            // Math.Max keeps the stored figure from dropping when a read returns 0
                            // or a lower count.
                            ActiveHoursList[indexOf] = Math.Max(ActiveHoursList[indexOf], activeHours);
                        }
                    }
                    else
                    {
                        // A display missing from today's record is appended to all four lists at
                        // once, starting at zero hours, so the lists keep equal lengths.
                        ScreenTimeList = ScreenTimeList.Concat(new[] { 0.0 }).ToArray();
                        int activeHours = 0;
                        new CLI().ReadMonitorActiveHours(i, ref activeHours);
                        ActiveHoursList = ActiveHoursList.Concat(new[] { activeHours }).ToArray();
                        ModelNameArray = ModelNameArray.Concat(new[] { value.name }).ToArray();
                        ServiceTagArray = ServiceTagArray.Concat(new[] { value.ServiceTag }).ToArray();
                    }
                }

                // Joining with ", " rebuilds the format the parsing above expects.
                TelemetryScreenTimeInfo[dtToday.Date].ScreenTime = string.Join(", ", ScreenTimeList);
                TelemetryScreenTimeInfo[dtToday.Date].ActiveTotal = string.Join(", ", ActiveHoursList);
                TelemetryScreenTimeInfo[dtToday.Date].DisplayModelname = string.Join(", ", ModelNameArray);
                TelemetryScreenTimeInfo[dtToday.Date].DisplayServiceTag = string.Join(", ", ServiceTagArray);

                bool validResult = IsScreenTimeInfoValid(TelemetryScreenTimeInfo[dtToday.Date]);
                // dtToday is DateTime.Today, already at midnight, so this lookup reaches the same
                // entry as the .Date lookups.
                string jsonData = JsonConvert.SerializeObject(TelemetryScreenTimeInfo[dtToday]);
                if (!IsScreenTimeInfoValid(TelemetryScreenTimeInfo[dtToday.Date])) 
                {
                    string validRes = validResult ? "Valid" : "Invalid";
                    Logger.LogLine(LogLevel.ERROR, " UpdateTelemetryScreenTimeInfo(): ScreenTimeInfo validation result: " + validRes);
                }
                // Each successful call overwrites today's value under its en-US date name with the
                // latest totals.
                RegistryHandler.WriteRegistry(ScreenTimeInfoRegistryPath, ConvertTo_enUS_Format(dtToday), jsonData);
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.ERROR, "[UpdateTelemetryScreenTimeInfo] Error message: " + ex.Message);
            }
        }
        /// <summary>
        /// Polls a non-public instance field by reflection every sleepIntervalMs and returns only
        /// when it equals expectedValue, with no time limit; if the field does not exist it returns
        /// at once, and reflection errors are logged at INFO level.
        /// </summary>
        private void WaitInstanceFieldReady(ref ScreenTimeInfo classInstance, string fieldName, bool expectedValue, int sleepIntervalMs = 50)
        {
            try
            {
                var stopwatch = Stopwatch.StartNew();
                stopwatch.Start();

                bool currentValue = false;
                // Get the field information using reflection
                Type type = classInstance.GetType();
                FieldInfo field = type.GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Instance);

                // Check if the field exists and its value is false
                if (field != null)
                {
                    currentValue = (bool)field.GetValue(classInstance);
                    while (currentValue != expectedValue)
                    {
                        Thread.Sleep(sleepIntervalMs);
                        currentValue = (bool)field.GetValue(classInstance);
                    }
                }

                stopwatch.Stop();
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.INFO, "[WaitInstanceFieldReady] Error message: " + ex.Message);
            }
        }
        /// <summary>
        /// Raised once an hour by hourTimer on a thread-pool thread.
        /// </summary>
        private void HourTimer_Tick(object sender, EventArgs e)
        {
            TelemetryLogger.LogLine("TelemetryService HourTimer_Tick()");
            RegularJob();
        }

        /// <summary>
        /// Runs the three checks one after another on the timer thread; CheckSendScreenTime hands
        /// its own work to a task.
        /// </summary>
        private void RegularJob()
        {
            //Must send it
            CheckSendOTP();
            //Must send it
            CheckSendHeartBeat();
            //Must send it
            CheckSendScreenTime();
        }

        private void CheckSendOTP()
        {
            bool isSentOTP = false;
            try
            {
                // A missing value reads as "False", so an OTP event is sent on every tick until
                // the stored flag reads true; this method only reads the flag.
                isSentOTP = Convert.ToBoolean(RegistryHandler.ReadRegistry(PATH_DDMSettingsRegistry, "IsSentOTP", false.ToString()));
                if (isSentOTP)
                    return;
                //---Send OTP
                Telemetry.Send(EventTag.COTP);
            }
            catch (Exception ex)
            {
                TelemetryLogger.LogLine(" CheckSendOTP(): " + ex.Message);
            }
        }
        private void CheckSendHeartBeat()
        {
            try
            {
                // LastCheckHBDate is re-read from the registry on this access, and only month
                // numbers are compared, so the one-month-back default always leads to a send.
                if (LastCheckHBDate.Month != DateTime.Today.Month)
                {
                    Telemetry.Send(EventTag.HB);
                }

            }
            catch (Exception ex)
            {
                TelemetryLogger.LogLine(" CheckSendHeartBeat(): " + ex.Message);
            }
        }
        /// <summary>
        /// Background-worker entry point; MonitorRegistry blocks until eventTerminate is signaled,
        /// and any exception, including a failed open or notification setup, ends the watch and is
        /// logged.
        /// </summary>
        private void BgwMonitorISP_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                MonitorRegistry();
            }
            catch (Exception ex)
            {
                TelemetryLogger.LogLine("BgwMonitorISP_DoWork: " + ex.Message);
            }
        }
        private void BgwMonitorISP_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }
        /// <summary>
        /// Watches KeyPath and its subtree, collects multi-string values written there and
        /// schedules them for sending.
        /// </summary>
        private void MonitorRegistry()
        {
            var notifyFilter = (UInt32)(NotifyFilter.REG_NOTIFY_CHANGE_NAME | NotifyFilter.REG_NOTIFY_CHANGE_ATTRIBUTES | NotifyFilter.REG_NOTIFY_CHANGE_LAST_SET | NotifyFilter.REG_NOTIFY_CHANGE_SECURITY);
            //open eventKey
            IntPtr eventKey;
            int rc;
            // The native registry functions return the Win32 error code directly, with zero
            // meaning success, so rc is checked instead of the last-error value.
            rc = RegOpenKeyEx(HKEY_CURRENT_USER, KeyPath, 0, KEY_READ, out eventKey);
            try
            {
                if (rc != 0)
                    throw new Win32Exception(rc);

                //signals data is set on registry key
                AutoResetEvent eventNotify = new AutoResetEvent(false);

                WaitHandle[] waitHandles = new WaitHandle[] { eventNotify, eventTerminate };

                // A zero timeout makes this a non-blocking check of the terminate event before
                // each re-arm.
                while (!eventTerminate.WaitOne(0, true))
                {
                    // A registry change notification fires once per registration, so it is
                    // re-armed on every pass; asynchronous mode signals eventNotify instead of
                    // blocking this call.
                    rc = RegNotifyChangeKeyValue(eventKey, true, notifyFilter, eventNotify.SafeWaitHandle, true);

                    //failed to regsiter
                    if (rc != 0)
                        throw new Win32Exception(rc);

                    // WaitAny returns the index of the signaled handle: 0 is a registry change,
                    // and 1 is termination, which skips processing and ends the loop at the next
                    // check.
                    if (WaitHandle.WaitAny(waitHandles) == 0)
                    {

                        RegistryKey RootKey = Registry.CurrentUser;
                        // Opened writable because processed values are deleted below.
                        RegistryKey key = RootKey.OpenSubKey(KeyPath, true);
                        var stringValueNames = key.GetValueNames();

                        foreach (var valueName in stringValueNames)
                        {
                            object value = key.GetValue(valueName);
                            // Only multi-string values are taken; values of other types stay in
                            // place.
                            if (value != null && value.GetType() == typeof(string[]))
                            {
                                string[] payload = (string[])value;
                                if (payload.Length != 0)
                                {
                                    lock (valueListLock)
                                    {
                                        valueList.Add(String.Join(separator, payload));
                                    }
                                    // Deleting the value after queuing it keeps the same payload
                                    // from being queued again on a later change.
                                    key.DeleteValue(valueName);
                                }
                            }
                        }
                        TelemetryLogger.LogLine("TelemetryService.BgwMonitorISP(): registry key has changed");

                        eventNotify.Reset();

                        // Sending runs on a separate task so the loop can re-arm at once; that
                        // task holds valueListLock, so a concurrent add here waits for it.
                        Task.Factory.StartNew(() => SendMonitorFWUpdateTelem());

                    } //end if
                } // end while
            }
            finally
            {
                // Closes the native handle on every exit from the loop, including exceptions.
                if (eventKey != IntPtr.Zero) RegCloseKey(eventKey);
            } // end try
        }

        private void SendMonitorFWUpdateTelem()
        {
            // The lock is held for the whole pass, including each Send, so MonitorRegistry cannot
            // add while entries are being removed.
            lock (valueListLock)
            {
                // Iterating a copy allows handled items to be removed from valueList inside the
                // loop.
                foreach (var item in valueList.ToList())
                {
                    var values = item.Split(separator);
                    // Payloads with fewer than nine parts are skipped but left in the list, so
                    // each later pass meets them again.
                    if (values.Length < 9)
                    {
                        continue;
                    }

                    // Parts 3 and 4 of the payload are not mapped to any field.
                    Monitor_FW_Update monitorTelemData = new Monitor_FW_Update
                    {
                        FWVersionFrom = values[0],
                        FWVersionTo = values[1],
                        Results = values[2],
                        DisplayModelname = values[5],
                        DisplayServiceTag = values[6],
                        D_Ctrl = values[7],
                        SupplierID = values[8]
                    };
                    Telemetry.Send(EventTag.Monitor_FW_Update, monitorTelemData);

                    // An item is removed only after Send returns for it.
                    valueList.Remove(item);
                    if (valueList.Count == 0)
                    {
                        break;
                    }
                }
            }
        }

        #endregion
        #region EDID custom 

        const int KEY_READ = 0x20019; //STANDARD_RIGHTS_READ | KEY_QUERY_VALUE | KEY_ENUMERATE_SUB_KEYS | KEY_NOTIFY
        [DllImport("advapi32.dll", SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        static extern int RegOpenKeyEx(IntPtr hKey, string subKey, uint options, int samDesired, out IntPtr phkResult);

        /// <summary>
        /// With fAsynchronous true the call returns immediately and hEvent is signaled on the next
        /// matching change.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        static extern int RegNotifyChangeKeyValue(IntPtr hKey, bool bWatchSubtree, UInt32 dwNotifyFilter, SafeWaitHandle hEvent, bool fAsynchronous);

        [DllImport("advapi32.dll", SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        static extern int RegCloseKey(IntPtr hKey);
        #endregion
    }
}
