/*
 * Builds BiosIqEx records from two kinds of BIOS IQ input. GetPrebootBiosIq collects JSON event
 * strings from the preboot sources and from ESP offload records, repairs one quoting pattern, and
 * maps each event onto a BiosIqGenericEvent with a checked or generated LogTime. After every event
 * is parsed it gives the generated LogTimes consecutive seconds and deletes the source records.
 * GetEcMmioBiosIq creates an instance of a protobuf message type and fetches its raw bytes using
 * the id pair from _idMap. It then fills each field from a bit range looked up in _bitLocationMap
 * by type and field number. Both methods share the same ICommonPlatformServices and log.
 */
using Torritix.TechHub.Common;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Plugins.CommonPlatformServices.Interfaces;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;
using Google.Protobuf.WellKnownTypes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Newtonsoft.Json.Serialization;

namespace Torritix.TechHub.Plugins
{
    /// <summary>
    /// Both retrieval methods return lists of BiosIqEx. Either may return null instead of a list,
    /// so callers must check for it.
    /// </summary>
    public class BiosIqRetriever : DebugExProperty, IBiosIqRetriever
    {
        /// <summary>
        /// Holds one raw JSON event and where it came from; IsFromEsp is copied into the event's
        /// IsFromEspPartition.
        /// </summary>
        public class EventData
        {
            public string? Json { get; set; }
            public bool IsFromEsp { get; set; }
        }
        /// <summary>
        /// Gives the (typeId, dataId) pair passed to GetMmioBiosIqEvents for each supported message
        /// type. GetEcMmioBiosIq throws KeyNotFoundException through the indexer for any type not
        /// listed here.
        /// </summary>
        private readonly Dictionary<Type, (byte, byte)> _idMap = new Dictionary<Type, (byte, byte)>
        {
            { typeof(BiosIqMmioEcProchotStatus),        (0x00, 0x00) },
            { typeof(BiosIqMmioEcPlxStatus),            (0x00, 0x01) },
            { typeof(BiosIqMmioEcKbBacklight),          (0x00, 0x02) },
            { typeof(BiosIqMmioEcNonTorritixBattStatus),    (0x00, 0x03) },
            { typeof(BiosIqMmioEcBootflags),            (0x00, 0x04) },
            { typeof(BiosIqMmioEcAcpiWakeupSource),     (0x00, 0x05) },
            { typeof(BiosIqMmioEcPowerData),            (0x00, 0x06) },
            { typeof(BiosIqMmioEcRtcData),              (0x00, 0x07) },
            { typeof(BiosIqMmioEcCableOcp),             (0x02, 0x00) },
            { typeof(BiosIqMmioEcGetTypeCTotalPortNum), (0x02, 0x01) },
            { typeof(BiosIqMmioEcGetTypeCPdStatus),     (0x02, 0x02) },
            { typeof(BiosIqMmioEcTorritixDiagAcId),         (0x02, 0x03) }
        };
        /// <summary>
        /// Keyed by (message type, protobuf field number); the value is (bit offset into the
        /// fetched bytes, bit count). Offsets follow BitArray order, where bit 0 is the least
        /// significant bit of byte 0. For example, (16, 1) is the lowest bit of byte 2, and
        /// PowerData field 10 at (120, 16) covers bytes 15 and 16. Every named field of a type that
        /// is fetched needs an entry, or the lookup throws.
        /// </summary>
        private readonly Dictionary<(Type, int), (int, int?)> _bitLocationMap = new Dictionary<(Type, int), (int, int?)>
        {
            #region BiosIqMmioEcProchotStatus       
            { (typeof(BiosIqMmioEcProchotStatus), 1),         (0  , 1 ) },
            { (typeof(BiosIqMmioEcProchotStatus), 2),         (16 , 1 ) },
            { (typeof(BiosIqMmioEcProchotStatus), 3),         (1  , 1 ) },
            { (typeof(BiosIqMmioEcProchotStatus), 4),         (17 , 1 ) },
            { (typeof(BiosIqMmioEcProchotStatus), 5),         (2  , 1 ) },
            { (typeof(BiosIqMmioEcProchotStatus), 6),         (18 , 1 ) },
            { (typeof(BiosIqMmioEcProchotStatus), 7),         (3  , 1 ) },
            { (typeof(BiosIqMmioEcProchotStatus), 8),         (19 , 1 ) },
            { (typeof(BiosIqMmioEcProchotStatus), 9),         (4  , 1 ) },
            { (typeof(BiosIqMmioEcProchotStatus), 10),        (20 , 1 ) },
            { (typeof(BiosIqMmioEcProchotStatus), 11),        (32 , 16) },
            #endregion

            #region BiosIqMmioEcPlxStatus           
            { (typeof(BiosIqMmioEcPlxStatus), 1),             (0  , 1 ) },
            { (typeof(BiosIqMmioEcPlxStatus), 2),             (1  , 1 ) },
            { (typeof(BiosIqMmioEcPlxStatus), 3),             (2  , 1 ) },
            { (typeof(BiosIqMmioEcPlxStatus), 4),             (3  , 1 ) },
            { (typeof(BiosIqMmioEcPlxStatus), 5),             (4  , 1 ) },
            { (typeof(BiosIqMmioEcPlxStatus), 6),             (5  , 1 ) },
            { (typeof(BiosIqMmioEcPlxStatus), 7),             (6  , 1 ) },
            { (typeof(BiosIqMmioEcPlxStatus), 8),             (7  , 1 ) },
            { (typeof(BiosIqMmioEcPlxStatus), 9),             (16 , 16) },
            #endregion

            #region BiosIqMmioEcKbBacklight         
            { (typeof(BiosIqMmioEcKbBacklight), 1),           (0  , 16) },
            #endregion

            #region BiosIqMmioEcNonTorritixBattStatus   
            { (typeof(BiosIqMmioEcNonTorritixBattStatus), 1),     (0  , 1 ) },
            { (typeof(BiosIqMmioEcNonTorritixBattStatus), 2),     (1  , 1 ) },
            { (typeof(BiosIqMmioEcNonTorritixBattStatus), 3),     (8  , 8 ) },
            { (typeof(BiosIqMmioEcNonTorritixBattStatus), 4),     (16 , 16) },
            #endregion

            #region BiosIqMmioEcBootflags           
            { (typeof(BiosIqMmioEcBootflags), 1),             (0  , 1 ) },
            { (typeof(BiosIqMmioEcBootflags), 2),             (1  , 1 ) },
            { (typeof(BiosIqMmioEcBootflags), 3),             (2  , 1 ) },
            { (typeof(BiosIqMmioEcBootflags), 4),             (3  , 1 ) },
            { (typeof(BiosIqMmioEcBootflags), 5),             (4  , 1 ) },
            { (typeof(BiosIqMmioEcBootflags), 6),             (5  , 1 ) },
            { (typeof(BiosIqMmioEcBootflags), 7),             (6  , 1 ) },
            { (typeof(BiosIqMmioEcBootflags), 8),             (7  , 1 ) },
            #endregion

            #region BiosIqMmioEcAcpiWakeupSource    
            { (typeof(BiosIqMmioEcAcpiWakeupSource), 1),      (0  , 1 ) },
            { (typeof(BiosIqMmioEcAcpiWakeupSource), 2),      (1  , 1 ) },
            { (typeof(BiosIqMmioEcAcpiWakeupSource), 3),      (2  , 1 ) },
            { (typeof(BiosIqMmioEcAcpiWakeupSource), 4),      (4  , 1 ) },
            { (typeof(BiosIqMmioEcAcpiWakeupSource), 5),      (5  , 1 ) },
            #endregion
            
            #region BiosIqMmioEcPowerData           
            { (typeof(BiosIqMmioEcPowerData), 1),             (0  , 16) },
            { (typeof(BiosIqMmioEcPowerData), 2),             (16 , 16) },
            { (typeof(BiosIqMmioEcPowerData), 3),             (32 , 16) },
            { (typeof(BiosIqMmioEcPowerData), 4),             (48 , 16) },
            { (typeof(BiosIqMmioEcPowerData), 5),             (64 , 16) },
            { (typeof(BiosIqMmioEcPowerData), 6),             (80 , 16) },
            { (typeof(BiosIqMmioEcPowerData), 7),             (96 , 8 ) },
            { (typeof(BiosIqMmioEcPowerData), 8),             (104, 8 ) },
            { (typeof(BiosIqMmioEcPowerData), 9),             (112, 8 ) },
            { (typeof(BiosIqMmioEcPowerData), 10),            (120, 16) },
            #endregion

            #region BiosIqMmioEcRtcData             
            { (typeof(BiosIqMmioEcRtcData), 1),               (0  , 8 ) },
            { (typeof(BiosIqMmioEcRtcData), 2),               (8  , 8 ) },
            #endregion
            
            #region BiosIqMmioEcCableOcp            
            { (typeof(BiosIqMmioEcCableOcp), 1),              (0  , 1 ) },
            { (typeof(BiosIqMmioEcCableOcp), 2),              (1  , 1 ) },
            { (typeof(BiosIqMmioEcCableOcp), 3),              (8  , 1 ) },
            { (typeof(BiosIqMmioEcCableOcp), 4),              (9  , 1 ) },
            { (typeof(BiosIqMmioEcCableOcp), 5),              (16 , 1 ) },
            { (typeof(BiosIqMmioEcCableOcp), 6),              (17 , 1 ) },
            { (typeof(BiosIqMmioEcCableOcp), 7),              (24 , 16) },
            #endregion

            #region BiosIqMmioEcTypeC               
            { (typeof(BiosIqMmioEcGetTypeCTotalPortNum), 1),  (0  , 8 ) },
            { (typeof(BiosIqMmioEcGetTypeCPdStatus), 1),      (0  , 1 ) },
            { (typeof(BiosIqMmioEcGetTypeCPdStatus), 2),      (1  , 1 ) },
            { (typeof(BiosIqMmioEcGetTypeCPdStatus), 3),      (2  , 1 ) },
            { (typeof(BiosIqMmioEcGetTypeCPdStatus), 4),      (3  , 1 ) },
            #endregion
            { (typeof(BiosIqMmioEcTorritixDiagAcId), 1),          (0, 16) },
            { (typeof(BiosIqMmioEcTorritixDiagAcId), 2),          (16,1 ) },
            { (typeof(BiosIqMmioEcTorritixDiagAcId), 3),          (17,1 ) },

        };

