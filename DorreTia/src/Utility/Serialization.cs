using Newtonsoft.Json;

namespace DorreTia.Utility
{
    public class Serialization
    {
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

        /// <summary>
        /// Type names in the JSON ($type, as Serialize writes them) are not honoured: the JSON is
        /// read into T and the types T declares, so outside JSON cannot name a type to create.
        /// </summary>
        public static T Deserialize<T>(string jsonString)
        {
            T deserializedObject = JsonConvert.DeserializeObject<T>(jsonString);

            return deserializedObject;
        }
        #endregion
    }
}
