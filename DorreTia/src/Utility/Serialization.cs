using Newtonsoft.Json;

namespace DorreTia.Utility
{
    public class Serialization
    {
        /// <summary>
        /// The All setting writes $type names into the JSON, so Deserialize needs these same
        /// settings to rebuild derived runtime types.
        /// </summary>
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings()
        {            
            TypeNameHandling = TypeNameHandling.All
        };

        #region serialize

        public static string Serialize(object obj)
        {
            if (obj == null)
            {
                return "";
            }
            string result = JsonConvert.SerializeObject(obj, settings);
            return result;
        }

        public static T Deserialize<T>(string jsonString)
        {
            T deserializedObject = JsonConvert.DeserializeObject<T>(jsonString, settings);

            return deserializedObject;
        }
        #endregion
    }
}
