/*
 * Holds the JSON entry points of the message layer. Deserialize asks Json.NET for an IDDM_MESSAGE
 * using shared settings whose one converter is DdmJsonConverter, and that converter picks the
 * concrete class. SplitJsonObjects cuts a buffer of concatenated top-level objects into one string
 * per object so each can be deserialized separately. GetDdmNotification maps a received event to a
 * notification object.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using SoltarixJsonCommon;
using DorreTia;


namespace DdmCommon.JSON
{
    public static class DdmJsonHelper
    {
        /// <summary>
        /// Initialized once with the class, so the converter's reflection scan runs once and every
        /// call shares its tables.
        /// </summary>
        private static JsonSerializerSettings settings = new JsonSerializerSettings()
        {
            Converters = { new DdmJsonConverter() }
        };

        public static object Deserialize(string jsonString)
        {
            // Null from the converter, for an unknown or missing type, becomes InvalidJsonContent.
            // Malformed JSON text throws from Json.NET instead.
            var result = JsonConvert.DeserializeObject<IDDM_MESSAGE>(jsonString, settings);
            if(result != null)
            {
                return result;
            }

            throw new Exceptions.InvalidJsonContent();
        }

        /// <summary>
        /// Null input and unlisted event types return null. MONITOR_PLUG_DETECTION is the one case
        /// built without the event.
        /// </summary>
        public static IDdmNotification? GetDdmNotification(this IDDM_EVENT? ddmEvent)
        {
            if (ddmEvent == null)
            {
                Logger.LogLine(LogLevel.ERROR, $"[SKVM][JSON][GetDdmNotification] ddmEvent is null");
                return null;
            }

            switch(ddmEvent)
            {
                case SET_VCP_NOTIFY evt:
                    return new SetVcpNotify(evt);

                case MONITOR_PLUG_DETECTION evt:
                    return new MonitorPlugDetection();

                case CHANGE_MONITOR_ID evt:
                    return new ChangeMonitorId(evt);

                case CHANGE_LIMITED_SW evt:
                    return new ChangeLimitedSw(evt);

                default:
                    return null;
            }
        }

        /// <summary>
        /// Tracks brace depth outside strings in one pass and skips text between objects. Example:
        /// {"a":1}{"b":"}"} yields two strings, since the brace inside the quoted value is ignored.
        /// </summary>
        public static List<string> SplitJsonObjects(string jsonString)
        {
            List<string> jsonObjects = new List<string>();

            int start = 0, braceCount = 0;
            bool inString = false;
            bool escaped = false;
            // Remembers the opening quote, so the other quote kind inside a string does not close
            // it. Single quotes count as delimiters too.
            char stringChar = '\0';

            for (int i = 0; i < jsonString.Length; i++)
            {
                // The character after a backslash is skipped whole, so an escaped quote does not
                // end the string.
                if (inString && escaped)
                {
                    escaped = false;
                    continue;
                }

                if (inString && jsonString[i] == '\\')
                {
                    escaped = true;
                    continue;
                }

                if (jsonString[i] == '"' || jsonString[i] == '\'')
                {
                    if (inString && jsonString[i] == stringChar)
                    {
                        inString = false;
                    }
                    else if (!inString)
                    {
                        inString = true;
                        stringChar = jsonString[i];
                    }
                }

                if (!inString)
                {
                    if (jsonString[i] == '{')
                    {
                        if (braceCount == 0)
                        {
                            start = i;
                        }
                        braceCount++;
                    }
                    else if (jsonString[i] == '}' && braceCount > 0)
                    {
                        // A stray '}' outside any object is ignored like other text between
                        // objects.
                        braceCount--;
                        if (braceCount == 0)
                        {
                            jsonObjects.Add(jsonString.Substring(start, i - start + 1));
                        }
                    }
                }
            }

            // An unfinished trailing object or string is dropped with this log, while objects
            // completed before it are still returned.
            if (braceCount != 0)
            {
                Logger.LogLine(LogLevel.ERROR, $"[SKVM][JSON][SplitJsonObjects] error in spliting {jsonString}");
            }

            return jsonObjects;
        }
    }
}