        private readonly IDtpLog _log;
        private readonly ICommonPlatformServices _cps;

        /// <summary>
        /// The log is handed to the base class as well as kept here.
        /// </summary>
        public BiosIqRetriever(IDtpLog log, ICommonPlatformServices cps) : base(log)
        {
            _log = log;
            _cps = cps;
        }

        /// <summary>
        /// Returns an empty list when the platform services cannot be reached, and null when
        /// neither source yields any event. lastCollectionTime is the lower bound a LogTime must
        /// reach to count as valid.
        /// </summary>
        public List<BiosIqEx> GetPrebootBiosIq(DateTime lastCollectionTime)
        {
            List<BiosIqEx> outList = new();
            List<EventData> eventDatas = new();
            // Anchor for generated LogTimes. It starts at lastCollectionTime and moves to a valid
            // boot LogTime or boot data-map TimeStamp. Only its value after the last event is used
            // in the final pass.
            DateTime lastParsedLogTime = lastCollectionTime;
            // Set when an AtBoot boot event has no usable LogTime, so that its data-map TimeStamp
            // can become the anchor instead.
            bool hasTimesetterEvent = false;


            List<IPrebootBiosIqSource> sources;
            try
            {
                // A failure here ends the whole collection before anything is read or deleted.
                sources = _cps.EnumeratePrebootBiosIqSources();
            }
            catch (Exception ex)
            {
                _log.Error(ex, "GetPrebootBiosIq: Can not reach CommonPlatformServices");
                return outList;
            }
            foreach (var source in sources)
            {
                foreach (string entry in source.GetEventsJson())
                {
                    if (!string.IsNullOrWhiteSpace(entry))
                    {
                        eventDatas.Add(new EventData { Json = entry, IsFromEsp = false });
                    }
                }
            }

            // fetch & decode ESP offloaded records
            string ospEventCacheDir = Path.Combine(Common.KnownFolders.Database, "EspTelemetry");
            // When EspBiosTelemetry is null, an empty dictionary stands in, so only the source
            // events are used.
            var ospOffload = _cps.EspBiosTelemetry?.FetchOffloadRecordsFromEsp(
                ospEventCacheDir,
                "SOFTWARE\\TORRITIX\\DTP.Instrumentation.SubAgent",
                "DeleteEspTelemetryAfterReading"
            ) ?? new Dictionary<string, EspOffloadedTelemetry>();

            // Every record of every offloaded entry is added. Unlike source entries, these are not
            // filtered for blank strings.
            eventDatas.AddRange(
                ospOffload.Values.SelectMany(t => t.Records).Select(record => new EventData { Json = record, IsFromEsp = true })
            );

            
            // Both times are converted to UTC first, so values of kind Unspecified are treated as
            // local. A time is valid only if its year is 2019 or later, it is not in the future,
            // and it is not earlier than compareTime. An event one minute older than
            // lastCollectionTime is rejected.
            bool IsLogTimeValid(DateTime compareTime, DateTime thisDateTime)
            {
                compareTime = compareTime.ToUniversalTime();
                thisDateTime = thisDateTime.ToUniversalTime();
                return ((thisDateTime.Year >= 2019) && (thisDateTime <= DateTime.UtcNow) && (compareTime <= thisDateTime));
            }

            // First closes the unterminated key AddnData: by adding its missing quote. It then
            // rewrites values that are wrapped in doubled quotes into nested objects. Example:
            // "A":""x":"1"" becomes "A":{"x":"1"}. The opening quote after the colon becomes { and
            // the second quote of the next "" becomes }. The scan uses indexes from testString
            // while editing sb, which holds because each replacement keeps the string length.
            string CheckExceptionString(string testString)
            {
                testString = testString.Replace("AddnData:","AddnData\":");

                int first = testString.IndexOf(":\"\"");

                // nothing need to check
                if (first < 0)
                {
                    return testString;
                }

                StringBuilder sb = new(testString);

                while (true)
                {
                    // The loop stops when no further :"" exists or when it has no closing "".
                    int start = testString.IndexOf(":\"\"", first);
                    if (start <= 0)
                    {
                        break;
                    }

                    int finish = testString.IndexOf("\"\"", start + 3);
                    if (finish <= 0)
                    {
                        break;
                    }

                    // Current next
                    first = testString.IndexOf(":\"\"", start);
                    int next = testString.IndexOf(":\"\",", start);

                    // An empty value such as "k":"", is left as it is and the scan moves past it.
                    if (first == next)
                    {
                        // Move
                        first = start + 3;
                    }
                    else
                    {
                        first = start + 3;
                        sb[start + 1] = '{';
                        sb[finish + 1] = '}';
                    }

                }

                testString = sb.ToString();

                return testString;
            }

            // Returning null here differs from the empty list returned on a platform-services
            // failure.
            if (eventDatas.Count == 0)
            {
                return null;
            }


            foreach (EventData eventExample in eventDatas)
            {

                try
                {
                    bool isLogTimeGenerated = false;
                    var biosIqEvent = new BiosIqGenericEvent();
                    // Text that is not a JSON object becomes null through the as cast and is
                    // skipped, as is an empty object.
                    var jEvent = JsonConvert.DeserializeObject(CheckExceptionString(eventExample.Json), new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Serialize }) as JObject;
                    if (jEvent is null || !jEvent.HasValues)
                    {
                        continue;
                    }


                    JsonSerializerSettings settings = new JsonSerializerSettings
                    {
                        ContractResolver = new TimeStampContractResolver()
                    };

                    // The typed mapping uses TimeStampContractResolver. LogTime, Data and
                    // IsMfgTelemetry are then set again below from jEvent itself.
                    biosIqEvent = jEvent.ToObject<BiosIqGenericEvent>(JsonSerializer.CreateDefault(settings));

                    // An AtBoot boot event resets the anchor. A valid LogTime becomes the anchor;
                    // otherwise the anchor falls back to lastCollectionTime and the flag allows a
                    // data-map TimeStamp to replace it later.
                    if (biosIqEvent.EventName == "BIOSIQ_BOOT_EVENT" &&
                        biosIqEvent.ScenarioName == "AtBoot")
                    {
                        if (TryGetJsonValue(jEvent["LogTime"], out string bootLogTime) == true &&
                            !string.IsNullOrEmpty(bootLogTime) &&
                            FlexibleDateTimeParser.TryParse(bootLogTime, out DateTime parsedBootLogTime) &&
                            IsLogTimeValid(lastCollectionTime, parsedBootLogTime))
                        {
                            lastParsedLogTime = parsedBootLogTime;
                        }
                        else
                        {
                            lastParsedLogTime = lastCollectionTime;
                            hasTimesetterEvent = true;
                        }
                    }

                    // A result other than true covers both a missing property (false) and a failed
                    // conversion (null).
                    if (TryGetJsonValue(jEvent["LogTime"], out string logTime) != true || string.IsNullOrEmpty(logTime))
                    {
                        _log.Error("Manipulating logTime as it might be empty or failed to be deserialized.");
                        isLogTimeGenerated = true;
                        // This substitute only gets the event through parsing; the final pass
                        // overwrites every generated LogTime.
                        logTime = lastParsedLogTime.ToString(CultureInfo.InvariantCulture);
                    }

                    // When TryParse fails, parsedLogTime holds its default value, and that value
                    // appears in the log message.
                    if (!FlexibleDateTimeParser.TryParse(logTime, out DateTime parsedLogTime) || !IsLogTimeValid(lastCollectionTime, parsedLogTime)) // is this event newer than the last?
                    {
                        // if there is no log time the event cannot be posted - fake the time stamps by faking the log time 1 second after the last known one.
                        _log.Error($"Manipulating logTime as it might be invalid [{parsedLogTime}], lastCollectionTime [{lastCollectionTime}].");
                        isLogTimeGenerated = true;
                        logTime = lastParsedLogTime.ToString(CultureInfo.InvariantCulture);
                    }

                    // we need to make sure we were able to parse the logTime, otherwise the event doesn't have a valid logTime
                    if (!FlexibleDateTimeParser.TryParse(logTime, out parsedLogTime))
                    {
                        _log.Error("Skipping event as parsing it failed");
                        continue;
                    }

                    // Timestamp.FromDateTime accepts only DateTimeKind.Utc values, hence the
                    // conversion.
                    biosIqEvent.LogTime = Timestamp.FromDateTime(parsedLogTime.ToUniversalTime());
                    biosIqEvent.IsLogTimeGenerated = isLogTimeGenerated;
                    biosIqEvent.IsFromEspPartition = eventExample.IsFromEsp;

                    if (jEvent["Data"] is not null)
                    {
                        // Replaces whatever ToObject put into Data. Each element of the JSON Data
                        // array becomes one ScenarioDataMap of string values.
                        biosIqEvent.Data.Clear();

                        foreach (JToken dataMap in jEvent["Data"])
                        {
                            var m = new ScenarioDataMap();
                            // Each element is expected to be a JSON object, since its children are
                            // cast to JProperty.
                            foreach (JProperty prop in dataMap.Cast<JProperty>())
                            {
                                //Some values are non basic datatype 'JToken.ToString()' off the value for proper JSON formating. i.e. SystemManager.Fields
                                string propValue = prop.Value.HasValues ? prop.Value.ToString(Formatting.None) : prop.Value.ToString();

                                // A TimeStamp that parses sets DataMapTimestamp, and a later map's
                                // value overwrites an earlier one. On failure only a log line is
                                // written; the raw string is still stored in the map.
                                if (prop.Name.Equals("TimeStamp"))
                                {
                                    try
                                    {
                                        DateTime localTime = FlexibleDateTimeParser.Parse(propValue);
                                        biosIqEvent.DataMapTimestamp = Timestamp.FromDateTime(localTime.ToUniversalTime());
                                    }
                                    catch
                                    {
                                        _log.Error($"Failed to parse TimeStamp on DataMap of {biosIqEvent.ScenarioName}: [{propValue}]");
                                    }


                                }
                                m.DataMap.Add(prop.Name, propValue);
                            }
                            biosIqEvent.Data.Add((m));
                        }


                    }


                    // The flag is never reset, so any later AtBoot event also consults its maps.
                    // The last valid TimeStamp wins, even over a valid LogTime set at the earlier
                    // boot check.
                    if (hasTimesetterEvent &&
                        biosIqEvent.EventName == "BIOSIQ_BOOT_EVENT" &&
                        biosIqEvent.ScenarioName == "AtBoot")
                    {
                        foreach (ScenarioDataMap sDm in biosIqEvent.Data)
                        {
                            if (sDm.DataMap.TryGetValue("TimeStamp", out string tsStr) &&
                               FlexibleDateTimeParser.TryParse(tsStr, out DateTime tsDateTime) && IsLogTimeValid(lastCollectionTime, tsDateTime))
                            {
                                _log.Error("Using bootTimeStamp as LogTime was not present or empty.");
                                lastParsedLogTime = tsDateTime;
                            }
                        }
                    }


                    // HasValue is also true when the property is missing, because TryGetJsonValue
                    // returns false and value is default, so IsMfgTelemetry is set to false. Only
                    // a failed conversion leaves it unset.
                    if (TryGetJsonValue(jEvent["IsMfgTelemetry"], out bool isMfgTelemetry).HasValue)
                    {
                        biosIqEvent.IsMfgTelemetry = isMfgTelemetry;
                    }


                    // CollectionTime is taken separately for each event, at the moment it is
                    // added.
                    outList.Add(new BiosIqEx
                    {
                        InstanceId = biosIqEvent.ScenarioName,
                        CollectionTime = DateTimeOffset.UtcNow,
                        Data = biosIqEvent
                    });
                }
                catch (JsonException ex)
                {
                    _log.Warning($"Skipping event {eventExample} due to a serialization error.").Trace(ex);
                    continue;
                }
            }

