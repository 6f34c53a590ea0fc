/*
 * Turns incoming JSON objects into concrete message instances by reading their "type" field and
 * looking it up in name-to-class tables built once by reflection. The constructor scans the
 * assembly holding GET_CURRENT_MONITOR_INDEX for classes marked with JsonTypeIdentifierAttribute
 * and files each under its class name in the command, response or event table. ReadJson picks the
 * table that knows the name, creates an instance through its parameterless constructor and fills
 * it from the JSON. Any failure is logged and yields null.
 */
using SoltarixJsonCommon;
using DorreTia;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace DdmCommon.JSON
{
    public class DdmJsonConverter : JsonConverter
    {
        /// <summary>
        /// Keys are bare class names from Type.Name, compared case-sensitively with the JSON "type"
        /// value.
        /// </summary>
        private Dictionary<string, Type> _commandMap = new Dictionary<string, Type>();
        private Dictionary<string, Type> _responseMap = new Dictionary<string, Type>();
        private Dictionary<string, Type> _eventMap = new Dictionary<string, Type>();
        
        public DdmJsonConverter()
        {
            var assembly = typeof(GET_CURRENT_MONITOR_INDEX).Assembly;
            Type[] types = assembly.GetTypes();

            foreach (var type in types)
            {
                var attribute = (JsonTypeIdentifierAttribute?)type.GetCustomAttribute(typeof(JsonTypeIdentifierAttribute));
                if (attribute != null)
                {
                    // Checks run in command, response, event order, so a class implementing
                    // several interfaces lands only in the first matching table. Add throws if two
                    // marked classes in one table share a name.
                    if (typeof(IDDM_COMMAND).IsAssignableFrom(type))
                        _commandMap.Add(type.Name, type);
                    else if (typeof(IDDM_RESPONSE).IsAssignableFrom(type))
                        _responseMap.Add(type.Name, type);
                    else if (typeof(IDDM_EVENT).IsAssignableFrom(type))
                        _eventMap.Add(type.Name, type);
                }
            }
        }

        /// <summary>
        /// The interfaces themselves qualify, which is how DeserializeObject&lt;IDDM_MESSAGE&gt;
        /// reaches ReadJson.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            if (typeof(IDDM_COMMAND).IsAssignableFrom(objectType))
                return true;

            if (typeof(IDDM_RESPONSE).IsAssignableFrom(objectType))
                return true;

            if (typeof(IDDM_EVENT).IsAssignableFrom(objectType))
                return true;

            if (typeof(IDDM_MESSAGE).IsAssignableFrom(objectType))
                return true;

            return false;
        }

        public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
        {
            if (!typeof(IDDM_COMMAND).IsAssignableFrom(objectType) &&
                !typeof(IDDM_RESPONSE).IsAssignableFrom(objectType) &&
                !typeof(IDDM_EVENT).IsAssignableFrom(objectType) &&
                !typeof(IDDM_MESSAGE).IsAssignableFrom(objectType))
            {
                Logger.LogLine(LogLevel.ERROR, $"[SKVM][JSON] ReadJson unsupported objectType:{objectType}");
                return null;
            }

            // The whole object is loaded so "type" can be read wherever it appears among the
            // properties. A missing "type" becomes an empty string and is rejected below.
            var jo = JObject.Load(reader);
            var type = jo["type"]?.ToString() ?? "";

            if (string.IsNullOrWhiteSpace(type))
            {
                Logger.LogLine(LogLevel.ERROR, $"[SKVM][JSON] ReadJson string is null or white space");
                return null;
            }

            object? obj = null;

            // Tables are tried in command, response, event order, and the first one holding the
            // name wins.
            if (_commandMap.ContainsKey(type))
            {
                
                obj = Activator.CreateInstance(_commandMap[type]);
                if (obj is IDDM_COMMAND command)
                {
                    // Populates from re-serialized text with Json.NET's default settings rather
                    // than the caller's serializer, so that serializer's converters and settings
                    // do not apply to the members.
                    JsonConvert.PopulateObject(jo.ToString(), command);
                    return command;
                }
            }

            if (_responseMap.ContainsKey(type))
            {
                obj = Activator.CreateInstance(_responseMap[type]);
                if (obj is IDDM_RESPONSE response)
                {
                    JsonConvert.PopulateObject(jo.ToString(), response);
                    return response;
                }
            }

            if (_eventMap.ContainsKey(type))
            {
                obj = Activator.CreateInstance(_eventMap[type]);
                if (obj is IDDM_EVENT ddmEvent)
                {
                    JsonConvert.PopulateObject(jo.ToString(), ddmEvent);
                    return ddmEvent;
                }
            }

            Logger.LogLine(LogLevel.ERROR, $"[SKVM][JSON] ReadJson unmatched type:{type}");
            return null;
        }

        public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }
    }
}
