using Newtonsoft.Json;
using System.Security.Cryptography;
using System.Text;

namespace SoltarixJsonCommon
{
    /// <summary>
    /// Marks a message class that the JSON converter registers by its class name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class JsonTypeIdentifierAttribute : Attribute
    {
    }

    /// <summary>
    /// A message on the host protocol: its class name travels as "type", a correlation id as "cid",
    /// and a checksum over the other fields.
    /// </summary>
    public interface IDDM_MESSAGE
    {
        string type { get; }
        int cid { get; set; }
        string checksum { get; set; }
        bool Success { get; set; }
        string ToJson();
        void UpdateChecksum();
        bool IsChecksumValid();
    }

    public interface IDDM_COMMAND : IDDM_MESSAGE { }
    public interface IDDM_RESPONSE : IDDM_MESSAGE { }
    public interface IDDM_EVENT : IDDM_MESSAGE { }

    public abstract class DDM_MESSAGE : IDDM_MESSAGE
    {
        [JsonProperty(Order = -3)]
        public string type => GetType().Name;
        [JsonProperty(Order = -2)]
        public int cid { get; set; } = -1;
        public bool Success { get; set; }
        [JsonProperty(Order = 1000)]
        public string checksum { get; set; }

        public string ToJson() => JsonConvert.SerializeObject(this);

        /// <summary>
        /// SHA-256 (hex) of the message's JSON with an empty checksum field.
        /// </summary>
        public string ComputeChecksum()
        {
            var saved = checksum;
            checksum = null;
            try
            {
                var bytes = SHA256.HashData(Encoding.UTF8.GetBytes(ToJson()));
                return Convert.ToHexString(bytes);
            }
            finally
            {
                checksum = saved;
            }
        }

        public void UpdateChecksum() => checksum = ComputeChecksum();

        public bool IsChecksumValid() => checksum != null && checksum == ComputeChecksum();
    }

    public class DDM_COMMAND : DDM_MESSAGE, IDDM_COMMAND { }
    public class DDM_RESPONSE : DDM_MESSAGE, IDDM_RESPONSE { }
    public class DDM_EVENT : DDM_MESSAGE, IDDM_EVENT { }
}

namespace SoltarixJsonCommon
{
    /// <summary>
    /// One monitor as the host reports it in GET_MONITOR_INFO_RESPONSE.
    /// </summary>
    public class Monitor
    {
        public int Index { get; set; }
        public string ModelName { get; set; } = "";
        public string SerialNumber { get; set; } = "";
        public string ServiceTag { get; set; } = "";
        public string DeviceName { get; set; } = "";
        public string CapabilityString { get; set; } = "";
        public bool LimitedSW { get; set; }
        public bool iMST { get; set; }
        public bool HybridPBP { get; set; }
    }
}