            // Generated LogTimes get anchor plus 1, 2, 3 and so on seconds in list order. With
            // anchor T and three generated events they become T+1s, T+2s and T+3s. Events that
            // kept their own LogTime are not changed.
            foreach (BiosIqGenericEvent? bios in outList.Select(e => e.Data).Cast<BiosIqGenericEvent>())
            {
                if (bios.IsLogTimeGenerated != null && bios.IsLogTimeGenerated == true)
                {
                    lastParsedLogTime = lastParsedLogTime.AddSeconds(1);
                    bios.LogTime = Timestamp.FromDateTime(lastParsedLogTime.ToUniversalTime());
                }
            }
            // delete all items which were copied (yet might not be posted)
            foreach (var item in sources)
            {
                // Clears every source, including those whose entries were blank or skipped. ESP
                // records are not handled here.
                item.DeleteAllRecords();
            }

            return outList;
        }
        /// <summary>
        /// Returns one of three results. false means the token is missing, true means it converted,
        /// and null means conversion threw, which is logged at Info. value is default in both
        /// failure cases.
        /// </summary>
        private bool? TryGetJsonValue<T>(JToken token, out T value)
        {
            value = default!;
            if (token == null)
            {
                return false;
            }
            try
            {
                value = token.ToObject<T>();
                return true;
            }
            catch (Exception ex)
            {
                _log.Info($"Exception raised creating object for value {token?.Path} : {token?.ToString()}. Exception: {ex.ToString()}");
                return null;
            }
        }

        /// <summary>
        /// Throws ArgumentException for a type that is not a protobuf message. Returns null when no
        /// bytes arrive, including when the fetch itself threw and was logged. Otherwise it returns
        /// one record holding the filled message.
        /// </summary>
        public List<BiosIqEx> GetEcMmioBiosIq(Type scenarioType)
        {
            if (!scenarioType.IsAssignableTo(typeof(Google.Protobuf.IMessage)))
            {
                throw new ArgumentException("Invalid type provided, not an IMessage");
            }

            Google.Protobuf.IMessage? scenarioClass = (Google.Protobuf.IMessage?)Activator.CreateInstance(scenarioType);
            (byte typeId, byte dataId) = _idMap[scenarioType];
            byte[]? dataBytes = null;

            try
            {
                dataBytes = _cps.GetMmioBiosIqEvents(typeId, dataId);
            }
            catch (Exception ex)
            {
                _log.Error(ex, $"Failed to get MMIO BIOS IQ data for type {scenarioType.Name}");
            }

            // Covers both a null result and an empty array.
            if (dataBytes?.Any() != true)
            {
                _log.Error($"No event provided for type {scenarioType.Name}");
                return null;
            }

            // Fields are filled in field-number order. Every field taken here needs a
            // _bitLocationMap entry.
            foreach (var field in scenarioClass!.Descriptor.Fields.InFieldNumberOrder().Where(f => !string.IsNullOrWhiteSpace(f.Name)))
            {
                (int bitLocation, int? bitLength) = _bitLocationMap[(scenarioType, field.FieldNumber)];

                // Each field starts from a fresh BitArray, so shifts do not carry over between
                // fields. RightShift moves the bit at bitLocation to index 0, and the Length cut
                // keeps bitLength bits. Example: PlxStatus field 9 at (16, 16) with bytes [a, b,
                // c, d] keeps c and d, so bytes becomes [c, d, 0].
                var bitArray = new BitArray(dataBytes);
                bitArray.RightShift(bitLocation);

                // A null or zero length keeps every bit from the offset to the end of the data.
                if (bitLength > 0)
                {
                    bitArray.Length = bitLength.Value;
                }

                // The buffer is always at least one byte longer than the bit count needs: a 16-bit
                // field gets 3 bytes and a 1-bit field gets 1 byte. It is padded with zeros to 8
                // bytes below, so PtrToStructure for a value of up to 8 bytes reads zeros past the
                // field.
                var bytes = new byte[bitArray.Length / 8 + 1];
                bitArray.CopyTo(bytes, 0);

                var type = scenarioClass.GetType();
                // The property name is the field name with its first letter upper-cased. A field
                // whose generated property name differs from this gets no match and is skipped.
                var propInfo = type.GetProperty(char.ToUpper(field.Name[0]) + field.Name[1..]);

                if (propInfo is null)
                {
                    continue;
                }

                if (propInfo.PropertyType == typeof(string))
                {
                    try
                    {
                        // The padding byte is decoded too, so a 16-bit field yields three
                        // characters, the last of them '\0'.
                        propInfo.SetValue(scenarioClass!, System.Text.Encoding.ASCII.GetString(bytes));
                    }
                    catch (Exception ex)
                    {
                        _log.Error($"Error setting value for {field.Name}: {ex.Message}");
                    }
                }
                else
                {
                    // The value is pinned so its address stays fixed while PtrToStructure reads
                    // it.
                    var padded = new byte[Math.Max(bytes.Length, sizeof(long))];
                    Array.Copy(bytes, padded, bytes.Length);
                    var handle = GCHandle.Alloc(padded, GCHandleType.Pinned);

                    try
                    {
                        // For nullable properties the underlying type is read. The value comes
                        // from the leading bytes in machine byte order, so on a little-endian
                        // machine [0x34, 0x12, 0] read as an int gives 0x1234.
                        var value = Marshal.PtrToStructure(handle.AddrOfPinnedObject(), Nullable.GetUnderlyingType(propInfo.PropertyType) ?? propInfo.PropertyType);
                        propInfo.SetValue(scenarioClass!, value);
                    }
                    catch (Exception ex)
                    {
                        _log.Error($"Error setting value for {field.Name}: {ex.Message}");
                    }
                    finally
                    {
                        // Freed in finally so the pin is released even when reading or setting the
                        // value throws.
                        handle.Free();
                    }
                }
            }

            return new List<BiosIqEx>
            {
                new BiosIqEx
                {
                    // InstanceId is the message type name, unlike the scenario name used for
                    // preboot events.
                    InstanceId = scenarioType.Name,
                    CollectionTime = DateTimeOffset.UtcNow,
                    Data = scenarioClass
                }
            };
        }
    }
}
